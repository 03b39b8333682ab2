using System;
using System.Globalization;

namespace Clarion.Driver
{
    /// <summary>
    /// The digit-level helpers of the decimal stack entry and the operations that go through a
    /// System.Decimal: digits are one per byte, value[UNIT] the units, higher indexes the tens and
    /// up, lower the fraction.
    /// </summary>
    public partial class STACKEDDECIMAL_
    {
        #region digits
        // The digits of v from the units upward; returns the index of the top digit.
        private static unsafe byte ultodec(uint v, byte* value)
        {
            int i = UNIT;
            do
            {
                value[i++] = (byte)(v % 10);
                v /= 10;
            } while (v != 0);
            return (byte)(i - 1);
        }

        // a += b over n digits; a carry out of the top goes into a[n] and is returned.
        internal static unsafe int addbytes(byte* a, byte* b, byte n)
        {
            int carry = 0;
            for (int i = 0; i < n; i++)
            {
                int d = a[i] + b[i] + carry;
                carry = d >= 10 ? 1 : 0;
                a[i] = (byte)(d - carry * 10);
            }
            if (carry != 0)
                a[n] = (byte)(a[n] + 1);
            return carry;
        }

        // d = a + b over n digits; a carry out of the top goes into d[n] and is returned.
        internal static unsafe int addbytes(byte* d, byte* a, byte* b, byte n)
        {
            for (int i = 0; i <= n; i++)
                d[i] = i < n ? a[i] : (byte)0;
            return addbytes(d, b, n);
        }

        // d = s * m over n digits, the carry as mulbytes.
        internal static unsafe int mulbytes(byte* d, byte m, byte* s, byte n)
        {
            for (int i = 0; i < n; i++)
                d[i] = s[i];
            return mulbytes(d, m, n);
        }

        // a -= b over n digits, a not smaller than b.
        internal static unsafe int subbytes(byte* a, byte* b, byte n)
        {
            int borrow = 0;
            for (int i = 0; i < n; i++)
            {
                int d = a[i] - b[i] - borrow;
                borrow = d < 0 ? 1 : 0;
                a[i] = (byte)(d + borrow * 10);
            }
            return borrow;
        }

        // a *= m over n digits; a carry out of the top goes into a[n] and is returned.
        internal static unsafe int mulbytes(byte* a, byte m, byte n)
        {
            int carry = 0;
            for (int i = 0; i < n; i++)
            {
                int d = a[i] * m + carry;
                a[i] = (byte)(d % 10);
                carry = d / 10;
            }
            if (carry != 0)
                a[n] = (byte)carry;
            return carry;
        }
        #endregion

        #region 64-bit values
        private static i64RC i64Mult10(ref INT64 val, uint digit)
        {
            long v = ((long)val.hi << 32) | val.lo;
            try
            {
                v = checked(v * 10 + (v < 0 ? -(long)digit : (long)digit));
            }
            catch (OverflowException)
            {
                return i64RC.i64OVERFLOW;
            }
            val.lo = (uint)v;
            val.hi = (int)(v >> 32);
            return i64RC.i64OK;
        }

        private static i64RC i64Mult10U(ref UINT64 val, uint digit)
        {
            ulong v = ((ulong)val.hi << 32) | val.lo;
            try
            {
                v = checked(v * 10 + digit);
            }
            catch (OverflowException)
            {
                return i64RC.i64OVERFLOW;
            }
            val.lo = (uint)v;
            val.hi = (uint)(v >> 32);
            return i64RC.i64OK;
        }

        private static void i64Div10U(ref UINT64 val, ref uint remainder)
        {
            ulong v = ((ulong)val.hi << 32) | val.lo;
            remainder = (uint)(v % 10);
            v /= 10;
            val.lo = (uint)v;
            val.hi = (uint)(v >> 32);
        }

        private static void __LAdd(ref INT64 dest, INT64 src)
        {
            long v = (((long)dest.hi << 32) | dest.lo) + (((long)src.hi << 32) | src.lo);
            dest.lo = (uint)v;
            dest.hi = (int)(v >> 32);
        }

        private static void __LSub(ref INT64 dest, INT64 src)
        {
            long v = (((long)dest.hi << 32) | dest.lo) - (((long)src.hi << 32) | src.lo);
            dest.lo = (uint)v;
            dest.hi = (int)(v >> 32);
        }

        private static void __LShiftL(ref UINT64 val)
        {
            val.hi = (val.hi << 1) | (val.lo >> 31);
            val.lo <<= 1;
        }

        public unsafe void load(ref INT64 val)
        {
            long v = ((long)val.hi << 32) | val.lo;
            SetDecimal(v);
        }
        #endregion

        #region operations through System.Decimal
        // The entry as a System.Decimal, read from its text.
        private unsafe decimal GetDecimal()
        {
            sbyte* buf = stackalloc sbyte[80];
            (*@_).store(buf, 80);
            string s = new string(buf);
            decimal d;
            return decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0m;
        }

