/*
 * Deletes a product comment named by the commentID request value, but only when the session user
 * wrote it or is a super user. Either way it writes script that shows an alert and steps the
 * browser back one page.
 */
using System;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Common;

namespace Telnera.Promotion.Web.Delete
{
	/// <summary>
	/// deleteComment 的摘要说明。
	/// </summary>
	public class deleteComment : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			int commentID = Convert.ToInt32(Request["commentID"]);
			System.Data.DataRowCollection comment = ProductCommentManager.GetCommentByID(commentID);
			// A missing comment gives a null author name, so in that case only a super user gets
			// past IsWriter.
			string userName = comment.Count>0 ? comment[0]["userName"].ToString() : null;
			if(SessionManager.IsWriter(userName,this))
			{
				ProductCommentManager.DeletCommentByID(commentID);
				Response.Write("<script>alert('删除成功');</script>");
				Response.Write("<script>window.history.go(-1);</script>");
			}
			else
			{
				Response.Write("<script>alert('不是有效用户，请重新登录');</script>");
				Response.Write("<script>window.history.go(-1);</script>");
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
