namespace Telnera.Com.Entity
{
    /// <summary>
    /// 公共 Yes或No 类型
    /// </summary>
	public enum YesOrNo
	{
        /// <summary>
        /// 不
        /// </summary>
		No,
        /// <summary>
        /// 是
        /// </summary>
		Yes,
        /// <summary>
        /// 全部
        /// </summary>
		All
	}
}
