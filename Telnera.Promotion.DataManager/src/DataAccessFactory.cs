/*
 * Resolves the "database" object from the IOC container as IDataAccess on every call.
 */
using Telnera.Com.Spring;
using Telnera.Com.DataAccess;

namespace Telnera.Promotion.DataManager
{
	public class DataAccessFactory
	{
		public static IDataAccess GetDataAccess()
		{
			return (IDataAccess)IOC.GetObject("database");
		}

		
	}
}
