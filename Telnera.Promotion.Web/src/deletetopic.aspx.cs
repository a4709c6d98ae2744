/*
 * Deletes a forum topic if the logged-in user is a super user, passes SessionManager.IsPoster, or
 * has the same name as the topic's userName column. On success it removes the topic's first static
 * file and redirects to the club page. Everyone else, anonymous visitors included, is sent one
 * step back.
 */
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// deletetopic 的摘要说明。
	/// </summary>
	public class deletetopic : System.Web.UI.Page
	{
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			User loginUser=SessionManager.GetUser(this);
			System.Data.DataRow topic = BBSTopicManager.GetTopicByID(Convert.ToInt32(Request.QueryString["topicID"]));
			// If GetTopicByID finds no topic, userName stays null, so the name match below
			// succeeds only when loginUser.UserName is also null.
			string userName = topic==null ? null : topic["userName"].ToString();
			//只有管理员和贴子的发贴人才能直接删除
			if(loginUser!=null)
			{
				if(loginUser.IsSuperUser || SessionManager.IsPoster(this) || loginUser.UserName == userName)
				{
					int topicID=Convert.ToInt32(Request.QueryString["topicID"]);
					BBSTopicManager.DeleteTopic(topicID);
					/*删除静态页面*/
					string baseDirectory=AppDomain.CurrentDomain.BaseDirectory;
					// Only the p1 static file is removed. Its path is BaseDirectory joined
					// directly to the URL that StaticManager returns for the key "/topic/{id}p1".
					if(System.IO.File.Exists(baseDirectory+StaticManager.GetStaticUrl("/topic/"+topicID.ToString()+"p1")))
					{
						System.IO.File.Delete(baseDirectory+StaticManager.GetStaticUrl("/topic/"+topicID.ToString()+"p1"));
					}
					Response.Redirect("/club.aspx");
					// The return skips the fallback history script at the end.
					return;
				}
			}
			Response.Write("<script>window.history.go(-1);</script>");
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
