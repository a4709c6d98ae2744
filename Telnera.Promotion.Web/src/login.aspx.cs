/*
 * Processes a login post. The password is MD5-hashed and checked with UserManager.Login; on
 * success the user and the super-user flag are stored in session. The browser then goes to a
 * stored destination, or two pages back if none is set. A failed login shows an alert and returns
 * to loginForm.aspx.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.Entity;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Common;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// login
	/// </summary>
	public class login : System.Web.UI.Page
	{
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			string userName=Request.Form["userName"];
			string userpass=Request.Form["userpass"];
			// Login receives the hash, not the posted text, so it matches the StringProcess.MD5
			// value that reg3 stores at registration.
			string hpass=StringProcess.MD5(userpass);
			User loginUser=UserManager.Login(userName,hpass);
			if(loginUser==null)
			{
				Response.Write("<script>alert('用户名或密码错误，请重新输入！');</script>");
				Response.Write("<script>window.location.href='loginForm.aspx';</script>");
				return;
			}
			SessionManager.AddUser(this,loginUser);
			Session["admin"]=loginUser.IsSuperUser;
			//判定一下跳转目的地
			string destination="";
			if(Session["destination"]!=null)
				destination=Session["destination"].ToString();
			//如果没有制定目的地。就退回前2页
			if(destination!="")
			{
				// Clearing destination before the redirect keeps a later login from being sent to
				// the same place.
				Session["destination"]="";//登陆后重置跳转目的地
				Response.Redirect(destination);
			}
			else
			{
				// Going back two entries skips past the login form to the page that came before
				// it.
				Response.Write("<script>window.history.go(-2);</script>");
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
