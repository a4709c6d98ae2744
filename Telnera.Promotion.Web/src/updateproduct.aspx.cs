/*
 * Saves edits to an existing product. It builds a Product from the posted name, factory, URL,
 * class and description, hands it with the session user to ProductManager.UpdateProduct, and
 * redirects to the product page.
 */
using System;
using Telnera.Promotion.Common;
using Telnera.Promotion.Entity;
using Telnera.Com.Entity;
using Telnera.Promotion.DataManager;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// UpdateProduct 的摘要说明。
	/// </summary>
	public class UpdateProduct : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			int productID = Convert.ToInt32(Request["productID"]);
			string productName = Request.Form["productName"];
			string factory = Request.Form["factory"];
			string url = Request.Form["url"];
			string productClassString = Request.Form["productClass"];
			string [] productClasses = productClassString.Split((','));
			// As on the add page, only the last id of the comma-separated class list is used, e.g.
			// "3,31" gives 31.
			Numeric productClass = Numeric.Parse(productClasses[productClasses.Length-1]);
			string description = Request.Form["description"];

			Product product = new Product();
			product.ID = productID;
			product.Name= productName;
			product.Factory = factory;
			product.Class = ProductClassManager.ProductClasses[productClass];
			product.URL = url;
			// Unlike creation, quotes in the description are stored unchanged.
			product.Description = description;
			product.AddUser = SessionManager.GetUser(this);

			ProductManager.UpdateProduct(product,SessionManager.GetUser(this));
			Response.Redirect("/product.aspx?pid="+productID);
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
