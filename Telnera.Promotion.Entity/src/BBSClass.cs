/*
 * Represents one node of a discussion-category tree, linked upward through Parent and downward
 * through Children, together with the brands tied to that category. The Brands property calls
 * GetBrandByClassID2 once per instance. That call resolves the data accessor from the IOC
 * container and runs a stored procedure keyed by this node's ID, and HaveBrand checks membership
 * in the cached result. The link and path methods each climb the Parent chain to the root and
 * prepend each ancestor, so output reads root first. ChildLevel and FatherLevel measure the depth
 * below and above this node.
 */
using System;
using Telnera.Com.Entity;
using Telnera.Com.Spring;
using Telnera.Com.DataAccess;
using System.Data.SqlClient;
using System.Data;

namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// 讨论区分类
	/// </summary>
	public class BBSClass
	{
		/// <summary>
		/// 分类名称
		/// </summary>
		public string Name = "";

        /// <summary>
        /// 分类级别，第一级为1
        /// </summary>
        public int Level = 1;
			
		/// <summary>
		/// 分类备注
		/// </summary>
		public string Memo = "";
		
		/// <summary>
		/// 此产品在此分类下的评论个数
		/// </summary>
		public int Count = 0;

		/// <summary>
		/// 是否要在主页中显示
		/// </summary>
		public int ShowFirst = 0;
			
		/// <summary>
		/// 显示顺序
		/// </summary>
		public int Sequence = 0;
			
		/// <summary>
		/// 编号
		/// </summary>
		public Numeric ID;
			
		/// <summary>
		/// 父分类
		/// </summary>
		public BBSClass Parent;
			
		/// <summary>
		/// 子分类集合
		/// </summary>
		public BBSClassCollection Children;
        /// <summary>
        /// Guards the lazy load so the query runs at most once per instance; after that the cached
        /// collection is returned even if ID later changes.
        /// </summary>
        private bool haveInitBrands = false;
		private BrandCollection m_Brands;
		
		public BrandCollection Brands
		{
			get
			{
				if(!haveInitBrands)
				{
					// ID must be set before Brands is first read, since its Value is converted to
					// an int to become the procedure's @classID argument.
					m_Brands = GetBrandByClassID2(Convert.ToInt32(ID.Value));
					haveInitBrands = true;
				}
				return m_Brands;
			}
		}

		/// <summary>
		/// 数据访问器
		/// </summary>
		private IDataAccess DataAccess
		{
			get
			{
				// Resolved from the container on every access, so GetBrandByClassID2 fetches it
				// twice: once for the connection string and once to execute the command.
				return (IDataAccess) IOC.GetObject("database");
			}
		}

		private BrandCollection GetBrandByClassID2(int classID)
		{
			SqlConnection conn = new SqlConnection(DataAccess.ConnectionString);
			SqlCommand cmd = new SqlCommand();
			cmd.Connection = conn;
			cmd.CommandText = "sp_GetBrandByClassID3";
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@classID", SqlDbType.Int);
			cmd.Parameters["@classID"].Value = classID;
			DataSet ds = DataAccess.ExecuteDataSet(cmd);
			BrandCollection bc = new BrandCollection();
			foreach(DataRow dr in ds.Tables[0].Rows)
			{
				// Rows with a null id are skipped; if several rows share an id, only the last one
				// stays in the collection.
				if(dr["id"]==System.DBNull.Value)continue;
				
				Brand brand = new Brand();
				brand.ID = Convert.ToInt32(dr["id"]);
				brand.Name = dr["name"].ToString();
				bc[brand.ID] = brand;
			}
			return bc;
		}

		/// <summary>
		/// 获取某一品牌在此（子）分类中是否有相应的BBSClass
		/// </summary>
		/// <param name="brandID"></param>
		/// <returns></returns>
		public bool HaveBrand(int brandID)
		{
			// A brandID of 0 matches every category without touching Brands or the database.
			if(brandID==0)
				return true;
			
			if(Brands == null)
				return false;
			
			// The collection's indexer yields null for an ID it does not hold, which maps to false
			// here.
			if(Brands[brandID]!=null)
				return true;
			
			return false;
		}

        public string GetLinkString()
        {
            string link = Name;
            BBSClass p = Parent;
            while (p != null)
            {
                // Example: a root with Level 1, ID 3 and Name Phones above this node named Smart
                // gives <a href='/commentList/1c3'>Phones</a>&nbsp;>&nbsp;Smart, with this node
                // itself left unlinked.
                link ="<a href='/commentList/"+ p.Level+"c"+p.ID.ToString()+  "'>" + p.Name + "</a>&nbsp;>&nbsp;" + link;
                p = p.Parent;
            }
            return link;
        }

        public string GetLinkString(int brandID)
        {
            string link = Name;
            BBSClass p = Parent;
            while (p != null)
            {
                // Same walk as the overload above, but each ancestor link also carries the brand
                // ID and page 1, e.g. /commentList2/1c3b7p1 for brand 7.
                link = "<a href='/commentList2/" + p.Level + "c" + p.ID.ToString() + "b" + brandID.ToString()+"p1" + "'>" + p.Name + "</a>&nbsp;>&nbsp;" + link;
                p = p.Parent;
            }
            return link;
        }

        /// <summary>
        /// 获取链接字符串
        /// </summary>
        /// <returns></returns>
        public string GetIDString()
        {
            string link = ID.ToString();
            BBSClass p = Parent;
            while (p != null)
            {
                // For a root with ID 3 above this node with ID 12 the result is 3,12; a root alone
                // yields just its own ID.
                link = p.ID.ToString() + "," + link;
                p = p.Parent;
            }
            return link;
        }

        public string GetAllLinkString()
        {
            // Unlike GetLinkString, this node is linked too, using its own Level field rather than
            // a computed depth.
            string link = "<a href='/commentList/" + Level.ToString() + "c" + ID.ToString() + "'>" + Name + "</a>";
            BBSClass p = Parent;
            while (p != null)
            {
                link ="<a href='/commentList/"+p.Level+"c"+p.ID.ToString() + "'>" + p.Name + "</a>&nbsp;>&nbsp;" + link;
                p = p.Parent;
            }
            return link;
        }

        public override string ToString()
        {
            // Plain-text breadcrumb with no links; a root returns only its Name.
            string link = Name;
            BBSClass p = Parent;
            while (p != null)
            {
                link = p.Name + "&nbsp;>&nbsp;" + link;
                p = p.Parent;
            }
            return link;
        }

        public int ChildLevel
        {
            get
            {
                // Null Children counts as 0, but a non-null empty collection yields 1, so a leaf
                // reports differently depending on which one it holds.
                if (Children == null)
                    return 0;
                else
                {
                    int deepest = 0;
                    foreach (BBSClass child in Children)
                    {
                        // Recurses through the whole subtree; the result is one more than the
                        // deepest child's value.
                        if (child.ChildLevel > deepest) deepest = child.ChildLevel;
                    }
                    return deepest + 1;
                }
            }
        }

        public int FatherLevel
        {
            get
            {
                if (Parent == null)
                    return 0;
                else
                {
                    int ancestors = 0;
                    // Counts each step up the chain: a child of a root gets 1, and a grandchild of
                    // a root gets 2.
                    for (BBSClass p = Parent; p != null; ancestors++)
                    {
                        p = p.Parent;
                    }
                    return ancestors;
                }
            }
        }
    }

	
}
