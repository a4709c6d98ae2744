/*
 * Caches the in-use districts from bbsDistrict, ordered by sequence, and provides name lookups by
 * ID or zip code as well as edits to the table. Lookups call Init, which loads only when the cache
 * is empty. Each edit calls the private Refresh afterwards so that the cache matches the table. No
 * other manager's cache is touched here.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Telnera.Promotion.Entity;
using Telnera.Com.DataAccess;

namespace Telnera.Promotion.DataManager
{
	/// <summary>
	/// BBSDistrictManager 的摘要说明。
	/// </summary>
	public class BBSDistrictManager
	{
        private static DataRowCollection m_drc;
		public BBSDistrictManager()
		{
        }

        /// <summary>
		/// 初始化地域
		/// </summary>
        private static void Init()
        {
            // Loads once. Later reloads happen only through Refresh, which the edit methods call.
            if (m_drc != null)
                return;
            string sql = "select * from bbsDistrict where isUse=1 order by sequence";
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
            m_drc = ds.Tables[0].Rows;
        }

		/// <summary>
		/// 得到所有的地域
		/// </summary>
        public static DataRowCollection GetDistrict()
        {
            Init();

            return m_drc;
        }

		/// <summary>
		/// 根据地域的编号得到地域名称
		/// </summary>
		/// <param name="id">地域的编号</param>
		/// <returns>地域的名称</returns>
        public static string GetDistrictNameByID(int id)
        {
            Init();

            foreach (DataRow dr in m_drc)
            {
                // Matches on the districtID column, not on an id column, and returns the first
                // match in sequence order or an empty string when none matches.
                if (Convert.ToInt32(dr["districtID"]) == id)
                    return dr["districtName"].ToString();
            }

            return "";
        }

		/// <summary>
		/// 更新地区名称
		/// </summary>
		/// <param name="name">地区的名称</param>
        public static void UpdateDistrictName(int id, string name)
        {
            string sql = "update bbsdistrict set districtName=@districtName where districtid=" + id;
            // A null name becomes an empty string here. NewDistrict, by contrast, passes its name
            // to the procedure unchanged.
            IDataParameter[] parms = new IDataParameter[] { new SqlParameter("@districtName", name ?? "") };
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, parms);

            Refresh();
        }

		/// <summary>
		/// 建立一个地域
		/// </summary>
        public static void NewDistrict(string name)
        {
            SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "sp_NewDistrict";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@DistrictName", SqlDbType.NVarChar, 50);
            cmd.Parameters["@DistrictName"].Value = name;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);

            Refresh();
        }

		/// <summary>
		/// 删除地域
		/// </summary>
        public static void DeleteDistrict(int id)
        {
            // Removes the row by districtid and reloads the cache. The deleted district then stops
            // appearing in every lookup.
            string sql = "delete from bbsdistrict where districtid=" + id;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null);
            Refresh();
        }

        /// <summary>
        /// 强制更新地域
        /// </summary>
        private static void Refresh()
        {
            string sql = "select * from bbsDistrict where isUse=1 order by sequence";
            DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql, CommandType.Text, null);
            m_drc = ds.Tables[0].Rows;
        }

        /// <summary>
		/// 更新产品地域的排序
		/// </summary>
        public static void UpdateSequence(int id, int sequence)
        {
            // The cache is reloaded so that GetDistrict returns the rows in their new sequence
            // order.
            string sql = "update bbsdistrict set sequence=" + sequence + " where districtid=" + id;
            DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql, CommandType.Text, null);
            Refresh();
        }

        /// <summary>
		/// 根据邮编获得地域名称
		/// </summary>
        public static string GetDistrictNameByZipcode(int zipcode)
        {
            Init();
            foreach (DataRow dr in m_drc)
            {
                // The zip code is compared as text, and the int is converted without padding. A
                // stored value with leading zeros, such as "010000", therefore never matches
                // 10000.
                if (dr["zipcode"].ToString() == zipcode.ToString())
                    return dr["districtName"].ToString();
            }
            return "";
        }
    }
}
