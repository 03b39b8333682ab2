/*
 * Implements the language's DECIMAL and PDECIMAL numbers as a struct that pairs a System.Decimal
 * with declared digits, places and a kind. Every constructor that takes a value chains to the one
 * that runs it through Fit, and Assign calls Fit itself; Fit rounds the number, caps it and pads
 * its scale to the declaration, while free values (digits -1) pass through unchanged. Text is read
 * two ways: the lenient Parse, which stops at the first character it can't use, and the strict
 * ParseStrict behind the string constructors, which throws. Both rewrite any exponent into plain
 * digits with ConvertExponentToFloatFormat before calling decimal.Parse. Binary arithmetic
 * operators return free Normal values, so a declaration is applied only when a result is stored
 * with Assign or a declaring constructor, and comparisons, equality and hashing look at the number
 * alone.
 */
using System;
using System.Data.SqlTypes;
using System.Globalization;

namespace Clarion
{
    /// <summary>
    /// DECIMAL and PDECIMAL values: exact fixed-point numbers of a declared number of digits and
    /// places. A value built with digits -1 (and places -1) is a free intermediate result that
    /// keeps every digit; Assign stores a value rounded to the target's declared places.
    /// The digits are held in a System.Decimal, so at most 28-29 significant digits are kept
    /// (the language allows 31).
    /// </summary>
    [Serializable]
    public struct ClaDecimal : IComparable, IConvertible, IFormattable
    {
        /// <summary>
        /// Several names share a value, so DECIMAL, Decimal and CLADECIMAL are all Normal (1), and
        /// PDECIMAL and PDecimal are Packed (2). Nothing in this struct's arithmetic, rounding or
        /// size reckoning reads the kind; it is stored, passed on by Fix, Power and unary minus,
        /// and reported by Kind.
        /// </summary>
        public enum EDecimalKind
        {
            /// <summary>
            /// eUndecided never stays in a constructed value: the core constructor turns it into
            /// Normal, and the copying constructor first swaps it for the source's kind. Only a
            /// default(ClaDecimal) still holds it, and Kind reports that as Normal.
            /// </summary>
            eUndecided = 0,
            Normal = 1,
            DECIMAL = Normal,
            Decimal = Normal,
            CLADECIMAL = Normal,
            Packed = 2,
            PDECIMAL = Packed,
            PDecimal = Packed,
            Real = 3,
            General = 4
        }

        /// <summary>Most digits a declared DECIMAL may have in the language.</summary>
        public const int MaxDigits = 31;

        private static readonly CultureInfo s_Invariant = CultureInfo.InvariantCulture;

        /// <summary>
        /// The number itself; for a declared value Fit keeps it rounded, capped and normally
        /// carrying the declared scale, and that scale is what PlacesOf and the SqlDecimal
        /// conversion read.
        /// </summary>
        private decimal m_Value;
        // Declared digits plus one, so the default value (0) is a free value.
        private int m_DigitsPlusOne;
        /// <summary>
        /// Declared places, from 0 to m_Digits; the constructor sets -1 for a free value, though a
        /// default(ClaDecimal) leaves it at 0, and Scale doesn't read it for free values.
        /// </summary>
        private int m_Places;
        private EDecimalKind m_Kind;

        /// <summary>
        /// -1 for a free value, else 0 to MaxDigits; IsFixed, Precision, Scale and Fit all branch
        /// on its sign.
        /// </summary>
        private int m_Digits
        {
            get { return m_DigitsPlusOne - 1; }
        }

        #region Constructors

        public ClaDecimal(int iDigits, int iPlaces)
            : this(iDigits, iPlaces, EDecimalKind.Normal)
        {
        }

        /// <summary>
        /// Sets the declaration only; the value starts at 0. Out-of-range declarations are pulled
        /// in rather than rejected: (40, 5) becomes 31 digits and 5 places, (5, 9) becomes 5 and 5,
        /// and (5, -2) becomes 5 and 0. Any negative digit count makes a free value and ignores
        /// iPlaces.
        /// </summary>
        public ClaDecimal(int iDigits, int iPlaces, EDecimalKind eKind)
        {
            m_Value = 0m;
            m_Kind = eKind == EDecimalKind.eUndecided ? EDecimalKind.Normal : eKind;
            if (iDigits < 0)
            {
                m_DigitsPlusOne = 0;
                m_Places = -1;
            }
            else
            {
                if (iDigits > MaxDigits)
                    iDigits = MaxDigits;
                if (iPlaces < 0)
                    iPlaces = 0;
                if (iPlaces > iDigits)
                    iPlaces = iDigits;
                m_DigitsPlusOne = iDigits + 1;
                m_Places = iPlaces;
            }
        }

        /// <summary>
        /// Every value-taking constructor ends here, so each stored value has gone through Fit; a
        /// free declaration keeps the value exactly as given.
        /// </summary>
        public ClaDecimal(int iDigits, int iPlaces, decimal value, EDecimalKind eKind)
            : this(iDigits, iPlaces, eKind)
        {
            m_Value = Fit(value, m_Digits, m_Places);
        }

        public ClaDecimal(int iDigits, int iPlaces, decimal value)
            : this(iDigits, iPlaces, value, EDecimalKind.Normal)
        {
        }

        public ClaDecimal(int iDigits, int iPlaces, double value, EDecimalKind eKind)
            : this(iDigits, iPlaces, FromDouble(value), eKind)
        {
        }

        public ClaDecimal(int iDigits, int iPlaces, double value)
            : this(iDigits, iPlaces, FromDouble(value), EDecimalKind.Normal)
        {
        }

