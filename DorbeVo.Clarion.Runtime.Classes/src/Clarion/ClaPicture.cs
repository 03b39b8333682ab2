using System;
using System.Globalization;

namespace Clarion
{
    /// <summary>
    /// Holds a picture string and hands it back unchanged through Value and ToString; the
    /// subclasses below pass their picture text in through the string constructor.
    /// </summary>
    public class CObjectPicture
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, so ToString can then return null.
        /// </summary>
        protected string m_strValue;
        
        public CObjectPicture() { }
        public CObjectPicture(string strValue)
        {
            m_strValue = strValue;
        }

        public string Value
        {
            get { return m_strValue; }
            set { m_strValue = value; }
        }

        public override string ToString()
        {
            return m_strValue;
        }
    } // CObjectPicture


    /// <summary>
    /// Adds a kind tag to the picture string; this constructor does not set m_eKind, so each
    /// subclass assigns its own kind in its constructor.
    /// </summary>
    internal class ClaPicture : CObjectPicture
    {
        public enum EPictureKind : int
        {
            NUMERIC = 0,
            STRING,
            DATE,
            TIME,
            PATTERN,
            KEYIN
        };

        /// <summary>
        /// Defaults to 0, which is NUMERIC, until a subclass constructor assigns it.
        /// </summary>
        protected EPictureKind m_eKind;

        public ClaPicture(string strValue)
            : base(strValue)
        {
        } // ClaPicture
    }


    internal class ClaNumericPicture : ClaPicture
    {
        private char m_chGrouping;
        private int m_iDecimalDigits;
        private char m_chDecimalSeparator;
        private string m_strLeadingCurrency;
        private string m_strTrailingCurrency;
        private bool m_bLeadingMinus;
        private bool m_bTrailingMinus;
        private char m_chFill;
        private bool m_bParentheses;


        /// <summary>
        /// FormatEntryText calls StartsWith and EndsWith with both currency strings, so they must
        /// not be null; an empty currency string matches every text and strips nothing.
        /// </summary>
        public ClaNumericPicture(string strValue, char chGrouping, int iDecimalDigits,
            char chDecimalSeparator, string strLeadingCurrency, string strTrailingCurrency,
            bool bLeadingMinus, bool bTrailingMinus, char chFill, bool bParentheses)
            : base(strValue)
        {
            m_iDecimalDigits = iDecimalDigits;
            m_chGrouping = chGrouping;
            m_chDecimalSeparator = chDecimalSeparator;
            m_strLeadingCurrency = strLeadingCurrency;
            m_strTrailingCurrency = strTrailingCurrency;
            m_bLeadingMinus = bLeadingMinus;
            m_bTrailingMinus = bTrailingMinus;
            m_chFill = chFill;
            m_bParentheses = bParentheses;

            m_eKind = EPictureKind.NUMERIC;
        }

        /// <summary>
        /// Every rejection returns "" with bValid false, and only a successful Double.Parse sets
        /// bValid true. Example with leading currency "$", grouping ',' and separator '.':
        /// "$(1,234.5)" becomes "(1,234.5)", then negative "1,234.5", then "1234.5", then
        /// "-1234.5", which is parsed and passed to ClaString.Format with Value.
        /// </summary>
        public string FormatEntryText( string strText, out bool bValid )
        {
            bValid = false;
            string s = "";
            bool negative = false;

            // Fill characters are stripped only from the left, after spaces, so leading fill like
            // "***12" is accepted.
            strText = strText.Trim(' ').TrimStart(m_chFill);
                
            // Only one currency marker is removed, and before the sign checks, so "$-5" is read as
            // -5 while "-$5" keeps "$5" after the minus and then fails the digit check.
            if( strText.StartsWith( m_strLeadingCurrency ) ) {
                strText = strText.Substring( m_strLeadingCurrency.Length );
            }
            
            if( strText.EndsWith( m_strTrailingCurrency ) ) {
                strText = strText.Substring( 0, strText.Length - m_strTrailingCurrency.Length );
            }

            // Negative forms are checked in this order: parentheses, then a leading '-', then a
            // trailing '-'. "(5)" and "5-" both become negative. The stripped text is trimmed
            // again so "- 5" and "( 5 )" are accepted.
            if( strText.StartsWith( "(" ) && strText.EndsWith( ")" ) ) {
               // "()" has length 2 and so becomes "" here instead of reaching Substring with a
               // negative length.
               strText = (strText.Length > 2) ? strText.Substring( 1, strText.Length - 2 ).Trim(' ') : "" ;
               negative = true;
            }
            else if( strText.StartsWith( "-" ) ) {
               // A lone "-" becomes "", and a doubled sign such as "--5" leaves "-5", which the
               // digit check below rejects.
               strText = (strText.Length > 1) ? strText.Substring( 1 ).TrimStart(' ') : "" ;
               negative = true;
            }
            else if( strText.EndsWith( "-" ) ) {
               strText = (strText.Length > 1) ? strText.Substring( 0, strText.Length - 1 ).TrimEnd(' ') : "" ;
               negative = true;
            }
            
            // Grouping characters are removed anywhere, not only at group boundaries, so "1,2,3"
            // is read as 123.
            strText = strText.Trim(' ').Replace( m_chGrouping.ToString(), "" );

            int iDecimals = 0;
            // Any character other than a digit or the decimal separator rejects the whole entry;
            // char.IsDigit also passes non-ASCII decimal digits, and if Double.Parse refuses them
            // the catch below leaves bValid false.
            foreach(char ch in strText)
            {
                if( !char.IsDigit( ch ) && ch != m_chDecimalSeparator )
                {
                    return "";
                }
                else if( ch == m_chDecimalSeparator )
                {
                    ++iDecimals;
                }
            }
            // "1.2.3" has two separators and is rejected here, while a single separator may stand
            // anywhere, including at either end.
            if( iDecimals > 1 )
                return "";

            // A negative entry is refused unless the picture allows at least one negative form.
            if(negative && !m_bLeadingMinus && !m_bTrailingMinus && !m_bParentheses)
                return "";

            // Text that is empty after stripping, such as "$" or "()", is taken as zero.
            if( strText == "" )
                strText = "0";
            else
                if( negative )
                strText = "-" + strText;

            // Text that passes the checks can still fail to parse, such as a lone "." with
            // separator '.'; the catch then returns "" with bValid false.
            try 
            {
                // The decimal separator is checked against m_chDecimalSeparator and replaced with
                // '.' before parsing under en-US.
                s = ClaString.Format(Double.Parse(strText.Replace(m_chDecimalSeparator, '.'), new CultureInfo("en-US")),Value);
                bValid = true;
            }
            catch
            {

            }

            return s;
        }
    }

    /// <summary>
    /// Fits a run of typed digits into m_strPattern, where '#' and '&lt;' are digit slots and all
    /// other characters are copied literally.
    /// </summary>
    internal class ClaPatternPicture : ClaPicture
    {
        private string m_strPattern;
        private bool m_bBlank;

        public ClaPatternPicture(string strValue, string strPattern, bool bBlank)
            : base(strValue)
        {
            m_strPattern = strPattern;
            m_bBlank = bBlank;
            m_eKind = EPictureKind.PATTERN;
        }

        /// <summary>
        /// Only digits are accepted after trimming. Empty text is valid and yields the pattern with
        /// every slot defaulted, so "##-##" gives "00-00".
        /// </summary>
        public string FormatEntryText( string strText, out bool bValid )
        {
            bValid = false;
            string s = "";

            strText = strText.Trim(' ');

            foreach(char ch in strText)
            {
                if( !char.IsDigit( ch ) )
                {
                    return "";
                }
            }

            int iExpected = 0;

            // The count of '#' and '<' positions is the largest number of digits the pattern can
            // take.
            for( int iPos = 0; iPos < m_strPattern.Length;  ) {
                // The position is moved one past each slot found, so each slot is counted once and
                // the loop ends when IndexOfAny finds no more.
                iPos = m_strPattern.IndexOfAny( new char[]{'#', '<'}, iPos );
                if( iPos == -1 )
                    break;
                ++iPos;
                ++iExpected;
            }

            // With "##-##" there are four slots, so "12345" is rejected, while shorter input is
            // padded below.
            if( strText.Length > iExpected )
                return "";

            // Digits fill the pattern right to left. Unfilled '#' slots become '0' and unfilled
            // '<' slots become a space. For "##-##" and "12", the result is "00-12". Literal
            // pattern characters are copied unchanged.
            int iPosText = strText.Length - 1;
            // Filling from the right puts the last typed digit in the last slot, so short input is
            // aligned to the right of the pattern.
            for( int iPos = m_strPattern.Length - 1; iPos >= 0; --iPos ) 
            {
                char chPattern = m_strPattern[ iPos ];
                char c = chPattern;

                if( chPattern == '#' || chPattern == '<' ) 
                {
                    if( iPosText >= 0 ) 
                    {
                        if (chPattern == '#')
                        {
                            // A '#' slot shows the digit as typed, including '0'.
                            c = strText[ iPosText ];
                        }
                        else
                        {
                            // A '<' slot becomes a space for '0' and shows the digit otherwise.
                            c = strText[ iPosText ] == '0' ? ' ' : strText[ iPosText ];
                        }
                        --iPosText;
                    }
                    else 
                    {
                        c = (chPattern == '#') ? '0' : ' ';
                    }
                }

                // Prepending keeps pattern order while walking backwards, and the result always
                // has the pattern's length.
                s = c.ToString() + s;
            } //for
            bValid = true;
            return s;
        } //FormatEntryText
    }

    internal class ClaKeyInPicture : ClaPicture
    {
        private string m_strPattern;
        private bool m_bBlank;

        public ClaKeyInPicture(string strValue,string strPattern, bool bBlank)
            : base(strValue)
        {
            m_strPattern = strPattern;
            m_bBlank = bBlank;

            m_eKind = EPictureKind.KEYIN;
        }

        public string FormatEntryText( string strText, out bool bValid )
        {
            bValid = false;
            string s = "";

            bValid = true;
            return s;
        }
    }

    /// <summary>
    /// Reads hour, minutes, seconds and an optional AM/PM marker from typed text, rebuilds them as
    /// a fixed-width time string and formats the result with Value.
    /// </summary>
    internal class ClaTimePicture : ClaPicture
    {
        private bool m_bZeroFilled;
        private char m_chSeparator = ':';
        private int m_iFormat;

        public ClaTimePicture(string strValue, int iFormat, bool bZeroFilled, char chSepararor)
            : base(strValue)
        {
            m_bZeroFilled = bZeroFilled;
            m_chSeparator = chSepararor;
            m_iFormat = iFormat;

            m_eKind = EPictureKind.TIME;
        }

        /// <summary>
        /// Returns iPos unchanged when it already points at a digit, a letter or the end of the
        /// text; for "12:30" at position 2 it returns 3.
        /// </summary>
        private static int SkipMiscDelims( int iPos, string strExpr )
        {
            // Skips separators of any kind between fields but stops at letters, so the AM/PM
            // marker is not consumed.
            while(iPos < strExpr.Length && !char.IsDigit(strExpr[iPos]) && 
                !char.IsLetter(strExpr[iPos]))
                ++iPos;
            return iPos;
        }

        /// <summary>
        /// Each field takes at most two digits and needs no delimiter. Example "9.5 pm": hour "09",
        /// skip '.', minutes "05", skip ' ', seconds default "00", the 'p' is not skipped, marker
        /// "PM", giving "09:05:00PM".
        /// </summary>
        public string FormatEntryText( string strText, out bool bValid )
        {
            bValid = false;
            string s = "";

            string strHr = "";
            string strMin = "";
            string strSec = "";
            string strAMPM = "";

            strText = strText.Trim(' ');


            int iPos = 0;

            // Hour
            if( iPos < strText.Length && Char.IsDigit(strText[iPos]) )
                strHr += strText[iPos++];
            // A third digit is left for the minutes, so "123" is read as 12:03:00.
            if( iPos < strText.Length && Char.IsDigit(strText[iPos]) )
                strHr += strText[iPos++];
            // Text that does not begin with a digit, including empty text, is rejected, because
            // the hour is the only required field.
            if( strHr == "" )
                return "";
            else
                if( strHr.Length == 1 )
                strHr = "0" + strHr;

            iPos = SkipMiscDelims( iPos, strText );

            // Minutes
            if( iPos < strText.Length && Char.IsDigit(strText[iPos]) )
                strMin += strText[iPos++];
            if( iPos < strText.Length && Char.IsDigit(strText[iPos]) )
                strMin += strText[iPos++];
            // Missing minutes or seconds default to "00", so "7" is read as 07:00:00.
            if( strMin == "" )
                strMin = "00";
            else
                if( strMin.Length == 1 )
                strMin = "0" + strMin;

            iPos = SkipMiscDelims( iPos, strText );

            // Seconds
            if( iPos < strText.Length && Char.IsDigit(strText[iPos]) )
                strSec += strText[iPos++];
            if( iPos < strText.Length && Char.IsDigit(strText[iPos]) )
                strSec += strText[iPos++];
            if( strSec == "" )
                strSec = "00";
            else
                if( strSec.Length == 1 )
                strSec = "0" + strSec;


            iPos = SkipMiscDelims( iPos, strText );

            // AM/PM
            if( iPos + 1 < strText.Length ) 
            {
                if( ( strText[iPos] == 'A' || strText[iPos] == 'a' || 
                    strText[iPos] == 'P' || strText[iPos] == 'p' ) &&
                    ( strText[iPos+1] == 'M' || strText[iPos+1] == 'm' ) )
                {
                    strAMPM = strText[iPos].ToString().ToUpper() + "M";
                    iPos += 2;
                }
            }

            // Any unread text rejects the entry, such as an unknown letter or a fourth field: in
            // "1:2:3:4" the "4" is left over.
            if( iPos < strText.Length )
                return "";

            try 
            {
                String strFormat = strHr + ":" + strMin + ":" + strSec + strAMPM;
                // The text is rebuilt as "hh:mm:ss" with an optional "AM"/"PM", then deformatted
                // with a 24-hour or 12-hour mask. Range errors such as hour 25 are left to
                // Deformat or Int32.Parse, and any exception is swallowed with bValid left false.
                String strMask = strAMPM == "" ? "@T4" : "@T6";
                // The deformatted value is parsed as an integer before being formatted with Value,
                // so a non-numeric result also ends in the catch.
                s = ClaString.Format(Int32.Parse(ClaString.Deformat( strFormat, strMask )), Value);
                bValid = true;
            }
            catch
            {

            }
            return s;
        } //FormatEntryText
    }
} //namespace
