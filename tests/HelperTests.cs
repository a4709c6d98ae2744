/*
 * Unit tests pin the exact output of the site's static helpers: text, date, number, HTML, SQL
 * quoting, page bars, score and price formatters, and the link strings of product and BBS class
 * trees. Most tests pass inline data to one helper and compare strings exactly, so any change in
 * spacing, markup or rounding breaks them. The page-bar tests share three local helpers: Bar picks
 * one of four builders by index, Link gives the href that builder should emit for a page, and
 * Shape reduces a bar's HTML to a short text form. Topic builds a one-row DataTable so the BBS
 * helpers get a DataRow without a database.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Telnera.Com.Common;
using Telnera.Com.Entity;
using Telnera.Promotion.Entity;
using Telnera.Promotion.Web;
using Xunit;

namespace Telnera.Tests
{
    public class HelperTests
    {
        [Theory]
        [InlineData("内蒙古自治区", "内蒙古")]
        [InlineData("黑龙江省", "黑龙江")]
        [InlineData("广东省", "广东")]
        public void ProvinceName(string s, string want)
        {
            // The cases rule out a fixed-length cut: 自治区 loses three characters and 省 loses one,
            // whether the name before it has two or three.
            Assert.Equal(want, AddressProcess.GetProvinceName(s));
        }

        [Fact]
        public void DateFormats()
        {
            // Month, day, hour, minute and second are all single digits, so each format shows
            // whether it pads: dates stay unpadded (3-5) while times pad to two digits (07:08:09).
            var d = new DateTime(2008, 3, 5, 7, 8, 9);
            Assert.Equal("3-5", DateTimeProcess.ToMonthAndDay(d));
            Assert.Equal("2008-3-5", DateTimeProcess.ToDayString(d));
            Assert.Equal("2008年3月5日", DateTimeProcess.ToChinaStyleDay(d));
            Assert.Equal("2008-3-5 07:08:09", DateTimeProcess.ToTimeString(d));
            // ToTimeString2 differs from ToTimeString only in the two-digit year, 08.
            Assert.Equal("08-3-5 07:08:09", DateTimeProcess.ToTimeString2(d));
            Assert.Equal("07:08", DateTimeProcess.ToHourAndMinuteString(d));
            // no null check here: null is DateTime.MinValue
            Assert.Equal("1-1", DateTimeProcess.ToMonthAndDay(null));
            // Unlike ToMonthAndDay above, every other formatter turns both null and DBNull.Value
            // into an empty string.
            foreach (object o in new object[] { null, DBNull.Value })
            {
                Assert.Equal("", DateTimeProcess.ToDayString(o));
                Assert.Equal("", DateTimeProcess.ToChinaStyleDay(o));
                Assert.Equal("", DateTimeProcess.ToTimeString(o));
                Assert.Equal("", DateTimeProcess.ToTimeString2(o));
                Assert.Equal("", DateTimeProcess.ToHourAndMinuteString(o));
            }
        }

        [Theory]
        [InlineData(2.7, 2)]
        [InlineData(-1.5, -2)]
        [InlineData(-2.5, -3)]
        public void DecimalFloor(double d, int want)
        {
            // The results follow floor, not truncation toward zero: 2.7 gives 2, but -1.5 gives -2
            // and -2.5 gives -3.
            Assert.Equal(want, DecimalProcess.UnderLargeInt((decimal)d));
        }

        [Theory]
        [InlineData(7, 3, 3)]
        [InlineData(6, 3, 2)]
        [InlineData(-7, 2, -3)]
        public void DivCeiling(int a, int b, int want)
        {
            // Ceiling of a / b: 7/3 = 2.33 gives 3, 6/3 divides exactly and stays 2, and -7/2 =
            // -3.5 rounds up to -3.
            Assert.Equal(want, IntProcess.GetDivCeiling(a, b));
        }

        [Fact]
        public void DivCeilingByZeroThrows()
        {
            // A zero divisor surfaces the runtime's DivideByZeroException instead of a default
            // result.
            Assert.Throws<DivideByZeroException>(() => IntProcess.GetDivCeiling(1, 0));
        }

        [Fact]
        public void HtmlForOutput()
        {
            // Worked mapping: < and > become entities, both the space and the tab become &nbsp;,
            // quotes become &#39; and &quot;, and \r\n becomes \r followed by <br />, so the
            // carriage return is kept.
            Assert.Equal("&lt;a&gt;&nbsp;&#39;b&#39;&nbsp;&quot;c&quot;\r<br />d",
                HtmlProcess.GetHtml("<a> 'b'\t\"c\"\r\nd"));
            // Null input yields an empty string rather than an exception.
            Assert.Equal("", HtmlProcess.GetHtml(null));
        }

        [Fact]
        public void CutScriptRemovesEachBlock()
        {
            // Tags match case-insensitively (<SCRIPT>, </Script>), a body may span a newline, and
            // each block is removed on its own, so the text between two blocks (b-) survives.
            Assert.Equal("a-b-c", HtmlProcess.CutScript("a-<SCRIPT>x\n</script>b-<script>y</Script>c"));
        }

        [Fact]
        public void SqlQuotesDoubled()
        {
            // Each single quote is doubled, the usual SQL literal escape; null becomes an empty
            // string.
            Assert.Equal("it''s ''x''", SqlProcess.ProcessString("it's 'x'"));
            Assert.Equal("", SqlProcess.ProcessString(null));
        }

        [Theory]
        [InlineData(" Ab12 ", true)]
        [InlineData("", true)]
        [InlineData("a_b", false)]
        public void CharacterAndNumber(string s, bool want)
        {
            // Surrounding spaces are tolerated, an empty string passes, and an underscore fails
            // the check.
            Assert.Equal(want, StringProcess2.IsCharacterAndNumber(s));
        }

        [Fact]
        public void LimitStr()
        {
            // Longer text keeps limit minus two characters plus two dots (abcdef with 4 gives
            // ab..); text exactly at the limit comes back whole; a limit of 1 on longer text
            // throws.
            Assert.Equal("ab..", StringProcess2.LimitStr("abcdef", 4));
            Assert.Equal("abcd", StringProcess2.LimitStr("abcd", 4));
            Assert.Throws<ArgumentOutOfRangeException>(() => StringProcess2.LimitStr("abc", 1));
        }

        // The four page bars: 0 BBSPageProcess, 1 NewPageProcess, 2 NewPageProcess2, 3 NewPageProcess3.
        static string Bar(int m, int cur, int all)
        {
            // Builder 0 gets a query-string URL, so its links append &currentPage=; builders 2 and
            // 3 get a [page] placeholder that Link expects to be replaced by the page number.
            switch (m)
            {
                case 0: return PageProcess.BBSPageProcess("/l?x=a", cur, all);
                case 1: return PageProcess.NewPageProcess("/l", cur, all);
                case 2: return PageProcess.NewPageProcess2("/l/[page].htm", cur, all);
                default: return PageProcess.NewPageProcess3("/l/[page].htm", cur, all);
            }
        }

        static string Link(int m, int n)
        {
            // Expected href for page n: a query parameter for builder 0, a path segment for
            // builder 1, and [page] replaced by n for builders 2 and 3.
            return m == 0 ? "/l?x=a&currentPage=" + n : m == 1 ? "/l/" + n : "/l/" + n + ".htm";
        }

        /// <summary>Pages shown ([current], … for the gap), then previous (&lt;N) and next (&gt;N).</summary>
        static string Shape(string html)
        {
            // Only the text before the first 页 is scanned for numbers, so the previous/next links
            // and jump list after it are not counted; a bar without 页 would make Substring throw.
            string bar = html.Substring(0, html.IndexOf("页"));
            // A number in a font tag preceded by C83D65 is the current page and is bracketed; a
            // bare " … " becomes … for a skipped range, giving for example 1 2 [3] 4 5 … 10.
            var nums = Regex.Matches(bar, @"(C83D65)?'>(\d+)</font>| … ", RegexOptions.IgnoreCase).Cast<Match>()
                .Select(x => x.Value == " … " ? "…" : x.Groups[1].Success ? "[" + x.Groups[2] + "]" : x.Groups[2].Value);
            // Previous and next links are found anywhere in the HTML by their label; the href must
            // hold exactly one digit run, taken as the target page, so /l/4.htm gives >4.
            var nav = Regex.Matches(html, @"href='\D*(\d+)\D*'><font color='#565656'> ?(上一页|下一页)").Cast<Match>()
                .Select(x => (x.Groups[2].Value == "上一页" ? " <" : " >") + x.Groups[1]);
            // Page tokens, then " |", then " <n" and " >n" in document order; with a single page
            // the tail is empty, giving "[1] |".
            return string.Join(" ", nums) + " |" + string.Concat(nav);
        }

        [Fact]
        public void PageBarNoPages()
        {
            // With zero pages every builder returns an empty string, not an empty bar.
            for (int m = 0; m < 4; m++)
                Assert.Equal("", Bar(m, 1, 0));
        }

        /// <summary>
        /// The cases pin the window: up to five pages centred on the current one (4 of 30 shows
        /// 2–6), shifted to stay inside 1..all (3 of 10 shows 1–5, 9 of 10 shows 6–10), then " … "
        /// and the last page only when pages are skipped (6 of 9 shows 4–9 with no gap). Page 1 has
        /// no previous link and the last page no next link.
        /// </summary>
        [Theory]
        [InlineData(1, 1, "[1] |")]
        [InlineData(1, 3, "[1] 2 3 | >2")]
        [InlineData(2, 3, "1 [2] 3 | <1 >3")]
        [InlineData(3, 3, "1 2 [3] | <2")]
        [InlineData(0, 3, "[1] 2 3 | >2")]
        [InlineData(1, 6, "[1] 2 3 4 5 6 | >2")]
        [InlineData(3, 10, "1 2 [3] 4 5 … 10 | <2 >4")]
        [InlineData(4, 30, "2 3 [4] 5 6 … 30 | <3 >5")]
        [InlineData(6, 9, "4 5 [6] 7 8 9 | <5 >7")]
        [InlineData(9, 10, "6 7 8 [9] 10 | <8 >10")]
        [InlineData(10, 10, "6 7 8 9 [10] | <9")]
        public void PageBarWindow(int cur, int all, string want)
        {
            // A current page of 0 is not given to builder 0; the other builders must treat it as
            // page 1.
            for (int m = cur < 1 ? 1 : 0; m < 4; m++)
            {
                string html = Bar(m, cur, all);
                Assert.Equal(want, Shape(html));
                // Every opened <a must be closed.
                Assert.Equal(Regex.Matches(html, "<a ").Count, Regex.Matches(html, "</a>").Count);
                // A bar of several pages must link to the last page, or to page all - 1 when the
                // current page is the last.
                if (all > 1)
                    Assert.Contains("href='" + Link(m, all == cur ? all - 1 : all) + "'", html);
                // the jump list (not in NewPageProcess) holds every page, the current one selected
                int options = Regex.Matches(html, "<option").Count;
                // Builders 0, 2 and 3 add a jump list only for more than five pages, one option
                // per page.
                Assert.Equal(all > 5 && m != 1 ? all : 0, options);
                if (options > 0)
                    Assert.Contains("<option value='" + Link(m, Math.Max(cur, 1)) + "' selected>", html);
            }
        }

        [Theory]
        [InlineData(null, "")]
        [InlineData(0, "")]
        [InlineData(3, "3")]
        public void CommentReplyNum(object o, string want)
        {
            // Null and zero both give empty text; 3 is printed as 3.
            Assert.Equal(want, HandyProcess.ProcessCommentReplyNum(o));
        }

        [Theory]
        [InlineData("3.14159", "3.14")]
        [InlineData("3.1", "3.1")]
        [InlineData("12", "12")]
        [InlineData(null, "")]
        public void DoubleTwoDecimals(string s, string want)
        {
            // At most two decimals are kept (3.14159 gives 3.14) with no padding (3.1 and 12 stay
            // as they are); null gives empty text.
            Assert.Equal(want, HandyProcess.ProcessDouble(s));
        }

        [Theory]
        [InlineData(20, "很差")]
        [InlineData(40, "差")]
        [InlineData(60, "一般")]
        [InlineData(80, "好")]
        [InlineData(100, "很好")]
        [InlineData(50, "一般")]
        [InlineData(null, "一般")]
        public void Score(object o, string want)
        {
            // Scores map to labels at 20, 40, 60, 80 and 100; 50 and null both get the label of
            // 60.
            Assert.Equal(want, HandyProcess.ProcessScore(o));
        }

        [Theory]
        [InlineData(null, 60, "checked")]
        [InlineData(null, 80, "")]
        [InlineData(80, 80, "checked")]
        [InlineData(40, 80, "")]
        public void ScoreSelected(object o, int score, string want)
        {
            // With no saved score 60 is pre-checked; otherwise only the score equal to the saved
            // one is checked.
            Assert.Equal(want, HandyProcess.ProcessScoreSelected(o, score));
        }

        [Fact]
        public void UserHead()
        {
            // Null or whitespace picks the default image; otherwise the value becomes the file
            // name with a .gif extension.
            Assert.Equal("/images/img/default.jpg", HandyProcess.ProcessUserHead(null));
            Assert.Equal("/images/img/default.jpg", HandyProcess.ProcessUserHead(" "));
            Assert.Equal("/images/img/3.gif", HandyProcess.ProcessUserHead(3));
        }

        [Fact]
        public void GeneratedPasswordIsEightPieces()
        {
            string p = HandyProcess.GeneratePassword();
            // Eight tokens from the fixed list in the pattern; tokens such as 23 or bc are two
            // characters long, so the password is 8 to 16 characters.
            Assert.Matches("^(a|b|c|d|1|2|23|bc|dd|9|8|7|r|df|y|u|m|n|v){8}$", p);
        }

        [Theory]
        [InlineData("", "small", "/images/product/small_default.jpg")]
        [InlineData("", "x", "/images/product/default.jpg")]
        [InlineData("a.jpg", "Middle", "/upimages/product/2345/2/middle_a.jpg")]
        [InlineData("a.jpg", "between", "/upimages/product/2345/2/between_a.jpg")]
        [InlineData("a.jpg", "", "/upimages/product/2345/2/a.jpg")]
        public void ProductImage(string path, string type, string want)
        {
            // Product 12345 maps to folder 2345/2. The type is lowercased into a prefix ("Middle"
            // gives middle_), an empty type gives the bare file name, and an empty path falls back
            // to default.jpg, with small_ only for the small type.
            Assert.Equal(want, HandyProcess.ProcessProductImage(12345, path, type));
        }

        [Theory]
        [InlineData(10, 20, "10--20")]
        [InlineData(20, 20, "20")]
        [InlineData(0, 30, "30")]
        [InlineData(10, 0, "尚未知")]
        [InlineData(null, null, "尚未知")]
        public void Money(object min, object max, string want)
        {
            // Equal ends collapse to one number, a zero minimum shows only the maximum, and a zero
            // maximum or two nulls give the unknown label.
            Assert.Equal(want, HandyProcess.ProcessMoney(min, max));
        }

        [Theory]
        [InlineData(null, "")]
        [InlineData("", "")]
        [InlineData(0, "")]
        [InlineData(15, "价格:￥15")]
        public void CommentMoney(object o, string want)
        {
            // Null, empty and zero give nothing; a positive price gets the label and the ￥ sign.
            Assert.Equal(want, HandyProcess.ProcessCommentMoney(o));
        }

        static DataRow Topic(object poster, int clicks, int hoursAgo, int replies, object image)
        {
            // Columns are added without a type, so they hold strings.
            var t = new DataTable();
            foreach (var c in new[] { "poster", "userName", "insertTime", "clickNum", "replyNum", "imagePath" })
                t.Columns.Add(c);
            // insertTime is set relative to now, so hoursAgo drives the age used by IsStrongTopic.
            return t.Rows.Add(poster, "u1", DateTime.Now.AddHours(-hoursAgo), clicks, replies, image);
        }

        [Fact]
        public void PosterName()
        {
            // The poster column wins when it has text; empty or DBNull falls back to userName.
            Assert.Equal("p1", BBSHandyProcess.GetPosterName(Topic("p1", 0, 0, 0, null)));
            Assert.Equal("u1", BBSHandyProcess.GetPosterName(Topic("", 0, 0, 0, null)));
            Assert.Equal("u1", BBSHandyProcess.GetPosterName(Topic(DBNull.Value, 0, 0, 0, null)));
        }

        [Theory]
        [InlineData(150, 1, 0, "", true)]
        [InlineData(150, 3, 5, "", false)]
        [InlineData(100, 1, 0, "", false)]
        [InlineData(0, 48, 9, "", true)]
        [InlineData(0, 48, 0, "a.jpg", true)]
        public void StrongTopic(int clicks, int hoursAgo, int replies, string image, bool want)
        {
            // From the cases: 150 clicks within an hour qualifies, the same at three hours with 5
            // replies does not, 100 clicks is not enough, and a 48-hour-old topic still qualifies
            // with 9 replies or with an image.
            Assert.Equal(want, BBSHandyProcess.IsStrongTopic(Topic("", clicks, hoursAgo, replies, image)));
        }

        [Fact]
        public void Summary()
        {
            // Tags are left out when measuring length but <br> stays; a stray < is encoded, the
            // URL's & becomes &amp;, and the cut text ends with ... and a link to the full text.
            Assert.Equal("a<br>&lt;...(<a href=\"/t?a=1&amp;b=2\">全文</a>)",
                ContentShow.Summary("a<br><<bcdefghijk", 7, "/t?a=1&b=2"));
            // <P> is turned into two <br> tags.
            Assert.Equal("a<br><br>b...(<a href=\"u\">全文</a>)", ContentShow.Summary("a<P>bcdefghij", 9, "u"));
            // text short enough once the tags are gone: the original comes back
            Assert.Equal("<b>abc</b>", ContentShow.Summary("<b>abc</b>", 5, "u"));
            // Text exactly at the limit is not cut.
            Assert.Equal("abc", ContentShow.Summary("abc", 3, "u"));
        }

        [Fact]
        public void RewriteUrls()
        {
            // Topic and product URLs are query strings fixed to page 1, class and tag URLs are
            // .htm paths; a null id throws NullReferenceException instead of returning text.
            Assert.Equal("/topic.aspx?topicID=7&currentpage=1", RewriteProcess.ProcessTopicUrl(7));
            Assert.Equal("/tc/7/1.htm", RewriteProcess.ProcessTopicClassUrl(7));
            Assert.Equal("/tt/7/1.htm", RewriteProcess.ProcessTopicTagUrl(7));
            Assert.Equal("/product.aspx?pid=7&currentpage=1", RewriteProcess.ProcessProductUrl(7));
            Assert.Throws<NullReferenceException>(() => RewriteProcess.ProcessTopicUrl(null));
        }

        [Theory]
        [InlineData(12345, "2345", "2")]
        [InlineData(25012345, "2345", "2")]
        public void ProductImgPath(int id, string first, string second)
        {
            // Ids 12345 and 25012345 give the same folders, so only low digits decide the path;
            // Generate joins the two parts with a backslash, Generate2 with a slash.
            Assert.Equal(first + "\\" + second, GenerateProductImgPath.Generate(id));
            Assert.Equal(first + "/" + second, GenerateProductImgPath.Generate2(id));
        }

        [Fact]
        public void ProductClassLinks()
        {
            // Three levels linked through Parent; every link string below is built from the root
            // down.
            var a = new ProductClass { Name = "A", Level = 1, ID = new Numeric(5) };
            var b = new ProductClass { Name = "B", Level = 2, ID = new Numeric(12), Parent = a };
            var c = new ProductClass { Name = "C", Level = 3, ID = new Numeric(20), Parent = b };
            string la = "<a href='/commentList.aspx?level=1&classID=5'>A</a>&nbsp;>&nbsp;";
            string lb = "<a href='/commentList.aspx?level=2&classID=12'>B</a>&nbsp;>&nbsp;";
            // GetLinkString links each ancestor and leaves the class itself as plain text, so a
            // root is just its name; GetAllLinkString links the last class too, and passing a
            // brand id switches to commentList2 with brandID and currentpage=1.
            Assert.Equal("A", a.GetLinkString());
            Assert.Equal(la + lb + "C", c.GetLinkString());
            Assert.Equal(la + lb + "<a href='/commentList.aspx?level=3&classID=20'>C</a>", c.GetAllLinkString());
            Assert.Equal("<a href='/commentList2.aspx?level=1&classID=5&brandID=3&currentpage=1'>A</a>&nbsp;>&nbsp;"
                + "<a href='/commentList2.aspx?level=2&classID=12&brandID=3&currentpage=1'>B</a>&nbsp;>&nbsp;C", c.GetLinkString(3));
            // GetIDString and ToString walk the same chain root first.
            Assert.Equal("5,12,20", c.GetIDString());
            Assert.Equal("A&nbsp;>&nbsp;B&nbsp;>&nbsp;C", c.ToString());
        }

        [Fact]
        public void BBSClassLinks()
        {
            // The same tree built from BBSClass gives the same texts except for the hrefs, which
            // use short paths: level, c, class id, and for the brand form b and p1.
            var a = new BBSClass { Name = "A", Level = 1, ID = new Numeric(5) };
            var b = new BBSClass { Name = "B", Level = 2, ID = new Numeric(12), Parent = a };
            var c = new BBSClass { Name = "C", Level = 3, ID = new Numeric(20), Parent = b };
            string la = "<a href='/commentList/1c5'>A</a>&nbsp;>&nbsp;";
            string lb = "<a href='/commentList/2c12'>B</a>&nbsp;>&nbsp;";
            Assert.Equal("A", a.GetLinkString());
            Assert.Equal(la + lb + "C", c.GetLinkString());
            Assert.Equal(la + lb + "<a href='/commentList/3c20'>C</a>", c.GetAllLinkString());
            Assert.Equal("<a href='/commentList2/1c5b3p1'>A</a>&nbsp;>&nbsp;<a href='/commentList2/2c12b3p1'>B</a>&nbsp;>&nbsp;C",
                c.GetLinkString(3));
            Assert.Equal("5,12,20", c.GetIDString());
            Assert.Equal("A&nbsp;>&nbsp;B&nbsp;>&nbsp;C", c.ToString());
        }
    }
}
