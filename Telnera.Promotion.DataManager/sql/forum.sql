-- Forum tables and procedures (callers: BBSTopicManager, BBSPostManager, TopicTagManager, BBSSecondClassManager,
-- BBSThirdClassManager, BBSDistrictManager, BBSBlockManager, PostUserManager, ForumManager).
drop table if exists bbstopic, bbspost, bbskeyword, topickeyword, bbssecondclass, bbsthirdclass, bbsblock, bbsdistrict, postuser, board;
create table bbstopic (id int auto_increment primary key, title varchar(100) not null default '', classID int not null default 0,
  childType int not null default 0, createType int not null default 0, userID int not null default 0, userName varchar(100) not null default '',
  expressionImage varchar(50) not null default '', content longtext, keyword varchar(100) not null default '',
  longkeyword varchar(1000) not null default '', zipcode int not null default 0, imagePath varchar(500) not null default '',
  clickNum int not null default 0, replyNum int not null default 0, istop int not null default 0, status int not null default 0,
  inserttime datetime not null default current_timestamp, lastupdatetime datetime not null default current_timestamp, key (classID));
create table bbspost (id int auto_increment primary key, topicID int not null, userID int not null default 0, userName varchar(100) not null default '',
  expressionImage varchar(50) not null default '', content longtext, status int not null default 0,
  inserttime datetime not null default current_timestamp, key (topicID));
create table bbskeyword (id int auto_increment primary key, keyword varchar(100) not null);
create table topickeyword (topicID int not null, keywordID int not null, classID int not null default 0, primary key (topicID, keywordID), key (keywordID));
create table bbssecondclass (ID int auto_increment primary key, ClassName varchar(1000) not null default '', Memo varchar(500) not null default '',
  Sequence int, classLevel int not null default 1, ParentID int, classType int not null default 0,
  treesequence varchar(1000) not null default '', IsUse int not null default 0);
create table bbsthirdclass (id int auto_increment primary key, parentID int not null default 0, className varchar(1000) not null default '',
  sequence int not null default 0, IsUse int not null default 0);
create table bbsblock (id int auto_increment primary key, name varchar(100) not null default '', sequence int not null default 0);
create table bbsdistrict (districtID int auto_increment primary key, districtName varchar(50) not null default '', zipcode int not null default 0,
  sequence int not null default 0, isUse int not null default 0);
create table postuser (id int auto_increment primary key, userName varchar(100) not null, userType int not null default 0, isUse int not null default 0);
create table board (boardid int auto_increment primary key, boardName varchar(100) not null default '');

drop procedure if exists sp_LinkTopicKeyword;
drop procedure if exists sp_NewTopic;
drop procedure if exists sp_UpdateTopic;
drop procedure if exists sp_DeleteTopic;
drop procedure if exists sp_UpdateTopicTime;
drop procedure if exists sp_GetTopicByClassID;
drop procedure if exists sp_GetTopicByTagID;
drop procedure if exists sp_GetTopicBySearch;
drop procedure if exists sp_GetClassicTopic;
drop procedure if exists sp_GetRelateTopic;
drop procedure if exists sp_NewPost;
drop procedure if exists sp_DeletePost;
drop procedure if exists sp_GetPostByTopicID;
drop procedure if exists sp_UpdatePostTime;
drop procedure if exists sp_UpdatePostUser;
drop procedure if exists sp_GetTopicTag;
drop procedure if exists sp_NewBBSClass;
drop procedure if exists sp_UpdateBBSClass;
drop procedure if exists sp_GetBBSChildClass;
drop procedure if exists sp_CombineSecondClass;
drop procedure if exists sp_BBSClassTreeCombine;
drop procedure if exists sp_BBSClassTreeMerge;
drop procedure if exists sp_BBSClassTreeSequenceRestruct;
drop procedure if exists sp_ClearTopicClass;
drop procedure if exists sp_NewDistrict;

DELIMITER //
-- Links the topic to a tag (bbskeyword, made when new) for each word of its keyword (space or comma separated).
create procedure sp_LinkTopicKeyword(topicID int)
begin
  declare v varchar(1000);
  declare w varchar(100);
  declare k int;
  select trim(replace(t.keyword, ',', ' ')) into v from bbstopic t where t.id = topicID;
  delete from topickeyword where topickeyword.topicID = topicID;
  while v <> '' do
    set w = substring_index(v, ' ', 1), v = trim(substring(v, char_length(w) + 1)), k = null;
    select b.id into k from bbskeyword b where b.keyword = w limit 1;
    if k is null then insert into bbskeyword(keyword) values (w); set k = last_insert_id(); end if;
    insert ignore into topickeyword(topicID, keywordID, classID) select topicID, k, t.classID from bbstopic t where t.id = topicID;
  end while;
end //

