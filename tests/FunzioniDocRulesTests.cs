/*
 * Pins down the rules of FunzioniDoc's answers against rows that each test inserts through Row:
 * which source wins when several could give a value, how numbers and discount chains written as
 * text are read, and what empty or unknown codes return. Expected texts use comma decimals, such
 * as 10,00+5,00. One test switches CurrentCulture to en-US, and another switches User.ProviderDB
 * to Access, before calling Doc.
 */
using System;
using System.Globalization;
using SOLNONEX.CommonModuli;
using Xunit;

namespace SOLNONEX.Tests
{
    /// <summary>The rules that the public methods of FunzioniDoc rest on.</summary>
    public class FunzioniDocRulesTests : DbTest
    {
        [Fact]
        public void A_numbering_lists_the_first_number_of_each_gap_and_each_repeat_in_numeric_order()
        {
            // Sorted as numbers, these are 1, 2, 5, 5, 6, 10. The gap after 2 is listed only by
            // its first number, 3. The repeat gives 5(Duplicato). The gap after 6 gives 7. 10
            // comes last, as it would not in text order.
            foreach (string numero in new[] { "10", "1", "5", "2", "6", "5" })
                Row("Documenti", "[Codice Numerazione], Anno, [Numero Documento]", "FT", 2024, numero);

            Assert.Equal("3;5(Duplicato);7;", Doc.NumeroDocMancanti(Cnn, "FT"));
            // All rows are in 2024, so the year-bound version gives the same list.
            Assert.Equal("3;5(Duplicato);7;", Doc.NumeroDocMancantiAnno(Cnn, "FT"));
            // A numbering with no rows gives an empty string, not null.
            Assert.Equal("", Doc.NumeroDocMancanti(Cnn, "NC"));
        }

        [Fact]
        public void The_customers_own_commission_comes_before_the_brackets_and_their_date()
        {
            // One bracket for ART1: prices up to 100 pay 5, valid from 1 Jan 2023.
            Row("Range", "IDProdotto, Prezzo, Pr, DataValidità", "ART1", 100, 5, new DateTime(2023, 1, 1));
            Row("Anagrafica", "Mastro, Codice, Provvigione", "C", "0001", 7);
            Row("Anagrafica", "Mastro, Codice, Provvigione", "C", "0002", 0);
            // This 9 is under mastro F; the expected 5 for 0003 shows it is not read as that
            // customer's own commission.
            Row("Anagrafica", "Mastro, Codice, Provvigione", "F", "0003", 9);

            // Customer 0001's own 7 wins over the bracket's 5.
            Assert.Equal(7m, Doc.ProvSuProd("ART1", "50", "0001"));
            // A commission of 0 counts as none, so the bracket's 5 applies.
            Assert.Equal(5m, Doc.ProvSuProd("ART1", "50", "0002"));
            Assert.Equal(5m, Doc.ProvSuProd("ART1", "50", "0003"));
            // The customer's own commission carries no date, so it still wins on a day before any
            // bracket is valid.
            Assert.Equal(7m, Doc.ProvSuProd("ART1", "50", "0001", new DateTime(2020, 1, 1)));
            // With no own commission and no bracket valid in 2020, the answer is -1.
            Assert.Equal(-1m, Doc.ProvSuProd("ART1", "50", "0002", new DateTime(2020, 1, 1)));
        }

        [Fact]
        public void Dated_brackets_take_the_newest_valid_on_the_day_before_the_lowest_price()
        {
            // Three brackets for ART1: 100 at 5, 200 at 4 and 300 at 6, valid from successive
            // dates; the last starts at 10:00 on its day.
            Row("Range", "IDProdotto, Prezzo, Pr, DataValidità", "ART1", 100, 5, new DateTime(2023, 1, 1));
            Row("Range", "IDProdotto, Prezzo, Pr, DataValidità", "ART1", 200, 4, new DateTime(2024, 1, 1));
            Row("Range", "IDProdotto, Prezzo, Pr, DataValidità", "ART1", 300, 6, new DateTime(2024, 6, 1, 10, 0, 0));

            // On 1 Mar 2024 the 100 and 200 brackets are valid. The newer one, 200 at 4, wins over
            // the lower price limit of 100.
            Assert.Equal(4m, Doc.ProvSuProd("ART1", "50", new DateTime(2024, 3, 1)));
            // Midnight of 1 Jun is before the 10:00 start of the 300 bracket, so 4 still applies.
            Assert.Equal(4m, Doc.ProvSuProd("ART1", "50", new DateTime(2024, 6, 1)));
            Assert.Equal(6m, Doc.ProvSuProd("ART1", "50", new DateTime(2024, 6, 2)));
            Assert.Equal(5m, Doc.ProvSuProd("ART1", "50", new DateTime(2023, 6, 1)));
            // Before every bracket's date nothing is valid, so -1.
            Assert.Equal(-1m, Doc.ProvSuProd("ART1", "50", new DateTime(2022, 12, 31)));
        }

