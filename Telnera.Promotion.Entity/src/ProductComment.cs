namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// 产品评论
	/// </summary>
	public class ProductComment
	{
		

		/// <summary>
		/// 编号
		/// </summary>
		public int ID;
		
		/// <summary>
        /// 产品
		/// </summary>
		public int ProductID;

		/// <summary>
		/// 评分
		/// </summary>
		public int Score;
		
		/// <summary>
		/// 价格
		/// </summary>
		public double Money;
		
		/// <summary>
		/// 购买时间
		/// </summary>
		public string BuyTime;
		
		/// <summary>
		/// 评论时间
		/// </summary>
		public string PostTime;
		
		/// <summary>
		/// 插入时间
		/// </summary>
		public string InsertTime = "";
		
		/// <summary>
		/// 评论主题
		/// </summary>
		public string Title;
		
		/// <summary>
		/// 评论内容
		/// </summary>
		public string Comment;
		
		/// <summary>
		/// 标签
		/// </summary>
		public string Tag;
		
		/// <summary>
		/// 图片列表（以“,”为分隔符）
		/// </summary>
		public string ImageList;
		
		/// <summary>
		/// 评论用户
		/// </summary>
		public User Writer;
		
		/// <summary>
		/// 上一层评论
		/// </summary>
		public ProductComment Parent;
		
		/// <summary>
		/// 链接URL
		/// </summary>
		public string URL = "";
		
	}
}
