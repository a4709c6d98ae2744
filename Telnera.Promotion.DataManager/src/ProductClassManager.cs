/*
 * Loads the bbsClass table into a tree of ProductClass objects, caches it in a static field, and
 * runs stored procedures that create, update and merge classes. Readers go through ProductClasses,
 * which builds the cache on first use; GetFirstLevel and GetShowFirst filter that cached tree.
 * Every write except CombineProductClass is followed by BBSClassManager.Refresh and then Refresh,
 * which rebuilds the tree and replaces the cached collection with a new object. Code that keeps
 * the old collection, such as ProductClassMemory, can detect the rebuild by comparing references.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Telnera.Com.Entity;
using Telnera.Com.DataAccess;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.DataManager
{
	/// <summary>
	/// ProductClassManager 的摘要说明。
	/// </summary>
	public class ProductClassManager
	{
		///	<summary>取数据对象</summary>
		private static IDataAccess DataAccess
		{
			// A fresh call to the factory on each access; only GetAll and Refresh use this
			// property.
			get{return DataAccessFactory.GetDataAccess();}
		}

		///	<summary>商品分类缓存</summary>
		private static ProductClassCollection m_PCC;

		///	<summary>商品分类</summary>
		public static ProductClassCollection ProductClasses
		{
			get
			{
				// GetAll returns null when no table comes back, which leaves the cache empty, so
				// the next read tries the load again.
				if(m_PCC == null)
					m_PCC = GetAll();
				return m_PCC;
			}
		}

		///	<summary>获取一级分类</summary>
		public static ProductClassCollection GetFirstLevel()
		{
			ProductClassCollection pcc = new ProductClassCollection();
			// Level 1 classes keep the cached order, which is the Sequence order of the load.
			foreach(ProductClass pc in ProductClasses)
				if(pc.Level == 1)
					pcc.Add(pc);
			return pcc;
		}

		///	<summary>查找一个分类的所有的直接子类</summary>
		///	<param name="classID">指定分类</param>
		public static DataRowCollection GetChildClass(int classID)
		{
			// Reads child classes through a stored procedure straight from the database, not from
			// the cached tree.
			SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand command = new SqlCommand();
			command.Connection = conn;
			command.CommandText = "sp_GetChildClass";
			command.CommandType = System.Data.CommandType.StoredProcedure;
			command.Parameters.Add("@classID",SqlDbType.Int);					//输入参数
			command.Parameters["@classID"].Value = classID;				//参数值
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(command);
			return ds.Tables[0].Rows;
		}

		///	<summary>读取所有分类</summary>
		///	<remark>1.一级分类父节点为空 2.缓存</remark>
		private static ProductClassCollection GetAll()
		{
			// Sorting by Sequence fixes the order of the collection and of every filter built on
			// it.
			string sql = "select * from bbsClass order by Sequence";
			DataSet ds =  DataAccess.ExecuteDataSet(sql,CommandType.Text,null);
			ProductClassCollection classes = null;
			// Without a result table the method returns null rather than an empty collection.
			if(ds != null && ds.Tables.Count > 0)
			{
				classes = new ProductClassCollection();
				DataTable dt = ds.Tables[0];
				ProductClass pc;
				object pid;

				foreach(DataRow dr in dt.Rows)	//缓存对象
				{
					pc = new ProductClass();
					pc.ID = Numeric.Parse(dr["ID"]);
					pc.Name = Convert.ToString(dr["ClassName"]);
					pc.Memo = Convert.ToString(dr["Memo"]);
					
					// A NULL Sequence leaves pc.Sequence at its default value.
					if(dr["Sequence"] != System.DBNull.Value)
						pc.Sequence = Convert.ToInt32(dr["Sequence"]);
					// classLevel and ShowFirst have no DBNull check, so a NULL in either makes
					// Convert.ToInt32 throw InvalidCastException.
					pc.Level = Convert.ToInt32(dr["classLevel"]);
					pc.ShowFirst = Convert.ToInt32(dr["ShowFirst"]);
					//父ID
					pid = dr["ParentID"];
					// The parent is a bare ProductClass holding only the parent id, and classes
					// with a NULL ParentID keep a null Parent; BuildTree runs once after all rows
					// are added, so it sees every parent id.
					if(pid != null && pid != DBNull.Value)
					{	
						pc.Parent = new ProductClass();
						pc.Parent.ID = Numeric.Parse(pid);
					}
					classes.Add(pc);
				}
				
				classes.BuildTree();	//建立树状关系
			}
			return classes;
		}
		
		///	<summary>刷新缓存</summary>
		public static void Refresh()
		{
			// Same load as GetAll.
			string sql = "select * from bbsClass order by Sequence";
			DataSet ds =  DataAccess.ExecuteDataSet(sql,CommandType.Text,null);
			ProductClassCollection classes = null;
			if(ds != null && ds.Tables.Count > 0)
			{
				classes = new ProductClassCollection();
				DataTable dt = ds.Tables[0];
				ProductClass pc;
				object pid;

				foreach(DataRow dr in dt.Rows)	//缓存对象
				{
					pc = new ProductClass();
					pc.ID = Numeric.Parse(dr["ID"]);
					pc.Name = Convert.ToString(dr["ClassName"]);
					pc.Memo = Convert.ToString(dr["Memo"]);
					
					if(dr["Sequence"] != System.DBNull.Value)
						pc.Sequence = Convert.ToInt32(dr["Sequence"]);
					pc.Level = Convert.ToInt32(dr["classLevel"]);
					pc.ShowFirst = Convert.ToInt32(dr["ShowFirst"]);
					//父ID
					pid = dr["ParentID"];
					if(pid != null && pid != DBNull.Value)
					{	
						pc.Parent = new ProductClass();
						pc.Parent.ID = Numeric.Parse(pid);
					}
					classes.Add(pc);
				}
				
				classes.BuildTree();	//建立树状关系
			}
			
			// The result is always assigned, so an empty DataSet sets the cache to null and the
			// next ProductClasses read reloads it through GetAll; a new collection object also
			// lets reference comparisons notice the change.
			m_PCC = classes;
		}

		///	<summary>合并商品分类</summary>
		///	<param name="sourceID">源分类ID</param>
		///	<param name="destinationID">目标分类ID</param>
		public static void CombineProductClass(int sourceID,int destinationID)
		{
			SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand command = new SqlCommand();
			command.Connection = conn;
			command.CommandText = "sp_CombineProductClass";
			command.CommandType = System.Data.CommandType.StoredProcedure;
			command.Parameters.Add("@sourceID",SqlDbType.Int);					//输入参数
			command.Parameters["@sourceID"].Value = sourceID;				//参数值
			command.Parameters.Add("@destinationID",SqlDbType.Int);					//输入参数
			command.Parameters["@destinationID"].Value = destinationID;				//参数值
			// No refresh follows this procedure, so ProductClasses keeps its previous shape until
			// Refresh is called.
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(command);
		}

		///	<summary>获取首先显示的分类</summary>
		///	<param name="classID">当前分类ID(该分类中将显示这些分类)</param>
		///	<seealso cref="ProductClassManager.ProductClasses"/>
		public static ProductClassCollection GetShowFirst(int classID)
		{
			// Matches each class's ShowFirst value against the given id; for example, classID 5
			// returns every cached class whose ShowFirst is 5.
			ProductClassCollection pcc = new ProductClassCollection();
			foreach(ProductClass pc in ProductClasses)
				if(pc.ShowFirst == classID)
					pcc.Add(pc);
			return pcc;
		}

		///	<summary>新建分类</summary>
		///	<param name="pc">新增的分类</param>
		public static int NewProductClass(ProductClass pc)
		{
			SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand command = new SqlCommand();
			command.Connection = conn;
			command.CommandText = "sp_NewProductClass";
			command.CommandType = System.Data.CommandType.StoredProcedure;			
			command.Parameters.Add("@parentID",SqlDbType.Int);//输入参数
			// pc.Parent must be set, or reading its ID throws NullReferenceException before the
			// procedure runs.
			command.Parameters["@parentID"].Value = Convert.ToInt32(pc.Parent.ID.Value);

			command.Parameters.Add("@className",SqlDbType.NVarChar,1000);//输入参数
			command.Parameters["@className"].Value = pc.Name;

			command.Parameters.Add("@sequence",SqlDbType.Int);//输入参数
			command.Parameters["@sequence"].Value = pc.Sequence;

			command.Parameters.Add("@memo",SqlDbType.NVarChar,500);//输入参数
			command.Parameters["@memo"].Value = pc.Memo;
			// The procedure's scalar is taken as the returned id; both refreshes run before
			// returning, so the next ProductClasses read comes from a new load.
			int id = Convert.ToInt32(DataAccessFactory.GetDataAccess().ExecuteScalar(command));
			BBSClassManager.Refresh();
			Refresh();
			return id;
		}

		///	<summary>树合并</summary>
		public static void ClassTreeCombine(int classID,int parentID)
		{
			SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand command = new SqlCommand();
			command.Connection = conn;
			command.CommandText = "sp_ClassTreeCombine";
			command.CommandType = System.Data.CommandType.StoredProcedure;
			command.Parameters.Add("@classID",SqlDbType.Int);					//输入参数
			command.Parameters["@classID"].Value = classID;				//参数值
			command.Parameters.Add("@parentID",SqlDbType.Int);					//输入参数
			command.Parameters["@parentID"].Value = parentID;				//参数值
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(command);

			// BBSClassManager is refreshed first, then this class's cache is rebuilt.
			BBSClassManager.Refresh();
			Refresh();
		}

		///	<summary>分类树合并</summary>
		public static void ClassTreeMerge(int classID,int destinationID)
		{
			SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand command = new SqlCommand();
			command.Connection = conn;
			command.CommandText = "sp_ClassTreeMerge";
			command.CommandType = System.Data.CommandType.StoredProcedure;
			command.Parameters.Add("@classID",SqlDbType.Int);					//输入参数
			command.Parameters["@classID"].Value = classID;				//参数值
			command.Parameters.Add("@destinationID",SqlDbType.Int);					//输入参数
			command.Parameters["@destinationID"].Value = destinationID;				//参数值
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(command);

			BBSClassManager.Refresh();
			Refresh();
		}

		///	<summary>更新分类</summary>
		///	<param name="pc">分类实体</param>
		public static void UpdateProductClass(ProductClass pc)
		{
			SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand command = new SqlCommand();
			command.Connection = conn;
			command.CommandText = "sp_UpdateProductClass";
			command.CommandType = System.Data.CommandType.StoredProcedure;
			
			command.Parameters.Add("@classID",SqlDbType.Int);//输入参数
			command.Parameters["@classID"].Value = Convert.ToInt32(pc.ID.Value);

			// The name parameter is sized 50 here, while NewProductClass sizes it 1000.
			command.Parameters.Add("@className",SqlDbType.NVarChar,50);//输入参数
			command.Parameters["@className"].Value = pc.Name;
			command.Parameters.Add("@sequence",SqlDbType.Int);//输入参数
			command.Parameters["@sequence"].Value = pc.Sequence;
			command.Parameters.Add("@memo",SqlDbType.NVarChar,500);//输入参数
			command.Parameters["@memo"].Value = pc.Memo;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(command);
			BBSClassManager.Refresh();
			// As after every tree change here, the cached collection is replaced with a new
			// object.
			Refresh();
		}
	}
}
