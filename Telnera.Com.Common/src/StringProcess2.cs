/*
 * Checks whether a string holds only ASCII letters and digits, and shortens long strings with a
 * two-dot suffix.
 */
using System;

namespace Telnera.Com.Common
{
    public class StringProcess2
    {
        public StringProcess2()
        {
        }

        /// <summary>
        /// 判断字符串是否全由字母或数字构成
        /// </summary>
        public static bool IsCharacterAndNumber(string str)
        {
            // Trimming means surrounding spaces are ignored, and lowercasing lets a single a–z
            // range cover both cases. An empty or all-space string returns true.
            str = str.Trim().ToLower();
            for (int i = 0; i < str.Length; i++)
            {
                char ch = str[i];
                if ((ch < 'a' || ch > 'z') &&  //不为小写字母
                    (ch < '0' || ch > '9'))    //不为数字
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 限制字符串的长度
        /// </summary>
        public static string LimitStr(string str, int len)
        {
            // A truncated result is exactly len characters long; for example, len 5 turns abcdefg
            // into abc.. A len below 2 throws.
            if (str.Length > len)
                return str.Substring(0, len-2) + "..";
            else
                return str;
        }
    }
}
