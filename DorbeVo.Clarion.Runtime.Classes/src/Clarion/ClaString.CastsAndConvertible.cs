/*
 * Converts the text of a ClaString into numbers, booleans, chars, dates and other Clarion types by
 * lenient parsing. Surrounding spaces are trimmed, then a sign, integer digits and an optional
 * fraction are collected, and scanning stops at the first character that does not fit, so trailing
 * text is ignored rather than rejected. The static CastStringTo* helpers do the parsing, and the
 * IConvertible members cast the instance to string and route through them: every integer target
 * goes through CastStringToLong and is then narrowed by a cast. ToType dispatches on the requested
 * type, and CompareTo relies on the class's own comparison operators.
 */
using System;
using System.Globalization;

namespace Clarion
{
    public partial class ClaString : Clarion.RefWraps.IClaReference, IDisposable, ICloneable, IConvertible, IComparable
    {
		
		/// <summary>
		/// Pairs a character buffer with a byte buffer; the constructor sets neither, so both start
		/// null.
		/// </summary>
		protected class StringWrapper
		{
			public char[] m_aChars;
			public byte[] m_aBytes;

			public StringWrapper() { }

		};

		/// <summary>
		/// Builds a clean mantissa string from the leading numeric part and parses that. For
		/// example "  -12.5abc " is trimmed to "-12.5abc" and collected as "-012.5", and the
		/// exponent scan then gets "abc".
		/// </summary>
		public static double CastStringToReal(string strValue)
		{
			// A null argument throws NullReferenceException here, as in the other CastStringTo
			// helpers.
			if (strValue == null) { throw new NullReferenceException(); }
			string strMantissa;
			int iExponentSet;
			bool negative;
			int exponent;
			System.Globalization.CultureInfo ciENUS;
			// Only space characters are trimmed, so tabs or newlines around the number stop the
			// scan at once.
			strValue = strValue.TrimEnd(' ').TrimStart(' ');
			if (strValue.Length == 0)
				return 0.0;

			strMantissa = "";
			iExponentSet = 0;

			if (iExponentSet < strValue.Length &&
			   (strValue[iExponentSet] == '-' || strValue[iExponentSet] == '+'))
			{
				strMantissa = strMantissa + strValue[iExponentSet++];
			}

			// The inserted zero keeps the mantissa parseable when no integer digits follow, so
			// ".5" becomes "0.5" and a lone "-" becomes "-0".
			strMantissa += "0";

			while (iExponentSet < strValue.Length && Char.IsDigit(strValue, iExponentSet))
			{
				strMantissa = strMantissa + strValue[iExponentSet++];
			}
			if (iExponentSet < strValue.Length && strValue[iExponentSet] == '.')
			{
				strMantissa = strMantissa + strValue[iExponentSet++];

				while (iExponentSet < strValue.Length && Char.IsDigit(strValue, iExponentSet))
				{
					strMantissa = strMantissa + strValue[iExponentSet++];
				}
			}

			// Exponent part ...
			if (iExponentSet < strValue.Length && ClaDecimal.ScanExponent(strValue.Substring(iExponentSet, strValue.Length - iExponentSet),
			   out negative, out exponent))
			{
				// When an exponent suffix is recognised, the mantissa is rewritten with it so the
				// final Parse sees a single number.
				strMantissa = ClaDecimal.ConvertExponentToFloatFormat(strMantissa, negative, exponent);
			}
			// Parsing with en-US makes '.' the decimal separator whatever the current culture is.
			ciENUS = new System.Globalization.CultureInfo("en-US");
			return Double.Parse(strMantissa, ciENUS);
		} // CastStringToReal

