/*
 * Implements IDataAccess for SQL Server with ADO.NET's SqlClient classes. Each overload taking
 * command text builds a new SqlConnection and SqlCommand from the stored connection string,
 * attaches any parameters, and hands off to the overload taking an IDbCommand. That overload opens
 * the connection when needed, runs the command, detaches purely input parameters on success, and
 * rethrows a SqlException as a plain Exception. ExecuteNonQuery, ExecuteScalar and ExecuteDataSet
 * close the connection in a finally block; FillDataSet leaves that to the adapter, and
 * ExecuteReader to the returned reader.
 */
namespace Telnera.Com.DataAccess
{
    using System;
    using System.Data;
    using System.Data.SqlClient;

    /// <summary>
    /// Summary description for SqlDataAccess.	
    /// </summary>
    public class SqlDataAccess : IDataAccess
    {
        /// <summary>
        /// Set once by the constructor and used by every text-based overload to build a fresh
        /// connection.
        /// </summary>
        private string m_ConnectionString;

        public string ConnectionString
        {
            get
            {
                return this.m_ConnectionString;
            }
        }

        #region SqlDataAccess

        public SqlDataAccess(string connectionString)
        {
            m_ConnectionString = connectionString;
        }

        #endregion SqlDataAccess

        #region ExecuteNonQuery

        public int ExecuteNonQuery(string commandText, CommandType commandType)
        {
            return ExecuteNonQuery(commandText, commandType, null);
        }

