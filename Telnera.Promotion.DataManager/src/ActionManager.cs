/*
 * Reads and writes promotion actions and the posts under them. Each static method builds either a
 * stored-procedure command or a concatenated SQL text and hands it to the data-access object
 * returned by DataAccessFactory.GetDataAccess(). Inserts and deletes go through stored procedures
 * with typed parameters. The lookup by ID, the listing of actions that have not yet ended, and the
 * click counter use text queries against the content table. The methods keep no state between
 * calls, and the paged listing returns its totals through ref arguments filled from output
 * parameters.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Telnera.Promotion.Entity;
using Telnera.Com.DataAccess;

namespace Telnera.Promotion.DataManager
{
	/// <summary>
	/// ActionManager 的摘要说明。
	/// </summary>
	public class ActionManager
	{
        private static Com.DataAccess.IDataAccess DA = DataAccessFactory.GetDataAccess();

		public ActionManager()
		{
		}

        /// <summary>
        /// Inserts an action through sp_NewAction and returns the scalar the procedure produces,
        /// converted to int. The company ID and name are read from action.Company, so a null
        /// Company throws before the database is reached.
        /// </summary>
        public static int NewAction(Entity.Action action)
        {
            // This method never opens the connection itself; it only attaches it to the command
            // that is passed to the data-access layer.
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "sp_NewAction";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Title", SqlDbType.NVarChar, 100);
            cmd.Parameters["@Title"].Value = action.Title;
            cmd.Parameters.Add("@ClassID", SqlDbType.Int);
            cmd.Parameters["@ClassID"].Value = action.ClassID;
            cmd.Parameters.Add("@ProvinceID", SqlDbType.Int);
            cmd.Parameters["@ProvinceID"].Value = action.ProvinceID;
            cmd.Parameters.Add("@CityID", SqlDbType.Int);
            cmd.Parameters["@CityID"].Value = action.CityID;
            cmd.Parameters.Add("@Start_Time", SqlDbType.NVarChar, 50);
            // Dates are sent as text in yyyy-MM-dd form, so the time of day is dropped. The
            // fixed-width string also sorts in date order, which the End_Time text comparison in
            // GetEffectiveAction relies on.
            cmd.Parameters["@Start_Time"].Value = action.Start_Time.ToString("yyyy-MM-dd");
            cmd.Parameters.Add("@End_Time", SqlDbType.NVarChar, 50);
            cmd.Parameters["@End_Time"].Value = action.End_Time.ToString("yyyy-MM-dd");
            cmd.Parameters.Add("@content", SqlDbType.Text);
            cmd.Parameters["@content"].Value = action.Content;
            cmd.Parameters.Add("@CompanyID", SqlDbType.Int);
            cmd.Parameters["@CompanyID"].Value = action.Company.UserID;
            cmd.Parameters.Add("@CompanyName", SqlDbType.NVarChar, 200);
            cmd.Parameters["@CompanyName"].Value = action.Company.RealName;
            return Convert.ToInt32(DataAccessFactory.GetDataAccess().ExecuteScalar(cmd));
        }

        /// <summary>
        /// Returns the content rows whose id equals actionID, which is an empty collection when
        /// none match. The first table of the returned DataSet is read without a check.
        /// </summary>
        public static DataRowCollection GetActionsByID(int actionID)
        {
            string sql = "select * from content where id=" + actionID;
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
            return ds.Tables[0].Rows;
        }

        /// <summary>
		/// 增加促销活动帖子
		/// </summary>
        public static int NewPost(ActionPost post)
        {
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "sp_NewActionPost";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@ActionID", SqlDbType.Int);
            cmd.Parameters["@ActionID"].Value = post.ActionID;
            cmd.Parameters.Add("@content", SqlDbType.NVarChar, 2000);
            cmd.Parameters["@content"].Value = post.Content;
            cmd.Parameters.Add("@UserID", SqlDbType.Int);
            // The user fields are read before the try block, so a null post.user throws out of
            // this method instead of being logged.
            cmd.Parameters["@UserID"].Value = post.user.UserID;
            cmd.Parameters.Add("@UserName", SqlDbType.NVarChar, 100);
            cmd.Parameters["@UserName"].Value = post.user.UserName;
            // Any exception from the insert is logged through Com.Log.Log.Info and turned into a
            // return value of 0. Callers therefore cannot tell a failed insert from a procedure
            // that returned 0.
            try
            {
                return Convert.ToInt32(DataAccessFactory.GetDataAccess().ExecuteScalar(cmd));
            }
            catch (Exception ee)
            {
                Com.Log.Log.Info(ee.ToString());
                return 0;
            }
        }

		/// <summary>
		/// 删除指定帖子
		/// </summary>
        public static void DeletePost(int actionID, int postID)
        {
            // Passes both IDs to sp_DeleteActionPost, and nothing is reported back about which
            // rows were affected.
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "sp_DeleteActionPost";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@ActionID", SqlDbType.Int);
            cmd.Parameters["@ActionID"].Value = actionID;
            cmd.Parameters.Add("@postID", SqlDbType.Int);
            cmd.Parameters["@postID"].Value = postID;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);
        }

		/// <summary>
		/// 获得有效的活动
		/// </summary>
        public static DataRowCollection GetEffectiveAction(int classID, int provinceID, int cityID)
        {
            // The query starts with "where 1=1" so that each optional filter can be appended as "
            // and ..." without tracking whether it is the first condition. Any filter argument of
            // 0 or less is skipped. For example, classID=3, provinceID=0 and cityID=0 yield "where
            // 1=1 and classID=3 and End_Time>=" followed by today's date.
            string sql = "select * from content where 1=1";
            if (classID > 0)
                sql += " and classID=" + classID;
            if (provinceID > 0)
                sql += " and provinceID=" + provinceID;
            if (cityID > 0)
                sql += " and cityID=" + cityID;
            // Only actions whose End_Time is today or later are kept. Today is compared as
            // yyyy-MM-dd text, which is the format NewAction stores.
            sql += " and End_Time>='" + DateTime.Today.ToString("yyyy-MM-dd") + "'";
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
            return ds.Tables[0].Rows;
        }

		/// <summary>
		/// 更新活动点击，增加一至二十之间的随机数
		/// </summary>
        public static void UpdateActionClickNum(int actionID)
        {
            Random rnd = new Random();
            // The upper bound of Random.Next is exclusive, so each call adds between 1 and 19 to
            // clickNum.
            int clickNum = rnd.Next(1, 20);
            string sql = "update content set clickNum = clickNum+" + clickNum + " where id=" + actionID;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text);
        }

		/// <summary>
		/// 获得活动的帖子
		/// </summary>
        /// <param name="actionID">活动ID</param>
        /// <param name="currentPage">当前得到第几页的数据</param>
        /// <param name="pageSize">每页显示记录条数</param>
        /// <param name="pages">返回总共的页数</param>
        /// <param name="count">返回总共的记录条数</param>
        public static DataRowCollection GetActionPostByActionID(int actionID, int currentPage, int pageSize, ref int pages, ref int count)
        {
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "sp_GetActionPostByActionID";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@actionID", SqlDbType.Int);
            cmd.Parameters["@actionID"].Value = actionID;
            cmd.Parameters.Add("@currentpage", SqlDbType.Int);
            cmd.Parameters["@currentpage"].Value = currentPage;
            cmd.Parameters.Add("@pagesize", SqlDbType.Int);
            cmd.Parameters["@pagesize"].Value = pageSize;
            cmd.Parameters.Add("@allpage", SqlDbType.Int);
            // @allpage and @allrow are output parameters. They are read only after ExecuteDataSet
            // has run the procedure.
            cmd.Parameters["@allpage"].Direction = ParameterDirection.Output;
            cmd.Parameters.Add("@allrow", SqlDbType.Int);
            cmd.Parameters["@allrow"].Direction = ParameterDirection.Output;
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
            // If the procedure leaves an output NULL, pages or count keeps whatever value the
            // caller passed in.
            if (cmd.Parameters["@allpage"].Value != DBNull.Value)
                pages = Convert.ToInt32(cmd.Parameters["@allpage"].Value);
            if (cmd.Parameters["@allrow"].Value != DBNull.Value)
                count = Convert.ToInt32(cmd.Parameters["@allrow"].Value);
            // Returns null instead of rows when the data-access call returns no DataSet, so
            // callers must handle both a null and an empty collection.
            if (ds != null)
                return ds.Tables[0].Rows;
            return null;
        }
	}
}
