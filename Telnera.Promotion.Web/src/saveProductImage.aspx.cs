/*
 * Stores product images. With reply set to "yes" it adds a memo-only ProductImage under parentID.
 * Otherwise it saves the uploaded UpFile, records a new ProductImage for product pid, and moves
 * the original and its small_, between_ and middle_ variants into a subdirectory for that product.
 * A visitor without a session may first log in inline with userName and userPass. Both branches
 * redirect to productImage.aspx.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.Common;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;
using System.IO;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// saveProductImage
	/// </summary>
	public class saveProductImage : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			User loginUser=SessionManager.GetUser(this);
			if(loginUser==null)
			{
				string userName=Request.Form["userName"];
				string userPass=Request.Form["userPass"];
				userPass=StringProcess.MD5(userPass);
				loginUser=UserManager.Login(userName,userPass);
				if(loginUser==null)
				{
					Response.Write("<script>alert('用户名或密码错误，请重新输入！');</script>");
					Response.Write("<script>window.history.go(-1);</script>");
					return;
				}
				SessionManager.AddUser(this,loginUser);
			}

			if(Request.Form["reply"]=="yes")
			{
				// Reply rows carry only ParentID, the memo and the writer; no file is saved for
				// them.
				int parentID=Convert.ToInt32(Request.Form["parentID"]);
				string memo=Request.Form["txt_comment"];
				ProductImage newProductImage=new ProductImage();
				newProductImage.ParentID=parentID;
				newProductImage.Memo=memo;
				newProductImage.Writer=SessionManager.GetUser(this);
				ProductImageManager.NewProductImage(newProductImage);
				//跳转页面
                Response.Redirect("/productImage.aspx?imageID=" + parentID.ToString());
			}
			else
			{
				//图片保存到服务器
				string imagePath=ImageProcess.SaveImage(Request.Files["UpFile"],"product");
				// The moves below expect the returned name, and its small_, between_ and middle_
				// versions, to sit directly in upimages\product.
				string title=Request.Form["txt_title"];
				string memo=Request.Form["txt_comment"];
				int pid=Convert.ToInt32(Request.Form["pid"]);
				ProductImage newProductImage=new ProductImage();
				newProductImage.ProductID=pid;
				newProductImage.Path=imagePath;
				newProductImage.Title=title;
				newProductImage.Memo=memo;
				newProductImage.Writer=SessionManager.GetUser(this);
				// The database row is written before the files are moved, and Path holds only the
				// file name, not the subdirectory.
				int imageID=ProductImageManager.NewProductImage(newProductImage);
				//把图片放到指定的目录
				string productImageDir=AppDomain.CurrentDomain.BaseDirectory;
				productImageDir=productImageDir+"\\upimages\\product";
				string name=imagePath;
				string small="small_"+name;
				string between="between_"+name;
				string middle="middle_"+name;
				//根据产品ID计算目录
				string imagesubdir=GenerateProductImgPath.Generate(pid);
				if(!Directory.Exists(productImageDir+"\\"+imagesubdir))
					Directory.CreateDirectory(productImageDir+"\\"+imagesubdir);
				// Each file is copied and then its source deleted, so only the copies remain;
				// File.Copy without overwrite throws if a file of that name already exists in the
				// subdirectory.
				File.Copy(productImageDir+"\\"+name,productImageDir+"\\"+imagesubdir+"\\"+name);
				File.Copy(productImageDir+"\\"+small,productImageDir+"\\"+imagesubdir+"\\"+small);
				File.Copy(productImageDir+"\\"+between,productImageDir+"\\"+imagesubdir+"\\"+between);
				File.Copy(productImageDir+"\\"+middle,productImageDir+"\\"+imagesubdir+"\\"+middle);
				File.Delete(productImageDir+"\\"+name);
				File.Delete(productImageDir+"\\"+small);
				File.Delete(productImageDir+"\\"+between);
				File.Delete(productImageDir+"\\"+middle);
				//跳转页面
                Response.Redirect("/productImage.aspx?imageID=" + imageID.ToString());
			}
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
