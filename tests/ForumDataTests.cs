/*
 * Tests call the forum managers directly and check their results against the database through Db:
 * topics with their keyword links, paging by class, tag and search, related and pinned topics,
 * posts and reply counts, the class tree with its combine, merge and sequence operations,
 * districts, blocks, post users and boards. Helpers build entity objects, save them through the
 * managers and return the new ID. Several managers keep lists in memory (classes, tags, top
 * topics, blocks, post users), and many assertions check that those lists follow a change just
 * made. Names come from Db.Unique so rows left by earlier runs don't match the queries.
 */
using System;
using System.Data;
using System.Linq;
using Telnera.Com.Entity;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;
using Xunit;

namespace Telnera.Tests
{
    public class ForumDataTests
    {
        /// <summary>
        /// The constructor makes a query through Db so that Db's static init runs IOC.Initialize
        /// before any manager is used.
        /// </summary>
        public ForumDataTests() { Db.Scalar("select 1"); }

        /// <summary>
        /// Builds a class under parentID, setting only the parent's ID, and returns the ID that
        /// NewBBSClass gives back; parentID 0 makes a top-level class here.
        /// </summary>
        static int NewClass(int parentID, string name, int sequence)
        {
            BBSClass c = new BBSClass();
            c.Parent = new BBSClass();
            c.Parent.ID = Numeric.Parse(parentID);
            c.Name = name;
            c.Sequence = sequence;
            c.Memo = "m";
            return BBSSecondClassManager.NewBBSClass(c);
        }

        /// <summary>
        /// Creates a topic in classID by user 7 whose user name is title + u, so searches by user
        /// name can find it; keyword holds tags separated by spaces (two words give two
        /// topickeyword rows, as checked below).
        /// </summary>
        static int NewTopic(string title, int classID, string keyword, string content = "body")
        {
            BBSTopic t = new BBSTopic();
            t.Title = title;
            t.ClassID = classID;
            t.CreateUser = new User();
            t.CreateUser.UserID = 7;
            t.CreateUser.UserName = title + "u";
            t.ExpressionImage = "";
            t.Content = content;
            t.Keyword = keyword;
            return BBSTopicManager.NewTopic(t);
        }

        /// <summary>
        /// Adds a reply to topicID and returns the new post ID; the tests below expect each post to
        /// raise the topic's replyNum by one.
        /// </summary>
        static int NewPost(int topicID, string content)
        {
            BBSPost p = new BBSPost();
            p.TopicID = topicID;
            p.CreateUser = new User();
            p.CreateUser.UserName = "poster";
            p.ExpressionImage = "";
            p.Content = content;
            return BBSPostManager.NewPost(p);
        }

        [Fact]
        public void TopicNewReadUpdateDelete()
        {
            BBSTopicManager.InitTopicHash();
            string title = Db.Unique("topic");
            int cls = NewClass(0, title, 1);
            int id = NewTopic(title, cls, title + "a " + title + "b");
            Assert.True(BBSTopicManager.haveExistTitle(title));
            DataRow row = BBSTopicManager.GetTopicByID(id);
            Assert.Equal(title, row["title"]);
            // The keyword "<title>a <title>b" is split into two tags, giving two link rows for the
            // topic.
            Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from topickeyword where topicID=@p0", id)));

            BBSTopic t = new BBSTopic();
            t.ID = id; t.Title = title + "x"; t.ClassID = cls; t.Content = "new"; t.Keyword = title + "c";
            // UpdateTopic replaces the keyword links: afterwards the topic's single link points at
            // the keyword title + c.
            BBSTopicManager.UpdateTopic(t);
            row = BBSTopicManager.GetTopicByID(id);
            Assert.Equal("new", row["content"]);
            Assert.Equal(title + "c", Db.Scalar("select b.keyword from topickeyword k join bbskeyword b on b.id=k.keywordID where k.topicID=@p0", id));
            BBSTopicManager.UpdateTopicTime(id, "2001-02-03 04:05:06");
            Assert.Equal(2001, Convert.ToDateTime(BBSTopicManager.GetTopicByID(id)["inserttime"]).Year);
            // Ten more topics are moved back to an older time before the newest one is added, so
            // GetLatestTopic must include the newest topic even with many others in the class.
            for (int i = 0; i < 10; i++) BBSTopicManager.UpdateTopicTime(NewTopic(title + i, cls, ""), "2001-01-01");
            int newest = NewTopic(title + "new", cls, "");
            Assert.True(Has(BBSTopicManager.GetLatestTopic(), newest));

            NewPost(id, "p");
            // Deleting a topic that has a post removes the topic row and its posts, and
            // GetTopicByID then returns null.
            BBSTopicManager.DeleteTopic(id);
            Assert.Null(BBSTopicManager.GetTopicByID(id));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from bbspost where topicID=@p0", id)));
        }

