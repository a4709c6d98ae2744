/*
 * Escapes plain text for display inside HTML, and strips script blocks from markup. GetHtml and
 * CutScript work independently. The script pattern is built once in a static field.
 */
using System;
using System.Text.RegularExpressions;

namespace Telnera.Com.Common
{
    public class HtmlProcess
    {
        public HtmlProcess()
        {
        }

        /// <summary>
        /// 加工Html用于窗口输出
        /// </summary>
        public static string GetHtml(string str)
        {
            // Null input returns an empty string instead of throwing.
            if (str == null)
                return "";
            else
            {
                //替换基本输出符
                str = str.Replace(">", "&gt;");
                str = str.Replace("<", "&lt;");
                // Spaces and tabs each become one &nbsp;, so runs of whitespace stay visible.
                str = str.Replace(Convert.ToChar(32).ToString(), "&nbsp;");
                str = str.Replace(Convert.ToChar(9).ToString(), "&nbsp;");
                str = str.Replace(Convert.ToChar(34).ToString(), "&quot;");
                str = str.Replace(Convert.ToChar(39).ToString(), "&#39;");
                // This runs last so that the angle brackets of the inserted tag are not escaped.
                // Each \n becomes <br />, while any \r stays in place.
                str = str.Replace(Convert.ToChar(10).ToString(), "<br />");
                return str;
            }
        }

        /// <summary>
        /// The lazy match removes each block from its opening tag to the nearest closing tag.
        /// (\w|\W) matches any character, including newlines.
        /// </summary>
        static Regex scriptReg = new Regex(@"<script(\w|\W)*?</script>", RegexOptions.IgnoreCase | RegexOptions.Multiline);

        public static string CutScript(string str)
        {
            // Null input is not handled here and throws from Regex.Replace.
            return scriptReg.Replace(str, "");
        }
    }
}
