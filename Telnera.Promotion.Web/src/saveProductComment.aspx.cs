/*
 * Handles two kinds of product comment post: a reply to a comment when commentReply is "yes", and
 * a top-level comment otherwise. Each is created, or updated when an existing ID is posted. A
 * visitor without a session can log in inline with userName and userPass sent in the same post.
 * When postTime is given, a random time of day is appended to it and used as the insert time.
 * Every branch ends with a redirect to comment.aspx for the affected comment.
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
	/// saveProductComment 的摘要说明。
	/// </summary>
	public class saveProductComment : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			User loginUser=SessionManager.GetUser(this);
			if(loginUser==null)
			{
				string userName=Request.Form["userName"];
				string userPass=Request.Form["userPass"];
				userPass=StringProcess.MD5(userPass);
				// This is the same MD5-then-Login check as the login page; on success the user is
				// stored in session, so the later GetUser calls return them.
				loginUser=UserManager.Login(userName,userPass);
				if(loginUser==null)
				{
					Response.Write("<script>alert('用户名或密码错误，请重新输入！');</script>");
					Response.Write("<script>window.history.go(-1);</script>");
					return;
				}
				SessionManager.AddUser(this,loginUser);
			}
			// postTime and url are turned from null into empty strings, so the Trim calls and
			// assignments below never see null.
			string postTime = Request.Form["postTime"];
			if(postTime == null)
				postTime = "";
			string url=Request.Form["url"];
			if(url == null)
				url = "";
			//回复
			if(Request.Form["commentReply"]=="yes")
			{
				//把HTML中的数据保存到ProductComment对象里
				int parentID=Convert.ToInt32(Request.Form["commentID"]);
				// accountName is passed on both reply paths; null becomes empty, and any other
				// value is trimmed.
				string accountName = Request.Form["accountName"];
				if(accountName == null)
					accountName = "";
				else
					accountName = accountName.Trim();
				//判断是否是修改帖子
				string replyID = Request.Form["replyID"];
				// rid stays 0 for a missing or blank replyID, and 0 selects the create branch
				// below.
				int rid = 0;
				if(replyID != null && replyID.Trim() != "")
					rid = Convert.ToInt32(replyID);
				string comment=Request.Form["reply"];
				ProductComment reply=new ProductComment();
				reply.Parent=new ProductComment();
				reply.Parent.ID=parentID;
				reply.Comment=comment;
				if(postTime.Trim() != "")
				{
					Random r = new Random();
					DateTime ts = System.DateTime.Now;
					int hour = ts.Hour;
					if(hour < 6)
						hour = 6;
					// Random.Next excludes its upper bound, so the reply hour runs from hour-2 to
					// hour, and hours before 6 are first raised to 6, giving 4 to 6. The minute is
					// 1 to the current minute minus one, or 1 at minute 0; the second is 1 to 58.
					// Example at 14:30: hour 12 to 14, minute 1 to 29.
					int newhour =  r.Next(hour-2,hour+1);
					int newmin = r.Next(1,Math.Max(ts.Minute,1));
					int newsec = r.Next(1,59);
					// The result is the posted date text, a space, then an unpadded
					// hour:minute:second such as 13:7:42.
					postTime = postTime +" " +newhour +":" +newmin+":" +newsec;
					reply.InsertTime = postTime;
				}
				if(rid > 0)//更新
				{
					reply.ID = rid;
					ProductCommentManager.UpdateReply(reply,accountName);
					//跳转页面
					Response.Redirect("/comment.aspx?commentID="+parentID.ToString());
				}
				else//新建
				{
					// Only new replies are given a writer; the update path sends the reply without
					// one.
					reply.Writer=SessionManager.GetUser(this);
					ProductCommentManager.NewProductCommentReply(reply,accountName);
					//跳转页面
					Response.Redirect("/comment.aspx?commentID="+parentID.ToString());
				}
			}
			else//发表或修改帖子
			{
				int productID=Convert.ToInt32(Request.Form["productID"]);
				//初始ProductComment对象
				string postID = Request.Form["commentID"];
				int pid = 0;
				if(postID != null && postID.Trim() != "")
					pid = Convert.ToInt32(postID);
				int score=Convert.ToInt32(Request.Form["score"]);
				double money=0;
				if((Request.Form["money"])!=null   && Request.Form["money"].Trim()!="")
					money=Convert.ToDouble(Request.Form["money"]);
				string buyTime=Request.Form["buyTime"];
				string title=Request.Form["title"];
				string content=Request.Form["comment"];
				string tag=Request.Form["tag"];
				string imageList=Request.Form["imageList"];
				//保存数据
				ProductComment comment=new ProductComment();
				comment.ProductID=productID;
				comment.Score=score;
				comment.Money=money;
				comment.BuyTime=buyTime;
				comment.Title=title;
				comment.Comment=content;
				comment.Tag=tag;
				comment.ImageList=imageList;
				comment.URL=url;
				comment.Writer=SessionManager.GetUser(this);
				if(postTime.Trim() != "")
				{
					Random r = new Random();
					DateTime ts = System.DateTime.Now;
					int hour = ts.Hour;
					if(hour < 6)
						hour = 6;
					// Top-level comments use an earlier window of hour-5 to hour-3, so at 14:xx
					// the hour is 9 to 11, and before 6 it is 1 to 3. Minutes and seconds are each
					// 1 to 58.
					int newhour = r.Next(hour-5,hour-2);
					int newmin = r.Next(1,59);
					int newsec = r.Next(1,59);
					postTime = postTime +" " +newhour +":" +newmin+":" +newsec;
					comment.InsertTime = postTime;
				}
				//跳转页面
				if(pid > 0)//更新
				{
					comment.ID = pid;
					ProductCommentManager.UpdateProductComment(comment);
					//跳转页面
					Response.Redirect("/comment.aspx?commentID="+pid.ToString());
				}
				else//新建
				{
					// The ID returned by NewProductComment becomes the commentID in the redirect.
					int cid=ProductCommentManager.NewProductComment(comment);
					//跳转页面
                    Response.Redirect("/comment.aspx?commentID=" + cid.ToString());
				}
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
