/*
 * Super-user-only GET handler that sets a topic's top status through BBSTopicManager.SetTopicTop,
 * using the query-string topicID and status, then sends the browser back one page.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;
using Telnera.Com.Entity;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// SetTopicTop 的摘要说明。
	/// </summary>
	public class SetTopicTop : System.Web.UI.Page
	{
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Without super-user rights the request ends here and writes nothing.
			if(!SessionManager.IsSuperUser(this))
			{
				return ;
			}

			int topicID = Convert.ToInt32(Request.QueryString["topicID"]);			
			// Used when the status parameter is absent; a present but non-numeric value makes
			// Convert.ToInt32 throw instead.
			int status = 1;
			if(Request.QueryString["status"] != null)
			{
				status = Convert.ToInt32(Request.QueryString["status"]);
			}
			
			BBSTopicManager.SetTopicTop(topicID,status);
			Response.Write("<script>window.history.go(-1);</script>");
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
