/*
 * Executes T-SQL by handing statements to SQLite instead of a SQL Server engine, after splitting
 * batches on top-level semicolons and rewriting a few T-SQL forms, while CREATE PROCEDURE batches
 * are only stored in memory. Column types come from SQLite's declared types or values, so types,
 * error numbers and SET behaviour differ from SQL Server's.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStub
{
    enum Wire { I4, I8, F8, Str, Dt, Bit }

    class Proc
    {
        public List<KeyValuePair<string, object>> Params = new List<KeyValuePair<string, object>>();
        public List<string> Body;
    }

    // Runs T-SQL text on SQLite, after the few rewrites that T-SQL needs there, writing TDS tokens to a Reply.
    static class Db
    {
        public static string File;
        public static readonly ConcurrentDictionary<string, Proc> Procs = new ConcurrentDictionary<string, Proc>(StringComparer.OrdinalIgnoreCase);
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        public static SqliteConnection Open()
        {
            var c = new SqliteConnection("Data Source=" + File + ";Version=3;Journal Mode=Default");
            c.Open();
            Exec(c, "PRAGMA busy_timeout=5000");
            return c;
        }

        public static void Exec(SqliteConnection c, string sql)
        {
            using (var k = new SqliteCommand(sql, c) { CommandTimeout = 5 }) k.ExecuteNonQuery();
        }

        public static void Delete()
        {
            foreach (var s in new[] { "", "-wal", "-shm", "-journal" })
                try { System.IO.File.Delete(File + s); } catch { }
        }

        public static string Load(SqliteConnection c, string batch)
        {
            if (Define(batch)) return null;
            var r = new Reply();
            return Run(c, Prepare(batch), null, r, 0xFD) ? null : r.LastError;
        }

        // Blanks string literals and comments (and [identifiers] when asked), keeping positions.
        public static string Mask(string s, bool brackets)
        {
            var c = s.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                char ch = c[i], nx = i + 1 < c.Length ? c[i + 1] : '\0';
                int from, to;
                if (ch == '\'' || ch == '"' || (ch == '[' && brackets))
                {
                    char close = ch == '[' ? ']' : ch;
                    to = i + 1;
                    while ((to = s.IndexOf(close, to)) >= 0 && to + 1 < s.Length && s[to + 1] == close) to += 2;
                    if (to < 0) to = s.Length;
                    from = i + 1;
                    i = to;
                }
                else if (ch == '-' && nx == '-')
                {
                    from = i;
                    to = s.IndexOf('\n', i);
                    if (to < 0) to = s.Length;
                    i = to;
                }
                else if (ch == '/' && nx == '*')
                {
                    from = i;
                    to = s.IndexOf("*/", i + 2);
                    to = to < 0 ? s.Length : to + 2;
                    i = to - 1;
                }
                else continue;
                for (int j = from; j < to; j++) c[j] = ' ';
            }
            return new string(c);
        }

        static List<string> SplitTop(string s, char sep)
        {
            var m = Mask(s, true);
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= m.Length; i++)
            {
                char ch = i < m.Length ? m[i] : sep;
                if (ch == '(') depth++;
                else if (ch == ')') depth--;
                else if (ch == sep && (depth <= 0 || i == m.Length))
                {
                    parts.Add(s.Substring(start, i - start));
                    start = i + 1;
                }
            }
            return parts;
        }

        public static List<string> Prepare(string batch) =>
            SplitTop(batch, ';').Where(s => Mask(s, false).Trim().Length > 0)
                .Select(s => Aliases(IfNotExists(ThreePart(s.Trim())))).ToList();

        static string ThreePart(string s)
        {
            var sb = new StringBuilder(s);
            // A database name before dbo is dropped, so db.dbo.t and t reach the same SQLite
            // table, while SQL Server would look in database db.
            var ms = Regex.Matches(Mask(s, false), @"(?<![\w\].])(\[[^\]]*\]|\w+)\.(\[dbo\]|dbo)\.(?=[\[\w])", RegexOptions.IgnoreCase);
            foreach (Match x in ms.Cast<Match>().Reverse()) sb.Remove(x.Index, x.Length);
            return sb.ToString();
        }

        static readonly Regex IfNot = new Regex(@"^IF\s+NOT\s+EXISTS\s*\(\s*SELECT\s+\*\s+FROM\s+\[?sys\]?\.\[?objects\]?\s+WHERE\s+object_id\s*=\s*OBJECT_ID\s*\(\s*N?'[^']*'\s*\)\s*AND\s+type\s+in\s*\(\s*N?'U'\s*\)\s*\)\s*SELECT\s+\*\s+INTO\s+(\S+)\s+FROM\s+(.+)$", I);

        static string IfNotExists(string s)
        {
            var m = IfNot.Match(s);
            return m.Success ? "CREATE TABLE IF NOT EXISTS " + m.Groups[1].Value + " AS SELECT * FROM " + m.Groups[2].Value : s;
        }

        static readonly Regex SelectEnd = new Regex(@"\G(from|into|where|group|order|having|union|except|intersect)\b", RegexOptions.IgnoreCase);
        static readonly Regex Item = new Regex(@"^(\s*(?:distinct\s+|all\s+)?)(\[[^\]]*\]|[A-Za-z_]\w*)\s*=(?!=)(.*\S)(\s*)$", I);

        // T-SQL "SELECT name = expr" items become "expr AS name".
        static string Aliases(string s)
        {
            var selects = Regex.Matches(Mask(s, true), @"\bselect\b", RegexOptions.IgnoreCase).Cast<Match>().Select(x => x.Index + 6).Reverse().ToList();
            foreach (int p in selects)
            {
                var m = Mask(s, true);
                var items = new List<int> { p };
                int depth = 0, end = m.Length;
                for (int i = p; i < m.Length && end == m.Length; i++)
                {
                    char ch = m[i];
                    if (ch == '(') depth++;
                    else if (ch == ')') { if (depth == 0) end = i; else depth--; }
                    else if (depth == 0 && ch == ',') items.Add(i + 1);
                    else if (depth == 0 && (ch == ';' || (!char.IsLetterOrDigit(m[i - 1]) && m[i - 1] != '_' && SelectEnd.IsMatch(m, i)))) end = i;
                }
                items.Add(end + 1);
                for (int k = items.Count - 2; k >= 0; k--)
                {
                    int a = items[k], len = items[k + 1] - 1 - a;
                    var x = Item.Match(m.Substring(a, len));
                    if (!x.Success) continue;
                    string part(int g) => s.Substring(a + x.Groups[g].Index, x.Groups[g].Length);
                    s = s.Substring(0, a) + part(1) + part(3).Trim() + " AS " + part(2) + part(4) + s.Substring(a + len);
                }
            }
            return s;
        }

        static readonly Regex ProcHead = new Regex(@"^\s*(?:CREATE|ALTER)(?:\s+OR\s+ALTER)?\s+PROC(?:EDURE)?\s+([\w\[\]\.]+)", I);

        public static string ProcName(string n) => n.Split('.').Last().Trim('[', ']', ' ');

        // Keeps a CREATE PROCEDURE batch (parameters with defaults, body statements) instead of running it.
        public static bool Define(string batch)
        {
            var m = Mask(batch, true);
            var h = ProcHead.Match(Mask(batch, false));
            if (!h.Success) return false;
            var asm = new Regex(@"\bAS\b", RegexOptions.IgnoreCase).Match(m, h.Length);
            if (!asm.Success) return false;
            var proc = new Proc();
            string ps = batch.Substring(h.Length, asm.Index - h.Length).Trim();
            if (ps.StartsWith("(") && ps.EndsWith(")")) ps = ps.Substring(1, ps.Length - 2);
            foreach (var p in SplitTop(ps, ',').Where(x => x.Trim().Length > 0))
            {
                var nm = Regex.Match(p, @"@\w+");
                int eq = Mask(p, true).IndexOf('=');
                string def = eq < 0 ? null : Regex.Replace(p.Substring(eq + 1).Trim(), @"\s+(OUT|OUTPUT|READONLY)$", "", RegexOptions.IgnoreCase);
                proc.Params.Add(new KeyValuePair<string, object>(nm.Value.Substring(1), Literal(def)));
            }
            int bs = asm.Index + 2;
            string body = batch.Substring(bs), mb = m.Substring(bs);
            var blk = Regex.Match(mb, @"^\s*BEGIN\b(?!\s+TRAN)(.*)\bEND\s*;?\s*$", I);
            if (blk.Success) body = body.Substring(blk.Groups[1].Index, blk.Groups[1].Length);
            proc.Body = Prepare(body);
            // The procedure is kept in memory under its last name part, case-insensitively, and
            // its body is not checked until called; SQL Server stores it in the database and
            // parses the body on creation.
            Procs[ProcName(batch.Substring(h.Groups[1].Index, h.Groups[1].Length))] = proc;
            return true;
        }

        static object Literal(string d)
        {
            if (d == null) return DBNull.Value;
            if (d.StartsWith("N'", StringComparison.OrdinalIgnoreCase)) d = d.Substring(1);
            if (d.Length > 1 && d[0] == '\'') return d.Substring(1, d.Length - 2).Replace("''", "'");
            if (long.TryParse(d, NumberStyles.Integer, Inv, out long l)) return l;
            if (double.TryParse(d, NumberStyles.Float, Inv, out double f)) return f;
            return DBNull.Value;
        }

        // Runs the statements; each gets its results and a DONE (token tok) with MORE. False after an ERROR token.
        public static bool Run(SqliteConnection c, List<string> stmts, IDictionary<string, object> ps, Reply r, int tok)
        {
            foreach (var st in stmts)
            {
                string verb = Regex.Match(Mask(st, true), @"^\s*(\w*)").Groups[1].Value.ToUpperInvariant();
                // SET is answered with a DONE and not run, so options such as NOCOUNT have no
                // effect, unlike SQL Server.
                if (verb == "SET")
                {
                    r.Done(tok, 1, 0xC1, 0);
                    continue;
                }
                try
                {
                    using (var k = new SqliteCommand(st, c) { CommandTimeout = 5 })
                    {
                        // An @name with no supplied value is bound as NULL, where SQL Server
                        // reports an undeclared variable.
                        foreach (var n in Regex.Matches(Mask(st, true), @"(?<![\w@])@\w+").Cast<Match>().Select(x => x.Value).Distinct())
                            k.Parameters.Add(new SqliteParameter(n, ps != null && ps.TryGetValue(n.Substring(1), out var v) ? v : DBNull.Value));
                        using (var rd = k.ExecuteReader())
                        {
                            int cur = verb == "INSERT" ? 0xC3 : verb == "UPDATE" ? 0xC5 : verb == "DELETE" ? 0xC4 : 0xC1;
                            if (rd.FieldCount > 0) Result(rd, r, tok);
                            else if (cur != 0xC1) r.Done(tok, 0x11, cur, Math.Max(0, rd.RecordsAffected));
                            else r.Done(tok, 1, 0xC1, 0);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Every failure becomes error 50000, severity 16, with SQLite's text instead
                    // of SQL Server's number and message.
                    r.Error(50000, 16, e is SqliteException ? e.Message.Replace("SQLite error", "").Trim() : e.Message);
                    return false;
                }
            }
            return true;
        }

        static void Result(SqliteDataReader rd, Reply r, int tok)
        {
            int n = rd.FieldCount;
            var names = new string[n];
            var types = new Wire?[n];
            for (int i = 0; i < n; i++)
            {
                names[i] = rd.GetName(i);
                types[i] = Declared(rd.GetDataTypeName(i) ?? "");
            }
            var rows = new List<object[]>();
            while (rd.Read())
            {
                var row = new object[n];
                for (int i = 0; i < n; i++) row[i] = Raw(rd, i);
                rows.Add(row);
            }
            var ws = new Wire[n];
            for (int i = 0; i < n; i++)
                ws[i] = types[i] ?? Infer(rows.Select(x => x[i]).FirstOrDefault(v => v != null));
            r.ColMeta(names, ws);
            foreach (var row in rows)
                r.Row(ws, row.Select((v, i) => Convert(v, ws[i])).ToArray());
            r.Done(tok, 0x11, 0xC1, rows.Count);
        }

        static Wire? Declared(string t)
        {
            t = t.ToUpperInvariant();
            if (t.Contains("BIGINT")) return Wire.I8;
            if (t.Contains("INT")) return Wire.I4;
            // MONEY, NUMERIC and DECIMAL get the same wire type as FLOAT, not SQL Server's exact
            // decimal and money types.
            if (new[] { "FLOAT", "REAL", "DOUB", "MONEY", "NUMERIC", "DECIMAL" }.Any(t.Contains)) return Wire.F8;
            if (t.Contains("CHAR") || t.Contains("TEXT") || t.Contains("CLOB")) return Wire.Str;
            if (t.Contains("DATE") || t.Contains("TIME")) return Wire.Dt;
            if (t.StartsWith("BIT") || t.StartsWith("BOOL")) return Wire.Bit;
            return null;
        }

        static Wire Infer(object v) =>
            v is long || v is int || v is short || v is byte ? Wire.I8 :
            v is double || v is float || v is decimal ? Wire.F8 :
            v is bool ? Wire.Bit : v is DateTime ? Wire.Dt : Wire.Str;

        static object Raw(SqliteDataReader rd, int i)
        {
            try
            {
                var v = rd.GetValue(i);
                return v is DBNull ? null : v;
            }
            catch
            {
                try { return rd.GetString(i); } catch { return null; }
            }
        }

        static readonly string[] DateFormats = { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyyMMdd HH:mm:ss.FFFFFFF", "yyyyMMdd", "yyyy-MM-dd", "yyyy-MM-dd HH:mm", "yyyy-MM-ddTHH:mm" };

        static object Convert(object v, Wire w)
        {
            if (v == null) return null;
            switch (w)
            {
                case Wire.Str:
                    return v is DateTime dt ? dt.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv) : v is byte[] b ? Encoding.UTF8.GetString(b) : System.Convert.ToString(v, Inv);
                case Wire.Dt:
                    if (v is DateTime) return v;
                    return v is string s && DateTime.TryParseExact(s.Trim(), DateFormats, Inv, DateTimeStyles.None, out var d) ? (object)d : null;
                case Wire.I8:
                    if (v is long || v is int) return System.Convert.ToInt64(v);
                    break;
            }
            double? n = Number(v);
            if (n == null) return null;
            switch (w)
            {
                case Wire.I4: return unchecked((int)(long)n.Value);
                case Wire.I8: return (long)n.Value;
                case Wire.Bit: return n.Value != 0;
                default: return n.Value;
            }
        }

        static double? Number(object v)
        {
            if (v is string s) return double.TryParse(s.Trim(), NumberStyles.Float, Inv, out double d) ? d : (double?)null;
            if (v is bool b) return b ? 1 : 0;
            if (v is DateTime || v is byte[]) return null;
            try { return System.Convert.ToDouble(v, Inv); } catch { return null; }
        }
    }
}
