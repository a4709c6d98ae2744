/*
 * Turns raw data values, which may be null, into display strings for web pages: reply counts,
 * truncated decimals, rating labels and radio "checked" markers, avatar and product image URLs,
 * price ranges and a generated password. Every method is static and independent, and no state is
 * kept between calls. Product image names use the same small_, between_ and middle_ prefixes that
 * ImageProcess.SaveImage writes for product uploads.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Telnera.Promotion.Web {
    public class HandyProcess {
        public HandyProcess() { }
        /// <summary>
        /// Returns the count as text only when it is positive, so null, zero and negative counts
        /// all show nothing.
        /// </summary>
        public static string ProcessCommentReplyNum(object obj) {
            if (obj == null)
                return "";
            else if (Convert.ToInt32(obj) > 0)
                return obj.ToString();
            else
                return "";
        }
        public static string ProcessDouble(object obj) {
            if (obj == null)
                return "";
            else {
                string temp = Convert.ToString(obj);
                int pos = temp.IndexOf(".");
                // Requiring pos > 0 means text with no dot, or with a dot as its first character,
                // is returned unchanged.
                if (pos > 0) {
                    // Keeps the dot plus at most two digits, truncating rather than rounding: for
                    // "3.14159", pos is 1 and the length is 7, so decimalLength 6 is capped at 3
                    // and the result is "3" + ".14".
                    int decimalLength = temp.Length - pos;
                    if (decimalLength > 3)
                        decimalLength = 3;
                    return temp.Substring(0, pos) + temp.Substring(pos, decimalLength);
                } else
                    return temp;
            }
        }
        public static string ProcessScore(object obj) {
            if (obj == null)
                return "一般";
            else {
                // Scores are expected in steps of 20 from 20 to 100. Any other value, like null,
                // falls back to the label used for 60.
                switch (Convert.ToInt32(obj)) {
                    case 20: return "很差";
                    case 40: return "差";
                    case 60: return "一般";
                    case 80: return "好";
                    case 100: return "很好";

                }
                return "一般";
            }
        }
        public static string ProcessScoreSelected(object obj, int score) {
            // Null counts as the default score 60, matching ProcessScore, so the middle option is
            // preselected when no rating exists.
            if (obj == null)
                if (score == 60)
                    return "checked";
                else
                    return "";
            else if (Convert.ToInt32(obj) == score)
                return "checked";
            else
                return "";
        }
        public static string ProcessUserHead(object obj) {
            // A non-blank value is used as the image file name with a .gif extension. Blank or
            // null gives the default picture.
            if (obj == null || obj.ToString().Trim() == "")
                return "/images/img/default.jpg";
            else
                return "/images/img/" + Convert.ToString(obj) + ".gif";
        }
        public static string GeneratePassword() {
            string[] pieces = { "a", "b", "c", "d", "1", "2", "23", "bc", "dd", "9", "8", "7", "r", "df", "y", "u", "c", "m", "n", "v" };
            string pass = "";
            using (RNGCryptoServiceProvider ran = new RNGCryptoServiceProvider()) {
                byte[] buffer = new byte[4];
                // Picks eight of the 20 pieces. Because "23", "bc", "dd" and "df" have two
                // characters, the result is 8 to 16 characters long.
                for (int i = 0; i < 8; i++) {
                    ran.GetBytes(buffer);
                    // The four random bytes become an unsigned integer reduced modulo
                    // pieces.Length, giving an index from 0 to 19.
                    int ranInt = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)pieces.Length);
                    if (pass == "")
                        pass = pieces[ranInt];
                    else
                        pass += pieces[ranInt];
                }
            }
            return pass;
        }
        //pid，图片路径，图片类型
        public static string ProcessProductImage(object pid, object imagePath, string imageType) {
            int iPid = Convert.ToInt32(pid);
            string itemImagePath = imagePath.ToString();
            if (itemImagePath == null || itemImagePath == "") {

                // With no stored path, the default image under /images/product is used with the
                // size prefix. An unrecognised imageType leaves default.jpg without a prefix.
                itemImagePath = "default.jpg";
                switch (imageType.ToLower()) {
                    case "small": itemImagePath = "small_" + itemImagePath; break;
                    case "between": itemImagePath = "between_" + itemImagePath; break;

                    case "middle": itemImagePath = "middle_" + itemImagePath; break;
                }
                return "/images/product/" + itemImagePath;
            } else {
                //缩略图
                switch (imageType.ToLower()) {
                    case "small": itemImagePath = "small_" + itemImagePath; break;
                    case "between": itemImagePath = "between_" + itemImagePath; break;
                    case "middle": itemImagePath = "middle_" + itemImagePath; break;
                }
                // Uploaded product images sit under /upimages/product, in a subfolder that
                // GenerateProductImgPath.Generate2 derives from the numeric pid.
                return "/upimages/product/" + GenerateProductImgPath.Generate2(iPid) + "/" + itemImagePath;
            }
        }
        public static string ProcessMoney(object minMoney, object maxMoney) {
            double minMon = 0, maxMon = 0;
            if (minMoney != null)
                minMon = Convert.ToDouble(minMoney);
            if (maxMoney != null)
                maxMon = Convert.ToDouble(maxMoney);
            // Example: 10 and 25 give "10--25", and 25 and 25 give "25". A positive minimum with a
            // zero or null maximum gets the unknown-price text, because the else branch checks
            // only the maximum.
            if (minMon > 0 && maxMon > 0)
                if (minMon != maxMon)
                    return minMon.ToString() + "--" + maxMon.ToString();
                else
                    return maxMon.ToString();
            else
                if (maxMon > 0)
                return maxMon.ToString();
            else
                return "尚未知";

        }
        public static string ProcessCommentMoney(object money) {
            // Null, empty, zero and negative prices produce no text. Otherwise the amount gets the
            // price label and yuan sign in front.
            if (money == null || money.ToString() == "" || Convert.ToInt32(money) <= 0)
                return "";
            return "价格:￥" + money.ToString();

        }
    }
    }
