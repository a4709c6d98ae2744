/*
 * Stores promotion records (a URL tied to a user) and reads statistics back from the spread_record
 * table. Writes go through a stored procedure. Reads are inline SQL run by
 * DataAccessFactory.GetDataAccess(). Wherever a user name or date is sent as a parameter, a null
 * value is replaced by string.Empty first, so the query runs and matches only rows holding an
 * empty string. The readers return null only if the data-access layer returns no DataSet.
 */
using Telnera.Com.DataAccess;
using Telnera.Com.Entity;
using Telnera.Promotion.Entity;
using System.Data;
using System.Data.SqlClient;

namespace Telnera.Promotion.DataManager {
	/// <summary>
	/// SpreadRecordManager 的摘要说明。
	/// </summary>
	public class SpreadRecordManager {
		public SpreadRecordManager() {
		}

		/// <summary>
		/// 保存一个推广记录
		/// </summary>
		/// <param name="url"></param>
		/// <param name="user"></param>
		public static void NewSpreadRecord(User user,string url) {
			// Saves one record with the URL, up to 5000 characters, and the user's ID and name.
			// user must not be null.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_NewSpreadRecord";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@url", System.Data.SqlDbType.VarChar, 5000);
			command.Parameters["@url"].Value = url;
			command.Parameters.Add("@userID", System.Data.SqlDbType.Int);
			command.Parameters["@userID"].Value = user.UserID;
			command.Parameters.Add("@UserName", System.Data.SqlDbType.VarChar, 100);
			command.Parameters["@UserName"].Value = user.UserName;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(command);
		}


		/// <summary>
		/// 得到一个用户的推广统计
		/// </summary>
		/// <param name="user"></param>
		public static DataRowCollection GetSpreadRecordByUser(User user) {
			// Counts this user's records per insertdate, newest date first. Each row has the
			// columns counts and insertdate.
			string sql = "select count(url) as counts,insertdate from spread_record where userName=@userName group by insertdate order by insertdate desc";
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,new IDataParameter[]{
				new SqlParameter("@userName",user.UserName == null ? string.Empty : user.UserName)
			});
			if(ds!=null)
				return ds.Tables[0].Rows;
			return null;
		}

		/// <summary>
		/// 按用户分组的排名
		/// </summary>
		public static DataRowCollection GetSpreadRecordGroupByUser() {
			// Ranks all users by the number of records they hold, highest count first.
			string sql = "select count(url) as counts,userName from spread_record group by userName order by counts desc";
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			if(ds!=null) 
				return ds.Tables[0].Rows;
			return null;
		}

		/// <summary>
		/// 得到一个用户的推广统计
		/// </summary>
		/// <param name="user"></param>
		public static DataRow GetAllSpreadRecordByUser(User user) {
			// A COUNT with no GROUP BY always returns exactly one row, even when the user has no
			// records, so Rows[0] holds counts = 0 in that case.
			string sql = "select count(url) as counts from spread_record where userName=@userName";
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,new IDataParameter[]{
				new SqlParameter("@userName",user.UserName == null ? string.Empty : user.UserName)
			});
			if(ds!=null)
				return ds.Tables[0].Rows[0];
			return null;
		}

		/// <summary>
		/// 得到一个用户的推广统计
		/// </summary>
		/// <param name="userName"></param>
		public static DataRowCollection GetAllSpreadRecordByUser(string userName) {
			// Unlike the overload above, this returns every record row for the name, newest
			// insertTime first, instead of a count.
			string sql = "select * from spread_record where userName=@userName order by insertTime desc";
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,new IDataParameter[]{
				new SqlParameter("@userName",userName == null ? string.Empty : userName)
			});
			if(ds!=null)
				return ds.Tables[0].Rows;
			return null;
		}

		public static DataRowCollection GetSpreadRecordByUserAndDate(User user,string insertDate) {
			// Matches the user by numeric userID rather than by name. insertDate is compared as a
			// string parameter, so it must use the same format as the stored column.
			string sql = "select * from spread_record where userID="+user.UserID+" and insertDate=@insertDate order by insertTime desc";
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,new IDataParameter[]{
				new SqlParameter("@insertDate",insertDate == null ? string.Empty : insertDate)
			});
			if(ds!=null)
				return ds.Tables[0].Rows;
			return null;
		}

	}
}
