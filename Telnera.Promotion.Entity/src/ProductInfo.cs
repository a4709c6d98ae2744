namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// 产品资讯链接
	/// </summary>
	public class ProductInfo
	{
		
		/// <summary>
		/// 编号
		/// </summary>
		public int ID;
		
		/// <summary>
		/// 标题
		/// </summary>
		public string Title;
		
		/// <summary>
		/// 链接URL
		/// </summary>
		public string URL;
		
		/// <summary>
		/// 对应产品编号
		/// </summary>
		public int ProductID;

	    /// <summary>
	    /// 添加用户
	    /// </summary>
        public User Writer;
	}
}
