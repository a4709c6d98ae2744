/*
 * Builds site-relative links that open a topic, topic class, topic tag or product at its first
 * page.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Telnera.Promotion.Web
{
    public class RewriteProcess
    {
		public RewriteProcess()
		{
		}


        #region 链接处理

        public static string ProcessTopicUrl(object topicID)
        {
            return "/topic.aspx?topicID="+topicID.ToString()+"&currentpage=1";
        }
		/// <summary>
		/// Class and tag links use a path ending in "/1.htm", while topic and product links use a
		/// query string. Each argument is turned into text with ToString, so a null argument
		/// throws.
		/// </summary>
		public static string ProcessTopicClassUrl(object classID)
		{
			return "/tc/"+classID.ToString()+"/1.htm";
		}
		public static string ProcessTopicTagUrl(object tagID)
		{
            return "/tt/" + tagID.ToString() + "/1.htm";
		}
        public static string ProcessProductUrl(object pid)
        {
            return "/product.aspx?pid="+pid.ToString()+"&currentpage=1";
        }

        #endregion

    }
}
