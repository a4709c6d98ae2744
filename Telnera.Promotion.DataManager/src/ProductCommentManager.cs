/*
 * Reads and writes product comments and their replies in SQL Server, covering inserts, edits,
 * status changes, deletion and paged listings. Most methods bind a SqlCommand to a new
 * SqlConnection built from the factory's connection string, name a stored procedure, and fill
 * typed parameters. They then hand the command to the helper returned by
 * DataAccessFactory.GetDataAccess(), which executes it. A few methods send inline SQL text through
 * the same helper. Paged readers copy output parameters back into ref arguments after execution
 * and return the first result table's rows. The only shared state is a static cache of hot comment
 * rows, so the methods need no particular call order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Telnera.Com.DataAccess;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.DataManager
{
    /// <summary>
    /// 商品点评数据管理类
    /// </summary>
    public class ProductCommentManager
    {
        /// <summary>
        ///  添加商品点评
        /// </summary>
        /// <param name="comment"></param>
        /// <returns></returns>
        public static int NewProductComment(ProductComment comment)
        {
            //1、新增点评
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            // Parameters are matched to the stored procedure by name, so each name and type here
            // has to match what sp_NewProductComment declares.
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_NewProductComment";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@productID", SqlDbType.Int);
            cmd.Parameters["@productID"].Value = comment.ProductID;
            cmd.Parameters.Add("@score", SqlDbType.Int);
            cmd.Parameters["@score"].Value = comment.Score;
            cmd.Parameters.Add("@money", SqlDbType.Float);
            cmd.Parameters["@money"].Value = comment.Money;
            cmd.Parameters.Add("@buyTime", SqlDbType.VarChar,100);
            cmd.Parameters["@buyTime"].Value = comment.BuyTime;
            cmd.Parameters.Add("@title", SqlDbType.VarChar,200);
            cmd.Parameters["@title"].Value = comment.Title;
            cmd.Parameters.Add("@comment", SqlDbType.VarChar,5000);
            cmd.Parameters["@comment"].Value = comment.Comment;
            cmd.Parameters.Add("@keyword", SqlDbType.VarChar,500);
            // The comment's Tag property is what the procedure receives as @keyword.
            cmd.Parameters["@keyword"].Value = comment.Tag;
            cmd.Parameters.Add("@imageList", SqlDbType.VarChar,500);
            cmd.Parameters["@imageList"].Value = comment.ImageList;
            cmd.Parameters.Add("@userID", SqlDbType.Int);
            // Writer is dereferenced with no check, so a comment without a Writer throws
            // NullReferenceException here, before any database call is made.
            cmd.Parameters["@userID"].Value = comment.Writer.UserID;
            cmd.Parameters.Add("@UserName", SqlDbType.VarChar,100);
            cmd.Parameters["@UserName"].Value = comment.Writer.UserName;
            cmd.Parameters.Add("@insertTime", SqlDbType.VarChar, 100);
            cmd.Parameters["@insertTime"].Value = comment.InsertTime;
            cmd.Parameters.Add("@url", SqlDbType.VarChar, 500);
            cmd.Parameters["@url"].Value = comment.URL;
            // Convert.ToInt32 turns the scalar into the return value. For example, an int or
            // decimal 42 selected by the procedure becomes 42. A null object becomes 0, and
            // DBNull.Value throws InvalidCastException.
            return Convert.ToInt32( DataAccessFactory.GetDataAccess().ExecuteScalar(cmd));
        }

        /// <summary>
        /// 更改商品点评
        /// </summary>
        /// <param name="comment"></param>
        /// <returns></returns>
        public static void UpdateProductComment(ProductComment comment)
        {
            // Edits the comment identified by comment.ID. Only score, money, buy time, text, image
            // list and insert time are passed. Title, tag, URL, product and writer are not sent,
            // so this call cannot change them through its parameters.
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_UpdateProductComment";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@commentID", SqlDbType.Int);
            cmd.Parameters["@commentID"].Value = comment.ID;
            cmd.Parameters.Add("@score", SqlDbType.Int);
            cmd.Parameters["@score"].Value = comment.Score;
            cmd.Parameters.Add("@money", SqlDbType.Float);
            cmd.Parameters["@money"].Value = comment.Money;
            cmd.Parameters.Add("@buyTime", SqlDbType.VarChar, 100);
            cmd.Parameters["@buyTime"].Value = comment.BuyTime;
            cmd.Parameters.Add("@comment", SqlDbType.VarChar, 5000);
            cmd.Parameters["@comment"].Value = comment.Comment;
            cmd.Parameters.Add("@imageList", SqlDbType.VarChar, 500);
            cmd.Parameters["@imageList"].Value = comment.ImageList;
            cmd.Parameters.Add("@insertTime", SqlDbType.VarChar, 100);
            cmd.Parameters["@insertTime"].Value = comment.InsertTime;
            // The affected-row count is discarded, so updating an ID that matches nothing gives
            // the caller no signal.
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// 更改点评回复
        /// </summary>
        /// <param name="comment"></param>
        /// <returns></returns>
        public static void UpdateReply(ProductComment comment,string accountName)
        {
            // Changes the text of an existing reply, located by comment.ID. The account name is
            // passed separately from the ProductComment object.
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_UpdateCommentReply";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@commentID", SqlDbType.Int);
            // comment.ID here is the reply's own id, not the parent comment's id.
            // NewProductCommentReply is the method that uses Parent.ID.
            cmd.Parameters["@commentID"].Value = comment.ID;
            cmd.Parameters.Add("@comment", SqlDbType.VarChar, 5000);
            cmd.Parameters["@comment"].Value = comment.Comment;
            cmd.Parameters.Add("@accountName", SqlDbType.VarChar, 100);
            cmd.Parameters["@accountName"].Value = accountName;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);
        }
        /// <summary>
        /// 增加点评回复
        /// </summary>
        /// <param name="comment"></param>
        /// <returns></returns>
        public static int NewProductCommentReply(ProductComment comment,string accountName)
        {
            // A reply is carried as a ProductComment. Parent must be set, and its ID links the
            // reply to the comment it answers. The reply text travels in Comment.
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_NewProductCommentReply";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@parentID", SqlDbType.Int);
            // Parent and Writer are both dereferenced without checks, so either one being null
            // throws before the procedure runs.
            cmd.Parameters["@parentID"].Value = comment.Parent.ID;
            cmd.Parameters.Add("@reply", SqlDbType.VarChar, 5000);
            cmd.Parameters["@reply"].Value = comment.Comment;
            cmd.Parameters.Add("@userID", SqlDbType.Int);
            cmd.Parameters["@userID"].Value = comment.Writer.UserID;
            cmd.Parameters.Add("@UserName", SqlDbType.VarChar, 100);
            cmd.Parameters["@UserName"].Value = comment.Writer.UserName;
            cmd.Parameters.Add("@accountName", SqlDbType.VarChar, 100);
            cmd.Parameters["@accountName"].Value = accountName;
            // The scalar is converted in the same way as in NewProductComment: a null result
            // becomes 0 and DBNull throws.
            return Convert.ToInt32(DataAccessFactory.GetDataAccess().ExecuteScalar(cmd));
        }

        #region 静态热门商品点评
        //点评静态缓存
        private static DateTime m_GetLatestHotProductCommentTime;
        /// <summary>
        /// Holds the cached hot-comment rows. Null means nothing has been loaded yet, and it forces
        /// a load on the next call.
        /// </summary>
        private static DataRowCollection m_GetLatestHotProductCommentDRC;
        /// <summary>
        /// Maximum age of the cache. Elapsed time since the last load is compared against this span
        /// to decide whether to reload.
        /// </summary>
        private static TimeSpan m_GetLatestHotProductCommentTS;

        /// <summary>
        /// Returns the hot comment rows, reloading them through GetLatestHotProductComment2 when
        /// the cache is empty or stale. Otherwise it returns the same collection that earlier
        /// callers received.
        /// </summary>
        public static DataRowCollection GetLatestHotProductComment()
        {
            // Reloads when nothing is cached, or when strictly more than the span has passed. For
            // example, with a five-minute span and a load at 10:00, a call at 10:03 returns the
            // cached rows and a call at 10:06 queries again.
            if (m_GetLatestHotProductCommentDRC == null || DateTime.Now.Subtract(m_GetLatestHotProductCommentTime) > m_GetLatestHotProductCommentTS)
            {
                // The timestamp is set before the query runs. If the query throws, the time has
                // already moved forward but the rows field keeps its old value. When that old
                // value is null, the null check still forces a retry on the next call.
                m_GetLatestHotProductCommentTime = DateTime.Now;
                m_GetLatestHotProductCommentDRC = GetLatestHotProductComment2();
            }
            // Every caller gets the same DataRowCollection reference. Any change a caller makes to
            // these rows is seen by all later callers until the next reload.
            return m_GetLatestHotProductCommentDRC;
      }

        /// <summary>
        /// Runs the uncached query for GetLatestHotProductComment. The cache wrapper is its only
        /// caller in this class.
        /// </summary>
        private static DataRowCollection GetLatestHotProductComment2()
        {
            // The inner query picks the ten products with the highest latestCommentID, along with
            // their name and image path renamed to productName and productImage. The nolock hints
            // let the read skip locks, so it may see uncommitted rows.
            string sql = "select a.*,b.* from (select top 10 name as productName,ImagePath as productImage,latestCommentID from product with(nolock) order by latestCommentID desc) a ";
            // The join keeps only products whose latest comment row exists and has status 1. The
            // result can therefore hold fewer than ten rows. For example, if three of those ten
            // latest comments have another status, seven rows come back.
            sql += "join productComment  b with(nolock) on a.latestCommentID=b.id where b.status=1";
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
            // Each row carries the three product columns followed by every productComment column.
            return ds.Tables[0].Rows;
        }
        #endregion


        /// <summary>
        /// 获取产品点评
        /// </summary>
        /// <param name="classid">类型ID</param>
        /// <param name="brushType">刷新依据(1为按回复时间2为按回复时间，3为按量)</param>
        /// <param name="currentPage">当前页</param>
        /// <param name="currentPage">页大小</param>
        /// <param name="pages">总页数</param> 
        /// <returns></returns>
        public static DataRowCollection GetProductCommentByClass(int level, int classID, int brushType, int currentPage, int pageSize, ref int pages)
        {
            // Returns one page of comments for a class level and class ID. brushType, currentPage
            // and pageSize go to sp_GetProductCommentByClass unchanged, and the procedure decides
            // the ordering and paging.
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_GetProductCommentByClass";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@level", SqlDbType.Int);
            cmd.Parameters["@level"].Value = level;
            cmd.Parameters.Add("@classID", SqlDbType.Int);
            cmd.Parameters["@classID"].Value = classID;
            cmd.Parameters.Add("@brushType", SqlDbType.Int);
            cmd.Parameters["@brushType"].Value = brushType;
            cmd.Parameters.Add("@currentpage", SqlDbType.Int);
            cmd.Parameters["@currentpage"].Value = currentPage;
            cmd.Parameters.Add("@pagesize", SqlDbType.Int);
            cmd.Parameters["@pagesize"].Value = pageSize;
            cmd.Parameters.Add("@allpage", SqlDbType.Int);
            // Output parameters are filled only after the command has run, which is why @allpage
            // is read after ExecuteDataSet.
            cmd.Parameters["@allpage"].Direction = ParameterDirection.Output;
            DataSet ds=DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
            // When the procedure leaves @allpage as NULL, pages keeps whatever the caller passed
            // in. This is why it is a ref argument that the caller must initialise.
            if (cmd.Parameters["@allpage"].Value != DBNull.Value)
                pages = Convert.ToInt32(cmd.Parameters["@allpage"].Value);
            // A null DataSet from the helper becomes a null return, so callers must check for null
            // before using the rows.
            if (ds != null)
                return ds.Tables[0].Rows;
            return null;
        }

        /// <summary>
        /// 按类型查询产品点评
        /// </summary>
        /// <param name="level"></param>
        /// <param name="classID"></param>
        /// <param name="brandID"></param>
        /// <param name="brushType"></param>
        /// <param name="currentPage"></param>
        /// <param name="pageSize"></param>
        /// <param name="pages"></param>
        /// <returns></returns>
        public static DataRowCollection GetProductCommentByClassAndBrand(int level, int classID,int brandID, int brushType, int currentPage, int pageSize, ref int pages)
        {
            // Works like GetProductCommentByClass but also filters by brand, using
            // sp_GetProductCommentByClass2 with an extra @brandID parameter.
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_GetProductCommentByClass2";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@level", SqlDbType.Int);
            cmd.Parameters["@level"].Value = level;
            cmd.Parameters.Add("@classID", SqlDbType.Int);
            cmd.Parameters["@classID"].Value = classID;
            cmd.Parameters.Add("@brandID", SqlDbType.Int);
            cmd.Parameters["@brandID"].Value = brandID;
            cmd.Parameters.Add("@brushType", SqlDbType.Int);
            cmd.Parameters["@brushType"].Value = brushType;
            cmd.Parameters.Add("@currentpage", SqlDbType.Int);
            cmd.Parameters["@currentpage"].Value = currentPage;
            cmd.Parameters.Add("@pagesize", SqlDbType.Int);
            cmd.Parameters["@pagesize"].Value = pageSize;
            cmd.Parameters.Add("@allpage", SqlDbType.Int);
            cmd.Parameters["@allpage"].Direction = ParameterDirection.Output;
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
            if (cmd.Parameters["@allpage"].Value != DBNull.Value)
                pages = Convert.ToInt32(cmd.Parameters["@allpage"].Value);
            if (ds != null)
                return ds.Tables[0].Rows;
            return null;
        }

        /// <summary>
        /// 获取品牌点评
        /// </summary>
        /// <param name="classid">类型ID</param>
        /// <param name="brushType">刷新依据(1为按回复时间2为按回复时间，3为按量)</param>
        /// <param name="currentPage">当前页</param>
        /// <param name="currentPage">页大小</param>
        /// <param name="pages">总页数</param> 
        /// <returns></returns>
        public static DataRowCollection GetProductCommentByBrand(int brandID, int brushType, int currentPage, int pageSize, ref int pages)
        {
            // Brand-only lookup: passes 0 for both level and classID to the class-and-brand
            // procedure. How zero is treated is up to that procedure.
            return ProductCommentManager.GetProductCommentByClassAndBrand(0, 0, brandID, brushType, currentPage, pageSize, ref pages);
        }

        /// <summary>
        /// 根据产品ID，取得相关产品点评
        /// </summary>
        /// <param name="pid">产品ID</param>
        /// <param name="brushType">刷新依据(1为按回复时间2为按回复时间，3为按量)</param>
        /// <param name="currentPage"></param>
        /// <param name="pageSize"></param>
        /// <param name="pages"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        public static DataRowCollection GetCommentByProductID(int pid, int brushType, int currentPage, int pageSize, ref int pages,ref int rowCount,ref int allComment)
        {
            // Pages a product's comments. It returns three totals through ref arguments: page
            // count, row count and a comment count.
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_GetCommentByProductID";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@productID", SqlDbType.Int);
            cmd.Parameters["@productID"].Value = pid;
            cmd.Parameters.Add("@brushtype", SqlDbType.Int);
            cmd.Parameters["@brushtype"].Value = brushType;
            cmd.Parameters.Add("@currentpage", SqlDbType.Int);
            cmd.Parameters["@currentpage"].Value = currentPage;
            cmd.Parameters.Add("@pagesize", SqlDbType.Int);
            cmd.Parameters["@pagesize"].Value = pageSize;
            cmd.Parameters.Add("@allpage", SqlDbType.Int);
            cmd.Parameters["@allpage"].Direction = ParameterDirection.Output;
            cmd.Parameters.Add("@allRow", SqlDbType.Int);
            cmd.Parameters["@allRow"].Direction = ParameterDirection.Output;
            cmd.Parameters.Add("@allComment", SqlDbType.Int);
            cmd.Parameters["@allComment"].Direction = ParameterDirection.Output;
            DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
            // Each output is copied only when it is not NULL, independently of the others. For
            // example, a NULL @allpage with @allRow of 25 leaves pages unchanged and sets rowCount
            // to 25.
            if (cmd.Parameters["@allpage"].Value != DBNull.Value)
                pages = Convert.ToInt32(cmd.Parameters["@allpage"].Value);
            if (cmd.Parameters["@allRow"].Value != DBNull.Value)
                rowCount = Convert.ToInt32(cmd.Parameters["@allRow"].Value);
            if (cmd.Parameters["@allComment"].Value != DBNull.Value)
                allComment = Convert.ToInt32(cmd.Parameters["@allComment"].Value);
            if (ds != null)
                return ds.Tables[0].Rows;
            return null;
        }

        /// <summary>
        /// 根据点评ID，查询点评及其回复
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static DataRowCollection GetCommentByID(int id)
        {
            // Fetches a comment together with its replies by comment id.
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_GetCommentByID";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@id", SqlDbType.Int);
            cmd.Parameters["@id"].Value = id;
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
            // Tables[0] is indexed directly, so a null DataSet or a DataSet with no tables throws
            // instead of returning null.
            return ds.Tables[0].Rows;
        }
      

        /// <summary>
        /// 根据用户ID，查询点评及其回复
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static DataRowCollection GetCommentByUserID(int userID, int currentPage, int pageSize, ref int pages)
        {
            // Pages the comments written by one user, returning the page count through pages under
            // the same NULL rule as the other paged readers.
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_GetCommentByUserID";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@userID", SqlDbType.Int);
            cmd.Parameters["@userID"].Value = userID;
            cmd.Parameters.Add("@currentpage", SqlDbType.Int);
            cmd.Parameters["@currentpage"].Value = currentPage;
            cmd.Parameters.Add("@pagesize", SqlDbType.Int);
            cmd.Parameters["@pagesize"].Value = pageSize;
            cmd.Parameters.Add("@allpage", SqlDbType.Int);
            cmd.Parameters["@allpage"].Direction = ParameterDirection.Output;
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
            if (cmd.Parameters["@allpage"].Value != DBNull.Value)
                pages = Convert.ToInt32(cmd.Parameters["@allpage"].Value);
            if (ds != null)
                return ds.Tables[0].Rows;
            return null;
        }

        /// <summary>
        /// 根据点评标签查询点评及其回复
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static DataRowCollection GetCommentByTagID(int tagID, int currentPage, int pageSize, ref int pages)
        {
            // Pages the comments attached to one tag id, with pages handled in the same way as the
            // other paged readers.
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_GetCommentByTagID";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@tagID", SqlDbType.Int);
            cmd.Parameters["@tagID"].Value = tagID;
            cmd.Parameters.Add("@currentpage", SqlDbType.Int);
            cmd.Parameters["@currentpage"].Value = currentPage;
            cmd.Parameters.Add("@pagesize", SqlDbType.Int);
            cmd.Parameters["@pagesize"].Value = pageSize;
            cmd.Parameters.Add("@allpage", SqlDbType.Int);
            cmd.Parameters["@allpage"].Direction = ParameterDirection.Output;
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
            if (cmd.Parameters["@allpage"].Value != DBNull.Value)
                pages = Convert.ToInt32(cmd.Parameters["@allpage"].Value);
            if (ds != null)
                return ds.Tables[0].Rows;
            return null;
        }

        /// <summary>
        /// 获取最新点评
        /// </summary>
        /// <param name="currentPage"></param>
        /// <param name="pageSize"></param>
        /// <param name="pages"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static DataRowCollection GetLatestProductComment(int currentPage, int pageSize, ref int pages,ref int count)
        {
            // Pages the newest comments across all products, returning page count and total rows
            // through the two ref arguments.
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_GetLatestProductComment";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@currentpage", SqlDbType.Int);
            cmd.Parameters["@currentpage"].Value = currentPage;
            cmd.Parameters.Add("@pagesize", SqlDbType.Int);
            cmd.Parameters["@pagesize"].Value = pageSize;
            cmd.Parameters.Add("@allpage", SqlDbType.Int);
            cmd.Parameters["@allpage"].Direction = ParameterDirection.Output;
            // This procedure's output is named @allrow in lower case. Names are matched against
            // the procedure's own parameter list, so this spelling must match
            // sp_GetLatestProductComment.
            cmd.Parameters.Add("@allrow", SqlDbType.Int);
            cmd.Parameters["@allrow"].Direction = ParameterDirection.Output;
            DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
            if (cmd.Parameters["@allpage"].Value != DBNull.Value)
                pages = Convert.ToInt32(cmd.Parameters["@allpage"].Value);
            if (cmd.Parameters["@allrow"].Value != DBNull.Value)
                count = Convert.ToInt32(cmd.Parameters["@allrow"].Value);
            if (ds != null)
                return ds.Tables[0].Rows;
            return null;
        }


        /// <summary>
        /// 根据关键词ID，查询点评及其回复
        /// </summary>
        /// <param name="keyword"></param>
        ///  <param name="level"></param>
        /// <param name="currentPage"></param>
        /// <param name="pageSize"></param>
        /// <param name="pages"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        public static DataRowCollection GetProductCommentByKeyword(string keyword, int level,int classID,int brushType, int currentPage, int pageSize, ref int pages,ref int rowCount)
        {
            // Keyword search filtered by class level and class ID. It has eight parameters against
            // seven in the brand overload below, so each call site binds to one overload at
            // compile time by its arguments.
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_GetProductCommentByKeyword";
            cmd.CommandType = CommandType.StoredProcedure;
            // The keyword is declared as VarChar of size 50, a smaller limit than the text fields
            // used on insert.
            cmd.Parameters.Add("@keyword", SqlDbType.VarChar,50);
            cmd.Parameters["@keyword"].Value = keyword;
            cmd.Parameters.Add("@level", SqlDbType.Int);
            cmd.Parameters["@level"].Value = level;
            cmd.Parameters.Add("@classID", SqlDbType.Int);
            cmd.Parameters["@classID"].Value = classID;
            cmd.Parameters.Add("@brushType", SqlDbType.Int);
            cmd.Parameters["@brushType"].Value = brushType;
            cmd.Parameters.Add("@currentpage", SqlDbType.Int);
            cmd.Parameters["@currentpage"].Value = currentPage;
            cmd.Parameters.Add("@pagesize", SqlDbType.Int);
            cmd.Parameters["@pagesize"].Value = pageSize;
            cmd.Parameters.Add("@allpage", SqlDbType.Int);
            cmd.Parameters["@allpage"].Direction = ParameterDirection.Output;
            cmd.Parameters.Add("@rowCount", SqlDbType.Int);
            cmd.Parameters["@rowCount"].Direction = ParameterDirection.Output;
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
            if (cmd.Parameters["@allpage"].Value != DBNull.Value)
                pages = Convert.ToInt32(cmd.Parameters["@allpage"].Value);
            if (cmd.Parameters["@rowCount"].Value != DBNull.Value)
                rowCount = Convert.ToInt32(cmd.Parameters["@rowCount"].Value);
            if (ds != null)
                return ds.Tables[0].Rows;
            return null;
        }

        /// <summary>
        /// 根据关键词ID，查询点评及其回复
        /// </summary>
        /// <param name="keyword"></param>
        ///  <param name="brandID"></param>
        /// <param name="currentPage"></param>
        /// <param name="pageSize"></param>
        /// <param name="pages"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        public static DataRowCollection GetProductCommentByKeyword(string keyword, int brandID, int brushType, int currentPage, int pageSize, ref int pages, ref int rowCount)
        {
            // Keyword search filtered by brand, using sp_GetProductCommentByKeyword2. Its outputs
            // are handled exactly as in the class overload.
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_GetProductCommentByKeyword2";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@keyword", SqlDbType.VarChar, 50);
            cmd.Parameters["@keyword"].Value = keyword;
            cmd.Parameters.Add("@brandID", SqlDbType.Int);
            cmd.Parameters["@brandID"].Value = brandID;            
            cmd.Parameters.Add("@brushType", SqlDbType.Int);
            cmd.Parameters["@brushType"].Value = brushType;
            cmd.Parameters.Add("@currentpage", SqlDbType.Int);
            cmd.Parameters["@currentpage"].Value = currentPage;
            cmd.Parameters.Add("@pagesize", SqlDbType.Int);
            cmd.Parameters["@pagesize"].Value = pageSize;
            cmd.Parameters.Add("@allpage", SqlDbType.Int);
            cmd.Parameters["@allpage"].Direction = ParameterDirection.Output;
            cmd.Parameters.Add("@rowCount", SqlDbType.Int);
            cmd.Parameters["@rowCount"].Direction = ParameterDirection.Output;
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
            if (cmd.Parameters["@allpage"].Value != DBNull.Value)
                pages = Convert.ToInt32(cmd.Parameters["@allpage"].Value);
            if (cmd.Parameters["@rowCount"].Value != DBNull.Value)
                rowCount = Convert.ToInt32(cmd.Parameters["@rowCount"].Value);
            if (ds != null)
                return ds.Tables[0].Rows;
            return null;
        }

        /// <summary>
        /// 根据点评ID取得相关点评
        /// </summary>
        /// <param name="commentID"></param>
        /// <returns></returns>
        public static DataRowCollection GetRelateComment(int commentID)
        {
            // Returns the comments that sp_GetRelateComment relates to the given comment id. Like
            // GetCommentByID, it indexes Tables[0] without a null check.
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_GetRelateComment";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@commentID", SqlDbType.Int);
            cmd.Parameters["@commentID"].Value = commentID;
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
            return ds.Tables[0].Rows;
        }

        /// <summary>
        /// 修改插入时间
        /// </summary>
        /// <param name="id"></param>
        /// <param name="newTime"></param>
        public static void UpdateInsertTime(int id, string newTime)
        {
            // The id is an int, so its text is only digits with an optional minus sign. The new
            // time is sent separately as the @insertTime parameter.
            string sql = "update productComment set insertTime=@insertTime where id=" + id.ToString();
            // The cast to object gives both sides of ?? the same type, which string and DBNull
            // alone would not share. A null newTime becomes DBNull.Value and writes SQL NULL.
            SqlParameter timeParam = new SqlParameter("@insertTime", (object)newTime ?? DBNull.Value);
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,new IDataParameter[] { timeParam });
        }

        /// <summary>
        /// 修改点评状态
        /// </summary>
        /// <param name="id"></param>
        /// <param name="status">0为待审核，1为审核，2为不通过</param>
        public static void UpdateCommentStatus(int id,int status)
        {
            // Sets a comment's status through sp_UpdateCommentStatus. GetCheckComment lists status
            // 0, and the hot list keeps only status 1.
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_UpdateCommentStatus";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@commentID", SqlDbType.Int);
            cmd.Parameters["@commentID"].Value = id;
            cmd.Parameters.Add("@status", SqlDbType.Int);
            cmd.Parameters["@status"].Value = status;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// 获取待审核的点评
        /// </summary>
        /// <returns></returns>
        public static DataRowCollection GetCheckComment()
        {
            // Returns at most 1000 comments with status 0, in ascending id order. Any beyond the
            // first 1000 only appear once earlier ones change status.
            string sql = "select top 1000 * from productcomment where status=0 order by id";
            DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
            return ds.Tables[0].Rows;
        }

        /// <summary>
        /// 删除点评
        /// </summary>
        /// <param name="commentID"></param>
        public static void DeletCommentByID(int commentID)
        {
            // Removes a comment by id through sp_DeletCommentByID. What else the procedure
            // removes, such as replies, is decided in the database.
            SqlConnection cn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cn;
            cmd.CommandText = "sp_DeletCommentByID";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@commentID", SqlDbType.Int);
            cmd.Parameters["@commentID"].Value = commentID;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);
        }
    }

   
}
