/*
 * Integration tests drive the product-side managers against the database and the data they keep in
 * static members: products, the product class tree, BBS classes, brand classes and brands,
 * class-brand links, comments with tags and replies, images and information links. The helpers
 * create uniquely named classes, products and brands, and Ids reads an id column out of any list
 * of rows. Several checks read static members such as ProductClasses, Brands and
 * PromotionProducts, so a test calls Refresh or Init, or rereads a class from ProductClasses, when
 * it needs them to see database changes.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using Telnera.Com.Entity;
using Telnera.Promotion.DataManager;
using Telnera.Promotion.Entity;
using Xunit;

namespace Telnera.Tests
{
    /// <summary>Products, the class tree, brands, comments/tags, images and information links (issue 6).</summary>
    public class ProductDataTests
    {
        /// <summary>
        /// Shared author for every write that needs a user.
        /// </summary>
        static readonly User Writer = new User { UserID = 1, UserName = "tester" };

        /// <summary>
        /// xUnit builds a new instance per test, so this query runs before each test.
        /// </summary>
        public ProductDataTests() { Db.Scalar("select 1"); }

        static int Id(ProductClass pc) { return (int)pc.ID.Value; }

        static ProductClass NewClass(int parentID, string name)
        {
            // The parent is a stub with only an ID; the class is then read back from
            // ProductClasses, so callers get the stored object with its real Parent and Level.
            var pc = new ProductClass { Name = Db.Unique(name), Parent = new ProductClass { ID = new Numeric(parentID) } };
            int id = ProductClassManager.NewProductClass(pc);
            return ProductClassManager.ProductClasses[new Numeric(id)];
        }

        static int NewProduct(ProductClass pc, string name, int brandID = 0)
        {
            return ProductManager.NewProduct(new Product { Name = name, Factory = "F", Money = 19.5, Class = pc, ImagePath = "",
                URL = "u", Description = "d", AddUser = Writer, BrandID = brandID });
        }

        static int[] Ids(IEnumerable rows, string col = "id")
        {
            // Reads one int column, id unless told otherwise, from each DataRow of any row list.
            return rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[col])).ToArray();
        }

        static int NewBrand(int brandClassID, string name)
        {
            Assert.True(BrandManager.NewBrand(new Brand { ClassID = brandClassID, Name = name, Memo = "" }));
            // NewBrand only reports success, so the id is looked up by the unique name.
            return Convert.ToInt32(Db.Scalar("select id from brandName where name=@p0", name));
        }

        [Fact]
        public void ProductsListedReadUpdatedAndDeleted()
        {
            var root = NewClass(0, "root");
            var kid = NewClass(Id(root), "kid");
            string name = Db.Unique("Pb");
            int a = NewProduct(kid, Db.Unique("Pa")), b = NewProduct(kid, name);
            var p = ProductManager.GetProductByID(b);
            Assert.Equal(name, p.Name);
            Assert.Equal(19.5, p.Money);
            Assert.Equal(Id(root), Id(p.Class.Parent));
            int pages = 0, count = 0;
            // Two products, one per page: page 2 holds a, so the listing is newest first, and
            // level 1 with the root's id reaches products of its child class.
            Assert.Equal(new[] { a }, Ids(ProductManager.GetProductByPage(1, Id(root), 2, 1, ref pages, ref count)));
            Assert.Equal(new[] { 2, 2 }, new[] { pages, count });
            // Page 3 of a two-product list is empty.
            Assert.Empty(ProductManager.GetProductByPage(2, Id(kid), 3, 1, ref pages, ref count));
            Assert.Equal(new[] { b, a }, Ids(ProductManager.GetNewestProduct(2, Id(kid))));
            Assert.Equal(new[] { b }, Ids(ProductManager.GetProductByNameAndFactory(name, "F")));
            Assert.Equal(new[] { b }, Ids(ProductManager.GetProductListByKeyword(name)));
            // The only other product in the class is the related one; b itself is not listed.
            Assert.Equal(new[] { a }, Ids(ProductManager.GetRelateProduct(b)));
            ProductManager.UpdateClickNum(a);
            // After one click on a, the hot list puts a before b.
            Assert.Equal(new[] { a, b }, Ids(ProductManager.GetHotProduct(1, Id(root), 0)));
            p.Money = 19.99;
            ProductManager.UpdateProduct(p, Writer);
            Assert.Equal(19.99, Convert.ToDouble(ProductManager.GetProductDRByID(b)["money"]));
            // Updating with money 0 keeps the stored 19.99.
            p.Money = 0;
            ProductManager.UpdateProduct(p, Writer);
            Assert.Equal(19.99, Convert.ToDouble(ProductManager.GetProductDRByID(b)["money"]));
            p.Description = new string('d', 1500);
            ProductManager.UpdateProduct(p, Writer);
            // A 1500-character description is stored whole.
            Assert.Equal(1500, ProductManager.GetProductDRByID(b)["description"].ToString().Length);
            DataRow path = ProductClassMemory.GetClassDRByClassID(Id(kid));
            for (int i = 0; i < 20; i++)   // requests missing the same class at once
            {
                ProductClassManager.Refresh();
                // Each round refreshes the class data and then has four threads read the same
                // class together.
                System.Threading.Tasks.Parallel.For(0, 4, j => ProductClassMemory.GetClassDRByClassID(Id(kid)));
            }
            // The path row read before the loop lists root in class1, kid in class2 and DBNull in
            // class3 for a two-level class.
            Assert.Equal(new object[] { Id(root), Id(kid), DBNull.Value }, new[] { path["class1"], path["class2"], path["class3"] });
            ProductManager.DeleteProductByID(a);
            Assert.Null(ProductManager.GetProductByID(a));
        }

        [Fact]
        public void PromotionAndKeywordCachesOfProducts()
        {
            var pc = NewClass(0, "promo");
            var rnd = new Random();
            // Two random letters from r to y, so runs do not share this product name.
            string key = "" + (char)('r' + rnd.Next(8)) + (char)('r' + rnd.Next(8));
            int id = NewProduct(pc, "Q" + key + Db.Unique("x"));
            // Clears every product's promotion flag so the promotion list starts empty.
            Db.Exec("update product set isPromotion=0");
            Assert.Empty(ProductManager.PromotionProducts);
            ProductManager.SetProductPromotion(id, 1);
            Assert.Equal(new[] { id }, Ids(ProductManager.PromotionProducts));
            // Init is called once the product exists, so the keyword lookup below can find it.
            ProductManager.Init();
            ArrayList related = ProductManager.GetRelateProduct(key + "zz", "~~", "~~");
            Assert.Contains(id, Ids(related));
            // A query sharing only the key prefix and differing in the other arguments returns the
            // very same ArrayList, so results are cached and shared between such queries.
            Assert.Same(related, ProductManager.GetRelateProduct(key, "~~q", "~~"));
            ProductManager.SetProductPromotion(id, 0);
            Assert.Empty(ProductManager.PromotionProducts);
        }

        [Fact]
        public void ClassTreeCombineMergeAndShowFirst()
        {
            var r1 = NewClass(0, "r1");
            var r2 = NewClass(0, "r2");
            var c = NewClass(Id(r1), "c");
            var g = NewClass(Id(c), "g");
            int p = NewProduct(g, Db.Unique("T"));
            int pages = 0, count = 0;
            Assert.Equal(Id(r1), Convert.ToInt32(ProductClassMemory.GetClassDRByClassID(Id(g))["class1"]));
            // ClassTreeCombine moves c and its subtree under r2: g's class1 becomes r2 and its
            // level stays 3.
            ProductClassManager.ClassTreeCombine(Id(c), Id(r2));
            Assert.Equal(Id(r2), Convert.ToInt32(ProductClassMemory.GetClassDRByClassID(Id(g))["class1"]));
            Assert.Equal(Id(r2), Id(ProductClassManager.ProductClasses[c.ID].Parent));
            Assert.Equal(3, ProductClassManager.ProductClasses[g.ID].Level);
            ProductManager.GetProductByPage(1, Id(r2), 1, 10, ref pages, ref count);
            Assert.Equal(1, count);
            // ClassTreeMerge removes c and lifts g one level, under r1, with its product.
            ProductClassManager.ClassTreeMerge(Id(c), Id(r1));
            Assert.Null(ProductClassManager.ProductClasses[c.ID]);
            Assert.Equal(2, ProductClassManager.ProductClasses[g.ID].Level);
            Assert.Equal(new[] { p }, Ids(ProductManager.GetProductByPage(2, Id(g), 1, 10, ref pages, ref count)));
            Assert.Equal(new[] { Id(g) }, Ids(ProductClassManager.GetChildClass(Id(r1))));
            // CombineProductClass moves g's products into r1.
            ProductClassManager.CombineProductClass(Id(g), Id(r1));
            Assert.Equal(Id(r1), Convert.ToInt32(ProductManager.GetProductDRByID(p)["classID"]));
            int x = Id(NewClass(Id(r2), "x")), y = Id(NewClass(Id(r2), "y"));
            // BBSClassManager calls act on the same classes: y is shown first and listed before x.
            BBSClassManager.ClassShowFirst(y);
            Assert.Equal(new[] { y }, ProductClassManager.GetShowFirst(Id(r2)).Cast<ProductClass>().Select(Id).ToArray());
            Assert.Equal(new[] { y, x }, Ids(BBSClassManager.GetChildClass(Id(r2))));
            BBSClassManager.ClassHideFirst(y);
            BBSClassManager.ClassHideFirst(x);
            // Hiding both empties the show-first list, yet y stays before x among the children.
            Assert.Empty(ProductClassManager.GetShowFirst(Id(r2)));
            Assert.Equal(new[] { y, x }, Ids(BBSClassManager.GetChildClass(Id(r2))));
            // Combine removes x from both the BBS name lookup, which then returns "", and
            // ProductClasses.
            BBSClassManager.Combine(x, Id(r2));
            Assert.Equal("", BBSClassManager.GetClassNameByID(x));
            Assert.Null(ProductClassManager.ProductClasses[new Numeric(x)]);
            string name = Db.Unique("ren");
            // An update carrying only ID and Name renames r2, which stays among the first-level
            // classes.
            ProductClassManager.UpdateProductClass(new ProductClass { ID = r2.ID, Name = name });
            Assert.Equal(name, ProductClassManager.ProductClasses[r2.ID].Name);
            Assert.Contains(ProductClassManager.ProductClasses[r2.ID], ProductClassManager.GetFirstLevel().Cast<ProductClass>());
        }

        [Fact]
        public void BbsClassWritesKeepBothClassListsInTreeOrderAndDeleteRefusesWhileItHoldsChildrenOrProducts()
        {
            string name = Db.Unique("bbs");
            BBSClassManager.NewClass(name);
            int id = Convert.ToInt32(Db.Scalar("select id from bbsClass where className=@p0", name));
            Assert.Equal(name, BBSClassManager.GetClassNameByID(id));
            BBSClassManager.UpdateClassName(id, name + "2");
            Assert.Equal(name + "2", BBSClassManager.GetClassNameByID(id));
            // A class made through BBSClassManager appears in ProductClasses under the same id,
            // and a rename shows in both.
            Assert.Equal(name + "2", ProductClassManager.ProductClasses[new Numeric(id)].Name);
            BBSClassManager.UpdateSequence(id, -1);
            BBSClassManager.NewClass(name + "b");
            int b = Convert.ToInt32(Db.Scalar("select id from bbsClass where className=@p0", name + "b"));
            Assert.Equal(name + "b", ProductClassManager.ProductClasses[new Numeric(b)].Name);
            Func<int[]> order = () => Ids(BBSClassManager.GetClass()).Where(i => i == id || i == b).ToArray();
            // GetClass follows the sequence values: id at -1 comes before b, and after its
            // sequence is set to 1 it comes after b.
            Assert.Equal(new[] { id, b }, order());
            BBSClassManager.UpdateSequence(id, 1);
            Assert.Equal(new[] { b, id }, order());
            var child = NewClass(id, "ch");
            // DeleteClass returns 2 for a class with a child class and 1 for one holding products.
            Assert.Equal(2, BBSClassManager.DeleteClass(id));
            NewProduct(child, Db.Unique("D"));
            Assert.Equal(1, BBSClassManager.DeleteClass(Id(child)));
        }

        [Fact]
        public void BrandClassesAndBrandsRefuseDuplicatesAndUsedOnes()
        {
            string n = Db.Unique("bc");
            Assert.True(BrandClassManager.NewBrandClass(n));
            // A repeated brand class name is refused with false, and so is a repeated child name.
            Assert.False(BrandClassManager.NewBrandClass(n));
            int bc = Convert.ToInt32(Db.Scalar("select id from brandClass where name=@p0", n));
            Assert.True(BrandClassManager.NewChildBrandClass(bc, n + "c"));
            Assert.False(BrandClassManager.NewChildBrandClass(bc, n + "c"));
            int child = Ids(BrandClassManager.GetBrandClassesByParent(bc)).Single();
            // Renaming the child to a name another brand class already uses is refused.
            Assert.False(BrandClassManager.Update(child, n));
            Assert.True(BrandClassManager.Update(child, n + "d"));
            // A brand class with a child cannot be deleted.
            Assert.False(BrandClassManager.Delete(bc));

            string bn = Db.Unique("brand");
            int b = NewBrand(child, bn);
            // A repeated brand name is refused, and a brand class holding a brand cannot be
            // deleted.
            Assert.False(BrandManager.NewBrand(new Brand { ClassID = child, Name = bn }));
            Assert.False(BrandClassManager.Delete(child));
            Assert.Equal(bn, BrandManager.Brands[b].Name);
            Assert.Equal(new[] { b }, Ids(BrandManager.GetBrandByClass(child)));
            Assert.Equal(new[] { b }, Ids(BrandManager.GetBrandByClass(0, bn)));
            Assert.True(BrandManager.UpdateBrand(b, bn + "r"));
            Assert.Equal(bn + "r", BrandManager.Brands[b].Name);
            int b2 = NewBrand(child, bn + "2");
            // Renaming b2 to the name b already has is refused.
            Assert.False(BrandManager.UpdateBrand(b2, bn + "r"));
            Assert.True(BrandManager.CreateRelation(b, bc));
            Assert.False(BrandManager.CreateRelation(b, bc));
            // CreateRelation links b to a second class once; GetClassByBrand joins both class
            // names with |, and removing the child link leaves only the parent's name.
            Assert.Equal(new[] { n, n + "d" }, BrandManager.GetClassByBrand(b).Split('|').OrderBy(s => s.Length).ToArray());
            Assert.True(BrandManager.Delete(child, b));
            Assert.Equal(n, BrandManager.GetClassByBrand(b));

            int p = NewProduct(NewClass(0, "bp"), Db.Unique("B"), b);
            // Delete(bc, b) is refused once a product uses b.
            Assert.False(BrandManager.Delete(bc, b));
            // Combine moves b's products to b2 and drops b from Brands; b2, now in use, refuses
            // deletion.
            Assert.True(BrandManager.Combine(b, b2));
            Assert.Null(BrandManager.Brands[b]);
            Assert.Equal(b2, Convert.ToInt32(ProductManager.GetProductDRByID(p)["brandID"]));
            Assert.False(BrandManager.Delete(b2));
        }

        [Fact]
        public void ClassBrandsFollowProductsAndCopies()
        {
            string cb = Db.Unique("cb");
            Assert.True(BrandClassManager.NewBrandClass(cb));
            int b = NewBrand(Convert.ToInt32(Db.Scalar("select id from brandClass where name=@p0", cb)), Db.Unique("cbrand"));
            var root = NewClass(0, "br");
            var kid = NewClass(Id(root), "bk");
            Assert.Null(kid.Parent.Brands[b]);
            NewProduct(kid, Db.Unique("K"), b);
            // Adding a product with brand b to kid adds b to its parent's Brands at once.
            Assert.NotNull(kid.Parent.Brands[b]);
            ProductClassManager.Refresh();
            // After Refresh the reloaded root still has b, so the link was stored.
            Assert.NotNull(ProductClassManager.ProductClasses[root.ID].Brands[b]);
            // kid is read again so the object comes from the refreshed data.
            kid = ProductClassManager.ProductClasses[kid.ID];
            var pb = new ProductBrand { Class = kid, Brand = BrandManager.Brands[b] };
            // The first NewProductBrand succeeds, a repeat is refused, and deleting this pair is
            // refused.
            Assert.True(ProductBrandManager.NewProductBrand(pb));
            Assert.False(ProductBrandManager.NewProductBrand(pb));
            Assert.False(ProductBrandManager.DeleteProductBrand(pb));
            Assert.Equal(new[] { b }, Ids(BrandManager.GetBrandByClass(2, Id(kid)), "brandID"));
            var grand = NewClass(Id(kid), "bg");
            // UpdateToChild copies kid's brands down to the new grandchild.
            BrandManager.UpdateToChild(Id(kid));
            Assert.Equal(new[] { b }, Ids(ProductBrandManager.GetBrandByClassID(Id(grand)), "brandID"));
            // UpdateToFront copies them up to the root.
            BrandManager.UpdateToFront(Id(kid));
            Assert.Equal(new[] { b }, Ids(BrandManager.GetBrandByClassID(Id(root))));
            Assert.NotNull(BrandManager.GetBrandByClassID2(Id(root))[b]);
            var other = NewClass(0, "bo");
            NewProduct(other, Db.Unique("O"), b);
            // InitBrand builds a class's brand list from the brands of its products.
            BrandManager.InitBrand(Id(other));
            Assert.Equal(new[] { b }, Ids(ProductBrandManager.GetBrandByClassID(Id(other)), "brandID"));
            // For grand, which has no products, deletion succeeds and empties its list.
            Assert.True(ProductBrandManager.DeleteProductBrand(new ProductBrand { Class = grand, Brand = pb.Brand }));
            Assert.Empty(ProductBrandManager.GetBrandByClassID(Id(grand)));
        }

        [Fact]
        public void CommentsRepliesTagsAndLists()
        {
            var root = NewClass(0, "cr");
            var kid = NewClass(Id(root), "ck");
            int pid = NewProduct(kid, Db.Unique("C"));
            string tag = Db.Unique("tg");
            var c = new ProductComment { ProductID = pid, Score = 4, Money = 12, BuyTime = "2020", Title = "t", Comment = "body",
                Tag = tag + " " + tag + "b", ImageList = "", Writer = new User { UserID = new Random().Next(1000000, int.MaxValue), UserName = "w" } };
            int c1 = ProductCommentManager.NewProductComment(c);
            // The same object is saved again with one tag, score 2 and an explicit insert time.
            c.Tag = tag; c.Score = 2; c.InsertTime = "2020-01-02 7:05:09";
            int c2 = ProductCommentManager.NewProductComment(c);
            var p = ProductManager.GetProductByID(pid);
            // Scores 4 and 2 give a CommentCount of 2 and an average Score of 3.
            Assert.Equal(new[] { 2.0, 3.0 }, new[] { p.CommentCount, p.Score });

            DataRow[] tags = CommentTagManager.GetCommentTag(1, Id(root)).Cast<DataRow>().ToArray();
            Assert.Equal(new[] { tag, tag + "b" }, tags.Select(r => r["keyword"].ToString()).OrderBy(s => s).ToArray());
            int tagID = Convert.ToInt32(tags.First(r => r["keyword"].ToString() == tag)["id"]);
            Assert.Equal(tag, CommentTagManager.GetTagByID(tagID));
            Assert.Contains("'" + tag + "b'", CommentTagManager.GetCommentTagByProductID(pid));
            Assert.NotEmpty(CommentTagManager.GetTopCommentTag());
            int pages = 0, rows = 0, all = 0;
            // Both comments carry tag; c1 is listed before c2.
            Assert.Equal(new[] { c1, c2 }, Ids(ProductCommentManager.GetCommentByTagID(tagID, 1, 10, ref pages)));
            Assert.Equal(new[] { c1 }, Ids(ProductCommentManager.GetLatestProductComment(1, 1, ref pages, ref rows)));
            // With one comment per page the latest is c1 and the page count equals the row count.
            Assert.True(rows >= 2 && pages == rows);

            // A reply is a comment with a Parent; the second argument is an account name saved
            // with it.
            int re = ProductCommentManager.NewProductCommentReply(new ProductComment { Parent = new ProductComment { ID = c2 }, Comment = "re", Writer = Writer }, "acc");
            ProductCommentManager.UpdateReply(new ProductComment { ID = re, Comment = "re2" }, "acc2");
            DataRowCollection thread = ProductCommentManager.GetCommentByID(c2);
            // c2's thread is the comment followed by its reply.
            Assert.Equal(new[] { c2, re }, Ids(thread));
            Assert.Equal("re2|acc2", thread[1]["comment"] + "|" + thread[1]["accountName"]);
            Assert.Equal(new[] { c2 }, Ids(ProductCommentManager.GetCommentByProductID(pid, 1, 1, 1, ref pages, ref rows, ref all)));
            // Reported counts are 2 pages, 2 rows and 3 in all, so the reply counts only in the
            // last.
            Assert.Equal(new[] { 2, 2, 3 }, new[] { pages, rows, all });
            Assert.Equal(new[] { c1 }, Ids(ProductCommentManager.GetCommentByProductID(pid, 0, 1, 1, ref pages, ref rows, ref all)));
            Assert.Equal(new[] { c1, c2 }, Ids(ProductCommentManager.GetProductCommentByClass(1, Id(root), 0, 1, 10, ref pages)));
            Assert.Equal(new[] { c1 }, Ids(ProductCommentManager.GetProductCommentByKeyword(tag + "b", 2, Id(kid), 0, 1, 10, ref pages, ref rows)));
            Assert.Empty(ProductCommentManager.GetProductCommentByKeyword(tag, 0, 1, 3, 10, ref pages, ref rows));
            // An empty page still reports 1 page and 2 rows.
            Assert.Equal(new[] { 1, 2 }, new[] { pages, rows });
            Assert.Equal(new[] { c1 }, Ids(ProductCommentManager.GetRelateComment(c2)));

            c.ID = c1; c.Score = 5; c.Comment = "edited"; c.InsertTime = "";
            ProductCommentManager.UpdateProductComment(c);
            // The edit runs with an empty InsertTime; UpdateInsertTime then sets the date
            // explicitly.
            ProductCommentManager.UpdateInsertTime(c1, "2019-05-06 01:02:03");
            Assert.Equal(new object[] { "edited", new DateTime(2019, 5, 6, 1, 2, 3) }, new[] { ProductCommentManager.GetCommentByID(c1)[0]["comment"], ProductCommentManager.GetCommentByID(c1)[0]["insertTime"] });
            ProductCommentManager.UpdateCommentStatus(c2, 1);
            // Status 1 puts c2 on the hot list.
            Assert.Contains(c2, Ids(ProductCommentManager.GetLatestHotProductComment()));
            ProductCommentManager.UpdateCommentStatus(c1, 2);
            Assert.Equal(new[] { c2 }, Ids(ProductCommentManager.GetCommentByUserID(c.Writer.UserID, 1, 1, ref pages)));
            Assert.Equal(2, pages);
            // With c1 at status 2 the score is c2's 2 alone, so c1 no longer counts toward the
            // average.
            Assert.Equal(2.0, ProductManager.GetProductByID(pid).Score);

            ProductCommentManager.DeletCommentByID(c2);
            Assert.Empty(ProductCommentManager.GetCommentByID(c2));
            Assert.Empty(ProductCommentManager.GetCommentByTagID(tagID, 1, 10, ref pages));
            // Once c2 is deleted the comment count falls to 0, c1 at status 2 not being counted
            // either.
            Assert.Equal(0, ProductManager.GetProductByID(pid).CommentCount);
        }

        [Fact]
        public void ImagesRepliesAndInformationLinks()
        {
            int pid = NewProduct(NewClass(0, "im"), Db.Unique("I"));
            int i1 = ProductImageManager.NewProductImage(new ProductImage { ProductID = pid, Path = "a.jpg", Title = "t", Writer = Writer });
            int i2 = ProductImageManager.NewProductImage(new ProductImage { ProductID = pid, Path = "b.jpg", Writer = Writer });
            // An entry with ParentID and Memo is a reply to i1, not a product image.
            int re = ProductImageManager.NewProductImage(new ProductImage { ParentID = i1, Memo = "nice", Writer = Writer });
            Assert.Equal("a.jpg", ProductImageManager.GetProductImageByID(i1)["path"]);
            Assert.Equal(new[] { re }, Ids(ProductImageManager.GetProductImageReplyByImageID(i1)));
            int pages = 0, count = 0;
            // Two images, one per page: page 2 holds i1, and ImageCount counts both images but not
            // the reply.
            Assert.Equal(new[] { i1 }, Ids(ProductImageManager.GetProductImageByProductID(pid, 2, 1, ref pages)));
            Assert.Equal(2, pages);
            Assert.Equal(2, ProductManager.GetProductByID(pid).ImageCount);
            ProductImageManager.DeleteProductImageByID(i1);
            // Deleting i1 removes its replies too.
            Assert.Empty(ProductImageManager.GetProductImageReplyByImageID(i1));
            Assert.Equal(new[] { i2 }, Ids(ProductImageManager.GetProductImageByProductID(pid, 1, 10, ref pages)));

            int f1 = ProductInfoManager.NewProductInfo(new ProductInfo { ProductID = pid, Title = "t", URL = "http://a", Writer = Writer });
            int f2 = ProductInfoManager.NewProductInfo(new ProductInfo { ProductID = pid, Title = "u", URL = "http://b", Writer = Writer });
            // Info links come newest first; a page size of 5 fits both on one page.
            Assert.Equal(new[] { f2, f1 }, Ids(ProductInfoManager.GetProductInfoByProductID(pid, 1, 5, ref pages, ref count)));
            Assert.Equal(new[] { 1, 2 }, new[] { pages, count });
        }
    }
}
