namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// 产品图片
	/// </summary>
	public class ProductImage
	{
	
	
		/// <summary>
		/// 编号
		/// </summary>
		public int ID;
			
		/// <summary>
		/// 产品编号
		/// </summary>
		public int ProductID = 0;
		
		
		/// <summary>
		/// 父元素id
		/// </summary>
		public int ParentID = 0;
		
		
		/// <summary>
		/// 路径
		/// </summary>
		public string Path="";
		
		
		/// <summary>
		/// 图片标题
		/// </summary>
		public string Title = "";
		
		/// <summary>
		/// 图片说明
		/// </summary> 
		public string Memo = "";

        /// <summary>
        /// 图片所有者
        /// </summary>
        public User Writer;
		
	}
}
