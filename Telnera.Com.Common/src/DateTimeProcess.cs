/*
 * Turns date values, such as data table fields, into display strings. Each method runs its
 * argument through Convert.ToDateTime and formats it with one fixed custom pattern. All methods
 * except ToMonthAndDay return an empty string for null or DBNull.
 */
using System;

namespace Telnera.Com.Common
{
    public class DateTimeProcess
    {
        public DateTimeProcess()
        {
        }

        public static string ToMonthAndDay(object obj)
        {
            // There is no null or DBNull check here: DBNull makes Convert.ToDateTime throw, while
            // null gives DateTime.MinValue and so prints 1-1.
            return Convert.ToDateTime(obj).ToString("M-d");
        }

        public static string ToDayString(object obj)
        {
            if (obj == null || obj == DBNull.Value)
                return "";

            // M and d are not zero-padded, so month 3 and day 5 print as 3-5 after the year.
            return Convert.ToDateTime(obj).ToString("yyyy-M-d");
        }

        /// <summary>
        /// 将数据表中的日期字段转换为中文格式
        /// </summary>
        public static string ToChinaStyleDay(object obj)
        {
            if (obj == null || obj == DBNull.Value)
                return "";

            return Convert.ToDateTime(obj).ToString("yyyy年M月d日");
        }

        public static string ToTimeString(object obj)
        {
            if (obj == null || obj == DBNull.Value)
                return "";

            // HH is the 24-hour clock, so two in the afternoon prints as 14.
            return Convert.ToDateTime(obj).ToString("yyyy-M-d HH:mm:ss");
        }

        public static string ToTimeString2(object obj)
        {
            if (obj == null || obj == DBNull.Value)
                return "";

            // yy keeps only the last two year digits.
            return Convert.ToDateTime(obj).ToString("yy-M-d HH:mm:ss");
        }

        public static string ToHourAndMinuteString(object obj)
        {
            if (obj == null || obj == DBNull.Value)
                return "";

            return Convert.ToDateTime(obj).ToString("HH:mm");
        }
    }
}
