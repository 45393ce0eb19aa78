using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace SOLNONEX.CommonData
{
    /// <summary>
    /// Runs a query over OLE DB and keeps its rows in dS, in a table of the given name. When the
    /// query fails dS holds no table, and the error is shown only if MostraErrore is set.
    /// </summary>
    public class DataOleDb
    {
        public DataSet dS = new DataSet();

        public DataOleDb(string cnnStr, string Comando, string NomeTabella, bool MostraErrore)
        {
            try
            {
                OleDbDataAdapter adapter = new OleDbDataAdapter(Comando, new OleDbConnection(cnnStr));
                adapter.Fill(dS, NomeTabella);
            }
            catch (Exception err)
            {
                if (MostraErrore)
                    MessageBox.Show("errore :" + err);
            }
        }
    }
}
