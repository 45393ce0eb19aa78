/*
 * Exercises each group of FunzioniDoc's public methods on the company tables. Each test inserts
 * only the rows it needs through Row, then calls Doc, either with Cnn or with no connection string
 * at all. Every expected value can be traced back to those rows. Text answers come in the Italian
 * form with comma decimals, and counters, prices and weights come as numbers.
 */
using System;
using System.Collections.Generic;
using SOLNONEX.CommonModuli;
using Xunit;

namespace SOLNONEX.Tests
{
    /// <summary>One test for each group of FunzioniDoc's public methods, on the company tables.</summary>
    public class FunzioniDocTests : DbTest
    {
        [Fact]
        public void TipoDocToCodiceGriglia_reads_the_grid_of_a_document_type()
        {
            Row("Propietà documenti", "[Tipo Documento], Griglia", "DDT", "G2");
            Row("Propietà documenti", "[Tipo Documento], Griglia", "FT", "G1");

            Assert.Equal("G1", Doc.TipoDocToCodiceGriglia("FT"));
            // A type with no row gives an empty string, not null.
            Assert.Equal("", Doc.TipoDocToCodiceGriglia("NC"));
        }

        [Fact]
        public void Payment_codes_come_as_a_quoted_list_for_one_type_or_several()
        {
            Row("TPagamenti", "Codice, Tipo", "RB30", "RB");
            Row("TPagamenti", "Codice, Tipo", "BB", "BO");
            Row("TPagamenti", "Codice, Tipo", "RB60", "RB");
            Row("TPagamenti", "Codice, Tipo", "CON", "RD");

            // Codes of the given type come single-quoted and comma-joined, in the order the rows
            // were added.
            Assert.Equal("'RB30','RB60'", Doc.ModalitàPagamento("RB"));
            // With several types the codes still follow row order, not the order of the types, so
            // BB sits between the two RB codes.
            Assert.Equal("'RB30','BB','RB60'", Doc.TipoPagamentoToModalitàPagamento("RB,BO"));
            // An unknown type gives an empty string.
            Assert.Equal("", Doc.ModalitàPagamento("XX"));
        }

        [Fact]
        public void ProvSuProd_takes_the_lowest_bracket_above_the_price()
        {
            // The brackets are added out of order, so the choice cannot rest on row order.
            Row("Range", "IDProdotto, Prezzo, Pr", "ART1", 200, 3);
            Row("Range", "IDProdotto, Prezzo, Pr", "ART1", 100, 5);
            Row("Range", "IDProdotto, Prezzo, Pr", "ART2", 100, null);

            // A price of 50 fits under both brackets; the lowest, 100, gives 5.
            Assert.Equal(5m, Doc.ProvSuProd("ART1", "50"));
            // A price equal to a bracket's limit does not fit it, so 100 moves on to the 200
            // bracket and gives 3.
            Assert.Equal(3m, Doc.ProvSuProd("ART1", "100"));
            // Above every bracket the answer is -1.
            Assert.Equal(-1m, Doc.ProvSuProd("ART1", "250"));
            // ART2's bracket has no commission, which gives -2, kept apart from the -1 of no
            // bracket.
            Assert.Equal(-2m, Doc.ProvSuProd("ART2", "50"));
        }

        [Fact]
        public void NumeroDoc_counts_the_numeric_numbers_of_a_numbering_in_all_years_or_the_current()
        {
            Row("Documenti", "[Codice Numerazione], Anno, [Numero Documento]", "FT", 2023, "1");
            Row("Documenti", "[Codice Numerazione], Anno, [Numero Documento]", "FT", 2024, "1");
            Row("Documenti", "[Codice Numerazione], Anno, [Numero Documento]", "FT", 2024, "2");
            Row("Documenti", "[Codice Numerazione], Anno, [Numero Documento]", "FT", 2024, "2/A");
            Row("Documenti", "[Codice Numerazione], Anno, [Numero Documento]", "NC", 2024, "1");

            // FT numbers that are numbers in all years are 1, 1 and 2, so 3. "2/A" and the NC row
            // are not counted.
            Assert.Equal(3, Doc.NumeroDoc(Cnn, "FT"));
            // Only the 2024 rows 1 and 2 count here, so 2.
            Assert.Equal(2, Doc.NumeroDocAnno(Cnn, "FT"));
        }

