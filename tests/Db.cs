using System;
using System.Data;
using Telnera.Com.Spring;
using Telnera.Promotion.DataManager;

namespace Telnera.Tests
{
    /// <summary>
    /// IOC initialised from the tests' Spring.Config (the SQL Server stand-in that scripts/services.sh starts).
    /// </summary>
    public static class Db
    {
        static readonly object init = Init();

        static object Init()
        {
            IOC.Initialize(AppDomain.CurrentDomain.BaseDirectory + "/Spring.Config");
            return true;
        }

        public static int Exec(string sql)
        {
            return init == null ? 0 : DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null);
        }

        public static object Scalar(string sql)
        {
            return init == null ? null : DataAccessFactory.GetDataAccess().ExecuteScalar(sql, CommandType.Text, null);
        }

        /// <summary>A name no earlier run used.</summary>
        public static string Unique(string prefix)
        {
            return prefix + DateTime.Now.Ticks.ToString().Substring(8);
        }
    }
}
