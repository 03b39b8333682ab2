/*
 * Checks date (@D), time (@T), pattern (@P) and key-in (@K) picture tokens and reports the parsed
 * parts through out parameters, not exceptions or return values. Each of the four static methods
 * first gives every out parameter a default and then checks the two-character prefix. It then
 * trims trailing spaces and walks the string left to right with one index, taking the optional
 * parts in a fixed order. A failure sets bCorrect to false and puts a message in strError, so
 * callers should check bCorrect before using the other outputs. The methods share no state and can
 * be called in any order.
 */
using System;

namespace Clarion {
    public partial class ClaString : Clarion.RefWraps.IClaReference, System.IDisposable, System.ICloneable, System.IConvertible, System.IComparable
    {
        /*
    Picture number n in the picture token is in range from 1 through 18. All
    date pictures have to start with sign @D with lower or uppercase. Parameter
    chSeparator is the separator that is used in the picture and may be empty,
    but only one can be used. Parameter chDirection is the range direction
    (< or >) and iRange is the range that follows it. Parameter bBlank is a
    parameter that says whether an empty string is permitted or not.
        */
        public static void GetDatePictureInfo(string strPicture, out int iLength, out bool bCorrect, out string strError, out int iDatePictureFormat, out char chSeparator, out char chDirection, out int iRange, out bool bBlank)
        {
            // Every out parameter gets a value before any check, so each early return leaves the
            // defaults in place: no format (-1), no range (' ' and -1), '/' as separator and blank
            // not allowed. A range error below returns with iLength and iDatePictureFormat already
            // filled in.
            iLength = 0;
            bCorrect = true;
            strError = null;
            iDatePictureFormat = -1;
            chSeparator = '/';
            chDirection = ' ';
            iRange = -1;
            bBlank = false;
            // The prefix is checked on the raw string, before trimming, so "@D " passes here;
            // after trimming it has no digits and fails later as format 0.
            if (strPicture == null || strPicture.Length < 3 || strPicture[0] != '@' || (strPicture[1] != 'D' && strPicture[1] != 'd')) {
                bCorrect = false;
                strError = "The picture token isn't correct. All date pictures should begin with @D.";
                return;
            }
            // Only trailing spaces are removed; a space anywhere else stays and ends up as the
            // unexpected character reported at the end.
            strPicture = strPicture.TrimEnd(new char[] { ' ' });
            int iIndex = 2;
            // Seeding with "0" keeps int.Parse from seeing an empty string: "@D/" gives "0", which
            // the switch rejects, and "@D06" gives "006", read as 6.
            string strFormat = "0";
            while (iIndex < strPicture.Length && char.IsDigit(strPicture[iIndex]))
                strFormat += strPicture[iIndex++];
            int iFormat = int.Parse(strFormat);
            // Each format number maps to a fixed iLength, e.g. "@D1" yields 8 and "@D6-B" yields
            // 10; the separator, range and B suffix never change it.
            switch (iFormat) {
                case 1:
                    iLength = 8;
                    iDatePictureFormat = 1;
                    break;
                case 2:
                    iLength = 10;
                    iDatePictureFormat = 2;
                    break;
                case 3:
                    iLength = 11;
                    iDatePictureFormat = 3;
                    break;
                case 4:
                    iLength = 21;
                    iDatePictureFormat = 4;
                    break;
                case 5:
                    iLength = 8;
                    iDatePictureFormat = 5;
                    break;
                case 6:
                    iLength = 10;
                    iDatePictureFormat = 6;
                    break;
                case 7:
                    iLength = 9;
                    iDatePictureFormat = 7;
                    break;
                case 8:
                    iLength = 11;
                    iDatePictureFormat = 8;
                    break;
                case 9:
                    iLength = 8;
                    iDatePictureFormat = 9;
                    break;
                case 10:
                    iLength = 10;
                    iDatePictureFormat = 10;
                    break;
                case 11:
                    iLength = 6;
                    iDatePictureFormat = 11;
                    break;
                case 12:
                    iLength = 8;
                    iDatePictureFormat = 12;
                    break;
                case 13:
                    iLength = 5;
                    iDatePictureFormat = 13;
                    break;
                case 14:
                    iLength = 7;
                    iDatePictureFormat = 14;
                    break;
                case 15:
                    iLength = 5;
                    iDatePictureFormat = 15;
                    break;
                case 16:
                    iLength = 7;
                    iDatePictureFormat = 16;
                    break;
                case 17:
                    iLength = 10;
                    iDatePictureFormat = 17;
                    break;
                case 18:
                    iLength = 18;
                    iDatePictureFormat = 18;
                    break;
                // Format 0 (no digits) and anything above 18 land here with iLength still 0.
                default:
                    iDatePictureFormat = -1;
                    bCorrect = false;
                    strError = "The picture token isn't correct. Date picture formats should be in range from 1 through 18.";
                    return;
            }
            // At most one separator is taken, and only directly after the digits; a second one, as
            // in "@D6--", is left for the end-of-picture check.
            if (iIndex < strPicture.Length)
                if (strPicture[iIndex] == '/' || strPicture[iIndex] == '.' || strPicture[iIndex] == '`' || strPicture[iIndex] == '-' || strPicture[iIndex] == '_') {
                    chSeparator = strPicture[iIndex];
                    iIndex++;
                }
            // The range must come after the separator and before B; in "@D6B<10" the '<' is
            // reached only after B and is reported as unexpected.
            if (iIndex < strPicture.Length)
                if (strPicture[iIndex] == '<' || strPicture[iIndex] == '>') {
                    chDirection = strPicture[iIndex];
                    iIndex++;
                    // Same zero seed as the format, so a bare "<" or ">" gives iRange 0. "@D6>99"
                    // gives 99, while "@D6>100" parses as 100 and fails the check below.
                    string rng = "0";
                    while (iIndex < strPicture.Length && char.IsDigit(strPicture[iIndex]))
                        rng += strPicture[iIndex++];
                    iRange = int.Parse(rng);
                    if (iRange < 0 || iRange > 99) {
                        bCorrect = false;
                        strError = "The picture token isn't correct. The Range should be in range from 0 through 99.";
                        return;
                    }
                }
            // B is accepted once, in upper or lower case, and nothing may follow it.
            if (iIndex < strPicture.Length)
                if (strPicture[iIndex] == 'B' || strPicture[iIndex] == 'b') {
                    bBlank = true;
                    iIndex++;
                }
            // Whatever is left here could not be taken by any optional part. The message index is
            // one-based: in "@D6Bx" the 'x' sits at index 4, so the text says 5.
            if (iIndex < strPicture.Length) {
                iLength = 0;
                bCorrect = false;
                strError = "The picture token isn't correct. In the picture at the index " + (iIndex + 1).ToString() + " the end of a picture was expected.";
            }
        }

