/*
 * Keeps the signed-in User object and a string of read topic ids in the session of the page passed
 * in, and answers permission questions from that stored user. Every check starts from GetUser, so
 * a page sees a user only after AddUser has run in the same session. RemoveUser drops the entry.
 */
using System;
using Telnera.Promotion.Entity;
using Telnera.Promotion.DataManager;
using System.Web.UI;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// Session 的摘要说明。
	/// </summary>
	public class SessionManager
	{
		public SessionManager()
		{
			
		}

		public static void AddUser(Page page,User user)
		{
			page.Session["user"]=user;
		}

		public static User GetUser(Page page)
		{
			return (User)page.Session["user"];
		}
		public static void RemoveUser(Page page)
		{
			page.Session.Remove("user");
		}


		public static bool IsSuperUser(Page page)
		{
			User user = GetUser(page);
			if(user!=null && user.IsSuperUser)
				return true;
			else
				return false;	
		}
		public static bool IsWriter(string userName,Page page)
		{
			User user = GetUser(page);
			if(user == null)
				return false;
			// Owner check: true when the stored name equals the given name, or for a super user
			// whatever the name.
			if(user.UserName == userName || user.IsSuperUser)
				return true;
			return false;
		}
		public static bool IsLogin(Page page)
		{
			User user = GetUser(page);
			if(user!=null)
				return true;
			else
				return false;
		}

		public static bool IsPoster(Page page)
		{
			User user = GetUser(page);
			if(user == null)
				return false;
			else 
			{
				//判断是否是供稿人
				if(PostUserManager.IsPostUser(user.UserName))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Unlike the one-argument overload, this treats obj, converted to a string, as an owner
		/// name and never asks PostUserManager.
		/// </summary>
		public static bool IsPoster(object obj, Page page)
		{
			User user = GetUser(page);
			if(user == null)
				return false;
			else 
			{
				if(user.IsSuperUser)
					return true;
				//判断是否是供稿人
				if(Convert.ToString(obj) == user.UserName)
					return true;
			}
			return false;
		}




		public static string TopicReaded(System.Web.UI.Page page)
		{
			if(page.Session["topicReaded"]==null)
				return "";
			return Convert.ToString(page.Session["topicReaded"]);
		}

		/// <summary>
		/// Builds a comma-separated list, e.g. adding 5 then 9 stores "5,9"; a repeated id is
		/// appended again.
		/// </summary>
		public static void AddReadedTopic(int id,System.Web.UI.Page page)
		{
			if(page.Session["topicReaded"]==null)
				page.Session["topicReaded"] = id.ToString();
			else
				page.Session["topicReaded"] = page.Session["topicReaded"].ToString()+","+id.ToString();
		}

	}
}
