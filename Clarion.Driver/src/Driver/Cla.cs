using System.Runtime.InteropServices;
using System.Threading;
using System.ComponentModel;
using System;
using System.Reflection;
using System.IO;
namespace Clarion.Driver
{
    public partial class Cla : __Cla_Class
    {
        /// <summary>
        /// Compares two counted byte strings that need no terminator, padding the shorter one with
        /// spaces, so "AB" and "AB  " compare equal and return 0. The first loop finds the first
        /// differing byte pair, and its DIFFC result is returned unless digraph expansion decides
        /// otherwise. Example: "ABC" against "ABD" stops at 'C'/'D' and returns DIFFC('C','D').
        /// </summary>
        public static unsafe int comparestr(sbyte* is1, uint s1l, sbyte* is2, uint s2l)
        {
            byte* s1 = (byte*)is1, s2 = (byte*)is2;
            byte c1, c2;

            for (; ; )
            {
                // Once s2 is used up, its side reads as a space for every remaining byte of s1,
                // and the branch below does the same for s1.
                if (s1l != 0)
                {
                    if (s2l != 0)
                    {
                        c2 = *s2++;
                        --s2l;
                    }
                    else
                        c2 = (byte)' ';
                    c1 = *s1++;
                    --s1l;
                }
                else if (s2l != 0)
                {
                    c1 = (byte)' ';
                    c2 = *s2++;
                    --s2l;
                }
                else
                    return(0);
                if (c1 != c2)
                    break;
            }
            // The plain byte difference is kept as the fallback answer. It is returned when
            // digraph mode is off, or when both strings run out during the expanded comparison
            // below.
            int ret = DIFFC((sbyte)c1, (sbyte)c2);
            // Bytes before the mismatch were equal, and equal bytes expand identically, so the
            // digraph comparison can restart at the mismatching pair. dgnextch expands c1 and c2
            // in place and parks each one's second digraph byte in c1temp or c2temp.
            if (DigraphActive != 0)
            {
                byte c1temp = 0, c2temp = 0;
                byte* cp = &c1;
                c1 = dgnextch(ref cp, ref c1temp);
                cp = &c2;
                c2 = dgnextch(ref cp, ref c2temp);

                // Each pass compares the current expanded bytes and then fetches the next ones
                // with dgnextchlen, whose nonzero result this code treats as that string being
                // exhausted. An exhausted side compares as a space, as in the first loop. The loop
                // ends only when a difference is found or both sides are exhausted.
                for (; ; )
                {
                    int diff = DIFFC((sbyte)c1, (sbyte)c2);
                    if (diff != 0)
                        return (diff);

                    if (dgnextchlen(ref s1, ref c1temp, ref s1l, ref c1) != 0)
                    {
                        if (dgnextchlen(ref s2, ref c2temp, ref s2l, ref c2) != 0)
                            break;
                        c1 = (byte)' ';
                    }
                    else if (dgnextchlen(ref s2, ref c2temp, ref s2l, ref c2) != 0)
                        c2 = (byte)' ';

                }
            }
            return (ret);
        }
        /// <summary>
        /// Returns the next byte of a digraph-expanded stream. A byte left in cctemp by the
        /// previous call is returned first and cleared. Otherwise the byte at cc is read and cc
        /// advances. If that byte opens one of up to 16 rows of Isfinfo.digraph (the scan stops at
        /// a row whose first entry is 0), the row's second entry is returned and its third is
        /// parked in cctemp. A row (x, p, q) thus turns x into p now and q on the next call. A zero
        /// byte is returned without advancing cc.
        /// </summary>
        private static unsafe byte dgnextch(ref byte* cc, ref byte cctemp)
        {
            byte ch = cctemp;
            if (ch != 0)
                cctemp = 0;
            else
            {
                ch = *cc;
                if (ch != 0)
                {
                    cc++;
                    for (int z = 0; z < 16 && Isfinfo.digraph[z][0] != 0; z++)
                    {
                        if ((byte)Isfinfo.digraph[z][0] == ch)
                        {
                            cctemp = (byte)Isfinfo.digraph[z][2];
                            ch = (byte)Isfinfo.digraph[z][1];
                            break;
                        }
                    }
                }
            }
            return (ch);
        }

        /// <summary>
        /// Returns the length of str without its trailing spaces; the buffer needs no terminator.
        /// Example: len 5 over "AB   " gives 2, and an all-space or zero-length buffer gives 0.
        /// </summary>
        public static unsafe uint FastClip(uint len, sbyte* str)
        {
            if (len != 0)
            {
                uint ix = len;
                for (; ix > 0; --ix)
                    if (str[ix - 1] != ' ')
                        break;
                return (ix);
            }
            return (0);
        }
        public static unsafe void ClearBString(ref ushort* bs) { ClearBString(ref bs, 0); }
        /// <summary>
        /// Releases the BSTR in bs only when BStrTmps.Find returns 0 for it, then nulls the
        /// reference in every case. With method 1 the reference is then replaced by a new
        /// one-character BSTR holding 0xFFFF followed by a zero at index 1.
        /// </summary>
        public static unsafe void ClearBString(ref ushort* bs, int method)
        {
            if (bs != null && BStrTmps.Find(bs) == 0)
                SysFreeString(bs);
            bs = null;
            if (method == 1)
            {
                bs = SysAllocStringLen(null, 1);
                *bs = 0xFFFF;
                bs[1] = 0;
            }
       }

