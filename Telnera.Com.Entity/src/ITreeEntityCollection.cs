namespace Telnera.Com.Entity
{
    /// <summary>
    /// 树实体集合
    /// </summary>
    public interface ITreeEntityCollection
    {
    }
}
