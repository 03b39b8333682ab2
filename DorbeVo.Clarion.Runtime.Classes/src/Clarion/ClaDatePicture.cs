using System;
using System.Collections.Generic;
using System.Globalization;

namespace Clarion
{
    /// <summary>
    /// A date picture (@Dn) used to read what a user typed into a date entry, the way
    /// ClaTimePicture does for times: the typed fields are taken in the order the picture shows
    /// them (month-day-year, day-month-year or year-month-day), and the date is written back in
    /// the picture's own layout.
    /// </summary>
    internal class ClaDatePicture : ClaPicture
    {
        private static readonly string[] s_Months = { "JAN", "FEB", "MAR", "APR", "MAY", "JUN", "JUL", "AUG", "SEP", "OCT", "NOV", "DEC" };

        private int m_iFormat;
        private bool m_bTwoDigitYear;
        private char m_chSeparator = '/';

        public ClaDatePicture(string strValue, int iFormat, bool bTwoDigitYear, char chSeparator)
            : base(strValue)
        {
            m_iFormat = iFormat;
            m_bTwoDigitYear = bTwoDigitYear;
            m_chSeparator = chSeparator;

            m_eKind = EPictureKind.DATE;
        }

        /// <summary>The style number written in the picture: 6 for "@D6" or "@D06.".</summary>
        private int Style
        {
            get
            {
                string s = Value == null ? "" : Value;
                int i = 0;
                while (i < s.Length && (s[i] == '@' || s[i] == 'D' || s[i] == 'd'))
                    i++;
                if (i < s.Length && s[i] == '0')
                    i++;
                int iStyle = 0;
                while (i < s.Length && Char.IsDigit(s[i]))
                    iStyle = iStyle * 10 + (s[i++] - '0');
                return iStyle == 0 ? m_iFormat : iStyle;
            }
        }

        /// <summary>
        /// Reads the typed text as a date in this picture's field order. Fields may be split by
        /// any non-digit character; text of 6 or 8 digits alone is split by position. A month may
        /// be typed as a name (its first three letters). A missing year is the current year; a
        /// two-digit year falls in the hundred years that end 20 years from now. On success the
        /// date comes back formatted with the picture and bValid is true; otherwise "" and false.
        /// </summary>
        public string FormatEntryText(string strText, out bool bValid)
        {
            bValid = false;
            string s = "";
            if (strText == null)
                return s;
            strText = strText.Trim(' ');
            int iStyle = Style;
            int iDate = 0;

            if (iStyle == 17 || iStyle == 18)
            {
                DateTime dt;
                CultureInfo ci = iStyle == 17 ? CultureInfo.CurrentCulture : new CultureInfo("en-US");
                if (!DateTime.TryParse(strText, ci, DateTimeStyles.None, out dt))
                    return s;
                iDate = (ClaDate)dt;
            }
            else
            {
                // Field order of the style: 'M' month, 'D' day, 'Y' year.
                string strOrder;
                if (iStyle >= 5 && iStyle <= 8)
                    strOrder = "DMY";
                else if (iStyle >= 9 && iStyle <= 12)
                    strOrder = "YMD";
                else if (iStyle == 13 || iStyle == 14)
                    strOrder = "MY";
                else if (iStyle == 15 || iStyle == 16)
                    strOrder = "YM";
                else
                    strOrder = "MDY";

                List<string> fields = Split(strText);
                if (fields == null)
                    return s;
                if (fields.Count == 1 && IsDigits(fields[0]) && strOrder.Length == 3 && (fields[0].Length == 6 || fields[0].Length == 8))
                {
                    // No separators: two digits for each field, four for a long year.
                    string f = fields[0];
                    int iYearLen = f.Length - 4;
                    fields.Clear();
                    int iPos = 0;
                    foreach (char c in strOrder)
                    {
                        int iLen = c == 'Y' ? iYearLen : 2;
                        fields.Add(f.Substring(iPos, iLen));
                        iPos += iLen;
                    }
                }

                int iMonth = -1, iDay = 1, iYear = DateTime.Now.Year;
                if (fields.Count == strOrder.Length || (fields.Count == strOrder.Length - 1 && strOrder.Length == 3 && strOrder[2] == 'Y'))
                {
                    for (int i = 0; i < fields.Count; i++)
                    {
                        string f = fields[i];
                        switch (strOrder[i])
                        {
                            case 'M':
                                iMonth = IsDigits(f) ? int.Parse(f, CultureInfo.InvariantCulture) : MonthOf(f);
                                break;
                            case 'D':
                                if (!IsDigits(f))
                                    return s;
                                iDay = int.Parse(f, CultureInfo.InvariantCulture);
                                break;
                            case 'Y':
                                if (!IsDigits(f) || f.Length > 4)
                                    return s;
                                iYear = int.Parse(f, CultureInfo.InvariantCulture);
                                if (f.Length <= 2)
                                    iYear = ClaDate.CenturyYear(iYear, 80);
                                break;
                        }
                    }
                }
                else
                {
                    return s;
                }
                if (iMonth < 1 || iMonth > 12 || iYear < 1801 || iYear > 9999)
                    return s;
                if (iDay < 1 || iDay > DateTime.DaysInMonth(iYear, iMonth))
                    return s;
                iDate = ClaDate.Date(iMonth, iDay, iYear);
            }

            if (iDate < (int)ClaDate.MinValue || iDate > (int)ClaDate.MaxValue)
                return s;
            s = ClaString.Format(iDate, Value);
            bValid = true;
            return s;
        }

        /// <summary>
        /// Splits the text into runs of digits and runs of letters; anything else separates them.
        /// </summary>
        private static List<string> Split(string strText)
        {
            List<string> fields = new List<string>();
            int i = 0;
            while (i < strText.Length)
            {
                if (Char.IsDigit(strText[i]))
                {
                    int j = i;
                    while (j < strText.Length && Char.IsDigit(strText[j]))
                        j++;
                    fields.Add(strText.Substring(i, j - i));
                    i = j;
                }
                else if (Char.IsLetter(strText[i]))
                {
                    int j = i;
                    while (j < strText.Length && Char.IsLetter(strText[j]))
                        j++;
                    fields.Add(strText.Substring(i, j - i));
                    i = j;
                }
                else
                {
                    i++;
                }
            }
            return fields;
        }

        private static bool IsDigits(string s)
        {
            if (s.Length == 0)
                return false;
            foreach (char c in s)
                if (!Char.IsDigit(c))
                    return false;
            return true;
        }

        private static int MonthOf(string s)
        {
            if (s.Length < 3)
                return -1;
            string strStart = s.Substring(0, 3).ToUpperInvariant();
            for (int i = 0; i < s_Months.Length; i++)
                if (s_Months[i] == strStart)
                    return i + 1;
            return -1;
        }
    }
}
