// Stand-in for System.Data.OleDb and the company's SQL Server behind it: Mono does not implement
// OLE DB and no SQL Server is here. The commands run on the SQLite file that the connection
// string's Data Source names, through Microsoft.Data.Sqlite; its Provider tells SQL Server from
// Access, and the rest (catalog, user) is ignored. SqlServerDialect gives SQLite the SQL Server and
// Access parts of the SQL. Only the members that the project calls are here.
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace Stubs.OleDb
{
    public class OleDbConnection
    {
        internal readonly SqliteConnection Sqlite;
        private readonly bool access;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder oleDb = new DbConnectionStringBuilder { ConnectionString = connectionString };
            oleDb.TryGetValue("Data Source", out object file);
            oleDb.TryGetValue("Provider", out object provider);
            access = Convert.ToString(provider).IndexOf("SQL", StringComparison.OrdinalIgnoreCase) < 0;
            Sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Convert.ToString(file) }.ToString());
        }

        public void Open()
        {
            Sqlite.Open();
            SqlServerDialect.AddFunctions(Sqlite, access);
        }

        public void Close() => Sqlite.Close();
    }

    public class OleDbCommand
    {
        private readonly SqliteCommand command;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            command = connection.Sqlite.CreateCommand();
            command.CommandText = SqlServerDialect.Rewrite(cmdText);
        }

        /// <summary>null when there is no row, DBNull for a NULL value.</summary>
        public object ExecuteScalar()
        {
            using (SqliteDataReader reader = command.ExecuteReader())
                return reader.Read() && reader.FieldCount > 0 ? OleDbDataReader.Value(reader, 0) : null;
        }

        public int ExecuteNonQuery() => command.ExecuteNonQuery();

        public OleDbDataReader ExecuteReader() => new OleDbDataReader(command.ExecuteReader());

        public OleDbDataReader ExecuteReader(CommandBehavior behavior) => new OleDbDataReader(command.ExecuteReader(behavior));

        internal SqliteDataReader ExecuteSqliteReader() => command.ExecuteReader();
    }

    public class OleDbDataReader
    {
        private readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public bool Read() => reader.Read();

        public object this[string name] => Value(reader, reader.GetOrdinal(name));

        public void Close() => reader.Close();

        /// <summary>
        /// SQLite keeps bit and datetime columns as integers and text; they come back as bool and
        /// DateTime, as SQL Server gives them.
        /// </summary>
        internal static object Value(SqliteDataReader reader, int i)
        {
            if (reader.IsDBNull(i))
                return DBNull.Value;
            switch (reader.GetDataTypeName(i).ToUpperInvariant())
            {
                case "BIT": return reader.GetBoolean(i);
                case "DATETIME": return reader.GetDateTime(i);
                default: return reader.GetValue(i);
            }
        }
    }

    public class OleDbDataAdapter
    {
        private readonly OleDbConnection connection;
        private readonly OleDbCommand command;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            connection = selectConnection;
            command = new OleDbCommand(selectCommandText, selectConnection);
        }

        /// <summary>Adds the query's rows to the table srcTable of dataSet, opening the connection for the time it takes.</summary>
        public int Fill(DataSet dataSet, string srcTable)
        {
            connection.Open();
            try
            {
                using (SqliteDataReader reader = command.ExecuteSqliteReader())
                {
                    DataTable table = dataSet.Tables[srcTable] ?? dataSet.Tables.Add(srcTable);
                    for (int i = 0; i < reader.FieldCount; i++)
                        if (!table.Columns.Contains(reader.GetName(i)))
                            table.Columns.Add(reader.GetName(i), typeof(object));
                    int rows = 0;
                    for (; reader.Read(); rows++)
                    {
                        DataRow row = table.NewRow();
                        for (int i = 0; i < reader.FieldCount; i++)
                            row[reader.GetName(i)] = OleDbDataReader.Value(reader, i);
                        table.Rows.Add(row);
                    }
                    return rows;
                }
            }
            finally
            {
                connection.Close();
            }
        }
    }
}
