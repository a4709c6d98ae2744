/*
 * Integration tests run the member data managers against the database: registration and login,
 * password recovery, profiles, friends and blacklist, private messages, spread records, events
 * with posts, districts with IP ranges, and static page records. Each test creates its own users
 * through NewUser, whose names come from Db.Unique, so tests do not see each other's rows. Derived
 * values such as the unread count are read back through Relogin, which loads the user again. Id
 * builds numbers from the clock to keep class, district and IP values apart between runs.
 */
using System;
using System.Data;
using Telnera.Promotion.Common;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;
using Xunit;

namespace Telnera.Tests
{
    public class MemberDataTests
    {
        static User NewUser(string prefix)
        {
            User u = new User();
            u.UserName = Db.Unique(prefix);
            // The password is kept as its MD5 hash, the form Login is given throughout these
            // tests.
            u.Password = StringProcess.MD5("pw");
            u.Email = u.UserName + "@mail.example";
            // The id from NewUser is stored back on the object for the calls that follow.
            u.UserID = UserManager.NewUser(u);
            return u;
        }

        /// <summary>
        /// Logging in again with the stored hash reloads the user, so fields such as MessageCount
        /// show the current database state.
        /// </summary>
        static User Relogin(User u) { return UserManager.Login(u.UserName, u.Password); }

        /// <summary>
        /// Milliseconds since year one modulo 100000000, so the value fits an int and changes every
        /// millisecond; 123456789012 ms gives 56789012.
        /// </summary>
        static int Id() { return (int)(DateTime.Now.Ticks / 10000 % 100000000); }

        [Fact]
        public void RegisterLoginAndRecoverPassword()
        {
            User u = NewUser("reg");
            Assert.True(u.UserID > 0);
            Assert.True(UserManager.IsUserNameExist(u.UserName));
            Assert.False(UserManager.IsUserNameExist(u.UserName + "x"));
            Assert.True(UserManager.IsEmailExist(u.Email));
            User l = Relogin(u);
            Assert.Equal(u.UserID, l.UserID);
            Assert.Equal(u.Email, l.Email);
            Assert.Null(UserManager.Login(u.UserName, StringProcess.MD5("wrong")));
            // The hash of "0" must not log in, since "0" is what password2 holds once a mailed
            // password has been used.
            Assert.Null(UserManager.Login(u.UserName, StringProcess.MD5("0")));
            // sendPassword.aspx: the mailed password logs in as login.aspx hashes it, and then replaces the old one
            UserManager.SetPassword2(u.Email, "newpw");
            Assert.NotNull(UserManager.Login(u.UserName, StringProcess.MD5("newpw")));
            // After that login password2 reads "0" again; the old hash then fails while the new
            // one keeps working.
            Assert.Equal("0", Db.Scalar("select password2 from users where id=@p0", u.UserID));
            Assert.Null(Relogin(u));
            Assert.NotNull(UserManager.Login(u.UserName, StringProcess.MD5("newpw")));
        }

        [Fact]
        public void ProfileLookupsAndPartnerLogin()
        {
            User u = NewUser("prof");
            // Gender 0 is read back from the sex column and CityID from cityID.
            u.RealName = "Co"; u.CityID = 4; u.Introduction = "hi"; u.Gender = 0;
            UserManager.UpdateUser(u);
            DataRow dr = UserManager.GetUserDataByID(u.UserID);
            Assert.Equal("hi", dr["introduction"]);
            Assert.Equal(4, Convert.ToInt32(dr["cityID"]));
            Assert.Equal(0, Convert.ToInt32(dr["sex"]));
            Assert.Equal("Co", Relogin(u).RealName);
            Assert.Equal(u.UserName, UserManager.GetUserByID(u.UserID).UserName);
            Assert.Equal(u.UserID, UserManager.GetUserByName(u.UserName).UserID);
            Assert.Null(UserManager.GetUserByName(u.UserName + "x"));
            // The first row's id is at least the new user's, which holds when the list starts with
            // the newest ids.
            Assert.True(Convert.ToInt32(UserManager.GetTop100Users()[0]["id"]) >= u.UserID);
            // PosterLogin refuses an ordinary user until a postuser row with isUse 1 names them.
            Assert.Null(UserManager.PosterLogin(u.UserName, u.Password));
            Db.Exec("insert into postuser(userName,isUse) values(@p0,1)", u.UserName);
            Assert.Equal(u.UserID, UserManager.PosterLogin(u.UserName, u.Password).UserID);
        }

