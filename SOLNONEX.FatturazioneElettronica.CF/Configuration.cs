/*
 * Configures Entity Framework code-first migrations for the FEModel context and points them at a
 * SQL Server database through a shared static connection string. FEModel uses the same string as
 * its default connection, and FEModel(string) overwrites it.
 */
namespace SOLNONEX.FatturazioneElettronica.CF
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using SOLNONEX.FatturazioneElettronica.CF.DATA;

    public class Configuration : DbMigrationsConfiguration<SOLNONEX.FatturazioneElettronica.CF.DATA.FEModel>
    {
        public static string StaticConnectionString = "data source=dbserver.example\\SQL2014EX;initial catalog=IT2018;persist security info=True;user id=<user>;password=<password>;MultipleActiveResultSets=True;App=EntityFramework";


        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
            ContextKey = "DB.Genius.FE";
            AutomaticMigrationsEnabled = true;

            AutomaticMigrationDataLossAllowed = true;
            // StaticConnectionString is read here at construction time, so a value set later by
            // FEModel(string) only affects Configuration instances created after that.
            TargetDatabase = new System.Data.Entity.Infrastructure.DbConnectionInfo(StaticConnectionString, "System.Data.SqlClient");
        }

        protected override void Seed(SOLNONEX.FatturazioneElettronica.CF.DATA.FEModel context)
        {
            //  This method will be called after migrating to the latest version.
        }
    }
}
