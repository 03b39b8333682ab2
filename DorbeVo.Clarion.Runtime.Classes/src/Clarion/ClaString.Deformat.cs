/*
 * Turns a value shown through a picture string ('@' plus a type letter: N numeric, E scientific, S
 * string, D date, T time, P or K pattern) back into its raw stored text, and reports through
 * bValid whether the text was accepted. Each type letter first parses its own picture token by
 * token, usually returning an empty result for a malformed picture, and then parses the value
 * against the settings it found. When bEntryControl is set, the N, D and T branches first pass the
 * typed text to ClaNumericPicture, ClaDatePicture or ClaTimePicture, whose FormatEntryText
 * normalizes it and decides validity before the common parse runs. Dates come back as the serial
 * number from ClaDate.Date, times as hundredths of a second plus one, and N and S results as digit
 * strings with an optional '-' and '.'. The date branch also calls Format and the two-argument
 * Deformat to render again text that was read under a fallback picture.
 */
using System;
using System.Globalization;

namespace Clarion
{
    public partial class ClaString
    {
        /// <summary>
        /// Returns the raw value and sets bValid. An empty string with bValid false means the
        /// picture or the entry was rejected, but several other exits return "0" or "-1" and also
        /// leave bValid false, so callers must check bValid and not only the text. bEntryControl
        /// selects the stricter parsing used for typed input.
        /// </summary>
        public static string Deformat(string strValue, string strPicture, out bool bValid, bool bEntryControl)
        {
            // Starts out false, so every early return below reports failure unless its branch sets
            // it to true.
            bValid = false;

            // Null for either argument raises an explicit NullReferenceException before any other
            // work. Empty strings are allowed and reach the picture length check.
            if (strValue == null || strPicture == null)
            {
                throw new NullReferenceException();
            }

            // Only trailing blanks are removed here. Leading blanks stay, because the pattern,
            // date and time readers walk the value by character position.
            strValue = strValue.TrimEnd(new Char[] { ' ' });
            strPicture = strPicture.TrimEnd(new Char[] { ' ' });

            // A picture needs at least '@' and a type letter, as in "@N". Anything shorter, or not
            // starting with '@', is rejected with an empty result.
            if (strPicture.Length < 2)
            {
                return "";
            }

            if (strPicture[0] != '@')
            {
                return "";
            }

            // All locals are declared up front and shared by the branches. Each branch assigns
            // what it uses before reading it.
            string strDigits;
            int DSize;
            bool bSignLeft;
            bool bSignRight;
            bool bBrackets;
            string strLeft;
            string strRight;
            char floatFillChar;
            char Seperator;
            char DecSymbol;
            string strDecSize;
            int DecSize;
            bool leadingZeroAfterDecimal;
            bool bBlank;
            int iChIx;
            ClaNumericPicture objClaStringNumber;
            string strEntryText;
            string strGoodIntegerString;
            bool bNegative;
            bool bMinusFound;
            bool bFastPath;
            int iStringToNumberIndex;
            int iOutputNumeral;
            char Ch;
            char CIdx;
            string strExpoLength;
            int iExpoLength;
            string strMantissaSize;
            int iMantissaSize;
            char ExponentSymbol;
            char MantissaSeparator;
            bool bMantissaEmptyIfZeroValue;
            int iMantDigits;
            int iOutputDigits;
            char strValueCharIterator;
            int iLength;
            string strDateSeperatorSize;
            int iDateSeperatorSize;
            char dc;
            char DateSeperatorChar;
            bool bTwoDigitFixedYear;
            string strDateCenturyLimitSize;
            ClaDatePicture objClaStringDate;
            string strFormatEntryText;
            string strMonthDateHolder;
            string strDateMonthHolder;
            string strDateYearHolder;
            int iDateOutMonthDay;
            int iDateOutDay;
            int iDateOutYear;
            int iCurrentYear;
            int iDateOutput;
            DateTime objNetDateOutputHolder;
            string strIDotZ;
            string strTimeSeperatorSize;
            int iTimeSeperatorSize;
            bool bTwoDigitFixedHour;
            char TimeSeperatorChar;
            ClaTimePicture objClaStringTime;
            string strTimeHourHolder;
            string strTimeMinuteHolder;
            string strTimeSecondHolder;
            int iOutputHour;
            int iOutputMinute;
            int iOutputSecond;
            DateTime objNetTimeOutputHolder;
            int iTimeOutput;
            bool bIncludesZeroValue;
            string strPattern;
            bool bFirstBlank;
            bool bMismatch;
            char Ch1;

            // The type letter matches in either case. A letter with no case here falls through to
            // the empty return at the end of the method.
            switch (strPicture[1])
            {
                // Numeric picture. The token reads below run in a fixed order: an optional left
                // currency ('$' or text between '~'), an optional leading '-' or '(', an optional
                // fill character, the width digits, an optional grouping separator, an optional
                // decimal symbol with its count, an optional trailing '-' or ')', an optional
                // right currency and an optional 'B'. Characters left unread after the 'B'
                // position reject the picture.
                case 'N':
                case 'n':
                    // Width digits are appended to "0" so that int.Parse always gets a number.
                    // "@N" with no digits yields width 0, and the check below rejects it.
                    strDigits = "0";
                    DSize = 0;
                    bSignLeft = false;
                    bSignRight = false;
                    bBrackets = false;
                    strLeft = "";
                    strRight = "";
                    // '\0' means no fill character. The fast path below uses this to decide
                    // whether digit groups are checked.
                    floatFillChar = '\0';
                    // Defaults are ',' between thousands and '.' before decimals, until the
                    // picture says otherwise.
                    Seperator = ',';
                    DecSymbol = '.';
                    strDecSize = "0";
                    DecSize = 0;
                    leadingZeroAfterDecimal = false;
                    bBlank = false;

                    //Start of Picture Token Loop

                    iChIx = 2;
                    // Left currency: '$' is taken as one character, while '~' collects everything
                    // up to the next '~'.
                    if (iChIx < strPicture.Length)
                    {
                        if (strPicture[iChIx] == '$')
                        {
                            strLeft = strLeft + strPicture[iChIx++];
                        }
                        else if (strPicture[iChIx] == '~')
                        {
                            for (iChIx++; iChIx < strPicture.Length && strPicture[iChIx] != '~'; iChIx++)
                            {
                                strLeft = strLeft + strPicture[iChIx];
                            }

                            // Steps over the closing '~'. If there was none, the index moves past
                            // the end and every later test sees an exhausted picture.
                            iChIx++;
                        }
                    }

                    if (iChIx < strPicture.Length)
                    {
                        // The post-increment inside the test consumes the sign character whichever
                        // of the two it is. A leading '(' later requires a matching ')'.
                        if (strPicture[iChIx] == '-' || strPicture[iChIx] == '(')
                        {
                            if (strPicture[iChIx++] == '(')
                            {
                                bBrackets = true;
                            }
                            else
                            {
                                bSignLeft = true;
                            }
                        }
                    }

                    if (iChIx < strPicture.Length)
                    {
                        // Fill character: '_' stands for a blank fill, while '*' and '0' are kept
                        // as written.
                        if (strPicture[iChIx] == '*' || strPicture[iChIx] == '_' || strPicture[iChIx] == '0')
                        {
                            if (strPicture[iChIx] == '_')
                            {
                                floatFillChar = ' ';
                            }
                            else
                            {
                                floatFillChar = strPicture[iChIx];
                            }

                            iChIx++;
                        }
                    }

                    // Width digits, e.g. "@N9.2" gives strDigits "09" and DSize 9.
                    for (; iChIx < strPicture.Length && Char.IsDigit(strPicture[iChIx]); iChIx++)
                    {
                        strDigits = strDigits + strPicture[iChIx];
                    }    

                    DSize = int.Parse(strDigits);
                    
                    if (DSize == 0)
                    {
                        return "";
                    }

                    if (iChIx < strPicture.Length)
                    {
                        // A grouping separator is recognized here. '.' counts only when no digit
                        // follows it, because a '.' followed by digits is the decimal symbol, as
                        // in "@N9.2". '-' and '_' also count.
                        if ((strPicture[iChIx] == '.' && ((iChIx + 1) >= strPicture.Length || ( ((iChIx + 1) < strPicture.Length) && !Char.IsDigit(strPicture[iChIx + 1]) ))) || (strPicture[iChIx] == '-' || strPicture[iChIx] == '_'))
                        {
                            if (strPicture[iChIx] == '-')
                            {
                                // A '-' at the end of the picture, or just before a right currency
                                // or 'B', is a trailing sign rather than a separator. For example,
                                // "@N9-" sets bSignRight.
                                if ((iChIx + 1) == strPicture.Length || strPicture[iChIx + 1] == '$' || strPicture[iChIx + 1] == '~' || strPicture[iChIx + 1] == 'B' || strPicture[iChIx + 1] == 'b')
                                {
                                    bSignRight = true;
                                }
                                else
                                {
                                    // Otherwise the '-' becomes the grouping separator.
                                    if (strPicture[iChIx] == '_')
                                    {
                                        Seperator = ' ';
                                    }
                                    else
                                    {
                                        Seperator = strPicture[iChIx];
                                    }
                                }
                            }
                            else
                            {
                                // '_' means a blank separator. A '.' reaching here becomes the
                                // separator as written.
                                if (strPicture[iChIx] == '_')
                                {
                                    Seperator = ' ';
                                }
                                else
                                {
                                    Seperator = strPicture[iChIx];
                                }
                            }

                            // Consumes the separator or trailing-sign character so the decimal
                            // test starts on the next one.
                            iChIx++;
                        }
                    }

                    if (iChIx < strPicture.Length)
                    {
                        // Decimal symbol: '.' and 'v' are used as written, and '`' stands for a
                        // comma.
                        if (strPicture[iChIx] == '.' || strPicture[iChIx] == '`' || strPicture[iChIx] == 'v')
                        {
                            if (strPicture[iChIx] == '`')
                            {
                                DecSymbol = ',';

                                // When '`' makes ',' the decimal symbol and the ',' default
                                // separator is still in place, the flag switches grouping to '.'
                                // once parsing ends. So "@N9`2" groups with '.' and splits
                                // decimals with ','.
                                if (Seperator == ',')
                                {
                                    leadingZeroAfterDecimal = true;
                                }
                            }
                            else
                            {
                                DecSymbol = strPicture[iChIx];
                            }

                            iChIx++;

                            for (; iChIx < strPicture.Length && Char.IsDigit(strPicture[iChIx]); iChIx++)
                            {
                                strDecSize = strDecSize + strPicture[iChIx];
                            }
                            // Decimal count, parsed from "0" plus the digits, so a bare decimal
                            // symbol gives 0.
                            DecSize = int.Parse(strDecSize);

                            //REJECT ENTIRE INCORRECT PICTURE FORMAT STRING
                            if (DecSize >= DSize)
                            {
                                // Decimals must leave at least one integer position. For example,
                                // "@N2.2" has DecSize 2 and DSize 2 and is rejected.
                                return "";
                            }
                        }
                    }

                    // Trailing sign: ')' is accepted only after a leading '(', and '-' only when
                    // there was no leading '-'. A leading '(' without a closing ')' rejects the
                    // picture.
                    if (iChIx < strPicture.Length && (strPicture[iChIx] == '-' || strPicture[iChIx] == ')'))
                    {
                        if (strPicture[iChIx++] == ')')
                        {
                            if (!bBrackets)
                            {
                                return "";
                            }
                        }
                        else
                        {
                            if (bSignLeft)
                            {
                                return "";
                            }

                            bSignRight = true;
                        }
                    }
                    else if (bBrackets)
                    {
                        return "";
                    }

                    // Right currency, read the same way as the left one. The check below allows
                    // only one side to carry a currency.
                    if (iChIx < strPicture.Length)
                    {
                        if (strPicture[iChIx] == '$')
                        {
                            strRight = strRight + strPicture[iChIx++];
                        }
                        else if (strPicture[iChIx] == '~')
                        {
                            for (iChIx++; iChIx < strPicture.Length && strPicture[iChIx] != '~'; iChIx++)
                            {
                                strRight = strRight + strPicture[iChIx];
                            }
                            iChIx++;
                        }

                        //BOTH USED -> BAD PICTURE FORMAT
                        if (strLeft.Length > 0 && strRight.Length > 0)
                        {
                            return "";
                        }
                    }

                    //BLANK WHEN ZERO FLAG
                    if (iChIx < strPicture.Length)
                    {
                        // 'B' in either case marks blank-when-zero. Here it makes an all-blank
                        // value read as a valid "0".
                        if (strPicture[iChIx] == 'B' || strPicture[iChIx] == 'b')
                        {
                            bBlank = true;
                        }
                    }

                    // Steps past the current position whether or not it held 'B'. The check below
                    // therefore rejects the picture only when characters remain after that
                    // position.
                    ++iChIx;

                    if (iChIx < strPicture.Length)
                    {
                        //END OF PICTURE - REJECT ENTIRE PICTURE FORMAT STRING
                        return "";
                    }

                    if (leadingZeroAfterDecimal)
                    {
                        Seperator = '.';
                    }

                    if (bEntryControl)
                    {
                        // Entry control: ClaNumericPicture receives every parsed setting, and
                        // FormatEntryText rewrites the typed text into the picture's layout. Only
                        // accepted text replaces the value, and a rejected entry ends here with
                        // bValid false.
                        objClaStringNumber = new ClaNumericPicture(strPicture, Seperator, DecSize, DecSymbol, strLeft, strRight, bSignLeft, bSignRight, floatFillChar, bBrackets);

                        strEntryText = objClaStringNumber.FormatEntryText(strValue, out bValid);

                        if (bValid)
                        {
                            strValue = strEntryText;
                        }

                        //REJECT ENTRY
                        if (!bValid)
                        {
                            return "";
                        }
                    }

                    //BLANK WHEN ZERO -AND- EMPTY SOURCE => "0"
                    if (bBlank && strValue.Trim().Length == 0)
                    {
                        // One of only two numeric exits that set bValid. Without 'B', a blank
                        // value goes through the parsing below.
                        bValid = true;
                        return "0";
                    }

                    //==============================================================
                    //START OF STRING-TO-NUMBER CONVERSION (VIA LENGTH)
                    //==============================================================

                    strGoodIntegerString = "";

                    // Two readers follow. A fast path reads the value right to left when its
                    // trimmed length fits the width. A looser scan runs when any fast-path check
                    // fails. Only the fast path reports success.
                    iStringToNumberIndex = 0;
                    bNegative = false;
                    bMinusFound = false;

                    // The value is trimmed at both ends and padded on the left to the width, so
                    // every fast-path index counts back from position DSize - 1.
                    strValue = strValue.TrimStart(new Char[] { ' ' });
                    strValue = strValue.TrimEnd(new Char[] { ' ' });

                    if (strValue.Length < DSize)
                    {
                        strValue = strValue.PadLeft(DSize, ' ');
                    }

                    // A value longer than the width cannot be read by position and goes straight
                    // to the scan.
                    bFastPath = (DSize == strValue.Length);

                    //LEFT SYMBOL COMPATIBILITY
                    if (bFastPath && strLeft.Length != 0)
                    {
                        // The left currency is compared ignoring case and leading blanks. A value
                        // without it leaves the fast path.
                        if (strValue.ToUpper().TrimStart(new Char[] { ' ' }).StartsWith(strLeft.ToUpper()) == false)
                        {
                            bFastPath = false;
                        }
                    }

                    // A trailing '-' or ')' must match the sign style the picture declares. When
                    // it does, bNegative records it and every later read starts one position
                    // further left.
                    if (bFastPath && (strValue[DSize - 1] == '-' || strValue[DSize - 1] == ')'))
                    {
                        if ((!(bSignRight && strValue[DSize - 1] == '-')) && (!(bBrackets && strValue[DSize - 1] == ')')))
                        {
                            bFastPath = false;
                        }
                        else
                        {
                            bNegative = true;
                        }
                    }

                    //RIGHT SYMBOL COMPATIBILITY
                    if (bFastPath && strRight.Length != 0)
                    {
                        // The right currency is compared ignoring case and trailing blanks. Its
                        // length also shifts the decimal reads to the left.
                        if (strValue.ToUpper().TrimEnd(new Char[] { ' ' }).EndsWith(strRight.ToUpper()) == false)
                        {
                            bFastPath = false;
                        }
                    }

                    //TAKE THE DECIMAL DIGITS FROM THE BACK-END OF THE STRING
                    if (bFastPath)
                    {
                        // Reads exactly DecSize digits leftward, starting just before any trailing
                        // sign and right currency, and prepends each so they keep their order. Any
                        // non-digit leaves the fast path.
                        for (iStringToNumberIndex = 0; iStringToNumberIndex != DecSize; iStringToNumberIndex++)
                        {
                            CIdx = strValue[DSize - 1 - iStringToNumberIndex - (bNegative ? 1 : 0) - ((strRight.Length == 0) ? 0 : strRight.Length)];

                            if (!Char.IsDigit(CIdx))
                            {
                                bFastPath = false;
                                break;
                            }

                            strGoodIntegerString = CIdx.ToString() + strGoodIntegerString;
                        }
                    }

                    if (bFastPath)
                    {
                        // After the loop iStringToNumberIndex equals DecSize, so this points at
                        // the character just left of the decimal digits, where the decimal symbol
                        // must sit.
                        iStringToNumberIndex = DSize - 1 - iStringToNumberIndex - (bNegative ? 1 : 0) - ((strRight.Length == 0) ? 0 : strRight.Length);

                        //THE DECIMAL SYMBOL MUST BE PRESENT EXACTLY WHEN THE PICTURE HAS DECIMALS
                        if ((DecSize > 0 && strValue[iStringToNumberIndex] != DecSymbol) || (DecSize == 0 && strValue[iStringToNumberIndex] == DecSymbol))
                        {
                            bFastPath = false;
                        }
                    }

                    if (bFastPath)
                    {
                        // The decimal symbol is always emitted as '.', whatever the picture uses.
                        // So "12,50" under "@N9`2" ends in "12.50".
                        if (strValue[iStringToNumberIndex] == DecSymbol)
                        {
                            strGoodIntegerString = "." + strGoodIntegerString;
                            --iStringToNumberIndex;
                        }

                        // Counts digits since the last group boundary. Each accepted separator
                        // resets it.
                        iOutputNumeral = 0;

                        // Integer digits are read right to left. Without a fill character, each
                        // full group of three must be followed, going left, by the separator with
                        // a digit beyond it. E.g. under "@N9.2", "1,234.56" is padded to "
                        // 1,234.56" and yields "01234.56", the padding blank becoming '0'.
                        for (; iStringToNumberIndex >= 0; --iStringToNumberIndex)
                        {
                            Ch = strValue[iStringToNumberIndex];

                            // The group check runs only when there is no fill character and three
                            // digits have been read since the last reset.
                            if (floatFillChar == '\0' && iOutputNumeral == 3)
                            {
                                if (Char.IsDigit(Ch))
                                {
                                    // Under entry control, a fourth digit with no separator before
                                    // it leaves the fast path. Otherwise the digit is accepted and
                                    // the count restarts.
                                    if (bEntryControl)
                                    {
                                        bFastPath = false;
                                        break;
                                    }

                                    strGoodIntegerString = Ch.ToString() + strGoodIntegerString;
                                    iOutputNumeral = 0;
                                }

                                // A separator counts only when a digit lies to its left. It
                                // produces no output, and the next group starts.
                                if (Ch == Seperator && iStringToNumberIndex - 1 >= 0 && Char.IsDigit(strValue[iStringToNumberIndex - 1]))
                                {
                                    iOutputNumeral = 0;
                                    continue;
                                }

                                // Outside entry control, any other character after a full group,
                                // including blanks and signs, is passed over without output.
                                if (!bEntryControl)
                                {
                                    continue;
                                }

                                break;
                            }

                            if (Char.IsDigit(Ch))
                            {
                                strGoodIntegerString = Ch.ToString() + strGoodIntegerString;
                                iOutputNumeral = (iOutputNumeral + 1);
                            }
                            else
                            {
                                // Under entry control the first non-digit ends the integer part.
                                // Without it, blanks become '0' digits, and '(' or a left '-' marks
                                // a negative.
                                if (bEntryControl)
                                {
                                    break;
                                }
                                
                                if (Ch == ' ')
                                {
                                    strGoodIntegerString = "0" + strGoodIntegerString;
                                }

                                if (Ch == '(' || (Ch == '-' && bSignLeft))
                                {
                                    bNegative = true;
                                }
                            }
                        }
                    }

                    if (bFastPath)
                    {
                        //SKIP THE FILL CHARACTERS
                        while (iStringToNumberIndex >= 0 && floatFillChar != '\0' && strValue[iStringToNumberIndex] == floatFillChar)
                        {
                            --iStringToNumberIndex;
                        }

                        // Only an entry-controlled read stops before position 0, because outside
                        // entry control the loop above runs down to -1. The character it stopped
                        // on, after any fill characters, may be a leading sign.
                        if (iStringToNumberIndex >= 0)
                        {
                            // A leading '-' or '(' must match the picture's leading sign style, or
                            // the fast path is dropped for the scan.
                            if (strValue[iStringToNumberIndex] == '-' || strValue[iStringToNumberIndex] == '(')
                            {
                                if ((!(bSignLeft && strValue[iStringToNumberIndex] == '-')) && (!(bBrackets && strValue[iStringToNumberIndex] == '(')))
                                {
                                    bFastPath = false;
                                }
                                else
                                {
                                    bMinusFound = true;
                                }
                            }
                        }
                    }

                    if (bFastPath)
                    {
                        // Either a trailing or a leading sign makes the result negative. A value
                        // carrying both still gets a single '-'.
                        if (bNegative || bMinusFound)
                        {
                            strGoodIntegerString = "-" + strGoodIntegerString;
                        }

                        // Together with the blank-with-'B' case, the only numeric exit that sets
                        // bValid after the picture is parsed.
                        bValid = true;
                        return strGoodIntegerString;
                    }

                    //================================================
                    //START OF STRING-TO-NUMBER CONVERSION (VIA SCAN)
                    //================================================

                    strGoodIntegerString = "";

                    // Scan reader: rebuilds the number from scratch with looser rules. It never
                    // sets bValid, so even a usable result reports failure.
                    iStringToNumberIndex = 0;

                    bNegative = false;

                    if (strLeft.Length > 0)
                    {
                        // Unlike the fast path, this match is case-sensitive. A value that needed
                        // padding now starts with blanks and will not match here, but the skip
                        // loop below passes over such characters anyway.
                        if (strValue.StartsWith(strLeft))
                        {
                            iStringToNumberIndex = iStringToNumberIndex + strLeft.Length;
                        }
                    }

                    // Nothing left after the currency reads as "0", still with bValid false.
                    if (!(iStringToNumberIndex < strValue.Length))
                    {
                        return "0";
                    }

                    // Skips leading characters that are neither digits nor '-' or '(', looking
                    // only within the first DSize positions.
                    while (iStringToNumberIndex < strValue.Length && iStringToNumberIndex < DSize && !Char.IsDigit(strValue[iStringToNumberIndex]) && strValue[iStringToNumberIndex] != '-' && strValue[iStringToNumberIndex] != '(')
                    {
                        iStringToNumberIndex++;
                    }

                    if (iStringToNumberIndex < strValue.Length && iStringToNumberIndex < DSize)
                    {
                        // A leading sign is honoured only in the style the picture declares.
                        if ((bBrackets && strValue[iStringToNumberIndex] == '(') || (bSignLeft && strValue[iStringToNumberIndex] == '-'))
                        {
                            bNegative = true;
                            iStringToNumberIndex++;
                        }
                    }

                    // Collects digits, turns blanks into '0' and marks '(' as negative, stopping
                    // at the first '-' or at position DSize. Separators and the decimal symbol are
                    // not copied. For example, under "@N4" the value "12345" is longer than the
                    // width and reads as "1234".
                    while (iStringToNumberIndex < strValue.Length && iStringToNumberIndex < DSize && strValue[iStringToNumberIndex] != '-')
                    {
                        Ch = strValue[iStringToNumberIndex];

                        if (Char.IsDigit(Ch))
                        {
                            strGoodIntegerString += Ch;
                        }

                        if (strValue[iStringToNumberIndex] == ' ')
                        {
                            strGoodIntegerString = strGoodIntegerString + "0";
                        }

                        if (strValue[iStringToNumberIndex] == '(')
                        {
                            bNegative = true;
                        }

                        ++iStringToNumberIndex;
                    }

                    // A '-' where the digit run stopped counts as a sign only for a picture with a
                    // trailing sign.
                    if (bSignRight && iStringToNumberIndex < strValue.Length && iStringToNumberIndex < DSize && strValue[iStringToNumberIndex] == '-')
                    {
                        bNegative = true;
                        ++iStringToNumberIndex;
                    }

                    if (bNegative)
                    {
                        strGoodIntegerString = "-" + strGoodIntegerString;
                    }

                    // A lone "-" reads as zero.
                    if (strValue.Length == 0 || strValue == "-")
                    {
                        return "0";
                    }

                    // Returned with bValid still false.
                    return strGoodIntegerString;

                // Scientific picture: width digits, then optional symbols with the mantissa digit
                // count, then an optional 'B'. The readers below accept ExponentSymbol between
                // groups of three integer digits and strip it out. MantissaSeparator is the
                // decimal point inside the mantissa and is emitted as '.'.
                case 'E':
                case 'e':

                    //================================================================
                    //START OF STRING-TO-NUMBER CONVERSION (VIA PICTURE EXP + MANTISSA)
                    //================================================================

                    strExpoLength = "0";
                    // Width digits are appended to "0", so int.Parse always gets a number.
                    iExpoLength = 0;

                    strMantissaSize = "0";
                    iMantissaSize = 0;

                    MantissaSeparator = '.';
                    ExponentSymbol = ',';

                    bMantissaEmptyIfZeroValue = false;

                    iStringToNumberIndex = 2;

                    for (; iStringToNumberIndex < strPicture.Length && Char.IsDigit(strPicture[iStringToNumberIndex]); iStringToNumberIndex++)
                    {
                        strExpoLength += strPicture[iStringToNumberIndex];
                    }

                    if (strExpoLength.Length == 0)
                    {
                        return "0";
                    }
                    
                    iExpoLength = int.Parse(strExpoLength);

                    // Widths under 7 are refused with "0" and bValid false.
                    if (iExpoLength < 7)
                    {
                        return "0";
                    }

                    if (iStringToNumberIndex < strPicture.Length)
                    {
                        // A single remaining character becomes the mantissa separator. '`' means a
                        // ',' decimal point with '.' between groups. '.' keeps '.' as the decimal
                        // point with ',' between groups, or with '.' for both when doubled as in
                        // "@E12..4". Any other character becomes the mantissa separator, unless a
                        // '.' follows it, in which case that character groups and '.' is the
                        // decimal point.
                        if ((iStringToNumberIndex + 1) >= strPicture.Length)
                        {
                            MantissaSeparator = strPicture[iStringToNumberIndex++];
                        }
                        else if (strPicture[iStringToNumberIndex] == '`')
                        {
                            iStringToNumberIndex++;
                            MantissaSeparator = ',';
                            ExponentSymbol = '.';
                        }
                        else if (strPicture[iStringToNumberIndex] == '.')
                        {
                            if (strPicture[iStringToNumberIndex + 1] == '.')
                            {
                                ExponentSymbol = '.';
                                iStringToNumberIndex++;
                            }

                            iStringToNumberIndex++;
                        }
                        else
                        {
                            MantissaSeparator = strPicture[iStringToNumberIndex++];

                            if (strPicture[iStringToNumberIndex] == '.')
                            {
                                ExponentSymbol = MantissaSeparator;
                                MantissaSeparator = '.';

                                iStringToNumberIndex++;
                            }
                        }

                        for (; iStringToNumberIndex < strPicture.Length && Char.IsDigit(strPicture[iStringToNumberIndex]); iStringToNumberIndex++)
                        {
                            strMantissaSize += strPicture[iStringToNumberIndex];
                        }

                        // Mantissa digit count, again parsed from "0" plus the digits.
                        iMantissaSize = int.Parse(strMantissaSize);

                        // The width must leave room for the mantissa plus 7 more positions. For
                        // example, "@E12.6" is refused because 12 < 13.
                        if (iExpoLength < (iMantissaSize + 7))
                        {
                            return "0";
                        }

                        if (iStringToNumberIndex < strPicture.Length)
                        {
                            // 'B' is recognized only as the last picture character, and only when
                            // something follows the mantissa digits.
                            if (strPicture[strPicture.Length - 1] == 'B' || strPicture[strPicture.Length - 1] == 'b')
                            {
                                bMantissaEmptyIfZeroValue = true;
                            }
                        }
                    }

                    int iCalcSize;
                    iCalcSize = 0;

                    // A mantissa of more than three digits also needs one position per full group
                    // of three. E.g. "@E15.6" gives iCalcSize 2 and needs 6 + 7 + 2 = 15
                    // positions, which it has.
                    if (iMantissaSize > 3)
                    {
                        iCalcSize = (iMantissaSize - (iMantissaSize % 3)) / 3;
                    }

                    if (iExpoLength < (iMantissaSize + 7 + iCalcSize))
                    {
                        return "0";
                    }

                    // '_' as the group symbol stands for a blank.
                    if (ExponentSymbol == '_')
                    {
                        ExponentSymbol = ' ';
                    }

                    // With 'B', an all-blank value is a valid zero.
                    if (bMantissaEmptyIfZeroValue && strValue.Trim().Length == 0)
                    {
                        bValid = true;
                        return "0";
                    }

                    strValue = strValue.TrimStart(new Char[] { ' ' });
                    strValue = strValue.TrimEnd(new Char[] { ' ' });

                    // Padding to the width lets the fast-path test check the exact layout by
                    // length.
                    if (strValue.Length < iExpoLength)
                    {
                        strValue = strValue.PadLeft(iExpoLength, ' ');
                    }

                    // Fast path: the value exactly fills the width and ends in 'E' (either case),
                    // a sign and three exponent digits. The mantissa is then checked from right to
                    // left.
                    if (iExpoLength == strValue.Length && (Char.IsDigit(strValue[strValue.Length - 1]) && Char.IsDigit(strValue[strValue.Length - 2]) && Char.IsDigit(strValue[strValue.Length - 3])) && (strValue[strValue.Length - 4] == '-' || strValue[strValue.Length - 4] == '+') && strValue.ToUpper()[strValue.Length - 5] == 'E')
                    {
                        // The padding is dropped again, so the fast path's result carries no
                        // blanks.
                        strValue = strValue.TrimStart(new Char[] { ' ' });

                        iMantDigits = 0;
                        // Starts just left of the 'E' and counts the trailing digits, which are
                        // the fraction digits when a decimal point lies to their left.
                        iStringToNumberIndex = (strValue.Length - 6);

                        while (iStringToNumberIndex >= 0 && Char.IsDigit(strValue[iStringToNumberIndex]))
                        {
                            iStringToNumberIndex--;
                            iMantDigits++;
                        }

                        // Proceeds only if the digit run stopped on the decimal point or a group
                        // symbol, or if it covered the whole mantissa with exactly the expected
                        // count.
                        if ((iStringToNumberIndex >= 0 || iMantDigits == iMantissaSize) && !(iStringToNumberIndex >= 0 && strValue[iStringToNumberIndex] != MantissaSeparator && strValue[iStringToNumberIndex] != ExponentSymbol))
                        {
                            bFastPath = true;

                            // Fraction digits do not count against the mantissa size, so the count
                            // restarts for the integer part. The fast path therefore expects
                            // iMantissaSize integer digits.
                            if (iStringToNumberIndex >= 0 && strValue[iStringToNumberIndex] == MantissaSeparator)
                            {
                                iMantDigits = 0;
                                iStringToNumberIndex--;
                            }
                            else if (iStringToNumberIndex >= 0 && strValue[iStringToNumberIndex] == ExponentSymbol && iMantDigits != 3 && !(iStringToNumberIndex - 1 >= 0 && Char.IsDigit(strValue[iStringToNumberIndex - 1])))
                            {
                                // A run stopped by a group symbol is accepted only when it is a
                                // full group of three, or when the symbol has a digit to its left.
                                bFastPath = false;
                            }

                            if (bFastPath)
                            {
                                iOutputDigits = iMantDigits;

                                // Walks the integer digits leftward. After every three digits it
                                // requires a group symbol with a digit beyond it, and it stops at
                                // the first other non-digit.
                                for (; iStringToNumberIndex >= 0; iStringToNumberIndex--)
                                {
                                    strValueCharIterator = strValue[iStringToNumberIndex];

                                    if (iOutputDigits == 3)
                                    {
                                        if (strValueCharIterator != ExponentSymbol || !(iStringToNumberIndex - 1 >= 0 && Char.IsDigit(strValue[iStringToNumberIndex - 1])))
                                        {
                                            bFastPath = false;
                                            break;
                                        }

                                        iOutputDigits = 0;
                                    }
                                    else
                                    {
                                        if (!Char.IsDigit(strValueCharIterator))
                                        {
                                            break;
                                        }

                                        iOutputDigits++;
                                        iMantDigits++;
                                    }
                                }
                            }

                            // Success needs the walk to have consumed everything, or to stop at a
                            // sign in position 0, with exactly iMantissaSize integer digits.
                            // Otherwise the slower conversion below runs.
                            if (bFastPath && (iStringToNumberIndex < 0 || (iStringToNumberIndex == 0 && (strValue[iStringToNumberIndex] == '-' || strValue[iStringToNumberIndex] == '+'))) && iMantDigits == iMantissaSize)
                            {
                                // When both symbols are the same character, the one after the
                                // first iMantissaSize digits is the decimal point. It is marked
                                // '!', every other occurrence becomes '$', the point is put back
                                // and the '$' marks are removed. E.g. under "@E12..4",
                                // "1.234.5E+002" becomes "1234.5E+002" and then "1234.5e+002".
                                if (ExponentSymbol == MantissaSeparator)
                                {
                                    iMantDigits = 0;
                                    iStringToNumberIndex = 0;

                                    while (iStringToNumberIndex < strValue.Length && iMantDigits < iMantissaSize)
                                    {
                                        if (Char.IsDigit(strValue[iStringToNumberIndex]))
                                        {
                                            iMantDigits++;
                                        }

                                        iStringToNumberIndex++;
                                    }

                                    if (iMantDigits == iMantissaSize && iStringToNumberIndex < strValue.Length && strValue[iStringToNumberIndex] == ExponentSymbol)
                                    {
                                        strValue = String.Concat(strValue.Substring(0, iStringToNumberIndex), "!", strValue.Substring(iStringToNumberIndex + 1, strValue.Length - iStringToNumberIndex - 1));
                                        strValue = strValue.Replace(MantissaSeparator.ToString(), "$");

                                        strValue = String.Concat(strValue.Substring(0, iStringToNumberIndex), ExponentSymbol.ToString(), strValue.Substring(iStringToNumberIndex + 1, strValue.Length - iStringToNumberIndex - 1));
                                        strValue = strValue.Replace("$", "");
                                    }
                                }
                                else
                                {
                                    // With distinct symbols, every group symbol is simply removed.
                                    strValue = strValue.Replace(ExponentSymbol.ToString(), "");
                                }

                                // The decimal point is normalized to '.'. For example, the ','
                                // from a '`' picture is rewritten here.
                                if (MantissaSeparator != '.')
                                {
                                    strValue = strValue.Replace(MantissaSeparator.ToString(), ".");
                                }

                                // Only an uppercase 'E' needs rewriting, so every successful
                                // result has a lowercase exponent marker.
                                strValue = strValue.Replace('E', 'e');
                                bValid = true;

                                return strValue;
                            }
                        }
                    }

                    // Slower conversion, used when the fast path does not apply. It always ends
                    // with bValid true. When '.' does both jobs, the last '.' is kept as the
                    // decimal point and all the others are removed.
                    if (ExponentSymbol == '.' && MantissaSeparator == '.')
                    {
                        iLength = strValue.Length - 1;

                        for (; iLength >= 0 && strValue[iLength] != MantissaSeparator; iLength--)
                        {
                        }

                        // A '.' in first position gets a leading "0", so ".5" becomes "0.5". When
                        // there is no '.' at all, iLength is -1 and the text is left as it is.
                        if (iLength == 0)
                        {
                            strValue = "0" + '!' + strValue.Substring(1, strValue.Length - 1);
                        }
                        else if (iLength > 0)
                        {
                            // The last '.' becomes '!' so that removing every '.' on the next line
                            // spares it.
                            strValue = strValue.Substring(0, iLength) + '!' + strValue.Substring(iLength + 1, strValue.Length - iLength - 1);
                        }

                        strValue = strValue.Replace(ExponentSymbol.ToString(), "");
                        // '!' then turns back into the single '.' decimal point.
                        strValue = strValue.Replace('!'.ToString(), ".");
                    }
                    else
                    {
                        // Same marking steps as the fast path, but here at least one character
                        // must follow the decimal point.
                        if (ExponentSymbol == MantissaSeparator)
                        {
                            iMantDigits = 0;
                            iStringToNumberIndex = 0;

                            while (iStringToNumberIndex < strValue.Length && iMantDigits < iMantissaSize)
                            {
                                if (Char.IsDigit(strValue[iStringToNumberIndex]))
                                {
                                    iMantDigits++;
                                }

                                iStringToNumberIndex++;
                            }

                            if (iMantDigits == iMantissaSize && iStringToNumberIndex + 1 < strValue.Length && strValue[iStringToNumberIndex] == ExponentSymbol)
                            {
                                strValue = String.Concat(strValue.Substring(0, iStringToNumberIndex), "!", strValue.Substring(iStringToNumberIndex + 1, strValue.Length - iStringToNumberIndex - 1));
                                strValue = strValue.Replace(MantissaSeparator.ToString(), "$");

                                strValue = String.Concat(strValue.Substring(0, iStringToNumberIndex), ExponentSymbol.ToString(), strValue.Substring(iStringToNumberIndex + 1, strValue.Length - iStringToNumberIndex - 1));
                                strValue = strValue.Replace("$", "");
                            }
                        }
                        else
                        {
                            strValue = strValue.Replace(ExponentSymbol.ToString(), "");
                        }

                        if (MantissaSeparator != '.')
                        {
                            strValue = strValue.Replace(MantissaSeparator.ToString(), ".");
                        }
                    }

                    // Trimmed here because the padding added above is still present on this path.
                    strValue = strValue.Replace('E', 'e');
                    strValue = strValue.Trim();
                    // The text produced is accepted without further checks.
                    bValid = true;

                    return strValue;

                // String picture: only digits may follow "@S", and they give the maximum length.
                // The value keeps an optional leading '-', its digits, the first '.' and the
                // digits after it. All other characters are dropped.
                case 'S':
                case 's':
                    // strDigits starts as "0" so that a picture with no digits parses as 0 and is
                    // rejected below.
                    strDigits = "0";

                    for (iChIx = 2; iChIx < strPicture.Length; iChIx++)
                    {
                        if (!Char.IsDigit(strPicture[iChIx]))
                        {
                            return "";
                        }

                        strDigits = strDigits + strPicture[iChIx];
                    }

                    DSize = int.Parse(strDigits);

                    if (DSize == 0)
                    {
                        return "";
                    }

                    strGoodIntegerString = "";
                    iChIx = 0;

                    // Only a '-' in the very first position is kept as a sign. Leading blanks
                    // survive the trim at the top, so " -5" loses its sign and gives "5".
                    if (strValue.Length > 0 && strValue[0] == '-')
                    {
                        strGoodIntegerString = strGoodIntegerString + '-';
                        ++iChIx;
                    }

                    while (iChIx < strValue.Length)
                    {
                        // Before the first '.', only digits are copied. The '.' itself is kept and
                        // ends this loop.
                        if (strValue[iChIx++] == '.')
                        {
                            strGoodIntegerString = strGoodIntegerString + '.';
                            break;
                        }

                        if (Char.IsDigit(strValue[iChIx - 1]))
                        {
                            strGoodIntegerString = strGoodIntegerString + strValue[iChIx - 1];
                        }
                    }

                    // After the '.', only digits are copied, so a second '.' is dropped.
                    while (iChIx < strValue.Length)
                    {
                        if (Char.IsDigit(strValue[iChIx++]))
                        {
                            strGoodIntegerString = strGoodIntegerString + strValue[iChIx - 1];
                        }
                    }

                    // The result is cut to DSize characters. E.g. "@S5" with "-12.345" builds
                    // "-12.345" and returns "-12.3".
                    if (strGoodIntegerString.Length >= DSize)
                    {
                        if (strGoodIntegerString.Length == 0)
                        {
                            return "";
                        }

                        bValid = true;
                        return strGoodIntegerString.Substring(0, DSize);
                    }

                    // Shorter results are returned as built, also as valid. A value with no digits
                    // gives "" with bValid true.
                    bValid = true;
                    return strGoodIntegerString;

                // Date picture: the digits after "@D" select the layout number. Then come an
                // optional separator, an optional '<' or '>' with a century limit, blanks and an
                // optional 'B'. Anything left over rejects the picture.
                case 'D':
                case 'd':
                    // At least one character must follow "@D".
                    if (strPicture.Length < 3)
                    {
                        return "";
                    }

                    strDateSeperatorSize = "";
                    iChIx = 2;

                    // dc holds the century marker. ' ' means no marker was given.
                    dc = ' ';
                    DateSeperatorChar = '/';

                    bTwoDigitFixedYear = false;

                    while (iChIx < strPicture.Length && Char.IsDigit(strPicture[iChIx]))
                    {
                        strDateSeperatorSize = strDateSeperatorSize + strPicture[iChIx++];
                    }

                    // A leading '0', as in "@D06", sets bTwoDigitFixedYear for ClaDatePicture.
                    // Otherwise a '0' is prefixed, so "@D6" parses as 6 and a missing number
                    // parses as layout 0.
                    if (strDateSeperatorSize.Length > 0 && strDateSeperatorSize[0] == '0')
                    {
                        bTwoDigitFixedYear = true;
                    }
                    else
                    {
                        strDateSeperatorSize = '0' + strDateSeperatorSize;
                    }

                    iDateSeperatorSize = int.Parse(strDateSeperatorSize);

                    if (iChIx < strPicture.Length)
                    {
                        // The separator matters only to ClaDatePicture. '`' stands for ',' and '_'
                        // for a blank. Any other character is not consumed and is left for the
                        // checks below.
                        switch (strPicture[iChIx])
                        {
                            case '.':
                                DateSeperatorChar = '.';
                                iChIx++;
                                break;
                            case '-':
                                DateSeperatorChar = '-';
                                iChIx++;
                                break;
                            case '`':
                                DateSeperatorChar = ',';
                                iChIx++;
                                break;
                            case '_':
                                DateSeperatorChar = ' ';
                                iChIx++;
                                break;
                            default:
                                DateSeperatorChar = '/';
                                break;
                        }
                    }

                    if (iChIx < strPicture.Length)
                    {
                        if (strPicture[iChIx] == '>' || strPicture[iChIx] == '<')
                        {
                            // The marker is consumed here. Its digits are read only after a
                            // marker.
                            dc = strPicture[iChIx++];
                        }
                    }

                    strDateCenturyLimitSize = "";

                    int iDateCenturyLimit;
                    // Default century limit of 80. It is used when the marker has no digits, and
                    // it replaces any limit above 99.
                    iDateCenturyLimit = 80;

                    if (dc != ' ')
                    {
                        while (iChIx < strPicture.Length && Char.IsDigit(strPicture[iChIx]))
                        {
                            strDateCenturyLimitSize = strDateCenturyLimitSize + strPicture[iChIx++];
                        }

                        if (strDateCenturyLimitSize.Length > 0)
                        {
                            iDateCenturyLimit = int.Parse(strDateCenturyLimitSize);
                        }

                        if (iDateCenturyLimit > 99)
                        {
                            iDateCenturyLimit = 80;
                        }
                    }

                    //SKIP SPACES
                    while (iChIx < strPicture.Length && strPicture[iChIx] == ' ')
                    {
                        iChIx++;
                    }

                    if (iChIx < strPicture.Length)
                    {
                        // 'B' is stepped over without being recorded.
                        if (strPicture[iChIx] == 'b' || strPicture[iChIx] == 'B')
                        {
                            iChIx++;
                        }
                    }

                    // Any unread character rejects the picture. For example, in "@D6x" the 'x' is
                    // left over.
                    if (iChIx < strPicture.Length)
                    {
                        return "";
                    }

                    if (bEntryControl)
                    {
                        // A blank entry is accepted as an empty date.
                        if (strValue.Trim(new Char[] { ' ' }) == "")
                        {
                            bValid = true;
                            return "";
                        }

                        // The typed text is tried first against the requested picture. If
                        // accepted, the normalized text replaces the value.
                        objClaStringDate = new ClaDatePicture(strPicture, iDateSeperatorSize, bTwoDigitFixedYear, DateSeperatorChar);
                        strFormatEntryText = objClaStringDate.FormatEntryText(strValue, out bValid);

                        if (bValid)
                        {
                            strValue = strFormatEntryText;
                        }

                        // Fallback layouts are tried in order: @D3, @D7, @D6 (only for pictures of
                        // layout 5 to 8) and @D2. An accepted entry is turned into its serial
                        // number by the two-argument Deformat, read as a double in en-US format
                        // and rendered again by Format under the requested picture, so the parse
                        // below sees the requested layout.
                        try
                        {
                            if (!bValid)
                            {
                                // Each fallback builds its own ClaDatePicture with a fixed layout
                                // and a '/' separator. Only the first one that accepts the text is
                                // used.
                                objClaStringDate = new ClaDatePicture("@D3", 3, false, '/');
                                strFormatEntryText = objClaStringDate.FormatEntryText(strValue, out bValid);

                                if (bValid)
                                {
                                    strValue = Format(Convert.ToDouble(Deformat(strFormatEntryText, "@D3"), new CultureInfo("en-US")), strPicture);
                                }
                            }

                            if (!bValid)
                            {
                                objClaStringDate = new ClaDatePicture("@D7", 7, false, '/');
                                strFormatEntryText = objClaStringDate.FormatEntryText(strValue, out bValid);
                                
                                if (bValid)
                                {
                                    strValue = Format(Convert.ToDouble(Deformat(strFormatEntryText, "@D7"), new CultureInfo("en-US")), strPicture);
                                }
                            }

                            if (!bValid)
                            {
                                if (iDateSeperatorSize == 5 || iDateSeperatorSize == 6 || iDateSeperatorSize == 7 || iDateSeperatorSize == 8)
                                {
                                    objClaStringDate = new ClaDatePicture("@D6", 6, false, '/');
                                    strFormatEntryText = objClaStringDate.FormatEntryText(strValue, out bValid);

                                    if (bValid)
                                    {
                                        strValue = Format(Convert.ToDouble(Deformat(strFormatEntryText, "@D6"), new CultureInfo("en-US")), strPicture);
                                    }
                                }
                            }

                            if (!bValid)
                            {
                                objClaStringDate = new ClaDatePicture("@D2", 2, false, '/');
                                strFormatEntryText = objClaStringDate.FormatEntryText(strValue, out bValid);

                                if (bValid)
                                {
                                    strValue = Format(Convert.ToDouble(Deformat(strFormatEntryText, "@D2"), new CultureInfo("en-US")), strPicture);
                                }
                            }
                        }
                        catch
                        {
                            // Any exception from the fallback conversions counts as an invalid
                            // entry.
                            bValid = false;
                        }

                        //ERROR - TO INDICATE INVALID ENTRY
                        if (!bValid)
                        {
                            return "";
                        }
                    }

                    // The three holders receive the first, second and third fields of the value in
                    // the order they appear. Which one is month, day or year is decided per layout
                    // further down.
                    strMonthDateHolder = "";
                    strDateMonthHolder = "";
                    strDateYearHolder = "";

                    iDateOutMonthDay = 0;
                    iDateOutDay = 0;
                    iDateOutYear = 0;

                    iStringToNumberIndex = 0;

                    // Layouts 17 and 18 parse with DateTime.ParseExact. Text that does not fit
                    // returns "0" with bValid false, while any other exception type propagates.
                    if (iDateSeperatorSize == 17 || iDateSeperatorSize == 18)
                    {
                        try
                        {
                            if (iDateSeperatorSize == 17)
                            {
                                // Layout 17 uses the current culture's short date pattern "d", so
                                // what it accepts depends on the machine's settings.
                                objNetDateOutputHolder = DateTime.ParseExact(strValue, "d", System.Globalization.CultureInfo.CurrentCulture);
                            }
                            else
                            {
                                objNetDateOutputHolder = DateTime.ParseExact(strValue, "dd MMMM yyyy", new CultureInfo("en-US"));
                            }
                        }
                        catch (FormatException)
                        {
                            return "0";
                        }

                        bValid = true;
                        ClaDate objDateDataHolder;
                        // The cast to ClaDate supplies the serial number that is returned as text.
                        objDateDataHolder = (ClaDate)objNetDateOutputHolder;
                        return objDateDataHolder.ToString();
                    }
                    else
                    {
                        // Numeric-field layouts 1, 2, 5, 6 and 9 to 16. Each field takes up to two
                        // digits. When a field starts with a non-digit, such as a leading blank,
                        // that character is skipped and one digit is read. One separator character
                        // is skipped between fields, except in layouts 11 and 12, which have none.
                        if (iDateSeperatorSize == 1 || iDateSeperatorSize == 2 || iDateSeperatorSize == 5 || iDateSeperatorSize == 6 || (iDateSeperatorSize >= 9 && iDateSeperatorSize <= 16))
                        {
                            if (iStringToNumberIndex < strValue.Length)
                            {
                                // Layout 14 has no first field, so reading starts with the second.
                                if (iDateSeperatorSize != 14)
                                {
                                    // Layouts 10, 12 and 16 start with a four-digit year. The
                                    // first two characters are read here, each kept only if it is
                                    // a digit, and up to two more digits below.
                                    if (iDateSeperatorSize == 10 || iDateSeperatorSize == 12 || iDateSeperatorSize == 16)
                                    {
                                        if (Char.IsDigit(strValue[iStringToNumberIndex++]))
                                        {
                                            strMonthDateHolder = strMonthDateHolder + strValue[iStringToNumberIndex - 1];
                                        }
                                        if (iStringToNumberIndex < strValue.Length)
                                        {
                                            if (Char.IsDigit(strValue[iStringToNumberIndex++]))
                                            {
                                                strMonthDateHolder = strMonthDateHolder + strValue[iStringToNumberIndex - 1];
                                            }
                                        }
                                    }

                                    if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                    {
                                        strMonthDateHolder = strMonthDateHolder + strValue[iStringToNumberIndex++];

                                        if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                        {
                                            strMonthDateHolder = strMonthDateHolder + strValue[iStringToNumberIndex++];
                                        }
                                    }
                                    else
                                    {
                                        // The pre-increment skips the non-digit and reads at most
                                        // one digit after it, so " 5" gives "5".
                                        if (++iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                        {
                                            strMonthDateHolder = strMonthDateHolder + strValue[iStringToNumberIndex++];
                                        }
                                    }

                                    if (iDateSeperatorSize != 11 && iDateSeperatorSize != 12)
                                    {
                                        iStringToNumberIndex++;
                                    }
                                }

                                if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                {
                                    strDateMonthHolder = strDateMonthHolder + strValue[iStringToNumberIndex++];

                                    if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                    {
                                        strDateMonthHolder = strDateMonthHolder + strValue[iStringToNumberIndex++];
                                    }
                                }
                                else
                                {
                                    if (++iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                    {
                                        strDateMonthHolder = strDateMonthHolder + strValue[iStringToNumberIndex++];
                                    }
                                }

                                if (iDateSeperatorSize != 11 && iDateSeperatorSize != 12)
                                {
                                    iStringToNumberIndex++;
                                }

                                // The third field takes one character, kept only if it is a digit,
                                // and then one more digit. Layouts 2, 6 and 14 allow two further
                                // digits for a four-digit year.
                                if (iStringToNumberIndex < strValue.Length)
                                {
                                    if (Char.IsDigit(strValue[iStringToNumberIndex++]))
                                    {
                                        strDateYearHolder = strDateYearHolder + strValue[iStringToNumberIndex - 1];
                                    }
                                }
                                
                                if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                {
                                    strDateYearHolder = strDateYearHolder + strValue[iStringToNumberIndex++];
                                }

                                if (iDateSeperatorSize == 2 || iDateSeperatorSize == 6 || iDateSeperatorSize == 14)
                                {
                                    if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                    {
                                        strDateYearHolder = strDateYearHolder + strValue[iStringToNumberIndex++];
                                    }

                                    if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                    {
                                        strDateYearHolder = strDateYearHolder + strValue[iStringToNumberIndex++];
                                    }
                                }
                            }

                            // Field roles per layout: 1 and 2 are month-day-year, 5 and 6
                            // day-month-year, 9 to 12 year-month-day, 13 month-year, 14 month-year
                            // after the skipped first field, and 15 and 16 year-month.
                            // iDateOutMonthDay holds the month and iDateOutDay the day.
                            if (iDateSeperatorSize == 1 || iDateSeperatorSize == 2)
                            {
                                //MDY
                                iDateOutYear = strDateYearHolder.Length == 0 ? 0 : int.Parse(strDateYearHolder);
                                iDateOutMonthDay = strMonthDateHolder.Length == 0 ? 0 : int.Parse(strMonthDateHolder);
                                iDateOutDay = strDateMonthHolder.Length == 0 ? 0 : int.Parse(strDateMonthHolder);
                            }
                            else if (iDateSeperatorSize == 5 || iDateSeperatorSize == 6)
                            {
                                //DMY
                                iDateOutYear = strDateYearHolder.Length == 0 ? 0 : int.Parse(strDateYearHolder);
                                iDateOutMonthDay = strDateMonthHolder.Length == 0 ? 0 : int.Parse(strDateMonthHolder);
                                iDateOutDay = strMonthDateHolder.Length == 0 ? 0 : int.Parse(strMonthDateHolder);
                            }
                            else if (iDateSeperatorSize == 9 || iDateSeperatorSize == 10 || iDateSeperatorSize == 11 || iDateSeperatorSize == 12)
                            {
                                //YMD
                                iDateOutYear = strMonthDateHolder.Length == 0 ? 0 : int.Parse(strMonthDateHolder);
                                iDateOutMonthDay = strDateMonthHolder.Length == 0 ? 0 : int.Parse(strDateMonthHolder);
                                iDateOutDay = strDateYearHolder.Length == 0 ? 0 : int.Parse(strDateYearHolder);
                            }
                            else if (iDateSeperatorSize == 13)
                            {
                                iDateOutYear = strDateMonthHolder.Length == 0 ? 0 : int.Parse(strDateMonthHolder);
                                iDateOutMonthDay = strMonthDateHolder.Length == 0 ? 0 : int.Parse(strMonthDateHolder);
                            }
                            else if (iDateSeperatorSize == 14)
                            {
                                iDateOutYear = strDateYearHolder.Length == 0 ? 0 : int.Parse(strDateYearHolder);
                                iDateOutMonthDay = strDateMonthHolder.Length == 0 ? 0 : int.Parse(strDateMonthHolder);
                            }
                            else if (iDateSeperatorSize == 15 || iDateSeperatorSize == 16)
                            {
                                iDateOutYear = strMonthDateHolder.Length == 0 ? 0 : int.Parse(strMonthDateHolder);
                                iDateOutMonthDay = strDateMonthHolder.Length == 0 ? 0 : int.Parse(strDateMonthHolder);
                            }

                            // Two-digit-year layouts are moved into a century. With '<' or no
                            // marker, the limit L becomes 100 - L. A year below (current year mod
                            // 100) + L goes to the current century, and any other year to the
                            // previous one. E.g. with no marker, 80 becomes 20, so if the current
                            // year ends in 10, years 00 to 29 land in this century and 30 to 99 in
                            // the last.
                            if (iDateSeperatorSize == 1 || iDateSeperatorSize == 5 || iDateSeperatorSize == 7 || iDateSeperatorSize == 9 || iDateSeperatorSize == 11 || iDateSeperatorSize == 13 || iDateSeperatorSize == 15)
                            {
                                if (dc == '<' || dc == ' ')
                                {
                                    iDateCenturyLimit = 100 - iDateCenturyLimit;
                                }

                                // DateTime.Today makes the century choice depend on the day the
                                // code runs.
                                iCurrentYear = DateTime.Today.Year;

                                if (iDateOutYear < iCurrentYear % 100 + iDateCenturyLimit)
                                {
                                    iDateOutYear = iCurrentYear - iCurrentYear % 100 + iDateOutYear;
                                }
                                else
                                {
                                    iDateOutYear = iCurrentYear - iCurrentYear % 100 - 100 + iDateOutYear;
                                }
                            }

                            // Month-and-year layouts 13 to 16 have no day and use the 1st. In the
                            // other layouts a missing day stays 0 and is passed on to ClaDate.Date
                            // as it is.
                            if (iDateOutDay == 0)
                            {
                                if (iDateSeperatorSize == 13 || iDateSeperatorSize == 14 || iDateSeperatorSize == 15 || iDateSeperatorSize == 16)
                                {
                                    iDateOutDay = 1;
                                }
                            }

                            // Marked valid before ClaDate.Date builds the serial value, so an
                            // impossible day or month still counts as valid here. Text without a
                            // month (blank or no digits) is no date, 0.
                            bValid = true;
                            iDateOutput = iDateOutMonthDay == 0 ? 0 : ClaDate.Date(iDateOutMonthDay, iDateOutDay, iDateOutYear);
                            return iDateOutput.ToString();
                        }
                        else
                        {
                            // Month-name layouts: 3 and 4 read month name, day, year, while 7 and
                            // 8 read day, month name, year.
                            if (iDateSeperatorSize == 3 || iDateSeperatorSize == 4 || iDateSeperatorSize == 7 || iDateSeperatorSize == 8)
                            {
                                strIDotZ = "";

                                // Layouts 3 and 4: the first three characters, whatever they are,
                                // form the month name. Non-digits are then skipped up to the day.
                                if (iDateSeperatorSize == 3 || iDateSeperatorSize == 4)
                                {
                                    if (iStringToNumberIndex < strValue.Length)
                                    {
                                        strMonthDateHolder = strMonthDateHolder + strValue[iStringToNumberIndex++];
                                    }

                                    if (iStringToNumberIndex < strValue.Length)
                                    {
                                        strMonthDateHolder = strMonthDateHolder + strValue[iStringToNumberIndex++];
                                    }

                                    if (iStringToNumberIndex < strValue.Length)
                                    {
                                        strMonthDateHolder = strMonthDateHolder + strValue[iStringToNumberIndex++];
                                    }

                                    // Any run of non-digits after the three letters, such as a
                                    // blank or separator, is skipped up to the day.
                                    while (iStringToNumberIndex < strValue.Length && !Char.IsDigit(strValue[iStringToNumberIndex]))
                                    {
                                        iStringToNumberIndex++;
                                    }

                                    if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                    {
                                        strDateMonthHolder = strDateMonthHolder + strValue[iStringToNumberIndex++];

                                        if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                        {
                                            strDateMonthHolder = strDateMonthHolder + strValue[iStringToNumberIndex++];
                                        }
                                    }
                                    else
                                    {
                                        if (++iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                        {
                                            strDateMonthHolder = strDateMonthHolder + strValue[iStringToNumberIndex++];
                                        }
                                    }

                                    // One character after the day is skipped, and a second one for
                                    // layout 4. Up to four year digits follow, the first kept only
                                    // if it is a digit.
                                    iStringToNumberIndex++;

                                    if (iDateSeperatorSize == 4)
                                    {
                                        iStringToNumberIndex++;
                                    }

                                    if (iStringToNumberIndex < strValue.Length)
                                    {
                                        if (Char.IsDigit(strValue[iStringToNumberIndex++]))
                                        {
                                            strDateYearHolder = strDateYearHolder + strValue[iStringToNumberIndex - 1];
                                        }
                                    }

                                    if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                    {
                                        strDateYearHolder = strDateYearHolder + strValue[iStringToNumberIndex++];
                                    }

                                    if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                    {
                                        strDateYearHolder = strDateYearHolder + strValue[iStringToNumberIndex++];
                                    }

                                    if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                    {
                                        strDateYearHolder = strDateYearHolder + strValue[iStringToNumberIndex++];
                                    }
                                    
                                    // For layouts 3 and 4 the year is used as read, with no
                                    // century added.
                                    iDateOutYear = strDateYearHolder.Length == 0 ? 0 : int.Parse(strDateYearHolder);
                                    iDateOutDay = strDateMonthHolder.Length == 0 ? 0 : int.Parse(strDateMonthHolder);
                                    strIDotZ = strMonthDateHolder;
                                }
                                else
                                {
                                    // Layouts 7 and 8: the day comes first, then one skipped
                                    // character and three characters of month name.
                                    if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                    {
                                        strMonthDateHolder = strMonthDateHolder + strValue[iStringToNumberIndex++];

                                        if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                        {
                                            strMonthDateHolder = strMonthDateHolder + strValue[iStringToNumberIndex++];
                                        }
                                    }
                                    else
                                    {
                                        if (++iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                        {
                                            strMonthDateHolder = strMonthDateHolder + strValue[iStringToNumberIndex++];
                                        }
                                    }

                                    iStringToNumberIndex++;

                                    if (iStringToNumberIndex < strValue.Length)
                                    {
                                        strDateMonthHolder = strDateMonthHolder + strValue[iStringToNumberIndex++];
                                    }

                                    if (iStringToNumberIndex < strValue.Length)
                                    {
                                        strDateMonthHolder = strDateMonthHolder + strValue[iStringToNumberIndex++];
                                    }

                                    if (iStringToNumberIndex < strValue.Length)
                                    {
                                        strDateMonthHolder = strDateMonthHolder + strValue[iStringToNumberIndex++];
                                    }
                                    
                                    // The pre-increment skips the character after the month name.
                                    // Two year digits follow, or four in layout 8.
                                    if (++iStringToNumberIndex < strValue.Length)
                                    {
                                        if (Char.IsDigit(strValue[iStringToNumberIndex++]))
                                        {
                                            strDateYearHolder = strDateYearHolder + strValue[iStringToNumberIndex - 1];
                                        }
                                    }

                                    if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                    {
                                        strDateYearHolder = strDateYearHolder + strValue[iStringToNumberIndex++];
                                    }

                                    if (iDateSeperatorSize == 8)
                                    {
                                        if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                        {
                                            strDateYearHolder = strDateYearHolder + strValue[iStringToNumberIndex++];
                                        }

                                        if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                        {
                                            strDateYearHolder = strDateYearHolder + strValue[iStringToNumberIndex++];
                                        }
                                    }
                                    
                                    iDateOutYear = strDateYearHolder.Length == 0 ? 0 : int.Parse(strDateYearHolder);
                                    iDateOutDay = strMonthDateHolder.Length == 0 ? 0 : int.Parse(strMonthDateHolder);
                                    strIDotZ = strDateMonthHolder;
                                }

                                // Only layout 7, with its two-digit year, is moved into a century,
                                // using the same rule as the numeric layouts.
                                if (iDateSeperatorSize == 7)
                                {
                                    if (dc == '<' || dc == ' ')
                                    {
                                        iDateCenturyLimit = 100 - iDateCenturyLimit;
                                    }

                                    iCurrentYear = DateTime.Today.Year;

                                    if (iDateOutYear < iCurrentYear % 100 + iDateCenturyLimit)
                                    {
                                        iDateOutYear = iCurrentYear - iCurrentYear % 100 + iDateOutYear;
                                    }
                                    else
                                    {
                                        iDateOutYear = iCurrentYear - iCurrentYear % 100 - 100 + iDateOutYear;
                                    }
                                }
                                
                                // Month names are English three-letter abbreviations compared
                                // without regard to case. Anything else yields month 0.
                                switch (strIDotZ.ToUpper())
                                {
                                    case "JAN":
                                        iDateOutMonthDay = 1;
                                        break;
                                    case "FEB":
                                        iDateOutMonthDay = 2;
                                        break;
                                    case "MAR":
                                        iDateOutMonthDay = 3;
                                        break;
                                    case "APR":
                                        iDateOutMonthDay = 4;
                                        break;
                                    case "MAY":
                                        iDateOutMonthDay = 5;
                                        break;
                                    case "JUN":
                                        iDateOutMonthDay = 6;
                                        break;
                                    case "JUL":
                                        iDateOutMonthDay = 7;
                                        break;
                                    case "AUG":
                                        iDateOutMonthDay = 8;
                                        break;
                                    case "SEP":
                                        iDateOutMonthDay = 9;
                                        break;
                                    case "OCT":
                                        iDateOutMonthDay = 10;
                                        break;
                                    case "NOV":
                                        iDateOutMonthDay = 11;
                                        break;
                                    case "DEC":
                                        iDateOutMonthDay = 12;
                                        break;
                                    default:
                                        iDateOutMonthDay = 0;
                                        break;
                                }

                                // Only a known month name makes the date valid. Otherwise "0" is
                                // returned with bValid false.
                                if (iDateOutMonthDay != 0)
                                {
                                    bValid = true;
                                }

                                // ClaDate.Date receives month, day and year as read. The day is
                                // not checked against the month here.
                                iDateOutput = iDateOutMonthDay == 0 ? 0 : ClaDate.Date(iDateOutMonthDay, iDateOutDay, iDateOutYear);
                                return iDateOutput.ToString();
                            }
                        }
                    }
                    // Layout numbers with no reader here, such as 0 or anything above 18, give ""
                    // with bValid false.
                    return "";

                // Time picture: the digits after "@T" select the layout number. Then come blanks,
                // an optional separator, more blanks and an optional 'B'. Any other leftover
                // character rejects the picture.
                case 't':
                case 'T':
                    if (strPicture.Length < 3)
                    {
                        return "";
                    }

                    strTimeSeperatorSize = "";

                    bTwoDigitFixedHour = false;
                    iChIx = 2;

                    TimeSeperatorChar = ':';

                    while (iChIx < strPicture.Length && Char.IsDigit(strPicture[iChIx]))
                    {
                        strTimeSeperatorSize = strTimeSeperatorSize + strPicture[iChIx++];
                    }

                    // A leading '0', as in "@T04", sets bTwoDigitFixedHour for ClaTimePicture.
                    // Otherwise a '0' prefix lets a missing number parse as layout 0.
                    if (strTimeSeperatorSize.Length > 0 && strTimeSeperatorSize[0] == '0')
                    {
                        bTwoDigitFixedHour = true;
                    }
                    else
                    {
                        strTimeSeperatorSize = '0' + strTimeSeperatorSize;
                    }

                    iTimeSeperatorSize = int.Parse(strTimeSeperatorSize);

                    // Blanks between the layout number and the separator are skipped.
                    while (iChIx < strPicture.Length)
                    {
                        if (strPicture[iChIx] == ' ')
                        {
                            iChIx++;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // An explicit ':' rejects the picture. ':' is already the default
                    // TimeSeperatorChar.
                    if (iChIx < strPicture.Length && strPicture[iChIx] == ':')
                    {
                        return "";
                    }
                    
                    // '.', '`', '-' and '_' are kept as written, unlike in the date branch, which
                    // maps '`' and '_'.
                    if (iChIx < strPicture.Length && (strPicture[iChIx] == '.' || strPicture[iChIx] == '`' || strPicture[iChIx] == '-' || strPicture[iChIx] == '_'))
                    {
                        TimeSeperatorChar = strPicture[iChIx++];
                    }

                    while (iChIx < strPicture.Length)
                    {
                        if (strPicture[iChIx] == ' ')
                        {
                            iChIx++;
                        }
                        else
                        {
                            break;
                        }
                    }

                    if (iChIx < strPicture.Length)
                    {
                        if (strPicture[iChIx] == 'b' || strPicture[iChIx] == 'B')
                        {
                            iChIx++;
                        }
                    }

                    if (iChIx < strPicture.Length)
                    {
                        return "";
                    }

                    if (bEntryControl)
                    {
                        if (strValue.Trim(new Char[] { ' ' }) == "")
                        {
                            bValid = true;
                            return "";
                        }

                        // Entry control: ClaTimePicture rewrites the typed text into the picture's
                        // layout. A rejected entry ends with "" and bValid false.
                        objClaStringTime = new ClaTimePicture(strPicture, iTimeSeperatorSize, bTwoDigitFixedHour, TimeSeperatorChar);

                        strValue = objClaStringTime.FormatEntryText(strValue, out bValid);
                        
                        if (!bValid)
                        {
                            return "";
                        }
                    }

                    // Holders start as "0" so that int.Parse always has a digit and a missing
                    // field reads as 0.
                    strTimeHourHolder = "0";
                    strTimeMinuteHolder = "0";
                    strTimeSecondHolder = "0";

                    iOutputHour = 0;
                    iOutputMinute = 0;
                    iOutputSecond = 0;

                    iStringToNumberIndex = 0;

                    // Layouts 7 and 8 parse with the current culture's short ("t") or long ("T")
                    // time pattern and return the ClaTime value of the result. Text that does not
                    // fit gives "0" with bValid false.
                    if (iTimeSeperatorSize == 7 || iTimeSeperatorSize == 8)
                    {
                        try
                        {
                            if (iTimeSeperatorSize == 7)
                            {
                                objNetTimeOutputHolder = System.DateTime.ParseExact(strValue, "t", System.Globalization.CultureInfo.CurrentCulture);
                            }
                            else
                            {
                                objNetTimeOutputHolder = System.DateTime.ParseExact(strValue, "T", System.Globalization.CultureInfo.CurrentCulture);
                            }
                        }
                        catch (FormatException)
                        {
                            return "0";
                        }

                        bValid = true;
                        ClaTime objTimeDataHolder;
                        objTimeDataHolder = (ClaTime)objNetTimeOutputHolder;
                        return objTimeDataHolder.ToString();
                    }

                    // The hour takes up to two digits. When it starts with a non-digit, that
                    // character is skipped and one digit is read. Layout 2 with a three-character
                    // value, and layout 5 with a five-character value, read a single hour digit
                    // because those layouts have no separator. For example, "930" under "@T2"
                    // gives hour 9 and minute 30.
                    if (iTimeSeperatorSize >= 1 && iTimeSeperatorSize <= 8)
                    {
                        if (iStringToNumberIndex < strValue.Length)
                        {
                            if (Char.IsDigit(strValue[iStringToNumberIndex]))
                            {
                                strTimeHourHolder = strTimeHourHolder + strValue[iStringToNumberIndex++];

                                if (iStringToNumberIndex < strValue.Length && (iTimeSeperatorSize != 2 || strValue.Length != 3) && (iTimeSeperatorSize != 5 || strValue.Length != 5) && Char.IsDigit(strValue[iStringToNumberIndex]))
                                {
                                    strTimeHourHolder = strTimeHourHolder + strValue[iStringToNumberIndex++];
                                }
                            }
                            else
                            {
                                if (++iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                {
                                    strTimeHourHolder = strTimeHourHolder + strValue[iStringToNumberIndex++];
                                }
                            }

                            // Hours above 23 return "-1" with bValid false.
                            iOutputHour = int.Parse(strTimeHourHolder);

                            if (iOutputHour > 23)
                            {
                                return "-1";
                            }

                            // Layouts 2 and 5 have no separator between fields. The others skip
                            // one character before the minutes.
                            if (iTimeSeperatorSize != 2 && iTimeSeperatorSize != 5)
                            {
                                iStringToNumberIndex++;
                            }
                            
                            if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                            {
                                strTimeMinuteHolder = strTimeMinuteHolder + strValue[iStringToNumberIndex++];

                                if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                {
                                    strTimeMinuteHolder = strTimeMinuteHolder + strValue[iStringToNumberIndex++];
                                }
                            }
                            else
                            {
                                if (++iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                {
                                    strTimeMinuteHolder = strTimeMinuteHolder + strValue[iStringToNumberIndex++];
                                }
                            }

                            iOutputMinute = int.Parse(strTimeMinuteHolder);

                            // Minutes above 59 also return "-1" with bValid false.
                            if (iOutputMinute > 59)
                            {
                                return "-1";
                            }
                        }

                        // Layouts 1 and 2 have hours and minutes only.
                        if (iTimeSeperatorSize == 1 || iTimeSeperatorSize == 2)
                        {
                            bValid = true;
                            // The result is in hundredths of a second plus one: 360000 per hour
                            // and 6000 per minute. E.g. 9:30 gives 9 * 360000 + 30 * 6000 + 1 =
                            // 3420001.
                            iTimeOutput = iOutputHour * 360000 + iOutputMinute * 6000 + 1;
                            return iTimeOutput.ToString();
                        }
                        else if (iTimeSeperatorSize == 3)
                        {
                            // The letter 'P' right after the minutes adds 12 hours, except to 12
                            // (12 PM is noon).
                            if (iStringToNumberIndex < strValue.Length && strValue[iStringToNumberIndex] == 'P')
                            {
                                if (iOutputHour > 12)
                                {
                                    return "-1";
                                }

                                bValid = true;

                                // E.g. "1:30P" gives hour 13, so 13 * 360000 + 30 * 6000 + 1 =
                                // 4860001 before the modulo by ClaTime.MaxValue.
                                iTimeOutput = ((iOutputHour + (iOutputHour == 12 ? 0 : 12)) * 360000 + iOutputMinute * 6000 + 1) % (int)ClaTime.MaxValue;
                                return iTimeOutput.ToString();
                            }

                            bValid = true;

                            // Without 'P', an hour of 12 is taken as 12 AM. It becomes hour 24
                            // before the sum is reduced modulo ClaTime.MaxValue, while other hours
                            // are used as read.
                            iTimeOutput = ((iOutputHour + (iOutputHour == 12 ? 12 : 0)) * 360000 + iOutputMinute * 6000 + 1) % (int)ClaTime.MaxValue;
                            return iTimeOutput.ToString();
                        }
                        else if (iTimeSeperatorSize == 7)
                        {
                            if ((iStringToNumberIndex + 1) < strValue.Length && strValue[iStringToNumberIndex + 1] == 'P')
                            {
                                if (iOutputHour > 12)
                                {
                                    return "-1";
                                }

                                bValid = true;

                                iTimeOutput = (iOutputHour + (iOutputHour == 12 ? 0 : 12)) * 360000 + iOutputMinute * 6000 + 1;
                                return iTimeOutput.ToString();
                            }

                            bValid = true;

                            iTimeOutput = iOutputHour * 360000 + iOutputMinute * 6000 + 1;
                            return iTimeOutput.ToString();
                        }
                        else if (iTimeSeperatorSize == 4 || iTimeSeperatorSize == 5 || iTimeSeperatorSize == 6 || iTimeSeperatorSize == 8)
                        {
                            // The seconds block runs only if characters remain after the minutes.
                            // Otherwise seconds stay 0.
                            if (iStringToNumberIndex < strValue.Length)
                            {
                                if (iTimeSeperatorSize != 5)
                                {
                                    // One character is skipped before the seconds, except in
                                    // layout 5, which has no separator.
                                    iStringToNumberIndex++;
                                }

                                // A value ending right at the separator reads no seconds.
                                if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                {
                                    strTimeSecondHolder = strTimeSecondHolder + strValue[iStringToNumberIndex++];
                                    
                                    if (iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                    {
                                        strTimeSecondHolder = strTimeSecondHolder + strValue[iStringToNumberIndex++];
                                    }
                                }
                                else
                                {
                                    if (++iStringToNumberIndex < strValue.Length && Char.IsDigit(strValue[iStringToNumberIndex]))
                                    {
                                        strTimeSecondHolder = strTimeSecondHolder + strValue[iStringToNumberIndex++];
                                    }
                                }

                                iOutputSecond = int.Parse(strTimeSecondHolder);

                                // Seconds above 59 return "-1" with bValid false.
                                if (iOutputSecond > 59)
                                {
                                    return "-1";
                                }
                            }

                            // Layouts 4 and 5 have no AM/PM handling.
                            if (iTimeSeperatorSize == 4 || iTimeSeperatorSize == 5)
                            {
                                bValid = true;
                                // Adds 100 per second to the same formula. E.g. 9:30:15 gives
                                // 3420001 + 1500 = 3421501.
                                iTimeOutput = iOutputHour * 360000 + iOutputMinute * 6000 + iOutputSecond * 100 + 1;
                                return iTimeOutput.ToString();
                            }
                            else if (iTimeSeperatorSize == 6)
                            {
                                // Layout 6 handles a 'P' right after the seconds the same way
                                // layout 3 handles one after the minutes.
                                if (iStringToNumberIndex < strValue.Length && strValue[iStringToNumberIndex] == 'P')
                                {
                                    if (iOutputHour > 12)
                                    {
                                        return "-1";
                                    }

                                    bValid = true;

                                    iTimeOutput = ((iOutputHour + (iOutputHour == 12 ? 0 : 12)) * 360000 + iOutputMinute * 6000 + iOutputSecond * 100 + 1) % (int)ClaTime.MaxValue;
                                    return iTimeOutput.ToString();
                                }

                                bValid = true;

                                // As in layout 3, an hour of 12 without 'P' becomes hour 24 before
                                // the modulo.
                                iTimeOutput = ((iOutputHour + (iOutputHour == 12 ? 12 : 0)) * 360000 + iOutputMinute * 6000 + iOutputSecond * 100 + 1) % (int)ClaTime.MaxValue;
                                return iTimeOutput.ToString();
                            }
                            else //iTimeSeperatorSize is 8
                            {
                                if (iStringToNumberIndex + 1 < strValue.Length && strValue[iStringToNumberIndex + 1] == 'P')
                                {
                                    if (iOutputHour > 12)
                                    {
                                        return "-1";
                                    }

                                    bValid = true;

                                    iTimeOutput = (iOutputHour + (iOutputHour == 12 ? 0 : 12)) * 360000 + iOutputMinute * 6000 + iOutputSecond * 100 + 1;
                                    return iTimeOutput.ToString();
                                }

                                bValid = true;

                                iTimeOutput = iOutputHour * 360000 + iOutputMinute * 6000 + iOutputSecond * 100 + 1;
                                return iTimeOutput.ToString();
                            }
                        }
                    }
                    return "";

                // Pattern picture: the type letter, in the same case, also closes the pattern, as
                // in "@P##/##P", and a final 'B' after it allows a blank value. In the pattern,
                // '#' wants a digit, '<' a digit or blank, and any other character must appear
                // literally.
                case 'P':
                case 'p':

                    bIncludesZeroValue = false;

                    // The shortest accepted picture has one pattern character between the letters,
                    // as in "@P#P".
                    if (strPicture.Length <= 3)
                    {
                        return "";
                    }

                    // 'B' counts only when the letter before it closes the pattern and the picture
                    // is longer than four characters. Without 'B', the last character must be the
                    // closing letter.
                    if ((strPicture[strPicture.Length - 1] == 'B' || strPicture[strPicture.Length - 1] == 'b') && (strPicture[strPicture.Length - 2] == strPicture[1] && strPicture.Length > 4))
                    {
                        bIncludesZeroValue = true;
                    }
                    else
                    {
                        if (strPicture[strPicture.Length - 1] != strPicture[1])
                        {
                            return "";
                        }
                    }

                    if (bIncludesZeroValue)
                    {
                        // The pattern excludes '@', the opening and closing letters, and the 'B'
                        // when present.
                        strPattern = strPicture.Substring(2, strPicture.Length - 3 - 1);
                    }
                    else
                    {
                        strPattern = strPicture.Substring(2, strPicture.Length - 3 - 0);
                    }

                    // With 'B', a blank value is a valid zero. Without it, a blank value is
                    // matched against the pattern like any other.
                    if (bIncludesZeroValue && strValue.Trim().Length == 0)
                    {
                        bValid = true;
                        return "0";
                    }

                    // Strict match when the value has exactly the pattern's length. Digits at '#'
                    // and '<' are copied, and literals must match. E.g. "12/34" under "@P##/##P"
                    // yields "1234" with bValid true.
                    if (strPattern.Length == strValue.Length)
                    {
                        bFirstBlank = true;
                        bMismatch = false;
                        strGoodIntegerString = "";

                        for (iStringToNumberIndex = 0; iStringToNumberIndex < strPattern.Length; iStringToNumberIndex++)
                        {
                            CIdx = strPattern[iStringToNumberIndex];
                            Ch1 = strValue[iStringToNumberIndex];

                            // '#' demands a digit. Any other character is a mismatch and ends the
                            // strict match.
                            if (CIdx == '#')
                            {
                                if (!Char.IsDigit(Ch1))
                                {
                                    bMismatch = true;
                                    break;
                                }

                                strGoodIntegerString = strGoodIntegerString + Ch1;
                            }
                            else if (CIdx == '<')
                            {
                                if (Char.IsDigit(Ch1))
                                {
                                    strGoodIntegerString = strGoodIntegerString + Ch1;
                                }
                                else
                                {
                                    if (Ch1 != ' ')
                                    {
                                        bMismatch = true;
                                        break;
                                    }

                                    // Under entry control the first blank at a '<' is kept as a
                                    // blank and later ones become '0'. Without entry control every
                                    // such blank becomes '0'.
                                    if (bFirstBlank && bEntryControl)
                                    {
                                        strGoodIntegerString += " ";
                                        bFirstBlank = false;
                                    }
                                    else
                                    {
                                        strGoodIntegerString += "0";
                                    }
                                }
                            }
                            else if (CIdx != Ch1)
                            {
                                // A literal pattern character must match the value exactly,
                                // including case.
                                bMismatch = true;
                                break;
                            }
                        }

                        if (!bMismatch)
                        {
                            bValid = true;
                            return strGoodIntegerString;
                        }
                    }

                    // Loose reading, used after a length or character mismatch. Digits under '#'
                    // or '<' are kept, blanks under '<' become '0', and everything else is
                    // dropped. bValid stays false.
                    strGoodIntegerString = "";

                    for (iStringToNumberIndex = 0; iStringToNumberIndex < strPattern.Length && iStringToNumberIndex < strValue.Length; iStringToNumberIndex++)
                    {
                        CIdx = strPattern[iStringToNumberIndex];
                        Ch1 = strValue[iStringToNumberIndex];

                        if (CIdx == '#')
                        {
                            if (Char.IsDigit(Ch1))
                            {
                                strGoodIntegerString = strGoodIntegerString + Ch1;
                            }
                        }
                        else if (CIdx == '<')
                        {
                            if (Char.IsDigit(Ch1))
                            {
                                strGoodIntegerString = strGoodIntegerString + Ch1;
                            }
                            else if (Ch1 == ' ')
                            {
                                strGoodIntegerString = strGoodIntegerString + "0";
                            }
                        }
                    }

                    return strGoodIntegerString;

                // Key-in pattern picture: the header is parsed like "@P", then pattern and value
                // are walked together to collect digits. This branch never sets bValid.
                case 'k':
                case 'K':

                    bIncludesZeroValue = false;

                    if (strPicture.Length <= 3)
                    {
                        return "";
                    }

                    // Same closing-letter and 'B' rules as the "@P" branch.
                    if ((strPicture[strPicture.Length - 1] == 'B' || strPicture[strPicture.Length - 1] == 'b') && (strPicture[strPicture.Length - 2] == strPicture[1] && strPicture.Length > 4))
                    {
                        bIncludesZeroValue = true;
                    }
                    else
                    {
                        if (strPicture[strPicture.Length - 1] != strPicture[1])
                        {
                            return "";
                        }
                    }

                    // The 'B' flag only shortens the pattern here. A blank value is not turned
                    // into "0" in this branch.
                    if (bIncludesZeroValue)
                    {
                        strPattern = strPicture.Substring(2, strPicture.Length - 3 - 1);
                    }
                    else
                    {
                        strPattern = strPicture.Substring(2, strPicture.Length - 3 - 0);
                    }

                    string strKOutput;
                    strKOutput = "";
                    bool b;
                    b = true;

                    for (int I = 0, K = 0; I < strPattern.Length && K < strValue.Length; I++)
                    {
                        if (strPattern[I] == '<')
                        {
                            if (b)
                            {
                                if (Char.IsDigit(strValue[K]))
                                {
                                    strKOutput = strKOutput + strValue[K];
                                }

                                b = false;
                                K++;
                            }
                            else
                            {
                                b = true;
                            }
                        }
                        else
                        {
                            // A backslash skips the pattern character after it, so the pair
                            // consumes a single value character without keeping it.
                            if (strPattern[I] == '\\')
                            {
                                I++;
                            }
                            else if (strPattern[I] == '#' && Char.IsDigit(strValue[K]))
                            {
                                strKOutput = strKOutput + strValue[K];
                            }

                            K++;
                            b = true;
                        }
                    }

                    // Returned with bValid still false.
                    return strKOutput;
            }

            // Reached only for a type letter that has no case above.
            return "";
        }
    }
}
