/*
 * Maintains the brand table, whose rows link a product class to a brand id. Creating inserts only
 * when no row exists for that class and brand pair, deleting refuses while any product still uses
 * the pair, and each returns false when it refuses.
 */
using System.Data;
using System.Data.SqlClient;
using Telnera.Promotion.Entity;
using Telnera.Com.DataAccess;

namespace Telnera.Promotion.DataManager
{
	/// <summary>
	/// productBrandManager 的摘要说明。
	/// </summary>
	public class ProductBrandManager
	{
		///	<summary>建立一个新的BBS品牌</summary>
		public static bool NewProductBrand(ProductBrand pb)
		{
			// pb.Class and pb.Brand must be non-null, because their ids are written straight into
			// the SQL text.
			string sql = "select id from brand where classID="+pb.Class.ID.Value+" and brandID="+pb.Brand.ID;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			if(ds != null && ds.Tables[0].Rows.Count > 0)
				return false ;//如果有的话就不插入 保证数据完整性

			string sqlInsert = "insert into brand(classID,brandID,name) values("+pb.Class.ID.Value+","+pb.Brand.ID+",@name)";
			// A null brand name is stored as an empty string.
			IDataParameter[] parameters = new IDataParameter[]{new SqlParameter("@name",pb.Brand.Name == null ? string.Empty : pb.Brand.Name)};
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sqlInsert,CommandType.Text,parameters);	
			return true;
		}

		///	<summary>删除一个BBS品牌</summary>
		public static bool DeleteProductBrand(ProductBrand pb)
		{
			//先判断品牌下有没有商品
			string sql = "select top 1 id from product where classID="+pb.Class.ID.Value+" and brandID="+pb.Brand.ID;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			// One matching product is enough to block the delete, so the query asks only for the
			// top row.
			if(ds != null && ds.Tables[0].Rows.Count > 0)
				return false;

			string sqlDelete = "delete from brand where classID="+pb.Class.ID.Value+" and brandID="+pb.Brand.ID;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sqlDelete,CommandType.Text,null);
			return true;
		}

		///	<summary>通过分类ID获取分类下的品牌</summary>
		///	<param name="classID">分类ID</param>
		public static DataRowCollection GetBrandByClassID(int classID)
		{
			// Returns every brand row of the class; an empty collection when it has none.
			string sql = "select * from brand where classID="+classID;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			return ds.Tables[0].Rows;
		}
	}
}
