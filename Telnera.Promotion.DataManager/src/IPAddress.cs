/*
 * Maps a dotted IPv4 string to a District. The address is turned into a number, and
 * sp_GetDistrictByIPValue is asked for the matching province and city. Each result is cached per
 * address string in a synchronized hashtable.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Telnera.Promotion.Entity;
using Telnera.Com.DataAccess;

namespace Telnera.Promotion.DataManager
{
	public class IPAddress
	{
		private static Hashtable m_IPHash=Hashtable.Synchronized(new Hashtable());

		private IPAddress()
		{
		}

		public static District GetDistrictByIP(string ipAddr)
		{
			SqlConnection conn=new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			object obj=m_IPHash[ipAddr];
			if (obj!=null) return (District)obj;
			else
			{
				string[] ip=ipAddr.Split(".".ToCharArray());
				long ipValue=Convert.ToInt32(ip[0]);
				ipValue=ipValue*256*256*256;
				ipValue=ipValue+Convert.ToInt32(ip[1])*256*256+Convert.ToInt32(ip[2])*256+Convert.ToInt32(ip[3]);
				SqlCommand cmd=new SqlCommand();
				cmd.Connection=conn;
				cmd.CommandText="sp_GetDistrictByIPValue";
				cmd.CommandType=CommandType.StoredProcedure;
				cmd.Parameters.Add("@ipValue",SqlDbType.BigInt);
				cmd.Parameters["@ipValue"].Value=ipValue;
				cmd.Parameters.Add("@provinceID",SqlDbType.Int);
				cmd.Parameters["@provinceID"].Direction=ParameterDirection.Output;
				cmd.Parameters.Add("@provinceName",SqlDbType.NVarChar,20);
				cmd.Parameters["@provinceName"].Direction=ParameterDirection.Output;
				cmd.Parameters.Add("@cityID",SqlDbType.Int);
				cmd.Parameters["@cityID"].Direction=ParameterDirection.Output;
				cmd.Parameters.Add("@cityName",SqlDbType.NVarChar,20);
				cmd.Parameters["@cityName"].Direction=ParameterDirection.Output;
				DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);
				// Outputs left as DBNull keep the District defaults, so an address the procedure
				// cannot place still yields a District object, and that object is cached.
				District dis=new District();
				if (cmd.Parameters["@provinceID"].Value!=System.DBNull.Value) dis.ProvinceID=Convert.ToInt32(cmd.Parameters["@provinceID"].Value);
				if (cmd.Parameters["@provinceName"].Value!=System.DBNull.Value) dis.ProvinceName=Convert.ToString(cmd.Parameters["@provinceName"].Value);
				if (cmd.Parameters["@cityID"].Value!=System.DBNull.Value) dis.CityID=Convert.ToInt32(cmd.Parameters["@cityID"].Value);
				if (cmd.Parameters["@cityName"].Value!=System.DBNull.Value) dis.CityName=Convert.ToString(cmd.Parameters["@cityName"].Value);
				m_IPHash[ipAddr]=dis;
				return dis;
			}
		}

	}
}
