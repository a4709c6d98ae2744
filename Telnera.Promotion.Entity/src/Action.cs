/*
 * Plain data holder for an activity: title, category and region IDs, start and end times, content,
 * and the company user.
 */
using System;
namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// Action类，封装某一个活动信息
	/// </summary>
	public class Action
	{
		public string	Title;
		public int		ClassID;
		public int		ProvinceID;
		public int		CityID;
		public DateTime	Start_Time;
		public DateTime End_Time;
		public string	Content;
		public User	    Company;
	}
}
