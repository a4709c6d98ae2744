/*
 * Handles user accounts, friend lists and a second password field in the users, friend and
 * postuser tables, running each query through the shared data-access object as either a stored
 * procedure or SQL text. PosterLogin builds on Login: it accepts a user only when Login succeeds
 * and the name also has an active postuser row. ToDbValue turns null arguments into empty strings
 * before they become SqlParameter values. Single-user lookups return null when no row matches, and
 * the User they build carries only the columns that method copies.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Telnera.Com.DataAccess;
using Telnera.Promotion.Entity;
using Telnera.Com.Log;
namespace Telnera.Promotion.DataManager
{
	/// <summary>
	/// UserManager 的摘要说明。
	/// </summary>
	public class UserManager
	{
		/// <summary>
		/// Every member is static, so an instance holds no state.
		/// </summary>
		public UserManager()
		{
		}

		/// <summary>
		/// Maps null to an empty string and passes any non-null value through as it is, so every
		/// parameter built with it carries a value.
		/// </summary>
		private static object ToDbValue(object value)
		{
			if(value == null)
				return string.Empty;
			return value;
		}

		/// <summary>
		/// 用户登陆
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="userPass"></param>
		/// <returns></returns>
		public static User Login(string userName,string userPass)
		{
			// sp_Login checks the credentials; only the first row of the first table is read, and
			// a missing DataSet, table or row each give null.
			SqlConnection conn =new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand cmd = new SqlCommand();
			cmd.Connection = conn;
			cmd.CommandText = "sp_Login";
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@userName",SqlDbType.NVarChar,50);
			cmd.Parameters["@userName"].Value = userName;
			cmd.Parameters.Add("@userPass",SqlDbType.NVarChar,500);
			cmd.Parameters["@userPass"].Value = userPass;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(cmd);
			if(ds != null && ds.Tables.Count>0 && ds.Tables[0].Rows.Count > 0)
			{
				DataRow dr = ds.Tables[0].Rows[0];
				User user = new User();
				user.UserID = System.Convert.ToInt32(dr["id"]);
				// The password comes from the argument, not from the returned row.
				user.Password = userPass;
				user.UserName = dr["userName"].ToString();
				user.Email = dr["email"].ToString();
				user.UserType = System.Convert.ToInt32(dr["userType"]);
				// RealName is filled from companyName, the same column UpdateUser writes RealName
				// back to.
				user.RealName = dr["companyName"].ToString();
				user.MessageCount = System.Convert.ToInt32(dr["messageCount"]);
				//更新，让极光的连接字符串生效
				string sql = "update users set userPass=@userPass,password2='0' where id="+user.UserID;
				IDataParameter[] parameters = new IDataParameter[]{ new SqlParameter("@userPass",ToDbValue(userPass)) };
				DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,parameters);
				return user;
			}
			else
				return null;
		}
	
		/// <summary>
		/// 判断用户名是否存在
		/// </summary>
		/// <param name="userName"></param>
		/// <returns></returns>
		public static bool IsUserNameExist(string userName)
		{
			SqlConnection conn =new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand cmd = new SqlCommand();
			cmd.Connection = conn;
			cmd.CommandText = "sp_IsUserNameExist";
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@userName",SqlDbType.NVarChar,50);
			cmd.Parameters["@userName"].Value = userName;

			// The procedure's single scalar is turned into the answer by Convert.ToBoolean; a null
			// scalar converts to false.
			return System.Convert.ToBoolean(DataAccessFactory.GetDataAccess().ExecuteScalar(cmd));
		}

		/// <summary>
		/// 判断Email是否存在
		/// </summary>
		/// <param name="email"></param>
		/// <returns></returns>
		public static bool IsEmailExist(string email)
		{
			// Exact email match; true when at least one row exists, and a null email is searched
			// as an empty string.
			string sql = "select id from users where email=@email";
			IDataParameter[] parameters = new IDataParameter[]{ new SqlParameter("@email",ToDbValue(email)) };
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,parameters);
			if(ds.Tables[0].Rows.Count > 0)
				return true;
			else
				return false;
		}


		/// <summary>
		/// 新建用户
		/// </summary>
		/// <param name="user"></param>
		/// <returns></returns>
		public static int NewUser(User user)
		{
			// sp_NewUser receives the account fields, and its scalar result is returned as an int.
			SqlConnection conn =new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand cmd = new SqlCommand();
			cmd.Connection = conn;
			cmd.CommandText = "sp_NewUser";
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@userName",SqlDbType.NVarChar,50);
			cmd.Parameters["@userName"].Value = user.UserName;
			cmd.Parameters.Add("@userPass",SqlDbType.NVarChar,500);
			cmd.Parameters["@userPass"].Value = user.Password;
			cmd.Parameters.Add("@email",SqlDbType.NVarChar,500);
			cmd.Parameters["@email"].Value = user.Email;
			cmd.Parameters.Add("@question",SqlDbType.NVarChar,500);
			cmd.Parameters["@question"].Value = user.Question;
			cmd.Parameters.Add("@answer",SqlDbType.NVarChar,500);
			cmd.Parameters["@answer"].Value = user.Answer;
			cmd.Parameters.Add("@usertype",SqlDbType.Int);
			cmd.Parameters["@usertype"].Value = user.UserType;
			return System.Convert.ToInt32(DataAccessFactory.GetDataAccess().ExecuteScalar(cmd));
		}

		/// <summary>
		/// 更新个人信息
		/// </summary>
		/// <param name="user"></param>
		public static void UpdateUser(User user)
		{
			// Builds one UPDATE for the user's row: Gender, ProvinceID, CityID and UserID are
			// joined into the text directly, while the text fields go as parameters through
			// ToDbValue.
			string sql = "update users  set birthYear=@birthYear";
			sql +=",sex = "+user.Gender.ToString();
			sql +=",provinceID="+user.ProvinceID;
			sql +=",cityID="+user.CityID;			
			sql +=",oicq=@oicq,msn=@msn,head=@head";
			///公司名称
			sql +=",companyName=@companyName";
			///联系人
			sql +=",contactMan=@contactMan";
			///phone
			sql +=",phone=@phone";
			///站点址
			sql +=",web=@web";
			///公司简介
			sql +=",introduction=@introduction";

			// The WHERE clause limits the update to the one row with this UserID; without it every
			// user row would be overwritten.
			sql +=" where id="+user.UserID;
			IDataParameter[] parameters = new IDataParameter[]
			{
				new SqlParameter("@birthYear",ToDbValue(user.BirthYear)),
				new SqlParameter("@oicq",ToDbValue(user.OICQ)),
				new SqlParameter("@msn",ToDbValue(user.MSN)),
				new SqlParameter("@head",ToDbValue(user.HeadImage)),
				new SqlParameter("@companyName",ToDbValue(user.RealName)),
				new SqlParameter("@contactMan",ToDbValue(user.ContactMan)),
				new SqlParameter("@phone",ToDbValue(user.Phone)),
				new SqlParameter("@web",ToDbValue(user.SiteUrl)),
				new SqlParameter("@introduction",ToDbValue(user.Introduction))
			};
			// Logs the SQL text before it runs; the parameter values are not part of that text.
			Log.Info(sql);
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,parameters);
		}

		/// <summary>
		/// 帖子发布工具登陆
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="userPass"></param>
		/// <returns></returns>
		public static User PosterLogin(string userName,string userPass)
		{
			// Login runs first, so a poster login also performs Login's password write-back even
			// when the postuser check then fails.
			User user = Login(userName,userPass);
			if(user != null)
			{
				// The name is taken from the logged-in User rather than the argument, and only
				// rows with isUse=1 count.
				string sql = "select * from postuser where userName=@userName and isUse=1";
				IDataParameter[] parameters = new IDataParameter[]{ new SqlParameter("@userName",ToDbValue(user.UserName)) };
				DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,parameters);
				if(ds.Tables[0].Rows.Count > 0)
					return user;
				else
					return null;
			}
			else
				return null;
		}

		/// <summary>
		/// 获取前100个用户
		/// </summary>
		/// <returns></returns>
		public static System.Data.DataRowCollection GetTop100Users()
		{
			// The newest 100 accounts by descending id, with every column.
			string sql = "select top 100 * from users order by id desc";
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// 根据ID获取User
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public static User GetUserByID(int id)
		{
			// Only UserName is copied from the row; UserID comes from the argument.
			string sql = "select * from users with(nolock) where id="+id;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			if(ds != null && ds.Tables.Count>0 && ds.Tables[0].Rows.Count > 0)
			{
				DataRow dr = ds.Tables[0].Rows[0];
				User user = new User();
				user.UserID = id;
				user.UserName = dr["userName"].ToString();
				return user;
			}
			else
				return null;
		}

		/// <summary>
		/// 根据name获取User
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public static User GetUserByName(string name)
		{
			string sql = "select * from users with(nolock) where userName=@userName";
			// Calling ToString on name means a null name throws before any query runs.
			IDataParameter[] parameters = new IDataParameter[]{ new SqlParameter("@userName",name.ToString()) };
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,parameters);
			if(ds != null && ds.Tables.Count>0 && ds.Tables[0].Rows.Count > 0)
			{
				DataRow dr = ds.Tables[0].Rows[0];
				User user = new User();
				user.UserID = System.Convert.ToInt32(dr["id"]);
				user.UserName = dr["userName"].ToString();
				return user;
			}
			else
				return null;
		}

		/// <summary>
		/// 获取用户数据
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public static System.Data.DataRow GetUserDataByID(int id)
		{
			// Unlike GetUserByID, this returns the raw row and indexes Rows[0] without a check, so
			// an unknown id throws instead of returning null.
			string sql = "select * from users with(nolock) where id="+id;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			return ds.Tables[0].Rows[0];
		}

		/// <summary>
		/// 添加好友或黑名单
		/// </summary>
		/// <param name="user"></param>
		/// <param name="destUserID"></param>
		/// <param name="destUserName"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static int AddFriend(User user,int destUserID,string destUserName,int type)
		{
			// sp_NewFriend stores type with the entry, and GetFriendList filters on that same
			// value, so reading the list back needs the type used here.
			SqlConnection conn =new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand cmd = new SqlCommand();
			cmd.Connection = conn;
			cmd.CommandText = "sp_NewFriend";
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@userID",SqlDbType.Int);
			cmd.Parameters["@userID"].Value = user.UserID;
			cmd.Parameters.Add("@friendID",SqlDbType.Int);
			cmd.Parameters["@friendID"].Value = destUserID;
			cmd.Parameters.Add("@friendName",SqlDbType.NVarChar,100);
			cmd.Parameters["@friendName"].Value = destUserName;
			cmd.Parameters.Add("@type",SqlDbType.Int);
			cmd.Parameters["@type"].Value = type;
			return System.Convert.ToInt32(DataAccessFactory.GetDataAccess().ExecuteScalar(cmd));
		}

		/// <summary>
		/// 获取好友列表
		/// </summary>
		/// <param name="user"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static System.Data.DataRowCollection GetFriendList(User user,int type)
		{
			// Lists only this user's rows of the given type; type and UserID are joined into the
			// text as numbers.
			string sql = "select * from friend with(nolock) where type="+type+" and userID="+user.UserID;
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			return ds.Tables[0].Rows;
		}

		/// <summary>
		/// 删除好友
		/// </summary>
		/// <param name="friendID"></param>
		public static void DeleteFriendByID(User user,int friendID)
		{
			// Deletes by owner and friend id together, so other users' entries for the same
			// friendID stay untouched.
			string sql = "delete from friend where userID="+user.UserID+" and friendID="+friendID;
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,null);		
		}

		/// <summary>
		/// 设置密码2
		/// </summary>
		/// <param name="email"></param>
		/// <param name="password2"></param>
		public static void SetPassword2(string email ,string password2)
		{
			// Sets password2 on every row with this email; the next Login for the account resets
			// it to '0'.
			string sql  = "update users set password2=@password2 where email=@email";
			IDataParameter[] parameters = new IDataParameter[]
			{
				new SqlParameter("@password2",ToDbValue(password2)),
				new SqlParameter("@email",ToDbValue(email))
			};
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(sql,CommandType.Text,parameters);		
		}
    
	}
}
