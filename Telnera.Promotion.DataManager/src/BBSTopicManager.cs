/*
 * Reads and writes forum topic rows in the bbsTopic table through
 * DataAccessFactory.GetDataAccess(). Stored procedures handle inserts, updates, deletes and paged
 * lists, and inline SQL handles fixed top-N lists. Several lists live in static fields and are
 * served from memory. The hot and latest-hot lists are refetched once their timestamp is older
 * than a TimeSpan, keyword-related lists are cached per truncated keyword key, and the pinned list
 * loads once and reloads only when SetTopicTop runs. GetRelateTopic2 and GetRelateImageTopic2 fill
 * related lists up to 50 rows in stages, and the public wrappers then drop rows whose ids the
 * caller passes in idstr.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Telnera.Promotion.Entity;
using Telnera.Com.Entity;


namespace Telnera.Promotion.DataManager {

	/// <summary>
	/// Static state shared by every caller. m_titleHash records known titles, m_relateTopicHash caches
	/// related-topic rows by keyword key, and the *TS spans set how long each timed cache stays
	/// fresh.
	/// </summary>
	public class BBSTopicManager {
		static Hashtable m_titleHash = new Hashtable();
		static Hashtable m_relateTopicHash = new Hashtable();

		/// <summary>
		/// Set to DateTime.Now each time GetHotTopic refetches; that method compares its age with
		/// m_GetHotTopicTS to decide whether m_GetHotTopicDRC is stale.
		/// </summary>
		static DateTime m_GetHotTopicTime;
		static DataRowCollection m_GetHotTopicDRC;
		static TimeSpan m_GetHotTopicTS;

		/// <summary>
		/// Pinned-topic rows, loaded on the first read of TopTopics and replaced only by
		/// RefreshTopTopics, which SetTopicTop calls after each change.
		/// </summary>
		static DataRowCollection m_TopTopics;


		/// <summary>
		/// Fetch time for m_GetLatestHotTopicDRC, checked against m_GetLatestHotTopicTS in
		/// GetLatestHotTopic the same way the hot list uses its own pair.
		/// </summary>
		static DateTime m_GetLatestHotTopicTime;
		static DataRowCollection m_GetLatestHotTopicDRC;
		static TimeSpan m_GetLatestHotTopicTS;

		/// <summary>
		/// Maps a truncated keyword key such as "abc-de-xyz" to a MemoryDataRowCollection whose
		/// UpdateTime decides, against m_GetRelateImageTopicTS, when GetRelateImageTopic refetches
		/// it.
		/// </summary>
		static Hashtable m_GetRelateImageTopicHash = new Hashtable();
		static TimeSpan m_GetRelateImageTopicTS;

		public BBSTopicManager() {	}

		/// <summary>
		/// Loads every existing title into m_titleHash so haveExistTitle can answer without querying. The
		/// value stored is always 1; only the key matters.
		/// </summary>
		public static void InitTopicHash()
		{
			string sql = "select id,title from bbsTopic";
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
			// Several rows with the same title collapse to one key, and the lock is taken once per
			// row, not around the whole loop.
			foreach (DataRow dr in ds.Tables[0].Rows)
				lock (m_titleHash.SyncRoot) m_titleHash[dr["title"]] = 1;
		}

		/// <summary>
		/// Answers only from memory, so a title counts as existing only if InitTopicHash loaded it
		/// or this process created, updated or read it. Matching is exact and case-sensitive,
		/// because Hashtable uses string equality for string keys.
		/// </summary>
		public static bool haveExistTitle(string title)
		{
			if (m_titleHash.ContainsKey(title)) return true;
			return false;
		}

		public static int NewTopic(BBSTopic topic)
		{
			// Reads topic.CreateUser.UserID and UserName, so topic.CreateUser must not be null or
			// parameter setup throws before the procedure runs. The @content parameter is
			// SqlDbType.Text, so no length limit is set on it here, unlike the 100-character title
			// and keyword.
			SqlConnection myConnection =new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand myCommand = new SqlCommand();
			myCommand.Connection = myConnection;
			myCommand.CommandText = "sp_NewTopic";
			myCommand.CommandType = CommandType.StoredProcedure;
			myCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 100 );
			myCommand.Parameters["@Title"].Value = topic.Title;
			myCommand.Parameters.Add("@ClassID", SqlDbType.Int );
			myCommand.Parameters["@ClassID"].Value = topic.ClassID;
			myCommand.Parameters.Add("@CreateType", SqlDbType.Int );
			myCommand.Parameters["@CreateType"].Value = topic.CreateType;
			myCommand.Parameters.Add("@UserID", SqlDbType.Int );
			myCommand.Parameters["@UserID"].Value = topic.CreateUser.UserID;
			myCommand.Parameters.Add("@UserName", SqlDbType.NVarChar, 100 );
			myCommand.Parameters["@UserName"].Value = topic.CreateUser.UserName;
			myCommand.Parameters.Add("@ExpressionImage", SqlDbType.NVarChar, 50 );
			myCommand.Parameters["@ExpressionImage"].Value = topic.ExpressionImage;
			myCommand.Parameters.Add("@content", SqlDbType.Text);
			myCommand.Parameters["@content"].Value = topic.Content;
			myCommand.Parameters.Add("@keyword", SqlDbType.NVarChar, 100 );
			myCommand.Parameters["@keyword"].Value = topic.Keyword;
			myCommand.Parameters.Add("@zipcode", SqlDbType.Int );
			myCommand.Parameters["@zipcode"].Value = topic.Zipcode;
			// The first column of the first row from sp_NewTopic is returned as the new topic's
			// id; the title counts as existing once the insert has run.
			int id = Convert.ToInt32(DataAccessFactory.GetDataAccess().ExecuteScalar(myCommand));
			lock (m_titleHash.SyncRoot) m_titleHash[topic.Title] = 1;
			return id;
		}


		public static DataRow GetTopicByID(int topicID)
		{
			// Calls TopicTagManager.GetTagByID for every keywordID linked to the topic before
			// loading the topic row itself. The return values of those calls are not used in this
			// method.
			string sql = "select * from topicKeyword with(nolock) where topicID=" + topicID;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null); 
			foreach (DataRow dr in ds.Tables[0].Rows)
				TopicTagManager.GetTagByID(Convert.ToInt32(dr["keywordID"]));

			string topicSql = "select * from bbstopic with(nolock) where id=" + topicID;
			DataSet topicDs = DataAccessFactory.GetDataAccess().ExecuteDataSet(topicSql, CommandType.Text, null);    
			// Only the first row is used; the topic is looked up by id, so at most one row is
			// expected.
			if (topicDs.Tables[0].Rows.Count>0)
			{
				// Reading a topic also records its title in m_titleHash. Null is returned when no row has
				// that id.
				lock (m_titleHash.SyncRoot) m_titleHash[topicDs.Tables[0].Rows[0]["title"].ToString()] = 1;
				return topicDs.Tables[0].Rows[0];
			}
			return null;
		}
		
		public static void UpdateTopicImage(int topicID, string imagePath)
		{
			// The image path goes in as a parameter, and a null path is stored as an empty string,
			// the same value DeleteTopicImage writes.
			string sql = "update bbstopic set imagePath=@imagePath where id="+topicID;
			IDataParameter[] parms = new IDataParameter[] { new SqlParameter("@imagePath", imagePath == null ? "" : imagePath) };
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, parms); 
		}
		public static void DeleteTopicImage(int topicID)
		{
			// An empty imagePath takes the topic out of every GetRelateImageTopic2 stage, since
			// each stage requires imagePath<>''. Lists already held in m_GetRelateImageTopicHash
			// keep the topic until they refetch.
			string sql = "update bbstopic set imagePath='' where id="+topicID;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null); 
		}

		/// <summary>
		/// Same as GetTopicByClassID, but the page and row totals from the output parameters are
		/// discarded.
		/// </summary>
		public static DataRowCollection GetTopicsByPage(int classID, int currentPage, int pageSize)
		{
			int pages = 0, count = 0;
			return GetTopicByClassID(classID, currentPage, pageSize, ref pages, ref count);
		}

		/// <summary>
		/// The topic's title stays in m_titleHash; nothing in this class removes entries from it,
		/// so haveExistTitle keeps reporting a deleted title as existing.
		/// </summary>
		public static void DeleteTopic(int topicID)
		{
			SqlConnection myConnection =new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand myCommand = new SqlCommand();
			myCommand.Connection = myConnection;
			myCommand.CommandText = "sp_DeleteTopic";
			myCommand.CommandType = CommandType.StoredProcedure;
			myCommand.Parameters.Add("@topicID", SqlDbType.Int );
			myCommand.Parameters["@topicID"].Value = topicID;

			DataAccessFactory.GetDataAccess().ExecuteNonQuery(myCommand);
		}
		/// <summary>
		/// The new title is added to m_titleHash after the update. If the title changed, the old
		/// one also stays in the hash.
		/// </summary>
		public static void UpdateTopic(BBSTopic topic)
		{
			SqlConnection myConnection =new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand myCommand = new SqlCommand();
			myCommand.Connection = myConnection;
			myCommand.CommandText = "sp_UpdateTopic";
			myCommand.CommandType = CommandType.StoredProcedure;
			myCommand.Parameters.Add("@topicID", SqlDbType.Int );
			myCommand.Parameters["@topicID"].Value = topic.ID;
			myCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 100 );
			myCommand.Parameters["@Title"].Value = topic.Title;
			myCommand.Parameters.Add("@classID", SqlDbType.Int );
			myCommand.Parameters["@classID"].Value = topic.ClassID;
			myCommand.Parameters.Add("@CreateType", SqlDbType.Int );
			myCommand.Parameters["@CreateType"].Value = topic.CreateType;
			myCommand.Parameters.Add("@content", SqlDbType.Text);
			myCommand.Parameters["@content"].Value = topic.Content;
			myCommand.Parameters.Add("@keyword", SqlDbType.NVarChar, 100 );
			myCommand.Parameters["@keyword"].Value = topic.Keyword;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(myCommand);
			lock (m_titleHash.SyncRoot) m_titleHash[topic.Title] = 1;
		}

		/// <summary>
		/// Random.Next(1,10) returns 1 to 9, because the upper bound is exclusive, so one call adds
		/// between 1 and 9 clicks. For example, a draw of 4 turns clickNum 50 into 54.
		/// </summary>
		public static void UpdateClickNum(int topicID)
		{
			Random ran = new Random();
			int clickNum = ran.Next(1,10);
			string sql = "update bbstopic set clickNum=clickNum+" + clickNum + " where id=" + topicID;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null);
		}
     
		public static DataRowCollection GetTopicByClassID(int classID, int currentPage, int pageSize, ref int pages, ref int count)
		{	
			SqlConnection myConnection =new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand myCommand = new SqlCommand();
			myCommand.Connection = myConnection;
			myCommand.CommandText = "sp_GetTopicByClassID";
			myCommand.CommandType = CommandType.StoredProcedure;
			myCommand.Parameters.Add("@classID", SqlDbType.Int );
			myCommand.Parameters["@classID"].Value = classID; 
			myCommand.Parameters.Add("@currentpage", SqlDbType.Int );
			myCommand.Parameters["@currentpage"].Value = currentPage;            
			myCommand.Parameters.Add("@pagesize", SqlDbType.Int );
			myCommand.Parameters["@pagesize"].Value = pageSize;
			myCommand.Parameters.Add("@allpage", SqlDbType.Int);
			myCommand.Parameters["@allpage"].Direction = ParameterDirection.Output;    
			myCommand.Parameters.Add("@allrow", SqlDbType.Int);
			myCommand.Parameters["@allrow"].Direction = ParameterDirection.Output;    
	
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(myCommand);         
			// When the procedure leaves an output as NULL, the caller's ref value is left as it
			// was passed in, not reset to zero.
			if (myCommand.Parameters["@allpage"].Value!=System.DBNull.Value) 
				pages = Convert.ToInt32(myCommand.Parameters["@allpage"].Value);
			if (myCommand.Parameters["@allrow"].Value!=System.DBNull.Value) 
				count = Convert.ToInt32(myCommand.Parameters["@allrow"].Value);
			// Null is returned only if the data access layer returns no DataSet. An empty page
			// still returns an empty row collection.
			if (ds!=null)
				return ds.Tables[0].Rows;
			return null; 

		}
     
		/// <summary>
		/// Works like GetTopicByClassID but filters by tag and reports only the page total; no
		/// row-count output parameter is declared.
		/// </summary>
		public static DataRowCollection GetTopicByTagID(int tagID, int currentPage, int pageSize, ref int pages)
		{	
			SqlConnection myConnection =new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand myCommand = new SqlCommand();
			myCommand.Connection = myConnection;
			myCommand.CommandText = "sp_GetTopicByTagID";
			myCommand.CommandType = CommandType.StoredProcedure;
			myCommand.Parameters.Add("@tagID", SqlDbType.Int );
			myCommand.Parameters["@tagID"].Value = tagID; 
			myCommand.Parameters.Add("@currentpage", SqlDbType.Int );
			myCommand.Parameters["@currentpage"].Value = currentPage;            
			myCommand.Parameters.Add("@pagesize", SqlDbType.Int );
			myCommand.Parameters["@pagesize"].Value = pageSize;
			myCommand.Parameters.Add("@allpage", SqlDbType.Int);
			myCommand.Parameters["@allpage"].Direction = ParameterDirection.Output;    
	
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(myCommand);         
			if (myCommand.Parameters["@allpage"].Value!=System.DBNull.Value) 
				pages = Convert.ToInt32(myCommand.Parameters["@allpage"].Value);
			if (ds!=null)
				return ds.Tables[0].Rows;
			return null; 

		}
     


		public static DataRowCollection GetLatestTopic()
		{		
			// The ten newest topics, newest first.
			string sql = "select top 10 * from bbsTopic order by inserttime desc";    
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
			return ds.Tables[0].Rows;
		}
     
		/// <summary>
		/// On the first call, or once the cached rows are older than m_GetHotTopicTS, the timestamp
		/// is set before the fetch and the new rows replace the old. Otherwise the cached
		/// collection is returned as is.
		/// </summary>
		public static DataRowCollection GetHotTopic()
		{		
			if (m_GetHotTopicDRC == null || DateTime.Now.Subtract(m_GetHotTopicTime)>m_GetHotTopicTS) {
				m_GetHotTopicTime = DateTime.Now;
				m_GetHotTopicDRC = GetHotTopic2();
			}
			return m_GetHotTopicDRC;
		}
		private static DataRowCollection GetHotTopic2()
		{		
			// Hot means more than five replies; up to 12 such topics are returned, most recently
			// updated first.
			string sql = "select top 12 * from bbsTopic with(nolock) where replyNum>5 order by lastupdatetime desc";    
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
			return ds.Tables[0].Rows;
		}

		public static DataRowCollection GetRelateTopic(string keyword)
		{	
			// A keyword that is empty or only whitespace falls back to the cached hot list. A null
			// keyword throws on Trim.
			if (keyword.Trim()=="")
				return GetHotTopic();
			// The keyword is passed as a parameter and matched as a substring of longkeyword,
			// giving up to 12 rows, most recently updated first.
			string sql = "select top 12 * from bbsTopic with(nolock) where longkeyword like '%' + @keyword + '%' order by lastupdatetime desc";    
			IDataParameter[] parms = new IDataParameter[] { new SqlParameter("@keyword", keyword) };
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, parms);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// Cached, filtered version of the three-keyword related list. All three keywords must be
		/// non-null, because Length is read on each.
		/// </summary>
		public static ArrayList GetRelateTopic(string idstr, string keyword1, string keyword2, string keyword3)
		{	
			// Each keyword is cut to its first three characters, so "abcdef" becomes "abc" and
			// keywords sharing a prefix share one cache entry and one query.
			if (keyword1.Length>3) keyword1 = keyword1.Substring(0, 3);
			if (keyword2.Length>3) keyword2 = keyword2.Substring(0, 3);
			if (keyword3.Length>3) keyword3 = keyword3.Substring(0, 3);
			
			// For example, keywords "abcdef", "de" and "xyz123" give the key "abc-de-xyz".
			String theKey = keyword1 + "-" + keyword2 + "-" + keyword3;
			if (m_relateTopicHash.ContainsKey(theKey)) {
				Random ran = new Random();
				// Next(20) returns 0 to 19, so each hit on a cached key refetches with a
				// one-in-twenty chance. The cache has no time limit, so this random refetch is the
				// only way an existing entry changes.
				int chanceRefresh = ran.Next(20);
				if (chanceRefresh==1) {
					DataRowCollection newDRC = GetRelateTopic2(keyword1, keyword2, keyword3);
					lock (m_relateTopicHash.SyncRoot) m_relateTopicHash[theKey] = newDRC;
				}
			}
			else {
				DataRowCollection myDRC = GetRelateTopic2(keyword1, keyword2, keyword3);
				lock (m_relateTopicHash.SyncRoot) m_relateTopicHash[theKey] = myDRC;
			}
			// The entry is read back from the hash, so a refetch stored by another caller between
			// the two steps is what this call filters.
			DataRowCollection theTopic = (DataRowCollection)m_relateTopicHash[theKey];

			ArrayList myList = new ArrayList();
			// A row is skipped when its id is one of the comma-separated ids in idstr, so id 5 is
			// not skipped when idstr holds "15". A null idstr keeps every row.
			foreach (DataRow theRow in theTopic)
				if (idstr==null || ("," + idstr + ",").IndexOf("," + Convert.ToString(theRow["id"]) + ",")==-1)
					myList.Add(theRow);
			return myList;
		}

		//没有缓存，供BBS内容页面使用
		public static ArrayList BBSGetRelateTopic(string idstr, string keyword1, string keyword2, string keyword3)
		{	
			// Same truncation and id filtering as GetRelateTopic, but runs the staged query on
			// every call and neither reads nor writes m_relateTopicHash.
			if (keyword1.Length>3) keyword1 = keyword1.Substring(0, 3);
			if (keyword2.Length>3) keyword2 = keyword2.Substring(0, 3);
			if (keyword3.Length>3) keyword3 = keyword3.Substring(0, 3);
			DataRowCollection theTopic = GetRelateTopic2(keyword1, keyword2, keyword3);

			ArrayList myList = new ArrayList();
			foreach (DataRow theRow in theTopic)
				if (idstr==null || ("," + idstr + ",").IndexOf("," + Convert.ToString(theRow["id"]) + ",")==-1)
					myList.Add(theRow);
			return myList;
		}

		/// <summary>
		/// Every staged query gets all three parameters even if its SQL uses fewer. A null keyword
		/// becomes an empty string, and in a LIKE '%' + '' + '%' test that matches any non-null
		/// longkeyword.
		/// </summary>
		private static IDataParameter[] KeywordParameters(string keyword1, string keyword2, string keyword3)
		{
			return new IDataParameter[] {
				new SqlParameter("@keyword1", keyword1 == null ? "" : keyword1),
				new SqlParameter("@keyword2", keyword2 == null ? "" : keyword2),
				new SqlParameter("@keyword3", keyword3 == null ? "" : keyword3)
			};
		}

		/// <summary>
		/// Fills up to 50 rows in four stages, each ordered by most recent update. Stage 1 matches
		/// keyword1. Stage 2 matches keyword2 but not keyword1. Stage 3 matches keyword3 but
		/// neither earlier keyword. Stage 4 takes topics with more than nine replies that match
		/// none of the keywords.
		/// </summary>
		private static DataRowCollection GetRelateTopic2(string keyword1, string keyword2, string keyword3)
		{	
			string sql = "select top 50 * from bbsTopic with(nolock) where longkeyword like '%' + @keyword1 + '%' order by lastupdatetime desc";    
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, KeywordParameters(keyword1, keyword2, keyword3));
			DataRowCollection resultDRC = ds.Tables[0].Rows;
			// Returning as soon as 50 rows are collected skips the later queries.
			if (resultDRC.Count==50) return resultDRC;

			// Each later stage asks only for the shortfall. For example, 30 rows from stage 1
			// leave 20 to request, and 12 more from stage 2 leave 8 for stage 3.
			int counter = 50 - resultDRC.Count;
			sql = "select top " + counter + " * from bbsTopic with(nolock) where longkeyword like '%' + @keyword2 + '%' and longkeyword not like '%' + @keyword1 + '%' order by lastupdatetime desc";    
			DataSet ds2 = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, KeywordParameters(keyword1, keyword2, keyword3));
			foreach (DataRow theRow in ds2.Tables[0].Rows)
				resultDRC.Add(theRow.ItemArray);
			if (resultDRC.Count==50) return resultDRC;

			counter = 50 - resultDRC.Count;
			sql = "select top " + counter + " * from bbsTopic  with(nolock) where longkeyword like '%' + @keyword3 + '%' and longkeyword not like '%' + @keyword1 + '%' and longkeyword not like '%' + @keyword2 + '%' order by lastupdatetime desc";    
			DataSet ds3 = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, KeywordParameters(keyword1, keyword2, keyword3));
			foreach (DataRow theRow in ds3.Tables[0].Rows)
				resultDRC.Add(theRow.ItemArray);
			if (resultDRC.Count==50) return resultDRC;

			counter = 50 - resultDRC.Count;
			// This last stage does not check the count afterwards; it can still leave fewer than
			// 50 rows when the table has too few matches.
			sql = "select top " + counter + " * from bbsTopic  with(nolock) where replyNum>9 and longkeyword not like '%' + @keyword3 + '%' and longkeyword not like '%' + @keyword1 + '%' and longkeyword not like '%' + @keyword2 + '%' order by lastupdatetime desc";    
			DataSet ds4 = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, KeywordParameters(keyword1, keyword2, keyword3));
			foreach (DataRow theRow in ds4.Tables[0].Rows)
				resultDRC.Add(theRow.ItemArray);
		
			return resultDRC;

		}

		//获取相关贴文(by重点标签)
		public static DataRowCollection GetHotTopicByChildType(int childType)
		{	
			// Same rule as GetHotTopic2 (more than five replies, top 12, newest update first),
			// limited to one childType and fetched on every call without caching.
			string sql = "select top 12 * from bbsTopic with(nolock) where childType=" + childType + " and replyNum>5 order by lastupdatetime desc";    
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
			return ds.Tables[0].Rows;
		}

		public static DataRowCollection GetClickTopic()
		{
			// Up to 10 topics with more than 50 clicks. There is no desc, so they come oldest
			// update first.
			string sql = "select top 10 * from bbsTopic  with(nolock) where clickNum>50 order by lastupdatetime";    
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
			return ds.Tables[0].Rows;
		}
	
		/// <summary>
		/// The new time is passed as an nvarchar(50) string, not a DateTime; how it is parsed is
		/// left to sp_UpdateTopicTime.
		/// </summary>
		public static void UpdateTopicTime(int topicID, string newTime)
		{
			SqlConnection myConnection =new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand myCommand = new SqlCommand();
			myCommand.Connection = myConnection;
			myCommand.CommandText = "sp_UpdateTopicTime";
			myCommand.CommandType = CommandType.StoredProcedure;
			myCommand.Parameters.Add("@topicID", SqlDbType.Int );
			myCommand.Parameters["@topicID"].Value = topicID;
			myCommand.Parameters.Add("@inserTime", SqlDbType.NVarChar, 50);
			myCommand.Parameters["@inserTime"].Value = newTime;

			DataAccessFactory.GetDataAccess().ExecuteNonQuery(myCommand);
		}

		//顶置贴文
		public static DataRowCollection TopTopics
		{
			get
			{
				// Only a null field triggers a load, so after the first read the same rows are
				// served until SetTopicTop reloads them.
				if (m_TopTopics==null)
					RefreshTopTopics();
				return m_TopTopics;
			}
		}

		private static void RefreshTopTopics()
		{
			// Up to 8 topics with istop=1, most recently updated first.
			string sql = "select top 8 * from bbstopic where istop=1 order by lastupdatetime desc";    
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
			m_TopTopics = ds.Tables[0].Rows;
		}

		public static void SetTopicTop(int topicID, int status)
		{
			// After the update the pinned list is reloaded at once, so the next TopTopics read
			// shows the change.
			string sql = "update bbstopic set istop=" + status + " where id="+topicID;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null); 
			RefreshTopTopics();
		}

		//经典贴文
		public static DataRowCollection GetTopClassicTopic()
		{
			// Up to 10 topics with more than 50 replies, in ascending update order, so the least
			// recently updated come first.
			string sql = "select top 10 * from bbsTopic where replyNum>50 order by lastupdatetime";    
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// Paged form of the classic list. It fills pages and count from the output parameters
		/// under the same DBNull rule as GetTopicByClassID.
		/// </summary>
		public static DataRowCollection GetClassicTopic(int currentPage, int pageSize, ref int pages, ref int count)
		{	
			SqlConnection myConnection =new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand myCommand = new SqlCommand();
			myCommand.Connection = myConnection;
			myCommand.CommandText = "sp_GetClassicTopic";
			myCommand.CommandType = CommandType.StoredProcedure;
			myCommand.Parameters.Add("@currentpage", SqlDbType.Int );
			myCommand.Parameters["@currentpage"].Value = currentPage;            
			myCommand.Parameters.Add("@pagesize", SqlDbType.Int );
			myCommand.Parameters["@pagesize"].Value = pageSize;
			myCommand.Parameters.Add("@allpage", SqlDbType.Int);
			myCommand.Parameters["@allpage"].Direction = ParameterDirection.Output;    
			myCommand.Parameters.Add("@allrow", SqlDbType.Int);
			myCommand.Parameters["@allrow"].Direction = ParameterDirection.Output;    
	
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(myCommand);         
			if (myCommand.Parameters["@allpage"].Value!=System.DBNull.Value) 
				pages = Convert.ToInt32(myCommand.Parameters["@allpage"].Value);
			if (myCommand.Parameters["@allrow"].Value!=System.DBNull.Value) 
				count = Convert.ToInt32(myCommand.Parameters["@allrow"].Value);
			if (ds!=null)
				return ds.Tables[0].Rows;
			return null; 

		}

		//进阶搜索 by 关键词
		public static DataRowCollection GetTopicBySearch(string keyword, string searchType, int currentPage, int pageSize, ref int pages, ref int count)
		{	

			// Paged search through sp_GetTopicBySearch. Unlike the other paged methods, it opens
			// the connection before executing.
			SqlConnection myConnection =new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand myCommand = new SqlCommand();
			myCommand.Connection = myConnection;
			myCommand.CommandText = "sp_GetTopicBySearch";
			myCommand.CommandType = CommandType.StoredProcedure;
			myCommand.Parameters.Add("@keyword", SqlDbType.NVarChar, 50);
			myCommand.Parameters["@keyword"].Value = keyword;                        
			myCommand.Parameters.Add("@searchType", SqlDbType.NVarChar, 50);
			// searchType is lower-cased before it is sent, so its case does not matter to the
			// procedure. A null searchType throws here.
			myCommand.Parameters["@searchType"].Value = searchType.ToLower();                        
			myCommand.Parameters.Add("@currentpage", SqlDbType.Int );
			myCommand.Parameters["@currentpage"].Value = currentPage;            
			myCommand.Parameters.Add("@pagesize", SqlDbType.Int );
			myCommand.Parameters["@pagesize"].Value = pageSize;
			myCommand.Parameters.Add("@allpage", SqlDbType.Int);
			myCommand.Parameters["@allpage"].Direction = ParameterDirection.Output;    
			myCommand.Parameters.Add("@allrow", SqlDbType.Int);
			myCommand.Parameters["@allrow"].Direction = ParameterDirection.Output;    
			// A connection in the Broken state is closed first so that the next check finds it
			// Closed and reopens it.
			if (myConnection.State == System.Data.ConnectionState.Broken) myConnection.Close();
			if (myConnection.State == System.Data.ConnectionState.Closed) myConnection.Open();

			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(myCommand);         
			if (myCommand.Parameters["@allpage"].Value!=System.DBNull.Value) 
				pages = Convert.ToInt32(myCommand.Parameters["@allpage"].Value);
			if (myCommand.Parameters["@allrow"].Value!=System.DBNull.Value) 
				count = Convert.ToInt32(myCommand.Parameters["@allrow"].Value);
			if (ds!=null)
				return ds.Tables[0].Rows;
			return null; 
		}

		//Latest Hot Topic
		public static DataRowCollection GetLatestHotTopic()
		{
			// Same time-based refresh as GetHotTopic, using the latest-hot fields; the cache is
			// empty at start, so the first call always queries.
			if (m_GetLatestHotTopicDRC==null || DateTime.Now.Subtract(m_GetLatestHotTopicTime)>m_GetLatestHotTopicTS) {
				m_GetLatestHotTopicTime = DateTime.Now;
				m_GetLatestHotTopicDRC = GetLatestHotTopic2();
			}
			return m_GetLatestHotTopicDRC;
		}
		private static DataRowCollection GetLatestHotTopic2()
		{
			// Up to the 30 most recently updated topics, with no reply or click threshold.
			string sql = "select top 30 * from bbstopic with(nolock) order by lastupdatetime desc";    
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
			return ds.Tables[0].Rows;
		}

		public static DataRowCollection GetTodayTopic()
		{
			// datediff in days counts date boundaries, not elapsed hours. A topic inserted at
			// 23:50 yesterday has a difference of 1 at 00:10 today and is left out, so only topics
			// inserted on the database server's current date qualify.
			string sql = "select  * from bbstopic with(nolock) where datediff(d,inserttime,getdate())<1 order by id desc";    
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
			return ds.Tables[0].Rows;
		
		}

		/// <summary>
		/// Image counterpart of the cached related list. It is refreshed by age, not at random, and
		/// all three keywords must be non-null.
		/// </summary>
		public static ArrayList GetRelateImageTopic(string idstr, string keyword1, string keyword2, string keyword3)
		{	
			if (keyword1.Length>3) keyword1 = keyword1.Substring(0, 3);
			if (keyword2.Length>3) keyword2 = keyword2.Substring(0, 3);
			if (keyword3.Length>3) keyword3 = keyword3.Substring(0, 3);
			
			String theKey = keyword1 + "-" + keyword2 + "-" + keyword3;
			// An entry older than m_GetRelateImageTopicTS is replaced with a new
			// MemoryDataRowCollection, not updated in place, so callers already holding the old
			// rows keep them unchanged.
			if (m_GetRelateImageTopicHash.ContainsKey(theKey)) {
				MemoryDataRowCollection memoryDRC = (MemoryDataRowCollection)m_GetRelateImageTopicHash[theKey];
				// Age is measured from UpdateTime, which is set right after the fetch finishes.
				if (DateTime.Now.Subtract(memoryDRC.UpdateTime)>m_GetRelateImageTopicTS) {
					MemoryDataRowCollection newMemoryDRC = new MemoryDataRowCollection();
					newMemoryDRC.DRC = GetRelateImageTopic2(keyword1, keyword2, keyword3);
					newMemoryDRC.UpdateTime = DateTime.Now;
					lock (m_GetRelateImageTopicHash.SyncRoot) m_GetRelateImageTopicHash[theKey] = newMemoryDRC;
				}
			}
			else {
				MemoryDataRowCollection newMemoryDRC = new MemoryDataRowCollection();
				newMemoryDRC.DRC = GetRelateImageTopic2(keyword1, keyword2, keyword3);
				newMemoryDRC.UpdateTime = DateTime.Now;
				lock (m_GetRelateImageTopicHash.SyncRoot) m_GetRelateImageTopicHash[theKey] = newMemoryDRC;
			}
			// Rows are filtered with the same comma-delimited idstr test as GetRelateTopic, after
			// reading the current entry back from the hash.
			DataRowCollection theTopic = ((MemoryDataRowCollection)m_GetRelateImageTopicHash[theKey]).DRC;
			ArrayList myList = new ArrayList();
			foreach (DataRow theRow in theTopic)
				if (idstr==null || ("," + idstr + ",").IndexOf("," + Convert.ToString(theRow["id"]) + ",")==-1)
					myList.Add(theRow);
			return myList;
		}

		//没有缓存，供BBS内容页面使用
		public static ArrayList BBSGetRelateImageTopic(string idstr, string keyword1, string keyword2, string keyword3)
		{	
			// Uncached image version: truncates the keywords, runs GetRelateImageTopic2 on every
			// call and applies the same idstr filter.
			if (keyword1.Length>3) keyword1 = keyword1.Substring(0, 3);
			if (keyword2.Length>3) keyword2 = keyword2.Substring(0, 3);
			if (keyword3.Length>3) keyword3 = keyword3.Substring(0, 3);
			DataRowCollection theTopic = GetRelateImageTopic2(keyword1, keyword2, keyword3);
			ArrayList myList = new ArrayList();
			foreach (DataRow theRow in theTopic)
				if (idstr==null || ("," + idstr + ",").IndexOf("," + Convert.ToString(theRow["id"]) + ",")==-1)
					myList.Add(theRow);
			return myList;
		}


		private static DataRowCollection GetRelateImageTopic2(string keyword1, string keyword2, string keyword3)
		{	
			// Same four-stage fill as GetRelateTopic2, with every stage limited to topics that
			// have a non-empty imagePath.
			string sql = "select top 50 * from bbsTopic with(nolock) where  imagePath<>'' and longkeyword like '%' + @keyword1 + '%' order by lastupdatetime desc";    
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, KeywordParameters(keyword1, keyword2, keyword3));
			DataRowCollection resultDRC = ds.Tables[0].Rows;
			if (resultDRC.Count==50) return resultDRC;

			int counter = 50 - resultDRC.Count;
			sql = "select top " + counter + " * from bbsTopic with(nolock)  where imagePath<>'' and  longkeyword like '%' + @keyword2 + '%' and longkeyword not like '%' + @keyword1 + '%' order by lastupdatetime desc";    
			DataSet ds2 = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, KeywordParameters(keyword1, keyword2, keyword3));
			foreach (DataRow theRow in ds2.Tables[0].Rows)
				resultDRC.Add(theRow.ItemArray);
			if (resultDRC.Count==50) return resultDRC;

			counter = 50 - resultDRC.Count;
			sql = "select top " + counter + " * from bbsTopic  with(nolock) where imagePath<>'' and longkeyword like '%' + @keyword3 + '%' and longkeyword not like '%' + @keyword1 + '%' and longkeyword not like '%' + @keyword2 + '%' order by lastupdatetime desc";    
			DataSet ds3 = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, KeywordParameters(keyword1, keyword2, keyword3));
			foreach (DataRow theRow in ds3.Tables[0].Rows)
				resultDRC.Add(theRow.ItemArray);
			if (resultDRC.Count==50) return resultDRC;

			counter = 50 - resultDRC.Count;
			// Unlike the text version, the last stage has no reply-count condition. It takes any
			// image topic that matches none of the keywords.
			sql = "select top " + counter + " * from bbsTopic  with(nolock) where imagePath<>'' and longkeyword not like '%' + @keyword3 + '%' and longkeyword not like '%' + @keyword1 + '%' and longkeyword not like '%' + @keyword2 + '%' order by lastupdatetime desc";    
			DataSet ds4 = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, KeywordParameters(keyword1, keyword2, keyword3));
			foreach (DataRow theRow in ds4.Tables[0].Rows)
				resultDRC.Add(theRow.ItemArray);
		
			return resultDRC;

		}

		//获取随笔
		public static DataRowCollection GetTopicByUserID(int userID)
		{
			// Up to 50 of the user's topics, highest id first. The id is concatenated into the SQL
			// as an int.
			string sql = "select top 50 * from bbstopic with(nolock) where userid=" + userID + " order by id desc";
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);                                                                
			return ds.Tables[0].Rows; 
		
		}

		//获取相关帖文by主题
		public static DataRowCollection GetRelateTopic(int topicID)
		{	
			// Related topics for one topic come entirely from sp_GetRelateTopic, with no caching
			// or id filtering here.
			SqlConnection myConnection =new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand myCommand = new SqlCommand();
			myCommand.Connection = myConnection;
			myCommand.CommandText = "sp_GetRelateTopic";
			myCommand.CommandType = CommandType.StoredProcedure;
			myCommand.Parameters.Add("@topicID", SqlDbType.Int );
			myCommand.Parameters["@topicID"].Value = topicID; 
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(myCommand);         
			return ds.Tables[0].Rows;

		}

		public static void UpdateTopicStatus(int topicID, int status)
		{
			// GetCheckTopic lists only rows with status 0, so any other status value removes a
			// topic from that list.
			string sql = "update bbstopic set status=" + status + " where id=" + topicID;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null);
		}

		public static DataRowCollection GetCheckTopic()
		{
			// At most 1000 rows with status 0, with no ORDER BY, so which rows come back when
			// there are more is up to the database.
			string sql = "select top 1000 * from bbstopic with(nolock) where status=0";
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
			return ds.Tables[0].Rows;
		}

	}
}
