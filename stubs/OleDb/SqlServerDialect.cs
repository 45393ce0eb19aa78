// Stand-in part of stubs/OleDb: gives SQLite the SQL Server (and Access) syntax and functions that
// the project's SQL uses. Functions are added to each connection; the rest is the smallest rewrite
// of the command text, never inside a '…' literal.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Stubs.OleDb
{
    internal static class SqlServerDialect
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public static string Rewrite(string sql)
        {
            // Literals are set aside, so that the rewrites below see only the SQL around them.
            List<string> literals = new List<string>();
            string text = Regex.Replace(sql, "'(?:[^']|'')*'", m => { literals.Add(m.Value); return "\u0001" + (literals.Count - 1) + "\u0002"; });
            // N'…' is SQL Server's Unicode literal; every SQLite text is Unicode.
            text = Regex.Replace(text, @"(?<![\w\]])N(?=\u0001)", "");
            text = Regex.Replace(text, @"\bISNULL\s*\(", "IFNULL(", Options);
            // DATETIME would be read as a column name; the CONVERT function below takes it as text.
            text = Regex.Replace(text, @"\bCONVERT\s*\(\s*DATETIME\s*,", "CONVERT('DATETIME',", Options);
            // SQLite reads LEFT and RIGHT as join words, not as function names.
            text = Regex.Replace(text, @"\b(LEFT|RIGHT)\s*\(", "TEXT_$1(", Options);
            // SQLite's CAST makes 0 of a text that is not a number, where SQL Server fails.
            text = Regex.Replace(text, @"\bCAST\s*\((.*?)\s+AS\s+BIGINT\s*\)", "CAST_AS_BIGINT($1)", Options);
            // REPLICATE gives text, so a + after it joins text, as on SQL Server; SQLite's + adds numbers.
            text = Regex.Replace(text, @"(\bREPLICATE\s*\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\))\s*\+", "$1 ||", Options);
            Match top = Regex.Match(text, @"^\s*SELECT\s+TOP\s*\(\s*(\d+)\s*\)", Options);
            if (top.Success)
                text = "SELECT" + text.Substring(top.Length).TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[1].Value;
            return Regex.Replace(text, "\u0001(\\d+)\u0002", m => literals[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>Access (any provider but SQL Server's) gives -1 for a true IsNumeric.</summary>
        public static void AddFunctions(SqliteConnection connection, bool access)
        {
            connection.CreateFunction("REPLICATE", (object text, object count) =>
                IsNull(text) || IsNull(count) || Convert.ToInt64(count) < 0 ? null : string.Concat(Enumerable.Repeat(Text(text), Convert.ToInt32(count))));
            // LEN leaves out trailing spaces.
            connection.CreateFunction("LEN", (object text) => IsNull(text) ? null : (object)Text(text).TrimEnd(' ').Length);
            connection.CreateFunction("ISNUMERIC", (object value) =>
                !IsNull(value) && (!(value is string) || double.TryParse((string)value, NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol, Invariant, out _)) ? (access ? -1 : 1) : 0);
            connection.CreateFunction("CONVERT", (string type, object value, object style) =>
            {
                if (!string.Equals(type, "DATETIME", StringComparison.OrdinalIgnoreCase))
                    throw new NotSupportedException("CONVERT to " + type);
                return IsNull(value) ? null : DateTime.Parse(Text(value), Invariant).ToString("yyyy-MM-dd HH:mm:ss", Invariant);
            });
            connection.CreateFunction("CAST_AS_BIGINT", (object value) =>
            {
                if (IsNull(value))
                    return null;
                if (value is double)
                    return (object)(long)Math.Truncate((double)value);
                return long.Parse(Text(value).Trim(), NumberStyles.AllowLeadingSign, Invariant);
            });
            connection.CreateFunction("TEXT_LEFT", (object text, long count) => IsNull(text) ? null : Text(text).Substring(0, (int)Math.Min(count, Text(text).Length)));
            connection.CreateFunction("TEXT_RIGHT", (object text, long count) => IsNull(text) ? null : Text(text).Substring((int)Math.Max(0, Text(text).Length - count)));
            // Access's Val: the number at the start of the text, spaces left out; 0 when there is none.
            connection.CreateFunction("VAL", (object text) =>
            {
                if (IsNull(text))
                    return null;
                Match number = Regex.Match(Text(text).Replace(" ", "").Replace("\t", ""), @"^[+-]?(\d+\.?\d*|\.\d+)(E[+-]?\d+)?", RegexOptions.IgnoreCase);
                return (object)(number.Success ? double.Parse(number.Value, Invariant) : 0d);
            });
        }

        private static bool IsNull(object value) => value == null || value is DBNull;

        private static string Text(object value) => Convert.ToString(value, Invariant);
    }
}