        /// <summary>
        /// The float is turned into a decimal first, then into a double for FromDouble's shortest
        /// round-trip text, so 0.1f comes out as 0.1 rather than its longer binary expansion.
        /// </summary>
        public ClaDecimal(int iDigits, int iPlaces, float value, EDecimalKind eKind)
            : this(iDigits, iPlaces, FromDouble((double)(decimal)value), eKind)
        {
        }

        public ClaDecimal(int iDigits, int iPlaces, float value)
            : this(iDigits, iPlaces, value, EDecimalKind.Normal)
        {
        }

        public ClaDecimal(int iDigits, int iPlaces, int value, EDecimalKind eKind)
            : this(iDigits, iPlaces, (decimal)value, eKind)
        {
        }

        public ClaDecimal(int iDigits, int iPlaces, int value)
            : this(iDigits, iPlaces, (decimal)value, EDecimalKind.Normal)
        {
        }

        public ClaDecimal(int iDigits, int iPlaces, uint value, EDecimalKind eKind)
            : this(iDigits, iPlaces, (decimal)value, eKind)
        {
        }

        public ClaDecimal(int iDigits, int iPlaces, long value, EDecimalKind eKind)
            : this(iDigits, iPlaces, (decimal)value, eKind)
        {
        }

        public ClaDecimal(int iDigits, int iPlaces, long value)
            : this(iDigits, iPlaces, (decimal)value, EDecimalKind.Normal)
        {
        }

        public ClaDecimal(int iDigits, int iPlaces, ulong value, EDecimalKind eKind)
            : this(iDigits, iPlaces, (decimal)value, eKind)
        {
        }

        public ClaDecimal(int iDigits, int iPlaces, SqlDecimal value, EDecimalKind eKind)
            : this(iDigits, iPlaces, FromSqlDecimal(value), eKind)
        {
        }

        public ClaDecimal(int iDigits, int iPlaces, SqlDecimal value)
            : this(iDigits, iPlaces, FromSqlDecimal(value), EDecimalKind.Normal)
        {
        }

        /// <summary>
        /// An undecided kind keeps the kind of the source value.
        /// </summary>
        public ClaDecimal(int iDigits, int iPlaces, ClaDecimal value, EDecimalKind eKind)
            : this(iDigits, iPlaces, value.m_Value, eKind == EDecimalKind.eUndecided ? value.Kind : eKind)
        {
        }

        /// <summary>
        /// Passing eUndecided makes the new value take the source's kind.
        /// </summary>
        public ClaDecimal(int iDigits, int iPlaces, ClaDecimal value)
            : this(iDigits, iPlaces, value, EDecimalKind.eUndecided)
        {
        }

        /// <summary>
        /// Text in the invariant form "[-]digits[.digits][e[+|-]digits]". A number too large
        /// throws OverflowException, any other bad text FormatException.
        /// </summary>
        public ClaDecimal(int iDigits, int iPlaces, string value, EDecimalKind eKind)
            : this(iDigits, iPlaces, ParseStrict(value), eKind)
        {
        }

        public ClaDecimal(int iDigits, int iPlaces, string value)
            : this(iDigits, iPlaces, value, EDecimalKind.Normal)
        {
        }

        /// <summary>
        /// The one-argument constructors make free values with digits -1, so the number is kept
        /// unrounded and uncapped.
        /// </summary>
        public ClaDecimal(int value)
            : this(-1, -1, (decimal)value, EDecimalKind.Normal)
        {
        }

        public ClaDecimal(long value)
            : this(-1, -1, (decimal)value, EDecimalKind.Normal)
        {
        }

        public ClaDecimal(decimal value)
            : this(-1, -1, value, EDecimalKind.Normal)
        {
        }

        /// <summary>
        /// Goes through FromDouble, so NaN and infinities throw OverflowException.
        /// </summary>
        public ClaDecimal(double value)
            : this(-1, -1, FromDouble(value), EDecimalKind.Normal)
        {
        }

        public ClaDecimal(string value)
            : this(-1, -1, value, EDecimalKind.Normal)
        {
        }

        #endregion

        #region Properties

        /// <summary>Declared digits, or -1 for a free value.</summary>
        public int Precision
        {
            get
            {
                if (m_Digits >= 0)
                    return m_Digits;
                // A free value has no declaration, so it reports the digits it holds: integer
                // digits plus its scale, at least 1; for example 12.50 gives 4.
                return DigitsOf(m_Value);
            }
        }

        /// <summary>Declared places, or the places the free value holds.</summary>
        public int Scale
        {
            get
            {
                if (m_Digits >= 0)
                    return m_Places;
                // The scale the System.Decimal carries, trailing zeros included: a free 2.500
                // reports 3 and 2.5 reports 1.
                return PlacesOf(m_Value);
            }
        }

        public EDecimalKind Kind
        {
            get { return m_Kind == EDecimalKind.eUndecided ? EDecimalKind.Normal : m_Kind; }
        }

        public bool IsFixed
        {
            get { return m_Digits >= 0; }
        }

        /// <summary>Bytes the value takes in a record buffer: a sign nibble and Precision digit nibbles.</summary>
        public int ClaSize()
        {
            // Precision 5 gives 5 digit nibbles plus a sign nibble, 6 nibbles or 3 bytes;
            // precision 4 gives 5 nibbles, which round up to 3 bytes. A free value is sized by the
            // digits it currently holds.
            return (Precision >> 1) + 1;
        }

        #endregion

        #region Assignment

