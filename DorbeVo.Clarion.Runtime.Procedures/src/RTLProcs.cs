/*
 * Maps built-in runtime procedures onto .NET in one large static class: numeric and string
 * functions, dates and times, command-line parsing, registry and INI access, thin forwarders to
 * file, key, view and queue objects, thread start-up, Windows Forms dialogs, drawing on a report
 * target, and an exception viewer. Many procedures either compute a result directly or pass their
 * arguments unchanged to CFile, CKey, CView, CQueue, Cla, ClaDate, ClaTime or CThreadSupport.
 * Shared static state ties some of them together: RUN records the value RUNCODE returns,
 * SETCOMMAND overrides what COMMAND parses, SETTARGET chooses where the drawing procedures and
 * CSysProps act, SHUTDOWN keeps one exit callback, and STRPOS keeps a cache of compiled patterns.
 * The TRACE symbol defined here keeps the Trace.Assert call in _ASSERT compiled in.
 */
#define TRACE

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using Clarion;
using Clarion.RTL;
using Clarion.Controls;
using Clarion.Controls.Reports;
using Clarion.Controls.Windows;
using Microsoft.Win32;
using Clarion.Driver;
using Clarion.RefWraps;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Clarion
{
    /// <summary>
    /// Procedures here are static methods. The marker attributes on them (NonProc, Evaluatable,
    /// ReportWriterFun, InternalProc, C7) are metadata that this class itself never inspects.
    /// </summary>
    public class RTLProcs
    {
        #region Message consts
        /// <summary>
        /// Each BUTTON flag is a separate bit, so MESSAGE callers add them together. GetButton
        /// decodes the sum, GetDefaultButton counts the bits below the default, and MapReturn turns
        /// the pressed button back into its flag. Inside the nested ExceptionDialog, the name
        /// okButton refers to that class's Button field instead.
        /// </summary>
        const int okButton = 0x0001;
        const int yesButton = 0x0002;
        const int noButton = 0x0004;
        const int abortButton = 0x0008;
        const int retryButton = 0x0010;
        const int ignoreButton = 0x0020;
        const int cancelButton = 0x0040;
        const int helpButton = 0x0080;

        /// <summary>
        /// GetIcon compares the MESSAGE icon argument against these five strings by exact equality,
        /// so a caller must pass one of them unchanged. Any other non-empty string makes GetIcon
        /// throw.
        /// </summary>
        const string iconNone = "\u00FF\x01\0\0"; //e.g. ICON:None
        const string iconHand = "\u00FF\x02\0\0"; //e.g. ICON:Hand
        const string iconQuestion = "\u00FF\x03\0\0"; //e.g. ICON:Question  
        const string iconExclamation = "\u00FF\x04\0\0"; //e.g. ICON:Exclamation 
        const string iconAsterisk = "\u00FF\x05\0\0"; //e.g. ICON:Asterisk
        #endregion
        /// <summary>
        /// Use with OPTIONAL parameters to identify the actual passed values.
        /// </summary>
        [NonProc]
        public static bool OMITTED(int iPosition)
        {
            // Returns false for every position, whatever the caller actually passed.
            return false;
        }

        /// <summary>
        /// returns the maximum value of an index for a queue or array
        /// e.g.  MAXIMUM(QUEUE:Queue,1)  returns the max. value of Queue array
        /// </summary>
        [NonProc]
        public static int MAXIMUM(System.Array arr, int iDim)
        {
            // Zero-based form: iDim counts dimensions from 0, and the result is the highest
            // zero-based index.
            return MAXIMUM(false, arr, iDim);
        }

        /// <summary>
        /// Shared worker for both index conventions. With b1BasedIndex true, iDim is 1-based and
        /// the dimension length itself is the highest 1-based index. With false, iDim is 0-based
        /// and one less than the length is returned.
        /// </summary>
        [NonProc]
        [InternalProc]
        public static int MAXIMUM(bool b1BasedIndex, System.Array arr, int iDim)
        {
            try
            {
                // Example: for an int[5], MAXIMUM(true, a, 1) reads GetLength(0) and returns 5,
                // while MAXIMUM(false, a, 0) returns 4. An empty dimension gives 0 or -1
                // respectively.
                return arr.GetLength(iDim - (b1BasedIndex ? 1 : 0)) - (b1BasedIndex ? 0 : 1);
            }
            catch (IndexOutOfRangeException)
            {
                // GetLength throws IndexOutOfRangeException for a dimension the array lacks. That
                // case reports an empty dimension (0 for 1-based, -1 for 0-based) instead of
                // failing. A null array is not caught and surfaces as a NullReferenceException.
                return b1BasedIndex ? 0 : -1;
            }
        }

        #region ABS
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static double ABS(double dValue)
        {
            return Math.Abs(dValue);
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static float ABS(float fValue)
        {
            return Math.Abs(fValue);
        }

        /// <summary>
        /// For LONG
        /// </summary>
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static long ABS(long iValue)
        {
            // Math.Abs throws OverflowException for long.MinValue, whose magnitude does not fit in
            // a long. The int, short and sbyte overloads below behave the same for their minimum
            // values.
            return Math.Abs(iValue);
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static ulong ABS(ulong iValue)
        {
            // An unsigned value is already non-negative, so the decimal round trip and cast return
            // the input unchanged; for example, ulong.MaxValue stays ulong.MaxValue.
            return (ulong)Math.Abs((decimal)iValue);
        }


        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static int ABS(int iValue)
        {
            return Math.Abs(iValue);
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static uint ABS(uint iValue)
        {
            // The uint is widened implicitly to long for Math.Abs and cast back, so the value
            // comes back unchanged and cannot overflow.
            return (uint)Math.Abs(iValue);
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static short ABS(short iValue)
        {
            return Math.Abs(iValue);
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static ushort ABS(ushort iValue)
        {
            // The ushort widens to int for Math.Abs, and the cast back restores the original
            // value.
            return (ushort)Math.Abs(iValue);
        }


        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static sbyte ABS(sbyte iValue)
        {
            return Math.Abs(iValue);
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static byte ABS(byte iValue)
        {
            // The byte is widened to Int16 before Math.Abs and cast back, giving the input
            // unchanged.
            return (byte)Math.Abs((Int16)iValue);
        }


        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static long ABS(bool bValue)
        {
            // RTLSupport.CastBoolToLong first turns the bool into a long, then the long overload
            // takes its magnitude.
            return ABS(RTLSupport.CastBoolToLong(bValue));
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static ClaDecimal ABS(char chValue)
        {
            // A char is treated as one-character numeric text, not as its character code. It goes
            // through the string overload and is parsed into a ClaDecimal there.
            return ABS(chValue.ToString());
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static ClaDecimal ABS(string strValue)
        {
            // RTLSupport.CastStringToClaDecimal does the parsing, and the ClaDecimal overload then
            // supplies the magnitude.
            return ABS(RTLSupport.CastStringToClaDecimal(strValue));
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static decimal ABS(decimal decValue)
        {
            return Math.Abs(decValue);
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static ClaDecimal ABS(ClaDecimal decValue)
        {
            // SqlDecimal.Abs works on the value converted from the ClaDecimal argument. The result
            // is wrapped in a new ClaDecimal with the same (-1, -1) leading arguments that ROUND
            // and CLEAR use when building one from a SqlDecimal.
            return new ClaDecimal(-1, -1, SqlDecimal.Abs(decValue));
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns absolute value.")]
        public static double ABS(ClaAny anyValue)
        {
            // Whatever the ClaAny holds is converted to a double first, so the result is a REAL
            // even for integer or decimal contents.
            return ABS(RTLSupport.CastObjectToReal(anyValue.Value));
        }
        #endregion

        #region INRANGE
        /// <summary>
        /// Every INRANGE overload tests iLow &lt;= value &lt;= iHigh with both ends included; if
        /// iLow is greater than iHigh, no value qualifies. Example: INRANGE(10, 1, 10) is true and
        /// INRANGE(11, 1, 10) is false.
        /// </summary>
        [NonProc]
        [Evaluatable, ReportWriterFun("Compares a numeric expression to an inclusive range of numbers.")]
        public static bool INRANGE(long expression, long iLow, long iHigh)
        {
            if (expression >= iLow && expression <= iHigh) return true;
            return false;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Compares a numeric expression to an inclusive range of numbers.")]
        public static bool INRANGE(int iExpr, int iLow, int iHigh)
        {
            if (iExpr >= iLow && iExpr <= iHigh) return true;
            return false;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Compares a numeric expression to an inclusive range of numbers.")]
        public static bool INRANGE(short iExpr, short iLow, short iHigh)
        {
            if (iExpr >= iLow && iExpr <= iHigh) return true;
            return false;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Compares a numeric expression to an inclusive range of numbers.")]
        public static bool INRANGE(sbyte iExpr, sbyte iLow, sbyte iHigh)
        {
            if (iExpr >= iLow && iExpr <= iHigh) return true;
            return false;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Compares a numeric expression to an inclusive range of numbers.")]
        public static bool INRANGE(ulong iExpr, ulong iLow, ulong iHigh)
        {
            if (iExpr >= iLow && iExpr <= iHigh) return true;
            return false;
        }


        [NonProc]
        [Evaluatable, ReportWriterFun("Compares a numeric expression to an inclusive range of numbers.")]
        public static bool INRANGE(uint iExpr, uint iLow, uint iHigh)
        {
            if (iExpr >= iLow && iExpr <= iHigh) return true;
            return false;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Compares a numeric expression to an inclusive range of numbers.")]
        public static bool INRANGE(ushort iExpr, ushort iLow, ushort iHigh)
        {
            if (iExpr >= iLow && iExpr <= iHigh) return true;
            return false;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Compares a numeric expression to an inclusive range of numbers.")]
        public static bool INRANGE(byte iExpr, byte iLow, byte iHigh)
        {
            if (iExpr >= iLow && iExpr <= iHigh) return true;
            return false;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Compares a numeric expression to an inclusive range of numbers.")]
        public static bool INRANGE(double dExpr, double dLow, double dHigh)
        {
            // Comparisons with NaN are false, so a NaN value or a NaN bound yields false.
            if (dExpr >= dLow && dExpr <= dHigh) return true;
            return false;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Compares a numeric expression to an inclusive range of numbers.")]
        public static bool INRANGE(float fExpr, float fLow, float fHigh)
        {
            if (fExpr >= fLow && fExpr <= fHigh) return true;
            return false;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Compares a numeric expression to an inclusive range of numbers.")]
        public static bool INRANGE(decimal decExpr, decimal decLow, decimal decHigh)
        {
            if (decExpr >= decLow && decExpr <= decHigh) return true;
            return false;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Compares a numeric expression to an inclusive range of numbers.")]
        public static bool INRANGE(ClaDecimal decExpr, ClaDecimal decLow, ClaDecimal decHigh)
        {
            // Relies on the comparison operators that ClaDecimal defines.
            if (decExpr >= decLow && decExpr <= decHigh) return true;
            return false;
        }
        #endregion

        #region INT
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns the integer portion of a numeric expression.")]
        public static double INT(double expression)
        {
            // Truncates toward zero: negatives are rounded up and positives down, so INT(-2.7) is
            // -2 and INT(2.7) is 2.
            if (expression < 0)
                return Math.Ceiling(expression);

            return Math.Floor(expression);
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns the integer portion of a numeric expression.")]
        public static float INT(float fValue)
        {
            if (fValue < 0)
                return (float)Math.Ceiling(fValue);

            return (float)Math.Floor(fValue);
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns the integer portion of a numeric expression.")]
        public static decimal INT(decimal decValue)
        {
            // The same truncation rule applies to decimal: INT(-3.5m) is -3m.
            if (decValue < 0m)
                return decimal.Ceiling(decValue);

            return decimal.Floor(decValue);

        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns the integer portion of a numeric expression.")]
        public static ClaDecimal INT(ClaDecimal decValue)
        {
            // ClaDecimal values delegate to ClaDecimal.Fix instead of using the sign test of the
            // other overloads.
            return ClaDecimal.Fix(decValue);
        }
        #endregion

        #region LOGE
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns the natural logarithm of a numeric expression.")]
        public static double LOGE(double expression)
        {
            // Negative input returns 0.0 rather than NaN. Zero is not caught here, and Math.Log of
            // zero yields negative infinity.
            if (expression < 0.0)
                return 0.0;

            // The base is the literal constant shown rather than Math.E, so the logarithm is
            // computed by change of base with that value.
            return Math.Log(expression, 2.71828182846);
        }
        #endregion

        #region LOG10
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns the base 10 logarithm of a numeric expression.")]
        public static double LOG10(double expression)
        {
            // Zero and negative inputs both return 0.0 instead of negative infinity or NaN.
            if (expression <= 0.0)
                return 0.0;

            return Math.Log10(expression);
        }
        #endregion

        #region RANDOM
        /// <summary>
        /// One Random instance, created when the class is initialized, serves every RANDOM call in
        /// the process.
        /// </summary>
        static Random m_rnd = new Random();

        [NonProc]
        [ReportWriterFun("Returns a random integer.")]
        public static long RANDOM(long iLow, long iHigh)
        {
            // NextDouble lies in [0, 1), so the scaled value spans [iLow, iHigh), and Math.Round
            // (round half to even) maps it to an integer. Example, RANDOM(1, 6): values under 1.5
            // give 1 and values from 5.5 give 6, so each end gets about half the chance of an
            // inner number. If iLow exceeds iHigh, the results fall between the two the other way
            // round.
            return (long)Math.Round((iHigh - iLow) * m_rnd.NextDouble() + iLow);
        }

        #endregion

        #region ROUND
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns the value of an expression rounded to a power of ten.")]
        public static double ROUND(double expression, double order)
        {
            // GetPower reduces the order argument to an exponent of ten; for example, 0.01 gives
            // -2 and 100 gives 2.
            int power = GetPower(order);
            // Divides by 10^power, rounds half away from zero, then multiplies back. Example,
            // ROUND(1234.5678, 0.01): 123456.78 rounds to 123457, and multiplying by 0.01 gives
            // about 1234.57 in double arithmetic. ROUND(2.5, 1) gives 3, where banker's rounding
            // would give 2.
            return Math.Round(expression / Math.Pow(10, power), MidpointRounding.AwayFromZero) * Math.Pow(10, power);
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns the value of an expression rounded to a power of ten.")]
        public static decimal ROUND(decimal decExpr, double dOrder)
        {
            int power = GetPower(dOrder);
            // Same steps in decimal arithmetic; only the scale factor 10^power is computed as a
            // double and then converted.
            return Math.Round(decExpr / (decimal)Math.Pow(10, power), MidpointRounding.AwayFromZero) * (decimal)Math.Pow(10, power);
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns the value of an expression rounded to a power of ten.")]
        public static ClaDecimal ROUND(ClaDecimal decExpr, double dOrder)
        {
            int power = GetPower(dOrder);
            // Same scaling in SqlDecimal arithmetic. SqlDecimal.Round to zero places does the
            // rounding step, and the product is wrapped in a new ClaDecimal.
            return new ClaDecimal(-1, -1, SqlDecimal.Round((SqlDecimal)decExpr / (decimal)Math.Pow(10, power), 0) * (decimal)Math.Pow(10, power));
        }

        /// <summary>
        /// Snaps an order to the exponent of a power of ten. The sign is ignored and zero counts as
        /// 1. The value is divided or multiplied by 10 until it crosses 1, and the leftover leading
        /// digit decides whether to step up one more power.
        /// </summary>
        private static int GetPower(double dOrder)
        {
            if (dOrder < 0.0)
                dOrder = -dOrder;

            // Zero is treated as an order of 1, so ROUND(x, 0) rounds to a whole number.
            if (dOrder == 0.0)
                dOrder = 1.0;

            int iPower = 0;
            // Orders of 1 or more start at -1 and count divisions until the value drops below 1.
            // Example, 100: the steps 10, 1, 0.1 give 2, and Math.Round(0.1) is 0, so 2 stays.
            if (dOrder >= 1.0)
            {
                iPower = -1;
                while (dOrder >= 1.0)
                {
                    dOrder = dOrder / 10;
                    iPower++;
                }
                // The remaining fraction is the leading digit over ten. Rounding it (half to even)
                // lifts orders whose leading digit is above 5 to the next power: 5 gives 0 but 6
                // gives 1, so ROUND(x, 6) rounds to tens.
                if (Math.Round(dOrder) != 0)
                    iPower++;
            }
            else
            {
                // Orders below 1 are multiplied by 10 until the value reaches 1, counting down.
                // Example, 0.01: the steps 0.1, 1 give -2, and Math.Round(1/10) is 0, so -2 stays.
                // With 0.6 the step gives 6, and Math.Round(0.6) lifts -1 to 0.
                iPower = 0;
                while (dOrder < 1.0)
                {
                    dOrder = dOrder * 10;
                    iPower--;
                }
                if (Math.Round(dOrder / 10) != 0)
                    iPower++;
            }
            return iPower;
        }
        #endregion

        #region SQRT
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns square root.")]
        public static double SQRT(double dExpr)
        {
            // Negative input returns 0.0 instead of NaN; the inverse trigonometric procedures
            // below throw instead.
            if (dExpr < 0)
                return 0.0;
            return Math.Sqrt(dExpr);
        }
        #endregion

        #region SIN
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns the trigonometric sine of an angle measured in radians.")]
        public static double SIN(double dRadians)
        {
            return Math.Sin(dRadians);
        }
        #endregion

        #region COS
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns the trigonometric cosine of an angle measured in radians.")]
        public static double COS(double dRadians)
        {
            return Math.Cos(dRadians);
        }
        #endregion

        #region TAN
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns the trigonometric tangent of an angle measured in radians.")]
        public static double TAN(double dRadians)
        {
            return Math.Tan(dRadians);
        }
        #endregion

        #region ASIN
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns a REAL that contains the inverse sine.")]
        public static double ASIN(double dExpr)
        {
            double dRetval = Math.Asin(dExpr);
            // Math.Asin returns NaN for input outside [-1, 1] and for NaN input. Here that result
            // is turned into an exception instead of being returned.
            if (Double.IsNaN(dRetval))
                throw new Exception("ASIN Procedure: Return value is not a number because not(-1 <= Expression <= 1)");
            return dRetval;
        }
        #endregion

        #region ACOS
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns a REAL that contains the inverse cosine.")]
        public static double ACOS(double dExpr)
        {
            double dRetval = Math.Acos(dExpr);
            // Same NaN check as ASIN, with the same message pattern.
            if (Double.IsNaN(dRetval))
                throw new Exception("ACOS Procedure: Return value is not a number because not(-1 <= Expression <= 1)");
            return dRetval;
        }
        #endregion

        #region ATAN
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns a REAL that contains the inverse tangent.")]
        public static double ATAN(double dExpr)
        {
            return Math.Atan(dExpr);
        }
        #endregion

        #region ALL
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns repeated characters.")]
        public static string ALL(string strPattern, int iLength)
        {
            // A zero or negative length gives an empty string before the pattern is examined, so a
            // null pattern is dereferenced only for positive lengths.
            if (iLength <= 0)
                return "";

            // An empty pattern fills the result with spaces instead.
            if (strPattern.Length <= 0)
                return new string(' ', iLength);

            if (strPattern.Length == 1)
                return new string(strPattern[0], iLength);

            // Whole copies of the pattern are appended while another full copy still fits, then
            // the rest is filled from the start of the pattern. Example, ALL("ab", 5): "abab" and
            // then 'a', giving "ababa".
            string strRetval = "";
            while (strRetval.Length + strPattern.Length <= iLength)
                strRetval += strPattern;
            int iInd = 0;
            // The tail never needs more than Length-1 characters of the pattern, so iInd stays
            // inside it.
            while (iLength > strRetval.Length)
                strRetval += strPattern[iInd++].ToString();

            return strRetval;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns repeated characters.")]
        public static string ALL(string strPattern)
        {
            // Without a length, the pattern is repeated to 255 characters.
            return ALL(strPattern, 255);
        }

        #endregion

        #region CENTER 
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns centered string.")]
        public static string CENTER(string strVar, int iLength)
        {
            if (iLength < 0)
                throw new ArgumentOutOfRangeException("CENTER Procedure: 'Length' must be non-negative.");

            // Both ends are trimmed first, so existing padding does not count toward the width.
            string strRetval = strVar.Trim();

            // A positive iSpaces means padding is needed; a negative one means the trimmed text is
            // that many characters too wide. The divisions by 2 below are integer divisions, so
            // Math.Floor receives a whole number.
            int iSpaces = iLength - strRetval.Length;

            if (iSpaces < 0)
            {
                // Too wide: half the excess (rounded down) is cut from the end and the rest from
                // the start. Example: "abcde" at width 2 has an excess of 3, so 1 character is
                // removed at the end, giving "abcd", then 2 at the start, giving "cd".
                strRetval = strRetval.Remove(strRetval.Length - (int)Math.Floor((double)((-iSpaces) / 2)), (int)Math.Floor((double)((-iSpaces) / 2)));
                strRetval = strRetval.Remove(0, (-iSpaces) - (int)Math.Floor((double)((-iSpaces) / 2)));
            }
            else if (iSpaces > 0)
            {
                // Padding: half the spaces (rounded down) go on the right and the rest on the
                // left, so an odd count puts the extra space first. Example: "ab" at width 7
                // becomes three spaces, then ab, then two spaces.
                strRetval = strRetval.PadRight(strRetval.Length + (int)Math.Floor((double)(iSpaces / 2)));
                strRetval = strRetval.PadLeft(strRetval.Length + iSpaces - (int)Math.Floor((double)(iSpaces / 2)));
            }

            return strRetval;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns centered string.")]
        public static string CENTER(string strInit)
        {
            // The width is the untrimmed length, so the text is re-centred inside its own original
            // width. A null string throws here.
            return CENTER(strInit, strInit.Length);
        }
        #endregion

        #region CHR
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns the ANSI character represented by the ASCII character code parameter.")]
        public static char CHR(int iCode)
        {
            // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET
            // Core and later, so codes above 127 decode differently between the two.
            System.Text.Encoding encoding = System.Text.Encoding.Default;
            // The sign is dropped and the code reduced modulo 256 before one byte is decoded, so
            // CHR(-65) and CHR(321) both give the character for 65.
            return encoding.GetString(new byte[1] { (byte)((iCode < 0 ? -iCode : iCode) % 256) })[0];
        }
        #endregion

        #region VAL
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns the ASCII code of a character.")]
        public static int VAL(string strCharacter)
        {
            // Null or empty text returns -1, which no byte value can produce.
            if (strCharacter == null || strCharacter.Length == 0)
                return -1;

            System.Text.Encoding encoding = System.Text.Encoding.Default;
            // The whole string is encoded, but only the first byte is returned. For a character
            // that encodes to several bytes, only its first byte is reported.
            return encoding.GetBytes(strCharacter)[0];
        }
        #endregion

        #region CLIP
        [NonProc]
        [Evaluatable, ReportWriterFun("Removes trailing spaces.")]
        public static string CLIP(string strVar)
        {
            // Null becomes an empty string instead of throwing.
            if (strVar == null)
                return string.Empty;
            // Only the space character is removed; trailing tabs and other whitespace stay.
            return strVar.TrimEnd(' ');
        }
        #endregion

        #region ISALPHA
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns whether the string passed to it contains an alphabetic character.")]
        public static bool ISALPHA(string strVar)
        {
            if (strVar == null || strVar.Length == 0)
                return false;

            // Only the first character is tested, using Unicode letter rules, so ISALPHA("a1") is
            // true and ISALPHA("1a") is false. ISUPPER and ISLOWER below follow the same
            // first-character rule.
            return char.IsLetter(strVar[0]);
        }
        #endregion

        #region ISUPPER
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns whether the string passed to it contains an upper case alphabetic character.")]
        public static bool ISUPPER(string strVar)
        {
            if (strVar == null || strVar.Length == 0)
                return false;
            return char.IsUpper(strVar[0]);
        }
        #endregion

        #region ISLOWER
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns whether the string passed to it contains an lower case alphabetic character.")]
        public static bool ISLOWER(string strVar)
        {
            if (strVar == null || strVar.Length == 0)
                return false;
            return char.IsLower(strVar[0]);
        }
        #endregion

        #region QUOTE
        [NonProc]
        [Evaluatable, ReportWriterFun("Expands (or unpacks) string data")]
        public static string QUOTE(string strValue, byte iFlag)
        {
            // Null or empty input returns an empty string. iFlag 1 collapses a doubled "<<" or
            // "{{" to one character. Any other flag value keeps doubled pairs and doubles a lone
            // '<' or '{' that is not followed by a digit. Both paths then run ReplaceSpecialChars.
            if (strValue == null || strValue.Length == 0)
                return string.Empty;

            string strTemp = "";
            int i = 0;
            if (iFlag == 1)
                for (; i < strValue.Length; i++)
                {
                    strTemp += strValue[i];
                    // When a doubled pair is seen, the first character has already been copied and
                    // i++ skips the second, so "<<" leaves a single '<'.
                    if ((strValue[i] == '<' && (i + 1 < strValue.Length) && strValue[i + 1] == '<')
                        || (strValue[i] == '{' && (i + 1 < strValue.Length) && strValue[i + 1] == '{'))
                        i++;
                }
            else
                for (; i < strValue.Length; i++)
                {
                    strTemp += strValue[i];
                    if ((strValue[i] == '<' && (i + 1 < strValue.Length) && strValue[i + 1] == '<')
                        || (strValue[i] == '{' && (i + 1 < strValue.Length) && strValue[i + 1] == '{'))
                    {
                        // Pairs that are already doubled are copied whole and skipped together, so
                        // they are not doubled again.
                        strTemp += strValue[i + 1];
                        i++;
                    }
                    else if ((strValue[i] == '<' || strValue[i] == '{') && (i + 1 == strValue.Length || !Char.IsDigit(strValue[i + 1])))
                    {
                        // A '<' or '{' at the end, or before a non-digit, is emitted twice, so
                        // "a<b" becomes "a<<b". One followed by a digit is copied once, so
                        // ReplaceSpecialChars can read it as a code.
                        strTemp += strValue[i];
                    }
                }
            // Codes such as <65> or {3} left in the text are expanded here, after the doubling
            // pass.
            strTemp = ReplaceSpecialChars(strTemp);
            return strTemp;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Contracts the value's string data, 'singling up' doubled single quotes (''), and all doubled un-paired left angle brackets (<<) and left curly braces ({{).")]
        public static string UNQUOTE(string strValue)
        {
            // Unlike QUOTE, a null input comes back as null and an empty one as empty.
            if (strValue == null || strValue.Length == 0)
                return strValue;

            string strTemp = "";
            // Same collapsing loop as QUOTE with flag 1: each doubled "<<" or "{{" is reduced to
            // one character. Quote characters pass through unchanged.
            for (int i = 0; i < strValue.Length; i++)
            {
                strTemp += strValue[i];
                if ((strValue[i] == '<' && (i + 1 < strValue.Length) && strValue[i + 1] == '<')
                    || (strValue[i] == '{' && (i + 1 < strValue.Length) && strValue[i + 1] == '{'))
                    i++;
            }
            // The collapsed text then goes through ReplaceSpecialChars, so "<<65>" first becomes
            // "<65>" and ends up as the character for code 65.
            strTemp = ReplaceSpecialChars(strTemp);
            return strTemp;
        }

        /// <summary>
        /// Expands two embedded forms. &lt;n&gt;, with n from 0 to 255, becomes that single byte
        /// decoded as ASCII. {n}, with n from 0 to 9, repeats the input character before the brace.
        /// Other text is copied as it is read, apart from the delimiter cases described below.
        /// </summary>
        private static string ReplaceSpecialChars(string strValue)
        {
            if (strValue == null || strValue.Length == 0)
                return strValue;

            string result = "";
            int i = 0;
            while (i < strValue.Length)
            {
                // A '<' starts a code only when a next character exists and is not '<'. Otherwise
                // it is copied as is and the scan moves on one character, so the second '<' of a
                // pair can still start a code.
                if (strValue[i] == '<' && (i + 1 < strValue.Length) && strValue[i + 1] != '<')
                {
                    i++;
                    string strNum = "";
                    // The digit run is read greedily. A run too long for uint makes uint.Parse
                    // throw OverflowException.
                    while (i < strValue.Length && Char.IsDigit(strValue[i]))
                        strNum += strValue[i++];

                    // Only digits closed by '>' form a code. Otherwise the '<' and the digits are
                    // emitted again and scanning resumes at the character that broke the run, so
                    // "<12x" stays "<12x".
                    if (strNum.Length > 0 && i < strValue.Length && strValue[i] == '>')
                    {
                        uint uiNum = uint.Parse(strNum);
                        // Numbers above 255 are emitted again as '<' plus the digits, and the i++
                        // below still consumes the '>', so "<300>" becomes "<300". ASCIIEncoding
                        // turns bytes 128 to 255 into '?'.
                        if (uiNum > 255)
                            result = result + "<" + strNum;
                        else
                            result += new System.Text.ASCIIEncoding().GetString(new byte[1] { (byte)uiNum });
                        i++;
                    }
                    else
                        result = result + "<" + strNum;
                }
                else if (strValue[i] == '{')
                {
                    // iStep indexes the character just before the brace in the input string, not
                    // in the result; -1 means the brace is the first character.
                    int iStep = i - 1;
                    i++;
                    string strNum = "";
                    while (i < strValue.Length && Char.IsDigit(strValue[i]))
                        strNum += strValue[i++];
                    // As with '<', only digits closed by '}' form a repeat; otherwise '{' and the
                    // digits are emitted again.
                    if (strNum.Length > 0 && i < strValue.Length && strValue[i] == '}')
                    {
                        uint uiNum = uint.Parse(strNum);
                        // A count above 9, or a brace with nothing before it, is emitted again as
                        // '{' plus the digits, and the i++ below still consumes the '}', so "{12}"
                        // becomes "{12". Otherwise the preceding character (or the one before it,
                        // when that is itself '{') is appended count-1 more times, with counts 0
                        // and 1 adding nothing. That character was already copied, so "a{3}"
                        // becomes "aaa".
                        if (uiNum > 9 || iStep < 0)
                            result = result + "{" + strNum;
                        else
                            result += new string(strValue[iStep] != '{' ? strValue[iStep] : (iStep - 1 >= 0 ? strValue[iStep - 1] : strValue[iStep]), (int)(uiNum < 2 ? 0 : uiNum - 1));
                        i++;
                    }
                    else
                        result = result + "{" + strNum;
                }
                else
                    result += strValue[i++];
            }

            return result;
        }
        #endregion

        #region FORMAT
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns a numeric string formatted according to the picture parameter.")]
        public static string FORMAT(double value, string picture)
        {
            return ClaString.Format(value, picture);
        }
        #endregion

        #region DEFORMAT
        [NonProc]
        [Evaluatable, ReportWriterFun("Removes formatting characters from a numeric string.")]
        public static string DEFORMAT(string value, string picture)
        {
            // Null is treated as empty before ClaString.Deformat sees it.
            if (value == null)
                value = string.Empty;

            return ClaString.Deformat(value, picture);
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Removes formatting characters from a numeric string.")]
        public static string DEFORMAT(string value)
        {
            if (value == null)
                value = string.Empty;

            // Without a picture, a string picture as wide as the input is built; for example,
            // "12.50" uses "@S5".
            return ClaString.Deformat(value, "@S" + value.Length.ToString());
        }
        #endregion

        #region MATCH
        /// <summary>
        /// The low four bits select the matching style, and the 0x10 bit requests case-insensitive
        /// comparison. MATCH splits an incoming mode byte into these two parts.
        /// </summary>
        private enum EMatchMode
        {
            Simple = 0,
            Wild,
            Regular,
            Soundex,
            NoCase = 0x10
        };

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns true or false based on a comparison of the first two parameters passed.")]
        public static bool MATCH(string strText, string strPattern, byte iMode)
        {
            if (strText == null || strPattern == null)
                return false;

            // Example: mode 0x12 gives Regular with NoCase set, and mode 0x10 gives Simple
            // ignoring case.
            EMatchMode eRegular = (EMatchMode)(iMode & 0xF);
            bool bNoCase = ((iMode & (int)EMatchMode.NoCase) == (int)EMatchMode.NoCase);

            switch (eRegular)
            {
                // Wildcard mode rewrites the pattern as a .NET regex. '*' matches any run of
                // characters, whitespace included, and '?' matches zero or one character. The
                // listed regex metacharacters are escaped so they stand for themselves.
                case EMatchMode.Wild:
                    string res = "";
                    for (int i = 0; i < strPattern.Length; i++)
                    {
                        switch (strPattern[i])
                        {
                            case '*':
                                res += "(\\S|\\s)*";
                                break;
                            case '?':
                                res += "(\\S|\\s)?";
                                break;
                            case '$':
                                res += "\\$";
                                break;
                            case '.':
                                res += "\\.";
                                break;
                            case '+':
                                res += "\\+";
                                break;
                            case '^':
                                res += "\\^";
                                break;
                            case '|':
                                res += "\\|";
                                break;
                            case '[':
                                res += "\\[";
                                break;
                            case '(':
                                res += "\\(";
                                break;
                            case ')':
                                res += "\\)";
                                break;
                            case '\\':
                                res += "\\\\";
                                break;
                            default:
                                res += strPattern[i];
                                break;
                        }
                    }
                    // Any exception from Regex.Match, such as one caused by an invalid pattern,
                    // makes MATCH return false.
                    try
                    {
                        Match m;
                        if (bNoCase)
                            m = Regex.Match(strText, res, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        else
                            m = Regex.Match(strText, res, RegexOptions.Multiline);

                        // Regex.Match finds the first match anywhere, so requiring it to equal the
                        // whole text anchors the pattern at both ends. Example: "a*" matches
                        // "abc", but "*c" against "abd" finds nothing and fails. An empty text
                        // matched by a pattern that matches emptiness succeeds.
                        if (m.ToString() == strText)
                            return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                    return false;

                // Regular-expression mode uses its own dialect: '(' and ')' are literal, '{' and
                // '}' group, a backslash is a literal backslash, and '[...]' classes pass through
                // with special handling for a triple hyphen.
                case EMatchMode.Regular:
                    string strPat = "";
                    bool bConseqHyphen = false, bInClass = false;
                    for (int i = 0; i < strPattern.Length; i++)
                    {
                        switch (strPattern[i])
                        {
                            case '(':
                                strPat += "\\(";
                                // A '(' followed by '?' is emitted as an escaped pair and the '?'
                                // is consumed, so it cannot act as a quantifier on the literal
                                // parenthesis.
                                if ((i + 1 < strPattern.Length) && (strPattern[i + 1] == '?'))
                                {
                                    strPat += "\\?";
                                    i++;
                                }
                                break;
                            case ')':
                                strPat += "\\)";
                                break;
                            case '{':
                                strPat += "(";
                                break;
                            case '}':
                                strPat += ")";
                                break;
                            case '\\':
                                strPat += "\\\\";
                                break;
                            // Inside a class, three hyphens in a row are dropped and remembered,
                            // and a single literal '-' is emitted just before the class closes,
                            // where the regex engine reads it as a plain hyphen. Single hyphens,
                            // and hyphens outside a class, are copied.
                            case '-':
                                if (bInClass)
                                {
                                    if (((i + 2) < strPattern.Length) && (strPattern[i + 1] == '-') && (strPattern[i + 2] == '-'))
                                    {
                                        bConseqHyphen = true;
                                        i += 2;
                                    }
                                    else
                                    {
                                        strPat += "-";
                                    }
                                }
                                else
                                {

                                    strPat += "-";
                                }
                                break;
                            default:
                                // An opening bracket turns on class mode, which the '-' handling
                                // depends on.
                                if (strPattern[i] == '[')
                                {
                                    strPat += "[";
                                    bInClass = true;
                                }
                                else if (strPattern[i] == ']')
                                {
                                    if (bInClass)
                                    {
                                        // A ']' right after '[' is taken as a member of the class
                                        // and does not close it, so "[]a]" is one class containing
                                        // ']' and 'a'.
                                        if ((i - 1 < 0) || strPattern[i - 1] != '[')
                                        {
                                            bInClass = false;
                                            if (bConseqHyphen)
                                                strPat += '-';
                                        }
                                    }
                                    strPat += "]";
                                }
                                else
                                    strPat += strPattern[i];
                                break;
                        }
                    }
                    try
                    {
                        Match m;
                        if (bNoCase)
                            m = Regex.Match(strText, strPat, RegexOptions.IgnoreCase);
                        else
                            m = Regex.Match(strText, strPat);

                        // As in wildcard mode, a match counts only if the first match covers the
                        // whole text; the catch below reports invalid patterns as no match.
                        if (m.ToString() == strText)
                            return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    return false;

                // Soundex mode compares the four-character codes of text and pattern position by
                // position. SoundexCode always returns four entries, so indexing the pattern's
                // code by the text code's positions stays in range.
                case EMatchMode.Soundex:
                    char[] retTextSounds = SoundexCode(strText);
                    char[] retPatternSounds = SoundexCode(strPattern);
                    int i1 = 0;
                    foreach (char ch in retTextSounds)
                    {
                        if (retPatternSounds[i1] != ch)
                            return false;
                        i1++;
                    }
                    return true;
                // Plain equality; with NoCase, both sides are first upper-cased in the current
                // culture. Trailing spaces count, so "a " does not equal "a".
                case EMatchMode.Simple:
                    if (bNoCase)
                    {
                        if (strText.ToUpper() != strPattern.ToUpper())
                            return false;
                    }
                    else
                    {
                        if (strText != strPattern)
                            return false;
                    }
                    return true;

                // Values 4 to 15 in the low nibble match nothing.
                default:
                    return false;
            }
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns true or false based on a comparison of the first two parameters passed.")]
        public static bool MATCH(string strText, string strPattern)
        {
            if (strText == null || strPattern == null)
                return false;
            // The two-argument form uses wildcard mode and is case-sensitive.
            return MATCH(strText, strPattern, (byte)EMatchMode.Wild);
        }
        #endregion

        #region INLIST
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns item in a list.")]
        public static long INLIST(string strSearchString, string strFirst, string strSecond,
            params string[] arrStringList)
        {
            // Trailing spaces are ignored on both sides; leading ones are not. Returns the 1-based
            // position of the first equal item, or 0 if none matches; for example, INLIST("b  ",
            // "a", "b") is 2. A null search string or list item throws.
            string strSearch = strSearchString.TrimEnd(' ');
            string str = strFirst.TrimEnd(' ');
            if (strSearch == str)
                return 1;
            strSearch = strSearchString.TrimEnd(' ');
            str = strSecond.TrimEnd(' ');
            if (strSearch == str)
                return 2;
            // Items in the params array follow the two fixed ones, so index i reports position i +
            // 3.
            for (int i = 0; i < arrStringList.GetLength(0); i++)
            {
                strSearch = strSearchString.TrimEnd(' ');
                str = arrStringList[i].TrimEnd(' ');

                if (strSearch == str)
                    return i + 3;
            }
            return 0;
        }
        #endregion

        #region INSTRING
        /// <summary>
        /// The public forms use zero-based positions and a zero-based start; not found is -1.
        /// </summary>
        [NonProc]
        [ReportWriterFun("Searches for a substring in a string.")]
        public static int INSTRING(string strSubStr, string strString, int iStep, int iStart)
        {
            return INSTRING(false, strSubStr, strString, iStep, iStart);
        }

        [NonProc]
        [ReportWriterFun("Searches for a substring in a string.")]
        public static int INSTRING(string strSubStr, string strString, int iStep)
        {
            return INSTRING(false, strSubStr, strString, iStep, 0);
        }

        [NonProc]
        [ReportWriterFun("Searches for a substring in a string.")]
        public static int INSTRING(string strSubStr, string strString)
        {
            // With no step, the step is the substring's length, so only positions 0, len, 2*len
            // and so on are tested, and the result counts steps. INSTRING("cd", "abcdef") checks
            // "ab", then "cd", and returns 1.
            return INSTRING(false, strSubStr, strString, strSubStr.Length, 0);
        }

        /// <summary>
        /// Core search. The candidate position moves from iStart by iStep while the substring still
        /// fits. The result is the match position divided by the size of the step, plus 1 in
        /// 1-based mode; the integer division runs before Math.Ceiling, so the quotient is already
        /// whole. Not found and invalid arguments give 0 in 1-based mode and -1 otherwise.
        /// </summary>
        [InternalProc]
        [NonProc]
        [ReportWriterFun("Searches for a substring in a string.")]
        public static int INSTRING(bool b1Based, string strSubStr, string strString, int iStep, int iStart)
        {
            // In 1-based mode the start is made zero-based before validation, so a start of 0
            // becomes -1 and is rejected.
            if (b1Based)
                iStart--;

            // A step of 0 would never advance, and steps below -1 are not accepted; a negative
            // start is also invalid.
            if (iStep == 0 || iStep < -1 || iStart < 0)
            {
                if (b1Based)
                    return 0;
                else
                    return -1;
            }

            // A backward search (step -1) is accepted only for a one-character substring.
            if (iStep == -1 && strSubStr.Length != 1)
            {
                if (b1Based)
                    return 0;
                else
                    return -1;
            }

            int iLocal = 0;
            // The loop condition keeps the candidate substring inside the string; a forward search
            // stops as soon as the next candidate would run past the end.
            for (int i = iStart; ((i + strSubStr.Length) >= 0) && ((i + strSubStr.Length) <= strString.Length); i += iStep)
            {
                iLocal++;
                // Example with step 1: INSTRING(true, "c", "abcd", 1, 1) starts at index 0,
                // matches at index 2 and returns 3, the 1-based character position.
                if (strSubStr == strString.Substring(i, strSubStr.Length))
                    return (int)Math.Ceiling((double)(i / (iStep == -1 ? -iStep : iStep))) + (b1Based ? 1 : 0);
            }

            if (b1Based)
                return 0;
            else
                return -1;
        }

        [NonProc]
        [InternalProc]
        public static int INSTRING(bool b1Based, string strSubStr, string strString, int iStep)
        {
            // The 1-based helpers start at position 1, which becomes index 0 after the decrement.
            return INSTRING(b1Based, strSubStr, strString, iStep, 1);
        }

        [InternalProc]
        [NonProc]
        public static int INSTRING(bool b1Based, string strSubStr, string strString)
        {
            // The default step is the substring length, as in the public two-argument form.
            return INSTRING(b1Based, strSubStr, strString, strSubStr.Length, 1);
        }
        #endregion

        #region LEFT
        [NonProc]
        [Evaluatable, ReportWriterFun("Left justifies a string.")]
        public static string LEFT(string strString, int iLength)
        {
            // Null returns an empty string without checking the length.
            if (strString == null)
                return string.Empty;

            if (iLength < 0)
                throw new ArgumentOutOfRangeException("LEFT Procedure: 'Length' must be non-negative.");

            // Both ends are trimmed, then the text is cut on the right or padded on the right to
            // exactly iLength. Example: LEFT("  ab ", 4) gives "ab" followed by two spaces.
            string strRetval = strString.Trim();
            int new_size = iLength - strRetval.Length;
            if (new_size < 0)
                strRetval = strRetval.Remove(strRetval.Length + new_size, -new_size);
            else if (new_size > 0)
                strRetval = strRetval.PadRight(strRetval.Length + new_size);

            return strRetval;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Left justifies a string.")]
        public static string LEFT(string strString)
        {
            if (strString == null)
                return string.Empty;
            // Keeps the original length, so leading spaces move to the end: LEFT("  ab") is "ab
            // ".
            return LEFT(strString, strString.Length);
        }
        #endregion

        #region RIGHT
        [NonProc]
        [Evaluatable, ReportWriterFun("Right justifies a string.")]
        public static string RIGHT(string strString, int iLength)
        {
            if (strString == null)
                return string.Empty;

            if (iLength < 0)
                throw new ArgumentOutOfRangeException("RIGHT Procedure: 'Length' must be non-negative.");

            // Mirror of LEFT: after trimming, extra characters are cut from the left and padding
            // goes on the left. Example: RIGHT("abcdef", 3) is "def".
            string strRetval = strString.Trim();
            int new_size = iLength - strRetval.Length;

            if (new_size < 0)
                strRetval = strRetval.Remove(0, -new_size);
            else if (new_size > 0)
                strRetval = strRetval.PadLeft(strRetval.Length + new_size);

            return strRetval;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Right justifies a string.")]
        public static string RIGHT(string strString)
        {
            if (strString == null)
                return string.Empty;

            // Uses the untrimmed length, so trailing spaces move to the front.
            return RIGHT(strString, strString.Length);
        }
        #endregion

        #region LEN
        [NonProc]
        [Evaluatable]
        public static int LEN(string strString)
        {
            if (strString == null)
                return 0;

            return strString.Length;
        }
        #endregion

        #region LOWER
        [NonProc]
        [Evaluatable]
        public static string LOWER(string strString)
        {
            if (strString == null)
                return string.Empty;
            // ToLower here and ToUpper in UPPER use the current culture's casing rules.
            return strString.ToLower();
        }
        #endregion

        #region UPPER
        [NonProc]
        [Evaluatable]
        public static string UPPER(string strString)
        {
            if (strString == null)
                return string.Empty;
            return strString.ToUpper();
        }
        #endregion

        #region NUMERIC
        [NonProc]
        [Evaluatable, ReportWriterFun("Validates all numeric string.")]
        public static bool NUMERIC(string strString)
        {
            // After trimming, accepts an optional sign, digits, and at most one '.' followed by
            // digits. Null, empty, a bare sign, a bare '.', and a sign followed only by '.' are
            // rejected; "5." and ".5" pass.
            if (strString == null)
                return false;

            // Trim removes all leading and trailing whitespace, not only spaces.
            char[] data = strString.Trim().ToCharArray();
            if (data.Length == 0)
                return false;

            int curPos = 0;
            // A leading '+' or '-' is skipped; if nothing follows it, the string is rejected.
            if (data[curPos] == '+' || data[curPos] == '-')
                curPos++;

            if (curPos >= data.Length)
                return false;

            // The first loop accepts digits up to the first '.', and any other character fails.
            // Char.IsDigit also accepts digits from other Unicode scripts.
            for (; curPos < data.Length; curPos++)
                if (data[curPos] == '.')
                    break;
                else
                    if (!Char.IsDigit(data[curPos]))
                        return false;

            // The second loop starts after the '.' and allows only digits, so a second '.' or an
            // exponent such as "1e5" fails.
            for (curPos++; curPos < data.Length; curPos++)
                if (!Char.IsDigit(data[curPos]))
                    return false;

            // Catches inputs that passed both loops without containing a digit: ".", "+." and
            // "-.". A bare sign was already rejected above.
            if ((data.Length == 1 && (data[0] == '+' || data[0] == '-' || data[0] == '.')) ||
                (data.Length == 2 && data[1] == '.' && (data[0] == '+' || data[0] == '-')))
                return false;

            return true;
        }
        #endregion

        #region SUB
        [NonProc]
        [Evaluatable, ReportWriterFun("Returns a portion of a string.")]
        public static string SUB(string strString, int iPosition, int iLength)
        {
            // The public form is zero-based: SUB("abcdef", 1, 2) is "bc".
            return SUB(false, strString, iPosition, iLength);
        }

		/// <summary>
		/// Extracts up to iLength characters starting at iPosition. A negative position counts back
		/// from the end. A position past the end, or a zero length, gives "". A negative length
		/// takes the rest of the string, and a length running past the end is clipped.
		/// </summary>
		[NonProc]
		[Evaluatable]
		[InternalProc]
		public static string SUB(bool b1Based, string strString, int iPosition, int iLength)
		{
			// Only positive positions are shifted in 1-based mode, so position 0 addresses the
			// first character in both modes.
			if (iPosition > 0)
			{
				if (b1Based)
					iPosition--;
			}

			// A null string throws at the Length check.
			if (strString.Length == 0 || iLength == 0 || iPosition >= strString.Length)
				return "";
			// Example: on "abcdef", position -2 becomes index 4, while -6 or -9 is pinned to index
			// 0.
			if (iPosition < 0 && Math.Abs(iPosition) >= strString.Length)
				iPosition = 0;
			else if (iPosition < 0)
				iPosition = strString.Length + iPosition;

			if (iLength < 0)
				return strString.Substring(iPosition);
			// Example: SUB(true, "abcdef", 2, 3) uses index 1 and returns "bcd"; SUB(false,
			// "abcdef", -2, 5) is clipped to "ef".
			return strString.Substring(iPosition, ((iPosition + iLength) > strString.Length) ? (strString.Length - iPosition) : iLength);
		}
        #endregion

        #region BEGINSWITH
        [InternalProc]
        [ReportWriterFun("Checks if the string begins with substring")]
        public static bool BEGINSWITH(string str, string substr)
        {
            if (str == null || substr == null) return false;
            // A null on either side gives false. StartsWith(string) here, and EndsWith(string) and
            // IndexOf(string) below, compare using current-culture rules, not ordinally.
            return str.StartsWith(substr);
        }
        #endregion

        #region ENDSWITH
        [InternalProc]
        [ReportWriterFun("Checks if the string ends with substring")]
        public static bool ENDSWITH(string str, string substr)
        {
            if (str == null || substr == null) return false;
            return str.EndsWith(substr);
        }
        #endregion

        #region CONTAINS
        [InternalProc]
        [ReportWriterFun("Checks if the string contains substring")]
        public static bool CONTAINS(string str, string substr)
        {
            if (str == null || substr == null) return false;
            return (str.IndexOf(substr) != -1);
        }
        #endregion

        #region Binary functions
        [NonProc]
        [Evaluatable]
        [ReportWriterFun("Performs bitwise AND operation.")]
        public static int BAND(int iValue, int iMask)
        {
            return iValue & iMask;
        }

        [NonProc]
        [Evaluatable]
        [ReportWriterFun("Performs bitwise OR operation.")]
        public static int BOR(int iValue, int iMask)
        {
            return iValue | iMask;
        }

        [NonProc]
        [Evaluatable]
        [ReportWriterFun("Performs bitwise exclusive OR operation.")]
        public static int BXOR(int iValue, int iMask)
        {
            return iValue ^ iMask;
        }

        [NonProc]
        [Evaluatable]
        [ReportWriterFun("Performs the bit shift operation.")]
        public static int BSHIFT(int iValue, int iCount)
        {
            // Positive counts shift left; negative ones shift right arithmetically, keeping the
            // sign. C# uses only the low five bits of the count, so BSHIFT(1, 33) equals BSHIFT(1,
            // 1).
            if (iCount >= 0)
                return iValue << iCount;
            else
                return iValue >> (-iCount);
        }

        #endregion

        #region TODAY
        /// <summary>
        /// TODAY, CLOCK and the date helpers below forward to ClaDate and ClaTime; SETTODAY and
        /// SETCLOCK pass their value to ClaDate.SetToday and ClaTime.SetClock.
        /// </summary>
        [NonProc]
        [ReportWriterFun("Returns the operating system date as a standard LONG date")]
        public static int TODAY()
        {
            return ClaDate.Today();
        }

        public static void SETTODAY(int iDate)
        {
            ClaDate.SetToday(iDate);
        }
        #endregion

        #region CLOCK
        [NonProc]
        [ReportWriterFun("Returns the time of day from the operating system time in standard time (expressed as hundredths of a second since midnight, plus one).")]
        public static int CLOCK()
        {
            return ClaTime.Clock();
        }

        public static void SETCLOCK(int iTime)
        {
            ClaTime.SetClock(iTime);
        }
        #endregion

        #region DATE
        [NonProc]
        [ReportWriterFun("Return standard date.")]
        public static int DATE(int iMonth, int iDay, int iYear)
        {
            return ClaDate.Date(iMonth, iDay, iYear);
        }
        #endregion

        #region DAY
        [NonProc]
        [ReportWriterFun("Returns day of month.")]
        public static int DAY(int stdDate)
        {
            return ClaDate.Day(stdDate);
        }
        #endregion

        #region MONTH
        [NonProc]
        [ReportWriterFun("Returns month in year.")]
        public static int MONTH(int stdDate)
        {
            return ClaDate.Month(stdDate);
        }
        #endregion

        #region YEAR
        [NonProc]
        [ReportWriterFun("Returns the year.")]
        public static int YEAR(int stdDate)
        {
            return ClaDate.Year(stdDate);
        }
        #endregion

        #region AGE
        [NonProc]
        [ReportWriterFun("Returns a string containing the time elapsed between two dates.")]
        public static string AGE(int iBirthDate, int iBaseDate)
        {
            return ClaDate.Age(iBirthDate, iBaseDate);
        }

        [NonProc]
        [ReportWriterFun("Returns a string containing the time elapsed since today.")]
        public static string AGE(int iBirthDate)
        {
            // The one-argument AGE measures against ClaDate.Today(), the same source that TODAY
            // uses.
            return ClaDate.Age(iBirthDate, ClaDate.Today());
        }
        #endregion

        #region Runtime support
        #region COMMAND
        /// <summary>
        /// Holds an optional replacement for the process command line. COMMAND reads it through
        /// CommandLine, and SETCOMMAND writes it.
        /// </summary>
        static class CmdLineArgs
        {
            /// <summary>
            /// An empty string means no override is set.
            /// </summary>
            static string m_strCommandLine = "";
            public static string CommandLine
            {
                get
                {
                    // With no override, the real arguments are recomputed on every read, so
                    // SETCOMMAND("") restores them.
                    if (m_strCommandLine.Length == 0)
                    {
                        string retVal = CommandArgs();
                        return retVal;

                    }
                    else
                    {
                        return m_strCommandLine;
                    }
                }
                set
                {
                    m_strCommandLine = value;
                }
            }

            /// <summary>
            /// Strips the program name from Environment.CommandLine and returns the rest, leading
            /// space included. A quoted program name ends at its closing quote, and an unquoted one
            /// at the first space. Example: a line of "prog.exe" /a b, with the quotes, yields " /a
            /// b".
            /// </summary>
            public static string CommandArgs()
            {
                String strCmdLine = System.Environment.CommandLine;
                string retVal = "";
                if (strCmdLine.Length > 0)
                {
                    int i = 0;
                    char delimiter = ' ';
                    if (strCmdLine[0] == '"')
                    {
                        i = 1;
                        delimiter = '"';
                    }
                    // Scans to the delimiter; for an unquoted name this is the first space.
                    while ((i < strCmdLine.Length) && (strCmdLine[i] != delimiter))
                        i++;
                    // Moves past the closing quote. If the closing quote is missing, i ends beyond
                    // the line and the result is empty.
                    if (delimiter == '"')
                        i++;
                    // A line that holds only the program name yields an empty string.
                    if (i < strCmdLine.Length)
                        retVal = strCmdLine.Substring(i, strCmdLine.Length - i);
                }
                return retVal;
            }
        }
        #endregion

        /// <summary>
        /// Replaces the text COMMAND parses until the next call.
        /// </summary>
        public static void SETCOMMAND(string commandLine)
        {
            CmdLineArgs.CommandLine = commandLine;
        }

        public static string COMMAND()
        {
            return CmdLineArgs.CommandLine;
        }

        /// <summary>
        /// Looks up one item in the argument text. A flag starting with '/' returns the first token
        /// that starts with it, minus the token's first character. A flag starting with a digit
        /// returns that 1-based token, or the program name for 0. Any other flag is a key, and the
        /// value after its '=' is returned. No match gives "".
        /// </summary>
        public static string COMMAND(string strFlag)
        {
            // Only trailing spaces are removed from the flag; an empty flag returns the whole
            // argument text.
            strFlag = strFlag.TrimEnd(' ');
            if (strFlag.Length == 0)
                return CmdLineArgs.CommandLine;

            // GetCommandLineArgs()[0] is the program name as the runtime split it; COMMAND("0")
            // returns it.
            string programName = System.Environment.GetCommandLineArgs()[0];

            ArrayList arFlags = new ArrayList();
            int i = 0;
            string strCommand = CmdLineArgs.CommandLine.Trim();
            string str = "";
            // First pass: splits the text into space-separated tokens for '/' and numeric lookups.
            // Quote characters are dropped and do not end a token, so a"b c"d becomes the single
            // token ab cd.
            while (i < strCommand.Length)
            {

                if (i < strCommand.Length)
                {
                    if (strCommand[i] == '"')
                    {
                        i++;
                        while ((i < strCommand.Length) && (strCommand[i] != '"'))
                            str += strCommand[i++];
                        // An unterminated quote runs to the end of the line.
                        if (i < strCommand.Length) i++;
                    }
                    else
                        if (strCommand[i] == ' ')
                        {
                            // A run of spaces separates tokens, so no empty tokens are produced.
                            if (str.Length > 0)
                            {
                                arFlags.Add(str);
                                str = "";
                            }
                            while ((i < strCommand.Length) && (strCommand[i] == ' '))
                                i++;
                        }
                        else
                            str += strCommand[i++];
                }
            }

            // The last token has no space after it and is added here.
            if (str != "")
            {
                arFlags.Add(str);
            }

		   string[] param = (string[])arFlags.ToArray(typeof(string));

            // Second pass: parses key[=value] items separated by spaces or commas into parallel
            // key and value lists; a key with no '=' gets an empty value.
            ArrayList arKeys = new ArrayList();
            ArrayList arVals = new ArrayList();
            i = 0;

            while ((i < strCommand.Length) && (strCommand[i] == ' '))
                i++;

            while (i < strCommand.Length)
            {
                while ((i < strCommand.Length) && (strCommand[i] == ' '))
                    i++;

                str = "";

                if (i < strCommand.Length)
                {
                    if (strCommand[i] == '"')
                    {
                        i++;
                        while ((i < strCommand.Length) && (strCommand[i] != '"'))
                            str += strCommand[i++];
                        if (i < strCommand.Length) i++;
                    }
                    else
                    {
                        str += strCommand[i++];
                        // An unquoted key ends at a space, '=' or ','. A quoted key is read
                        // without its quotes.
                        while ((i < strCommand.Length) && (strCommand[i] != ' ') && (strCommand[i] != '=') && (strCommand[i] != ','))
                            str += strCommand[i++];
                    }
                }
                arKeys.Add(str);

                str = "";

                // A value must follow '=' directly. A space between the key and '=' ends the key
                // with an empty value, and the '=' then starts a new key of its own.
                if (i < strCommand.Length && strCommand[i] == '=')
                {
                    i++;
                    if (i < strCommand.Length)
                    {
                        // A quoted value runs until a quote that is followed by a comma, a space
                        // or the end of the line. A quote anywhere else is dropped and reading
                        // continues, so "a"b" yields ab.
                        if (strCommand[i] == '"')
                        {
                            i++;
                            while (i < strCommand.Length)
                            {
                                if (strCommand[i] != '"')
                                {
                                    // A comma inside the quotes ends the value when only spaces
                                    // and commas lie between it and the next quote or the end of
                                    // the line. Otherwise the comma and the character after it are
                                    // kept.
                                    if (strCommand[i] == ',')
                                    {
                                        // A comma as the last character ends the value and is
                                        // consumed.
                                        if (i == strCommand.Length - 1)
                                        {
                                            i++;
                                            break;
                                        }
                                        int j;
                                        for (j = i + 1; (j < strCommand.Length) && ((strCommand[j] == ' ') || (strCommand[j] == ',')); j++) ;
                                        if ((j < strCommand.Length) && (strCommand[j] == '"') || (j == strCommand.Length))
                                            break;
                                        str += strCommand[i++];
                                    }
                                    str += strCommand[i++];
                                }
                                else
                                {
                                    // A closing quote ends the value when it is the last character
                                    // or is followed by ',' or ' '; the quote is consumed.
                                    if (i == strCommand.Length - 1)
                                    {
                                        i++;
                                        break;
                                    }
                                    if (strCommand[i + 1] == ',' || strCommand[i + 1] == ' ')
                                    {
                                        i++;
                                        break;
                                    }
                                    // A quote followed by any other character is skipped, and the
                                    // value continues.
                                    i++;
                                }
                            }
                        }
                        else
                            while ((i < strCommand.Length) && (strCommand[i] != ' ') && (strCommand[i] != ','))
                                str += strCommand[i++];
                    }
                }
                // Keys and values are added in step, so keys[i] and vals[i] always belong
                // together.
                arVals.Add(str);

                while ((i < strCommand.Length) && (strCommand[i] == ' '))
                    i++;

                // One comma separator is consumed; a comma at the very end adds an empty key and
                // value pair.
                if ((i < strCommand.Length) && (strCommand[i] == ','))
                {
                    if (i == strCommand.Length - 1)
                    {
                        arKeys.Add("");
                        arVals.Add("");
                    }
                    i++;
                }
            }
            string[] keys = (string[])arKeys.ToArray(typeof(string));
            string[] vals = (string[])arVals.ToArray(typeof(string));

            string strRes = "";
            int num = 0;
            bool del = false;

            // '/' flags take the token path, a flag whose first non-whitespace character is a
            // digit takes the numeric path, and anything else is treated as a key.
            if (strFlag[0] == '/')
                del = true;
            else
                if (Char.IsDigit(strFlag.TrimStart(null)[0]))
                {
                    // Only the leading digits are used, so "2x" selects token 2.
                    strFlag = strFlag.TrimStart(null);
                    for (i = 0; i < strFlag.Length && Char.IsDigit(strFlag[i]); i++)
                        strRes += strFlag[i];
                    // Int32.Parse throws OverflowException for a digit run too large for an int.
                    num = (strRes.Length == 0) ? 0 : Int32.Parse(strRes);
                }

            if (del)
            {
                // Case-insensitive prefix test on the tokens; the first match wins and loses its
                // first character. For example, the flag "/out" against the token "/OUTPUT=x"
                // returns "OUTPUT=x".
                foreach (string s in param)
                    if (s.ToUpper().StartsWith(strFlag.ToUpper()))
                        return s.Substring(1, s.Length - 1);
                return "";
            }

            if (strRes.Length > 0)
            {
                // 0 gives the program name, n selects token n counting from 1, and any n beyond
                // the last token gives "".
                if (num == 0)
                    return programName;
                if (num - 1 < param.Length)
                    return param[num - 1];
                return "";
            }

            // Key lookup is case-insensitive and returns the value of the first equal key.
            for (i = 0; i < keys.Length; i++)
                if (keys[i].ToUpper() == strFlag.ToUpper())
                    return vals[i];

            return "";
        }

        /// <summary>
        /// Holds RUNCODE's value in one static field shared by all threads. RUN writes it and
        /// RUNCODE reads it; the private constructor prevents instances.
        /// </summary>
        private class RunCodeData
        {
            private static long m_iRunCode;

            public static long RunCode
            {
                get { return m_iRunCode; }
                set { m_iRunCode = value; }
            }

            private RunCodeData()
            {
            }
        }

        /// <summary>
        /// Returns the last value RUN stored: the child's exit code after a waited run, or -4 after
        /// a failed start. Otherwise it returns whatever was stored before, 0 initially.
        /// </summary>
        [NonProc]
        public static long RUNCODE()
        {
            return RunCodeData.RunCode;
        }

        #region PATH
        /// <summary>
        /// The error state is cleared first, so a successful change leaves no error. Any failure,
        /// whatever its cause, is reported as error 3.
        /// </summary>
        public static void SETPATH(string strPath)
        {
            ErrData.ClearError();
            try { Environment.CurrentDirectory = strPath; }
            catch (Exception)
            {
                ErrData.SetError(3, "Path Not Found");
            }
        }

        [ReportWriterFun("Returns the current directory")]
        [NonProc]
        public static string PATH()
        {
            // Reads the process-wide current directory, which SETPATH and FILEDIALOG change.
            return Environment.CurrentDirectory;
        }
        #endregion

        #region SHORTPATH
        /// <summary>
        /// Win32 path conversion entry points used by SHORTPATH and LONGPATH. Both fill a
        /// caller-supplied char buffer with a NUL-terminated result.
        /// </summary>
        private static class LibWrap
        {
            [DllImport("Kernel32.dll", EntryPoint = "GetLongPathName")]
            public static extern uint GetLongPathName([In, Out]string ShortPath, [In, Out]char[] LongPath, [In]uint Size);

            [DllImport("Kernel32.dll", EntryPoint = "GetShortPathName")]
            public static extern uint GetShortPathName([In, Out]string LongPath, [In, Out]char[] ShortPath, [In]uint Size);
        }
        #endregion

        /// <summary>
        /// Converts through GetShortPathName into a 255-char buffer and reads up to the first NUL.
        /// When the call writes nothing, the buffer stays all NUL and IndexOf returns 0, so the
        /// input is returned unchanged.
        /// </summary>
        [NonProc]
        public static string SHORTPATH(string strLongPath)
        {
            char[] buf = new char[255];
            uint size = (uint)strLongPath.Length;
            LibWrap.GetShortPathName(strLongPath, buf, size);
            string str = new string(buf);
            int pos = str.IndexOf('\0');
            if (pos > 0)
                str = str.Substring(0, pos);
            else
                str = strLongPath;
            return str;
        }

        [NonProc]
        public static string SHORTPATH()
        {
            // Applies the conversion to the current directory.
            string strName = Environment.CurrentDirectory;
            return SHORTPATH(strName);
        }

        #region LONGPATH
        /// <summary>
        /// Same read-back rule as SHORTPATH, with the full 255-char buffer size passed to
        /// GetLongPathName.
        /// </summary>
        [NonProc]
        public static string LONGPATH(string strShortPath)
        {
            char[] buf = new char[255];
            uint size = 255;
            LibWrap.GetLongPathName(strShortPath, buf, size);
            string str = new string(buf);
            int pos = str.IndexOf('\0');
            if (pos > 0)
                str = str.Substring(0, pos);
            else
                str = strShortPath;
            return str;
        }

        [NonProc]
        public static string LONGPATH()
        {
            // Returns the current directory as stored, without calling GetLongPathName.
            return System.Environment.CurrentDirectory;
        }
        #endregion

        #region DIRECTORY
        /// <summary>
        /// Fills a queue with one row per matching file system entry. Queue fields are found by
        /// reflection from the labels WHO reports for the queue. Values are written into the
        /// queue's record buffer, and ADD appends each row. Any exception ends the listing
        /// silently, keeping the rows already added.
        /// </summary>
        public static void DIRECTORY(CQueue qFiles, string strPath, int iFilterAttribs)
        {
            try
            {
                FieldInfo qName = null;
                FieldInfo qDate = null;
                FieldInfo qTime = null;
                FieldInfo qSize = null;
                FieldInfo qAttrib = null;

                // Gets all public fields of the queue's record type; they are searched by name
                // below.
                FieldInfo[] fis = qFiles.__GetRecord().GetType().GetFields();

                // The first field's label names the file-name field.
                string strStrField = WHO(qFiles, 1).ToUpper();
                IClaReference refStr = WHAT(qFiles, 2).Reference;
                int iDispatch = 2;
                // When the second field is a string, it is skipped, so the date, time, size and
                // attribute labels come from the next four positions after it; otherwise they
                // start at position 2. The label read for the skipped field is not kept.
                if (refStr.RefType.FullName == "System.String" || refStr.RefType == typeof(ClaString))
                {
                    WHO(qFiles, 2).ToUpper();
                    iDispatch++;
                }
                string strStrDate = WHO(qFiles, iDispatch).ToUpper();
                iDispatch++;
                string strStrTime = WHO(qFiles, iDispatch).ToUpper();
                iDispatch++;
                string strStrSize = WHO(qFiles, iDispatch).ToUpper();
                iDispatch++;
                string strStrAttrib = WHO(qFiles, iDispatch).ToUpper();

                // Field names are matched case-insensitively against the labels. A label that
                // matches no field leaves its FieldInfo null, which makes the first SetValue on it
                // throw and end the listing.
                foreach (FieldInfo fi in fis)
                {
                    string strName = fi.Name.ToUpper();
                    if (strName == strStrField)
                        qName = fi;
                    else
                        if (strName == strStrDate)
                            qDate = fi;
                        else
                            if (strName == strStrTime)
                                qTime = fi;
                            else
                                if (strName == strStrSize)
                                    qSize = fi;
                                else
                                    if (strName == strStrAttrib)
                                        qAttrib = fi;
                }

                // These attribute bits are used both to read iFilterAttribs and to build each
                // row's attribute byte; RecArchive appears only in the output.
                const int RecReadOnly = 1;
                const int RecHidden = 2;
                const int RecSystem = 4;
                const int RecDirectory = 0x10;
                const int RecArchive = 0x20;

                // Each set bit also admits entries that carry that attribute; with the bit clear,
                // such entries are excluded.
                bool bFileReadOnly = ((iFilterAttribs & RecReadOnly) == RecReadOnly);
                bool bFileHidden = ((iFilterAttribs & RecHidden) == RecHidden);
                bool bFileSystemFile = ((iFilterAttribs & RecSystem) == RecSystem);
                bool bFileSubDirectory = ((iFilterAttribs & RecDirectory) == RecDirectory);

                string strAbsPath = "";
                string strFile = "";

                // A path containing ':' after its first character is split into folder and pattern
                // at its last backslash, or just after the colon if it has none. Any other path is
                // used whole as the pattern inside the current directory. Example: C:\dir\*.txt
                // gives the folder C:\dir\ and the pattern *.txt.
                int indx = strPath.IndexOf(':');
                if (indx > 0)
                {
                    int indx1;
                    indx1 = strPath.LastIndexOf('\\');
                    if (indx1 > 0)
                    {
                        strAbsPath = strPath.Substring(0, indx1 + 1);
                        strFile = strPath.Substring(indx1 + 1);
                    }
                    else
                    {
                        strAbsPath = strPath.Substring(0, indx + 1);
                        strFile = strPath.Substring(indx + 1);
                    }
                }
                else
                {
                    strAbsPath = Environment.CurrentDirectory;
                    strFile = strPath;
                }

                DirectoryInfo di = new DirectoryInfo(strAbsPath);
                // GetFileSystemInfos applies the pattern and returns both files and folders; the
                // loop below skips the folders.
                FileSystemInfo[] files = di.GetFileSystemInfos(strFile);

                foreach (FileSystemInfo file in files)
                {
                    // Each entry's attributes are reduced to five flags. The first three are
                    // checked against the filter, directories are excluded here, and archive only
                    // feeds the output byte.
                    FileAttributes fa = file.Attributes;
                    bool readOnly = ((fa & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
                    bool hidden = ((fa & FileAttributes.Hidden) == FileAttributes.Hidden);
                    bool system = ((fa & FileAttributes.System) == FileAttributes.System);
                    bool directory = ((fa & FileAttributes.Directory) == FileAttributes.Directory);
                    bool archive = ((fa & FileAttributes.Archive) == FileAttributes.Archive);

                    // Directories are added once, by the loop below.
                    if ((bFileReadOnly || !readOnly) &&
                        (bFileHidden || !hidden) &&
                        (bFileSystemFile || !system) &&
                        !directory)
                    {
                        // Each row is written field by field into the record buffer, and ADD is
                        // called once the fields are set.
                        ClaString str = new ClaString(file.Name);

                        qName.SetValue(qFiles.__GetRecord(), str);

                        // Date and time both come from CreationTime, through the ClaDate and
                        // ClaTime conversions, and are stored as ints.
                        int iDate = (ClaDate)file.CreationTime;
                        qDate.SetValue(qFiles.__GetRecord(), iDate);

                        int iTime = (ClaTime)file.CreationTime;
                        qTime.SetValue(qFiles.__GetRecord(), iTime);

                        if (file is FileInfo)
                        {
                            // File
                            int iSize = (int)((FileInfo)file).Length;
                            qSize.SetValue(qFiles.__GetRecord(), iSize);
                        }
                        else
                        {
                            // Directory
                            qSize.SetValue(qFiles.__GetRecord(), 0);
                        }

                        // The attribute byte is rebuilt from the same bit values as the filter;
                        // for example, a read-only archived file gives 1 + 0x20 = 0x21.
                        byte iAttribs = (byte)((readOnly ? RecReadOnly : 0) +
                                            (hidden ? RecHidden : 0) +
                           (system ? RecSystem : 0) +
                           (directory ? RecDirectory : 0) +
                           (archive ? RecArchive : 0));
                        qAttrib.SetValue(qFiles.__GetRecord(), iAttribs);

                        ADD(qFiles);
                    }
                }

                // Add directories to the list also
                if (bFileSubDirectory)
                {
                    // With the directory bit set, every subfolder of the folder is listed
                    // regardless of the name pattern. The read-only, hidden and system filters
                    // still apply, and the size is 0.
                    DirectoryInfo[] dires = di.GetDirectories();
                    foreach (DirectoryInfo dire in dires)
                    {
                        FileAttributes fa = dire.Attributes;
                        bool readOnly = ((fa & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
                        bool hidden = ((fa & FileAttributes.Hidden) == FileAttributes.Hidden);
                        bool system = ((fa & FileAttributes.System) == FileAttributes.System);
                        bool directory = ((fa & FileAttributes.Directory) == FileAttributes.Directory);
                        bool archive = ((fa & FileAttributes.Archive) == FileAttributes.Archive);

                        if ((bFileReadOnly || !readOnly) &&
                            (bFileHidden || !hidden) &&
                            (bFileSystemFile || !system) &&
                            (bFileSubDirectory || !directory))
                        {
                            ClaString strDir = new ClaString(dire.Name);
                            qName.SetValue(qFiles.__GetRecord(), strDir);

                            int iDate = (ClaDate)dire.CreationTime;
                            qDate.SetValue(qFiles.__GetRecord(), iDate);

                            int iTime = (ClaTime)dire.CreationTime;
                            qTime.SetValue(qFiles.__GetRecord(), iTime);

                            int iSize = 0;
                            qSize.SetValue(qFiles.__GetRecord(), iSize);

                            byte iAttribs = (byte)((readOnly ? RecReadOnly : 0) +
                                                (hidden ? RecHidden : 0) +
                               (system ? RecSystem : 0) +
                               (directory ? RecDirectory : 0) +
                               (archive ? RecArchive : 0));
                            qAttrib.SetValue(qFiles.__GetRecord(), iAttribs);

                            ADD(qFiles);
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        #endregion

        #region GETREG
        /// <summary>
        /// Hive constants used as case labels by GETREG, PUTREG and DELETEREG; the overloads that
        /// take a value type cast the root straight to RegistryHive instead.
        /// </summary>
        private static class RegistryWrap
        {
            public const uint REG_CLASSES_ROOT = 0x80000000;
            public const uint REG_CURRENT_USER = 0x80000001;
            public const uint REG_LOCAL_MACHINE = 0x80000002;
            public const uint REG_USERS = 0x80000003;
            public const uint REG_PERFORMANCE_DATA = 0x80000004;
            public const uint REG_CURRENT_CONFIG = 0x80000005;
            public const uint REG_DYN_DATA = 0x80000006;
            //============ RegOpenKeyEx =================
            public const uint KEY_QUERY_VALUE = 0x0001;
            public const uint KEY_SET_VALUE = 0x0002;
            [DllImport("Advapi32.dll", EntryPoint = "RegOpenKeyEx")]
            public static extern Int64 RegOpenKeyEx([In] uint hKey, [In] string lpSubKey, uint ulOptions, [In] uint samDesired, out uint phkResult);
            [DllImport("Advapi32.dll", EntryPoint = "RegQueryValueEx")]
            public static extern Int64 RegQueryValueEx([In] uint hKey, [In] string lpValueName, uint lpReserved, out uint lpType, [Out] byte[] lpData, out uint lpcbData);
            [DllImport("Advapi32.dll", EntryPoint = "RegSetValueEx")]
            public static extern Int64 RegSetValueEx([In] uint hKey, [In] string lpValueName, uint lpReserved, [In] uint lpType, [In] byte[] lpData, [In] uint lpcbData);
        }

        /// <summary>
        /// Reads one registry value as text. An unknown root returns "". Otherwise the value is
        /// fetched from the subkey and converted: binary data is decoded as ASCII, multi-string
        /// values are joined with NUL characters, and anything else goes through ToString.
        /// </summary>
        [NonProc]
        public static string GETREG(uint root, string keyName, [ClaDefaultValue("")] string valueName)
        {
            RegistryKey regKey;
            string retval;
            switch (root)
            {
                case RegistryWrap.REG_CLASSES_ROOT:
                    regKey = Registry.ClassesRoot;
                    break;
                case RegistryWrap.REG_CURRENT_USER:
                    regKey = Registry.CurrentUser; ;
                    break;
                case RegistryWrap.REG_LOCAL_MACHINE:
                    regKey = Registry.LocalMachine;
                    break;
                case RegistryWrap.REG_USERS:
                    regKey = Registry.Users;
                    break;
                case RegistryWrap.REG_PERFORMANCE_DATA:
                    regKey = Registry.PerformanceData;
                    break;
                case RegistryWrap.REG_CURRENT_CONFIG:
                    regKey = Registry.CurrentConfig;
                    break;
                case RegistryWrap.REG_DYN_DATA:
                    regKey = Registry.DynData;
                    break;
                default:
                    return "";
            }
            // Null key and value names are treated as empty; an empty value name addresses the
            // key's default value.
            keyName = (keyName == null) ? "" : keyName;
            valueName = (valueName == null) ? "" : valueName;
            try
            {
                // A missing subkey makes OpenSubKey return null and the GetValue call throw, and
                // the catch turns that into "". A missing value yields the "" default passed to
                // GetValue.
                object value = regKey.OpenSubKey(keyName).GetValue(valueName, "");
                // Numbers such as DWORD values come back as decimal text through ToString.
                retval = value is byte[] ? System.Text.Encoding.ASCII.GetString((byte[])value) : value is string[] ? String.Join("\0", (string[])value) : value.ToString();
            }
            catch (Exception) { retval = ""; }
            return retval;
        }

        /// <summary>
        /// Also reports the value's RegistryValueKind number through valueType. The kind lookup and
        /// the text read are two separate registry reads.
        /// </summary>
        [NonProc]
        public static string GETREG(uint root, string keyName, [ClaDefaultValue("")] string valueName,
            [ParamType(EParamType.AnyRef)] ClaAny valueType)
        {
            keyName = (keyName == null) ? "" : keyName;
            valueName = (valueName == null) ? "" : valueName;

            uint type = 0;
            try
            {
                // Here the root is cast directly to RegistryHive instead of going through the
                // switch used by the other overload.
                using (RegistryKey key = RegistryKey.OpenBaseKey((RegistryHive)root, RegistryView.Default).OpenSubKey(keyName))
                    type = (uint)key.GetValueKind(valueName);
            }
            catch (Exception) { }
            // Stays 0 when the key or value cannot be read.
            valueType.Value = type;
            return GETREG(root, keyName, valueName);
        }
        #endregion

        #region PUTREG
        /// <summary>
        /// Writes a string value, creating the key path if needed. Returns 0 on success and 1 for
        /// an unknown root or any failure, including a null value, which SetValue rejects.
        /// </summary>
        public static int PUTREG(uint root, string keyName, string valueName, [ClaDefaultValue("")] string value)
        {
            RegistryKey regKey, key;
            switch (root)
            {
                case RegistryWrap.REG_CLASSES_ROOT:
                    regKey = Registry.ClassesRoot;
                    break;
                case RegistryWrap.REG_CURRENT_USER:
                    regKey = Registry.CurrentUser;
                    break;
                case RegistryWrap.REG_LOCAL_MACHINE:
                    regKey = Registry.LocalMachine;
                    break;
                case RegistryWrap.REG_USERS:
                    regKey = Registry.Users;
                    break;
                case RegistryWrap.REG_PERFORMANCE_DATA:
                    regKey = Registry.PerformanceData;
                    break;
                case RegistryWrap.REG_CURRENT_CONFIG:
                    regKey = Registry.CurrentConfig;
                    break;
                case RegistryWrap.REG_DYN_DATA:
                    regKey = Registry.DynData;
                    break;
                default:
                    return 1;
            }
            keyName = (keyName == null) ? "" : keyName;
            valueName = (valueName == null) ? "" : valueName;
            try
            {
                // CreateSubKey opens the key or creates the whole missing path.
                key = regKey.CreateSubKey(keyName);
                if (key == null)
                    return 1;
                // A string object is stored with the String registry kind.
                key.SetValue(valueName, value);
                key.Close();
            }
            catch (Exception) { return 1; }
            return 0;
        }

        /// <summary>
        /// Writes with an explicit RegistryValueKind taken from valueType. Binary stores the ASCII
        /// bytes of the text, MultiString splits the text on NUL characters and drops empty parts,
        /// and other kinds receive the string itself.
        /// </summary>
        public static int PUTREG(uint root, string keyName, string valueName, [ClaDefaultValue("")] string value,
            [ParamType(EParamType.AnyRef)] ClaAny valueType)
        {
            keyName = (keyName == null) ? "" : keyName;
            valueName = (valueName == null) ? "" : valueName;
            // In this overload, a null value is written as an empty string.
            value = (value == null) ? "" : value;

            RegistryValueKind kind = (RegistryValueKind)RTLSupport.CastObjectToUInt(valueType.Value);
            try
            {
                using (RegistryKey key = RegistryKey.OpenBaseKey((RegistryHive)root, RegistryView.Default).CreateSubKey(keyName))
                    key.SetValue(valueName, kind == RegistryValueKind.Binary ? (object)System.Text.Encoding.ASCII.GetBytes(value)
                        : kind == RegistryValueKind.MultiString ? value.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries) : value, kind);
            }
            catch (Exception) { return 1; }
            return 0;
        }

        /// <summary>
        /// Deletes a key with all its subkeys. An unknown root returns quietly, and any failure,
        /// such as a missing key, is swallowed.
        /// </summary>
        public static void DELETEREG(uint root, string keyName)
        {
            RegistryKey regKey;
            switch (root)
            {
                case RegistryWrap.REG_CLASSES_ROOT:
                    regKey = Registry.ClassesRoot;
                    break;
                case RegistryWrap.REG_CURRENT_USER:
                    regKey = Registry.CurrentUser;
                    break;
                case RegistryWrap.REG_LOCAL_MACHINE:
                    regKey = Registry.LocalMachine;
                    break;
                case RegistryWrap.REG_USERS:
                    regKey = Registry.Users;
                    break;
                case RegistryWrap.REG_PERFORMANCE_DATA:
                    regKey = Registry.PerformanceData;
                    break;
                case RegistryWrap.REG_CURRENT_CONFIG:
                    regKey = Registry.CurrentConfig;
                    break;
                case RegistryWrap.REG_DYN_DATA:
                    regKey = Registry.DynData;
                    break;
                default:
                    return;
            }
            keyName = (keyName == null) ? "" : keyName;
            try
            {
                regKey.DeleteSubKeyTree(keyName);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Deletes one value. A missing key returns quietly, and DeleteValue is told not to throw
        /// for a missing value.
        /// </summary>
        public static void DELETEREG(uint root, string keyName, string valueName)
        {
            RegistryKey regKey, key;
            switch (root)
            {
                case RegistryWrap.REG_CLASSES_ROOT:
                    regKey = Registry.ClassesRoot;
                    break;
                case RegistryWrap.REG_CURRENT_USER:
                    regKey = Registry.CurrentUser;
                    break;
                case RegistryWrap.REG_LOCAL_MACHINE:
                    regKey = Registry.LocalMachine;
                    break;
                case RegistryWrap.REG_USERS:
                    regKey = Registry.Users;
                    break;
                case RegistryWrap.REG_PERFORMANCE_DATA:
                    regKey = Registry.PerformanceData;
                    break;
                case RegistryWrap.REG_CURRENT_CONFIG:
                    regKey = Registry.CurrentConfig;
                    break;
                case RegistryWrap.REG_DYN_DATA:
                    regKey = Registry.DynData;
                    break;
                default:
                    return;
            }
            keyName = (keyName == null) ? "" : keyName;
            valueName = (valueName == null) ? "" : valueName;
            try
            {
                // Opened writable, which deleting a value requires.
                key = regKey.OpenSubKey(keyName, true);
                if (key == null)
                    return;

                key.DeleteValue(valueName, false);
                key.Close();
            }
            catch (Exception) { }
        }
        #endregion

        #region error handling
        [NonProc]
        public static string ERROR()
        {
            return Cla.ERROR();
        }

        [NonProc]
        public static int ERRORCODE()
        {
            return Cla.ERRORCODE();
        }

        [NonProc]
        public static string FILEERROR()
        {
            return Cla.FILE_ERROR();
        }

        [NonProc]
        public static string FILEERRORCODE()
        {
            // The return value of Cla.FILEERRORCODE is not used; the code is taken from what
            // Stack2DStack and DPopLong produce afterwards. These three calls must therefore stay
            // together and in this order.
            Cla.FILEERRORCODE();
            Cla.Stack2DStack();
            return Cla.DPopLong().ToString();
        }

        [NonProc]
        public static string ERRORFILE()
        {
            return ErrData.ErrorFile;
        }

        /// <summary>
        /// PUSHERRORS saves the error state through ErrData.PushErrors, and POPERRORS restores it
        /// through ErrData.PopErrors, so use them in matched pairs.
        /// </summary>
        public static void PUSHERRORS()
        {
            ErrData.PushErrors();
        }

        public static void POPERRORS()
        {
            ErrData.PopErrors();
        }

        public static void ASSERT(bool bFlag)
        {
            // A failed assertion only shows a message box; execution continues after the box is
            // closed.
            if (!bFlag)
                MessageBox.Show("Assertion failed.", "Assertion Failed", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public static void ASSERT(bool bFlag, string strMessage)
        {
            if (!bFlag)
                MessageBox.Show("Assertion failed. Message: " + strMessage, "Assertion Failed", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public static void _ASSERT(bool bFlag)
        {
            // Trace.Assert is conditional on the TRACE symbol, which the #define at the top of
            // this file supplies, so the call stays compiled even in builds that do not define
            // TRACE globally.
            Trace.Assert(bFlag);
        }
        #endregion

        /// <summary>
        /// Each factory returns a new reference wrapper holding the given value, typed as the
        /// wrapper's reference base type.
        /// </summary>
        public class NewObj
        {
            public static System_SByteRef SBYTE([ClaDefaultValue(0)] sbyte iValue)
            {
                return new System_SByteRefVar(iValue);
            }

            public static System_ByteRef BYTE([ClaDefaultValue(0)] byte iValue)
            {
                return new System_ByteRefVar(iValue);
            }

            public static System_Int16Ref SHORT([ClaDefaultValue(0)] short iValue)
            {
                return new System_Int16RefVar(iValue);
            }

            public static System_UInt16Ref USHORT([ClaDefaultValue(0)] ushort iValue)
            {
                return new System_UInt16RefVar(iValue);
            }

            public static System_Int32Ref SIGNED([ClaDefaultValue(0)] int iValue)
            {
                return new System_Int32RefVar(iValue);
            }

            public static System_UInt32Ref UNSIGNED([ClaDefaultValue(0)] uint iValue)
            {
                return new System_UInt32RefVar(iValue);
            }

            public static System_Int64Ref LONG([ClaDefaultValue(0)] long iValue)
            {
                return new System_Int64RefVar(iValue);
            }

            public static System_UInt64Ref ULONG([ClaDefaultValue(0)] ulong iValue)
            {
                return new System_UInt64RefVar(iValue);
            }

            public static System_SingleRef SREAL([ClaDefaultValue(0)] float dValue)
            {
                return new System_SingleRefVar(dValue);
            }

            public static System_DoubleRef REAL([ClaDefaultValue(0)] double dValue)
            {
                return new System_DoubleRefVar(dValue);
            }

            public static System_BooleanRef BOOL([ClaDefaultValue(0)] bool bValue)
            {
                return new System_BooleanRefVar(bValue);
            }

            public static System_CharRef CHAR([ClaDefaultValue(0)] char chValue)
            {
                return new System_CharRefVar(chValue);
            }

            /// <summary>
            /// BFLOAT4 and BFLOAT8 both take a double and leave the conversion to their wrapper
            /// class.
            /// </summary>
            public static BFLOAT4Ref BFLOAT4([ClaDefaultValue(0)] double dValue)
            {
                return new BFLOAT4RefVar(dValue);
            }

            public static BFLOAT8Ref BFLOAT8([ClaDefaultValue(0)] double dValue)
            {
                return new BFLOAT8RefVar(dValue);
            }
        }

        #region GETINI
        /// <summary>
        /// An empty file name reads through the WinIni reader. A bare name with no directory
        /// separator is placed in the parent of the system folder, not the current directory; names
        /// that contain a separator are used as given.
        /// </summary>
        [NonProc]
        public static string GETINI(string strSection, string strEntry, string strDefault, string strFileName)
        {
            if (String.IsNullOrEmpty(strFileName))
            {
                return DoGetIni(strSection, strEntry, strDefault, IniFileReader.WinIni);
            }
            else
            {
                if (strFileName.IndexOf(Path.DirectorySeparatorChar) == -1 && strFileName.IndexOf(Path.AltDirectorySeparatorChar) == -1)
                {
                    strFileName = Path.Combine(Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.System)).FullName, strFileName);
                }
                return DoGetIni(strSection, strEntry, strDefault, new IniFileReader(strFileName));
            }
        }

        [NonProc]
        public static string GETINI(string strSection, string strEntry, string strDefault)
        {
            // Without a file name, the WinIni reader is used.
            return DoGetIni(strSection, strEntry, strDefault, IniFileReader.WinIni);
        }

        [NonProc]
        public static string GETINI(string strSection, string strEntry)
        {
            return DoGetIni(strSection, strEntry, "", IniFileReader.WinIni);
        }

        /// <summary>
        /// The default is returned only when Entry throws; whatever Entry returns normally is
        /// passed back as is.
        /// </summary>
        static string DoGetIni(string section, string entry, string defaultValue, IniFileReader iniFile)
        {
            try
            {
                return iniFile.Entry(section, entry);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
        #endregion

        #region PUTINI
        /// <summary>
        /// Uses the same file-name resolution as GETINI and writes through an IniFileWriter.
        /// </summary>
        public static void PUTINI(string strSection, string strEntry, string strValue, string strFileName)
        {
            if (String.IsNullOrEmpty(strFileName))
            {
                DoPutIni(strSection, strEntry, strValue, IniFileWriter.WinIni);
            }
            else
            {
                if (strFileName.IndexOf(Path.DirectorySeparatorChar) == -1 && strFileName.IndexOf(Path.AltDirectorySeparatorChar) == -1)
                {
                    strFileName = Path.Combine(Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.System)).FullName, strFileName);
                }
                DoPutIni(strSection, strEntry, strValue, new IniFileWriter(strFileName, true));
            }
        }

        /// <summary>
        /// An empty entry deletes the whole section, an empty value deletes just that entry, and
        /// otherwise the value is written. All exceptions are swallowed, so PUTINI reports no
        /// failure.
        /// </summary>
        static void DoPutIni(string section, string entry, string value, IniFileWriter iniFile)
        {
            try
            {
                if (String.IsNullOrEmpty(entry))
                {
                    iniFile.Delete(section);
                }
                else if (String.IsNullOrEmpty(value))
                {
                    iniFile.Delete(section, entry);
                }
                else
                {
                    iniFile.Write(section, entry, value);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region NameFunctions
        public static void ADD(Clarion.CFile oFile)
        {
            oFile.Add();
        }

        public static void ADD(Clarion.CFile oFile, int iLength)
        {
            oFile.Add(iLength);
        }

        public static void APPEND(Clarion.CFile oFile)
        {
            oFile.Append();
        }

        public static void APPEND(Clarion.CFile oFile, int iLength)
        {
            oFile.Append(iLength);
        }

        public static int BOF([ConstParam] Clarion.CFile oFile)
        {
            return oFile.Bof();
        }

        /// <summary>
        /// Without extra arguments, the buffering call passes 1, 0, 0, 0; each longer overload
        /// fills in one more argument and leaves the rest at 0.
        /// </summary>
        public static void BUFFER(Clarion.CFile oFile)
        {
            oFile.Buffer(1, 0, 0, 0);
        }

        public static void BUFFER(Clarion.CFile oFile, int pageSize)
        {
            oFile.Buffer(pageSize, 0, 0, 0);
        }

        public static void BUFFER(Clarion.CFile oFile, int pageSize, int nBehind)
        {
            oFile.Buffer(pageSize, nBehind, 0, 0);
        }

        public static void BUFFER(Clarion.CFile oFile, int pageSize, int nBehind, int nAhead)
        {
            oFile.Buffer(pageSize, nBehind, nAhead, 0);
        }

        public static void BUFFER(CFile oFile, int pageSize, int nBehind, int nAhead, int nTimeout)
        {
            oFile.Buffer(pageSize, nBehind, nAhead, nTimeout);
        }

        public static void BUILD(Clarion.CFile oFile)
        {
            oFile.Build();
        }

        public static void BUILD(Clarion.CKey oKey)
        {
            oKey.GetFile().Build(oKey);
        }

        public static void BUILD(Clarion.CKey oKey, string strComponents)
        {
            oKey.GetFile().Build(oKey, strComponents);
        }

        public static void BUILD(Clarion.CKey oKey, string strComponents, string strFilter)
        {
            oKey.GetFile().Build(oKey, strComponents, strFilter);
        }

        [NonProc]
        public static int BYTES([ConstParam] Clarion.CFile oFile)
        {
            return oFile.Bytes();
        }

        public static void CLOSE(Clarion.CFile oFile)
        {
            oFile.Close();
        }

        public static void COMMIT()
        {
            Cla.COMMIT();
        }

        public static void COPY(Clarion.CFile oFile, string strNewFile)
        {
            oFile.Copy(strNewFile);
        }

        /// <summary>
        /// Copies with overwrite enabled, clearing the error state first and mapping failures to
        /// error codes.
        /// </summary>
        public static void COPY(string strSrcFile, string strDstFile)
        {
            ErrData.ClearError();
            try
            {
                File.Copy(strSrcFile, strDstFile, true);
            }
            catch (Exception e)
            {
                // Argument problems (ArgumentNullException derives from ArgumentException) and a
                // missing source map to 2, a missing folder or an over-long path to 3, and every
                // other failure, access or I/O, to 5.
                if (e is ArgumentNullException || e is ArgumentException || e is FileNotFoundException)
                    ErrData.SetError(2, "File Not Found");
                else if (e is DirectoryNotFoundException || e is PathTooLongException)
                    ErrData.SetError(3, "Path Not Found");
                else
                    ErrData.SetError(5, "Access Denied");
            }
        }

        public static void CREATE(Clarion.CFile oFile)
        {
            oFile.Create();
        }

        public static void DELETE(Clarion.CFile oFile)
        {
            oFile.Delete();
        }

        [NonProc]
        public static int DUPLICATE(Clarion.CFile oFile)
        {
            return oFile.Duplicate();
        }

        [NonProc]
        public static int DUPLICATE(Clarion.CKey oKey)
        {
            return oKey.GetFile().Duplicate(oKey);
        }

        public static void EMPTY(Clarion.CFile oFile)
        {
            oFile.Empty();
        }

        [NonProc]
        public static int EOF([ConstParam] Clarion.CFile oFile)
        {
            return oFile.Eof();
        }

        /// <summary>
        /// Returns 1 for either an existing file or an existing directory.
        /// </summary>
        [NonProc]
        public static int EXISTS(string strFileName)
        {
            if (File.Exists(strFileName))
                return 1;
            if (Directory.Exists(strFileName))
                return 1;
            return 0;
        }

        /// <summary>
        /// True for a missing file or one of zero length; the whole file is read into memory to
        /// test its length.
        /// </summary>
        [InternalProc]
        [ReportWriterFun("Returns TRUE if the file is empty or not exists")]
        public static bool EMPTY(string strFileName)
        {
            if (!File.Exists(strFileName))
                return true;
            byte[] bytes = File.ReadAllBytes(strFileName);
            if (bytes.Length == 0)
                return true;
            return false;
        }

        public static void FLUSH(CFile oFile)
        {
            oFile.Flush();
        }

        public static void FREESTATE(CFile oFile, int iSavedState)
        {
            oFile.FreeState(iSavedState);
        }

        public static void GET(CFile oFile, CKey oKey)
        {
            oFile.Get(oKey);
        }

        public static void GET(CFile oFile, int iPtr)
        {
            oFile.Get(iPtr);
        }

        public static void GET(CFile oFile, int iPtr, int iLen)
        {
            oFile.Get(iPtr, iLen);
        }

        public static void GET(CKey oKey, int iPtr)
        {
            oKey.GetFile().Get(oKey, iPtr);
        }

        [NonProc]
        public static string GETNULLS([ConstParam] Clarion.CFile oFile)
        {
            return oFile.GetNulls();
        }

        [NonProc]
        public static int GETSTATE(CFile oFile)
        {
            return oFile.GetState(false);
        }

        [NonProc]
        public static int GETSTATE(CFile oFile, bool bSavedBlob)
        {
            return oFile.GetState(bSavedBlob);
        }

        public static void HOLD(Clarion.CFile oFile)
        {
            oFile.Hold();
        }

        public static void HOLD(Clarion.CFile oFile, int iSeconds)
        {
            oFile.Hold(iSeconds);
        }

        public static void LOCK(Clarion.CFile oFile)
        {
            oFile.Lock(0);
        }

        public static void LOCK(Clarion.CFile oFile, int iSeconds)
        {
            oFile.Lock(iSeconds);
        }

        public static void LOGOUT(int nSec)
        {
            Cla.LOGOUT(nSec);
        }

        public static void LOGOUT(int nSec, params CFile[] files)
        {
            Cla.LOGOUT(nSec, files);
        }

        /// <summary>
        /// Returns the file's name property as an object, whatever type GetProperty yields.
        /// </summary>
        [NonProc]
        public static object NAME([ConstParam] CFile oFile)
        {
            return oFile.GetProperty(PROP.Name, 0);
        }

        public static void NEXT(CFile oFile)
        {
            oFile.Next();
        }

        public static void NOMEMO(CFile oFile)
        {
            oFile.NoMemo();
        }

        public static bool NULL(ClaAny anyValue)
        {
            return false;
        }

        public static bool NULL(CFile oFile, int nFld)
        {
            return oFile.Null(nFld);
        }

        public static void SETNULL(ClaAny anyValue)
        {
        }

        public static void SETNULL(CFile oFile, int nFld)
        {
            oFile.SetNull(nFld);
        }

        public static void SETNONULL(ClaAny anyValue)
        {
        }

        public static void SETNONULL(CFile oFile, int nFld)
        {
            oFile.SetNoNull(nFld);
        }

        public static void OPEN(CFile oFile)
        {
            // The OPEN form without a mode passes the fixed value 34, and the SHARE form without a
            // mode passes 66; the overloads with a mode argument pass the caller's value instead.
            oFile.Open(34);
        }

        public static void OPEN(CFile oFile, int iMode)
        {
            oFile.Open(iMode);
        }

        public static void PACK(CFile oFile)
        {
            oFile.Pack();
        }

        [NonProc]
        public static int POINTER([ConstParam] CFile oFile)
        {
            return oFile.Pointer();
        }

        [NonProc]
        public static int POINTER([ConstParam] CKey oKey)
        {
            return oKey.GetFile().Pointer(oKey);
        }

        [NonProc]
        public static ClaString POSITION(CFile oFile)
        {
            return oFile.Position();
        }

        [NonProc]
        public static ClaString POSITION(CKey oKey)
        {
            return oKey.GetFile().Position(oKey);
        }

        public static void PREVIOUS(CFile oFile)
        {
            oFile.Previous();
        }

        public static void PUT(CFile oFile)
        {
            oFile.Put();
        }

        public static void PUT(CFile oFile, int iPtr)
        {
            oFile.Put(iPtr);
        }

        public static void PUT(CFile oFile, int iPtr, int iLen)
        {
            oFile.Put(iPtr, iLen);
        }

        [NonProc]
        public static int RECORDS([ConstParam] CFile oFile)
        {
            return oFile.Records();
        }

        [NonProc]
        public static int RECORDS([ConstParam] CKey oKey)
        {
            return oKey.GetFile().Records(oKey);
        }

        public static void REGET(Clarion.CFile oFile, Clarion.ClaString strPosition)
        {
            oFile.Reget(strPosition);
        }

        public static void REGET(Clarion.CKey oKey, Clarion.ClaString strPosition)
        {
            oKey.GetFile().Reget(oKey, strPosition);
        }

        public static void RELEASE(Clarion.CFile oFile)
        {
            oFile.Release();
        }

        public static void REMOVE(Clarion.CFile oFile)
        {
            oFile.Remove();
        }

        public static void REMOVE(string strFile)
        {
            throw (new ApplicationException("The method is not implemented."));
        }

        public static void RENAME(CFile oFile, string strNewFile)
        {
            oFile.Rename(strNewFile);
        }

        public static void RENAME(string strSrcFile, string strDstFile)
        {
            // Renames with the same error mapping as COPY, clearing the error state first.
            ErrData.ClearError();
            try
            {
                string dest = strDstFile;
                // An existing destination file is deleted before the move, so RENAME overwrites
                // it.
                if (File.Exists(strDstFile))
                {
                    if ((File.GetAttributes(strDstFile) & FileAttributes.Directory) == FileAttributes.Directory)
                        dest = strDstFile + "\\" + strSrcFile;
                    else
                        File.Delete(strDstFile);
                }

                // File.Move fails for a missing source, which the catch below reports as error 2.
                File.Move(strSrcFile, dest);
            }
            catch (Exception e)
            {
                if (e is ArgumentNullException || e is ArgumentException || e is FileNotFoundException)
                    ErrData.SetError(2, "File Not Found");
                else if (e is DirectoryNotFoundException || e is PathTooLongException)
                    ErrData.SetError(3, "Path Not Found");
                else
                    ErrData.SetError(5, "Access Denied");
            }
        }

        public static void RESET(CFile oFile, ClaString strPos)
        {
            oFile.Reset(strPos);
        }

        public static void RESET(CKey oKey, ClaString strPos)
        {
            oKey.GetFile().Reset(oKey, strPos);
        }

        public static void RESTORESTATE(CFile oFile, int iSavedState)
        {
            oFile.RestoreState(iSavedState, false);
        }

        public static void RESTORESTATE(CFile oFile, int iSavedState, bool bRestore)
        {
            oFile.RestoreState(iSavedState, bRestore);
        }

        public static void ROLLBACK()
        {
            Cla.ROLLBACK();
        }

        public static string SEND(CFile oFile, string strMessage)
        {
            return oFile.Send(strMessage);
        }

        public static void SET(Clarion.CFile oFile)
        {
            oFile.Set();
        }

        public static void SET(Clarion.CFile oFile, int iPtr)
        {
            oFile.Set(iPtr);
        }

        public static void SET(CFile oFile, CKey oKey)
        {
            oFile.Set(oKey);
        }

        public static void SET(CKey oKey)
        {
            oKey.GetFile().SetKey(oKey);
        }

        public static void SET(CKey oKey, int iPtr)
        {
            oKey.GetFile().Set(oKey, iPtr);
        }

        public static void SET(CKey oKey, CKey oKey2)
        {
            oKey.GetFile().Set(oKey, oKey2);
        }

        public static void SET(CKey oKey, CKey oKey2, int iPtr)
        {
            oKey.GetFile().Set(oKey, oKey2, iPtr);
        }

        public static void SETNULLS(CFile oFile, string strNullValue)
        {
            oFile.SetNulls(strNullValue);
        }

        public static void SHARE(CFile oFile)
        {
            oFile.Share(66);
        }

        public static void SHARE(CFile oFile, int iMode)
        {
            oFile.Share(iMode);
        }

        public static void SKIP(CFile oFile, int iCount)
        {
            oFile.Skip(iCount);
        }

        [NonProc]
        public static int STATUS([ConstParam] CFile oFile)
        {
            return oFile.Status();
        }

        public static void STREAM(Clarion.CFile oFile)
        {
            oFile.Stream();
        }

        public static void UNLOCK(Clarion.CFile oFile)
        {
            oFile.Unlock();
        }

        public static void WATCH(CFile oFile)
        {
            oFile.Watch();
        }

        public static void SETKEYORDER(CFile oFile, CKey key)
        {
            oFile.SetKeyOrder(key);
        }
        #endregion

        #region BIND

        /// <summary>
        /// Binds a procedure under a name through Cla.BindP.
        /// </summary>
        public static void BIND(string strName, [AsDelegate] MethodInfo met)
        {
            Cla.BindP(strName, met);
        }

        /// <summary>
        /// Uses the file the group itself reports as its owner.
        /// </summary>
        public static void BIND(CGroup oGroup)
        {
            BIND(oGroup, oGroup.__CLA____GetFile());
        }

        /// <summary>
        /// Walks the group's fields from position 1 until WHAT returns no reference. Nested groups
        /// are bound recursively, field by field; other fields are bound under their own labels.
        /// </summary>
        public static void BIND(CGroup oGroup, CFile oFile)
        {
            int i = 1;
            while (true)
            {
                ClaAny any = RTLProcs.WHAT(oGroup, i);
                if (any.Reference == null)
                    break;
                // A nested group is descended into only when HOWMANY reports 0 for it; any other
                // group is bound by label like an ordinary field.
                if (RTLProcs.ISGROUP(oGroup, i) && RTLProcs.HOWMANY(oGroup, i) == 0)
                {
                    RTLProcs.BIND(RTLProcs.GETGROUP(oGroup, i), oFile);
                }
                else
                {
                    // When a file is given, a field not already reached through a CFieldReference
                    // is wrapped in one built from its parent object and FieldInfo, so the binding
                    // targets the record field itself.
                    if (oFile != null && any.Reference.GetType() != typeof(CFieldReference))
                    {
                        object parent;
                        string name;
                        FieldInfo fi = CWhatSupport.GetField(oGroup, i, out parent, out name);
                        any = new ClaAny(new CFieldReference(parent, fi));
                    }

                    // Binding goes through an overload that first unbinds the label, so a name
                    // that is already bound is replaced.
                    RTLProcs.BIND(WHO(oGroup, i), any, oFile);
                }

                i++;
            }
        }

        /// <summary>
        /// Same walk for a queue record, without the file-field wrapping; every group field is
        /// descended into.
        /// </summary>
        public static void BIND(CQueue oQueue)
        {
            int i = 1;
            while (true)
            {
                ClaAny any = RTLProcs.WHAT(oQueue, i);
                if (any.Reference == null)
                    break;
                if (ISGROUP(oQueue, i))
                    BIND(GETGROUP(oQueue, i));
                else
                    BIND(RTLProcs.WHO(oQueue, i), any);

                i++;
            }
        }

        /// <summary>
        /// UNBIND runs first, so a repeated BIND replaces the earlier binding. CDriver.Bind
        /// receives the reference held by the ClaAny, not its value.
        /// </summary>
        public static void BIND(string strName, [ParamType(EParamType.AnyRef)] ClaAny nVal)
        {
            Cla.UNBIND(strName);
            CDriver.Bind(strName, nVal.Reference);
        }

        [InternalProc]
        public static void BIND(string strName, [ParamType(EParamType.AnyRef)] ClaAny nVal, CFile oFile)
        {
            Cla.UNBIND(strName);
            CDriver.Bind(strName, nVal.Reference);
        }

        public static void BIND(string strName, System.Array Val)
        {
            Cla.UNBIND(strName);
            CDriver.Bind(strName, Val);
        }

        [InternalProc]
        public static void BIND(string strName, System.Array Val, CFile oFile)
        {
            Cla.UNBIND(strName);
            CDriver.Bind(strName, Val);
        }

        public static void BINDEXPRESSION(string strName, string strExpr)
        {
            Cla.BINDEXPRESSION(strName, strExpr);
        }

        [NonProc]
        [ReportWriterFun("Evaluates runtime expression strings.")]
        public static string EVALUATE(string strExpr)
        {
            // Cla.EVALUATE evaluates the expression against whatever names are currently bound.
            return Cla.EVALUATE(strExpr);
        }

        #region BIND STACK OPERATIONS
        public static void POPBIND()
        {
            Cla.PopBind();
        }

        /// <summary>
        /// PUSHBIND with no argument passes 0 as the clear flag.
        /// </summary>
        public static void PUSHBIND()
        {
            Cla.PushBind(0);
        }

        public static void PUSHBIND(int clearFlag)
        {
            Cla.PushBind(clearFlag);
        }

        public static void UNBIND()
        {
            Cla.UnbindA();
        }

        public static void UNBIND(string strName)
        {
            Cla.UNBIND(strName);
        }
        #endregion
        #endregion

        #region View Name Functions
        public static void BUFFER(Clarion.CView oView)
        {
            oView.Buffer(1, 0, 0, 0);
        }

        public static void BUFFER(Clarion.CView oView, int pageSize)
        {
            oView.Buffer(pageSize, 0, 0, 0);
        }

        public static void BUFFER(Clarion.CView oView, int pageSize, int nBehind)
        {
            oView.Buffer(pageSize, nBehind, 0, 0);
        }

        public static void BUFFER(Clarion.CView oView, int pageSize, int nBehind, int nAhead)
        {
            oView.Buffer(pageSize, nBehind, nAhead, 0);
        }

        public static void BUFFER(Clarion.CView oView, int pageSize, int nBehind, int nAhead, int nTimeout)
        {
            oView.Buffer(pageSize, nBehind, nAhead, nTimeout);
        }

        public static void CLOSE(Clarion.CView oView)
        {
            oView.Close();
        }

        public static void DELETE(Clarion.CView oView)
        {
            oView.Delete();
        }

        public static void FLUSH(CView oView)
        {
            oView.Flush();
        }

        public static void HOLD(CView oView)
        {
            oView.Hold();
        }

        public static void HOLD(CView oView, int iSeconds)
        {
            oView.Hold(iSeconds);
        }

        public static void NEXT(CView oView)
        {
            oView.Next();
        }

        public static void OPEN(Clarion.CView oView)
        {
            oView.Open();
        }

        [NonProc]
        public static ClaString POSITION(CView oView)
        {
            return oView.Position();
        }

        public static void PREVIOUS(CView oView)
        {
            oView.Previous();
        }

        public static void PUT(Clarion.CView oView)
        {
            oView.Put();
        }

        [NonProc]
        public static int RECORDS([ConstParam] CView oView)
        {
            return oView.Records();
        }

        public static void REGET(Clarion.CView oView, Clarion.ClaString strPosition)
        {
            oView.Reget(strPosition);
        }

        public static void RELEASE(Clarion.CView oView)
        {
            oView.Release();
        }

        public static void RESET(CView oView, CFile oFile)
        {
            oView.Reset(oFile);
        }

        public static void RESET(CView oView, ClaString strPos)
        {
            oView.Reset(strPos);
        }

        public static void SET(CView oView)
        {
            oView.Set();
        }

        public static void SET(CView oView, int iNum)
        {
            oView.Set(iNum);
        }

        public static void SKIP(CView oView, int iCount)
        {
            oView.Skip(iCount);
        }

        public static void WATCH(CView oView)
        {
            oView.Watch();
        }
        #endregion

        #region Queue Name Functions
        public static void ADD(CQueue que)
        {
            // ADD without a position passes 0 to __ADD.
            que.__ADD(0);
        }

        public static void ADD(CQueue que, int pos)
        {
            que.__ADD(pos);
        }

        public static void ADD(CQueue que, int[] keys)
        {
            que.__ADD(keys);
        }

        public static void ADD(CQueue que, string name)
        {
            que.__ADD(name);
        }

        public static void ADD(CQueue que, QueCompareFunc compareFunction)
        {
            que.__ADD(compareFunction);
        }

        public static void GET(CQueue que, int pos)
        {
            que.__GET(pos);
        }

        public static void GET(CQueue que, int[] keys)
        {
            que.__GET(keys);
        }

        public static void GET(CQueue que, string name)
        {
            que.__GET(name);
        }

        public static void GET(CQueue que, QueCompareFunc cf)
        {
            que.__GET(cf);
        }

        public static void PUT(CQueue que)
        {
            que.__PUT();
        }

        public static void PUT(CQueue que, int[] keys)
        {
            que.__PUT(keys);
        }

        public static void PUT(CQueue que, string name)
        {
            que.__PUT(name);
        }

        public static void PUT(CQueue que, QueCompareFunc cf)
        {
            que.__PUT(cf);
        }

        public static void DELETE(CQueue que)
        {
            que.__DELETE();
        }

        public static void SORT(CQueue que, int[] keys)
        {
            que.__SORT(keys);
        }

        public static void SORT(CQueue que, string name)
        {
            que.__SORT(name);
        }

        public static void SORT(CQueue que, QueCompareFunc cf)
        {
            que.__SORT(cf);
        }

        public static void FREE(CQueue que)
        {
            que.__FREE();
        }

        [NonProc]
        public static int POINTER([ConstParam] CQueue que)
        {
            return que.__POINTER();
        }

        [NonProc]
        public static int POSITION([ConstParam] CQueue que)
        {
            return que.__POSITION();
        }

        [NonProc]
        public static long CHANGES([ConstParam] CQueue que)
        {
            return que.__CHANGES();
        }

        [NonProc]
        public static int RECORDS([ConstParam] CQueue que)
        {
            return que.__RECORDS();
        }
        #endregion

        #region THREAD
        /// <summary>
        /// Passes 0 as the stack size.
        /// </summary>
        public static int START(ThreadProc0 procName)
        {
            return START(procName, 0);
        }

        public static int START(ThreadProc0 procName, int nStack)
        {
            return Clarion.RTL.CThreadSupport.StartThread(procName);
        }

        public static int START(ThreadProc1 procName,
            [ClaDefaultValue(0)] int nStack,
            [ParamType(EParamType.StringRef)] ClaString passedValue)
        {
            return Clarion.RTL.CThreadSupport.StartThread(procName, passedValue);
        }

        public static int START(ThreadProc1Gr proc,
            [ClaDefaultValue(0)] int nStackSz,
            CGroup param1)
        {
            return Clarion.RTL.CThreadSupport.StartThread(proc, param1);
        }

        public static int START(ThreadProc2 proc,
            [ClaDefaultValue(0)] int nStackSz,
            [ParamType(EParamType.StringRef)] ClaString param1,
            [ParamType(EParamType.StringRef)] ClaString param2)
        {
            return Clarion.RTL.CThreadSupport.StartThread(proc, param1, param2);
        }

        public static int START(ThreadProc2GrStr proc,
            [ClaDefaultValue(0)] int nStackSz,
            CGroup param1,
            [ParamType(EParamType.StringRef)] ClaString param2)
        {
            return Clarion.RTL.CThreadSupport.StartThread(proc, param1, param2);
        }

        public static int START(ThreadProc2StrGr proc,
            [ClaDefaultValue(0)] int nStackSz,
            [ParamType(EParamType.StringRef)] ClaString param1, CGroup param2)
        {
            return Clarion.RTL.CThreadSupport.StartThread(proc, param1, param2);
        }
        public static int START(ThreadProc2GrGr proc,
            [ClaDefaultValue(0)] int nStackSz,
            CGroup param1, CGroup param2)
        {
            return Clarion.RTL.CThreadSupport.StartThread(proc, param1, param2);
        }

        public static int START(ThreadProc3 proc,
            [ClaDefaultValue(0)] int nStackSz,
            [ParamType(EParamType.StringRef)] ClaString param1,
            [ParamType(EParamType.StringRef)] ClaString param2,
            [ParamType(EParamType.StringRef)] ClaString param3)
        {
            return Clarion.RTL.CThreadSupport.StartThread(proc, param1, param2, param3);
        }

        public static int START(ThreadProc3GrStrStr proc,
            [ClaDefaultValue(0)] int nStackSz,
            CGroup param1,
            [ParamType(EParamType.StringRef)] ClaString param2,
            [ParamType(EParamType.StringRef)] ClaString param3)
        {
            return Clarion.RTL.CThreadSupport.StartThread(proc, param1, param2, param3);
        }

        public static int START(ThreadProc3StrGrStr proc,
            [ClaDefaultValue(0)] int nStackSz,
            [ParamType(EParamType.StringRef)] ClaString param1,
            CGroup param2,
            [ParamType(EParamType.StringRef)] ClaString param3)
        {
            return Clarion.RTL.CThreadSupport.StartThread(proc, param1, param2, param3);
        }

        public static int START(ThreadProc3GrGrStr proc,
            [ClaDefaultValue(0)] int nStackSz,
            CGroup param1, CGroup param2,
            [ParamType(EParamType.StringRef)] ClaString param3)
        {
            return Clarion.RTL.CThreadSupport.StartThread(proc, param1, param2, param3);
        }
        public static int START(ThreadProc3StrStrGr proc,
            [ClaDefaultValue(0)] int nStackSz,
            [ParamType(EParamType.StringRef)] ClaString param1,
            [ParamType(EParamType.StringRef)] ClaString param2,
            CGroup param3)
        {
            return Clarion.RTL.CThreadSupport.StartThread(proc, param1, param2, param3);
        }

        public static int START(ThreadProc3GrStrGr proc,
            [ClaDefaultValue(0)] int nStackSz,
            CGroup param1, [ParamType(EParamType.StringRef)] ClaString param2,
            CGroup param3)
        {
            return Clarion.RTL.CThreadSupport.StartThread(proc, param1, param2, param3);
        }

        public static int START(ThreadProc3StrGrGr proc,
            [ClaDefaultValue(0)] int nStackSz,
            [ParamType(EParamType.StringRef)] ClaString param1,
            CGroup param2, CGroup param3)
        {
            return Clarion.RTL.CThreadSupport.StartThread(proc, param1, param2, param3);
        }

        public static int START(ThreadProc3GrGrGr proc,
            [ClaDefaultValue(0)] int nStackSz,
            CGroup param1, CGroup param2, CGroup param3)
        {
            return Clarion.RTL.CThreadSupport.StartThread(proc, param1, param2, param3);
        }

        public static int START(ThreadProcParams proc,
            [ClaDefaultValue(0)] int nStackSz,
            params object[] parms)
        {
            return Clarion.RTL.CThreadSupport.StartThread(proc, parms);
        }

        [NonProc]
        public static int THREAD()
        {
            // CThreadSupport looks up the thread number from the current managed thread.
            return Clarion.RTL.CThreadSupport.GetThreadID(System.Threading.Thread.CurrentThread);
        }

        public static bool SUSPEND(int nThID)
        {
            return SUSPEND(nThID, 0);
        }

        public static bool SUSPEND(int nThID, int mode)
        {
            return Clarion.RTL.CThreadSupport.Suspend(nThID);
        }

        public static void RESUME(int nThID)
        {
            Clarion.RTL.CThreadSupport.Resume(nThID);
        }

        #endregion

        #region WHO
        /// <summary>
        /// Queues are replaced by their record buffer, so WHO, WHAT, HOWMANY, ISGROUP and GETGROUP
        /// number the record's fields; other objects pass through unchanged.
        /// </summary>
        static private object ConvQ(object obj)
        {
            if (obj is CQueue)
                return ((CQueue)obj).__GetRecord();
            return obj;
        }

        [NonProc]
        public static string WHO([ConstParam] object objLabel, int fldIdx)
        {
            return Clarion.RTL.CWhatSupport.Who(ConvQ(objLabel), fldIdx);
        }

        [NonProc]
        public static ClaAny WHAT(object obj, int fldIdx)
        {
            // The field reference is wrapped in a new ClaAny. The BIND walks treat a ClaAny whose
            // Reference is null as the end of the fields.
            return new ClaAny(Clarion.RTL.CWhatSupport.What(ConvQ(obj), fldIdx));
        }

        [NonProc]
        public static ClaAny WHAT(object obj, int fldIdx, long idx)
        {
            // The extra idx selects an element of an array field.
            return new ClaAny(Clarion.RTL.CWhatSupport.What(ConvQ(obj), fldIdx, idx));
        }

        [NonProc]
        public static System.Type WHATTYPE([ConstParam] ClaAny any)
        {
            // A reference reports the referenced type; a plain value reports its runtime type, so
            // a null value throws.
            if (any.IsRef())
            {
                return any.Reference.RefType;
            }
            else
                return any.Value.GetType();
        }

        [NonProc]
        public static System.Type WHATTYPE([ConstParam] object obj, int fldIdx)
        {
            // Returns null when no field exists at that position.
            IClaReference refType = Clarion.RTL.CWhatSupport.What(ConvQ(obj), fldIdx);
            if (refType == null)
                return null;
            return refType.RefType;
        }

        [NonProc]
        public static System.Type WHATTYPE([ConstParam] object obj, int fldIdx, long idx)
        {
            IClaReference refType = Clarion.RTL.CWhatSupport.What(ConvQ(obj), fldIdx, idx);
            if (refType == null)
                return null;
            return refType.RefType;
        }

        [NonProc]
        public static CGroup GETGROUP(object targetObj, int fldIdx)
        {
            // Returns null unless the field's value is a CGroup.
            object obj = Clarion.RTL.CWhatSupport.GetObjectValue(ConvQ(targetObj), fldIdx);
            if (!(obj is CGroup))
                return null;
            return (CGroup)obj;
        }

        [NonProc]
        public static CGroup GETGROUP(object targetObj, int fldIdx, long idx)
        {
            object obj = Clarion.RTL.CWhatSupport.GetObjectValue(ConvQ(targetObj), fldIdx, idx);
            if (!(obj is CGroup))
                return null;
            return (CGroup)obj;
        }

        public static void FIREPROPERTYCHANGED(CGroup grp, string name)
        {
            grp.OnPropertyChanged(name);
        }

        public static void FIREPROPERTYCHANGED(CGroup grp)
        {
            grp.OnPropertyChanged();
        }

        #endregion

        #region HOWMANY
        [NonProc]
        public static long HOWMANY([ConstParam] object obj, int fldIdx)
        {
            return Clarion.RTL.CWhatSupport.HowMany(ConvQ(obj), fldIdx);
        }
        #endregion

        #region ISGROUP
        [NonProc]
        public static bool ISGROUP([ConstParam] object obj, int fldIdx)
        {
            object propertyParent;
            string name;
            // True when the field's declared type derives from CGroup or is an array of such a
            // type. IsSubclassOf is false for CGroup itself, so a field declared exactly as CGroup
            // is not reported as a group.
            FieldInfo fi = Clarion.RTL.CWhatSupport.GetField(ConvQ(obj), fldIdx, out propertyParent, out name);
            if (fi.FieldType.IsSubclassOf(typeof(CGroup)))
                return true;
            if (fi.FieldType.IsArray && fi.FieldType.GetElementType().IsSubclassOf(typeof(CGroup)))
                return true;
            return false;
        }
        #endregion

        #region ISSTRING
        [NonProc]
        public static bool ISSTRING([ConstParam] object obj)
        {
            if (obj == null)
                return false;
            // A CGroup counts as a string, as do ClaString and string.
            if (obj is ClaString || obj is string || obj is CGroup)
                return true;
            return false;
        }
        [NonProc]
        public static bool ISSTRING([ConstParam] ref string obj)
        {
            // The ref overloads return true on every call, because overload resolution has already
            // fixed the argument's type.
            return true;
        }
        [NonProc]
        public static bool ISSTRING([ConstParam] ref ClaString obj)
        {
            return true;
        }

        /// <summary>
        /// Disposal is delegated to CThreadSupport.SmartDispose.
        /// </summary>
        public static void DISPOSE(object obj)
        {
            Clarion.RTL.CThreadSupport.SmartDispose(obj);
        }
        #endregion

        #region CLEAR
        /// <summary>
        /// Each one-argument CLEAR forwards with n = 0, which gives zero, false or a blank.
        /// </summary>
        public static void CLEAR(ref decimal decValue)
        {
            CLEAR(ref decValue, 0);
        }
        public static void CLEAR(ref double dValue)
        {
            CLEAR(ref dValue, 0);
        }
        public static void CLEAR(ref float fValue)
        {
            CLEAR(ref fValue, 0);
        }
        public static void CLEAR(ref long iValue)
        {
            CLEAR(ref iValue, 0);
        }
        public static void CLEAR(ref ulong iValue)
        {
            CLEAR(ref iValue, 0);
        }
        public static void CLEAR(ref int iValue)
        {
            CLEAR(ref iValue, 0);
        }
        public static void CLEAR(ref uint iValue)
        {
            CLEAR(ref iValue, 0);
        }
        public static void CLEAR(ref short iValue)
        {
            CLEAR(ref iValue, 0);
        }
        public static void CLEAR(ref ushort iValue)
        {
            CLEAR(ref iValue, 0);
        }
        public static void CLEAR(ref sbyte iValue)
        {
            CLEAR(ref iValue, 0);
        }
        public static void CLEAR(ref byte iValue)
        {
            CLEAR(ref iValue, 0);
        }
        public static void CLEAR(ref char chValue)
        {
            CLEAR(ref chValue, 0);
        }

        public static void CLEAR(ref bool bValue)
        {
            CLEAR(ref bValue, 0);
        }

        public static void CLEAR(ref ClaDecimal decValue)
        {
            CLEAR(ref decValue, 0);
        }

        public static void CLEAR(object oValue)
        {
            // Forwards to CLEAR(object, int), which hands the object to CClearSupport.
            CLEAR(oValue, 0);
        }

        public static void CLEAR(ClaString oValue)
        {
            CLEAR(oValue, 0);
        }
        public static void CLEAR(ClaString oValue, int n)
        {
            // The cast to object makes overload resolution pick CLEAR(object, int) instead of this
            // method calling itself.
            CLEAR((object)oValue, n);
        }
        /// <summary>
        /// The n convention for every typed CLEAR: 1 sets the type's largest value, -1 its
        /// smallest, and any other n its empty value. For unsigned types, the smallest value is 0.
        /// </summary>
        public static void CLEAR(ref decimal decValue, int n)
        {
            switch (n)
            {
                case 1:
                    // All 96 mantissa bits set with scale 0 is decimal.MaxValue; setting the
                    // negative flag gives decimal.MinValue.
                    decValue = new decimal(-1, -1, -1, false, 0);
                    break;
                case -1:
                    decValue = new decimal(-1, -1, -1, true, 0);
                    break;
                default:
                    decValue = new decimal();
                    break;
            }

        }
        /// <summary>
        /// double.MinValue is the most negative finite double, not the smallest positive one.
        /// </summary>
        public static void CLEAR(ref double dValue, int n)
        {
            switch (n)
            {
                case 1:
                    dValue = double.MaxValue;
                    break;
                case -1:
                    dValue = double.MinValue;
                    break;
                default:
                    dValue = 0;
                    break;
            }
        }
        public static void CLEAR(ref float fValue, int n)
        {
            switch (n)
            {
                case 1:
                    fValue = float.MaxValue;
                    break;
                case -1:
                    fValue = float.MinValue;
                    break;
                default:
                    fValue = 0;
                    break;
            }
        }
        public static void CLEAR(ref long iValue, int n)
        {
            switch (n)
            {
                case 1:
                    iValue = long.MaxValue;
                    break;
                case -1:
                    iValue = long.MinValue;
                    break;
                default:
                    iValue = 0;
                    break;
            }
        }
        /// <summary>
        /// For unsigned types, both -1 and the default give 0.
        /// </summary>
        public static void CLEAR(ref ulong iValue, int n)
        {
            switch (n)
            {
                case 1:
                    iValue = ulong.MaxValue;
                    break;
                case -1:
                    iValue = 0;
                    break;
                default:
                    iValue = 0;
                    break;
            }
        }
        public static void CLEAR(ref int iValue, int n)
        {
            switch (n)
            {
                case 1:
                    iValue = int.MaxValue;
                    break;
                case -1:
                    iValue = int.MinValue;
                    break;
                default:
                    iValue = 0;
                    break;
            }
        }
        public static void CLEAR(ref uint iValue, int n)
        {
            switch (n)
            {
                case 1:
                    iValue = uint.MaxValue;
                    break;
                case -1:
                    iValue = 0;
                    break;
                default:
                    iValue = 0;
                    break;
            }
        }
        public static void CLEAR(ref short iValue, int n)
        {
            switch (n)
            {
                case 1:
                    iValue = short.MaxValue;
                    break;
                case -1:
                    iValue = short.MinValue;
                    break;
                default:
                    iValue = 0;
                    break;
            }
        }
        public static void CLEAR(ref ushort iValue, int n)
        {
            switch (n)
            {
                case 1:
                    iValue = ushort.MaxValue;
                    break;
                case -1:
                    iValue = 0;
                    break;
                default:
                    iValue = 0;
                    break;
            }
        }
        public static void CLEAR(ref sbyte iValue, int n)
        {
            switch (n)
            {
                case 1:
                    iValue = sbyte.MaxValue;
                    break;
                case -1:
                    iValue = sbyte.MinValue;
                    break;
                default:
                    iValue = 0;
                    break;

            }
        }
        public static void CLEAR(ref byte iValue, int n)
        {
            switch (n)
            {
                case 1:
                    iValue = byte.MaxValue;
                    break;
                case -1:
                    iValue = 0;
                    break;
                default:
                    iValue = 0;
                    break;
            }
        }
        public static void CLEAR(ref char chValue, int n)
        {
            switch (n)
            {
                case 1:
                    // For characters, 1 gives code 255, -1 gives code 0, and the default gives a
                    // space rather than code 0.
                    chValue = (char)255;
                    break;
                case -1:
                    chValue = (char)0;
                    break;
                default:
                    chValue = ' ';
                    break;
            }
        }
        /// <summary>
        /// For bool, only 1 gives true.
        /// </summary>
        public static void CLEAR(ref bool bValue, int n)
        {
            switch (n)
            {
                case 1:
                    bValue = true;
                    break;
                case -1:
                    bValue = false;
                    break;
                default:
                    bValue = false;
                    break;
            }
        }
        public static void CLEAR(ref ClaDecimal decValue, int n)
        {
            // Starts at zero; an n of 1 or -1 replaces it with the corresponding SqlDecimal
            // extreme.
            SqlDecimal sqlDec = new SqlDecimal(0.0);
            switch (n)
            {
                case 1:
                    sqlDec = SqlDecimal.MaxValue;
                    break;
                case -1:
                    sqlDec = SqlDecimal.MinValue;
                    break;
            }
            // Assign is called on the existing ClaDecimal instead of storing a new one in the ref
            // parameter.
            decValue.Assign(new ClaDecimal(-1, -1, sqlDec));
        }
        public static void CLEAR(ref ClaDate dtValue)
        {
            CLEAR(ref dtValue, 0);
        }
        public static void CLEAR(ref ClaDate dtValue, int n)
        {
            switch (n)
            {
                case 1:
                    dtValue = ClaDate.MaxValue;
                    break;
                case -1:
                    dtValue = ClaDate.MinValue;
                    break;
                default:
                    dtValue = new ClaDate(0);
                    break;
            }
        }
        public static void CLEAR(ref ClaTime tmValue)
        {
            CLEAR(ref tmValue, 0);
        }
        public static void CLEAR(ref ClaTime tmValue, int n)
        {
            switch (n)
            {
                case 1:
                    tmValue = ClaTime.MaxValue;
                    break;
                case -1:
                    tmValue = ClaTime.MinValue;
                    break;
                default:
                    tmValue = new ClaTime(0);
                    break;
            }
        }

        public static void CLEAR(object obj, int n)
        {
            Clarion.RTL.CClearSupport.Clear(obj, n);
        }
        #endregion

        #region CHOOSE
        /// <summary>
        /// The kinds CHOOSE folds over its alternatives: nothing seen yet, all long, long mixed
        /// with ClaDecimal, numbers mixed with strings, all strings, and anything else.
        /// </summary>
        enum EChaType { C_NA, C_LONG, C_DECLONG, C_DECLONGSTRING, C_STRING, C_UNIV };
        /// <summary>
        /// Folds one more value into the running kind. A long keeps the integer kind or the current
        /// mix, a ClaDecimal makes the kind decimal, a string turns a numeric kind into the
        /// number-and-string mix, and any other type makes it universal. A boxed int is not a long,
        /// so int alternatives give C_UNIV.
        /// </summary>
        private static EChaType CalcType(EChaType inTp, object val)
        {
            if (val is long)
            {
                switch (inTp)
                {
                    case EChaType.C_NA: return EChaType.C_LONG;
                    case EChaType.C_LONG: return EChaType.C_LONG;
                    case EChaType.C_DECLONG: return EChaType.C_DECLONG;
                    case EChaType.C_DECLONGSTRING: return EChaType.C_DECLONGSTRING;
                    case EChaType.C_STRING: return EChaType.C_DECLONGSTRING;
                    case EChaType.C_UNIV: return EChaType.C_UNIV;
                }
            }
            if (val is ClaDecimal)
            {
                switch (inTp)
                {
                    case EChaType.C_NA: return EChaType.C_DECLONG;
                    case EChaType.C_LONG: return EChaType.C_DECLONG;
                    case EChaType.C_DECLONG: return EChaType.C_DECLONG;
                    case EChaType.C_DECLONGSTRING: return EChaType.C_DECLONGSTRING;
                    case EChaType.C_STRING: return EChaType.C_DECLONGSTRING;
                    case EChaType.C_UNIV: return EChaType.C_UNIV;
                }
            }
            if (val is string || val is ClaString)
            {
                switch (inTp)
                {
                    case EChaType.C_NA: return EChaType.C_STRING;
                    case EChaType.C_LONG: return EChaType.C_DECLONGSTRING;
                    case EChaType.C_DECLONG: return EChaType.C_DECLONGSTRING;
                    case EChaType.C_DECLONGSTRING: return EChaType.C_DECLONGSTRING;
                    case EChaType.C_STRING: return EChaType.C_STRING;
                    case EChaType.C_UNIV: return EChaType.C_UNIV;
                }
            }
            return EChaType.C_UNIV;
        }

        /// <summary>
        /// Decides one conversion from the kinds of all alternatives (vl1 and vals), then applies
        /// it to the chosen val. Decimal kinds convert it to ClaDecimal, the universal kind
        /// converts it to a REAL, and the all-long or all-string kinds return it unchanged.
        /// Example: alternatives 1L and "x" give C_DECLONGSTRING, so choosing "x" converts it to
        /// ClaDecimal.
        /// </summary>
        private static object _CHATYPE(object val, object vl1, params object[] vals)
        {
            EChaType retval = EChaType.C_NA;
            retval = CalcType(retval, vl1);
            foreach (object obj in vals)
                retval = CalcType(retval, obj);

            if (retval == EChaType.C_DECLONG || retval == EChaType.C_DECLONGSTRING)
            {
                return RTLSupport.CastObjectToClaDecimal(val, ClaDecimal.EDecimalKind.General);
            }
            else
                if (retval == EChaType.C_UNIV)
                    return RTLSupport.CastObjectToReal(val);
            return val;
        }

        /// <summary>
        /// Picks alternative nPar, counting val1 as 1; a value outside the range from 1 to the
        /// number of alternatives picks the last one. Example: CHOOSE(3, a, b, c) is c, and so are
        /// CHOOSE(0, a, b, c) and CHOOSE(9, a, b, c).
        /// </summary>
        [NonProc]
        [ReportWriterFun("Returns the chosen value from a list of possible values.")]
        public static object CHOOSE(int nPar, object val1, params object[] vals)
        {
            if (nPar == 1)
                return _CHATYPE(val1, val1, vals);

            // With only val1 there is nothing else to choose.
            int len = vals.Length;
            if (len == 0)
                return _CHATYPE(val1, val1, vals);

            object retval = vals[len - 1];
            // vals holds alternatives 2 onward, so alternative nPar is at vals[nPar - 2].
            if (nPar > 0 && nPar - 1 <= len)
                retval = vals[nPar - 2];

            return _CHATYPE(retval, val1, vals);
        }

        /// <summary>
        /// True picks val1 and false picks val2; both take part in the kind calculation.
        /// </summary>
        [NonProc]
        [ReportWriterFun("Returns the chosen value from a list of possible values.")]
        public static object CHOOSE(bool bFirst, object val1, object val2)
        {
            if (bFirst)
                return _CHATYPE(val1, val1, val2);
            else
                return _CHATYPE(val2, val1, val2);

        }

        [NonProc]
        [ReportWriterFun("Returns the chosen value from a list of possible values.")]
        public static int CHOOSE(bool bFirst)
        {
            if (bFirst) return 1;
            else return 0;
        }
        #endregion
        #endregion

        #region Sname
        #region Message
        [DllImport("User32.dll", EntryPoint = "MessageBeep")]
        private static extern bool MessageBeep(UInt32 beepType);
        /// <summary>
        /// The sound value goes to MessageBeep unchanged, and its bool result is ignored.
        /// </summary>
        public static void BEEP([ClaDefaultValue(uint.MaxValue)] uint sound)
        {
            MessageBeep(sound);
        }



        /// <summary>
        /// Button number for MESSAGE function
        /// </summary>
        internal class ClaButton : Button
        {
            /// <summary>
            /// Number is fixed by the constructor and exposed read-only; MakeFocus is a plain
            /// settable flag.
            /// </summary>
            private int m_iNumber;
            private bool m_bMakeFocus;

            /// <summary>
            /// Button button number
            /// </summary>
            public int Number => m_iNumber;

            public bool MakeFocus
            {
                get
                {
                    return this.m_bMakeFocus;
                }
                set
                {
                    this.m_bMakeFocus = value;
                }
            }

            public ClaButton(int iNumber)
            {
                this.m_iNumber = iNumber;
            }
        }

        #region Windows message box functions

        /// <summary>
        /// Null or empty gives no icon, the five constants above map to their MessageBoxIcon, and
        /// anything else throws ArgumentException.
        /// </summary>
        private static MessageBoxIcon GetIcon(string icon)
        {
            if (string.IsNullOrEmpty(icon)) return MessageBoxIcon.None;

            switch (icon)
            {
                case iconNone: return MessageBoxIcon.None;
                case iconHand: return MessageBoxIcon.Hand;
                case iconQuestion: return MessageBoxIcon.Question;
                case iconExclamation: return MessageBoxIcon.Exclamation;
                case iconAsterisk: return MessageBoxIcon.Asterisk;
            }
            throw new ArgumentException("icon must be one of the ICON: equates supported by MESSAGE", "icon");
        }

        private static MessageBoxButtons GetButton(int button, out bool showHelpButton)
        {
            // The help flag is split off because MessageBox shows help as a separate option; only
            // the remaining bits choose the button set.
            showHelpButton = ((button & helpButton) != 0);
            button &= ~helpButton;
            // The remaining sum must be exactly one of these combinations, with 0 meaning OK. For
            // example, 0x86 (yes + no + help) gives YesNo with help, while yes + cancel throws.
            switch (button)
            {
                case okButton:
                case 0:
                    return MessageBoxButtons.OK;
                case yesButton + noButton:
                    return MessageBoxButtons.YesNo;
                case abortButton + retryButton + ignoreButton:
                    return MessageBoxButtons.AbortRetryIgnore;
                case okButton + cancelButton:
                    return MessageBoxButtons.OKCancel;
                case retryButton + cancelButton:
                    return MessageBoxButtons.RetryCancel;
                case yesButton + noButton + cancelButton:
                    return MessageBoxButtons.YesNoCancel;
            }
            throw new ArgumentException("button must be a combination of the BUTTON: equates supported by MESSAGE", "buttons");
        }

        /// <summary>
        /// Translates a default BUTTON flag into MessageBox's first, second or third button,
        /// according to its place among the buttons shown.
        /// </summary>
        private static MessageBoxDefaultButton GetDefaultButton(int defaultButton, int buttons)
        {
            switch (defaultButton)
            {
                case 1:
                case 2:
                case 4:
                case 8:
                case 16:
                case 32:
                case 64:
                    // The buttons show in the order of their BUTTON: values: the default's place
                    // is the number of buttons shown before it.
                    int place = 0;
                    // Example: with buttons yes + no + cancel (0x46) and default cancel (64), the
                    // bits 2 and 4 lie below the default, so the place is 2 and the result is
                    // Button3. The help bit (0x80) is above every default and never counts.
                    for (int b = 1; b < defaultButton; b <<= 1)
                        if ((buttons & b) != 0) place++;
                    // A place of 3 or more also maps to Button3.
                    return place == 0 ? MessageBoxDefaultButton.Button1 : place == 1 ? MessageBoxDefaultButton.Button2 : MessageBoxDefaultButton.Button3;
            }
            // Any default other than a single flag from 1 to 64 throws, including 0 and
            // combinations.
            throw new ArgumentException("defaultButton must be a one of the BUTTON: equates", "button");
        }

        /// <summary>
        /// Results with no BUTTON flag, such as None, give 0.
        /// </summary>
        private static int MapReturn(DialogResult result)
        {
            switch (result)
            {
                case DialogResult.Abort: return abortButton;
                case DialogResult.Cancel: return cancelButton;
                case DialogResult.Ignore: return ignoreButton;
                case DialogResult.No: return noButton;
                case DialogResult.OK: return okButton;
                case DialogResult.Retry: return retryButton;
                case DialogResult.Yes: return yesButton;
            }
            return 0;
        }

        /// <summary>Displays a message box similar to Clarion.</summary>
        /// <param name="text">Text to be printed inside the MessageBox.
        /// Embedded Clarion codes are emulated.
        /// | results in new line
        /// <9> results in a TAB
        /// </param>
        /// <param name="caption">Caption for MessageBox window title bar.
        /// Default to program name, that instantiates the function.
        /// </param>
        /// <param name="icon">icon in ICON: constants as displayed in the Message dialog</param> 
        /// <param name="buttons">BUTTON: constants used besides the default Ok button.
        /// </param>
        /// <param name="defaultButton">BUTTON: constants to mark default button, 1 if ignored</param>
        public static int MESSAGE(string text,
            [ClaDefaultValue("")] string caption,
            [ClaDefaultValue("")] string icon,
            [ClaDefaultValue("")] string buttons,
            [ClaDefaultValue(1)] int defaultButton)
        {
            // The buttons argument arrives as text and must parse as an integer. Empty means OK
            // only, and non-numeric text throws ArgumentException.
            int iButtons = 0;
            if (string.IsNullOrEmpty(buttons))
                iButtons = 0;
            else if (!int.TryParse(buttons, out iButtons))
                throw new ArgumentException("buttons must be a combination of the BUTTON: equates", "buttons");

            if (text == null) text = "";
            // Text markup: trailing spaces are dropped, <9> becomes a tab and '|' a line break, so
            // "a|b" shows on two lines.
            text = text.TrimEnd(' ');
            text = text.Replace("<9>", "\t");
            text = text.Replace("|", Environment.NewLine);

            bool showHelpButton;

            MessageBoxButtons button = GetButton(iButtons, out showHelpButton);
            // When help is requested, the overload taking a help flag is used; it has no
            // owner-window parameter.
            if (showHelpButton)
            {
                return MapReturn(MessageBox.Show(text, caption, button, GetIcon(icon), GetDefaultButton(defaultButton, iButtons), 0, showHelpButton));
            }
            else
            {
                IWin32Window wnd = null;
                // Owner choice: the first open form that is TopMost, otherwise the top owner of
                // the first open form, otherwise no owner.
                foreach (Form frm in Application.OpenForms)
                    if (frm.TopMost)
                    {
                        wnd = frm;
                        break;
                    }
                if (wnd == null && Application.OpenForms.Count > 0)
                {
                    Form frm = Application.OpenForms[0];
                    // Follows the Owner chain up to a form with no owner; the self-owner test
                    // stops at a form that names itself as owner.
                    while (frm.Owner != null && frm.Owner != frm)
                        frm = frm.Owner;
                    wnd = frm;
                }
                if (wnd == null)
                    return MapReturn(MessageBox.Show(text, caption, button, GetIcon(icon), GetDefaultButton(defaultButton, iButtons), 0, showHelpButton));
                else
                    return MapReturn(MessageBox.Show(wnd, text, caption, button, GetIcon(icon), GetDefaultButton(defaultButton, iButtons)));
            }
        }

        /// <summary>
        /// The style argument is accepted and dropped.
        /// </summary>
        [Obsolete("style is not supported in .NET")]
        public static int MESSAGE(string text,
            [ClaDefaultValue("")] string caption, [ClaDefaultValue("")] string icon, [ClaDefaultValue("")] string buttons,
            [ClaDefaultValue(1)] int defaultButton, int style)
        {
            return MESSAGE(text, caption, icon, buttons, defaultButton);
        }
        #endregion

        #region Windows Dialog Boxes
        #region COLORDIALOG
        /// <summary>
        /// The dialog opens without a preset color. iRGB is written only when OK is pressed, as a
        /// Win32 COLORREF from ColorTranslator.ToWin32; cancel returns 0 and leaves it unchanged.
        /// The other COLORDIALOG overloads follow the same steps.
        /// </summary>
        public static int COLORDIALOG(string strTitle, ref long iRGB, byte iSuppress)
        {
            using (ColorDialog dlg = new ColorDialog())
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    iRGB = ColorTranslator.ToWin32(dlg.Color);
                    return 1;
                }
            return 0;
        }

        public static int COLORDIALOG(string strTitle, ref long iRGB)
        {
            using (ColorDialog dlg = new ColorDialog())
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    iRGB = ColorTranslator.ToWin32(dlg.Color);
                    return 1;
                }
            return 0;
        }

        public static int COLORDIALOG(ref long iRGB)
        {
            using (ColorDialog dlg = new ColorDialog())
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    iRGB = ColorTranslator.ToWin32(dlg.Color);
                    return 1;
                }
            return 0;
        }

        public static int COLORDIALOG(ref long iRGB, byte iSuppress)
        {
            using (ColorDialog dlg = new ColorDialog())
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    iRGB = ColorTranslator.ToWin32(dlg.Color);
                    return 1;
                }
            return 0;
        }
        #endregion

        #region FILEDIALOG
        /// <summary>
        /// Shows a folder, save or open dialog chosen by flag bits and writes the result into
        /// filenames. Bit 0x20 picks a folder browser and bit 1 a save dialog; otherwise an open
        /// dialog is shown. Bit 2 keeps the current directory unchanged, bit 4 drops the existence
        /// checks on open, and bit 8 allows multiple selection. Returns 1 with the choice, or 0
        /// after setting filenames to empty.
        /// </summary>
        public static int FILEDIALOG([ClaDefaultValue("")] string title, ref ClaString filenames,
            [ClaDefaultValue("All Files (*.*)|*.*")] string extensions, [ClaDefaultValue(0)] int flag)
        {
            // A null reference is replaced, so the AssignString calls below always have a target.
            if (filenames == null)
                filenames = new ClaString();

            if ((flag & 0x20) == 0x20)
            {
                // The folder browser starts at the current directory, offers no new-folder button,
                // and does not change the current directory.
                using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                {
                    dlg.ShowNewFolderButton = false;
                    dlg.SelectedPath = Environment.CurrentDirectory;
                    dlg.Description = "Dirs:";

                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        filenames.AssignString(dlg.SelectedPath);
                        return 1;
                    }
                }
            }
			else
			{
				if ((flag & 1) == 1)
                {
                    using (SaveFileDialog dlg = new SaveFileDialog())
                    {
                        dlg.Title = title.ToString();
                        dlg.InitialDirectory = Environment.CurrentDirectory;

                        // The save dialog starts with the caller's current filenames text and
                        // checks neither file nor path existence.
                        dlg.FileName = (string)filenames;
                        dlg.CheckFileExists = false;
                        dlg.CheckPathExists = false;

                        // WinForms throws ArgumentException for a filter string it rejects, and
                        // the code then falls back to an all-files filter.
                        try
                        {
                            dlg.Filter = extensions;
                        }
                        catch (ArgumentException)
                        {
                            dlg.Filter = "All files (*.*)|*.*";
                        }

                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            // Unless bit 2 is set, the current directory moves to the chosen
                            // file's folder through SETPATH, which records its own error on
                            // failure.
                            if ((flag & 2) != 2)
                            {
                                string dir = dlg.FileName;
                                // Cuts the name at its last separator and drops the separator, so
                                // \dir\a.txt gives \dir.
                                int ind = dir.Length - 1;
                                while (ind >= 0 && dir[ind] != '\\' && dir[ind] != Path.DirectorySeparatorChar) ind--;
                                dir = dir.Substring(0, ind);
                                RTLProcs.SETPATH(dir);
                            }

                            filenames.AssignString(dlg.FileName);
                            return 1;
                        }
                    }
                }
                else
                {
                    using (OpenFileDialog dlg = new OpenFileDialog())
                    {
                        dlg.Title = title;
                        dlg.InitialDirectory = Environment.CurrentDirectory;
                        try
                        {
                            dlg.Filter = extensions;
                        }
                        catch (ArgumentException)
                        {
                            dlg.Filter = "All files (*.*)|*.*";
                        }
                        // Bit 4 turns off the open dialog's file and path existence checks;
                        // otherwise both are on.
                        if ((flag & 4) == 4)
                        {
                            dlg.CheckFileExists = false;
                            dlg.CheckPathExists = false;
                        }
                        else
                        {
                            dlg.CheckFileExists = true;
                            dlg.CheckPathExists = true;
                        }
                        if ((flag & 8) == 8)
                            dlg.Multiselect = true;

                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            string strFNs = "";
                            // Multiple selections are returned as the first full path followed by
                            // the bare names of the others, separated by single spaces, for
                            // example \dir\a.txt b.txt.
                            if ((flag & 8) == 8)
                            {
                                string[] names = dlg.FileNames;
                                strFNs += names[0];
                                for (int i = 1; i < names.Length; i++)
                                {
                                    int ind = names[i].Length - 1;
                                    while (ind >= 0 && names[i][ind] != '\\' && names[i][ind] != Path.DirectorySeparatorChar) ind--;
                                    strFNs += " " + names[i].Substring(ind + 1, names[i].Length - ind - 1);
                                }
                            }
                            else
                                strFNs = dlg.FileName;

                            // The directory change uses FileName, the first selected file, even
                            // with multiple selection.
                            if ((flag & 2) != 2)
                            {
                                string dir = dlg.FileName;
                                int ind = dir.Length - 1;
                                while (ind >= 0 && dir[ind] != '\\' && dir[ind] != Path.DirectorySeparatorChar) ind--;
                                dir = dir.Substring(0, ind);
                                RTLProcs.SETPATH(dir);
                            }

                            filenames.AssignString(strFNs);
                            return 1;
                        }
                    }
                }
			}
            // Cancel in any of the dialogs empties filenames and returns 0.
            filenames.AssignString("");
            return 0;
        }
        #endregion

        #region FONTDIALOG
        /// <summary>
        /// Shows a font dialog with color selection. On OK it writes back the typeface, point size,
        /// Win32 color and a style number; cancel returns 0 and leaves every ref argument
        /// unchanged.
        /// </summary>
        public static int FONTDIALOG([ClaDefaultValue("")] string strTitle, ref ClaString strTypeface,
            [ClaDefaultValue(0)] ref float fSize, [ClaDefaultValue(0)] ref int iColor,
            [ClaDefaultValue(0)] ref int iStyle)
        {
            using (FontDialog dlg = new FontDialog())
            {
                dlg.ShowColor = true;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    if (strTypeface == null)
                        strTypeface = new ClaString();
                    strTypeface.AssignString(dlg.Font.Name);
                    fSize = dlg.Font.Size;

                    iColor = ColorTranslator.ToWin32(dlg.Color);

                    // The style is rebuilt from zero: exactly one of the four constants for
                    // bold-italic, regular, italic or bold, plus the strikeout and underline
                    // constants when those are set.
                    iStyle = 0;
                    if (dlg.Font.Strikeout)
                        iStyle += 16384;
                    if (dlg.Font.Underline)
                        iStyle += 8192;
                    if (dlg.Font.Bold && dlg.Font.Italic)
                        iStyle += 4796;
                    else
                        if (!dlg.Font.Bold && !dlg.Font.Italic)
                            iStyle += 400;
                        else
                            if (dlg.Font.Italic)
                                iStyle += 4496;
                            else
                                iStyle += 700;

                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same as FONTDIALOG, but also returns the font's GDI character set through iCharSet.
        /// </summary>
        public static int FONTDIALOGA([ClaDefaultValue("")] string strTitle, ref ClaString strTypeface,
            [ClaDefaultValue(0)] ref float fSize, [ClaDefaultValue(0)] ref int iColor,
            [ClaDefaultValue(0)] ref int iStyle, [ClaDefaultValue(0)] ref int iCharSet,
            [ClaDefaultValue(0)] int iAdded)
        {
            using (FontDialog dlg = new FontDialog())
            {
                dlg.ShowColor = true;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    if (strTypeface == null)
                        strTypeface = new ClaString();
                    strTypeface.AssignString(dlg.Font.Name);
                    fSize = dlg.Font.Size;

                    iCharSet = dlg.Font.GdiCharSet;

                    iColor = ColorTranslator.ToWin32(dlg.Color);

                    iStyle = 0;
                    if (dlg.Font.Strikeout)
                        iStyle += 16384;
                    if (dlg.Font.Underline)
                        iStyle += 8192;
                    if (dlg.Font.Bold && dlg.Font.Italic)
                        iStyle += 4796;
                    else
                        if (!dlg.Font.Bold && !dlg.Font.Italic)
                            iStyle += 400;
                        else
                            if (dlg.Font.Italic)
                                iStyle += 4496;
                            else
                                iStyle += 700;

                    return 1;
                }
            }
            return 0;
        }
        #endregion

        #region PRINTERDIALOG

        /// <summary>
        /// Flag 0 shows the print dialog, flag 1 returns 0 without showing anything, and any higher
        /// flag shows the page setup dialog. A dialog closed with OK returns 1; anything else
        /// returns 0.
        /// </summary>
        public static int PRINTERDIALOG([ClaDefaultValue("")] string strTitle, [ClaDefaultValue(0)] byte iFlag)
        {
            if (iFlag < 1)
            {
                using (PrintDialog dlg = new PrintDialog())
                {
                    // Each call starts from fresh PrinterSettings, so earlier choices are not
                    // preselected.
                    dlg.PrinterSettings = new PrinterSettings();
                    dlg.ShowHelp = true;
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        return 1;
                    }
                }
            }
            else
                if (iFlag == 1)
                {
                    return 0;
                }
                else
                    if (iFlag > 1)
                    {
                        using (PageSetupDialog dlg = new PageSetupDialog())
                        {
                            dlg.PageSettings = new PageSettings();
                            dlg.PrinterSettings = new PrinterSettings();
                            dlg.ShowNetwork = false;
                            if (dlg.ShowDialog() == DialogResult.OK)
                            {
                                Margins margins = dlg.PageSettings.Margins;
                                PaperSize size = dlg.PageSettings.PaperSize;
                                bool bLand = dlg.PageSettings.Landscape;

                                string printer = dlg.PrinterSettings.PrinterName;
                                System.Drawing.Printing.PrintRange print_range = dlg.PrinterSettings.PrintRange;

                                return 1;
                            }
                        }
                        return 0;
                    }
            return 0;
        }
        #endregion
        #endregion

        #region Environment procedures

        #region RUN
        /// <summary>
        /// Starts a program. The command is trimmed and split at its first space into program and
        /// arguments, so the program name must not contain spaces; the argument text keeps its
        /// leading space.
        /// </summary>
        public static void RUN(string strCommand, int waitFlag)
        {
            Process p = new Process();
            strCommand = strCommand.Trim();

            int k = 0;
            while (k < strCommand.Length && strCommand[k] != ' ')
                k++;

            string fileName = strCommand.Substring(0, k);
            string args = strCommand.Substring(k, strCommand.Length - k);

            // UseShellExecute defaults to true on .NET Framework and false on .NET Core and later,
            // which changes how the program name is resolved.
            p.StartInfo = new ProcessStartInfo(fileName);
            p.StartInfo.Arguments = args;

            try
            {
                p.Start();
                // A non-zero waitFlag blocks until the child exits and stores its exit code for
                // RUNCODE. Without waiting, RUNCODE keeps its previous value.
                if (waitFlag != 0)
                {
                    p.WaitForExit();
                    RunCodeData.RunCode = p.ExitCode;
                }
            }
            catch (Exception)
            {
                RunCodeData.RunCode = -4;
            }
        }

        public static void RUN(string strCommand)
        {
            RUN(strCommand, 0);
        }
        #endregion

        #region CHAIN
        public static void CHAIN(string strProgram)
        {
            RUN(strProgram, 0);
            Environment.Exit(0);
        }
        #endregion

        #region STOP
        public static void STOP(string strMessage)
        {
            if (MessageBox.Show(strMessage, "Stop", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Stop) == DialogResult.Abort)
            {
                Environment.Exit(0);
            }
        }

        public static void STOP()
        {
            if (MessageBox.Show("Exit?", "Stop", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Stop) == DialogResult.Abort)
            {
                Environment.Exit(0);
            }
        }
        #endregion

        #region HALT
        public static void HALT(byte iErrorLevel, string strMessage)
        {            
            MessageBox.Show(strMessage, "Halt", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            Environment.Exit(iErrorLevel);
        }

        public static void HALT(string strMessage)
        {            
            MessageBox.Show(strMessage, "Halt", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            Environment.Exit(0);
        }

        public static void HALT(byte iErrorLevel)
        {
            Environment.Exit(iErrorLevel);
        }

        public static void HALT()
        {
            Environment.Exit(0);
        }
        #endregion

        #region ShutDown
        public delegate void ShutDownProc();
        static ShutDownProc m_ShutProc = null;
        static bool m_bFirstShutdown = true;
        private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            if (m_ShutProc != null)
                m_ShutProc();
        }

        public static void SHUTDOWN(ShutDownProc procName)
        {
            if (m_bFirstShutdown)
            {
                AppDomain.CurrentDomain.ProcessExit += new EventHandler(CurrentDomain_ProcessExit);
                m_bFirstShutdown = false;
            }
            m_ShutProc = procName;
        }

        public static void SHUTDOWN()
        {
            SHUTDOWN(null);
        }
        #endregion
        #endregion
        #endregion
        #endregion

        #region Threading Procedures
        public static void ATTACHTHREADTOCLARION()
        {
            Clarion.RTL.CThreadSupport.OnStart(System.Threading.Thread.CurrentThread);
        }
        #endregion

        #region Imported Prototypes
        public class CSysProps {
            public object this[int nFeq, int propID, int index] {
                get {
                    if (RTLProcs.TARGET == null)
                        return "";
                    Clarion.Controls.IClaControl win = RTLProcs.TARGET.FindByID(nFeq);
                    if (win != null) {
                        if (index < 0)
                            return win[propID];
                        return win[propID, index];
                    }
                    return "";
                }
                set {
                    if (RTLProcs.TARGET == null)
                        return;
                    Clarion.Controls.IClaControl win = RTLProcs.TARGET.FindByID(nFeq);
                    if (win != null) {
                        if (index < 0)
                            win[propID] = value;
                        else
                            win[propID, index] = value;
                    }
                }
            }
        }

        public static CSysProps __CLA_SysProps = new CSysProps();

        #region C7syntables

        [C7()]
        public static int SIZE(object val) { return -1; }

        [C7()]
        public static void ALERT([ClaDefaultValue(-1)] int keycode1, [ClaDefaultValue(-1)] int keycodelast)
        {
        }

        [C7()]
        public static int EVENT()
        {
            return -1;
        }

        [C7()]
        public static void POST(int evnt, [ClaDefaultValue(-1)] int control, [ClaDefaultValue(-1)] int thread, [ClaDefaultValue(-1)] int position)
        {
        }

        [C7()]
        public static void REGISTER(int evnt, int handler, int obj, [ClaDefaultValue(null)] IClaControl window, [ClaDefaultValue(-1)] int control)
        {
        }

        [C7()]
        public static void UNREGISTER([ClaDefaultValue(-1)] int evnt, [ClaDefaultValue(-1)] int handler, [ClaDefaultValue(-1)] int obj, [ClaDefaultValue(null)] IClaControl window, [ClaDefaultValue(-1)] int control)
        {
        }

        [C7()]
        public static void YIELD()
        {
        }

        [C7()]
        public static void UNLOCKTHREAD()
        {
        }

        [C7()]
        public static void LOCKTHREAD()
        {
        }

        [C7()]
        public static int THREADLOCKED()
        {
            return 0;
        }

        [C7()]
        public static int ACCEPTED()
        {
            return 0;
        }

        [C7()]
        public static void CHANGE(int control, object value)
        {
        }

        [C7()]
        public static int CHOICE([ClaDefaultValue(-1)] int control)
        {
            return 0;
        }

        [C7()]
        public static int CHOICE(int dest, int src, [ClaDefaultValue(-1)] int parent, [ClaDefaultValue(-1)] int pos, [ClaDefaultValue(null)] APPLICATION win)
        {
            return 0;
        }

        [C7()]
        public static void CLOSE(APPLICATION window)
        {
        }

        [C7()]
        public static string CONTENTS(int control)
        {
            return null;
        }

        [C7()]
        public static void CREATE(int control, int type, [ClaDefaultValue(-1)] int parent, [ClaDefaultValue(-1)] int pos)
        {
        }

        [C7()]
        public static void DESTROY([ClaDefaultValue(-1)] int first, [ClaDefaultValue(-1)] int last)
        {
        }

        [C7()]
        public static void DISABLE([ClaDefaultValue(-1)] int first, [ClaDefaultValue(-1)] int last)
        {
        }

        [C7()]
        public static void DISPLAY([ClaDefaultValue(-1)] int first, [ClaDefaultValue(-1)] int last)
        {
        }

        [C7()]
        public static void ENABLE([ClaDefaultValue(-1)] int first, [ClaDefaultValue(-1)] int last)
        {
        }

        [C7()]
        public static void ERASE([ClaDefaultValue(-1)] int first, [ClaDefaultValue(-1)] int last)
        {
        }

        [C7()]
        public static int FIELD()
        {
            return 0;
        }

        [C7()]
        public static int FIRSTFIELD()
        {
            return 0;
        }

        [C7()]
        public static void GETFONT(int control, [ClaDefaultValue(null)] ClaString typeface, [ClaDefaultValue(null)] System_Int32Ref size, [ClaDefaultValue(null)] System_Int32Ref color, [ClaDefaultValue(null)] System_Int32Ref style, [ClaDefaultValue(null)] System_Int32Ref charset)
        {
        }

        public static void GETPOSITION(int control, [ClaDefaultValue(null)] System_Int32Ref x, [ClaDefaultValue(null)] System_Int32Ref y, [ClaDefaultValue(null)] System_Int32Ref width, [ClaDefaultValue(null)] System_Int32Ref height)
        {
        }

        [C7()]
        public static void HELP([ClaDefaultValue("")] string helpfile, [ClaDefaultValue(-1)] int windowid)
        {
        }

        [C7()]
        public static void HIDE([ClaDefaultValue(-1)] int first, [ClaDefaultValue(-1)] int last)
        {
        }

        [C7()]
        public static int INCOMPLETE()
        {
            return 0;
        }

        [C7()]
        public static int LASTFIELD()
        {
            return 0;
        }

        [C7()]
        public static int MOUSEX()
        {
            return 0;
        }

        [C7()]
        public static int MOUSEY()
        {
            return 0;
        }

        [C7()]
        public static void OPEN(APPLICATION wnd, [ClaDefaultValue(null)] APPLICATION owner)
        {
        }

        [C7()]
        public static int POPUP(string selections, [ClaDefaultValue(-1)] int x, [ClaDefaultValue(-1)] int y)
        {
            return 0;
        }

        [C7()]
        public static void SELECT([ClaDefaultValue(-1)] int ctrl, [ClaDefaultValue(-1)] int pos, [ClaDefaultValue(-1)] int endpos)
        {
        }

        [C7()]
        public static int SELECTED()
        {
            return 0;
        }

        [C7()]
        public static void SET3DLOOK(int mode)
        {
        }

        [C7()]
        public static void SETCURSOR([ClaDefaultValue(null)] string cursor)
        {
        }

        [C7()]
        public static void SETFONT(IClaControl ctrl, [ClaDefaultValue(null)] string typeface, [ClaDefaultValue(-1)] int size, [ClaDefaultValue(-1)] int color, [ClaDefaultValue(-1)] int style, [ClaDefaultValue(-1)] int charset)
        {
        }

        [C7()]
        public static void SETPOSITION(int ctrl, [ClaDefaultValue(-1)] int x, [ClaDefaultValue(-1)] int y, [ClaDefaultValue(-1)] int width, [ClaDefaultValue(-1)] int height)
        {
        }

        [C7()]
        public static void SETARGET(WINDOW wnd, [ClaDefaultValue(-1)] int ctrl)
        {
        }

        [C7()]
        public static void UNHIDE([ClaDefaultValue(-1)] int first, [ClaDefaultValue(-1)] int last)
        {
        }

        [C7()]
        public static void UPDATE([ClaDefaultValue(-1)] int first, [ClaDefaultValue(-1)] int last)
        {
        }

        [C7()]
        public static void ALIAS(int key, [ClaDefaultValue(-1)] int newkey)
        {
        }

        [C7()]
        public static void ASK()
        {
        }

        [C7()]
        public static void FORWARDKEY(int target)
        {
        }

        [C7()]
        public static uint KEYBOARD()
        {
            return 0;
        }

        [C7()]
        public static uint KEYCHAR()
        {
            return 0;
        }

        [C7()]
        public static uint KEYCODE()
        {
            return 0;
        }

        [C7()]
        public static uint KEYSTATE()
        {
            return 0;
        }

        [C7()]
        public static void PRESS(string val)
        {
        }

        [C7()]
        public static void PRESSKEY(int key)
        {
        }

        [C7()]
        public static void SETKEYCHAR(int key)
        {
        }

        [C7()]
        public static void SETKEYCODE(int key)
        {
        }

        [C7()]
        public static string DRAGID([ClaDefaultValue(null)] System_Int32Ref thread, [ClaDefaultValue(null)] System_Int32Ref control)
        {
            return "";
        }

        [C7()]
        public static string DROPID([ClaDefaultValue(null)] System_Int32Ref thread, [ClaDefaultValue(null)] System_Int32Ref control)
        {
            return "";
        }

        [C7()]
        public static void SETCLIPBOARD(string val)
        {
        }

        [C7()]
        public static void SETDROPID(string val)
        {
        }

        [C7()]
        public static void CALLBACK(CFile file, object cbinter, [ClaDefaultValue(-1)] int flag)
        {
        }

        [C7()]
        public static void CALLBACK(CView vw, object cbinter, [ClaDefaultValue(-1)] int flag)
        {
        }

        [C7()]
        public static void SQLCALLBACK(CFile file, object cbinter, [ClaDefaultValue(-1)] int flag)
        {
        }

        [C7()]
        public static void SQLCALLBACK(CView vw, object cbinter, [ClaDefaultValue(-1)] int flag)
        {
        }

        [C7()]
        public static void CONVERTANSITOOEM(ClaString val)
        {
        }

        [C7()]
        public static void CONVERTOEMTOANSI(ClaString val)
        {
        }

        [C7()]
        public static void SQL(string sqlexp)
        {
        }

        [C7()]
        public static void TIE([ClaDefaultValue(null)] ClaString astring, [ClaDefaultValue(-1)] int index, [ClaDefaultValue(-1)] int value)
        {
        }

        [C7()]
        public static int TIED(ClaString astring, int index)
        {
            return 0;
        }

        [C7()]
        public static void UNTIE([ClaDefaultValue(null)] ClaString astring, [ClaDefaultValue(-1)] int index)
        {
        }

        [C7()]
        public static int WHERE(object grp, object fld)
        {
            return 0;
        }

        [C7()]
        public static int REJECTCODE()
        {
            return 0;
        }

        [C7()]
        public static int ADDRESS(object src)
        {
            return 0;
        }

        [C7()]
        public static int CALL(string file, string proc, [ClaDefaultValue(0)] uint flag)
        {
            return 0;
        }

        [C7()]
        public static byte NOTIFICATION(uint code, [ClaDefaultValue(-1)] int thread, [ClaDefaultValue(-1)] int param)
        {
            return 0;
        }

        [C7()]
        public static void NOTIFY(uint code, [ClaDefaultValue(-1)] int thread, [ClaDefaultValue(-1)] int param)
        {
        }

        [C7()]
        public static void PEEK(int adr, object dest)
        {
        }

        [C7()]
        public static void POKE(int adr, object dest)
        {
        }
        #endregion

        #endregion

        #region ADDED for Con_RT pre-proc
        #region Report support
        #region PRINTER
        public static ClaPrinter PRINTER => ClaPrinter.GetInstance();
        #endregion

        #region TARGET
        static IClaControlContainer m_Target = null;
        /// <summary>
        /// Targeted container to execute proc 'LINE', 'BOX'
        /// </summary>
        public static IClaControlContainer TARGET
        {
            get { return m_Target; }
            set { m_Target = value; }
        }
        #endregion

        #region New FunctionS
        public static void OPEN(REPORT rep)
        {
            rep.Open();
        }

        public static void CLOSE(REPORT rep)
        {
            rep.Close();
        }

        public static void PRINT(DETAIL det)
        {
            REPORT rep = det.GetReport();
            rep.PrintDetail(det);
        }

        public static void PRINT(REPORT rep, int detID)
        {
            rep.PrintDetail(detID);
        }

        public static void ENDPAGE(REPORT rep, bool bNoFooters)
        {
            rep.EndPage(bNoFooters);
        }

        public static void ENDPAGE(REPORT rep)
        {
            ENDPAGE(rep, false);
        }

        public static void SETTARGET(Clarion.Controls.IClaControlContainer targ)
        {
            TARGET = targ;
        }

        public static void SETTARGET(REPORT rep, int nID)
        {
            Clarion.Controls.IClaControl ctrl = rep.FindByID(nID);
            if (ctrl is CRepControlContainer)
                SETTARGET((CRepControlContainer)ctrl);
        }

        public static void SETPENCOLOR(int color)
        {
            if (TARGET != null)
            {
                TARGET.GetTargetGraphics().PenColor = color;
            }
        }

        [NonProc]
        public static int PENCOLOR()
        {
            if (TARGET != null)
            {
                return TARGET.GetTargetGraphics().PenColor;
            }
            return 0;
        }

        public static void SETPENSTYLE(int style)
        {
            if (TARGET != null)
            {
                TARGET.GetTargetGraphics().PenStyle = style;
            }
        }

        [NonProc]
        public static int PENSTYLE()
        {
            if (TARGET != null)
            {
                return TARGET.GetTargetGraphics().PenStyle;
            }
            return 0;
        }

        public static void SETPENWIDTH()
        {
            SETPENWIDTH(0);
        }

        public static void SETPENWIDTH(int width)
        {
            if (TARGET != null)
            {
                int realWidth = 1;
                if (width != 0 && TARGET is CRepControlContainer)
                {
                    CRepControlContainer cnt = (CRepControlContainer)(TARGET);
                    realWidth = cnt.GetReport().AtToPixelX(width);
                }
                TARGET.GetTargetGraphics().PenWidth = realWidth;
            }
        }

        [NonProc]
        public static int PENWIDTH()
        {
            int realWidth = 1;
            if (TARGET != null && TARGET is CRepControlContainer)
            {
                CRepControlContainer cnt = (CRepControlContainer)(TARGET);
                realWidth = cnt.GetReport().AtToPixelX(TARGET.GetTargetGraphics().PenWidth);
            }
            return realWidth;
        }

        public static void LINE(int x, int y, int width, int height)
        {
            if (TARGET != null)
            {
                if (TARGET is CRepControlContainer)
                {
                    int wx, wy, xx, yy;
                    REPORT rep = ((CRepControlContainer)TARGET).GetReport();
                    wx = rep.AtToPixelX(x);
                    xx = rep.AtToPixelX(width);
                    wy = rep.AtToPixelY(y);
                    yy = rep.AtToPixelY(height);

                    TARGET.GetTargetGraphics().LINE(wx, wy, xx, yy);
                }
            }
        }

        public static void BOX(int x, int y, int width, int height)
        {
            BOX(x, y, width, height, -1);
        }

        public static void BOX(int x, int y, int width, int height, int color)
        {
            if (TARGET != null)
            {
                if (TARGET is CRepControlContainer)
                {
                    int wx, wy, xx, yy;
                    REPORT rep = ((CRepControlContainer)TARGET).GetReport();
                    wx = rep.AtToPixelX(x);
                    xx = rep.AtToPixelX(width);
                    wy = rep.AtToPixelY(y);
                    yy = rep.AtToPixelY(height);

                    TARGET.GetTargetGraphics().BOX(wx, wy, xx, yy, color);
                }
            }
        }

        public static void ELLIPSE(int x, int y, int width, int height)
        {
            ELLIPSE(x, y, width, height, -1);
        }

        public static void ELLIPSE(int x, int y, int width, int height, int color)
        {
            if (TARGET != null)
            {
                if (TARGET is CRepControlContainer)
                {
                    int wx, wy, xx, yy;
                    REPORT rep = ((CRepControlContainer)TARGET).GetReport();
                    wx = rep.AtToPixelX(x);
                    xx = rep.AtToPixelX(width);
                    wy = rep.AtToPixelY(y);
                    yy = rep.AtToPixelY(height);

                    TARGET.GetTargetGraphics().ELLIPSE(wx, wy, xx, yy, color);
                }
            }
        }

        public static void ARC(int x, int y, int width, int height, int startangle, int endangle)
        {
            if (TARGET != null)
            {
                if (TARGET is CRepControlContainer)
                {
                    int wx, wy, xx, yy;
                    REPORT rep = ((CRepControlContainer)TARGET).GetReport();
                    wx = rep.AtToPixelX(x);
                    xx = rep.AtToPixelX(width);
                    wy = rep.AtToPixelY(y);
                    yy = rep.AtToPixelY(height);

                    TARGET.GetTargetGraphics().ARC(wx, wy, xx, yy, startangle, endangle);
                }
            }
        }

        public static void CHORD(int x, int y, int width, int height, int startangle, int endangle, [ClaDefaultValue(-1)] int fill)
        {
            if (TARGET != null)
            {
                if (TARGET is CRepControlContainer)
                {
                    int wx, wy, xx, yy;
                    REPORT rep = ((CRepControlContainer)TARGET).GetReport();
                    wx = rep.AtToPixelX(x);
                    xx = rep.AtToPixelX(width);
                    wy = rep.AtToPixelY(y);
                    yy = rep.AtToPixelY(height);

                    TARGET.GetTargetGraphics().CHORD(wx, wy, xx, yy, startangle, endangle, fill);
                }
            }
        }

        public static void ROUNDBOX(int x, int y, int width, int height, [ClaDefaultValue(-1)] int fill)
        {
            if (TARGET != null)
            {
                if (TARGET is CRepControlContainer)
                {
                    int wx, wy, xx, yy;
                    REPORT rep = ((CRepControlContainer)TARGET).GetReport();
                    wx = rep.AtToPixelX(x);
                    xx = rep.AtToPixelX(width);
                    wy = rep.AtToPixelY(y);
                    yy = rep.AtToPixelY(height);

                    TARGET.GetTargetGraphics().ROUNDBOX(wx, wy, xx, yy, fill);
                }
            }
        }

        public static void BLANK([ClaDefaultValue(0)] int x, [ClaDefaultValue(0)] int y, [ClaDefaultValue(-1)] int width, [ClaDefaultValue(-1)] int height)
        {
            if (TARGET != null)
            {
                if (TARGET is CRepControlContainer)
                {
                    int wx, wy, xx, yy;
                    REPORT rep = ((CRepControlContainer)TARGET).GetReport();
                    wx = rep.AtToPixelX(x);
                    if (width == -1)
                        xx = -1;
                    else
                        xx = rep.AtToPixelX(width);
                    wy = rep.AtToPixelY(y);
                    if (height == -1)
                        yy = -1;
                    else
                        yy = rep.AtToPixelY(height);

                    TARGET.GetTargetGraphics().BLANK(wx, wy, xx, yy);
                }
            }
        }

        public static void POLYGON(int[] coords, [ClaDefaultValue(-1)] int fill)
        {
            if (TARGET != null)
            {
                if (TARGET is CRepControlContainer)
                {
                    int len = coords.Length / 2;
                    if (len > 0)
                    {
                        REPORT rep = ((CRepControlContainer)TARGET).GetReport();
                        int[] lst = new int[len * 2];
                        for (int i = 0; i < len; i++)
                        {
                            lst[i * 2] = rep.AtToPixelX(coords[i * 2]);
                            lst[i * 2 + 1] = rep.AtToPixelX(coords[i * 2 + 1]);
                        }
                        TARGET.GetTargetGraphics().POLYGON(lst, fill);
                    }
                }
            }
        }

        public static void SHOW(int x, int y, string text)
        {
            if (TARGET != null)
            {
                if (TARGET is CRepControlContainer)
                {
                    int wx, wy;
                    REPORT rep = ((CRepControlContainer)TARGET).GetReport();
                    wx = rep.AtToPixelX(x);
                    wy = rep.AtToPixelY(y);

                    TARGET.GetTargetGraphics().SHOW(wx, wy, text);
                }
            }
        }

        public static void TYPE(string text)
        {
            if (TARGET != null)
            {
                if (TARGET is CRepControlContainer)
                {
                    TARGET.GetTargetGraphics().TYPE(text);
                }
            }
        }

        public static void PIE(int x, int y, int width, int height, int[] slices, int[] colors,
                               [ClaDefaultValue(0)] int depth,
                               [ClaDefaultValue(-1)] int wholevalue,
                               [ClaDefaultValue(0)] int startangle)
        {
            if (TARGET != null)
            {
                if (TARGET is CRepControlContainer)
                {
                    int wx, wy, xx, yy, wd;
                    REPORT rep = ((CRepControlContainer)TARGET).GetReport();
                    wx = rep.AtToPixelX(x);
                    xx = rep.AtToPixelX(width);
                    wy = rep.AtToPixelY(y);
                    yy = rep.AtToPixelY(height);

                    wd = rep.AtToPixelY(depth);
                    TARGET.GetTargetGraphics().PIE(wx, wy, xx, yy, slices, colors, wd, wholevalue, startangle);
                }
            }
        }

        public static void IMAGE(int x, int y, [ClaDefaultValue(0)] int width, [ClaDefaultValue(0)] int height,
                                 string file)
        {
            if (TARGET != null)
            {
                if (TARGET is CRepControlContainer)
                {
                    int wx, wy, xx, yy;
                    REPORT rep = ((CRepControlContainer)TARGET).GetReport();
                    wx = rep.AtToPixelX(x);
                    xx = rep.AtToPixelX(width);
                    wy = rep.AtToPixelY(y);
                    yy = rep.AtToPixelY(height);

                    TARGET.GetTargetGraphics().IMAGE(wx, wy, xx, yy, file);
                }
            }
        }

        public static void __SAVETARGET(string file)
        {
            ((CRepControlContainer)TARGET).__SaveUserGraph(file);
        }
        #endregion
        #endregion

        #region Internationalization
        public static void LOCALE(string val, [ClaDefaultValue(null)] string prm)
        {
            throw (new ApplicationException("The method is not implemented."));
        }
        #endregion
        #endregion

        #region Support
        public static void _INITASSEMBLIES()
        {
            Clarion.RTL.CThreadSupport.InitAsms();
        }
        #endregion

        #region Extended procedures from libraries

        public class REPair
        {
            public Regex m_CaseRE, m_NoCaseRE;
        }
        private static Regex m_TransRE = new Regex(@"(\\.|[^\\])");
        private static Hashtable m_htRegexs = new Hashtable();
        private static string ConvertRE(string sClaRE)
        {
            string sRetVal = "";
            string[] pats = m_TransRE.Split(sClaRE);
            foreach (string s in pats)
            {
                string s1 = s;
                if (s == "{")
                    s1 = "(";
                else if (s == "}")
                    s1 = ")";
                else if (s == "(")
                    s1 = "\\(";
                else if (s == ")")
                    s1 = "\\)";
                sRetVal += s1;
            }
            return sRetVal;
        }

        private static Regex GetRegex(string sClaRegEx, bool bNoCase)
        {
            RTLProcs.REPair rep;
            Regex re;
            if (m_htRegexs.Contains(sClaRegEx))
            {
                rep = (RTLProcs.REPair)m_htRegexs[sClaRegEx];
                if (bNoCase)
                    re = rep.m_NoCaseRE;
                else
                    re = rep.m_CaseRE;
                
                if (re != null)
                    return re;
            } 
            else 
            {
                rep = new RTLProcs.REPair();
                if (m_htRegexs.Count > 200)
                    m_htRegexs.Clear();
                m_htRegexs[sClaRegEx] = rep;
            }

            RegexOptions ro = RegexOptions.None;
            if (bNoCase)
                ro = RegexOptions.IgnoreCase;
            Regex rgx = new Regex(ConvertRE(sClaRegEx), ro);

            if (bNoCase)
                rep.m_NoCaseRE = rgx;
            else
                rep.m_CaseRE = rgx;
            
            return rgx;
        }

        [NonProc]
        [Evaluatable, ReportWriterFun("Returns the starting position of a substring.")]
        public static int STRPOS(string src, string regex, bool bNoCase)
        {
            Regex xREro = GetRegex(regex, bNoCase);
            Match mat = xREro.Match(src);
            if (mat.Success)
                return mat.Index + 1;
            return 0;
        }

        [Evaluatable, ReportWriterFun("Returns the starting position of a substring.")]
        public static int STRPOS(string src, string regex)
        {
            return STRPOS(src, regex, false);
        }
        #endregion

        #region Exception dialog
        private sealed class ExceptionControl : UserControl
        {
            private const string UnknownException = "Unknown";

            private delegate void TabRenderer();
            private enum TabToRender { General, Stack, Inner, Other };

            private System.ComponentModel.Container components = null;
            private ColumnHeader descriptionHeader;
            private Label exceptionLabel;
            private Label exceptionMessageLabel;
            private TextBox exceptionMessageValueText;
            private Label exceptionSourceLabel;
            private TextBox exceptionSourceValueText;
            private Label exceptionTargetMethodLabel;
            private TextBox exceptionTargetMethodValueText;
            private TextBox exceptionTypeValueText;
            private TabPage generalTabPage;
            private bool hasGeneralBeenCalled;
            private bool hasInnerExceptionBeenCalled;
            private bool hasOtherInformationBeenCalled;
            private bool hasStackTraceBeenCalled;
            private TextBox helpLinkValueText;
            private Label helpLinkLabel;
            private TabControl informationTab;
            private TreeView innerExceptionsTreeView;
            private TabPage innerTabPage;
            private ListView otherInformationList;
            private ColumnHeader methodHeader;
            private ColumnHeader nameHeader;
            private TabPage specificTabPage;
            private TabPage stackTabPage;
            private ListView stackTraceList;
            private Exception targetException;
            private TabRenderer[] renderers = new TabRenderer[Enum.GetValues(typeof(TabToRender)).Length];

            public ExceptionControl()
            {
                InitializeComponent();
                renderers[(int)TabToRender.General] = new TabRenderer(DisplayGeneralInformation);
                renderers[(int)TabToRender.Inner] = new TabRenderer(DisplayInnerExceptionTrace);
                renderers[(int)TabToRender.Other] = new TabRenderer(DisplayOtherInformation);
                renderers[(int)TabToRender.Stack] = new TabRenderer(DisplayStackTrace);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && components != null)
                    components.Dispose();
                base.Dispose(disposing);
            }

            private void InitializeComponent()
            {
                this.exceptionLabel = new Label();
                this.informationTab = new TabControl();
                this.generalTabPage = new TabPage();
                this.helpLinkValueText = new TextBox();
                this.helpLinkLabel = new Label();
                this.exceptionSourceValueText = new TextBox();
                this.exceptionTargetMethodValueText = new TextBox();
                this.exceptionMessageValueText = new TextBox();
                this.exceptionTargetMethodLabel = new Label();
                this.exceptionSourceLabel = new Label();
                this.exceptionMessageLabel = new Label();
                this.stackTabPage = new TabPage();
                this.stackTraceList = new ListView();
                this.methodHeader = new ColumnHeader();
                this.innerTabPage = new TabPage();
                this.innerExceptionsTreeView = new TreeView();
                this.specificTabPage = new TabPage();
                this.otherInformationList = new ListView();
                this.nameHeader = new ColumnHeader();
                this.descriptionHeader = new ColumnHeader();
                this.exceptionTypeValueText = new TextBox();
                this.informationTab.SuspendLayout();
                this.generalTabPage.SuspendLayout();
                this.stackTabPage.SuspendLayout();
                this.innerTabPage.SuspendLayout();
                this.specificTabPage.SuspendLayout();
                this.SuspendLayout();
                // 
                // exceptionLabel
                // 
                this.exceptionLabel.Location = new Point(0, 8);
                this.exceptionLabel.Name = "exceptionLabel";
                this.exceptionLabel.Size = new Size(200, 16);
                this.exceptionLabel.TabIndex = 0;
                this.exceptionLabel.Text = "The following exception has occurred:";
                // 
                // informationTab
                // 
                this.informationTab.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                this.informationTab.Controls.Add(this.generalTabPage);
                this.informationTab.Controls.Add(this.stackTabPage);
                this.informationTab.Controls.Add(this.innerTabPage);
                this.informationTab.Controls.Add(this.specificTabPage);
                this.informationTab.Location = new Point(0, 32);
                this.informationTab.Name = "informationTab";
                this.informationTab.SelectedIndex = 0;
                this.informationTab.Size = new Size(456, 216);
                this.informationTab.TabIndex = 2;
                this.informationTab.SelectedIndexChanged += new EventHandler(this.OnInformationTabSelectedIndexChanged);
                // 
                // generalTabPage
                // 
                this.generalTabPage.Controls.Add(this.helpLinkValueText);
                this.generalTabPage.Controls.Add(this.helpLinkLabel);
                this.generalTabPage.Controls.Add(this.exceptionSourceValueText);
                this.generalTabPage.Controls.Add(this.exceptionTargetMethodValueText);
                this.generalTabPage.Controls.Add(this.exceptionMessageValueText);
                this.generalTabPage.Controls.Add(this.exceptionTargetMethodLabel);
                this.generalTabPage.Controls.Add(this.exceptionSourceLabel);
                this.generalTabPage.Controls.Add(this.exceptionMessageLabel);
                this.generalTabPage.Location = new Point(4, 22);
                this.generalTabPage.Name = "generalTabPage";
                this.generalTabPage.Size = new Size(448, 190);
                this.generalTabPage.TabIndex = 0;
                this.generalTabPage.Text = "General Information";
                // 
                // helpLinkValueText
                // 
                this.helpLinkValueText.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                this.helpLinkValueText.Location = new Point(96, 160);
                this.helpLinkValueText.Name = "helpLinkValueText";
                this.helpLinkValueText.ReadOnly = true;
                this.helpLinkValueText.Size = new Size(344, 20);
                this.helpLinkValueText.TabIndex = 7;
                this.helpLinkValueText.TabStop = false;
                this.helpLinkValueText.Text = "";
                // 
                // helpLinkLabel
                // 
                this.helpLinkLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                this.helpLinkLabel.Location = new Point(8, 160);
                this.helpLinkLabel.Name = "helpLinkLabel";
                this.helpLinkLabel.Size = new Size(88, 16);
                this.helpLinkLabel.TabIndex = 6;
                this.helpLinkLabel.Text = "Help Link:";
                this.helpLinkLabel.TextAlign = ContentAlignment.MiddleRight;
                // 
                // exceptionSourceValueText
                // 
                this.exceptionSourceValueText.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                this.exceptionSourceValueText.Location = new Point(96, 112);
                this.exceptionSourceValueText.Name = "exceptionSourceValueText";
                this.exceptionSourceValueText.ReadOnly = true;
                this.exceptionSourceValueText.Size = new Size(344, 20);
                this.exceptionSourceValueText.TabIndex = 3;
                this.exceptionSourceValueText.TabStop = false;
                this.exceptionSourceValueText.Text = "";
                // 
                // exceptionTargetMethodValueText
                // 
                this.exceptionTargetMethodValueText.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                this.exceptionTargetMethodValueText.Location = new Point(96, 136);
                this.exceptionTargetMethodValueText.Name = "exceptionTargetMethodValueText";
                this.exceptionTargetMethodValueText.ReadOnly = true;
                this.exceptionTargetMethodValueText.Size = new Size(344, 20);
                this.exceptionTargetMethodValueText.TabIndex = 5;
                this.exceptionTargetMethodValueText.TabStop = false;
                this.exceptionTargetMethodValueText.Text = "";
                // 
                // exceptionMessageValueText
                // 
                this.exceptionMessageValueText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                this.exceptionMessageValueText.Location = new Point(96, 8);
                this.exceptionMessageValueText.Multiline = true;
                this.exceptionMessageValueText.Name = "exceptionMessageValueText";
                this.exceptionMessageValueText.ReadOnly = true;
                this.exceptionMessageValueText.Size = new Size(344, 96);
                this.exceptionMessageValueText.TabIndex = 1;
                this.exceptionMessageValueText.TabStop = false;
                this.exceptionMessageValueText.Text = "";
                // 
                // exceptionTargetMethodLabel
                // 
                this.exceptionTargetMethodLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                this.exceptionTargetMethodLabel.Location = new Point(8, 136);
                this.exceptionTargetMethodLabel.Name = "exceptionTargetMethodLabel";
                this.exceptionTargetMethodLabel.Size = new Size(88, 16);
                this.exceptionTargetMethodLabel.TabIndex = 4;
                this.exceptionTargetMethodLabel.Text = "Target Method:";
                this.exceptionTargetMethodLabel.TextAlign = ContentAlignment.MiddleRight;
                // 
                // exceptionSourceLabel
                // 
                this.exceptionSourceLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                this.exceptionSourceLabel.Location = new Point(8, 112);
                this.exceptionSourceLabel.Name = "exceptionSourceLabel";
                this.exceptionSourceLabel.Size = new Size(88, 16);
                this.exceptionSourceLabel.TabIndex = 2;
                this.exceptionSourceLabel.Text = "Source:";
                this.exceptionSourceLabel.TextAlign = ContentAlignment.MiddleRight;
                // 
                // exceptionMessageLabel
                // 
                this.exceptionMessageLabel.Location = new Point(8, 8);
                this.exceptionMessageLabel.Name = "exceptionMessageLabel";
                this.exceptionMessageLabel.Size = new Size(88, 16);
                this.exceptionMessageLabel.TabIndex = 0;
                this.exceptionMessageLabel.Text = "Message:";
                this.exceptionMessageLabel.TextAlign = ContentAlignment.MiddleRight;
                // 
                // stackTabPage
                // 
                this.stackTabPage.Controls.Add(this.stackTraceList);
                this.stackTabPage.Location = new Point(4, 22);
                this.stackTabPage.Name = "stackTabPage";
                this.stackTabPage.Size = new Size(432, 182);
                this.stackTabPage.TabIndex = 2;
                this.stackTabPage.Text = "Stack Trace";
                // 
                // stackTraceList
                // 
                this.stackTraceList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                this.stackTraceList.Columns.AddRange(new ColumnHeader[] { this.methodHeader });
                this.stackTraceList.Location = new Point(8, 7);
                this.stackTraceList.Name = "stackTraceList";
                this.stackTraceList.Size = new Size(416, 168);
                this.stackTraceList.TabIndex = 1;
                this.stackTraceList.View = View.Details;
                // 
                // methodHeader
                // 
                this.methodHeader.Text = "Method";
                this.methodHeader.Width = 400;
                // 
                // innerTabPage
                // 
                this.innerTabPage.Controls.Add(this.innerExceptionsTreeView);
                this.innerTabPage.Location = new Point(4, 22);
                this.innerTabPage.Name = "innerTabPage";
                this.innerTabPage.Size = new Size(432, 182);
                this.innerTabPage.TabIndex = 1;
                this.innerTabPage.Text = "Inner Exception Trace";
                // 
                // innerExceptionsTreeView
                // 
                this.innerExceptionsTreeView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                this.innerExceptionsTreeView.ImageIndex = -1;
                this.innerExceptionsTreeView.Location = new Point(8, 8);
                this.innerExceptionsTreeView.Name = "innerExceptionsTreeView";
                this.innerExceptionsTreeView.SelectedImageIndex = -1;
                this.innerExceptionsTreeView.Size = new Size(416, 168);
                this.innerExceptionsTreeView.TabIndex = 0;
                // 
                // specificTabPage
                // 
                this.specificTabPage.Controls.Add(this.otherInformationList);
                this.specificTabPage.Location = new Point(4, 22);
                this.specificTabPage.Name = "specificTabPage";
                this.specificTabPage.Size = new Size(432, 182);
                this.specificTabPage.TabIndex = 3;
                this.specificTabPage.Text = "Other Information";
                // 
                // otherInformationList
                // 
                this.otherInformationList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                this.otherInformationList.Columns.AddRange(new ColumnHeader[] { this.nameHeader, this.descriptionHeader });
                this.otherInformationList.Location = new Point(8, 8);
                this.otherInformationList.Name = "otherInformationList";
                this.otherInformationList.Size = new Size(416, 168);
                this.otherInformationList.TabIndex = 0;
                this.otherInformationList.View = View.Details;
                // 
                // nameHeader
                // 
                this.nameHeader.Text = "Name";
                this.nameHeader.Width = 120;
                // 
                // descriptionHeader
                // 
                this.descriptionHeader.Text = "Description";
                this.descriptionHeader.Width = 220;
                // 
                // exceptionTypeValueText
                // 
                this.exceptionTypeValueText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                this.exceptionTypeValueText.Location = new Point(200, 6);
                this.exceptionTypeValueText.Name = "exceptionTypeValueText";
                this.exceptionTypeValueText.ReadOnly = true;
                this.exceptionTypeValueText.Size = new Size(256, 20);
                this.exceptionTypeValueText.TabIndex = 1;
                this.exceptionTypeValueText.TabStop = false;
                this.exceptionTypeValueText.Text = "";
                // 
                // ExceptionControl
                // 
                this.Controls.Add(this.exceptionTypeValueText);
                this.Controls.Add(this.informationTab);
                this.Controls.Add(this.exceptionLabel);
                this.Name = "ExceptionControl";
                this.Size = new Size(456, 248);
                this.Load += new EventHandler(this.OnExceptionDialogLoad);
                this.informationTab.ResumeLayout(false);
                this.generalTabPage.ResumeLayout(false);
                this.stackTabPage.ResumeLayout(false);
                this.innerTabPage.ResumeLayout(false);
                this.specificTabPage.ResumeLayout(false);
                this.ResumeLayout(false);
            }

            private void DisplayGeneralInformation()
            {
                if (hasGeneralBeenCalled)
                    return;

                exceptionMessageValueText.Text = targetException.Message;
                exceptionSourceValueText.Text = targetException.Source;
                exceptionTargetMethodValueText.Text = GetTargetMethodFormat(targetException.TargetSite);
                helpLinkValueText.Text = targetException.HelpLink;
                hasGeneralBeenCalled = true;
            }

            private void DisplayInformationTab(int selectedTab)
            {
                try
                {
                    TabRenderer renderer = renderers[selectedTab];
                    if (renderer != null)
                        renderer();
                }
                catch
                {
                }
            }

            private void DisplayInnerExceptionTrace()
            {
                if (hasInnerExceptionBeenCalled)
                    return;

                Exception inner = targetException;
                TreeNode parentNode = null;
                TreeNode typeNode = null;
                TreeNode messageNode = null;
                TreeNode methodNode = null;

                innerExceptionsTreeView.BeginUpdate();
                while (inner != null)
                {
                    typeNode = new TreeNode(inner.GetType().FullName);
                    messageNode = new TreeNode(inner.Message);
                    methodNode = new TreeNode(GetTargetMethodFormat(inner.TargetSite));
                    typeNode.Nodes.Add(messageNode);
                    typeNode.Nodes.Add(methodNode);

                    if (parentNode != null)
                        parentNode.Nodes.Add(typeNode);
                    else
                        innerExceptionsTreeView.Nodes.Add(typeNode);

                    parentNode = typeNode;
                    inner = inner.InnerException;
                }
                innerExceptionsTreeView.EndUpdate();
                hasInnerExceptionBeenCalled = true;
            }

            private void DisplayOtherInformation()
            {
                if (hasOtherInformationBeenCalled)
                    return;

                Hashtable customInfo = GetCustomExceptionInfo(targetException);
                IDictionaryEnumerator entries = customInfo.GetEnumerator();

                otherInformationList.Items.Clear();
                otherInformationList.BeginUpdate();
                while (entries.MoveNext())
                {
                    ListViewItem item = new ListViewItem(entries.Key.ToString());
                    if (entries.Value != null)
                        item.SubItems.Add(entries.Value.ToString());
                    otherInformationList.Items.Add(item);
                }
                otherInformationList.EndUpdate();
                hasOtherInformationBeenCalled = true;
            }

            private void DisplayStackTrace()
            {
                if (hasStackTraceBeenCalled)
                    return;

                StackTrace trace = new StackTrace(targetException);
                for (int i = 0; i < trace.FrameCount - 1; i++)
                {
                    StackFrame frame = trace.GetFrame(i);
                    stackTraceList.Items.Add(GetTargetMethodFormat(frame.GetMethod()));
                }
                hasStackTraceBeenCalled = true;
            }

            private Hashtable GetCustomExceptionInfo(Exception exception)
            {
                Hashtable customInfo = new Hashtable();
                Type baseType = typeof(Exception);
                foreach (PropertyInfo property in exception.GetType().GetProperties())
                {
                    if (baseType.GetProperty(property.Name) == null)
                        customInfo.Add(property.Name, property.GetValue(exception, null));
                }
                return customInfo;
            }

            private string GetTargetMethodFormat(MethodBase method)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("[").Append(method.DeclaringType.Assembly.GetName().Name).Append("]")
                  .Append(method.DeclaringType).Append("::").Append(method.Name).Append("(");

                ParameterInfo[] parameters = method.GetParameters();
                for (int i = 0; i < parameters.Length; i++)
                {
                    sb.Append(parameters[i].ParameterType.FullName);
                    if (i < parameters.Length - 1)
                        sb.Append(", ");
                }
                sb.Append(")");
                return sb.ToString();
            }

            private void OnExceptionDialogLoad(object sender, EventArgs e)
            {
                UpdateUI();
            }

            private void UpdateUI()
            {
                hasGeneralBeenCalled = false;
                hasInnerExceptionBeenCalled = false;
                hasOtherInformationBeenCalled = false;
                hasStackTraceBeenCalled = false;

                if (targetException != null)
                {
                    informationTab.Enabled = true;
                    exceptionTypeValueText.Text = targetException.GetType().FullName;
                    DisplayInformationTab((int)TabToRender.General);
                    informationTab.SelectedIndex = 0;
                }
                else
                {
                    informationTab.Enabled = false;
                    exceptionTypeValueText.Text = UnknownException;
                }
            }

            private void OnInformationTabSelectedIndexChanged(object sender, EventArgs e)
            {
                DisplayInformationTab(informationTab.SelectedIndex);
            }

            public override string ToString()
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                if (targetException == null)
                    return sb.ToString();

                sb.AppendLine("EXCEPTION INFORMATION");
                sb.AppendLine();
                sb.Append("Date/Time: ").AppendLine(DateTime.Now.ToString("F"));
                sb.Append("Type: ").AppendLine(targetException.GetType().FullName);
                sb.Append("Message: ").AppendLine(targetException.Message);
                sb.Append("Source: ").AppendLine(targetException.Source);
                sb.Append("Target Method: ").AppendLine(GetTargetMethodFormat(targetException.TargetSite));
                sb.AppendLine();
                sb.AppendLine("Call Stack:");

                StackTrace trace = new StackTrace(targetException);
                for (int i = 0; i < trace.FrameCount; i++)
                {
                    StackFrame frame = trace.GetFrame(i);
                    sb.Append("\t").Append("Method Name: ").AppendLine(GetTargetMethodFormat(frame.GetMethod()));
                    sb.Append("\t\t").Append("File Name: ").AppendLine(frame.GetFileName());
                    sb.Append("\t\t").Append("Column: ").Append(frame.GetFileColumnNumber()).AppendLine();
                    sb.Append("\t\t").Append("Line: ").Append(frame.GetFileLineNumber()).AppendLine();
                    sb.Append("\t\t").Append("CIL Offset: ").Append(frame.GetILOffset()).AppendLine();
                    sb.Append("\t\t").Append("Native Offset: ").Append(frame.GetNativeOffset()).AppendLine();
                    sb.AppendLine();
                }

                sb.AppendLine("Inner Exception(s)");
                for (Exception inner = targetException.InnerException; inner != null; inner = inner.InnerException)
                    sb.Append("\t").Append("Exception: ").AppendLine(inner.GetType().FullName);

                sb.AppendLine();
                sb.AppendLine("Custom Properties");
                Type baseType = typeof(Exception);
                foreach (PropertyInfo property in targetException.GetType().GetProperties())
                {
                    if (baseType.GetProperty(property.Name) == null)
                        sb.Append("\t").Append(property.Name).Append(": ").Append(property.GetValue(targetException, null)).AppendLine();
                }
                return sb.ToString();
            }

            public void CopyExceptionDataToClipboard()
            {
                Clipboard.SetDataObject(ToString(), true);
            }

            public Exception TargetException
            {
                get { return targetException; }
                set
                {
                    if (value != null)
                    {
                        targetException = value;
                        UpdateUI();
                    }
                }
            }
        }

        public sealed class ExceptionDialog : Form
        {
            private System.ComponentModel.Container components = null;
            private Button okButton;
            private Button copyButton;
            private ExceptionControl exceptionControl;

            public ExceptionDialog()
            {
                InitializeComponent();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && components != null)
                    components.Dispose();
                base.Dispose(disposing);
            }

            private void InitializeComponent()
            {
                this.okButton = new Button();
                this.copyButton = new Button();
                this.exceptionControl = new ExceptionControl();
                this.SuspendLayout();
                // 
                // okButton
                // 
                this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                this.okButton.DialogResult = DialogResult.OK;
                this.okButton.Location = new Point(510, 272);
                this.okButton.Name = "okButton";
                this.okButton.Size = new Size(80, 24);
                this.okButton.TabIndex = 4;
                this.okButton.Text = "&OK";
                this.okButton.Click += new EventHandler(this.OnOkButtonClick);
                // 
                // copyButton
                // 
                this.copyButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                this.copyButton.Location = new Point(424, 272);
                this.copyButton.Name = "copyButton";
                this.copyButton.Size = new Size(80, 24);
                this.copyButton.TabIndex = 3;
                this.copyButton.Text = "&Copy";
                this.copyButton.Click += new EventHandler(this.OnCopyButtonClick);
                // 
                // exceptionControl
                // 
                this.exceptionControl.Location = new Point(8, 8);
                this.exceptionControl.Name = "exceptionControl";
                this.exceptionControl.Size = new Size(584, 256);
                this.exceptionControl.TabIndex = 5;
                this.exceptionControl.TargetException = null;
                // 
                // ExceptionDialog
                // 
                this.AutoScaleBaseSize = new Size(5, 13);
                this.ClientSize = new Size(600, 301);
                this.Controls.Add(this.exceptionControl);
                this.Controls.Add(this.copyButton);
                this.Controls.Add(this.okButton);
                this.MinimizeBox = false;
                this.Name = "ExceptionDialog";
                this.StartPosition = FormStartPosition.CenterParent;
                this.Text = "Exception Information";
                this.ResumeLayout(false);
            }

            private void OnCopyButtonClick(object sender, EventArgs e)
            {
                exceptionControl.CopyExceptionDataToClipboard();
            }

            private void OnOkButtonClick(object sender, EventArgs e)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }

            public Exception TargetException
            {
                get { return exceptionControl.TargetException; }
                set { exceptionControl.TargetException = value; }
            }

            public static DialogResult ShowDialog(Exception e)
            {
                using (ExceptionDialog dlg = new ExceptionDialog())
                {
                    dlg.TargetException = e;
                    return dlg.ShowDialog();
                }
            }
        }
        #endregion

        #region Support procedures
        #region SoundexCode
        private static char[] xlat = new char[26] { (char)0, (char)49, (char)50, (char)51, (char)0, (char)49, (char)50,
                               (char)0, (char)0, (char)50, (char)50, (char)52, (char)53, (char)53, (char)0,
                               (char)49, (char)50, (char)54, (char)50, (char)51, (char)0, (char)49, (char)0,
                               (char)50, (char)0, (char)50 };

        private static char[] SoundexCode(string s)
        {
            char[] res = new char[4];
            res[1] = '0'; res[2] = '0'; res[3] = '0';
            if (s.Length == 0)
            {
                res[0] = '!';
                return res;
            }

            //find first letter
            bool bfnd = false;
            int i = -1;
            foreach (char c in s)
            {
                i++;
                if (Char.IsLetter(c))
                {
                    bfnd = true;
                    break;
                }
            }

            if (!bfnd)
            {
                res[0] = '!';
                return res;
            }

            //loop thru string
            char ch = Char.ToUpper(s[i]);
            res[0] = ch;
            char cPrev;
            int ptr = 1;

            if (ch < 'A' || ch > 'Z')
                cPrev = (char)0;
            else
                cPrev = xlat[(ch - 'A')];

            i++; //bump pointer
            while (i < s.Length)
            {
                ch = Char.ToUpper(s[i]);
                i++;

                if (ch >= 'A' && ch <= 'Z')
                {
                    char ch1 = xlat[(ch - 'A')];
                    if (ch1 != (char)0 && ch1 != cPrev)
                    {
                        res[ptr] = ch1;
                        //setup for next loop
                        ptr++;
                        if (ptr == 4)
                            break;
                    }
                }
            }

            return res;
        }
        #endregion
        #endregion
    }
}
