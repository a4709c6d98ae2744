/*
 * Data access for products, mixing stored procedures with inline SQL run through
 * DataAccessFactory.GetDataAccess(). It keeps two static caches for the life of the process. One
 * maps a key built from truncated keywords to related-product rows, and its entries are never
 * removed. The other holds the promotion rows, loads them lazily, and reloads them after each
 * SetProductPromotion call. NewProduct and UpdateProduct also change in-memory state outside the
 * database: they copy the product's brand from BrandManager.Brands into the Brands of the
 * product's class and of every ancestor class.
 */
using System;
using System.Data;
using Telnera.Com.DataAccess;
using Telnera.Com.Entity;
using Telnera.Promotion.Entity;
using System.Data.SqlClient;
using System.Collections;

namespace Telnera.Promotion.DataManager {
	/// <summary>
	/// ProductManager 的摘要说明。
	/// </summary>
	public class ProductManager {
		public ProductManager() {
		}

static DataTable m_DT;
		
		/// <summary>
		/// Runs sp_RefreshProduct2 with no parameters and ignores any result. Nothing in this class
		/// calls it, so its callers decide when it runs.
		/// </summary>
		public static void Init(){
			
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_RefreshProduct2";
			command.CommandType = CommandType.StoredProcedure;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(command);
		}
		
		/// <summary>
		/// Cache for the keyword overload of GetRelateProduct. Each key is made of the three
		/// keywords after truncation, and each value is an ArrayList of DataRow. Reads take no lock
		/// and writes lock on SyncRoot; Hashtable supports many readers alongside one writer at a
		/// time.
		/// </summary>
		static Hashtable m_RelateProductHash = new Hashtable();
		
