/*
 * Tests drive the running site through Site requests as an anonymous visitor, a freshly registered
 * member and an admin, then check the database through Db. Most tests send a request first as a
 * member, expecting nothing to change, and then as admin, expecting the change: class save,
 * update, combine and resequence; block resequence and combine; topic update, pin, image and
 * delete; post and post user delete; and event create and delete. The upload test checks saved
 * files on disk instead. Rows are named with Db.Unique, and some are inserted straight through Db
 * so a test doesn't depend on other pages.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Telnera.Tests
{
    /// <summary>Forum, event and upload pages (J21-J26) through the running site.</summary>
    public class ForumPageTests
    {
        /// <summary>
        /// Reads a single value from the database as an int.
        /// </summary>
        static int Int(string sql, params object[] values) { return Convert.ToInt32(Db.Scalar(sql, values)); }

        /// <summary>A fresh ordinary member, registered and so logged in.</summary>
        static Site Member(string n = null)
        {
            // With no name given a new unique one is used; userType 0 registers an ordinary
            // member.
            n = n ?? Db.Unique("fu");
            Site s = new Site();
            s.Post("/reg3.aspx", "name", n, "password", "p", "email", n + "@site.example", "userType", "0");
            return s;
        }

        static int NewClass(Site admin, int parentID, string name)
        {
            // Finds the new class's ID by name, which works because names come from Db.Unique.
            admin.Post("/saveBBSClass.aspx", "parentID", parentID.ToString(), "className", name, "sequence", "1", "memo", "m");
            return Int("select ID from bbssecondclass where ClassName=@p0", name);
        }

        static int NewTopic(string title)
        {
            // Inserts the topic directly with replyNum 2, matching the two posts added next.
            Db.Exec("insert into bbstopic(title,userName,content,replyNum) values(@p0,'someone','c',2)", title);
            int t = Int("select id from bbstopic where title=@p0", title);
            Db.Exec("insert into bbspost(topicID,content) values(@p0,'p1'),(@p1,'p2')", t, t);
            return t;
        }

        [Fact]
        public void J21_ClassesAreSavedUpdatedCombinedAndResequenced()
        {
            Site admin = new Site().AsAdmin();
            string u = Db.Unique("fc");
            // A member posting to the save page is redirected to the login page, and no class is
            // saved.
            Assert.Equal("/login.aspx", new Uri(new Uri(Site.Url), Member().Post("/saveBBSClass.aspx", "parentID", "0", "className", u + "x").Location).AbsolutePath);
            Assert.Equal(0, Int("select count(*) from bbssecondclass where ClassName=@p0", u + "x"));
            // root and other are top-level; child sits under root and grand under child, so grand
            // is at level 3.
            int root = NewClass(admin, 0, u + "r"), child = NewClass(admin, root, u + "c"), grand = NewClass(admin, child, u + "g"), other = NewClass(admin, 0, u + "o");
            Assert.Equal(3, Int("select classLevel from bbssecondclass where ID=@p0", grand));
            // Member updates to name and sequence are ignored: other keeps its name and sequence
            // 1.
            Member().Post("/updateBBSClass.aspx", "id", other.ToString(), "className", u + "o1", "sequence", "4", "memo", "m1");
            Member().Post("/updatebbssecondclasssequence.aspx", "checkID", other.ToString(), "sequence" + other, "4");
            Assert.Equal(1, Int("select Sequence from bbssecondclass where ClassName=@p0", u + "o"));
            admin.Post("/updateBBSClass.aspx", "id", other.ToString(), "className", u + "o2", "sequence", "5", "memo", "m2");
            Assert.Equal(5, Int("select Sequence from bbssecondclass where ClassName=@p0 and Memo='m2'", u + "o2"));

            // Combining a class into itself is refused with the page's message.
            Assert.Contains("不能自己合并到自己", admin.Post("/BBSClassCombine.aspx", "combineFrom", root.ToString(), "combineTo", root.ToString(), "combineType", "changeparent").Body);
            // Merging root into its own descendant grand is refused, and root still has no parent.
            Assert.Contains("子孙分类", admin.Post("/BBSClassCombine.aspx", "combineFrom", root.ToString(), "combineTo", grand.ToString(), "combineType", "merge").Body);
            Assert.Equal(0, Int("select count(*) from bbssecondclass where ParentID is not null and ID=@p0", root));
            // changeparent puts root under other, so grand, the row whose parent is child, moves
            // from level 3 to 4.
            Assert.Contains("合并成功", admin.Post("/BBSClassCombine.aspx", "combineFrom", root.ToString(), "combineTo", other.ToString(), "combineType", "changeparent").Body);
            Assert.Equal(4, Int("select classLevel from bbssecondclass where ParentID=@p0", child));

            int topic = NewTopic(u + "t");
            Db.Exec("update bbstopic set classID=@p0 where id=@p1", child, topic);
            // Two links with classID 0, the second for a topic ID no topic is expected to have,
            // for the refresh page to tidy later.
            Db.Exec("insert into topickeyword(topicID,keywordID,classID) values(@p0,1,0),(@p1,1,0)", topic, topic + 1000000);
            // Merging moves child's topic and its child grand to other and deletes child.
            admin.Post("/BBSClassCombine.aspx", "combineFrom", child.ToString(), "combineTo", other.ToString(), "combineType", "merge");
            Assert.Equal(other, Int("select classID from bbstopic where id=@p0", topic));
            Assert.Equal(other, Int("select ParentID from bbssecondclass where ID=@p0", grand));
            Assert.Equal(0, Int("select count(*) from bbssecondclass where ID=@p0", child));

            // Sequences are read from fields named sequence plus each checked ID: 7 and 3 sum to
            // 10.
            admin.Post("/updatebbssecondclasssequence.aspx", "checkID", root + "," + grand, "sequence" + root, "7", "sequence" + grand, "3");
            Assert.Equal(10, Int("select sum(Sequence) from bbssecondclass where ID in (@p0,@p1)", root, grand));
            // The refresh page sets the link's class to its topic's class, other, and deletes the
            // link that has no topic.
            admin.Get("/refreshtopicclass.aspx");
            Assert.Equal(other, Int("select classID from topickeyword where topicID=@p0", topic));
            Assert.Equal(0, Int("select count(*) from topickeyword where topicID=@p0", topic + 1000000));
        }

        [Fact]
        public void J22_BlocksAreResequencedAndCombined()
        {
            string u = Db.Unique("fb");
            // Block a holds one class, which the combine should move to b.
            Db.Exec("insert into bbsblock(name) values(@p0),(@p1)", u + "a", u + "b");
            int a = Int("select id from bbsblock where name=@p0", u + "a"), b = Int("select id from bbsblock where name=@p0", u + "b");
            Db.Exec("insert into bbssecondclass(ClassName,classType) values(@p0,@p1)", u, a);
            // Member requests to both block pages get a redirect, status 302.
            Assert.Equal(302, Member().Post("/admin/action/blockcombine.aspx", "combineFrom", a.ToString(), "combineTo", b.ToString()).Status);
            Assert.Equal(302, Member().Post("/admin/action/updateblocksequence.aspx", "id", b.ToString(), "sequence", "8").Status);
            Site admin = new Site().AsAdmin();
            admin.Post("/admin/action/updateblocksequence.aspx", "id", b.ToString(), "sequence", "9");
            Assert.Equal(9, Int("select sequence from bbsblock where id=@p0", b));
            // Combining moves the class to b and deletes block a.
            admin.Post("/admin/action/blockcombine.aspx", "combineFrom", a.ToString(), "combineTo", b.ToString());
            Assert.Equal(b, Int("select classType from bbssecondclass where ClassName=@p0", u));
            Assert.Equal(0, Int("select count(*) from bbsblock where id=@p0", a));
        }

        [Fact]
        public void J23_TopicsAreUpdatedPinnedGivenImagesAndDeleted()
        {
            string u = Db.Unique("ft"), n = Db.Unique("fu");
            Site admin = new Site().AsAdmin(), member = Member(n);
            int t = NewTopic(u), c = NewClass(admin, 0, u + "c");
            // The same form fields are posted by the member, by the admin and later by the member
            // as writer.
            string[] update = { "topicID", t.ToString(), "title", u + "2", "childType", c.ToString(), "createType", "1", "keyword", "kw", "HTMLFormat", "body" };
            member.Post("/updateTopic.aspx", update);               // not its writer
            Assert.Equal(0, Int("select count(*) from bbstopic where title=@p0", u + "2"));
            // An admin update redirects to the topic's page under its new class c.
            Assert.Equal("/topic/" + c + "/" + t, admin.Post("/updateTopic.aspx", update).Location);
            Assert.Equal(1, Int("select count(*) from bbstopic where id=@p0 and title=@p1 and classID=@p2 and createType=1 and keyword='kw'", t, u + "2", c));

            // Only the admin's request pins the topic; the member's leaves istop at 0.
            member.Get("/SetTopicTop.aspx?topicID=" + t);
            Assert.Equal(0, Int("select istop from bbstopic where id=@p0", t));
            admin.Get("/SetTopicTop.aspx?topicID=" + t);
            Assert.Equal(1, Int("select istop from bbstopic where id=@p0", t));
            // The member's image path is ignored; the admin's is saved, then cleared to an empty
            // string by the delete page.
            member.Get("/saveTopicImage.aspx?topicID=" + t + "&imagePath=/x.jpg");
            admin.Get("/saveTopicImage.aspx?topicID=" + t + "&imagePath=/upimages/bbs/a.jpg");
            Assert.Equal("/upimages/bbs/a.jpg", Db.Scalar("select imagePath from bbstopic where id=@p0", t));
            admin.Get("/deleteTopicImage.aspx?topicID=" + t);
            Assert.Equal("", Db.Scalar("select imagePath from bbstopic where id=@p0", t));

            // A member who is not the writer gets status 200 from the delete page, but the topic
            // stays even with their own name in the query.
            Assert.Equal(200, member.Get("/deletetopic.aspx?topicID=" + t + "&userName=" + n).Status);
            Assert.Equal(1, Int("select count(*) from bbstopic where id=@p0", t));
            // Making the member the topic's writer lets the same update through.
            Db.Exec("update bbstopic set userName=@p0 where id=@p1", n, t);
            Assert.Equal("/topic/" + c + "/" + t, member.Post("/updateTopic.aspx", update).Location);   // its writer
            // The admin delete redirects to the club page and removes the topic and its posts, so
            // the sum is 0.
            Assert.Equal("/club.aspx", admin.Get("/deletetopic.aspx?topicID=" + t).Location);
            Assert.Equal(0, Int("select count(*) from bbstopic where id=@p0", t) + Int("select count(*) from bbspost where topicID=@p0", t));
        }

        [Fact]
        public void J24_PostsAndPostUsersAreDeleted()
        {
            string u = Db.Unique("fp");
            // p is the topic's first post.
            int t = NewTopic(u), p = Int("select min(id) from bbspost where topicID=@p0", t);
            Site admin = new Site().AsAdmin(), member = Member();
            string del = "/deletepost.aspx?topicID=" + t + "&postID=" + p + "&currentpage=2";
            member.Get(del);
            Assert.Equal(2, Int("select count(*) from bbspost where topicID=@p0", t));
            // The admin delete removes p and lowers replyNum from 2 to 1.
            admin.Get(del);
            Assert.Equal(0, Int("select count(*) from bbspost where id=@p0", p));
            Assert.Equal(1, Int("select replyNum from bbstopic where id=@p0", t));
            // After the delete, two staticobject rows exist with sources for p1 and p2 of the
            // topic.
            Assert.Equal(2, Int("select count(*) from staticobject where source in (@p0,@p1)", "/topic/" + t + "p1", "/topic/" + t + "p2"));

            Db.Exec("insert into postuser(userName,isUse) values(@p0,1)", u);
            // A member gets a redirect and the post user stays; the admin request removes it.
            Assert.Equal(302, member.Get("/deletepostuser.aspx?userName=" + u).Status);
            Assert.Equal(1, Int("select count(*) from postuser where userName=@p0", u));
            admin.Get("/deletepostuser.aspx?userName=" + u);
            Assert.Equal(0, Int("select count(*) from postuser where userName=@p0", u));
        }

        [Fact]
        public void J25_UploadsAreSavedTheBbsOneMarked()
        {
            // A 200 by 150 all-black PNG, so any pixel that is not black after upload was added by
            // the page.
            MemoryStream ms = new MemoryStream();
            using (Bitmap b = new Bitmap(200, 150))
            {
                using (Graphics g = Graphics.FromImage(b))
                    g.Clear(Color.Black);
                b.Save(ms, ImageFormat.Png);
            }
            byte[] png = ms.ToArray();
            // Image1.x and Image1.y are posted as the click on the form's image button.
            string[] click = { "Image1.x", "3", "Image1.y", "4" };

            // The saved path is taken from the response body, and the file is opened from the
            // site's directory.
            string bbs = Regex.Match(new Site().Upload("/bbsuploadimg.aspx", true, "File1", "a.png", png, click).Body, "/upimages/bbs/\\d+\\.png").Value;
            int marked = 0;
            using (Bitmap b = new Bitmap(Site.Dir + bbs))
            {
                for (int x = 0; x < 200; x++)
                    for (int y = 0; y < 150; y++)
                        if (b.GetPixel(x, y).ToArgb() != Color.Black.ToArgb())
                        {
                            Assert.True(x > 50 && y > 100); // the Domain mark, bottom right
                            marked++;
                        }
            }
            // More than 50 changed pixels, all in the bottom-right region, show that a mark was
            // drawn there.
            Assert.True(marked > 50);
            // The same black image re-encoded as GIF, to check that the upload keeps its format.
            MemoryStream gif = new MemoryStream();
            using (Image i = Image.FromStream(new MemoryStream(png)))
                i.Save(gif, ImageFormat.Gif);
            string markedGif = Regex.Match(new Site().Upload("/bbsuploadimg.aspx", true, "File1", "a.gif", gif.ToArray(), click).Body, "/upimages/bbs/\\d+\\.gif").Value;
            using (Image i = Image.FromFile(Site.Dir + markedGif))
                Assert.Equal(ImageFormat.Gif, i.RawFormat); // kept in its own format
            File.Delete(Site.Dir + markedGif);
            // The event upload page returns the path inside an [img] tag and saves the bytes
            // unchanged.
            string act = Regex.Match(new Site().Upload("/actionuploadimg.aspx", true, "File1", "a.png", png, click).Body, "\\[img\\](/upimages/\\d+\\.png)").Groups[1].Value;
            Assert.Equal(png, File.ReadAllBytes(Site.Dir + act));
            File.Delete(Site.Dir + bbs);
            File.Delete(Site.Dir + act);

            // Both pages reject an empty file name and a name ending in .txt even with PNG
            // content, each with its own message.
            foreach (string page in new[] { "/bbsuploadimg.aspx", "/actionuploadimg.aspx" })
            {
                Assert.Contains("文件名不能为空", new Site().Upload(page, true, "File1", "", new byte[0], click).Body);
                Assert.Contains("不是有效的图片文件", new Site().Upload(page, true, "File1", "a.txt", png, click).Body);
            }
        }

        [Fact]
        public void J26_EventsAreCreatedAndDeletedBySuperUserOnly()
        {
            string u = Db.Unique("fe");
            Site admin = new Site().AsAdmin(), member = Member();
            // An anonymous visitor is asked to log in.
            Assert.Contains("请先登录", new Site().Post("/newaction.aspx", "title", u).Body);
            // The admin post redirects to the new event's page, named Detail_<forum>_<id>.htm,
            // where forum is 3 from form_forumid.
            string to = admin.Post("/newaction.aspx", "title", u, "companyName", u + "co", "form_forumid", "3", "province", "11", "city", "12",
                "message", "m", "start_time", "2024-03-01", "end_time", "2024-03-31").Location;
            int a = Int("select id from content where title=@p0 and companyName=@p1 and End_Time='2024-03-31'", u, u + "co");
            Assert.Equal("Detail_3_" + a + ".htm", to.Substring(to.LastIndexOf('/') + 1));
            // A reply is inserted directly so the delete pages have one to remove.
            Db.Exec("insert into actionpost(actionID,content,userID) values(@p0,'p',1)", a);
            int p = Int("select id from actionpost where actionID=@p0", a);
            // Member deletes of the reply and the event are ignored, so both rows remain and the
            // counts sum to 2.
            member.Get("/deleteactionpost.aspx?actionID=" + a + "&postID=" + p);
            member.Get("/deleteaction.aspx?actionID=" + a);
            Assert.Equal(2, Int("select count(*) from actionpost where id=@p0", p) + Int("select count(*) from content where id=@p0", a));
            admin.Get("/deleteactionpost.aspx?actionID=" + a + "&postID=" + p);
            Assert.Equal(0, Int("select count(*) from actionpost where id=@p0", p));
            // The admin requests remove the reply and then the event.
            admin.Get("/deleteaction.aspx?actionID=" + a);
            Assert.Equal(0, Int("select count(*) from content where id=@p0", a));
        }
    }
}
