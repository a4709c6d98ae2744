/*
 * Keeps BBSClass items in a list and links them into a parent/child tree. BuildTree swaps each
 * item's Parent for the item in this list with the same ID value, then adds the child to that
 * parent's Children.
 */
namespace Telnera.Promotion.Entity
{
	using System.Collections;
	using Telnera.Com.Entity;

	/// <summary>
	/// BBSClassCollection 的摘要说明。
	/// </summary>
	public class BBSClassCollection : System.Collections.CollectionBase
	{

		/// <summary>
		/// BBSClass by id
		/// </summary>
		public BBSClass this[Numeric id]
		{
			get
			{
				if (id != null)
				{
					foreach (BBSClass bbsClass in List)
					{
						if (bbsClass.ID != null && bbsClass.ID.Value == id.Value)
						{
							return bbsClass;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// BBSClass by index
		/// </summary>
		public BBSClass this[int index]
		{
			get
			{
				return (BBSClass)List[index];
			}
		}

		public void Add(BBSClass bbsClass)
		{
			List.Add(bbsClass);
		}


		public void BuildTree()
		{
			foreach (BBSClass bbsClass in List)
			{
				if (bbsClass.Parent != null)
				{
					// A null ID or one with no match gives null here, so the item loses its Parent
					// and is left as a root.
					bbsClass.Parent = this[bbsClass.Parent.ID];
					if (bbsClass.Parent != null)
					{
						if (bbsClass.Parent.Children == null)
						{
							bbsClass.Parent.Children = new BBSClassCollection();
						}
						bbsClass.Parent.Children.Add(bbsClass);
					}
				}
			}
		}
	}
}
