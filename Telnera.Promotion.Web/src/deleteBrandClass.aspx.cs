/*
 * Admin handler that deletes a brand class via BrandClassManager.Delete. A false result is
 * reported as the class still holding brands or child classes. Afterwards the browser steps back,
 * and non-admin requests get an empty response.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// deleteBrandClass 的摘要说明。
	/// </summary>
	public class deleteBrandClass : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Convert.ToBoolean(Session["admin"]))
			{
				// Read from the query string, form or cookies; an absent value becomes 0.
				int brandClassID = Convert.ToInt32(Request["brandClassID"]);
				
				if (BrandClassManager.Delete(brandClassID))
					Response.Write("<script>alert('删除成功');</script>");				
				else
					Response.Write("<script>alert('该分类下存在品牌或者子分类,请先处理品牌');</script>");				
				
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
