/*
 * Partner sign-in page. The button handler hashes the typed password with MD5 and asks
 * UserManager.PosterLogin for a matching user. On success it marks the session as partner, stores
 * the user and goes to main.aspx; on failure it shows an error in Label3.
 */
using System;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Common;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.Web.partner
{
	/// <summary>
	/// login 的摘要说明。
	/// </summary>
	public class login : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.TextBox userName;
		protected System.Web.UI.WebControls.TextBox userPass;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.Button Button1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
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
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Button1_Click(object sender, System.EventArgs e)
		{
			if(this.Page.IsPostBack)
			{
				string userName = this.userName.Text;
				string userPass = StringProcess.MD5(this.userPass.Text);
				User user = UserManager.PosterLogin(userName,userPass);
				if(user!=null)
				{
					// The partner flag is a separate session entry from the user entry that
					// SessionManager manages.
					Session["partner"] = true;
   
					SessionManager.AddUser(this,user);
					Response.Redirect("main.aspx");
				}
				else   
				{
					Label3.Text = "用户名或者密码错误,或者您不是该系统的用户";
				}
			}
		}
	}
}
