/*
 * User record with profile, contact and account fields, marked Serializable, plus two derived
 * read-only properties.
 */
using System;

namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// 用户数据类
	/// </summary>
	[Serializable()]
	public class User
	{
		public string UserName;
		public int UserID;
		public string Password;
		public string Email;
		public int IsHideEmail;
		public string Question = "";
		public string Answer = "";
		public int UserType = 0;
		public int Gender = 1;
		public string BirthYear = "";
		public int ProvinceID = 0;
		public int CityID = 0;
		public string OICQ = "";
		public string MSN = "";
		public string HeadImage = "";
		public string Introduction = "";
		public string RealName = "";
		public string ContactMan = "";
		public string Phone = "";
		public string SiteUrl = "";
		public int MessageCount = 0;
		public User()
		{
			UserName = "";
			UserID = 0;
			UserType = 0;
		}
		public bool IsSuperUser
		{
			get
			{
				// Decided solely by an exact, case-sensitive match of UserName against admin; no
				// other field is consulted.
				if(UserName == "admin")
					return true;
				return false;
			}
		}

		public string MessageCountString
		{
			get
			{
				// Wraps the count in parentheses, e.g. MessageCount 5 gives (5), and the default
				// gives (0).
				return "("+MessageCount+")";
			}
		}
	}
}