        /// <summary>
        /// Stores the value in this variable, rounded to its declared places (half away from
        /// zero). A value beyond the declared digits stores the largest value the declaration
        /// holds, with the value's sign.
        /// </summary>
        public void Assign(ClaDecimal value)
        {
            // Only this variable's declaration matters: the source's digits, places and kind are
            // dropped, and this variable keeps its own kind.
            m_Value = Fit(value.m_Value, m_Digits, m_Places);
        }

        public void Assign(decimal value)
        {
            m_Value = Fit(value, m_Digits, m_Places);
        }

        public void Assign(int value)
        {
            Assign((decimal)value);
        }

        public void Assign(long value)
        {
            Assign((decimal)value);
        }

        public void Assign(double value)
        {
            Assign(FromDouble(value));
        }

        public void Assign(string value)
        {
            // Uses the lenient Parse, unlike the string constructors: "12abc" assigns 12 and text
            // with no number assigns 0, but null throws NullReferenceException.
            Assign(Parse(value, EDecimalKind.Normal).m_Value);
        }

        /// <summary>
        /// Applies a declaration to a number in three steps: round to the places, cap at the
        /// largest magnitude the digits allow, then pad the scale.
        /// </summary>
        private static decimal Fit(decimal value, int iDigits, int iPlaces)
        {
            if (iDigits < 0)
                return value;
            // System.Decimal keeps at most 28 places, so declarations with more places round to
            // 28. With 5 digits and 2 places, 12345.678 rounds to 12345.68.
            decimal d = Math.Round(value, Math.Min(iPlaces, 28), MidpointRounding.AwayFromZero);
            // 10 to the power 29 is past System.Decimal's range, so when 29 or more integer digits
            // are declared there is no cap beyond what decimal itself holds.
            if (iDigits - iPlaces < 29)
            {
                // The largest value is all nines: 5 digits and 2 places give 1000 - 0.01 = 999.99,
                // so 12345.68 becomes 999.99 and -12345.68 becomes -999.99; 3 digits and 0 places
                // give 1000 - 1 = 999.
                decimal limit = Pow10(iDigits - iPlaces) - Pow10Negative(iPlaces);
                if (d > limit)
                    d = limit;
                else if (d < -limit)
                    d = -limit;
            }
            // Hold the value with exactly the declared places, so its text and its SqlDecimal form
            // show them.
            if (iPlaces <= 28 && PlacesOf(d) < iPlaces)
            {
                // Adding a zero that carries iPlaces of scale raises the scale without changing
                // the value, because decimal addition keeps the larger scale: 5 becomes 5.00. If
                // the addition throws OverflowException, the value keeps its current scale.
                try { d = d + new decimal(0, 0, 0, false, (byte)iPlaces); }
                catch (OverflowException) { }
            }
            return d;
        }

        /// <summary>
        /// Exact for n up to 28; Fit checks the digit count before calling it with anything larger.
        /// An n of 0 or below gives 1.
        /// </summary>
        private static decimal Pow10(int n)
        {
            decimal d = 1m;
            for (int i = 0; i < n; i++)
                d *= 10m;
            return d;
        }

        /// <summary>
        /// 10 to the power -n, built as the decimal 1 with scale n, so n = 2 gives 0.01. An n of 0
        /// gives 1; a negative n, or one above 28 (a scale decimal can't hold), gives 0.
        /// </summary>
        private static decimal Pow10Negative(int n)
        {
            if (n <= 0)
                return n == 0 ? 1m : 0m;
            if (n > 28)
                return 0m;
            return new decimal(1, 0, 0, false, (byte)n);
        }

        private static int PlacesOf(decimal d)
        {
            // The scale sits in bits 16 to 23 of the fourth word that decimal.GetBits returns;
            // 1.250 has scale 3.
            return (decimal.GetBits(d)[3] >> 16) & 0xFF;
        }

        private static int DigitsOf(decimal d)
        {
            // Counts integer digits from the text of the truncated magnitude, with a zero integer
            // part counting as none, then adds the scale: 12.50 gives 2 + 2 = 4, 0.05 gives 0 + 2
            // = 2, and 0 gives 1 through the floor on the last line.
            string s = decimal.Truncate(Math.Abs(d)).ToString(s_Invariant);
            int iInt = s == "0" ? 0 : s.Length;
            int iDigits = iInt + PlacesOf(d);
            return iDigits == 0 ? 1 : iDigits;
        }

        #endregion

        #region Static helpers

        /// <summary>Drops the fraction (toward zero).</summary>
        public static ClaDecimal Fix(ClaDecimal value)
        {
            // decimal.Truncate moves toward zero, so 2.7 gives 2 and -2.7 gives -2; the result is
            // free and keeps the source's kind.
            return new ClaDecimal(-1, -1, decimal.Truncate(value.m_Value), value.Kind);
        }

