// Stand-in for the report server's client, which is not to be had: the real client hands a query
// to the report server, which runs it on the production database. This one runs the query on a
// local SQLite database that schema.sql lays out, and hands the rows back the way the server does.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Microsoft.Data.Sqlite;

namespace IntexReptServBLClient
{
    public class _IntexRptServClient
    {
        private readonly string connectionString;

        public _IntexRptServClient(string database)
        {
            connectionString = "Data Source=" + database;
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql"));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs sql with the named parameters (written :NAME in the text) and returns its rows as the
        /// first table of a DataSet, numbers as decimal. Each call has its own connection, so rows
        /// can be filled from several threads at once.
        /// </summary>
        public DataSet Execute(string sql, Dictionary<string, object> parameters)
        {
            DataTable table = new DataTable();
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    command.Parameters.AddWithValue(":" + parameter.Key, parameter.Value ?? DBNull.Value);
                }
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
            }
            DataTable result = table.Clone();
            foreach (DataColumn column in result.Columns)
            {
                if (column.DataType == typeof(long) || column.DataType == typeof(double))
                {
                    column.DataType = typeof(decimal);
                }
                else if (column.DataType == typeof(byte[]))
                {
                    // SQLite types a column whose rows hold only NULL as a blob; no table here has one.
                    column.DataType = typeof(string);
                }
            }
            foreach (DataRow row in table.Rows)
            {
                result.ImportRow(row);
            }
            DataSet set = new DataSet();
            set.Tables.Add(result);
            return set;
        }

        private SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }
    }
}