		/// <summary>
		/// Works like CastStringToReal, but only '-' is taken as a sign, so digits after a leading
		/// '+' are not collected into the mantissa.
		/// </summary>
		public static decimal CastStringToDecimal(string strValue)
		{
			if (strValue == null) { throw new NullReferenceException(); }
			string strMantissa;
			int iExponentSet;
			bool negative;
			int exponent;
			System.Globalization.CultureInfo ciENUS;
			decimal dAnswer;
			strValue = strValue.TrimEnd(' ').TrimStart(' ');
			if (strValue.Length == 0)
				return new decimal(0);

			strMantissa = "";
			iExponentSet = 0;
			if (iExponentSet < strValue.Length && strValue[iExponentSet] == '-')
			{
				strMantissa = strMantissa + strValue[iExponentSet++];
			}

			strMantissa += "0";

			while (iExponentSet < strValue.Length && Char.IsDigit(strValue, iExponentSet))
			{
				strMantissa = strMantissa + strValue[iExponentSet++];
			}
			if (iExponentSet < strValue.Length && strValue[iExponentSet] == '.')
			{
				strMantissa = strMantissa + strValue[iExponentSet++];

				while (iExponentSet < strValue.Length && Char.IsDigit(strValue, iExponentSet))
				{
					strMantissa = strMantissa + strValue[iExponentSet++];
				}
			}

			// Exponent part ...
			if (iExponentSet < strValue.Length && ClaDecimal.ScanExponent(strValue.Substring(iExponentSet, strValue.Length - iExponentSet),
			   out negative, out exponent))
			{
				strMantissa = ClaDecimal.ConvertExponentToFloatFormat(strMantissa, negative, exponent);
			}

			ciENUS = new System.Globalization.CultureInfo("en-US");
			try
			{
				dAnswer = Decimal.Parse(strMantissa, ciENUS);
			}
			// On overflow, retry with the first 29 digits, then with the first 28 digits
			catch (OverflowException)
			{
				try
				{
					// Keeps 29 digit characters plus one each for a '.' and a '-' if present; the
					// inserted leading zero counts as one of the digits. With "-0" followed by 40
					// digits and no point, 30 characters are kept, which are "-0" and 28 digits.
					// The kept prefix is parsed as is, without padding zeros for the dropped
					// digits.
					int intCharsToParse = 29 + (strMantissa.IndexOf('.') == -1 ? 0 : 1) + (strMantissa.IndexOf('-') == -1 ? 0 : 1);
					dAnswer = Decimal.Parse(strMantissa.Substring(0, intCharsToParse), ciENUS);
				}
				catch (OverflowException)
				{
					// Second retry keeps one digit fewer than the first.
					int intCharsToParse = 28 + (strMantissa.IndexOf('.') == -1 ? 0 : 1) + (strMantissa.IndexOf('-') == -1 ? 0 : 1);
					dAnswer = Decimal.Parse(strMantissa.Substring(0, intCharsToParse), ciENUS);
				}
			}

			return dAnswer;
		} //CastStringToDecimal

		/// <summary>
		/// Collects only a '-' sign and integer digits, so a fraction is dropped and "12.9" yields
		/// 12.
		/// </summary>
		public static long CastStringToLong(string strValue)
		{
			if (strValue == null) { throw new NullReferenceException(); }
			string strMantissa;
			int iExponent;
			long lAnswer;
			strValue = strValue.TrimEnd(' ').TrimStart(' ');
			if (strValue.Length == 0)
				return 0L;

			strMantissa = "";
			iExponent = 0;
			if (iExponent < strValue.Length && strValue[iExponent] == '-')
			{
				strMantissa = strMantissa + strValue[iExponent++];
			}

			strMantissa += "0";

			// No exponent is scanned here, so "1e3" yields 1.
			while (iExponent < strValue.Length && Char.IsDigit(strValue, iExponent))
			{
				strMantissa = strMantissa + strValue[iExponent++];
			}

			try
			{
				lAnswer = Int64.Parse(strMantissa);
			}
			// There was an overflow, truncate the string
			catch (OverflowException)
			{
				try
				{
					// The mantissa starts with '-' or the inserted '0', so 20 characters, or 21
					// with a sign, are kept. For 23 nines the mantissa "0" plus 23 nines is cut to
					// "0" plus 19 nines, which still exceeds Int64.MaxValue and so reaches the
					// next retry.
					strMantissa = strMantissa.Substring(0,
						strMantissa[0] == '+' || strMantissa[0] == '-' ? 21 : 20);
					lAnswer = Int64.Parse(strMantissa);
				}
				// There is still an overflow, truncate two more digits
				catch (OverflowException)
				{
					// The second cut keeps "0" plus 17 digits, or the sign, "0" and 17 digits,
					// which always fits in a long.
					strMantissa = strMantissa.Substring(0,
						strMantissa[0] == '+' || strMantissa[0] == '-' ? 19 : 18);
					lAnswer = Int64.Parse(strMantissa);
				}
			}

			return lAnswer;
		} //CastStringToLong

		/// <summary>
		/// True if the string holds anything besides spaces.
		/// </summary>
		public static bool CastStringToBool(string strVar)
        {
			if (strVar == null) { throw new NullReferenceException(); }
            // Trim removes all whitespace, unlike the space-only trimming of the numeric helpers,
            // so a tab-only string gives false.
            if ( strVar.Trim().Length > 0 )
                return true;
            else
                return false;
        } // CastStringToBool

		public static char CastStringToChar(string sVar)
		{
			if (sVar == null) { throw new NullReferenceException(); }
			// An empty string gives the NUL character; otherwise the first character is returned
			// untrimmed, so a leading space is returned as is.
			if (sVar.Length == 0) return '\0';
			return sVar[ 0 ];
		} // CastStringToChar

		/// <summary>
		/// Parsing is delegated entirely to ClaDecimal.Parse with the requested kind.
		/// </summary>
		public static ClaDecimal CastStringToClaDecimal(string strValue, ClaDecimal.EDecimalKind eKind)
		{
			return ClaDecimal.Parse(strValue, eKind);
		}
       