        /// <summary>
        /// Raises a decimal to a power. Whole exponents are worked out exactly by repeated
        /// multiplication; others go through double.
        /// </summary>
        public static ClaDecimal Power(ClaDecimal value, double exponent)
        {
            // Whole exponents up to 1000 in size take the exact route; 2.5 or 1001 go straight
            // through double.
            if (exponent == Math.Floor(exponent) && Math.Abs(exponent) <= 1000)
            {
                // Square-and-multiply over the bits of n: for n = 5 (binary 101) result takes b, b
                // is squared twice to b^4, then result takes b^4, giving b^5. An exponent of 0
                // leaves result at 1.
                int n = (int)Math.Abs(exponent);
                decimal result = 1m;
                decimal b = value.m_Value;
                try
                {
                    while (n > 0)
                    {
                        if ((n & 1) != 0)
                            result *= b;
                        n >>= 1;
                        // Skipping the last squaring avoids an OverflowException from a square
                        // that would never be used.
                        if (n > 0)
                            b *= b;
                    }
                    // A negative exponent takes the reciprocal of the positive power, so 2 to the
                    // -3 is 1/8 = 0.125.
                    if (exponent < 0)
                        result = 1m / result;
                    return new ClaDecimal(-1, -1, result, value.Kind);
                }
                catch (OverflowException)
                {
                }
            }
            // An overflow in the exact route also lands here. A NaN or infinity from Math.Pow,
            // such as a negative base with a fractional exponent, makes FromDouble throw
            // OverflowException, and the result keeps only what double's round-trip text shows.
            return new ClaDecimal(-1, -1, FromDouble(Math.Pow((double)value.m_Value, exponent)), value.Kind);
        }

        public static ClaDecimal Power(decimal value, double exponent)
        {
            return Power(new ClaDecimal(value), exponent);
        }

        public static ClaDecimal Parse(string strValue)
        {
            return Parse(strValue, EDecimalKind.Normal);
        }

        /// <summary>
        /// Reads the number at the start of the text, the way the language converts a string to
        /// a number: blanks around it are skipped, then an optional sign, digits, one '.', more
        /// digits and an optional exponent; reading stops at any other character. Text without a
        /// number gives 0. Digits past what the value can hold are dropped from the end.
        /// </summary>
        public static ClaDecimal Parse(string strValue, EDecimalKind eKind)
        {
            // Only spaces are trimmed, not tabs or other white space.
            if (strValue == null)
                throw new NullReferenceException();
            strValue = strValue.Trim(' ');
            int i = 0;
            bool bNeg = false;
            if (i < strValue.Length && (strValue[i] == '-' || strValue[i] == '+'))
            {
                bNeg = strValue[i] == '-';
                i++;
            }
            // Starting the mantissa with "0" means text with no digits reads as 0, and ".5" reads
            // as "0.5".
            string strMantissa = "0";
            while (i < strValue.Length && Char.IsDigit(strValue, i))
                strMantissa += strValue[i++];
            // Only one point is taken: "1.2.3" stops at the second point and reads 1.2.
            if (i < strValue.Length && strValue[i] == '.')
            {
                strMantissa += strValue[i++];
                while (i < strValue.Length && Char.IsDigit(strValue, i))
                    strMantissa += strValue[i++];
            }
            bool bExpNeg;
            int iExp;
            // An exponent is used only if it is well formed; otherwise reading stops before it, so
            // "2e" reads 2. "1e3x" gives the mantissa "01", moved 3 places to "01000", which is
            // 1000; "-3e-2" reads "03", moved to "0.03", then negated.
            if (i < strValue.Length && ScanExponent(strValue.Substring(i), out bExpNeg, out iExp))
                strMantissa = ConvertExponentToFloatFormat(strMantissa, bExpNeg, iExp);
            decimal d = ParseDigits(strMantissa);
            // The sign is applied after the digits are read, so the mantissa passed on is always
            // unsigned.
            return new ClaDecimal(-1, -1, bNeg ? -d : d, eKind);
        }

        /// <summary>
        /// Plain digits with an optional '.' to a decimal; digits that do not fit are dropped
        /// from the low end.
        /// </summary>
        private static decimal ParseDigits(string s)
        {
            int iDot = s.IndexOf('.');
            string strInt = iDot < 0 ? s : s.Substring(0, iDot);
            string strFrac = iDot < 0 ? "" : s.Substring(iDot + 1);
            strInt = strInt.TrimStart('0');
            // 29 integer digits is the most a decimal can have, so more throws OverflowException
            // at once; leading zeros are stripped first, so "000123" counts as 3.
            if (strInt.Length > 29)
                throw new OverflowException();
            while (true)
            {
                string t = (strInt.Length == 0 ? "0" : strInt) + (strFrac.Length > 0 ? "." + strFrac : "");
                try
                {
                    return decimal.Parse(t, NumberStyles.AllowDecimalPoint, s_Invariant);
                }
                catch (OverflowException)
                {
                    // Each OverflowException from decimal.Parse drops the last fractional digit
                    // and tries again. Once no fraction is left the overflow is rethrown, so an
                    // integer part too big for decimal, such as 29 nines, always throws.
                    if (strFrac.Length == 0)
                        throw;
                    strFrac = strFrac.Substring(0, strFrac.Length - 1);
                }
            }
        }

