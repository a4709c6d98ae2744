/*
 * Declares the database operations a caller can run, each offered as overloads taking either
 * command text with a command type and optional parameters, or a prepared IDbCommand;
 * DataAccessManager hands out implementations of it by name.
 */
namespace Telnera.Com.DataAccess
{
    using System.Data;

    public interface IDataAccess
    {
        /// <summary>
        /// Read-only; SqlDataAccess receives its value in the constructor.
        /// </summary>
        string ConnectionString
        {
            get;
        }

        DataSet ExecuteDataSet(string commandText, CommandType commandType, IDataParameter[] parameters);

        DataSet ExecuteDataSet(IDbCommand command);

        /// <summary>
        /// The returned reader can hold its connection open; with SqlDataAccess, closing the reader
        /// also closes the connection, so callers must close or dispose it.
        /// </summary>
        IDataReader ExecuteReader(string commandText, CommandType commandType);

        IDataReader ExecuteReader(string commandText, CommandType commandType, IDataParameter[] parameters);

        IDataReader ExecuteReader(IDbCommand command);

        object ExecuteScalar(string commandText, CommandType commandType);

        object ExecuteScalar(string commandText, CommandType commandType, IDataParameter[] parameters);

        /// <summary>
        /// SqlDataAccess requires commands passed to these overloads to be SqlCommand instances
        /// with a Connection set.
        /// </summary>
        object ExecuteScalar(IDbCommand command);

        int ExecuteNonQuery(string commandText, CommandType commandType);

        int ExecuteNonQuery(string commandText, CommandType commandType, IDataParameter[] parameters);

        int ExecuteNonQuery(IDbCommand command);

        /// <summary>
		/// 运行指定命令类型和SQL语句，将结果填充到DataSet。
		/// </summary>
		/// <param name="commandText">T-SQL语句。</param>
        /// <param name="commandType">命令类型。</param>
		/// <param name="dataSet">填充数据集中的第一个表，表默认名，如果有多个表，表名依次是Table1，Table2， Table3…。</param>
        void FillDataSet(string commandText, CommandType commandType, DataSet dataSet);

        /// <summary>
		/// 运行指定命令类型和SQL语句，将结果填充到DataSet，并设置填充数据集中各表的表名。
		/// </summary>
		/// <param name="commandText">T-SQL语句。</param>
        /// <param name="commandType">命令类型。</param>
		/// <param name="dataSet">填充数据集中的第一个表，表默认名，如果有多个表，表名依次是Table1，
		/// Table2， Table3…。</param>
		/// <param name="tableNames">依次设置填充数据集中各表的表名。</param>
        void FillDataSet(string commandText, CommandType commandType, DataSet dataSet, string[] tableNames);

        /// <summary>
        /// Passing null for parameters behaves like the overloads without them.
        /// </summary>
        void FillDataSet(string commandText, CommandType commandType, IDataParameter[] parameters, DataSet dataSet);

        void FillDataSet(string commandText, CommandType commandType, IDataParameter[] parameters, DataSet dataSet, string[] tableNames);

        /// <summary>
        /// Any tableNames entry that is null or empty makes SqlDataAccess throw ArgumentException
        /// before the query runs.
        /// </summary>
        void FillDataSet(IDbCommand command, DataSet dataSet, string[] tableNames);
    }
}
