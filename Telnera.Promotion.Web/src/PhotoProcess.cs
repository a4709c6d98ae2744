/*
 * Stamps the Domain app setting as semi-transparent white text in the bottom-right corner of an
 * image file, then saves the result over the same path in the file's own format.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Telnera.Promotion.Common
{
	/// <summary>
	/// 图片处理
	/// </summary>
	public class PhotoProcess
	{
		/// <summary>
		/// 在保存的图片右下角加上网站水印
		/// </summary>
		public static void AddPrint(string path)
		{
			path = path.Replace('\\', '/');
			Image image;
			ImageFormat format;
			// The image is decoded from bytes in memory and copied into a new Bitmap, so the file
			// is not held open and can be overwritten at the end; RawFormat comes from the source
			// because the copy would not keep it.
			using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(path)))
			using (Image source = Image.FromStream(ms))
			{
				image = new Bitmap(source);
				format = source.RawFormat;
			}
			using (image)
			using (Graphics g = Graphics.FromImage(image))
			using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(8, image.Height / 20), GraphicsUnit.Pixel))
			using (Brush brush = new SolidBrush(Color.FromArgb(160, Color.White)))
			{
				string mark = System.Configuration.ConfigurationSettings.AppSettings["Domain"];
				SizeF size = g.MeasureString(mark, font);
				g.DrawString(mark, font, brush, image.Width - size.Width - 2, image.Height - size.Height - 2);
				image.Save(path, format);
			}
		}
	}
}