        [Fact]
        public void NumeroDocMancanti_lists_the_gaps_in_all_years_or_the_current()
        {
            foreach (string numero in new[] { "1", "2", "4" })
                Row("Documenti", "[Codice Numerazione], Anno, [Numero Documento]", "FT", 2024, numero);
            Row("Documenti", "[Codice Numerazione], Anno, [Numero Documento]", "FT", 2023, "3");

            // Over all years 1, 2, 3 and 4 leave no gap, so the answer is empty.
            Assert.Equal("", Doc.NumeroDocMancanti(Cnn, "FT"));
            // In 2024 alone 3 is missing, written as "3;".
            Assert.Equal("3;", Doc.NumeroDocMancantiAnno(Cnn, "FT"));
        }

        [Fact]
        public void AliquotaIva_reads_the_rate_of_a_code()
        {
            Row("Tabella IVA", "[Codice IVA], [Aliquota IVA]", "10", 10);
            Row("Tabella IVA", "[Codice IVA], [Aliquota IVA]", "22", 22);
            Row("Tabella IVA", "[Codice IVA], [Aliquota IVA]", "N1", null);

            // A missing code gives 0 and a code with a null rate gives -1, so the two cases can be
            // told apart.
            Assert.Equal(22m, Doc.AliquotaIva(Cnn, "22"));
            Assert.Equal(0m, Doc.AliquotaIva(Cnn, "99"));
            Assert.Equal(-1m, Doc.AliquotaIva(Cnn, "N1"));
        }

        [Fact]
        public void CodEan13_proposes_the_next_body_under_a_base()
        {
            Row("Prodotti", "[Codice Prodotto], CodeBar", "ART1", "8001230000095");
            Row("Prodotti", "[Codice Prodotto], CodeBar", "ART2", "8001230000101");
            Row("Prodotti", "[Codice Prodotto], CodeBar", "ART3", "8009990000017");

            // Both barcodes under base 800123 give 12-digit bodies, 800123000009 and 800123000010.
            // The next body is 800123000011, returned without a check digit. The 800999 code has
            // another base and is ignored.
            Assert.Equal("800123000011", Doc.CodEan13(Cnn, "800123"));
            // A base with no barcode starts at body 000001.
            Assert.Equal("800555000001", Doc.CodEan13(Cnn, "800555"));
            Row("Prodotti", "[Codice Prodotto], CodeBar", "ART4", "0123450000014");
            // A base with a leading zero keeps it, so 012345000001 is followed by 012345000002.
            Assert.Equal("012345000002", Doc.CodEan13(Cnn, "012345"));
        }

        [Fact]
        public void MinH_MinL_MinSP_round_a_measure_up_to_the_products_listed_size()
        {
            // The heights are added unsorted: 200, 100, 150.
            foreach (int misura in new[] { 200, 100, 150 })
                Row("Tabella_H", "IDProdotto, Misura", "ART1", misura);
            Row("Tabella_L", "IDProdotto, Misura", "ART1", 60);
            Row("Tabella_SP", "IDProdotto, Misura", "ART1", 2.5);

            // 120 is rounded up to the smallest listed height not below it, 150.
            Assert.Equal("150", Doc.MinH("ART1", "120"));
            // An empty measure gives the smallest height, 100.
            Assert.Equal("100", Doc.MinH("ART1", ""));
            // A measure above every listed size comes back as given.
            Assert.Equal("250", Doc.MinH("ART1", "250"));
            // The dotted 55.5 is read as a number and rounds up to 60.
            Assert.Equal("60", Doc.MinL("ART1", "55.5"));
            // 2 rounds up to the thickness 2.5, returned with a comma.
            Assert.Equal("2,5", Doc.MinSP("ART1", "2"));
        }

