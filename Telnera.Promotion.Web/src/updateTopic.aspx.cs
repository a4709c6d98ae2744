/*
 * Saves edits to a forum topic. The topic row is loaded by the posted topicID. Editing proceeds
 * only if the row exists and SessionManager.IsPoster accepts the current session, either for the
 * row's userName or on its own. A BBSTopic is then filled from the form, with the HTML content
 * encoded, and passed to BBSTopicManager.UpdateTopic. Finally the browser is redirected to the
 * topic's page.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// updateTopic 的摘要说明。
	/// </summary>
	public class updateTopic : System.Web.UI.Page
	{
	
		private void Page_Load(object sender, System.EventArgs e)
		{
            System.Data.DataRow row = BBSTopicManager.GetTopicByID(Convert.ToInt32(Request.Form["topicID"]));
            // A missing topic, or a session that IsPoster rejects, ends with an empty response.
            if (row == null || !(SessionManager.IsPoster(row["userName"], this) || SessionManager.IsPoster(this)))
            {
                return;
            }

			int topicID = Convert.ToInt32(Request.Form["topicID"]);			
			// title must be posted, since Trim is called on it.
			string title = Request.Form["title"].Trim();
			
			string childType = Request.Form["childType"];
			string createType = Request.Form["createType"];			
			string keyword = Request.Form["keyword"];
			
            // The editor's HTMLFormat field is encoded with Common.StringProcess.HtmlEncode before
            // being stored.
            string content = Common.StringProcess.HtmlEncode(Request.Form["HTMLFormat"]);

			BBSTopic topic = new BBSTopic();
			topic.ID = topicID;			
			topic.Title = title;
			
			// Chained assignment: childType "12" sets both ClassID and ChildType to 12.
			topic.ClassID = topic.ChildType = Convert.ToInt32(childType);
			topic.CreateType = Convert.ToInt32(createType);
			
			topic.Keyword = keyword;
			topic.Content = content;
			
			BBSTopicManager.UpdateTopic(topic);	

			// The raw childType string goes into the URL, so childType "12" and topic 345 give
			// /topic/12/345.
			Response.Redirect("/topic/" + childType + "/" + topicID.ToString());			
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