        /*
        Picture digit 3 says what time needs to be showned. Picture token:
        1 -> HH:MM
        2 -> HH
        3 -> HH:MM:SS
        4 -> HH:MM:SS:HH
        5 -> HHMMSS
        6 -> HHMMSSHH
        7 -> MM:SS
        8 -> MM:SS.HH
        All time picture tokens have to start with sign @T with uppercase or lowercase.
        Parameter chSeparator is the separator that's used when constructing the picture 
        token and it has to be alone. The parameter bBlank indicates whether an 
        empty string is permitted when entering time or not. 
        */
        public static void GetTimePictureInfo(string strPicture, out int iLength, out bool bCorrect, out string strError, out int iTimePictureFormat, out char chSeparator, out bool bBlank)
        {
            // The defaults match the date method, except that ':' is the default separator and
            // there is no range part.
            iLength = 0;
            bCorrect = true;
            strError = null;
            iTimePictureFormat = -1;
            chSeparator = ':';
            bBlank = false;
            // As with dates, only the length and the first two characters are checked before
            // trimming.
            if (strPicture == null || strPicture.Length < 3 || strPicture[0] != '@' || (strPicture[1] != 'T' && strPicture[1] != 't')) {
                bCorrect = false;
                strError = "The picture token isn't correct. All time pictures should begin with @T.";
                return;
            }
            strPicture = strPicture.TrimEnd(new char[] { ' ' });
            int iIndex = 2;
            // With the zero seed, "@T:B" parses as 0 and is rejected, and "@T03" reads as 3.
            string strFormat = "0";
            while (iIndex < strPicture.Length && char.IsDigit(strPicture[iIndex]))
                strFormat += strPicture[iIndex++];
            int iFormat = int.Parse(strFormat);
            // Widths by number: "@T1" gives 5 and "@T8" gives 11, whatever separator or B follows.
            switch (iFormat) {
                case 1:
                    iLength = 5;
                    iTimePictureFormat = 1;
                    break;
                case 2:
                    iLength = 4;
                    iTimePictureFormat = 2;
                    break;
                case 3:
                    iLength = 7;
                    iTimePictureFormat = 3;
                    break;
                case 4:
                    iLength = 8;
                    iTimePictureFormat = 4;
                    break;
                case 5:
                    iLength = 6;
                    iTimePictureFormat = 5;
                    break;
                case 6:
                    iLength = 10;
                    iTimePictureFormat = 6;
                    break;
                case 7:
                    iLength = 8;
                    iTimePictureFormat = 7;
                    break;
                case 8:
                    iLength = 11;
                    iTimePictureFormat = 8;
                    break;
                default:
                    iTimePictureFormat = -1;
                    bCorrect = false;
                    strError = "The picture token isn't correct. Time picture formats should be in range from 1 through 8.";
                    return;
            }
            // The accepted separators match the date ones, except that ':' takes the place of '/';
            // a '/' here is not taken and ends as an error.
            if (iIndex < strPicture.Length)
                if (strPicture[iIndex] == ':' || strPicture[iIndex] == '.' || strPicture[iIndex] == '`' || strPicture[iIndex] == '-' || strPicture[iIndex] == '_') {
                    chSeparator = strPicture[iIndex];
                    iIndex++;
                }
            // Time pictures take only the optional separator and then B, so "@T3B:" fails at the
            // ':' after B.
            if (iIndex < strPicture.Length)
                if (strPicture[iIndex] == 'B' || strPicture[iIndex] == 'b') {
                    bBlank = true;
                    iIndex++;
                }
            // Every failure in this method leaves iLength at 0: the early returns never set it,
            // and this branch clears the width the switch assigned.
            if (iIndex < strPicture.Length) {
                iLength = 0;
                bCorrect = false;
                strError = "The picture token isn't correct. In the picture at the index " + (iIndex + 1).ToString() + " the end of a picture was expected.";
            }
        }

