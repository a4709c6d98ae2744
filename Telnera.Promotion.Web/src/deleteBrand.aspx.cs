/*
 * Admin handler that removes a brand from a class through BrandManager.Delete(classID, brandID). A
 * false result is reported as the brand still having products. The browser then steps back, and
 * non-admin requests receive an empty response.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.Entity;
using Telnera.Promotion.DataManager;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// deleteBrand 的摘要说明。
	/// </summary>
	public class deleteBrand : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Convert.ToBoolean(Session["admin"]))
			{
				// Missing IDs become 0 and are still passed to Delete.
				int classID = Convert.ToInt32(Request["classID"]);
				int brandID = Convert.ToInt32(Request["brandID"]);
				if (BrandManager.Delete(classID,brandID))
					Response.Write("<script>alert('删除成功');</script>");				
				else
					Response.Write("<script>alert('删除失败，该品牌下存在商品，请先处理');</script>");				
				
				Response.Write("<script>window.history.go(-1);</script>");				
			}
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
