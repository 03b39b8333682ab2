using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Clarion.RefWraps;
using System.Data;


namespace Clarion
{
    public partial class ClaString : IClaReference, IDisposable, ICloneable, IConvertible, IComparable
    {
        #region ClaString[int, int] Property

        
        /// <summary>
        /// Return a new ClaString which point to a slice of the current.
        /// </summary>
        /// <param name="iIndexBegin"></param>
        /// <param name="iIndexEnd"></param>
        unsafe public ClaString GetSlice(int iIndexBegin, int iIndexEnd)
        {
            if (m_eMode == EStringMode.NULL)
                throw new NullReferenceException();

            if (iIndexBegin > iIndexEnd) 
                throw new Exception("The iIndexEnd should be greater or is equal than iIndexBegin");

            ClaString resString = null;
        
            switch(m_eMode)
            {
                    case EStringMode.STRING: 
                    {

                        switch(m_eDeposit)
                        {
                            case EStringDepository.CHARS:
                            {
                                if (iIndexBegin < 0 || iIndexBegin >= m_swString.m_aChars.Length ||
                                    iIndexEnd < 0  || iIndexEnd > m_swString.m_aChars.Length)
                                        throw new IndexOutOfRangeException();

                                // The result shares the same char array with a new offset and
                                // length, so later writes to either string are seen by both.
                                resString = new ClaString(m_swString.m_aChars, iIndexBegin, iIndexEnd-iIndexBegin);
                                break;
                            }
                            case EStringDepository.BYTES:
                            {
                                if (iIndexBegin < 0 || iIndexBegin >= m_swString.m_aBytes.Length ||
                                    iIndexEnd < 0   || iIndexEnd > m_swString.m_aBytes.Length)
                                        throw new IndexOutOfRangeException();      

                                resString = new ClaString(m_swString.m_aBytes, iIndexBegin, iIndexEnd-iIndexBegin);
                                break;
                            }
                            case EStringDepository.UNSAFESTORE:
                            {       
                                int iLongerStringMode;

                                switch(m_eKind)
                                {
                                    case EStringKind.CLASTRING:
                                    case EStringKind.ASTRING:
                                        iLongerStringMode = m_iUnsafeStoreLength;
                                        break;
                                    case EStringKind.CSTRING:
                                        // CSTRING and PSTRING allow one more position than the
                                        // stored length, e.g. a stored length of 10 accepts an end
                                        // index of 11.
                                        iLongerStringMode = m_iUnsafeStoreLength + 1;
                                        break;
                                    case EStringKind.PSTRING:
                                        iLongerStringMode = m_iUnsafeStoreLength + 1;
                                        break;
                                    default:
                                        // An unknown kind gives -1, so every index fails the range
                                        // check below and the call throws.
                                        iLongerStringMode = -1;
                                        break;
                                }

                                if (iIndexBegin < 0 || iIndexBegin >= iLongerStringMode ||
                                    iIndexEnd < 0   || iIndexEnd > iLongerStringMode)
                                        throw new IndexOutOfRangeException();          

                                // The new string is a plain CLASTRING over the same unmanaged
                                // memory, so writes through it change this buffer.
                                resString = new ClaString(EStringKind.CLASTRING) { m_eDeposit = EStringDepository.UNSAFESTORE, m_pUnsafeStore = m_pUnsafeStore + iIndexBegin,
                                                                                   m_iUnsafeStoreLength = iIndexEnd-iIndexBegin, m_bFixedLength = true };
                            
                                break;
                            }
                        }

                        break;
                    }

                    case EStringMode.SLICE: 
                    {
                        // Indexes are relative to this slice's start, e.g. with a slice of 5..10,
                        // GetSlice(1, 3) maps to 6..8 in the shared buffer.
                        if (iIndexBegin < 0 || iIndexBegin + m_iIndexBegin >= m_iIndexEnd || 
                            iIndexEnd < 0   || iIndexEnd + m_iIndexBegin  >  m_iIndexEnd  )
                                throw new IndexOutOfRangeException();  
                    
                        switch(m_eDeposit)
                        {
                            case EStringDepository.CHARS:
                            {              
                                resString = new ClaString(m_swString.m_aChars,  iIndexBegin +  m_iIndexBegin, 
                                                          iIndexEnd - iIndexBegin);
                                break;
                            }
                            case EStringDepository.BYTES:
                            {
                                resString = new ClaString(m_swString.m_aBytes,  iIndexBegin + m_iIndexBegin, 
                                                          iIndexEnd - iIndexBegin );
                                break;
                            }
                        }      
                      
                        break;
                      }
            }
            // For SLICE over UNSAFESTORE no branch matches, and null is returned.
            return resString;
        }