        /// <summary>
        /// Compares exactly len bytes from each pointer without regard to case, folding each byte
        /// through UPC, and returns the first nonzero DIFFC result or 0. A zero len returns 0 at
        /// once.
        /// </summary>
        public static unsafe int isficompare(sbyte* src1, sbyte* src2, uint len)
        {
            int ret;
            uint a, b;
            byte* s1 = (byte*)src1, s2 = (byte*)src2;
            if (len == 0) return (0);

            ret = 0;
            // Without digraphs, positions are compared in step, stopping at the first difference;
            // both pointers advance only after an equal pair.
            if (DigraphActive == 0)
            {
                while (len-- != 0)
                {
                    a = *s1;
                    a = (uint)UPC((sbyte)a);

                    b = *s2;
                    b = (uint)UPC((sbyte)b);

                    ret = DIFFC((sbyte)a, (sbyte)b);
                    if (ret != 0)
                        break;
                    s1++;
                    s2++;
                }
                return ret;
            }
            // With digraphs the two sides can expand to different lengths, so each keeps its own
            // remaining count (l1, l2) and parked byte (t1, t2). When both sides are exhausted
            // together the result is 0. If only the first is exhausted it sorts first (-1), and if
            // only the second, the result is 1.
            byte t1 = 0, t2 = 0;
            byte c1 = 0, c2 = 0;
            uint l1, l2;
            l1 = l2 = len;
            do
            {
                bool f1 = dgnextchlen(ref s1, ref t1, ref l1, ref c1) != 0,
                    f2 = dgnextchlen(ref s2, ref t2, ref l2, ref c2) != 0;
                if (f1)
                {
                    if (f2)
                        return 0;
                    return -1;
                }
                else if (f2)
                    return 1;
                // Case folding happens after expansion, so bytes produced by a digraph row are
                // folded too.
                c1 = (byte)UPC((sbyte)c1);
                c2 = (byte)UPC((sbyte)c2);
                ret = DIFFC((sbyte)c1, (sbyte)c2);
            } while (ret == 0);
            return ret;
        }

        /// <summary>
        /// Parses a terminated string as a double through strtod, discarding the end position.
        /// </summary>
        public static unsafe double atof(sbyte* Str)
        {            
            return strtod(Str, null);
        }
        public static unsafe double modf(double x, double* IntegerPart)
        {
            throw new ApplicationException("The method is not implemented.");            
        }

        /// <summary>
        /// Truncates x toward zero, then takes the neighbouring integer one step further from zero
        /// only when realdistinct returns 0 for that integer and x. Example: x = -4.3 gives temp -4
        /// and inc -5, and the result is -4 whenever realdistinct treats -5 and -4.3 as distinct.
        /// </summary>
        public static int lroundd(double x)
        {
            int inc;
            int temp = (int)x;
            if (x < 0)
                inc = temp - 1;
            else
                inc = temp + 1;

            if (realdistinct(inc, x) != 0)
                return temp;
            return inc;
        }
        public static unsafe int DoGetTrueName(sbyte* fn)
        {
            throw new ApplicationException("The method is not implemented.");
        }
        /// <summary>
        /// Releases a file-list buffer through mem.free.
        /// </summary>
        private unsafe void FindClose(byte* lpFileList)
        {
            mem.free(lpFileList);
        }

        /// <summary>
        /// Returns a pointer just past the drive part of a path. "C:\x" yields the "\x" after the
        /// colon, while an empty string or a path not opening with two backslashes comes back
        /// unchanged. For "\\srv\share\dir" the scan from "srv" counts down two backslashes and
        /// returns the pointer at "\dir". If fewer than two are found, the original pointer is
        /// returned.
        /// </summary>
        public static unsafe sbyte* SkipDrive(sbyte* sp)
        {
            uint backslashes;

            if (*sp == 0)
                return (sp);
            if (sp[1] == ':')
                return (sp + 2);

            if (sp[0] != '\\' || sp[1] != '\\')
                return (sp);
            sbyte* cp = sp + 2;
            for (backslashes = 2; *cp != 0; ++cp)
            {
                if (*cp == '\\')
                    if (--backslashes == 0)
                        return (cp);
            }
            return (sp);
        }

        /// <summary>
        /// Both forms parse base 10 through strtol and ignore where parsing stopped.
        /// </summary>
        public static unsafe int atoi(sbyte* Str) { return strtol(Str, null, 10); }
        public static unsafe int atol(sbyte* Str) { return strtol(Str, null, 10); }

        public static int abs(int val)
        {
            if (val < 0)
                return -val;
            return val;
        }
        public static int labs(int val)
        {
            if (val < 0)
                return -val;
            return val;
        }
        /// <summary>
        /// Returns 0 when pic, after any leading decimal digits, holds only spaces or tabs up to
        /// its terminator, and returns 1 otherwise. Examples: "12 \t" and "" give 0, and "12a"
        /// gives 1.
        /// </summary>
        public static unsafe int trailing_garbage(sbyte * pic)
        	{
		for (; *pic >= '0' && *pic <= '9'; ++pic);
		for (; *pic != 0 && (*pic == ' ' || *pic == '\t'); ++pic);
		return ( *pic == 0 ? 0 : 1 );
	}

