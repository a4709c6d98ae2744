/*
 * Fetches one page of forum content through sp_GetContentByPage, filtered by the district's
 * province and city, the forum and a keyword. Total pages and rows come back to the caller through
 * ref parameters.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.DataManager
{
	public class GetContent
	{
		
		public GetContent()
		{
		}

		public static DataTable GetContentByPage(District dis,int forumID,string keyword,int currentPage,int pageSize,ref int pages,ref int count)
		{
			SqlConnection conn=new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand cmd=new SqlCommand();
			cmd.Connection=conn;
			cmd.CommandText="sp_GetContentByPage";
			cmd.CommandType=CommandType.StoredProcedure;
			cmd.Parameters.Add("@cityID",SqlDbType.Int);
			cmd.Parameters["@cityID"].Value=dis.CityID;
			cmd.Parameters.Add("@provinceID",SqlDbType.Int);
			cmd.Parameters["@provinceID"].Value=dis.ProvinceID;
			cmd.Parameters.Add("@classID",SqlDbType.Int);
			cmd.Parameters["@classID"].Value=forumID;
			cmd.Parameters.Add("@keyword",SqlDbType.NVarChar,500);
			cmd.Parameters["@keyword"].Value=keyword;
			cmd.Parameters.Add("@currentpage",SqlDbType.Int);
			cmd.Parameters["@currentpage"].Value=currentPage;
			cmd.Parameters.Add("@pagesize",SqlDbType.Int);
			cmd.Parameters["@pagesize"].Value=pageSize;
			// @allpage and @allrow are output parameters, read back after execution.
			cmd.Parameters.Add("@allpage",SqlDbType.Int);
			cmd.Parameters["@allpage"].Direction=ParameterDirection.Output;
			cmd.Parameters.Add("@allrow",SqlDbType.Int);
			cmd.Parameters["@allrow"].Direction=ParameterDirection.Output;
			DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
			// pages and count are overwritten only when the procedure set a value, so on DBNull
			// they keep whatever the caller passed in.
			if (cmd.Parameters["@allpage"].Value!=System.DBNull.Value) pages=Convert.ToInt32(cmd.Parameters["@allpage"].Value);
			if (cmd.Parameters["@allrow"].Value!=System.DBNull.Value) count=Convert.ToInt32(cmd.Parameters["@allrow"].Value);
			// Returns the first result table, or null when no DataSet came back.
			if (ds!=null)
				return ds.Tables[0];
			else
				return null;
		}
	}
}
