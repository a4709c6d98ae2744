/*
 * Admin handler that copies a brand into another class by calling BrandManager.CreateRelation with
 * combineFrom and combineTo. A false result is reported as the target class already holding the
 * brand. The browser then steps back, and non-admins go to login.aspx.
 */
namespace Telnera.Promotion.Web
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Telnera.Promotion.Entity;
	using Telnera.Promotion.DataManager;
	using Telnera.Com.Entity;

	/// <summary>
	/// copyBrand 的摘要说明。
	/// </summary>
	public class copyBrand : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Convert.ToBoolean(Session["admin"]))
			{
				int combineFrom = Convert.ToInt32(Request["combineFrom"]);
				int combineTo = Convert.ToInt32(Request["combineTo"]);

				// Same argument order as copyToChild, which passes the brand ID first and the
				// class ID second.
				if (BrandManager.CreateRelation(combineFrom,combineTo))
					Response.Write("<script>alert('复制成功');</script>");				
				else
					Response.Write("<script>alert('目标分类已经存在该品牌，复制失败');</script>");				
				
				Response.Write("<script>window.history.go(-1);</script>");
			}
			else
				Response.Redirect("login.aspx");	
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
