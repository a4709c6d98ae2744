/*
 * Keeps two levels of forum categories in memory and writes changes to them through direct SQL and
 * stored procedures. BBSSecondClassManager holds static caches of the second-level category table:
 * a raw DataTable with its row collection, and a BBSClassCollection built from those rows. Each
 * mutating method writes to the database and then calls Refresh, so later reads see the change.
 * Reads that go through Init load the table only when it has not been loaded yet.
 * BBSThirdClassManager follows the same pattern for third-level categories, each joined to its
 * parent row.
 */
#region Using
using System;
using System.Data;
using System.Data.SqlClient;
using Telnera.Promotion.Entity;
using Telnera.Com.DataAccess;
using Telnera.Com.Log;
using Telnera.Com.Entity;
#endregion

namespace Telnera.Promotion.DataManager
{
	public class BBSSecondClassManager
	{
        /// <summary>
        /// Raw table and rows cached for the whole process; Init fills them once, and Refresh
        /// replaces them.
        /// </summary>
        private static DataTable m_dt;
        private static DataRowCollection m_drc;
        /// <summary>
        /// Typed category tree built by Refresh; it stays null until the first access of BBSClasses
        /// or the first write.
        /// </summary>
        private static BBSClassCollection m_PCC;
        public static BBSClassCollection BBSClasses
        {
            get
            {
                // A null collection means nothing has been built yet, so the first read triggers a
                // database load.
                if (m_PCC == null)
                    Refresh();
                return m_PCC;
            }
        }

		public BBSSecondClassManager()
		{
		}

        /// <summary>
        /// Returns at once if both caches are already set, so repeated reads cost no query; only
        /// Refresh reloads them.
        /// </summary>
        private static void Init()
        {
            if (m_drc != null && m_dt != null)
                return;
            string sqlStr = "select * from bbssecondclass order by treesequence";
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sqlStr, CommandType.Text, null);
            m_dt = ds.Tables[0];
            m_drc = m_dt.Rows;
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private static void Refresh()
        {
            // Always reloads, so the raw rows and the typed tree are rebuilt together from the
            // same query result.
            string sqlStr = "select * from bbssecondclass order by treesequence";
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sqlStr, CommandType.Text, null);
            m_dt = ds.Tables[0];
            m_drc = m_dt.Rows;
            BBSClassCollection pcc = new BBSClassCollection();
            // With zero rows BuildTree is skipped, and an empty collection is stored instead of
            // null, so BBSClasses does not keep re-querying.
            if (m_drc.Count > 0)
            {
                BBSClass pc;
                object o;
                foreach (DataRow dr in m_drc)
                {
                    pc = new BBSClass();
                    pc.ID = Numeric.Parse(dr["ID"]);
                    pc.Name = Convert.ToString(dr["ClassName"]);
                    pc.Memo = Convert.ToString(dr["Memo"]);
                    // A NULL Sequence column leaves the property unassigned rather than throwing
                    // in Convert.ToInt32.
                    if (dr["Sequence"] != DBNull.Value)
                        pc.Sequence = Convert.ToInt32(dr["Sequence"]);
                    pc.Level = Convert.ToInt32(dr["classLevel"]);
                    o = dr["ParentID"];
                    // Parent is a placeholder holding only the ID; no other fields of the parent
                    // are filled here.
                    if (o != null && o != DBNull.Value)
                    {
                        pc.Parent = new BBSClass();
                        pc.Parent.ID = Numeric.Parse(o);
                    }
                    pcc.Add(pc);
                }
                pcc.BuildTree();
            }
            m_PCC = pcc;
        }

        /// <summary>
        /// Reads through BBSClasses, so it may trigger a Refresh, then returns a new collection
        /// holding the same BBSClass objects whose Level is 1.
        /// </summary>
        public static BBSClassCollection GetFirstLevel()
        {
            BBSClassCollection pcc = new BBSClassCollection();
            foreach (BBSClass pc in BBSClasses)
                if (pc.Level == 1)
                    pcc.Add(pc);
            return pcc;
        }
		
		/// <summary>
		/// Returns the shared cached row collection itself, not a copy, so callers see the rows
		/// loaded by the last Init or Refresh.
		/// </summary>
		public static DataRowCollection GetClass()
		{
			Init();
			return m_drc;
		}