        private unsafe void SetDecimal(decimal d)
        {
            string s = d.ToString(CultureInfo.InvariantCulture);
            fixed (char* c = s)
            {
                sbyte* buf = stackalloc sbyte[s.Length + 1];
                for (int i = 0; i < s.Length; i++)
                    buf[i] = (sbyte)c[i];
                buf[s.Length] = 0;
                (*@_).__Assign(buf);
            }
        }

        public unsafe void __Add(ref STACKEDDECIMAL other)
        {
            fixed (STACKEDDECIMAL* o = &other)
                SetDecimal(GetDecimal() + ((STACKEDDECIMAL_)This((ulong)o)).GetDecimal());
        }

        public unsafe void __Multiply(ref STACKEDDECIMAL other)
        {
            fixed (STACKEDDECIMAL* o = &other)
                SetDecimal(GetDecimal() * ((STACKEDDECIMAL_)This((ulong)o)).GetDecimal());
        }

        /// <summary>Nonzero when the two values differ.</summary>
        public unsafe int distinct(ref STACKEDDECIMAL other)
        {
            fixed (STACKEDDECIMAL* o = &other)
                return GetDecimal() != ((STACKEDDECIMAL_)This((ulong)o)).GetDecimal() ? 1 : 0;
        }

        /// <summary>The value raised to the power n.</summary>
        public unsafe void __XOR(uint n)
        {
            decimal b = GetDecimal(), r = 1m;
            try
            {
                for (uint i = 0; i < n; i++)
                    r *= b;
            }
            catch (OverflowException)
            {
                (*@_).scale = OVERFLOW;
                return;
            }
            SetDecimal(r);
        }

        // Division by a one-digit and by a longer divisor.
        protected unsafe void DIV1(ref STACKEDDECIMAL other)
        {
            DIVN(ref other);
        }

        protected unsafe void DIVN(ref STACKEDDECIMAL other)
        {
            decimal d;
            fixed (STACKEDDECIMAL* o = &other)
                d = ((STACKEDDECIMAL_)This((ulong)o)).GetDecimal();
            if (d == 0)
            {
                (*@_).scale = OVERFLOW;
                return;
            }
            SetDecimal(GetDecimal() / d);
        }
        #endregion

        #region reals
        /// <summary>
        /// The digits of a real for the formatter: Precision significant digits, or for the fixed
        /// formats Precision digits after the point. Nonzero for a value that is not a number.
        /// </summary>
        private static unsafe int _CvtRealToStr(double Value, FltFmt Format, uint Precision, int MinExpChars, RealInfo* Info, uint FormatInfo)
        {
            *Info = default(RealInfo);
            if (double.IsNaN(Value) || double.IsInfinity(Value))
            {
                string t = double.IsNaN(Value) ? "NAN" : (Value < 0 ? "-INF" : "INF");
                for (int i = 0; i < t.Length; i++)
                    Info->Mantissa[i] = (sbyte)t[i];
                Info->MantLen = (uint)t.Length;
                return 1;
            }
            Info->MantIsNegative = Value < 0 ? 1 : 0;
            Info->SignChar = (sbyte)(Value < 0 ? '-' : 0);
            double a = Math.Abs(Value);
            int exp = a == 0 ? 0 : (int)Math.Floor(Math.Log10(a));

            if (Format == FltFmt.CChooseFormat)
            {
                if (Precision == 0)
                    Precision = 1;
                if (exp < -4 || exp >= Precision)
                    Format = FltFmt.CExpFormat;
                else
                {
                    Format = FltFmt.CFixedFormat;
                    Precision = (uint)(Precision - (exp + 1));
                }
            }
            bool fixedFormat = Format == FltFmt.CFixedFormat || Format == FltFmt.PasFixedFormat || Format == FltFmt.ModFixedFormat;
            int digits = fixedFormat ? exp + 1 + (int)Precision : (int)Precision;
            if (digits < 1)
                digits = 1;
            if (digits > MaxMantissaChars)
                digits = MaxMantissaChars;

            string e = a.ToString("E" + (digits - 1), CultureInfo.InvariantCulture);
            int ePos = e.IndexOf('E');
            string mant = e.Substring(0, ePos).Replace(".", "");
            exp = int.Parse(e.Substring(ePos + 1), CultureInfo.InvariantCulture);
            for (int i = 0; i < mant.Length; i++)
                Info->Mantissa[i] = (sbyte)mant[i];
            Info->MantLen = (uint)mant.Length;

            short cur = (short)exp;
            SetFormatInfo(Format, Precision, Info, MinExpChars, &cur);
            Info->ExpValue = cur;
            Info->PointChars = Info->PostPointChars != 0 ? 1u : 0u;
            return 0;
        }
        #endregion
    }
}
