using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Data.Sqlite;
using SOLNONEX.CommonModuli;
using SOLNONEX.Funzioni;
using Xunit;

// The session values in User are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLNONEX.Tests
{
    /// <summary>
    /// Each test gets a new SQLite file with the company tables of Tabelle.sql, the session values
    /// in User pointing at it through the OLE DB stand-in, and the Italian culture.
    /// </summary>
    public abstract class DbTest : IDisposable
    {
        protected readonly FunzioniDoc Doc = new FunzioniDoc();
        protected readonly string DbFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        protected readonly string Cnn;

        protected DbTest()
        {
            CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("it-IT");
            Cnn = "Provider=SQLOLEDB;Data Source=" + DbFile;
            User.CnnStrDB = Cnn;
            User.ProviderDB = "SQLOLEDB";
            User.AnnoCorrente = 2024;
            User.NomeDBCont = "Contabilita";
            User.ParametriDitta["Conto Clienti"] = "C";
            string schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tabelle.sql");
            Doc.ExecuteNonQuery(Cnn, File.ReadAllText(schema), false);
        }

        /// <summary>Adds a row of the test's own.</summary>
        protected void Row(string table, string columns, params object[] values)
        {
            using (SqliteConnection db = new SqliteConnection("Data Source=" + DbFile))
            {
                db.Open();
                SqliteCommand insert = db.CreateCommand();
                insert.CommandText = "INSERT INTO [" + table + "] (" + columns + ") VALUES (" + string.Join(", ", values.Select((v, i) => "@p" + i)) + ")";
                for (int i = 0; i < values.Length; i++)
                    insert.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                insert.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            File.Delete(DbFile);
        }
    }
}
