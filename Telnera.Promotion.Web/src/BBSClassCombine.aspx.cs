/*
 * Admin-only form handler that moves or merges one forum class into another inside the class tree.
 * It reads a source ID, a target ID and an operation type from the posted form. It rejects merging
 * a class into itself, and it rejects "changeparent" when the source is already a child of the
 * target. It also rejects any move that would put the target under the source, using the recursive
 * isSubNode walk. When the checks pass, "merge" goes to ClassTreeMerge and any other type goes to
 * ClassTreeCombine. Each branch answers with an alert plus a script that steps the browser back
 * one page, and sessions without the admin flag are redirected to login.aspx.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;
using Telnera.Com.Entity;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// BBSClassCombine 的摘要说明。
	/// </summary>
	public class BBSClassCombine : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{

            if (Convert.ToBoolean(Session["admin"]))
            {
                // Convert.ToInt32 turns a missing field into 0, so a post without either ID
                // arrives as 0 == 0 and takes the self-merge branch.
                int combineFrom = Convert.ToInt32(Request.Form["combineFrom"]);
                int combineTo = Convert.ToInt32(Request.Form["combineTo"]);

                // combineType is trimmed and lower-cased below, so it must be posted; "
                // ChangeParent" and "MERGE" both match their branches.
                string type = Request.Form["combineType"];

                if (combineFrom == combineTo)
                {
                    Response.Write("<script>window.alert('不能自己合并到自己');</script>");
                    Response.Write("<script>window.history.go(-1);</script>");
                }
                else
                {
                    // If either lookup yields null, both tree checks below are skipped and the
                    // manager call still runs with the raw IDs.
                    BBSClass clsFrom = BBSSecondClassManager.BBSClasses[Numeric.Parse(combineFrom)];
                    BBSClass clsTo = BBSSecondClassManager.BBSClasses[Numeric.Parse(combineTo)];

                    // Only the target's immediate Children are scanned here; deeper descendants
                    // are not compared.
                    if (clsFrom != null && clsTo != null && clsTo.Children != null && type.Trim().ToLower() == "changeparent")
                    {
                        foreach (BBSClass element in clsTo.Children)
                        {
                            if (element.ID.Value == clsFrom.ID.Value)
                            {
                                Response.Write("<script>window.alert('该分类已经是目标分类的子类');</script>");
                                Response.Write("<script>window.history.go(-1);</script>");
                                return;
                            }
                        }
                    }

                    // isSubNode(clsTo, clsFrom) asks whether the target lies anywhere below the
                    // source, which would make the tree loop back on itself.
                    if (clsFrom != null && clsTo != null && isSubNode(clsTo, clsFrom))
                    {
                        Response.Write("<script>window.alert('目标分类是该分类的子孙分类,不能合并');</script>");
                        Response.Write("<script>window.history.go(-1);</script>");
                    }
                    else
                    {
                        // Any type other than "merge", including "changeparent", falls through to
                        // ClassTreeCombine.
                        if (type.Trim().ToLower() == "merge")
                            BBSSecondClassManager.ClassTreeMerge(combineFrom, combineTo);
                        else
                            BBSSecondClassManager.ClassTreeCombine(combineFrom, combineTo);

                        Response.Write("<script>window.alert('合并成功');</script>");
                        Response.Write("<script>window.history.go(-1);</script>");
                    }
                }
            }
            else
                Response.Redirect("login.aspx");
		}

        /// <summary>
        /// Depth-first search of parentNode's subtree for a class whose ID.Value equals node's, and
        /// parentNode itself is not compared. With A → B → C, isSubNode(C, A) checks B, recurses
        /// into B, finds C and returns true. A node with null Children returns false.
        /// </summary>
        public bool isSubNode(BBSClass node, BBSClass parentNode)
        {
            if (parentNode.Children != null)
            {
                foreach (BBSClass cls in parentNode.Children)
                {
                    if (cls.ID.Value == node.ID.Value)
                        return true;

                    // A true from any branch ends the walk at once; otherwise the next sibling is
                    // tried.
                    if (isSubNode(node, cls))
                        return true;
                }
            }
            return false;
        }

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// Attaching Page_Load here, during Init, makes it run when the page reaches its Load
		/// stage.
		/// </summary>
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
