/*
 * Removes the comma-separated ids in deleteIDS from the signed-in user's friend entries, passing
 * the session user to UserManager for each id, then alerts and steps back. An empty list gets an
 * alert instead.
 */
using System;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Common;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// deleteFriend 的摘要说明。
	/// </summary>
	public class deleteFriend : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			string deleteIDS = Request["deleteIDS"];
			if(deleteIDS==null || deleteIDS.Trim()=="")
			{
				Response.Write("<script>alert('请选择要删除的选项');</script>");
				Response.Write("<script>window.history.go(-1);</script>");
			}
			else
			{
				string[] ids = deleteIDS.Split((','));
				foreach (string idText in ids)
				{
					int id = Convert.ToInt32(idText);
					// Each id must parse as an integer; a bad one throws, and the ids after it are
					// not removed.
					UserManager.DeleteFriendByID(SessionManager.GetUser(this),id);
					
				}
				Response.Write("<script>alert('删除成功');</script>");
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
