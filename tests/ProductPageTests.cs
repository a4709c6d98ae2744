/*
 * Exercises the running site over HTTP as admin, member and anonymous visitors, then checks the
 * database rows and the files on disk that each request leaves. Helpers build test pictures and
 * add a product through the upload form, reading its id back from the redirect. They also read
 * single columns or row counts through Db.Scalar. Every test adds at least one product with
 * AddProduct, which files it under the shared Root/Kid class pair. The image checks depend on the
 * site's per-product folder layout and the three prefixed copies it makes of each picture.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using Telnera.Com.Entity;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;
using Telnera.Promotion.Web;
using Xunit;

namespace Telnera.Tests
{
    /// <summary>Product, comment, image and brand pages through the running site (issue 9, J12-J20).</summary>
    public class ProductPageTests
    {
        // The site reads its product classes once (first use) and keeps them: this pair is made before that, and
        // later runs find it again (a site that read its classes before the pair existed needs a restart).
        static readonly int Root = Class("ProductPagesRoot", 0), Kid = Class("ProductPagesKid", Root);

        /// <summary>
        /// Looks up a product class by name and creates it under the given parent only when none
        /// exists, so repeated runs reuse the same pair.
        /// </summary>
        static int Class(string name, int parent)
        {
            // An aggregate min always returns one row, so no match comes back as DBNull rather
            // than no row. If the name appears more than once, the lowest id is reused.
            object id = Db.Scalar("select min(id) from bbsClass where className=@p0", name);
            return id is DBNull || id == null ? ProductClassManager.NewProductClass(new ProductClass { Name = name,
                Parent = new ProductClass { ID = new Numeric(parent) } }) : Convert.ToInt32(id);
        }

        /// <summary>
        /// Encodes a solid red bitmap, 300x200 unless told otherwise, in the given format and
        /// returns the bytes as an upload body.
        /// </summary>
        static byte[] Picture(ImageFormat format, int width = 300, int height = 200)
        {
            using (Bitmap b = new Bitmap(width, height))
            using (MemoryStream ms = new MemoryStream())
            {
                // The Graphics object is disposed before Save, so the red fill is on the bitmap
                // when it is encoded.
                using (Graphics g = Graphics.FromImage(b))
                    g.Clear(Color.Red);
                b.Save(ms, format);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Product pictures sit two levels deep, split by the product id. For example, pid 12345
        /// gives 12345 % 5000 = 2345 and 12345 / 5000 % 5000 = 2, so the folder is
        /// /upimages/product/2345/2/.
        /// </summary>
        static string Folder(int pid) { return Site.Dir + "/upimages/product/" + pid % 5000 + "/" + pid / 5000 % 5000 + "/"; }

        /// <summary>
        /// A stored picture counts as complete only when the original and its small_, between_ and
        /// middle_ copies all exist and the small copy is 48 pixels wide.
        /// </summary>
        static void AssertCopies(string folder, string name)
        {
            foreach (string p in new[] { "", "small_", "between_", "middle_" })
                Assert.True(File.Exists(folder + p + name), folder + p + name);
            using (Image small = Image.FromFile(folder + "small_" + name))
                Assert.Equal(48, small.Width);
        }

        /// <summary>
        /// Takes the product id from the redirect's pid= parameter. With no redirect or no match
        /// the group value is empty and int.Parse throws, which fails the calling test.
        /// </summary>
        static int Pid(Site.Answer a) { return int.Parse(Regex.Match(a.Location ?? "", @"pid=(\d+)").Groups[1].Value); }

        /// <summary>
        /// Posts the add-product form as a multipart upload naming both classes. J12 shows that the
        /// product ends up in Kid, the last class in the list. The description holds a straight
        /// double quote so the stored text can be compared.
        /// </summary>
        static int AddProduct(Site s, string name, int brandID, string file, byte[] data)
        {
            return Pid(s.Upload("/addProduct2.aspx", false, "UpFile", file, data, "productName", name, "factory", "F", "url", "http://u",
                "price", "12.5", "productClass", Root + "," + Kid, "brandID", brandID.ToString(), "description", "d\"q"));
        }

        static object Col(string table, string col, object id) { return Db.Scalar("select " + col + " from " + table + " where id=@p0", id); }

        static int Count(string sql, params object[] values) { return Convert.ToInt32(Db.Scalar("select count(*) from " + sql, values)); }

        [Fact]
        public void J12_AddProductMovesTheImageAndItsCopiesIntoTheProductFolder()
        {
            string name = Db.Unique("pp");
            int pid = AddProduct(new Site().AsAdmin(), name, 0, "p.jpg", Picture(ImageFormat.Jpeg));
            // imagePath holds only the file name; Folder(pid) gives the directory the copies were
            // moved into.
            string image = (string)Col("product", "imagePath", pid);
            Assert.Equal(name, Col("product", "name", pid));
            Assert.Equal(Kid, Convert.ToInt32(Col("product", "classID", pid)));
            // The straight quote that was posted is stored as a curly opening quote.
            Assert.Equal("d“q", Col("product", "description", pid));
            AssertCopies(Folder(pid), image);
            // The upload is moved out of the shared product folder rather than copied, so nothing
            // is left under its bare name there.
            Assert.False(File.Exists(Site.Dir + "/upimages/product/" + image));
            // ImageProcess.SaveImage(url) downloads a picture the site serves into the tests' own upimages/member:
            // one over 1024x768 shrunk to fit, a smaller .gif saved as it is
            File.WriteAllBytes(Site.Dir + "/upimages/big.jpg", Picture(ImageFormat.Jpeg, 1300, 975));
            // The site serves these two files, so SaveImage fetches them over HTTP from Site.Url.
            File.WriteAllBytes(Site.Dir + "/upimages/small.gif", Picture(ImageFormat.Gif));
            // SaveImage runs inside the test process, so its files land under the test's own base
            // directory rather than the site's.
            string member = AppDomain.CurrentDomain.BaseDirectory + "/upimages/member";
            // Each pair is a file name and the size the saved copy must have. 1300x975 is 4:3, so
            // fitting it to 1024 wide gives exactly 768 high; the 300x200 gif stays as it is.
            foreach (string[] c in new[] { new[] { "big.jpg", "1024x768" }, new[] { "small.gif", "300x200" } })
            {
                // The folder may not exist before the first save, so the count starts at zero.
                int files = Directory.Exists(member) ? Directory.GetFiles(member).Length : 0;
                string saved = ImageProcess.SaveImage(Site.Url + "/upimages/" + c[0], "member");
                Assert.Equal(files + 1, Directory.GetFiles(member).Length); // the download itself is not left behind
                // The returned path is relative and may use backslashes, so it is turned into a
                // forward-slash path under the base directory.
                using (Image i = Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + saved.Replace('\\', '/')))
                    Assert.Equal(c[1], i.Width + "x" + i.Height);
            }
            // Assert.Throws requires the exact Exception type, not a subclass, for a file: URL.
            Assert.Throws<Exception>(() => ImageProcess.SaveImage("file:///etc/a.jpg", "product"));
        }

        [Fact]
        public void J13_UpdateAndDeleteProduct()
        {
            Site s = new Site().AsAdmin();
            // An empty file name with no bytes adds a product without a picture.
            int pid = AddProduct(s, Db.Unique("pp"), 0, "", new byte[0]);
            Site.Answer a = s.Post("/updateproduct.aspx", "productID", pid.ToString(), "productName", "renamed", "factory", "F2", "url", "",
                "productClass", Root.ToString(), "description", "d2");
            Assert.Equal("/product.aspx?pid=" + pid, a.Location);
            Assert.Equal("renamed|F2|d2|" + Root + "|admin", Db.Scalar("select concat_ws('|',name,factory,description,classID,updateUserName) from product where id=@p0", pid));
            // A visitor who is not logged in requests the delete. The next assertion shows that
            // the row survives.
            new Site().Get("/deleteProduct.aspx?productID=" + pid);
            Assert.Equal(1, Count("product where id=@p0", pid));
            s.Get("/deleteProduct.aspx?productID=" + pid);
            Assert.Equal(0, Count("product where id=@p0", pid));
        }

        [Fact]
        public void J14_J15_PromoteProductAsSuperUserAndSaveAnInformationLink()
        {
            Site s = new Site().AsAdmin();
            int pid = AddProduct(s, Db.Unique("pp"), 0, "", new byte[0]);
            string user = Db.Unique("pu");
            Site member = new Site();
            // userType 0 registers an ordinary member, whose session is kept in this Site for the
            // promotion attempt.
            member.Post("/reg3.aspx", "name", user, "password", "pw", "email", user + "@site.example", "userType", "0");
            member.Get("/SetProductPromtion.aspx?productID=" + pid);
            // The member's request leaves the flag at 0; only the admin's request below sets it to
            // 1.
            Assert.Equal(0, Convert.ToInt32(Col("product", "isPromotion", pid)));
            s.Get("/SetProductPromtion.aspx?productID=" + pid);
            Assert.Equal(1, Convert.ToInt32(Col("product", "isPromotion", pid)));
            // Without a login the page answers with a login prompt instead of saving.
            Assert.Contains("请先登录", new Site().Post("/SaveProductInfo.aspx", "productID", pid.ToString(), "title", "t", "url", "http://i").Body);
            Assert.Equal("/product.aspx?pid=" + pid, s.Post("/SaveProductInfo.aspx", "productID", pid.ToString(), "title", "t", "url", "http://i").Location);
            Assert.Equal("t|http://i|admin", Db.Scalar("select concat_ws('|',title,url,userName) from productInfo where productID=@p0", pid));
        }

        [Fact]
        public void J16_ProductImagesAreUploadedWithCopiesAndNonPicturesRefused()
        {
            Site s = new Site().AsAdmin();
            int pid = AddProduct(s, Db.Unique("pp"), 0, "", new byte[0]);
            byte[] png = Picture(ImageFormat.Png);
            // The Image1.x and Image1.y fields stand for a click on an image button. The page
            // answers with script that appends the saved name to a field, and the regex below
            // pulls it out.
            string body = s.Upload("/productUploadImage.aspx", true, "File1", "u.png", png, "Image1.x", "1", "Image1.y", "1").Body;
            // This page keeps its copies in the shared product folder, not in a per-product
            // folder.
            AssertCopies(Site.Dir + "/upimages/product/", Regex.Match(body, @"a.value\+='([^']+)'").Groups[1].Value);
            // PNG bytes under a .txt name are refused, so the check goes by the file name.
            Assert.Contains("不是有效的图片文件", s.Upload("/productUploadImage.aspx", true, "File1", "u.txt", png, "Image1.x", "1", "Image1.y", "1").Body);

            Site.Answer a = s.Upload("/saveProductImage.aspx", false, "UpFile", "i.png", png, "pid", pid.ToString(), "txt_title", "t", "txt_comment", "m");
            // The new image id is everything after the first '=' in the redirect.
            int image = int.Parse(a.Location.Substring(a.Location.IndexOf('=') + 1));
            AssertCopies(Folder(pid), (string)Col("productImage", "path", image));
            Assert.Equal(200, s.Get(HandyProcess.ProcessProductImage(pid, Col("productImage", "path", image), "middle")).Status);
            // Saving an image also makes it the product's main image.
            Assert.Equal(image, Convert.ToInt32(Col("product", "imageID", pid)));
            // A reply is stored as another productImage row under parentID, which raises the
            // parent's replyCount and makes the count below 2.
            s.Post("/saveProductImage.aspx", "reply", "yes", "parentID", image.ToString(), "txt_comment", "r");
            Assert.Equal(1, Convert.ToInt32(Col("productImage", "replyCount", image)));
            // The .txt upload fails with status 500 and adds no row, so the count stays 2.
            Assert.Equal(500, s.Upload("/saveProductImage.aspx", false, "UpFile", "i.txt", png, "pid", pid.ToString()).Status);
            Assert.Equal(2, Count("productImage where productID=@p0", pid));

            body = s.Upload("/action/commentUploadImage.aspx", false, "UpFile", "c.png", png, "productID", pid.ToString()).Body;
            // The page's response contains the small copy's path; the name after small_ is the
            // base file name.
            string small = Regex.Match(body, @"/small_([^']+)'").Groups[1].Value;
            AssertCopies(Folder(pid), small);
            Assert.Contains("文件名不能为空", s.Upload("/action/commentUploadImage.aspx", false, "UpFile", "", new byte[0], "productID", pid.ToString()).Body);

            Assert.Contains("不是有效用户", new Site().Get("/deleteProductImage.aspx?imageID=" + image + "&productID=" + pid).Body);

            // Deleting the image also removes its reply row, which is why the count then drops to
            // 0, not 1.
            Assert.Equal("/product/" + pid + "/1", s.Get("/deleteProductImage.aspx?imageID=" + image + "&productID=" + pid).Location);
            Assert.Equal(0, Count("productImage where productID=@p0", pid));
        }

        [Fact]
        public void J17_CommentsAndRepliesAndOnlyTheWriterDeletes()
        {
            Site admin = new Site().AsAdmin();
            int pid = AddProduct(admin, Db.Unique("pp"), 0, "", new byte[0]);
            string p = pid.ToString(), user = Db.Unique("pu");
            Site.Answer a = admin.Post("/saveProductComment.aspx", "productID", p, "score", "4", "money", "9", "buyTime", "2024", "title", "t", "comment", "c", "tag", "good");
            string cid = a.Location.Substring(a.Location.IndexOf('=') + 1);
            // Passing commentID edits the comment in place. The tag given when it was created
            // survives as keyword, and postTime sets the date of insertTime.
            admin.Post("/saveProductComment.aspx", "productID", p, "commentID", cid, "score", "2", "comment", "c2", "postTime", "2024-01-02");
            Assert.Equal("2|c2|good|2024-01-02", Db.Scalar("select concat_ws('|',score,comment,keyword,date(insertTime)) from productComment where id=@p0", cid));
            a = admin.Post("/saveProductComment.aspx", "commentReply", "yes", "commentID", cid, "reply", "r", "accountName", "x");
            // The reply's id is read as the newest row whose parent is the comment.
            string rid = Convert.ToString(Db.Scalar("select max(id) from productComment where parentID=@p0", cid));
            admin.Post("/saveProductComment.aspx", "commentReply", "yes", "commentID", cid, "replyID", rid, "reply", "r2", "accountName", "y");
            // Editing the reply through replyID changes its text and account name without adding a
            // reply, so replyCount stays 1.
            Assert.Equal("r2|y|1", Db.Scalar("select concat_ws('|',r.comment,r.accountName,c.replyCount) from productComment r join productComment c on c.id=r.parentID where r.id=@p0", rid));

            new Site().Post("/reg3.aspx", "name", user, "password", "pw", "email", user + "@site.example", "userType", "0");
            // Comments can be posted with a user name and password instead of a session; a wrong
            // password gets an alert.
            Assert.Contains("alert", new Site().Post("/saveProductComment.aspx", "userName", user, "userPass", "bad", "productID", p, "comment", "z").Body);
            Site other = new Site();
            a = other.Post("/saveProductComment.aspx", "userName", user, "userPass", "pw", "productID", p, "score", "1", "comment", "z");
            string own = a.Location.Substring(a.Location.IndexOf('=') + 1);
            Assert.Equal(user, Col("productComment", "userName", own));
            // The member may not delete the admin's comment.
            Assert.Contains("不是有效用户", other.Get("/Delete/deleteComment.aspx?userName=" + user + "&commentID=" + cid).Body);
            other.Get("/Delete/deleteComment.aspx?userName=" + user + "&commentID=" + own);
            // After the member deletes their own comment, only the admin's top-level comment is
            // left; replies have a non-zero parentID and are not counted.
            Assert.Equal("1", Convert.ToString(Db.Scalar("select count(*) from productComment where productID=@p0 and parentID=0", p)));
        }

        [Fact]
        public void J18_J19_BrandsAndBrandClasses()
        {
            Site s = new Site().AsAdmin();
            string c = Db.Unique("bc"), b = Db.Unique("br");
            // A comma-separated name adds two classes in one post, c and c + "b".
            Assert.Contains("添加成功", s.Post("/addBrandClass.aspx", "brandclassname", c + "," + c + "b").Body);
            Assert.Contains("已存在", s.Post("/addBrandClass.aspx", "brandclassname", c).Body);
            string c1 = Convert.ToString(Db.Scalar("select id from brandClass where name=@p0", c)),
                c2 = Convert.ToString(Db.Scalar("select id from brandClass where name=@p0", c + "b"));
            s.Post("/addChildBrandClass.aspx", "brandclassID", c1, "brandclassname", c + "k");
            // c1 has exactly one child, so this query finds it without ambiguity.
            string kid = Convert.ToString(Db.Scalar("select id from brandClass where parentID=@p0", c1));
            Assert.Contains("修改成功", s.Post("/updateBrandClass.aspx", "brandClassID", c2, "brandclassname", c + "r").Body);
            // Renaming to a name another class already has is refused.
            Assert.Contains("已存在", s.Post("/updateBrandClass.aspx", "brandClassID", c2, "brandclassname", c).Body);

            Assert.Contains("添加成功", s.Post("/addBrand.aspx", "parentID", c1, "className", b + "," + b + "2", "sequence", "1", "memo", "m").Body);
            Assert.Contains("已经存在同名", s.Post("/addBrand.aspx", "parentID", c1, "className", b, "sequence", "1", "memo", "m").Body);
            string b1 = Convert.ToString(Db.Scalar("select id from brandName where name=@p0", b)),
                b2 = Convert.ToString(Db.Scalar("select id from brandName where name=@p0", b + "2"));
            // This copies brand b1 into class c2, which is why c2 cannot be deleted at the end of
            // this block.
            Assert.Contains("复制成功", s.Post("/copyBrand.aspx", "combineFrom", b1, "combineTo", c2).Body);
            // c2 has no child classes, so copying to children is refused; c1 has kid, so the next
            // copy adds one relation row.
            Assert.Contains("没有子分类", s.Post("/copyToChild.aspx", "classID", c2, "brandID", b2).Body);
            Assert.Contains("复制成功", s.Post("/copyToChild.aspx", "classID", c1, "brandID", b2).Body);
            Assert.Equal(1, Count("brandandclassRelation where classID=@p0 and brandID=@p1", kid, b2));
            // A class that still holds a brand or child class cannot be deleted; removing b2 from
            // kid frees it.
            Assert.Contains("存在品牌或者子分类", s.Post("/deleteBrandClass.aspx", "brandClassID", kid).Body);
            Assert.Contains("删除成功", s.Post("/deleteBrand.aspx", "classID", kid, "brandID", b2).Body);
            Assert.Contains("删除成功", s.Post("/deleteBrandClass.aspx", "brandClassID", kid).Body);
            Assert.Equal(0, Count("brandClass where id=@p0", kid));
            Assert.Contains("存在品牌或者子分类", s.Post("/deleteBrandClass.aspx", "brandClassID", c2).Body);

            int pid = AddProduct(s, Db.Unique("pp"), int.Parse(b2), "", new byte[0]);
            // Merging moves products from b2 to b1 and then removes b2.
            Assert.Contains("合并成功", s.Post("/combineBrand.aspx", "combineFrom", b2, "combineTo", b1).Body);
            Assert.Equal(b1, Convert.ToString(Col("product", "brandID", pid)));
            Assert.Equal(0, Count("brandName where id=@p0", b2));
        }

        [Fact]
        public void J20_ClassBrandLinksCopiedToChildrenAndKeptWhileTheClassHasProducts()
        {
            Site s = new Site().AsAdmin();
            string b = Db.Unique("br");
            s.Post("/addBrandClass.aspx", "brandclassname", b);
            string c = Convert.ToString(Db.Scalar("select id from brandClass where name=@p0", b));
            s.Post("/addBrand.aspx", "parentID", c, "className", b, "sequence", "1", "memo", "m");
            string bid = Convert.ToString(Db.Scalar("select id from brandName where name=@p0", b));
            // Links the brand to the Root product class; copying then gives Kid the same link,
            // stored with the brand's name.
            Assert.Contains("添加成功", s.Post("/addProductBrand.aspx", "parentID", Root.ToString(), "brandIDS", bid).Body);
            Assert.Contains("复制成功", s.Post("/productBrandCopyToChild.aspx", "classID", Root.ToString()).Body);
            Assert.Equal(b, Db.Scalar("select name from brand where classID=@p0 and brandID=@p1", Kid, bid));
            int pid = AddProduct(s, Db.Unique("pp"), int.Parse(bid), "", new byte[0]);
            // The product AddProduct filed under Kid uses this brand, so the link is kept until
            // the product is deleted.
            Assert.Contains("存在商品", s.Post("/deleteProductBand.aspx", "classID", Kid.ToString(), "brandID", bid).Body);
            s.Get("/deleteProduct.aspx?productID=" + pid);
            Assert.Contains("删除成功", s.Post("/deleteProductBand.aspx", "classID", Kid.ToString(), "brandID", bid).Body);
            Assert.Equal(0, Count("brand where classID=@p0 and brandID=@p1", Kid, bid));
        }
    }
}
