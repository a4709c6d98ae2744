/*
 * Reads and maintains tag keywords in the bbskeyword table and their topic links in topicKeyword,
 * sending every query through the shared data-access object. Two kinds of cache live in static
 * fields. One is an id-to-keyword Hashtable: it is filled from the whole table on the first read
 * of TopicTags, and rename, delete, combine and single-id lookups patch it afterwards. The other
 * is a set of time-stamped snapshots of tag rankings, rebuilt once they are older than thirty
 * minutes. Each write reaches the database before it touches the Hashtable.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Telnera.Com.DataAccess;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.DataManager
{
	/// <summary>
	/// TopicTagManager 的摘要说明。
	/// </summary>
	public class TopicTagManager
	{
		/// <summary>
		/// Id-to-keyword map that every caller shares; keys are int ids and values are keyword
		/// strings, and each write to it takes its SyncRoot lock.
		/// </summary>
		private static System.Collections.Hashtable m_TagHash=new System.Collections.Hashtable();
		/// <summary>
		/// Becomes true once TopicTags has copied the whole table into m_TagHash; nothing here
		/// resets it, so later changes reach the map only through this class's own methods.
		/// </summary>
		private static bool bHaveInitialize = false;

		/// <summary>
		/// 获得排行前50的Tag
		/// 2007-3-15 添加主题数的降序排序
		/// </summary>
		/// <returns></returns>
		private static  MemoryDataRowCollection m_GetTopTopicTagMDRC=null;
		/// <summary>
		/// Snapshot lifetime: a ranking built at minute 0 is served until its age passes 30:00, and
		/// the next call after that rebuilds it.
		/// </summary>
		private static  System.TimeSpan m_GetTopTopicTagTS = new System.TimeSpan(0,30,0);
		/// <summary>
		/// The new snapshot is fully filled before it replaces the field, so a reader gets either
		/// the previous rows or the complete new ones.
		/// </summary>
		public static System.Data.DataRowCollection GetTopTopicTag()
		{
			//缓
			if(m_GetTopTopicTagMDRC==null ||System.DateTime.Now.Subtract(m_GetTopTopicTagMDRC.UpdateTime) >m_GetTopTopicTagTS)
			{
				MemoryDataRowCollection newMemoryDRC=new MemoryDataRowCollection();
				newMemoryDRC.DRC=GetTopTopicTag2();
				newMemoryDRC.UpdateTime=System.DateTime.Now;
				m_GetTopTopicTagMDRC=newMemoryDRC;
			}
			return m_GetTopTopicTagMDRC.DRC;
		}

		private static System.Data.DataRowCollection GetTopTopicTag2()
		{
			// Counts topic links per keyword, joins the counts back to bbskeyword rows and keeps
			// the 50 highest; keywords with no links drop out because the join is inner.
			string sql = "select top 50 * from bbskeyword a with(nolock) join (select count(topicid) as count,keywordID from topicKeyword with(nolock) group by keywordID) b on a.id=b.keywordid order by count desc";
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// 按关键词获取Tag
		/// </summary>
		/// <param name="keyword"></param>
		/// <returns></returns>
		public static System.Data.DataRowCollection GetTopicTag(string keyword,int currentPage,int pageSize,ref int pages,ref int count)
		{
			// Paged search through sp_GetTopicTag; the procedure reports the total pages and rows
			// in @allpage and @allrow.
			SqlConnection conn =new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand cmd = new SqlCommand();
			cmd.Connection = conn;
			cmd.CommandText = "sp_GetTopicTag";
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@keyword",SqlDbType.NVarChar,200);
			cmd.Parameters["@keyword"].Value = keyword;
			cmd.Parameters.Add("@currentpage",SqlDbType.Int);
			cmd.Parameters["@currentpage"].Value = currentPage;
			cmd.Parameters.Add("@pagesize",SqlDbType.Int);
			cmd.Parameters["@pagesize"].Value = pageSize;
			cmd.Parameters.Add("@allpage",SqlDbType.Int);
			cmd.Parameters["@allpage"].Direction = ParameterDirection.Output;
			cmd.Parameters.Add("@allrow",SqlDbType.Int);
			cmd.Parameters["@allrow"].Direction = ParameterDirection.Output;
			// Output parameters are read only after the call returns, and pages and count are
			// assigned only when they are not DBNull, so callers otherwise keep the values they
			// passed in.
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
			//返回总页数
			if(cmd.Parameters["@allpage"].Value != System.DBNull.Value)
				pages = System.Convert.ToInt32(cmd.Parameters["@allpage"].Value);
			//返回总记录数
			if(cmd.Parameters["@allrow"].Value != System.DBNull.Value)
				count = System.Convert.ToInt32(cmd.Parameters["@allrow"].Value);
			// A null DataSet gives null rather than an empty collection.
			if(ds != null )
				return ds.Tables[0].Rows;
			return null;
		}

		/// <summary>
		/// 更改Tag
		/// </summary>
		/// <param name="id"></param>
		/// <param name="newName"></param>
		public static void UpdateTagName(int id,string newName)
		{
			// The id is written into the text as an integer while the new name goes as a
			// parameter; a null name is stored as an empty string in both the table and the cache.
			string sql = "update bbskeyword set keyword=@keyword where id="+id;
			IDataParameter[] parameters = new IDataParameter[]{ new SqlParameter("@keyword",newName == null ? string.Empty : newName) };
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,parameters);

			// Only ids already cached are patched; an uncached id is loaded on a later GetTagByID
			// call.
			if(m_TagHash.ContainsKey(id))
				lock(m_TagHash.SyncRoot) m_TagHash[id] = newName == null ? string.Empty : newName;
		}

		/// <summary>
		/// 获取所有Tag
		/// </summary>
		public static System.Collections.Hashtable TopicTags
		{
			get
			{
				if(!bHaveInitialize)
				{
					// Copies every row, keyed by its integer id; a later row with the same id
					// overwrites the earlier one.
					foreach(DataRow dr in TopicTagManager.GetAllTopicTag())
						lock(m_TagHash.SyncRoot) m_TagHash[  System.Convert.ToInt32(dr["id"]) ] = dr["keyword"].ToString();
					// Set only after the loop, so a failing query leaves it false and the next
					// read tries again.
					bHaveInitialize = true;
				}
				return m_TagHash;
			}
		}
        
		/// <summary>
		/// 获取所有Tag
		/// </summary>
		/// <returns></returns>
		public static System.Data.DataRowCollection GetAllTopicTag()
		{
			// Returns all rows unfiltered; TopicTags reads only the id and keyword columns from
			// them.
			string sql = "select  * from bbskeyword";
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			return ds.Tables[0].Rows;
		}

        /// <summary>
		/// 删除Tag
		/// </summary>
		/// <param name="id"></param>
		public static void DeleteTag(int id)
		{
			// Topic links go first, then the keyword row, in two separate statements.
			string sql = "delete from topickeyword where keywordID="+id;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);
			sql = "delete from bbskeyword where id="+id;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);

			if(m_TagHash.ContainsKey(id))
				lock(m_TagHash.SyncRoot) m_TagHash.Remove(id);
		}


		/// <summary>
		/// 获取频道下热门Tag
		/// </summary>
		/// <param name="classID"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		private static System.Collections.Hashtable m_GetTopicTagByClassIDHash=new System.Collections.Hashtable();
		private static System.TimeSpan m_GetTopicTagByClassIDTS = new System.TimeSpan(0,30,0);
		/// <summary>
		/// Caches one snapshot per classID and count pair under a key such as "12-10" for classID
		/// 12 and count 10; an expired entry is rebuilt and replaced in place, a missing one is
		/// built and added.
		/// </summary>
		public static System.Data.DataRowCollection GetTopicTagByClassID(int classID,int count)
		{
			//缓
			string key = classID.ToString()+"-"+count.ToString();
			if(m_GetTopicTagByClassIDHash.ContainsKey(key))
			{
				MemoryDataRowCollection MDRC=(MemoryDataRowCollection) m_GetTopicTagByClassIDHash[key];
				if(System.DateTime.Now.Subtract(MDRC.UpdateTime) >m_GetTopicTagByClassIDTS)
				{
					MemoryDataRowCollection newMemoryDRC=new MemoryDataRowCollection();
					newMemoryDRC.DRC=GetTopicTagByClassID2(classID,count);
					newMemoryDRC.UpdateTime=System.DateTime.Now;
					lock(m_GetTopicTagByClassIDHash.SyncRoot) m_GetTopicTagByClassIDHash[key]=newMemoryDRC;
				}
				// Reads the entry back from the table, so a snapshot just refreshed above is the
				// one returned.
				return ((MemoryDataRowCollection)m_GetTopicTagByClassIDHash[key]).DRC;
			}
			else
			{
				MemoryDataRowCollection newMemoryDRC=new MemoryDataRowCollection();
				newMemoryDRC.DRC=GetTopicTagByClassID2(classID,count);
				newMemoryDRC.UpdateTime=System.DateTime.Now;
				lock(m_GetTopicTagByClassIDHash.SyncRoot) m_GetTopicTagByClassIDHash[key]=newMemoryDRC;
				return newMemoryDRC.DRC;
			}
		}

		private static System.Data.DataRowCollection GetTopicTagByClassID2(int classID,int count)
		{
			// Same ranking as GetTopTopicTag2, but it counts only links whose classID matches, and
			// count sets how many rows TOP keeps.
			string sql = "select top "+count.ToString()+" * from bbskeyword a join (select count(topicid) as count,keywordID from topicKeyword where classID="+classID.ToString()+" group by keywordID) b on a.id=b.keywordid order by count desc";
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// 合并Tag
		/// </summary>
		/// <param name="combineFrom"></param>
		/// <param name="combineTo"></param>
		public static void Combine(int combineFrom,int combineTo)
		{
			// Moves every topic link from combineFrom to combineTo before deleting combineFrom, so
			// its topics stay tagged after the merge.
			string sql = "update topickeyword set keywordID="+combineTo+" where keywordID="+combineFrom;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);
			//删除合并掉的Keyword

			sql = "delete from bbskeyword where id="+combineFrom;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);

			// Only combineFrom leaves the cache; combineTo keeps its cached name.
			if(m_TagHash.ContainsKey(combineFrom))
				lock(m_TagHash.SyncRoot) m_TagHash.Remove(combineFrom);
		}

		/// <summary>
		/// 获得Tag
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public static string GetTagByID(int id)
		{
			// A cache hit needs no query; a miss reads the single row, caches its keyword and
			// returns it, and an unknown id returns null and caches nothing.
			if(m_TagHash.ContainsKey(id))
				return m_TagHash[id].ToString();
			else
			{
				string sql = "select * from bbskeyword where id="+id;
				DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
				if(ds.Tables[0].Rows.Count == 0)
					return null;
				DataRow dr = ds.Tables[0].Rows[0];
				lock(m_TagHash.SyncRoot) m_TagHash[id] = dr["keyword"].ToString();
				return dr["keyword"].ToString();
			}
		}

	}
}
