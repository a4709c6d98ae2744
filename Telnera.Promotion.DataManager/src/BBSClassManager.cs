/*
 * Caches the in-use forum classes from bbsClass in a static row collection ordered by
 * treesequence, and offers lookups and edits on that table. Reads go through Init, which queries
 * the database only when the cache is empty. Every edit writes to the database and then calls
 * Refresh here and ProductClassManager.Refresh, so both caches reload. NewClass and UpdateSequence
 * also run sp_ProductClassRestruct before refreshing. DeleteClass returns a number that tells why
 * a class could not be removed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Telnera.Promotion.Entity;
using Telnera.Com.DataAccess;

namespace Telnera.Promotion.DataManager
{
	/// <summary>
	/// BBSClassManager 的摘要说明。
	/// </summary>
	public class BBSClassManager
	{
		/// <summary>
		/// Stays null until the first Init or Refresh. It holds only rows with isUse=1, so any
		/// class with another isUse value is invisible to GetClass and GetClassNameByID.
		/// </summary>
		private static DataRowCollection m_drc;
		public BBSClassManager()
		{
		}

        /// <summary>
		/// 初始化论坛类别
		/// </summary>
        private static void Init()
        {
            // Loads only when nothing is cached yet. After that, only Refresh reloads the
            // collection.
            if (m_drc != null)
                return;
            string sql = "select * from bbsClass where isUse=1 order by treesequence";
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
            m_drc = ds.Tables[0].Rows;
        }

		/// <summary>
		/// 得到所有的产品类别
		/// </summary>
        public static DataRowCollection GetClass()
        {
            Init();

            return m_drc;
        }

		/// <summary>
		/// 根据产品类别的编号得到产品名
		/// </summary>
		/// <param name="id">产品类别的编号</param>
		/// <returns>产品类别的名称</returns>
        public static string GetClassNameByID(int id)
        {
            Init();

            // Scans the cached rows in treesequence order. It returns an empty string when no
            // in-use class has this id.
            foreach (DataRow dr in m_drc)
            {
                if (Convert.ToInt32(dr["id"]) == id)
                    return dr["className"].ToString();
            }

            return "";
        }

		/// <summary>
		/// 更新类别名称
		/// </summary>
		/// <param name="name">类别的名称</param>
        public static void UpdateClassName(int id, string name)
        {
            string sql = "update bbsclass set className=@className where id=" + id;
            // The name is sent as a parameter, and a null name is stored as an empty string.
            IDataParameter[] parms = new IDataParameter[] { new SqlParameter("@className", name ?? "") };
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, parms);

            Refresh();
            ProductClassManager.Refresh();
        }

		/// <summary>
		/// 建立一个版块
		/// </summary>
        public static void NewClass(string name)
        {
            string sql = "insert into bbsclass(className,isUse) values(@className,1)";
            IDataParameter[] parms = new IDataParameter[] { new SqlParameter("@className", name ?? "") };
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, parms);
            // sp_ProductClassRestruct runs after the insert and before both caches reload, so the
            // refreshed rows are read after that procedure has finished.
            DataAccessFactory.GetDataAccess().ExecuteNonQuery("sp_ProductClassRestruct", CommandType.StoredProcedure);
            Refresh();
            ProductClassManager.Refresh();
        }

		/// <summary>
		/// 删除版块
		/// </summary>
        /// <returns>0:成功删除  1:该版块包含产品信息 不能删除  2:该版块包含子版块 不能删除</returns>
        public static int DeleteClass(int id)
        {
            // The checks run in this order: child classes first (returns 2), then products in the
            // class (returns 1). The row is deleted and 0 returned only when both are empty, so a
            // class that has both children and products reports 2.
            string sql = "select top 1 * from bbsclass where parentID=" + id;
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
            if (ds.Tables[0].Rows.Count > 0)
                return 2;
            sql = "select top 1 * from product where classID=" + id;
            ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
            if (ds.Tables[0].Rows.Count > 0)
                return 1;

            sql = "delete from bbsclass where id=" + id;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null);
            Refresh();
            ProductClassManager.Refresh();
            return 0;
        }

        /// <summary>
        /// 强制更新类别
        /// </summary>
        public static void Refresh()
        {
            // Unlike Init, this always queries. It is public so that other code can force a
            // reload.
            string sql = "select * from bbsClass where isUse=1 order by treesequence";
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
            m_drc = ds.Tables[0].Rows;
        }

        /// <summary>
		/// 更新版块的排序
		/// </summary>
        public static void UpdateSequence(int id, int sequence)
        {
            string sql = "update bbsclass set sequence=" + sequence + " where id=" + id;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null);
            DataAccessFactory.GetDataAccess().ExecuteNonQuery("sp_ProductClassRestruct", CommandType.StoredProcedure);
            Refresh();
            ProductClassManager.Refresh();
        }

        /// <summary>
		/// 合并产品类别
		/// </summary>
        public static void Combine(int sourceID, int destinationID)
        {
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            // The merge itself happens in sp_CombineClass. Afterwards both caches are reloaded so
            // that neither still lists the source class as it was.
            cmd.CommandText = "sp_CombineClass";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@sourceID", SqlDbType.Int);
            cmd.Parameters["@sourceID"].Value = sourceID;
            cmd.Parameters.Add("@destinationID", SqlDbType.Int);
            cmd.Parameters["@destinationID"].Value = destinationID;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);

            Refresh();
            ProductClassManager.Refresh();
        }

        /// <summary>
		/// 获得父类别的所有子类别
		/// </summary>
        public static DataRowCollection GetChildClass(int classID)
        {
            // The result is not cached, so each call runs sp_GetChildClass again.
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "sp_GetChildClass";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@classID", SqlDbType.Int);
            cmd.Parameters["@classID"].Value = classID;
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
            return ds.Tables[0].Rows;
        }

        /// <summary>
		/// 将类别的优先级提升至自己父类别的最上面
		/// </summary>
        public static void ClassShowFirst(int classID)
        {
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "sp_ClassShowFirst";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@classID", SqlDbType.Int);
            cmd.Parameters["@classID"].Value = classID;
            // Reorders through sp_ClassShowFirst and then reloads both caches.
            // sp_ProductClassRestruct is not run here, unlike in UpdateSequence.
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);
            Refresh();
            ProductClassManager.Refresh();
        }

		/// <summary>
		/// 将类别的优先级降至自己父类别的最下面
		/// </summary>
        public static void ClassHideFirst(int classID)
        {
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "sp_ClassHideFirst";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@classID", SqlDbType.Int);
            cmd.Parameters["@classID"].Value = classID;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);
            Refresh();
            ProductClassManager.Refresh();
        }
	}
}