        [Fact]
        public void FriendsAndBlacklistRefuseRepeats()
        {
            User u = NewUser("fr"), f = NewUser("fd");
            // The last argument picks one of two lists, 1 and 0; a repeat on the same list returns
            // 0, yet one user may sit on both lists.
            Assert.True(UserManager.AddFriend(u, f.UserID, f.UserName, 1) > 0);
            Assert.Equal(0, UserManager.AddFriend(u, f.UserID, f.UserName, 1));
            Assert.True(UserManager.AddFriend(u, f.UserID, f.UserName, 0) > 0);
            Assert.Equal(0, UserManager.AddFriend(u, f.UserID, f.UserName, 0));
            Assert.Equal(f.UserName, UserManager.GetFriendList(u, 1)[0]["friendName"]);
            Assert.Equal(1, UserManager.GetFriendList(u, 0).Count);
            // DeleteFriendByID clears the user from both lists.
            UserManager.DeleteFriendByID(u, f.UserID);
            Assert.Equal(0, UserManager.GetFriendList(u, 1).Count + UserManager.GetFriendList(u, 0).Count);
        }

        [Fact]
        public void MessagesDeleteForOneSideAndRefreshTheCount()
        {
            User a = NewUser("ma"), b = NewUser("mb");
            Message m = new Message();
            m.FromUser = a; m.ToUser = b; m.Title = "t"; m.Content = "c";
            // The same Message object is saved twice, giving two rows with their own ids.
            int id1 = MessageManager.NewMessage(m), id2 = MessageManager.NewMessage(m);
            // MessageCount counts the receiver's unread messages, so reading one drops it to 1 and
            // deleting the other drops it to 0.
            Assert.Equal(2, Relogin(b).MessageCount);
            // The receiver reads with MessageDirection.From and sees the newest message first.
            Assert.Equal(id2, Convert.ToInt32(MessageManager.GetMessage(b, MessageDirection.From)[0]["id"]));
            Assert.Equal(2, MessageManager.GetMessage(a, MessageDirection.To).Count);
            Assert.Equal("t", MessageManager.GetMessageByID(id1)["title"]);
            MessageManager.UpgradeMessageRead(id1);
            Assert.Equal(1, Relogin(b).MessageCount);
            // Deleting on one side hides the message only there: the receiver's From list drops to
            // one while the sender's To list still holds two.
            MessageManager.DeteleMessageByID(MessageDirection.From, id2);
            Assert.Equal(0, Relogin(b).MessageCount);
            Assert.Equal(1, MessageManager.GetMessage(b, MessageDirection.From).Count);
            Assert.Equal(2, MessageManager.GetMessage(a, MessageDirection.To).Count);
            // Deleting id1 on the To side removes it for the sender only.
            MessageManager.DeteleMessageByID(MessageDirection.To, id1);
            Assert.Equal(1, MessageManager.GetMessage(a, MessageDirection.To).Count);
            Assert.Equal(1, MessageManager.GetMessage(b, MessageDirection.From).Count);
        }

        [Fact]
        public void SpreadRecordStatistics()
        {
            User u = NewUser("sp");
            SpreadRecordManager.NewSpreadRecord(u, "http://a.example/1");
            SpreadRecordManager.NewSpreadRecord(u, "http://a.example/2");
            // GetSpreadRecordByUser groups by day with a count; the object overload of
            // GetAllSpreadRecordByUser returns one total row, the name overload the raw rows.
            DataRow day = SpreadRecordManager.GetSpreadRecordByUser(u)[0];
            Assert.Equal(2, Convert.ToInt32(day["counts"]));
            Assert.Equal(DateTime.Today, Convert.ToDateTime(day["insertdate"]));
            Assert.Equal(2, Convert.ToInt32(SpreadRecordManager.GetAllSpreadRecordByUser(u)["counts"]));
            Assert.Equal(2, SpreadRecordManager.GetAllSpreadRecordByUser(u.UserName).Count);
            Assert.Equal(2, SpreadRecordManager.GetSpreadRecordByUserAndDate(u, DateTime.Today.ToString("yyyy-MM-dd")).Count);
            bool ranked = false;
            // The ranking is scanned for this user's row with a count of 2.
            foreach (DataRow r in SpreadRecordManager.GetSpreadRecordGroupByUser())
                ranked |= r["userName"].Equals(u.UserName) && Convert.ToInt32(r["counts"]) == 2;
            Assert.True(ranked);
        }