        /*
        This method is used for picture with pattern. @P_P delimiter and B-Blank
        is optional. This information is read from picture token that has to be
        right. iLength is string length. If bCorrect is false there is an error
        in a picture (strError). bBlank is permission for empty string.
        */
        public static void GetPatternPictureInfo(string strPicture, out int iLength, out bool bCorrect, out string strError, out string strPattern, out bool bBlank)
        {
            // strPattern starts empty and grows one character at a time; iLength ends as its
            // length, e.g. "@P###-##P" collects "###-##" and reports 6.
            iLength = 0;
            bCorrect = true;
            strError = null;
            strPattern = "";
            bBlank = false;
            // "@PP" meets the three-character minimum and is valid as an empty pattern with
            // iLength 0.
            if (strPicture == null || strPicture.Length < 3 || strPicture[0] != '@' || (strPicture[1] != 'P' && strPicture[1] != 'p')) {
                bCorrect = false;
                strError = "The picture token isn't correct. All pattern pictures should begin with the @P.";
                return;
            }
            // Trimming happens before the delimiter scan, so trailing spaces after the closing
            // delimiter are dropped, while spaces inside the pattern are kept and counted.
            strPicture = strPicture.TrimEnd(new char[] { ' ' });
            int iIndex = 2;
            // The closing delimiter is the character at index 1 exactly as written. So "@p#p"
            // closes, but in "@P#p" the lowercase 'p' is taken into the pattern and no closing 'P'
            // is found. The pattern cannot contain that same letter.
            while (iIndex < strPicture.Length && strPicture[iIndex] != strPicture[1])
                strPattern += strPicture[iIndex++];
            if (iIndex < strPicture.Length && strPicture[iIndex] == strPicture[1]) {
                iLength = strPattern.Length;
                iIndex++;
            }
            else {
                // Reached when the scan runs off the end without meeting the delimiter, e.g.
                // "@P###". strPattern still holds what was collected.
                iLength = 0;
                bCorrect = false;
                strError = "The picture token isn't correct. All pattern pictures should begin with the @P delimiter and end with the P delimiter.";
                return;
            }
            // Only B may follow the closing delimiter.
            if (iIndex < strPicture.Length)
                if (strPicture[iIndex] == 'B' || strPicture[iIndex] == 'b') {
                    bBlank = true;
                    iIndex++;
                }
            // In "@P##PBB" the second B, at index 6, is left over; the picture fails with iLength
            // reset to 0 and the message says 7.
            if (iIndex < strPicture.Length) {
                iLength = 0;
                bCorrect = false;
                strError = "The picture token isn't correct. In the picture at the index " + (iIndex + 1).ToString() + " the end of a picture was expected.";
            }
        }

