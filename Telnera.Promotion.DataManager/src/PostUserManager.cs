/*
 * Keeps an in-process cache of the postuser rows whose isUse is 1 and answers user-name lookups
 * against it. Init fills the cache lazily on the first lookup, Refresh reloads it unconditionally,
 * and Delete removes a name in the database and then calls Refresh so later lookups see the
 * change.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Telnera.Com.DataAccess;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.DataManager
{
	/// <summary>
	/// PostUserManager 的摘要说明。
	/// </summary>
	public class PostUserManager
	{
		/// <summary>
		/// Shared by every caller; null until the first lookup or Refresh.
		/// </summary>
		private static DataRowCollection m_drc;


		private static void Init()
		{
			if(m_drc != null)
				return;

			// Convert.ToInt32(true) is 1, so the query filters on isUse=1.
			string sql = "select * from postuser where isUse="+Convert.ToInt32(true);
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			m_drc = ds.Tables[0].Rows;
		}
		
		///	<summary>刷新</summary>
		public static void Refresh()
		{
			string sql = "select * from postuser where isUse="+Convert.ToInt32(true);
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			m_drc = ds.Tables[0].Rows;
		}

		///	<summary>删除马甲</summary>
		///	<param name="userName">用户名</param>
		public static void Delete(string userName)
		{
			string sql = "delete from postuser where userName=@userName";
			IDataParameter[] parameters = new IDataParameter[]{new SqlParameter("@userName",userName == null ? string.Empty : userName)};
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,parameters);
			Refresh();
		}


		///	<summary>是否是马甲</summary>
		///	<param name="userName">用户名</param>
		public static bool IsPostUser(string userName)
		{
			// This one name counts as a post user without any database row and without loading the
			// cache.
			if(userName == "示例用户") 
				return true; //特殊处理 不用在数据库记录
			Init();
			foreach(DataRow dr in m_drc)
				if(dr["userName"].ToString() == userName)
					return true;
			return false;
		}


		///	<summary>是否用户名不被用来做随机发言</summary>
		public static bool IsUnRandomPostUser(string userName)
		{
			Init();
			foreach(DataRow dr in m_drc)
				if(dr["userName"].ToString() == userName && dr["userType"].ToString() == "1")
					return true;
			return false;
		}
	}
}