        /// <summary>
        /// Copies at most 40 bytes of the counted input into a terminated stack buffer (41 bytes
        /// leaves room for the terminator), strips trailing spaces and parses the rest with atof.
        /// Input beyond 40 bytes is ignored.
        /// </summary>
        public static unsafe double strtoreal(sbyte* string_, uint len)
        {
            sbyte* str = stackalloc sbyte[41];
            if (len > 40) len = 40;
            mem.move((byte*)str, (byte*)string_, len);
            str[len] = 0;
            clipstr(str);
            return (atof(str));
        }
        /// <summary>
        /// Removes trailing spaces from a terminated string in place and returns the new length;
        /// null gives 0. Example: "AB  " becomes "AB" and returns 2, and "   " becomes "" and
        /// returns 0.
        /// </summary>
        public static unsafe uint clipstr(sbyte* string_)
        {
            if (string_ == null)
                return(0);

            uint len = (uint)mem.strlen(string_);
            if (len != 0)
            {
                // The scan walks backwards from the terminator, decrementing len for each space.
                // The final len is the index of the first trailing space, which is where the new
                // terminator goes.
                sbyte* str = &string_[len];
                while (true)
                {
                    str--;
                    if (*str != ' ')
                        break;
                    if ((len = len - 1) == 0)
                        break;
                }
                string_[len] = 0;
            }
            return (len);            
        }
        /// <summary>
        /// Maps three characters and returns every other byte unchanged: '_' becomes 32 (a space),
        /// '`' becomes SETkey and 'v' becomes '0'.
        /// </summary>
        public static sbyte group_trans(sbyte c)
        {
            switch ((char)c)
            {
                case '_': return 32;
                case '`': return SETkey;
                case 'v': return ((sbyte)'0');
                default: return c;
            }
        }

        // vsprintf - the Clarion version
        public static unsafe int vsprintf(sbyte* Dest, sbyte* format, params object[] list)
        {
            // Poor performance because does not allow to pass parameters by reference. For our purposes it's an acceptable limitation.
            String ret = string.Format(new string(format), list);
            // The format string goes to string.Format, so it must use .NET placeholders such as
            // {0}, not printf codes. Each resulting char is then narrowed to its low 8 bits and
            // stored in Dest with a terminator. Dest therefore needs room for ret.Length + 1
            // bytes, and the returned count excludes the terminator.
            char[] chars = ret.ToCharArray();
            // An empty result writes only the terminator. This check also avoids taking the
            // address of element 0 of an empty array.
            if (chars.Length == 0)
            {
                Dest[0] = 0;
                return 0;
            }
            fixed (char* a = &chars[0])
            {
                int i = 0, n = chars.Length;
                while (i < n)
                {
                    Dest[i] = (sbyte)a[i];
                    i++;
                }
                Dest[i] = 0;
            }
            return ret.Length;
        }

        /// <summary>
        /// Writes value in the given radix as a terminated string and returns DestStr. A radix
        /// below 2 or above MaxRadix yields an empty string.
        /// </summary>
        public static unsafe sbyte* itoa(int value, sbyte* DestStr, int radix)
        {
            if (radix < 2 || radix > MaxRadix)
            {
                *DestStr = 0;
                return (DestStr);
            }
            sbyte* str = stackalloc sbyte[32];

            int ix = 0;
            // Only radix 10 gets a leading '-' (byte 45), and value is negated so the digits come
            // from its magnitude. In other radixes a negative value is handed on as its unsigned
            // bit pattern.
            if (radix == 10 && value < 0)
            {
                *DestStr = 45;
                ix = 1;
                value = -value;
            }

            // _ValToStr fills the 32-byte scratch buffer and returns the digit count. The copy
            // below takes the last len bytes, so the digits sit at the buffer's end. Example: -42
            // in radix 10 writes "-", copies "42" to DestStr + 1 and puts the terminator at
            // DestStr[3].
            int len = (int)STACKEDDECIMAL_._ValToStr((uint)value, (byte*)str, 32, (uint)radix, 1, 97);

            mem.cpy(DestStr + ix, str + (32 - len), (uint)len);
            DestStr[len + ix] = 0;

            return (DestStr);
        }


        /// <summary>
        /// Returns how many leading bytes of Str occur nowhere in SpanChars. Example: "abc,d" with
        /// "," gives 3, and with no match the full length of Str is returned.
        /// </summary>
        public static unsafe int strcspn(sbyte* Str, sbyte* SpanChars)
        {
            int len = mem.strlen(SpanChars);
            int ret = 0;
            for (; Str[ret] != 0; ret++)
            {
                if (mem.chr(SpanChars, Str[ret], (uint)len) != null)
                    break;
            }
            return ret;
        }

        public static unsafe int _StrToInt(byte* SourceStr, int SourceLen, uint Base, ushort ConvInfo, int* CharsDone)
        {
            return STACKEDDECIMAL_._StrToInt(SourceStr, SourceLen, Base, ConvInfo, CharsDone);
        }

