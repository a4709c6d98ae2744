/*
 * Resets a user's password by email. A new password from HandyProcess.GeneratePassword is stored
 * with UserManager.SetPassword2, then mailed in an HTML message through System.Web.Mail with SMTP
 * authentication. Finally the browser is redirected to /loginForm.aspx.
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
	/// sendPassword 的摘要说明。
	/// </summary>
	public class sendPassword : System.Web.UI.Page
	{


		private void Page_Load(object sender, System.EventArgs e)
		{
			string email = Request["email"];

			System.Web.Mail.MailMessage mail = new System.Web.Mail.MailMessage();
			mail.To = email;
			mail.From = "service@shop.example";
			mail.Subject = "您的新密码--来自示例商城";
			string password = HandyProcess.GeneratePassword();
			// The password is stored before Send, so if sending throws, the stored password has
			// already changed and the redirect is not reached.
			UserManager.SetPassword2(email,password);
			mail.Body = "您好!<br><br>&nbsp;&nbsp;您再示例商城的新密码为:" + password;
			// The Html format lets the <br> and &nbsp; in the body render as markup.
			mail.BodyFormat = System.Web.Mail.MailFormat.Html;
			
			// These CDO configuration fields turn on basic SMTP authentication and supply the
			// sender's account name and password.
			mail.Fields.Add(@"http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", "1"); // 必须验证
			mail.Fields.Add(@"http://schemas.microsoft.com/cdo/configuration/sendusername", "service");  // 发送邮件的用户名
			mail.Fields.Add(@"http://schemas.microsoft.com/cdo/configuration/sendpassword", "YOUR_SMTP_PASSWORD"); // 发送邮件的用户密码

			// SmtpServer is a static property of SmtpMail, so the value applies to every later
			// Send in the process.
			System.Web.Mail.SmtpMail.SmtpServer = "smtp.shop.example";

			System.Web.Mail.SmtpMail.Send(mail);

			Response.Redirect("/loginForm.aspx");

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
