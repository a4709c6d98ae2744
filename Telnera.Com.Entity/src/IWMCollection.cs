namespace Telnera.Com.Entity
{
    /// <summary>
    /// 实体集合(不需要赋值属性使用此接口)
    /// </summary>
    public interface IWMCollection
    {
        /// <summary>
        /// 根据序号得到实例
        /// </summary>
        /// <param name="index">序号</param>
        /// <returns>实例</returns>
        object GetByIndex(int index);
    }
}