        [Fact]
        public void PagingByClassTagAndSearch()
        {
            string title = Db.Unique("page");
            int cls = NewClass(0, title, 1);
            int first = NewTopic(title + "1", cls, title);
            NewTopic(title + "2", cls, title);
            NewTopic(title + "3", cls, title, "needle" + title);
            // pages and count start at -1 so the assertions show that the method writes them.
            int pages = -1, count = -1;
            // Three topics with page size 2: the first page holds 2 rows, pages is 2 and count is
            // 3.
            Assert.Equal(2, BBSTopicManager.GetTopicByClassID(cls, 1, 2, ref pages, ref count).Count);
            Assert.Equal(new[] { 2, 3 }, new[] { pages, count });
            DataRowCollection last = BBSTopicManager.GetTopicByClassID(cls, 2, 2, ref pages, ref count);
            // Page 2 holds the one remaining row, the earliest topic, so the list runs newest
            // first; page 3 is empty.
            Assert.Equal(first, Convert.ToInt32(last[0]["id"]));
            Assert.Empty(BBSTopicManager.GetTopicByClassID(cls, 3, 2, ref pages, ref count));
            Assert.Equal(new[] { first }, Ids(BBSTopicManager.GetTopicsByPage(cls, 2, 2)));
            // A class ID with no topics gives an empty page and resets pages and count to 0.
            Assert.Empty(BBSTopicManager.GetTopicByClassID(-cls, 1, 2, ref pages, ref count));
            Assert.Equal(new[] { 0, 0 }, new[] { pages, count });
            // The test expects a reply count of 51 to put this topic first in the classic list
            // with page size 1.
            Db.Exec("update bbstopic set replyNum=51 where id=@p0", first);
            Assert.Equal(first, Convert.ToInt32(BBSTopicManager.GetClassicTopic(1, 1, ref pages, ref count)[0]["id"]));

            // The three topics share the keyword title, stored once in bbskeyword; that row's ID
            // is the tag.
            int tag = Convert.ToInt32(Db.Scalar("select id from bbskeyword where keyword=@p0", title));
            // Three tagged topics with page size 5 fit on one page.
            Assert.Equal(3, BBSTopicManager.GetTopicByTagID(tag, 1, 5, ref pages).Count);
            Assert.Equal(1, pages);
            DataRowCollection tags = TopicTagManager.GetTopicTag(title, 1, 5, ref pages, ref count);
            // The tag row reports how many topics carry it, 3 here.
            Assert.Equal(3, Convert.ToInt32(tags[0]["count"]));

            // Only the third topic has the needle text in its content, so a content search finds
            // one row and a title search none.
            Assert.Single(BBSTopicManager.GetTopicBySearch("needle" + title, "Content", 1, 5, ref pages, ref count));
            Assert.Empty(BBSTopicManager.GetTopicBySearch("needle" + title, "title", 1, 5, ref pages, ref count));
            Assert.Equal(3, BBSTopicManager.GetTopicBySearch(title, "title", 1, 5, ref pages, ref count).Count);
            // NewTopic sets the user name to title + u, so title + 2u matches only the second
            // topic.
            Assert.Single(BBSTopicManager.GetTopicBySearch(title + "2u", "username", 1, 5, ref pages, ref count));
            Assert.Equal(3, BBSTopicManager.GetTopicBySearch(title, "keyword", 1, 5, ref pages, ref count).Count);

            // the tag names held in memory follow a rename and a combine
            Assert.Equal(title, TopicTagManager.GetTagByID(tag));
            // After the rename GetTagByID returns the new name without any reload call.
            TopicTagManager.UpdateTagName(tag, title + "n");
            Assert.Equal(title + "n", TopicTagManager.GetTagByID(tag));
            NewTopic(title + "4", cls, title + "other");
            int other = Convert.ToInt32(Db.Scalar("select id from bbskeyword where keyword=@p0", title + "other"));
            Assert.Equal(title + "other", TopicTagManager.GetTagByID(other));
            // Combine moves other's links onto tag and drops other from TopicTags, so tag then
            // covers all four topics.
            TopicTagManager.Combine(other, tag);
            Assert.False(TopicTagManager.TopicTags.ContainsKey(other));
            Assert.Equal(4, BBSTopicManager.GetTopicByTagID(tag, 1, 5, ref pages).Count);
        }

