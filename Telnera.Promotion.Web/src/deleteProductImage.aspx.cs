/*
 * Deletes one product image when the session user uploaded it or is a super user, then redirects
 * to the first page of that product's view, built from the productID request value.
 */
using System;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Common;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// deleteProductImage 的摘要说明。
	/// </summary>
	public class deleteProductImage : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			int imageID = Convert.ToInt32(Request["imageID"]);
			int productID = Convert.ToInt32(Request["productID"]);
			System.Data.DataRow image = ProductImageManager.GetProductImageByID(imageID);
			// A missing image row fails first, so the userName column is read only for a row that
			// exists.
			if(image==null || !SessionManager.IsWriter(image["userName"].ToString(),this))
			{
				Response.Write("<script>alert('不是有效用户，请重新登录');</script>");
				Response.Write("<script>window.history.go(-1);</script>");
				return;
			}
			ProductImageManager.DeleteProductImageByID(imageID);
			Response.Redirect("/product/"+productID+"/1");
			return;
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
