-- Members, messages, spread records, promotion events (content) and places: tables and procedures (MariaDB).
drop table if exists users, friend, message, spread_record, content, actionpost, district, ipaddress, staticobject;

create table users (id int auto_increment primary key, userName varchar(50) not null unique, userPass varchar(500),
  password2 varchar(500) not null default '0', email varchar(500), question varchar(500), answer varchar(500),
  userType int not null default 0, sex int not null default 1, birthYear varchar(50) not null default '',
  provinceID int not null default 0, cityID int not null default 0, oicq varchar(50) not null default '',
  msn varchar(100) not null default '', head varchar(500) not null default '', companyName varchar(200) not null default '',
  contactMan varchar(100) not null default '', phone varchar(100) not null default '', web varchar(500) not null default '',
  introduction text, regTime datetime not null default current_timestamp, key(email));
create table friend (id int auto_increment primary key, userID int not null, friendID int not null,
  friendName varchar(100), type int not null default 1, insertTime datetime not null default current_timestamp, key(userID));
create table message (id int auto_increment primary key, touserID int not null, toUserName varchar(100), title varchar(500),
  content text, fromuserID int not null, fromUserName varchar(100), isRead int not null default 0,
  toDelete int not null default 0, fromDelete int not null default 0, sendTime datetime not null default current_timestamp,
  key(touserID), key(fromuserID));
create table spread_record (id int auto_increment primary key, url varchar(5000), userID int not null, userName varchar(100),
  insertDate date not null default (curdate()), insertTime datetime not null default current_timestamp, key(userName));
create table content (id int auto_increment primary key, title varchar(100), classID int not null default 0,
  provinceID int not null default 0, cityID int not null default 0, Start_Time date, End_Time date, content text,
  companyID int not null default 0, companyName varchar(200), clickNum int not null default 0,
  insertTime datetime not null default current_timestamp);
create table actionpost (id int auto_increment primary key, actionID int not null, content varchar(2000), userID int not null,
  userName varchar(100), insertTime datetime not null default current_timestamp, key(actionID));
create table district (id int primary key, parentID int not null default 0, name varchar(20), zipcode int, sequence int not null default 0);
create table ipaddress (id int auto_increment primary key, startIP bigint not null, endIP bigint not null,
  provinceID int not null default 0, cityID int not null default 0, key(startIP));
create table staticobject (id int auto_increment primary key, source varchar(500), destination varchar(500),
  insertTime datetime not null default current_timestamp);

drop procedure if exists sp_Login;
drop procedure if exists sp_IsUserNameExist;
drop procedure if exists sp_NewUser;
drop procedure if exists sp_NewFriend;
drop procedure if exists sp_NewMessage;
drop procedure if exists sp_DeteleMessageByID;
drop procedure if exists sp_UpgradeMessageRead;
drop procedure if exists sp_NewSpreadRecord;
drop procedure if exists sp_NewAction;
drop procedure if exists sp_NewActionPost;
drop procedure if exists sp_DeleteActionPost;
drop procedure if exists sp_GetActionPostByActionID;
drop procedure if exists sp_GetContentByPage;
drop procedure if exists sp_GetDistrictByIPValue;
drop procedure if exists sp_NewStaticObject;

DELIMITER //
-- The user whose stored hash is userPass, or whose mailed password2 (sendPassword.aspx) hashes to it;
-- messageCount counts the unread messages still in the inbox.
create procedure sp_Login(userName varchar(50), userPass varchar(500))
begin
  select u.id, u.userName, u.email, u.userType, u.companyName,
    (select count(*) from message m where m.touserID = u.id and m.isRead = 0 and m.toDelete = 0) as messageCount
  from users u where u.userName = userName and (u.userPass = userPass or (u.password2 <> '0' and md5(u.password2) = userPass));
end //
create procedure sp_IsUserNameExist(userName varchar(50))
begin
  select exists(select 1 from users u where u.userName = userName);
end //
create procedure sp_NewUser(userName varchar(50), userPass varchar(500), email varchar(500), question varchar(500),
  answer varchar(500), usertype int)
begin
  insert into users(userName, userPass, email, question, answer, userType) values(userName, userPass, email, question, answer, usertype);
  select last_insert_id();
