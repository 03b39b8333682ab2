/*
 * Holds a signed decimal number as one digit per byte in a 64-entry array, where index 32 is the
 * units digit, higher indices are higher powers of ten and lower indices are fractions. hi and lo
 * mark the most and least significant digits, vsign is -1, 0 or 1, and scale holds the power of
 * ten when the value is a lone digit 1. Values come in through the __Assign and load overloads
 * (integers, doubles, text and packed DECIMAL bytes) and leave through store, storeDec, storePDec,
 * dump and the integer and double conversions. Addition and subtraction first align both operands'
 * digit windows with match. canonize trims zero digits from both ends and recomputes scale, and
 * many readers run it first. The static part converts between doubles and text, using power-of-ten
 * tables built in the static constructor and a shared buffer that fcvt and ecvt return.
 */
using System;

namespace Clarion.Driver {
    public partial class STACKEDDECIMAL_ : __Cla_Class {
        /// <summary>
        /// Highest usable index into the digit array. The constructor allocates MAX_DIGIT + 1 = 64
        /// bytes, and shift, round and __Assign(double) refuse to place a digit above this index.
        /// </summary>
        public const int MAX_DIGIT = 63;
        /// <summary>
        /// Index of the units digit: value[UNIT + k] holds the digit for 10^k and value[UNIT - k]
        /// the digit for 10^-k. For example, 12.5 is value[33] = 1, value[32] = 2 and value[31] =
        /// 5, with hi = 33 and lo = 31.
        /// </summary>
        private const int UNIT = 32;
        /// <summary>
        /// Sign nibbles for the DECIMAL layout, which storeDec ORs into the first byte beside the
        /// leading digit. unpackDec reads any nonzero upper nibble of that byte as negative.
        /// </summary>
        private const byte DECIMAL_PLUS = 0;
        private const byte DECIMAL_MINUS = 240;
        /// <summary>
        /// Sign nibbles for the PDECIMAL layout. storePDec puts one in the low nibble of the last
        /// byte, and the plus form is written there before any early return.
        /// </summary>
        private const byte PDECIMAL_PLUS = 15;
        private const byte PDECIMAL_MINUS = 13;
        /// <summary>
        /// After the struct's __XOR raises this value to a positive power, __XOR(int) compares
        /// scale with this value and returns zero for a negative power when they match.
        /// </summary>
        public const sbyte OVERFLOW = 127;
        /// <summary>
        /// Stored into the sbyte scale through an unchecked cast, so the field actually holds -128,
        /// and comparisons must use the same cast, as shift and DIV do. Any other scale is the
        /// exponent k of a value that is exactly 10^k.
        /// </summary>
        public const byte NOSCALE = 128;
        public const byte DIRTY = 129;
        private const int BeforePointIdx = 0;
        private const int AfterPointIdx = 1;
        private const int MinFFmtExp = -4;
        private const int MaxMantDigits = 18;
        private const int MaxExpChars = 7;
        private const int Need_An_Exponent = 1;
        /// <summary>
        /// Row count of ExponentList. _Reduce_Number starts its downward scan from this row for
        /// magnitudes of 10^32 or more.
        /// </summary>
        private const int NumExpPowers = 13;
        private const int FirstGuess = 5;
        /// <summary>
        /// _GetPowerOf10 and _MultPowerOf10 take the low three bits of an exponent from the
        /// eight-row IndexedExponent table. They take each remaining bit from ExponentList,
        /// starting at row 3 (10^8).
        /// </summary>
        private const int IndexShift = 3;
        private const int IndexSize = 8;
        private const uint _SIZET_MAX = 4294967295u;
        private const int _SSIZET_MAX = 2147483647;
        /// <summary>
        /// Parse flags tested by _ConvertMantissa and _StrToReal. They reject input that lacks an
        /// integer digit, a fraction digit or a point, fail on a bare exponent letter, accept a
        /// lowercase e, and report underflow as an error.
        /// </summary>
        private const int SRFlag_NeedDigitPrePoint = 1;
        private const int SRFlag_NeedDigitPostPoint = 2;
        private const int SRFlag_NeedDecPoint = 4;
        private const int SRFlag_ErrorIfInvalid = 8;
        private const int SRFlag_Lowercase_E_OK = 16;
        private const int SRFlag_FailOnUnderflow = 32;
        /// <summary>
        /// Output flags handed to the converter. _RealToStr itself tests only LeftJustify and
        /// PadWithZeros, when it widens text to the field width.
        /// </summary>
        private const int RSFlag_UpperCaseE = 1;
        private const int RSFlag_AlwaysSignReal = 2;
        private const int RSFlag_AlwaysAddPoint = 4;
        private const int RSFlag_LeaveSignSpace = 8;
        private const int RSFlag_StripTrailZero = 16;
        private const int RSFlag_LeftJustify = 32;
        private const int RSFlag_PadWithZeros = 64;
        private const int MaxMantissaChars = 18;
        /// <summary>
        /// _BuildMantissaStr emits nine digits per pass by scaling the remaining fraction by 1e9.
        /// </summary>
        private const int MantCharsPerLoop = 9;
        private const double MantLoopFactor = 1e+09;
        /// <summary>
        /// Edge checks in _StrToReal. A result whose leading digit sits at 10^308 overflows when
        /// Mantissa × 10^Exponent exceeds 1.7. One whose leading digit sits at 10^-330 becomes zero
        /// when that product is below 2.33.
        /// </summary>
        private const double MaxRealMant = 1.7;
        private const double MinRealMant = 2.33;
        private const double MaxRealValue = 1.7e+308;
        private const int MaxValidExp = 308;
        private const int MinValidExp = -330;
        /// <summary>
        /// _ConvertMantissa folds at most this many significant digits into its mantissa. Later
        /// digits are still counted but are not added.
        /// </summary>
        private const int MaxSensibleDigits = 20;
        /// <summary>
        /// _StrToInt bit that lets a leading 0x or 0X come before base-16 digits.
        /// </summary>
        private const int Skip_0x_Prefix = 1;
        private const int ConvertBufferLen = 255;
        /// <summary>
        /// _StrToVal gives this value to characters that are neither digits nor letters. It is high
        /// enough that the ch &gt;= Base test stops the scan for every base up to 99.
        /// </summary>
        private const int Invalid_Digit = 99;

        /// <summary>
        /// Powers 10^0 through 10^16, used by __double to scale the accumulated digits. Larger
        /// distances take one extra 1e16 step first.
        /// </summary>
        private static double[] Pow10;
        /// <summary>
        /// Indexed by the leading digit of a multi-digit divisor. When the entry is nonzero, DIV
        /// multiplies both operands by it before DIVN.
        /// </summary>
        private static byte[] factor;
        /// <summary>
        /// Text for each RealNumberType. _SetSpecialStr indexes it by the enum value, so the order
        /// must follow the enum.
        /// </summary>
        private static unsafe sbyte*[] TypeNames;
        /// <summary>
        /// Row i holds 10^(2^i) and its reciprocal, for rows 0 to 8. Rows 9 to 12 hold MaxRealValue
        /// and 0 instead.
        /// </summary>
        private static double[][] ExponentList;
        /// <summary>
        /// Row k holds 10^k and 10^-k for k from 0 to 7, which covers the low three bits of an
        /// exponent.
        /// </summary>
        private static double[][] IndexedExponent;
        /// <summary>
        /// A single static buffer that fcvt and ecvt both return. Each call overwrites the previous
        /// result, so callers must use or copy it before the next conversion.
        /// </summary>
        private static unsafe sbyte* ConvertBuffer;

        /// <summary>
        /// Binds the wrapper to an existing struct through _Enter and gives it a fresh 64-byte
        /// digit array. The array is released only by delete.
        /// </summary>
        public unsafe STACKEDDECIMAL_(STACKEDDECIMAL* s) {
            _Enter((ulong)s);
            (*@_).value = (byte*)mem.alloc(MAX_DIGIT + 1);
        }
        /// <summary>
        /// Frees the digit array that the constructor allocated, then runs the base cleanup.
        /// </summary>
        public override unsafe void delete() {
            mem.free((*@_).value);
            base.delete();
        }
        /// <summary>
        /// Every instance method reads and writes the sign, the window and the digits in place
        /// through this pointer.
        /// </summary>
        public unsafe STACKEDDECIMAL* @_ {
            get {
                return (STACKEDDECIMAL*)an;
            }
        }

        /// <summary>
        /// Zero in canonical form: sign 0, a single 0 digit at UNIT, and no scale. Conversions and
        /// arithmetic fall back to it on empty input, overflow, underflow and division by zero.
        /// </summary>
        public unsafe void reset() {
            (*@_).vsign = 0;
            (*@_).lo = UNIT;
            (*@_).hi = UNIT;
            (*@_).scale = unchecked((sbyte)NOSCALE);
            (*@_).value[(*@_).lo] = 0;
        }

        /// <summary>
        /// Reports the smallest DECIMAL(digits, precision) that holds this value. digits is a byte
        /// count, so the digit total is made odd. Example: hi = 33 and lo = 30 give 2 integer
        /// digits and 2 fraction digits; 4 | 1 = 5, so digits = 3 and precision = 2.
        /// </summary>
        public unsafe void info(ref byte digits, ref byte precision) {
            // A hi below UNIT means the value is under 1, so it has no integer digits. hi = 33
            // gives 33 - 31 = 2.
            byte int_digits = (byte)((*@_).hi < UNIT ? 0 : (*@_).hi - (UNIT - 1));
            // A lo at or above UNIT means the value has no fraction digits. lo = 30 gives 32 - 30
            // = 2.
            byte dec_digits = (byte)((*@_).lo >= UNIT ? 0 : UNIT - (*@_).lo);
            byte digit_count = (byte)(int_digits + dec_digits);
            // A DECIMAL holds at most 31 digits, and the excess comes out of the fraction first.
            // For example, 25 integer digits and 10 fraction digits give an excess of 4 and a
            // precision of 6.
            if (digit_count > UNIT - 1) {
                byte excess = (byte)(digit_count - (UNIT - 1));
                if (dec_digits < excess) {
                    dec_digits = 0;
                }
                else {
                    dec_digits = (byte)(dec_digits - excess);
                }
                digit_count = UNIT - 1;
            }
            else {
                // A DECIMAL of n bytes holds 2n - 1 digits, so an even digit total is raised by
                // one.
                digit_count = (byte)(digit_count | 1);
            }
            // Byte count from digit count: 31 digits need 16 bytes and 5 digits need 3.
            digits = (byte)((digit_count + 1) / 2);
            precision = dec_digits;
        }

        /// <summary>
        /// Flipping the sign leaves zero unchanged, because -0 is 0.
        /// </summary>
        public unsafe void negate() {
            (*@_).vsign = (sbyte)(-(*@_).vsign);
        }

        /// <summary>
        /// Makes a negative sign positive; a zero sign stays 0.
        /// </summary>
        public unsafe void abs() {
            if ((*@_).vsign != 0) {
                (*@_).vsign = 1;
            }
        }

        /// <summary>
        /// Returns the stored sign without running canonize. A zero loaded from packed bytes or
        /// parsed from "0.0" can therefore still report 1 or -1.
        /// </summary>
        public unsafe int sign() {
            return (*@_).vsign;
        }

