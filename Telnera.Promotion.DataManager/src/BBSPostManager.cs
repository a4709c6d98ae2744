/*
 * Creates, deletes, lists and edits forum posts. Most operations use stored-procedure commands,
 * while the status queries use text SQL, and everything runs through the data-access object from
 * DataAccessFactory. The class keeps no state of its own. The paged listing returns rows and fills
 * the total page and row counts through ref arguments. GetCheckPost lists up to 2000 posts whose
 * status is 0, and UpdatePostStatus sets a post's status by ID, which decides whether the post
 * appears in that list.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Telnera.Com.DataAccess;

namespace Telnera.Promotion.DataManager
{
    /// <summary>
    /// BBSPostManager 的摘要说明。
    /// </summary>
    public class BBSPostManager
    {
        public BBSPostManager()
        {
        }

        /// <summary>
		/// 增加论坛帖子
		/// </summary>
        public static int NewPost(Entity.BBSPost post)
        {
            // Inserts a post through sp_NewPost and returns the procedure's scalar as an int.
            // Unlike ActionManager.NewPost, no exception is caught, so database errors reach the
            // caller. A null CreateUser throws before the call is made.
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "sp_NewPost";
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@topicID", SqlDbType.Int);
            cmd.Parameters["@topicID"].Value = post.TopicID;
            cmd.Parameters.Add("@UserID", SqlDbType.Int);
            cmd.Parameters["@UserID"].Value = post.CreateUser.UserID;
            cmd.Parameters.Add("@UserName", SqlDbType.NVarChar, 100);
            cmd.Parameters["@UserName"].Value = post.CreateUser.UserName;

            cmd.Parameters.Add("@ExpressionImage", SqlDbType.NVarChar, 50);
            cmd.Parameters["@ExpressionImage"].Value = post.ExpressionImage;

            cmd.Parameters.Add("@content", SqlDbType.Text);
            cmd.Parameters["@content"].Value = post.Content;
            return Convert.ToInt32(DataAccessFactory.GetDataAccess().ExecuteScalar(cmd));
        }

		/// <summary>
		/// 删除指定帖子
		/// </summary>
        public static void DeletePost(int topicID, int postID)
        {
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "sp_DeletePost";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@topicID", SqlDbType.Int);
            cmd.Parameters["@topicID"].Value = topicID;
            cmd.Parameters.Add("@postID", SqlDbType.Int);
            cmd.Parameters["@postID"].Value = postID;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);
        }

        /// <summary>
		/// 获得指定论坛主题下的帖子
		/// </summary>
        /// <param name="topicID">论坛主题ID</param>
        /// <param name="currentPage">当前得到第几页的数据</param>
        /// <param name="pageSize">每页显示记录条数</param>
        /// <param name="pages">返回总共的页数</param>
        /// <param name="count">返回总共的记录条数</param>
        public static DataRowCollection GetPostsByTopicID(int topicID, int currentPage, int pageSize, ref int pages, ref int count)
        {
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "sp_GetPostByTopicID";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@topicID", SqlDbType.Int);
            cmd.Parameters["@topicID"].Value = topicID;
            cmd.Parameters.Add("@currentpage", SqlDbType.Int);
            cmd.Parameters["@currentpage"].Value = currentPage;
            cmd.Parameters.Add("@pagesize", SqlDbType.Int);
            cmd.Parameters["@pagesize"].Value = pageSize;
            cmd.Parameters.Add("@allpage", SqlDbType.Int);
            cmd.Parameters["@allpage"].Direction = ParameterDirection.Output;
            cmd.Parameters.Add("@allrow", SqlDbType.Int);
            cmd.Parameters["@allrow"].Direction = ParameterDirection.Output;
            // A connection in the Broken state must be closed before Open can succeed. A freshly
            // created connection is Closed, so it is opened here before the command runs.
            if (conn.State == ConnectionState.Broken)
                conn.Close();
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
            // If the procedure leaves an output NULL, pages or count keeps whatever value the
            // caller passed in.
            if (cmd.Parameters["@allpage"].Value != DBNull.Value)
                pages = Convert.ToInt32(cmd.Parameters["@allpage"].Value);
            if (cmd.Parameters["@allrow"].Value != DBNull.Value)
                count = Convert.ToInt32(cmd.Parameters["@allrow"].Value);
            // Returns null when no DataSet comes back, and otherwise the rows of its first table.
            if (ds != null)
                return ds.Tables[0].Rows;
            return null;
        }

		/// <summary>
		/// 更新帖子的修改时间
		/// </summary>
        public static void UpdatePostTime(int id, string newTime)
        {
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "sp_UpdatePostTime";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@ID", SqlDbType.Int);
            cmd.Parameters["@ID"].Value = id;
            cmd.Parameters.Add("@postTime", SqlDbType.NVarChar, 200);
            // The new time is passed as free text of up to 200 characters. No format is checked
            // here, so the procedure receives the string exactly as given.
            cmd.Parameters["@postTime"].Value = newTime;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);
        }

        public static DataRowCollection GetCheckPost()
        {
            // with(nolock) reads without waiting for locks held by writers, so rows that are not
            // yet committed can appear. There is no order by, so when more than 2000 posts have
            // status 0, which ones come back is not defined.
            string sql = "select top 2000 * from bbsPost with(nolock) where status=0";
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
            return ds.Tables[0].Rows;
        }

		/// <summary>
		/// 更新帖子的发帖人
		/// </summary>
        public static void UpdatePostUser(int id, string userName)
        {
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "sp_UpdatePostUser";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@ID", SqlDbType.Int);
            cmd.Parameters["@ID"].Value = id;
            cmd.Parameters.Add("@userName", SqlDbType.NVarChar, 200);
            cmd.Parameters["@userName"].Value = userName;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// 更新帖子的状态
        /// </summary>
        public static void UpdatePostStatus(int postID, int status)
        {
            // Both values are ints joined into the SQL. Setting any status other than 0 removes
            // the post from what GetCheckPost returns.
            string sql = "update bbspost set status=" + status + " where id=" + postID;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null);
        }
    }
}