        [Fact]
        public void Counters_give_the_next_number_of_a_column()
        {
            foreach (string numero in new[] { "9", "10", "2/A" })
                Row("Documenti", "[Codice Numerazione], Anno, [Numero Documento]", "FT", 2024, numero);
            // The NC row with 30 lies outside the FT filter used below.
            Row("Documenti", "[Codice Numerazione], Anno, [Numero Documento]", "NC", 2024, "30");
            string ft = "[Codice Numerazione] = 'FT'";

            // Incremento and IncrementoNumerico answer 11, one past 10, with "2/A" not counted.
            // IncrementoNum answers 10 on the same rows.
            Assert.Equal(11, Doc.Incremento(Cnn, "Documenti", "Numero Documento", ft));
            Assert.Equal(10, Doc.IncrementoNum(Cnn, "Documenti", "Numero Documento", ft));
            Assert.Equal(11, Doc.IncrementoNumerico(Cnn, "Documenti", "Numero Documento", ft));
            // A filter matching no row starts the counter at 1.
            Assert.Equal(1, Doc.Incremento(Cnn, "Documenti", "Numero Documento", "[Codice Numerazione] = 'DDT'"));
        }

        [Fact]
        public void IncrementoNumerico_adds_a_step_and_skips_a_text_value()
        {
            foreach (string numero in new[] { "9", "10", "2/A" })
                Row("Documenti", "[Codice Numerazione], Anno, [Numero Documento]", "FT", 2024, numero);

            // The step is added to the highest number, 10 plus 5 is 15, whether or not the filter
            // keeps "2/A".
            Assert.Equal(15, Doc.IncrementoNumerico(Cnn, "Documenti", "Numero Documento", "[Numero Documento] <> '2/A'", 5));
            Assert.Equal(15, Doc.IncrementoNumerico(Cnn, "Documenti", "Numero Documento", "", 5));
        }

        [Fact]
        public void CalSca_and_AddTermine_give_the_due_date()
        {
            // Days are added plainly across the leap February: 31 Jan plus 60 days is 31 Mar, and
            // plus 45 days is 16 Mar.
            Assert.Equal(new DateTime(2024, 3, 31), Doc.AddTermine(60, new DateTime(2024, 1, 31)));
            Assert.Equal(new DateTime(2024, 3, 16), Doc.AddTermine(45, new DateTime(2024, 1, 31)));
            // With false and fixed day 0, CalSca gives the plain date, 15 Jan plus 60 days.
            Assert.Equal(new DateTime(2024, 3, 15), Doc.CalSca(new DateTime(2024, 1, 15), 60, 0, false));
        }

        [Fact]
        public void Partite_take_the_next_counter_of_the_year_and_marker()
        {
            // Each key is year|marker|ten-digit counter. The padding makes 0000000041 the highest
            // of the 2024 Ins keys both as text and as a number.
            Row("CG_Prima_Nota", "Anno, Partita", 2024, "2024|Ins|0000000041");
            Row("CG_Prima_Nota", "Anno, Partita", 2024, "2024|Ins|0000000007");
            Row("CG_Prima_Nota", "Anno, Partita", 2023, "2023|Ins|0000000099");
            Row("CG_Prima_Nota", "Anno, Partita", 2024, "2024|Acc|0000000003");

            // The counter goes from 41 to 42 and is padded again. The 2023 key with 99 is not
            // counted.
            Assert.Equal("2024|Ins|0000000042", Doc.IncrementoPartitaInsoluto(Cnn, "2024"));
            // The Acc marker keeps its own counter, 3 to 4.
            Assert.Equal("2024|Acc|0000000004", Doc.IncrementoPartitaAcconto(Cnn, "2024"));
            // A year with no key starts at 0000000001.
            Assert.Equal("2025|Acc|0000000001", Doc.IncrementoPartitaAcconto(Cnn, "2025"));
        }

