/*
 * Collects helper routines for a document-handling module. Most of them build SQL text for OLE DB
 * connections, run it through the generic runners near the end (Trova, TrovaRow, ExecuteRow,
 * ExecuteScalar, ExecuteNonQuery, ExecuteReader) or through DataOleDb, and turn the first row or
 * scalar into a string, number or date. Text values are escaped with SqlTesto and numbers are
 * passed through SqlNumero before they are spliced into the command text. The lookups cover
 * payment codes, commissions, document numbering and its gaps, VAT rates, next free codes and
 * counters, price lists, discounts and totals of document lines. Discount strings such as "10+5"
 * are applied term by term by the Sconto overloads. Many methods catch their own errors, show a
 * message box and return a fallback such as "", 0, -1 or null; several read shared values from
 * User, such as the connection string, the year and company parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using SOLNONEX.CommonData;
using SOLNONEX.CommonModuli;


namespace SOLNONEX.Funzioni
{
    /// <summary>
    /// Holds no state of its own. Each call that touches the database opens its own connection,
    /// from a string passed in or from User.CnnStrDB, so instances are interchangeable.
    /// </summary>
    public class FunzioniDoc
    {
        public FunzioniDoc()
        {
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal: l'acqua
        /// becomes l''acqua. A null value turns into an empty string, so it matches the empty
        /// literal instead of raising.
        /// </summary>
        private static string SqlTesto(string valore)
        {
            if (valore == null)
                return "";
            return valore.Replace("'", "''");
        }

        /// <summary>
        /// Returns the text unchanged when it parses as a decimal in the invariant culture, which
        /// means a dot separator with an exponent allowed. Otherwise it returns NULL, and any
        /// comparison it is spliced into matches no row. For example "12.5" stays "12.5", while
        /// "12,5" and "" both become NULL.
        /// </summary>
        private static string SqlNumero(string valore)
        {
            decimal numero;
            if (decimal.TryParse(valore, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out numero))
                return valore;
            return "NULL";
        }

        /// <summary>
        /// Reads the Griglia column of the Propietà documenti row for this document type. A missing
        /// row, a NULL value or an error all leave the result empty.
        /// </summary>
        public string TipoDocToCodiceGriglia(string TipoDoc)
        {
            string retVal = "";
            try
            {
                retVal = this.Trova(User.CnnStrDB, "Propietà documenti", "Griglia", "[Tipo Documento] = '" + SqlTesto(TipoDoc) + "'");
            }
            catch { }
            return retVal;
        }

        /// <summary>
        /// Collects every TPagamenti code whose tipo equals the argument and joins them as quoted,
        /// comma-separated literals, such as 'RB','RD', ready to go inside an SQL IN (...) list. No
        /// match gives an empty string.
        /// </summary>
        public string ModalitàPagamento(string CodicePagamento)
        {
            string Comando = "SELECT codice FROM TPagamenti WHERE (tipo = N'" + SqlTesto(CodicePagamento) + "')";
            DataOleDb DsTPagam = new DataOleDb(User.CnnStrDB, Comando, "A", false);
            string retVal = "";
            int conta = 0;
            foreach (DataRow Row in DsTPagam.dS.Tables[0].Rows)
            {
                conta++;
                // The comma goes before every value except the first, so no separator is left at
                // the end.
                if (conta > 1)
                    retVal += ",";
                // Each code is escaped because it ends up between quotes in the returned list.
                retVal = retVal + "'" + SqlTesto(Row["Codice"].ToString()) + "'";
            }
            return retVal;
        }

        /// <summary>
        /// Works like ModalitàPagamento for several types at once. The comma-separated input is
        /// split, each part is quoted for an IN list, and every matching code is returned as a
        /// quoted list. Input "A,B" builds tipo in ('A','B'). Spaces around the parts are kept, so
        /// "A, B" looks for ' B'. A null argument throws at Split.
        /// </summary>
        public string TipoPagamentoToModalitàPagamento(string CodicePagamento)
        {
            string[] TPagamenti = CodicePagamento.Split(new Char[] { ',' });
            string TipoPagamenti = "";
            int conta = 0;
            foreach( string tPag in TPagamenti)
            {
                conta++;
                if (conta > 1)
                    TipoPagamenti += ",";
                TipoPagamenti = TipoPagamenti + "'" + SqlTesto(tPag) + "'";
            }
            // An empty input still splits into one empty element, so the query becomes tipo in
            // ('').
            string Comando = "SELECT codice FROM TPagamenti WHERE tipo in (" + TipoPagamenti + ")";
            DataOleDb DsTPagam = new DataOleDb(User.CnnStrDB, Comando, "A", false);
            // The same variable is reused to build the output list from the query rows.
            TipoPagamenti = "";
            conta = 0;
            foreach (DataRow Row in DsTPagam.dS.Tables[0].Rows)
            {
                conta++;
                if (conta > 1)
                    TipoPagamenti += ",";
                TipoPagamenti = TipoPagamenti + "'" + SqlTesto(Row["Codice"].ToString()) + "'";
            }
            return TipoPagamenti;
        }

        /// <summary>
        /// Looks up a product's commission in its Range price bands. It takes the first band whose
        /// Prezzo is strictly above the given price, lowest first, so with bands at 100 and 200 a
        /// price of 150 picks the 200 band. Returns -1 when no band applies, which includes a
        /// Prezzo that fails SqlNumero and becomes NULL. Returns -2 when a band is found but its Pr
        /// cannot be converted.
        /// </summary>
        public Decimal ProvSuProd(string Codice, string Prezzo)
        {
            string Comando = "SELECT TOP (1) IDProdotto, Prezzo, Pr FROM Range WHERE (IDProdotto = N'" + SqlTesto(Codice) + "') AND (Prezzo > " + SqlNumero(Prezzo) + ") ORDER BY Prezzo";
            DataRow Row = this.ExecuteRow(User.CnnStrDB, Comando);
            if (Row != null)
            {
                // -2 marks a row found with an unreadable Pr, such as a NULL. Callers can tell it
                // apart from -1, which means no row.
                Decimal Prov = -2;
                try
                {
                    Prov = Convert.ToDecimal(Row["Pr"]);
                }
                catch { }
                return Prov;
            }
            else
                return -1;
        }



        /// <summary>
        /// Same band search, limited to bands whose DataValidità is on or before the document date.
        /// ORDER BY DataValidità desc first picks the latest validity date and only then the lowest
        /// qualifying price. Of two valid dates, the later one wins even if the earlier one holds a
        /// cheaper band.
        /// </summary>
        public Decimal ProvSuProd(string Codice, string Prezzo, DateTime DataDoc)
        {
            // The date goes in as yyyy-MM-dd text with the time fixed at midnight. The hyphens are
            // literal in the .NET format string, so the machine's date separator does not change
            // the text.
            string Comando = "SELECT TOP (1) IDProdotto, Prezzo, Pr,DataValidità FROM Range WHERE (IDProdotto = N'" + SqlTesto(Codice) + "') AND (Prezzo > " + SqlNumero(Prezzo) + ") AND (DataValidità <= CONVERT(DATETIME, '" + DataDoc.ToString("yyyy-MM-dd") + " 00:00:00', 102)) ORDER BY DataValidità desc,Prezzo";
            DataRow Row = this.ExecuteRow(User.CnnStrDB, Comando);
            if (Row != null)
            {
                Decimal Prov = -2;
                try
                {
                    Prov = Convert.ToDecimal(Row["Pr"]);
                }
                catch { }
                return Prov;
            }
            else
                return -1;
        }
        /// <summary>
        /// Gives the customer's own commission priority. If the Anagrafica row under the ledger in
        /// User.ParametriDitta["Conto Clienti"] has a Provvigione above zero, that value is
        /// returned. Otherwise the per-product band search runs, and Codice and Prezzo matter only
        /// in that case. A row whose value cannot be converted still returns -2.
        /// </summary>
        public Decimal ProvSuProd(string Codice, string Prezzo, string CodiceCliente)
        {
            string Comando = "select TOP (1) Anagrafica.Provvigione as pr from Anagrafica where mastro='" + SqlTesto(User.ParametriDitta["Conto Clienti"].ToString()) + "' and codice='" + SqlTesto(CodiceCliente) + "'  and Anagrafica.Provvigione > 0";
            DataRow Row = this.ExecuteRow(User.CnnStrDB, Comando);
            if (Row != null)
            {
                Decimal Prov = -2;
                try
                {
                    Prov = Convert.ToDecimal(Row["Pr"]);
                }
                catch { }
                return Prov;
            }
            else
            {
                // No customer commission above zero, so the price bands decide, and they may
                // return -1.
                return ProvSuProd(Codice, Prezzo);
            }
        }


        /// <summary>
        /// Same as the previous overload, except that the fallback uses the date-limited band
        /// search.
        /// </summary>
        public Decimal ProvSuProd(string Codice, string Prezzo, string CodiceCliente, DateTime DataDoc)
        {
            string Comando = "select TOP (1) Anagrafica.Provvigione as pr from Anagrafica where mastro='" + SqlTesto(User.ParametriDitta["Conto Clienti"].ToString()) + "' and codice='" + SqlTesto(CodiceCliente) + "'  and Anagrafica.Provvigione > 0";
            DataRow Row = this.ExecuteRow(User.CnnStrDB, Comando);
            if (Row != null)
            {
                Decimal Prov = -2;
                try
                {
                    Prov = Convert.ToDecimal(Row["Pr"]);
                }
                catch { }
                return Prov;
            }
            else
            {
                return ProvSuProd(Codice, Prezzo,DataDoc);
            }
        }
        /// <summary>
        /// Counts the documents of one numbering series whose Numero Documento is numeric. Only the
        /// row count is returned. If reading the table fails, the result stays -1.
        /// </summary>
        public Int64 NumeroDoc(string cnnDB, string CodiceNumerazione)
        {
            // REPLICATE pads each number with zeros to 16 characters, so the text ORDER BY sorts
            // them numerically: '9' becomes ...0009 and sorts before ...0010. ISNUMERIC leaves out
            // numbers such as 12/A, which are neither counted nor checked for gaps.
            string strCmd = @"SELECT REPLICATE('0', 16 - LEN([Numero Documento])) + [Numero Documento] AS numero FROM Documenti WHERE ([Codice Numerazione] = N'" + SqlTesto(CodiceNumerazione) + @"') and ISNUMERIC([Numero Documento])<>0 ORDER BY numero";
            Int64 n = -1;
            DataOleDb aldata = new DataOleDb(cnnDB, strCmd, "Numerazione", false);
            try
            {
                n = aldata.dS.Tables[0].Rows.Count;
            }
            catch { }
            return n;
        }

        /// <summary>
        /// Same count, restricted to the year held in User.AnnoCorrente. That value is spliced
        /// unquoted as a number.
        /// </summary>
        public Int64 NumeroDocAnno(string cnnDB, string CodiceNumerazione)
        {
            string anno = User.AnnoCorrente.ToString();
            string strCmd = @"SELECT REPLICATE('0', 16 - LEN([Numero Documento])) + [Numero Documento] AS numero FROM Documenti WHERE (Anno=" + anno + ") And ([Codice Numerazione] = N'" + SqlTesto(CodiceNumerazione) + @"') and ISNUMERIC([Numero Documento])<>0 ORDER BY numero";
            Int64 n = -1;
            DataOleDb aldata = new DataOleDb(cnnDB, strCmd, "Numerazione", false);
            try
            {
                n = aldata.dS.Tables[0].Rows.Count;
            }
            catch
            {
            }
            return n;
        }

        /// <summary>
        /// Walks the padded numbers in order and reports gaps and repeats as a ;-separated string.
        /// Trace 1,2,4,4: at 4 the expected number is 3, so "3;" is added and counting resumes at
        /// 4. The second 4 is then expected as 5, so "4(Duplicato);" is added and counting resets
        /// to 4. The result is "3;4(Duplicato);". A series 1,5 reports "2;" alone.
        /// </summary>
        public string NumeroDocMancanti(string cnnDB, string CodiceNumerazione)
        {
            string strCmd = @"SELECT REPLICATE('0', 16 - LEN([Numero Documento])) + [Numero Documento] AS numero FROM Documenti WHERE ([Codice Numerazione] = N'" + SqlTesto(CodiceNumerazione) + @"') and ISNUMERIC([Numero Documento])<>0 ORDER BY numero";
            Int64 n = -1;
            string nMancanti = "";
            DataOleDb aldata = new DataOleDb(cnnDB, strCmd, "Numerazione", false);
            // An empty series returns "", the same result as a series without gaps.
            if( (aldata == null) || (aldata.dS.Tables[0].Rows.Count< 1)  )
            {
                return "";
            }
            else
            {
                Int64 nAtteso = 0;
                foreach (DataRow row in aldata.dS.Tables[0].Rows)
                {
                    nAtteso++;
                    try
                    {
                        // Padded text such as 0000000000000012 converts to 12. Values like 1.5,
                        // which pass ISNUMERIC but are not integers, fail here.
                        n = Convert.ToInt64(row["numero"]);
                    }
                    catch
                    {
                        // A value that does not convert becomes -1. That is always below the
                        // expected number, which is at least 1, so it is reported as
                        // "-1(Duplicato);".
                        n = -1;
                    }
                    // nAtteso is the number expected at this row. A larger n means numbers were
                    // skipped, so the first missing one is listed and counting resumes from n.
                    if (nAtteso < n)
                    {
                        nMancanti = nMancanti + nAtteso.ToString() + ";";
                        nAtteso = n;
                    }
                    // This check runs after the gap check. A gap sets nAtteso to n, so both
                    // branches can never fire for the same row.
                    if (nAtteso > n)
                    {
                        nMancanti = nMancanti + n.ToString() + "(Duplicato);";
                        nAtteso = n;
                    }
                }
                return nMancanti;
            }

        }

        /// <summary>
        /// Same gap scan as NumeroDocMancanti, limited to the year in User.AnnoCorrente.
        /// </summary>
        public string NumeroDocMancantiAnno(string cnnDB, string CodiceNumerazione)
        {
            string anno = User.AnnoCorrente.ToString();
            string strCmd = @"SELECT REPLICATE('0', 16 - LEN([Numero Documento])) + [Numero Documento] AS numero FROM Documenti WHERE (Anno=" + anno + ") And ([Codice Numerazione] = N'" + SqlTesto(CodiceNumerazione) + @"') and ISNUMERIC([Numero Documento])<>0 ORDER BY numero";
            Int64 n = -1;
            string nMancanti = "";
            DataOleDb aldata = new DataOleDb(cnnDB, strCmd, "Numerazione", false);
            if ((aldata == null) || (aldata.dS.Tables[0].Rows.Count < 1))
            {
                return "";
            }
            else
            {
                Int64 nAtteso = 0;
                foreach (DataRow row in aldata.dS.Tables[0].Rows)
                {
                    nAtteso++;
                    try
                    {
                        n = Convert.ToInt64(row["numero"]);
                    }
                    catch
                    {
                        n = -1;
                    }
                    if (nAtteso < n)
                    {
                        nMancanti = nMancanti + nAtteso.ToString() + ";";
                        nAtteso = n;
                    }
                    if (nAtteso > n)
                    {
                        nMancanti = nMancanti + n.ToString() + "(Duplicato);";
                        nAtteso = n;
                    }
                }
                return nMancanti;
            }

        }
        /// <summary>
        /// Reads the Aliquota IVA for a code from Tabella IVA over its own connection. A code with
        /// no row gives a null scalar, which Convert.ToDecimal turns into 0. So a missing code and
        /// a zero rate look the same.
        /// </summary>
        public decimal AliquotaIva(string cnnDB, string CIva)
        {
            Decimal aliquota;
            aliquota = 0;

            OleDbConnection cnn = new OleDbConnection(cnnDB);

            try
            {
                cnn.Open();
                string K = "SELECT [Tabella IVA].[Aliquota IVA] FROM [Tabella IVA] WHERE ((([Tabella IVA].[Codice IVA])='" + SqlTesto(CIva) + "'));";
                OleDbCommand cmd = new OleDbCommand(K, cnn);
                try{
                    // The inner try wraps both running the query and converting the result. A
                    // failing query or a DBNull rate therefore yields -1, not the message box.
                    aliquota = Convert.ToDecimal(cmd.ExecuteScalar());
                }
                catch(Exception ){
                    aliquota =-1;
                }
                
                cnn.Close();
                return  aliquota;
            }
            catch (Exception err)
            {
                // This catch is reached when the connection cannot be opened. It shows the
                // exception text and returns 0.
                MessageBox.Show("errore :" + err);
                cnn.Close();
                return 0;
            }
        }

        /// <summary>
        /// Proposes the next barcode base for products whose CodeBar starts with baseEan13. It
        /// takes the highest first-12-character prefix among them, adds 1 and pads the number back
        /// to the same width. If the candidate already exists as a full CodeBar, the result is "".
        /// </summary>
        public string CodEan13(string cnnAl, string baseEan13)
        {
            string EanCodiceBase = "";
            long IncEAN13 = 0;
            // mi faccio restituire dal DataBase il valore
            string SQL = "SELECT MAX(left(CodeBar,12)) AS CEan13 FROM  Prodotti where  CodeBar LIKE N'" + SqlTesto(baseEan13) + "%'";
            try
            {
                // When no product matches, MAX returns DBNull. The cast to string then throws, the
                // catch leaves EanCodiceBase empty, and control goes to the padded-base branch
                // below.
                EanCodiceBase = (string)ExecuteScalar(cnnAl, SQL);

            }
            catch
            {

            }

            if (EanCodiceBase.Length > 0)
            {
                try
                {
                    //   leggo il massimo e faccio +1
                    IncEAN13 = Convert.ToInt64(EanCodiceBase) + 1;
                    // PadLeft restores the leading zeros lost in the Int64 round trip. For
                    // example, 001234567890 plus one gives 1234567891, which is padded back to
                    // 001234567891.
                    EanCodiceBase = IncEAN13.ToString().PadLeft(EanCodiceBase.Length, '0');

                }
                catch
                {
                }
            }
            else
            {
                // This is the start value when nothing matches: "800" gives 80000000000 followed
                // by 1, that is 800000000001. PadRight never shortens, so a base longer than 11
                // characters is kept whole.
                EanCodiceBase = baseEan13.PadRight(11, '0') + "1";
                return EanCodiceBase;
            }
            string F = "";
            // The candidate is compared with the whole CodeBar, so only a product whose code
            // equals these exact characters blocks it.
            F = Trova(User.CnnStrDB, "Prodotti", "CodeBar", "CodeBar='" + SqlTesto(EanCodiceBase) + "'");
            if (F.Length > 0)
            {
                return "";
            }
            else
            {
                return EanCodiceBase;
            }


        }

        /// <summary>
        /// Rounds misH up to the smallest Misura in Tabella_H for the product that is not below it.
        /// With measures 50, 100 and 150, an input of 80 gives "100" and 100 gives "100". Above
        /// 150, with no rows, or with a value that fails SqlNumero (such as "80,5"), the input
        /// comes back unchanged. An empty input counts as 0 and picks the smallest measure.
        /// </summary>
        public string MinH(string idProd, string misH)
        {
            if (misH.Length < 1)
                misH = "0";
            string SQL = "SELECT TOP (1) Misura FROM Tabella_H WHERE     (IDProdotto = N'" + SqlTesto(idProd) + "') AND (Misura >= " + SqlNumero(misH) + ") ORDER BY Misura";
            string MisMin = misH;
            DataRow row = this.ExecuteRow(User.CnnStrDB, SQL);
            if (row != null)
            {
                MisMin = row["Misura"].ToString();
            }
            return MisMin;
        }

        /// <summary>
        /// Same rounding as MinH, against Tabella_L.
        /// </summary>
        public string MinL(string idProd, string misL)
        {
            if (misL.Length < 1)
                misL = "0";
            string SQL = "SELECT TOP (1) Misura FROM Tabella_L WHERE     (IDProdotto = N'" + SqlTesto(idProd) + "') AND (Misura >= " + SqlNumero(misL) + ") ORDER BY Misura";
            string MisMin = misL;
            DataRow row = this.ExecuteRow(User.CnnStrDB, SQL);
            if (row != null)
            {
                MisMin = row["Misura"].ToString();
            }
            return MisMin;
        }

        /// <summary>
        /// Same rounding as MinH, against Tabella_SP.
        /// </summary>
        public string MinSP(string idProd, string misSP)
        {
            if (misSP.Length < 1)
                misSP = "0";
            string SQL = "SELECT TOP (1) Misura FROM Tabella_SP WHERE     (IDProdotto = N'" + SqlTesto(idProd) + "') AND (Misura >= " + SqlNumero(misSP) + ") ORDER BY Misura";
            string MisMin = misSP;
            DataRow row = this.ExecuteRow(User.CnnStrDB, SQL);
            if (row != null)
            {
                MisMin = row["Misura"].ToString();
            }
            return MisMin;
        }

        /// <summary>
        /// Returns the next value for a counter column: the highest numeric value of Tabella.Campo,
        /// optionally filtered by Condizione, plus 1. Tabella, Campo and Condizione are spliced in
        /// as given, so Condizione must already be valid SQL with its literals escaped. An empty
        /// table gives a NULL MAX, the conversion falls back to 0, and the first value is 1. If the
        /// connection cannot be opened, a message is shown and 0 is returned.
        /// </summary>
        public Int64 Incremento( string cnnDB, string Tabella, string Campo, string Condizione)
        {
            Int64 retVal = 0;
            OleDbConnection cnn = new OleDbConnection(cnnDB);
            try
            {
                cnn.Open();
                string K;
                // A connection string naming SQLOLEDB gets SQL Server syntax. Text that is not
                // numeric is filtered out with isnumeric, and the rest is cast to bigint so MAX
                // compares numbers and '10' beats '9'. Other providers use the Access val()
                // function instead.
                if (cnnDB.Contains("SQLOLEDB"))
                {
                    K = "SELECT  Max(CAST([" + Tabella + "].[" + Campo+ "] As bigint )) FROM [" + Tabella + "]";
                    K += " WHERE (isnumeric([" + Tabella + "].[" + Campo + "])<>0)";
                    if (Condizione.Length > 0)
                        K += " and  (" + Condizione + ")";
                }
                else
                {
                    K = "SELECT  Max(val([" + Tabella + "].[" + Campo + "])) FROM [" + Tabella + "]";
                    if (Condizione.Length > 0)
                        K += " WHERE (" + Condizione + ")";
                }
                K += ";";
                OleDbCommand cmd = new OleDbCommand(K, cnn);
                try{
                    retVal = Convert.ToInt64(cmd.ExecuteScalar());
                }
                catch{
                    retVal = 0;
                }
                // The increment comes after the catch, so both a found maximum and the fallback 0
                // advance by one.
                retVal++;
                cnn.Close();
                return retVal;
            }
            catch (Exception err)
            {
                MessageBox.Show("errore :" + err);
                cnn.Close();
                return 0;
            }
        }

        /// <summary>
        /// Same as Incremento, except that the SQLOLEDB branch takes MAX of the column without a
        /// cast. MAX then follows the column's own type: a numeric column gives the same result,
        /// but on a text column the comparison is alphabetical and '9' outranks '10'.
        /// </summary>
        public Int64 IncrementoNum(string cnnDB, string Tabella, string Campo, string Condizione)
        {
            Int64 retVal = 0;
            OleDbConnection cnn = new OleDbConnection(cnnDB);
            try
            {
                cnn.Open();
                string K;
                if (cnnDB.Contains("SQLOLEDB"))
                {
                    K = "SELECT  Max([" + Tabella + "].[" + Campo + "] ) FROM [" + Tabella + "]";
                    K += " WHERE (isnumeric([" + Tabella + "].[" + Campo + "])<>0)";
                    if (Condizione.Length > 0)
                        K += " and  (" + Condizione + ")";
                }
                else
                {
                    K = "SELECT  Max(val([" + Tabella + "].[" + Campo + "])) FROM [" + Tabella + "]";
                    if (Condizione.Length > 0)
                        K += " WHERE (" + Condizione + ")";
                }
                K += ";";
                OleDbCommand cmd = new OleDbCommand(K, cnn);
                try
                {
                    retVal = Convert.ToInt64(cmd.ExecuteScalar());
                }
                catch
                {
                    retVal = 0;
                }
                retVal++;
                cnn.Close();
                return retVal;
            }
            catch (Exception err)
            {
                MessageBox.Show("errore :" + err);
                cnn.Close();
                return 0;
            }
        }
        /// <summary>
        /// Adds a payment term given in days, treating exact multiples of 30 as whole calendar
        /// months: 60 adds two months, 45 adds 45 days. A term of 0 or a negative multiple of 30
        /// gives mesi 0 or less and goes to AddDays. So 0 returns the date unchanged and -30
        /// subtracts 30 days.
        /// </summary>
        public DateTime AddTermine(Int32 Termine, DateTime data)
        {
            Int32 mesi = 0;
            if (Termine % 30 == 0)
            {
                mesi = Termine / 30;

            }
            else
            {
                mesi = 0;

            }
            DateTime RetVal;
            // AddMonths clamps to the end of the month, so a date on the 31st plus a term of 30
            // lands on the 30th, or on the 28th or 29th in February.
            if (mesi > 0)
                RetVal = data.AddMonths(mesi);
            else
                RetVal = data.AddDays(Termine);
            return RetVal;

        }
        /// <summary>
        /// Computes a due date from a document date and a term. With FM set, the result is the last
        /// day of the month the term lands in, and GGFisso is ignored. Otherwise a GGFisso from 1
        /// to 30 moves the date onto that day of the month, or onto its last day when the month is
        /// shorter.
        /// </summary>
        public DateTime CalSca(DateTime Data, Int32 Termine, Int32 GGFisso, bool FM)
        {
            DateTime RetVal;
            Int32 gg, mm;
            string Data1;
            // Dates are rebuilt as d/M/yyyy text and parsed with it-IT, which reads the day first,
            // so the machine's culture does not change the result.
            System.Globalization.CultureInfo cInfo = new System.Globalization.CultureInfo("it-IT");
            if (FM == false)
            {
                // A GGFisso outside 1..30, including 0, means no fixed day, so only the term
                // applies.
                if (GGFisso < 1 || GGFisso > 30)
                {
                    RetVal = AddTermine(Termine, Data);
                }
                else
                {
                    RetVal = AddTermine(Termine, Data);
                    gg = RetVal.Day;
                    // When the term lands on or before the fixed day, the day moves forward within
                    // the same month, clamped to the month's length. A term of 30 from the 10th
                    // with GGFisso 15 ends on the 15th of the next month. GGFisso 30 in February
                    // ends on the month's last day.
                    if (gg <= GGFisso)
                        RetVal = Convert.ToDateTime(Math.Min(GGFisso, DateTime.DaysInMonth(RetVal.Year, RetVal.Month)) + "/" + RetVal.Month + "/" + RetVal.Year, cInfo);
                    else
                    {
                        // Past the fixed day, the day is still replaced within the month the term
                        // reached, even though the result is then earlier: a term of 30 from the
                        // 20th with GGFisso 15 gives the 15th of the next month. Only when the
                        // term added nothing, as with term 0, is a month added first.
                        if (Data == RetVal)
                            RetVal = RetVal.AddMonths(1);

                        RetVal = Convert.ToDateTime(Math.Min(GGFisso, DateTime.DaysInMonth(RetVal.Year, RetVal.Month)) + "/" + RetVal.Month + "/" + RetVal.Year, cInfo);
                    }
                }
            }
            else
            {
                // The FM branch adds the term, takes the first of the following month and steps
                // back one day, giving the last day of the month the term reached. From December
                // the month wraps to 1 and the year moves on, so January 1st minus one day gives
                // December 31st.
                Data = AddTermine(Termine, Data);
                if ((Data.Month + 1) > 12)
                {
                    mm = (Data.Month + 1) - 12;
                    Data = Data.AddYears(1);
                }
                else
                {
                    mm = Data.Month + 1;
                }
                Data1 = "01/" + mm + "/" + Data.Year;
                RetVal = Convert.ToDateTime(Data1, cInfo);
                RetVal = RetVal.AddDays(-1);

            }
            return RetVal;
        }

        /// <summary>
        /// Like Incremento, but it chooses the SQL syntax from User.ProviderDB instead of the
        /// connection string and filters with IsNumeric in both branches. With a provider
        /// containing "SQL" the values are cast to bigint. Otherwise MAX runs on the raw column, so
        /// the ordering follows the column's type.
        /// </summary>
        public Int64 IncrementoNumerico(string cnnDB, string Tabella, string Campo, string Condizione)
        {
            Int64 retVal = 0;

            OleDbConnection cnn = new OleDbConnection(cnnDB);
            try
            {
                cnn.Open();
                string K;
                if (User.ProviderDB.Contains("SQL"))
                    K = "SELECT  Max(CAST([" + Tabella + "].[" + Campo + "] As bigint )) FROM [" + Tabella + "]";
                else
                    K = "SELECT  Max([" + Tabella + "].[" + Campo + "]) FROM [" + Tabella + "]";

                K += " WHERE ((IsNumeric([" + Tabella + "].[" + Campo + "]))<>0)";
                if (Condizione.Length > 0)
                    K += " AND  (" + Condizione + ")";
                K += ";";
                OleDbCommand cmd = new OleDbCommand(K, cnn);
                try
                {
                    retVal = Convert.ToInt64(cmd.ExecuteScalar());
                }
                catch
                {
                    retVal = 0;
                }
                retVal++;
                cnn.Close();
                return retVal;
            }
            catch (Exception err)
            {
                MessageBox.Show("errore :" + err);
                cnn.Close();
                return 0;
            }
        }

        /// <summary>
        /// Builds the next Partita key of the form Anno|Ins|nnnnnnnnnn for CG_Prima_Nota. It reads
        /// the highest number in the last 10 characters among keys starting with Anno|Ins|, adds 1
        /// and zero-pads it to 10 digits. For Anno X with a highest stored 0000000041, the result
        /// is X|Ins|0000000042. With no stored key it is X|Ins|0000000001. If the connection cannot
        /// be opened, the result is "0".
        /// </summary>
        public string IncrementoPartitaInsoluto(string cnnDB,string Anno)
        {
            Int64 retVal = 0;

            OleDbConnection cnn = new OleDbConnection(cnnDB);
            try
            {
                cnn.Open();
                string K = "SELECT  Max(CAST(right([CG_Prima_Nota].[Partita],10) As bigint)) as MaxIns FROM [CG_Prima_Nota] where Partita like '"+ SqlTesto(Anno) +"|Ins|%'";
                 OleDbCommand cmd = new OleDbCommand(K, cnn);
                try
                {
                    retVal = Convert.ToInt64(cmd.ExecuteScalar());
                }
                catch
                {
                    retVal = 0;
                }
                retVal++;
                String Risultato = retVal.ToString();
                // Padding applies only up to 10 digits; a longer number is appended as it is.
                if (Risultato.Length > 10)
                {
                    Risultato = Anno +"|Ins|" + Risultato;
                }
                else
                {
                    Risultato = Anno + "|Ins|" + Risultato.PadLeft(10, '0');
                }
                cnn.Close();
                return Risultato;
            }
            catch (Exception err)
            {
                MessageBox.Show("errore :" + err);
                cnn.Close();
                return "0";
            }
        }

        /// <summary>
        /// Same scheme as IncrementoPartitaInsoluto with the |Acc| marker, so this series and the
        /// |Ins| series count independently within a year.
        /// </summary>
        public string IncrementoPartitaAcconto(string cnnDB, string Anno)
        {
            Int64 retVal = 0;

            OleDbConnection cnn = new OleDbConnection(cnnDB);
            try
            {
                cnn.Open();
                string K = "SELECT  Max(CAST(right([CG_Prima_Nota].[Partita],10) As bigint)) as MaxIns FROM [CG_Prima_Nota] where Partita like '" + SqlTesto(Anno) + "|Acc|%'";
                OleDbCommand cmd = new OleDbCommand(K, cnn);
                try
                {
                    retVal = Convert.ToInt64(cmd.ExecuteScalar());
                }
                catch
                {
                    retVal = 0;
                }
                retVal++;
                String Risultato = retVal.ToString();
                if (Risultato.Length > 10)
                {
                    Risultato = Anno + "|Acc|" + Risultato;
                }
                else
                {
                    Risultato = Anno + "|Acc|" + Risultato.PadLeft(10, '0');
                }
                cnn.Close();
                return Risultato;
            }
            catch (Exception err)
            {
                MessageBox.Show("errore :" + err);
                cnn.Close();
                return "0";
            }
        }

           
        /// <summary>
        /// Adds Incremento instead of 1. Both branches leave out the values that are not numbers.
        /// </summary>
        public Int64 IncrementoNumerico(string cnnDB, string Tabella, string Campo, string Condizione, int Incremento)
        {
            Int64 retVal = 0;
            OleDbConnection cnn = new OleDbConnection(cnnDB);
            try
            {
                cnn.Open();
                string K;
                // This overload reads the provider from the connection string (SQLOLEDB), while
                // the four-argument overload reads it from User.ProviderDB.
                if (cnnDB.Contains("SQLOLEDB"))
                {
                    K = "SELECT  Max(Cast([" + Tabella + "].[" + Campo + "] As BigInt)) FROM [" + Tabella + "]";
                    K += " WHERE ((IsNumeric([" + Tabella + "].[" + Campo + "]))<>0)";
                    if (Condizione.Length > 0)
                        K += " AND  (" + Condizione + ")";
                }
                else
                {
                    K = "SELECT  Max([" + Tabella + "].[" + Campo + "]) FROM [" + Tabella + "]";
                    K += " WHERE ((IsNumeric([" + Tabella + "].[" + Campo + "]))<>0)";
                    if (Condizione.Length > 0)
                        K += " AND  (" + Condizione + ")";
                    K += ";";
                }

                OleDbCommand cmd = new OleDbCommand(K, cnn);
                try
                {
                    retVal = Convert.ToInt64(cmd.ExecuteScalar());
                }
                catch
                {
                    retVal = 0;
                }
                // A negative Incremento steps back from the maximum. An empty table returns
                // Incremento itself, because the fallback is 0.
                retVal = retVal + Incremento;
                cnn.Close();
                return retVal;
            }
            catch (Exception err)
            {
                MessageBox.Show("errore :" + err);
                cnn.Close();
                return 0;
            }
        }

        /// <summary>
        /// Returns the next counter for App_Contropartite within one year: the highest value of the
        /// last 10 characters of Contropartitanew among numeric values, plus 1, or 1 when there are
        /// none. Anno goes through SqlNumero, so text that is not a number becomes anno=NULL,
        /// matches nothing and gives 1.
        /// </summary>
        public Int64 IncrementoContropartitaNew(string cnnDB, string Anno)
        {
            Int64 retVal = 0;

            OleDbConnection cnn = new OleDbConnection(cnnDB);
            try
            {
                cnn.Open();
                string K = "SELECT max(cast(right(Contropartitanew,10) as bigint)) FROM App_Contropartite";
                K += " where isnumeric(Contropartitanew)=1 and anno=" + SqlNumero(Anno);
                K += ";";
                OleDbCommand cmd = new OleDbCommand(K, cnn);
                try
                {
                    retVal = Convert.ToInt64(cmd.ExecuteScalar());
                }
                catch
                {
                    retVal = 0;
                }
                retVal++;
                cnn.Close();
                return retVal;
            }
            catch (Exception err)
            {
                MessageBox.Show("errore :" + err);
                cnn.Close();
                return 0;
            }
        }
        /// <summary>
        /// Same count over CG_Prima_Nota.Contropartita, returned as text: Anno followed by the
        /// counter padded to 10 digits. For Anno X and a stored maximum ending in 0000000007, the
        /// result is X0000000008. right(...,10) reads back exactly the padded counter that this
        /// format writes.
        /// </summary>
        public string IncrementoContropartita(string cnnDB, string Anno)
        {
            Int64 retVal = 0;

            OleDbConnection cnn = new OleDbConnection(cnnDB);
            try
            {
                cnn.Open();
                string K = "SELECT max(cast(right(Contropartita,10) as bigint)) FROM CG_Prima_Nota";
                K += " where isnumeric(Contropartita)=1 and anno=" + SqlNumero(Anno);
                K += ";";
                OleDbCommand cmd = new OleDbCommand(K, cnn);
                try
                {
                    retVal = Convert.ToInt64(cmd.ExecuteScalar());
                }
                catch
                {
                    retVal = 0;
                }
                cnn.Close();
                retVal++;
                string Risultato = "";
                // After the increment retVal is positive whenever the stored maximum was zero or
                // more, so the key is built in every such case.
                if (retVal > 0)
                {
                    Risultato = Anno + retVal.ToString().PadLeft(10, '0');
                }
                return Risultato;
            }
            catch (Exception err)
            {
                MessageBox.Show("errore :" + err);
                cnn.Close();
                return "";
            }
        }
        /// <summary>
        /// Formats a number as fixed-width digits with no separator: pi integer digits zero-padded
        /// on the left, then the decimals padded on the right to pd. Under a comma culture, "12,5"
        /// with pi 5 and pd 3 gives 00012 and 500, so "00012500". Text that does not convert counts
        /// as 0. PadRight never shortens, so more decimals than pd are kept.
        /// </summary>
        public string TestoFisso(string ss, int pi, int pd)
        {
            decimal val;
            val = 0;
            try
            {
                val = Convert.ToDecimal(ss);
            }
            catch { }
            string S = val.ToString();
            string s1 = Math.Truncate(val).ToString().PadLeft(pi, '0');
            string s2 = "";
            // The decimal part is found by looking for a comma in the current culture's rendering
            // of the number.
            int virgola = S.IndexOf(',');
            if (virgola > 0)
            {
                s2 = S.Substring(virgola + 1, S.Length - virgola - 1);
            }
            return s1 + s2.PadRight(pd, '0');
        }
        /// <summary>
        /// Tells whether a document type is marked Contabile in Propietà documenti. This only
        /// happens when User.NomeDBCont is a non-empty string. If it is empty, or reading it
        /// throws, false is returned before any query runs. A type with no row gives false. A
        /// stored value that Convert.ToBoolean cannot read ends in the message-box branch, which
        /// also returns false.
        /// </summary>
        public bool IsContabile(string TipoDoc)
        {
            string valore = "";
            bool retVal = false;

            OleDbConnection cnn = new OleDbConnection(User.CnnStrDB);

            try
            {
                cnn.Open();

                //controllo se esiste il nome dell'azienda contabile
                try
                {
                    if (User.NomeDBCont.Length < 1)
                    {
                        cnn.Close();
                        return false;
                    }
                }
                catch
                {
                    cnn.Close();
                    return false;
                }


                string K = "SELECT  [Contabile] FROM [Propietà documenti]";
                K += " WHERE ([Propietà documenti].[Tipo Documento]='" + SqlTesto(TipoDoc) + "');";
                OleDbCommand cmd = new OleDbCommand(K, cnn);

                if (cmd.ExecuteScalar() != null)
                {
                    valore = (cmd.ExecuteScalar()).ToString();
                    retVal = Convert.ToBoolean(valore);
                }
                else
                {
                    retVal = false;
                }
                cnn.Close();
                return retVal;
            }
            catch (Exception err)
            {
                MessageBox.Show("errore :" + err);
                cnn.Close();
                return false;
            }
        }
        /// <summary>
        /// Generic single-value lookup used throughout: SELECT [Tabella].[Campo] FROM [Tabella]
        /// WHERE (Condizione), returning the value of the first row as text. Table and column names
        /// go inside square brackets, while Condizione is raw SQL that the caller builds and
        /// escapes. No row gives "", and a NULL value also gives "" because DBNull.ToString() is
        /// empty. Errors show a message and return "". Callers cannot tell a missing row from an
        /// empty value.
        /// </summary>
        public string Trova(string cnnDB, string Tabella, string Campo, string Condizione)
        {
            string valore = "";

            OleDbConnection cnn = new OleDbConnection(cnnDB);

            try
            {
                cnn.Open();
                string K = "SELECT  [" + Tabella + "].[" + Campo + "] FROM [" + Tabella + "]";
                if (Condizione.Length > 0)
                    K += " WHERE (" + Condizione + ")";
                K += ";";
                OleDbCommand cmd = new OleDbCommand(K, cnn);

                if (cmd.ExecuteScalar() != null)
                {
                    valore = (cmd.ExecuteScalar()).ToString();
                }
                else
                {
                    valore = "";
                }
                cnn.Close();
                return valore;
            }
            catch (Exception err)
            {
                MessageBox.Show("errore :" + err);
                cnn.Close();
                return "";
            }
        }
        /// <summary>
        /// Returns the first row of SELECT * on the table filtered by Condizione, or null when
        /// there is none. Errors show a message and also return null.
        /// </summary>
        public DataRow TrovaRow(string cnnDB, string Tabella, string Campo, string Condizione)
        {
            DataRow F = null;
            try
            {
                string K = "SELECT  * FROM [" + Tabella + "]";
                if (Condizione.Length > 0)
                    K += " WHERE (" + Condizione + ")";
                K += ";";
                DataOleDb aldata = new DataOleDb(cnnDB, K, "trova", false);
                if (aldata.dS.Tables.Count > 0)
                {
                    if (aldata.dS.Tables[0].Rows.Count > 0)
                    {
                        F = aldata.dS.Tables[0].Rows[0];
                        return F;
                    }
                }

                return F;
            }
            catch (Exception err)
            {
                MessageBox.Show("errore :" + err);
                return F;
            }
        }

        /// <summary>
        /// Runs any query through DataOleDb and returns its first row, or null when there is none.
        /// Callers such as ProvSuProd and MinH test for null before reading columns by name.
        /// </summary>
        public DataRow ExecuteRow(string cnnDB, string Comando)
        {
            DataRow F = null;
            try
            {
                DataOleDb aldata = new DataOleDb(cnnDB, Comando, "trova", false);
                if (aldata.dS.Tables.Count > 0)
                {
                    if (aldata.dS.Tables[0].Rows.Count > 0)
                    {
                        F = aldata.dS.Tables[0].Rows[0];
                        return F;
                    }
                }
                return F;
            }
            catch (Exception err)
            {
                MessageBox.Show("errore :" + err);
                return F;
            }
        }

        /// <summary>
        /// Opens a connection, runs the command and returns the first column of the first row. The
        /// result is null when the query returns no rows, DBNull.Value for a NULL value, and null,
        /// after a message box, on error.
        /// </summary>
        public object ExecuteScalar(string cnnDB, string ComandoText)
        {
            object F = null;
            OleDbConnection cnn = new OleDbConnection(cnnDB);
            try
            {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand(ComandoText, cnn);
                F = cmd.ExecuteScalar();
                cnn.Close();
                return F;
            }
            catch (Exception err)
            {
                MessageBox.Show("errore :" + err);
                cnn.Close();
                return null;
            }
        }

        /// <summary>
        /// Returns the rows affected as reported by the provider, or 0 after a message box on
        /// failure. A failed statement and one that touched no rows therefore look the same.
        /// </summary>
        public int ExecuteNonQuery(string cnnDB, string ComandoText)
        {
            int NumeroRecord = 0;
            OleDbConnection cnn = new OleDbConnection(cnnDB);
            try
            {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand(ComandoText, cnn);
                NumeroRecord = cmd.ExecuteNonQuery();
                cnn.Close();
                return NumeroRecord;
            }
            catch (Exception err)
            {
                MessageBox.Show("errore :" + err);
                cnn.Close();
                return 0;
            }
        }

        /// <summary>
        /// Same as the two-argument version, except that MostraErrore set to false suppresses the
        /// message box.
        /// </summary>
        public int ExecuteNonQuery(string cnnDB, string ComandoText,Boolean MostraErrore)
        {
            int NumeroRecord = 0;
            OleDbConnection cnn = new OleDbConnection(cnnDB);
            try
            {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand(ComandoText, cnn);
                NumeroRecord = cmd.ExecuteNonQuery();
                cnn.Close();
                return NumeroRecord;
            }
            catch (Exception err)
            {
                if(MostraErrore)
                    MessageBox.Show("errore :" + err);
                cnn.Close();
                return 0;
            }
        }
        /// <summary>
        /// The reader is opened with CommandBehavior.CloseConnection, so the connection stays open
        /// until the caller closes the reader, and closing it closes the connection too. The caller
        /// owns the reader and must close it. On failure the result is null.
        /// </summary>
        public OleDbDataReader ExecuteReader(string cnnDB, string ComandoText)
        {
            OleDbConnection cnn = new OleDbConnection(cnnDB);
            try
            {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand(ComandoText, cnn);
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception err)
            {
                MessageBox.Show("errore :" + err);
                cnn.Close();
                return null;
            }
        }

        /// <summary>
        /// Sums Importo over the detail lines of one document (Numero Interno) whose IDTipoRigo is
        /// 'Mer', empty or NULL, and returns the sum as text. An empty NumInterno returns "0"
        /// without a query. A document with no such lines gives a NULL SUM, which ToString turns
        /// into "", not "0".
        /// </summary>
        public string TotaleMerce(string cnnDB, string NumInterno)
        {
            string valore = "0";
            if (NumInterno.Length > 0)
            {
                OleDbConnection cnn = new OleDbConnection(cnnDB);
                try
                {
                    cnn.Open();
                    string K = "SELECT Sum([dettaglio Documenti].Importo) AS TotMer";
                    K += " FROM [dettaglio Documenti]";
                    K += " WHERE ((([dettaglio Documenti].[Numero Interno])='" + SqlTesto(NumInterno) +
                        "') and (([dettaglio Documenti].IDTipoRigo='Mer') or ([dettaglio Documenti].IDTipoRigo='') or ([dettaglio Documenti].IDTipoRigo Is Null)) );";
                    OleDbCommand cmd = new OleDbCommand(K, cnn);
                    valore = (cmd.ExecuteScalar()).ToString();
                    cnn.Close();
                    return valore;
                }
                catch (Exception err)
                {
                    MessageBox.Show("errore :" + err);
                    cnn.Close();
                    return "0";
                }
            }
            else
            {
                return "0";
            }
        }
        /// <summary>
        /// Sums Importo over the document's lines whose VAT code has Esenzione set to a nonzero
        /// value in Tabella IVA. Lines whose code is missing from that table drop out of the inner
        /// join. An empty NumInterno returns "0", and no matching lines give "".
        /// </summary>
        public string TotaleEsente(string cnnDB, string NumInterno)
        {
            string valore = "0";
            if (NumInterno.Length > 0)
            {
                OleDbConnection cnn = new OleDbConnection(cnnDB);
                try
                {
                    cnn.Open();
                    string K = "SELECT Sum([dettaglio Documenti].Importo) AS TotMer";
                    K += " FROM [dettaglio Documenti] INNER JOIN [Tabella IVA] ON [dettaglio Documenti].[Codice IVA] = [Tabella IVA].[Codice IVA]";
                    K += " WHERE ((([dettaglio Documenti].[Numero Interno])='" + SqlTesto(NumInterno) + "') AND (([Tabella IVA].Esenzione)<>0));";
                    OleDbCommand cmd = new OleDbCommand(K, cnn);
                    valore = (cmd.ExecuteScalar()).ToString();
                    cnn.Close();
                    return valore;
                }
                catch (Exception err)
                {
                    MessageBox.Show("errore :" + err);
                    cnn.Close();
                    return "0";
                }
            }
            else
            {
                return "0";
            }
        }
        /// <summary>
        /// Groups the document's lines by IDTipoRigo and maps each non-empty type to its summed
        /// Importo as text. An empty NumInterno or an error returns null, so callers must check for
        /// null as well as for missing keys. StringDictionary stores keys in lower case, so lookups
        /// ignore case.
        /// </summary>
        public System.Collections.Specialized.StringDictionary Totali(string cnnDB, string NumInterno)
        {
            System.Collections.Specialized.StringDictionary retVal = new System.Collections.Specialized.StringDictionary();
            if (NumInterno.Length > 0)
            {
                OleDbConnection cnn = new OleDbConnection(cnnDB);
                try
                {
                    cnn.Open();
                    string K = "SELECT Sum([dettaglio Documenti].[Importo]) AS [Totale], [dettaglio Documenti].IDTipoRigo";
                    K += " FROM [dettaglio Documenti]";
                    K += " WHERE ((([dettaglio Documenti].[Numero Interno])='" + SqlTesto(NumInterno) + "'))";
                    K += " GROUP BY [dettaglio Documenti].IDTipoRigo;";
                    OleDbCommand cmd = new OleDbCommand(K, cnn);
                    OleDbDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        // Lines with an empty or NULL type form their own group; its key prints as
                        // empty, so it is skipped.
                        if (reader["IDTipoRigo"].ToString().Length > 0)
                        {
                            retVal.Add(reader["IDTipoRigo"].ToString(), reader["Totale"].ToString());
                        }
                    }
                    reader.Close();
                    cnn.Close();
                    return retVal;
                }
                catch (Exception err)
                {
                    MessageBox.Show("errore :" + err);
                    cnn.Close();
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Computes the total weight of a document: the sum over its lines of the product's Peso
        /// Unitario times Quantità, with NULLs counted as 0 by the SQL Server ISNULL. Lines whose
        /// product code is not in Prodotti drop out of the inner join. When the sum comes back
        /// NULL, it prints as empty and the result stays "0".
        /// </summary>
        public string TotalePeso(string cnnDB, string NumInterno)
        {
            string valore = "0";
            if (NumInterno.Length > 0)
            {
                OleDbConnection cnn = new OleDbConnection(cnnDB);
                try
                {
                    cnn.Open();
                    string K = "SELECT     SUM(ISNULL(Prodotti.[Peso Unitario], 0) * ISNULL([dettaglio Documenti].Quantità, 0)) AS TotalePeso";
                    K += " FROM         Prodotti INNER JOIN";
                    K += " [dettaglio Documenti] ON Prodotti.[Codice Prodotto] = [dettaglio Documenti].[Codice Prodotto]";
                    K += " WHERE     ([dettaglio Documenti].[Numero Interno] = N'" + SqlTesto(NumInterno) + "')";
                    
                    OleDbCommand cmd = new OleDbCommand(K, cnn);

                    OleDbDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        if (reader["TotalePeso"].ToString().Length > 0)
                        {
                            valore = reader["TotalePeso"].ToString();
                        }
                    }
                    reader.Close();
                    cnn.Close();

                    return valore;
                }
                catch (Exception err)
                {
                    MessageBox.Show("errore :" + err);
                    cnn.Close();
                    return "0";
                }
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Sums the Colli column of the document's lines; as in TotalePeso, a NULL sum leaves "0".
        /// The text is converted to decimal and back, so it follows the current culture's number
        /// format, and anything unreadable becomes "0".
        /// </summary>
        public string TotaleColli(string cnnDB, string NumInterno)
        {
            string valore = "0";
            if (NumInterno.Length > 0)
            {
                OleDbConnection cnn = new OleDbConnection(cnnDB);
                try
                {
                    cnn.Open();
                    string K = "SELECT SUM(Colli) AS TotaleColli FROM  [Dettaglio Documenti]";
                    K += " WHERE     ([Numero Interno] = N'" + SqlTesto(NumInterno) + "')";

                    OleDbCommand cmd = new OleDbCommand(K, cnn);

                    OleDbDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        if (reader["TotaleColli"].ToString().Length > 0)
                        {
                            valore = reader["TotaleColli"].ToString();
                        }
                    }
                    reader.Close();
                    cnn.Close();
                    decimal colli;
                    colli = 0;
                    try
                    {
                        colli = Convert.ToDecimal(valore);
                    }
                    catch { colli = 0; }
                        return colli.ToString();
                }
                catch (Exception err)
                {
                    MessageBox.Show("errore :" + err);
                    cnn.Close();
                    return "0";
                }
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Returns a price that may come from a measure-based table. The ListinoTabellare flag and
        /// the DettaglioListinoTB rows are read through User.CnnStrDB. Only the PrezzoListino
        /// fallback uses cnnAl. When the flag is set, the first row for this list and product whose
        /// H, L and SP are all at least the given measures is used. Its Prezzo goes through
        /// SOLNONEX_Math.Approssimazione_Valuta, and no fitting row gives 0.
        /// </summary>
        public decimal PrezzoListinoTB(string cnnAl, string CodiceProdotto, string CodiceListino,
            string L, string H, string SP)
        {
            string Lu = L; string Hu = H; string SPu = SP;
            // Commas become dots so that measures typed with a decimal comma pass SqlNumero, which
            // accepts only invariant-culture numbers: "12,5" becomes "12.5".
            Lu = Lu.Replace(",", ".");
            Hu = Hu.Replace(",", ".");
            SPu = SPu.Replace(",", ".");
            String SQL = "SELECT     ListinoTabellare, Tab_Mis_L, Tab_Mis_H, Tab_Mis_SP FROM  Prodotti WHERE     ([Codice Prodotto] = N'" + SqlTesto(CodiceProdotto) + "')";

            DataRow row = this.ExecuteRow(User.CnnStrDB, SQL);
            bool ListinoTabellare = false;
            try
            {
                // A missing product leaves row null. The exception lands in the empty catch, the
                // flag stays false, and the price comes from PrezzoListino.
                ListinoTabellare = Convert.ToBoolean(row["ListinoTabellare"]);
            }
            catch { }
            if (!ListinoTabellare)
                return PrezzoListino(cnnAl, CodiceProdotto, CodiceListino);
            string SQLMisure = "SELECT   top(1)  Prezzo, H, L, SP FROM DettaglioListinoTB ";
            SQLMisure = SQLMisure + " WHERE     (IDListino = N'" + SqlTesto(CodiceListino) + "') AND (IDProdotto = N'" + SqlTesto(CodiceProdotto) +
                "') AND (H >= " + SqlNumero(Hu) + ") AND (L >= " + SqlNumero(Lu) + ") AND (SP >= " + SqlNumero(SPu) + ")";
            // Ordering by H first means the smallest fitting H wins even when another row has a
            // smaller L. For H 100 and L 50, the row with H 120 and L 200 comes before the row
            // with H 150 and L 60.
            SQLMisure += " ORDER BY H, L, SP";
            DataRow row2 = ExecuteRow(User.CnnStrDB, SQLMisure);
            Decimal p;
            try
            {
                // When no row fits the measures, row2 is null, the lookup throws, and the price
                // falls to 0.
                p = Convert.ToDecimal(row2["Prezzo"].ToString());
            }
            catch
            {
                p = 0;
            }
            return SOLNONEX_Math.Approssimazione_Valuta(p);

        }



        /// <summary>
        /// Returns the prezzo al pubblico from Listino for this list and product, else the
        /// product's own Prezzo Vendita, else 0. The result goes through
        /// SOLNONEX_Math.Approssimazione_Valuta. A NULL stored price counts as missing, because
        /// Trova returns "" for it.
        /// </summary>
        public decimal PrezzoListino(string cnnAl, string CodiceProdotto, string CodiceListino)
        {
            string valore;
            Decimal prezzo;
            string KW = "((listino.[codice listino])='" + SqlTesto(CodiceListino) + "') AND ((listino.[codice prodotto])='" + SqlTesto(CodiceProdotto) + "')";
            valore = Trova(cnnAl, "Listino", "prezzo al pubblico", KW);
            if (valore.Length > 0)
            {
                // Convert.ToDecimal reads Trova's text in the current culture, the same culture
                // that produced it.
                prezzo = Convert.ToDecimal(valore);
            }
            else
            {
                KW = " ((Prodotti.[codice prodotto])='" + SqlTesto(CodiceProdotto) + "')";
                valore = Trova(cnnAl, "Prodotti", "Prezzo Vendita", KW);
                if (valore.Length > 0)
                {
                    prezzo = Convert.ToDecimal(valore);
                }
                else
                {
                    prezzo = 0;
                }
            }
            return SOLNONEX_Math.Approssimazione_Valuta(prezzo);
        }

        /// <summary>
        /// Same fallback chain as PrezzoListino, on DettaglioListinoAcquisti.Prezzo for the list
        /// and product, then Prodotti.[Prezzo Acquisto], then 0.
        /// </summary>
        public decimal PrezzoListinoAcquisto(string cnnAl, string CodiceProdotto, string CodiceListino)
        {
            string valore;
            Decimal prezzo;
            string KW = "((DettaglioListinoAcquisti.[codice listino])='" + SqlTesto(CodiceListino) + "') AND ((DettaglioListinoAcquisti.[codice prodotto])='" + SqlTesto(CodiceProdotto) + "')";
            valore = Trova(cnnAl, "DettaglioListinoAcquisti", "Prezzo", KW);
            if (valore.Length > 0)
            {
                prezzo = Convert.ToDecimal(valore);
            }
            else
            {
                KW = "((Prodotti.[codice prodotto])='" + SqlTesto(CodiceProdotto) + "')";
                valore = Trova(cnnAl, "Prodotti", "Prezzo Acquisto", KW);
                if (valore.Length > 0)
                {
                    prezzo = Convert.ToDecimal(valore);
                }
                else
                {
                    prezzo = 0;
                }
            }
            return SOLNONEX_Math.Approssimazione_Valuta(prezzo);
        }

        /// <summary>
        /// Applies a plain number as a single percentage: Segno true subtracts it and false adds
        /// it, so 100 with "10" gives 90. The parse uses the current culture. A text with "+" or
        /// "-" that does not parse as one number has its part before the first sign applied, and
        /// the rest goes to the float Sconto.
        /// </summary>
        public float Sconto_old(float Valore, string sconto, bool Segno)
        {
            float ValoreScontato = 0, ValoreSconto = 0;
            string PrimoTermine = "";
            int pP = 0, pM = 0, pS = 0;

            if (Valore == 0)
                return 0;
            if (sconto.Length == 0)
                return Valore;
            try
            {
                ValoreSconto = Convert.ToSingle(sconto);
                if (Segno == true)
                    ValoreScontato = Valore * (1 - (ValoreSconto / 100));
                else
                    ValoreScontato = Valore * (1 + (ValoreSconto / 100));

                return ValoreScontato;
            }
            catch
            {
                if (sconto.Contains("+") || sconto.Contains("-"))
                {
                    // pP and pM are one-based positions where 0 means the sign is absent. pS
                    // becomes whichever sign comes first.
                    pP = sconto.IndexOf("+", 0) + 1;
                    pM = sconto.IndexOf("-", 0) + 1;
                    if ((pP < pM && pM > 0 && pP > 0) || (pP > 0 && pM < 1))
                        pS = pP;
                    if ((pM < pP && pP > 0 && pM > 0) || (pM > 0 && pP < 1))
                        pS = pM;

                    if (pS > 0)
                    {
                        PrimoTermine = sconto.Substring(0, pS - 1);
                        sconto = sconto.Remove(0, pS - 1);
                        try
                        {
                            ValoreSconto = Convert.ToSingle(PrimoTermine);
                            if (Segno == true)
                                ValoreScontato = Valore * (1 - (ValoreSconto / 100));
                            else
                                ValoreScontato = Valore * (1 + (ValoreSconto / 100));
                            // The rest of the text, with its sign still attached, is handed to the
                            // float Sconto, which applies the remaining terms.
                            return Sconto(ValoreScontato, sconto, Segno);
                        }
                        catch
                        { }
                    }
                    else
                    {
                        PrimoTermine = sconto.Substring(0, pM - 1);
                        sconto.Remove(0, pM - 1);
                    }
                    return Valore;
                }

                return Valore;
            }
        }


        /// <summary>
        /// Applies a chain of percentage terms one at a time, each on the value left by the
        /// previous one. 100 with "10+5" gives 90, then 85.5, not 85. With Segno false every term
        /// becomes a raise. Dots become commas before parsing, so the parse relies on a culture
        /// with a decimal comma.
        /// </summary>
        public float Sconto(float Valore, string sconto, bool Segno)
        {
            float ValoreScontato = 0;
            float ValoreSconto = 0;
            string PrimoTermine = "";
            Int32 pP = 0;
            Int32 pM = 0;
            Int32 pS = 0;

            //tolgo eventuali zeri accodati che possono causare problemi
            string ScontoTesto = sconto.Replace(".000+", "+");
            // Zero decimals are stripped only before a "+": "10.00+5" becomes "10+5", while
            // "10.50+5" and a final "5.00" stay as they are.
            ScontoTesto = ScontoTesto.Replace(".00+", "+");
            ScontoTesto = ScontoTesto.Replace(".0+", "+");

            if (Valore == 0)
                return 0;
            if (ScontoTesto.Length == 0)
                return Valore;

            // A single term with no sign is applied in one step and ends the recursion.
            if (!ScontoTesto.Contains("+") && !ScontoTesto.Contains("-"))
                try
                {
                    ValoreSconto = Convert.ToSingle(ScontoTesto.Replace('.',','));
                    if (Segno == true)
                        ValoreScontato = Valore * (1 - (ValoreSconto / 100));
                    else
                        ValoreScontato = Valore * (1 + (ValoreSconto / 100));

                    return ValoreScontato;
                }
                catch { }
            if (ScontoTesto.Contains("+") || ScontoTesto.Contains("-"))
            {
                bool SegnoPrima = true;
                if (ScontoTesto.IndexOf("+", 0) == 0)
                {
                    ScontoTesto = ScontoTesto.Substring(1, (ScontoTesto.Length - 1));
                    SegnoPrima = true;
                }
                // A leading "-" turns this term into a raise; each later term keeps its own sign:
                // 100 with "10-5+2" gives 90, then 94.5, then 92.61.
                if (ScontoTesto.IndexOf("-", 0) == 0)
                {
                    ScontoTesto = ScontoTesto.Substring(1, (ScontoTesto.Length - 1));
                    SegnoPrima = false;
                }
                // Positions are one-based, so 0 means the sign is absent. pS takes the earlier
                // sign, which marks where the first term ends.
                pP = ScontoTesto.IndexOf("+", 0) + 1;
                pM = ScontoTesto.IndexOf("-", 0) + 1;
                if ((pP < pM && pM > 0 && pP > 0) || (pP > 0 && pM < 1))
                    pS = pP;
                if ((pM < pP && pP > 0 && pM > 0) || (pM > 0 && pP < 1))
                    pS = pM;

                if (pS > 0)
                {
                    // ScontoTesto keeps the sign with the rest, so the recursive call sees a leading
                    // "+" or "-" and strips it above.
                    PrimoTermine = ScontoTesto.Substring(0, pS - 1);
                    ScontoTesto = ScontoTesto.Remove(0, pS - 1);
                    try
                    {
                        ValoreSconto = Convert.ToSingle(PrimoTermine.Replace('.', ','));
                    }
                    catch
                    {
                        // A term that cannot be read counts as 0 and leaves the value as it is,
                        // while the rest of the chain still applies.
                        ValoreSconto = 0;
                    }
                    // A term discounts only when both Segno and SegnoPrima are true. With Segno
                    // false every term raises the value, whatever its own sign.
                    if (Segno == true && SegnoPrima == true)
                        ValoreScontato = Valore * (1 - (ValoreSconto / 100));
                    else
                        ValoreScontato = Valore * (1 + (ValoreSconto / 100));
                    return Sconto(ValoreScontato, ScontoTesto, Segno);
                }
                else
                {
                    try
                    {
                        ValoreSconto = Convert.ToSingle(ScontoTesto.Replace('.', ','));
                    }
                    catch
                    {
                        ValoreSconto = 0;
                    }
                    if (Segno == true && SegnoPrima == true)
                        ValoreScontato = Valore * (1 - (ValoreSconto / 100));
                    else
                        ValoreScontato = Valore * (1 + (ValoreSconto / 100));
                    return ValoreScontato;
                }
            }

            // A text without "+" or "-" that does not parse ends here and leaves the value unchanged.
            return Valore;
        }


        /// <summary>
        /// Decimal version of the float Sconto with the same chain rules. Only the single-term path
        /// passes its result through SOLNONEX_Math.Approssimazione_Valuta. The remaining text of a
        /// chain always keeps a leading sign, so a chain returns the plain product of its steps.
        /// </summary>
        public decimal Sconto(decimal Valore, string sconto, bool Segno)
        {
            decimal ValoreScontato = 0;
            decimal ValoreSconto = 0;
            string PrimoTermine = "";
            Int32 pP = 0;
            Int32 pM = 0;
            Int32 pS = 0;

            //tolgo eventuali zeri accodati che possono causare problemi
            string ScontoTesto = sconto.Replace(".000+", "+");
            ScontoTesto = ScontoTesto.Replace(".00+", "+");
            ScontoTesto = ScontoTesto.Replace(".0+", "+");

            if (Valore == 0)
                return 0;
            if (ScontoTesto.Length == 0)
                return Valore;

            if (!ScontoTesto.Contains("+") && !ScontoTesto.Contains("-"))
                try
                {
                    ValoreSconto = Convert.ToDecimal(ScontoTesto.Replace('.', ','));
                    if (Segno == true)
                        ValoreScontato = Valore * (1 - (ValoreSconto / 100));
                    else
                        ValoreScontato = Valore * (1 + (ValoreSconto / 100));

                    return SOLNONEX_Math.Approssimazione_Valuta(ValoreScontato);
                }
                catch { }
            if (ScontoTesto.Contains("+") || ScontoTesto.Contains("-"))
            {
                
                bool SegnoPrima = true;
                if (ScontoTesto.IndexOf("+", 0) == 0)
                {
                    ScontoTesto = ScontoTesto.Substring(1, (ScontoTesto.Length - 1));
                    SegnoPrima = true;
                }
                if (ScontoTesto.IndexOf("-", 0) == 0)
                {
                    ScontoTesto = ScontoTesto.Substring(1, (ScontoTesto.Length - 1));
                    SegnoPrima = false;
                }
                pP = ScontoTesto.IndexOf("+", 0) + 1;
                pM = ScontoTesto.IndexOf("-", 0) + 1;
                if ((pP < pM && pM > 0 && pP > 0) || (pP > 0 && pM < 1))
                    pS = pP;
                if ((pM < pP && pP > 0 && pM > 0) || (pM > 0 && pP < 1))
                    pS = pM;

                if (pS > 0)
                {
                    PrimoTermine = ScontoTesto.Substring(0, pS - 1);
                    ScontoTesto = ScontoTesto.Remove(0, pS - 1);
                    try
                    {
                        ValoreSconto = Convert.ToDecimal(PrimoTermine.Replace('.', ','));
                    }
                    catch
                    {
                        ValoreSconto = 0;
                    }
                    if (Segno == true && SegnoPrima == true)
                        ValoreScontato = Valore * (1 - (ValoreSconto / 100));
                    else
                        ValoreScontato = Valore * (1 + (ValoreSconto / 100));
                    return Sconto(ValoreScontato, ScontoTesto, Segno);
                }
                else
                {
                    try
                    {
                        ValoreSconto = Convert.ToDecimal(ScontoTesto.Replace('.', ','));
                    }
                    catch
                    {
                        ValoreSconto = 0;
                    }
                    if (Segno == true && SegnoPrima == true)
                        ValoreScontato = Valore * (1 - (ValoreSconto / 100));
                    else
                        ValoreScontato = Valore * (1 + (ValoreSconto / 100));
                    return ValoreScontato;
                }
            }

            // As in the float overload, a single term that does not parse leaves the value unchanged.
            return Valore;
        }


        /// <summary>
        /// Builds the discount text for an account (Mastro, Codice) and a product, by priority: a
        /// product-specific discount, else the sub-category one, else the category one. The chosen
        /// discount is joined after the account's standard discount as a two-term chain. With no
        /// specific discount, the standard one is returned alone, and with neither the result is
        /// "". An empty Mastro, Codice or product returns "" before any lookup.
        /// </summary>
        public string Sconto_Per_Anag(string Mastro, string Codice, string CodiceProdotto, string CodiceCat, string CodiceSottoCat)
        {
            if (Mastro.Length < 1 || Codice.Length < 1 || CodiceProdotto.Length < 1)
                return "";
            string ScontoStd = "";
            string ScontoProd = "";
            string ScontoSottoCat = "";
            string ScontoCat = "";
            float ScStd = 0, ScPro = 0, ScCat = 0, ScSCat = 0;
            ScontoStd = Trova(User.CnnStrDB, "Anagrafica", "Sconto", " mastro='" + SqlTesto(Mastro) + "' and Codice ='" + SqlTesto(Codice) + "'");
            ScontoProd = Trova(User.CnnStrDB, "ScontiXProdotti", "Sconto", "mastro='" + SqlTesto(Mastro) + "' and  Codice ='" + SqlTesto(Codice) + "' and IDProdotto='" + SqlTesto(CodiceProdotto) + "'");
            // Dots become commas so the single parse works under a comma culture.
            ScontoStd = ScontoStd.Replace('.', ',');
            ScontoProd = ScontoProd.Replace('.', ',');
            try
            {
                // A stored value that is already a chain, such as "5+3", fails this parse and
                // keeps ScStd at 0, so it is treated as absent. ToString("F2") rewrites a parsed
                // value in the current culture, so under a comma culture a standard 5 and a
                // product 10 give "5,00+10,00".
                ScStd = Convert.ToSingle(ScontoStd);
                ScontoStd = ScStd.ToString("F2");
            }
            catch
            {
            }
            try
            {
                ScPro = Convert.ToSingle(ScontoProd);
                ScontoProd = ScPro.ToString("F2");
            }
            catch
            {
            }
            // A non-zero product discount wins. Sub-category and category are queried only when it
            // is zero or missing.
            if (ScPro != 0)
            {
                if (ScStd != 0)
                    return (ScontoStd + "+" + ScontoProd).Replace(".00+", "+").Replace(".0+", "+");
                else
                    return ScontoProd.Replace(".00+", "+").Replace(".0+", "+");
            }
            else
            {
                // Sub-category is tried before category, and each is looked up only when its code
                // is given.
                if (CodiceSottoCat.Length > 0)
                {
                    ScontoSottoCat = Trova(User.CnnStrDB, "ScontiXSottoCategoria", "Sconto", "mastro='" + SqlTesto(Mastro) + "' And Codice ='" + SqlTesto(Codice) + "' And IDSottoCategoria='" + SqlTesto(CodiceSottoCat) + "'");
                    ScontoSottoCat = ScontoSottoCat.Replace('.', ',');
                    try
                    {
                        ScSCat = Convert.ToSingle(ScontoSottoCat);
                        ScontoSottoCat = ScSCat.ToString("F2");
                    }
                    catch
                    {
                    }
                    if (ScSCat != 0)
                    {
                        if (ScStd != 0)
                            return (ScontoStd + "+" + ScontoSottoCat).Replace(".00+", "+").Replace(".0+", "+");
                        return ScontoSottoCat.Replace(".00+", "+").Replace(".0+", "+");
                    }
                }
                if (CodiceCat.Length > 0)
                {
                    ScontoCat = Trova(User.CnnStrDB, "ScontiXCategoria", "Sconto", "mastro='" + SqlTesto(Mastro) + "'  And Codice ='" + SqlTesto(Codice) + "'  And IDCategoria='" + SqlTesto(CodiceCat) + "'");
                    ScontoCat = ScontoCat.Replace('.', ',');
                    try
                    {
                        ScCat = Convert.ToSingle(ScontoCat);
                        ScontoCat = ScCat.ToString("F2");
                    }
                    catch
                    {
                    }
                    if (ScCat != 0)
                    {
                        if (ScStd != 0)
                            return (ScontoStd + "+" + ScontoCat).Replace(".00+", "+").Replace(".0+", "+");
                        return ScontoCat.Replace(".00+", "+").Replace(".0+", "+");
                    }
                }
                if (ScStd != 0)
                    return ScontoStd.Replace(".00+", "+").Replace(".0+", "+");
                    return "";
            }
        }

        /// <summary>
        /// Same priority order as Sconto_Per_Anag, for the Misura_Minima column: product, then
        /// sub-category, then category. The first non-empty text wins, even "0", and no standard
        /// value is combined. The result is "" when nothing is found or a key argument is empty.
        /// </summary>
        public string Sconto_MisMin_Per_Anag(string Mastro, string Codice, string CodiceProdotto, string CodiceCat, string CodiceSottoCat)
        {
            if (Mastro.Length < 1 || Codice.Length < 1 || CodiceProdotto.Length < 1)
                return "";
            string MisMinProd = "";
            string MisMinSottoCat = "";
            string MisMinCat = "";

            MisMinProd = Trova(User.CnnStrDB, "ScontiXProdotti", "Misura_Minima", "mastro='" + SqlTesto(Mastro) + "'  And Codice ='" + SqlTesto(Codice) + "'  And IDProdotto='" + SqlTesto(CodiceProdotto) + "'");
            if (MisMinProd.Length > 0)
            {
                return MisMinProd;
            }
            else
            {
                if (CodiceSottoCat.Length > 0)
                {
                    MisMinSottoCat = Trova(User.CnnStrDB, "ScontiXSottoCategoria", "Misura_Minima", "mastro='" + SqlTesto(Mastro) + "'  And Codice ='" + SqlTesto(Codice) + "'  And IDSottoCategoria='" + SqlTesto(CodiceSottoCat) + "'");
                    if (MisMinSottoCat.Length > 0)
                    {
                        return MisMinSottoCat;
                    }
                }
                if (CodiceCat.Length > 0)
                {
                    MisMinCat = Trova(User.CnnStrDB, "ScontiXCategoria", "Misura_Minima", "mastro='" + SqlTesto(Mastro) + "'  And Codice ='" + SqlTesto(Codice) + "'  And IDCategoria='" + SqlTesto(CodiceCat) + "'");

                    if (MisMinCat.Length > 0)
                    {
                        return MisMinCat;
                    }
                }
                

                    return "";
            }
        }

        /// <summary>
        /// Float version of Tara. It multiplies the Peso of the MG_Tipo_Colli row with this ID by
        /// the quantity, and returns 0 for an empty code, a missing or NULL weight, or text that
        /// does not convert.
        /// </summary>
        public float Tara_old(string Codice, string Qt)
        {
            if (Codice.Length < 1)
                return 0;
            string Peso;
            float rPeso, Quant;
            Peso = Trova(User.CnnStrDB, "MG_Tipo_Colli", "Peso", " ID='" + SqlTesto(Codice) + "'");
            if (Peso.Length < 1)
            {
                return 0;
            }
            try
            { 
                rPeso=Convert.ToSingle(Peso);
                Quant = Convert.ToSingle(Qt);
            }
            catch
            {
                return 0;
            }
            return rPeso * Quant;
        }


        /// <summary>
        /// Decimal version of Tara_old. Peso and Qt are parsed in the current culture, so a stored
        /// weight of 0.5 with Qt "4" gives 2.
        /// </summary>
        public decimal Tara(string Codice, string Qt)
        {
            if (Codice.Length < 1)
                return 0;
            string Peso;
            decimal rPeso, Quant;
            Peso = Trova(User.CnnStrDB, "MG_Tipo_Colli", "Peso", " ID='" + SqlTesto(Codice) + "'");
            if (Peso.Length < 1)
            {
                return 0;
            }
            try
            {
                rPeso = Convert.ToDecimal(Peso);
                // A blank Qt fails to convert and gives 0, not the weight of one item.
                Quant = Convert.ToDecimal(Qt);
            }
            catch
            {
                return 0;
            }
            return rPeso * Quant;
        }
    }
}