        [Fact]
        public void RelatedTopicsAndCaches()
        {
            string k = Db.Unique("rel");
            // Class 1 is used without being created here. Topic a carries tags k and kx, b only k
            // and c only kother, so b is a's single related topic.
            int a = NewTopic(k + "a", 1, k + " " + k + "x");
            int b = NewTopic(k + "b", 1, k);
            NewTopic(k + "c", 1, k + "other");
            DataRowCollection rel = BBSTopicManager.GetRelateTopic(a);
            Assert.Single(rel);
            Assert.Equal(b, Convert.ToInt32(rel[0]["id"]));

            // GetRelateTopic(idstr, ...) matches on the first 3 characters; idstr excludes its ids.
            Assert.True(Has(BBSTopicManager.GetRelateTopic(null, k, "", ""), a));
            // Passing a's ID wrapped in commas leaves a out of the results.
            Assert.False(Has(BBSTopicManager.GetRelateTopic("," + a + ",", k, "", ""), a));
            // Only b gets an image, so the image lookup includes b and not a.
            BBSTopicManager.UpdateTopicImage(b, "/img/" + k + ".jpg");
            Assert.True(Has(BBSTopicManager.GetRelateImageTopic(null, k, "", ""), b));
            Assert.False(Has(BBSTopicManager.GetRelateImageTopic(null, k, "", ""), a));

            // SetTopicTop with 1 adds the topic to TopTopics and with 0 takes it out; the
            // in-memory list follows each call.
            BBSTopicManager.SetTopicTop(a, 1);
            Assert.True(Has(BBSTopicManager.TopTopics, a));
            BBSTopicManager.SetTopicTop(a, 0);
            Assert.False(Has(BBSTopicManager.TopTopics, a));
        }

        [Fact]
        public void PostsCountPageAndDelete()
        {
            int topic = NewTopic(Db.Unique("post"), 1, "");
            int p1 = NewPost(topic, "one");
            int p2 = NewPost(topic, "two");
            NewPost(topic, "three");
            // Three posts raise replyNum to 3.
            Assert.Equal(3, Convert.ToInt32(BBSTopicManager.GetTopicByID(topic)["replyNum"]));
            int pages = 0, count = 0;
            // Page 2 with size 2 holds the third post, so posts run oldest first; pages is 2 and
            // count 3.
            DataRowCollection page2 = BBSPostManager.GetPostsByTopicID(topic, 2, 2, ref pages, ref count);
            Assert.Equal(new[] { 2, 3 }, new[] { pages, count });
            Assert.Equal("three", page2[0]["content"]);

            BBSPostManager.DeletePost(topic + 1, p1);   // another topic's post: nothing removed
            BBSPostManager.DeletePost(topic, p1);
            // replyNum falls to 2 after the one delete whose topic matched.
            Assert.Equal(2, Convert.ToInt32(BBSTopicManager.GetTopicByID(topic)["replyNum"]));
            BBSPostManager.UpdatePostUser(p2, "other");
            BBSPostManager.UpdatePostTime(p2, "2002-01-01");
            // With p1 gone, page 1 starts with p2, which shows the changed user name and time.
            DataRow r = BBSPostManager.GetPostsByTopicID(topic, 1, 5, ref pages, ref count)[0];
            Assert.Equal("other", r["userName"]);
            Assert.Equal(2002, Convert.ToDateTime(r["inserttime"]).Year);
        }

