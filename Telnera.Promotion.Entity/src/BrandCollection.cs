/*
 * Maps brand IDs to Brand objects in a synchronized Hashtable; reading an absent ID returns null,
 * and setting an existing ID replaces the stored brand.
 */
using System.Collections;

namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// BrandCollection 的摘要说明。
	/// </summary>
	public class BrandCollection	
	{
	

		private Hashtable m_BrandHash = Hashtable.Synchronized(new Hashtable());

		public Brand this[int brandID]
		{
			get
			{
				return (Brand)m_BrandHash[brandID];
			}
			set
			{
				m_BrandHash[brandID] = value;
			}
		}

	}
}
