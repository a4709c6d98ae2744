/*
 * Reads comment keywords ranked by productCount, either overall, by class level or for one
 * product's class. Single tag texts are cached by id in a synchronized hashtable that nothing here
 * clears.
 */
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using Telnera.Com.DataAccess;

namespace Telnera.Promotion.DataManager
{
	public class CommentTagManager
	{
		private static Hashtable m_TagHash=Hashtable.Synchronized(new Hashtable());

		public CommentTagManager()
		{
		}

		public static DataRowCollection GetTopCommentTag()
		{
			// Joins each keyword with the number of distinct products commented with it and keeps
			// the first 20 by productCount.
			string sql="select top 20 * from keyword a join (select count(distinct productID) as Count,keywordID from commentKeyword group by keywordID) b on a.id=b.keywordid order by productCount desc";
			DataSet ds=DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			return ds.Tables[0].Rows;
		}

		public static DataRowCollection GetCommentTag(int level,int id)
		{
			// A zero level or id falls back to the overall list; otherwise level picks the column,
			// so level 1 with id 4 gives class1=4.
			if (level==0 || id==0) return GetTopCommentTag();
			string sql="select top 20 * from keyword where class"+level+"="+id+" order by productCount desc";
			DataSet ds=DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// Returns the top 10 keywords of the product's class as a quoted, comma-separated list
		/// such as 'a','b', or an empty string when none match.
		/// </summary>
		public static string GetCommentTagByProductID(int productID)
		{
			string sql="select top 10 * from keyword where classID=(select top 1 classID from product where id="+productID+") order by productCount desc";
			DataSet ds=DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			string keywords="";
			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				if (keywords=="") 
					keywords="'"+dr["keyword"]+"'";
				else
					keywords+=",'"+dr["keyword"]+"'";
			}
			return keywords;
		}

		public static string GetTagByID(int id)
		{
			// A cache hit skips the query; an id with no row makes Rows[0] throw, and nothing is
			// cached.
			if (m_TagHash.ContainsKey(id)) return m_TagHash[id].ToString();
			string sql="select * from keyword where id="+id;
			DataSet ds=DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			DataRow dr=ds.Tables[0].Rows[0];
			m_TagHash[id]=dr["keyword"].ToString();
			return dr["keyword"].ToString();
		}
	}
}
