/*
 * Pop-up image upload page. Clicking the image button saves the chosen file through
 * ImageProcess.SaveImage under the product category. A script then appends the returned file name
 * to the opener's myForm.imagePath field, focuses its description field and closes the window. An
 * empty file name, or an exception from the save, is reported with an alert.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.Entity;
using Telnera.Promotion.DataManager;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// productUploadImage 的摘要说明。
	/// </summary>
	public class productUploadImage : System.Web.UI.Page
	{
	
		/// <summary>
		/// These fields are bound to the markup controls with the same IDs; InitializeComponent
		/// needs Image1 to be set to attach its click handler.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputFile File1;
		protected System.Web.UI.HtmlControls.HtmlTableCell TD1;
		protected System.Web.UI.HtmlControls.HtmlInputImage Image1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form 设计器生成的代码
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
			// Because of the Trim, a path made only of spaces also counts as empty.
			if(""==File1.Value.Trim())	//判定文件是否存在
			{
				Response.Write("<script>alert('文件名不能为空!');</script>");
			}
			else
			{
				// Any exception from saving or writing goes to the catch, whose alert shows the
				// exception message.
				try
				{
					//保存图片
					string fileName=ImageProcess.SaveImage(File1.PostedFile,"product");
					//上载成功
					Response.Write("<script>alert('图片上传成功!');</script>");
					//关闭当前窗口，并给父窗口传回图片URL
					Response.Write("<script>\n"
						+ "var a = opener.document.myForm.imagePath;\n"
						+ "a.value+='" + fileName + "';\n"
						+ "opener.document.myForm.description.focus();\n"
						+ "window.close();\n"
						+ "</script>");
				}
				catch(Exception ex)
				{
					//失败原因
					Response.Write("<script>alert('"+ex.Message.ToString()+"');</script>");
				}
			}
		}
	}
}
