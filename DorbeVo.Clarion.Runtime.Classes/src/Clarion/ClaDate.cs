using System;
using System.Globalization;

namespace Clarion
{
    /// <summary>
    /// The language's DATE: a day number counted from 28 December 1800 (day 0), so day 4 is
    /// 1 January 1801 and day 2994626 is 31 December 9999. 0 means no date.
    /// </summary>
    [Serializable]
    public struct ClaDate : IComparable, IConvertible
    {
        private static readonly DateTime s_Base = new DateTime(1800, 12, 28);

        /// <summary>First and last day number of the valid range.</summary>
        public static readonly ClaDate MinValue = new ClaDate(4);
        public static readonly ClaDate MaxValue = new ClaDate(2994626);

        /// <summary>Days SETTODAY moved TODAY away from the system date.</summary>
        private static int s_TodayOffset;

        private int m_Date;

        public ClaDate(int iDate)
        {
            m_Date = iDate;
        }

        public ClaDate(DateTime dt)
        {
            m_Date = FromDateTime(dt);
        }

        public int GetDataAsInt()
        {
            return m_Date;
        }

        #region Calendar

        private static int FromDateTime(DateTime dt)
        {
            if (dt == DateTime.MinValue)
                return 0;   // no date
            return (int)(dt.Date - s_Base).TotalDays;
        }

        /// <summary>
        /// The DateTime of a day number; outside the valid range it throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static DateTime ToDateTime(int iDate)
        {
            if (iDate < MinValue.m_Date || iDate > MaxValue.m_Date)
                throw new ArgumentOutOfRangeException("iDate");
            return s_Base.AddDays(iDate);
        }

        public static int Year(int iDate)
        {
            if (iDate < MinValue.m_Date || iDate > MaxValue.m_Date)
                return 0;
            return s_Base.AddDays(iDate).Year;
        }

        public static int Month(int iDate)
        {
            if (iDate < MinValue.m_Date || iDate > MaxValue.m_Date)
                return 0;
            return s_Base.AddDays(iDate).Month;
        }

        public static int Day(int iDate)
        {
            if (iDate < MinValue.m_Date || iDate > MaxValue.m_Date)
                return 0;
            return s_Base.AddDays(iDate).Day;
        }

        /// <summary>
        /// The day number of a month, day and year. Months past 12 or below 1 move into the
        /// next or earlier years, and days past the month's end (or 0 and below) move into the
        /// next or earlier months, so (2, 30, 2023) is 2 March 2023 and (3, 0, 2024) is 29 February
        /// 2024. A year of two digits is put in the hundred years that end 20 years after this one.
        /// A result outside the valid range gives 0.
        /// </summary>
        public static int Date(int iMonth, int iDay, int iYear)
        {
            if (iYear >= 0 && iYear < 100)
                iYear = CenturyYear(iYear, 80);
            long lMonths = (long)iYear * 12 + (iMonth - 1);
            int y = (int)Math.Floor(lMonths / 12.0);
            int m = (int)(lMonths - (long)y * 12) + 1;
            if (y < 1801 || y > 9999)
                return 0;
            long lDate = FromDateTime(new DateTime(y, m, 1)) + (long)iDay - 1;
            if (lDate < MinValue.m_Date || lDate > MaxValue.m_Date)
                return 0;
            return (int)lDate;
        }

        /// <summary>
        /// Puts a two-digit year in the hundred years that start iWindow years before the current
        /// year (80 by default: the window runs from 80 years back to 19 years ahead).
        /// </summary>
        internal static int CenturyYear(int iTwoDigitYear, int iWindow)
        {
            int iNow = DateTime.Now.Year;
            int iStart = iNow - iWindow;
            int y = iStart - ((iStart % 100) + 100) % 100 + iTwoDigitYear;
            if (y < iStart)
                y += 100;
            return y;
        }

        /// <summary>The system date as a day number, moved by SETTODAY.</summary>
        public static int Today()
        {
            return FromDateTime(DateTime.Now) + s_TodayOffset;
        }

        /// <summary>
        /// Makes TODAY return the given day from now on (the machine's clock is left alone).
        /// </summary>
        public static void SetToday(int iDate)
        {
            s_TodayOffset = iDate - FromDateTime(DateTime.Now);
        }

        /// <summary>
        /// The time from a birth date to a base date as text: under 61 days "n DAYS", under 24
        /// months "n MOS", else "n YRS".
        /// </summary>
        public static string Age(int iBirthDate, int iBaseDate)
        {
            int iDays = iBaseDate - iBirthDate;
            if (iDays < 61)
                return iDays.ToString(CultureInfo.InvariantCulture) + " DAYS";
            int iMonths = (Year(iBaseDate) - Year(iBirthDate)) * 12 + Month(iBaseDate) - Month(iBirthDate);
            if (Day(iBaseDate) < Day(iBirthDate))
                iMonths--;
            if (iMonths < 24)
                return iMonths.ToString(CultureInfo.InvariantCulture) + " MOS";
            return (iMonths / 12).ToString(CultureInfo.InvariantCulture) + " YRS";
        }

