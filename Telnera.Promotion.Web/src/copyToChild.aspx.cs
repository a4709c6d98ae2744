/*
 * Admin handler that copies one brand to every child class of a given class. The children come as
 * rows from BrandClassManager.GetBrandClassesByParent, and BrandManager.CreateRelation is called
 * with the brand ID and each row's id column. It alerts when there are no children, when at least
 * one copy succeeded, or when every child already had the brand, then steps back.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.Entity;
using Telnera.Promotion.DataManager;
using Telnera.Com.Entity;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// copyToChild 的摘要说明。
	/// </summary>
	public class copyToChild : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Convert.ToBoolean(Session["admin"]))
			{
				int classID = Convert.ToInt32(Request["classID"]);
				int brandID = Convert.ToInt32(Request["brandID"]);

                DataRowCollection childClass = BrandClassManager.GetBrandClassesByParent(classID);
                
                // A null result and an empty row set are treated alike as "no subclasses".
                if (childClass == null || childClass.Count == 0)
                {
                    Response.Write("<script>alert('该分类没有子分类');</script>");				
                }
                else
                {
                    bool copied = false;
                    foreach (DataRow theRow in childClass)
                    {
                        // Every child is tried even after a success; with three children of which
                        // two already hold the brand, one true result gives the success alert.
                        if (BrandManager.CreateRelation(brandID, Convert.ToInt32(theRow["id"])))
                            copied = true;
                    }
                    if (copied)
                        Response.Write("<script>alert('复制成功');</script>");
                    else
                        Response.Write("<script>alert('所有的子分类都存在该品牌，复制失败');</script>");				

                }
				
				Response.Write("<script>window.history.go(-1);</script>");
			}
			else
				Response.Redirect("login.aspx");	
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