        /*
        KeyIn template is delimited by @K and B is a blank character. This
        method is used to determine if the picture token is right or wrong.
        The string is taken from the picture token. 
        */
        public static void GetKeyInPictureInfo(string strPicture, out int iLength, out bool bCorrect, out string strError, out string strTemplate, out bool bBlank)
        {
            // Follows the same steps as the pattern method, with the letter at index 1 ('K' or
            // 'k') serving as both the opening and the closing delimiter. The text between them
            // becomes strTemplate, and its length becomes iLength.
            iLength = 0;
            bCorrect = true;
            strError = null;
            strTemplate = "";
            bBlank = false;
            if (strPicture == null || strPicture.Length < 3 || strPicture[0] != '@' || (strPicture[1] != 'K' && strPicture[1] != 'k')) {
                bCorrect = false;
                strError = "The picture token isn't correct. All key-in template pictures begin with the @K";
                return;
            }
            strPicture = strPicture.TrimEnd(new char[] { ' ' });
            int iIndex = 2;
            // E.g. "@K##K" gives the template "##" and iLength 2. "@kAk" also works, but "@KAk"
            // never closes because 'k' differs from 'K'.
            while (iIndex < strPicture.Length && strPicture[iIndex] != strPicture[1])
                strTemplate += strPicture[iIndex++];
            if (iIndex < strPicture.Length && strPicture[iIndex] == strPicture[1]) {
                iLength = strTemplate.Length;
                iIndex++;
            }
            else {
                // An unclosed template such as "@K##" ends here, and strTemplate still holds "##",
                // so read bCorrect before using it.
                iLength = 0;
                bCorrect = false;
                strError = "The picture token isn't correct. All key-in template pictures begin with the @K delimiter and end with the K delimiter.";
                return;
            }
            if (iIndex < strPicture.Length)
                if (strPicture[iIndex] == 'B' || strPicture[iIndex] == 'b') {
                    bBlank = true;
                    iIndex++;
                }
            // Any text after the closing K and the optional B fails, with iLength reset to 0.
            if (iIndex < strPicture.Length) {
                iLength = 0;
                bCorrect = false;
                strError = "The picture token isn't correct.  In the picture at the index " + (iIndex + 1).ToString() + " the end of a picture was expected.";
            }
        }
    }
}
