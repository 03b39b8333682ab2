/*
 * Carries values between the evaluator and the value layer. Most values travel as byte strings on
 * the calling thread's string stack: a push turns a number, BSTR or buffer into stacked text, and
 * a pop reads the top entry, converts it and then kills it. Pop order matters, because the top
 * entry is the right operand and the entry under it is the left one. Several helpers return blocks
 * from mem.alloc or BSTRs that the caller then owns, to be released with freestr, mem.free or
 * SysFreeString. Other helpers store text into blank-padded or zero-terminated fields, decode
 * BASIC reals and time values, and build value-layer variables over raw field memory by type code.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Clarion.RTL;

namespace Clarion.Driver
{
    /// <summary>
    /// The runtime calls the evaluator and the value layer make and the other files of Cla do not
    /// hold: the string stack (values pass between nodes as strings on the calling thread's
    /// STRINGSTACK), text helpers, BSTR handling, error setting and character classes.
    /// </summary>
    public partial class Cla
    {
        #region constants
        /// <summary>
        /// ultoa does not reject a radix outside 2..MaxRadix; it replaces it with 10.
        /// </summary>
        public const int MaxRadix = 36;         // largest radix ltoa/ultoa take
        public const int SETkey = 0x60;         // key code of the '`' set key
        public const int PREV = 0;              // day of a date that is taken from the month before
        public const int MAX_YEAR = 9999;
        /// <summary>
        /// bloadfloat moves the exponent from this bias to BfloatBias: a BASIC exponent byte of 129
        /// becomes 1023, which means 2^0.
        /// </summary>
        public const int IeeeDoubleBias = 1023;   // exponent bias of an 8-byte IEEE real
        public const int BfloatBias = 129;        // exponent bias of a BASIC real
        /// <summary>
        /// This is a plain static, shared by all threads, unlike errno below, which each thread
        /// holds separately and which starts at 0.
        /// </summary>
        public static int DigraphActive = 0;
        [ThreadStatic] public static int errno;
        #endregion

        #region characters
        /// <summary>
        /// These character tests are ASCII only, so a byte of 128 or more is never a letter or a
        /// digit.
        /// </summary>
        public static bool isalpha(sbyte c) { return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'); }
        public static bool isdigit(sbyte c) { return c >= '0' && c <= '9'; }
        public static bool isalnum(sbyte c) { return isalpha(c) || isdigit(c); }
        /// <summary>
        /// Besides the blank, this takes tab, line feed, vertical tab, form feed and carriage
        /// return (9 to 13).
        /// </summary>
        public static bool isspace(sbyte c) { return c == ' ' || (c >= 9 && c <= 13); }
        /// <summary>
        /// Bytes outside 'a'..'z' come back unsigned: sbyte -1 gives 255, and 'é' is left as it is.
        /// </summary>
        public static int toupper(sbyte c) { return (c >= 'a' && c <= 'z') ? c - 32 : (byte)c; }
        public static int UPC(sbyte c) { return toupper(c); }
        /// <summary>
        /// The subtraction is on unsigned bytes, so 0xE9 sorts after 'z' rather than before 'A'.
        /// </summary>
        public static int DIFFC(sbyte c1, sbyte c2) { return (byte)c1 - (byte)c2; }
        public static int min(int a, int b) { return a < b ? a : b; }
        public static uint min(uint a, uint b) { return a < b ? a : b; }

        /// <summary>Collation table of digraphs: none are set, so DigraphActive stays 0.</summary>
        public static class Isfinfo
        {
            /// <summary>
            /// Sixteen three-byte entries, all zero.
            /// </summary>
            public static readonly sbyte[][] digraph = NewDigraphs();

            static sbyte[][] NewDigraphs()
            {
                sbyte[][] d = new sbyte[16][];
                for (int i = 0; i < d.Length; i++)
                    d[i] = new sbyte[3];
                return d;
            }
        }

        // The next collation byte of a counted buffer; nonzero when the buffer is used up.
        private static unsafe int dgnextchlen(ref byte* s, ref byte ctemp, ref uint len, ref byte c)
        {
            // A byte held back in ctemp is handed out first, and len is not counted down for it.
            if (ctemp != 0)
            {
                c = ctemp;
                ctemp = 0;
                return 0;
            }
            // The end is reported only when no byte is held back and len has reached zero.
            if (len == 0)
                return 1;
            len--;
            // dgnextch gets ctemp by reference, so a byte it leaves there comes out on the next
            // call before len drops again.
            c = dgnextch(ref s, ref ctemp);
            return 0;
        }
        #endregion

        #region numbers and text
        /// <summary>
        /// The minus sign is written only for radix 10. In other radixes a negative value prints as
        /// its unsigned 32-bit pattern: -1 in radix 16 gives "ffffffff".
        /// </summary>
        public static unsafe sbyte* ltoa(int value, sbyte* dest, int radix)
        {
            if (value < 0 && radix == 10)
            {
                *dest = (sbyte)'-';
                // Negating through long keeps int.MinValue from overflowing: -(long)-2147483648 is
                // 2147483648, which fits a uint.
                ultoa((uint)(-(long)value), dest + 1, radix);
                return dest;
            }
            return ultoa((uint)value, dest, radix);
        }

        public static unsafe sbyte* ultoa(uint value, sbyte* dest, int radix)
        {
            if (radix < 2 || radix > MaxRadix)
                radix = 10;
            // 32 binary digits are the most a uint needs, and the buffer has room for them.
            sbyte* tmp = stackalloc sbyte[34];
            int n = 0;
            do
            {
                uint d = value % (uint)radix;
                // Digits above 9 are lowercase letters: 35 in radix 36 is 'z'.
                tmp[n++] = (sbyte)(d < 10 ? '0' + d : 'a' + d - 10);
                value /= (uint)radix;
            } while (value != 0);
            // Digits come out least significant first and are reversed here. For 255 in radix 16,
            // tmp holds "ff"; for 10 in radix 10, tmp holds "01", which is written as "10". dest
            // needs n + 1 bytes.
            for (int i = 0; i < n; i++)
                dest[i] = tmp[n - 1 - i];
            dest[n] = 0;
            return dest;
        }

        /// <summary>
        /// Scans the longest prefix made of an optional sign, digits, a fraction and an exponent,
        /// then parses only that prefix in the invariant culture.
        /// </summary>
        public static unsafe double strtod(sbyte* s, sbyte** end)
        {
            string t = s == null ? "" : new string(s);
            int i = 0;
            while (i < t.Length && char.IsWhiteSpace(t[i])) i++;
            int st = i;
            if (i < t.Length && (t[i] == '+' || t[i] == '-')) i++;
            while (i < t.Length && char.IsDigit(t[i])) i++;
            if (i < t.Length && t[i] == '.') { i++; while (i < t.Length && char.IsDigit(t[i])) i++; }
            // The exponent counts only when a digit follows the 'e' and its optional sign. For
            // "1e" the scan stops at 'e', the value is 1, and end points at the 'e'.
            if (i < t.Length && (t[i] == 'e' || t[i] == 'E'))
            {
                int j = i + 1;
                if (j < t.Length && (t[j] == '+' || t[j] == '-')) j++;
                if (j < t.Length && char.IsDigit(t[j]))
                {
                    while (j < t.Length && char.IsDigit(t[j])) j++;
                    i = j;
                }
            }
            double d;
            // When the prefix does not parse, as with "abc" or "-", the result is 0 and end is set
            // back to s, so leading blanks are not consumed either.
            if (!double.TryParse(t.Substring(st, i - st), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                d = 0;
                i = 0;
            }
            if (end != null)
                *end = s + i;
            return d;
        }

        /// <summary>
        /// Returns 0 for the same value and 1 for distinct ones. NaN is never equal, so it gives 1.
        /// </summary>
        public static int realdistinct(double a, double b)
        {
            if (a == b)
                return 0;
            // Reals within the last of their 15 significant digits are the same value.
            double m = Math.Max(Math.Abs(a), Math.Abs(b));
            // The tolerance is relative to the larger magnitude. 1.0 and 1.0000000000000009 give 0
            // (difference about 9e-16). 1.0 and 1.000000000000002 give 1. A zero against any
            // nonzero value is always distinct.
            return Math.Abs(a - b) <= m * 1e-15 ? 0 : 1;
        }

        public static double modulus(double a, double b)
        {
            // Dividing by zero gives 0 instead of NaN.
            if (b == 0)
                return 0;
            // The result takes the sign of the dividend: -7 modulus 3 is -1.
            return a % b;
        }

        public static double realpower(double a, double b)
        {
            return Math.Pow(a, b);
        }

        /// <summary>A real as the runtime writes it: up to 15 significant digits, no trailing point.</summary>
        public static string RealToString(double v)
        {
            // Whole numbers below 1e15 in magnitude print with no point: 3.0 gives "3" and -12.0
            // gives "-12".
            if (v == Math.Floor(v) && Math.Abs(v) < 1e15)
                return ((long)v).ToString(CultureInfo.InvariantCulture);
            // Other values get G15, so 0.1 + 0.2 prints "0.3".
            string s = v.ToString("G15", CultureInfo.InvariantCulture);
            int e = s.IndexOf('E');
            // G15 switches to E notation for large or small exponents. For 1e15, "1E+15" is split
            // into the mantissa "1" and the exponent 15, and the result of
            // ClaDecimal.ConvertExponentToFloatFormat replaces the E form.
            if (e >= 0)
            {
                int exp = int.Parse(s.Substring(e + 1), CultureInfo.InvariantCulture);
                s = ClaDecimal.ConvertExponentToFloatFormat(s.Substring(0, e), exp < 0, Math.Abs(exp));
            }
            return s;
        }

        // Clarion's DATE with a month beyond 12 or a day beyond the month carried over.
        public static int DATE(int month, int day, int year)
        {
            // The arguments go to ClaDate.Date in month, day, year order.
            return ClaDate.Date(month, day, year);
        }
        #endregion

        #region errors
        public static void seterror(int errcode)
        {
            ErrData.SetError(errcode);
        }

        public static unsafe void appendtoerror(sbyte* extra)
        {
            // Keeps the current error code and adds the extra text after a single blank.
            ErrData.SetError(ErrData.CurrentErrorCode, ErrData.CurrentError + " " + new string(extra));
        }

        public static unsafe void rterr(int errcode, string extra)
        {
            // Sets the error and then throws, so a call never returns to its caller.
            ErrData.SetError(errcode, extra);
            throw new InvalidClarionOperationException();
        }

        /// <summary>A runtime error the evaluator cannot go on from: set and raised.</summary>
        public static unsafe void rterr(int errcode, sbyte* extra)
        {
            // With no extra text, the current error text is kept under the new code.
            ErrData.SetError(errcode, extra == null ? ErrData.CurrentError : new string(extra));
            throw new InvalidClarionOperationException();
        }
        #endregion

        #region the string stack
        private static unsafe STRINGSTACK* SS
        {
            get { return STRINGSTACK.CURRENT(); }
        }

        private static unsafe STACKEDSTRING* PopEntry()
        {
            // The readers below take their entry through here so that @string has run on it before
            // st is read. Each of them kills the entry when done.
            STACKEDSTRING* e = SS->pop();
            if (e != null)
                e->@string();
            return e;
        }

        public static unsafe void PushString(sbyte* s, uint len)
        {
            // If push gives no entry, nothing is pushed and the call returns quietly.
            STACKEDSTRING* e = SS->push();
            if (e == null)
                return;
            e->st.str = s;
            // A null pointer is pushed with length 0, whatever len says.
            e->st.len = s == null ? 0 : len;
            e->clone();
        }

        public static unsafe void PushCString(sbyte* s)
        {
            // The length comes from strlen; a null pointer gives an empty string.
            PushString(s, s == null ? 0 : (uint)mem.strlen(s));
        }

        public static unsafe void PushCString(string s)
        {
            // Managed text is turned into default-encoding bytes without a terminating zero,
            // because the length is passed on explicitly; a null string pushes as empty.
            byte[] b = Encoding.Default.GetBytes(s ?? "");
            fixed (byte* p = b)
                PushString((sbyte*)p, (uint)b.Length);
        }

        public static void PushLong(int v)
        {
            // Invariant decimal text with no grouping: -5 pushes "-5".
            PushCString(v.ToString(CultureInfo.InvariantCulture));
        }

        public static void PushReal(double v)
        {
            PushCString(RealToString(v));
        }

        public static unsafe void PushNull()
        {
            PushString(null, 0);
        }

        public static unsafe void PushAString(sbyte* a)
        {
            PushCString(a);
        }

        public static unsafe void PushBString(ushort* b)
        {
            // The BSTR is turned into managed text first, then into default-encoding bytes; a null
            // BSTR pushes as empty.
            PushCString(b == null ? "" : Marshal.PtrToStringBSTR((IntPtr)b));
        }

        /// <summary>The string on the top of the stack as managed text, taken off.</summary>
        public static unsafe string PopManaged()
        {
            // An empty stack gives "", not an error.
            STACKEDSTRING* e = PopEntry();
            if (e == null)
                return "";
            // The bytes are decoded with the default encoding before kill releases the entry.
            string s = e->st.len == 0 ? "" : new string(e->st.str, 0, (int)e->st.len, Encoding.Default);
            e->kill();
            return s;
        }

        // Into a blank-padded buffer of len bytes.
        public static unsafe void PopString(sbyte* dst, uint len)
        {
            STACKEDSTRING* e = PopEntry();
            if (e == null)
                return;
            // Longer text is cut at len and shorter text is padded with blanks: "AB" into 5 bytes
            // gives "AB   ".
            storestr(dst, len, e->st.str, e->st.len);
            e->kill();
        }

        // Into a zero-terminated buffer of size bytes.
        public static unsafe void PopCString(sbyte* dst, uint size)
        {
            STACKEDSTRING* e = PopEntry();
            if (e == null)
                return;
            // At most size - 1 bytes are kept, followed by a zero.
            storecstr(dst, size, e->st.str, e->st.len);
            e->kill();
        }

        // Into a length-prefixed buffer of size bytes.
        public static unsafe void PopPString(sbyte* dst, uint size)
        {
            STACKEDSTRING* e = PopEntry();
            if (e == null)
                return;
            storepstr(dst, size, e->st.str, e->st.len);
            e->kill();
        }

        /// <summary>
        /// The caller owns the returned block and frees it with mem.free. "ABC" gives four bytes,
        /// and an empty stack gives one zero byte.
        /// </summary>
        public static unsafe sbyte* PopAString()
        {
            STACKEDSTRING* e = PopEntry();
            sbyte* a = (sbyte*)mem.alloc(e == null ? 1 : e->st.len + 1);
            uint n = e == null ? 0 : e->st.len;
            if (n != 0)
                mem.cpy(a, e->st.str, n);
            a[n] = 0;
            if (e != null)
                e->kill();
            return a;
        }

        public static double PopReal()
        {
            return ClaString.CastStringToReal(PopManaged());
        }

        public static int PopLong()
        {
            // Text becomes a real through ClaString.CastStringToReal before any range check.
            double d = PopReal();
            // Out-of-range values are clamped, so 3e9 gives int.MaxValue. Values in range are cut
            // toward zero, so -2.7 gives -2.
            if (d >= int.MaxValue)
                return int.MaxValue;
            if (d <= int.MinValue)
                return int.MinValue;
            return (int)d;
        }

        /// <summary>The top string into d, which then owns its block; freestr releases it.</summary>
        public static unsafe void PopTemp(StrDesc* d)
        {
            STACKEDSTRING* e = PopEntry();
            // An empty stack still gives an allocated empty block, so freestr has something to
            // release.
            if (e == null)
            {
                d->str = (sbyte*)mem.alloc(1);
                d->len = 0;
                d->str[0] = 0;
                return;
            }
            // One more byte keeps the text zero-terminated for the callers that read it as text.
            d->len = e->st.len;
            d->str = (sbyte*)mem.alloc(d->len + 1);
            if (d->len != 0)
                mem.cpy(d->str, e->st.str, d->len);
            d->str[d->len] = 0;
            e->kill();
        }

        public static unsafe void freestr(StrDesc* d)
        {
            // Clearing str and len afterwards means a second freestr on the same descriptor does
            // nothing.
            if (d->str != null)
                mem.free(d->str);
            d->str = null;
            d->len = 0;
        }

        public static unsafe void STACKpop()
        {
            // Discards the top entry without reading it.
            SS->drop();
        }

        public static unsafe int StackLen2()
        {
            // Reads the top entry without popping it; @string runs first so the length is that of
            // its text form.
            STACKEDSTRING* e = SS->tos();
            if (e == null)
                return 0;
            e->@string();
            return (int)e->st.len;
        }

        /// <summary>Compares the string under the top with the top and takes both off.</summary>
        public static unsafe int StackCompare()
        {
            // The top entry is the right operand, because it was pushed last. After pushing "A"
            // and then "B", l is "A", r is "B", and the result is -1.
            STACKEDSTRING* r = PopEntry();
            STACKEDSTRING* l = PopEntry();
            if (r == null || l == null)
                return 0;
            int c = comparestr(l->st.str, l->st.len, r->st.str, r->st.len);
            l->kill();
            r->kill();
            // comparestr's sign is reduced to -1, 0 or 1.
            return c < 0 ? -1 : (c > 0 ? 1 : 0);
        }

        /// <summary>
        /// Takes the top string as a condition: true when it is a number other than zero, or
        /// text that is not all blanks.
        /// </summary>
        public static int StackCompareN()
        {
            // All white space is trimmed, so "   " is false.
            string s = PopManaged().Trim();
            if (s.Length == 0)
                return 0;
            double d;
            // Numeric text is true only when nonzero: "0.0" is false and "1e3" is true. Text that
            // does not parse, such as "abc", is true.
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d != 0 ? 1 : 0;
            return 1;
        }

        /// <summary>Appends the top string to the one under it.</summary>
        public static unsafe void StackConcat()
        {
            // The right operand is popped, and the left one stays on the stack to take the result.
            // After pushing "AB" and "CD", one entry "ABCD" remains.
            STACKEDSTRING* r = SS->pop();
            STACKEDSTRING* l = SS->tos();
            if (r == null || l == null)
                return;
            l->__Add(ref *r);
            r->kill();
        }

        public static unsafe void StackFORMAT(sbyte* pic)
        {
            // The top entry is reformatted in place; nothing is popped.
            STACKEDSTRING* e = SS->tos();
            if (e != null)
                e->format(pic);
        }

        public static unsafe void StackDEFORMAT(sbyte* pic)
        {
            STACKEDSTRING* e = SS->tos();
            if (e != null)
                e->deformat(pic);
        }

        public static unsafe int PopBStringQuery(ref ushort* b)
        {
            // The stack is left untouched unless its top holds a BSTR, and the result 0 tells the
            // caller so.
            STACKEDSTRING* e = SS->tos();
            if (e == null || e->Kind() != StringKind.ST_BSTRING)
                return 0;
            SS->pop();
            // A heap BSTR is handed over as it is; any other kind is copied with CloneBString
            // before reset clears the entry.
            b = e->Allocation() == AllocationKind.ST_HEAP ? e->bstr : CloneBString(e->bstr);
            e->reset();
            return 1;
        }

        public static unsafe int PopVariantQuery(ref VARIANT* v)
        {
            STACKEDSTRING* e = SS->tos();
            // The entry must also hold a variant pointer; the pointer is handed over directly,
            // with no copy.
            if (e == null || e->Kind() != StringKind.ST_VARIANT || e->variant == null)
                return 0;
            SS->pop();
            v = e->variant;
            e->reset();
            return 1;
        }
        #endregion

        #region storing text
        private static unsafe void fill(sbyte* dst, uint len, uint way)
        {
            if (len != 0)
                mem.@set(dst, (int)way == 0 ? (byte)' ' : ((int)way < 0 ? (byte)0 : (byte)255), len);
        }

        /// <summary>
        /// Stores slen bytes of src into a blank-padded field of dlen bytes; with no source the
        /// field is cleared as CLEAR does with way (0 blanks, below 0 lowest, above 0 highest).
        /// </summary>
        public static unsafe void storestr(void* dst, uint dlen, void* src, uint slen)
        {
            if (src == null)
            {
                // With no source, slen carries the CLEAR direction instead of a length.
                fill((sbyte*)dst, dlen, slen);
                return;
            }
            // The copy is cut at dlen: "HELLO" into 3 bytes gives "HEL".
            uint n = slen > dlen ? dlen : slen;
            if (n != 0)
                mem.move((byte*)dst, (byte*)src, n);
            if (dlen > n)
                mem.@set((sbyte*)dst + n, (byte)' ', dlen - n);
        }

        /// <summary>Zero-terminated form of storestr: at most dlen - 1 bytes and the zero.</summary>
        public static unsafe void storecstr(sbyte* dst, uint dlen, void* src, uint slen)
        {
            // A zero-size buffer has no room even for the terminator, so nothing is written.
            if (dlen == 0)
                return;
            if (src == null)
            {
                // Clearing with way 0 gives an empty string, not a run of blanks. Other ways fill
                // dlen - 1 bytes and then terminate.
                if ((int)slen == 0)
                    *dst = 0;
                else
                {
                    fill(dst, dlen - 1, slen);
                    dst[dlen - 1] = 0;
                }
                return;
            }
            // One byte is always kept for the zero: "HELLO" with dlen 4 gives "HEL" and a zero.
            uint n = slen > dlen - 1 ? dlen - 1 : slen;
            if (n != 0)
                mem.move((byte*)dst, (byte*)src, n);
            dst[n] = 0;
        }

        public static unsafe StrDesc FORMATstr(sbyte* s, uint len, sbyte* pic)
        {
            string v = s == null ? "" : new string(s, 0, (int)len, Encoding.Default);
            // The text is read as a real before the picture is applied. The result is a heap block
            // that the caller releases with freestr.
            return HeapText(ClaString.Format(ClaString.CastStringToReal(v), new string(pic)));
        }

        public static unsafe StrDesc DEFORMAT(sbyte* s, uint len, sbyte* pic)
        {
            string v = s == null ? "" : new string(s, 0, (int)len, Encoding.Default);
            // The result is a heap block that the caller releases with freestr.
            return HeapText(ClaString.Deformat(v, new string(pic)));
        }

        // The deformatted text of s into a zero-terminated buffer of 256 bytes.
        public static unsafe void deformatpict(sbyte* buff, sbyte* s, uint l, sbyte* pic)
        {
            StrDesc d = DEFORMAT(s, l, pic);
            // The text is cut to 255 bytes plus the zero, and the temporary block is freed right
            // after.
            storecstr(buff, 256, d.str, d.len);
            freestr(&d);
        }

        private static unsafe StrDesc HeapText(string t)
        {
            byte[] b = Encoding.Default.GetBytes(t ?? "");
            StrDesc d;
            // len leaves out the extra zero byte that is allocated after the text.
            d.len = (uint)b.Length;
            d.str = (sbyte*)mem.alloc(d.len + 1);
            if (b.Length != 0)
                Marshal.Copy(b, 0, (IntPtr)d.str, b.Length);
            d.str[d.len] = 0;
            return d;
        }

        public static unsafe void AString2String(ref StrDesc st, sbyte* a)
        {
            // st borrows a without a copy, so the caller must keep a alive while st is in use.
            st.str = a;
            st.len = a == null ? 0 : (uint)mem.strlen(a);
        }

        public static unsafe uint AStringLen(sbyte* a)
        {
            return a == null ? 0 : (uint)mem.strlen(a);
        }
        #endregion

        #region BSTR
        public static unsafe ushort* SysAllocStringLen(ushort* s, uint n)
        {
            // A BSTR of n NUL characters is allocated first; n UTF-16 units (n * 2 bytes) from s
            // then overwrite it.
            IntPtr b = Marshal.StringToBSTR(new string('\0', (int)n));
            if (s != null && n != 0)
                mem.cpy((void*)b, s, n * 2);
            return (ushort*)b;
        }

        public static unsafe void SysFreeString(ushort* b)
        {
            if (b != null)
                Marshal.FreeBSTR((IntPtr)b);
        }

        // Byte length, as the word before the text holds it.
        public static unsafe uint BStringSize(ushort* b)
        {
            // A BSTR keeps its byte count, without the terminator, in the four bytes before the
            // text. For "AB" that count is 4 and BStringLen gives 2.
            return b == null ? 0 : *(uint*)((byte*)b - 4);
        }

        public static unsafe uint BStringLen(ushort* b)
        {
            return BStringSize(b) / 2;
        }

        public static unsafe ushort* MakeBString(uint n)
        {
            return SysAllocStringLen(null, n);
        }

        public static unsafe ushort* CloneBString(ushort* b)
        {
            return b == null ? null : SysAllocStringLen(b, BStringLen(b));
        }

        public static unsafe ushort* BStringConcat(ushort* a, ushort* b)
        {
            uint la = BStringLen(a), lb = BStringLen(b);
            // A new BSTR is built; a and b are left as they are, and a null one counts as length
            // 0.
            ushort* r = SysAllocStringLen(null, la + lb);
            if (la != 0)
                mem.cpy(r, a, la * 2);
            if (lb != 0)
                mem.cpy(r + la, b, lb * 2);
            return r;
        }

        /// <summary>
        /// The text of st as a BSTR. Without keep, st owned its block and it is freed.
        /// </summary>
        public static unsafe ushort* String2BString(ref StrDesc st, int keep)
        {
            // The bytes are decoded with the default encoding. st is cleared even with keep, so it
            // no longer points at the block.
            string t = st.len == 0 ? "" : new string(st.str, 0, (int)st.len, Encoding.Default);
            if (keep == 0 && st.str != null)
                mem.free(st.str);
            st.str = null;
            st.len = 0;
            return (ushort*)Marshal.StringToBSTR(t);
        }

        public static unsafe ushort* Variant2BString(VARIANT* v, int keep)
        {
            string t = "";
            if (v != null)
            {
                // The variant becomes a managed object and then invariant text. A null variant, or
                // one that gives a null object, becomes an empty BSTR.
                object o = Marshal.GetObjectForNativeVariant((IntPtr)v);
                if (o != null)
                    t = Convert.ToString(o, CultureInfo.InvariantCulture);
            }
            return (ushort*)Marshal.StringToBSTR(t);
        }
        #endregion

        #region the decimal stack
        public static unsafe void DPushCString(sbyte* s)
        {
            DECIMALSTACK* ds = DECIMALSTACK.CURRENT();
            // With no decimal stack on the thread, nothing is pushed.
            if (ds != null)
            {
                STACKEDDECIMAL* d = ds->push();
                if (d != null)
                    d->__Assign(s);
            }
        }

        public static unsafe void DPopCString(sbyte* s, uint size)
        {
            DECIMALSTACK* ds = DECIMALSTACK.CURRENT();
            STACKEDDECIMAL* d = ds == null ? null : ds->pop();
            if (d == null)
            {
                // With nothing to pop, an empty string is written if there is room.
                if (size != 0)
                    *s = 0;
                return;
            }
            // store writes zero-terminated text, or an empty one when it does not fit.
            sbyte* buf = stackalloc sbyte[80];
            d->store(buf, 80);
            // The text is cut to size - 1 bytes and terminated.
            storecstr(s, size, buf, (uint)mem.strlen(buf));
        }

        /// <summary>Takes the two top decimals off: nonzero when they differ.</summary>
        public static unsafe int DecDistinct()
        {
            DECIMALSTACK* ds = DECIMALSTACK.CURRENT();
            if (ds == null)
                return 0;
            // The top decimal is the right operand, and it is compared with the one under it.
            STACKEDDECIMAL* b = ds->pop();
            STACKEDDECIMAL* a = ds->pop();
            if (a == null || b == null)
                return 0;
            return a->distinct(ref *b) != 0 ? 1 : 0;
        }
        #endregion

        #region parse trees
        public static unsafe void FreeParsed(IVALUE* v)
        {
            if (v != null)
                v->Destroy();
        }
        #endregion
    }
}

namespace Clarion.Driver
{
    public partial class Cla
    {
        /// <summary>Two values of a value-layer struct are equal when all their bytes are.</summary>
        public static unsafe bool Same<T>(T a, T b) where T : unmanaged
        {
            // Both structs arrive by value, so these point at local copies. Padding bytes are
            // compared too.
            byte* pa = (byte*)&a, pb = (byte*)&b;
            for (int i = 0; i < sizeof(T); i++)
                if (pa[i] != pb[i])
                    return false;
            return true;
        }
    }
}

namespace Clarion.Driver
{
    /// <summary>Flags of a value-layer variable: CLOWNED, its memory is its own to free.</summary>
    public enum Flag
    {
        CLOWNED = 1,
    }

    public partial class Cla
    {
        /// <summary>BSTRs lent to the runtime for a moment, which ClearBString must not free.</summary>
        public static class BStrTmps
        {
            /// <summary>
            /// Each thread has its own set, created on the first Add. Find on a thread that never
            /// added anything gives 0.
            /// </summary>
            [ThreadStatic] private static System.Collections.Generic.HashSet<IntPtr> m_set;

            public static unsafe int Find(ushort* b)
            {
                return m_set != null && m_set.Contains((IntPtr)b) ? 1 : 0;
            }

            public static unsafe void Add(ushort* b)
            {
                if (m_set == null)
                    m_set = new System.Collections.Generic.HashSet<IntPtr>();
                m_set.Add((IntPtr)b);
            }
        }

        /// <summary>Bytes of a value of the type; 0 for the types without a fixed size.</summary>
        public static int TypeSize(byte type)
        {
            // Types whose size comes from the declaration, such as DECIMAL, CSTRING, PSTRING and
            // STRING, give 0. BSTRING and ASTRING fields hold a pointer, so they take IntPtr.Size.
            switch ((TypeKind)type)
            {
                case TypeKind.TYP_BYTE: return 1;
                case TypeKind.TYP_SHORT:
                case TypeKind.TYP_USHORT: return 2;
                case TypeKind.TYP_BDATE:
                case TypeKind.TYP_BTIME:
                case TypeKind.TYP_LONG:
                case TypeKind.TYP_ULONG:
                case TypeKind.TYP_FLOAT:
                case TypeKind.TYP_BFLOAT4: return 4;
                case TypeKind.TYP_REAL:
                case TypeKind.TYP_BFLOAT8: return 8;
                case TypeKind.TYP_BSTRING:
                case TypeKind.TYP_ASTRING: return IntPtr.Size;
                case TypeKind.TYP_VARIANT: return 16;
            }
            return 0;
        }

        // A date serial into day, month and year; a time (hundredths from midnight, plus 1)
        // into its parts and back.
        private static unsafe void abs2date(int serial, date* d)
        {
            d->da_year = ClaDate.Year(serial);
            d->da_mon = (byte)ClaDate.Month(serial);
            d->da_day = (byte)ClaDate.Day(serial);
        }

        private static unsafe void abs2time(int t, time* tm)
        {
            // Zero or a negative time counts as midnight. 360001 becomes 360000 hundredths, which
            // is 01:00:00.00.
            int h = t > 0 ? t - 1 : 0;
            tm->ti_hund = (byte)(h % 100); h /= 100;
            tm->ti_sec = (byte)(h % 60); h /= 60;
            tm->ti_min = (byte)(h % 60); h /= 60;
            tm->ti_hour = (byte)h;
        }

        private static unsafe int time2abs(time* tm)
        {
            // This is the inverse of abs2time: 01:00:00.00 gives ((1 * 60 + 0) * 60 + 0) * 100 + 0
            // + 1 = 360001.
            return ((tm->ti_hour * 60 + tm->ti_min) * 60 + tm->ti_sec) * 100 + tm->ti_hund + 1;
        }

        // A BASIC real of 8 bytes: exponent in the top byte (bias 129), sign in the next.
        public static unsafe double bloadfloat(void* p)
        {
            byte* b = (byte*)p;
            // An exponent byte of zero means 0.0, whatever the other bytes hold.
            if (b[7] == 0)
                return 0.0;
            ulong m = 0;
            // Bytes 0 to 6 form a little-endian mantissa of 55 bits once the sign bit is masked
            // out.
            for (int i = 6; i >= 0; i--)
                m = (m << 8) | (i == 6 ? (ulong)(b[i] & 0x7F) : b[i]);
            // The sign moves to bit 63, the exponent is rebiased, and the 55 mantissa bits are
            // shifted right by 3 to fit the 52-bit IEEE fraction. An exponent byte of 129 with a
            // zero mantissa gives 1.0.
            ulong bits = ((ulong)(b[6] & 0x80) << 56) | ((ulong)(b[7] - BfloatBias + IeeeDoubleBias) << 52) | (m >> 3);
            return BitConverter.Int64BitsToDouble((long)bits);
        }

        // A BASIC real of 4 bytes, the same way.
        public static unsafe double bloadfloat4(void* p)
        {
            byte* b = (byte*)p;
            if (b[3] == 0)
                return 0.0;
            // Bytes 0 to 2, without the sign bit, give the 23-bit fraction of an IEEE single.
            uint m = ((uint)(b[2] & 0x7F) << 16) | ((uint)b[1] << 8) | b[0];
            // Subtracting 2 turns bias 129 into the single's bias of 127: an exponent byte of 129
            // gives 127, which means 2^0, so the value is 1.0.
            uint bits = ((uint)(b[2] & 0x80) << 24) | ((uint)(b[3] - 2) << 23) | m;
            return BitConverter.ToSingle(BitConverter.GetBytes(bits), 0);
        }

        /// <summary>A variable over m for a field of the type, size and info (decimal places).</summary>
        public static unsafe Ufo* Mem2Ufo(void* m, byte type, uint info, uint size, sbyte copy)
        {
            sbyte* p = (sbyte*)m;
            // Only decimals and fixed-length strings use size and info; the number types use
            // neither.
            switch ((TypeKind)type)
            {
                case TypeKind.TYP_BYTE: return (Ufo*)ByteUfo.@new(p, copy);
                case TypeKind.TYP_SHORT: return (Ufo*)ShortUfo.@new(p, copy);
                case TypeKind.TYP_USHORT: return (Ufo*)UshortUfo.@new(p, copy);
                case TypeKind.TYP_BDATE: return (Ufo*)DateUfo.@new(p, copy);
                case TypeKind.TYP_BTIME: return (Ufo*)TimeUfo.@new(p, copy);
                case TypeKind.TYP_LONG: return (Ufo*)LongUfo.@new(p, copy);
                case TypeKind.TYP_ULONG: return (Ufo*)UlongUfo.@new(p, copy);
                case TypeKind.TYP_FLOAT: return (Ufo*)FloatUfo.@new(p, copy);
                case TypeKind.TYP_REAL: return (Ufo*)RealUfo.@new(p, copy);
                case TypeKind.TYP_BFLOAT4: return (Ufo*)Bfloat4Ufo.@new(p, copy);
                case TypeKind.TYP_BFLOAT8: return (Ufo*)Bfloat8Ufo.@new(p, copy);
                // size and info are narrowed to sbyte for the decimal variables.
                case TypeKind.TYP_DECIMAL: return (Ufo*)DecimalUfo.@new(p, (sbyte)size, (sbyte)info, copy);
                case TypeKind.TYP_PDECIMAL: return (Ufo*)PdecimalUfo.@new(p, (sbyte)size, (sbyte)info, copy);
                case TypeKind.TYP_CSTRING: return (Ufo*)CstringUfo.@new(p, size, copy);
                case TypeKind.TYP_PSTRING: return (Ufo*)PstringUfo.@new(p, size, copy);
                // An ASTRING field holds a pointer, so the variable is given the address of that
                // pointer.
                case TypeKind.TYP_ASTRING: return (Ufo*)AStringUfo.@new((sbyte**)p, copy);
                // A BSTRING field is read now, and the variable is built over the BSTR the field
                // points to at this moment.
                case TypeKind.TYP_BSTRING: return (Ufo*)BStringUfo.@new(*(ushort**)p, copy);
            }
            // Any type code not listed above, STRING included, gets a blank-padded string of size
            // bytes.
            return (Ufo*)StringUfo.@new(p, size, copy);
        }

        /// <summary>A variable over m shown through the picture.</summary>
        public static unsafe Ufo* Picture2Ufo(void* m, sbyte* picture, sbyte copy)
        {
            // A PicDesc parsed from the picture chooses the variable for m.
            return new PicDesc(picture).GiveUfo(m, copy);
        }
    }
}