        [Fact]
        public void Contropartite_take_the_next_counter_of_the_year()
        {
            // Each value is the four-digit year followed by a ten-digit counter.
            Row("CG_Prima_Nota", "Anno, Contropartita", 2024, "20240000000041");
            Row("CG_Prima_Nota", "Anno, Contropartita", 2023, "20230000000077");
            Row("App_Contropartite", "Anno, Contropartitanew", 2024, "20240000000007");

            // 41 becomes 42 in the same form, and the 2023 value with 77 is not counted.
            Assert.Equal("20240000000042", Doc.IncrementoContropartita(Cnn, "2024"));
            // The newer method counts from App_Contropartite, 7 to 8, not from the 41 above, and
            // returns only the counter.
            Assert.Equal(8, Doc.IncrementoContropartitaNew(Cnn, "2024"));
            // A year that is not a number starts at 1.
            Assert.Equal(1, Doc.IncrementoContropartitaNew(Cnn, "anno"));
        }

        [Fact]
        public void TestoFisso_pads_the_integer_and_decimal_parts()
        {
            // The integer part is padded to 5 digits and the decimal part to 2: 12,5 gives 00012
            // and 50, so 0001250.
            Assert.Equal("0001250", Doc.TestoFisso("12,5", 5, 2));
            // Text that is not a number gives all zeros, 5 plus 2 digits.
            Assert.Equal("0000000", Doc.TestoFisso("dodici", 5, 2));
        }

        [Fact]
        public void IsContabile_reads_the_flag_of_a_document_type()
        {
            Row("Propietà documenti", "[Tipo Documento], Contabile", "FT", true);
            Row("Propietà documenti", "[Tipo Documento], Contabile", "DDT", false);

            Assert.True(Doc.IsContabile("FT"));
            Assert.False(Doc.IsContabile("DDT"));
            // A type with no row counts as not contabile.
            Assert.False(Doc.IsContabile("NC"));
            User.NomeDBCont = "";
            // With User.NomeDBCont emptied, even FT reads false, so the flag is found only while
            // that session value is set.
            Assert.False(Doc.IsContabile("FT"));
        }

        [Fact]
        public void Generic_lookups_and_statements_run_on_the_database()
        {
            Row("MG_Tipo_Colli", "ID, Peso", "PAL", 20);
            Row("MG_Tipo_Colli", "ID, Peso", "CAS", null);

            // The filter skips the NULL weight, so 1 row changes. PAL's weight becomes 25, which
            // the lookups below read.
            Assert.Equal(1, Doc.ExecuteNonQuery(Cnn, "UPDATE MG_Tipo_Colli SET Peso = Peso + 5 WHERE Peso IS NOT NULL"));
            // With false the statement still runs, and both rows count as changed.
            Assert.Equal(2, Doc.ExecuteNonQuery(Cnn, "UPDATE MG_Tipo_Colli SET ID = ID", false));
            // With false, a statement on a missing table gives 0 instead of throwing.
            Assert.Equal(0, Doc.ExecuteNonQuery(Cnn, "UPDATE Tabella_Nessuna SET Peso = Peso", false));

            Assert.Equal("25", Doc.Trova(Cnn, "MG_Tipo_Colli", "Peso", "ID = 'PAL'"));
            // A NULL value gives an empty string.
            Assert.Equal("", Doc.Trova(Cnn, "MG_Tipo_Colli", "Peso", "ID = 'CAS'"));
            Assert.Equal("CAS", Doc.TrovaRow(Cnn, "MG_Tipo_Colli", "", "Peso IS NULL")["ID"]);
            // No matching row gives null.
            Assert.Null(Doc.TrovaRow(Cnn, "MG_Tipo_Colli", "", "ID = 'BOX'"));
            // Descending order puts PAL first, and its weight comes back as a double, 25.
            Assert.Equal(25d, Doc.ExecuteRow(Cnn, "SELECT TOP (1) Peso FROM MG_Tipo_Colli ORDER BY ID DESC")["Peso"]);
            // A NULL value gives DBNull.Value, while no row at all gives null.
            Assert.Equal(DBNull.Value, Doc.ExecuteScalar(Cnn, "SELECT Peso FROM MG_Tipo_Colli WHERE ID = 'CAS'"));
            Assert.Null(Doc.ExecuteScalar(Cnn, "SELECT Peso FROM MG_Tipo_Colli WHERE ID = 'BOX'"));

            var ids = new List<string>();
            var reader = Doc.ExecuteReader(Cnn, "SELECT ID FROM MG_Tipo_Colli ORDER BY ID");
            while (reader.Read())
                ids.Add((string)reader["ID"]);
            // The caller reads and closes the reader.
            reader.Close();
            Assert.Equal(new[] { "CAS", "PAL" }, ids);
        }

