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
		/// productClass by id
		/// </summary>
		public BBSClass this[Numeric id]
		{
			get
			{
				// A null id or no match gives null; the first entry with a matching ID wins.
				if (id != null)
				{
					foreach (BBSClass productClass in List)
					{
						if (productClass.ID != null && productClass.ID.Value == id.Value)
						{
							return productClass;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// productClass by index
		/// </summary>
		public BBSClass this[int index]
		{
			get
			{
				return (BBSClass)List[index];
			}
		}

		public void Add(BBSClass productClass)
		{
			List.Add(productClass);
		}


		public void BuildTree()
		{
			foreach (BBSClass productClass in List)
			{
				if (productClass.Parent != null)
				{
					// Replaces Parent with this list's entry that has the same ID; with no such
					// entry Parent becomes null and the entry stays a root.
					productClass.Parent = this[productClass.Parent.ID];
					if (productClass.Parent != null)
					{
						if (productClass.Parent.Children == null)
						{
							productClass.Parent.Children = new BBSClassCollection();
						}
						productClass.Parent.Children.Add(productClass);
					}
				}
			}
		}
	}
}