        /// <summary>
        /// Unlike Parse, every character must belong to the number: white space of any kind is
        /// trimmed, then a sign, a run of digits and points, and at most an exponent that runs to
        /// the end. null throws ArgumentNullException.
        /// </summary>
        private static decimal ParseStrict(string value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            string s = value.Trim();
            int i = 0;
            bool bNeg = false;
            if (i < s.Length && (s[i] == '-' || s[i] == '+'))
            {
                bNeg = s[i] == '-';
                i++;
            }
            int iStart = i;
            while (i < s.Length && (Char.IsDigit(s, i) || s[i] == '.'))
                i++;
            string strMantissa = s.Substring(iStart, i - iStart);
            // The run must hold at least one digit and at most one point: "", "." and "1.2.3"
            // throw FormatException.
            if (strMantissa.Length == 0 || strMantissa == "." || strMantissa.IndexOf('.') != strMantissa.LastIndexOf('.'))
                throw new FormatException();
            if (i < s.Length)
            {
                bool bExpNeg;
                int iExp;
                string strRest = s.Substring(i);
                // ScanExponent checks how the rest starts and IsWholeExponent checks that nothing
                // follows: "1e5" passes, while "1e5x" and "1x" throw FormatException.
                if (!ScanExponent(strRest, out bExpNeg, out iExp) || !IsWholeExponent(strRest))
                    throw new FormatException();
                // For "1.5e2" the point moves two places right and "15" is padded to "150".
                strMantissa = ConvertExponentToFloatFormat(strMantissa, bExpNeg, iExp);
            }
            string strDigits = strMantissa.Replace(".", "").TrimStart('0');
            // Overflow is judged on digits: more than 29 significant digits (leading and trailing
            // zeros aside) or more than 29 integer digits throws OverflowException.
            if (strDigits.TrimEnd('0').Length > 29 || (strMantissa.IndexOf('.') < 0 ? strMantissa : strMantissa.Substring(0, strMantissa.IndexOf('.'))).TrimStart('0').Length > 29)
                throw new OverflowException();
            // A mantissa such as ".5" gets a leading "0". A 29-digit integer above decimal's
            // maximum passes the count above but still makes decimal.Parse throw
            // OverflowException.
            decimal d = decimal.Parse(strMantissa.StartsWith(".") ? "0" + strMantissa : strMantissa, NumberStyles.AllowDecimalPoint, s_Invariant);
            return bNeg ? -d : d;
        }

        private static bool IsWholeExponent(string s)
        {
            // Index 0 is the 'e' that ScanExponent already accepted; from there an optional sign
            // and then digits must reach the end.
            int i = 1;
            if (i < s.Length && (s[i] == '+' || s[i] == '-'))
                i++;
            while (i < s.Length && Char.IsDigit(s, i))
                i++;
            return i == s.Length;
        }

        /// <summary>
        /// Reads an exponent at the start of the text: 'e' or 'E', an optional sign and at least
        /// one digit. Returns false if the text does not start that way.
        /// </summary>
        public static bool ScanExponent(string strExponent, out bool bNegative, out int iExponent)
        {
            bNegative = false;
            iExponent = 0;
            // Needs at least the 'e' and one more character.
            if (strExponent == null || strExponent.Length < 2)
                return false;
            if (strExponent[0] != 'e' && strExponent[0] != 'E')
                return false;
            int i = 1;
            if (strExponent[i] == '+' || strExponent[i] == '-')
            {
                bNegative = strExponent[i] == '-';
                i++;
            }
            // A sign with no digit after it, as in "e+", is not an exponent, so bNegative is
            // reset.
            if (i >= strExponent.Length || !Char.IsDigit(strExponent, i))
            {
                bNegative = false;
                return false;
            }
            long lExp = 0;
            while (i < strExponent.Length && Char.IsDigit(strExponent, i))
            {
                // Digits after the value reaches 100000 are still consumed but no longer added, so
                // iExponent stays below 1000000 and can't overflow an int.
                if (lExp < 100000)
                    lExp = lExp * 10 + (strExponent[i] - '0');
                i++;
            }
            iExponent = (int)lExp;
            return true;
        }

        /// <summary>
        /// Moves the decimal point of a mantissa ("[-]digits[.digits]") by the exponent and
        /// returns the plain form without exponent, e.g. ("01.25", false, 2) gives "0125".
        /// </summary>
        public static string ConvertExponentToFloatFormat(string strMantissa, bool bNegative, int iExponent)
        {
            string strSign = "";
            // A leading sign is set aside; '+' is dropped and '-' is put back on the result.
            if (strMantissa.Length > 0 && (strMantissa[0] == '-' || strMantissa[0] == '+'))
            {
                strSign = strMantissa[0] == '-' ? "-" : "";
                strMantissa = strMantissa.Substring(1);
            }
            int iDot = strMantissa.IndexOf('.');
            string strDigits = strMantissa.Replace(".", "");
            int iPoint = iDot < 0 ? strMantissa.Length : iDot;
            // iPoint is where the point falls within strDigits after the move.
            iPoint += bNegative ? -iExponent : iExponent;
            if (iPoint <= 0)
            {
                // The point moved left past the first digit, so zeros are prefixed to keep one
                // digit before it. For ("12.5", true, 3) the digits are "125" and the point lands
                // at 2 - 3 = -1; two zeros make "00125", and the result is "0.0125".
                strDigits = new string('0', 1 - iPoint) + strDigits;
                iPoint = 1;
            }
            else if (iPoint > strDigits.Length)
            {
                // The point moved right past the last digit, so zeros are appended: ("7", false,
                // 2) gives "700".
                strDigits = strDigits + new string('0', iPoint - strDigits.Length);
            }
            string strResult = strDigits.Substring(0, iPoint);
            if (iPoint < strDigits.Length)
                strResult += "." + strDigits.Substring(iPoint);
            return strSign + strResult;
        }

        private static decimal FromDouble(double value)
        {
            // NaN and infinities have no decimal form. Very large or very small doubles print with
            // an exponent, such as 1E+30, which ParseStrict expands; 1E+30 then has 31 integer
            // digits and throws OverflowException.
            if (double.IsNaN(value) || double.IsInfinity(value))
                throw new OverflowException();
            // The shortest round-trip text keeps what the double shows, e.g. 0.1 stays 0.1.
            return ParseStrict(value.ToString("R", s_Invariant));
        }

