/*
 * Admin handler that links existing brands to a product class. brandIDS is a comma-separated list.
 * For each non-blank ID, a ProductBrand pairing the brand from BrandManager.Brands with the class
 * from ProductClassManager.ProductClasses is saved through ProductBrandManager.NewProductBrand.
 * Success is alerted if any link was made, otherwise a duplicate failure is shown, and non-admins
 * go to login.aspx.
 */
using System;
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
	/// addProductBrand 的摘要说明。
	/// </summary>
	public class addProductBrand : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Convert.ToBoolean(Session["admin"]))
			{
				int parentID = Convert.ToInt32(Request["parentID"]);
				string brandIDS = Request["brandIDS"];
                string[] brandIDSList = brandIDS.Split(',');
                bool added = false;
                foreach (string bid in brandIDSList)
                {
                    if (bid.Trim() != "")
                    {
                        // A fresh ProductBrand is created per ID, so each save gets its own
                        // object.
                        ProductBrand probrand = new ProductBrand();
                        // Convert.ToInt32 accepts surrounding spaces, so "3, 5" yields brands 3
                        // and 5; a non-numeric entry throws.
                        probrand.Brand = BrandManager.Brands[Convert.ToInt32(bid)];
                        // The class is looked up again on every iteration for the same parentID.
                        probrand.Class = ProductClassManager.ProductClasses[Numeric.Parse(parentID)];
                        if (ProductBrandManager.NewProductBrand(probrand))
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
