using System;
using System.Data;
using Telnera.Com.Entity;
using Telnera.Promotion.Entity;
using System.Collections;

namespace Telnera.Promotion.DataManager
{
	/// <summary>
	/// ProductClassMemory 的摘要说明。
	/// </summary>
	public class ProductClassMemory
	{
		/// <summary>
		/// Maps a class id to its row index in m_DT; the table only grows until the class tree is
		/// reloaded, when both start again, so indexes stay valid.
		/// </summary>
		private static Hashtable m_ClassIDHash = Hashtable.Synchronized(new Hashtable());
		private static DataTable m_DT;
		private static ProductClassCollection m_Classes;

		///	<summary>初始化内存表</summary>
		private static void Init()
		{
			if(m_DT == null || m_Classes != ProductClassManager.ProductClasses)
			{
				m_ClassIDHash.Clear();
				m_Classes = ProductClassManager.ProductClasses;
				m_DT = new DataTable("classMemory");
				DataColumn dc = new DataColumn();
				dc.DataType = System.Type.GetType("System.Int32");
				dc.ColumnName = "class1";
				dc.AllowDBNull = true;
				m_DT.Columns.Add(dc);
				dc = new DataColumn();
				dc.DataType = System.Type.GetType("System.Int32");
				dc.ColumnName = "class2";
				dc.AllowDBNull = true;
				m_DT.Columns.Add(dc);
				dc = new DataColumn();
				dc.DataType = System.Type.GetType("System.Int32");
				dc.ColumnName = "class3";
				dc.AllowDBNull = true;
				m_DT.Columns.Add(dc);
				dc = new DataColumn();
				dc.DataType = System.Type.GetType("System.Int32");
				dc.ColumnName = "class4";
				dc.AllowDBNull = true;
				m_DT.Columns.Add(dc);
				dc = new DataColumn();
				dc.DataType = System.Type.GetType("System.Int32");
				dc.ColumnName = "class5";
				dc.AllowDBNull = true;
				m_DT.Columns.Add(dc);
			}
		}

		///	<summary>获取记录</summary>
		///	<param name="classID">分类</param>
		public static DataRow GetClassDRByClassID(int classID)
		{
			// A cached row is returned only while the class tree it was built from is current.
			lock(m_ClassIDHash.SyncRoot)
			if(m_Classes == ProductClassManager.ProductClasses && m_ClassIDHash.ContainsKey(classID))
				return m_DT.Rows[Convert.ToInt32(m_ClassIDHash[classID])];
			else
			{
				Init();
				// The class must exist in ProductClasses for this lookup to succeed.
				ProductClass pc = ProductClassManager.ProductClasses[Numeric.Parse(classID)];
				string[] sids = pc.GetIDString().Split(',');
				// Each part of the comma-separated id path fills class1 to class5 in order; a path
				// of "1,7,23" gives class1=1, class2=7, class3=23 and leaves the rest null. More
				// than five parts do not fit the table.
				m_DT.Rows.Add((object[])sids);
				m_ClassIDHash.Add(classID,m_DT.Rows.Count-1);
				return m_DT.Rows[m_DT.Rows.Count-1];
			}
		}
	}// space end
}
