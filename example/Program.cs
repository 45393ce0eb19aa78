// A caller's part: sets the session, reads a company database with FunzioniDoc, then brings the
// e-invoice tables of the same file up to date and stores a document in them.
// Usage: mono SOLNONEX.Example.exe <database file> <document file>
using System;
using System.Data.Entity;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Data.Sqlite;
using SOLNONEX.CommonModuli;
using SOLNONEX.FatturazioneElettronica.CF;
using SOLNONEX.FatturazioneElettronica.CF.DATA;
using SOLNONEX.Funzioni;

static class Program
{
    static void Main(string[] args)
    {
        // Set before anything is printed: the decimals and short dates below follow the current
        // culture, so they come out in the Italian form, such as 150,5.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("it-IT");
        // args[0] must be given. Its full path goes into the session string and into both SQLite
        // connection strings below, so all of them open the same file.
        string file = Path.GetFullPath(args[0]);
        // User holds static session values that must be set before the first FunzioniDoc call;
        // several calls below, such as Sconto_Per_Anag, take no connection string.
        User.CnnStrDB = "Provider=SQLOLEDB;Data Source=" + file;
        User.ProviderDB = "SQLOLEDB";
        // The year matches the Anno of the sample Documenti rows, so the year-bound count of
        // missing numbers sees FT 1, 2 and 4.
        User.AnnoCorrente = 2024;
        User.ParametriDitta["Conto Clienti"] = "C";
        FunzioniDoc doc = new FunzioniDoc();

        // TrovaRow gives null when no row matches, meaning no sample data yet. The schema script
        // and the rows are then written once, and later runs on the same file skip both.
        if (doc.TrovaRow(User.CnnStrDB, "Tabella IVA", "*", "") == null)
        {
            // The script is read from beside the executable, not from the working directory.
            string schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tabelle.sql");
            // With false, a statement on a missing table returns 0 instead of throwing, as
            // FunzioniDocTests shows.
            doc.ExecuteNonQuery(User.CnnStrDB, File.ReadAllText(schema), false);
            AddRows(file);
        }
        Console.WriteLine("Aliquota IVA 22: " + doc.AliquotaIva(User.CnnStrDB, "22"));
        // Internal number 1 has two Mer rows, 100 and 50.5, so 150,5 is expected.
        Console.WriteLine("Totale merce del documento 1: " + doc.TotaleMerce(User.CnnStrDB, "1"));
        // The FT numbers are 1, 2 and 4, so the next is 5, and 3 is the one missing.
        Console.WriteLine("Prossimo numero FT: " + doc.Incremento(User.CnnStrDB, "Documenti", "Numero Documento", "[Codice Numerazione] = 'FT'"));
        Console.WriteLine("Numeri FT mancanti: " + doc.NumeroDocMancantiAnno(User.CnnStrDB, "FT"));
        // ART1's 12.5 in list L1 wins over its sale price of 10.
        decimal prezzo = doc.PrezzoListino(User.CnnStrDB, "ART1", "L1");
        string sconto = doc.Sconto_Per_Anag("C", "0001", "ART1", "", "");
        // The chain is applied in turn: 12.5 less 10% is 11.25, and 11.25 less 5% is 10.6875
        // before any rounding.
        Console.WriteLine("Prezzo ART1 listino L1: " + prezzo + ", sconto " + sconto + ": " + doc.Sconto(prezzo, sconto, true));
        // 15/01/2024 plus 60 days is 15/03/2024, and with true the date moves to the month's end,
        // so 31/03/2024 is expected.
        Console.WriteLine("Scadenza a 60 giorni fine mese dal 15/01/2024: " + doc.CalSca(new DateTime(2024, 1, 15), 60, 0, true).ToShortDateString());

        // With true, the migrations use the connection of the FEModel that triggers them, here the
        // company file. FE_Documenti is created there on the context's first use below.
        Database.SetInitializer(new MigrateDatabaseToLatestVersion<FEModel, Configuration>(true));
        using (FEModel fe = new FEModel("Data Source=" + file))
        {
            // The caller supplies the Guid key. args[1] must name a readable file, whose bytes
            // become the document.
            fe.FE_Documenti.Add(new FE_Documenti
            {
                ID = Guid.NewGuid(), Tipo_Documento = "FT", Numero_Documento = "1", Data_Documneto = DateTime.Today,
                Mastro = "C", Codice_intestatario = "0001", Documento = File.ReadAllBytes(args[1]), F_Trasmesso = false,
            });
            // SaveChanges validates the entity before writing; every run adds one more row.
            fe.SaveChanges();
            // Data_Documneto may be null, so the date is printed through ?. and is then left
            // blank.
            foreach (FE_Documenti d in fe.FE_Documenti.OrderBy(d => d.Data_Documneto).ToList())
                Console.WriteLine("Documento elettronico " + d.Tipo_Documento + " " + d.Numero_Documento + " del " + d.Data_Documneto?.ToShortDateString() + ": " + d.Documento.Length + " byte");
        }
    }

    /// <summary>A few rows of a sample company.</summary>
    static void AddRows(string file)
    {
        // The rows are written with a separate SQLite connection rather than through FunzioniDoc;
        // each one feeds a value printed above.
        using (SqliteConnection db = new SqliteConnection("Data Source=" + file))
        {
            db.Open();
            Row(db, "Tabella IVA", "[Codice IVA], [Aliquota IVA], Esenzione", "22", 22, false);
            Row(db, "Prodotti", "[Codice Prodotto], [Prezzo Vendita]", "ART1", 10);
            Row(db, "Listino", "[Codice Listino], [Codice Prodotto], [Prezzo al Pubblico]", "L1", "ART1", 12.5);
            Row(db, "Anagrafica", "Mastro, Codice, Sconto", "C", "0001", "10");
            Row(db, "ScontiXProdotti", "Mastro, Codice, IDProdotto, Sconto", "C", "0001", "ART1", "5");
            foreach (string numero in new[] { "1", "2", "4" })
                Row(db, "Documenti", "[Codice Numerazione], Anno, [Numero Documento]", "FT", 2024, numero);
            Row(db, "dettaglio Documenti", "[Numero Interno], IDTipoRigo, Importo", "1", "Mer", 100);
            Row(db, "dettaglio Documenti", "[Numero Interno], IDTipoRigo, Importo", "1", "Mer", 50.5);
        }
    }

    static void Row(SqliteConnection db, string table, string columns, params object[] values)
    {
        SqliteCommand insert = db.CreateCommand();
        insert.CommandText = "INSERT INTO [" + table + "] (" + columns + ") VALUES (" + string.Join(", ", values.Select((v, i) => "@p" + i)) + ")";
        for (int i = 0; i < values.Length; i++)
            insert.Parameters.AddWithValue("@p" + i, values[i]);
        insert.ExecuteNonQuery();
    }
}
