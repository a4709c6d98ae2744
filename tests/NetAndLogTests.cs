using System;
using System.Collections;
using System.IO;
using Telnera.Com.Log;
using Telnera.Com.Net;
using Xunit;

namespace Telnera.Tests
{
    /// <summary>
    /// J29: Log (log4net and the middle log) and HttpUtil (page text and file download, on the running site).
    /// </summary>
    public class NetAndLogTests
    {
        class MiddleLog : IMiddleLog
        {
            public ArrayList Lines = new ArrayList();
            public void Debug(object message) { Lines.Add(message); }
            public void Debug(object classPointer, string message) { Lines.Add(message); }
            public void Error(object message) { Lines.Add(message); }
            public void Error(object classPointer, string message) { Lines.Add(message); }
            public void Fatal(object message) { Lines.Add(message); }
            public void Info(object message) { Lines.Add(message); }
            public void Info(object classPointer, string message) { Lines.Add(message); }
            public void Warn(object message) { Lines.Add(message); }
        }

        [Fact]
        public void LogWritesToLog4NetAndTheMiddleLog()
        {
            string dir = Path.Combine(Path.GetTempPath(), Db.Unique("log"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(dir + "/log4net.config", "<log4net><appender name='F' type='log4net.Appender.FileAppender'>"
                + "<file value='" + dir + "/out.log' /><layout type='log4net.Layout.PatternLayout'><conversionPattern value='%level %message%newline' /></layout>"
                + "</appender><root><level value='DEBUG' /><appender-ref ref='F' /></root></log4net>");
            MiddleLog middle = new MiddleLog();
            ConfigParam config = new ConfigParam();
            config.MiddleLog = middle;
            config.Log4NetConfigFilePath = dir + "/log4net.config";
            Log.Initialize(config);
            // only the first Initialize counts
            Log.Initialize(new ConfigParam());
            Log.Info(this, "信息");
            Log.Debug("bytes", new byte[] { 0x0A, 0xFF });
            Assert.Equal(new object[] { "信息", "bytes".PadRight(20) + "  a ff" }, middle.Lines.ToArray());
            string written;
            using (StreamReader reader = new StreamReader(new FileStream(dir + "/out.log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                written = reader.ReadToEnd();
            Assert.Contains("INFO [Telnera.Tests.NetAndLogTests]   信息", written);
            Assert.Contains("DEBUG bytes", written);
        }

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
