/*
 * Plain record of a post's content, expression image and author, tied to its topic by ID.
 */
namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// 帖子
	/// </summary>
	public class BBSPost
	{
		public int TopicID;
		public User CreateUser;
		public string Content;
		public string ExpressionImage;

	}
}
