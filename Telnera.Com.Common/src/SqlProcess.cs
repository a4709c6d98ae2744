/*
 * Doubles single quotes so a string can sit inside a quoted SQL literal.
 */
using System;

namespace Telnera.Com.Common
{
    public class SqlProcess
    {
        public SqlProcess()
        {
        }

        /// <summary>
        /// 将String中的 ' 转为 ''
        /// </summary>
        public static string ProcessString(string str)
        {
            // Null becomes an empty string. For example, it's becomes it''s.
            if (str == null)
                return "";
            else
                return str.Replace("'", "''");
        }
    }
}
