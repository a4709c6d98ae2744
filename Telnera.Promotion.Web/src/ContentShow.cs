/*
 * Builds an excerpt of HTML content, cut to a character limit, with a link to the full text
 * appended.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace Telnera.Promotion.Web {
    /// <summary>
    /// ContentShow 的摘要说明。
    /// </summary>
    public class ContentShow {
        public ContentShow() {
        }
        protected static Regex tagReplace=new Regex(@"<(\w|\W)*?>",RegexOptions.IgnoreCase|RegexOptions.Multiline);
        protected static Regex brReplace=new Regex(@"<br>",RegexOptions.IgnoreCase|RegexOptions.Multiline);
        protected static Regex pReplace=new Regex(@"<p>",RegexOptions.IgnoreCase|RegexOptions.Multiline);

        public static string Summary(string str,int length,string url)
        {
            string temp=brReplace.Replace(str,"\r\n");
            temp=pReplace.Replace(temp,"\r\n\r\n");
            // The first check counts markup too. When the text fits, or fits once tags are
            // stripped, the untouched original str is returned, not temp with its line breaks.
            if(temp.Length>length)
            {
                // The lazy pattern removes each tag from a '<' to the nearest '>'.
                string sum=tagReplace.Replace(temp,"");
                if(sum.Length>length)
                {
                    // With length 100 and 150 characters left after stripping, 97 characters are
                    // kept so that the text plus '...' makes 100. Any remaining '<' is escaped
                    // before the link is appended.
                    sum=sum.Substring(0,length-3).Replace("<","&lt;")+"...(<a href=\""+HttpUtility.HtmlAttributeEncode(url)+"\">全文</a>)";
                    return sum.Replace("\r\n","<br>");
                }
                else
                    return str;
            }
            else
                return str;
        }
    }
}
