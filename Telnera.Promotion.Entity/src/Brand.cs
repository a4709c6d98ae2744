/*
 * Plain brand record; the category loaders shown fill only its ID and Name.
 */
namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// Brand 的摘要说明。
	/// </summary>
	public class Brand
	{
		public int ID;
		public int Sequence;
		public string Name;
		public string Memo;
		public string ImagePath;
		public int ClassID;

	}
}
