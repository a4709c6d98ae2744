/*
 * Admin handler that copies every brand linked to a product class onto each class in its Children
 * collection. Brand rows come from ProductBrandManager.GetBrandByClassID. For each brand-and-child
 * pair, a new ProductBrand is saved with NewProductBrand. One alert reports success if any pair
 * was created, otherwise it says there were no children, no brands, or nothing new.
 */
namespace Telnera.Promotion.Web
{
	using System;
	using System.Data;

	using Telnera.Promotion.Entity;
	using Telnera.Promotion.DataManager;
	using Telnera.Com.Entity;

	/// <summary>
	/// productBrandCopyToChild 的摘要说明。
	/// </summary>
	public class productBrandCopyToChild : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Convert.ToBoolean(Session["admin"]))
			{
				int classID = Convert.ToInt32(Request["classID"]);

                // The class lookup is dereferenced at once, so classID must name an existing
                // class.
                ProductClassCollection childClass = ProductClassManager.ProductClasses[Numeric.Parse(classID)].Children;
                DataRowCollection  brands= ProductBrandManager.GetBrandByClassID(classID);
                bool copied = false;
                // Null Children or a null brand set skips all copying and leads to the failure
                // alert.
                if (childClass != null && brands != null)
                {
                    // Brands and children are paired exhaustively: 2 brands and 3 children give 6
                    // NewProductBrand calls, and one true among them is enough for success.
                    foreach (DataRow theRow in brands)
                    {
                        foreach (ProductClass theChild in childClass)
                        {
                            ProductBrand aBrand = new ProductBrand();
                            // The brand is looked up again for every child, from the row's brandID
                            // column.
                            aBrand.Brand = BrandManager.Brands[Convert.ToInt32(theRow["brandID"])];
                            aBrand.Class = theChild;
                            if (ProductBrandManager.NewProductBrand(aBrand))
                                copied = true;
                        }
                    }
                }
                if (copied)
                    Response.Write("<script>alert('复制成功');</script>");
                else
                    Response.Write("<script>alert('复制失败，没有下级分类，没有品牌，或者所有品牌在所有下级分类都已经存在');</script>");
				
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
