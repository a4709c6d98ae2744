/*
 * Admin handler that adds one or more brands to a class. className may hold comma-separated names,
 * and each non-blank one is saved through BrandManager.NewBrand with the shared parentID, sequence
 * and memo. One alert reports success if any name was added, otherwise a duplicate-name failure,
 * and then the browser steps back. Non-admins go to login.aspx.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// addBrand 的摘要说明。
	/// </summary>
	public class addBrand : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Convert.ToBoolean(Session["admin"]))
			{
				int parentID = Convert.ToInt32(Request["parentID"]);
				// className must be present, since Split is called on it below.
				string className = Request["className"];
				int sequence = Convert.ToInt32(Request["sequence"]);
				string memo = Request["memo"];

				// One Brand instance is reused for every name; only Name changes between NewBrand
				// calls.
				Brand brand = new Brand();
				brand.ClassID = parentID;
				brand.Name = className;
				brand.Sequence = sequence;
				brand.Memo = memo;

                // "A,,B " splits into "A", "" and "B "; the empty entry is skipped and "B " is
                // passed with its trailing space.
                string[] brandNames = className.Split(',');
                // Set by any single successful NewBrand, so with "A,B" where only B is new the
                // success alert still shows.
                bool added=false;
                foreach (string name in brandNames)
                {
                    if (name.Trim() != "")
                    {
                        brand.Name = name;
                        if (BrandManager.NewBrand(brand))
                            added = true;
                    }
                }
             
				if (added)
					Response.Write("<script>alert('添加成功');</script>");	
				else
                    Response.Write("<script>alert('该分类下已经存在同名的品牌,添加失败');</script>");	
				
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