        [Fact]
        public void Totals_of_a_document()
        {
            Row("Prodotti", "[Codice Prodotto], [Peso Unitario]", "ART1", 1.5);
            Row("Prodotti", "[Codice Prodotto], [Peso Unitario]", "ART2", 2);
            Row("Tabella IVA", "[Codice IVA], [Aliquota IVA], Esenzione", "22", 22, false);
            Row("Tabella IVA", "[Codice IVA], [Aliquota IVA], Esenzione", "N3", 0, true);
            string colonne = "[Numero Interno], IDTipoRigo, [Codice Prodotto], [Codice IVA], Quantità, Colli, Importo";
            // Document 7 has a goods row, a row with an empty type on exempt VAT, and a Spe row
            // with no product. Document 8 is a separate document, so its 1000 must not count.
            Row("dettaglio Documenti", colonne, "7", "Mer", "ART1", "22", 2, 1, 100);
            Row("dettaglio Documenti", colonne, "7", "", "ART2", "N3", 3, 2, 50.5);
            Row("dettaglio Documenti", colonne, "7", "Spe", null, "22", null, null, 10);
            Row("dettaglio Documenti", colonne, "8", "Mer", "ART1", "22", 1, 1, 1000);

            // Rows of type Mer and of empty type count as goods, but Spe does not: 100 plus 50.5.
            Assert.Equal("150,5", Doc.TotaleMerce(Cnn, "7"));
            Row("dettaglio Documenti", "[Numero Interno], IDTipoRigo, Importo", "9", null, 20);
            // A row with a null type also counts as goods.
            Assert.Equal("20", Doc.TotaleMerce(Cnn, "9"));
            // Only the row on the exempt code N3 counts, so 50.5.
            Assert.Equal("50,5", Doc.TotaleEsente(Cnn, "7"));
            // Totals are keyed by type; the empty-type row gets no entry, leaving Mer 100 and Spe
            // 10.
            var totali = Doc.Totali(Cnn, "7");
            Assert.Equal(2, totali.Count);
            Assert.Equal("100", totali["Mer"]);
            Assert.Equal("10", totali["Spe"]);
            // Weight is the quantity times the product's unit weight: 2 × 1.5 plus 3 × 2 is 9. The
            // Spe row has no product.
            Assert.Equal("9", Doc.TotalePeso(Cnn, "7"));
            // Packages are summed over the rows, 1 plus 2.
            Assert.Equal("3", Doc.TotaleColli(Cnn, "7"));
        }

        [Fact]
        public void List_prices_come_from_the_list_else_from_the_product()
        {
            Row("Prodotti", "[Codice Prodotto], [Prezzo Vendita], [Prezzo Acquisto]", "ART1", 10, 6);
            Row("Prodotti", "[Codice Prodotto], [Prezzo Vendita], [Prezzo Acquisto]", "ART2", 8.125, 4);
            Row("Listino", "[Codice Listino], [Codice Prodotto], [Prezzo al Pubblico]", "L1", "ART1", 12.5);
            Row("DettaglioListinoAcquisti", "[Codice Listino], [Codice Prodotto], Prezzo", "A1", "ART1", 5.333);

            // A list row wins over the sale price.
            Assert.Equal(12.5m, Doc.PrezzoListino(Cnn, "ART1", "L1"));
            // ART2 has no list row, so its sale price 8.125 is used, rounded to two places as
            // 8.13.
            Assert.Equal(8.13m, Doc.PrezzoListino(Cnn, "ART2", "L1"));
            // The purchase list price 5.333 is rounded to 5.33. Without a list row, ART2 falls
            // back to its purchase price 4.
            Assert.Equal(5.33m, Doc.PrezzoListinoAcquisto(Cnn, "ART1", "A1"));
            Assert.Equal(4m, Doc.PrezzoListinoAcquisto(Cnn, "ART2", "A1"));
            // An unknown product gives 0.
            Assert.Equal(0m, Doc.PrezzoListino(Cnn, "ART9", "L1"));
        }

