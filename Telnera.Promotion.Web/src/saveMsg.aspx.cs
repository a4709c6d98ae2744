/*
 * Sends a private message for a logged-in user. The recipient is looked up by the trimmed msgto
 * name; if found, a Message with the title, content and the session user as sender is saved and
 * the browser goes to sendBox.aspx. Anonymous senders and unknown recipients get an alert and a
 * step back.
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
	/// saveMsg 的摘要说明。
	/// </summary>
	public class saveMsg : System.Web.UI.Page
	{
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!SessionManager.IsLogin(this))
			{
				Response.Write("<script>alert('请先登录');</script>");
				Response.Write("<script>window.history.go(-1);</script>");
				return;
			}
			//消息
			string msgto=(""+Request["msgto"]).Trim();
			User toUser=UserManager.GetUserByName(msgto);
			if(toUser==null)
			{
				Response.Write("<script>alert('收信人不存在');</script>");
				Response.Write("<script>window.history.go(-1);</script>");
				return;
			}
			string title=Request["title"];
			string content=Request["content"];
			Message msg=new Message();
			msg.ToUser=toUser;
			msg.Title=title;
			msg.Content=content;
			msg.FromUser=SessionManager.GetUser(this);
			MessageManager.NewMessage(msg);
			Response.Redirect("sendBox.aspx");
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
