/*
 * Forum image upload popup. It checks that a file was chosen, has an image extension and is at
 * most 2 MB, then saves it under upimages\bbs with a generated name and runs PhotoProcess.AddPrint
 * on the saved file. Finally it writes script that puts the web path into the opener's
 * currentImage field, clicks its controlImage element and closes the popup.
 */
using System;
using System.Web;
using System.Drawing.Imaging;
using Telnera.Promotion.Common;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// bbsuploadimage 的摘要说明。
	/// </summary>
	public class bbsuploadimage : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlInputFile File1;
		protected System.Web.UI.HtmlControls.HtmlTableCell TD1;
		protected System.Web.UI.HtmlControls.HtmlInputImage Image1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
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
			this.Image1.ServerClick += new System.Web.UI.ImageClickEventHandler(this.Image1_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	

		private void Image1_ServerClick(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if(""==File1.Value.Trim())
			{
				Response.Write("<script>alert('文件名不能为空!');</script>");
				return;
			}
			HttpPostedFile myFile = File1.PostedFile;
			string fileExtension = System.IO.Path.GetExtension(myFile.FileName);
			if(fileExtension.ToLower()!=".jpg" && fileExtension.ToLower()!=".gif" && fileExtension.ToLower()!=".png" && fileExtension.ToLower()!=".bmp")
			{
				Response.Write("<script>alert('不是有效的图片文件,请重新选择!');</script>");
				return;
			}
			//文件大小检测
			if(myFile.ContentLength>2097152)
			{
				Response.Write("<script>alert('文件不能大于2M,请重新选择!');</script>");
				return;
			}
			Random r = new Random();
			int randomSuffix = r.Next(1000,9999);
			// The name is the tick count plus a value from 1000 to 9998; the saved file keeps the
			// client file's text after its last dot.
			string imageName = DateTime.Now.Ticks.ToString()+randomSuffix.ToString();
			string savePath = AppDomain.CurrentDomain.BaseDirectory+"\\upimages\\bbs";
			if(!System.IO.Directory.Exists(savePath))
				System.IO.Directory.CreateDirectory(savePath);
			string strPath = savePath+"\\"+imageName+myFile.FileName.Substring(myFile.FileName.LastIndexOf("."));
			myFile.SaveAs(strPath);

			// AddPrint runs on the file already on disk, before its path is handed back to the
			// opener.
			PhotoProcess.AddPrint(strPath);

			string imgPath = "/upimages/bbs/"+imageName+myFile.FileName.Substring(myFile.FileName.LastIndexOf("."));

			Response.Write("<script>alert('图片上传成功!');</script>");
			Response.Write("<script>window.opener.document.myForm.currentImage.value='"+imgPath+"';</script>");
			Response.Write("<script>window.opener.document.getElementById('controlImage').click();</script>");
			Response.Write("<script>window.close();</script>");

		}
	}
}
