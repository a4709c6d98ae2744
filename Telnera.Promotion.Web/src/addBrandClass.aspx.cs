/*
 * Admin handler that creates top-level brand classes from a comma-separated brandclassname,
 * calling BrandClassManager.NewBrandClass once per non-blank name. It alerts success if any name
 * was added, otherwise it reports a same-name class, then steps the browser back. Non-admin
 * requests get an empty response.
 */
namespace Telnera.Promotion.Web
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Telnera.Promotion.DataManager;
	using Telnera.Promotion.Entity;

	/// <summary>
	/// addBrandClass 的摘要说明。
	/// </summary>
	public class addBrandClass : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Convert.ToBoolean(Session["admin"]))
			{
				string brandClassName = Request["brandclassname"];
                // brandclassname must be present, since Split is called on it directly.
                string[] classNames = brandClassName.Split(',');
                bool added = false;
                foreach (string name in classNames)
                {
                    // Blank entries are skipped, but kept names are passed untrimmed, so " X" goes
                    // through with its leading space.
                    if (name.Trim() != "")
                        if (BrandClassManager.NewBrandClass(name))
                            added = true;
                }

                if (added)
                    Response.Write("<script>alert('添加成功');</script>");
                else
                    Response.Write("<script>alert('已存在同名的分类，添加失败');</script>");
				
				Response.Write("<script>window.history.go(-1);</script>");
			}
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