        /// <summary>
        /// Parses an int from a terminated string in the manner of C strtol. A base below 0, equal
        /// to 1 or above MaxRadix returns 0 with endptr set to Source. Leading whitespace is
        /// skipped, and base 0 picks the base from the text's prefix through GuessBase.
        /// </summary>
        public static unsafe int strtol(sbyte* Source, sbyte** endptr, int base_)
        {
            if (base_ < 0 || base_ == 1 || base_ > MaxRadix)
            {
                if (endptr != null)
                    *endptr = Source;
                return 0;
            }
            int ix = 0;
            for (; isspace(Source[ix]); ix++)
                ;
            // SourceLen limits the parse to the terminated text after the skipped whitespace.
            int SourceLen = mem.strlen(Source + ix);

            if (base_ == 0)
                base_ = GuessBase(Source + ix, SourceLen);
            int chars;

            int ret;
            // chars receives how many bytes were consumed. A value of 0 means no number was found,
            // and a negative value means the result wrapped, with its magnitude still giving the
            // consumed length.
            ret = _StrToInt((byte*)(Source + ix), SourceLen, (uint)base_, 1, &chars);
            if (chars == 0)
            {
                // With nothing parsed, endptr points at Source itself, not past the skipped
                // whitespace.
                if (endptr != null)
                    *endptr = Source;
                return ( 0 );
            }
            else if (chars < 0)
            {
                // Subtracting the negative count moves endptr forward past the consumed bytes.
                // errno flags the wrap, while the wrapped value is still returned.
                if (endptr != null)
                    *endptr = Source + ix - chars;
                errno = 34;
                return ( ret ); // wraparound occurred
            }
            if (endptr != null)
                *endptr = Source + ix + chars;
            return ( ret );
        }
        /// <summary>
        /// Chooses a base from the text after an optional sign. "0x" or "0X" means 16, any other
        /// leading 0 means 8, and anything else, including empty text, means 10. Examples: "-0x1F"
        /// gives 16, "017" gives 8 and "42" gives 10.
        /// </summary>
        public static unsafe int GuessBase(sbyte* Source, int SourceLen)
        {
            // skip past sign
            if (SourceLen > 0 && (*Source == '+' || *Source == '-'))
            {
                Source++;
                SourceLen--;
            }
            if (SourceLen > 0 && *Source == '0')
            {
                if (SourceLen > 1 && toupper(*(Source + 1)) == 'X')
                    return ( 16 );
                return ( 8 );
            }
            else
                return ( 10 );
        }

        // --------------------------------

        // Long (integer 4 byte) Operations
        public static unsafe int DPopLong()
        {
            // Pops the top decimal entry as an int. 0 is returned when there is no stack or
            // nothing to pop, and callers cannot tell that case from a real zero.
            DECIMALSTACK* decstack = DECIMALSTACK.CURRENT();
            if (decstack != null)
            {                
                STACKEDDECIMAL* dec = decstack->pop();
                if (dec != null)
                    return dec->__int();
            }
            return (0);
        }
        /// <summary>
        /// Pushes val onto the current decimal stack; without a stack, or when push returns null,
        /// the value is dropped silently.
        /// </summary>
        public static unsafe void DPushLong(int val)
        {
            DECIMALSTACK* decstack = DECIMALSTACK.CURRENT();
            if (decstack != null)
            {
                STACKEDDECIMAL* dec = decstack->push();
                if (dec != null) dec->__Assign(val);
            }
        }

        /// <summary>
        /// Converts a time value with abs2time and packs its hour, minute, second and hundredths
        /// into the byte fields of a bttime laid over one int, which is returned.
        /// </summary>
        public static unsafe int storebttime(int t)
        {
            int ret = 0;
            bttime* b = (bttime*)(&ret);
            time tm;
            abs2time(t, &tm);
            b->hour = (sbyte)tm.ti_hour;
            b->min = (sbyte)tm.ti_min;
            b->sec = (sbyte)tm.ti_sec;
            b->hun = (sbyte)tm.ti_hund;
            return ret;
        }
        /// <summary>
        /// Reverses storebttime: the int's bytes are read through bttime and turned back into a
        /// time value by time2abs.
        /// </summary>
        public static unsafe int loadbttime(int b)
        {
            time tm;
            bttime* t = (bttime*)(&b);
            tm.ti_hour = (byte)t->hour;
            tm.ti_min = (byte)t->min;
            tm.ti_sec = (byte)t->sec;
            tm.ti_hund = (byte)t->hun;
            return time2abs(&tm);
        }

        /// <summary>
        /// Splits a date value with abs2date and packs month, day and year into the btdate fields
        /// that overlay the returned int.
        /// </summary>
        public static unsafe int storebtdate(int cdate)
        {                        
            int ret;
            btdate* b;
            date adate;
            abs2date(cdate, &adate);
            b = (btdate*)(&ret);            
            b->mo = adate.da_mon;
            b->dy = adate.da_day;
            b->yr = (ushort)adate.da_year;
            return ret;
        }
        /// <summary>
        /// Unpacks a btdate and rebuilds a date value with DATE. b points at the parameter copy, so
        /// the clamp below alters only local data. A year above MAX_YEAR is replaced by MAX_YEAR,
        /// month 12 and day PREV before conversion, and a -1 from DATE is returned as 0.
        /// </summary>
        public static unsafe int loadbtdate(int d)
        {
            int v;
            btdate* b = (btdate*)(&d);
            if (b->yr > MAX_YEAR)
            {
                b->yr = MAX_YEAR;
                b->mo = 12;
                b->dy = PREV;
            }
            v = DATE(b->mo, b->dy, b->yr);
            if (v != -1)
                return v;
            return 0;
        }