        [Fact]
        public void ClassTreeCombineMergeAndSequence()
        {
            string n = Db.Unique("cls");
            // Sequences decide child order: b has 1 and a has 2, so GetChildClass lists b before
            // a. Levels count from the top: root 1, a 2, aa 3.
            int root = NewClass(0, n + "r", 1), a = NewClass(root, n + "a", 2), b = NewClass(root, n + "b", 1);
            int aa = NewClass(a, n + "aa", 1);
            BBSClass ra = BBSSecondClassManager.BBSClasses[Numeric.Parse(root)];
            Assert.Equal(3, BBSSecondClassManager.BBSClasses[Numeric.Parse(aa)].Level);
            // a has one level of children below it, so its ChildLevel is 1.
            Assert.Equal(1, BBSSecondClassManager.BBSClasses[Numeric.Parse(a)].ChildLevel);
            Assert.Equal(new[] { b, a }, Ids(BBSSecondClassManager.GetChildClass(root)));
            Assert.False(BBSSecondClassManager.DeleteClass(a));   // has a child

            // IDs and values are matched by position, setting a to 1 and b to 5, which turns the
            // order round to a, b.
            BBSSecondClassManager.UpdateSequence(a + "," + b, "1,5");
            Assert.Equal(new[] { a, b }, Ids(BBSSecondClassManager.GetChildClass(root)));

            // ClassTreeCombine moves aa under b; b sits at level 2 like a, so aa stays at level 3.
            BBSSecondClassManager.ClassTreeCombine(aa, b);
            BBSClass cAA = BBSSecondClassManager.BBSClasses[Numeric.Parse(aa)];
            Assert.Equal(b, (int)cAA.Parent.ID.Value);
            Assert.Equal(3, cAA.Level);

            int topic = NewTopic(n, b, "");
            // ClassTreeMerge folds b into a: b leaves the class list, its topic moves to a, and
            // its child aa gets a as parent.
            BBSSecondClassManager.ClassTreeMerge(b, a);
            Assert.Null(BBSSecondClassManager.BBSClasses[Numeric.Parse(b)]);
            Assert.Equal(a, Convert.ToInt32(BBSTopicManager.GetTopicByID(topic)["classID"]));
            Assert.Equal(a, (int)BBSSecondClassManager.BBSClasses[Numeric.Parse(aa)].Parent.ID.Value);
            Assert.False(BBSSecondClassManager.DeleteClass(a));   // has a topic and a child

            BBSClass upd = new BBSClass();
            upd.ID = Numeric.Parse(aa); upd.Name = n + "z"; upd.Sequence = 3; upd.Memo = "";
            // UpdateBBSClass goes by ID, and the name lookup returns the new name at once.
            BBSSecondClassManager.UpdateBBSClass(upd);
            Assert.Equal(n + "z", BBSSecondClassManager.GetClassNameByID(aa));

            int c = NewClass(0, n + "c", 1);
            // Combine moves c's third-level class to a, as bbsthirdclass.parentID shows.
            BBSThirdClassManager.NewClass(c, n + "third");
            BBSSecondClassManager.Combine(c, a);
            Assert.Equal(a, Convert.ToInt32(Db.Scalar("select parentID from bbsthirdclass where className=@p0", n + "third")));
            // A fresh class under root with no children and no topics can be deleted, so
            // DeleteClass returns true.
            Assert.True(BBSSecondClassManager.DeleteClass(BBSSecondClassManager.NewBBSClass(new BBSClass { Parent = ra, Name = n })));
        }

        [Fact]
        public void FirstLevelOfAnEmptyClassTable()
        {
            // The real class table is moved aside and an empty copy with the same columns takes
            // its place, so the reload sees no rows.
            Db.Exec("rename table bbssecondclass to bbssecondclass_kept");
            Db.Exec("create table bbssecondclass like bbssecondclass_kept");
            try
            {
                BBSSecondClassManager.DeleteClass(-1);   // reloads the class list
                Assert.Empty(BBSSecondClassManager.GetFirstLevel());
            }
            finally
            {
                // The finally block restores the table and reloads the list, so later tests see
                // the real classes even when an assertion fails.
                Db.Exec("drop table bbssecondclass");
                Db.Exec("rename table bbssecondclass_kept to bbssecondclass");
                BBSSecondClassManager.DeleteClass(-1);
            }
        }

