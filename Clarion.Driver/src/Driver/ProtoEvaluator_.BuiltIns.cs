/*
 * Gives the evaluator's built-in functions their values. SFunc, LFunc and RFunc each run Call on a
 * function node and convert its boxed result (string, int or double) to the type the caller asked
 * for; SFunc hands the text back by pushing it on the runtime string stack. Call reads its
 * arguments through Has, Str, Lng, Real and Pic. A missing argument takes a default, so optional
 * arguments need no extra checks. MatchText and Soundex serve MATCH. CWEvaluator_.Variable
 * declines every assignment, leaving it to the caller.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Clarion.RTL;

namespace Clarion.Driver
{
    /// <summary>
    /// The answers of the evaluator's Variable hook: False leaves the assignment to the caller.
    /// </summary>
    public enum bool_
    {
        False = 0,
        True = 1,
    }

    /// <summary>
    /// How an expression is compiled and read, and the built-in functions: the value of a call
    /// comes from its function kind and its argument nodes, read as text, LONG or REAL.
    /// </summary>
    public unsafe abstract partial class ProtoEvaluator_
    {
        /// <summary>
        /// Shared by every evaluator; RANDOM locks it because Random is not safe for concurrent
        /// use.
        /// </summary>
        private static readonly Random m_rnd = new Random();

        private EVALUATOR* E { get { return (EVALUATOR*)@_; } }

        public override IVALUE* compile(sbyte* s)
        {
            // Compiles against this evaluator's own context, so the names an expression can use
            // depend on what is bound there.
            return @_->compiler->compile(s, ref *@_->context);
        }

        public override IVALUE* subexpr(ref sbyte* s)
        {
            // Reads one subexpression and moves s past it through the ref, so the caller can go on
            // parsing from there.
            return @_->compiler->subexpr(ref s, ref *@_->context);
        }

        public override void S(IVALUE* v) { v->S(ref *E); }
        public override int L(IVALUE* v) { return v->L(ref *E); }
        public override double R(IVALUE* v) { return v->R(ref *E); }
        public override int B(IVALUE* v) { return v->B(ref *E); }
        public override Ufo* U(IVALUE* v) { return v->U(ref *E); }

        public override void SFunc(IVALUE* v)
        {
            object o = Call((function_call*)v);
            // A double is formatted with the runtime's REAL conversion; other results use
            // invariant culture, so text never depends on the machine's locale.
            Cla.PushCString(o is double ? Cla.RealToString((double)o) : Convert.ToString(o, CultureInfo.InvariantCulture));
        }

        public override int LFunc(IVALUE* v)
        {
            object o = Call((function_call*)v);
            // Text is read as a number and then truncated, so '12.9' gives 12.
            if (o is string)
                return (int)ClaString.CastStringToReal((string)o);
            if (o is double)
                return (int)(double)o;
            return (int)o;
        }

        public override double RFunc(IVALUE* v)
        {
            object o = Call((function_call*)v);
            if (o is string)
                return ClaString.CastStringToReal((string)o);
            return Convert.ToDouble(o, CultureInfo.InvariantCulture);
        }

        #region arguments
        private bool Has(function_call* f, int i)
        {
            // An argument counts as present only if it lies within maxparams and its slot is
            // filled; omitted middle arguments leave null slots.
            return i < f->maxparams && f->@params[i] != null;
        }

        private string Str(function_call* f, int i)
        {
            if (!Has(f, i))
                return "";
            f->@params[i]->S(ref *E);
            // S leaves its result on the string stack, and PopManaged takes it off again, so the
            // stack is balanced after each call.
            return Cla.PopManaged();
        }

        private int Lng(function_call* f, int i, int omitted)
        {
            return Has(f, i) ? f->@params[i]->L(ref *E) : omitted;
        }

        private double Real(function_call* f, int i)
        {
            return Has(f, i) ? f->@params[i]->R(ref *E) : 0;
        }

        // The number of arguments given, up to the last one present.
        private int Count(function_call* f)
        {
            // Trailing empty slots are dropped, so CHOOSE(2,'a','b') counts 3 even if maxparams is
            // larger.
            int n = f->maxparams;
            while (n > 0 && f->@params[n - 1] == null)
                n--;
            return n;
        }

        // A picture argument: a picture constant holds it without its '@'.
        private string Pic(function_call* f, int i)
        {
            string p = Str(f, i).Trim();
            // GetPicture stores a picture constant without its '@', so it is added back here; text
            // that already starts with '@' is kept as it is.
            return p.StartsWith("@") ? p : "@" + p;
        }
        #endregion

        /// <summary>The value of a built-in call: a string, an int or a double.</summary>
        private object Call(function_call* f)
        {
            switch (f->func)
            {
                case func_type.ft_abs: return Math.Abs(Real(f, 0));
                case func_type.ft_acos: return Math.Acos(Real(f, 0));
                case func_type.ft_asin: return Math.Asin(Real(f, 0));
                case func_type.ft_atan: return Math.Atan(Real(f, 0));
                case func_type.ft_cos: return Math.Cos(Real(f, 0));
                case func_type.ft_sin: return Math.Sin(Real(f, 0));
                case func_type.ft_tan: return Math.Tan(Real(f, 0));
                case func_type.ft_sqrt: return Math.Sqrt(Real(f, 0));
                case func_type.ft_loge: return Math.Log(Real(f, 0));
                case func_type.ft_log10: return Math.Log10(Real(f, 0));
                // Truncates toward zero and returns an int: -2.7 gives -2.
                case func_type.ft_int: return (int)Math.Truncate(Real(f, 0));
                case func_type.ft_round:
                    {
                        double v = Real(f, 0), order = Real(f, 1);
                        if (order == 0)
                            return v;
                        // Rounds to a multiple of order, halves away from zero: ROUND(2.345,0.01)
                        // divides to 234.5, rounds to 235, then multiplies back to about 2.35. An
                        // order of 0 returns v untouched.
                        return Math.Round(v / order, MidpointRounding.AwayFromZero) * order;
                    }
                case func_type.ft_random:
                    {
                        int lo = Lng(f, 0, 0), hi = Lng(f, 1, 0);
                        // Bounds given in either order work the same.
                        if (lo > hi) { int t = lo; lo = hi; hi = t; }
                        lock (m_rnd)
                            return m_rnd.Next(lo, hi == int.MaxValue ? hi : hi + 1);
                    }
                case func_type.ft_band: return Lng(f, 0, 0) & Lng(f, 1, 0);
                case func_type.ft_bor: return Lng(f, 0, 0) | Lng(f, 1, 0);
                case func_type.ft_bxor: return Lng(f, 0, 0) ^ Lng(f, 1, 0);
                case func_type.ft_bshift:
                    {
                        int v = Lng(f, 0, 0), n = Lng(f, 1, 0);
                        // A negative count shifts right through uint, so zeros come in from the
                        // left: BSHIFT(-8,-1) gives 0x7FFFFFFC, not -4.
                        return n >= 0 ? v << n : (int)((uint)v >> -n);
                    }
                case func_type.ft_inrange:
                    {
                        double v = Real(f, 0);
                        // Both ends are inclusive; the answer is 1 or 0, not a bool.
                        return v >= Real(f, 1) && v <= Real(f, 2) ? 1 : 0;
                    }

                case func_type.ft_today: return ClaDate.Today();
                case func_type.ft_clock: return ClaTime.Clock();
                case func_type.ft_date: return ClaDate.Date(Lng(f, 0, 0), Lng(f, 1, 0), Lng(f, 2, 0));
                case func_type.ft_day: return ClaDate.Day(Lng(f, 0, 0));
                case func_type.ft_month: return ClaDate.Month(Lng(f, 0, 0));
                case func_type.ft_year: return ClaDate.Year(Lng(f, 0, 0));
                // With no second date the age is taken as of today.
                case func_type.ft_age: return ClaDate.Age(Lng(f, 0, 0), Lng(f, 1, ClaDate.Today()));

                case func_type.ft_upper: return Str(f, 0).ToUpperInvariant();
                case func_type.ft_lower: return Str(f, 0).ToLowerInvariant();
                case func_type.ft_clip: return Str(f, 0).TrimEnd(' ');
                case func_type.ft_len: return Str(f, 0).Length;
                // Only the low byte is kept: CHR(321) gives 65, 'A'.
                case func_type.ft_chr: return ((char)(byte)Lng(f, 0, 0)).ToString();
                case func_type.ft_val:
                    {
                        string s = Str(f, 0);
                        // An empty string gives 0.
                        return s.Length == 0 ? 0 : (byte)s[0];
                    }
                case func_type.ft_all:
                    {
                        string s = Str(f, 0);
                        // Length defaults to 255; the text is repeated and then cut: ALL('ab',5)
                        // gives 'ababa'.
                        int n = Lng(f, 1, 255);
                        if (s.Length == 0 || n <= 0)
                            return "";
                        StringBuilder sb = new StringBuilder(n + s.Length);
                        while (sb.Length < n)
                            sb.Append(s);
                        return sb.ToString(0, n);
                    }
                case func_type.ft_left:
                case func_type.ft_right:
                case func_type.ft_center:
                    {
                        string s = Str(f, 0);
                        // Width defaults to the original length. Leading and trailing blanks are
                        // stripped before aligning.
                        int n = Lng(f, 1, s.Length);
                        string t = s.Trim(' ');
                        // Text wider than n is cut: RIGHT keeps the last n characters, LEFT and
                        // CENTER the first n.
                        if (t.Length >= n)
                            return f->func == func_type.ft_right ? t.Substring(t.Length - n) : t.Substring(0, n);
                        int pad = n - t.Length;
                        if (f->func == func_type.ft_left)
                            return t + new string(' ', pad);
                        if (f->func == func_type.ft_right)
                            return new string(' ', pad) + t;
                        // CENTER puts the odd blank on the right: a padding of 3 gives 1 blank
                        // before and 2 after.
                        return new string(' ', pad / 2) + t + new string(' ', pad - pad / 2);
                    }
                case func_type.ft_sub:
                    {
                        string s = Str(f, 0);
                        int pos = Lng(f, 1, 1), len = Lng(f, 2, 1);
                        // A negative start counts from the end: in 'hello', -2 becomes 4, so
                        // SUB('hello',-2,2) gives 'lo'.
                        if (pos < 0)
                            pos = s.Length + pos + 1;
                        // A start outside the text or a length of 0 or less gives ''; a length
                        // past the end is shortened.
                        if (pos < 1 || pos > s.Length || len <= 0)
                            return "";
                        return s.Substring(pos - 1, Math.Min(len, s.Length - pos + 1));
                    }
                case func_type.ft_instring:
                    {
                        string sub = Str(f, 0), s = Str(f, 1);
                        // A negative step starts the search at the end of the text unless a start
                        // is given.
                        int step = Lng(f, 2, 1), start = Lng(f, 3, step < 0 ? s.Length : 1);
                        if (step == 0 || sub.Length == 0)
                            return 0;
                        for (int i = start; i >= 1 && i + sub.Length - 1 <= s.Length; i += step)
                            if (string.CompareOrdinal(s, i - 1, sub, 0, sub.Length) == 0)
                                return (i - 1) / Math.Abs(step) + 1;
                        return 0;
                    }
                case func_type.ft_strpos:
                    {
                        string s = Str(f, 0), re = Str(f, 1);
                        RegexOptions o = Lng(f, 2, 0) != 0 ? RegexOptions.IgnoreCase : RegexOptions.None;
                        Match m = Regex.Match(s, re, o);
                        // Regex index is 0-based, so it is shifted to the 1-based position; no
                        // match gives 0.
                        return m.Success ? m.Index + 1 : 0;
                    }
                case func_type.ft_match: return MatchText(Str(f, 0), Str(f, 1), Lng(f, 2, 0)) ? 1 : 0;
                case func_type.ft_numeric:
                    {
                        double d;
                        return double.TryParse(Str(f, 0).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? 1 : 0;
                    }
                case func_type.ft_format:
                    return ClaString.Format(Real(f, 0), Pic(f, 1));
                case func_type.ft_deformat:
                    // Without a picture only digits, '.' and '-' are kept: '$1,234.5' gives
                    // '1234.5'.
                    return Has(f, 1) ? ClaString.Deformat(Str(f, 0), Pic(f, 1)) : DigitsOf(Str(f, 0));
                case func_type.ft_choose:
                    {
                        int n = Count(f);
                        int i = Lng(f, 0, 0);
                        // With only the selector, CHOOSE acts as a condition and returns 1 or 0.
                        if (n == 1)
                            return i != 0 ? 1 : 0;
                        // An index out of range falls back to the last argument: CHOOSE(5,'a','b')
                        // has n = 3, so i becomes 2, giving 'b'.
                        if (i < 1 || i > n - 1)
                            i = n - 1;
                        return Str(f, i);
                    }
                case func_type.ft_inlist:
                    {
                        // Trailing blanks are ignored on both sides; the result is the matching
                        // argument's position after the searched value, from 1, or 0.
                        string s = Str(f, 0).TrimEnd(' ');
                        int n = Count(f);
                        for (int i = 1; i < n; i++)
                            if (Has(f, i) && Str(f, i).TrimEnd(' ') == s)
                                return i;
                        return 0;
                    }
                case func_type.ft_null:
                    {
                        // Only a node of kind nk_ufo can be null; any other argument gives 0.
                        if (!Has(f, 0) || f->@params[0]->kind != node_kind.nk_ufo)
                            return 0;
                        Ufo* u = f->@params[0]->U(ref *E);
                        if (u == null)
                            return 0;
                        int r = u->Null() != 0 ? 1 : 0;
                        // The Ufo that U hands out is owned here and is deleted once its null flag
                        // is read.
                        u->delete();
                        return r;
                    }
                // Managed heap size in kilobytes, read without forcing a collection.
                case func_type.ft_memory: return (int)(GC.GetTotalMemory(false) / 1024);
                case func_type.ft_getini:
                    {
                        string section = Str(f, 0), entry = Str(f, 1), dflt = Str(f, 2);
                        // With no file argument, win.ini is read; a relative name is resolved
                        // against the current directory. A missing file or entry gives the
                        // default.
                        string file = Has(f, 3) ? Str(f, 3) : "win.ini";
                        if (!File.Exists(file))
                            return dflt;
                        string v = new IniFileReader(file).Entry(section, entry);
                        return v ?? dflt;
                    }
                case func_type.ft_path: return Directory.GetCurrentDirectory();
                case func_type.ft_longpath:
                case func_type.ft_shortpath:
                    // LONGPATH and SHORTPATH both return the full path; no short name is made.
                    return Has(f, 0) ? Path.GetFullPath(Str(f, 0)) : Directory.GetCurrentDirectory();
                case func_type.ft_quote:
                    // QUOTE doubles ', < and {; UNQUOTE below turns each doubled pair back into
                    // one.
                    return Str(f, 0).Replace("'", "''").Replace("<", "<<").Replace("{", "{{");
                case func_type.ft_unquote:
                    return Str(f, 0).Replace("''", "'").Replace("<<", "<").Replace("{{", "{");
            }
            // A function kind with no case here sets error 1011 on the call's name and gives ''.
            error((int)node_status.NS_NOCONTEXTENTRY, f->from);
            return "";
        }

        // DEFORMAT without a picture keeps the digits, sign and decimal point of a number.
        private static string DigitsOf(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
                if (char.IsDigit(c) || c == '.' || c == '-')
                    sb.Append(c);
            return sb.ToString();
        }

        /// <summary>
        /// MATCH: mode 0 wildcards (* and ?), 1 a regular expression, 2 same sound, 3 equal
        /// text; 10h added ignores case.
        /// </summary>
        private static bool MatchText(string s, string pattern, int mode)
        {
            // Bit 10h asks for case to be ignored; the low four bits choose the mode.
            bool nocase = (mode & 0x10) != 0;
            RegexOptions o = nocase ? RegexOptions.IgnoreCase : RegexOptions.None;
            // Trailing blanks on both sides are dropped before any comparison.
            s = s.TrimEnd(' ');
            pattern = pattern.TrimEnd(' ');
            switch (mode & 0x0F)
            {
                case 1:
                    return Regex.IsMatch(s, pattern, o);
                case 2:
                    return Soundex(s) == Soundex(pattern);
                case 3:
                    return string.Compare(s, pattern, nocase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0;
                default:
                    // Wildcard mode escapes the pattern, then turns the escaped * and ? back into
                    // .* and .; it is anchored, so the whole text must match: 'ab*' matches 'abc'
                    // but not 'xabc'.
                    return Regex.IsMatch(s, "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$", o);
            }
        }

        private static string Soundex(string s)
        {
            // Indexed by a letter's offset from 'A'.
            const string codes = "01230120022455012623010202";
            StringBuilder sb = new StringBuilder();
            char last = ' ';
            foreach (char ch in s.ToUpperInvariant())
            {
                // Anything but A to Z is skipped, so digits and blanks do not count.
                if (ch < 'A' || ch > 'Z')
                    continue;
                char c = codes[ch - 'A'];
                if (sb.Length == 0)
                    sb.Append(ch);
                else if (c != '0' && c != last)
                    sb.Append(c);
                // Updated for the first letter too, so a second letter with the same code as the
                // first adds nothing.
                last = c;
                if (sb.Length == 4)
                    break;
            }
            // The result always has exactly four characters; a short code is padded with '0', and
            // an empty input gives '0000'.
            return sb.ToString().PadRight(4, '0');
        }
    }

    public unsafe partial class CWEvaluator_
    {
        /// <summary>
        /// Nothing is assigned here: U stores the value by the node's type.
        /// </summary>
        public override int Variable(node_kind k, Ufo* u, IVALUE* v)
        {
            // Returning False leaves the assignment to the caller.
            return (int)bool_.False;
        }
    }
}
