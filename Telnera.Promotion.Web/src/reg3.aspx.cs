/*
 * Registers a new user. The posted name and email are validated, the password is MD5-hashed, and
 * UserManager.NewUser stores the account. The new user is put into session; company users (type 1)
 * then go to companyreg.aspx, and others go to a saved destination or to editInfo.aspx. Validation
 * or save failures redirect back to register.aspx with the name, email and an error message in the
 * query string.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.Entity;
using Telnera.Promotion.Common;
using Telnera.Promotion.DataManager;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// reg3。
	/// </summary>
	public class reg3 : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			string Form_UserName=Request.Form["name"];
			string Form_Pass=Request.Form["password"];
			string Form_Email=Request.Form["email"];
			string Form_UserType=Request.Form["userType"];
			// InValidInput returns "" when the input is acceptable, and otherwise the message for
			// the first check that fails.
			string msg=InValidInput(Form_UserName,Form_Email);
			//向客户端返回的信息
			string returl="register.aspx?name="+Server.UrlEncode(Form_UserName);
			returl+="&email="+Server.UrlEncode(Form_Email);
			if(""!=msg)
			{
				returl+="&msg="+Server.UrlEncode(msg);
				// Response.Redirect ends the response, so nothing below runs when msg is not
				// empty.
				Response.Redirect(returl);
			}
			//初始化用户对象
			User user=new User();
			user.UserName=Form_UserName;
			user.Password=StringProcess.MD5(Form_Pass);
			user.Email=Form_Email;
			user.UserType=Convert.ToInt32(Form_UserType);
			//保存到数据库
			int userID=UserManager.NewUser(user);
			// NewUser reports failure as an ID of zero or less.
			if(userID <= 0)
			{
				msg="网络出现故障,没有注册成功,请重试!";
				returl+="&msg="+Server.UrlEncode(msg);
				Response.Redirect(returl);
			}
			user.UserID=userID;
			//依据前一页面的选择信息，初始化Session中的USerInfo
			SessionManager.AddUser(this,user);
			//判断用户类型，提示企业用户填写详细资料
			if(1 == user.UserType)
			{
				Response.Redirect("companyreg.aspx?username="+Server.UrlEncode(Form_UserName));
			}
			else
			{
				//判定一下跳转目的地
				string destination="";
				if(Session["destination"]!=null)
					destination=Session["destination"].ToString();
				//如果没有制定目的地。就跳转到个人设置
				if(destination!="")
				{
					Session["destination"]="";//登陆后重置跳转目的地
					Response.Redirect(destination);
				}
				else
				{
					Response.Redirect("editInfo.aspx?username="+Server.UrlEncode(Form_UserName));
				}
			}
		}
		
		/// <summary>
		/// Checks run in a fixed order, email first and then user name, and each returns at the
		/// first problem found; an empty email returns its message without the name being looked
		/// at. The uniqueness checks against UserManager run only after the format checks pass.
		/// </summary>
		private string InValidInput(string Form_UserName,string Form_Email)
		{
			if(""==Form_Email)
				return "邮件地址不能为空";
			if(!StringProcess.IsValidEmail(Form_Email))
				return "邮件格式不正确,请重新输入";
			if(UserManager.IsEmailExist(Form_Email))
				return "邮件地址已经存在,请尝试取回密码";
			if(""==Form_UserName)
				return "用户名不能为空";
			if(StringProcess.HaveSpecialChar(Form_UserName))
				return "用户名不能包含特殊字符";
			if(UserManager.IsUserNameExist(Form_UserName))
				return "用户名已经存在,请尝试其他用户名";
			return "";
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
