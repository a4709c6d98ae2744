/*
 * Tests exercise the data access object that DataAccessManager returns for the "database" name:
 * inserts and parameterised updates, scalar results for missing rows and NULL columns, readers,
 * DataSet filling with default and caller-chosen table names, stored procedure calls with output
 * parameters, and the exception raised when a statement fails. Each test first goes through
 * Data(), which touches Db so its static initialiser has already run IOC.Initialize. Tests that
 * write rows work in their own table named by Db.Unique, so rows from earlier runs don't change
 * the counts asserted.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Telnera.Com.DataAccess;
using Xunit;

namespace Telnera.Tests
{
    /// <summary>
    /// J28: SqlDataAccess through DataAccessManager, over the SQL Server stand-in.
    /// </summary>
    public class DataAccessTests
    {
        static IDataAccess Data()
        {
            // Calling into Db forces its static field init to run IOC.Initialize before
            // DataAccessManager is asked for anything; the returned name is not used.
            Db.Unique("");
            return DataAccessManager.GetDataAccess("database");
        }

        static string NewTable()
        {
            // Db.Unique gives a name no other test or run has used, so each table starts empty and
            // the row counts below hold; the test doesn't drop the table afterwards.
            string table = Db.Unique("dat_");
            Data().ExecuteNonQuery("create table " + table + "(id int, name nvarchar(50), price float)", CommandType.Text);
            return table;
        }

        [Fact]
        public void WritesAndReadsRows()
        {
            IDataAccess data = Data();
            string table = NewTable();
            // The multi-row insert reports 2 affected rows; the second row's price is NULL, which
            // the DBNull check below reads back.
            Assert.Equal(2, data.ExecuteNonQuery("insert into " + table + " values(1,'甲',1.5),(2,'乙',null)", CommandType.Text));
            // Values go in as @name and @id parameters; only the row with id 2 matches, so 1 row
            // is affected.
            Assert.Equal(1, data.ExecuteNonQuery("update " + table + " set name=@name where id=@id", CommandType.Text,
                new IDataParameter[] { new SqlParameter("@name", "丙"), new SqlParameter("@id", 2) }));
            Assert.Equal(2, Convert.ToInt32(data.ExecuteScalar("select count(*) from " + table, CommandType.Text)));
            // No matching row gives null from ExecuteScalar, while a matching row whose column is
            // NULL gives DBNull.Value, and the two cases are told apart here.
            Assert.Null(data.ExecuteScalar("select id from " + table + " where id=3", CommandType.Text));
            Assert.Equal(DBNull.Value, data.ExecuteScalar("select price from " + table + " where id=2", CommandType.Text));
            // The using block disposes the reader; a second Read returning false shows that top 1
            // limited the result to one row.
            using (IDataReader reader = data.ExecuteReader("select top 1 name from " + table + " where id=2", CommandType.Text))
            {
                Assert.True(reader.Read());
                Assert.Equal("丙", reader.GetString(0));
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void FillsDataSetsByTableName()
        {
            IDataAccess data = Data();
            string table = NewTable();
            data.ExecuteNonQuery("insert into " + table + " values(1,'a',2.5)", CommandType.Text);
            // Two statements in one batch give two result sets; when no names are given they come
            // back as tables Table and Table1.
            string sql = "select * from " + table + "; select 7 as n";
            DataSet ds = data.ExecuteDataSet(sql, CommandType.Text, null);
            Assert.Equal(2.5, Convert.ToDouble(ds.Tables["Table"].Rows[0]["price"]));
            Assert.Equal(7, Convert.ToInt32(ds.Tables["Table1"].Rows[0]["n"]));

            DataSet named = new DataSet();
            // Names are applied to the result sets in order, so the select * set becomes rows and
            // the single-value set becomes number.
            data.FillDataSet(sql, CommandType.Text, named, new string[] { "rows", "number" });
            Assert.Equal("a", named.Tables["rows"].Rows[0]["name"]);
            Assert.Equal(1, named.Tables["number"].Rows.Count);

            DataSet plain = new DataSet();
            data.FillDataSet(sql, CommandType.Text, plain);
            Assert.Equal(2, plain.Tables.Count);

            DataSet untouched = new DataSet();
            // An empty name among the table names makes FillDataSet throw ArgumentException, and
            // the DataSet passed in gets no tables, so a failed fill leaves it as it was.
            Assert.Throws<ArgumentException>(() => data.FillDataSet(sql, CommandType.Text, untouched, new string[] { "rows", "" }));
            Assert.Empty(untouched.Tables);
        }

        [Fact]
        public void CallsProceduresWithOutputParameters()
        {
            IDataAccess data = Data();
            // create or replace lets the test run again over an earlier run's procedure; it
            // doubles a, echoes s and returns two rows, a and a + 1.
            data.ExecuteNonQuery("create or replace procedure sp_DataAccessProbe(in a int, in s nvarchar(20), out twice int, out echo nvarchar(20)) "
                + "begin set twice = a * 2; set echo = s; select a as v union all select a + 1; end", CommandType.Text);
            SqlCommand command = new SqlCommand("sp_DataAccessProbe", new SqlConnection(data.ConnectionString));
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@a", SqlDbType.Int).Value = 21;
            command.Parameters.Add("@s", SqlDbType.NVarChar, 20).Value = "回声";
            command.Parameters.Add("@twice", SqlDbType.Int).Direction = ParameterDirection.Output;
            command.Parameters.Add("@echo", SqlDbType.NVarChar, 20).Direction = ParameterDirection.Output;
            // With a = 21 the procedure returns rows 21 and 22, so the table holds 2 rows, and
            // twice comes back as 42.
            DataSet ds = data.ExecuteDataSet(command);
            Assert.Equal(2, ds.Tables[0].Rows.Count);
            // output parameters keep the whole collection so the caller reads them
            Assert.Equal(42, Convert.ToInt32(command.Parameters["@twice"].Value));
            Assert.Equal("回声", command.Parameters["@echo"].Value);

            // This command has only input parameters, and after ExecuteScalar its Parameters
            // collection is empty, unlike the procedure command above, which kept its output
            // parameters.
            SqlCommand input = new SqlCommand("select @a + 1", new SqlConnection(data.ConnectionString));
            input.Parameters.Add("@a", SqlDbType.Int).Value = 1;
            Assert.Equal(2, Convert.ToInt32(data.ExecuteScalar(input)));
            Assert.Empty(input.Parameters);
        }

        [Fact]
        public void FailingStatementThrowsServerMessage()
        {
            // Assert.Throws matches the exact type, so the failure must surface as a plain
            // Exception, not a subclass, with a message that names the missing table.
            Exception ex = Assert.Throws<Exception>(() => Data().ExecuteNonQuery("insert into dat_no_such_table values(1)", CommandType.Text));
            Assert.Contains("dat_no_such_table", ex.Message);
        }
    }
}
