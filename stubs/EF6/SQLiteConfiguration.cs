// Stand-in for SQL Server under Entity Framework 6: the host's App.config names this configuration
// (codeConfigurationType) beside the System.Data.SQLite EF6 provider. A plain connection string
// then opens a SQLite file, and migrations get SQL that SQLite runs.
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;

namespace Stubs.EF6
{
    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            SetDefaultConnectionFactory(new SQLiteConnectionFactory());
            SetMigrationSqlGenerator("System.Data.SQLite", () => new SQLiteMigrationSqlGenerator());
        }
    }

    /// <summary>
    /// Opens a context's connection string, such as "Data Source=fe.db", on SQLite. Guids are kept
    /// as text: stored as blobs, the provider's query parameters would not find them again.
    /// </summary>
    public class SQLiteConnectionFactory : IDbConnectionFactory
    {
        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            return new SQLiteConnection(new SQLiteConnectionStringBuilder(nameOrConnectionString) { BinaryGUID = false }.ToString());
        }
    }
}
