/*
 * Records a pairing of a source and a destination path through the stored procedure
 * sp_NewStaticObject. It follows the same pattern as the other managers: a connection built from
 * the DataAccessFactory connection string, a stored-procedure command, and execution by the same
 * data-access object.
 */
using Telnera.Com.DataAccess;
using Telnera.Com.Entity;
using Telnera.Promotion.Entity;
using System.Data;
using System.Data.SqlClient;


namespace Telnera.Promotion.DataManager {
	/// <summary>
	/// StaticObjectManager 的摘要说明。
	/// </summary>
	public class StaticObjectManager {
		public StaticObjectManager() {
		}

		/// <summary>
		/// 生成一个静态文件
		/// </summary>
		/// <param name="source"></param>
		/// <param name="destination"></param>
		public static void NewStaticObject(string source,string destination) {
			// Both paths are sent as VarChar(500). The call returns nothing and does not check the
			// procedure's outcome.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_NewStaticObject";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@source",System.Data.SqlDbType.VarChar,500);
			command.Parameters["@source"].Value = source;
			command.Parameters.Add("@destination",System.Data.SqlDbType.VarChar,500);
			command.Parameters["@destination"].Value = destination;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(command);
		}

	}
}
