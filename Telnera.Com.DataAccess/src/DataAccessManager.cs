/*
 * Resolves a named object from the IOC container and returns it cast to IDataAccess.
 */
namespace Telnera.Com.DataAccess
{
    using Telnera.Com.Spring;

    public class DataAccessManager
    {
        public static IDataAccess GetDataAccess(string dataAccessName)
        {
            return (IDataAccess)IOC.GetObject(dataAccessName);
        }
    }
}
