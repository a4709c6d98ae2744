/*
 * Handles an image posted from a popup window. ImageProcess.SaveImage stores the upload. The
 * stored file and its small_, between_ and middle_ variants are then copied from the
 * upimages\product folder into a per-product subfolder named by GenerateProductImgPath.Generate,
 * and the originals are deleted. Finally the page writes the small image's URL into the opener
 * page's myForm.currentImage field, clicks the opener's controlImage element and closes the popup.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.Web.action
{
	/// <summary>
	/// commentUploadImage 的摘要说明。
	/// </summary>
	public class commentUploadImage : System.Web.UI.Page
	{
	
		
	
	
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// A missing productID becomes 0 and is passed to Generate and Generate2 unchanged.
			int productID = Convert.ToInt32(Request.Form["productID"]);

			string UploadFileName = "";

			//上传图片
			if(Request.Files["UpFile"].FileName.Trim() != "")
			{
                UploadFileName = ImageProcess.SaveImage(Request.Files["UpFile"],"product");	
			}
			// Empty when the posted file name is blank or SaveImage returns an empty name; the
			// page then only alerts and stops.
			if(UploadFileName == "")
			{
				Response.Write("<script>alert('文件名不能为空!');</script>");
				return;
			}

			// Paths are built with backslashes under the application's base directory, where
			// SaveImage's output is expected to sit.
			string physicImagePath = System.AppDomain.CurrentDomain.BaseDirectory;
			physicImagePath += "\\upimages\\product";

			//产品图片
            string big =  UploadFileName;
            // The three variant names are the saved name with a prefix. Each variant must exist in
            // the base folder, since File.Copy throws on a missing source.
            string small = "small_" + UploadFileName;
            string between = "between_" + UploadFileName;
            string middle = "middle_" + UploadFileName;

			string SubDir = GenerateProductImgPath.Generate(productID);//根据产品ID算出生成的目录结构
			if(!System.IO.Directory.Exists(physicImagePath  + "\\" + SubDir))
				System.IO.Directory.CreateDirectory(physicImagePath + "\\" + SubDir);
			
            string source = physicImagePath  + "\\" + big;
            // File.Copy without the overwrite flag throws if a file of the same name already sits
            // in the subfolder.
            System.IO.File.Copy( source, physicImagePath + "\\" + SubDir + "\\" + big);

            source = physicImagePath  + "\\" + small;
            System.IO.File.Copy( source, physicImagePath + "\\" + SubDir + "\\" + small); 

            source = physicImagePath  + "\\" + between;
            System.IO.File.Copy( source, physicImagePath + "\\" + SubDir + "\\" + between);

            source = physicImagePath  + "\\" + middle;
            System.IO.File.Copy( source, physicImagePath + "\\" + SubDir + "\\" + middle); 

            // Deletion happens only after all four copies succeed, so an exception during copying
            // leaves the originals in place.
            System.IO.File.Delete(physicImagePath  + "\\" + big);
            System.IO.File.Delete(physicImagePath  + "\\" + small);
            System.IO.File.Delete(physicImagePath  + "\\" + between);
            System.IO.File.Delete(physicImagePath  + "\\" + middle);

            // The browser URL is built from Generate2 with forward slashes, separately from the
            // disk path built from Generate.
            Response.Write("<script>window.opener.document.myForm.currentImage.value='/upimages/product/" + GenerateProductImgPath.Generate2(productID) + "/" + small + "';</script>");

            // The field is set before the click, so whatever handles the click sees the new value.
            Response.Write("<script>window.opener.document.getElementById('controlImage').click();</script>");
			Response.Write("<script>window.close();</script>");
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
