using System.Collections;

namespace Telnera.Com.Entity
{
	/// <summary>
	/// 集合父类
	/// </summary>
    public abstract class WMCollection : CollectionBase, ITreeEntityCollection, IWMCollection
	{
        /// <summary>
        /// 构造函数
        /// </summary>
		public WMCollection()
		{
		}

        #region 根据序号得到实例
        /// <summary>
        /// 得到枚举器
        /// </summary>
        /// <returns>枚举器</returns>
        public new System.Collections.IEnumerator GetEnumerator()
        {
            // Hides CollectionBase.GetEnumerator with new, so it returns the same enumerator over
            // the inner list.
            return base.GetEnumerator();
        }
        /// <summary>
        /// 根据序号得到实例(继承者必须重载)
        /// </summary>
        /// <param name="index">序号</param>
        /// <returns>实例</returns>
        public virtual object GetByIndex(int index)
        {
            // Returns null until a derived collection overrides it, so callers through
            // IWMCollection get null rather than an exception.
            return null;
        } 
        #endregion
    }
}
