/*
 * Checks the site end to end through Site: pages open, forms name the right handler and fields,
 * and one page answers with a redirect. The application recycle is triggered by touching
 * Web.config, after which the tests check that the static page list was saved, the stop was logged
 * and the site starts again. J27 plants a source file and queues it through an admin request. It
 * then waits for the static page to be written, recycles, checks that the saved list maps the url
 * to that page, and checks that deleting the topic removes only the page.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Telnera.Tests
{
    /// <summary>Unloads the site's application (Application_End) and so runs alone, after the parallel tests.</summary>
    [CollectionDefinition("Recycle", DisableParallelization = true)]
    public class RecycleCollection { }

    [Collection("Recycle")]
    public class SiteTests
    {
        static readonly string List = Site.Dir + "/topicStatic/staticlist.txt";

        /// <summary>Touches Web.config and waits until Application_End has saved the static list.</summary>
        static void Recycle()
        {
            DateTime t = DateTime.UtcNow;
            // Changing Web.config's write time makes the application unload, which runs
            // Application_End.
            File.SetLastWriteTimeUtc(Site.Dir + "/Web.config", t);
            // Polls for up to 60 × 500 ms, or 30 s, until the list exists with a write time no
            // more than one second before the touch. On timeout the loop just ends, and the
            // caller's assertions report the failure.
            for (int i = 0; i < 60 && !(File.Exists(List) && File.GetLastWriteTimeUtc(List) >= t.AddSeconds(-1)); i++)
                Thread.Sleep(500);
            Thread.Sleep(3000); // the unload finishes after Application_End; a request meanwhile hangs
        }

        [Fact]
        public void J1_SiteStopsAndStartsAgainOnTheDatabase()
        {
            // Makes sure the application is running, so the recycle has something to stop.
            new Site().Get("/Head.aspx");
            string logFile = Site.Dir + "/../../.run/site.log";
            // Only the text appended after this length is searched, so stop lines from earlier
            // runs can't satisfy the assertion.
            long logged = new FileInfo(logFile).Length;
            // Taken before Recycle, with a second of slack, so a list saved by this recycle passes
            // the check below.
            DateTime t = DateTime.UtcNow.AddSeconds(-1);
            Recycle();
            Assert.True(File.GetLastWriteTimeUtc(List) >= t);     // StaticManager.Stop got through to Save
            // Log, initialised from Logging.Config at start, wrote the managers' stop through log4net
            using (FileStream log = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                log.Seek(logged, SeekOrigin.Begin);
                Assert.Contains("INFO  停止了staticManager线程", new StreamReader(log).ReadToEnd());
            }
            Assert.Equal(200, new Site().Get("/Head.aspx").Status); // Application_Start ran again (topic hash, product2)
        }

        [Fact]
        public void J2_WebForm1RedirectsToThePortal()
        {
            Site.Answer a = new Site().Get("/WebForm1.aspx");
            Assert.Equal(302, a.Status);
            Assert.Equal("http://www.portal.example", a.Location);
        }

        [Fact]
        public void J3_ScreensOpenAndFormsPostToTheirHandler()
        {
            // Each page uses a fresh Site with no cookies. A status of 200 plus a closing tag in
            // the body counts as a rendered page.
            foreach (string p in "Head Redirect product profile bbsbottom bbsclub bbsheadmenu partner/head partner/index admin/userlist".Split(' '))
            {
                Site.Answer a = new Site().Get("/" + p + ".aspx");
                Assert.True(a.Status == 200 && a.Body.Contains("</"), p);
            }
            // In each row, the first entry is the page, the second is the action its form must
            // post to, and the rest are input names it must contain.
            string[][] forms = {
                new[] { "loginform", "login.aspx", "userName", "userpass" },
                new[] { "reg1", "reg3.aspx", "name", "password", "email", "userType" },
                new[] { "sendMsg", "saveMsg.aspx", "msgto", "title", "content" },
                new[] { "addProduct", "addProduct2.aspx", "productName", "factory", "url", "price", "productClass", "brandID", "UpFile", "description" } };
            foreach (string[] f in forms)
            {
                Site.Answer a = new Site().Get("/" + f[0] + ".aspx");
                Assert.True(a.Status == 200 && a.Body.Contains("action=\"" + f[1] + "\""), f[0]);
                for (int i = 2; i < f.Length; i++)
                    Assert.True(a.Body.Contains("name=\"" + f[i] + "\""), f[0] + " " + f[i]);
            }
        }

        [Fact]
        public void J27_QueuedPageIsFetchedWrittenAndServedAfterARestart()
        {
            // Seconds since year 1, taken modulo 100000000, keep t between 2000000000 and
            // 2099999999, below int.MaxValue and unique per run. For example, a count ending in
            // 12345678 gives t = 2012345678, so the page goes under topic8.
            int t = 2000000000 + (int)(DateTime.Now.Ticks / 10000000 % 100000000);
            string source = Site.Dir + "/topic/" + t + "p1", page = Site.Dir + "/topic" + t % 10 + "/" + t + "p1.html";
            Directory.CreateDirectory(Site.Dir + "/topic");
            File.WriteAllText(source, "<html><body>" + new string('x', 300) + "</body></html>");
            new Site().AsAdmin().Get("/deletepost.aspx?topicID=" + t + "&postID=0"); // queues /topic/{t}p1
            // Waits up to 30 s for the background fetch to write the page.
            for (int i = 0; i < 60 && !File.Exists(page); i++)
                Thread.Sleep(500);
            Assert.Equal(File.ReadAllText(source), File.ReadAllText(page));
            Recycle();
            // The saved list holds the source url and the page path, separated by a tab.
            Assert.Contains("/topic/" + t + "p1\t/topic" + t % 10 + "/" + t + "p1.html", File.ReadAllText(List));
            // deletetopic deletes the file GetStaticUrl names: the page read back on start, not the source url
            Assert.Equal(302, new Site().AsAdmin().Get("/deletetopic.aspx?topicID=" + t).Status);
            // The page is gone but the source file remains, so the delete followed the mapping
            // reloaded at start.
            Assert.False(File.Exists(page));
            Assert.True(File.Exists(source));
        }
    }
}