        [Fact]
        public void EventsPagesAndPosts()
        {
            User u = NewUser("ev");
            u.RealName = "Co";
            // cls comes from the clock, so only this test's events share the class.
            int cls = Id(), pages = 0, count = 0;
            Telnera.Promotion.Entity.Action a = new Telnera.Promotion.Entity.Action();
            a.Title = "sale"; a.ClassID = cls; a.ProvinceID = 1; a.CityID = 2; a.Content = "c"; a.Company = u;
            a.Start_Time = a.End_Time = DateTime.Today;
            int id = ActionManager.NewAction(a);
            Assert.Equal("Co", ActionManager.GetActionsByID(id)[0]["companyName"]);
            // An event that ended yesterday is left out of GetEffectiveAction, leaving only the
            // first one.
            a.End_Time = DateTime.Today.AddDays(-1);
            int ended = ActionManager.NewAction(a);
            DataRowCollection effective = ActionManager.GetEffectiveAction(cls, 1, 2);
            Assert.Equal(1, effective.Count);
            Assert.Equal(id, Convert.ToInt32(effective[0]["id"]));
            ActionManager.UpdateActionClickNum(id);
            // One click update only has to leave the count between 1 and 19.
            Assert.InRange(Convert.ToInt32(ActionManager.GetActionsByID(id)[0]["clickNum"]), 1, 19);

            District dis = new District();
            dis.ProvinceID = 1; dis.CityID = 2;
            // Asking for one row returns the ended event first and reports 2 rows on 2 pages; the
            // type "none" returns no rows and a count of 0.
            DataTable t = GetContent.GetContentByPage(dis, cls, "al", 1, 1, ref pages, ref count);
            Assert.Equal(ended, Convert.ToInt32(t.Rows[0]["id"]));
            Assert.Equal(2, count); Assert.Equal(2, pages);
            Assert.Equal(0, GetContent.GetContentByPage(new District(), cls, "none", 1, 1, ref pages, ref count).Rows.Count);
            Assert.Equal(0, count);

            int[] posts = new int[3];
            for (int i = 0; i < 3; i++)
            {
                ActionPost p = new ActionPost();
                p.ActionID = id; p.Content = "p" + i; p.user = u;
                posts[i] = ActionManager.NewPost(p);
            }
            // Page 2 of size 2 holds only the third post, so posts are listed oldest first; page 3
            // is empty.
            DataRowCollection rows = ActionManager.GetActionPostByActionID(id, 2, 2, ref pages, ref count);
            Assert.Equal("p2", rows[0]["content"]);
            Assert.Equal(1, rows.Count); Assert.Equal(2, pages); Assert.Equal(3, count);
            Assert.Equal(0, ActionManager.GetActionPostByActionID(id, 3, 2, ref pages, ref count).Count);
            // The count only falls from 3 to 2, so deleting with the other event's id must leave
            // its post.
            ActionManager.DeletePost(ended, posts[2]);
            ActionManager.DeletePost(id, posts[1]);
            ActionManager.GetActionPostByActionID(id, 1, 2, ref pages, ref count);
            Assert.Equal(2, count); Assert.Equal(1, pages);
        }

        [Fact]
        public void DistrictsAndIPRanges()
        {
            // p is 100000000 plus twice Id(), so p is even and the city c = p + 1 never equals
            // another run's province.
            int p = 100000000 + 2 * Id(), c = p + 1;
            // Each range spans ten addresses from 3000000000 plus ten times Id(), so different Id
            // values give ranges that do not overlap.
            long ip = 3000000000L + Id() * 10L;
            Db.Exec("insert into district(id,parentID,name,zipcode,sequence) values(@p0,0,'Prov',100000,1),(@p1,@p2,'City',100100,1)", p, c, p);
            Db.Exec("insert into ipaddress(startIP,endIP,provinceID,cityID) values(@p0,@p1,@p2,@p3)", ip, ip + 9, p, c);
            Assert.Single(GetDistrict.Get().Select("id=" + c + " and parentID=" + p));
            // A known pair joins province and city names and takes the city's zipcode; an unknown
            // city falls back to the province with CityID 0; an unknown province gives null.
            District d = GetDistrict.GetDistrictByHash(p, c);
            Assert.Equal("ProvCity", d.ToString()); Assert.Equal(100100, d.Zipcode);
            d = GetDistrict.GetDistrictByHash(p, c + 2);
            Assert.Equal("Prov", d.ToString()); Assert.Equal(100000, d.Zipcode); Assert.Equal(0, d.CityID);
            Assert.Null(GetDistrict.GetDistrictByHash(int.MaxValue, 0));

            long v = ip + 5;
            // The number goes back to dotted form byte by byte: the top byte is v >> 24, since v
            // stays below 2^32, and each lower byte is masked with 255.
            d = IPAddress.GetDistrictByIP((v >> 24) + "." + (v >> 16 & 255) + "." + (v >> 8 & 255) + "." + (v & 255));
            Assert.Equal(p, d.ProvinceID); Assert.Equal(c, d.CityID); Assert.Equal("ProvCity", d.ToString());
            // An address matching no range gives an empty District with ProvinceID 0, not null.
            d = IPAddress.GetDistrictByIP("0.0.0.1");
            Assert.Equal(0, d.ProvinceID); Assert.Equal("", d.ToString());
        }

        [Fact]
        public void StaticObjectIsRecorded()
        {
            string src = Db.Unique("/topic.aspx?id=");
            // The source is unique, so the lookup by source finds only this row.
            StaticObjectManager.NewStaticObject(src, "t.htm");
            Assert.Equal("t.htm", Db.Scalar("select destination from staticobject where source=@p0", src));
        }
    }
}
