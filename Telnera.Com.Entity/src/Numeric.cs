/*
 * Holds a long identifier; Parse builds one from any value Convert.ToInt64 accepts, and ToString
 * gives the number back as text.
 */
using System;

namespace Telnera.Com.Entity
{
    /// <summary>
    /// 数值标识符
    /// </summary>
    public class Numeric
    {
        /// <summary>
        /// 数值
        /// </summary>
        public long Value;

        public Numeric(long value)
        {
            Value = value;
        }

        /// <summary>
        /// 由整数、字符串或数据行的值得到标识符
        /// </summary>
        public static Numeric Parse(object value)
        {
            // A null value gives 0, while DBNull or non-numeric text throws.
            return new Numeric(Convert.ToInt64(value));
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
