/*
 * Loads the whole board table once into a static DataTable and answers board lookups from it by a
 * linear scan on boardid.
 */
using System;
using System.Data;
using Telnera.Promotion.Entity;
using Telnera.Com.DataAccess;
using System.Data.SqlClient;

namespace Telnera.Promotion.DataManager
{
	public class ForumManager
	{
		static DataTable m_dt=null;
		public ForumManager()
		{
		}

		private static void Init()
		{
			// Loads only while m_dt is null, so board changes made after the first load are not
			// seen.
			if (m_dt==null)
			{
				string sql="select * from board";
				DataSet ds=DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
				m_dt=ds.Tables[0];
			}
		}

		public static DataRow GetBoardByID(int id)
		{
			Init();
			foreach (DataRow dr in m_dt.Rows)
			{
				if (Convert.ToInt32(dr["boardid"])==id)
					return dr;
			}
			return null;
		}

		public static DataRowCollection GetAllBoard()
		{
			Init();
			return m_dt.Rows;
		}

		/// <summary>
		/// Returns an empty string, not null, for an unknown id.
		/// </summary>
		public static string GetBoardNameByID(int id)
		{
			Init();
			foreach (DataRow dr in m_dt.Rows)
			{
				if (Convert.ToInt32(dr["boardid"])==id)
					return dr["boardName"].ToString();
			}
			return "";

		}
	}
}