        [Fact]
        public void Counters_on_Access_read_the_leading_number_of_each_value()
        {
            // "12 bis" has a leading number and "x" has none.
            foreach (string numero in new[] { "9", "10", "12 bis", "x" })
                Row("Documenti", "[Codice Numerazione], Anno, [Numero Documento]", "FT", 2024, numero);
            string access = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + DbFile;
            User.ProviderDB = "Microsoft.ACE.OLEDB.12.0";

            // Incremento and IncrementoNum read 12 from "12 bis" and answer 13. With no NC row the
            // counter starts at 1.
            Assert.Equal(13, Doc.Incremento(access, "Documenti", "Numero Documento", "[Codice Numerazione] = 'FT'"));
            Assert.Equal(13, Doc.IncrementoNum(access, "Documenti", "Numero Documento", ""));
            Assert.Equal(1, Doc.Incremento(access, "Documenti", "Numero Documento", "[Codice Numerazione] = 'NC'"));
            // IncrementoNumerico answers 10, one past 9, and 11 with a step of 2.
            Assert.Equal(10, Doc.IncrementoNumerico(access, "Documenti", "Numero Documento", ""));
            Assert.Equal(11, Doc.IncrementoNumerico(access, "Documenti", "Numero Documento", "", 2));
        }

        [Fact]
        public void Discounts_take_the_product_then_the_subcategory_then_the_category()
        {
            // The customer's discount is 10. Customer 0002 has "0", which counts as no discount.
            Row("Anagrafica", "Mastro, Codice, Sconto", "C", "0001", "10");
            Row("Anagrafica", "Mastro, Codice, Sconto", "C", "0002", "0");
            Row("ScontiXProdotti", "Mastro, Codice, IDProdotto, Sconto, Misura_Minima", "C", "0001", "ART1", "5", 0);
            Row("ScontiXSottoCategoria", "Mastro, Codice, IDSottoCategoria, Sconto, Misura_Minima", "C", "0001", "SC1", "4", 40);
            Row("ScontiXCategoria", "Mastro, Codice, IDCategoria, Sconto, Misura_Minima", "C", "0001", "CAT1", "3", 30);
            Row("ScontiXCategoria", "Mastro, Codice, IDCategoria, Sconto, Misura_Minima", "C", "0002", "CAT1", "2.5", null);

            // The customer's discount always comes first. Then ART1's own 5 wins over the
            // subcategory and category rows.
            Assert.Equal("10,00+5,00", Doc.Sconto_Per_Anag("C", "0001", "ART1", "CAT1", "SC1"));
            // ART2 has no product row, so the subcategory SC1 gives 4.
            Assert.Equal("10,00+4,00", Doc.Sconto_Per_Anag("C", "0001", "ART2", "CAT1", "SC1"));
            // With no subcategory given, the category CAT1 gives 3.
            Assert.Equal("10,00+3,00", Doc.Sconto_Per_Anag("C", "0001", "ART2", "CAT1", ""));
            // No product, subcategory or category row matches, so only the customer's 10 is left.
            Assert.Equal("10,00", Doc.Sconto_Per_Anag("C", "0001", "ART2", "CAT9", "SC9"));
            // Customer 0002's "0" is left out and its category gives 2,50, formatted with two
            // decimals.
            Assert.Equal("2,50", Doc.Sconto_Per_Anag("C", "0002", "ART2", "CAT1", "SC1"));
            // An unknown customer or an empty mastro gives an empty string, even though product
            // rows exist for 0001.
            Assert.Equal("", Doc.Sconto_Per_Anag("C", "0003", "ART1", "CAT1", "SC1"));
            Assert.Equal("", Doc.Sconto_Per_Anag("", "0001", "ART1", "CAT1", "SC1"));

            // The minimum measure follows the same order. A minimum of 0 from the product row is
            // still returned, not skipped.
            Assert.Equal("0", Doc.Sconto_MisMin_Per_Anag("C", "0001", "ART1", "CAT1", "SC1"));
            Assert.Equal("40", Doc.Sconto_MisMin_Per_Anag("C", "0001", "ART2", "CAT1", "SC1"));
            Assert.Equal("30", Doc.Sconto_MisMin_Per_Anag("C", "0001", "ART2", "CAT1", ""));
            // Customer 0002's category row has a null minimum, so the answer is empty.
            Assert.Equal("", Doc.Sconto_MisMin_Per_Anag("C", "0002", "ART2", "CAT1", ""));
        }

