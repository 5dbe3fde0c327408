// Part of the SQL Server CE stand-in: rewrites the SQL Server CE dialect that the code uses into
// SQLite's (TOP n, GETDATE, DATEADD, CHARINDEX, CONVERT(nvarchar(n), x, 120), IDENTITY,
// INFORMATION_SCHEMA, DELETE without FROM), and returns values with the types SQL CE returns.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    internal static class SqlCeDialect
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

        private const string TablesView = "(SELECT name AS TABLE_NAME, 'TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type = 'table')";
        private const string ColumnsView = "(SELECT m.name AS TABLE_NAME, p.name AS COLUMN_NAME, p.type AS DATA_TYPE FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table')";

        /// <summary>ALTER COLUMN and ADD CONSTRAINT change nothing that SQLite's untyped columns need.</summary>
        public static bool IsNoOp(string sql)
        {
            return Regex.IsMatch(sql, @"^\s*ALTER\s+TABLE\s+\S+\s+(ALTER\s+COLUMN|ADD\s+CONSTRAINT)\b", Options);
        }

        public static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"^(\s*)DELETE\s+(?!FROM\b)", "$1DELETE FROM ", Options);
            sql = Regex.Replace(sql, @"INFORMATION_SCHEMA\.TABLES\b", TablesView, Options);
            sql = Regex.Replace(sql, @"INFORMATION_SCHEMA\.COLUMNS\b", ColumnsView, Options);
            sql = Regex.Replace(sql, @"\bINT\s+(NOT\s+NULL\s+)?IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+PRIMARY\s+KEY)?", "INTEGER PRIMARY KEY AUTOINCREMENT", Options);
            sql = Regex.Replace(sql, @"\bDEFAULT\s+GETDATE\s*\(\s*\)", "DEFAULT (datetime('now','localtime'))", Options);
            sql = Regex.Replace(sql, @"\bGETDATE\s*\(\s*\)", "datetime('now','localtime')", Options);
            sql = RewriteCalls(sql, "DATEADD", args => "datetime(" + args[2] + ", (" + args[1] + ") || ' " + DateUnit(args[0]) + "')");
            sql = RewriteCalls(sql, "CHARINDEX", args => "instr(" + args[1] + ", " + args[0] + ")");
            sql = RewriteCalls(sql, "CONVERT", args =>
            {
                Match text = Regex.Match(args[0], @"^\s*n?varchar\s*\(\s*(\d+)\s*\)\s*$", Options);
                if (!text.Success)
                    return "CAST(" + args[1] + " AS " + args[0] + ")";
                // Style 120 is "yyyy-mm-dd hh:mi:ss"; the length cuts it. Text that is no date is cut as it is.
                return "substr(coalesce(strftime('%Y-%m-%d %H:%M:%S', " + args[1] + "), " + args[1] + "), 1, " + text.Groups[1].Value + ")";
            });
            return MoveTopToLimit(sql);
        }

        /// <summary>SQL CE returns INT (and COUNT) as Int32; SQLite gives Int64 for every integer.</summary>
        public static object ToSqlCeValue(object value, string declaredType)
        {
            if (value is long number && number >= int.MinValue && number <= int.MaxValue
                && !string.Equals(declaredType, "BIGINT", StringComparison.OrdinalIgnoreCase))
                return (int)number;
            return value;
        }

        private static string DateUnit(string unit)
        {
            switch (unit.Trim().ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return "years";
                case "month": case "mm": case "m": return "months";
                case "day": case "dd": case "d": return "days";
                case "hour": case "hh": return "hours";
                case "minute": case "mi": case "n": return "minutes";
                default: return "seconds";
            }
        }

        /// <summary>Replaces each call NAME(a, b, ...) with what build makes of its arguments.</summary>
        private static string RewriteCalls(string sql, string name, Func<List<string>, string> build)
        {
            var call = new Regex(@"\b" + name + @"\s*\(", Options);
            Match match = call.Match(sql);
            while (match.Success)
            {
                int end;
                List<string> args = SplitArguments(sql, match.Index + match.Length, out end);
                string replacement = build(args);
                sql = sql.Substring(0, match.Index) + replacement + sql.Substring(end + 1);
                match = call.Match(sql, match.Index + replacement.Length);
            }
            return sql;
        }

        /// <summary>Splits the arguments that start at <paramref name="start"/> on top-level commas; end is the closing parenthesis.</summary>
        private static List<string> SplitArguments(string sql, int start, out int end)
        {
            var args = new List<string>();
            var current = new StringBuilder();
            int depth = 0;
            bool quoted = false;
            for (end = start; end < sql.Length; end++)
            {
                char c = sql[end];
                if (c == '\'') quoted = !quoted;
                else if (!quoted && c == '(') depth++;
                else if (!quoted && c == ')')
                {
                    if (depth == 0) break;
                    depth--;
                }
                else if (!quoted && c == ',' && depth == 0)
                {
                    args.Add(current.ToString().Trim());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            args.Add(current.ToString().Trim());
            return args;
        }

        /// <summary>"SELECT TOP n ..." becomes "SELECT ... LIMIT n" at the end of that (sub)query.</summary>
        private static string MoveTopToLimit(string sql)
        {
            var top = new Regex(@"\bSELECT\s+TOP\s*(\(\s*([^)]+?)\s*\)|(\S+))\s", Options);
            MatchCollection matches = top.Matches(sql);
            for (int i = matches.Count - 1; i >= 0; i--)
            {
                Match match = matches[i];
                string count = match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value;
                int end = match.Index + match.Length;
                int depth = 0;
                bool quoted = false;
                for (; end < sql.Length; end++)
                {
                    char c = sql[end];
                    if (c == '\'') quoted = !quoted;
                    else if (!quoted && c == '(') depth++;
                    else if (!quoted && c == ')' && depth-- == 0) break;
                    else if (!quoted && c == ';' && depth == 0) break;
                }
                sql = sql.Substring(0, end) + " LIMIT " + count + sql.Substring(end);
                sql = sql.Substring(0, match.Index) + "SELECT " + sql.Substring(match.Index + match.Length);
            }
            return sql;
        }
    }
}
