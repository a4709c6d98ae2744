/*
 * Renders one breadcrumb-style menu entry: bold text when the request is on that page, otherwise a
 * link to it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Telnera.Promotion.Web
{
    public class PersonControlMenu
    {
		public PersonControlMenu()
		{
		}


        public static string GenerateHTML(System.Web.UI.Page page, string pageName,string prompt)
        {

            // The match needs an index above 0 in the lowercased path, so pageName must be
            // lowercase to ever match.
            if (page.Request.Path.ToLower().IndexOf(pageName) > 0)
            {
                return "<b>&gt;" + prompt + "</b>";
            }
            else
            {
                return "&gt; <a href='/" + pageName + "'>" + prompt + "</a>";
            }
        }
    }
}