        /// <summary>
        /// Replace a slice of the current string by an aNewValue mass.
        /// </summary>
        /// <param name="iIndexBegin">
        /// The first index in a slice for a current string. 
        /// </param>
        /// <param name="iIndexEnd">
        /// The final index in a slice for a current string (exclusively). 
        /// </param>
        /// <param name="aNewValue">
        /// The bytes for the replacement of the slice of a current string. 
        /// </param>
        unsafe public void ReplaceSlice(int iIndexBegin, int iIndexEnd, byte[] aNewValue)
        {
            // This runs first because it may grow a non-fixed buffer up to iIndexEnd, and the
            // range checks below then pass against the grown length.
            PreReplaceSlice(iIndexBegin, iIndexEnd);

            byte[] aByteNewValue;
            // The replacement is fitted to exactly this many bytes: a shorter value is padded with
            // encoded blanks and a longer one is cut, e.g. slice 2..6 with 2 new bytes gives those
            // 2 bytes plus 2 blanks.
            int  iSliceLength   = iIndexEnd - iIndexBegin;
               
            if (aNewValue.Length == iSliceLength) 
            {
                aByteNewValue = aNewValue;
            }
            else 
            {
                aByteNewValue = new byte[iSliceLength];

                if (aNewValue.Length < iSliceLength) 
                {
                    Array.Copy(aNewValue, aByteNewValue, aNewValue.Length);
                    // The blank padding assumes the encoding turns one space into one byte; the
                    // copy takes exactly the missing count.
                    Array.Copy(GetEncoding().GetBytes(new string(' ', iSliceLength -
                                                    aNewValue.Length)), 0, aByteNewValue, aNewValue.Length, 
                                                    iSliceLength - aNewValue.Length);
                }
                else 
                {
                    Array.Copy(aNewValue, aByteNewValue, iSliceLength);
                }
            }

            switch(m_eMode) 
            {
                 case EStringMode.STRING: 
                 {
                    switch(m_eDeposit) 
                    {
                        case EStringDepository.CHARS:
                        {
                            if (iIndexBegin >= m_swString.m_aChars.Length || 
                                iIndexEnd   >  m_swString.m_aChars.Length   ) 
                                    throw new IndexOutOfRangeException();

                            // Decoding the bytes to chars must produce at least the slice length
                            // in chars, or Array.Copy throws.
                            Array.Copy(GetEncoding().GetChars(aByteNewValue), 0, m_swString.m_aChars, iIndexBegin, iIndexEnd-iIndexBegin);

                            break;
                        }
                        case EStringDepository.BYTES:
                        {
                            if (iIndexBegin >= m_swString.m_aBytes.Length || 
                                iIndexEnd   >  m_swString.m_aBytes.Length   )
                                    throw new IndexOutOfRangeException();

                            Array.Copy(aByteNewValue, 0, m_swString.m_aBytes, iIndexBegin, iIndexEnd - iIndexBegin);

                            break;
                        }
                        case EStringDepository.UNSAFESTORE:
                        {       
                            int iLongerStringMode;

                            switch(m_eKind)
                            {
                                case EStringKind.CLASTRING:
                                case EStringKind.ASTRING:
                                    iLongerStringMode = m_iUnsafeStoreLength;
                                    break;
                                case EStringKind.CSTRING:
                                    iLongerStringMode = m_iUnsafeStoreLength + 1;
                                    break;
                                case EStringKind.PSTRING:
                                    iLongerStringMode = m_iUnsafeStoreLength + 1;
                                    break;
                                default:
                                    iLongerStringMode = -1;
                                    break;
                            }

                            if (iIndexBegin >= iLongerStringMode ||
                                iIndexEnd   >  iLongerStringMode   )
                                throw new IndexOutOfRangeException();

                            // The byte count written to unmanaged memory is the slice length,
                            // which the check above keeps within the stored length plus one at
                            // most.
                            Marshal.Copy(aByteNewValue, 0, (IntPtr)(m_pUnsafeStore + iIndexBegin), 
                                iIndexEnd - iIndexBegin);

                            break;

                        }
                    }

                    break;
                }

                case EStringMode.SLICE: 
                {
                    // SLICE over UNSAFESTORE matches no branch here, so such a call writes nothing
                    // after these checks.
                    if (iIndexBegin + m_iIndexBegin >= m_iIndexEnd || 
                        iIndexEnd + m_iIndexBegin  >  m_iIndexEnd)
                           throw new IndexOutOfRangeException(); 
                
                    switch(m_eDeposit)
                    {
                        case EStringDepository.CHARS:
                        {
                            // For SLICE the indexes are shifted by the slice start into the shared
                            // underlying array, so the parent string also changes.
                            Array.Copy(GetEncoding().GetChars(aByteNewValue), 0, m_swString.m_aChars, iIndexBegin + m_iIndexBegin, iIndexEnd - iIndexBegin);
                            break;
                        }
                        case EStringDepository.BYTES:
                        {
                            Array.Copy(aByteNewValue, 0, m_swString.m_aBytes, iIndexBegin + m_iIndexBegin, iIndexEnd - iIndexBegin);
                            break;
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Replace a slice of a current string by a string.
        /// </summary>
        /// <param name="iIndexBegin">
        /// The first index in a slice for a current string. 
        /// </param>
        /// <param name="iIndexEnd">
        /// The final index in a slice for a current string (exclusively). 
        /// </param>
        /// <param name="strNewValue">
        /// The string for the replacement of the slice of a current string. 
        /// </param>
        unsafe public void ReplaceSlice(int iIndexBegin, int iIndexEnd, string strNewValue)
        {
            // The buffer may grow here before the checks below, the same as in the byte overload.
            PreReplaceSlice(iIndexBegin, iIndexEnd);

            string strNewValueShortLong;
           
            // The text is fitted to the slice length: shorter text is padded right with blanks and
            // longer text is cut, e.g. slice 0..4 with "ab" writes "ab  ".
            if (strNewValue.Length == iIndexEnd - iIndexBegin) 
            {
                strNewValueShortLong = strNewValue;
            }
            else if (strNewValue.Length < iIndexEnd - iIndexBegin) 
            {
                strNewValueShortLong = strNewValue.PadRight(iIndexEnd - iIndexBegin);
            }
            else 
            {
                strNewValueShortLong = strNewValue.Substring(0, iIndexEnd - iIndexBegin);
            }

            switch(m_eMode) 
            {
                case EStringMode.STRING: 
                {
                     switch(m_eDeposit) 
                    {
                        case EStringDepository.CHARS:
                        {
                            if (iIndexBegin >= m_swString.m_aChars.Length || 
                                iIndexEnd   >  m_swString.m_aChars.Length   )
                                    throw new IndexOutOfRangeException();

                            Array.Copy(strNewValueShortLong.ToCharArray(), 0, m_swString.m_aChars, iIndexBegin, iIndexEnd - iIndexBegin);
                            
                            break;
                        }
                        case EStringDepository.BYTES:
                        {
                            if (iIndexBegin >= m_swString.m_aBytes.Length || 
                                iIndexEnd   >  m_swString.m_aBytes.Length   )
                                    throw new IndexOutOfRangeException();
                            
                            Encoding myCurrEncoding = GetEncoding();
                            // One byte per char is assumed; an encoding that yields more bytes
                            // only has its first slice-length bytes copied.
                            Array.Copy(myCurrEncoding.GetBytes(strNewValueShortLong), 0, 
                                       m_swString.m_aBytes, iIndexBegin, iIndexEnd - iIndexBegin);
                            
                            break;
                        }
                        case EStringDepository.UNSAFESTORE:
                        {       
                            int iLongerStringMode;

                            switch(m_eKind)
                            {
                                case EStringKind.CLASTRING:
                                case EStringKind.ASTRING:
                                    iLongerStringMode = m_iUnsafeStoreLength;
                                    break;
                                case EStringKind.CSTRING:
                                    iLongerStringMode = m_iUnsafeStoreLength + 1;
                                    break;
                                case EStringKind.PSTRING:
                                    iLongerStringMode = m_iUnsafeStoreLength + 1;
                                    break;
                                default:
                                    iLongerStringMode = -1;
                                    break;
                            }

                            if (iIndexBegin >= iLongerStringMode ||
                                iIndexEnd   >  iLongerStringMode   )
                                    throw new IndexOutOfRangeException();

                            Marshal.Copy(GetEncoding().GetBytes(strNewValueShortLong), 0, 
                                         (IntPtr)( m_pUnsafeStore + iIndexBegin ), iIndexEnd - iIndexBegin);

                            break;

                        }
                    }

                    break;
                }

                case EStringMode.SLICE: 
                {
                    if (iIndexBegin + m_iIndexBegin >= m_iIndexEnd || 
                        iIndexEnd + m_iIndexBegin  >  m_iIndexEnd)
                            throw new IndexOutOfRangeException(); 
                
                    switch(m_eDeposit)
                    {
                        case EStringDepository.CHARS:
                        {
                            
                            Array.Copy(strNewValueShortLong.ToCharArray(), 0, m_swString.m_aChars, 
                                       iIndexBegin + m_iIndexBegin, iIndexEnd - iIndexBegin);

                            break;
                        }
                        case EStringDepository.BYTES:
                        {           
                            Encoding myCurrEncoding = GetEncoding();
                            Array.Copy(myCurrEncoding.GetBytes(strNewValueShortLong), 0, 
                                       m_swString.m_aBytes, iIndexBegin + m_iIndexBegin, iIndexEnd - iIndexBegin);
                           
                            break;
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Prepare the replacement of the slice of a current string.
        /// </summary>
        /// <param name="iIndexBegin">
        /// The first index in a slice for a current string. 
        /// </param>
        /// <param name="iIndexEnd">
        /// The final index in a slice for a current string (exclusively). 
        /// </param>
        private void PreReplaceSlice(int iIndexBegin, int iIndexEnd)
        {
            // All ReplaceSlice overloads share these checks, so a NULL string or a reversed range
            // fails before any padding or copying.
            if (m_eMode == EStringMode.NULL)
                throw new NullReferenceException();

            if (iIndexBegin > iIndexEnd) 
                throw new Exception("The iIndexEnd should be greater or is equal than iIndexBegin");

            if (iIndexBegin < 0  || iIndexEnd < 0)
                    throw new IndexOutOfRangeException();

            // Only a non-fixed STRING grows; fixed-length, SLICE and UNSAFESTORE buffers keep
            // their size, and an end index past them throws later in ReplaceSlice.
            if (m_eMode == EStringMode.STRING)
            {
                if (!m_bFixedLength)
                {
                    switch(m_eDeposit)
                    {
                        case EStringDepository.CHARS:
                        {
                            if (iIndexEnd > m_swString.m_aChars.Length) 
                            {
                                // The new array holds exactly iIndexEnd chars: the old contents,
                                // then blanks, e.g. length 3 and end 6 gives the old 3 chars plus
                                // 3 blanks.
                                char[] aChars = new char[iIndexEnd];

                                m_swString.m_aChars.CopyTo(aChars, 0);
                                Array.Copy(new string(' ', iIndexEnd - m_swString.m_aChars.Length).ToCharArray(), 0, aChars, m_swString.m_aChars.Length, iIndexEnd - m_swString.m_aChars.Length);

                                m_swString.m_aChars = aChars;
                            }
                            break;
                        }
                        case EStringDepository.BYTES:
                        {
                            if (iIndexEnd > m_swString.m_aBytes.Length) 
                            {
                                Encoding myCurrEncoding = GetEncoding();
                                byte[] aBytes = new byte[iIndexEnd];
                            
                                m_swString.m_aBytes.CopyTo(aBytes, 0);
                                // The byte buffer grows the same way, with blanks encoded by the
                                // current encoding and one byte per blank assumed.
                                Array.Copy(myCurrEncoding.GetBytes(new string(' ', iIndexEnd - m_swString.m_aBytes.Length)), 0, aBytes, m_swString.m_aBytes.Length, iIndexEnd - m_swString.m_aBytes.Length);

                                m_swString.m_aBytes = aBytes;
                            }
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        #region Operations

        /// <summary>
        /// Concatenate two ClaStrings.
        /// </summary>
        /// <param name="strFirst">The first ClaString.</param>
        /// <param name="strSecond">The second ClaString.</param>
        /// <returns>The same result as after the operation strFirst + strSecond.</returns>
        static public ClaString Concat(ClaString strFirst, ClaString strSecond)
        {
            // The result is always a fresh ClaString, built from the two values joined as .NET
            // strings.
            return new ClaString((string)strFirst + (string)strSecond);
        }

        /// <summary>
        /// Concatenate two ClaStrings.
        /// </summary>
        /// <param name="strFirst">The first ClaString.</param>
        /// <param name="strSecond">The second ClaString.</param>
        /// <param name="eKind">
        /// The kind of string which is return after concatenation.
        /// </param>
        /// <returns>The same result as after the operation strFirst + strSecond.</returns>
        static public ClaString Concat(ClaString strFirst, ClaString strSecond, EStringKind eKind)
        {
            string strExtreme = (string)strFirst + (string)strSecond;
            return new ClaString(strExtreme, eKind);
        }

        /// <summary>
        /// This reads a field of strVar, so a .NET null reference throws rather than counting as a
        /// NULL-mode string.
        /// </summary>
        static public bool IsNullRef(ClaString strVar)
        {
            if (strVar.m_eMode == EStringMode.NULL)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Allows a cast only to the exact same string kind; a null object gives null, and any
        /// other type or kind throws InvalidCastException.
        /// </summary>
        static public ClaString CastingToClaString(EStringKind eLValueKind, object oRValue)
        {
            if (oRValue == null)
                return null;

            if (!(oRValue is ClaString) ||
                eLValueKind != ((ClaString)oRValue).m_eKind)
                    throw new InvalidCastException();

            return (ClaString)oRValue;
        }

        #region Methods for comparison (operator: ==, !=, >, <, >=, and <=)

        /// <summary>
        /// The index for access to a character of a current string.
        /// </summary>
        /// <param name="iIndex">The index of required character of a string.</param>
        /// <returns>The character of the current string on a required index position.</returns>
        public char this[int iIndex] 
        {
            get
            {   
                 // Reading one char goes through a one-char slice, so the same bounds and NULL
                 // checks apply as in GetSlice.
                 return ((string)this.GetSlice(iIndex, iIndex + 1))[0];
            } 

            set
            {
                // On a non-fixed string, writing past the end grows the buffer with blanks up to
                // this index first.
                this.ReplaceSlice(iIndex, iIndex + 1, value.ToString());
            }
        }

        /// <summary>
        /// Compare two ClaString’s on equality (dynamicaly – trailing blank are ignored).
        /// </summary>
        /// <param name="obj">The other ClaString.</param>
        /// <returns> 
        /// true - if objects are equal; 
        /// false - otherwise.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Calling Equals on a NULL-mode string throws, but a NULL-mode argument only gives
            // false.
            if (m_eMode == EStringMode.NULL)
                throw new NullReferenceException();

            if (obj == null ||
                obj.GetType() != typeof(ClaString)) 
                    return false;
            
            ClaString csStringSecond = (ClaString)obj;
            
            if (ClaString.IsNullRef(csStringSecond)) 
                return false;

            // Only trailing blanks are ignored, so "ab  " equals "ab" while " ab" does not.
            return ((string)this).TrimEnd(' ') == ((string)csStringSecond).TrimEnd(' ');
        }

        /// <summary>
        /// Return the hash code for a current object.
        /// </summary>
        /// <returns> a hash code for a current object.</returns>
        public override int GetHashCode()
        {
            if (m_eMode == EStringMode.NULL)
                throw new NullReferenceException();

            // The hash uses the text without trailing blanks, matching Equals, so "ab" and "ab "
            // hash the same.
            return ((string)this).TrimEnd(' ').GetHashCode();
        }

        /// <summary>
        /// Compares two ClaStrings for equility (dynamicaly – trailing blank are ignored).
        /// </summary>
        /// <param name="cstrFirst">ClaString</param>
        /// <param name="cstrSecond">ClaString</param>
        /// <returns>
        /// true - if cstrFirst is equal to cstrSecond;
        /// false - otherwise.
        /// </returns>
        public static bool Equals(ClaString cstrFirst, ClaString cstrSecond)
        {
            // Two NULL-mode strings count as equal here, unlike the instance Equals, which throws.
            if (ClaString.IsNullRef(cstrFirst) && ClaString.IsNullRef(cstrSecond))
                return true;

            if (ClaString.IsNullRef(cstrFirst) || ClaString.IsNullRef(cstrSecond))
                return false;

            return ((string)cstrFirst).TrimEnd(' ') == ((string)cstrSecond).TrimEnd(' ');
        }

        /// <summary>
        /// Compare two ClaStrings on greater (dynamicaly – trailing blank are ignored).
        /// </summary>
        /// <param name="cstrFirst">ClaString</param>
        /// <param name="cstrSecond">ClaString</param>
        /// <returns> 
        /// true - if cstrFirst is greater than cstrSecond;
        /// false - otherwise.
        /// </returns>
        public static bool operator > (ClaString cstrFirst, ClaString cstrSecond)
        {
            bool bResult;

            // Cast ClaString’s to String’s.
            string strCstrFirst  = (string)cstrFirst,
                    strCstrSecond = (string)cstrSecond;

            // If one or both ClaStrings has the null value then throw the exception.
            if (strCstrFirst == null || strCstrSecond == null)
                throw new NullReferenceException();

            strCstrFirst  = strCstrFirst.TrimEnd(' ');
            strCstrSecond = strCstrSecond.TrimEnd(' ');

            int iIndex = 0;
            // The compare is char by char on UTF-16 code values, not culture order, after trailing
            // blanks are cut.
            while(iIndex < strCstrFirst.Length && 
                  iIndex < strCstrSecond.Length && 
                  strCstrFirst[iIndex] == strCstrSecond[iIndex]) 
                    iIndex++;

            if (iIndex < strCstrFirst.Length && iIndex < strCstrSecond.Length &&
                strCstrFirst[iIndex] > strCstrSecond[iIndex])

                    bResult = true;
            else if (iIndex < strCstrFirst.Length && iIndex == strCstrSecond.Length)
                    bResult = true;
            else 
                    bResult = false;

            return bResult;           
        }

        /// <summary>
        /// Compare two ClaStrings on less (dynamicaly – trailing blank are ignored).
        /// </summary>
        /// <param name="cstrFirst">ClaString</param>
        /// <param name="cstrSecond">ClaString</param>
        /// <returns> 
        /// true - if cstrFirst is less than cstrSecond;
        /// false - otherwise.
        /// </returns>
        public static bool operator < (ClaString cstrFirst, ClaString cstrSecond)
        {
            bool bResult;

            // Cast ClaString’s to String’s.
            string strCstrFirst  = (string)cstrFirst,
                    strCstrSecond = (string)cstrSecond;

            // If one or both ClaStrings has the null value then throw the exception.
            if (strCstrFirst == null || strCstrSecond == null)
                throw new NullReferenceException();
   
            strCstrFirst  = strCstrFirst.TrimEnd(' ');
            strCstrSecond = strCstrSecond.TrimEnd(' ');
       
            int iIndex = 0;
            while(iIndex < strCstrFirst.Length && 
                  iIndex < strCstrSecond.Length && 
                  strCstrFirst[iIndex] == strCstrSecond[iIndex]) 
                    iIndex++;

            if (iIndex < strCstrFirst.Length && iIndex < strCstrSecond.Length &&
                strCstrFirst[iIndex] < strCstrSecond[iIndex]) 
                    bResult = true;
            else if (iIndex == strCstrFirst.Length && iIndex < strCstrSecond.Length)
                    bResult = true;
            else 
                    bResult = false;

            return bResult;
        }

        /// <summary>
        /// Compare two ClaStrings on greater or equal (dynamicaly – trailing blank are ignored).
        /// </summary>
        /// <param name="cstrFirst">ClaString</param>
        /// <param name="cstrSecond">ClaString</param>
        /// <returns> 
        /// true - if cstrFirst is greater or equal than cstrSecond;
        /// false - otherwise.
        /// </returns>
        public static bool operator >= (ClaString cstrFirst, ClaString cstrSecond)
        {
            bool bResult;

            // Cast ClaString’s to String’s.
            string strCstrFirst  = (string)cstrFirst,
                    strCstrSecond = (string)cstrSecond;
            
            // If one or both ClaStrings has the null value then throw the exception 
            // except case when both ClaStrings has the null value.
            if (strCstrFirst == null && strCstrSecond == null)
                    return true;

            if (strCstrFirst == null || strCstrSecond == null)
                throw new NullReferenceException();
            
            strCstrFirst  = strCstrFirst.TrimEnd(' ');
            strCstrSecond = strCstrSecond.TrimEnd(' ');

            int iIndex = 0;
            while(iIndex < strCstrFirst.Length && 
                    iIndex < strCstrSecond.Length && 
                    strCstrFirst[iIndex] == strCstrSecond[iIndex]) 
                        iIndex++;

            if (iIndex < strCstrFirst.Length && iIndex < strCstrSecond.Length &&
                strCstrFirst[iIndex] > strCstrSecond[iIndex]) 
                    bResult = true;
            else if (iIndex <= strCstrFirst.Length && iIndex == strCstrSecond.Length)
                    bResult = true;
            else 
                    bResult = false;

            return bResult;
        }

        /// <summary>
        /// Compare two ClaStrings on less or equal (dynamicaly – trailing blank are ignored).
        /// </summary>
        /// <param name="cstrFirst">ClaString</param>
        /// <param name="cstrSecond">ClaString</param>
        /// <returns> 
        /// true - if cstrFirst is less or equal than cstrSecond;
        /// false - otherwise.
        /// </returns>
        public static bool operator <= (ClaString cstrFirst, ClaString cstrSecond)
        {
            bool bResult;

            // Cast ClaString’s to String’s.
            string strCstrFirst  = (string)cstrFirst,
                    strCstrSecond = (string)cstrSecond;
            
            // If one or both ClaStrings has the null value then throw the exception 
            // execpt case when both ClaStrings has the null value.
            if (strCstrFirst == null && strCstrSecond == null)
                return true;

            if (strCstrFirst == null || strCstrSecond == null)
                throw new NullReferenceException();
      
            strCstrFirst  = strCstrFirst.TrimEnd(' ');
            strCstrSecond = strCstrSecond.TrimEnd(' ');

            int iIndex = 0;
            while(iIndex < strCstrFirst.Length && 
                    iIndex < strCstrSecond.Length && 
                    strCstrFirst[iIndex] == strCstrSecond[iIndex]) 
                        iIndex++;

            if (iIndex < strCstrFirst.Length && iIndex < strCstrSecond.Length && 
                strCstrFirst[iIndex] < strCstrSecond[iIndex]) 
                    bResult = true;
            else if (iIndex == strCstrFirst.Length && iIndex <= strCstrSecond.Length)
                    bResult = true;
            else 
                    bResult = false;

            return bResult;
        }

        #endregion

        #endregion

        #region RefWrapsToolbox

        /// <summary>
        /// A “value” of a current object deduced from the inner structure.
        /// </summary>
        public object Value
        {
            get 
            {
                // Value reads as the .NET text, and setting it assigns the ToString form of any
                // object, so a null value throws.
                return this.ToString();
            }
            set
            {
                this.AssignString(value.ToString());
            }
        }

        /// <summary>
        /// A type of a current object is string.
        /// </summary>
        public Type RefType
        {
            get 
            {
                return typeof(string);
            }
        }

        /// <summary>
        /// Compares references on a current object and a refVar object.
        /// </summary>
        /// <param name="refVar"> The variable for a comparison. </param>
        /// <returns>
        /// true  - if points references on same object;
        /// false - otherwise.
        /// </returns>
        public bool RefEqual(IClaReference refVar)
        {
            // This is reference identity after a cast, so a refVar that is not a ClaString throws
            // InvalidCastException.
            return ((object)this == (object)(ClaString)refVar);
        }

        /// <summary>
        /// There is nothing to release; the method exists so the type can be used in a using block.
        /// </summary>
        public void Dispose()
        {
                // This is no need dispose some managed resources in this object.
                // But if we decide to use the “using” construction then we need some 
                // implementation of the method Dispose.
        }

        #endregion

        #region GetPictureInfo

        /// <summary>
        /// Detect some info about a picture (pattern).
        /// </summary>
        /// <param name="strPicture">string with a definition of a picture.</param>
        /// <param name="iLength">
        /// maximum possible legnth of the editing string (the sum of digits, decimal 
        /// point and separator, sign and currency symbols).
        /// </param>
        /// <param name="bCorrect">The true value for a correct picture or false value otherwise.</param>
        /// <param name="strError">Description about a problem with a picture if it exists.</param>
        public static void GetPictureInfo(string strPicture, out int iLength, out bool bCorrect, out string strError)
        {
            iLength    = 0;
            bCorrect = true;
            strError = null;

            if (strPicture == null) {
                    bCorrect = false;
                    strError = "The picture isn't correct. The picture is null.";
                    return;
            }
            else {
                // Any picture shorter than three chars fails here, before the type letter is read,
                // so "@N" alone is rejected.
                if (strPicture.Length < 3) {
                    bCorrect = false;
                    strError = "The picture isn't correct. The picture does not contain the sufficient information.";
                    return;
                }

                if (strPicture[0] != '@') {
                    bCorrect = false;
                    strError = "The picture isn't correct. All pictures should begin with @.";
                    return;
                }

                if (strPicture[1] == 'N' || strPicture[1] == 'n') {
                    string strPreCurrency, strTrailCurrency;
                    bool   bPreSign, bTrailSign, bParentheses, bBlank;
                    char   chFill, chGrouping, chPlaces;
                    int    iDecimalDigits;

                    GetNumericPictureInfo(strPicture, out iLength, out bCorrect, out strError, 
                        out strPreCurrency, out strTrailCurrency, 
                        out bPreSign, out bTrailSign, out bParentheses, 
                        out chFill, out chGrouping, out chPlaces, 
                        out iDecimalDigits, out bBlank);
                    return;
                }

                if (strPicture[1] == 'E' || strPicture[1] == 'e') {
                    string strSeparator;
                    int    iDecimalDigits;
                    bool   bBlank;

                    GetScientificPictureInfo(strPicture, out iLength, out bCorrect, out strError, 
                        out strSeparator, out iDecimalDigits, out bBlank);
                    return;
                }

                if (strPicture[1] == 'S' || strPicture[1] == 's') {
                    GetStringPictureInfo(strPicture, out iLength, out bCorrect, out strError);
                    return;
                }

                if (strPicture[1] == 'D' || strPicture[1] == 'd') {
                    int  iStartDate;
                    char chStyle, chSeparator;
                    int  iYearType;
                    bool bBlank;

                    GetDatePictureInfo(strPicture, out iLength, out bCorrect, out strError, 
                        out iStartDate, out chStyle, out chSeparator,
                        out iYearType, out bBlank);
                    return;
                }

                if (strPicture[1] == 'T' || strPicture[1] == 't') {
                    int     iDisplayStyle;
                    char chStyle;
                    bool    bBlank;

                    GetTimePictureInfo(strPicture, out iLength, out bCorrect, out strError, 
                        out iDisplayStyle, out chStyle, out bBlank);
                    return;
                }

                if (strPicture[1] == 'P' || strPicture[1] == 'p') {
                    string  strPatternString;
                    bool    bReversed;

                    GetPatternPictureInfo(strPicture, out iLength, out bCorrect, out strError, 
                        out strPatternString, out bReversed);
                    return;
                }

                if (strPicture[1] == 'K' || strPicture[1] == 'k') {
                    string strValidChars;
                    bool   bReversed;

                    GetKeyInPictureInfo(strPicture, out iLength, out bCorrect, out strError, out strValidChars, out bReversed);
                    return;
                }

            }

            // This is reached only when the second char is none of the known type letters.
            bCorrect = false;
            strError = "The picture isn't correct. The picture should begin with @N, @E, @S, @D, @T, @P or @K";
        }

        /// <summary>
        ///  Detect if a picture is a string picture.
        /// </summary>
        /// <param name="strPicture">string with a definition of a picture.</param>
        /// <returns> 
        /// true  - if strPicture is a string picture; 
        /// false - otherwise.
        /// </returns>
        public static bool IsStringPicture(string strPicture)
        {
            // These checks look only at the first two chars, so "@S" passes here but fails
            // GetPictureInfo, which needs at least three.
            if (strPicture != null && strPicture.Length >= 2 && strPicture[0] == '@')
                if (strPicture[1] == 'S' || strPicture[1] == 's')
                    return true;
            return false;
        }

        /// <summary>
        ///  Detect if a picture is a KeyIn picture.
        /// </summary>
        /// <param name="strPicture">string with a definition of a picture.</param>
        /// <returns> 
        /// true  - if strPicture is a KeyIn picture; 
        /// false - otherwise.
        /// </returns>
        public static bool IsKeyInPicture(string strPicture)
        {
            if (strPicture != null && strPicture.Length >= 2 && strPicture[0] == '@')
                if (strPicture[1] == 'K' || strPicture[1] == 'k')
                    return true;
            return false;
        }

        /// <summary>
        ///  Detect if a picture is a pattern picture.
        /// </summary>
        /// <param name="strPicture">string with a definition of a picture.</param>
        /// <returns> 
        /// true  - if strPicture is a pattern picture; 
        /// false - otherwise.
        /// </returns>
        public static bool IsPatternPicture(string strPicture)
        {
            if (strPicture != null && strPicture.Length >= 2 && strPicture[0] == '@')
                if (strPicture[1] == 'P' || strPicture[1] == 'p')
                    return true;
            return false;
        }

        /// <summary>
        ///  Detect if a picture is a numeric picture.
        /// </summary>
        /// <param name="strPicture">string with a definition of a picture.</param>
        /// <returns> 
        /// true  - if strPicture is a numeric picture; 
        /// false - otherwise.
        /// </returns>
        public static bool IsNumericPicture(string strPicture)
        {
            if (strPicture != null && strPicture.Length >= 2 && strPicture[0] == '@')
                if (strPicture[1] == 'N' || strPicture[1] == 'n')
                    return true;
            return false;
        }

        /// <summary>
        ///  Detect if a picture is a scientific picture.
        /// </summary>
        /// <param name="strPicture">string with a definition of a picture.</param>
        /// <returns> 
        /// true  - if strPicture is a scientific picture; 
        /// false - otherwise.
        /// </returns>
        public static bool IsScientificPicture(string strPicture)
        {
            if (strPicture != null && strPicture.Length >= 2 && strPicture[0] == '@')
                if (strPicture[1] == 'E' || strPicture[1] == 'e')
                    return true;
            return false;
        }

        /// <summary>
        ///  Detect if a picture is a time picture.
        /// </summary>
        /// <param name="strPicture">string with a definition of a picture.</param>
        /// <returns> 
        /// true  - if strPicture is a time picture; 
        /// false - otherwise.
        /// </returns>
        public static bool IsTimePicture(string strPicture)
        {
            if (strPicture != null && strPicture.Length >= 2 && strPicture[0] == '@')
                if (strPicture[1] == 'T' || strPicture[1] == 't')
                    return true;
            return false;
        }

        /// <summary>
        ///  Detect if a picture is a date picture.
        /// </summary>
        /// <param name="strPicture">string with a definition of a picture.</param>
        /// <returns> 
        /// true  - if strPicture is a date picture; 
        /// false - otherwise.
        /// </returns>
        public static bool IsDatePicture(string strPicture)
        {
            if (strPicture != null && strPicture.Length >= 2 && strPicture[0] == '@')
                if (strPicture[1] == 'D' || strPicture[1] == 'd')
                    return true;
            return false;
        }

        /// <summary>
        /// Parses a numeric picture in a fixed order: leading currency, leading sign or '(', fill
        /// char, digits, grouping, decimal mark with places, trailing sign or ')', trailing
        /// currency, then 'B'. Each part is optional but must come in this order; anything left
        /// over makes the picture incorrect and sets iLength to 0.
        /// </summary>
        public static void GetNumericPictureInfo(string strPicture, out int iLength, out bool bCorrect, out string strError, 
                                                 out string strPreCurrency, out string strTrailCurrency, 
                                                 out bool bPreSign, out bool bTrailSign, out bool bParentheses, 
                                                 out char chFill, out char chGrouping, out char chPlaces, 
                                                 out int iDecimalDigits, out bool bBlank)
        {
            int iCurSymb;

            iLength   = 0;
            bCorrect  = true;
            strError  = null;

            strPreCurrency   = null;
            strTrailCurrency = null;
            bPreSign         = false;
            bTrailSign       = false;
            bParentheses     = false;
            chFill           = '0';
            chGrouping       = ',';
            chPlaces         = '.';
            iDecimalDigits   = 0;
            bBlank           = false;

            if (strPicture == null || strPicture.Length < 3 || strPicture[0] != '@' || 
                                        (strPicture[1] != 'N' && strPicture[1] != 'n'))
            {
                    bCorrect = false;
                    strError = "The picture isn't correct. All numeric and currency pictures should begin with @N.";
                    return;
            }

            // Trailing blanks are removed before parsing, so they never count as unexpected
            // tokens.
            strPicture = strPicture.TrimEnd(' ');  
            
                // start after the picture type character
            iCurSymb = 2;    
            
            if (iCurSymb < strPicture.Length && strPicture[iCurSymb] == '$')
            {  
                  strPreCurrency = "$";
                  iCurSymb++;
            }
            else if (iCurSymb < strPicture.Length && strPicture[iCurSymb] == '~')
            {  
                    iCurSymb++;
                    strPreCurrency = "";

                    // Text between tildes is taken literally as the currency, e.g. "@N~EUR~9.2"
                    // gives the prefix "EUR".
                    while( iCurSymb < strPicture.Length && strPicture[iCurSymb] != '~') 
                        strPreCurrency += strPicture[iCurSymb++];
                    
                    // An opening tilde with no closing one makes the picture incorrect, even when
                    // the rest is valid.
                    if (iCurSymb == strPicture.Length)
                    {
                            bCorrect = false;
                            strError = 
                                "The picture isn't correct. The closing tilde(~) is not found.";
                            return;
                    }
                    
                    iCurSymb++; // step over '~'
            }

            if( iCurSymb < strPicture.Length)
            {
                if (strPicture[iCurSymb] == '-' || strPicture[iCurSymb] == '(')
                {
                        if (strPicture[iCurSymb] == '-')
                            bPreSign = true; 
                        else
                        {
                            bParentheses = true; 
                        }
                        iCurSymb++; 
                }
            }
            
            if (iCurSymb < strPicture.Length) 
            {
                if (strPicture[iCurSymb] == '0' || strPicture[iCurSymb] == '_' || 
                    strPicture[iCurSymb] == '*')
                { 
                    chFill = strPicture[iCurSymb];
                    iCurSymb++;
                }
            }
            
            // Starting from "0" lets int.Parse succeed when no digits follow, so the length is 0
            // in that case; a very long digit run makes int.Parse throw OverflowException.
            string strDigits = "0";
            
            while (iCurSymb < strPicture.Length && Char.IsDigit(strPicture[iCurSymb])) 
                strDigits += strPicture[iCurSymb++];
            
            iLength= int.Parse(strDigits);
            

            if (iCurSymb < strPicture.Length)
            {
                if (strPicture[iCurSymb] == '.' || strPicture[iCurSymb] == ',' || 
                    strPicture[iCurSymb] == '-' || strPicture[iCurSymb] == '_') 
                        if (strPicture[iCurSymb] != '.' || iCurSymb+1 >= strPicture.Length || 
                                                        !Char.IsDigit(strPicture[iCurSymb+1]))
                        {
                                chGrouping = strPicture[iCurSymb];
                                iCurSymb++; 
                        }
            }
                
            if(iCurSymb < strPicture.Length) 
            {
                if (strPicture[iCurSymb] == '.' || strPicture[iCurSymb] == 'v' || strPicture[iCurSymb] == '`')
                {
                        chPlaces = strPicture[iCurSymb];
                        iCurSymb++; 

                        string strDecimalDigits = "0";
                        while (iCurSymb < strPicture.Length && Char.IsDigit(strPicture[iCurSymb]))
                            strDecimalDigits += strPicture[iCurSymb++];
                        
                        iDecimalDigits = int.Parse(strDecimalDigits);
                }
            }
            
            if (iCurSymb < strPicture.Length) 
                if (strPicture[iCurSymb] == '-' || strPicture[iCurSymb] == ')')
                {
                        // A trailing '-' is allowed only without a leading '('; a ')' is allowed
                        // only when '(' was given; any other pairing is an error.
                        if (strPicture[iCurSymb] == '-' && bParentheses == false)
                            bTrailSign = true; 
                        else if (strPicture[iCurSymb] == ')' && bParentheses != false) 
                        {
                            bParentheses = true; 
                        }
                        else
                        {
                            iLength = 0;      
                            bCorrect = false;
                            strError = "The picture isn't correct. The parentheses are placed incorrectly.";
                            return;
                        }
                        iCurSymb++;
                }

            if(iCurSymb < strPicture.Length && strPicture[iCurSymb] == '$') 
            {
                strTrailCurrency = "$";
                iCurSymb++;
            }
            else if(iCurSymb < strPicture.Length && strPicture[iCurSymb] == '~')
            {
                    iCurSymb++;
                    strTrailCurrency = "";

                    while( iCurSymb < strPicture.Length && strPicture[iCurSymb] != '~') 
                        strTrailCurrency += strPicture[iCurSymb++];
                    
                    if (iCurSymb == strPicture.Length)
                    {
                            iLength = 0;
                            bCorrect = false;
                            strError = "The picture isn't correct. The closing tilde(~) is not found.";
                            return;
                    }
                    
                    iCurSymb++;
            }

            if (iCurSymb < strPicture.Length)
                if (strPicture[iCurSymb] == 'B' || strPicture[iCurSymb] == 'b')
                { 
                        bBlank = true;
                        iCurSymb++;
                }

            // Any char still unread at this point makes the whole picture incorrect.
            if (iCurSymb < strPicture.Length) 
            {
                iLength  = 0;
                bCorrect = false;
                strError = "The picture token isn't correct.";
            }
        }

        /// <param name="strPicture"></param>
        /// <param name="iLength"></param>
        /// <param name="bCorrect"></param>
        /// <param name="strError"></param>
        /// <param name="strSeparator"></param>
        /// <param name="iDecimalDigits"></param>
        /// <param name="bBlank"></param>
        public static void GetScientificPictureInfo(string strPicture, out int iLength, out bool bCorrect, out string strError, 
                                                    out string strSeparator, out int iDecimalDigits, out bool bBlank)
        {
            int iCurPos;

            iLength        = 0;
            bCorrect       = true;
            strError       = null;
            strSeparator   = ".";
            iDecimalDigits = 0;
            bBlank         = false;
            
            if (strPicture == null || strPicture.Length < 3 || strPicture[0] != '@' || (strPicture[1] != 'E' && strPicture[1] != 'e'))
            {
                    bCorrect = false;
                    strError = "The picture token isn't correct. All scientific notation pictures should begin with @E.";
                    return;
            }

            strPicture = strPicture.TrimEnd(' ');
                   
            iCurPos = 2;
            
            string strMantis = "0";
            while (iCurPos < strPicture.Length && Char.IsDigit(strPicture[iCurPos])) 
                strMantis += strPicture[iCurPos++];
            // As in the numeric picture, the leading "0" gives 0 when no mantissa digits follow.
            iLength = int.Parse(strMantis);

            // Separators are tried longest first: "..", "_." as two chars, then '.' or '`' alone;
            // a lone '_' leaves the default "." and is not consumed.
            if (iCurPos < strPicture.Length )
                if (strPicture[iCurPos] == '.' || strPicture[iCurPos] == '_' || strPicture[iCurPos] == '`')
                    if (iCurPos + 1 < strPicture.Length &&
                        ((strPicture[iCurPos] == '.' && strPicture[iCurPos+1] == '.') ||
                             (strPicture[iCurPos] == '_' && strPicture[iCurPos+1] == '.')))
                        {   
                               strSeparator = strPicture[iCurPos] .ToString()+ strPicture[iCurPos+1].ToString();
                            iCurPos += 2;
                        }
                        else if (strPicture[iCurPos] == '.' || strPicture[iCurPos] == '`')
                        { 
                            strSeparator = strPicture[iCurPos] .ToString();
                            iCurPos++;
                        }
            
            // strSeparator starts as "." and is never set to null, so this branch does not run.
            if ( strSeparator == null)
            {
                    iLength  = 0;
                    bCorrect = false;
                    strError = "The picture token isn't correct. In the picture at the index " + (iCurPos + 1).ToString() + 
                                                                    " the decimal separation character was expected.";
                    iCurPos++; //step over the incorrect character
            }
                                
            string strDecimalDigits = "0";
            while (iCurPos < strPicture.Length && Char.IsDigit(strPicture[iCurPos]))
                strDecimalDigits += strPicture[iCurPos++];
            iDecimalDigits = int.Parse(strDecimalDigits);
                      
            if (iCurPos < strPicture.Length) 
                if (strPicture[iCurPos] == 'B' || strPicture[iCurPos] == 'b') 
                { 
                        bBlank = true; 
                        iCurPos++; 
                }

            // Any char left after the optional 'B' makes the picture incorrect; the index in the
            // message is one-based.
            if (iCurPos < strPicture.Length)
            {
                    iLength  = 0;
                    bCorrect = false;
                    strError = "The picture token isn't correct. In the picture at the index " + (iCurPos + 1).ToString() + 
                                                                " the digit was expected.";
            }
        }

        /// <param name="strPicture"></param>
        /// <param name="iLength"></param>
        /// <param name="bCorrect"></param>
        /// <param name="strError"></param>
        public static void GetStringPictureInfo(string strPicture, out int iLength, out bool bCorrect, out string strError)
        {
            
            iLength  = 0; 
            bCorrect = true; 
            strError = null;

            if (strPicture == null || strPicture.Length < 3 || strPicture[0] != '@' || 
                                            (strPicture[1] != 'S' && strPicture[1] != 's'))
            {
                    bCorrect = false;
                    strError =  "The picture token isn't correct. All string pictures should begin with @S.";
                    return;
            }


            // Trailing blanks are dropped before parsing, so "@S10  " is accepted with a length of
            // 10.
            strPicture = strPicture.TrimEnd(' ');
                                
                // start after the picture type character
            int iCurPos = 2; 
            
            string strLength = "0";
            while (iCurPos < strPicture.Length && Char.IsDigit(strPicture[iCurPos])) 
                strLength += strPicture[iCurPos++];
            iLength = int.Parse(strLength);

            // Only digits may follow "@S"; the first other char is reported with a one-based index
            // and iLength is reset to 0.
            if (iCurPos < strPicture.Length)
            {
                    iLength  = 0;
                    bCorrect = false;
                    strError =  "The picture token isn't correct. In the picture at the index " + (iCurPos + 1).ToString() + 
                                                                    " the digit was expected.";
            }


        }

       #endregion
     }
 }
