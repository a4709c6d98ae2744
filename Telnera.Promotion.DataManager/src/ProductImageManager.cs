/*
 * Wraps the product-image stored procedures: saving an image record, reading one image, deleting
 * one, listing an image's replies and paging a product's images. Every method follows one pattern:
 * it builds a SqlConnection from the connection string of DataAccessFactory.GetDataAccess(),
 * attaches it to a stored-procedure SqlCommand, adds typed parameters, and hands the command back
 * to that same data-access object to execute. The class keeps no state and every method is static,
 * so no instance is needed to call them.
 */
using System;
using Telnera.Promotion.Entity;
using Telnera.Com.DataAccess;
using System.Data;
using System.Data.SqlClient;

namespace Telnera.Promotion.DataManager {
	/// <summary>
	/// ProductImageManager 的摘要说明。
	/// </summary>
	public class ProductImageManager {
		public ProductImageManager() {
		}
		
		/// <summary>
		/// 保存一个产品图片
		/// </summary>
		/// <param name="image"></param>
		public static int NewProductImage(ProductImage image) {
			// Sends the image's product, parent, path, title and memo, plus the writer's user ID
			// and name, so image.Writer must be set. The result is the scalar the procedure
			// returns, passed through Convert.ToInt32: a null result becomes 0 and a DBNull result
			// throws InvalidCastException.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_NewProductImage";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@productID", System.Data.SqlDbType.Int);
			command.Parameters["@productID"].Value = image.ProductID;
			command.Parameters.Add("@parentID", System.Data.SqlDbType.Int);
			command.Parameters["@parentID"].Value = image.ParentID;
			// The VarChar sizes limit the values sent: 200 characters for path and title, 5000 for
			// memo.
			command.Parameters.Add("@path", System.Data.SqlDbType.VarChar, 200);
			command.Parameters["@path"].Value = image.Path;
			command.Parameters.Add("@title", System.Data.SqlDbType.VarChar, 200);
			command.Parameters["@title"].Value = image.Title;
			command.Parameters.Add("@memo", System.Data.SqlDbType.VarChar, 5000);
			command.Parameters["@memo"].Value = image.Memo;
			command.Parameters.Add("@userID", System.Data.SqlDbType.Int);
			command.Parameters["@userID"].Value = image.Writer.UserID;
			command.Parameters.Add("@UserName", System.Data.SqlDbType.VarChar, 100);
			command.Parameters["@UserName"].Value = image.Writer.UserName;
			return Convert.ToInt32(DataAccessFactory.GetDataAccess().ExecuteScalar(command));
		}

		/// <summary>
		/// 得到单个产品图片
		/// </summary>
		/// <param name="id"></param>
		public static DataRow GetProductImageByID(int id) {
			// Takes the first table of the result. If it has no rows the method returns null, so
			// callers must check for null before they read any column.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_GetProductImageByID";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@id",System.Data.SqlDbType.Int);
			command.Parameters["@id"].Value = id;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(command);
			return ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0] : null;
		}

		/// <summary>
		/// 删除一个产品图片
		/// </summary>
		/// <param name="id"></param>
		public static void DeleteProductImageByID(int id) {
			// Runs the delete for the given id and returns nothing. The number of affected rows is
			// not checked, so an unknown id passes silently.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_DeleteProductImageByID";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@id",System.Data.SqlDbType.Int);
			command.Parameters["@id"].Value = id;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(command);
		}

		/// <summary>
		/// 返回图片的评论
		/// </summary>
		/// <param name="imageID"></param>
		public static DataRowCollection GetProductImageReplyByImageID(int imageID) {
			// Returns the rows of the first result table as they are, so an image with no replies
			// gives an empty collection rather than null.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_GetProductImageReplyByImageID";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@imageID",System.Data.SqlDbType.Int);
			command.Parameters["@imageID"].Value = imageID;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(command);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// 得到一个产品的图片
		/// </summary>
		/// <param name="productID"></param>
		/// <param name="currentPage"></param>
		/// <param name="pageSize"></param>
		/// <param name="pages"></param>
		public static DataRowCollection GetProductImageByProductID(int productID,int currentPage,int pageSize,ref int pages) {
			// Paged listing: the caller passes the page number and page size, and the total page
			// count comes back through the ref parameter pages.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_GetProductImageByProductID";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@productID",System.Data.SqlDbType.Int);
			command.Parameters["@productID"].Value = productID;
			command.Parameters.Add("@currentpage",System.Data.SqlDbType.Int);
			command.Parameters["@currentpage"].Value = currentPage;
			command.Parameters.Add("@pagesize",System.Data.SqlDbType.Int);
			command.Parameters["@pagesize"].Value = pageSize;
			command.Parameters.Add("@allpage",System.Data.SqlDbType.Int);
			// @allpage carries no input value; the procedure fills it in as an output once it has
			// run.
			command.Parameters["@allpage"].Direction = ParameterDirection.Output;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(command);
			// pages is overwritten only when @allpage comes back as a real value. If it is DBNull
			// the caller's value is kept, so callers should set pages before the call.
			if(command.Parameters["@allpage"].Value!=DBNull.Value)
				pages = Convert.ToInt32(command.Parameters["@allpage"].Value);
			// This is the only reader in the class that checks ds for null, and it returns null in
			// that case.
			if(ds!=null)
				return ds.Tables[0].Rows;
			return null;
		}
	}
}
