/*
 * Admin handler that updates a forum class's name, sequence and memo. It fills a BBSClass carrying
 * only those fields and the ID, passes it to BBSSecondClassManager.UpdateBBSClass, and alerts
 * completion before stepping back. Non-admins are redirected to login.aspx.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.Entity;
using Telnera.Promotion.DataManager;
using Telnera.Com.Entity;


namespace Telnera.Promotion.Web
{
	/// <summary>
	/// updateBBSClass 的摘要说明。
	/// </summary>
	public class updateBBSClass : System.Web.UI.Page
	{
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!Convert.ToBoolean(Session["admin"]))
			{
				Response.Redirect("login.aspx");
				return;
			}
			// Kept as a string and handed to Numeric.Parse directly, unlike the pages that convert
			// IDs to int first.
			string id = Request["id"];
			string className = Request["className"];
			int sequence = Convert.ToInt32(Request["sequence"]);
			string memo = Request["memo"];

			// Parent is not set, so only ID, Name, Sequence and Memo reach UpdateBBSClass.
			BBSClass theClass=new BBSClass();
			theClass.ID = Numeric.Parse(id);
			theClass.Name = className;
			theClass.Sequence = sequence;
			theClass.Memo = memo;

			BBSSecondClassManager.UpdateBBSClass(theClass);
			// Written regardless of what UpdateBBSClass did.
			Response.Write("<script>window.alert('更新完毕');</script>");			
			Response.Write("<script>window.history.go(-1);</script>");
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
