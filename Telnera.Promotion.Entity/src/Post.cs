namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// 回帖
	/// </summary>
	public class Post
	{
		public Post()
		{
		}

	}
}
