/*
 * Plain record linking a reply's text and author to an activity by its ID.
 */
namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// 活动回帖
	/// </summary>
	public class ActionPost
	{
		public int ActionID;
		public string Content;
		public User user;
	}
}
