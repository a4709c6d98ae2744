/*
 * Removes a BBS post for a super user or a user that SessionManager.IsPoster accepts, then
 * registers the topic's static pages with StaticManager. Every page number from 1 up to the posted
 * currentpage is registered. Refused visitors are only sent one page back.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.Common;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// deletepost 的摘要说明。
	/// </summary>
	public class deletepost : System.Web.UI.Page
	{
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			User loginUser=SessionManager.GetUser(this);
			if(loginUser==null||!(loginUser.IsSuperUser || SessionManager.IsPoster(this)))
				Response.Write("<script>window.history.go(-1);</script>");
			else
			{
				int topicID=Convert.ToInt32(Request.QueryString["topicID"]);
				int postID=Convert.ToInt32(Request.QueryString["postID"]);
				// currentpage defaults to 1, so at least the topic's first static page is
				// registered.
				int currentpage=1;
				if(Request.QueryString["currentpage"] != null)
				{
					currentpage = Convert.ToInt32(Request.QueryString["currentpage"]);
				}
				BBSPostManager.DeletePost(topicID,postID);
				//静态话的BBS,删除静态页面
				for(int i=1;i<=currentpage;i++)
				{
					// Example: topicID 123 on page 2 gives key "/topic/123p2" and file
					// "/topic3/123p2.html". topicID%10 spreads topics over ten directories, topic0
					// through topic9.
					string key="/topic/"+topicID.ToString()+"p"+i.ToString();
					string url="/topic"+(topicID%10).ToString()+"/"+topicID.ToString()+"p"+i.ToString()+".html";
					StaticManager.AddStaticOnlyOnce(key,url);
				}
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
