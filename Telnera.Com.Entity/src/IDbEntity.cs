namespace Telnera.Com.Entity
{
    /// <summary>
    /// 有数据表支持的实体
    /// </summary>
    public interface IDbEntity
    {
        /// <summary>
        /// 主标识符
        /// </summary>
        Numeric ID { get;set;}
    }
}