        // double Longs
        // ------------
        public static unsafe void DPushReal(double val)
        {
            // Pushes a double onto the current decimal stack, dropping it when there is no stack
            // or push returns null.
            DECIMALSTACK* decstack = DECIMALSTACK.CURRENT();
            if (decstack != null)
            {
                STACKEDDECIMAL* dec = decstack->push();
                if (dec != null)
                    dec->__Assign(val);
            }
        }
        // Decimal (BCD) Operations
        public static unsafe void ClearDec(void* decimal_, uint size, sbyte type, int way)
        {
            // Fills size bytes with 0 when way is 0 and with 0x99 otherwise, then adjusts one
            // nibble. For TYP_DECIMAL the first byte's high nibble is masked: way > 0 turns 0x99
            // into 0x09, and way < 0 keeps its top bit, giving 0x89. Other types OR the last byte
            // with 0x0d for way < 0 and with 0x0f otherwise. A fill of -1 thus ends in 0x9d, and a
            // fill of 0 ends in 0x0f.
            mem.@set(decimal_, (byte)((way != 0) ? 0x99 : 0), size);
            sbyte* qp = (sbyte*)decimal_;
            if (type == (sbyte)TypeKind.TYP_DECIMAL)
            {
                *qp = (sbyte)(*qp & (way > 0 ? 0x0f : 0x8f));
            }
            else
            {
                qp += size - 1;
                *qp = (sbyte)(*qp | (way < 0 ? 0x0d : 0x0f));
            }
        }
        /// <summary>
        /// Pops the top decimal and stores it as a BCD value of declen bytes with the given
        /// precision. Nothing is written when there is no stack or entry.
        /// </summary>
        public static unsafe void DPopDec(void* dest, byte declen, byte precision)
        {
            DECIMALSTACK* decstack = DECIMALSTACK.CURRENT();
            if (decstack != null)
            {                
                STACKEDDECIMAL* dec = decstack->pop();
                if (dec != null)
                    dec->storeDec((byte*)dest, declen, precision);
            }
                
        }
        /// <summary>
        /// Pushes a BCD value. A null pointer or zero length pushes a reset entry instead, so the
        /// stack depth still grows by one.
        /// </summary>
        public static unsafe void DPushDec(void* val, byte declen, byte precision)
        {
            DECIMALSTACK* decstack = DECIMALSTACK.CURRENT();
            if (decstack != null)
            {
                STACKEDDECIMAL* dec = decstack->push();
                if (dec != null)
                {
                    if (val == null || declen == 0)
                        dec->reset();
                    else
                        dec->loadDec((byte*)val, declen, precision);
                }
            }
        }
        /// <summary>
        /// Pops one decimal and returns 1 if it is nonzero and 0 if it is zero. The case with no
        /// stack or entry also returns 0.
        /// </summary>
        public static unsafe int DecCompareN()
        {
            DECIMALSTACK* decstack = DECIMALSTACK.CURRENT();
            if (decstack != null)
            {
                STACKEDDECIMAL* dec = decstack->pop();
                if (dec != null)
                {
                    if (dec->zero() != 0)
                        return 0;
                    return 1;
                }
            }
            return (0);
        }

        /// <summary>
        /// Moves the top decimal to the string stack as text through an 80-byte buffer. The pushed
        /// text is whatever DPopCString writes into those 80 bytes.
        /// </summary>
        public static unsafe void DStack2Stack()
        {
            sbyte* str = stackalloc sbyte[80];
            DPopCString(str, 80);            
            PushCString(str);            
        }
        /// <summary>
        /// Pops the top decimal as a double, returning 0.0 when nothing can be popped.
        /// </summary>
        public static unsafe double DPopReal()
        {
            DECIMALSTACK* decstack = DECIMALSTACK.CURRENT();
            if (decstack != null)
            {                
                STACKEDDECIMAL* dec = decstack->pop();
                if (dec != null)
                    return (dec->__double());
            }
            return 0.0;
        }

