namespace Telnera.Com.Entity
{
    /// <summary>
    /// 序号
    /// </summary>
    public interface ISortable
    {
        /// <summary>
        /// 序号
        /// </summary>
        decimal Sequence { get;set;}
    }
}
