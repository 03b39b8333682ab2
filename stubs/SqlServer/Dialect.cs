// Stands in for Microsoft SQL Server's T-SQL dialect: turns the T-SQL forms the programs send into
// PostgreSQL before the stand-in runs them. ISNULL, CONVERT (with a date style), CHAR(n),
// INSERT without INTO and UPDATE ... FROM whose target stands in the FROM list are rewritten here,
// and the column names a SELECT writes are read for the result (PostgreSQL folds them to lower case);
// GETDATE(), date +/- days and '+' joining strings are functions and operators that start.sh
// loads into each database from tsql.sql.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    static class Dialect
    {
        enum K { Space, Word, Str, Num, Param, Punct }

        class Tok
        {
            public K Kind;
            public string Text;
            public Tok(K kind, string text) { Kind = kind; Text = text; }
            public string Up { get { return Text.ToUpperInvariant(); } }
        }

        // CONVERT(<character type>, <date>, style) as to_char patterns.
        static readonly Dictionary<int, string> DateStyles = new Dictionary<int, string>
        {
            { 3, "DD/MM/YY" },
            { 103, "DD/MM/YYYY" },
            { 112, "YYYYMMDD" },
        };

        // Keywords after which CHAR( is the function, not the type.
        static readonly HashSet<string> ExprKeywords = new HashSet<string>
        {
            "SELECT", "WHERE", "AND", "OR", "WHEN", "THEN", "ELSE", "VALUES", "IN", "ON", "SET", "RETURN", "NOT", "LIKE", "BY"
        };

        public static string Translate(string sql)
        {
            var toks = Tokenize(sql);
            var sb = new StringBuilder();
            int depth = 0, start = 0;
            for (int i = 0; i <= toks.Count; i++)
            {
                if (i < toks.Count)
                {
                    if (toks[i].Text == "(") depth++;
                    else if (toks[i].Text == ")") depth--;
                    if (!(toks[i].Text == ";" && depth == 0))
                        continue;
                }
                var stmt = toks.GetRange(start, Math.Min(i, toks.Count) - start);
                stmt = InsertInto(stmt);
                stmt = UpdateFrom(stmt);
                sb.Append(Emit(stmt, 0, stmt.Count));
                if (i < toks.Count) sb.Append(';');
                start = i + 1;
            }
            return sb.ToString();
        }

        // Words that end a SELECT's column list.
        static readonly HashSet<string> ListEnd = new HashSet<string>
        {
            "FROM", "INTO", "WHERE", "GROUP", "HAVING", "ORDER", "UNION", "EXCEPT", "INTERSECT"
        };

        // Words that start a table constraint, not a column, in CREATE TABLE.
        static readonly HashSet<string> Constraints = new HashSet<string>
        {
            "CONSTRAINT", "PRIMARY", "FOREIGN", "UNIQUE", "CHECK", "EXCLUDE", "LIKE"
        };

        // For each statement that starts with SELECT, the names its column list writes, as SQL Server
        // hands them back (PostgreSQL folds them to lower case): an item's alias or the column it
        // names, both its last word; "*" for a star item and null for an item that names none.
        public static List<List<string>> SelectNames(string sql)
        {
            var toks = Tokenize(sql);
            var result = new List<List<string>>();
            int start = 0;
            for (int i = 0; i < toks.Count; i++)
            {
                int s = NextSig(toks, i, toks.Count);
                if (s < toks.Count && toks[s].Up == "SELECT" && i == start)
                {
                    int depth = 0, end = s + 1;
                    for (; end < toks.Count; end++)
                    {
                        if (toks[end].Text == "(") depth++;
                        else if (toks[end].Text == ")") depth--;
                        else if (depth == 0 && (toks[end].Text == ";" || ListEnd.Contains(toks[end].Up))) break;
                    }
                    var names = new List<string>();
                    foreach (var r in Split(toks, s + 1, end))
                    {
                        int last = PrevSig(toks, r[1] - 1, r[0]);
                        Tok k = last >= r[0] ? toks[last] : null;
                        // An item with no alias is named by its last token. So a + b gives b, and
                        // count(x) gives null because its last token is ')'. SQL Server leaves
                        // both columns unnamed.
                        names.Add(k == null ? null : k.Text == "*" ? "*" : k.Kind == K.Word ? k.Text.Trim('"') : null);
                    }
                    result.Add(names);
                }
                if (toks[i].Text == "(") { i = Match(toks, i); continue; }
                if (toks[i].Text == ";") start = i + 1;
            }
            return result;
        }

        // The columns of the tables a schema script creates, by name as written there.
        public static Dictionary<string, string> CreatedColumns(string script)
        {
            var toks = Tokenize(script);
            var cols = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < toks.Count; i++)
            {
                int t = NextSig(toks, i + 1, toks.Count);
                if (toks[i].Up != "CREATE" || t >= toks.Count || toks[t].Up != "TABLE")
                    continue;
                int open = t;
                while (open < toks.Count && toks[open].Text != "(" && toks[open].Text != ";" && toks[open].Up != "AS") open++;
                if (open >= toks.Count || toks[open].Text != "(")
                    continue;
                int close = Match(toks, open);
                foreach (var r in Split(toks, open + 1, close))
                {
                    int c = NextSig(toks, r[0], r[1]);
                    if (c < r[1] && toks[c].Kind == K.Word && !Constraints.Contains(toks[c].Up) && !cols.ContainsKey(toks[c].Text.Trim('"')))
                        cols.Add(toks[c].Text.Trim('"'), toks[c].Text.Trim('"'));
                }
                i = close;
            }
            return cols;
        }

        static List<Tok> Tokenize(string s)
        {
            var list = new List<Tok>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int j = i + 1;
                K kind;
                if (char.IsWhiteSpace(c))
                {
                    while (j < s.Length && char.IsWhiteSpace(s[j])) j++;
                    kind = K.Space;
                }
                else if (c == '-' && j < s.Length && s[j] == '-')
                {
                    while (j < s.Length && s[j] != '\n') j++;
                    kind = K.Space;
                }
                else if (c == '/' && j < s.Length && s[j] == '*')
                {
                    int e = s.IndexOf("*/", j + 1, StringComparison.Ordinal);
                    j = e < 0 ? s.Length : e + 2;
                    kind = K.Space;
                }
                else if (c == '\'' || c == '"')
                {
                    while (j < s.Length)
                    {
                        if (s[j] == c)
                        {
                            if (j + 1 < s.Length && s[j + 1] == c) { j += 2; continue; }
                            j++;
                            break;
                        }
                        j++;
                    }
                    kind = c == '\'' ? K.Str : K.Word;
                }
                else if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '$' || s[j] == '#')) j++;
                    kind = K.Word;
                }
                else if (char.IsDigit(c))
                {
                    while (j < s.Length && (char.IsDigit(s[j]) || s[j] == '.')) j++;
                    kind = K.Num;
                }
                else if (c == '@')
                {
                    while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '@')) j++;
                    kind = K.Param;
                }
                else
                    kind = K.Punct;
                // Characters outside the cases above become single Punct tokens and are emitted
                // unchanged. This includes the brackets of a T-SQL [name], so bracket-quoted
                // identifiers are not turned into PostgreSQL's double quotes.
                list.Add(new Tok(kind, s.Substring(i, j - i)));
                i = j;
            }
            return list;
        }

        static int NextSig(List<Tok> t, int i, int end)
        {
            while (i < end && t[i].Kind == K.Space) i++;
            return i;
        }

        static int PrevSig(List<Tok> t, int i, int start)
        {
            while (i >= start && t[i].Kind == K.Space) i--;
            return i;
        }

        static int Match(List<Tok> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].Text == "(") depth++;
                else if (t[i].Text == ")" && --depth == 0) return i;
            }
            return t.Count - 1;
        }

        // Ranges [start, end) of the items between a and b split by commas outside parentheses.
        static List<int[]> Split(List<Tok> t, int a, int b)
        {
            var r = new List<int[]>();
            int depth = 0, start = a;
            for (int i = a; i < b; i++)
            {
                if (t[i].Text == "(") depth++;
                else if (t[i].Text == ")") depth--;
                else if (t[i].Text == "," && depth == 0) { r.Add(new[] { start, i }); start = i + 1; }
            }
            r.Add(new[] { start, b });
            return r;
        }

        static string Raw(List<Tok> t, int a, int b)
        {
            var sb = new StringBuilder();
            for (int i = a; i < b; i++) sb.Append(t[i].Text);
            return sb.ToString().Trim();
        }

        static string Emit(List<Tok> t, int a, int b)
        {
            var sb = new StringBuilder();
            for (int i = a; i < b; i++)
            {
                Tok k = t[i];
                if (k.Kind == K.Word)
                {
                    int open = NextSig(t, i + 1, b);
                    int p = PrevSig(t, i - 1, a);
                    if (open < b && t[open].Text == "(" && !(p >= a && t[p].Text == "."))
                    {
                        int close = Match(t, open);
                        var args = Split(t, open + 1, close);
                        string repl = null;
                        switch (k.Up)
                        {
                            case "ISNULL":
                                if (args.Count == 2)
                                    repl = "COALESCE(" + Emit(t, args[0][0], args[0][1]) + ", " + Fallback(t, args[1][0], args[1][1]) + ")";
                                break;
                            case "CONVERT":
                                if (args.Count >= 2)
                                    repl = ConvertCall(t, args);
                                break;
                            case "CHAR":
                                if (args.Count == 1 && (p < a || (t[p].Kind == K.Punct && t[p].Text != ")" && t[p].Text != ":") || ExprKeywords.Contains(t[p].Up)))
                                    repl = "chr(" + Emit(t, args[0][0], args[0][1]) + ")";
                                break;
                        }
                        if (repl != null)
                        {
                            sb.Append(repl);
                            i = close;
                            continue;
                        }
                    }
                }
                sb.Append(k.Text);
            }
            return sb.ToString();
        }

        // ISNULL's replacement value: a bare number goes as an untyped literal, so it takes the
        // type of the first argument as in T-SQL (ISNULL(varchar_column, 0) gives '0').
        static string Fallback(List<Tok> t, int a, int b)
        {
            var sig = t.Skip(a).Take(b - a).Where(x => x.Kind != K.Space).ToList();
            if ((sig.Count == 1 && sig[0].Kind == K.Num) || (sig.Count == 2 && sig[0].Text == "-" && sig[1].Kind == K.Num))
                return "'" + string.Concat(sig.Select(x => x.Text)) + "'";
            return Emit(t, a, b);
        }

        static string ConvertCall(List<Tok> t, List<int[]> args)
        {
            string type = Raw(t, args[0][0], args[0][1]);
            string expr = Emit(t, args[1][0], args[1][1]);
            string up = type.ToUpperInvariant();
            int style;
            string fmt;
            // Only styles 3, 103 and 112 are formatted. For any other style, or a target type that
            // is not a character type, the style argument is dropped and a plain CAST is emitted.
            // So CONVERT(varchar, d, 101) comes back in PostgreSQL's own text form, not in SQL
            // Server's style 101 layout.
            if (args.Count > 2 && (up.StartsWith("VARCHAR") || up.StartsWith("CHAR") || up.StartsWith("NVARCHAR") || up.StartsWith("NCHAR"))
                && int.TryParse(Raw(t, args[2][0], args[2][1]), out style) && DateStyles.TryGetValue(style, out fmt))
                return "CAST(to_char(" + expr + ", '" + fmt + "') AS " + type + ")";
            return "CAST(" + expr + " AS " + type + ")";
        }

        static List<Tok> InsertInto(List<Tok> t)
        {
            int i = NextSig(t, 0, t.Count);
            if (i >= t.Count || t[i].Up != "INSERT")
                return t;
            int n = NextSig(t, i + 1, t.Count);
            if (n < t.Count && t[n].Kind == K.Word && t[n].Up != "INTO")
            {
                t = new List<Tok>(t);
                t.Insert(i + 1, new Tok(K.Word, " INTO"));
            }
            return t;
        }

        // UPDATE X SET ... FROM a, b, X y WHERE ...: T-SQL updates the rows of the FROM item that X
        // names (by alias or table). PostgreSQL wants that item as the target: UPDATE X AS y SET ...
        // FROM a, b WHERE ...
        static List<Tok> UpdateFrom(List<Tok> t)
        {
            int u = NextSig(t, 0, t.Count);
            if (u >= t.Count || t[u].Up != "UPDATE")
                return t;
            int a = NextSig(t, u + 1, t.Count);
            int e = a;
            while (e < t.Count && (t[e].Kind == K.Word || t[e].Text == ".")) e++;
            if (e == a) return t;
            string target = t[e - 1].Text;
            int set = NextSig(t, e, t.Count);
            if (set >= t.Count || t[set].Up != "SET")
                return t;
            int from = -1, where = t.Count, depth = 0;
            for (int i = set + 1; i < t.Count; i++)
            {
                if (t[i].Text == "(") depth++;
                else if (t[i].Text == ")") depth--;
                else if (depth == 0 && t[i].Up == "FROM" && from < 0) from = i;
                else if (depth == 0 && t[i].Up == "WHERE" && from >= 0) { where = i; break; }
            }
            if (from < 0) return t;

            var items = new List<string[]>(); // name, alias
            int match = -1;
            foreach (var r in Split(t, from + 1, where))
            {
                var sig = t.Skip(r[0]).Take(r[1] - r[0]).Where(x => x.Kind != K.Space).ToList();
                int k = 0;
                string name = "";
                if (k < sig.Count && sig[k].Kind == K.Word)
                {
                    name = sig[k++].Text;
                    while (k + 1 < sig.Count && sig[k].Text == "." && sig[k + 1].Kind == K.Word)
                    {
                        name += "." + sig[k + 1].Text;
                        k += 2;
                    }
                }
                if (k < sig.Count && sig[k].Up == "AS") k++;
                string alias = k < sig.Count && sig[k].Kind == K.Word ? sig[k++].Text : null;
                if (name.Length == 0 || k != sig.Count)
                    return t; // joins and other shapes stay as written
                string last = name.Substring(name.LastIndexOf('.') + 1);
                if (string.Equals(alias ?? last, target, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(last, target, StringComparison.OrdinalIgnoreCase))
                {
                    if (match >= 0) return t;
                    match = items.Count;
                }
                items.Add(new[] { name, alias });
            }
            if (match < 0) return t;

            var sb = new StringBuilder();
            sb.Append(Raw(t, 0, u + 1)).Append(' ').Append(items[match][0]);
            if (items[match][1] != null) sb.Append(" AS ").Append(items[match][1]);
            sb.Append(" SET ");
            var sets = Split(t, set + 1, from);
            for (int s = 0; s < sets.Count; s++)
            {
                int x = NextSig(t, sets[s][0], sets[s][1]);
                int dot = NextSig(t, x + 1, sets[s][1]);
                // SET y.col = ...: PostgreSQL takes the bare column
                if (x < sets[s][1] && t[x].Kind == K.Word && dot < sets[s][1] && t[dot].Text == ".")
                    x = dot + 1;
                if (s > 0) sb.Append(", ");
                sb.Append(Raw(t, x, sets[s][1]));
            }
            var rest = items.Where((it, idx) => idx != match).Select(it => it[0] + (it[1] != null ? " " + it[1] : "")).ToList();
            if (rest.Count > 0) sb.Append(" FROM ").Append(string.Join(", ", rest));
            sb.Append(' ').Append(Raw(t, where, t.Count));
            return Tokenize(sb.ToString());
        }
    }
}