        [Fact]
        public void A_discount_chain_applies_each_term_to_the_result_of_the_one_before()
        {
            // Each term applies to the previous result, and a minus term raises it: 100 less 10%
            // is 90, 90 plus 5% is 94.5, and 94.5 less 2% is 92.61.
            Assert.Equal(92.61m, Doc.Sconto(100m, "10-5+2", true));
            Assert.Equal(92.61f, Doc.Sconto(100f, "10-5+2", true), 3);
            // A leading + and the dotted 10.00 are both read: 100 becomes 90, then 85.5.
            Assert.Equal(85.5m, Doc.Sconto(100m, "+10.00+5", true));
            // A term that is not a number is skipped; a chain of only such terms, or an empty one,
            // leaves the value unchanged.
            Assert.Equal(90m, Doc.Sconto(100m, "10+x", true));
            Assert.Equal(100m, Doc.Sconto(100m, "x", true));
            Assert.Equal(100f, Doc.Sconto(100f, "x", true));
            Assert.Equal(100m, Doc.Sconto(100m, "", true));
            Assert.Equal(0m, Doc.Sconto(0m, "10", true));
        }

        [Fact]
        public void Due_dates_at_the_end_of_the_month_or_on_a_fixed_day()
        {
            // 15 Jan plus 30 days is 14 Feb. With true the date goes to the month's end, 29 Feb in
            // the leap year, and the day 10 given does not move it.
            Assert.Equal(new DateTime(2024, 2, 29), Doc.CalSca(new DateTime(2024, 1, 15), 30, 10, true));
            Assert.Equal(new DateTime(2024, 12, 31), Doc.CalSca(new DateTime(2024, 11, 15), 30, 0, true));
            // With false the fixed day is used: 10 Jan plus 30 days is 9 Feb, so the next day 15
            // is 15 Feb.
            Assert.Equal(new DateTime(2024, 2, 15), Doc.CalSca(new DateTime(2024, 1, 10), 30, 15, false));
            // With no days added, day 15 is already past on 20 Jan, so the date goes to 15 Feb.
            Assert.Equal(new DateTime(2024, 2, 15), Doc.CalSca(new DateTime(2024, 1, 20), 0, 15, false));
            Assert.Equal(new DateTime(2024, 2, 20), Doc.CalSca(new DateTime(2024, 1, 20), 30, 31, false));
            // February has no 30th, so a fixed day of 30 falls on its last day, 29 Feb.
            Assert.Equal(new DateTime(2024, 2, 29), Doc.CalSca(new DateTime(2024, 1, 10), 30, 30, false));
            Assert.Equal(new DateTime(2024, 2, 29), Doc.CalSca(new DateTime(2024, 1, 31), 0, 30, false));
            // Under a month-first culture the result must still be 5 Feb, not a date with day and
            // month swapped.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Assert.Equal(new DateTime(2024, 2, 5), Doc.CalSca(new DateTime(2024, 1, 1), 30, 5, false));
            Assert.Equal(new DateTime(2024, 1, 20), Doc.AddTermine(0, new DateTime(2024, 1, 20)));
        }

        [Fact]
        public void Empty_or_unknown_inputs_give_the_documented_answers()
        {
            // ART1 gets a height table row, so MinH below meets a product that exists but a
            // measure that is not a number.
            Row("Tabella_H", "IDProdotto, Misura", "ART1", 100);

            // An unknown document gives an empty string, while an empty document number gives "0".
            Assert.Equal("", Doc.TotaleMerce(Cnn, "99"));
            Assert.Equal("0", Doc.TotaleMerce(Cnn, ""));
            Assert.Equal("", Doc.TotaleEsente(Cnn, "99"));
            // Totali gives an empty dictionary for an unknown document and null for an empty
            // number.
            Assert.Empty(Doc.Totali(Cnn, "99"));
            Assert.Null(Doc.Totali(Cnn, ""));
            Assert.Equal("0", Doc.TotalePeso(Cnn, "99"));
            Assert.Equal("0", Doc.TotaleColli(Cnn, "99"));
            // A measure that is not a number comes back unchanged.
            Assert.Equal("abc", Doc.MinH("ART1", "abc"));
            Assert.Equal("", Doc.TipoPagamentoToModalitàPagamento(""));
            Assert.Equal(0m, Doc.Tara("BOX", "3"));
            Assert.Equal(0m, Doc.Tara("", "3"));
            Assert.Equal(0m, Doc.PrezzoListinoTB(Cnn, "ART9", "L1", "1", "1", "1"));
            // This test has no Range rows, so -1 means no bracket.
            Assert.Equal(-1m, Doc.ProvSuProd("ART1", "12,5"));
        }
    }
}
