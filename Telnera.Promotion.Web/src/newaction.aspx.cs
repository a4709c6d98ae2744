/*
 * Creates a promotion action from a posted form for a logged-in user. Text fields are HTML-encoded
 * and numeric and date fields converted. The session user, carrying the posted company name,
 * becomes the action's company, and ActionManager.NewAction stores it. A positive new ID leads to
 * the action's Detail page; any other result shows an error and steps back.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Com.Net;
using Telnera.Promotion.Common;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// newaction 的摘要说明。
	/// </summary>
	public class newaction : System.Web.UI.Page
	{
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!SessionManager.IsLogin(this))
			{
				Response.Write("<script>alert('请先登录');</script>");
				Response.Write("<script>window.history.go(-1);</script>");
				return;
			}
			//取得HTML中的数据
			string title=Server.HtmlEncode(Request.Form["title"]);
			// Title, company name and message are stored HTML-encoded, so markup in them is shown
			// as text wherever they are output.
			string companyName=Server.HtmlEncode(Request.Form["companyName"]);
			int classID=Convert.ToInt32(Request.Form["form_forumid"]);
			int provinceID=Convert.ToInt32(Request.Form["province"]);
			int cityID=Convert.ToInt32(Request.Form["city"]);
			string message=Server.HtmlEncode(Request.Form["message"]);
			// Convert.ToDateTime uses the current culture; a missing field becomes
			// DateTime.MinValue, and malformed text throws before anything is saved.
			DateTime start_time=Convert.ToDateTime(Request.Form["start_time"]);
			DateTime end_time=Convert.ToDateTime(Request.Form["end_time"]);
			//保存数据
			Telnera.Promotion.Entity.Action action=new Telnera.Promotion.Entity.Action();
			action.Title=title;
			action.ClassID=classID;
			action.ProvinceID=provinceID;
			action.CityID=cityID;
			action.Content=message;
			action.Start_Time=start_time;
			action.End_Time=end_time;
			User user=SessionManager.GetUser(this);
			// The posted company name overwrites RealName on the user object GetUser returned,
			// before that object is attached as the company.
			user.RealName=companyName;
			action.Company=user;
			int actionID=ActionManager.NewAction(action);
			//跳转到刚发表的活动
			if(actionID>0)
			{
				// Example: classID 4 and new actionID 57 redirect to Detail_4_57.htm.
				Response.Redirect("Detail_"+classID.ToString()+"_"+actionID.ToString()+".htm");
			}
			else
			{
				Response.Write("<script>alert('非常抱歉,系统出现异常。请重新提交');</script>");
				Response.Write("<script>window.history.go(-1);</script>");
			}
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
