namespace Telnera.Com.Entity
{
    /// <summary>
    /// 字典表实体
    /// </summary>
    public interface IDictEntity
    {
        /// <summary>
        /// 名称
        /// </summary>
        string Name { get;set;}
    }
}
