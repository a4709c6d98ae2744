/*
 * Tests the account, login, password-mail, profile, friend, message and spread-record pages by
 * driving the running site through Site sessions. Each test checks redirects and page text, then
 * checks the rows the pages left, which it reads with Db. Register gives each test fresh users,
 * Col reads one column of a user's row, and LoggedIn probes whether a session is logged in. Tests
 * build their own users and look rows up only by those users, rather than by shared fixtures.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Telnera.Tests
{
    /// <summary>J4-J11: the account and member pages through the running site.</summary>
    public class AccountPageTests
    {
        /// <summary>The Maildir where the mail server keeps what sendPassword.aspx sends.</summary>
        static readonly string MailDir = Environment.GetEnvironmentVariable("MAIL_DIR") ?? Site.Dir + "/../../.run/mail/new";

        /// <summary>A new site session with a newly registered user (password pw) named name.</summary>
        static Site Register(out string name, int userType = 0)
        {
            Site s = new Site();
            name = Db.Unique("u");
            // The password is always pw, and the email is the user name at mail.example, which J7
            // relies on to find the mail.
            s.Post("/reg3.aspx", "name", name, "password", "pw", "email", name + "@mail.example", "userType", userType.ToString());
            return s;
        }

        static string Col(string col, string name)
        {
            // The column text is pasted into the query, so callers can pass an expression such as
            // md5('pw') as J4 does, while the user name is bound as @p0.
            return Convert.ToString(Db.Scalar("select " + col + " from users where userName=@p0", name));
        }

        static bool LoggedIn(Site s)
        {
            // An empty submit to the spread-record page answers 请先登陆 only without a logged-in
            // user, as J11 shows for a fresh session.
            return !s.PostBack("/addspreadRecord.aspx", "TextBox1", "", "Button1", "x").Body.Contains("请先登陆");
        }

        [Fact]
        public void J4_RegisterCreatesTheUserInTheSessionAndRefusesBadInput()
        {
            Site s = new Site();
            string n = Db.Unique("c");
            Site.Answer a = s.Post("/reg3.aspx", "name", n, "password", "pw", "email", n + "@mail.example", "userType", "1");
            // A user type of 1 sends the new user on to the company registration page with the
            // name in the query.
            Assert.Equal("/companyreg.aspx?username=" + n, a.Location);
            Assert.Equal("1", Col("userType", n));
            // MariaDB's md5 of pw must equal the stored userPass, so the password is stored as
            // that digest.
            Assert.Equal(Col("md5('pw')", n), Col("userPass", n));
            Assert.True(LoggedIn(s));
            // Each row holds a name, an email and the message expected in the redirect: an empty
            // email, a malformed one, n's email, n's name, and a name with a hyphen.
            string[][] bad = {
                new[] { Db.Unique("e"), "", "邮件地址不能为空" }, new[] { Db.Unique("e"), "a b@x", "邮件格式不正确" }, new[] { Db.Unique("e"), n + "@mail.example", "邮件地址已经存在" },
                new[] { n, Db.Unique("e") + "@mail.example", "用户名已经存在" }, new[] { "a-b", Db.Unique("e") + "@mail.example", "特殊字符" } };
            foreach (string[] b in bad)
            {
                a = new Site().Post("/reg3.aspx", "name", b[0], "password", "pw", "email", b[1], "userType", "0");
                Assert.StartsWith("/register.aspx?", a.Location);
                // The message travels URL-escaped in the Location header, so it is unescaped
                // before the search.
                Assert.Contains(b[2], Uri.UnescapeDataString(a.Location));
            }
        }

        [Fact]
        public void J5_LoginMakesTheSuperUserAnAdminUntilLogoutAndRefusesAWrongPassword()
        {
            // This page answers 200 to an admin session and redirects anyone else to login.aspx,
            // which makes it a probe of admin rights; the unknown user name is meant to keep the
            // call from matching a real user.
            string nobody = "/deletepostuser.aspx?userName=" + Db.Unique("x");
            Site s = new Site().AsAdmin();
            Assert.Equal(200, s.Get(nobody).Status);               // Session["admin"]
            s.Get("/logout.aspx");
            Assert.Equal("/login.aspx", s.Get(nobody).Location);
            Assert.False(LoggedIn(s));
            string n;
            s = Register(out n);
            s.Get("/logout.aspx");
            // A correct login answers 200 with no redirect.
            Assert.Equal(200, s.Post("/login.aspx", "userName", n, "userpass", "pw").Status);
            Assert.True(LoggedIn(s));
            Assert.Equal("/login.aspx", s.Get(nobody).Location);   // not the super user
            s = new Site();
            Site.Answer a = s.Post("/login.aspx", "userName", n, "userpass", "wrong");
            Assert.Contains("<script>alert('用户名或密码错误，请重新输入！');</script><script>window.location.href='loginForm.aspx';</script>", a.Body);
            Assert.Contains("action=\"login.aspx\"", s.Get("/loginForm.aspx").Body); // answers on this host too
            Assert.False(LoggedIn(s));
        }

        [Fact]
        public void J6_PartnerLoginLetsAPosterInOnly()
        {
            string n;
            Register(out n);
            Site s = new Site();
            // A registered user with no postuser row is refused; once a row with isUse 1 exists,
            // the same post leads to the partner main page.
            Assert.Contains("您不是该系统的用户", s.PostBack("/partner/login.aspx", "userName", n, "userPass", "pw", "Button1", "x").Body);
            Db.Exec("insert into postuser(userName,isUse) values(@p0,1)", n);
            Assert.Equal("/partner/main.aspx", s.PostBack("/partner/login.aspx", "userName", n, "userPass", "pw", "Button1", "x").Location);
            Assert.True(LoggedIn(s));
        }

        [Fact]
        public void J7_SendPasswordMailsANewPasswordThatLogsIn()
        {
            string n;
            Register(out n);
            Site.Answer a = new Site().Get("/sendPassword.aspx?email=" + n + "@mail.example");
            Assert.Equal("/loginForm.aspx", a.Location);            // not itself again: one mail
            // Every file in the Maildir is read and only mails addressed to this user are kept;
            // exactly one must match, so a page that sent twice would fail here.
            string[] mails = Directory.GetFiles(MailDir).Select(f => File.ReadAllText(f, Encoding.UTF8))
                .Where(m => m.Contains("To: <" + n + "@mail.example>")).ToArray();
            Assert.Single(mails);
            // The new password is the run of word characters after 新密码为: in the mail; it must
            // match password2, log in, and leave userPass holding its md5.
            string p = Regex.Match(mails[0], "新密码为:(\\w+)").Groups[1].Value;
            Assert.Equal(p, Col("password2", n));
            Site s = new Site();
            s.Post("/login.aspx", "userName", n, "userpass", p);
            Assert.True(LoggedIn(s));
            Assert.Equal(Db.Scalar("select md5(@p0)", p), Col("userPass", n));
        }

        [Fact]
        public void J8_PersonAndCompanyFinishUpdateTheRow()
        {
            string n;
            Site s = Register(out n);
            string id = Col("id", n);
            Assert.Equal("/memberCenter.aspx", s.Post("/personFinish.aspx", "userName", n, "gender", "0", "userID", id, "year", "1980",
                "province", "11", "city", "1101", "profilePage", "http://me.example", "Image", "3", "aboutMyself", "hi").Location);
            string o;
            // A second user posting n's name and id is refused, and the check below shows n's row
            // kept the first values.
            Assert.Contains("不是有效用户", Register(out o).Post("/personFinish.aspx", "userName", n, "gender", "1", "userID", id, "year", "1990",
                "province", "11", "city", "1101", "profilePage", "", "Image", "1", "aboutMyself", "other").Body);   // not its own row
            // The posted fields land in sex, birthYear, provinceID, cityID, web, head and
            // introduction, in that order.
            Assert.Equal("0|1980|11|1101|http://me.example|3|hi", string.Join("|", "sex birthYear provinceID cityID web head introduction".Split(' ').Select(c => Col(c, n))));
            // No user name is posted here, and the columns are read back for n, the session's
            // user.
            Assert.Equal("/index.aspx", s.Post("/companyFinish.aspx", "companyName", "Co", "contactMan", "Li", "phone", "123",
                "province", "12", "city", "1201", "oicq", "9", "msn", "m", "companySite", "http://co.example").Location);
            Assert.Equal("Co|Li|123|12|9|http://co.example", string.Join("|", "companyName contactMan phone provinceID oicq web".Split(' ').Select(c => Col(c, n))));
        }

        [Fact]
        public void J9_FriendsAndBlacklist()
        {
            string n, f;
            Register(out f);
            Site s = Register(out n);
            // Type 1 adds a friend and type 0 a blacklist entry, and each is refused the second
            // time, leaving two rows whose types join as 0,1.
            string me = Col("id", n), id = Col("id", f), add = "/addFriend.aspx?userID=" + id + "&userName=" + f + "&type=";
            Func<string> rows = () => Convert.ToString(Db.Scalar("select group_concat(type order by type) from friend where userID=@p0 and friendID=@p1", me, id));
            Assert.Contains("已经加到您的好友列表中", s.Get(add + "1").Body);
            Assert.Contains("已经在您的好友列表中", s.Get(add + "1").Body);
            Assert.Contains("已经被放到黑名单中", s.Get(add + "0").Body);
            Assert.Contains("已经在您的黑名单中", s.Get(add + "0").Body);
            Assert.Equal("0,1", rows());
            Assert.Contains("请选择要删除的选项", s.Get("/deleteFriend.aspx?deleteIDS=").Body);
            // Deleting by the friend's id removes both rows, so group_concat gives NULL, which
            // Convert.ToString turns into an empty string.
            Assert.Contains("删除成功", s.Get("/deleteFriend.aspx?deleteIDS=" + id).Body);
            Assert.Equal("", rows());
        }

        [Fact]
        public void J10_MessagesAreSentAndDeletedForOneSide()
        {
            string n, to;
            Site r = Register(out to);
            Site s = Register(out n);
            // ids lists n's sent messages in id order; flags joins toDelete and fromDelete, so 10
            // means only the recipient deleted it.
            Func<string> ids = () => Convert.ToString(Db.Scalar("select group_concat(id order by id) from message where fromUserName=@p0", n));
            Func<string, string> flags = id => Convert.ToString(Db.Scalar("select concat(toDelete,fromDelete) from message where id=@p0", id));
            Assert.Contains("请先登录", new Site().Post("/saveMsg.aspx", "msgto", to, "title", "t0", "content", "c0").Body);
            Assert.Contains("收信人不存在", s.Post("/saveMsg.aspx", "title", "t0", "content", "c0").Body);
            // The recipient name with a trailing space is still accepted.
            Assert.Equal("/sendBox.aspx", s.Post("/saveMsg.aspx", "msgto", to + " ", "title", "t1", "content", "c1").Location);
            s.Post("/saveMsg.aspx", "msgto", to, "title", "t2", "content", "c2");
            string[] m = ids().Split(',');
            // m[0] must be the t1 message sent to the recipient, which confirms ids come back in
            // sending order.
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from message where id=@p0 and toUserName=@p1 and title='t1' and content='c1'", m[0], to)));
            Assert.Contains("/receivebox.aspx", r.Get("/deleteMessage.aspx?messageID=" + m[0] + "&direction=to").Body);
            Assert.Equal("10", flags(m[0]));
            string x;
            Site o = Register(out x);                               // neither its sender nor its recipient
            Assert.Contains("不是有效用户", o.Get("/deleteMessage.aspx?messageID=" + m[1] + "&direction=to").Body);
            // A third user's batch delete gets no refusal check, but the later 01 for m[1] shows
            // it left toDelete unset.
            o.Get("/batchDeleteMessage.aspx?direction=to&deleteIDS=" + m[1]);
            Assert.Contains("不是有效用户", new Site().Get("/batchDeleteMessage.aspx?direction=from&deleteIDS=" + m[1]).Body);
            Assert.Contains("请选择要删除的消息", s.Get("/batchDeleteMessage.aspx?direction=from&deleteIDS=").Body);
            // The sender deletes both messages, so m[0] becomes 11 (both sides) and m[1] becomes
            // 01 (sender only).
            Assert.Contains("/sendbox.aspx", s.Get("/batchDeleteMessage.aspx?direction=from&deleteIDS=" + m[0] + "," + m[1]).Body);
            Assert.Equal("11", flags(m[0]));
            Assert.Equal("01", flags(m[1]));
            Assert.True(LoggedIn(s)); // the session user was refreshed
        }

        [Fact]
        public void J11_SpreadRecordsOnePerUrlOnlyWhenLoggedIn()
        {
            // The two URLs are separated by two spaces, yet they must be stored as two rows in id
            // order, one per URL.
            string n, urls = "http://a.example/1  http://b.example/2";
            Site.Answer a = new Site().PostBack("/addspreadRecord.aspx", "TextBox1", urls, "Button1", "x");
            Assert.Contains("请先登陆", a.Body);
            Site s = Register(out n);
            Assert.Contains("添加成功", s.PostBack("/addspreadRecord.aspx", "TextBox1", urls, "Button1", "x").Body);
            Assert.Equal("http://a.example/1 http://b.example/2", Convert.ToString(Db.Scalar("select group_concat(url order by id separator ' ') from spread_record where userName=@p0", n)));
        }
    }
}
