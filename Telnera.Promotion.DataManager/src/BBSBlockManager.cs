/*
 * Keeps a process-wide cached list of forum blocks, ordered by sequence, and edits the bbsblock
 * table. The Blocks property loads the list the first time it is read. Each write method runs its
 * SQL and then calls Refresh, so later reads of Blocks see the change. The cached collection is a
 * static field shared by every caller.
 */
using System;
using System.Data;
using Telnera.Com.DataAccess;

namespace Telnera.Promotion.DataManager
{
	/// <summary>
	/// BBSBlockManager 的摘要说明。
	/// </summary>
	public class BBSBlockManager
	{
        private static DataRowCollection m_drc;
		public BBSBlockManager()
		{
        }

        /// <summary>
        /// Returns the same cached collection until a write method in this class reloads it. Rows
        /// changed in bbsblock by other code stay invisible here until then.
        /// </summary>
        public static DataRowCollection Blocks
        {
            get
            {
                if (m_drc == null)
                {
                    Refresh();
                }

                return m_drc;
            }
        }

        private static void Refresh()
        {
            string sql = "select * from bbsblock order by sequence";
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
            m_drc = ds.Tables[0].Rows;
        }

        /// <summary>
		/// 更新版块的排序
		/// </summary>
        public static void UpdateSequence(int id, int sequence)
        {
            string sql = "update bbsblock set sequence=" + sequence + " where id=" + id;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null);
            Refresh();
        }

        /// <summary>
		/// 合并板块
		/// </summary>
        public static void Combine(int combineFrom, int combineTo)
        {
            // Every bbssecondClass row under combineFrom is moved to combineTo before combineFrom
            // is deleted. This order means no second-level class is left pointing at a removed
            // block.
            string sql = "update bbssecondClass set classType=" + combineTo + " where classType=" + combineFrom;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null);
            sql = "delete from bbsblock where id=" + combineFrom;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null);
            Refresh();
        }

        /// <summary>
		/// 增加新版块
		/// </summary>
        public static void NewClass(int sequence, string name)
        {
            // Single quotes in the name are replaced with a full-width quote so the name cannot
            // end the SQL string literal. For example, it's is stored as it‘s.
            string sql = "insert into bbsblock(name,sequence) values('" + name.Replace("'", "‘") + "'," + sequence + ")";
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null);
            Refresh();
        }

        /// <summary>
		/// 更新版块名称
		/// </summary>
        public static void UpdateClass(int id, int sequence, string name)
        {
            string sql = "update bbsblock set name='" + name.Replace("'", "‘") + "',sequence=" + sequence + " where id=" + id;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null);
            Refresh();
        }

        /// <summary>
		/// 删除板块
		/// </summary>
        public static bool DeleteClass(int id)
        {
            // While any bbssecondClass row still references the block, the method returns false
            // and deletes nothing. Only a block with no such rows is removed, after which the
            // method returns true.
            string sql = "select * from bbssecondClass where classType=" + id;
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
            if (ds.Tables[0].Rows.Count > 0)
                return false;

            sql = "delete from bbsblock where id=" + id;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null);
            Refresh();

            return true;
        }
    }
}
