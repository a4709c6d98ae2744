/*
 * Reads and writes rows of the message table, each tied to one sending user and one receiving
 * user. Creating, deleting and marking messages read go through stored procedures, run with typed
 * parameters by the shared data-access object; the two read methods build plain SQL text and
 * return raw DataRow results. Each method fetches the data-access object from DataAccessFactory on
 * every call and keeps no state of its own, so the methods can be called in any order.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Telnera.Com.DataAccess;
using Telnera.Promotion.Entity;

namespace Telnera.Promotion.DataManager
{
	/// <summary>
	/// MessageManager 的摘要说明。
	/// </summary>
	public class MessageManager
	{
		///	<summary>新建待机消息</summary>
		public static int NewMessage(Message message)
		{
			// The connection is built from the factory's connection string and only attached to
			// the command; this method never opens it itself, that is left to the data-access
			// call.
			SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand command = new SqlCommand();
			command.Connection = conn;
			command.CommandText = "sp_NewMessage";
			command.CommandType = System.Data.CommandType.StoredProcedure;			
			command.Parameters.Add("@toUserID",SqlDbType.Int);
			// Both ToUser and FromUser must be non-null, or reading UserID throws before anything
			// is sent to the database.
			command.Parameters["@toUserID"].Value = message.ToUser.UserID;
			command.Parameters.Add("@toUserName",SqlDbType.NVarChar,100);
			command.Parameters["@toUserName"].Value = message.ToUser.UserName;
			command.Parameters.Add("@title",SqlDbType.NVarChar,500);
			command.Parameters["@title"].Value = message.Title;
			command.Parameters.Add("@content",SqlDbType.NVarChar,8000);
			command.Parameters["@content"].Value = message.Content;
			command.Parameters.Add("@fromuserID",SqlDbType.Int);
			command.Parameters["@fromuserID"].Value = message.FromUser.UserID;
			command.Parameters.Add("@fromUserName",SqlDbType.NVarChar,100);
			command.Parameters["@fromUserName"].Value = message.FromUser.UserName;

			// The first value the procedure returns is converted to int and returned as the
			// result; a null scalar becomes 0.
			return System.Convert.ToInt32(DataAccessFactory.GetDataAccess().ExecuteScalar(command));
		}

		///	<summary>获取消息</summary>
		///	<param name="user">接收或者发送者</param>
		///	<param name="direction">待机盒哦传送方向</param>
		public static DataRowCollection GetMessage(User user,MessageDirection direction)
		{
			// The default query lists messages sent to the user that the receiver has not flagged
			// toDelete, newest id first.
			string sql = "select * from message where toDelete<>1 and touserID=" + user.UserID.ToString() + " order by id desc";
			// Only MessageDirection.To switches to the messages the user sent, skipping those the
			// sender flagged fromDelete.
			if(direction == MessageDirection.To)
				sql = "select * from message where fromDelete<>1 and fromuserID=" + user.UserID.ToString() + " order by id desc";
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			// Only the first table's rows are returned; when nothing matches the collection is
			// empty.
			return ds.Tables[0].Rows;
		}

		///	<summary>通过ID获取消息</summary>
		///	<param name="id">消息ID</param>
		public static DataRow GetMessageByID(int id)
		{
			string sql = "select * from message where id=" + id.ToString();
			DataSet ds = DataAccessFactory.GetDataAccess().ExecuteDataSet(sql,CommandType.Text,null);
			// If no message has this id, Rows[0] throws IndexOutOfRangeException instead of
			// returning null.
			return ds.Tables[0].Rows[0];
		}

		///	<summary>通过ID删除消息</summary>
		///	<param name="id">消息ID</param>
		public static void DeteleMessageByID(MessageDirection direction,int id)
		{	
			SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand command = new SqlCommand();
			command.Connection = conn;
			command.CommandText = "sp_DeteleMessageByID";
			command.CommandType = System.Data.CommandType.StoredProcedure;			
			command.Parameters.Add("@id",SqlDbType.Int);
			command.Parameters["@id"].Value = id;

			command.Parameters.Add("@direction",SqlDbType.NVarChar,50);
			// From sends "to" and any other direction sends "from"; for example, deleting an entry
			// read by GetMessage with From, which lists touserID rows, passes "to".
			if(direction == MessageDirection.From)
				command.Parameters["@direction"].Value="to";
			else
				command.Parameters["@direction"].Value="from";

			DataAccessFactory.GetDataAccess().ExecuteNonQuery(command);
		}

		///	<summary>升级待机消息为已读</summary>
		///	<param name="id">消息ID</param>
		public static void UpgradeMessageRead(int id)
		{
			SqlConnection conn = new SqlConnection(DataAccessFactory.GetDataAccess().ConnectionString);
			SqlCommand command = new SqlCommand();
			command.Connection = conn;
			command.CommandText = "sp_UpgradeMessageRead";
			command.CommandType = System.Data.CommandType.StoredProcedure;			
			command.Parameters.Add("@id",SqlDbType.Int);
			command.Parameters["@id"].Value = id;
			// The row count is not checked, so an unknown id passes without error.
			DataAccessFactory.GetDataAccess().ExecuteNonQuery(command);
		}
	}
}
