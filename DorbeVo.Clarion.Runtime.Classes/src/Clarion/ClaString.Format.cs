/*
 * Renders a double as text by a Clarion-style picture: @N numbers, @E exponentials, @S strings, @D
 * dates, @T times, @P patterns and @K patterns, picked by the letter after '@' in either case.
 * Format first writes the value as fixed 30-decimal en-US text. The matching branch then reads its
 * own picture characters left to right with a running index. When the picture is not accepted it
 * returns an empty string; otherwise it builds the result from that text. The numeric and
 * exponential branches insert group marks by copying digits backwards into a buffer and reversing
 * it. The date and time branches take the integer part and split it with ClaDate or into
 * hundredths of a second, and Format keeps no fields of its own between calls.
 */
using System;
using System.IO.IsolatedStorage;
using System.Globalization;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
namespace Clarion
{
	/// <summary>
	/// Emulates the Clarion STRING (aka CSTRING, and PSTRING) data type
	/// </summary>
	public partial class ClaString:
	RefWraps.IClaReference, IDisposable, ICloneable, IConvertible, IComparable
	{
		
		
		/// <summary>
		/// Returns the formatted text, or an empty string when the picture is null, shorter than
		/// three characters, not opened by '@', of an unknown type, or refused by its branch's own
		/// checks. A final B or b asks most branches for blanks instead of a zero value.
		/// </summary>
		public static string Format(double nValue, string strPicture)
		{
			if (strPicture == null)
				return "";
			if (strPicture.Length < 3)
				return "";
			if (strPicture[0] != '@')
				return "";
			// Trailing spaces are dropped so that a closing B, P or K is the last character the
			// branches look at.
			strPicture = strPicture.TrimEnd(new char[] { ' ' });
			// The F30 en-US form has no exponent and always uses '.' as the point, which the digit
			// scans below rely on; 1234.5 becomes 1234.5 followed by 29 zeros.
			string strNumber = nValue.ToString("F30",new CultureInfo("en-US"));

			#region Test Numeric Picture
			// Numeric picture, read in this fixed order: leading currency ($ or text between
			// tildes), '-' or '(' sign, filler, width, grouping mark, decimal mark with places,
			// trailing sign, trailing currency, then B. For example "@N10.2" with 1234.5 gives "
			// 1,234.50".
			if (strPicture[1] == 'N' || strPicture[1] == 'n') { //Verify Numeric Picture
				// strLen and strDec start as "0" so Int32.Parse succeeds when no digits follow.
				string strLen = "0", strPreSymb = "", strPostSymb = "", strDec = "0";
				int i, nLen = 0, nDec = 0;
				// bNeg is a leading minus, bPos a trailing minus, bBracket parentheses, bDotGroup
				// prints groups as '.', bSkipFilling records that a filler was given.
				bool bNeg = false, bPos = false, bRightJ = false, bDotGroup = false, bBracket = false, bSkipFilling = false;
				char cFiller = ' ', cDecSeparatr = '.', cGroupSeparatr = ',';
				i = 2;
				//Verify pre currency symbol
				if (i < strPicture.Length) {
					if (strPicture[i] == '$') {
						strPreSymb += strPicture[i++];
					} else if (strPicture[i] == '~') {
						i++; //Jump the ~
						while (i < strPicture.Length && strPicture[i] != '~')
							strPreSymb += strPicture[i++];
						i++; //Jump the ~
					}
				}
				//Verify negative signs
				if (i < strPicture.Length) {
					// '(' asks for parentheses around negatives and '-' for a leading minus;
					// positive values get neither.
					if (strPicture[i] == '-' || strPicture[i] == '(')
						if (strPicture[i++] == '(')
							bBracket = true;
						else
							bNeg = true;
				}
				//Verify filler, note that CW seems to ignore the filler if there isn't this picture component
				if (i < strPicture.Length && (strPicture[i] == '*' || strPicture[i] == '_' || strPicture[i] == '0')) {
					// '_' asks for blank filling, while '*' and '0' are themselves the fill
					// character. A filler also turns off the default comma grouping further down.
					if (strPicture[i] == '_') {
						cFiller = ' ';
					} else cFiller = strPicture[i];
					i++;
					bSkipFilling = true;
				}
				//Verify Length
				while (i < strPicture.Length && Char.IsDigit(strPicture[i]))
					strLen += strPicture[i++];
				// A width of zero, including no width digits at all, rejects the picture.
				nLen = Int32.Parse(strLen);
				if (nLen == 0)
					return "";
				//Verify grouping symbol
				if (i < strPicture.Length && (strPicture[i] == '.' && (i + 1 >= strPicture.Length || (i + 1 < strPicture.Length && !Char.IsDigit(strPicture[i + 1]))) || strPicture[i] == '-' || strPicture[i] == '_')) {
					// A '.' only groups when no digit follows, since '.' with digits is the
					// decimal part. A '-' at the end of the picture or before a currency symbol or
					// B is the trailing minus instead, as in "@N8-".
					if (strPicture[i] == '-') {
						if (i + 1 == strPicture.Length || strPicture[i + 1] == '$' || strPicture[i + 1] == '~' || strPicture[i + 1]=='B' || strPicture[i+1]=='b')
							bPos = true;
						else cGroupSeparatr = strPicture[i];
					} else if (strPicture[i] == '_') {
						// '_' groups with blanks.
						cGroupSeparatr = ' ';
					} else cGroupSeparatr = strPicture[i];
					i++;
				}//Verify Decimal value
				if (i < strPicture.Length && (strPicture[i] == '.' || strPicture[i] == '`' || strPicture[i]=='v'))
				{
					// '`' gives a decimal comma, and if the group mark is still the default comma
					// it prints as '.', so "@N10`2" shows 1234.5 as "  1.234,50". A 'v' keeps the
					// places but prints no mark.
					if (strPicture[i] == '`') {
						cDecSeparatr = ',';
						if (cGroupSeparatr == ',')
							bDotGroup = true;
					} else cDecSeparatr = strPicture[i];
					i++;
					while (i < strPicture.Length && Char.IsDigit(strPicture[i]))
						strDec += strPicture[i++];
					nDec = Int32.Parse(strDec);
					// Decimal places must be fewer than the width, so "@N3.3" is rejected.
					if (nDec >= nLen)
						return "";
				}
				//Verify negative sign
				if (i < strPicture.Length && (strPicture[i] == '-' || strPicture[i] == ')')) {
					// A closing ')' needs the opening '('. A trailing '-' is refused after a
					// leading '-' and otherwise marks a trailing minus. An opening '(' with no ')'
					// rejects the picture too.
					if (strPicture[i++] == ')') {
						if (!bBracket)
							return "";
					}
					else {
						if (bNeg)
							return "";
						else
							bPos = true;
					}
				}else if (bBracket)
					return "";
				//Verify post currency symbol
				if (i < strPicture.Length ) {
					if (strPicture[i] == '$') {
						strPostSymb += strPicture[i++];
					} else if (strPicture[i] == '~') {
						i++; //Jump the ~
						while (i < strPicture.Length && strPicture[i] != '~')
							strPostSymb += strPicture[i++];
						i++; //Jump the ~
					}
					// A leading and a trailing currency symbol together reject the picture.
					if (strPreSymb.Length > 0 && strPostSymb.Length > 0) //Can't have both
						return "";
				}
				//Verify RIGHT
				if (i < strPicture.Length ) {
					if (strPicture[i] == 'B' || strPicture[i] == 'b') {
						bRightJ = true;
					}
				}
				i++;
				//Picture should be totaly processed
				if (i < strPicture.Length)
					return "";
				//Remove left side spaces
				strNumber = strNumber.TrimStart(null);

				#region Determine sign, isolate the integer portion from the deciaml and verify the value limits
				double nDouble = 0d;
				strLen = "";
				// Rebuilds the sign and digits of the F30 text; a lone sign or point, or a sign
				// followed by a point, leaves strLen empty so nDouble stays zero.
				if (strNumber.Length != 0) {
					int l = 0;
					if (strNumber[l] == '+' || strNumber[l] == '-')
						strLen += strNumber[l++];
					if (l < strNumber.Length) {
						while (l < strNumber.Length && (strNumber[l] == '.' || Char.IsDigit(strNumber[l]))) {
							strLen += strNumber[l];
							if (strNumber[l++] == '.')
								break;
						}
						while (l < strNumber.Length && Char.IsDigit(strNumber[l]))
							strLen += strNumber[l++];
					}
					else
						strLen = "";
					if (strNumber.Length == 1 && (strNumber[0] == '+' || strNumber[0] == '-' || strNumber[0] == '.'))
						strLen = "";
					if (strNumber.Length == 2 && strNumber[1] == '.' && (strNumber[0] == '+' || strNumber[0] == '-'))
						strLen = "";
				}
				if (strLen.Length > 0)
					nDouble = Double.Parse(strLen,new CultureInfo("en-US"));
				// With B, a value that reads as zero is shown as nLen blanks.
				if (nDouble == 0) {
					if (bRightJ)
						return new String(' ', nLen);
				}
				// The sign is set aside and only the magnitude is formatted, so both signs round
				// alike.
				bool nSign = false;
				if (nDouble < 0) {
					nSign = true;
					nDouble = -nDouble;
				}
				// Math.Round of a decimal only accepts 0 to 28 digits, so any wider precision is left
				// unrounded; a value past decimal's range has no fraction. Halves of the decimal the
				// value shows round away from zero, as ROUND and decimals do (1.005 gives 1.01).
				if (nDec >= 0 && nDec <= 28 && nDouble < 1e28)
					nDouble = (double)Math.Round((decimal)nDouble, nDec, MidpointRounding.AwayFromZero);
				// Writes exactly nDec places, e.g. 1234.5 with two places gives "1234.50".
				strNumber = nDouble.ToString("F" + nDec, new CultureInfo("en-US"));
				// Replaces the en-US point with the picture's mark, or drops it for 'v': "1234.50"
				// becomes "1234,50" under '`' and "123450" under 'v'.
				if (nDec > 0) {
					string nDiff = strNumber.Substring(0, strNumber.IndexOf('.'));
					string strAux = (strNumber.Length > (nDiff.ToString().Length) ? strNumber.Substring(nDiff.ToString().Length + 1, strNumber.Length - (nDiff.ToString().Length + 1)) : "0");
					strNumber = nDiff.ToString() + (cDecSeparatr != 'v' ? cDecSeparatr.ToString() : "") + (nDec > strAux.Length ? strAux.PadRight(nDec, '0') : strAux);
				}
				#endregion
				#region Totaly process the numbers
				string strNoSign = "";
				i = strNumber.Length - 1;
				// Walks the text from the right, copying the fraction and its mark first. Then
				// come the integer digits with a group mark before every fourth digit counted from
				// the point, and the buffer is reversed at the end.
				if (nDec > 0 && cDecSeparatr != 'v') {
					while (i >= 0 && strNumber[i] != cDecSeparatr) {
						strNoSign += strNumber[i--];
					}
					strNoSign += strNumber[i--];
				}
				int nGroup = 0;
				while (i >= 0) {
					if (nGroup == 3) {
						// With a filler and the default comma no mark is added, so "@N010" with
						// 1234 gives "0000001234"; with bDotGroup the mark is '.'.
						if (!bSkipFilling || cGroupSeparatr != ',')
							if (bDotGroup) {
								strNoSign += '.';
							}
							else {
								strNoSign += cGroupSeparatr;
							}
						nGroup = 0;
					}
					nGroup++;
					strNoSign += strNumber[i--];
				}
				strNumber = "";
				i = strNoSign.Length - 1;
				for (; i >= 0; i--) {
					strNumber += strNoSign[i];
				}
				#endregion
				#region Put Sign, Left Currency, Right Currency and replace the groups with spaces (note that the length should be verified before this)
				// A leading currency symbol comes first, then '(' or '-' for negatives only; a
				// trailing ')' or '-' follows the digits and comes before a trailing currency
				// symbol.
				string strLeft = "";
				if (strPreSymb.Length > 0)
					strLeft += strPreSymb;
				if (nSign) {
					if (bBracket)
						strLeft += "(";
					else if (bNeg)
						strLeft += "-";
				}
				string strRight2 = "";
				if (nSign) {
					if (bBracket)
						strRight2 += ")";
					else if (bPos)
						strRight2 += "-";
				}
				if (strPostSymb.Length > 0)
					strRight2 += strPostSymb;
				// Symbols alone wider than the field give an empty result. Digits that do not fit
				// give '#' marks after the leading symbols, e.g. "@N3" with 12345 gives "###".
				// Otherwise the filler goes left of the leading symbols, so "@N$*8" with 12 gives
				// "*****$12".
				if (nLen < strLeft.Length + strRight2.Length)
					return "";
				if (nLen < strLeft.Length + strRight2.Length + strNumber.Length)
					return strLeft.PadRight(nLen - strRight2.Length, '#') + strRight2;
				else 
					return strLeft.PadLeft(nLen - strRight2.Length - strNumber.Length, cFiller) + strNumber + strRight2;
				#endregion
			}
			#endregion
			#region Test Exponential Picture
			else if (strPicture[1] == 'E' || strPicture[1] == 'e') { //Verify Exponential Picture
				// Exponential picture: width, optional mark characters with the count of digits
				// before the mark, then B. The seven fixed places are the sign, the decimal mark
				// and the five characters of E+ddd.
				string strLen = "0", strPreMult = "0";
				int i, nLen = 0, nPrecStLen = 0;
				char cDecSeparatr = '.', cGroupSeparatr = ',';
				bool bRightJ = false;
				i = 2;
				//Verify Length
				while (i < strPicture.Length && Char.IsDigit(strPicture[i]))
					strLen += strPicture[i++];
				if (strLen.Length == 0)
					return "";
				nLen = Int32.Parse(strLen);
				if (nLen < 7)//Can't be smaller than 7 based on the example in Format
					return "";
				//Verify decimal symbols
				if (i < strPicture.Length) {
					// A single last character is the decimal mark. '`' gives a decimal comma with
					// '.' groups, and ".." gives '.' groups with a '.' point. Any other character
					// is the decimal mark, unless '.' follows, in which case it becomes the group
					// mark and '.' the point.
					if (i + 1 >= strPicture.Length)//Only one character left, can only be the decimal simbol
						cDecSeparatr = strPicture[i++];
					else if (strPicture[i] == '`') {
						i++; //Clarion says its ok to skip this character :(
						cDecSeparatr = ',';
						cGroupSeparatr = '.';
					}
					else if (strPicture[i] == '.') {
						if (strPicture[i + 1] == '.') {
							cGroupSeparatr='.';
							i++;
						}
						i++;
					}else{ //We can assume there are 2 characters, the first would be the group and the 2nd would be the decimal
						cDecSeparatr = strPicture[i++];
						if (strPicture[i] == '.') {
							cGroupSeparatr = cDecSeparatr;
							cDecSeparatr = '.';
							i++;
						}
					}
					while (i < strPicture.Length && Char.IsDigit(strPicture[i]))
						strPreMult += strPicture[i++];
					// strPreMult starts as "0"; its digits give nPrecStLen, the number of digits
					// shown before the decimal mark.
					nPrecStLen = Int32.Parse(strPreMult);
					if (nLen < nPrecStLen + 7)
						return "";
				}
				//Verify left justificateion
				if (i < strPicture.Length) {
					// B is looked for only as the picture's very last character.
					if (strPicture[strPicture.Length - 1] == 'B' || strPicture[strPicture.Length - 1] == 'b') {
						bRightJ = true;
					}
				}
				int nExpLen = 0;
				// nExpLen is nPrecStLen divided by 3 and rounded down when nPrecStLen is above 3,
				// else 0, e.g. 7 gives 2; it is taken from the width along with the seven fixed
				// places.
				if (nPrecStLen > 3)
					nExpLen = (nPrecStLen - (nPrecStLen % 3)) / 3;
				if (nLen < nPrecStLen + 7 + nExpLen)
					return "";
				#region Determine sign, isolate the integer portion from the deciaml and verify the value limits
				strNumber = strNumber.TrimStart(null);
				double nDouble = 0d;
				strLen = "";
				if (strNumber.Length != 0) {
					int l = 0;
					if (strNumber[l] == '+' || strNumber[l] == '-')
						strLen += strNumber[l++];
					if (l < strNumber.Length) {
						while (l < strNumber.Length && (strNumber[l] == '.' || Char.IsDigit(strNumber[l]))) {
							strLen += strNumber[l];
							if (strNumber[l++] == '.')
								break;
						}
						while (l < strNumber.Length && Char.IsDigit(strNumber[l]))
							strLen += strNumber[l++];
					}
					else
						strLen = "";
					if (strNumber.Length == 1 && (strNumber[0] == '+' || strNumber[0] == '-' || strNumber[0] == '.'))
						strLen = "";
					if (strNumber.Length == 2 && strNumber[1] == '.' && (strNumber[0] == '+' || strNumber[0] == '-'))
						strLen = "";
				}
				if (strLen.Length > 0)
					nDouble = Double.Parse(strLen,new CultureInfo("en-US"));
				// Both zero forms are exactly nLen characters: the blank sign, the optional 0, the
				// point, the zeros and "E+000".
				if (nDouble == 0) {
					if (bRightJ)
						return new String(' ', nLen);
					else
						if (nPrecStLen > 0)
							return " 0." + new string('0', nLen - (8)) + "E+000";
						else
							return " ." + new string('0', nLen - (7)) + "E+000";
				}
				bool nSign = false;
				if (nDouble < 0) {
					nSign = true;
					nDouble = -nDouble;
				}
				#endregion
				#region Do the Math
				int nCont = 0;
				// Scales the value by ten until it has no fraction, counting the shifts in nCont
				// as a negative power: 12.5 becomes 125 with nCont -1. The loop ends at the latest
				// once the magnitude passes 2^53, where every double is whole.
				while (nDouble - Math.Floor(nDouble) != 0) {
					nDouble *= 10;
					nCont--;
				}
				// The whole number is written out and its trailing zeros and point removed; zeros
				// before the point stay, so 1200 remains "1200".
				strNumber = nDouble.ToString("F30",new CultureInfo("en-US"));
				strNumber = strNumber.TrimEnd(new char[] { '0' });
				if (strNumber[strNumber.Length - 1] == '.')
					strNumber = strNumber.Substring(0, strNumber.Length - 1);
				// nStLen is the number of digits after the decimal mark.
				int nStLen = nLen - nPrecStLen - 7 - nExpLen;
				int nNumLen = strNumber.Length;
				// When all digits fit they are padded with zeros and the mark is set after
				// nPrecStLen digits. "@E12." with 12.5 pads "125" to "12500" and raises nCont to
				// 2, giving " .12500E+002".
				if (nStLen + nPrecStLen >= nNumLen) {
					nCont += strNumber.Length - nPrecStLen;
					strNumber = strNumber.PadRight(nStLen + nPrecStLen, '0');
					strNumber = strNumber.Substring(0, nPrecStLen) + cDecSeparatr + strNumber.Substring(nPrecStLen, strNumber.Length - nPrecStLen);
				} else {
					
					// Too many digits: a '.' after the kept digits lets Double.Parse read the rest
					// as a fraction. If the last digit is 5, it is raised by 0.1 so Math.Round,
					// which rounds halves to even by default, rounds up. E.g. 123456 with three
					// places and no lead digits rounds "123.456" to 123, and nCont 3+3 gives
					// ".123E+006".
					nCont += (strNumber.Length - (nPrecStLen + nStLen));
					strNumber = strNumber.Substring(0, nPrecStLen + nStLen) + '.' + strNumber.Substring(nPrecStLen + nStLen, strNumber.Length-(nPrecStLen+nStLen));
					nDouble = Double.Parse(strNumber,new CultureInfo("en-US"));
					if (strNumber[strNumber.Length - 1] == '5')
						nDouble += 0.1;
					nDouble = Math.Round(nDouble);
					nDouble = Math.Floor(nDouble);
					strNumber = nDouble.ToString("F0",new CultureInfo("en-US"));
					nCont += strNumber.Length - nPrecStLen;
					strNumber = strNumber.Substring(0, nPrecStLen) + cDecSeparatr + strNumber.Substring(nPrecStLen, strNumber.Length - nPrecStLen);
				}
				#endregion
				#region Totaly process the numbers
				// Same reversed grouping as the numeric branch, with '_' printed as a blank, then
				// a '-' or a blank is put in front for the sign.
				string strNoSign = "";
				i = strNumber.Length - 1;

				while (i >= 0 && strNumber[i] != cDecSeparatr) {
					strNoSign += strNumber[i--];
				}
				strNoSign += strNumber[i--];

				int nGroup = 0;
				while (i >= 0) {
					if (nGroup == 3) {

						strNoSign += (cGroupSeparatr == '_'?' ':cGroupSeparatr);
						nGroup = 0;
					}
					nGroup++;
					strNoSign += strNumber[i--];
				}
				strNumber = "";
				i = strNoSign.Length - 1;
				for (; i >= 0; i--) {
					strNumber += strNoSign[i];
				}
				if (nSign)
					strNumber = '-' + strNumber;
				else
					strNumber = ' ' + strNumber;
				#endregion
				#region Totaly process the exponent
				// The exponent's magnitude is zero-padded to three digits after E and its sign:
				// nCont -1 gives "E-001", and four or more digits print as they are.
				string strExp = "";
				nSign = false;
				if (nCont < 0) {
					nSign = true;
					nCont = -nCont;
				}
				if (nCont >= 0 && nCont <= 9) {
					strExp = "00" + nCont.ToString();
				}
				else
					if (nCont >= 10 && nCont <= 99)
						strExp = "0" + nCont.ToString();
					else
						strExp = nCont.ToString();
				strExp = "E" + (nSign?'-':'+') + strExp;
				#endregion
				return strNumber + strExp;
			}
			#endregion
			#region Test String Picture
			else if (strPicture[1] == 'S' || strPicture[1] == 's') { //Verify String Picture (param is S)
				int nLen;
				bool bLeft;
				string strAlign;
				GetStringPictureInfo(strPicture, out nLen, out bLeft, out strAlign);
				if (nLen == 0)
					return "";
				string res;
				if(nLen>nValue.ToString().Length)
					res=nValue.ToString().PadRight(nLen);
				else
					res=nValue.ToString().Substring(0, nLen);
				return res;
			}
			#endregion
			#region Test Date Picture
			else if (strPicture[1] == 'D' || strPicture[1] == 'd') { //Verify Date Picture
				if (strPicture.Length < 3)
					return "";
				string strLen = "0";
				char cDate = '/';
				bool bRight = false;
				int i = 2;
				char cFiller = ' ';
				while (i < strPicture.Length && Char.IsDigit(strPicture[i]))
					strLen += strPicture[i++];
				int nLen = Int32.Parse(strLen);
				if (i < strPicture.Length) {
					switch (strPicture[i]) {
						case '.':
							cDate = '.';
							i++;
							break;
						case '-':
							cDate = '-';
							i++;
							break;
						case '`':
							cDate = ',';
							i++;
							break;
						case '_':
							cDate = ' ';
							i++;
							break;
						default:
							cDate = '/';
							break;
					}

				}
				if (i < strPicture.Length)
					if (strPicture[i] == '>' || strPicture[i] == '<')
						cFiller = strPicture[i++];
				string strSpace = "0";
				if (cFiller != ' ') {
					while (i < strPicture.Length && Char.IsDigit(strPicture[i]))
						strSpace += strPicture[i++];
					if (strSpace.Length > 0)
					{
						Int32.Parse(strSpace);
					}
				}
				while (i < strPicture.Length && strPicture[i] == ' ')
					i++;
				if (i < strPicture.Length)
					if (strPicture[i] == 'b' || strPicture[i] == 'B') {
						bRight = true;
						i++;
					}
				if (i < strPicture.Length)//Picture should be totaly processd
					return "";
				// Only the integer digits count and a leading sign is skipped, so -5 and 5 give
				// the same day number.
				strNumber = strNumber.TrimStart(null);
				string strValue = "0";
				int nDate = 0;
				i = 0;
				if (i < strNumber.Length)
					if (strNumber[i] == '+' || strNumber[i] == '-')
						i++;
				while (i < strNumber.Length && Char.IsDigit(strNumber[i]))
					strValue += strNumber[i++];
				nDate = Int32.Parse(strValue);
				
				// Styles 17 and 18 convert to DateTime: 17 uses the current culture's short date
				// and 18 spells the month in English. Any exception gives an empty string.
				if (nLen == 17 || nLen == 18) {
					DateTime dtNumber;
					string strDate;
					try
					{
						dtNumber = (DateTime)(new ClaDate(nDate));
						if(nLen==17)
							strDate = dtNumber.ToShortDateString();
						else
							strDate = dtNumber.ToString("dd MMMM yyyy",new CultureInfo("en-US",false));
					}catch(Exception){
						strDate="";
					}
					return strDate;
				}
				// In style 1 and the styles below, a day number outside ClaDate's range prints a
				// blank template with separators, or all blanks with B. A '0' right after @D, as
				// in "@D01", zero-pads the leading field, and two-digit years take characters 2
				// and 3 of the year text. Style 1 is month, day and two-digit year.
				if (nLen == 1) {
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue) {
						if (bRight)
							return new string(' ', 8);
						return "  " + cDate + "  " + cDate + "  ";
					}
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					if (strPicture[2] == '0')
						return (nMonth >= 1 && nMonth <= 9 ? "0" + nMonth.ToString() : nMonth.ToString()) + cDate + (nDay >= 1 && nDay <= 9 ? "0" + nDay.ToString() : nDay.ToString()) + cDate + nYear.ToString()[2] + nYear.ToString()[3];
					return (nMonth.ToString()) + cDate + (nDay >= 1 && nDay <= 9 ? "0" + nDay.ToString() : nDay.ToString()) + cDate + (nYear.ToString())[2] + (nYear.ToString())[3];
				}
				else if (nLen == 2) {
					// Style 2: month, day, four-digit year.
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue) {
						if (bRight)
							return new string(' ', 8);
						return "  " + cDate + "  " + cDate + "  ";
					}
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					if (strPicture[2] == '0')
						return (nMonth >= 1 && nMonth <= 9 ? "0" + nMonth.ToString() : nMonth.ToString()) + cDate + (nDay >= 1 && nDay <= 9 ? "0" + nDay.ToString() : nDay.ToString()) + cDate + nYear.ToString();
					return (nMonth.ToString()) + cDate + (nDay >= 1 && nDay <= 9 ? "0" + nDay.ToString() : nDay.ToString()) + cDate + (nYear.ToString());
				}
				else if (nLen == 3) {
					// Style 3: three-letter month, a blank, the day, then the separator and the
					// year; the default '/' becomes a comma.
					if (cDate == '/')
						cDate = ',';
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue) {
						if (bRight)
							return new string(' ', 11);
						return "      " + cDate + "    ";
					}
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					string strMonth = "";
					switch (nMonth) {
						case 1:
							strMonth = "JAN";
							break;
						case 2:
							strMonth = "FEB";
							break;
						case 3:
							strMonth = "MAR";
							break;
						case 4:
							strMonth = "APR";
							break;
						case 5:
							strMonth = "MAY";
							break;
						case 6:
							strMonth = "JUN";
							break;
						case 7:
							strMonth = "JUL";
							break;
						case 8:
							strMonth = "AUG";
							break;
						case 9:
							strMonth = "SEP";
							break;
						case 10:
							strMonth = "OCT";
							break;
						case 11:
							strMonth = "NOV";
							break;
						case 12:
							strMonth = "DEC";
							break;

					}
					return strMonth + " " + (nDay >= 1 && nDay <= 9 ? "0" + nDay.ToString() : nDay.ToString()) + cDate + nYear.ToString();
				}
				else if (nLen == 4) {
					// Style 4: full month name, day, separator, a blank and the year; the default
					// '/' becomes a comma.
					if (cDate == '/')
						cDate = ',';
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue) {
						if (bRight)
							return new string(' ', 18);
						return "            " + cDate + "    ";
					}
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					string strMonth = "";
					switch (nMonth) {
						case 1:
							strMonth = "January";
							break;
						case 2:
							strMonth = "February";
							break;
						case 3:
							strMonth = "March";
							break;
						case 4:
							strMonth = "April";
							break;
						case 5:
							strMonth = "May";
							break;
						case 6:
							strMonth = "June";
							break;
						case 7:
							strMonth = "July";
							break;
						case 8:
							strMonth = "August";
							break;
						case 9:
							strMonth = "September";
							break;
						case 10:
							strMonth = "October";
							break;
						case 11:
							strMonth = "November";
							break;
						case 12:
							strMonth = "December";
							break;
					}
					return strMonth + " " + (nDay >= 1 && nDay <= 9 ? "0" + nDay.ToString() : nDay.ToString()) + cDate + " " + nYear.ToString();
				}
				else if (nLen == 5) {
					// Style 5: day, month, two-digit year.
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue) {
						if (bRight)
							return new string(' ', 8);
						return "  " + cDate + "  " + cDate + "  ";
					}
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					if (strPicture[2] == '0')
						return (nDay >= 1 && nDay <= 9 ? "0" + nDay.ToString() : nDay.ToString()) + cDate + (nMonth >= 1 && nMonth <= 9 ? "0" + nMonth.ToString() : nMonth.ToString()) + cDate + nYear.ToString()[2] + nYear.ToString()[3];
					return (nDay.ToString()) + cDate + (nMonth >= 1 && nMonth <= 9 ? "0" + nMonth.ToString() : nMonth.ToString()) + cDate + (nYear.ToString())[2] + (nYear.ToString())[3];
				}
				else if (nLen == 6) {
					// Style 6: day, month, four-digit year.
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue) {
						if (bRight)
							return new string(' ', 10);
						return "  " + cDate + "  " + cDate + "    ";
					}
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					if (strPicture[2] == '0')
						return (nDay >= 1 && nDay <= 9 ? "0" + nDay.ToString() : nDay.ToString()) + cDate + (nMonth >= 1 && nMonth <= 9 ? "0" + nMonth.ToString() : nMonth.ToString()) + cDate + nYear.ToString();
					return (nDay.ToString()) + cDate + (nMonth >= 1 && nMonth <= 9 ? "0" + nMonth.ToString() : nMonth.ToString()) + cDate + (nYear.ToString());
				}
				else if (nLen == 7) {
					// Style 7: day, three-letter month, two-digit year; the default separator
					// becomes a blank.
					if (cDate == '/')
						cDate = ' ';
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue) {
						if (bRight)
							return new string(' ', 11);
						return "  " + cDate + "   " + cDate + "  ";
					}
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					string strMonth = "";
					switch (nMonth) {
						case 1:
							strMonth = "JAN";
							break;
						case 2:
							strMonth = "FEB";
							break;
						case 3:
							strMonth = "MAR";
							break;
						case 4:
							strMonth = "APR";
							break;
						case 5:
							strMonth = "MAY";
							break;
						case 6:
							strMonth = "JUN";
							break;
						case 7:
							strMonth = "JUL";
							break;
						case 8:
							strMonth = "AUG";
							break;
						case 9:
							strMonth = "SEP";
							break;
						case 10:
							strMonth = "OCT";
							break;
						case 11:
							strMonth = "NOV";
							break;
						case 12:
							strMonth = "DEC";
							break;
					}
					if (strPicture[2] == '0')
						return (nDay >= 1 && nDay <= 9 ? "0" + nDay.ToString() : nDay.ToString()) + cDate + strMonth + cDate + nYear.ToString()[2] + nYear.ToString()[3];
					return (nDay.ToString()) + cDate + strMonth + cDate + (nYear.ToString())[2] + (nYear.ToString())[3];
				}
				else if (nLen == 8) {
					// Style 8: day, three-letter month, four-digit year, blank-separated by
					// default.
					if (cDate == '/')
						cDate = ' ';
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue) {
						if (bRight)
							return new string(' ', 13);
						return "  " + cDate + "   " + cDate + "    ";
					}
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					string strMonth = "";
					switch (nMonth) {
						case 1:
							strMonth = "JAN";
							break;
						case 2:
							strMonth = "FEB";
							break;
						case 3:
							strMonth = "MAR";
							break;
						case 4:
							strMonth = "APR";
							break;
						case 5:
							strMonth = "MAY";
							break;
						case 6:
							strMonth = "JUN";
							break;
						case 7:
							strMonth = "JUL";
							break;
						case 8:
							strMonth = "AUG";
							break;
						case 9:
							strMonth = "SEP";
							break;
						case 10:
							strMonth = "OCT";
							break;
						case 11:
							strMonth = "NOV";
							break;
						case 12:
							strMonth = "DEC";
							break;
					}
					if (strPicture[2] == '0')
						return (nDay >= 1 && nDay <= 9 ? "0" + nDay.ToString() : nDay.ToString()) + cDate + strMonth + cDate + nYear.ToString();
					return (nDay.ToString()) + cDate + strMonth + cDate + nYear.ToString();
				}
				else if (nLen == 9) {
					// Style 9: two-digit year, month, day.
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue) {
						if (bRight)
							return new string(' ', 8);
						return "  " + cDate + "  " + cDate + "  ";
					}
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					return nYear.ToString()[2].ToString() + nYear.ToString()[3] + cDate + (nMonth >= 1 && nMonth <= 9 ? "0" + nMonth.ToString() : nMonth.ToString()) + cDate + (nDay >= 1 && nDay <= 9 ? "0" + nDay.ToString() : nDay.ToString());
				}
				else if (nLen == 10) {
					// Style 10: four-digit year, month, day.
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue) {
						if (bRight)
							return new string(' ', 10);
						return "    " + cDate + "  " + cDate + "  ";
					}
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					return nYear.ToString() + cDate + (nMonth >= 1 && nMonth <= 9 ? "0" + nMonth.ToString() : nMonth.ToString()) + cDate + (nDay >= 1 && nDay <= 9 ? "0" + nDay.ToString() : nDay.ToString());
				}
				else if (nLen == 11) {
					// Style 11 has no separators, and out-of-range values give six blanks with or
					// without B.
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue)
						return "      ";
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					return nYear.ToString()[2].ToString() + nYear.ToString()[3] + (nMonth >= 1 && nMonth <= 9 ? "0" + nMonth.ToString() : nMonth.ToString()) + (nDay >= 1 && nDay <= 9 ? "0" + nDay.ToString() : nDay.ToString());
				}
				else if (nLen == 12) {
					// Style 12: four-digit year, month and day with no separators; out-of-range
					// values give eight blanks.
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue)
						return "        ";
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					return nYear.ToString() + (nMonth >= 1 && nMonth <= 9 ? "0" + nMonth.ToString() : nMonth.ToString()) + (nDay >= 1 && nDay <= 9 ? "0" + nDay.ToString() : nDay.ToString());
				}
				else if (nLen == 13) {
					// Style 13: month and two-digit year.
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue) {
						if (bRight)
							return new string(' ', 5);
						return "  " + cDate + "  ";
					}
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					if (strPicture[2] == '0')
						return (nMonth >= 1 && nMonth <= 9 ? "0" + nMonth.ToString() : nMonth.ToString()) + cDate + nYear.ToString()[2] + nYear.ToString()[3];
					return (nMonth.ToString()) + cDate + (nYear.ToString())[2] + (nYear.ToString())[3];
				}
				else if (nLen == 14) {
					// Style 14: month and four-digit year.
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue) {
						if (bRight)
							return new string(' ', 7);
						return "  " + cDate + "    ";
					}
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					if (strPicture[2] == '0')
						return (nMonth >= 1 && nMonth <= 9 ? "0" + nMonth.ToString() : nMonth.ToString()) + cDate + nYear.ToString();
					return (nMonth.ToString()) + cDate + nYear.ToString();
				}
				else if (nLen == 15) {
					// Style 15: two-digit year and month.
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue) {
						if (bRight)
							return new string(' ', 5);
						return "  " + cDate + "  ";
					}
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					return nYear.ToString()[2].ToString() + nYear.ToString()[3] + cDate + (nMonth >= 1 && nMonth <= 9 ? "0" + nMonth.ToString() : nMonth.ToString());
				}
				else if (nLen == 16) {
					// Style 16: four-digit year and month.
					if (nDate < ClaDate.MinValue || nDate > ClaDate.MaxValue) {
						if (bRight)
							return new string(' ', 7);
						return "    " + cDate + "  ";
					}
					int nYear, nMonth, nDay;
					nYear = ClaDate.Year(nDate);
					nMonth = ClaDate.Month(nDate);
					nDay = ClaDate.Day(nDate);
					return nYear.ToString() + cDate + (nMonth >= 1 && nMonth <= 9 ? "0" + nMonth.ToString() : nMonth.ToString());
				}
				// Any other date style gives an empty string.
				return "";
			}
			#endregion
			#region Test Time Picture
			else if (strPicture[1] == 'T' || strPicture[1] == 't') { //Verify Time Picture
				if (strPicture.Length < 3)
					return "";
				string strLen = "0";
				char cTime = ':';
				bool bRight = false;
				int i = 2;
				while (i < strPicture.Length && Char.IsDigit(strPicture[i]))
					strLen += strPicture[i++];
				int nLen = Int32.Parse(strLen);
				while (i < strPicture.Length && strPicture[i] == ' ')
					i++;
				if (i < strPicture.Length && strPicture[i] == ':')
					return "";
				if (i < strPicture.Length && (strPicture[i] == '.' || strPicture[i] == '`' || strPicture[i] == '-' || strPicture[i] == '_')) {
					switch (strPicture[i]) {
						case '.':
							cTime = '.';
							break;
						case '-':
							cTime = '-';
							break;
						case '`':
							cTime = ',';
							break;
						case '_':
							cTime = ' ';
							break;
					}
					i++;
				}
				while (i < strPicture.Length && strPicture[i] == ' ')
					i++;
				if (i < strPicture.Length)
					if (strPicture[i] == 'b' || strPicture[i] == 'B') {
						bRight = true;
					}
				strNumber = strNumber.TrimStart(null);
				string strValue = "0";
				int nTime = 0;
				i = 0;
				if (i < strNumber.Length)
					if (strNumber[i] == '+' || strNumber[i] == '-')
						i++;
				while (i < strNumber.Length && Char.IsDigit(strNumber[i]))
					strValue += strNumber[i++];
				// As with dates, only the integer digits count and a leading sign is skipped.
				nTime = Int32.Parse(strValue);
				// Styles 7 and 8 convert through ClaTime to DateTime and use the current culture's
				// short or long time; a FormatException gives an empty string.
				if(nLen==7 || nLen==8)
				{
					DateTime dtNumber;
					string strTime;
					try
					{
						dtNumber = (DateTime)(new ClaTime(nTime));
						if(nLen==7)
							strTime = dtNumber.ToShortTimeString();
						else
							strTime = dtNumber.ToLongTimeString();
					}
					catch(FormatException){
						strTime="";
					}
					return strTime;
				}
				// One is taken off a nonzero value, and the arithmetic reads the rest as
				// hundredths of a second: 360000 per hour, 6000 per minute, 100 per second. Thus
				// 360001 gives "1:00" in style 1, and a raw 1 becomes 0 like a raw 0, so both
				// print blank under B.
				if (nTime != 0)
					nTime -= 1;
				// Style 1: hour and minutes; a '0' after @T zero-pads the hour.
				if (nLen == 1) {
					if (nTime == 0 && bRight)
						return new string(' ', 5);
					int nHour = (nTime - nTime % 360000) / 360000;
					int nMin = (nTime - nHour * 360000 - (nTime - nHour * 360000) % 6000) / 6000;
					if (strPicture[2] == '0')
						return (nHour >= 0 && nHour <= 9 ? "0" + nHour.ToString() : nHour.ToString()) + cTime + (nMin >= 0 && nMin <= 9 ? "0" + nMin.ToString() : nMin.ToString());
					return nHour.ToString() + cTime + (nMin >= 0 && nMin <= 9 ? "0" + nMin.ToString() : nMin.ToString());
				}
				else if (nLen == 2) {
					// Style 2: hour and minutes with no separator.
					if (nTime == 0 && bRight)
						return new string(' ', 4);
					int nHour = (nTime - nTime % 360000) / 360000;
					int nMin = (nTime - nHour * 360000 - (nTime - nHour * 360000) % 6000) / 6000;
					if (strPicture[2] == '0')
						return (nHour >= 0 && nHour <= 9 ? "0" + nHour.ToString() : nHour.ToString()) + (nMin >= 0 && nMin <= 9 ? "0" + nMin.ToString() : nMin.ToString());
					return nHour.ToString() + (nMin >= 0 && nMin <= 9 ? "0" + nMin.ToString() : nMin.ToString());
				}
				else if (nLen == 3) {
					// Style 3: a 12-hour clock with AM or PM, and the hour blank-padded unless '0'
					// follows @T; 13:05 shows as " 1:05PM".
					if (nTime == 0 && bRight)
						return new string(' ', 7);
					int nHour = (nTime - nTime % 360000) / 360000;
					int nMin = (nTime - nHour * 360000 - (nTime - nHour * 360000) % 6000) / 6000;
					string striCm_AM = "AM";
					if (nHour >= 12)
						striCm_AM = "PM";
					if (nHour > 12)
						nHour -= 12;
					// The hour after midnight is shown as 12, not 0.
					if (nHour == 0)
						nHour = 12;
					if (strPicture[2] == '0')
						return (nHour >= 0 && nHour <= 9 ? "0" + nHour.ToString() : nHour.ToString()) + cTime + (nMin >= 0 && nMin <= 9 ? "0" + nMin.ToString() : nMin.ToString()) + striCm_AM;
					return (nHour >= 0 && nHour <= 9 ? " " + nHour.ToString() : nHour.ToString()) + cTime + (nMin >= 0 && nMin <= 9 ? "0" + nMin.ToString() : nMin.ToString()) + striCm_AM;
				}
				else if (nLen == 4) {
					// Style 4: hours, minutes and seconds.
					if (nTime == 0 && bRight)
						return new string(' ', 8);
					int nHour = (nTime - nTime % 360000) / 360000;
					int nMin = (nTime - nHour * 360000 - (nTime - nHour * 360000) % 6000) / 6000;
					int nSec = (nTime - nHour * 360000 - nMin * 6000 - (nTime - nHour * 360000 - nMin * 6000) % 100) / 100;
					if (strPicture[2] == '0')
						return (nHour >= 0 && nHour <= 9 ? "0" + nHour.ToString() : nHour.ToString()) + cTime + (nMin >= 0 && nMin <= 9 ? "0" + nMin.ToString() : nMin.ToString()) + cTime + (nSec >= 0 && nSec <= 9 ? "0" + nSec.ToString() : nSec.ToString());
					return nHour.ToString() + cTime + (nMin >= 0 && nMin <= 9 ? "0" + nMin.ToString() : nMin.ToString()) + cTime + (nSec >= 0 && nSec <= 9 ? "0" + nSec.ToString() : nSec.ToString());
				}
				else if (nLen == 5) {
					// Style 5: hours, minutes and seconds with no separators.
					if (nTime == 0 && bRight)
						return new string(' ', 6);
					int nHour = (nTime - nTime % 360000) / 360000;
					int nMin = (nTime - nHour * 360000 - (nTime - nHour * 360000) % 6000) / 6000;
					int nSec = (nTime - nHour * 360000 - nMin * 6000 - (nTime - nHour * 360000 - nMin * 6000) % 100) / 100;
					if (strPicture[2] == '0')
						return (nHour >= 0 && nHour <= 9 ? "0" + nHour.ToString() : nHour.ToString()) + (nMin >= 0 && nMin <= 9 ? "0" + nMin.ToString() : nMin.ToString()) + (nSec >= 0 && nSec <= 9 ? "0" + nSec.ToString() : nSec.ToString());
					return nHour.ToString() + (nMin >= 0 && nMin <= 9 ? "0" + nMin.ToString() : nMin.ToString()) + (nSec >= 0 && nSec <= 9 ? "0" + nSec.ToString() : nSec.ToString());
				}
				else if (nLen == 6) {
					// Style 6: a 12-hour clock with seconds and AM or PM.
					if (nTime == 0 && bRight)
						return new string(' ', 10);
					int nHour = (nTime - nTime % 360000) / 360000;
					int nMin = (nTime - nHour * 360000 - (nTime - nHour * 360000) % 6000) / 6000;
					int nSec = (nTime - nHour * 360000 - nMin * 6000 - (nTime - nHour * 360000 - nMin * 6000) % 100) / 100;
					string striCm_AM = "AM";
					if (nHour >= 12)
						striCm_AM = "PM";
					if (nHour > 12)
						nHour -= 12;
					if (nHour == 0)
						nHour = 12;
					if (strPicture[2] == '0')
						return (nHour >= 0 && nHour <= 9 ? "0" + nHour.ToString() : nHour.ToString()) + cTime + (nMin >= 0 && nMin <= 9 ? "0" + nMin.ToString() : nMin.ToString()) + cTime + (nSec >= 0 && nSec <= 9 ? "0" + nSec.ToString() : nSec.ToString()) + striCm_AM;
					return (nHour >= 0 && nHour <= 9 ? " " + nHour.ToString() : nHour.ToString()) + cTime + (nMin >= 0 && nMin <= 9 ? "0" + nMin.ToString() : nMin.ToString()) + cTime + (nSec >= 0 && nSec <= 9 ? "0" + nSec.ToString() : nSec.ToString()) + striCm_AM;
				}
				// Any other time style gives an empty string.
				return "";
			}
			#endregion
			#region Test Picture
			else if (strPicture[1] == 'P' || strPicture[1] == 'p') { //Verift Picture (param is P)
				// Pattern picture: the text between @P and a closing P of the same case,
				// optionally followed by B. '#' and '<' are digit places, and every other
				// character is copied as it is.
				bool bRight = false;
				if (strPicture.Length <= 3)
					return "";
				if (strPicture[strPicture.Length - 1] == 'B' || strPicture[strPicture.Length - 1] == 'b') {
					if (strPicture[strPicture.Length - 2] == strPicture[1] && strPicture.Length > 4) {
						bRight = true;
					} else
						if (strPicture[strPicture.Length - 1] != strPicture[1])
							return "";
				}
				else
					if (strPicture[strPicture.Length - 1] != strPicture[1])
						return "";
				// Keeps only the text between @P and the closing P, dropping the closing P and any
				// B after it.
				string strPic = strPicture.Substring(2, strPicture.Length - (3+(bRight?1:0)));//Get what remains of the old picture, the 1 accounts for the right just char
				strNumber = strNumber.TrimStart(null);
				string strVal = "";
				int i = 0;
				// Only integer digits are used, after a leading '-' and leading zeros are skipped,
				// so no sign is ever printed.
				if (strNumber.Length > 0 && strNumber[0] == '-') 
					i++;
				while (i < strNumber.Length)
					if (strNumber[i] == '0')
						i++;
					else break;
				while (i < strNumber.Length && Char.IsDigit(strNumber[i]))
					strVal += strNumber[i++];
				// A zero value with B prints as blanks the width of the pattern.
				if (strVal.Length == 0 || strVal == "0") {
					if (bRight)
						return new string(' ', strPic.Length);
				}
				int nJ = 0;
				foreach (char c in strPic)
					if (c == '#' || c == '<')
						nJ++;
				// More digits than places gives the bare pattern, with '#' as '0' and '<' as a
				// blank.
				if (strVal.Length > nJ) {
					strNumber = strPic.Replace('<', ' ').Replace('#', '0');
				}
				else {
					strNumber = "";
					int nStPic = strPic.Length - 1;
					int nStVal=strVal.Length-1;
					// Filling from the right, "@P###-##P" with 123 gives "001-23" and with 12345
					// gives "123-45".
					for (; nStPic >= 0; nStPic--) {
						char cTemp = strPic[nStPic];
						if (cTemp == '#' || cTemp == '<') {
							if (nStVal >= 0) {
								// Digits fill the places from the right, '#' or '<' alike (leading
								// zeros are already dropped, so an inner zero is shown). Places
								// with no digit left become '0' for '#' or ' ' for '<'.
								strNumber = strVal[nStVal] + strNumber;
								nStVal--;
							} else
								strNumber = (cTemp == '#' ? '0' : ' ') + strNumber;
						} else
							strNumber = cTemp + strNumber;
					}
				}
				return strNumber;
			}
			#endregion
			#region Test Stars Picture
			else if (strPicture[1] == 'K' || strPicture[1] == 'k') { //Verify Stars Picture (param is K)
				// Same delimiter and B rules as the @P branch, with K as the closing letter.
				bool bRight = false;
				if (strPicture.Length <= 3)
					return "";
				if (strPicture[strPicture.Length - 1] == 'B' || strPicture[strPicture.Length - 1] == 'b') {
					if (strPicture[strPicture.Length - 2] == strPicture[1] && strPicture.Length > 4) {
						bRight = true;
					} else
						if (strPicture[strPicture.Length - 1] != strPicture[1])
							return "";
				}
				else
					if (strPicture[strPicture.Length - 1] != strPicture[1])
						return "";
				strPicture=strPicture.Substring(2, strPicture.Length - (3+(bRight?1:0)));//Get what remains of the old picture, the 1 accounts for the right just
				// nLen counts the characters the picture would show. In a run of '<' every second
				// one is not counted, so "<<" counts one. A backslash before '\' or '<' counts one
				// along with it, a backslash before anything else counts nothing, and a final
				// backslash counts one.
				int nLen = 0;
				bool bUTC = true;
				for (int i = 0; i < strPicture.Length; i++) {
					if (strPicture[i] == '<') {
						if (bUTC) {
							nLen++;
							bUTC = false;
						}
						else
							bUTC = true;
					}
					else if (strPicture[i] == '\\') {						
						if (i+1<strPicture.Length){ 
							if (strPicture[i+1] == '\\' || strPicture[i + 1] == '<') {
								i++;
								nLen++;
							}
						}else	
							nLen++;
						bUTC = true;
					}
					else {
						nLen++;
						bUTC = true;
					}
				}
				// The value's F30 text is cut to nLen characters or padded with blanks up to it.
				if(nLen<=strNumber.Length)
					return strNumber.Substring(0, nLen);
				else
					return strNumber.PadRight(nLen);
			}
			#endregion
			// An unknown letter after '@' gives an empty string.
			return "";

		}

	}

}