create procedure sp_NewTopic(Title varchar(100), ClassID int, CreateType int, UserID int, UserName varchar(100),
  ExpressionImage varchar(50), content longtext, keyword varchar(100), zipcode int)
begin
  declare v_id int;
  insert into bbstopic(title, classID, createType, userID, userName, expressionImage, content, keyword, longkeyword, zipcode)
    values (Title, ClassID, CreateType, UserID, UserName, ifnull(ExpressionImage, ''), content, ifnull(keyword, ''), ifnull(keyword, ''), zipcode);
  set v_id = last_insert_id();
  call sp_LinkTopicKeyword(v_id);
  select v_id as id;
end //

create procedure sp_UpdateTopic(topicID int, Title varchar(100), classID int, CreateType int, content longtext, keyword varchar(100))
begin
  update bbstopic t set t.title = Title, t.classID = classID, t.createType = CreateType, t.content = content,
    t.keyword = ifnull(keyword, ''), t.longkeyword = ifnull(keyword, ''), t.lastupdatetime = now() where t.id = topicID;
  call sp_LinkTopicKeyword(topicID);
end //

create procedure sp_DeleteTopic(topicID int)
begin
  delete from bbspost where bbspost.topicID = topicID;
  delete from topickeyword where topickeyword.topicID = topicID;
  delete from bbstopic where id = topicID;
end //

create procedure sp_UpdateTopicTime(topicID int, inserTime varchar(50))
  update bbstopic t set t.inserttime = inserTime where t.id = topicID //

create procedure sp_GetTopicByClassID(classID int, currentpage int, pagesize int, out allpage int, out allrow int)
begin
  declare v_off int default (currentpage - 1) * pagesize;
  select count(*) into allrow from bbstopic t where t.classID = classID;
  set allpage = ceil(allrow / pagesize);
  select * from bbstopic t where t.classID = classID order by t.lastupdatetime desc, t.id desc limit v_off, pagesize;
end //

create procedure sp_GetTopicByTagID(tagID int, currentpage int, pagesize int, out allpage int)
begin
  declare v_off int default (currentpage - 1) * pagesize;
  select ceil(count(*) / pagesize) into allpage from topickeyword k where k.keywordID = tagID;
  select t.* from bbstopic t join topickeyword k on k.topicID = t.id where k.keywordID = tagID
    order by t.lastupdatetime desc, t.id desc limit v_off, pagesize;
end //

-- searchType (lower case): content, username, keyword; anything else searches the title.
create procedure sp_GetTopicBySearch(keyword varchar(50), searchType varchar(50), currentpage int, pagesize int, out allpage int, out allrow int)
begin
  declare v_off int default (currentpage - 1) * pagesize;
  drop temporary table if exists found;
  create temporary table found as select t.id from bbstopic t where case searchType when 'content' then t.content
    when 'username' then t.userName when 'keyword' then t.longkeyword else t.title end like concat('%', keyword, '%');
  select count(*) into allrow from found;
  set allpage = ceil(allrow / pagesize);
  select t.* from bbstopic t join found f on f.id = t.id order by t.lastupdatetime desc, t.id desc limit v_off, pagesize;
  drop temporary table found;
end //

-- Classic: more than 50 replies, as GetTopClassicTopic.
create procedure sp_GetClassicTopic(currentpage int, pagesize int, out allpage int, out allrow int)
begin
  declare v_off int default (currentpage - 1) * pagesize;
  select count(*) into allrow from bbstopic t where t.replyNum > 50;
  set allpage = ceil(allrow / pagesize);
  select * from bbstopic t where t.replyNum > 50 order by t.lastupdatetime desc, t.id desc limit v_off, pagesize;
end //

-- Up to 10 other topics sharing a tag with the topic, newest activity first.
create procedure sp_GetRelateTopic(topicID int)
  select t.* from bbstopic t where t.id <> topicID and t.id in (select b.topicID from topickeyword a join topickeyword b
    on a.keywordID = b.keywordID where a.topicID = topicID) order by t.lastupdatetime desc limit 10 //

create procedure sp_NewPost(topicID int, UserID int, UserName varchar(100), ExpressionImage varchar(50), content longtext)
begin
  declare v_id int;
  insert into bbspost(topicID, userID, userName, expressionImage, content) values (topicID, UserID, UserName, ifnull(ExpressionImage, ''), content);
  set v_id = last_insert_id();
  update bbstopic t set t.replyNum = t.replyNum + 1, t.lastupdatetime = now() where t.id = topicID;
  select v_id as id;
end //

create procedure sp_DeletePost(topicID int, postID int)
begin
  declare n int;
  delete from bbspost where id = postID and bbspost.topicID = topicID;
  set n = row_count();
  update bbstopic t set t.replyNum = t.replyNum - n where t.id = topicID;
end //