		// ---------------------------------------------------
		// Implementation of interface IConvertible
		// ---------------------------------------------------

        public TypeCode GetTypeCode()
        {
			// Reports Object rather than String, although the value converts through its text.
			return TypeCode.Object;
        }

        public bool ToBoolean(IFormatProvider provider)
        {
			return CastStringToBool((string)this );
		}

        public byte ToByte(IFormatProvider provider)
        {
            // The long result is narrowed by a plain cast; no range check is made in this method.
            return (byte)CastStringToLong(( string )this);
        }

        public char ToChar(IFormatProvider provider)
        {
			return CastStringToChar((string)this );
		}

        public System.DateTime ToDateTime(IFormatProvider provider)
        {
            // The value is read as an integer Clarion day number and converted through ClaDate.
            // Any fractional or textual date form is lost before conversion.
            return (DateTime)new ClaDate((int)CastStringToLong((string)this));
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
			return CastStringToDecimal((string)this);
        }

        public double ToDouble(IFormatProvider provider)
        {
			return CastStringToReal((string)this);
        }

        public Int16 ToInt16(IFormatProvider provider)
        {
            return (Int16)CastStringToLong((string)this);
        }

        public int ToInt32(IFormatProvider provider)
        {
            return (int)CastStringToLong((string)this);
        }

        public Int64 ToInt64(IFormatProvider provider)
        {
            return CastStringToLong((string)this);
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
			return (sbyte)CastStringToLong((string)this );
        }

        public Single ToSingle(IFormatProvider provider)
        {
			// The text is parsed as a double and then narrowed to float.
			return (Single)CastStringToReal((string)this);
        }

        public string ToString(IFormatProvider provider)
        {
			return (string)this;
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
			// Checks run in this order and the provider is passed on but not used by the called
			// conversions. Decimal goes straight to CastStringToDecimal, ClaDecimal is built with
			// the CLADECIMAL kind, ClaString gives a new instance, object returns this same
			// instance, and any other type throws InvalidCastException.
			if (conversionType == typeof(bool)){ return ToBoolean(provider);}
			if (conversionType == typeof(char)){ return ToChar(provider); }
        	if( conversionType == typeof( byte )){ return ToByte(provider); }
			if (conversionType == typeof(sbyte)){ return ToSByte(provider); }
			if (conversionType == typeof(short)){ return ToInt16(provider); }
			if (conversionType == typeof(ushort)){ return ToUInt16(provider); }
			if (conversionType == typeof(int)){ return ToInt32(provider); }
			if (conversionType == typeof(uint)){ return ToUInt32(provider); }
			if (conversionType == typeof(long)){ return ToInt64(provider); }
			if (conversionType == typeof(ulong)){ return ToUInt64(provider); }
			if (conversionType == typeof(float)){ return ToSingle(provider); }
			if (conversionType == typeof(double)){ return ToDouble(provider); }
			if (conversionType == typeof(decimal)){ return CastStringToDecimal((string)this); }
			if (conversionType == typeof(ClaDecimal)){ return CastStringToClaDecimal((string)this, ClaDecimal.EDecimalKind.CLADECIMAL); }
			if (conversionType == typeof(string)){ return (string)this; }
			if (conversionType == typeof(ClaString)){ return new ClaString((string)this, ClaString.EStringKind.CLASTRING); }
			// ClaDate and ClaTime are built from the integer part of the text, read the same way
			// as ToInt32.
			if (conversionType == typeof(ClaDate)){ return new ClaDate((int)CastStringToLong((string)this)); }
			if (conversionType == typeof(ClaTime)){ return new ClaTime((int)CastStringToLong((string)this)); }
			if (conversionType == typeof(DateTime) ){ return ToDateTime( provider ); }
			if (conversionType == typeof(object)){ return this; }
                    
			throw new InvalidCastException();
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
			return (ushort)CastStringToLong((string)this);
        }

        public uint ToUInt32(IFormatProvider provider)
        {
			return (uint)CastStringToLong((string)this);
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
			return (ulong)CastStringToLong((string)this);
        }

		// -------------------------------------------
		// IComparable implementation
		// -------------------------------------------

		public int CompareTo(object obj)
		{
            // Null and every non-ClaString argument throw InvalidOperationException instead of
            // being ordered.
            if (!(obj is ClaString))
            {
                throw new InvalidOperationException();
            }
            ClaString compObj = ( ClaString )obj;
            // The result comes from the class's < and > operators; when neither holds, the values
            // are treated as equal.
            if (this < compObj)
            {
                return -1;
            }
            if (this > compObj)
            {
                return 1;
            }
            return 0;
		}


		// ---------------------------------------------------
		// Meat and potatoes ...
		// ---------------------------------------------------

		public static readonly ClaString Empty = new ClaString(string.Empty);
	} //ClaString

} //namespace