end //
-- 0 when friendID is already on userID's list of this type, else the new row's id.
create procedure sp_NewFriend(userID int, friendID int, friendName varchar(100), type int)
begin
  if exists(select 1 from friend f where f.userID = userID and f.friendID = friendID and f.type = type) then
    select 0;
  else
    insert into friend(userID, friendID, friendName, type) values(userID, friendID, friendName, type);
    select last_insert_id();
  end if;
end //
create procedure sp_NewMessage(toUserID int, toUserName varchar(100), title varchar(500), content text, fromuserID int,
  fromUserName varchar(100))
begin
  insert into message(touserID, toUserName, title, content, fromuserID, fromUserName)
    values(toUserID, toUserName, title, content, fromuserID, fromUserName);
  select last_insert_id();
end //
-- direction 'to': the recipient deleted it; 'from': the sender deleted it.
create procedure sp_DeteleMessageByID(id int, direction varchar(50))
begin
  if direction = 'to' then
    update message m set m.toDelete = 1 where m.id = id;
  else
    update message m set m.fromDelete = 1 where m.id = id;
  end if;
end //
create procedure sp_UpgradeMessageRead(id int)
begin
  update message m set m.isRead = 1 where m.id = id;
end //
create procedure sp_NewSpreadRecord(url varchar(5000), userID int, UserName varchar(100))
begin
  insert into spread_record(url, userID, userName) values(url, userID, UserName);
end //
create procedure sp_NewAction(Title varchar(100), ClassID int, ProvinceID int, CityID int, Start_Time varchar(50),
  End_Time varchar(50), content text, CompanyID int, CompanyName varchar(200))
begin
  insert into content(title, classID, provinceID, cityID, Start_Time, End_Time, content, companyID, companyName)
    values(Title, ClassID, ProvinceID, CityID, Start_Time, End_Time, content, CompanyID, CompanyName);
  select last_insert_id();
end //
create procedure sp_NewActionPost(ActionID int, content varchar(2000), UserID int, UserName varchar(100))
begin
  insert into actionpost(actionID, content, userID, userName) values(ActionID, content, UserID, UserName);
  select last_insert_id();
end //
create procedure sp_DeleteActionPost(ActionID int, postID int)
begin
  delete p from actionpost p where p.id = postID and p.actionID = ActionID;
end //
-- Page currentpage (1-based) of the event's posts, oldest first.
create procedure sp_GetActionPostByActionID(actionID int, currentpage int, pagesize int, out allpage int, out allrow int)
begin
  declare v_offset int default (greatest(currentpage, 1) - 1) * pagesize;
  select count(*) into allrow from actionpost p where p.actionID = actionID;
  set allpage = ceiling(allrow / pagesize);
  select * from actionpost p where p.actionID = actionID order by p.id limit v_offset, pagesize;
end //
-- Page currentpage of the events, newest first; an id of 0 or less and an empty keyword do not filter.
create procedure sp_GetContentByPage(cityID int, provinceID int, classID int, keyword varchar(500), currentpage int,
  pagesize int, out allpage int, out allrow int)
begin
  declare v_offset int default (greatest(currentpage, 1) - 1) * pagesize;
  set keyword = concat('%', ifnull(keyword, ''), '%');
  select count(*) into allrow from content c where (cityID <= 0 or c.cityID = cityID) and (provinceID <= 0 or c.provinceID = provinceID)
    and (classID <= 0 or c.classID = classID) and c.title like keyword;
  set allpage = ceiling(allrow / pagesize);
  select * from content c where (cityID <= 0 or c.cityID = cityID) and (provinceID <= 0 or c.provinceID = provinceID)
    and (classID <= 0 or c.classID = classID) and c.title like keyword order by c.id desc limit v_offset, pagesize;
end //
-- The province and city of the IP range holding ipValue (outputs stay null when none does).
create procedure sp_GetDistrictByIPValue(ipValue bigint, out provinceID int, out provinceName varchar(20), out cityID int,
  out cityName varchar(20))
begin
  select i.provinceID, p.name, i.cityID, c.name into provinceID, provinceName, cityID, cityName
  from ipaddress i left join district p on p.id = i.provinceID left join district c on c.id = i.cityID
  where ipValue between i.startIP and i.endIP order by i.endIP - i.startIP limit 1;
end //
create procedure sp_NewStaticObject(source varchar(500), destination varchar(500))
begin
  insert into staticobject(source, destination) values(source, destination);
end //
DELIMITER ;
