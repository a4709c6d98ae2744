/*
 * Stores a titled link against a product for a logged-in user, then sends the browser to that
 * product's page. The productID, title and url request values become a new ProductInfo with the
 * session user as its writer. Visitors who are not logged in get an alert and a step back instead.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.Common;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// SaveProductInfo 的摘要说明。
	/// </summary>
	public class SaveProductInfo : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!SessionManager.IsLogin(this))
			{
				Response.Write("<script>alert('请先登录');</script>");
				Response.Write("<script>window.history.go(-1);</script>");
				// Returning here stops the insert below from running after the login prompt has
				// been written.
				return;
			}
			// Request[] looks in the query string, form, cookies and server variables; a missing
			// productID converts to 0 and non-numeric text throws.
			int productID=Convert.ToInt32(Request["productID"]);
			string title=Request["title"];
			string url=Request["url"];
			ProductInfo productInfo=new ProductInfo();
			productInfo.ProductID=productID;
			productInfo.Title=title;
			productInfo.URL=url;
			productInfo.Writer=SessionManager.GetUser(this);
			ProductInfoManager.NewProductInfo(productInfo);
			Response.Redirect("/product.aspx?pid="+productID.ToString());
		}

		#region Web Form 设计器生成的代码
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
