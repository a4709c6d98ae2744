/*
 * Maintains the brandClass hierarchy, where rows with a null or zero parentID are top-level
 * classes and other rows sit under a parent. Each insert, rename or delete first runs a check
 * query. When the check finds a conflict, the method returns false without writing, so callers
 * learn of duplicates or blocking references only through the bool result.
 */
using System.Data;
using System.Data.SqlClient;
using Telnera.Promotion.Entity;
using Telnera.Com.DataAccess;

namespace Telnera.Promotion.DataManager
{
	public class BrandClassManager
	{
		public BrandClassManager()
		{
		}

		/// <summary>
		/// The duplicate check spans every class, top-level or child, so a name already used
		/// anywhere blocks a new top-level class; a null name is stored as an empty string.
		/// </summary>
		public static bool NewBrandClass(string className)
		{
			string sql="select id from brandClass where name=@name";
			DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,new IDataParameter[]{new SqlParameter("@name",className??"")});
			if (ds!=null && ds.Tables[0].Rows.Count>0) return false;

			sql="insert into brandClass(name) values(@name)";
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,new IDataParameter[]{new SqlParameter("@name",className??"")});
			return true;
		}

		/// <summary>
		/// Unlike NewBrandClass, names only need to be unique among the children of parentID, so
		/// the same name may appear under different parents.
		/// </summary>
		public static bool NewChildBrandClass(int parentID,string className)
		{
			string sql="select id from brandClass where parentID="+parentID+" and name=@name";
			DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,new IDataParameter[]{new SqlParameter("@name",className??"")});
			if (ds!=null && ds.Tables[0].Rows.Count>0) return false;

			sql="insert into brandClass(parentID,name) values("+parentID+",@name)";
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,new IDataParameter[]{new SqlParameter("@name",className??"")});
			return true;
		}

		public static DataRowCollection GetBrandClasses()
		{
			string sql="select * from brandClass where parentID is null or parentID=0";
			DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			return ds.Tables[0].Rows;
		}

		public static DataRowCollection GetBrandClassesByParent(int parentID)
		{
			string sql="select * from brandClass where parentID="+parentID;
			DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// Refuses when any brand is still linked to the class or when the class has child classes,
		/// so a class is removed only once it is empty.
		/// </summary>
		public static bool Delete(int classID)
		{
			string sql="select top 1 id from brandandclassRelation where classID="+classID;
			DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			if (ds!=null && ds.Tables[0].Rows.Count>0) return false;

			sql="select top 1 id from brandClass where parentID="+classID;
			ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			if (ds!=null && ds.Tables[0].Rows.Count>0) return false;
			
			sql="delete from brandClass where id="+classID;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);
			return true;
		}

		/// <summary>
		/// The name check does not exclude classID itself, so renaming a class to its current name
		/// also returns false.
		/// </summary>
		public static bool Update(int classID,string newClassName)
		{
			string sql="select id from brandClass where name=@name";
			DataSet ds= DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,new IDataParameter[]{new SqlParameter("@name",newClassName??"")});
			if (ds!=null && ds.Tables[0].Rows.Count>0) return false;
			
			sql="update brandClass set name=@name where id="+classID;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,new IDataParameter[]{new SqlParameter("@name",newClassName??"")});
			return true;
		}

	}
}