        private static decimal FromSqlDecimal(SqlDecimal value)
        {
            // A SQL NULL reads as 0.
            if (value.IsNull)
                return 0m;
            try
            {
                // Value throws OverflowException when the number can't be held by a
                // System.Decimal.
                return value.Value;
            }
            catch (OverflowException)
            {
                // Values past decimal's range (SqlDecimal holds 38 digits) are cut to the
                // nearest limit.
                if (value.Scale > 0)
                {
                    try
                    {
                        // A value with a fraction is first rescaled to no places and tried again;
                        // any exception there falls through to the limit below.
                        return SqlDecimal.ConvertToPrecScale(value, 38, 0).Value;
                    }
                    catch (Exception)
                    {
                    }
                }
                // Otherwise the value is pinned to decimal.MaxValue or decimal.MinValue by its
                // sign.
                return value.IsPositive ? decimal.MaxValue : decimal.MinValue;
            }
        }

        private static ClaDecimal Result(decimal value)
        {
            // The binary arithmetic operators return this free Normal value, so 1.5 * 2 keeps the
            // product's scale of 1 (3.0) until Assign fits it to a declaration.
            return new ClaDecimal(-1, -1, value, EDecimalKind.Normal);
        }

        #endregion

        #region Operators

        /// <summary>
        /// The kinds and declarations of both operands are dropped. Decimal arithmetic throws
        /// OverflowException past its range and DivideByZeroException on a zero divisor, for / and
        /// % alike.
        /// </summary>
        public static ClaDecimal operator +(ClaDecimal a, ClaDecimal b) { return Result(a.m_Value + b.m_Value); }
        public static ClaDecimal operator -(ClaDecimal a, ClaDecimal b) { return Result(a.m_Value - b.m_Value); }
        public static ClaDecimal operator *(ClaDecimal a, ClaDecimal b) { return Result(a.m_Value * b.m_Value); }
        public static ClaDecimal operator /(ClaDecimal a, ClaDecimal b) { return Result(a.m_Value / b.m_Value); }
        public static ClaDecimal operator %(ClaDecimal a, ClaDecimal b) { return Result(a.m_Value % b.m_Value); }
        /// <summary>
        /// Unary minus, unlike the binary operators, keeps the operand's kind; unary plus returns
        /// the operand unchanged, declaration included.
        /// </summary>
        public static ClaDecimal operator -(ClaDecimal a) { return new ClaDecimal(-1, -1, -a.m_Value, a.Kind); }
        public static ClaDecimal operator +(ClaDecimal a) { return a; }

        /// <summary>
        /// int and long operands convert to decimal exactly, so these give the same result as
        /// wrapping the integer in a ClaDecimal first.
        /// </summary>
        public static ClaDecimal operator +(ClaDecimal a, int b) { return Result(a.m_Value + b); }
        public static ClaDecimal operator -(ClaDecimal a, int b) { return Result(a.m_Value - b); }
        public static ClaDecimal operator *(ClaDecimal a, int b) { return Result(a.m_Value * b); }
        public static ClaDecimal operator /(ClaDecimal a, int b) { return Result(a.m_Value / b); }
        public static ClaDecimal operator %(ClaDecimal a, int b) { return Result(a.m_Value % b); }
        public static ClaDecimal operator +(int a, ClaDecimal b) { return Result(a + b.m_Value); }
        public static ClaDecimal operator -(int a, ClaDecimal b) { return Result(a - b.m_Value); }
        public static ClaDecimal operator *(int a, ClaDecimal b) { return Result(a * b.m_Value); }
        public static ClaDecimal operator /(int a, ClaDecimal b) { return Result(a / b.m_Value); }
        public static ClaDecimal operator %(int a, ClaDecimal b) { return Result(a % b.m_Value); }

        public static ClaDecimal operator +(ClaDecimal a, long b) { return Result(a.m_Value + b); }
        public static ClaDecimal operator -(ClaDecimal a, long b) { return Result(a.m_Value - b); }
        public static ClaDecimal operator *(ClaDecimal a, long b) { return Result(a.m_Value * b); }
        public static ClaDecimal operator /(ClaDecimal a, long b) { return Result(a.m_Value / b); }
        public static ClaDecimal operator %(ClaDecimal a, long b) { return Result(a.m_Value % b); }
        public static ClaDecimal operator +(long a, ClaDecimal b) { return Result(a + b.m_Value); }
        public static ClaDecimal operator -(long a, ClaDecimal b) { return Result(a - b.m_Value); }
        public static ClaDecimal operator *(long a, ClaDecimal b) { return Result(a * b.m_Value); }
        public static ClaDecimal operator /(long a, ClaDecimal b) { return Result(a / b.m_Value); }
        public static ClaDecimal operator %(long a, ClaDecimal b) { return Result(a % b.m_Value); }

        /// <summary>
        /// Comparisons use the number alone, so a value declared with 2 places holding 1.00 equals
        /// a free 1, whatever the digits, places or kind.
        /// </summary>
        public static bool operator ==(ClaDecimal a, ClaDecimal b) { return a.m_Value == b.m_Value; }
        public static bool operator !=(ClaDecimal a, ClaDecimal b) { return a.m_Value != b.m_Value; }
        public static bool operator <(ClaDecimal a, ClaDecimal b) { return a.m_Value < b.m_Value; }
        public static bool operator >(ClaDecimal a, ClaDecimal b) { return a.m_Value > b.m_Value; }
        public static bool operator <=(ClaDecimal a, ClaDecimal b) { return a.m_Value <= b.m_Value; }
        public static bool operator >=(ClaDecimal a, ClaDecimal b) { return a.m_Value >= b.m_Value; }