        #endregion

        #region Operators and conversions

        public static implicit operator int(ClaDate d) { return d.m_Date; }
        public static explicit operator ClaDate(int i) { return new ClaDate(i); }
        public static explicit operator ClaDate(long l) { return new ClaDate((int)l); }
        public static explicit operator decimal(ClaDate d) { return d.m_Date; }
        public static explicit operator ClaDate(decimal d) { return new ClaDate((int)d); }
        public static explicit operator double(ClaDate d) { return d.m_Date; }
        public static explicit operator ClaDate(double d) { return new ClaDate((int)d); }
        public static explicit operator ClaDate(ClaTime t) { return new ClaDate((int)t); }
        public static explicit operator ClaDecimal(ClaDate d) { return new ClaDecimal(d.m_Date); }
        public static explicit operator ClaDate(ClaDecimal d) { return new ClaDate((int)d); }
        public static explicit operator DateTime(ClaDate d) { return ToDateTime(d.m_Date); }
        public static explicit operator ClaDate(DateTime dt) { return new ClaDate(dt); }

        public static bool operator ==(ClaDate a, ClaDate b) { return a.m_Date == b.m_Date; }
        public static bool operator !=(ClaDate a, ClaDate b) { return a.m_Date != b.m_Date; }
        public static bool operator ==(ClaDate a, int b) { return a.m_Date == b; }
        public static bool operator !=(ClaDate a, int b) { return a.m_Date != b; }
        public static bool operator ==(int a, ClaDate b) { return a == b.m_Date; }
        public static bool operator !=(int a, ClaDate b) { return a != b.m_Date; }
        public static ClaDate operator +(ClaDate a, int b) { return new ClaDate(a.m_Date + b); }
        public static ClaDate operator -(ClaDate a, int b) { return new ClaDate(a.m_Date - b); }
        public static int operator -(ClaDate a, ClaDate b) { return a.m_Date - b.m_Date; }

        #endregion

        #region Object members

        public override bool Equals(object obj)
        {
            if (obj is ClaDate)
                return ((ClaDate)obj).m_Date == m_Date;
            if (obj is int)
                return (int)obj == m_Date;
            return false;
        }

        public override int GetHashCode()
        {
            return m_Date;
        }

        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;
            if (obj is ClaDate)
                return m_Date.CompareTo(((ClaDate)obj).m_Date);
            return m_Date.CompareTo(Convert.ToInt32(obj, CultureInfo.InvariantCulture));
        }

        /// <summary>The day number as text.</summary>
        public override string ToString()
        {
            return m_Date.ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region IConvertible

        TypeCode IConvertible.GetTypeCode() { return TypeCode.Object; }
        bool IConvertible.ToBoolean(IFormatProvider provider) { return m_Date != 0; }
        byte IConvertible.ToByte(IFormatProvider provider) { return Convert.ToByte(m_Date); }
        char IConvertible.ToChar(IFormatProvider provider) { return Convert.ToChar(m_Date); }
        DateTime IConvertible.ToDateTime(IFormatProvider provider) { return (DateTime)this; }
        decimal IConvertible.ToDecimal(IFormatProvider provider) { return m_Date; }
        double IConvertible.ToDouble(IFormatProvider provider) { return m_Date; }
        short IConvertible.ToInt16(IFormatProvider provider) { return Convert.ToInt16(m_Date); }
        int IConvertible.ToInt32(IFormatProvider provider) { return m_Date; }
        long IConvertible.ToInt64(IFormatProvider provider) { return m_Date; }
        sbyte IConvertible.ToSByte(IFormatProvider provider) { return Convert.ToSByte(m_Date); }
        float IConvertible.ToSingle(IFormatProvider provider) { return m_Date; }
        string IConvertible.ToString(IFormatProvider provider) { return ToString(); }
        ushort IConvertible.ToUInt16(IFormatProvider provider) { return Convert.ToUInt16(m_Date); }
        uint IConvertible.ToUInt32(IFormatProvider provider) { return Convert.ToUInt32(m_Date); }
        ulong IConvertible.ToUInt64(IFormatProvider provider) { return Convert.ToUInt64(m_Date); }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            if (conversionType == typeof(ClaDate) || conversionType == typeof(object))
                return this;
            if (conversionType == typeof(DateTime))
                return (DateTime)this;
            return Convert.ChangeType(m_Date, conversionType, provider);
        }

        #endregion
    }
}
