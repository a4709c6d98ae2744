using System;
using System.IO;
using Telnera.Com.Net;
using Xunit;

namespace Telnera.Tests
{
    /// <summary>
    /// J29: HttpUtil (page text and file download, on the running site); Log is checked through the site (SiteTests J1).
    /// </summary>
    public class HttpUtilTests
    {
        [Fact]
        public void HttpUtilReadsPagesAndDownloadsFiles()
        {
            Assert.Contains("reg3.aspx", HttpUtil.GetHttp(Site.Url + "/reg1.aspx"));
            string file = Path.Combine(Path.GetTempPath(), Db.Unique("page") + ".html");
            Assert.True(HttpUtil.GetHttp(Site.Url + "/loginform.aspx", file));
            Assert.Contains("login.aspx", File.ReadAllText(file));
            // failures give "" and false, not an exception
            Assert.Equal("", HttpUtil.GetHttp("http://127.0.0.1:1/none.aspx"));
            Assert.False(HttpUtil.GetHttp("http://127.0.0.1:1/none.aspx", file + ".2"));
        }
    }
}
