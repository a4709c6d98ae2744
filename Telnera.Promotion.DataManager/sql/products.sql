-- Products, the class tree (bbsClass), brands, comments and their tags, product images and information links (MariaDB).
drop table if exists product, product2, bbsClass, productComment, keyword, commentKeyword, brand, brandName, brandClass,
  brandandclassRelation, productImage, productInfo;

-- class1..class5: the ids of the class path from the root down to classID (see fn_ClassAt).
create table product (id int auto_increment primary key, name varchar(200) not null default '', factory varchar(200) not null default '',
  money double not null default 0, minMoney double not null default 0, maxMoney double not null default 0, classID int not null default 0,
  class1 int, class2 int, class3 int, class4 int, class5 int, brandID int not null default 0, imageID int not null default 0,
  imagePath varchar(200) not null default '', imageCount int not null default 0, url varchar(500) not null default '',
  description text, userID int not null default 0, userName varchar(100) not null default '', updateUserID int,
  updateUserName varchar(100), CommentCount int not null default 0, average double not null default 0,
  latestCommentID int not null default 0, clickNum int not null default 0, isPromotion int not null default 0,
  insertTime datetime not null default current_timestamp, key(classID), key(brandID), key(name));
-- The copy of product that the related-product search reads (refilled by sp_RefreshProduct2 at site start).
create table product2 like product;
-- The product class tree; treesequence (parent's + own sequence + id) orders a class under its parent.
create table bbsClass (id int auto_increment primary key, className varchar(1000) not null default '', memo varchar(500) not null default '',
  sequence int not null default 0, classLevel int not null default 1, parentID int, ShowFirst int not null default 0,
  isUse int not null default 1, treesequence varchar(1000) not null default '', key(parentID));
-- A top-level comment has parentID 0; its replies carry its id. status: 0 awaiting review, 1 approved, 2 refused.
create table productComment (id int auto_increment primary key, productID int not null default 0, parentID int not null default 0,
  score int not null default 0, money double not null default 0, buyTime varchar(100), title varchar(200) not null default '',
  comment text, keyword varchar(500) not null default '', imageList varchar(500) not null default '', userID int not null default 0,
  userName varchar(100) not null default '', accountName varchar(100) not null default '', url varchar(500) not null default '',
  status int not null default 0, replyCount int not null default 0, replyTime datetime not null default current_timestamp,
  insertTime datetime not null default current_timestamp, key(productID), key(parentID), key(userID));
-- Comment tags, one row per tag and product class; productCount: products whose comments carry it.
create table keyword (id int auto_increment primary key, keyword varchar(100) not null, classID int not null default 0,
  class1 int, class2 int, class3 int, class4 int, class5 int, productCount int not null default 0, key(keyword));
create table commentKeyword (id int auto_increment primary key, commentID int not null, productID int not null,
  keywordID int not null, key(commentID), key(keywordID));
-- brandName: the brands; brandClass: the brand classes (tree by parentID); brandandclassRelation: brand in brand class;
-- brand: brand in product class (bbsClass).
create table brandName (id int auto_increment primary key, name varchar(200) not null default '', sequence int not null default 0,
  description text, imagePath varchar(200) not null default '', insertTime datetime not null default current_timestamp);
create table brandClass (id int auto_increment primary key, parentID int, name varchar(200) not null default '');
create table brandandclassRelation (id int auto_increment primary key, brandID int not null, classID int not null, key(classID), key(brandID));
create table brand (id int auto_increment primary key, classID int not null, brandID int not null, name varchar(200) not null default '',
  sequence int not null default 0, key(classID), key(brandID));
-- An image has parentID 0; a reply to it (memo only) carries its id.
create table productImage (id int auto_increment primary key, productID int not null default 0, parentID int not null default 0,
  path varchar(200) not null default '', title varchar(200) not null default '', memo text, userID int not null default 0,
  userName varchar(100) not null default '', replyCount int not null default 0, insertTime datetime not null default current_timestamp,
  key(productID), key(parentID));
create table productInfo (id int auto_increment primary key, productID int not null, title varchar(100) not null default '',
  url varchar(5000) not null default '', userID int not null default 0, userName varchar(100) not null default '',
  insertTime datetime not null default current_timestamp, key(productID));

drop function if exists fn_ClassAt;
drop procedure if exists sp_ProductClassRestruct;
drop procedure if exists sp_ProductClassPath;
drop procedure if exists sp_ProductCommentStat;
drop procedure if exists sp_KeywordProductCount;
drop procedure if exists sp_LinkCommentKeyword;
drop procedure if exists sp_PageComments;
drop procedure if exists sp_RefreshProduct2;
drop procedure if exists sp_NewProduct;
drop procedure if exists sp_UpdateProduct;
drop procedure if exists sp_DeleteProductByID;
drop procedure if exists sp_GetHotProduct;
drop procedure if exists sp_GetRelateProduct;
drop procedure if exists sp_GetProductByNameAndFactory;
drop procedure if exists sp_GetProductByPage;
drop procedure if exists sp_GetChildClass;
drop procedure if exists sp_NewProductClass;
drop procedure if exists sp_UpdateProductClass;
drop procedure if exists sp_CombineClass;
drop procedure if exists sp_CombineProductClass;
drop procedure if exists sp_ClassTreeCombine;
drop procedure if exists sp_ClassTreeMerge;
drop procedure if exists sp_ClassShowFirst;
drop procedure if exists sp_ClassHideFirst;
drop procedure if exists sp_GetBrandByClassID;
drop procedure if exists sp_GetBrandByClassID2;
drop procedure if exists sp_GetBrandByClassID3;
drop procedure if exists sp_NewBrand;
drop procedure if exists sp_UpdateBrand;
drop procedure if exists sp_BrandUpdateToFront;
drop procedure if exists sp_BrandUpdateToChild;
drop procedure if exists sp_InitBrand;
drop procedure if exists sp_NewProductComment;
drop procedure if exists sp_UpdateProductComment;
drop procedure if exists sp_NewProductCommentReply;
drop procedure if exists sp_UpdateCommentReply;
drop procedure if exists sp_UpdateCommentStatus;
drop procedure if exists sp_DeletCommentByID;
drop procedure if exists sp_GetCommentByID;
drop procedure if exists sp_GetCommentByProductID;
drop procedure if exists sp_GetCommentByUserID;
drop procedure if exists sp_GetCommentByTagID;
drop procedure if exists sp_GetLatestProductComment;
drop procedure if exists sp_GetProductCommentByClass;
drop procedure if exists sp_GetProductCommentByClass2;
drop procedure if exists sp_GetProductCommentByKeyword;
drop procedure if exists sp_GetProductCommentByKeyword2;
drop procedure if exists sp_GetRelateComment;
drop procedure if exists sp_NewProductImage;
drop procedure if exists sp_GetProductImageByID;
drop procedure if exists sp_DeleteProductImageByID;
drop procedure if exists sp_GetProductImageReplyByImageID;
drop procedure if exists sp_GetProductImageByProductID;
drop procedure if exists sp_NewProductInfo;
drop procedure if exists sp_GetProductInfoByProductID;

DELIMITER //
-- The id of the class at level lv on the path from the root to class cid (null when cid is above lv).
create function fn_ClassAt(cid int, lv int) returns int reads sql data
begin
  declare l int;
  declare p int;
  while cid is not null do
    set l = null, p = null;
    select c.classLevel, c.parentID into l, p from bbsClass c where c.id = cid;
    if l is null or l < lv then return null; end if;
    if l = lv then return cid; end if;
    set cid = p;
  end while;
  return null;
end //

-- Rebuilds classLevel and treesequence of bbsClass from parentID and sequence.
create procedure sp_ProductClassRestruct()
begin
  drop temporary table if exists tree;
  create temporary table tree as with recursive r as (
    select c.id, 1 as lvl, cast(concat(lpad(c.sequence + 500000, 7, '0'), lpad(c.id, 8, '0')) as char(1000)) as ts
      from bbsClass c where c.parentID is null or c.parentID not in (select id from bbsClass)
    union all select c.id, r.lvl + 1, concat(r.ts, lpad(c.sequence + 500000, 7, '0'), lpad(c.id, 8, '0'))
      from bbsClass c join r on c.parentID = r.id) select * from r;
  update bbsClass c join tree t on t.id = c.id set c.classLevel = t.lvl, c.treesequence = t.ts;
  drop temporary table tree;
end //

-- Sets class1..class5 of one product (0: every product and every tag) from its class.
create procedure sp_ProductClassPath(productID int)
begin
  update product p set p.class1 = fn_ClassAt(p.classID, 1), p.class2 = fn_ClassAt(p.classID, 2), p.class3 = fn_ClassAt(p.classID, 3),
    p.class4 = fn_ClassAt(p.classID, 4), p.class5 = fn_ClassAt(p.classID, 5) where productID = 0 or p.id = productID;
  if productID = 0 then
    update keyword k set k.class1 = fn_ClassAt(k.classID, 1), k.class2 = fn_ClassAt(k.classID, 2), k.class3 = fn_ClassAt(k.classID, 3),
      k.class4 = fn_ClassAt(k.classID, 4), k.class5 = fn_ClassAt(k.classID, 5);
  end if;
end //

-- A product's comment figures from its top-level comments that are not refused.
create procedure sp_ProductCommentStat(productID int)
  update product p join (select count(*) n, ifnull(max(c.id), 0) latest, ifnull(avg(c.score), 0) av,
    ifnull(min(nullif(c.money, 0)), 0) mi, ifnull(max(c.money), 0) ma
    from productComment c where c.productID = productID and c.parentID = 0 and c.status <> 2) s
  set p.CommentCount = s.n, p.latestCommentID = s.latest, p.average = s.av, p.minMoney = s.mi, p.maxMoney = s.ma
  where p.id = productID //

-- Recounts each tag's products.
create procedure sp_KeywordProductCount()
  update keyword kw set kw.productCount = (select count(distinct ck.productID) from commentKeyword ck where ck.keywordID = kw.id) //

-- Links a comment to a tag (keyword of its product's class, made when new) for each word of its keyword
-- (space or comma separated), then recounts the tags' products.
create procedure sp_LinkCommentKeyword(commentID int)
begin
  declare v varchar(1000);
  declare w varchar(100);
  declare k int;
  declare pid int;
  declare cls int;
  select trim(replace(replace(c.keyword, '，', ' '), ',', ' ')), c.productID, p.classID into v, pid, cls
    from productComment c join product p on p.id = c.productID where c.id = commentID;
  while v <> '' do
    set w = substring_index(v, ' ', 1), v = trim(substring(v, char_length(w) + 1)), k = null;
    select kw.id into k from keyword kw where kw.keyword = w and kw.classID = cls limit 1;
    if k is null then
      insert into keyword(keyword, classID, class1, class2, class3, class4, class5)
        values (w, cls, fn_ClassAt(cls, 1), fn_ClassAt(cls, 2), fn_ClassAt(cls, 3), fn_ClassAt(cls, 4), fn_ClassAt(cls, 5));
      set k = last_insert_id();
    end if;
    insert into commentKeyword(commentID, productID, keywordID) select commentID, pid, k
      where not exists (select 1 from commentKeyword ck where ck.commentID = commentID and ck.keywordID = k);
  end while;
  call sp_KeywordProductCount();
end //

-- Page currentpage of the comments listed in the temporary table cfound (made by the caller), with their product's
-- name and image. brushType 1: latest reply first, 3: most replies first, else newest first.
create procedure sp_PageComments(currentpage int, pagesize int, brushType int, out allpage int, out allrow int)
begin
  declare v_off int default greatest(currentpage - 1, 0) * pagesize;
  select count(*) into allrow from cfound;
  set allpage = ceil(allrow / pagesize);
  select c.*, p.name as productName, p.imagePath as productImage from cfound f join productComment c on c.id = f.id
    left join product p on p.id = c.productID
    order by if(brushType = 3, c.replyCount, 0) desc, if(brushType = 1, c.replyTime, c.insertTime) desc, c.id desc limit v_off, pagesize;
  drop temporary table cfound;
end //

create procedure sp_RefreshProduct2()
begin
  delete from product2;
  insert into product2 select * from product;
end //

create procedure sp_NewProduct(productName varchar(200), factory varchar(200), price double, classID int, imagePath varchar(200),
  url varchar(500), description text, userID int, UserName varchar(100), brandID int)
begin
  declare v_id int;
  insert into product(name, factory, money, classID, imagePath, url, description, userID, userName, brandID)
    values (productName, ifnull(factory, ''), ifnull(price, 0), classID, ifnull(imagePath, ''), ifnull(url, ''), description,
      userID, ifnull(UserName, ''), ifnull(brandID, 0));
  set v_id = last_insert_id();
  call sp_ProductClassPath(v_id);
  select v_id as id;
end //

-- updateproduct.aspx sends no price or brand (0): the stored ones stay.
create procedure sp_UpdateProduct(productID int, productName varchar(200), factory varchar(200), price double, classID int, brandID int,
  description text, userID int, userName varchar(50))
begin
  update product p set p.name = productName, p.factory = ifnull(factory, ''), p.money = if(price > 0, price, p.money), p.classID = classID,
    p.brandID = if(brandID > 0, brandID, p.brandID), p.description = description, p.updateUserID = userID, p.updateUserName = userName where p.id = productID;
  call sp_ProductClassPath(productID);
end //

-- Removes the product with its comments, replies, tag links, images and information links.
create procedure sp_DeleteProductByID(productID int)
begin
  delete from commentKeyword where commentKeyword.productID = productID;
  delete from productComment where productComment.productID = productID;
  delete from productImage where productImage.productID = productID;
  delete from productInfo where productInfo.productID = productID;
  delete from product2 where product2.id = productID;
  delete from product where product.id = productID;
  call sp_KeywordProductCount();
end //

-- The 10 most commented products, in class classID at level `level` and of brand brandID (0: any).
create procedure sp_GetHotProduct(level int, classID int, brandID int)
  select * from product p where (level <= 0 or classID <= 0 or elt(level, p.class1, p.class2, p.class3, p.class4, p.class5) = classID)
    and (brandID <= 0 or p.brandID = brandID) order by p.CommentCount desc, p.clickNum desc, p.id desc limit 10 //

-- 10 other products of the same class, most commented first.
create procedure sp_GetRelateProduct(productID int)
  select p.* from product p join product x on x.id = productID where p.classID = x.classID and p.id <> x.id
    order by p.CommentCount desc, p.id desc limit 10 //

create procedure sp_GetProductByNameAndFactory(productName varchar(200), factory varchar(500))
  select * from product p where p.name = productName and p.factory = factory //

create procedure sp_GetProductByPage(level int, classID int, currentpage int, pagesize int, out allpage int, out allrow int)
begin
  declare v_off int default greatest(currentpage - 1, 0) * pagesize;
  select count(*) into allrow from product p
    where level <= 0 or classID <= 0 or elt(level, p.class1, p.class2, p.class3, p.class4, p.class5) = classID;
  set allpage = ceil(allrow / pagesize);
  select * from product p where level <= 0 or classID <= 0 or elt(level, p.class1, p.class2, p.class3, p.class4, p.class5) = classID
    order by p.id desc limit v_off, pagesize;
end //

-- The direct children of a class (0: the first level), in their order.
create procedure sp_GetChildClass(classID int)
  select * from bbsClass c where ifnull(c.parentID, 0) = classID order by c.sequence, c.id //

create procedure sp_NewProductClass(parentID int, className varchar(1000), sequence int, memo varchar(500))
begin
  declare v_id int;
  insert into bbsClass(className, memo, sequence, parentID, isUse)
    values (ifnull(className, ''), ifnull(memo, ''), ifnull(sequence, 0), nullif(parentID, 0), 1);
  set v_id = last_insert_id();
  call sp_ProductClassRestruct();
  select v_id as id;
end //

create procedure sp_UpdateProductClass(classID int, className varchar(50), sequence int, memo varchar(500))
begin
  update bbsClass c set c.className = ifnull(className, ''), c.sequence = ifnull(sequence, 0), c.memo = ifnull(memo, '') where c.id = classID;
  call sp_ProductClassRestruct();
end //

-- Moves the products of class sourceID into destinationID (the classes stay).
create procedure sp_CombineProductClass(sourceID int, destinationID int)
begin
  update product p set p.classID = destinationID where p.classID = sourceID;
  update product p set p.class1 = fn_ClassAt(p.classID, 1), p.class2 = fn_ClassAt(p.classID, 2), p.class3 = fn_ClassAt(p.classID, 3),
    p.class4 = fn_ClassAt(p.classID, 4), p.class5 = fn_ClassAt(p.classID, 5) where p.classID = destinationID;
end //

-- Merges class sourceID into destinationID: its products, child classes, brand links and tags move there; it goes.
create procedure sp_CombineClass(sourceID int, destinationID int)
begin
  if sourceID <> destinationID then
    update product p set p.classID = destinationID where p.classID = sourceID;
    update bbsClass c set c.parentID = destinationID where c.parentID = sourceID;
    insert into brand(classID, brandID, name) select destinationID, a.brandID, a.name from brand a
      where a.classID = sourceID and a.brandID not in (select b.brandID from brand b where b.classID = destinationID);
    delete from brand where brand.classID = sourceID;
    update keyword k set k.classID = destinationID where k.classID = sourceID;
    delete from bbsClass where bbsClass.id = sourceID;
    call sp_ProductClassRestruct();
    call sp_ProductClassPath(0);
  end if;
end //

-- Hangs the class (with its subtree) under a new parent (0: a root).
create procedure sp_ClassTreeCombine(classID int, parentID int)
begin
  update bbsClass c set c.parentID = nullif(parentID, 0) where c.id = classID;
  call sp_ProductClassRestruct();
  call sp_ProductClassPath(0);
end //

create procedure sp_ClassTreeMerge(classID int, destinationID int)
  call sp_CombineClass(classID, destinationID) //

-- Shows the class first in its parent (ShowFirst = the parent's id) and puts it before its siblings.
create procedure sp_ClassShowFirst(classID int)
begin
  declare v int;
  select min(s.sequence) - 1 into v from bbsClass c join bbsClass s on s.parentID <=> c.parentID where c.id = classID;
  update bbsClass c set c.ShowFirst = ifnull(c.parentID, 0), c.sequence = v where c.id = classID;
  call sp_ProductClassRestruct();
end //

-- Takes the class off its parent's first list and puts it after its siblings.
create procedure sp_ClassHideFirst(classID int)
begin
  declare v int;
  select max(s.sequence) + 1 into v from bbsClass c join bbsClass s on s.parentID <=> c.parentID where c.id = classID;
  update bbsClass c set c.ShowFirst = 0, c.sequence = v where c.id = classID;
  call sp_ProductClassRestruct();
end //

-- The brands linked to a product class (brand), with their brandName row.
create procedure sp_GetBrandByClassID(classID int)
  select n.*, a.classID, a.brandID from brand a join brandName n on n.id = a.brandID where a.classID = classID order by n.sequence, n.name //

-- The brand ids linked to a product class or to any class under it.
create procedure sp_GetBrandByClassID2(classID int)
  with recursive t as (select c.id from bbsClass c where c.id = classID union all select c.id from bbsClass c join t on c.parentID = t.id)
  select distinct a.brandID from brand a join t on t.id = a.classID //

-- The brands (id, name) of the products in a class or under it; a product without a brand row gives a null id.
create procedure sp_GetBrandByClassID3(classID int)
  select distinct n.id, n.name from product p left join brandName n on n.id = p.brandID
    where classID in (p.class1, p.class2, p.class3, p.class4, p.class5) //

-- A new brand (brandName) in brand class classID.
create procedure sp_NewBrand(classID int, className varchar(1000), description text, imagePath varchar(200))
begin
  declare v_id int;
  insert into brandName(name, description, imagePath) values (ifnull(className, ''), description, ifnull(imagePath, ''));
  set v_id = last_insert_id();
  insert into brandandclassRelation(brandID, classID) values (v_id, classID);
  select v_id as id;
end //

-- Renames the brand (and its product-class links) and answers 1; answers 0 when another brand has the name.
create procedure sp_UpdateBrand(brandID int, Name varchar(200))
begin
  if exists (select 1 from brandName n where n.name = Name and n.id <> brandID) then
    select 0;
  else
    update brandName n set n.name = Name where n.id = brandID;
    update brand b set b.name = Name where b.brandID = brandID;
    select 1;
  end if;
end //

-- Copies the brand links of product class ID to every class above it.
create procedure sp_BrandUpdateToFront(ID int)
begin
  insert into brand(classID, brandID, name)
    with recursive t as (select c.parentID as id from bbsClass c where c.id = ID and c.parentID is not null
      union all select c.parentID from bbsClass c join t on c.id = t.id where c.parentID is not null)
    select t.id, a.brandID, a.name from brand a join t where a.classID = ID
      and not exists (select 1 from brand b where b.classID = t.id and b.brandID = a.brandID);
end //

-- Copies the brand links of product class ID to every class under it.
create procedure sp_BrandUpdateToChild(ID int)
begin
  insert into brand(classID, brandID, name)
    with recursive t as (select c.id from bbsClass c where c.parentID = ID union all select c.id from bbsClass c join t on c.parentID = t.id)
    select t.id, a.brandID, a.name from brand a join t where a.classID = ID
      and not exists (select 1 from brand b where b.classID = t.id and b.brandID = a.brandID);
end //

-- Links product class classID to the brands of the products in it or under it.
create procedure sp_InitBrand(classID int)
  insert into brand(classID, brandID, name) select distinct classID, n.id, n.name from product p join brandName n on n.id = p.brandID
    where classID in (p.class1, p.class2, p.class3, p.class4, p.class5)
      and not exists (select 1 from brand b where b.classID = classID and b.brandID = n.id) //

-- insertTime: the given time, or now when empty.
create procedure sp_NewProductComment(productID int, score int, money double, buyTime varchar(100), title varchar(200),
  comment varchar(5000), keyword varchar(500), imageList varchar(500), userID int, UserName varchar(100), insertTime varchar(100),
  url varchar(500))
begin
  declare v_id int;
  insert into productComment(productID, score, money, buyTime, title, comment, keyword, imageList, userID, userName, url, insertTime, replyTime)
    values (productID, ifnull(score, 0), ifnull(money, 0), buyTime, ifnull(title, ''), comment, ifnull(keyword, ''), ifnull(imageList, ''),
      userID, ifnull(UserName, ''), ifnull(url, ''), ifnull(nullif(insertTime, ''), now()), ifnull(nullif(insertTime, ''), now()));
  set v_id = last_insert_id();
  call sp_LinkCommentKeyword(v_id);
  call sp_ProductCommentStat(productID);
  select v_id as id;
end //

create procedure sp_UpdateProductComment(commentID int, score int, money double, buyTime varchar(100), comment varchar(5000),
  imageList varchar(500), insertTime varchar(100))
begin
  declare v_pid int;
  update productComment c set c.score = ifnull(score, 0), c.money = ifnull(money, 0), c.buyTime = buyTime, c.comment = comment,
    c.imageList = ifnull(imageList, ''), c.insertTime = ifnull(nullif(insertTime, ''), c.insertTime) where c.id = commentID;
  select c.productID into v_pid from productComment c where c.id = commentID;
  call sp_ProductCommentStat(v_pid);
end //

-- A reply (on the parent's product); the parent counts it and takes its time as the latest reply.
create procedure sp_NewProductCommentReply(parentID int, reply varchar(5000), userID int, UserName varchar(100), accountName varchar(100))
begin
  declare v_id int;
  insert into productComment(productID, parentID, comment, userID, userName, accountName)
    select c.productID, c.id, reply, userID, ifnull(UserName, ''), ifnull(accountName, '') from productComment c where c.id = parentID;
  set v_id = last_insert_id();
  update productComment c set c.replyCount = c.replyCount + 1, c.replyTime = now() where c.id = parentID;
  select v_id as id;
end //

create procedure sp_UpdateCommentReply(commentID int, comment varchar(5000), accountName varchar(100))
  update productComment c set c.comment = comment, c.accountName = ifnull(accountName, '') where c.id = commentID //

create procedure sp_UpdateCommentStatus(commentID int, status int)
begin
  declare v_pid int;
  update productComment c set c.status = status where c.id = commentID;
  select c.productID into v_pid from productComment c where c.id = commentID;
  call sp_ProductCommentStat(v_pid);
end //

-- Removes a comment with its replies and tag links (a reply: just it, and its parent counts one less).
create procedure sp_DeletCommentByID(commentID int)
begin
  declare v_pid int;
  declare v_parent int;
  select c.productID, c.parentID into v_pid, v_parent from productComment c where c.id = commentID;
  delete from productComment where productComment.id = commentID or productComment.parentID = commentID;
  delete from commentKeyword where commentKeyword.commentID = commentID;
  update productComment c set c.replyCount = greatest(c.replyCount - 1, 0) where c.id = v_parent;
  call sp_KeywordProductCount();
  call sp_ProductCommentStat(v_pid);
end //

-- The comment, then its replies.
create procedure sp_GetCommentByID(id int)
  select c.*, p.name as productName, p.imagePath as productImage from productComment c left join product p on p.id = c.productID
    where c.id = id or c.parentID = id order by c.parentID, c.id //

-- allRow: the product's listed comments; allComment: those with their replies.
create procedure sp_GetCommentByProductID(productID int, brushtype int, currentpage int, pagesize int, out allpage int, out allRow int,
  out allComment int)
begin
  select count(*) into allComment from productComment c left join productComment t on t.id = c.parentID
    where c.productID = productID and c.status <> 2 and (c.parentID = 0 or t.status <> 2);
  drop temporary table if exists cfound;
  create temporary table cfound as select c.id from productComment c where c.productID = productID and c.parentID = 0 and c.status <> 2;
  call sp_PageComments(currentpage, pagesize, brushtype, allpage, allRow);
end //

create procedure sp_GetCommentByUserID(userID int, currentpage int, pagesize int, out allpage int)
begin
  declare v_n int;
  drop temporary table if exists cfound;
  create temporary table cfound as select c.id from productComment c where c.userID = userID and c.parentID = 0;
  call sp_PageComments(currentpage, pagesize, 0, allpage, v_n);
end //

create procedure sp_GetCommentByTagID(tagID int, currentpage int, pagesize int, out allpage int)
begin
  declare v_n int;
  drop temporary table if exists cfound;
  create temporary table cfound as select distinct c.id from productComment c join commentKeyword k on k.commentID = c.id
    where k.keywordID = tagID and c.status <> 2;
  call sp_PageComments(currentpage, pagesize, 0, allpage, v_n);
end //

create procedure sp_GetLatestProductComment(currentpage int, pagesize int, out allpage int, out allrow int)
begin
  drop temporary table if exists cfound;
  create temporary table cfound as select c.id from productComment c where c.parentID = 0 and c.status <> 2;
  call sp_PageComments(currentpage, pagesize, 0, allpage, allrow);
end //

-- Comments on the products of class classID at level `level`.
create procedure sp_GetProductCommentByClass(level int, classID int, brushType int, currentpage int, pagesize int, out allpage int)
begin
  call sp_GetProductCommentByClass2(level, classID, 0, brushType, currentpage, pagesize, allpage);
end //

-- As above, of brand brandID; 0 (level, class or brand) leaves that filter off.
create procedure sp_GetProductCommentByClass2(level int, classID int, brandID int, brushType int, currentpage int, pagesize int,
  out allpage int)
begin
  declare v_n int;
  drop temporary table if exists cfound;
  create temporary table cfound as select c.id from productComment c join product p on p.id = c.productID
    where c.parentID = 0 and c.status <> 2 and (brandID <= 0 or p.brandID = brandID)
      and (level <= 0 or classID <= 0 or elt(level, p.class1, p.class2, p.class3, p.class4, p.class5) = classID);
  call sp_PageComments(currentpage, pagesize, brushType, allpage, v_n);
end //

-- Comments whose tags (keyword) contain the keyword, in class classID at level `level` (0: any).
create procedure sp_GetProductCommentByKeyword(keyword varchar(50), level int, classID int, brushType int, currentpage int,
  pagesize int, out allpage int, out rowCount int)
begin
  drop temporary table if exists cfound;
  create temporary table cfound as select c.id from productComment c join product p on p.id = c.productID
    where c.parentID = 0 and c.status <> 2 and c.keyword like concat('%', keyword, '%')
      and (level <= 0 or classID <= 0 or elt(level, p.class1, p.class2, p.class3, p.class4, p.class5) = classID);
  call sp_PageComments(currentpage, pagesize, brushType, allpage, rowCount);
end //

-- As above, of brand brandID (0: any).
create procedure sp_GetProductCommentByKeyword2(keyword varchar(50), brandID int, brushType int, currentpage int, pagesize int,
  out allpage int, out rowCount int)
begin
  drop temporary table if exists cfound;
  create temporary table cfound as select c.id from productComment c join product p on p.id = c.productID
    where c.parentID = 0 and c.status <> 2 and c.keyword like concat('%', keyword, '%') and (brandID <= 0 or p.brandID = brandID);
  call sp_PageComments(currentpage, pagesize, brushType, allpage, rowCount);
end //

-- The 10 latest other comments on the same product.
create procedure sp_GetRelateComment(commentID int)
  select c.*, p.name as productName, p.imagePath as productImage from productComment c join productComment x on x.id = commentID
    left join product p on p.id = c.productID
    where c.productID = x.productID and c.id <> x.id and c.parentID = 0 and c.status <> 2 order by c.id desc limit 10 //

-- A new image (parentID 0: the product counts it and shows it) or a reply to image parentID (on its product).
create procedure sp_NewProductImage(productID int, parentID int, path varchar(200), title varchar(200), memo varchar(5000), userID int,
  UserName varchar(100))
begin
  declare v_id int;
  declare v_pid int default productID;
  if parentID > 0 then select i.productID into v_pid from productImage i where i.id = parentID; end if;
  insert into productImage(productID, parentID, path, title, memo, userID, userName)
    values (ifnull(v_pid, 0), ifnull(parentID, 0), ifnull(path, ''), ifnull(title, ''), memo, userID, ifnull(UserName, ''));
  set v_id = last_insert_id();
  if parentID > 0 then
    update productImage i set i.replyCount = i.replyCount + 1 where i.id = parentID;
  else
    update product p set p.imageCount = p.imageCount + 1, p.imageID = v_id where p.id = productID;
  end if;
  select v_id as id;
end //

create procedure sp_GetProductImageByID(id int)
  select i.*, p.name as productName from productImage i left join product p on p.id = i.productID where i.id = id //

-- Removes the image (with its replies) or the reply, and updates the counts.
create procedure sp_DeleteProductImageByID(id int)
begin
  declare v_pid int;
  declare v_parent int;
  select i.productID, i.parentID into v_pid, v_parent from productImage i where i.id = id;
  delete from productImage where productImage.id = id or productImage.parentID = id;
  if v_parent > 0 then
    update productImage i set i.replyCount = greatest(i.replyCount - 1, 0) where i.id = v_parent;
  else
    update product p set p.imageCount = (select count(*) from productImage i where i.productID = v_pid and i.parentID = 0),
      p.imageID = (select ifnull(max(i.id), 0) from productImage i where i.productID = v_pid and i.parentID = 0) where p.id = v_pid;
  end if;
end //

create procedure sp_GetProductImageReplyByImageID(imageID int)
  select * from productImage i where i.parentID = imageID order by i.id //

create procedure sp_GetProductImageByProductID(productID int, currentpage int, pagesize int, out allpage int)
begin
  declare v_off int default greatest(currentpage - 1, 0) * pagesize;
  select ceil(count(*) / pagesize) into allpage from productImage i where i.productID = productID and i.parentID = 0;
  select * from productImage i where i.productID = productID and i.parentID = 0 order by i.id desc limit v_off, pagesize;
end //

create procedure sp_NewProductInfo(productID int, title varchar(100), url varchar(5000), userID int, UserName varchar(100))
begin
  insert into productInfo(productID, title, url, userID, userName) values (productID, ifnull(title, ''), ifnull(url, ''), userID, ifnull(UserName, ''));
  select last_insert_id() as id;
end //

create procedure sp_GetProductInfoByProductID(productID int, currentpage int, pagesize int, out allpage int, out allrow int)
begin
  declare v_off int default greatest(currentpage - 1, 0) * pagesize;
  select count(*) into allrow from productInfo i where i.productID = productID;
  set allpage = ceil(allrow / pagesize);
  select * from productInfo i where i.productID = productID order by i.id desc limit v_off, pagesize;
end //
DELIMITER ;
