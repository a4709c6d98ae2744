/*
 * Saves a person's profile edits. The posted fields fill a new User keyed by the posted userID,
 * and UserManager.UpdateUser stores it. Only the logged-in owner of that userID or a super user
 * gets past the check. The owner then lands on memberCenter.aspx, while a super user editing
 * someone else goes to that user's profile page.
 */
using System;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.Entity;
using Telnera.Promotion.DataManager;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// personFinish 的摘要说明。
	/// </summary>
	public class personFinish : System.Web.UI.Page
	{
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			//把HTML中的数据保存到User对象里
			string userName=Request.Form["userName"];
			string gender=Request.Form["gender"];
			int userID=Convert.ToInt32(Request.Form["userID"]);
			string year=Request.Form["year"];
			string province=Request.Form["province"];
			string city=Request.Form["city"];
			string profilePage=Request.Form["profilePage"];
			// OICQ and MSN are not read from the form and are always saved as empty strings.
			string oicq="";
			string msn="";
			string img=Request.Form["Image"];
			string aboutMyself=Request.Form["aboutMyself"];
			User loginUser=SessionManager.GetUser(this);
			// Example: logged-in user 5 posting userID 8 is refused unless they are a super user,
			// while posting userID 5 passes.
			if(loginUser==null || (loginUser.UserID!=userID && !loginUser.IsSuperUser))
			{
				Response.Write("<script>alert('不是有效用户，请重新登录');</script>");
				Response.Write("<script>window.history.go(-1);</script>");
				return;
			}

			// This is a fresh User, so it carries only the fields set below; the rest keep their
			// type defaults.
			User user=new User();
			user.UserID=userID;
			user.UserName=userName;
			user.Gender=Convert.ToInt32(gender);
			user.BirthYear=year;
			user.ProvinceID=Convert.ToInt32(province);
			user.CityID=Convert.ToInt32(city);
			user.OICQ=oicq;
			user.MSN=msn;
			user.HeadImage=img;
			user.SiteUrl=profilePage;
			user.Introduction=aboutMyself;
			UserManager.UpdateUser(user);
			//跳转页面
			if(userID == loginUser.UserID)
				Response.Redirect("/memberCenter.aspx");
			else
				Response.Redirect("/profile.aspx?uid="+userID.ToString());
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
