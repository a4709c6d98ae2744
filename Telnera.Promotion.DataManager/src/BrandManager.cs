/*
 * Manages brands, their names and their links to brand classes, keeping every brandName row in a
 * static BrandCollection that is loaded lazily through Brands. Methods that add, rename, delete or
 * restructure brands call Refresh afterwards, so the cache follows their writes. Simple reads
 * return raw DataRowCollections from inline SQL. Other calls build a SqlCommand for a stored
 * procedure on a new connection from the data access's connection string and pass it to the same
 * data access object. The three restructuring procedures also reload the product-class and
 * BBS-class caches.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Telnera.Promotion.Entity;
using Telnera.Com.DataAccess;

namespace Telnera.Promotion.DataManager
{
	public class BrandManager
	{
		/// <summary>
		/// Brand cache keyed by brand id; null until the first read of Brands and replaced
		/// wholesale by Refresh.
		/// </summary>
		private static BrandCollection m_BC=null;
		public BrandManager()
		{
		}

		public static BrandCollection Brands
		{
			get
			{
				if (m_BC==null) Refresh();
				return m_BC;
			}
		}

		/// <summary>
		/// Builds a fresh collection from every brandName row and swaps it in with a single
		/// assignment, so readers of Brands see either the old set or the new one.
		/// </summary>
		private static void Refresh()
		{
			BrandCollection bc=new BrandCollection();
			string sql="select * from brandName";
			DataSet ds=DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			Brand brand;
			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				brand=new Brand();
				brand.ID=Convert.ToInt32(dr["id"]);
				brand.Name=dr["name"].ToString();
				bc[brand.ID]=brand;
			}
			m_BC=bc;
		}

		public static DataRowCollection GetBrandByClassID(int classID)
		{
			SqlConnection conn=new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand cmd=new SqlCommand();
			cmd.Connection=conn;
			cmd.CommandText="sp_GetBrandByClassID";
			cmd.CommandType=CommandType.StoredProcedure;
			cmd.Parameters.Add("@classID",SqlDbType.Int);
			cmd.Parameters["@classID"].Value=classID;
			DataSet ds=DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// Returns cached Brand objects rather than rows. Rows whose brandID is DBNull are skipped,
		/// and ids for which the Brands indexer yields null are left out. Reading Brands here loads
		/// the cache if it is still empty.
		/// </summary>
		public static BrandCollection GetBrandByClassID2(int classID)
		{
			SqlConnection conn=new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand cmd=new SqlCommand();
			cmd.Connection=conn;
			cmd.CommandText="sp_GetBrandByClassID2";
			cmd.CommandType=CommandType.StoredProcedure;
			cmd.Parameters.Add("@classID",SqlDbType.Int);
			cmd.Parameters["@classID"].Value=classID;
			DataSet ds=DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
			BrandCollection bc=new BrandCollection();
			Brand brand;
			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				if (dr["brandID"]!=System.DBNull.Value)
				{
					brand=Brands[Convert.ToInt32(dr["brandID"])];
					if (brand!=null) bc[brand.ID]=brand;
				}
			}
			return bc;
		}

		public static bool NewBrand(Brand brand)
		{
			string sql="select a.id from brandandClassRelation a join brandName b on a.brandid=b.id where a.classID="+brand.ClassID+" and b.name=@name";
			DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,new IDataParameter[]{new SqlParameter("@name",brand.Name??"")});
			if (ds!=null && ds.Tables[0].Rows.Count>0) return false;
			
			SqlConnection conn=new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand cmd=new SqlCommand();
			cmd.Connection=conn;
			cmd.CommandText="sp_NewBrand";
			cmd.CommandType=CommandType.StoredProcedure;
			cmd.Parameters.Add("@classID",SqlDbType.Int);
			cmd.Parameters["@classID"].Value=brand.ClassID;
			cmd.Parameters.Add("@className",SqlDbType.NVarChar,1000);
			cmd.Parameters["@className"].Value=brand.Name;
			cmd.Parameters.Add("@description",SqlDbType.NVarChar,8000);
			cmd.Parameters["@description"].Value=brand.Memo;
			cmd.Parameters.Add("@imagePath",SqlDbType.NVarChar,200);
			cmd.Parameters["@imagePath"].Value=brand.ImagePath;

			DataAccessFactory.GetDataAccess().ExecuteScalar(cmd);
			Refresh();
			return true;
		}

		/// <summary>
		/// The relation count decides the path. For example, a brand linked to classes 3 and 7
		/// (count 2) loses only its link to classID. With count 1, the brand is deleted completely
		/// when no product uses it, otherwise the method returns false. Count 0 returns false.
		/// </summary>
		public static bool Delete(int classID,int brandid)
		{
			string sql="select count(*) as count from brandandclassRelation where brandID="+brandid;
			DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			if (ds!=null && ds.Tables[0].Rows.Count>0)
			{
				int count=Convert.ToInt32(ds.Tables[0].Rows[0]["count"]);
				if (count>1)
				{
					sql="delete from brandandclassRelation where classID="+classID+" and brandID="+brandid;
					DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);	
					return true;
				}
				else if (count==1)
				{
					sql="select count(*) as count from product where brandID="+brandid;
					ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
					int productCount=Convert.ToInt32(ds.Tables[0].Rows[0]["count"]);
					if (productCount==0)
					{
						// Link rows and brand rows are removed before the brandName row, and the
						// reload that follows drops the id from Brands.
						sql="delete from brandandclassRelation where brandID="+brandid;
						DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);

						sql="delete from brand where brandID="+brandid;
						DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);

						sql="delete from brandName where id="+brandid;
						DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);

						Refresh();

						return true;
					}
					else
						return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Joins the names of every class linked to the brand with '|', for example
		/// "Phones|Tablets"; the result is empty when the brand has no links.
		/// </summary>
		public static string GetClassByBrand(int brandID)
		{
			string sql="select a.* from brandClass a join brandandclassRelation b on a.id=b.classid where b.brandID="+brandID;
			DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			string classNames="";
			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				if (classNames=="")
					classNames=dr["name"].ToString();
				else
					classNames=classNames+"|"+dr["name"].ToString();
			}
			return classNames;
		}

		/// <summary>
		/// Unlike the two-argument Delete, only products block deletion here; class links are
		/// removed along with the brand.
		/// </summary>
		public static bool Delete(int brandid)
		{
			string sql="select top 1 id from product where  brandID="+brandid;
			DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			if (ds!=null && ds.Tables[0].Rows.Count>0) return false;

			sql="delete from brandandclassRelation where brandID="+brandid;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);

			sql="delete from brand where brandID="+brandid;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);

			sql="delete from brandName where id="+brandid;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);

			Refresh();
			return true;
		}

		/// <summary>
		/// Moves every product from brand from to brand to, so the Delete(from) that follows finds
		/// no products and removes the old brand. When from equals to, the products stay and Delete
		/// returns false, but the update has already run.
		/// </summary>
		public static bool Combine(int from,int to)
		{
			string sql="update product set brandID="+to+" where brandID="+from;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);	
			return Delete(from);
		}

		/// <summary>
		/// Uses an inner join, so only brands linked to classID appear, each row carrying that
		/// classID.
		/// </summary>
		public static DataRowCollection GetBrandByClass(int classID)
		{
			string sql="select a.*,b.classID from brandName a,brandandclassrelation b where a.id=b.brandid and b.classID="+classID;
			DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// A classID of zero or less drops the class filter, and a null or blank keyword drops the
		/// name filter. Otherwise the trimmed keyword matches anywhere in the name, and results are
		/// sorted by name.
		/// </summary>
		public static DataRowCollection GetBrandByClass(int classID,string keyword)
		{
			string sql="select a.*,b.classID from brandName a,brandandclassrelation b where a.id=b.brandid";
			if (classID>0) sql+=" and b.classID="+classID;
			IDataParameter[] parameters=null;
			if (keyword!=null && keyword.Trim()!="")
			{
				sql+=" and a.name like '%'+@keyword+'%'";
				parameters=new IDataParameter[]{new SqlParameter("@keyword",keyword.Trim())};
			}
			sql+=" order by a.name";
			DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,parameters);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// level picks the product column; for example, level 2 with classID 15 filters on
		/// class2=15. Returns the 30 brands with the most such products, joined to brand rows for
		/// the name.
		/// </summary>
		public static DataRowCollection GetBrandByClass(int level,int classID)
		{
			string sql="select distinct a.brandID,name,b.count from brand a join (select top 30 count(id) as count,brandID from product where class"+level+"="+classID+" group by brandID order by count desc) b on a.brandid=b.brandID";
			DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			return ds.Tables[0].Rows;
		}

		public static bool UpdateBrand(int brandID,string brandName)
		{
			
			SqlConnection conn=new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand cmd=new SqlCommand();
			cmd.Connection=conn;
			cmd.CommandText="sp_UpdateBrand";
			cmd.CommandType=CommandType.StoredProcedure;
			cmd.Parameters.Add("@brandID",SqlDbType.Int);
			cmd.Parameters["@brandID"].Value=brandID;
			cmd.Parameters.Add("@Name",SqlDbType.NVarChar,200);
			cmd.Parameters["@Name"].Value=brandName;
			
			// Only a scalar of exactly 1 counts as success and reloads the cache; any other value
			// returns false and leaves the cache as it is.
			int ret=Convert.ToInt32(DataAccessFactory.GetDataAccess().ExecuteScalar(cmd));
			if (ret==1)
			{
				Refresh();
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Returns false when the pair already exists, so each brand-class link is inserted once.
		/// </summary>
		public static bool CreateRelation(int brandID,int classID)
		{
			string sql="select top 1 id from brandandclassRelation where classID="+classID+" and brandID="+brandID;
			DataSet ds=DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			if (ds!=null && ds.Tables[0].Rows.Count>0)
				return false;

			sql="insert into brandandclassRelation(brandID,classID) values("+brandID+","+classID+")";
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);
			return true;
		}

		/// <summary>
		/// Runs the procedure, then reloads the product-class, BBS-class and brand caches in that
		/// order.
		/// </summary>
		public static void UpdateToFront(int id)
		{
			SqlConnection conn=new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand cmd=new SqlCommand();
			cmd.Connection=conn;
			cmd.CommandText="sp_BrandUpdateToFront";
			cmd.CommandType=CommandType.StoredProcedure;
			cmd.Parameters.Add("@ID",SqlDbType.Int);
			cmd.Parameters["@ID"].Value=id;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);
			ProductClassManager.Refresh();
			BBSClassManager.Refresh();
			Refresh();
		}

		public static void InitBrand(int id)
		{
			SqlConnection conn=new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand cmd=new SqlCommand();
			cmd.Connection=conn;
			cmd.CommandText="sp_InitBrand";
			cmd.CommandType=CommandType.StoredProcedure;
			cmd.Parameters.Add("@classID",SqlDbType.Int);
			cmd.Parameters["@classID"].Value=id;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);
			ProductClassManager.Refresh();
			BBSClassManager.Refresh();
			Refresh();
		}

		/// <summary>
		/// Runs sp_BrandUpdateToChild, then performs the same three cache reloads as UpdateToFront.
		/// </summary>
		public static void UpdateToChild(int id)
		{
			SqlConnection conn=new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand cmd=new SqlCommand();
			cmd.Connection=conn;
			cmd.CommandText="sp_BrandUpdateToChild";
			cmd.CommandType=CommandType.StoredProcedure;
			cmd.Parameters.Add("@ID",SqlDbType.Int);
			cmd.Parameters["@ID"].Value=id;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(cmd);
			ProductClassManager.Refresh();
			BBSClassManager.Refresh();
			Refresh();
		}

	}
}
