/*
 * Serves district data from two caches. One is the full district list ordered by sequence, loaded
 * once. The other holds District objects built from province and city ids, memoized by a
 * "province_city" key.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using Telnera.Promotion.Entity;
using Telnera.Com.DataAccess;

namespace Telnera.Promotion.DataManager
{
	public class GetDistrict
	{
		private static DataTable m_dt=null;
		private static Hashtable m_DistrictHash=Hashtable.Synchronized(new Hashtable());

		public GetDistrict()
		{
		}

		public static DataTable Get()
		{
			if (m_dt==null)
			{
				string sql="select id,parentID,name from district order by sequence";
				DataSet ds=DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
				m_dt=ds.Tables[0];
			}
			return m_dt;
		}

		/// <summary>
		/// For example, province 3 with city 0 uses the key "3_0" and reads only the province row.
		/// A nonpositive province returns null. An unknown province also returns null without
		/// caching, so it is queried again on the next call.
		/// </summary>
		public static District GetDistrictByHash(int provinceID,int cityID)
		{
			if (provinceID<=0) return null;
			else
			{
				string key=provinceID+"_"+cityID;
				object obj=m_DistrictHash[key];
				if (obj!=null) return (District)obj;
				else
				{
					string sql="select * from district where id="+provinceID;
					DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
					if (ds!=null && ds.Tables.Count>0 && ds.Tables[0]!=null && ds.Tables[0].Rows.Count>0)
					{
						DataRow dr=ds.Tables[0].Rows[0];
						District dis=new District();
						dis.ProvinceID=provinceID;
						dis.ProvinceName=dr["name"].ToString();
						if (dr["zipcode"]!=System.DBNull.Value) dis.Zipcode=Convert.ToInt32(dr["zipcode"]);
						// A city row counts only when its parentid is the province, and its
						// zipcode replaces the province zipcode. If the city row is missing, the
						// District keeps only province data but is still cached under the key with
						// that cityID.
						if (cityID>0)
						{
							sql="select * from district where parentid="+provinceID+" and id="+cityID;
							DataSet cityDs= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
							if (cityDs!=null && cityDs.Tables.Count>0 && cityDs.Tables[0]!=null && cityDs.Tables[0].Rows.Count>0)
							{
								DataRow cityRow=cityDs.Tables[0].Rows[0];
								dis.CityID=cityID;
								dis.CityName=cityRow["name"].ToString();
								if (cityRow["zipcode"]!=System.DBNull.Value) dis.Zipcode=Convert.ToInt32(cityRow["zipcode"]);
							}
						}
						m_DistrictHash[key]=dis;
						return dis;
					}
					else
						return null;
				}
			}
		}
	}
}
