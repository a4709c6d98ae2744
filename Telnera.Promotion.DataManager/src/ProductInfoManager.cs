/*
 * Saves and pages the information links attached to a product through two stored procedures. Both
 * methods build a SqlConnection from the DataAccessFactory connection string, bind it to a
 * stored-procedure command and let the same data-access object execute it. The paging call reports
 * totals through ref parameters that are filled from output parameters.
 */
using System;
using Telnera.Promotion.Entity;
using Telnera.Com.DataAccess;
using System.Data;
using System.Data.SqlClient;

namespace Telnera.Promotion.DataManager {
	/// <summary>
	/// ProductInfoManager 的摘要说明。
	/// </summary>
	public class ProductInfoManager {
		public ProductInfoManager() {
		}


		/// <summary>
		/// 保存一个产品信息
		/// </summary>
		/// <param name="info"></param>
		public static int NewProductInfo(ProductInfo info) {
			// Sends the product ID, a title of up to 100 characters, a URL of up to 5000, and the
			// writer's user ID and name, so info.Writer must be set. The procedure's scalar result
			// goes through Convert.ToInt32, which turns null into 0.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_NewProductInfo";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@productID", System.Data.SqlDbType.Int);
			command.Parameters["@productID"].Value = info.ProductID;
			command.Parameters.Add("@title", System.Data.SqlDbType.VarChar, 100);
			command.Parameters["@title"].Value = info.Title;
			command.Parameters.Add("@url", System.Data.SqlDbType.VarChar, 5000);
			command.Parameters["@url"].Value = info.URL;
			command.Parameters.Add("@userID", System.Data.SqlDbType.Int);
			command.Parameters["@userID"].Value = info.Writer.UserID;
			command.Parameters.Add("@UserName", System.Data.SqlDbType.VarChar, 100);
			command.Parameters["@UserName"].Value = info.Writer.UserName;
			return Convert.ToInt32(DataAccessFactory.GetDataAccess().ExecuteScalar(command));
		}

		/// <summary>
		/// 得到一个产品的信息资源
		/// </summary>
		/// <param name="productID"></param>
		/// <param name="currentPage"></param>
		/// <param name="pageSize"></param>
		/// <param name="pages"></param>
		public static DataRowCollection GetProductInfoByProductID(int productID,int currentPage,int pageSize,ref int pages,ref int count) {
			// Besides the rows of the requested page, returns the total page count in pages and
			// the total row count in count. Both come from output parameters that are read after
			// the procedure has run.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_GetProductInfoByProductID";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@productID",System.Data.SqlDbType.Int);
			command.Parameters["@productID"].Value = productID;
			command.Parameters.Add("@currentpage",System.Data.SqlDbType.Int);
			command.Parameters["@currentpage"].Value = currentPage;
			command.Parameters.Add("@pagesize",System.Data.SqlDbType.Int);
			command.Parameters["@pagesize"].Value = pageSize;
			command.Parameters.Add("@allpage",System.Data.SqlDbType.Int);
			command.Parameters["@allpage"].Direction = ParameterDirection.Output;
			// @allrow is a second output that carries the total number of matching rows, next to
			// the page count in @allpage.
			command.Parameters.Add("@allrow",System.Data.SqlDbType.Int);
			command.Parameters["@allrow"].Direction = ParameterDirection.Output;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(command);
			// Each ref value changes only when its output parameter is not DBNull. Otherwise the
			// caller's value survives, so callers should initialise pages and count.
			if(command.Parameters["@allpage"].Value!=DBNull.Value)
				pages = Convert.ToInt32(command.Parameters["@allpage"].Value);
			if(command.Parameters["@allrow"].Value!=DBNull.Value)
				count = Convert.ToInt32(command.Parameters["@allrow"].Value);
			if(ds!=null)
				return ds.Tables[0].Rows;
			return null;
		}

	}
}