        public static bool operator ==(ClaDecimal a, int b) { return a.m_Value == b; }
        public static bool operator !=(ClaDecimal a, int b) { return a.m_Value != b; }
        public static bool operator <(ClaDecimal a, int b) { return a.m_Value < b; }
        public static bool operator >(ClaDecimal a, int b) { return a.m_Value > b; }
        public static bool operator <=(ClaDecimal a, int b) { return a.m_Value <= b; }
        public static bool operator >=(ClaDecimal a, int b) { return a.m_Value >= b; }
        public static bool operator ==(int a, ClaDecimal b) { return a == b.m_Value; }
        public static bool operator !=(int a, ClaDecimal b) { return a != b.m_Value; }
        public static bool operator <(int a, ClaDecimal b) { return a < b.m_Value; }
        public static bool operator >(int a, ClaDecimal b) { return a > b.m_Value; }
        public static bool operator <=(int a, ClaDecimal b) { return a <= b.m_Value; }
        public static bool operator >=(int a, ClaDecimal b) { return a >= b.m_Value; }

        public static bool operator ==(ClaDecimal a, long b) { return a.m_Value == b; }
        public static bool operator !=(ClaDecimal a, long b) { return a.m_Value != b; }
        public static bool operator <(ClaDecimal a, long b) { return a.m_Value < b; }
        public static bool operator >(ClaDecimal a, long b) { return a.m_Value > b; }
        public static bool operator <=(ClaDecimal a, long b) { return a.m_Value <= b; }
        public static bool operator >=(ClaDecimal a, long b) { return a.m_Value >= b; }
        public static bool operator ==(long a, ClaDecimal b) { return a == b.m_Value; }
        public static bool operator !=(long a, ClaDecimal b) { return a != b.m_Value; }
        public static bool operator <(long a, ClaDecimal b) { return a < b.m_Value; }
        public static bool operator >(long a, ClaDecimal b) { return a > b.m_Value; }
        public static bool operator <=(long a, ClaDecimal b) { return a <= b.m_Value; }
        public static bool operator >=(long a, ClaDecimal b) { return a >= b.m_Value; }

        #endregion

        #region Conversions

        public static explicit operator ClaDecimal(decimal value) { return new ClaDecimal(value); }
        public static explicit operator ClaDecimal(double value) { return new ClaDecimal(value); }
        /// <summary>
        /// Goes through the float constructor, so 0.1f becomes 0.1.
        /// </summary>
        public static explicit operator ClaDecimal(float value) { return new ClaDecimal(-1, -1, value, EDecimalKind.Normal); }
        public static explicit operator ClaDecimal(int value) { return new ClaDecimal(value); }
        /// <summary>
        /// uint widens to long, which holds every uint.
        /// </summary>
        public static explicit operator ClaDecimal(uint value) { return new ClaDecimal((long)value); }
        public static explicit operator ClaDecimal(long value) { return new ClaDecimal(value); }
        public static explicit operator ClaDecimal(ulong value) { return new ClaDecimal((decimal)value); }
        public static explicit operator ClaDecimal(short value) { return new ClaDecimal((int)value); }
        public static explicit operator ClaDecimal(ushort value) { return new ClaDecimal((int)value); }
        public static explicit operator ClaDecimal(byte value) { return new ClaDecimal((int)value); }
        public static explicit operator ClaDecimal(sbyte value) { return new ClaDecimal((int)value); }
        /// <summary>
        /// A char is read as text, not by its code: '7' gives 7 and any non-digit gives 0.
        /// </summary>
        public static explicit operator ClaDecimal(char value) { return Parse(value.ToString()); }
        public static explicit operator ClaDecimal(bool value) { return new ClaDecimal(value ? 1 : 0); }
        public static explicit operator ClaDecimal(SqlDecimal value) { return new ClaDecimal(-1, -1, value); }
        public static explicit operator ClaDecimal(string value) { return Parse(value); }

        public static explicit operator decimal(ClaDecimal value) { return value.m_Value; }
        public static explicit operator double(ClaDecimal value) { return (double)value.m_Value; }
        public static explicit operator float(ClaDecimal value) { return (float)value.m_Value; }
        /// <summary>
        /// int, long and ulong truncate toward zero and throw OverflowException when the whole part
        /// doesn't fit: 2.9 gives 2 and -2.9 gives -2.
        /// </summary>
        public static explicit operator int(ClaDecimal value) { return (int)decimal.Truncate(value.m_Value); }
        /// <summary>
        /// Goes through long and then wraps without a check, so -1 gives 4294967295.
        /// </summary>
        public static explicit operator uint(ClaDecimal value) { return unchecked((uint)(long)decimal.Truncate(value.m_Value)); }
        public static explicit operator long(ClaDecimal value) { return (long)decimal.Truncate(value.m_Value); }
        public static explicit operator ulong(ClaDecimal value) { return (ulong)decimal.Truncate(value.m_Value); }
        /// <summary>
        /// short, ushort, byte and sbyte go through int and then wrap: 300 gives the byte 44 and
        /// 70000 gives the short 4464. A whole part beyond int still throws.
        /// </summary>
        public static explicit operator short(ClaDecimal value) { return unchecked((short)(int)decimal.Truncate(value.m_Value)); }
        public static explicit operator ushort(ClaDecimal value) { return unchecked((ushort)(int)decimal.Truncate(value.m_Value)); }
        public static explicit operator byte(ClaDecimal value) { return unchecked((byte)(int)decimal.Truncate(value.m_Value)); }
        public static explicit operator sbyte(ClaDecimal value) { return unchecked((sbyte)(int)decimal.Truncate(value.m_Value)); }
        public static explicit operator char(ClaDecimal value) { return (char)(int)decimal.Truncate(value.m_Value); }
        public static explicit operator bool(ClaDecimal value) { return value.m_Value != 0m; }
        public static explicit operator string(ClaDecimal value) { return value.ToString(); }

