/*
 * Plain record of a discussion topic: its own ID, class and type codes, author, text fields,
 * keyword, zipcode, and insert time kept as a string.
 */
namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// 讨论贴
	/// </summary>
	public class BBSTopic
	{
		public int ID;
		public int ClassID;
		public int ChildType;
		public int CreateType;
		public User CreateUser;
		public string Title;
		public string ExpressionImage;
		public string Content;
		public string Keyword;
		public int Zipcode;
		public string InsertTime;

	}
}