        /// <summary>
        /// Works like DPopDec but stores the value through storePDec.
        /// </summary>
        public static unsafe void DPopPdec(void* dest, byte declen, byte precision)
        {
            DECIMALSTACK* decstack = DECIMALSTACK.CURRENT();
            if (decstack != null)
            {
                STACKEDDECIMAL* dec = decstack->pop();
                if (dec != null)
                    dec->storePDec((byte*)dest, declen, precision);
            }
            
        }
        /// <summary>
        /// Works like DPushDec but loads through loadPDec; null or zero-length input likewise
        /// pushes a reset entry.
        /// </summary>
        public static unsafe void DPushPdec(void* val, byte declen, byte precision)
        {
            DECIMALSTACK* decstack = DECIMALSTACK.CURRENT();
            if (decstack != null)
            {
                STACKEDDECIMAL* dec = decstack->push();
                if (dec != null)
                {
                    if (val == null || declen == 0)
                        dec->reset();
                    else
                        dec->loadPDec((byte*)val, declen, precision);
                }
            }
        }
        /// <summary>
        /// Pops the top decimal as an unsigned value, returning 0 when nothing can be popped.
        /// </summary>
        public static unsafe uint DPopUlong()
        {
            DECIMALSTACK* decstack = DECIMALSTACK.CURRENT();
            if (decstack != null)
            {
                STACKEDDECIMAL* dec = decstack->pop();
                if (dec != null)
                    return (dec->__uint());
            }
            return 0;
        }
        /// <summary>
        /// Pushes an unsigned value, dropping it when there is no stack or push returns null.
        /// </summary>
        public static unsafe void DPushULong(uint val)
        {
            DECIMALSTACK* decstack = DECIMALSTACK.CURRENT();
            if (decstack != null)
            {
                STACKEDDECIMAL* dec = decstack->push();
                if (dec != null)
                    dec->__Assign(val);
            }
        }
        /// <summary>
        /// Re-encodes an IEEE double into an 8-byte layout with the exponent in the top byte. The
        /// 11-bit exponent from flt[3] is re-based by subtracting IeeeDoubleBias and adding
        /// BfloatBias, and results above 0xff are clamped to 0xff. The 52 mantissa bits are shifted
        /// left 3 across the four 16-bit words. They sit below the sign bit, which moves to bit 7
        /// of the second-highest byte, and the low 3 bits of dest[0] end up zero.
        /// </summary>
        public static unsafe void bstorefloat(void* @in, double d)
        {
            ushort* flt = (ushort*)&d;
            ushort* dest = (ushort*)@in;
            ushort tmp = (ushort)(((flt[3] >> 4) & 0x7ff) - IeeeDoubleBias + BfloatBias);

            // A zero top word is taken as zero, and the double's 8 bytes are copied unchanged.
            if (flt[3] == 0)
            {
                // Zero = 0
                // clear everything           
                *(double*)@in = d;
                return;
            }
            if (tmp > 0xff)
                tmp = 0xff;
            /* sign and exponent */
            dest[3] = (ushort)(tmp << 8 | ((flt[3] >> 8) & 0x80));
            /* first part of mantisa */
            dest[3] = (ushort)(dest[3] | ((flt[3] & 0x0f) << 3));
            /* second part of mantisa */
            dest[3] = (ushort)(dest[3] | (flt[2] >> 13));
            // Each lower word takes its source word shifted left 3, plus the top 3 bits of the
            // word below it.
            dest[2] = (ushort)(flt[2] << 3 | flt[1] >> 13);
            dest[1] = (ushort)(flt[1] << 3 | flt[0] >> 13);
            dest[0] = (ushort)(flt[0] << 3);
        }
        /// <summary>
        /// Four-byte form of bstorefloat. The same exponent, sign and first 23 mantissa bits go
        /// into two words. The rest of the mantissa, from the low 13 bits of flt[1] down, is
        /// dropped without rounding.
        /// </summary>
        public static unsafe void bstorefloat4(void* @in, double d)
        {
            ushort* flt = (ushort*)&d;
            ushort* dest = (ushort*)@in;
            ushort tmp = (ushort)(((flt[3] >> 4) & 0x7ff) - IeeeDoubleBias + BfloatBias);

            // A zero top word writes d, converted to float, into the first 4 bytes.
            if (flt[3] == 0)
            {
                // Zero = 0
                // clear everything
                *(float*)@in = (float)d;
                return;
            }
            if (tmp > 0xff)
                tmp = 0xff;
            /* sign and exponent */
            dest[1] = (ushort)(tmp << 8 | ((flt[3] >> 8) & 0x80));
            /* first part of mantisa */
            dest[1] = (ushort)(dest[1] | ((flt[3] & 0x0f) << 3));
            /* second part of mantisa */
            dest[1] = (ushort)(dest[1] | (flt[2] >> 13));
            dest[0] = (ushort)(flt[2] << 3 | flt[1] >> 13);
        }

        /// <summary>
        /// Builds a length-prefixed string, with byte 0 holding the count and the data following
        /// it. dlen includes the prefix byte, so at most dlen - 1 bytes are copied, and a zero dlen
        /// writes nothing. Example: dlen 5 with a 6-byte source copies 4 bytes and sets the prefix
        /// to 4.
        /// </summary>
        public static unsafe void storepstr(sbyte* dst, uint dlen, void* src, uint slen)
        {
            if (dlen == 0)
                return;

            --dlen;
            if (src != null)
            {
                if (slen > dlen)
                    slen = dlen;
                if (slen != 0)
                    mem.move((byte*)(dst + 1), (byte*)src, slen);
            }
            else if (slen != 0)
            {
                // With no source but a nonzero slen, the whole data area is filled, with 0 when
                // slen read as signed is negative and with 255 otherwise. The prefix then records
                // all dlen - 1 bytes. With no source and slen 0, the prefix is 0.
                mem.@set((dst + 1), (int)slen < 0 ? (byte)0 : (byte)255, dlen);
                slen = dlen;
            }
            *dst = (sbyte)(slen);
        }

