/*
 * Maps a product ID to a two-level image folder path: the ID modulo 5000 first, then the quotient
 * by 5000, again taken modulo 5000.
 */
namespace Telnera.Promotion.Web {
    /// <summary>
    /// GenerateProductImgPath 的摘要说明。
    /// </summary>
    public class GenerateProductImgPath {
        public GenerateProductImgPath() {
        }
        /// <summary>
        /// For 12345: 12345%5000=2345 and 12345/5000=2, giving 2345\2; Generate2 gives 2345/2.
        /// </summary>
        public static string Generate(int productID) {
            int firstValue=productID%5000;
            int secondValue=productID/5000;
            secondValue=secondValue%5000;
            return firstValue+"\\"+secondValue;
        }
        public static string Generate2(int productID) {
            int firstValue=productID%5000;
            int secondValue=productID/5000;
            secondValue=secondValue%5000;
            return firstValue+"/"+secondValue;
        }
    }
}
