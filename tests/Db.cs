using System;
using System.Data;
using System.Data.SqlClient;
using Telnera.Com.Spring;
using Telnera.Promotion.DataManager;

// The tests share one database and one site: they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Telnera.Tests
{
    /// <summary>
    /// IOC initialised from the tests' Spring.Config (the SQL Server stand-in that scripts/services.sh starts).
    /// SQL here takes its values as parameters @p0, @p1, ...
    /// </summary>
    public static class Db
    {
        static readonly object init = Init();
        static long last;

        static object Init()
        {
            IOC.Initialize(AppDomain.CurrentDomain.BaseDirectory + "/Spring.Config");
            return new object();
        }

        static IDataParameter[] Parameters(object[] values)
        {
            IDataParameter[] parameters = new IDataParameter[values.Length];
            for (int i = 0; i < values.Length; i++)
                parameters[i] = new SqlParameter("@p" + i, values[i]);
            return parameters;
        }

        public static int Exec(string sql, params object[] values)
        {
            return init == null ? 0 : DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, Parameters(values));
        }

        public static object Scalar(string sql, params object[] values)
        {
            return init == null ? null : DataAccessFactory.GetDataAccess().ExecuteScalar(sql, CommandType.Text, Parameters(values));
        }

        /// <summary>A name no earlier run and no other test used.</summary>
        public static string Unique(string prefix)
        {
            lock (init)
            {
                long t = DateTime.Now.Ticks % 10000000000L;
                last = t > last ? t : last + 1;
                return prefix + last;
            }
        }
    }
}
