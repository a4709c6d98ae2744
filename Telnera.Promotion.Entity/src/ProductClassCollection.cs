/*
 * Keeps ProductClass items in a list and joins them into a tree. BuildTree looks up each item's
 * Parent by ID in this collection, replaces it with that instance and adds the item to its
 * Children.
 */
namespace Telnera.Promotion.Entity
{
	using System.Collections;
	using Telnera.Com.Entity;

	/// <summary>
	/// ProductClassCollection 的摘要说明。
	/// </summary>
	public class ProductClassCollection : System.Collections.CollectionBase
	{

		/// <summary>
		/// productClass by id
		/// </summary>
		public ProductClass this[Numeric id]
		{
			get
			{
				if (id != null)
				{
					foreach (ProductClass productClass in List)
					{
						// IDs are compared by Value, and the first match wins, so duplicate IDs
						// resolve to the earliest item.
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
		public ProductClass this[int index]
		{
			get
			{
				return (ProductClass)List[index];
			}
		}

		public void Add(ProductClass productClass)
		{
			List.Add(productClass);
		}


		public void BuildTree()
		{
			foreach (ProductClass productClass in List)
			{
				if (productClass.Parent != null)
				{
					productClass.Parent = this[productClass.Parent.ID];
					if (productClass.Parent != null)
					{
						// Children is created only when a first child arrives, so leaf items keep
						// a null Children.
						if (productClass.Parent.Children == null)
						{
							productClass.Parent.Children = new ProductClassCollection();
						}
						productClass.Parent.Children.Add(productClass);
					}
				}
			}
		}


	}
}
