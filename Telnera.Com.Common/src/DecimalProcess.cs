/*
 * Rounds a decimal down to the nearest int.
 */
using System;

namespace Telnera.Com.Common
{
    public class DecimalProcess
    {
        public DecimalProcess()
        {
        }

        /// <summary>
        /// 返回不大于d的最大整数
        /// </summary>
        public static int UnderLargeInt(decimal d)
        {
            // Convert.ToInt32 rounds half to even. So 2.7 becomes 3, which exceeds d and drops to
            // 2, and -2.5 becomes -2, which then drops to -3.
            if (Convert.ToInt32(d) > d)
                return Convert.ToInt32(d) - 1;
            else
                return Convert.ToInt32(d);
        }
    }
}
