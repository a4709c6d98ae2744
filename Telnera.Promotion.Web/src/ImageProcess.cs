/*
 * Stores images in subfolders of upimages under the application's base directory, either from a
 * browser upload or by downloading from an http or https address. Both SaveImage overloads pass
 * the target folder through CheckUploadDirectory before creating it, so a path that resolves
 * outside upimages throws before any file is written. The upload overload keeps the original file
 * and, for the product folder, also writes three resized copies through CompressImage. The
 * download overload stores a temporary copy, then writes the final file either resized to fit
 * 1024×768 or re-saved as is, and deletes the temporary copy. Saved names combine DateTime ticks
 * with a random four-digit number.
 */
using System;
using System.Web;
using System.IO;
using System.Drawing;
using System.Net;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Telnera.Promotion.Web {
    public class ImageProcess {
        public ImageProcess() { }
        /// <summary>
        /// 图片保存
        /// </summary>
        /// <param name="upPhoto">上传的图片</param>
        /// <param name="path">站点相对目录,只能为 product,member,Shopad,brand</param>
        /// <returns>返回为图片名称，不包含logdate+随机,服务器目录</returns>
        public static string SaveImage(HttpPostedFile upPhoto, string path) {
            // 2 * 1024 * 1024 is 2,097,152 bytes. Larger uploads are rejected before the extension
            // check or any disk write.
            if (upPhoto.ContentLength > 2 * 1024 * 1024)
                throw (new Exception("文件不能大于2M"));
            string fileExtension = Path.GetExtension(upPhoto.FileName);


            //必须为图片
            if (fileExtension.ToLower() != ".jpg" && fileExtension.ToLower() != ".gif" && fileExtension.ToLower() != ".png" && fileExtension.ToLower() != ".bmp")
                throw new Exception("不是有效的图片文件");
            //获取一个随机数
            Random ran = new Random();

            // Next(1000, 9999) yields 1000 through 9998, so the suffix always has four digits.
            int itemRand = ran.Next(1000, 9999);

            string logFileName = DateTime.Now.Ticks.ToString() + itemRand.ToString();


            //获取图片保存路径
            string itemLocationPage = AppDomain.CurrentDomain.BaseDirectory + "\\upimages\\" + path;
            // Validation runs before CreateDirectory, so a rejected path never creates a folder.
            CheckUploadDirectory(itemLocationPage);
            if (!Directory.Exists(itemLocationPage))
                Directory.CreateDirectory(itemLocationPage);

            // The extension comes from the last dot of the client file name, in its original case.
            // The same suffix is reused for the thumbnails and for the returned name.
            string LocationAllPage = itemLocationPage + "\\" + logFileName + upPhoto.FileName.Substring(upPhoto.FileName.LastIndexOf("."));

            //保存原始图片
            upPhoto.SaveAs(LocationAllPage);

            // The prefixes match those added by HandyProcess.ProcessProductImage. Each copy fits
            // its box (48×48, 120×90, 240×180) with the aspect ratio kept.
            if (path.ToLower() == "product") {
                //产品图,大中小三种图
                string smLocationAllPage = itemLocationPage + "\\small_" + logFileName + upPhoto.FileName.Substring(upPhoto.FileName.LastIndexOf("."));
                string beLocationAllPage = itemLocationPage + "\\between_" + logFileName + upPhoto.FileName.Substring(upPhoto.FileName.LastIndexOf("."));
                string mdLocationAllPage = itemLocationPage + "\\middle_" + logFileName + upPhoto.FileName.Substring(upPhoto.FileName.LastIndexOf("."));
                //保存小图
                CompressImage(LocationAllPage, smLocationAllPage, 48, 48);
                //保存中图
                CompressImage(LocationAllPage, beLocationAllPage, 120, 90);
                //保存大图
                CompressImage(LocationAllPage, mdLocationAllPage, 240, 180);
            }


            // Returns only the generated file name, without the folder, so callers must keep track
            // of the path they passed.
            return logFileName + upPhoto.FileName.Substring(upPhoto.FileName.LastIndexOf("."));
        }
        public static string SaveImage(string url, string path) {
            // The extension is the text after the URL's last dot, lowercased. Only .jpg and .gif
            // pass.
            string fileExtension = url.Substring(url.LastIndexOf(".")).ToLower();

            //必须为图片
            if (fileExtension != ".jpg" && fileExtension != ".gif")
                throw new Exception("不是有效的图片文件");
            //只允许网络图片地址
            Uri imageUri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out imageUri) || (imageUri.Scheme != Uri.UriSchemeHttp && imageUri.Scheme != Uri.UriSchemeHttps))
                throw new Exception("不是有效的图片地址");
            //获取图片保存路径
            string itemPageBasePath = "\\upimages\\" + path;
            string itemLocationPage = AppDomain.CurrentDomain.BaseDirectory + itemPageBasePath;
            CheckUploadDirectory(itemLocationPage);
            if (!Directory.Exists(itemLocationPage))
                Directory.CreateDirectory(itemLocationPage);
            //获取一个随机数
            Random ran = new Random();
            int itemRand = ran.Next(1000, 9999);
            //服务器上所在路径
            string LocationAllPage = itemLocationPage + "\\" + itemRand.ToString() + fileExtension;
            using (WebClient wc = new WebClient())
                wc.DownloadFile(imageUri, LocationAllPage);
            //判断图片是否超过指定大小，如果超过则压缩。
            Image itemImage = Image.FromFile(LocationAllPage.Replace('\\', '/'));

            string fileName = DateTime.Now.Ticks.ToString() + itemRand.ToString() + fileExtension;

            string savePath = itemLocationPage + "\\" + fileName;

            try {
                // Images at least 1024 wide, or more than 768 high, are scaled to fit 1024×768.
                // Smaller ones are saved again without resizing.
                if (itemImage.Width >= 1024 || itemImage.Height > 768)
                    CompressImage(LocationAllPage, savePath, 1024, 768);
                else
                    itemImage.Save(savePath.Replace('\\', '/'));
            } finally {
                // Image.FromFile keeps the file locked until disposal, so Dispose must come before
                // File.Delete. The finally block removes the temporary download even when saving
                // throws.
                itemImage.Dispose();
                File.Delete(LocationAllPage);
            }

            // Unlike the upload overload, this returns a path from the site root that includes the
            // upimages folder.
            return itemPageBasePath + "/" + fileName;
        }
        /// <summary>
        /// 压缩图片
        /// </summary>
        /// <param name="source">原图片来源</param>
        /// <param name="destination">保存压缩后的图片路径</param>
        /// <param name="width">图片宽度</param>
        /// <param name="height">图片高度</param>
        public static void CompressImage(string source, string destination, int width, int height) {
            using (Image img = Image.FromFile(source.Replace('\\', '/'))) {
                int dwidth = 0;
                int dheight = 0;
                // Scales by whichever side overflows its box more. For 2000×1000 into 240×180,
                // 8.33 > 5.56, so the result is 240 wide and 1000*240/2000 = 120 high. Smaller
                // images are enlarged the same way: 100×50 also becomes 240×120.
                if ((double)img.Width / width > (double)img.Height / height) {
                    dwidth = width;
                    dheight = img.Height * width / img.Width;

                } else {
                    dwidth = height * img.Width / img.Height;
                    dheight = height;
                }

                using (Image myBitmap = new Bitmap(dwidth, dheight))
                using (Graphics myGraphic = Graphics.FromImage(myBitmap)) {

                    myGraphic.CompositingQuality = CompositingQuality.HighQuality;
                    myGraphic.SmoothingMode = SmoothingMode.HighQuality;
                    myGraphic.InterpolationMode = InterpolationMode.HighQualityBicubic;

                    // The DrawImage call covers the whole bitmap, so this fill shows only through
                    // transparent areas of the source.
                    myGraphic.Clear(Color.Blue);

                    myGraphic.DrawImage(img,
                        new Rectangle(0, 0, myBitmap.Width, myBitmap.Height),
                        new Rectangle(0, 0, img.Width, img.Height),
                         GraphicsUnit.Pixel);

                    ImageFormat format = ImageFormat.Jpeg;

                    // The output format follows the source file's extension, not the
                    // destination's. Unknown extensions keep the JPEG default.
                    string fileType = source.Substring(source.LastIndexOf(".") + 1).ToLower();
                    switch (fileType) {

                        case "jpg": format = ImageFormat.Jpeg; break;
                        case "gif": format = ImageFormat.Gif; break;
                        case "png": format = ImageFormat.Png; break;
                        case "bmp": format = ImageFormat.Bmp; break;
                    }
                    myBitmap.Save(destination.Replace('\\', '/'), format);
                }
            }
        }
        private static void CheckUploadDirectory(string directory) {
            // GetFullPath resolves ".." segments, so a path such as "..\\bin" is compared by where
            // it really points.
            string root = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "\\upimages").TrimEnd('\\');
            string full = Path.GetFullPath(directory).TrimEnd('\\');
            // Requiring the separator after root stops a sibling folder such as "upimagesX" from
            // passing the prefix test. The comparison ignores case.
            if (!string.Equals(full, root, StringComparison.OrdinalIgnoreCase) && !full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                throw new Exception("无效的保存目录");
        }
    }
}
