/*
 * Creates a product from a posted form. It reads name, factory, URL, price, brand, class and
 * description, saves an optional uploaded picture and stores the product through ProductManager.
 * It then moves the picture files into a folder derived from the new product id and redirects to
 * the product page.
 */
using System;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Common;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// addProduct2 的摘要说明。
	/// </summary>
	public class addProduct2 : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			//参数
			string productName = Request.Form["productName"];
			string factory = Request.Form["factory"];
			string url = Request.Form["url"];
			double price= 0;
			// A blank price stays 0; otherwise the value must parse as a double.
			if(Request["price"].Trim()!="")
				price = Convert.ToDouble(Request["price"]);
			string productClassString = Request.Form["productClass"];
			// Only the last entry of the comma-separated class list is used, e.g. "1,12,125" gives
			// class 125.
			string [] productClasses = productClassString.Split((','));
			//品牌
			int brandID = 0;
			if(Request["brandID"]!=null)
				brandID = Convert.ToInt32(Request["brandID"]);

			Telnera.Com.Entity.Numeric productClass = Telnera.Com.Entity.Numeric.Parse(productClasses[productClasses.Length-1]);
			string imagePath = "";
			if(Request.Files["UpFile"].FileName.Trim()!="")
				imagePath = ImageProcess.SaveImage(Request.Files["UpFile"],"product");
			string description = Request.Form["description"];

			Product product = new Product();
			product.Name= productName;
			product.Factory = factory;
			product.Money = price;
			product.Class = ProductClassManager.ProductClasses[productClass];
			product.ImagePath= imagePath;
			product.URL = url;
			// Double and single quotes in the description are replaced by typographic quote marks
			// before saving.
			product.Description = description.Replace("\"","“").Replace("'","‘");
			product.AddUser = SessionManager.GetUser(this);
			product.BrandID = brandID;
			int id = ProductManager.NewProduct(product);
			// This step expects four files in upimages\product: the base name and copies prefixed
			// small_, between_ and middle_. All four are copied into the per-product folder and
			// the originals are deleted, so ImagePath stays a bare file name.
			if(product.ImagePath.Trim()!="")
			{
				string mapPath = AppDomain.CurrentDomain.BaseDirectory;
				mapPath = mapPath+"\\upimages\\product";
				string imagePathBase = product.ImagePath;
				string imagePathHead = "small_"+product.ImagePath;
				string imagePathBetween = "between_"+product.ImagePath;
				string imagePathLittle = "middle_"+product.ImagePath;
				//移动图片
				string dirPath = GenerateProductImgPath.Generate(id);
				if(!System.IO.Directory.Exists(mapPath+"\\"+dirPath))
					System.IO.Directory.CreateDirectory(mapPath+"\\"+dirPath);
				System.IO.File.Copy(mapPath+"\\"+imagePathBase,mapPath+"\\"+dirPath+"\\"+imagePathBase);
				System.IO.File.Copy(mapPath+"\\"+imagePathHead,mapPath+"\\"+dirPath+"\\"+imagePathHead);
				System.IO.File.Copy(mapPath+"\\"+imagePathBetween,mapPath+"\\"+dirPath+"\\"+imagePathBetween);
				System.IO.File.Copy(mapPath+"\\"+imagePathLittle,mapPath+"\\"+dirPath+"\\"+imagePathLittle);
				System.IO.File.Delete(mapPath+"\\"+imagePathBase);
				System.IO.File.Delete(mapPath+"\\"+imagePathHead);
				System.IO.File.Delete(mapPath+"\\"+imagePathBetween);
				System.IO.File.Delete(mapPath+"\\"+imagePathLittle);
			}
			Response.Redirect("/product.aspx?pid="+id+"&currentpage=1");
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
