/*
 * Holds a TIME as one int in the plus-one encoding and converts it to and from DateTime, numbers
 * and other runtime value types. The plus one is removed or added at each DateTime boundary. Clock
 * and SetClock share one static offset: SetClock stores how far the wanted time lies from the
 * system time of day, and each later Clock call adds that offset back and wraps it into one day.
 * Arithmetic, equality and comparison all work on the raw stored int.
 */
using System;
using System.Globalization;

namespace Clarion
{
    /// <summary>
    /// The language's TIME: hundredths of a second since midnight plus one, so 1 is 0:00:00.00
    /// and 8640000 is 23:59:59.99. 0 means no time.
    /// </summary>
    [Serializable]
    public struct ClaTime : IComparable, IConvertible
    {
        public static readonly ClaTime MinValue = new ClaTime(1);
        public static readonly ClaTime MaxValue = new ClaTime(8640000);

        /// <summary>Hundredths SETCLOCK moved CLOCK away from the system time.</summary>
        private static long s_ClockOffset;

        /// <summary>
        /// Stored with the plus one included, so the struct's default value 0 is "no time"; nothing
        /// here checks it against MinValue or MaxValue.
        /// </summary>
        private int m_Time;

        public ClaTime(int iTime)
        {
            m_Time = iTime;
        }

        public ClaTime(DateTime dt)
        {
            m_Time = FromDateTime(dt);
        }

        public int GetDataAsInt()
        {
            return m_Time;
        }

        private static int FromDateTime(DateTime dt)
        {
            // Ticks divided by 100000 gives whole hundredths since midnight, truncated, and the
            // date part is dropped; e.g. 12:00:00.005 gives 4320000, stored as 4320001.
            return (int)(dt.TimeOfDay.Ticks / (TimeSpan.TicksPerMillisecond * 10)) + 1;
        }

        /// <summary>
        /// Splits hundredths of a second since midnight (without the plus one) into hours,
        /// minutes, seconds and hundredths.
        /// </summary>
        public static void GetTime(int iHundredths, ref int iHours, ref int iMinutes, ref int iSeconds, ref int iCentiSeconds)
        {
            // TIME 0 (no time) less one: every part 0, as a date's parts out of range are 0
            if (iHundredths < 0)
                iHundredths = 0;
            // Example: encoded 4500001 less one is 4500000, which splits into 12 hours, 30 minutes
            // (750 % 60), 0 seconds and 0 hundredths.
            iHours = iHundredths / 360000;
            iMinutes = iHundredths / 6000 % 60;
            iSeconds = iHundredths / 100 % 60;
            iCentiSeconds = iHundredths % 100;
        }

        /// <summary>The time of day in the language's form, moved by SETCLOCK.</summary>
        public static int Clock()
        {
            long l = DateTime.Now.TimeOfDay.Ticks / (TimeSpan.TicksPerMillisecond * 10) + s_ClockOffset;
            // The offset can push the sum past one day or below zero, and C# % keeps the
            // dividend's sign, so a negative is lifted by a day; e.g. -100 becomes 8639900 and is
            // returned as 8639901.
            l %= 8640000;
            if (l < 0)
                l += 8640000;
            return (int)l + 1;
        }

        /// <summary>
        /// Makes CLOCK run on from the given time (the machine's clock is left alone).
        /// </summary>
        public static void SetClock(int iTime)
        {
            // The wanted hundredths less now's; e.g. SetClock(1) at 10:00:00.00 stores -3600000,
            // so an immediate Clock returns 1, while SetClock(0) leads Clock to return 8640000.
            s_ClockOffset = (long)(iTime - 1) - DateTime.Now.TimeOfDay.Ticks / (TimeSpan.TicksPerMillisecond * 10);
        }

        #region Operators and conversions

        public static implicit operator int(ClaTime t) { return t.m_Time; }
        public static explicit operator ClaTime(int i) { return new ClaTime(i); }
        public static explicit operator ClaTime(long l) { return new ClaTime((int)l); }
        public static explicit operator decimal(ClaTime t) { return t.m_Time; }
        public static explicit operator ClaTime(decimal d) { return new ClaTime((int)d); }
        public static explicit operator double(ClaTime t) { return t.m_Time; }
        public static explicit operator ClaTime(double d) { return new ClaTime((int)d); }
        public static explicit operator ClaTime(ClaDate d) { return new ClaTime((int)d); }
        public static explicit operator ClaDecimal(ClaTime t) { return new ClaDecimal(t.m_Time); }
        public static explicit operator ClaTime(ClaDecimal d) { return new ClaTime((int)d); }