        /// <summary>
        /// Pops the top decimal and formats it into str using the picture pic. A null or
        /// zero-length destination returns before popping, leaving the decimal stack unchanged.
        /// With no stack, the destination becomes an empty string.
        /// </summary>
        public static unsafe void DPopPict(sbyte* str, uint len, sbyte* pic)
        {
            if (str == null || len == 0)
                return;            
            DECIMALSTACK* decstack = DECIMALSTACK.CURRENT();
            if (decstack != null)
            {
                STACKEDDECIMAL* dec = decstack->pop();
                if (dec != null)
                    dec->store(str, len, pic);
            }
            else
                *str = 0;
            return;
        }
        public static unsafe void duplicate(void* x, uint len, uint count)
        {
        }
        /// <summary>
        /// Replaces bs with a BSTR taken from the top of the string stack. The old value is
        /// released first through ClearBString, so bs stays null when the stack is missing or
        /// empty. The popped entry goes through bstring and clone before its bstr pointer is taken.
        /// </summary>
        public static unsafe void Stack2BString(ref ushort* bs)
        {
            ClearBString(ref bs);
            STRINGSTACK* strstack = STRINGSTACK.CURRENT();
            if (strstack != null)
            {
                STACKEDSTRING* str = strstack->pop();
                if ( str != null)
                {
                    str->bstring();
                    str->clone();
                    bs = str->bstr;
                }
            }
        }
        /// <summary>
        /// Releases the Ufo through its own delete method.
        /// </summary>
        public static unsafe void FreeUfo(Ufo* u)
        {
            u->delete();
        }
        public static unsafe sbyte* IsfGetMsg(uint n)    
        {
            // Maps an error number to fixed English text. Any number without a case, such as 0 or
            // 1, leaves ret null, so callers must handle a null result. Some numbers in the 300
            // range repeat the text of the number 300 lower, for example 2 and 302 both give "File
            // Not Found".
            sbyte* ret = null;
            switch (n)
            {
                // 2
                case 2: ret = C("File Not Found"); break;
                // 3
                case 3: ret = C("Path Not Found"); break;
                // 4
                case 4: ret = C("Too Many Open Files"); break;
                // 5
                case 5: ret = C("Access Denied"); break;
                //7
                case 7: ret = C("Memory Corrupted"); break;
                // 8
                case 8: ret = C("Insufficient Memory"); break;
                // 15
                case 15: ret = C("Bad drive"); break;
                // 30
                case 30: ret = C("Entry Not Found"); break;
                // 32
                case 32: ret = C("File Is Already Locked"); break;
                // 33
                case 33: ret = C("Record Not Available"); break;
                // 35
                case 35: ret = C("Record Not Found"); break;
                // 36
                case 36: ret = C("Invalid Data File"); break;
                // 37
                case 37: ret = C("File Not Open"); break;
                // 38
                case 38: ret = C("Invalid Key File"); break;
                // 40
                case 40: ret = C("Creates Duplicate Key"); break;
                // 43
                case 43: ret = C("Record Is Already Held"); break;
                // 45
                case 45: ret = C("Invalid Filename"); break;
                // 46
                case 46: ret = C("Key File Must Be Rebuilt"); break;
                // 47
                case 47: ret = C("Invalid Record Declaration"); break;
                // 48
                case 48: ret = C("Unable To Log Transaction"); break;
                // 52
                case 52: ret = C("File Already Open"); break;
                // 53
                case 53: ret = C("Invalid Clarion File"); break;
                // 54
                case 54: ret = C("No Create Attribute"); break;
                // 55
                case 55: ret = C("File Must Be Shared"); break;
                // 56
                case 56: ret = C("LOGOUT Already Active"); break;
                // 57
                case 57: ret = C("Invalid Memo File"); break;
                // 63
                case 63: ret = C("Exclusive Access Required"); break;
                // 64
                case 64: ret = C("Sharing Violation"); break;
                // 65
                case 65: ret = C("Unable To ROLLBACK Transaction"); break;
                // 73
                case 73: ret = C("Memo File Missing"); break;
                // 75
                case 75: ret = C("Invalid Field Type Descriptor"); break;
                // 76
                case 76: ret = C("Invalid Index String"); break;
                // 77
                case 77: ret = C("Unable To Access Index"); break;
                // 78
                case 78: ret = C("Invalid Number Of Parameters"); break;
                // 79
                case 79: ret = C("Unsupported Data Type In File"); break;
                // 80
                case 80: ret = C("Unsupported File Driver Function"); break;
                // 81
                case 81: ret = C("Unknown Error Posted"); break;
                // 88
                case 88: ret = C("Invalid Key Length"); break;
                // 89
                case 89: ret = C("Record Changed By Another Station"); break;
                // 90
                case 90: ret = C("File System Error"); break;
                // 91
                case 91: ret = C("LOGOUT Not Active"); break;
                // 92
                case 92: ret = C("BUILD In Progress"); break;
                // 93
                case 93: ret = C("BUILD Cancelled"); break;
                // 94
                case 94: ret = C("Record Limit Exceeded"); break;
                // 95
                case 95: ret = C("Server Not Found"); break;
                // 96
                case 96: ret = C("Remote Object Not Found"); break;
                // 97
                case 97: ret = C("Stream Error"); break;
                // 100
                case 100: ret = C("Trigger Error"); break;
                // 301
                case 301: ret = C("Invalid Function"); break;
                // 302
                case 302: ret = C("File Not Found"); break;
                // 303
                case 303: ret = C("Path Not Found"); break;
                // 304
                case 304: ret = C("Too Many Open Files"); break;
                // 305
                case 305: ret = C("Access Denied"); break;
                // 306
                case 306: ret = C("Invalid Handle"); break;
                // 307
                case 307: ret = C("Memory Corrupted"); break;
                // 308
                case 308: ret = C("Insufficient Memory"); break;
                // 309
                case 309: ret = C("Invalid Memory Block"); break;
                // 310
                case 310: ret = C("Invalid Environment"); break;
                // 311
                case 311: ret = C("Invalid Format"); break;
                // 312
                case 312: ret = C("Invalid Access"); break;
                // 313
                case 313: ret = C("Invalid Data"); break;
                // 315
                case 315: ret = C("Invalid Drive"); break;
                // 316
                case 316: ret = C("Invalid Operation For Current Directory"); break;
                // 317
                case 317: ret = C("Not Same Device"); break;
                // 318
                case 318: ret = C("No More Files"); break;
                // 319
                case 319: ret = C("Write Protect"); break;
                // 320
                case 320: ret = C("Invalid Unit"); break;
                // 321
                case 321: ret = C("Device Not Ready"); break;
                // 322
                case 322: ret = C("Invalid Command"); break;
                // 323
                case 323: ret = C("Media Checksum Failed"); break;
                // 324
                case 324: ret = C("Invalid Length"); break;
                // 325
                case 325: ret = C("Seek Location Inaccessible"); break;
                // 326
                case 326: ret = C("Not DOS Disk"); break;
                // 327
                case 327: ret = C("Sector Not Found"); break;
                // 328
                case 328: ret = C("Out Of Paper"); break;
                // 329
                case 329: ret = C("Write Fault"); break;
                // 330
                case 330: ret = C("Read Fault"); break;
                // 331
                case 331: ret = C("General Failure"); break;
                // 332
                case 332: ret = C("Sharing Violation"); break;
                // 333
                case 333: ret = C("Lock Violation"); break;
                // 334
                case 334: ret = C("Wrong Disk"); break;
                // 335
                case 335: ret = C("FCB Unavailable"); break;
                // 336
                case 336: ret = C("Sharing Buffer Exceeded"); break;
                // 337
                case 337: ret = C("Code Page Mismatched"); break;
                // 338
                case 338: ret = C("Handle EOF"); break;
                // 339
                case 339: ret = C("Handle Disk Full"); break;
                // 350
                case 350: ret = C("Not Supported "); break;
                // 351
                case 351: ret = C("REM Not List"); break;
                // 352
                case 352: ret = C("Duplicate Name Encountered"); break;
                // 353
                case 353: ret = C("Invalid Network Path"); break;
                //  354
                case 354: ret = C("Network Busy"); break;
                //355
                case 355: ret = C("Device Does Not Exist"); break;
                // 356

                case 356: ret = C("Too Many Commands"); break;
                // 357
                case 357: ret = C("Adapter/Hardware Failure"); break;
                // 358
                case 358: ret = C("Invalid Network Response"); break;
                // 359
                case 359: ret = C("Unexpected Network Error"); break;
                // 360
                case 360: ret = C("Invalid REM Adapter"); break;
                // 361
                case 361: ret = C("Print Queue Full"); break;
                // 362
                case 362: ret = C("No Spool Space"); break;
                //  363
                case 363: ret = C("Print Cancelled"); break;
                // 364
                case 364: ret = C("Network Name Deleted"); break;
                // 365
                case 365: ret = C("Network Access Denied"); break;
                // 366
                case 366: ret = C("Invalid Device Type"); break;
                // 367
                case 367: ret = C("Invalid Network Name"); break;
                // 368
                case 368: ret = C("Too Many Names"); break;
                // 369
                case 369: ret = C("Too Many Sessions"); break;
                // 370
                case 370: ret = C("Sharing Paused"); break;
                // 371
                case 371: ret = C("Request Not Accepted"); break;
                // 372
                case 372: ret = C("Network Redirection Paused"); break;
                // 380
                case 380: ret = C("File Already Exists"); break;
                // 381
                case 381: ret = C("Duplicate FCB"); break;
                // 382
                case 382: ret = C("Cannot Make"); break;
                // 383
                case 383: ret = C("Fail Critical Error"); break;
                // 384
                case 384: ret = C("Out Of Structures"); break;
                // 385
                case 385: ret = C("Already Assigned"); break;
                //386
                case 386: ret = C("Invalid Password"); break;
                // 387
                case 387: ret = C("Invalid Parameter"); break;
                // 388
                case 388: ret = C("Network Write Fault"); break;
                // 390
                case 390: ret = C("System Component Not Loaded"); break;
                // 391
                case 391: ret = C("Unknown Error"); break;
                // 401
                case 401: ret = C("Stack overflow"); break;
                // 402
                case 402: ret = C("Null pointer de-reference"); break;
                // 403
                case 403: ret = C("Termination caused by signal.  (User break or Floating point)"); break;
                // 404
                case 404: ret = C("Arithmetic Overflow"); break;
                // 405
                case 405: ret = C("Variable out of range"); break;
                // 406
                case 406: ret = C("No return value from function"); break;
                // 407
                case 407: ret = C("No matching Case Label"); break;
                // 408
                case 408: ret = C("Long Integer Divide By Zero"); break;
                // 409
                case 409: ret = C("Index out of range"); break;
                // 410
                case 410: ret = C("Pure Virtual Function Called"); break;
                // 411
                case 411: ret = C("Recursive call into initialization of static data"); break;
                // 412
                case 412: ret = C("Context fault on initialization of static data"); break;
                // 1010
                case 1010: ret = C("Illegal Expression"); break;
                // 1011
                case 1011: ret = C("Variable Not Found"); break;
                // 1012
                case 1012: ret = C("Mismatched POPBIND"); break;                
            }
            // ret is still null here when no case matched.
            return (ret);
        }

        /// <summary>
        /// Returns the result of THROW() cast to a UTF-16 pointer; this method allocates nothing
        /// itself.
        /// </summary>
        public static unsafe ushort* SysAllocString(ushort* s)
        {
            return (ushort*)THROW();
        }
    }
}