		public static void NewClass ( int parentID, string className )
		{
			// The parent ID is stored in the classType column, and the name goes in as a
			// parameter.
			string sqlStr = "insert into bbssecondclass(classType,className,IsUse) values(" + parentID + ",@className,1)";
			Log.Info(sqlStr);
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sqlStr, CommandType.Text, new IDataParameter[] { new SqlParameter("@className", className ?? string.Empty) });
			// Renumbers tree order in the database; that call also refreshes the caches.
			BBSClassTreeSequenceRestruct();
		}

		/// <summary>
		/// Runs the child-class stored procedure for classID and returns the rows of its first
		/// result table, without touching the caches.
		/// </summary>
		public static DataRowCollection GetChildClass(int classID)
		{
			SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand sc = new SqlCommand();
			sc.Connection = conn;
			sc.CommandText = "sp_GetBBSChildClass";
			sc.CommandType = CommandType.StoredProcedure;
			sc.Parameters.Add("@classID",SqlDbType.Int);
			sc.Parameters["@classID"].Value = classID;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sc);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// Refuses, returning false, while any topic still uses the class or any second-level class
		/// names it as parent; it deletes and refreshes only when both checks find nothing.
		/// </summary>
		public static bool DeleteClass(int id)
		{
			string sqlStr = "select top 1 id from bbstopic where classid=" + id;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sqlStr, CommandType.Text, null);
			if (ds.Tables[0].Rows.Count > 0)
				return false;
			sqlStr = "select top 1 id from bbssecondclass where parentID=" + id;
			DataSet children = DataAccessFactory.GetDataAccess().ExecuteDataSet(sqlStr, CommandType.Text, null);
			if (children.Tables[0].Rows.Count > 0)
				return false;
			sqlStr = "delete from bbssecondclass where id=" + id;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sqlStr, CommandType.Text, null);
			Refresh();
			return true;
		}

		public static void UpdateClassName(int id, int parentID ,string name)
		{
			// Like NewClass, the parent ID is written to classType.
			string sqlStr = "update bbssecondclass set className=@className,classType=" + parentID + " where id=" + id;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sqlStr, CommandType.Text, new IDataParameter[] { new SqlParameter("@className", name ?? string.Empty) });
			Refresh();
		}

		/// <summary>
		/// Filters a copy of the cached table, so the shared cache keeps all its rows.
		/// </summary>
		public static DataRowCollection GetClassByType(int parentID)
		{
			Init();
			DataTable dt = m_dt.Copy();
			// The index advances only when a row is kept, because Remove shifts later rows down.
			// For example, with classType values [3,5,3] and parentID 3: index 0 is kept and i
			// becomes 1, the 5 is removed, the list is now [3,3], index 1 is kept, and the loop
			// ends with two rows.
			for (int i = 0;i < dt.Rows.Count;)
			{
				DataRow row = dt.Rows[i];
				if(Convert.ToInt32(row["classType"])!=parentID)
					dt.Rows.Remove(row);
				else
					i++;
			}
			return dt.Rows;
		}
        
		/// <summary>
		/// Calls the tree-combine procedure with the class and its new parent, then rebuilds both
		/// caches.
		/// </summary>
		public static void ClassTreeCombine(int classID,int parentID)
		{
			SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand sc = new SqlCommand();
			sc.Connection = conn;
			sc.CommandText = "sp_BBSClassTreeCombine";
			sc.CommandType = CommandType.StoredProcedure;
			sc.Parameters.Add("@classID",SqlDbType.Int);
			sc.Parameters["@classID"].Value = classID;
			sc.Parameters.Add("@parentID",SqlDbType.Int);
			sc.Parameters["@parentID"].Value = parentID;

			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sc);
			Refresh();
		}

		/// <summary>
		/// Same flow as ClassTreeCombine, but the procedure receives a destination ID instead of a
		/// parent ID.
		/// </summary>
		public static void ClassTreeMerge(int classID,int destinationID)
		{
			SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand sc = new SqlCommand();
			sc.Connection = conn;
			sc.CommandText = "sp_BBSClassTreeMerge";
			sc.CommandType = CommandType.StoredProcedure;
			sc.Parameters.Add("@classID",SqlDbType.Int);
			sc.Parameters["@classID"].Value = classID;
			sc.Parameters.Add("@destinationID",SqlDbType.Int);
			sc.Parameters["@destinationID"].Value = destinationID;

			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sc);
			Refresh();
		}
        
		/// <summary>
		/// Linear scan of the cached rows; an unknown ID returns the fixed fallback string instead
		/// of null.
		/// </summary>
		public static string GetClassNameByID(int id)
		{
			Init();
			foreach (DataRow dr in m_drc)
				if (Convert.ToInt32(dr["id"]) == id)
					return dr["className"].ToString();
			return "帖子列表";
		}

		/// <summary>
		/// Passes the source and destination IDs to the second-class combine procedure, then
		/// reloads the caches.
		/// </summary>
		public static void Combine(int sourceID,int destinationID)
		{
			SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand sc = new SqlCommand();
			sc.Connection = conn;
			sc.CommandText = "sp_CombineSecondClass";
			sc.CommandType = CommandType.StoredProcedure;
			sc.Parameters.Add("@sourceID",SqlDbType.Int);
			sc.Parameters["@sourceID"].Value = sourceID;
			sc.Parameters.Add("@destinationID",SqlDbType.Int);
			sc.Parameters["@destinationID"].Value = destinationID;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sc);
			Refresh();
		}

        /// <summary>
        /// Requires pc.Parent and its ID to be set. The scalar returned by the procedure is
        /// converted to int and returned after the caches are refreshed.
        /// </summary>
        public static int NewBBSClass(BBSClass pc)
        {
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand sc = new SqlCommand();
			sc.Connection = conn;
			sc.CommandText = "sp_NewBBSClass";
			sc.CommandType = CommandType.StoredProcedure;
            sc.Parameters.Add("@parentID", SqlDbType.Int);
            sc.Parameters["@parentID"].Value = Convert.ToInt32(pc.Parent.ID.Value);
            sc.Parameters.Add("@className", SqlDbType.NVarChar, 1000);
            sc.Parameters["@className"].Value = pc.Name;
            sc.Parameters.Add("@sequence", SqlDbType.Int);
            sc.Parameters["@sequence"].Value = pc.Sequence;
            sc.Parameters.Add("@memo", SqlDbType.NVarChar, 500);
            sc.Parameters["@memo"].Value = pc.Memo;
            int result = Convert.ToInt32(DataAccessFactory.GetDataAccess().ExecuteScalar(sc));
			Refresh();
            return result;
        }

		/// <summary>
		/// Writes one row and does not refresh; callers must restructure or refresh afterwards.
		/// </summary>
		private static void UpdateSequence(int id,int sequence)
		{
			string sqlStr = "update bbssecondclass set sequence=" + sequence + " where id=" + id;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sqlStr,CommandType.Text, null);
		}

		/// <summary>
		/// 辗转排序法
		/// </summary>
		/// <param name="idStr"></param>
		/// <param name="sequenceStr"></param>
		public static void UpdateSequence(string idStr,string sequenceStr)
		{
            // Pairs entries by position, so sequenceStr needs at least as many comma-separated
            // entries as idStr. For example, "4,7" and "1,2" set id 4 to 1 and id 7 to 2.
            string[] ids = idStr.Split(','), seqs = sequenceStr.Split(',');
            for (int i = 0; i < ids.Length; i++)
                UpdateSequence(Convert.ToInt32(ids[i]), Convert.ToInt32(seqs[i]));
            // One restructure and refresh runs after all the single-row updates, rather than one
            // per row.
            BBSClassTreeSequenceRestruct();
        }

        /// <summary>
        /// Shared by NewClass and UpdateSequence; it runs the renumbering procedure and then
        /// reloads the caches.
        /// </summary>
        private static void BBSClassTreeSequenceRestruct()
        {
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand sc = new SqlCommand();
			sc.Connection = conn;
			sc.CommandText = "sp_BBSClassTreeSequenceRestruct";
			sc.CommandType = CommandType.StoredProcedure;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sc);
            Refresh();
        }

        /// <summary>
        /// 删除无用的分类属性（有引用分类关联的一级类别）
        /// </summary>
        public static void ClearTopicClass()
        {
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand sc = new SqlCommand();
            sc.Connection = conn;
            sc.CommandText = "sp_ClearTopicClass";
            sc.CommandType = CommandType.StoredProcedure;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sc);
        }

        /// <summary>
        /// Requires pc.ID to be set. The name parameter is sized to 50 characters here, compared
        /// with 1000 in NewBBSClass.
        /// </summary>
        public static void UpdateBBSClass(BBSClass pc)
        {
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand sqlCmd = new SqlCommand();
            sqlCmd.Connection = conn;
            sqlCmd.CommandText = "sp_UpdateBBSClass";
            sqlCmd.CommandType = CommandType.StoredProcedure;
            sqlCmd.Parameters.Add("@classID", SqlDbType.Int);
            sqlCmd.Parameters["@classID"].Value = Convert.ToInt32(pc.ID.Value);
            sqlCmd.Parameters.Add("@className", SqlDbType.NVarChar, 50);
            sqlCmd.Parameters["@className"].Value = pc.Name;
            sqlCmd.Parameters.Add("@sequence", SqlDbType.Int);
            sqlCmd.Parameters["@sequence"].Value = pc.Sequence;
            sqlCmd.Parameters.Add("@memo", SqlDbType.NVarChar, 500);
            sqlCmd.Parameters["@memo"].Value = pc.Memo;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sqlCmd);
            Refresh();
        }
	}

    /// <summary>
    /// Third-level counterpart to BBSSecondClassManager. It caches only raw joined rows and builds
    /// no typed tree.
    /// </summary>
    public class BBSThirdClassManager
    {
        private static DataTable m_dt;
        private static DataRowCollection m_drc;

        public BBSThirdClassManager()
        {
        }

        private static void Init()
        {
            if (m_drc != null && m_dt != null)
                return;
            // The inner join drops third-level rows without a matching parent and adds parentName
            // and parentSequence columns. Rows are ordered by parent ID, then by sequence.
            string sqlStr = "select a.className as parentName,a.Sequence as parentSequence,b.* from bbssecondclass a join bbsthirdclass b on a.id=b.parentid order by a.id,b.sequence";
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sqlStr, CommandType.Text, null);
            m_dt = ds.Tables[0];
            m_drc = m_dt.Rows;
        }

        private static void Refresh()
        {
            string sqlStr = "select a.className as parentName,a.Sequence as parentSequence,b.* from bbssecondclass a join bbsthirdclass b on a.id=b.parentid order by a.id,b.sequence";
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sqlStr, CommandType.Text, null);
            m_dt = ds.Tables[0];
            m_drc = m_dt.Rows;
        }

        public static DataRowCollection GetClass()
        {
            Init();
            return m_drc;
        }

        public static void NewClass(int parentID, string className)
        {
            // Here the parent is stored in a real parentID column, and the cache is refreshed
            // right after the insert.
            string sqlStr = "insert into bbsthirdclass(parentID,className,IsUse) values(" + parentID + ",@className,1)";
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sqlStr, CommandType.Text, new IDataParameter[] { new SqlParameter("@className", className ?? string.Empty) });
            Refresh();
        }

        public static void DeleteClass(int id)
        {
            // Deletes with no check for references, unlike the second-level DeleteClass, then
            // reloads.
            string sqlStr = "delete from bbsthirdclass where id=" + id;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sqlStr, CommandType.Text, null);
            Refresh();
        }

        public static void UpdateClassName(int id, int parentID, string name)
        {
            string sqlStr = "update bbsthirdclass set className=@className,parentID=" + parentID + " where id=" + id;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sqlStr, CommandType.Text, new IDataParameter[] { new SqlParameter("@className", name ?? string.Empty) });
            Refresh();
        }

        /// <summary>
        /// Same copy-and-remove filter as GetClassByType, matching on parentID; the index advances
        /// only for kept rows.
        /// </summary>
        public static DataRowCollection GetClassByParentID(int parentID)
        {
            Init();
            DataTable dt = m_dt.Copy();
            for (int i = 0; i < dt.Rows.Count; )
            {
                DataRow row = dt.Rows[i];
                if (Convert.ToInt32(row["parentID"]) != parentID)
                    dt.Rows.Remove(row);
                else
                    i++;
            }
            return dt.Rows;
        }

        public static string GetClassNameByID(int id)
        {
            Init();
            foreach (DataRow dr in m_drc)
                if (Convert.ToInt32(dr["id"]) == id)
                    return dr["className"].ToString();
            // An unknown ID yields an empty string here, while the second-level lookup returns a
            // fixed label.
            return "";
        }
        /// <summary>
        /// Public, and it refreshes after every call, so renumbering N rows costs N reloads.
        /// </summary>
        public static void UpdateSequence(int id, int sequence)
        {
            string sqlStr = "update bbsthirdclass set sequence=" + sequence + " where id=" + id;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sqlStr, CommandType.Text, null);
            Refresh();
        }
    }
}