        /// <summary>
        /// The time of day on 1 January of year 1; 0 (no time) gives midnight too.
        /// </summary>
        public static explicit operator DateTime(ClaTime t)
        {
            // Negative values map to midnight as well as 0; e.g. 4320001 gives 12:00:00.
            int iHundredths = t.m_Time > 0 ? t.m_Time - 1 : 0;
            // Widening to long first keeps a day's hundredths times 100000 from overflowing int.
            return new DateTime((long)iHundredths * TimeSpan.TicksPerMillisecond * 10);
        }

        public static explicit operator ClaTime(DateTime dt) { return new ClaTime(dt); }

        public static bool operator ==(ClaTime a, ClaTime b) { return a.m_Time == b.m_Time; }
        public static bool operator !=(ClaTime a, ClaTime b) { return a.m_Time != b.m_Time; }
        public static bool operator ==(ClaTime a, int b) { return a.m_Time == b; }
        public static bool operator !=(ClaTime a, int b) { return a.m_Time != b; }
        /// <summary>
        /// Plain integer arithmetic with no wrap: 8640000 + 100 gives 8640100.
        /// </summary>
        public static ClaTime operator +(ClaTime a, int b) { return new ClaTime(a.m_Time + b); }
        public static ClaTime operator -(ClaTime a, int b) { return new ClaTime(a.m_Time - b); }
        /// <summary>
        /// Returns the gap in hundredths, since the two plus ones cancel.
        /// </summary>
        public static int operator -(ClaTime a, ClaTime b) { return a.m_Time - b.m_Time; }
        public static int operator /(ClaTime a, int b) { return a.m_Time / b; }

        #endregion

        #region Object members

        /// <summary>
        /// A boxed int equal to the stored value counts as equal, matching the ClaTime == int
        /// operator; a boxed long or any other type does not.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ClaTime)
                return ((ClaTime)obj).m_Time == m_Time;
            if (obj is int)
                return (int)obj == m_Time;
            return false;
        }

        public override int GetHashCode()
        {
            return m_Time;
        }

        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;
            if (obj is ClaTime)
                return m_Time.CompareTo(((ClaTime)obj).m_Time);
            // Any other object goes through Convert.ToInt32, which throws when it cannot convert
            // the value or the value does not fit an int.
            return m_Time.CompareTo(Convert.ToInt32(obj, CultureInfo.InvariantCulture));
        }

        /// <summary>The time value as text.</summary>
        public override string ToString()
        {
            return m_Time.ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region IConvertible

        TypeCode IConvertible.GetTypeCode() { return TypeCode.Object; }
        bool IConvertible.ToBoolean(IFormatProvider provider) { return m_Time != 0; }
        /// <summary>
        /// These narrowing conversions throw OverflowException when the stored value does not fit;
        /// most times exceed a byte's range.
        /// </summary>
        byte IConvertible.ToByte(IFormatProvider provider) { return Convert.ToByte(m_Time); }
        char IConvertible.ToChar(IFormatProvider provider) { return Convert.ToChar(m_Time); }
        DateTime IConvertible.ToDateTime(IFormatProvider provider) { return (DateTime)this; }
        decimal IConvertible.ToDecimal(IFormatProvider provider) { return m_Time; }
        double IConvertible.ToDouble(IFormatProvider provider) { return m_Time; }
        short IConvertible.ToInt16(IFormatProvider provider) { return Convert.ToInt16(m_Time); }
        int IConvertible.ToInt32(IFormatProvider provider) { return m_Time; }
        long IConvertible.ToInt64(IFormatProvider provider) { return m_Time; }
        sbyte IConvertible.ToSByte(IFormatProvider provider) { return Convert.ToSByte(m_Time); }
        float IConvertible.ToSingle(IFormatProvider provider) { return m_Time; }
        string IConvertible.ToString(IFormatProvider provider) { return ToString(); }
        ushort IConvertible.ToUInt16(IFormatProvider provider) { return Convert.ToUInt16(m_Time); }
        uint IConvertible.ToUInt32(IFormatProvider provider) { return Convert.ToUInt32(m_Time); }
        ulong IConvertible.ToUInt64(IFormatProvider provider) { return Convert.ToUInt64(m_Time); }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            // Object or ClaTime returns the struct boxed, and DateTime uses the explicit
            // conversion above; every other target converts the raw int.
            if (conversionType == typeof(ClaTime) || conversionType == typeof(object))
                return this;
            if (conversionType == typeof(DateTime))
                return (DateTime)this;
            return Convert.ChangeType(m_Time, conversionType, provider);
        }

        #endregion
    }
}