create procedure sp_GetPostByTopicID(topicID int, currentpage int, pagesize int, out allpage int, out allrow int)
begin
  declare v_off int default (currentpage - 1) * pagesize;
  select count(*) into allrow from bbspost p where p.topicID = topicID;
  set allpage = ceil(allrow / pagesize);
  select * from bbspost p where p.topicID = topicID order by p.id limit v_off, pagesize;
end //

create procedure sp_UpdatePostTime(ID int, postTime varchar(200))
  update bbspost p set p.inserttime = postTime where p.id = ID //

create procedure sp_UpdatePostUser(ID int, userName varchar(200))
  update bbspost p set p.userName = userName where p.id = ID //

-- Tags whose name holds the keyword, with their topic count, most used first.
create procedure sp_GetTopicTag(keyword varchar(200), currentpage int, pagesize int, out allpage int, out allrow int)
begin
  declare v_off int default (currentpage - 1) * pagesize;
  select count(*) into allrow from bbskeyword b where b.keyword like concat('%', keyword, '%');
  set allpage = ceil(allrow / pagesize);
  select b.id, b.keyword, count(k.topicID) as count from bbskeyword b left join topickeyword k on k.keywordID = b.id
    where b.keyword like concat('%', keyword, '%') group by b.id, b.keyword order by count desc, b.id limit v_off, pagesize;
end //

-- Rebuilds classLevel and treesequence (parent's treesequence + own sequence + id) from ParentID and Sequence.
create procedure sp_BBSClassTreeSequenceRestruct()
begin
  drop temporary table if exists tree;
  create temporary table tree as with recursive r as (
    select c.ID, 1 as lvl, cast(concat(lpad(ifnull(c.Sequence, 0), 8, '0'), lpad(c.ID, 8, '0')) as char(1000)) as ts
      from bbssecondclass c where c.ParentID is null or c.ParentID not in (select ID from bbssecondclass)
    union all select c.ID, r.lvl + 1, concat(r.ts, lpad(ifnull(c.Sequence, 0), 8, '0'), lpad(c.ID, 8, '0'))
      from bbssecondclass c join r on c.ParentID = r.ID) select * from r;
  update bbssecondclass c join tree t on t.ID = c.ID set c.classLevel = t.lvl, c.treesequence = t.ts;
  drop temporary table tree;
end //

create procedure sp_NewBBSClass(parentID int, className varchar(1000), sequence int, memo varchar(500))
begin
  declare v_id int;
  insert into bbssecondclass(ClassName, Memo, Sequence, ParentID, classType, IsUse)
    select className, ifnull(memo, ''), sequence, nullif(parentID, 0), ifnull((select p.classType from bbssecondclass p where p.ID = parentID), 0), 1;
  set v_id = last_insert_id();
  call sp_BBSClassTreeSequenceRestruct();
  select v_id as id;
end //

create procedure sp_UpdateBBSClass(classID int, className varchar(50), sequence int, memo varchar(500))
begin
  update bbssecondclass c set c.ClassName = className, c.Sequence = sequence, c.Memo = ifnull(memo, '') where c.ID = classID;
  call sp_BBSClassTreeSequenceRestruct();
end //

create procedure sp_GetBBSChildClass(classID int)
  select * from bbssecondclass c where c.ParentID = classID order by c.treesequence //

-- Moves the source class's topics, tag links and third-level classes to the destination, then drops the source.
create procedure sp_CombineSecondClass(sourceID int, destinationID int)
begin
  update bbstopic t set t.classID = destinationID where t.classID = sourceID;
  update topickeyword k set k.classID = destinationID where k.classID = sourceID;
  update bbsthirdclass c set c.parentID = destinationID where c.parentID = sourceID;
  delete from bbssecondclass where ID = sourceID;
end //

-- Hangs the class (with its subtree) under a new parent (0: a root).
create procedure sp_BBSClassTreeCombine(classID int, parentID int)
begin
  update bbssecondclass c set c.ParentID = nullif(parentID, 0) where c.ID = classID;
  call sp_BBSClassTreeSequenceRestruct();
end //

-- Moves the class's topics and children into the destination and drops it.
create procedure sp_BBSClassTreeMerge(classID int, destinationID int)
begin
  update bbssecondclass c set c.ParentID = destinationID where c.ParentID = classID;
  call sp_CombineSecondClass(classID, destinationID);
  call sp_BBSClassTreeSequenceRestruct();
end //

-- Tidies the tag links: drops links of topics that are gone and sets each link's classID to its topic's class.
create procedure sp_ClearTopicClass()
begin
  delete k from topickeyword k left join bbstopic t on t.id = k.topicID where t.id is null;
  update topickeyword k join bbstopic t on t.id = k.topicID set k.classID = t.classID;
end //

create procedure sp_NewDistrict(DistrictName varchar(50))
  insert into bbsdistrict(districtName, isUse) values (DistrictName, 1) //
DELIMITER ;
