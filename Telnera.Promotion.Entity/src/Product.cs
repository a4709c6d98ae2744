namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// 产品
	/// </summary>
	public class Product
	{

		/// <summary>
		/// 产品编号
		/// </summary>
		public int ID ;
		
		/// <summary>
		/// 产品名
		/// </summary>
		public string Name;

        /// <summary>
        /// 产品生产商
        /// </summary>
        public string Factory;

		/// <summary>
		/// 评分
		/// </summary>
		public double Score;
		
		/// <summary>
		/// 价格
		/// </summary>
		public double Money;

		/// <summary>
		/// 产品评论数
		/// </summary>
		public int CommentCount;


		/// <summary>
		/// 最小售价
		/// </summary>
		public double MinMoney;

		/// <summary>
		/// 最大售价
		/// </summary>
		public double MaxMoney;

		
		/// <summary>
		/// 产品图片ID
		/// </summary>
		public int ImageID;
		
		/// <summary>
		/// 图片数量
		/// </summary>
		public int ImageCount=0;
		
		/// <summary>
		/// 品牌ID
		/// </summary>
		public int BrandID;

	    /// <summary>
	    /// 搜索次数
	    /// </summary>
		public int ClickNum = 0;
		
		/// <summary>
		/// 图片路径
		/// </summary>
		public string ImagePath;
		
		/// <summary>
		/// 产品描述
		/// </summary>
		public string Description;
		
		/// <summary>
		/// 此产品的产品页网址
		/// </summary>
		public string URL;

		/// <summary>
		/// 此产品所属的分类
		/// </summary>
		public ProductClass Class;
		
		/// <summary>
		/// 添加用户
		/// </summary>
		public User AddUser;

		public string MoneyString
		{
			get
			{
				// A MaxMoney of 0 means no known price and shows a placeholder. Otherwise MinMoney
				// 99.5 and MaxMoney 120 give 99.5--120.
				if( MaxMoney == 0.0 )
					return "尚未知";

				return MinMoney.ToString() + "--" + MaxMoney.ToString();
			}

		}
	}
}