        public int ExecuteNonQuery(string commandText, CommandType commandType, IDataParameter[] sqlParameters)
        {
            // Each call gets its own connection, so no connection state is shared between calls on
            // the same instance.
            SqlConnection connection = new SqlConnection(m_ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
            command.CommandText = commandText;
            command.CommandType = commandType;
            if (sqlParameters != null)
            {
                this.AddParametersToCommand(command, sqlParameters);
            }
            return this.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Works whether or not the command's connection is open; a closed one is opened here, and
        /// either way the finally block closes it.
        /// </summary>
        public int ExecuteNonQuery(IDbCommand command)
        {
            int result = -1;
            try
            {
                if (command.Connection.State == ConnectionState.Closed)
                {
                    command.Connection.Open();
                }
                // For statements such as SELECT, ADO.NET reports -1 rather than a row count; for
                // INSERT, UPDATE and DELETE it returns the rows affected.
                result = command.ExecuteNonQuery();
                // Runs only after success, so on failure the parameters stay attached to the
                // command.
                this.ClearParameters(command as SqlCommand);
            }
            catch (SqlException ex)
            {
                // Callers receive a plain Exception holding only the message; the SqlException's
                // error number and stack are not passed on, and other exception types propagate
                // unchanged.
                throw new Exception(ex.Message);
            }
            finally
            {
                // This also closes a connection the caller had opened before the call.
                if (command.Connection.State == ConnectionState.Open)
                {
                    command.Connection.Close(); 
                }
            }
            return result;
        }

        #endregion ExecuteNonQuery

        #region ExecuteScalar

        public object ExecuteScalar(string commandText, CommandType commandType)
        {
            return ExecuteScalar(commandText, commandType, null);
        }

        public object ExecuteScalar(string commandText, CommandType commandType, IDataParameter[] sqlParameters)
        {
            SqlConnection connection = new SqlConnection(m_ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
            command.CommandText = commandText;
            command.CommandType = commandType;
            if (sqlParameters != null)
            {
                this.AddParametersToCommand(command, sqlParameters);
            }
            return this.ExecuteScalar(command);
        }

        public object ExecuteScalar(IDbCommand command)
        {
            object result = null;
            try
            {
                if (command.Connection.State == ConnectionState.Closed)
                {
                    command.Connection.Open();
                }
                // ADO.NET returns the first column of the first row, null when there are no rows,
                // and DBNull.Value when that cell is SQL NULL.
                result = command.ExecuteScalar();
                this.ClearParameters(command as SqlCommand);
            }
            catch (SqlException ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (command.Connection.State == ConnectionState.Open)
                {
                    command.Connection.Close(); 
                }
            }
            return result;
        }

        #endregion ExecuteScalar

        #region ExecuteReader

        public IDataReader ExecuteReader(string commandText, CommandType commandType)
        {
            return ExecuteReader(commandText, commandType, null);
        }

        public IDataReader ExecuteReader(string commandText, CommandType commandType, IDataParameter[] sqlParameters)
        {
            SqlConnection connection = new SqlConnection(m_ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
            command.CommandText = commandText;
            command.CommandType = commandType;
            if (sqlParameters != null)
            {
                this.AddParametersToCommand(command, sqlParameters);
            }
            return this.ExecuteReader(command);
        }

        public IDataReader ExecuteReader(IDbCommand command)
        {
            SqlDataReader dataReader = null;
            try
            {
                if (command.Connection.State == ConnectionState.Closed)
                {
                    command.Connection.Open();
                }
                // CloseConnection ties the connection's lifetime to the reader, so the caller must
                // close or dispose the reader to release it; the cast requires a SqlCommand.
                dataReader = (command as SqlCommand).ExecuteReader(CommandBehavior.CloseConnection);
                // Output and return-value parameters get their values only after the reader is
                // closed; ClearParameters leaves such parameters on the command so they can still
                // be read then.
                this.ClearParameters(command as SqlCommand);
            }
            catch (SqlException ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                // Only a failed call closes the connection here: the returned reader still needs it.
                if (dataReader == null)
                {
                    command.Connection.Close();
                }
            }
            return dataReader;
        }

        #endregion ExecuteReader

        #region ExecuteDataSet

        public DataSet ExecuteDataSet(string commandText, CommandType commandType)
        {
            return ExecuteDataSet(commandText, commandType, null);
        }

        public DataSet ExecuteDataSet(string commandText, CommandType commandType, IDataParameter[] sqlParameters)
        {
            SqlConnection connection = new SqlConnection(m_ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
            command.CommandText = commandText;
            command.CommandType = commandType;
            if (sqlParameters != null)
            {
                this.AddParametersToCommand(command, sqlParameters);
            }
            return this.ExecuteDataSet(command);
        }

        /// <summary>
        /// Fill opens a closed connection and closes it again itself; a connection that was already
        /// open is left open by Fill and closed in the finally block.
        /// </summary>
        public DataSet ExecuteDataSet(IDbCommand command)
        {
            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = command as SqlCommand;
            try
            {
                // With no table mappings, the result sets become tables named Table, Table1,
                // Table2 and so on in the new DataSet.
                adapter.Fill(dataSet);
                this.ClearParameters(command as SqlCommand);
            }
            catch (SqlException ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (command.Connection.State == ConnectionState.Open)
                {
                    command.Connection.Close(); 
                }
                if (adapter != null)
                {
                    adapter.Dispose(); 
                }
            }
            return dataSet;
        }

        #endregion ExecuteDataSet

        #region FillDataSet

        public void FillDataSet(string commandText, CommandType commandType, DataSet dataSet)
        {
            FillDataSet(commandText, commandType, null, dataSet, null);
        }

        public void FillDataSet(string commandText, CommandType commandType, DataSet dataSet, string[] tableNames)
        {
            FillDataSet(commandText, commandType, null, dataSet, tableNames);
        }

        public void FillDataSet(string commandText, CommandType commandType, IDataParameter[] sqlParameters, DataSet dataSet)
        {
            FillDataSet(commandText, commandType, sqlParameters, dataSet, null);
        }

        /// <summary>
        /// All four text-based FillDataSet overloads end here, with null standing for no parameters
        /// or for default table names.
        /// </summary>
        public void FillDataSet(string commandText, CommandType commandType, IDataParameter[] sqlParameters, DataSet dataSet, string[] tableNames)
        {
            SqlConnection connection = new SqlConnection(m_ConnectionString);
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
            command.CommandText = commandText;
            command.CommandType = commandType;
            if (sqlParameters != null)
            {
                this.AddParametersToCommand(command, sqlParameters);
            }
            FillDataSet(command, dataSet, tableNames);
        }

        /// <summary>
        /// Fills the caller's DataSet rather than a new one, so rows go into any existing table of
        /// the mapped name; unlike ExecuteDataSet, it does not close a connection the caller had
        /// already opened.
        /// </summary>
        public void FillDataSet(IDbCommand command, DataSet dataSet, string[] tableNames)
        {
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = command as SqlCommand;
            // A null or empty tableNames keeps the adapter's default table names.
            if (tableNames != null && tableNames.Length > 0)
            {
                string tableName = "Table";
                for (int tableIndex = 0; tableIndex < tableNames.Length; tableIndex++)
                {
                    // A null or empty name throws ArgumentException before the query runs.
                    if (tableNames[tableIndex] == null || tableNames[tableIndex].Length == 0)
                    {
                        throw new ArgumentException("提供的表名不能为空", "tableNames");
                    }
                    // Maps the adapter's default source names to the given names: for {"Orders",
                    // "Lines"}, index 0 maps Table to Orders and index 1 maps Table1 to Lines;
                    // result sets beyond the array's length keep their default names.
                    adapter.TableMappings.Add(tableName + (tableIndex == 0 ? "" : tableIndex.ToString()), tableNames[tableIndex]);
                }
            }
            try
            {
                adapter.Fill(dataSet);
                this.ClearParameters(command as SqlCommand);
            }
            catch (SqlException ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (adapter != null)
                {
                    adapter.Dispose(); 
                }
            }
        }
        #endregion

        #region

        /// <summary>
        /// Adds the caller's parameter objects themselves, not copies; SqlParameterCollection
        /// rejects a parameter that still belongs to another command and anything that is not a
        /// SqlParameter.
        /// </summary>
        private void AddParametersToCommand(SqlCommand command, IDataParameter[] sqlParameters)
        {
            for (int i = 0; i < sqlParameters.Length; i++)
            {
                command.Parameters.Add(sqlParameters[i]);
            }
        }

        /// <summary>
        /// Detaches all parameters only when every one is Input, so the same parameter objects can
        /// be added to a later command; if any is Output, InputOutput or ReturnValue, all stay
        /// attached so the caller can read results through the command. An empty collection counts
        /// as clearable.
        /// </summary>
        private void ClearParameters(SqlCommand command)
        {
            bool canClear = true;

            foreach (SqlParameter commandParameter in command.Parameters)
            {
                if (commandParameter.Direction != ParameterDirection.Input)
                {
                    canClear = false;
                    break;
                }
            }
            if (canClear)
            {
                command.Parameters.Clear();
            }
        }

        #endregion
    }
}
