// A caller's part: sets the session and reads a company database with FunzioniDoc.
// Usage: mono SOLNONEX.Example.exe <database file>
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Data.Sqlite;
using SOLNONEX.CommonModuli;
using SOLNONEX.Funzioni;

static class Program
{
    static void Main(string[] args)
    {
        Thread.CurrentThread.CurrentCulture = new CultureInfo("it-IT");
        string file = Path.GetFullPath(args[0]);
        User.CnnStrDB = "Provider=SQLOLEDB;Data Source=" + file;
        User.ProviderDB = "SQLOLEDB";
        User.AnnoCorrente = 2024;
        User.ParametriDitta["Conto Clienti"] = "C";
        FunzioniDoc doc = new FunzioniDoc();

        if (doc.TrovaRow(User.CnnStrDB, "Tabella IVA", "*", "") == null)
        {
            string schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tabelle.sql");
            doc.ExecuteNonQuery(User.CnnStrDB, File.ReadAllText(schema), false);
            AddRows(file);
        }
        Console.WriteLine("Aliquota IVA 22: " + doc.AliquotaIva(User.CnnStrDB, "22"));
        Console.WriteLine("Totale merce del documento 1: " + doc.TotaleMerce(User.CnnStrDB, "1"));
        Console.WriteLine("Prossimo numero FT: " + doc.Incremento(User.CnnStrDB, "Documenti", "Numero Documento", "[Codice Numerazione] = 'FT'"));
        Console.WriteLine("Numeri FT mancanti: " + doc.NumeroDocMancantiAnno(User.CnnStrDB, "FT"));
        decimal prezzo = doc.PrezzoListino(User.CnnStrDB, "ART1", "L1");
        string sconto = doc.Sconto_Per_Anag("C", "0001", "ART1", "", "");
        Console.WriteLine("Prezzo ART1 listino L1: " + prezzo + ", sconto " + sconto + ": " + doc.Sconto(prezzo, sconto, true));
        Console.WriteLine("Scadenza a 60 giorni fine mese dal 15/01/2024: " + doc.CalSca(new DateTime(2024, 1, 15), 60, 0, true).ToShortDateString());
    }

    /// <summary>A few rows of a sample company.</summary>
    static void AddRows(string file)
    {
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
