/*
 * Computes the ceiling of an integer division.
 */
namespace Telnera.Com.Common
{
    public class IntProcess
    {
        public IntProcess()
        {
        }

        /// <summary>
        /// 返回a除以b的上限
        /// </summary>
        public static int GetDivCeiling(int a, int b)
        {
            // For 7 and 3 the remainder is 1, so the result is 2+1=3. For 6 and 3 it is 2. A b of
            // zero throws.
            if (a % b > 0)
                return a / b + 1;
            else
                return a / b;
        }
    }
}
