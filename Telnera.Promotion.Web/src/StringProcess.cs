/*
 * Hashes text with MD5 into lowercase hex, checks email format and non-word characters, and
 * escapes HTML by delegating to HtmlProcess.GetHtml.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Telnera.Com.Common;

namespace Telnera.Promotion.Common
{
	/// <summary>
	/// 字符串处理
	/// </summary>
	public class StringProcess
	{
		/// <summary>
		/// 密码的MD5值(32位小写十六进制)
		/// </summary>
		public static string MD5(string str)
		{
			using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
			{
				// Null hashes the same as an empty string, and text is encoded as UTF-8 before
				// hashing.
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str == null ? "" : str));
				StringBuilder sb = new StringBuilder();
				foreach (byte b in hash)
					sb.Append(b.ToString("x2"));
				return sb.ToString();
			}
		}

		static Regex emailReg = new Regex(@"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");

		/// <summary>
		/// 是否为合法的邮件地址
		/// </summary>
		public static bool IsValidEmail(string str)
		{
			return str != null && emailReg.IsMatch(str);
		}

		/// <summary>
		/// 是否含有字母、数字、下划线以外的字符
		/// </summary>
		public static bool HaveSpecialChar(string str)
		{
			// char.IsLetterOrDigit accepts Unicode letters, so Chinese characters are not counted
			// as special. Null input throws.
			foreach (char c in str)
			{
				if (!char.IsLetterOrDigit(c) && c != '_')
					return true;
			}
			return false;
		}

		/// <summary>
		/// 加工Html用于窗口输出
		/// </summary>
		public static string HtmlEncode(string str)
		{
			return HtmlProcess.GetHtml(str);
		}
	}
}
