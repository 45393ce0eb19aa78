using System.Collections.Generic;

namespace SOLNONEX.CommonModuli
{
    /// <summary>
    /// The session's values, set by the calling program and read by the helpers: the company
    /// database's connection string, the company's parameters, the current year, the name of the
    /// accounting database and the database provider.
    /// </summary>
    public static class User
    {
        public static string CnnStrDB = "";
        public static Dictionary<string, object> ParametriDitta = new Dictionary<string, object>();
        public static int AnnoCorrente;
        public static string NomeDBCont = "";
        public static string ProviderDB = "";
    }
}