        [Fact]
        public void TagLinksTidiedAfterTopicMoves()
        {
            // Db.Unique gives both the title and a single tag, so one link row is created.
            int topic = NewTopic(Db.Unique("tidy"), 1, Db.Unique("t"));
            Db.Exec("update bbstopic set classID=2 where id=@p0", topic);
            // Adds a link for a topic ID that no topic is expected to have.
            Db.Exec("insert into topickeyword(topicID,keywordID) values(@p0,1)", topic + 100000);
            // After ClearTopicClass the link carries the topic's new class 2 and the link without
            // a topic is gone.
            BBSSecondClassManager.ClearTopicClass();
            Assert.Equal(2, Convert.ToInt32(Db.Scalar("select classID from topickeyword where topicID=@p0", topic)));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from topickeyword where topicID=@p0", topic + 100000)));
        }

        [Fact]
        public void DistrictsBlocksPostUsersBoards()
        {
            string n = Db.Unique("d");
            // The district list is read before the insert and again after it, to show that
            // NewDistrict's row appears.
            BBSDistrictManager.GetDistrict();
            BBSDistrictManager.NewDistrict(n);
            Assert.Contains(BBSDistrictManager.GetDistrict().Cast<DataRow>(), r => (string)r["districtName"] == n);

            BBSBlockManager.NewClass(1, n + "a");
            BBSBlockManager.NewClass(2, n + "b");
            int from = Convert.ToInt32(Db.Scalar("select id from bbsblock where name=@p0", n + "a"));
            int to = Convert.ToInt32(Db.Scalar("select id from bbsblock where name=@p0", n + "b"));
            BBSSecondClassManager.NewClass(from, n + "x");
            int older = Convert.ToInt32(Db.Scalar("select ID from bbssecondclass where className=@p0", n + "x"));
            // The older class gets sequence 0, so GetClass lists it before the newer one.
            BBSSecondClassManager.UpdateSequence(older.ToString(), "0");
            BBSSecondClassManager.NewClass(from, n);
            int newer = Convert.ToInt32(Db.Scalar("select ID from bbssecondclass where className=@p0", n));
            int[] listed = BBSSecondClassManager.GetClass().Cast<DataRow>().Select(r => Convert.ToInt32(r["ID"])).ToArray();
            Assert.True(Array.IndexOf(listed, older) < Array.IndexOf(listed, newer));
            // A block that still holds a class can't be deleted.
            Assert.False(BBSBlockManager.DeleteClass(from));
            // Combine moves the block's classes to the target block and drops the source from
            // Blocks.
            BBSBlockManager.Combine(from, to);
            Assert.Equal(to, Convert.ToInt32(Db.Scalar("select classType from bbssecondclass where className=@p0", n)));
            Assert.False(Has(BBSBlockManager.Blocks, from));

            Db.Exec("insert into postuser(userName,userType,isUse) values(@p0,1,1)", n);
            // Refresh reloads the post users so the row just inserted with userType 1 is known.
            PostUserManager.Refresh();
            Assert.True(PostUserManager.IsUnRandomPostUser(n));
            PostUserManager.Delete(n);
            Assert.False(PostUserManager.IsPostUser(n));

            // Adds a board only when the table is empty, so GetAllBoard has a first row.
            Db.Exec("insert into board(boardName) select 'b' from dual where not exists (select 1 from board)");
            DataRow board = ForumManager.GetAllBoard()[0];
            Assert.Equal(board["boardName"], ForumManager.GetBoardNameByID(Convert.ToInt32(board["boardid"])));
        }

        /// <summary>
        /// Matches rows by their id column; it takes any enumerable whose items are DataRow.
        /// </summary>
        static bool Has(System.Collections.IEnumerable rows, int id)
        {
            return rows.Cast<DataRow>().Any(r => Convert.ToInt32(r["id"]) == id);
        }

        /// <summary>
        /// Keeps row order so tests can compare the order of classes.
        /// </summary>
        static int[] Ids(DataRowCollection rows)
        {
            return rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["ID"])).ToArray();
        }
    }
}