        /// <summary>
        /// The SqlDecimal carries the declared places as its scale, so its Data words hold the
        /// unscaled digits the record layout stores.
        /// </summary>
        public static implicit operator SqlDecimal(ClaDecimal value)
        {
            // new SqlDecimal takes the decimal's own scale. When that differs from Scale, as with
            // a declaration of more than 28 places that System.Decimal can't carry, AdjustScale
            // adds zero digits or rounds to match.
            SqlDecimal sd = new SqlDecimal(value.m_Value);
            int iScale = value.Scale;
            if (sd.Scale != iScale)
                sd = SqlDecimal.AdjustScale(sd, iScale - sd.Scale, true);
            return sd;
        }

        #endregion

        #region Object members

        public override bool Equals(object obj)
        {
            // Only another ClaDecimal can be equal, by value; a boxed int or decimal never is,
            // although the == operators accept int.
            if (obj is ClaDecimal)
                return m_Value == ((ClaDecimal)obj).m_Value;
            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the number, which matches Equals, since equal System.Decimal values such as
            // 1.0 and 1.00 share a hash.
            return m_Value.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            // null sorts first. Anything else goes through Convert.ToDecimal, so an int or a
            // numeric string compares by value, and a type it can't convert throws.
            if (obj == null)
                return 1;
            if (obj is ClaDecimal)
                return m_Value.CompareTo(((ClaDecimal)obj).m_Value);
            return m_Value.CompareTo(Convert.ToDecimal(obj, s_Invariant));
        }

        /// <summary>
        /// The number with '.' for the point and no trailing zeros after it, e.g. "12.5" or "-3".
        /// </summary>
        public override string ToString()
        {
            string s = m_Value.ToString(s_Invariant);
            // Trimming happens only when there is a point, so "100" keeps its zeros while "12.500"
            // becomes "12.5" and "3.00" becomes "3".
            if (s.IndexOf('.') >= 0)
                s = s.TrimEnd('0').TrimEnd('.');
            if (s == "-0")
                s = "0";
            return s;
        }

        public string ToString(string format, IFormatProvider provider)
        {
            // An empty format falls back to the trimmed text and ignores the provider; any other
            // format goes to System.Decimal, where the held scale can show as trailing zeros.
            if (string.IsNullOrEmpty(format))
                return ToString();
            return m_Value.ToString(format, provider);
        }

        public string ToString(IFormatProvider provider)
        {
            // The provider is ignored: the text is always the invariant trimmed form.
            return ToString();
        }

        #endregion

        #region IConvertible

        TypeCode IConvertible.GetTypeCode() { return TypeCode.Object; }
        bool IConvertible.ToBoolean(IFormatProvider provider) { return m_Value != 0m; }
        byte IConvertible.ToByte(IFormatProvider provider) { return Convert.ToByte(decimal.Truncate(m_Value)); }
        /// <summary>
        /// Goes through int first, so a value outside 0 to 65535 throws OverflowException from
        /// Convert.ToChar, or from Convert.ToInt32 beyond the int range.
        /// </summary>
        char IConvertible.ToChar(IFormatProvider provider) { return Convert.ToChar(Convert.ToInt32(decimal.Truncate(m_Value))); }
        /// <summary>
        /// Reads the number as a day count: the whole part becomes a ClaDate, whose conversion to
        /// DateTime throws ArgumentOutOfRangeException outside days 4 to 2994626.
        /// </summary>
        DateTime IConvertible.ToDateTime(IFormatProvider provider) { return (DateTime)new ClaDate((int)this); }
        decimal IConvertible.ToDecimal(IFormatProvider provider) { return m_Value; }
        double IConvertible.ToDouble(IFormatProvider provider) { return (double)m_Value; }
        short IConvertible.ToInt16(IFormatProvider provider) { return Convert.ToInt16(decimal.Truncate(m_Value)); }
        /// <summary>
        /// Integer conversions truncate first, then Convert's range checks throw OverflowException.
        /// </summary>
        int IConvertible.ToInt32(IFormatProvider provider) { return Convert.ToInt32(decimal.Truncate(m_Value)); }
        long IConvertible.ToInt64(IFormatProvider provider) { return Convert.ToInt64(decimal.Truncate(m_Value)); }
        sbyte IConvertible.ToSByte(IFormatProvider provider) { return Convert.ToSByte(decimal.Truncate(m_Value)); }
        float IConvertible.ToSingle(IFormatProvider provider) { return (float)m_Value; }
        string IConvertible.ToString(IFormatProvider provider) { return ToString(); }
        ushort IConvertible.ToUInt16(IFormatProvider provider) { return Convert.ToUInt16(decimal.Truncate(m_Value)); }
        uint IConvertible.ToUInt32(IFormatProvider provider) { return Convert.ToUInt32(decimal.Truncate(m_Value)); }
        ulong IConvertible.ToUInt64(IFormatProvider provider) { return Convert.ToUInt64(decimal.Truncate(m_Value)); }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            // ClaDecimal and object return this value boxed, SqlDecimal uses the implicit
            // conversion above with its scale, and every other type goes through
            // Convert.ChangeType on the underlying decimal.
            if (conversionType == typeof(ClaDecimal) || conversionType == typeof(object))
                return this;
            if (conversionType == typeof(SqlDecimal))
                return (SqlDecimal)this;
            return Convert.ChangeType(m_Value, conversionType, provider);
        }

        #endregion
    }
}
