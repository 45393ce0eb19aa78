using System;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.Validation;
using System.IO;
using System.Linq;
using SOLNONEX.FatturazioneElettronica.CF;
using SOLNONEX.FatturazioneElettronica.CF.DATA;
using Xunit;

namespace SOLNONEX.Tests
{
    /// <summary>
    /// The e-invoice database on Entity Framework 6 and System.Data.SQLite, whose native library
    /// is served for x86_64 only: .ci/run leaves this category out elsewhere.
    /// </summary>
    [Trait("Category", "SQLiteEF6")]
    public class FEModelTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own Guid-named file
        /// and sees none of another test's rows.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly string cnn;

        public FEModelTests()
        {
            cnn = "Data Source=" + file;
            // The setting is static for FEModel, so from here on opening a context never creates
            // or migrates the schema; only Migrator() does.
            Database.SetInitializer<FEModel>(null);
        }

        /// <summary>
        /// A new migrator and context are built on every call; the migrator works through that
        /// context's connection, cnn, so migrations reach this test's file.
        /// </summary>
        private DbMigrator Migrator() => new DbMigrator(new Configuration(), new FEModel(cnn));

        /// <summary>
        /// SQLite returns COUNT(*) as a 64-bit integer, hence long; {0} is sent as a parameter, not
        /// spliced into the text.
        /// </summary>
        private bool TableExists(FEModel db, string table) =>
            db.Database.SqlQuery<long>("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = {0}", table).Single() > 0;

        [Fact]
        public void The_init_migration_creates_the_table_and_its_history_and_going_to_0_drops_it()
        {
            Migrator().Update();
            using (FEModel db = new FEModel(cnn))
            {
                Assert.True(TableExists(db, "FE_Documenti"));
                // After Update() the history table must hold exactly one row, the init migration
                // under its context key; Single fails on zero or several rows.
                Assert.Equal("201810261039465_init DB.Genius.FE",
                    db.Database.SqlQuery<string>("SELECT MigrationId || ' ' || ContextKey FROM __MigrationHistory").Single());
            }
            Assert.Empty(Migrator().GetPendingMigrations());

            // Target "0" is the state before any migration, so the init migration's Down runs,
            // dropping the table and deleting its history row.
            Migrator().Update("0");
            using (FEModel db = new FEModel(cnn))
                Assert.False(TableExists(db, "FE_Documenti"));
        }

        [Fact]
        public void A_document_round_trips_with_its_bytes_date_and_flag_or_with_both_left_null()
        {
            Migrator().Update();
            Guid full = Guid.NewGuid(), empty = Guid.NewGuid();
            using (FEModel db = new FEModel(cnn))
            {
                // The bytes cover both ends of the byte range, and the time of day checks that the
                // datetime column keeps more than the date.
                db.FE_Documenti.Add(new FE_Documenti { ID = full, Numero_Documento = "FT/1", Data_Documneto = new DateTime(2024, 3, 1, 10, 30, 0), Documento = new byte[] { 0, 1, 254, 255 }, F_Trasmesso = true });
                // Date, document and flag are left unset, so their nullable columns must store
                // NULL.
                db.FE_Documenti.Add(new FE_Documenti { ID = empty, Numero_Documento = "FT/2" });
                db.SaveChanges();
            }
            // A new context has nothing cached, so the values below are read back from the file.
            using (FEModel db = new FEModel(cnn))
            {
                FE_Documenti d = db.FE_Documenti.Single(x => x.ID == full);
                Assert.Equal(new byte[] { 0, 1, 254, 255 }, d.Documento);
                Assert.Equal(new DateTime(2024, 3, 1, 10, 30, 0), d.Data_Documneto);
                Assert.True(d.F_Trasmesso);
                FE_Documenti e = db.FE_Documenti.Single(x => x.ID == empty);
                Assert.Null(e.Data_Documneto);
                Assert.Null(e.F_Trasmesso);
            }
        }

        [Fact]
        public void A_value_longer_than_its_StringLength_is_refused_on_SaveChanges()
        {
            Migrator().Update();
            using (FEModel db = new FEModel(cnn))
            {
                // Seventeen characters exceed the length allowed for Numero_Documento; EF's
                // validation in SaveChanges refuses the entity before any SQL is sent.
                db.FE_Documenti.Add(new FE_Documenti { ID = Guid.NewGuid(), Numero_Documento = new string('9', 17) });
                Assert.Throws<DbEntityValidationException>(() => db.SaveChanges());
            }
        }

        [Fact]
        public void A_later_parameterless_FEModel_reads_the_database_that_FEModel_cnn_set()
        {
            Migrator().Update();
            using (FEModel db = new FEModel(cnn))
            {
                db.FE_Documenti.Add(new FE_Documenti { ID = Guid.NewGuid(), Numero_Documento = "FT/3" });
                db.SaveChanges();
            }
            // The parameterless context is given no connection string here, yet it must find the
            // one row written through cnn; Single would also fail on any other row.
            using (FEModel db = new FEModel())
                Assert.Equal("FT/3", db.FE_Documenti.Single().Numero_Documento);
        }

        public void Dispose()
        {
            // Without this, a pooled connection could keep the file open when File.Delete runs.
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            File.Delete(file);
        }
    }
}
