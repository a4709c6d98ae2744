/*
 * Lets a signed-in user type space-separated words into a text box; each nonblank word becomes one
 * record through SpreadRecordManager.
 */
using System;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// addspreadRecord 的摘要说明。
	/// </summary>
	public class addspreadRecord : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Button Button1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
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
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Button1_Click(object sender, System.EventArgs e)
		{
			User user = SessionManager.GetUser(this);
			if(user==null)
				Label2.Text = "请先登陆";
			else
			{
				string tagStr = TextBox1.Text.Trim();
				if(tagStr!="")
				{
					//多条记录
					string [] tagsStr = tagStr.Split((' '));
					//每条记录
					foreach (string tag in tagsStr)
					{
						string trimmedTag = tag.Trim();
						if(trimmedTag!="")
							SpreadRecordManager.NewSpreadRecord(user,trimmedTag);
					}
					// The box is cleared after a save; blank input does nothing and leaves the
					// label as it was.
					Label2.Text = "添加成功,请继续添加";
					TextBox1.Text="";
				}
				
			}
		}
	}
}
