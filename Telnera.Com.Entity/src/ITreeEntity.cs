namespace Telnera.Com.Entity
{
    /// <summary>
    /// 树实体
    /// </summary>
    public interface ITreeEntity
    {
        /// <summary>
        /// 父级实体
        /// </summary>
        ITreeEntity IParent
        {
            // Null is presumably a root node.
            get;
            set;
        }
        /// <summary>
        /// 子级集合
        /// </summary>
        ITreeEntityCollection IChildren
        {
            // Typed as ITreeEntityCollection, which WMCollection implements.
            get;
            set;
        }
    }
}