        [Fact]
        public void PrezzoListinoTB_takes_the_smallest_size_that_covers_the_measures()
        {
            Row("Prodotti", "[Codice Prodotto], [Prezzo Vendita], ListinoTabellare", "TAB", 99, true);
            Row("Prodotti", "[Codice Prodotto], [Prezzo Vendita], ListinoTabellare", "ART1", 10, false);
            string colonne = "IDListino, IDProdotto, H, L, SP, Prezzo";
            Row("DettaglioListinoTB", colonne, "L1", "TAB", 300, 100, 2, 40);
            Row("DettaglioListinoTB", colonne, "L1", "TAB", 100, 50, 2, 20);
            Row("DettaglioListinoTB", colonne, "L1", "TAB", 200, 100, 2, 30);

            // Of the sizes 100x50, 200x100 and 300x100, measures 60 and 90 are covered by 200x100
            // and 300x100 but not by 100x50. The smaller of the two, 200x100, gives 30.
            Assert.Equal(30m, Doc.PrezzoListinoTB(Cnn, "TAB", "L1", "60", "90", "1,5"));
            // Measures equal to the 100x50 size are covered by it, so 20.
            Assert.Equal(20m, Doc.PrezzoListinoTB(Cnn, "TAB", "L1", "50", "100", "2"));
            // 400 exceeds every size, so 0.
            Assert.Equal(0m, Doc.PrezzoListinoTB(Cnn, "TAB", "L1", "60", "400", "1"));
            // ART1 is not a tabular product, so its sale price 10 is used.
            Assert.Equal(10m, Doc.PrezzoListinoTB(Cnn, "ART1", "L1", "60", "90", "1"));
        }

        [Fact]
        public void Sconto_applies_a_discount_text_to_a_value()
        {
            Assert.Equal(85.5f, Doc.Sconto(100f, "10+5", true), 3);
            Assert.Equal(85.5m, Doc.Sconto(100m, "10+5", true));
            // 10 less 33% is 6.7.
            Assert.Equal(6.7m, Doc.Sconto(10m, "33", true));
            // With false the percentage is added: 100 plus 10% is 110.
            Assert.Equal(110m, Doc.Sconto(100m, "10", false));
            Assert.Equal(87.5m, Doc.Sconto(100m, "12.5", true));
            // Sconto_old with a single term gives 100 less 10%, 90.
            Assert.Equal(90f, Doc.Sconto_old(100f, "10", true), 3);
        }

        [Fact]
        public void Sconto_Per_Anag_chains_the_customer_discount_before_the_products()
        {
            Row("Anagrafica", "Mastro, Codice, Sconto", "C", "0001", "10");
            Row("ScontiXProdotti", "Mastro, Codice, IDProdotto, Sconto, Misura_Minima", "C", "0001", "ART1", "5", 50);

            // The customer's 10 comes before ART1's own 5.
            Assert.Equal("10,00+5,00", Doc.Sconto_Per_Anag("C", "0001", "ART1", "", ""));
            // The minimum measure comes from the same product row, 50.
            Assert.Equal("50", Doc.Sconto_MisMin_Per_Anag("C", "0001", "ART1", "", ""));
        }

        [Fact]
        public void Tara_is_the_package_weight_times_the_quantity()
        {
            Row("MG_Tipo_Colli", "ID, Peso", "PAL", 20.5);
            Row("MG_Tipo_Colli", "ID, Peso", "CAS", 1);

            // PAL weighs 20.5 and the quantity "3" is read as a number: 20.5 × 3 is 61.5.
            Assert.Equal(61.5m, Doc.Tara("PAL", "3"));
            Assert.Equal(61.5f, Doc.Tara_old("PAL", "3"), 3);
        }
    }
}
