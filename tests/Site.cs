/*
 * Drives the running site over HTTP as one browser: Get, Post, PostBack and Upload each build a
 * request body and hand it to Send. Send attaches this instance's cookie container, so a login
 * made by one call carries into the next. PostBack, and Upload with postBack set, first fetch the
 * page and put its hidden inputs ahead of the caller's fields. Send returns status, Location and
 * body for any response the server sends, error statuses included.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Telnera.Tests
{
    /// <summary>
    /// One browser on the running site (SITE_URL, default http://127.0.0.1:8080): keeps its cookies (the
    /// session), does not follow redirects. Fields are given as name, value, name, value, ...
    /// </summary>
    public class Site
    {
        /// <summary>
        /// Read once, when the class is first used; changing SITE_URL after that has no effect.
        /// </summary>
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";
        /// <summary>The site root on disk (Telnera.Promotion.Web/src).</summary>
        public static readonly string Dir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "/../../../../Telnera.Promotion.Web/src");
        /// <summary>
        /// Shared by every request this instance makes; a new Site starts with no session.
        /// </summary>
        readonly CookieContainer cookies = new CookieContainer();

        public class Answer
        {
            public int Status;
            /// <summary>
            /// Location is null when the response has no Location header.
            /// </summary>
            public string Location, Body;
        }

        /// <summary>Logs in as the super user "admin" (password "admin"), registering it first if no earlier run did.</summary>
        public Site AsAdmin()
        {
            Post("/reg3.aspx", "name", "admin", "password", "admin", "email", "admin@site.example", "userType", "0");
            // The session cookie from this response stays in cookies, so later calls on the
            // returned instance run as the super user.
            Post("/login.aspx", "userName", "admin", "userpass", "admin");
            return this;
        }

        public Answer Get(string path)
        {
            return Send(path, null, null);
        }

        public Answer Post(string path, params string[] fields)
        {
            StringBuilder sb = new StringBuilder();
            // Fields are read in pairs, so an odd count throws on the missing value, and a null
            // value is sent empty. For example, "a", "1 2", "b", null gives a=1%202&b=.
            for (int i = 0; i < fields.Length; i += 2)
                sb.Append(i == 0 ? "" : "&").Append(Uri.EscapeDataString(fields[i])).Append('=').Append(Uri.EscapeDataString(fields[i + 1] ?? ""));
            return Send(path, Encoding.UTF8.GetBytes(sb.ToString()), "application/x-www-form-urlencoded");
        }

        /// <summary>Posts back to the page: its own hidden fields (__VIEWSTATE ...), then fields (controls and the button).</summary>
        public Answer PostBack(string path, params string[] fields)
        {
            return Post(path, Hidden(path, fields));
        }

        /// <summary>Multipart post with one file; with postBack the page's hidden fields go too.</summary>
        public Answer Upload(string path, bool postBack, string fileField, string fileName, byte[] data, params string[] fields)
        {
            if (postBack)
                fields = Hidden(path, fields);
            // A new random boundary is made for each upload; names and values are written into the
            // parts without escaping.
            string b = "----" + Guid.NewGuid().ToString("N");
            MemoryStream ms = new MemoryStream();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < fields.Length; i += 2)
                sb.Append("--" + b + "\r\nContent-Disposition: form-data; name=\"" + fields[i] + "\"\r\n\r\n" + fields[i + 1] + "\r\n");
            sb.Append("--" + b + "\r\nContent-Disposition: form-data; name=\"" + fileField + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            // The text parts and the file part's header go in head, and the raw bytes are written
            // between head and tail, so binary data is never passed through UTF-8.
            byte[] head = Encoding.UTF8.GetBytes(sb.ToString()), tail = Encoding.UTF8.GetBytes("\r\n--" + b + "--\r\n");
            ms.Write(head, 0, head.Length);
            ms.Write(data, 0, data.Length);
            ms.Write(tail, 0, tail.Length);
            return Send(path, ms.ToArray(), "multipart/form-data; boundary=" + b);
        }

        string[] Hidden(string path, string[] fields)
        {
            List<string> all = new List<string>();
            // This GET uses the same cookies, so the hidden values belong to the session that
            // posts them. Only inputs whose type is written as type="hidden" in double quotes are
            // matched, and a missing name or value gives an empty string.
            foreach (Match m in Regex.Matches(Get(path).Body, "<input[^>]*type=\"hidden\"[^>]*>"))
            {
                all.Add(WebUtility.HtmlDecode(Regex.Match(m.Value, "name=\"([^\"]*)\"").Groups[1].Value));
                all.Add(WebUtility.HtmlDecode(Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value));
            }
            // Caller fields follow the hidden ones, so a name given in both places is sent twice.
            all.AddRange(fields);
            return all.ToArray();
        }

        Answer Send(string path, byte[] body, string contentType)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url + path);
            req.CookieContainer = cookies;
            // Redirects are returned as they are, so a test can check a 302 and its Location.
            req.AllowAutoRedirect = false;
            // 300000 ms is five minutes.
            req.Timeout = 300000;
            if (body != null)
            {
                req.Method = "POST";
                req.ContentType = contentType;
                using (Stream s = req.GetRequestStream())
                    s.Write(body, 0, body.Length);
            }
            HttpWebResponse res;
            // An error status comes back as an Answer built from the exception's response. Only
            // failures with no response at all, such as a refused connection or a timeout, reach
            // the caller.
            try { res = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response != null) { res = (HttpWebResponse)e.Response; }
            using (res)
            using (StreamReader r = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                return new Answer { Status = (int)res.StatusCode, Location = res.Headers["Location"], Body = r.ReadToEnd() };
        }
    }
}