		/// <summary>
		/// 得到关联的产品
		/// </summary>
		/// <param name="keyword1"></param>
		/// <param name="keyword2"></param>
		/// <param name="keyword3"></param>
		/// <returns></returns>
		public static ArrayList GetRelateProduct(string keyword1,string keyword2,string keyword3){
			// Each keyword is cut to its first two characters before it is used in the key or the
			// queries. For example, "abcdef", "xy" and "q" become "ab", "xy" and "q", giving the
			// key "ab-xy-q". None of the keywords may be null, since .Length is read first.
			if(keyword1.Length>2)
				keyword1 = keyword1.Substring(0,2);
			if(keyword2.Length>2)
				keyword2 = keyword2.Substring(0,2);
			if(keyword3.Length>2)
				keyword3 = keyword3.Substring(0,2);
			
			string key = keyword1+"-"+keyword2+"-"+keyword3;
			// A hit returns the stored ArrayList instance itself, so anything a caller changes in
			// it is seen by every later caller that uses the same key.
			if(m_RelateProductHash.ContainsKey(key))
				return m_RelateProductHash[key] as ArrayList;
			
			ArrayList list = new ArrayList();
			
			// First pass: up to 50 rows whose name contains keyword1 anywhere. An empty keyword
			// gives the pattern "%%", which matches every name.
			string sql = "select top 50 * from product2 with(nolock) where name like @keyword1";
			DataSet dataset = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,new IDataParameter[]{
				new SqlParameter("@keyword1","%"+keyword1+"%")
			});
			DataRowCollection rows = dataset.Tables[0].Rows;
			// Limit of the list. rowsRead counts rows read; the break keeps the list at 50 even if a
			// query returns more.
			int limit = 50;
			int rowsRead = 0;
			foreach(DataRow row in rows){
				rowsRead++;
				if(rowsRead>limit)
					break;
				list.Add(row);
			}
			// The second pass runs only if the first pass gave fewer than 50 rows. For example, 30
			// rows leave want = 20.
			if(rowsRead<limit){
				//还需要几个
				int want = limit-rowsRead;
				// Because fewer than 50 rows matched keyword1, all of them are already in the
				// list. The "not like @keyword1" clause keeps those rows from being added a second
				// time.
				sql = "select top "+want+" * from product2 with(nolock) where name like @keyword2 and name not like @keyword1";
				DataSet dataset2 = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,new IDataParameter[]{
					new SqlParameter("@keyword2","%"+keyword2+"%"),
					new SqlParameter("@keyword1","%"+keyword1+"%")
				});
				DataRowCollection rows2 = dataset2.Tables[0].Rows;
				foreach(DataRow row in rows2){
					rowsRead++;
					if(rowsRead>limit)
						break;
					list.Add(row);
				}
			}
			// The third pass fills whatever is still missing. For example, 30 rows from the first
			// pass and 15 from the second leave want = 5. Its filter excludes names that match
			// either of the earlier keywords.
			if(rowsRead<limit){
				//还需要几个
				int want = limit-rowsRead;
				sql = "select top "+want+" * from product2 with(nolock) where name like @keyword3 and name not like @keyword2 and name not like @keyword1";
				DataSet dataset3 = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,new IDataParameter[]{
					new SqlParameter("@keyword3","%"+keyword3+"%"),
					new SqlParameter("@keyword2","%"+keyword2+"%"),
					new SqlParameter("@keyword1","%"+keyword1+"%")
				});
				DataRowCollection rows3 = dataset3.Tables[0].Rows;
				foreach(DataRow row in rows3){
					rowsRead++;
					if(rowsRead>limit)
						break;
					list.Add(row);
				}
			}
			
			// The result is cached even when all three passes together give fewer than 50 rows, so
			// later calls with the same key do not see rows added to the table afterwards.
			lock(m_RelateProductHash.SyncRoot) m_RelateProductHash[key] = list;
			return list;
		}



		/// <summary>
		/// 用存储过程建立一个新的产品
		/// </summary>
		/// <param name="product"></param>
		/// <returns></returns>
		public static int NewProduct(Product product) {
			// Inserts the product through sp_NewProduct. product.Class and product.AddUser must be
			// set, since their members are read to fill the parameters. The return value is the
			// procedure's scalar result after Convert.ToInt32.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_NewProduct";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@productName", System.Data.SqlDbType.VarChar, 200);
			command.Parameters["@productName"].Value = product.Name;
			command.Parameters.Add("@factory", System.Data.SqlDbType.VarChar, 200);
			command.Parameters["@factory"].Value = product.Factory;
			command.Parameters.Add("@price", System.Data.SqlDbType.Float);
			command.Parameters["@price"].Value = product.Money;
			command.Parameters.Add("@classID", System.Data.SqlDbType.Int);
			command.Parameters["@classID"].Value = Convert.ToInt32(product.Class.ID.Value);
			command.Parameters.Add("@imagePath", System.Data.SqlDbType.VarChar, 200);
			command.Parameters["@imagePath"].Value = product.ImagePath;
			command.Parameters.Add("@url", System.Data.SqlDbType.VarChar, 500);
			command.Parameters["@url"].Value = product.URL;
			command.Parameters.Add("@description", System.Data.SqlDbType.VarChar,8000);
			command.Parameters["@description"].Value = product.Description;
			command.Parameters.Add("@userID", System.Data.SqlDbType.Int);
			command.Parameters["@userID"].Value = product.AddUser.UserID;
			command.Parameters.Add("@UserName", System.Data.SqlDbType.VarChar,100);
			command.Parameters["@UserName"].Value = product.AddUser.UserName;
			command.Parameters.Add("@brandID", System.Data.SqlDbType.Int);
			command.Parameters["@brandID"].Value = product.BrandID;
			//更新类别中的品牌项
			product.Class.Brands[product.BrandID] = BrandManager.Brands[product.BrandID];
			// Walks up the Parent chain from the product's class until it reaches null, storing
			// the same BrandManager entry in each ancestor's Brands. As a result every enclosing
			// class lists the brand. This happens before the command is executed, so the in-memory
			// change stays even if the insert throws.
			for(ProductClass parent = product.Class.Parent;parent!=null;parent=parent.Parent){
				parent.Brands[product.BrandID] = BrandManager.Brands[product.BrandID];
			}
			return Convert.ToInt32(DataAccessFactory.GetDataAccess().ExecuteScalar(command));
		}
		

		#region 推销产品
		
		/// <summary>
		/// Loads the promotion rows on first read. After that it returns the cached collection
		/// until SetProductPromotion reloads it.
		/// </summary>
		public static DataRowCollection PromotionProducts {
			get {
				if(m_PromotionProducts == null)
					RefreshPromotionProducts();
				return m_PromotionProducts;
			}
		}

		#region member
		private static DataRowCollection m_PromotionProducts;
		#endregion
			
		#region private method
		/// <summary>
		/// Reads at most 16 rows with isPromotion=1 from the product table. There is no ORDER BY,
		/// so the database decides which 16 are returned.
		/// </summary>
		private static void RefreshPromotionProducts() {
			string sql = "select top 16 * from product where isPromotion=1";
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			// Replaces the shared cached collection with the rows just read.
			m_PromotionProducts = ds.Tables[0].Rows;
		}
		#endregion
		
		#region public method
		/// <summary>
		/// Writes status into isPromotion as given, where 1 is the value the promotion query
		/// selects. It then reloads the cache so PromotionProducts reflects the change straight
		/// away.
		/// </summary>
		public static void SetProductPromotion(int productID,int status) {
			string sql = "update product set isPromotion="+status+" where id="+productID;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);
			RefreshPromotionProducts();
		}
		#endregion
		#endregion

		/// <summary>
		/// 用ID得到产品
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public static Product GetProductByID(int id) {
			string sql = "select * from product with(nolock) where id="+id;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			if(ds!=null&&ds.Tables.Count>0&&ds.Tables[0].Rows.Count>0) {
				DataRow row = ds.Tables[0].Rows[0];
				Product product = new Product();
				product.ID = id;
				product.Name = row["name"].ToString();
				product.Factory = row["factory"].ToString();
				product.ImageID = Convert.ToInt32(row["imageID"]);
				product.ImagePath = row["imagePath"].ToString();
				product.CommentCount = Convert.ToInt32(row["CommentCount"]);
				product.Money = Convert.ToDouble(row["money"]);
				product.Score = Convert.ToDouble(row["average"]);
				// The author is looked up through UserManager, and the class through
				// ProductClassManager.ProductClasses keyed by Numeric.Parse of the classID column.
				product.AddUser = UserManager.GetUserByID(Convert.ToInt32(row["userID"]));
				product.Class = ProductClassManager.ProductClasses[Numeric.Parse(row["classID"])];
				product.Description = row["Description"].ToString();
				product.ImageCount = Convert.ToInt32(row["imageCount"]);
				product.URL = row["url"].ToString();
				product.MaxMoney = Convert.ToDouble(row["maxMoney"]);
				product.MinMoney = Convert.ToDouble(row["minMoney"]);
				product.ClickNum = Convert.ToInt32(row["clickNum"]);
				return product;
			}
			return null;
		}
		
		/// <summary>
		/// 用ID得到产品行
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public static DataRow GetProductDRByID(int id) {
			// Same query as GetProductByID, but it returns the raw DataRow, or null when no row
			// matches.
			string sql = "select * from product with(nolock)  where id="+id;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			if(ds!=null&&ds.Tables.Count>0&&ds.Tables[0].Rows.Count>0) {
				return ds.Tables[0].Rows[0];
			}
			else
				return null;
		}

		

		/// <summary>
		/// 产品点击数上升
		/// </summary>
		/// <param name="productID"></param>
		public static void UpdateClickNum(int productID) {
			// Random.Next(2,10) returns a value from 2 to 9, so each call raises clickNum by
			// between 2 and 9 rather than by 1.
			Random random = new Random();
			int add = random.Next(2,10);
			string sql = "update product set clickNum=clickNum+"+add+" where id="+productID;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);
		}

		/// <summary>
		/// 更新产品信息
		/// </summary>
		/// <param name="product"></param>
		/// <param name="user"></param>
		public static void UpdateProduct(Product product,User user) {
			// Updates the product through sp_UpdateProduct. The editing user is passed in
			// separately instead of being read from product.AddUser, and @userName here allows 50
			// characters where the insert allows 100.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_UpdateProduct";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@productID", System.Data.SqlDbType.Int);
			command.Parameters["@productID"].Value = product.ID;
			command.Parameters.Add("@productName", System.Data.SqlDbType.VarChar, 200);
			command.Parameters["@productName"].Value = product.Name;
			command.Parameters.Add("@factory", System.Data.SqlDbType.VarChar, 200);
			command.Parameters["@factory"].Value = product.Factory;
			command.Parameters.Add("@price", System.Data.SqlDbType.Float);
			command.Parameters["@price"].Value = product.Money;
			command.Parameters.Add("@classID", System.Data.SqlDbType.Int);
			command.Parameters["@classID"].Value = Convert.ToInt32(product.Class.ID.Value);
			command.Parameters.Add("@brandID", System.Data.SqlDbType.Int);
			command.Parameters["@brandID"].Value = product.BrandID;
			command.Parameters.Add("@description", System.Data.SqlDbType.VarChar,8000);
			command.Parameters["@description"].Value = product.Description;
			command.Parameters.Add("@userID", System.Data.SqlDbType.Int);
			command.Parameters["@userID"].Value = user.UserID;
			command.Parameters.Add("@userName", System.Data.SqlDbType.VarChar,50);
			command.Parameters["@userName"].Value = user.UserName;
			// The update runs first. The brand is then copied into the class chain, the same way
			// NewProduct does it.
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(command);
			//更新类别中的品牌项
			product.Class.Brands[product.BrandID] = BrandManager.Brands[product.BrandID];
			for(ProductClass parent = product.Class.Parent;parent!=null;parent=parent.Parent){
				parent.Brands[product.BrandID] = BrandManager.Brands[product.BrandID];
			}
		}

		/// <summary>
		/// 根据关键字进行产品编号
		/// </summary>
		/// <param name="keyword"></param>
		public static DataRowCollection GetProductListByKeyword(string keyword) {
			// Prefix match: only names that start with keyword are returned, with no row limit. A
			// null keyword concatenates to "%", which matches every name.
			string sql = "select * from product with(nolock) where name like @keyword";
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,new IDataParameter[]{
				new SqlParameter("@keyword",keyword+"%")
			});
			return ds.Tables[0].Rows;
		}

	
		/// <summary>
		/// 得到最热门的产品
		/// </summary>
		/// <param name="level"></param>
		/// <param name="classID"></param>
		/// <param name="brandID"></param>
		public static DataRowCollection GetHotProduct(int level,int classID,int brandID) {
			// Passes level, classID and brandID to sp_GetHotProduct unchanged and returns the rows
			// of its first table.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_GetHotProduct";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@level",System.Data.SqlDbType.Int);
			command.Parameters["@level"].Value = level;
			command.Parameters.Add("@classID",System.Data.SqlDbType.Int);
			command.Parameters["@classID"].Value = classID;
			command.Parameters.Add("@brandID",System.Data.SqlDbType.Int);
			command.Parameters["@brandID"].Value = brandID;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(command);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// 同类产品
		/// </summary>
		/// <param name="productID"></param>
		/// <returns></returns>
		public static DataRowCollection GetRelateProduct(int productID) {
			// Unlike the keyword overload, this one asks a stored procedure for rows related to
			// one product ID and caches nothing.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_GetRelateProduct";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@productID",System.Data.SqlDbType.Int);
			command.Parameters["@productID"].Value = productID;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(command);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// 用名称和厂家来得到一个产品的行集合
		/// </summary>
		/// <param name="productName"></param>
		/// <param name="factory"></param>
		public static DataRowCollection GetProductByNameAndFactory(string productName,string factory) {
			// Looks products up by name and factory, sent as VarChar(200) and VarChar(500)
			// parameters.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_GetProductByNameAndFactory";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@productName", System.Data.SqlDbType.VarChar,200);
			command.Parameters["@productName"].Value = productName;
			command.Parameters.Add("@factory", System.Data.SqlDbType.VarChar, 500);
			command.Parameters["@factory"].Value = factory;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(command);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// 得到最新的产品
		/// </summary>
		/// <param name="level"></param>
		/// <param name="classID"></param>
		public static DataRowCollection GetNewestProduct(int level,int classID) {
			// Returns the 15 rows with the highest id. The class filter applies only when level
			// and classID are both positive. The level picks the column name, so level 2 with
			// classID 7 gives "where class2=7".
			string sql = "select top 15 * from product with(nolock) order by id desc";
			if(level>0&&classID>0) {
				sql = "select top 15 * from product with(nolock) where class"+level+"="+classID+" order by id desc";
			}
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			return ds.Tables[0].Rows;				
		}
		
		/// <summary>
		/// 一个类中的所有产品
		/// </summary>
		/// <param name="level"></param>
		/// <param name="classID"></param>
		public static DataRowCollection GetProductByPage(int level,int classID,int currentPage,int pageSize,ref int pages,ref int count) {
			// Pages the products of one class level, filling pages and count from the @allpage and
			// @allrow outputs only when they are not DBNull.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_GetProductByPage";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@level",System.Data.SqlDbType.Int);
			command.Parameters["@level"].Value = level;
			command.Parameters.Add("@classID",System.Data.SqlDbType.Int);
			command.Parameters["@classID"].Value = classID;
			command.Parameters.Add("@currentpage",System.Data.SqlDbType.Int);
			command.Parameters["@currentpage"].Value = currentPage;
			command.Parameters.Add("@pagesize",System.Data.SqlDbType.Int);
			command.Parameters["@pagesize"].Value = pageSize;
			command.Parameters.Add("@allpage",System.Data.SqlDbType.Int);
			command.Parameters["@allpage"].Direction = ParameterDirection.Output;
			command.Parameters.Add("@allrow",System.Data.SqlDbType.Int);
			command.Parameters["@allrow"].Direction = ParameterDirection.Output;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(command);
			if(command.Parameters["@allpage"].Value!=DBNull.Value)
				pages = Convert.ToInt32(command.Parameters["@allpage"].Value);
			if(command.Parameters["@allrow"].Value!=DBNull.Value)
				count = Convert.ToInt32(command.Parameters["@allrow"].Value);
			if(ds!=null)
				return ds.Tables[0].Rows;				
			return null;
		}

		/// <summary>
		/// 删除一个产品
		/// </summary>
		/// <param name="productID"></param>
		public static void DeleteProductByID(int productID) {
			// Deletes through sp_DeleteProductByID and returns nothing.
			SqlConnection connection = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
			command.CommandText = "sp_DeleteProductByID";
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@productID",System.Data.SqlDbType.Int);
			command.Parameters["@productID"].Value = productID;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(command);
		}
	}
}