        /// <summary>
        /// Returns 1 for zero and 0 otherwise, judged by the sign alone, so the same caveat as
        /// sign() applies.
        /// </summary>
        public unsafe int zero() {
            if ((*@_).vsign != 0) {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Formats through store into a 67-byte stack buffer, which has room for 64 digits, a
        /// minus, a point and the terminator, then pushes the text. If the text does not fit, store
        /// leaves an empty string.
        /// </summary>
        public unsafe void @string() {
            sbyte* buff = stackalloc sbyte[67];
            store(buff, 67u);
            Cla.PushCString(buff);
        }

        /// <summary>
        /// Writes the value as a DECIMAL of len bytes with prec fraction digits: a sign nibble,
        /// then 2 * len - 1 digits packed two per byte, with the more significant digit in the high
        /// nibble. The value is rounded in place first, and digits that do not fit at the top are
        /// dropped. Example: 12.5 with len 3 and prec 2 gives the bytes 00 12 50, read as +012.50.
        /// </summary>
        public unsafe void storeDec(byte* dest, byte len, byte prec) {
            if (len == 0) {
                return;
            }
            // The field is cleared first, so every early return leaves a positive zero.
            mem.@set(dest, 0, len);
            byte remaining = (byte)(2 * len - 1);
            // When more fraction digits are asked for than the field holds, the field stays zero.
            if (prec > remaining) {
                return;
            }
            // Only 32 fraction positions exist, the lowest being index 0.
            if (prec > UNIT) {
                prec = UNIT;
            }
            //  Now it indicates the number of digits to the right of the digit before the decimal point.
            prec = (byte)(UNIT - prec);
            // round keeps the digits from index prec upward and rounds half up on the digit below.
            // With prec 2, that index is 30.
            round(prec);
            byte startover = (*@_).lo;
            byte pad;
            // src_window counts the zero nibbles between the lowest kept index and the lowest
            // nonzero digit. They end up as the already cleared nibbles at the end of the field.
            byte src_window = (byte)(startover - prec);
            // When those trailing zeros take every digit slot, all significant digits lie above
            // the field, and it stays zero.
            if (remaining <= src_window) {
                return;
            }
            remaining -= src_window;
            //  So the caller does not have to track 'end of string','len' may be greater than
            //  the number of significant digits.
            byte src_digits = (*@_).hi;
            // Digits in the window from hi down to lo. The loop below removes leading zeros from
            // this count, and a window of only zeros leaves the field zero.
            byte src_digits_remaining = (byte)(src_digits - startover + 1);
            byte* src_ptr = &(*@_).value[src_digits] + 1;
            //  Skip leading zeroes
            while (*(--src_ptr) == 0) {
                if (--src_digits_remaining == 0) {
                    return;
                }
            }
            // 240 puts F in the high nibble of the first byte for negative values.
            byte sign_nibble = (*@_).vsign < 0 ? DECIMAL_MINUS : DECIMAL_PLUS;
            byte* src_later = src_ptr + 1;
            //  truncation required?
            int fill = remaining - src_digits_remaining;
            if (fill < 0) {
                src_later += fill;
                src_digits_remaining = remaining;
                pad = 0;
            }
            else {
                pad = (byte)fill;
            }
            // With no padding, the first digit shares the sign byte's low nibble. Otherwise that
            // nibble is one of the padding zeros.
            if (pad == 0) {
                src_digits_remaining--;
                sign_nibble = (byte)(sign_nibble | *(--src_later));
            }
            else {
                pad--;
            }
            *dest = sign_nibble;
            // Whole bytes of leading padding are skipped, relying on the cleared field.
            dest += pad >> 1;
            //  The odd digit if exist
            if ((pad & 1) != 0) {
                *(++dest) = *(--src_later);
                src_digits_remaining--;
            }
            // An odd digit left after the pairs goes into the high nibble of the next byte. Its
            // low nibble is then a trailing zero, because the nibble counts only add up when
            // src_window is at least one.
            byte final_nibble = (byte)(src_digits_remaining & 1);
            src_digits_remaining >>= 1;
            // On a little-endian machine, each pass reads two adjacent digits as a ushort with the
            // less significant digit in the low byte. combine puts the higher digit in the high
            // nibble, and src_later drops by two.
            for (; src_digits_remaining != 0; src_digits_remaining--) {
                src_later--;
                *(++dest) = combine(*(ushort*)(--src_later));
            }
            if (final_nibble != 0) {
                *(++dest) = combine(0, *(--src_later));
            }
        }
        /// <summary>
        /// Merges the low byte of a two-digit pair with sixteen times its high byte.
        /// </summary>
        private byte combine(ushort s) {
            return (byte)((s & 255) + ((s & 65280) >> 8) * 16);
        }
        /// <summary>
        /// Packs two digits into one byte as upper_nibble * 16 + lower_nibble, so combine(0, 5)
        /// gives 0x50.
        /// </summary>
        private byte combine(byte lower_nibble, byte upper_nibble) {
            return (byte)(lower_nibble + upper_nibble * 16);
        }
        /// <summary>
        /// Writes a PDECIMAL of len bytes: 2 * len - 1 digits followed by a sign nibble in the low
        /// half of the last byte (15 for positive, 13 for negative), filled from the last byte
        /// backwards. It rounds in place like storeDec and drops digits that do not fit at the top.
        /// Example: 12.5 with len 3 and prec 2 gives 01 25 0F.
        /// </summary>
        public unsafe void storePDec(byte* dest, byte len, byte prec) {
            if (len == 0) {
                return;
            }
            // All but the last byte are cleared, and the last byte holds just the plus sign, so
            // every early return leaves +0.
            byte remaining = (byte)(len - 1);
            mem.@set(dest, 0, remaining);
            dest[remaining] = PDECIMAL_PLUS;
            remaining = (byte)(2 * remaining + 1);
            if (prec > remaining) {
                return;
            }
            if (prec > UNIT) {
                prec = UNIT;
            }
            //  Now it indicates the number of digits to the right of the digit before the decimal point.
            prec = (byte)(UNIT - prec);
            round(prec);
            byte startover = (*@_).lo;
            // Trailing zero nibbles between the lowest kept index and lo. Because writing runs
            // from the end, they are placed first.
            byte src_window = (byte)(startover - prec);
            if (remaining <= src_window) {
                return;
            }
            remaining -= src_window;
            //  So the caller does not have to track 'end of string','len' may be greater than
            //  the number of significant digits.
            byte src_digits_remaining = (byte)((*@_).hi - startover + 1);
            byte* src_ptr = &(*@_).value[(*@_).hi] + 1;
            //  Skip leading zeroes
            while (*(--src_ptr) == 0) {
                if (--src_digits_remaining == 0) {
                    return;
                }
            }
            // Writing proceeds backwards from one past the last byte.
            dest += len; //  Last byte +1
            byte sign = (*@_).vsign < 0 ? PDECIMAL_MINUS : PDECIMAL_PLUS;
            //  truncation required?
            if (remaining < src_digits_remaining) {
                src_digits_remaining = remaining;
            }
            // src_later walks upward from lo and starts one below it, because every read
            // pre-increments.
            byte* src_later = &(*@_).value[startover] - 1;
            //  One digit for sign nibble
            byte nibble = 0;
            // With no trailing zeros, the least significant digit shares the sign byte's high
            // nibble. Otherwise that nibble is one of the zeros.
            if (src_window == 0) {
                src_digits_remaining--;
                nibble = *(++src_later);
            }
            else {
                src_window--;
            }
            *(--dest) = combine(sign, nibble);
            // Whole bytes of trailing zeros are skipped, since they are already cleared.
            dest -= src_window >> 1;
            //  Odd digit
            if ((src_window & 1) != 0) {
                *(--dest) = combine(0, *(++src_later));
                src_digits_remaining--;
            }
            // Pairs are read upward as little-endian ushorts, placing value[k] in the low nibble
            // and value[k + 1] in the high nibble. A last odd digit goes alone into a low nibble,
            // and its high nibble is a leading zero.
            byte final_nibble = (byte)(src_digits_remaining & 1);
            src_digits_remaining >>= 1;
            for (; src_digits_remaining != 0; src_digits_remaining--) {
                *(--dest) = combine(*(ushort*)(++src_later));
                src_later++;
            }
            if (final_nibble != 0) {
                *(--dest) = *(++src_later);
            }
        }
        /// <summary>
        /// Reads a DECIMAL of declen bytes with prec fraction digits. The integer digit count is 2
        /// * declen - 1 - prec (at least 0), and the lowest index is UNIT - prec (at least 0).
        /// Example: declen 3 and prec 2 give hi = 34 and lo = 30, so the bytes 00 12 50 load as
        /// 12.5 with a leading zero kept at index 34.
        /// </summary>
        public unsafe void loadDec(byte* val, byte declen, byte prec) {
            int bound = 2 * declen - 1 - prec;
            if (bound < 0) {
                bound = 0;
            }
            byte start = (byte)bound;
            bound = UNIT - prec;
            if (bound < 0) {
                bound = 0;
            }
            byte end = (byte)bound;
            // More than 32 integer digits cannot be stored, so the value becomes zero.
            if (start <= UNIT) {
                start += UNIT - 1;
                (*@_).hi = start;
                (*@_).lo = end;
                // The window is filled from hi downward, and no canonize follows. Leading zeros
                // stay, and an all-zero field keeps a nonzero sign until a later canonize.
                sbyte sign = unpackDec(&(*@_).value[start] + 1, val, (byte)(start - end + 1));
                if (sign != 0) {
                    (*@_).vsign = sign;
                    (*@_).scale = unchecked((sbyte)NOSCALE);
                    return;
                }
            }
            reset();
        }
        /// <summary>
        /// Expands len packed digits into one byte each, writing downward from just below dest. The
        /// first source byte carries the sign in its high nibble and the leading digit in its low
        /// nibble; each later byte carries two digits, high nibble first. Returns 1 when the sign
        /// nibble is 0 and -1 for any other value.
        /// </summary>
        private unsafe sbyte unpackDec(byte* dest, byte* src, byte len) {
            byte count = len;
            byte first = *src;
            dest--;
            *dest = (byte)(first & 15);
            src++;
            // With len odd, len >> 1 is the number of two-digit bytes after the first, so 5 digits
            // give 2.
            count >>= 1;
            if (count != 0) {
                //  number of bytes remaining
                byte bytes = count;
                //  number of groups of two bytes remaining
                count >>= 1;
                // Each pass handles two bytes, or four digits. The upper_pair's high nibble lands
                // highest at dest[3], and the lower_pair's low nibble lands lowest at dest[0].
                if (count != 0) {
                    do {
                        byte upper_pair = *src;
                        src++;
                        byte lower_pair = *src;
                        src++;
                        dest -= 4;
                        dest[0] = (byte)(lower_pair % 16);
                        dest[1] = (byte)(lower_pair / 16);
                        dest[2] = (byte)(upper_pair % 16);
                        dest[3] = (byte)(upper_pair / 16);
                        count--;
                    } while (count != 0);
                }
                // A leftover byte writes its high nibble and then its low nibble, continuing
                // downward.
                if ((bytes & 1) != 0) {
                    //  An odd byte exists
                    byte pair = *src;
                    dest--;
                    *dest = (byte)(pair / 16);
                    dest--;
                    *dest = (byte)(pair % 16);
                }
            }
            if ((first & 240) == 0) {
                return 1;
            }
            return -1;
        }
        public unsafe void loadPDec(byte* val, byte declen, byte prec) {
            __Cla_Class.THROW();
        }
        /// <summary>
        /// Writes plain decimal text with a terminator: an optional '-', the integer part, then a
        /// point and fraction digits when lo is below UNIT. The integer part is a lone 0 below 1
        /// and is padded with zeros when lo is above UNIT. Writes an empty string when the text and
        /// terminator need more than l bytes. Example: 0.05 becomes "0.05", which needs l of at
        /// least 5.
        /// </summary>
        public unsafe void store(sbyte* s, uint l) {
            if (s == null || l == 0) {
                return;
            }
            canonize();
            // dlen is the number of integer characters, at least one for the lone 0.
            byte dlen = (byte)((*@_).hi < UNIT ? 1 : (*@_).hi - UNIT + 1);
            // predot is the number of fraction digits, UNIT - lo.
            byte predot = (byte)((*@_).lo < UNIT ? UNIT - (*@_).lo : 0);
            uint total = (uint)dlen + predot;
            if ((*@_).vsign < 0) {
                total++;
            }
            if ((*@_).lo < UNIT) {
                total++;
            }
            // Equal counts also fail, because the terminator needs one more byte.
            if (total >= l) {
                *s = 0;
                return;
            }
            if ((*@_).vsign < 0) {
                *s = 45; //  '-'
                s++;
            }
            byte i;
            if ((*@_).hi < UNIT) {
                *s = 48; //  '0'
                s++;
            }
            else {
                // Integer digits are copied down to lo or UNIT, whichever is higher. The next loop
                // writes zeros for the positions between, so 1200 (hi 35, lo 34) prints 12 and
                // then 00.
                byte first = (*@_).lo < UNIT ? (byte)UNIT : (*@_).lo;
                i = (*@_).hi;
                for (; i >= first; i--) {
                    *s = (sbyte)((*@_).value[i] + 48);
                    s++;
                }
                for (; i >= UNIT; i--) {
                    *s = 48; //  '0'
                    s++;
                }
            }
            if ((*@_).lo < UNIT) {
                *s = 46; //  '.'
                s++;
                // For values below 1, zeros fill the fraction positions above hi. For 0.05, with
                // hi 30, that is one zero for index 31.
                i = UNIT - 1;
                for (; i > (*@_).hi; i--) {
                    *s = 48; //  '0'
                    s++;
                }
                while (i >= (*@_).lo) {
                    *s = (sbyte)((*@_).value[i] + 48);
                    s++;
                    // Stops once i wraps below index 0, which happens when lo is 0.
                    if ((sbyte)(i = (byte)(i - 1)) < 0) {
                        break;
                    }
                }
            }
            *s = 0;
        }
        /// <summary>
        /// Formats through a picture, falling back to plain text when the picture is missing or
        /// empty. Otherwise dump writes all digits without a point, and FormatPict receives them
        /// together with the integer-digit count and a negative flag.
        /// </summary>
        public unsafe void store(sbyte* str, uint len, sbyte* pic) {
            if (pic == null || *pic == 0) {
                store(str, len);
                return;
            }
            PicDesc pd = new PicDesc(pic);
            sbyte* work = stackalloc sbyte[80];
            uint worklen = dump(work);
            // A count of 0 means the value is below 1. dump then begins with the units 0, so a
            // count of 1 treats that 0 as the integer part.
            if (worklen == 0) {
                worklen = 1;
            }
            pd.FormatPict(str, len, (int)worklen, (*@_).vsign < 0 ? 1 : 0, work);
        }
        /// <summary>
        /// Converts to a signed 64-bit integer. The integer digits are fed through i64Mult10, a
        /// first fraction digit of 5 or more adds one, and the sign is applied last. Values below 1
        /// give 0 without rounding, so 0.7 gives 0 while 1.7 gives 2. Returns i64OVERFLOW when a
        /// multiply fails or when a positive result sets the top bit.
        /// </summary>
        public unsafe i64RC store(ref INT64 val) {
            uint msd = (*@_).hi;
            if (msd < UNIT) {
                i64AssignS(val, 0);
                return i64RC.i64OK;
            }
            uint lsd = (*@_).lo;
            if (lsd < UNIT) {
                lsd = UNIT; //  consider precision only as int64
            }
            i64AssignS(val, (*@_).value[(int)msd]);
            // Multiplies in the digits from hi down to lo, or down to UNIT when there is a
            // fraction.
            while ((msd = msd - 1) >= lsd) {
                if (i64Mult10(ref val, (*@_).value[(int)msd]) != i64RC.i64OK) {
                    return i64RC.i64OVERFLOW;
                }
            }
            // The first loop leaves msd at lsd - 1, so this loop runs lsd - UNIT times, once per
            // integer zero below lo. 1200, with lo 34, takes two passes.
            while ((msd = msd - 1) >= UNIT - 1) {
                if (i64Mult10(ref val, 0u) != i64RC.i64OK) {
                    return i64RC.i64OVERFLOW;
                }
            }
            // Rounds half up on the tenths digit, carrying into hi when lo wraps to 0.
            if ((*@_).lo < UNIT && (*@_).value[UNIT - 1] >= 5) {
                if ((val.lo = val.lo + 1) == 0) {
                    val.hi = val.hi + 1;
                }
            }
            if ((*@_).vsign < 0) {
                i64Negate(val);
            }
            else {
                // With no negation applied, a set top bit means the magnitude exceeded the signed
                // range.
                if (val.hi < 0) {
                    return i64RC.i64OVERFLOW;
                }
            }
            return i64RC.i64OK;
        }
        /// <summary>
        /// Uses the same digit walk and rounding as the signed form, but ignores the sign, so -5
        /// gives 5. A carry that wraps hi to 0 reports overflow.
        /// </summary>
        public unsafe i64RC store(ref UINT64 val) {
            uint msd = (*@_).hi;
            if (msd < UNIT) {
                i64AssignU(val, 0u);
                return i64RC.i64OK;
            }
            uint lsd = (*@_).lo;
            if (lsd < UNIT) {
                lsd = UNIT;
            }
            i64AssignU(val, (*@_).value[(int)msd]);
            while ((msd = msd - 1) >= lsd) {
                if (i64Mult10U(ref val, (*@_).value[(int)msd]) != i64RC.i64OK) {
                    return i64RC.i64OVERFLOW;
                }
            }
            while ((msd = msd - 1) >= UNIT - 1) {
                if (i64Mult10U(ref val, 0u) != i64RC.i64OK) {
                    return i64RC.i64OVERFLOW;
                }
            }
            if ((*@_).lo < UNIT && (*@_).value[UNIT - 1] >= 5) {
                if ((val.lo = val.lo + 1) == 0) {
                    if ((val.hi = val.hi + 1) == 0) {
                        return i64RC.i64OVERFLOW;
                    }
                }
            }
            return i64RC.i64OK;
        }
        public unsafe void load(sbyte* val, byte declen, ushort sign_and_precision) {
        }
        /// <summary>
        /// Null or empty input gives zero. Otherwise Cla.deformatpict writes into a 256-byte stack
        /// buffer, and the struct's __Assign parses that text.
        /// </summary>
        public unsafe void load(sbyte* s, uint l, sbyte* pic) {
            if (s == null || l == 0) {
                reset();
                return;
            }
            //  If we ever encounter decimals bigger than that...
            sbyte* buff = stackalloc sbyte[256];
            Cla.deformatpict(buff, s, l, pic);
            (*@_).__Assign(buff);
        }
        /// <summary>
        /// Builds the digits with i64Div10U, writing each remainder upward from UNIT: 120 gives
        /// value[32] = 0, value[33] = 2 and value[34] = 1, with hi 34 and lo 32. No canonize
        /// follows, so trailing zeros stay and scale stays NOSCALE. Zero input resets.
        /// </summary>
        public unsafe void load(ref UINT64 val) {
            if ((val.lo | val.hi) != 0) {
                (*@_).vsign = 1;
                (*@_).scale = unchecked((sbyte)NOSCALE);
                //  Who knows if it is scaled or not?
                (*@_).lo = UNIT;
                UINT64 work = default(UINT64);
                uint digit = 0;
                uint i = UNIT - 1;
                i64AssignUU(work, val);
                do {
                    i64Div10U(ref work, ref digit);
                    (*@_).value[(int)(i = i + 1)] = (byte)digit;
                } while ((work.lo | work.hi) != 0);
                (*@_).hi = (byte)i;
                return;
            }
            reset();
        }

        /// <summary>
        /// Writes every digit as text with no sign or point, and returns the number of integer
        /// digits, or 0 below 1. Positions from UNIT down to hi + 1 become leading zeros, and one
        /// trailing zero is written for each position from lo - 1 down to UNIT. Examples: 12.5
        /// gives "125" and 2, 0.05 gives "005" and 0, and 1200 gives "1200" and 4.
        /// </summary>
        public unsafe uint dump(sbyte* str) {
            canonize();
            byte msd = (*@_).hi;
            byte lsd = (*@_).lo;
            byte i;
            for (i = UNIT; i > msd; i--) {
                *str = 48; //  Leading '0'
                str++;
            }
            //  The integer part
            i = msd;
            if (i < lsd) {
                i = lsd;
            }
            else {
                while (true) {
                    //  Convert a digit into char
                    *str = (sbyte)((*@_).value[i] + 48);
                    str++;
                    if (i == lsd) {
                        break;
                    }
                    i--;
                }
            }
            while (i > UNIT) {
                *str = 48;
                str++;
                i--;
            }
            *str = 0;
            if (msd < UNIT) {
                return 0;
            }
            return (uint)(msd - UNIT + 1);
        }
        /// <summary>
        /// Drops the fraction. Values below 1 become zero; otherwise lo is raised to UNIT and
        /// canonize trims any zeros now at the low end, so 10.5 becomes 10 with lo 33.
        /// </summary>
        public unsafe void trunc() {
            if ((*@_).hi < UNIT) {
                reset();
            }
            else {
                if ((*@_).lo < UNIT) {
                    (*@_).lo = UNIT;
                    canonize();
                }
            }
        }
        /// <summary>
        /// Rounds half up so that index prec becomes the lowest kept digit, deciding on the digit
        /// at prec - 1, and moves lo rather than clearing digits. Example: 2.96 with prec 31 sees
        /// the 6, carries through the 9 at index 31 and turns the 2 into 3, leaving 3 with lo 32.
        /// </summary>
        public unsafe void round(byte prec) {
            //  Nothing to round
            if (prec <= (*@_).lo) {
                return;
            }
            uint msd = (*@_).hi;
            uint i = prec;
            // If the deciding digit lies above hi, the whole value is below half a unit at prec
            // and becomes zero.
            if (i - 1 <= msd) {
                byte add_here = (*@_).value[i - 1];
                if (add_here >= 5) {
                    // The first digit that is not 9 takes the carry and becomes the new lo; the 9s
                    // below it drop out of the window.
                    for (; i <= msd; i++) {
                        if ((add_here = (*@_).value[i]) != 9) {
                            (*@_).value[i] = (byte)(add_here + 1);
                            (*@_).lo = (byte)i;
                            return;
                        }
                    }
                    //  Round-Off MSD...
                    if (i <= MAX_DIGIT) {
                        add_here = (byte)i;
                        (*@_).hi = add_here;
                        (*@_).lo = add_here;
                        (*@_).value[i] = 1;
                    }
                    return;
                }
                // When rounding down, lo moves to the first nonzero digit at or above prec. If
                // there is none, the value becomes zero.
                for (; i <= msd; i++) {
                    if ((*@_).value[i] != 0) {
                        (*@_).lo = (byte)i;
                        return;
                    }
                }
            }
            reset();
        }
        /// <summary>
        /// Canonizes the other number, then rounds this one at the index of its leading digit, or
        /// at UNIT when the other number is zero.
        /// </summary>
        public void round(ref STACKEDDECIMAL o) {
            o.canonize();
            round(o.vsign == 0 ? (byte)UNIT : o.hi);
        }

        /// <summary>
        /// Zero resets. Other values store their magnitude as digits starting at UNIT, and
        /// ultodec's result is taken as hi.
        /// </summary>
        public unsafe void __Assign(int v) {
            if (v == 0) {
                reset();
                return;
            }
            (*@_).scale = unchecked((sbyte)NOSCALE);
            // For int.MinValue the negation wraps back to the same value, but the uint cast still
            // gives 2147483648, the correct magnitude.
            if (v < 0) {
                v = -v;
                (*@_).vsign = -1;
            }
            else {
                (*@_).vsign = 1;
            }
            (*@_).lo = UNIT;
            (*@_).hi = ultodec((uint)v, (*@_).value);
        }
        /// <summary>
        /// Same as the int form, without a sign.
        /// </summary>
        public unsafe void __Assign(uint v) {
            if (v == 0) {
                reset();
                return;
            }
            (*@_).scale = unchecked((sbyte)NOSCALE);
            (*@_).vsign = 1;
            (*@_).lo = UNIT;
            (*@_).hi = ultodec(v, (*@_).value);
        }
        /// <summary>
        /// Converts through fcvt with 15 fraction digits, keeps at most 15 significant digits and
        /// rounds half up on the sixteenth. decpt is the count of digits before the point, so the
        /// leading digit goes to index decpt + 31. For 12.5, "12500000000000000" with decpt 2 gives
        /// hi 33. No canonize follows, so trailing zeros stay in the window.
        /// </summary>
        public unsafe void __Assign(double v) {
            // Resetting first makes every early return leave zero.
            reset();
            int sign;
            int decpt;
            sbyte* buff = fcvt(v, 15, &decpt, &sign);
            uint len = (uint)mem.strlen(buff);
            // An empty conversion leaves zero, and decpt is never read.
            if (len == 0) {
                return;
            }
            int msd = decpt + UNIT - 1;
            // A leading digit above index 63 or below index 0 does not fit, so the value stays
            // zero.
            if (msd < 0 || msd > MAX_DIGIT) {
                //  It is just a overflow or underflow.
                return;
            }
            // Digits that would fall below index 0 are dropped by clamping lsd.
            int lsd = (int)(msd - len + 1);
            if (lsd < 0) {
                lsd = 0;
            }
            int treat_mod5 = 0;
            // With more than 15 digits, only 15 are kept and the next one decides the rounding.
            if (msd - lsd >= 15) {
                lsd = msd - 14;
                treat_mod5 = 1;
            }
            //  DigitIndex of the last 9
            int last_9 = -1;
            // last_9 ends as the highest index of the run of 9s that reaches lsd, or -1 when the
            // last kept digit is not 9.
            for (int j = msd; j >= lsd; j--) {
                byte digit = (byte)(*buff - 48);
                (*@_).value[j] = digit;
                buff++;
                if (digit != 9) {
                    last_9 = -1;
                }
                else {
                    if (last_9 == -1) {
                        last_9 = j;
                    }
                }
            }
            // Rounds up when the next digit is '5' or more. With no trailing 9s, the lowest digit
            // is incremented. If every kept digit is 9, the value becomes a single 1 one place
            // higher. Otherwise the digit just above the run of 9s is incremented and becomes lsd,
            // and the 9s drop out: kept digits ending in 4 9 9 followed by 7 end in 5.
            if (treat_mod5 != 0 && *buff >= 53) {
                if (last_9 == -1) {
                    (*@_).value[lsd]++;
                }
                else {
                    if (last_9 == msd) {
                        if ((msd = msd + 1) > MAX_DIGIT) {
                            //  Overflow. Rolled over
                            reset();
                            return;
                        }
                        (*@_).value[msd] = 1;
                        lsd = msd;
                    }
                    else {
                        lsd = last_9 + 1;
                        (*@_).value[lsd]++;
                    }
                }
            }
            (*@_).hi = (byte)msd;
            (*@_).lo = (byte)lsd;
            (*@_).vsign = (sbyte)(sign != 0 ? -1 : 1);
        }
        /// <summary>
        /// Parses leading whitespace, an optional '-', digits, a '.' or ',' point, fraction digits,
        /// and an optional e or E exponent with a sign. A leading '+' is not skipped, so such text
        /// becomes zero. Text with no digits, or with only zeros before the end, also stays zero.
        /// </summary>
        public unsafe void __Assign(sbyte* str) {
            reset();
            if (str == null || *str == 0) {
                //  Null
                return;
            }
            sbyte lead;
            while (Cla.isspace(lead = *str)) {
                str++;
            }
            sbyte sign_char = lead;
            if (sign_char == 45) {
                str++;
            }
            //  Skip leading zeroes
            while ((lead = *str) == 48) {
                str++;
            }
            if (lead == 0) {
                return;
            }
            sbyte* integers = str;
            while (lead >= 48 && lead <= 57) {
                lead = *(++str);
            }
            int integer_digits = (int)(str - integers);
            int mant_digits = 0;
            if (lead == 46 || lead == 44) {
                //  Decimal point
                sbyte* mantissa = ++str;
                while (true) {
                    lead = *str;
                    if (lead < 48 || lead > 57) {
                        break;
                    }
                    str++;
                }
                mant_digits = (int)(str - mantissa);
            }
            int exp_value = 0;
            if (lead == 101 || lead == 69) {
                //  Get the 2nd letter for detecting sign +-
                sbyte second = *(++str);
                if (second == 45 || second == 43) {
                    lead = *(++str);
                }
                else {
                    lead = second;
                }
                while (lead >= 48 && lead <= 57) {
                    exp_value = exp_value * 10 + lead - 48;
                    lead = *(++str);
                }
                if (second == 45) {
                    exp_value = -exp_value;
                }
            }
            //  How scaled? (in digits)
            int scaled_digits = integer_digits + exp_value + UNIT - 1;
            //  Negative value means 'overpreciced'
            int scaled_prec = UNIT - (mant_digits - exp_value);
            // Results whose leading digit falls outside 0 to 63 leave zero.
            if (scaled_digits < 0 || scaled_digits > MAX_DIGIT || integer_digits == 0 && mant_digits == 0) {
                return;
            }
            if (scaled_prec < 0) {
                scaled_prec = 0;
            }
            (*@_).lo = (byte)scaled_prec;
            (*@_).hi = (byte)scaled_digits;
            for (; scaled_digits >= scaled_prec; scaled_digits--) {
                // When the integer digits run out, the point is skipped and counting continues
                // with the fraction digits.
                if (integer_digits == 0) {
                    integer_digits = mant_digits;
                    integers++;
                }
                integer_digits--;
                (*@_).value[scaled_digits] = (byte)(*integers - 48);
                integers++;
            }
            (*@_).vsign = (sbyte)(sign_char == 45 ? -1 : 1);
        }
        /// <summary>
        /// Copies the sign, and the digits between this instance's own lo and hi, from the other
        /// number, four bytes at a time and then singly. lo and hi must already describe the range
        /// wanted; for example, 7 digits take one 4-byte copy and three single-byte copies. Scale
        /// is not copied.
        /// </summary>
        public unsafe void __Assign(ref STACKEDDECIMAL other) {
            (*@_).vsign = other.vsign;
            byte* dest = &(*@_).value[(*@_).lo];
            byte* src = &other.value[(*@_).lo];
            byte digitone = (byte)((*@_).hi - (*@_).lo + 1);
            for (; digitone >= 4; digitone -= 4) {
                *(int*)dest = *(int*)src; //  DWORD
                dest += 4;
                src += 4;
            }
            for (; digitone != 0; digitone--) {
                *dest++ = *src++; //  BYTE
            }
        }
        /// <summary>
        /// Subtracts other from this in place. A zero other changes nothing, subtracting the same
        /// struct gives zero, and a zero this becomes a copy of other with its sign flipped.
        /// Otherwise, opposite signs add the magnitudes under this number's sign, so 5 - (-3) gives
        /// 8, while equal signs subtract them.
        /// </summary>
        public unsafe void __Subtract(ref STACKEDDECIMAL other) {
            other.canonize();
            sbyte o_sign = other.vsign;
            if (o_sign != 0) {
                if (other.@_ == @_) {
                    //  Self subtraction. Always results 0.
                    reset();
                    return;
                }
                canonize();
                sbyte i_sign = (*@_).vsign;
                if (i_sign == 0) {
                    //  This is just a copy
                    (*@_).lo = other.lo;
                    (*@_).hi = other.hi;
                    (*@_).scale = other.scale;
                    (*@_).__Assign(ref other);
                    (*@_).vsign = (sbyte)(-o_sign);
                    return;
                }
                //  Make sign 0 if both signs are same.
                o_sign ^= i_sign;
                if (o_sign != 0) {
                    //  Different sign.  ADD
                    ADD(ref other);
                    return;
                }
                SUB(ref other);
            }
        }
        /// <summary>
        /// Divides this by other in place. A zero this stays zero, dividing by the same struct
        /// gives 1 with scale 0, and a zero divisor gives zero. The divisor is first rounded at
        /// index 3, which keeps 29 fraction digits, and that rounding and DIV both change it in
        /// place. A negative divisor flips this number's sign here.
        /// </summary>
        public unsafe void __Divide(ref STACKEDDECIMAL other) {
            canonize();
            if ((*@_).vsign != 0) {
                if (@_ == other.@_) {
                    //  self division. Result is constantly 1
                    (*@_).vsign = 1;
                    (*@_).lo = UNIT;
                    (*@_).hi = UNIT;
                    (*@_).scale = 0;
                    (*@_).value[UNIT] = 1;
                    return;
                }
                other.round(3);
                other.canonize();
                sbyte op2_pos = other.vsign;
                if (op2_pos == 0) {
                    //  Zero division
                    reset();
                    return;
                }
                if (op2_pos < 0) {
                    negate();
                }
                DIV(ref other);
            }
        }
        /// <summary>
        /// Raises this to an integer power. For a negative power, the struct's __XOR computes the
        /// positive power and 1 is then divided by it in a temporary, so 10^-2 is 1 / 100. The
        /// quotient's window and scale are copied before its digits, and the temporary is deleted.
        /// </summary>
        public unsafe void __XOR(int power) {
            byte done_inv = (byte)(power < 0 ? 1 : 0);
            if (done_inv != 0) {
                power = -power;
            }
            (*@_).__XOR((uint)power);
            if (done_inv != 0) {
                if ((*@_).scale == OVERFLOW) {
                    reset();
                    return;
                }
                STACKEDDECIMAL o = default(STACKEDDECIMAL);
                o.@const();
                o.__Assign(1);
                // Divides 1 by the positive power computed above.
                o.__Divide(ref *@_);
                (*@_).lo = o.lo;
                (*@_).hi = o.hi;
                (*@_).scale = o.scale;
                (*@_).__Assign(ref o);
                This((ulong)&o).delete();
            }
        }
        /// <summary>
        /// Takes the magnitude from __uint and, for negative values, negates it in unsigned
        /// arithmetic. The cast back to int turns the negated 5 into -5.
        /// </summary>
        public unsafe int __int() {
            uint adj = (*@_).__uint();
            return (int)((*@_).vsign < 0 ? -adj : adj);
        }
        /// <summary>
        /// Returns the integer part as a uint with the fraction truncated, whereas store(ref INT64)
        /// rounds it.
        /// </summary>
        public unsafe uint __uint() {
            canonize();
            byte digits = (*@_).hi;
            if (digits < UNIT || (*@_).vsign == 0) {
                return 0;
            }
            uint ret = 0;
            byte lsd = (*@_).lo;
            if (lsd < UNIT) {
                lsd = UNIT;
            }
            for (; digits >= lsd; digits--) {
                ret = ret * 10 + (*@_).value[digits];
            }
            // After the loop, digits is lo - 1. When lo is above UNIT, it is reduced to lo - 31,
            // and the loop multiplies lo - UNIT times, so 1200 with lo 34 multiplies 12 by 10
            // twice.
            if (digits > UNIT - 1) {
                //  Digits beyond int.  Force it scaled.
                digits -= 30;
                while ((digits = (byte)(digits - 1)) != 0) {
                    ret *= 10;
                }
            }
            return ret;
        }
        /// <summary>
        /// Accumulates at most 16 leading digits as an integer, then scales by ten to the power of
        /// (last used index - UNIT). Example: 12.5 accumulates 125, ends at index 31 and divides by
        /// 10.
        /// </summary>
        public unsafe double __double() {
            canonize();
            if ((*@_).vsign == 0) {
                return 0.0;
            }
            double ret = 0.0;
            byte digits = (*@_).hi;
            byte count = (byte)((*@_).hi - (*@_).lo + 1);
            if (count > 16) {
                //  Only precision of the double.
                count = 16;
            }
            while (true) {
                ret = ret * 10.0 + (*@_).value[digits];
                if ((count = (byte)(count - 1)) == 0) {
                    break;
                }
                digits--;
            }
            // Distances of 16 or more take one 1e16 step first, because Pow10 stops at 10^16; the
            // 0 to 63 index range keeps the remainder within the table.
            if (digits > UNIT) {
                digits -= UNIT;
                if (digits >= 16) {
                    ret *= 1e+16;
                    digits -= 16;
                }
                ret *= Pow10[digits];
            }
            else {
                if (digits < UNIT) {
                    digits = (byte)(UNIT - digits);
                    if (digits >= 16) {
                        ret /= 1e+16;
                        digits -= 16;
                    }
                    ret /= Pow10[digits];
                }
            }
            return (*@_).vsign >= 0 ? ret : -ret;
        }

        /// <summary>
        /// Trims zero digits from both ends, keeping at least one, then classifies the value. A
        /// lone 1 records its power of ten in scale, so 0.01 gives -2, and a lone 0 clears the
        /// sign. Every other value gets NOSCALE. DIV relies on scale to turn division by a power of
        /// ten into a shift.
        /// </summary>
        public unsafe void canonize() {
            byte msd = (*@_).hi;
            byte lsd = (*@_).lo;
            while (lsd < msd && (*@_).value[lsd] == 0) {
                lsd++;
            }
            while (lsd < msd && (*@_).value[msd] == 0) {
                msd--;
            }
            (*@_).lo = lsd;
            (*@_).hi = msd;
            if (lsd == msd) {
                if ((*@_).value[lsd] == 1) {
                    (*@_).scale = (sbyte)(lsd - UNIT);
                    return;
                }
                if ((*@_).value[lsd] == 0) {
                    (*@_).vsign = 0;
                }
            }
            (*@_).scale = unchecked((sbyte)NOSCALE);
        }

        // Make the most significant digit same and the least ones.
        protected unsafe void match(ref STACKEDDECIMAL other) {
            // Aligns two numbers for digit-by-digit arithmetic and modifies both. After both are
            // canonized, zeros are written into each one's positions that only the other covers,
            // and both get the lower lo and the higher hi. Example: 12.5 and 3 both end with lo 31
            // and hi 33, the 3 gaining zeros at indices 31 and 33.
            canonize();
            other.canonize();
            //  ZERO CONSTANT
            byte zero = DECIMAL_PLUS;
            uint depth_1 = (*@_).lo;
            uint depth_2 = other.lo;
            uint i;
            for (i = depth_2; i < depth_1; i++) {
                (*@_).value[i] = zero;
            }
            for (i = depth_1; i < depth_2; i++) {
                other.value[i] = zero;
            }
            i = depth_1 < depth_2 ? depth_1 : depth_2;
            (*@_).lo = (byte)i;
            other.lo = (byte)i;
            depth_1 = (*@_).hi;
            depth_2 = other.hi;
            for (i = depth_1 + 1; i <= depth_2; i++) {
                (*@_).value[i] = zero;
            }
            for (i = depth_2 + 1; i <= depth_1; i++) {
                other.value[i] = zero;
            }
            i = depth_1 > depth_2 ? depth_1 : depth_2;
            (*@_).hi = (byte)i;
            other.hi = (byte)i;
        }
        /// <summary>
        /// Divides by 10^s by moving the digits s places lower, or multiplies when s is negative. A
        /// new hi above 63, or at or below 0, gives zero, and digits that would land below index 0
        /// are dropped. Example: 1200 with s = 2 moves hi from 35 to 33 and lo from 34 to 32,
        /// giving 12. A set scale is lowered by s.
        /// </summary>
        public unsafe void shift(sbyte s) {
            sbyte new_hi = (sbyte)((*@_).hi - s);
            if (new_hi > MAX_DIGIT || new_hi <= 0) {
                reset();
                return;
            }
            sbyte new_lo = (sbyte)((*@_).lo - s);
            sbyte clear_index = new_lo < 0 ? (sbyte)0 : new_lo;
            byte filler = (byte)(clear_index - new_lo);
            //  Move digits
            mem.move(&(*@_).value[clear_index], &(*@_).value[(*@_).lo + filler], (uint)(new_hi - new_lo + 1 - filler));
            (*@_).hi = (byte)new_hi;
            (*@_).lo = (byte)clear_index;
            if ((*@_).scale != unchecked((sbyte)NOSCALE)) {
                (*@_).scale -= s;
            }
        }
        /// <summary>
        /// Adds magnitudes. After match both windows coincide, so addbytes receives both digit runs
        /// from lo and their common length. The sign of this is kept.
        /// </summary>
        protected unsafe void ADD(ref STACKEDDECIMAL other) {
            //  Addtion
            match(ref other);
            addbytes(&(*@_).value[(*@_).lo], &other.value[(*@_).lo], (byte)((*@_).hi - (*@_).lo + 1));
        }
        /// <summary>
        /// Subtracts magnitudes after match. Matching low digits are skipped so that lo starts at
        /// the first difference, and the first difference from the top sets hi and shows which
        /// magnitude is larger; if all digits match, the result is zero. When other is larger, this
        /// is negated and other's digits go first to subbytes. Example: 12.5 - 12.3 differs only at
        /// index 31, so the one-digit path stores 2 there, giving 0.2.
        /// </summary>
        protected unsafe void SUB(ref STACKEDDECIMAL other) {
            //  Subtraction
            match(ref other);
            uint msd = (*@_).hi;
            uint lsd = (*@_).lo;
            byte diff;
            while (true) {
                if (lsd > msd) {
                    reset();
                    return;
                }
                // The XOR is nonzero exactly when the two digits differ.
                diff = (byte)((*@_).value[lsd] ^ other.value[lsd]);
                if (diff != 0) {
                    break;
                }
                lsd++;
            }
            (*@_).lo = (byte)lsd;
            sbyte sub_result;
            // The first loop found a differing digit, so this scan from hi stops at or above lo.
            while (true) {
                sub_result = (sbyte)((*@_).value[msd] - other.value[msd]);
                if (sub_result != 0) {
                    break;
                }
                msd--;
            }
            (*@_).hi = (byte)msd;
            msd -= lsd;
            if (sub_result < 0) {
                negate();
            }
            if (msd == 0) {
                //  Only one digit remains. Copy absolute value.
                (*@_).value[lsd] = (byte)(sub_result < 0 ? -sub_result : sub_result);
                return;
            }
            byte* p1;
            byte* p2;
            if (sub_result < 0) {
                p1 = &other.value[lsd];
                p2 = &(*@_).value[lsd];
            }
            else {
                p1 = &(*@_).value[lsd];
                p2 = &other.value[lsd];
            }
            subbytes(p1, p2, (byte)(msd + 1));
        }

        /// <summary>
        /// Divides magnitudes. A power-of-ten divisor becomes a shift by its scale, so dividing by
        /// 100 shifts by 2 and dividing by 1 does nothing. A one-digit divisor goes to DIV1; longer
        /// ones go to DIVN after the steps below. The result is canonized.
        /// </summary>
        protected unsafe void DIV(ref STACKEDDECIMAL other) {
            if (other.scale != unchecked((sbyte)NOSCALE)) {
                //  We know that the other delta is actually 1.0000-like dividend.
                if (other.scale != 0) {
                    //  Just shift the left value
                    shift(other.scale);
                }
                return;
            }
            byte msd = other.hi;
            byte lsd = other.lo;
            if (msd == lsd) {
                //  A single digit as divisor
                DIV1(ref other);
            }
            else {
                // When either number has its leading digit at index 62, both move one place lower.
                // This number is first rounded at index 1, so the digit shifted out of index 0 is
                // rounded into the one above it.
                if (msd == MAX_DIGIT - 1 || (*@_).hi == MAX_DIGIT - 1) {
                    //  Precision regulation
                    round(1);
                    shift(1);
                    other.shift(1);
                }
                // Multiplies both operands by the table entry for the divisor's leading digit. A
                // carry out of this number's top digit raises hi by one.
                byte multiplier = STACKEDDECIMAL_.factor[other.value[msd]];
                if (multiplier != 0) {
                    mulbytes(&other.value[lsd], multiplier, (byte)(msd - lsd + 1));
                    if (mulbytes(&(*@_).value[(*@_).lo], multiplier, (byte)((*@_).hi - (*@_).lo + 1)) != 0) {
                        (*@_).hi++;
                    }
                }
                DIVN(ref other);
            }
            canonize();
        }

        /// <summary>
        /// Adds one to the 64-bit pair, carrying into hi when lo wraps to 0.
        /// </summary>
        private void __LInc(INT64 val) {
            if ((val.lo = val.lo + 1) == 0) {
                val.hi = val.hi + 1;
            }
        }
        /// <summary>
        /// hi decides the sign unless it is 0, in which case any nonzero lo is positive.
        /// </summary>
        private int i64Sign(INT64 val) {
            if (val.hi < 0) {
                return -1;
            }
            if (val.hi > 0) {
                return 1;
            }
            if (val.lo == 0) {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Two's-complement negation on the split halves. A zero lo needs only hi negated, which
        /// int.MinValue cannot be and is reported as overflow. Otherwise lo becomes -lo and hi is
        /// inverted with no carry, so 1 (lo 1, hi 0) becomes lo 0xFFFFFFFF and hi -1.
        /// </summary>
        private i64RC i64Negate(INT64 val) {
            if (val.lo == 0) {
                if (val.hi == int.MinValue) {
                    return i64RC.i64OVERFLOW;
                }
                val.hi = -val.hi;
            }
            else {
                val.lo = ~val.lo + 1;
                val.hi = ~val.hi;
            }
            return i64RC.i64OK;
        }
        /// <summary>
        /// Negates only when hi is negative.
        /// </summary>
        private i64RC i64ABS(INT64 val) {
            if (val.hi >= 0) {
                return i64RC.i64OK;
            }
            return i64Negate(val);
        }
        /// <summary>
        /// Sign-extends a 32-bit value into both halves.
        /// </summary>
        private void i64AssignS(INT64 dest, int src) {
            dest.lo = (uint)src;
            dest.hi = src < 0 ? -1 : 0;
        }
        /// <summary>
        /// Zero-extends a 32-bit value into both halves.
        /// </summary>
        private void i64AssignU(UINT64 dest, uint src) {
            dest.lo = src;
            dest.hi = 0;
        }
        private i64RC i64AssignSS(INT64 dest, INT64 src) {
            dest.lo = src.lo;
            dest.hi = src.hi;
            return i64RC.i64OK;
        }
        /// <summary>
        /// Copies unsigned into signed and reports i64SIGN when the top bit ends up set.
        /// </summary>
        private i64RC i64AssignSU(INT64 dest, UINT64 src) {
            dest.lo = src.lo;
            dest.hi = (int)src.hi;
            if (dest.hi >= 0) {
                return i64RC.i64OK;
            }
            return i64RC.i64SIGN;
        }
        /// <summary>
        /// Copies signed into unsigned and reports i64SIGN for a negative source.
        /// </summary>
        private i64RC i64AssignUS(UINT64 dest, INT64 src) {
            dest.lo = src.lo;
            dest.hi = (uint)src.hi;
            if (src.hi >= 0) {
                return i64RC.i64OK;
            }
            return i64RC.i64SIGN;
        }
        private i64RC i64AssignUU(UINT64 dest, UINT64 src) {
            dest.lo = src.lo;
            dest.hi = src.hi;
            return i64RC.i64OK;
        }
        /// <summary>
        /// Both wrappers always report i64OK, whatever __LAdd and __LSub produce.
        /// </summary>
        private i64RC i64Add(INT64 dest, INT64 src) {
            __LAdd(ref dest, src);
            return i64RC.i64OK;
        }
        private i64RC i64Sub(INT64 dest, INT64 src) {
            __LSub(ref dest, src);
            return i64RC.i64OK;
        }
        /// <summary>
        /// Doubles the value with a one-bit left shift and reports overflow when the top bit
        /// changes.
        /// </summary>
        private unsafe i64RC i64Mult2(INT64 val) {
            int sign_ck = (int)((uint)val.hi & 0x80000000);
            __LShiftL(ref *(UINT64*)&val);
            //  plus MSB bit 0
            sign_ck ^= (int)((uint)val.hi & 0x80000000);
            if (sign_ck != 0) {
                return i64RC.i64OVERFLOW;
            }
            return i64RC.i64OK;
        }
        /// <summary>
        /// Reports overflow when the top bit was set before the shift.
        /// </summary>
        private i64RC i64Mult2U(UINT64 val) {
            int sign_ck = (int)val.hi & int.MinValue;
            __LShiftL(ref val);
            if (sign_ck != 0) {
                return i64RC.i64OVERFLOW;
            }
            return i64RC.i64OK;
        }
        /// <summary>
        /// Divides by ten, rounding toward negative infinity with a remainder from 0 to 9. For -23,
        /// the magnitude gives 2 remainder 3, which becomes quotient -3 remainder 7, since -3 × 10
        /// + 7 = -23.
        /// </summary>
        private unsafe i64RC i64Div10(INT64 val, uint remainder) {
            int sign = i64Sign(val);
            if (sign == 0) {
                remainder = 0;
                return i64RC.i64OK;
            }
            if (sign < 0) {
                i64Negate(val);
            }
            i64Div10U(ref *(UINT64*)&val, ref remainder);
            if (sign < 0) {
                if (remainder != 0) {
                    remainder = 10 - remainder;
                    __LInc(val);
                }
                i64Negate(val);
            }
            return i64RC.i64OK;
        }
        /// <summary>
        /// Pushes the value onto the current decimal stack. Returns i64DECIMAL when there is no
        /// stack or the push yields nothing.
        /// </summary>
        private unsafe i64RC i64DPush(INT64 val) {
            DECIMALSTACK* d_ctl = DECIMALSTACK.CURRENT();
            if (d_ctl != null) {
                STACKEDDECIMAL* s = (*d_ctl).push();
                if (s != null) {
                    (*s).load(ref val);
                    return i64RC.i64OK;
                }
            }
            return i64RC.i64DECIMAL;
        }
        /// <summary>
        /// Unsigned form of i64DPush.
        /// </summary>
        private unsafe i64RC i64DPushU(UINT64 val) {
            DECIMALSTACK* d_ctl = DECIMALSTACK.CURRENT();
            if (d_ctl != null) {
                STACKEDDECIMAL* s = (*d_ctl).push();
                if (s != null) {
                    (*s).load(ref val);
                    return i64RC.i64OK;
                }
            }
            return i64RC.i64DECIMAL;
        }
        /// <summary>
        /// Clears the target, then pops the top decimal and converts it with store. An absent or
        /// empty stack, or a failed pop, gives i64DECIMAL with the target still zero.
        /// </summary>
        private unsafe i64RC i64DPop(INT64 val) {
            i64AssignS(val, 0);
            DECIMALSTACK* d_ctl = DECIMALSTACK.CURRENT();
            if (d_ctl != null && (*d_ctl).depth() != 0) {
                STACKEDDECIMAL* s = (*d_ctl).pop();
                if (s != null) {
                    return (*s).store(ref val);
                }
            }
            return i64RC.i64DECIMAL;
        }
        /// <summary>
        /// Unsigned form of i64DPop.
        /// </summary>
        private unsafe i64RC i64DPopU(UINT64 val) {
            i64AssignU(val, 0u);
            DECIMALSTACK* d_ctl = DECIMALSTACK.CURRENT();
            if (d_ctl != null && (*d_ctl).depth() != 0) {
                STACKEDDECIMAL* s = (*d_ctl).pop();
                if (s != null) {
                    return (*s).store(ref val);
                }
            }
            return i64RC.i64DECIMAL;
        }
        /// <summary>
        /// Returns fixed-format digits of val with count fraction digits in the shared buffer,
        /// digits only; the point position and the sign go to dec and sign. A negative count gives
        /// an empty string.
        /// </summary>
        private unsafe sbyte* fcvt(double val, int count, int* dec, int* sign) {
            if (count < 0) {
                return __Cla_Class.C("");
            }
            _CvtReal(val, (byte*)ConvertBuffer, 255u, FltFmt.CFixedFormat, (uint)count, dec, sign);
            return ConvertBuffer;
        }

        //
        // Floating-Point Converter
        //
        private static unsafe void _CvtReal(double Value, byte* DestStr
              , uint DestLen, FltFmt Format
              , uint Precision, int* DecPoint
              , int* sign) {
            // Turns a double into a bare digit string for fcvt and ecvt: the digits placed in
            // Info.Mantissa, padded with '0' up to the layout's digit count. The point position is
            // ExpValue + 1, and the sign is 1 for '-'. When _CvtRealToStr returns nonzero, its
            // Mantissa text is copied as is and the point and sign are not set. A result too long
            // for DestLen gives an empty string.
            RealInfo Info;
            uint i = 0;
            if (_CvtRealToStr(Value, Format, Precision, 0, &Info, 0u) != 0) {
                if (DestLen < Info.MantLen) {
                    *DestStr = 0;
                    return;
                }
                _mix_mem_lr_mov(DestStr, (byte*)Info.Mantissa, Info.MantLen);
                DestStr[Info.MantLen] = 0;
                return;
            }
            // Digits to emit are the pre-point and post-point places minus the implicit zeros,
            // which are not part of the string.
            uint destlen = Info.PrePointChars + Info.PostPointChars - Info.ImplicitZeros;
            if (destlen > DestLen) {
                *DestStr = 0;
                return;
            }
            if (Info.SignChar != 45) {
                *sign = 0;
            } else {
                *sign = 1;
            }
            mem.move(DestStr, (byte*)Info.Mantissa, Info.MantLen);
            i = Info.MantLen;
            // The converter supplies at most 18 mantissa digits, so the remaining places are
            // filled with '0'.
            if (Info.MantLen + Info.ImplicitZeros < Info.PrePointChars + Info.PostPointChars) {
                uint fill_leng = Info.PrePointChars + Info.PostPointChars - (Info.MantLen + Info.ImplicitZeros);
                mem.@set(DestStr + i, 48, fill_leng);
                i += fill_leng;
            }
            DestStr[i] = 0;
            *DecPoint = Info.ExpValue + 1;
        }
        /// <summary>
        /// Copies bytes one at a time from the lowest address upward.
        /// </summary>
        private static unsafe void _mix_mem_lr_mov(byte* target, byte* source, uint num_bytes) {
            for (int i = 0; i != num_bytes; i++) {
                target[i] = source[i];
            }
        }
        private static RealNumberType _GetNumberType(double Value) {
            // NaN is the only value unequal to itself. An infinity equals twice itself while not
            // being 0, and 0 is excluded because it also equals twice itself.
            if (Value != Value || (Value == Value * 2d && Value != 0d)) {
                if (Value != Value) {
                    return RealNumberType.NotANumber;
                }
                if (Value > 0d) {
                    return RealNumberType.PlusInfinity;
                }
                return RealNumberType.MinusInfinity;
            }
            return RealNumberType.NormalNumber;
        }
        /// <summary>
        /// Copies the text for a NaN or infinity without a terminator. NumChars is 0 when it does
        /// not fit.
        /// </summary>
        private static unsafe void _SetSpecialStr(RealNumberType NumberType, byte* DestStr
              , uint DestLen, uint* NumChars) {
            uint type_nameLen = (uint)mem.strlen(TypeNames[(int)NumberType]);
            if (type_nameLen > DestLen) {
                *NumChars = 0;
                return;
            }
            _mix_mem_lr_mov(DestStr, (byte*)TypeNames[(int)NumberType], type_nameLen);
            *NumChars = type_nameLen;
        }

        //
        // Floating-Point Converter
        //	Routine to convert a floating-point number to a base-10 exponent
        //	and a mantissa.  Number is always positive.
        //
        private static unsafe double _Reduce_Number(double Value, short* Exponent) {
            // Splits a positive value into a mantissa in [1, 10) and a base-10 exponent by testing
            // the powers 10^(2^i) from the largest down. Values of 1 or more divide by each power
            // they reach and add 2^i, so 12345 passes only 10^4 and gives 1.2345 with exponent 4.
            // Smaller values multiply up while below each reciprocal and then take one more factor
            // of ten, so 0.05 becomes 0.5 at row 0 and then 5 with exponent -2.
            short exp = 0;
            if (Value == 0.0) {
                *Exponent = 0;
                return 0.0;
            }
            int i;
            if (Value >= 1.0) {
                // Below 10^32, only rows 0 to 4 can apply, since their exponents sum to at most
                // 31.
                if (Value < ExponentList[5][0]) {
                    i = 5;
                }
                else {
                    i = NumExpPowers;
                }
                while (i-- != 0) {
                    if (Value >= ExponentList[i][0]) {
                        Value *= ExponentList[i][1];
                        exp += (short)(1 << i);
                    }
                }
            }
            else {
                if (Value >= ExponentList[5][1]) {
                    i = 5;
                }
                else {
                    i = NumExpPowers;
                }
                while (i-- != 0) {
                    if (Value < ExponentList[i][1]) {
                        Value *= ExponentList[i][0];
                        exp -= (short)(1 << i);
                    }
                }
                Value *= 10.0;
                exp--;
            }
            *Exponent = exp;
            return Value;
        }
        // This function produces a null-terminated string containing an ASCII
        // representation of the floating-point value passed in value.
        public static unsafe sbyte* gcvt(double value, int NumSigDigits, sbyte* DestBuff) {
            // Writes text in the chosen fixed or exponential layout with at least one significant
            // digit, a field width of 1 and a four-character minimum exponent, followed by a
            // terminator. DestLen is the uint maximum, so no length check applies and the caller's
            // buffer must hold the whole text.
            uint len = 0;
            // 20 is RSFlag_AlwaysAddPoint (4) plus RSFlag_StripTrailZero (16).
            uint format_info = 20u;
            if (NumSigDigits <= 0) {
                NumSigDigits = 1;
            }
            len = _RealToStr(value, (byte*)DestBuff, _SIZET_MAX, FltFmt.CChooseFormat
                , (uint)NumSigDigits, 1u
                , 4, format_info);
            ((byte*)DestBuff)[len] = 0;
            return DestBuff;
        }
        //
        // Floating-Point Converter
        //  Routine to choose which format to print a given real number in,
        //  given a mantissa, exponent, and the precision to be used.
        //
        private static unsafe FltFmt Choose_G_Format(double Mantissa, short Exponent, uint* Precision) {
            // Chooses between fixed and exponential layout for a normalized mantissa and exponent.
            // Exponents below -5, or at least Precision, go exponential. Others go fixed, and
            // Precision becomes a fraction-digit count by adding -Exponent - 1 in unsigned
            // arithmetic; Precision 6 with exponent 2 gives 3, as in 123.456.
            if (Exponent < -5 || Exponent >= (long)(ulong)(*Precision)) {
                return FltFmt.CExpFormat;
            }
            if (Exponent != -5 && Exponent != (long)(ulong)(*Precision - 1)) {
                *Precision += (uint)(-Exponent - 1);
                return FltFmt.CFixedFormat;
            }
            // At exponent -5 or Precision - 1, rounding to Precision - 1 places decides. With
            // Precision 6 and exponent 5, 9.9999996 rounds past 10 and goes exponential, while 1.5
            // stays fixed with 0 fraction digits. At exponent -5 the choice is reversed.
            double RealTestPrec1 = RoundReal(Mantissa, *Precision - 1);
            if (RealTestPrec1 >= 10.0) {
                if (Exponent == -5) {
                    *Precision += (uint)(-Exponent - 2);
                    return FltFmt.CFixedFormat;
                }
                return FltFmt.CExpFormat;
            }
            if (Exponent == -5) {
                return FltFmt.CExpFormat;
            }
            *Precision += (uint)(-Exponent - 1);
            return FltFmt.CFixedFormat;
        }
        // Round a floating-point number to a specified number of decimal places.
        private static double RoundReal(double Value, uint Position) {
            // Adds half a unit at the given decimal place without truncating. Choose_G_Format only
            // compares the sum with 10.
            return Value + _GetPowerOf10((short)(-Position)) * 0.5;
        }
        //
        // Floating-Point Converter
        // Routine to build a mantissa string from the mantissa, a count
        // of chars to go and a buffer to put it in. The string built contains only
        // the digits of the mantissa, it does not print an explicit decimal point.
        //
        private static unsafe void _BuildMantissaStr(double Mantissa, int CharsToGo, sbyte* MantissaStr) {
            // Writes the digits of a mantissa in [1, 10) nine at a time. Scaled to [0.1, 1), each
            // pass takes the integer part of value × 1e9 as exactly nine zero-padded digits and
            // keeps the remainder. Output is a whole multiple of nine digits, so the buffer must
            // hold CharsToGo rounded up that far. Example: 1.2345 gives 123450000 in its first
            // pass.
            Mantissa *= 0.1;
            for (int i = 0; i < CharsToGo; i += MantCharsPerLoop) {
                uint IntMantPart = (uint)(Mantissa * MantLoopFactor);
                _ValToStr(IntMantPart, (byte*)(MantissaStr + i)
                    , MantCharsPerLoop, 10
                    , MantCharsPerLoop, 97);
                Mantissa = Mantissa * MantLoopFactor - IntMantPart;
            }
        }
        // This function produces a null-terminated string containing an ASCII
        // representation of the floating-point value passed in val.
        // The output is always in ECVT format.
        public static unsafe sbyte* ecvt(double val, int count, int* dec, int* sign) {
            // Returns exponential-format digits, count of them, in the shared buffer, with the
            // point position in dec. A count of 0 or less gives an empty string.
            if (count <= 0) {
                return mem.ToBytes("");
            }
            _CvtReal(val, (byte*)ConvertBuffer, 255u, FltFmt.CExpFormat
                , (uint)count, dec, sign);
            return ConvertBuffer;
        }

        //
        // SetFormatInfo
        //	Routine to set up the structure describing how the rest of the formatter
        //	is supposed to use the float bytes.
        //
        private static unsafe void SetFormatInfo(FltFmt Format, uint Precision
              , RealInfo* Info
              , int MinExpChars, short* CurExp) {
            // Sets the digits before and after the point, the zeros that come before the mantissa
            // digits, and the exponent width. Exponential forms put one digit before the point.
            // Fixed forms put exponent + 1 digits before it; for a negative exponent they use one
            // place plus -exponent implicit zeros, so 0.05 prints 0, the point, another 0 and then
            // the digits. The engineering form lowers the exponent to a multiple of three and
            // writes it back through CurExp, so exponent 5 gives three digits before the point and
            // exponent 3.
            short SaveExp = *CurExp;
            (*Info).ImplicitZeros = 0;
            switch (Format) {
                case FltFmt.CExpFormat:
                case FltFmt.PasExpFormat:
                case FltFmt.ModExpFormat:
                    (*Info).PrePointChars = 1;
                    (*Info).PostPointChars = Precision - 1;
                    (*Info).ExpChars = 1;
                    break;
                case FltFmt.CFixedFormat:
                case FltFmt.PasFixedFormat:
                case FltFmt.ModFixedFormat:
                    if (SaveExp >= 0) {
                        (*Info).PrePointChars = (uint)(SaveExp + 1);
                        (*Info).PostPointChars = Precision;
                    }
                    else {
                        (*Info).ImplicitZeros = (uint)(-SaveExp);
                        (*Info).PrePointChars = 1;
                        (*Info).PostPointChars = Precision;
                    }
                    (*Info).ExpChars = 0;
                    break;
                case FltFmt.ModEngFormat:
                {
                    short Adj = (short)(SaveExp % 3);
                    // C# % keeps the sign of the dividend, so -1 % 3 is -1, which is moved to 2;
                    // exponent -1 then becomes -3 with three digits before the point.
                    if (Adj < 0) {
                        Adj += 3;
                    }
                    (*Info).PrePointChars = (uint)(Adj + 1);
                    (*Info).PostPointChars = Precision - (*Info).PrePointChars;
                    SaveExp = *CurExp = (short)(SaveExp - Adj);
                    (*Info).ExpChars = 1;
                    break;
                }
            }
            // The exponent width is 3 characters for a one-digit exponent, one more for each extra
            // digit up to 6, and never less than MinExpChars.
            if ((*Info).ExpChars != 0) {
                if (abs(SaveExp) >= 10) {
                    if (abs(SaveExp) >= 100) {
                        if (abs(SaveExp) >= 1000) {
                            (*Info).ExpChars = 6;
                        }
                        else {
                            (*Info).ExpChars = 5;
                        }
                    }
                    else {
                        (*Info).ExpChars = 4;
                    }
                }
                else {
                    (*Info).ExpChars = 3;
                }
                // fit to padded exponent size
                if (MinExpChars > (*Info).ExpChars) {
                    (*Info).ExpChars = (byte)MinExpChars;
                }
            }
        }
        private static int abs(int val) {
            return (val < 0) ? -val : val;
        }
        //
        // Numeric Converter
        // Converter routine for converting a 32-bit value to character
        // digits in a specified base. Works from the end of the buffer
        // towards its start. Values 10 or greater are encoded using the
        // HexBase parameter.
        //
        public static unsafe uint _ValToStr(uint Value, byte* DestStr
              , uint DestMax, uint Base
              , uint MinDigits, byte HexBase) {
            // Returns the digit count, with the digits ending at DestStr[DestMax - 1], or 0 when
            // they do not fit. Zero-padding continues leftward up to MinDigits, and a Value of 0
            // with MinDigits 0 writes nothing. Example: 255 in base 16 with HexBase 97 gives "ff"
            // and returns 2.
            uint i = DestMax;
            while (Value != 0) {
                if (i-- == 0) {
                    return 0;
                }
                uint newvalue = Value / Base;
                int digitval = (int)(Value - newvalue * Base);
                if (digitval < 10) {
                    DestStr[i] = (byte)('0' + digitval);
                }
                else {
                    DestStr[i] = (byte)(HexBase + (digitval - 10));
                }
                Value = newvalue;
            }
            while (DestMax - i < MinDigits) {
                DestStr[--i] = 48;
            }
            return DestMax - i;
        }
        /// <summary>
        /// Parses a real number. _ConvertMantissa gives an integer mantissa, its exponent and the
        /// places before the point; an optional exponent follows, and range checks apply before
        /// scaling. Returns the characters consumed, negated on overflow or on a flagged underflow,
        /// or 0 when no number was found. Example: "12.5E3" gives mantissa 125, exponent -1, 2
        /// places and E exponent 3, so the result is 125 × 10^2 = 12500.
        /// </summary>
        public static unsafe int _StrToReal(byte* SourceStr, int SourceLen
              , uint FormatInfo, double* Result) {
            int SrcIdx = 0;
            double Mantissa;
            int Exponent, Exp_Digits;
            int TotalExponent = 0;
            int PreDotPlaces;
            SrcIdx = _ConvertMantissa(SourceStr, SourceLen, (ushort)FormatInfo, &Mantissa, &Exponent, &PreDotPlaces);
            if (SrcIdx == 0) {
                *Result = 0.0;
                return 0;
            }
            if (SrcIdx != SourceLen) {
                // Uppercase E is always accepted; lowercase e only with SRFlag_Lowercase_E_OK,
                // since && binds tighter than ||.
                if (SourceStr[SrcIdx] == 69 || SourceStr[SrcIdx] == 101 && (FormatInfo & SRFlag_Lowercase_E_OK) != 0) {
                    Exp_Digits = SourceLen - SrcIdx - 1;
                    if (Exp_Digits != 0) {
                        Exp_Digits = _GetExponent(SourceStr + SrcIdx + 1, SourceLen - SrcIdx - 1, Mantissa == 0.0, &TotalExponent);
                    }
                    // A bare E fails only under SRFlag_ErrorIfInvalid; otherwise the parse ends
                    // just before it.
                    if (Exp_Digits == 0) {
                        if ((FormatInfo & SRFlag_ErrorIfInvalid) != 0) {
                            return 0;
                        }
                    }
                    else {
                        // A negative count means the exponent overflowed. The int maximum marks a
                        // huge positive exponent, giving ±MaxRealValue; any other value marks a
                        // huge negative one, giving 0.
                        if (Exp_Digits < 0) {
                            SrcIdx += 1 - Exp_Digits;
                            if (TotalExponent == _SSIZET_MAX) {
                                *Result = Mantissa < 0 ? -MaxRealValue : MaxRealValue;
                                return -SrcIdx;
                            }
                            *Result = 0.0;
                            if ((FormatInfo & SRFlag_FailOnUnderflow) != 0) {
                                return -SrcIdx;
                            }
                            return SrcIdx;
                        }
                        SrcIdx += 1 + Exp_Digits;
                    }
                }
            }
            if (Mantissa == 0.0) {
                TotalExponent = 0;
            }
            double Scaled;
            // ResultExp is the power of ten of the leading digit, 3 + (2 - 1) = 4 for "12.5E3".
            int ResultExp = TotalExponent + (PreDotPlaces - 1);
            if (ResultExp > MaxValidExp) {
                *Result = Mantissa < 0 ? -MaxRealValue : MaxRealValue;
                return -SrcIdx;
            }
            // At the edge exponents, Mantissa × 10^Exponent decides. "1.8E308" gives 18 × 10^-1 =
            // 1.8, which is above 1.7, so it overflows.
            if (ResultExp == MaxValidExp) {
                Scaled = _MultPowerOf10(Mantissa, (short)Exponent);
                if (Scaled > MaxRealMant) {
                    *Result = Mantissa < 0 ? -MaxRealValue : MaxRealValue;
                    return -SrcIdx;
                }
            }
            if (ResultExp < MinValidExp) {
                *Result = 0.0;
                if ((FormatInfo & SRFlag_FailOnUnderflow) != 0) {
                    return -SrcIdx;
                }
                return SrcIdx;
            }
            if (ResultExp == MinValidExp) {
                Scaled = _MultPowerOf10(Mantissa, (short)Exponent);
                if (Scaled < MinRealMant) {
                    *Result = 0.0;
                    if ((FormatInfo & SRFlag_FailOnUnderflow) != 0) {
                        return -SrcIdx;
                    }
                    return SrcIdx;
                }
            }
            *Result = _MultPowerOf10(Mantissa, (short)(Exponent + TotalExponent));
            return SrcIdx;
        }
        /// <summary>
        /// Reads an optional sign and decimal digits and returns the characters used, sign
        /// included. For a zero number it only counts the characters. No digits gives 0. On
        /// overflow it stores int.MinValue or int.MaxValue according to the sign and returns the
        /// count negated.
        /// </summary>
        private static unsafe int _GetExponent(byte* SourceStr, int SourceLen
              , bool NumberIsZero, int* Exponent) {
            int i = 0;
            int idx = 0;
            int minus = 0;
            int Expval = 0;
            if (SourceStr[i] == 43) {
                i++;
            }
            else {
                if (SourceStr[i] == 45) {
                    i++;
                    minus = 1;
                }
            }
            idx = i;
            int ExpDigits;
            Expval = (int)_StrToVal((sbyte*)(SourceStr + idx), SourceLen - idx, 10u, &ExpDigits);
            if (NumberIsZero) {
                return idx + (ExpDigits < 0 ? -ExpDigits : ExpDigits);
            }
            if (ExpDigits == 0) {
                return 0;
            }
            if (ExpDigits < 0) {
                if (minus != 0) {
                    *Exponent = int.MinValue;
                } else {
                    *Exponent = _SSIZET_MAX;
                }
                return -(ExpDigits + idx);
            }
            if (minus != 0) {
                *Exponent = -Expval;
            } else {
                *Exponent = Expval;
            }
            return ExpDigits + idx;
        }
        /// <summary>
        /// Reads an unsigned value in Base, with letters of either case counting from 10, stopping
        /// at the first character not valid for Base. safe_base and safe_lmt bound the next step:
        /// in base 10 they are 429496729 and 5, so 4294967295 fits and 4294967296 does not. After
        /// an overflow the scan continues to count characters, and the result is the uint maximum
        /// with the count negated.
        /// </summary>
        private static unsafe uint _StrToVal(sbyte* SourceStr, int SourceLen
              , uint Base, int* CharsDone) {
            uint safe_base;
            uint safe_lmt;
            int i;
            uint retval = 0;
            sbyte ch;
            int valid = 1;
            if (SourceLen == 0) {
                *CharsDone = 0;
                return 0;
            }
            safe_base = _SIZET_MAX / Base;
            safe_lmt = _SIZET_MAX - safe_base * Base;
            for (i = 0; i < SourceLen; i++) {
                ch = SourceStr[i];
                if (Cla.isdigit(ch)) {
                    ch -= 48; //  '0'
                }
                else {
                    if (Cla.isalpha(ch)) {
                        ch = (sbyte)(Cla.toupper(ch) - 65 + 10); //  'A'
                    }
                    else {
                        ch = Invalid_Digit;
                    }
                }
                if (ch >= (long)(ulong)Base) {
                    break;
                }
                if (retval > safe_base) {
                    valid = 0;
                }
                else {
                    if (retval == safe_base && ch > (long)(ulong)safe_lmt) {
                        valid = 0;
                    }
                }
                if (valid != 0) {
                    retval = (uint)((long)(ulong)(retval * Base) + ch);
                }
            }
            if (valid != 0) {
                *CharsDone = i;
                return retval;
            }
            *CharsDone = -i;
            return _SIZET_MAX;
        }
        /// <summary>
        /// Reads a sign, digits and one '.', and builds an integer mantissa from up to 20
        /// significant digits, an exponent that counts the fraction digits taken, and the number of
        /// places before the point. Runs of zeros wait in ZeroStart and are multiplied in only when
        /// a nonzero digit follows, so trailing fraction zeros never change the result. Returns the
        /// index after the last character used, or 0 when there are no digits or a flag check
        /// fails. Example: "0.05" gives mantissa 5, exponent -2 and places -1.
        /// </summary>
        public static unsafe int _ConvertMantissa(byte* SourceStr, int SourceLen
              , ushort FormatInfo, double* Mantissa
              , int* Exponent, int* PreDotPlaces) {
            //  0 while in the integer part, 1 after the decimal point
            int Part = 0;
            //  [Integer, Decimal]
            int[] GotDigits = new int[2];
            int Idx = 0;
            int IsNeg = 0;
            int LocalExp = 0;
            double mant = 0.0;
            //  Count of leading 0's
            int ZeroStart = 0;
            int CummulativeDigits = 0;
            if (SourceLen == 0) {
                return 0;
            }
            if (SourceStr[Idx] == 43) { // '+'
                Idx++;
            }
            else {
                if (SourceStr[Idx] == 45) { // '-'
                    Idx++;
                    IsNeg = 1;
                }
            }
            for (; Idx < SourceLen; Idx++) {
                sbyte Digit = (sbyte)SourceStr[Idx];
                if (Cla.isdigit(Digit)) {
                    GotDigits[Part] = 1;
                    if (Digit == 48) {
                        //  Zero suppression
                        ZeroStart++;
                    }
                    else {
                        if (ZeroStart != 0) {
                            //  Processing digits that count, or would count
                            if (CummulativeDigits < MaxSensibleDigits) {
                                // A zero run before the first significant digit is not multiplied
                                // in, but in the fraction part it still lowers LocalExp.
                                if (CummulativeDigits != 0) {
                                    if (ZeroStart + CummulativeDigits > MaxSensibleDigits) {
                                        ZeroStart = MaxSensibleDigits - CummulativeDigits;
                                    }
                                    mant = _MultPowerOf10(mant, (short)ZeroStart);
                                    CummulativeDigits += ZeroStart;
                                }
                                if (Part != 0) {
                                    //  Adjust the exponent for zero suppression
                                    LocalExp -= ZeroStart;
                                }
                            }
                            ZeroStart = 0;
                        }
                        CummulativeDigits++;
                        // The first significant digit after the point sets PreDotPlaces to
                        // LocalExp, which is then minus the number of fraction zeros before it.
                        if (CummulativeDigits == 1 && Part != 0) {
                            *PreDotPlaces = LocalExp;
                        }
                        // Digits past the twentieth still count in CummulativeDigits but are not
                        // added to mant.
                        if (CummulativeDigits <= MaxSensibleDigits) {
                            //  Limit number of digits considered
                            if (Part != 0) {
                                LocalExp--;
                            }
                            mant = mant * 10.0 + (Digit - 48);
                        }
                    }
                }
                else {
                    //  No more than 1 decimal point
                    if (Digit != 46 || Part != 0) {
                        break;
                    }
                    Part = 1;
                    //  How many ints before?
                    *PreDotPlaces = CummulativeDigits;
                    if (ZeroStart != 0) {
                        if (CummulativeDigits != 0 && CummulativeDigits < MaxSensibleDigits) {
                            if (ZeroStart + CummulativeDigits > MaxSensibleDigits) {
                                ZeroStart = MaxSensibleDigits - CummulativeDigits;
                            }
                            mant = _MultPowerOf10(mant, (short)ZeroStart);
                            CummulativeDigits += ZeroStart;
                        }
                        ZeroStart = 0;
                    }
                }
            }
            if (GotDigits[0] == 0 && GotDigits[1] == 0) {
                return 0;
            }
            if ((FormatInfo & SRFlag_NeedDigitPrePoint) != 0 && GotDigits[0] == 0) {
                return 0;
            }
            // Without a point, a pending zero run is multiplied in at the end, so "120" gives
            // mantissa 120 and 3 places.
            if (Part == 0) {
                if (ZeroStart != 0 && CummulativeDigits != 0) {
                    if (ZeroStart + CummulativeDigits > MaxSensibleDigits) {
                        ZeroStart = MaxSensibleDigits - CummulativeDigits;
                    }
                    mant = _MultPowerOf10(mant, (short)ZeroStart);
                    CummulativeDigits += ZeroStart;
                }
                *PreDotPlaces = CummulativeDigits;
            }
            if (Part != 0) {
                if ((FormatInfo & SRFlag_NeedDigitPostPoint) != 0 && GotDigits[1] == 0) {
                    return 0;
                }
            }
            else {
                if ((FormatInfo & SRFlag_NeedDecPoint) != 0) {
                    return 0;
                }
            }
            if (IsNeg != 0) {
                *Mantissa = -mant;
            }
            else {
                *Mantissa = mant;
            }
            *Exponent = LocalExp;
            return Idx;
        }
        /// <summary>
        /// Parses a signed 32-bit integer in Base, with an optional sign and, for base 16 with
        /// Skip_0x_Prefix, an optional 0x. CharsDone includes the sign and prefix and keeps
        /// _StrToVal's sign convention. Magnitudes of 2^31 or more clamp to int.MinValue or
        /// int.MaxValue with CharsDone negated, except exactly 2^31 when negative. So "-2147483648"
        /// gives int.MinValue and 11, while "2147483648" gives int.MaxValue and -10.
        /// </summary>
        public static unsafe int _StrToInt(byte* SourceStr, int SourceLen
              , uint Base, ushort ConvInfo, int* CharsDone) {
            int SrcIdx = 0;
            uint Retval = 0;
            int IsNeg = 0;
            if (SourceLen == 0) {
                *CharsDone = 0;
                return 0;
            }
            if (*SourceStr == 43) {
                SrcIdx = 1;
            }
            else {
                if (*SourceStr == 45) {
                    SrcIdx = 1;
                    IsNeg = 1;
                }
            }
            if (Base == 16 && (ConvInfo & Skip_0x_Prefix) != 0 && (SourceLen - SrcIdx > 1) && SourceStr[SrcIdx] == 48 && Cla.toupper((sbyte)SourceStr[SrcIdx + 1]) == 88) {
                SrcIdx += 2;
            }
            Retval = _StrToVal((sbyte*)(SourceStr + SrcIdx), SourceLen - SrcIdx, Base, CharsDone);
            if (*CharsDone != 0) {
                if (*CharsDone < 0) {
                    *CharsDone -= SrcIdx;
                }
                else {
                    *CharsDone += SrcIdx;
                }
            }
            if (Retval >= 0x80000000) {
                if (IsNeg != 0 && Retval == 0x80000000) {
                    return int.MinValue;
                }
                if (*CharsDone > 0) {
                    *CharsDone = -(*CharsDone);
                }
                if (IsNeg != 0) {
                    return int.MinValue;
                }
                return _SSIZET_MAX;
            }
            if (IsNeg != 0) {
                return -(int)Retval;
            }
            return (int)Retval;
        }
        /// <summary>
        /// Lays out a real number from the converter's description, in this order: left spaces,
        /// sign, zeros owed before the point, mantissa digits, zero fill, point, zeros owed after
        /// the point, remaining digits, zero fill, exponent text and right spaces. Returns the
        /// length written, with no terminator, or 0 when DestLen is too small. The text of a
        /// special value is copied as is.
        /// </summary>
        private static unsafe uint _RealToStr(double Value, byte* DestStr
              , uint DestLen, FltFmt Format
              , uint Precision, uint FieldWidth
              , int MinExpChars, uint FormatInfo) {
            RealInfo Info;
            uint buffer_fcvt_len;
            uint SrcMantIdx = 0;
            uint DstIdx = 0;
            uint ElemCount;
            uint FillLength = 0;
            uint RightFill = 0;
            if (_CvtRealToStr(Value, Format, Precision, MinExpChars, &Info, FormatInfo) != 0) {
                if (DestLen < Info.MantLen) {
                    return 0;
                }
                _mix_mem_lr_mov(DestStr, (byte*)Info.Mantissa, Info.MantLen);
                return Info.MantLen;
            }
            buffer_fcvt_len = (Info.SignChar != 0 ? 1u : 0u) + Info.PrePointChars + Info.PointChars + Info.PostPointChars + Info.ExpChars;
            // When widening to FieldWidth, left justification pads on the right, and PadWithZeros
            // adds leading zeros counted as pre-point places; otherwise spaces go on the left. A
            // 4-character "-1.5" padded with zeros to width 6 becomes "-001.5".
            if (FieldWidth > buffer_fcvt_len) {
                uint pad = FieldWidth - buffer_fcvt_len;
                if ((FormatInfo & RSFlag_LeftJustify) != 0) {
                    RightFill = pad;
                }
                else {
                    if ((FormatInfo & RSFlag_PadWithZeros) != 0) {
                        Info.PrePointChars += pad;
                        Info.ImplicitZeros += pad;
                    }
                    else {
                        FillLength = pad;
                    }
                }
                buffer_fcvt_len = FieldWidth;
            }
            if (DestLen < buffer_fcvt_len) {
                return 0;
            }
            if (FillLength != 0) {
                mem.@set(DestStr + DstIdx, 32, FillLength);
                DstIdx += FillLength;
            }
            if (Info.SignChar != 0) {
                DestStr[DstIdx++] = (byte)Info.SignChar;
            }
            // Owed zeros fill the pre-point places first; any left over go after the point, before
            // the mantissa digits.
            ElemCount = Cla.min(Info.PrePointChars, Info.ImplicitZeros);
            if (ElemCount != 0) {
                mem.@set(DestStr + DstIdx, 48, ElemCount);
                DstIdx += ElemCount;
                //Adjust what is left
                Info.PrePointChars -= ElemCount;
                Info.ImplicitZeros -= ElemCount;
            }
            // Copy the pre-point digits if any
            ElemCount = Cla.min(Info.PrePointChars, Info.MantLen);
            if (ElemCount != 0) {
                mem.cpy(DestStr + DstIdx, (byte*)Info.Mantissa + SrcMantIdx, ElemCount);
                DstIdx += ElemCount;
                //Advance indices to what we copied
                SrcMantIdx += ElemCount;
                // Adjust what is left
                Info.PrePointChars -= ElemCount;
            }
            if (Info.PrePointChars > 0) {
                mem.@set(DestStr + DstIdx, 48, Info.PrePointChars);
                DstIdx += Info.PrePointChars;
            }
            if (Info.PointChars != 0) {
                DestStr[DstIdx++] = 46;
            }
            ElemCount = Cla.min(Info.PostPointChars, Info.ImplicitZeros);
            if (ElemCount != 0) {
                mem.@set(DestStr + DstIdx, 48, ElemCount);
                DstIdx += ElemCount;
                //Adjust what is left
                Info.PostPointChars -= ElemCount;
            }
            // Copy the post-point digits if any
            ElemCount = Cla.min(Info.PostPointChars, Info.MantLen - SrcMantIdx);
            if (ElemCount != 0) {
                mem.cpy(DestStr + DstIdx, (byte*)Info.Mantissa + SrcMantIdx, ElemCount);
                DstIdx += ElemCount;
                //Advance indices to what we copied
                SrcMantIdx += ElemCount;
                // Adjust what is left
                Info.PostPointChars -= ElemCount;
            }
            if (Info.PostPointChars > 0) {
                mem.@set(DestStr + DstIdx, 48, Info.PostPointChars);
                DstIdx += Info.PostPointChars;
            }
            // Copy exponential digits if any
            if (Info.ExpChars != 0) {
                mem.cpy(DestStr + DstIdx, Info.Exponent, Info.ExpChars);
                DstIdx += Info.ExpChars;
            }
            if (RightFill != 0) {
                mem.@set(DestStr + DstIdx, 32, RightFill);
                DstIdx += RightFill;
            }
            return DstIdx;
        }

        // A table lookup routine for finding the power of 10 of
        // a given number.
        private static double _GetPowerOf10(short Exponent) {
            // Returns 10^Exponent by taking 10^(Exponent mod 8) from IndexedExponent and
            // multiplying in an ExponentList row for each higher set bit. So 13 is 5 + 8, giving
            // 1e5 × 1e8, and 20 is 4 + 16, giving 1e4 × 1e16. Exponents above 308 give
            // MaxRealValue and those below -330 give 0; 0 takes the negative branch and gives 1.
            int shift = IndexShift;
            double PowerVal;
            if (Exponent > 0) {
                if (Exponent > MaxValidExp) {
                    return MaxRealValue;
                }
                // Grab the 1-7 value
                PowerVal = IndexedExponent[Exponent & (IndexSize - 1)][0];
                Exponent >>= IndexShift;
                while (Exponent != 0) {
                    if ((Exponent & 1) != 0) {
                        // Power-of-2 exponent bit is set
                        PowerVal *= ExponentList[shift][0];
                    }
                    Exponent >>= 1;
                    shift++;
                }
            }
            else {
                if (Exponent < MinValidExp) {
                    return 0.0;
                }
                Exponent = (short)(-Exponent);
                PowerVal = IndexedExponent[Exponent & (IndexSize - 1)][1];
                Exponent >>= IndexShift;
                while (Exponent != 0) {
                    if ((Exponent & 1) != 0) {
                        PowerVal *= ExponentList[shift][1];
                    }
                    Exponent >>= 1;
                    shift++;
                }
            }
            return PowerVal;
        }
        /// <summary>
        /// Multiplies Result by 10^Exponent with the same bit walk, applying each factor to Result
        /// directly. Out-of-range exponents return MaxRealValue or 0.0 without using Result.
        /// </summary>
        private static double _MultPowerOf10(double Result, short Exponent) {
            int shift = IndexShift;
            if (Exponent > 0) {
                if (Exponent > MaxValidExp) {
                    return MaxRealValue;
                }
                // Grab the 1-7 value
                Result *= IndexedExponent[Exponent & (IndexSize - 1)][0];
                Exponent >>= IndexShift;
                while (Exponent != 0) {
                    if ((Exponent & 1) != 0) {
                        // Power-of-2 exponent bit is set
                        Result *= ExponentList[shift][0];
                    }
                    Exponent >>= 1;
                    shift++;
                }
            }
            else {
                if (Exponent < MinValidExp) {
                    return 0.0;
                }
                Exponent = (short)(-Exponent);
                Result *= IndexedExponent[Exponent & (IndexSize - 1)][1];
                Exponent >>= IndexShift;
                while (Exponent != 0) {
                    if ((Exponent & 1) != 0) {
                        Result *= ExponentList[shift][1];
                    }
                    Exponent >>= 1;
                    shift++;
                }
            }
            return Result;
        }

        /// <summary>
        /// Builds the power tables and allocates the 255-byte conversion buffer once for all
        /// instances.
        /// </summary>
        static unsafe STACKEDDECIMAL_() {
            Pow10 = new double[] {
                1e0, 1e1, 1e2, 1e3, 1e4, 1e5, 1e6, 1e7, 1e8, 1e9,
                1e10, 1e11, 1e12, 1e13, 1e14, 1e15, 1e16
            };
            factor = new byte[] { 0, 5, 3, 2, 2, 0, 0, 0, 0, 0 };
            TypeNames = new sbyte*[] {
                mem.ToBytes(""),
                mem.ToBytes("NaN"),
                mem.ToBytes("(+Infinity)"),
                mem.ToBytes("(-Infinity)")
            };
            ExponentList = new double[][] {
                new double[] { 1e1, 1e-1 },
                new double[] { 1e2, 1e-2 },
                new double[] { 1e4, 1e-4 },
                new double[] { 1e8, 1e-8 },
                new double[] { 1e16, 1e-16 },
                new double[] { 1e32, 1e-32 },
                new double[] { 1e64, 1e-64 },
                new double[] { 1e128, 1e-128 },
                new double[] { 1e256, 1e-256 },
                new double[] { MaxRealValue, 0d },
                new double[] { MaxRealValue, 0d },
                new double[] { MaxRealValue, 0d },
                new double[] { MaxRealValue, 0d }
            };
            IndexedExponent = new double[][] {
                new double[] { 1d, 1d },
                new double[] { 1e1, 1e-1 },
                new double[] { 1e2, 1e-2 },
                new double[] { 1e3, 1e-3 },
                new double[] { 1e4, 1e-4 },
                new double[] { 1e5, 1e-5 },
                new double[] { 1e6, 1e-6 },
                new double[] { 1e7, 1e-7 }
            };
            ConvertBuffer = (sbyte*)mem.alloc(ConvertBufferLen);
        }

        /// <summary>
        /// Output layouts. SetFormatInfo groups them into exponential, fixed and engineering forms,
        /// and gcvt passes CChooseFormat.
        /// </summary>
        private enum FltFmt : int {
            CExpFormat = 0,
            PasExpFormat = 1,
            ModExpFormat = 2,
            CFixedFormat = 3,
            PasFixedFormat = 4,
            ModFixedFormat = 5,
            ModEngFormat = 6,
            CChooseFormat = 7,
        }

        /// <summary>
        /// Layout of one converted real, filled through a pointer by _CvtRealToStr and read by
        /// _CvtReal and _RealToStr. Each *Chars field is a count of output characters.
        /// </summary>
        public unsafe struct RealInfo {
            public fixed sbyte Mantissa[MaxMantissaChars];
            public fixed sbyte Exponent[MaxExpChars];
            public short ExpValue;
            public uint MantLen;
            public byte ExpChars;
            public sbyte SignChar;
            /// <summary>
            /// Zeros printed before the mantissa digits. _RealToStr spends them on pre-point places
            /// first.
            /// </summary>
            public uint ImplicitZeros;
            public uint PrePointChars;
            public uint PointChars;
            public uint PostPointChars;
            public int MantIsNegative;
        }

        /// <summary>
        /// The order matches TypeNames, which _SetSpecialStr indexes by this value.
        /// </summary>
        private enum RealNumberType : int {
            NormalNumber = 0,
            NotANumber = 1,
            PlusInfinity = 2,
            MinusInfinity = 3,
        }
    }
}
