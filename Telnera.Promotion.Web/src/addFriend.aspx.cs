/*
 * Adds a user to the signed-in user's friend list or, when type is "0", to the blacklist, then
 * alerts and steps the browser back. Visitors who are not signed in get only a login alert.
 */
using System;
using Telnera.Promotion.DataManager;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// addFriend 的摘要说明。
	/// </summary>
	public class addFriend : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!SessionManager.IsLogin(this))
			{
				Response.Write("<script>alert('请先登录');</script>");
				Response.Write("<script>window.history.go(-1);</script>");	
			}
			else 
			{
				int userID = Convert.ToInt32(Request["userID"]);
				string userName = Request["userName"];
				string type = Request["type"];
				// Any type other than "0", including a missing one, takes the friend path with
				// list value 1.
				if(type=="0")
				{
					// A return of 0 from AddFriend is reported as the user already being on that
					// list; any other value is reported as success.
					if(UserManager.AddFriend(SessionManager.GetUser(this),userID, userName, 0)==0)
					{
						Response.Write("<script>alert('该用户已经在您的黑名单中,请从列表中直接删除即可');</script>");
						Response.Write("<script>window.history.go(-1);</script>");	
					}
					else
					{
						Response.Write("<script>alert('该用户已经被放到黑名单中');</script>");
						Response.Write("<script>window.history.go(-1);</script>");	
					}
				}
				else
				{
					if(UserManager.AddFriend(SessionManager.GetUser(this),userID, userName, 1)==0)
					{
						Response.Write("<script>alert('该用户已经在您的好友列表中,请选择其他用户');</script>");
						Response.Write("<script>window.history.go(-1);</script>");	
					}
					else
					{
						Response.Write("<script>alert('该用户已经加到您的好友列表中');</script>");
						Response.Write("<script>window.history.go(-1);</script>");	
					}
				}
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
