/*
 * Completes a company registration. Contact details posted from the form are copied onto the
 * session user, a random head image is assigned, and UserManager.UpdateUser saves the result. The
 * browser is then redirected to index.aspx.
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
	/// companyFinish 的摘要说明。
	/// </summary>
	public class companyFinish : System.Web.UI.Page
	{
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			//把HTML中的数据保存到User对象里
			string companyName=Request.Form["companyName"];
			string contactMan=Request.Form["contactMan"];
			string phone=Request.Form["phone"];
			string province=Request.Form["province"];
			string city=Request.Form["city"];
			string oicq=Request.Form["oicq"];
			string msn=Request.Form["msn"];
			string companySite=Request.Form["companySite"];


			// The posted fields are written onto the object GetUser returns, which UpdateUser then
			// saves.
			User user=SessionManager.GetUser(this);
			user.RealName=companyName;
			user.ContactMan=contactMan;
			user.Phone=phone;
			// A missing province or city converts to 0, while non-numeric text throws
			// FormatException.
			user.ProvinceID=Convert.ToInt32(province);
			user.CityID=Convert.ToInt32(city);
			user.OICQ=oicq;
			user.MSN=msn;
			user.SiteUrl=companySite;
			Random r=new Random();
			// Random.Next excludes its upper bound, so the head image value is a string from "1"
			// to "29".
			user.HeadImage=r.Next(1,30).ToString();
			UserManager.UpdateUser(user);
			//跳转页面
			Response.Redirect("index.aspx");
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
