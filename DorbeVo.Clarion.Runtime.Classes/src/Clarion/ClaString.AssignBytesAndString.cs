/*
 * Assigns new content to a ClaString, from a byte array plus length and encoding or from a .NET
 * string. The path depends on several fields. m_eMode picks between whole-string assignment
 * (STRING or NULL) and writing into a slice window. m_bFixedLength decides whether the buffer
 * keeps its size (truncate or pad) or is replaced by one sized to the input. m_eKind picks the
 * layout: CLASTRING and ASTRING are space padded, CSTRING ends in a zero, PSTRING has a leading
 * length element. m_eDeposit picks the storage: the m_swString char array, its byte array, or raw
 * memory at m_pUnsafeStore sized by m_iUnsafeStoreLength.
 */
using System;
using System.Text;
using Clarion.RefWraps;

namespace Clarion
{

    public partial class ClaString : IClaReference, IDisposable, ICloneable, IConvertible, IComparable
    {
        /// <summary>
        /// Takes the first nLen bytes of aRValue, not aRValue.Length, as the source, and decodes
        /// them with oEncoding only where the storage holds chars. The result is left in the
        /// instance fields; nothing is returned.
        /// </summary>
        public unsafe void AssignString(byte[] aRValue, int nLen, System.Text.Encoding oEncoding)
        {
            // NULL and STRING share one path, so assignment can move a non-slice instance between
            // them.
            if (m_eMode == EStringMode.STRING || m_eMode == EStringMode.NULL)
            {
                // A null source only flips the mode to NULL and leaves the existing storage
                // untouched.
                if (aRValue == null)
                {
                    m_eMode = EStringMode.NULL;
                    return;
                }
                else
                {
                    // Any non-null source brings a NULL instance back to STRING before the write.
                    if (m_eMode == EStringMode.NULL)
                        m_eMode = EStringMode.STRING;
                }

                // Fixed length keeps the existing buffer and its size, truncating or padding the
                // input into it. No new array is allocated here, except in the String overload's
                // BYTES case.
                if (m_bFixedLength)
                {
                    switch (m_eKind)
                    {
                        // CLASTRING and ASTRING share the same layout: text followed by space
                        // padding, with no terminator or prefix.
                        case EStringKind.CLASTRING:
                        case EStringKind.ASTRING:
                            switch (m_eDeposit)
                            {
                                case EStringDepository.CHARS:
                                    {
                                        int nResult;
                                        // Takes min(nLen, capacity). Example: capacity 10 with
                                        // nLen 4 decodes 4 bytes into slots 0..3 and spaces fill
                                        // 4..9. With nLen 15, nResult is 10 and the padding copy
                                        // has length zero.
                                        nResult = nLen < m_swString.m_aChars.Length ? nLen : m_swString.m_aChars.Length;
                                        Array.Copy(oEncoding.GetChars(aRValue, 0, nResult), m_swString.m_aChars, nResult);
                                        Array.Copy((new String(' ', m_swString.m_aChars.Length - nResult)).ToCharArray(), 0, m_swString.m_aChars, nResult, m_swString.m_aChars.Length - nResult);
                                        break;
                                    }
                                case EStringDepository.BYTES:
                                    // Bytes are copied raw. oEncoding is used here only to produce
                                    // the space bytes for padding.
                                    if (nLen < m_swString.m_aBytes.Length)
                                    {
                                        Array.Copy(aRValue, m_swString.m_aBytes, nLen);
                                        // Builds a string of (capacity - nLen) spaces, encodes it,
                                        // and copies that many bytes starting right after the
                                        // input.
                                        Array.Copy(oEncoding.GetBytes(new String(' ', m_swString.m_aBytes.Length - nLen)), 0, m_swString.m_aBytes, nLen, m_swString.m_aBytes.Length - nLen);
                                    }
                                    else
                                    {
                                        // An input at least as long as the buffer is cut to
                                        // exactly the buffer length; the extra bytes are dropped.
                                        Array.Copy(aRValue, m_swString.m_aBytes, m_swString.m_aBytes.Length);
                                    }

                                    break;

                                // Writes through the raw pointer with Marshal.Copy, treating
                                // m_iUnsafeStoreLength as the capacity. Example: length 8 with
                                // nLen 3 puts 3 bytes at offsets 0..2 and 5 space bytes at 3..7.
                                case EStringDepository.UNSAFESTORE:
                                    if (nLen < m_iUnsafeStoreLength)
                                    {
                                        System.Runtime.InteropServices.Marshal.Copy(aRValue, 0, new IntPtr(m_pUnsafeStore), nLen);
                                        System.Runtime.InteropServices.Marshal.Copy(oEncoding.GetBytes(new String(' ', m_iUnsafeStoreLength - nLen)), 0, new IntPtr(m_pUnsafeStore + nLen), m_iUnsafeStoreLength - nLen);
                                    }
                                    else
                                    {
                                        System.Runtime.InteropServices.Marshal.Copy(aRValue, 0, new IntPtr(m_pUnsafeStore), m_iUnsafeStoreLength);
                                    }

                                    break;
                            }
                            break;

                        // CSTRING marks the end of the text with a zero element rather than
                        // padding.
                        case EStringKind.CSTRING:
                            {
                                int nResult;
                                switch (m_eDeposit)
                                {
                                    case EStringDepository.CHARS:
                                        // One slot is reserved for the zero once the input fills
                                        // the array. Capacity 6 with nLen 9 gives 5 chars and a
                                        // zero at 5. Capacity 6 with nLen 3 gives a zero at 3, and
                                        // slots 4..5 keep their old content.
                                        nResult = nLen < m_swString.m_aChars.Length ? nLen : m_swString.m_aChars.Length - 1;
                                        // Unlike the CLASTRING branch, this decodes the whole of
                                        // aRValue and then copies only the first nResult chars.
                                        Array.Copy(oEncoding.GetChars(aRValue), m_swString.m_aChars, nResult);
                                        m_swString.m_aChars[nResult] = '\0';
                                        break;
                                    case EStringDepository.BYTES:
                                        nResult = nLen < m_swString.m_aBytes.Length ? nLen : m_swString.m_aBytes.Length - 1;
                                        Array.Copy(aRValue, m_swString.m_aBytes, nResult);
                                        m_swString.m_aBytes[nResult] = (byte)'\0';
                                        break;
                                    case EStringDepository.UNSAFESTORE:
                                        // Here the limit is m_iUnsafeStoreLength itself. Length 8
                                        // with nLen 10 gives nResult 8 and a zero written at
                                        // offset 8, one past the counted length.
                                        nResult = nLen < m_iUnsafeStoreLength + 1 ? nLen : m_iUnsafeStoreLength;
                                        System.Runtime.InteropServices.Marshal.Copy(aRValue, 0, new IntPtr(m_pUnsafeStore), nResult);
                                        m_pUnsafeStore[nResult] = 0;
                                        break;
                                }
                            }
                            break;

                        // PSTRING stores the text count in element 0 and the text from element 1.
                        case EStringKind.PSTRING:
                            {
                                int nResult;
                                char b;
                                switch (m_eDeposit)
                                {
                                    case EStringDepository.CHARS:
                                        // Same cap as CSTRING, with the spare slot used for the
                                        // prefix. Capacity 6 with nLen 9 puts 5 chars at 1..5 and
                                        // a prefix built from 5.
                                        nResult = nLen < m_swString.m_aChars.Length ? nLen : m_swString.m_aChars.Length - 1;
                                        Array.Copy(oEncoding.GetChars(aRValue), 0, m_swString.m_aChars, 1, nResult);
                                        // In char storage the prefix is whatever char oEncoding
                                        // decodes from a single byte holding the count, not the
                                        // count cast straight to char.
                                        char[] resultStr =  oEncoding.GetChars(new byte[] { (byte)nResult});
                                        b = resultStr[0];
                                        m_swString.m_aChars[0] = b;
                                        break;
                                    case EStringDepository.BYTES:
                                        nResult = nLen < m_swString.m_aBytes.Length ? nLen : m_swString.m_aBytes.Length - 1;
                                        Array.Copy(aRValue, 0, m_swString.m_aBytes, 1, nResult);
                                        // Byte storage keeps the count itself. The (byte) cast
                                        // keeps only its low eight bits in an unchecked context.
                                        m_swString.m_aBytes[0] = (byte)nResult;
                                        break;
                                    case EStringDepository.UNSAFESTORE:
                                        // Text goes at offset 1, up to m_iUnsafeStoreLength bytes,
                                        // and the count byte goes at offset 0.
                                        nResult = nLen < m_iUnsafeStoreLength + 1 ? nLen : m_iUnsafeStoreLength;
                                        System.Runtime.InteropServices.Marshal.Copy(aRValue, 0, new IntPtr(m_pUnsafeStore + 1), nResult);
                                        m_pUnsafeStore[0] = (byte)nResult;
                                        break;
                                }
                            }
                            break;
                    }
                    return;
                }
                else
                {
                    // Variable length replaces the array with a new one sized from nLen. No
                    // UNSAFESTORE case appears here, so such an instance is left unchanged.
                    switch (m_eKind)
                    {
                        case EStringKind.CLASTRING:
                        case EStringKind.ASTRING:
                            switch (m_eDeposit)
                            {
                                case EStringDepository.CHARS:
                                    // Decodes only the first nLen bytes of aRValue, so the char
                                    // count follows nLen.
                                    m_swString.m_aChars = oEncoding.GetChars(aRValue, 0, nLen);
                                    break;
                                case EStringDepository.BYTES:
                                    m_swString.m_aBytes = new byte[nLen];
                                    Array.Copy(aRValue, m_swString.m_aBytes, nLen);
                                    break;
                            }
                            break;
                        case EStringKind.CSTRING:
                            switch (m_eDeposit)
                            {
                                case EStringDepository.CHARS:
                                    // Example: nLen 4 gives a 5-element array with text in 0..3
                                    // and the zero at 4.
                                    m_swString.m_aChars = new char[nLen + 1];
                                    Array.Copy(oEncoding.GetChars(aRValue), m_swString.m_aChars, nLen);
                                    m_swString.m_aChars[nLen] = '\0';
                                    break;
                                case EStringDepository.BYTES:
                                    m_swString.m_aBytes = new byte[nLen + 1];
                                    Array.Copy(aRValue, m_swString.m_aBytes, nLen);
                                    m_swString.m_aBytes[nLen] = (byte)'\0';
                                    break;
                            }
                            break;
                        case EStringKind.PSTRING:
                            switch (m_eDeposit)
                            {
                                case EStringDepository.CHARS:
                                    // nLen + 1 elements: the prefix at 0 and the text at 1..nLen.
                                    m_swString.m_aChars = new char[nLen + 1];
                                    Array.Copy(oEncoding.GetChars(aRValue), 0, m_swString.m_aChars, 1, nLen);
                                    char[] resultStr = oEncoding.GetChars(new byte[] {(byte) nLen});
                                    char b = resultStr[0];
                                    m_swString.m_aChars[0] = b;
                                    break;
                                case EStringDepository.BYTES:
                                    m_swString.m_aBytes = new byte[nLen + 1];
                                    Array.Copy(aRValue, 0, m_swString.m_aBytes, 1, nLen);
                                    // The count is stored the same way as in the fixed-length byte
                                    // case, low eight bits only.
                                    m_swString.m_aBytes[0] = (byte)nLen;
                                    break;
                            }
                            break;
                    }
                    return;
                }
            }

            else if (m_eMode == EStringMode.SLICE)
            {
                // In slice mode the instance is a window from m_iIndexBegin up to, but not
                // including, m_iIndexEnd inside the shared buffer. A null source cannot be stored
                // there, so it throws instead of switching to NULL.
                if (aRValue == null)
                {
                    throw new InvalidCastException("Cannot assign null to 'Clarion.ClaString' because it is a slice of Clarion's string");
                }

                // m_eKind is not consulted for slices; both handled deposits pad with spaces. For
                // a deposit other than CHARS or BYTES, nothing is written.
                switch (m_eDeposit)
                {
                    case EStringDepository.CHARS:
                        {
                            int nResult;
                            // Example: begin 2, end 7 (width 5) with nLen 3 puts decoded chars at
                            // 2..4 and spaces at 5..6. Elements outside the window are never
                            // touched.
                            nResult = nLen < m_iIndexEnd - m_iIndexBegin ? nLen : m_iIndexEnd - m_iIndexBegin;
                            Array.Copy(oEncoding.GetChars(aRValue, 0, nResult), 0, m_swString.m_aChars, m_iIndexBegin, nResult);
                            Array.Copy((new String(' ', m_iIndexEnd - m_iIndexBegin - nResult)).ToCharArray(), 0, m_swString.m_aChars, m_iIndexBegin + nResult, m_iIndexEnd - m_iIndexBegin - nResult);
                            break;
                        }
                    case EStringDepository.BYTES:

                        // Same window rule for bytes: raw input copied from m_iIndexBegin, then
                        // encoded spaces up to m_iIndexEnd.
                        if (nLen < m_iIndexEnd - m_iIndexBegin)
                        {
                            Array.Copy(aRValue, 0, m_swString.m_aBytes, m_iIndexBegin, nLen);
                            Array.Copy(oEncoding.GetBytes(new String(' ', m_iIndexEnd - m_iIndexBegin - nLen)), 0, m_swString.m_aBytes, m_iIndexBegin + nLen, m_iIndexEnd - m_iIndexBegin - nLen);
                        }
                        else
                        {
                            Array.Copy(aRValue, 0, m_swString.m_aBytes, m_iIndexBegin, m_iIndexEnd - m_iIndexBegin);
                        }

                        break;

                }
            }
        }

        /// <summary>
        /// Replaces the whole content with aRValue as it is. No length, padding, terminator or
        /// prefix rule from m_eKind or m_bFixedLength is applied.
        /// </summary>
        public unsafe void AssignBytes(byte[] aRValue)
        {
            // As in AssignString, null switches a non-slice instance to NULL and leaves the
            // storage as it was.
            if (m_eMode == EStringMode.STRING || m_eMode == EStringMode.NULL)
            {
                if (aRValue == null)
                {
                    m_eMode = EStringMode.NULL;
                    return;
                }
                else
                {
                    if (m_eMode == EStringMode.NULL)
                        m_eMode = EStringMode.STRING;
                }

                if (m_eDeposit == EStringDepository.UNSAFESTORE)
                {
                    // Copies min(store length, aRValue.Length) bytes and pads nothing. Example:
                    // length 8 with 3 bytes overwrites offsets 0..2, and 3..7 keep their old
                    // bytes.
                    System.Runtime.InteropServices.Marshal.Copy(aRValue, 0, new IntPtr(m_pUnsafeStore), (m_iUnsafeStoreLength < aRValue.Length) ? m_iUnsafeStoreLength : aRValue.Length);
                    return;
                }

                // The char array is dropped so that only the byte array holds the content
                // afterwards.
                m_swString.m_aChars = null;
                // Stores the caller's array reference, not a copy. Later changes made through
                // either reference are visible to the other.
                m_swString.m_aBytes = aRValue;

                // The deposit is switched to BYTES even if the instance held chars before, which
                // changes how later reads and assignments treat it.
                if (m_eDeposit != EStringDepository.BYTES)
                    m_eDeposit = EStringDepository.BYTES;
            }
            else if (m_eMode == EStringMode.SLICE)
            {
                // A slice cannot take a whole array. In any mode other than STRING, NULL or SLICE,
                // the call does nothing.
                throw new InvalidOperationException();
            }
        }


        /// <summary>
        /// Same dispatch as the byte overload, but the source is a .NET string and the encoding
        /// comes from GetEncoding(). Truncation and padding are measured in chars of strRValue.
        /// </summary>
        public unsafe void AssignString(String strRValue)
        {
            if (m_eMode == EStringMode.STRING || m_eMode == EStringMode.NULL)
            {
                if (strRValue == null)
                {
                    m_eMode = EStringMode.NULL;
                    return;
                }
                else
                {
                    if (m_eMode == EStringMode.NULL)
                        m_eMode = EStringMode.STRING;
                }

                if (m_bFixedLength)
                {
                    switch (m_eKind)
                    {
                        case EStringKind.CLASTRING:
                        case EStringKind.ASTRING:
                            switch (m_eDeposit)
                            {
                                case EStringDepository.CHARS:
                                    // Example: capacity 5 turns "ab" into "ab   ", and "abcdefg"
                                    // is cut to "abcde".
                                    if (strRValue.Length < m_swString.m_aChars.Length)
                                    {
                                        Array.Copy(strRValue.PadRight(m_swString.m_aChars.Length).ToCharArray(), m_swString.m_aChars, m_swString.m_aChars.Length);
                                    }
                                    else
                                    {
                                        Array.Copy(strRValue.ToCharArray(0, m_swString.m_aChars.Length), m_swString.m_aChars, m_swString.m_aChars.Length);
                                    }

                                    break;
                                case EStringDepository.BYTES:
                                    Encoding encoding = GetEncoding();
                                    if (strRValue.Length < m_swString.m_aBytes.Length)
                                    {
                                        // Replaces m_aBytes with the encoding of the padded or cut
                                        // string rather than copying into the old array. The new
                                        // length is that string's encoded byte count.
                                        m_swString.m_aBytes = encoding.GetBytes(strRValue.PadRight(m_swString.m_aBytes.Length));
                                    }
                                    else
                                    {
                                        m_swString.m_aBytes = encoding.GetBytes(strRValue.Substring(0, m_swString.m_aBytes.Length));
                                    }

                                    break;
                                case EStringDepository.UNSAFESTORE:
                                    Encoding encoding2 = GetEncoding();
                                    if (strRValue.Length < m_iUnsafeStoreLength)
                                    {
                                        // Encodes the padded string and copies exactly
                                        // m_iUnsafeStoreLength bytes to the store.
                                        System.Runtime.InteropServices.Marshal.Copy(encoding2.GetBytes(strRValue.PadRight(m_iUnsafeStoreLength)), 0, new IntPtr(m_pUnsafeStore), m_iUnsafeStoreLength);
                                    }
                                    else
                                    {
                                        System.Runtime.InteropServices.Marshal.Copy(encoding2.GetBytes(strRValue.Substring(0, m_iUnsafeStoreLength)), 0, new IntPtr(m_pUnsafeStore), m_iUnsafeStoreLength);
                                    }

                                    break;
                            }
                            break;
                        case EStringKind.CSTRING:
                            {
                                switch (m_eDeposit)
                                {
                                    case EStringDepository.CHARS:
                                        string aStr2;
                                        // A shorter input is kept whole; otherwise it is cut to
                                        // capacity - 1. The zero appended afterwards keeps the
                                        // total within capacity. Capacity 6 gives "abc" becoming
                                        // "abc\0" in slots 0..3 with 4..5 unchanged, while
                                        // "abcdefgh" becomes "abcde\0".
                                        if (strRValue.Length < m_swString.m_aChars.Length)
                                        {
                                            aStr2 = strRValue;
                                        }
                                        else
                                        {
                                            aStr2 = strRValue.Substring(0, m_swString.m_aChars.Length - 1);
                                        }

                                        aStr2 += "\0"; 

                                        Array.Copy(aStr2.ToCharArray(), m_swString.m_aChars, aStr2.Length);
                                        break;
                                    case EStringDepository.BYTES:
                                        string aStr3;
                                        if (strRValue.Length < m_swString.m_aBytes.Length)
                                        {
                                            aStr3 = strRValue;
                                        }
                                        else
                                        {
                                            aStr3 = strRValue.Substring(0, m_swString.m_aBytes.Length - 1);
                                        }

                                        aStr3 += "\0";

                                        // The encoded bytes are copied, but the element count
                                        // comes from aStr3.Length, the char count.
                                        Array.Copy(GetEncoding().GetBytes(aStr3), m_swString.m_aBytes, aStr3.Length);
                                        break;
                                    case EStringDepository.UNSAFESTORE:
                                        string aStr4;
                                        // Up to m_iUnsafeStoreLength chars are kept. The zero is
                                        // written right after them, at offset aStr4.Length, which
                                        // can equal m_iUnsafeStoreLength.
                                        if (strRValue.Length < m_iUnsafeStoreLength + 1)
                                        {
                                            aStr4 = strRValue;
                                        }
                                        else
                                        {
                                            aStr4 = strRValue.Substring(0, m_iUnsafeStoreLength);
                                        }

                                        System.Runtime.InteropServices.Marshal.Copy(GetEncoding().GetBytes(aStr4),
                                                                      0, new IntPtr(m_pUnsafeStore),
                                                                      aStr4.Length);
                                        m_pUnsafeStore[aStr4.Length] = 0;
                                        break;
                                }
                            }
                            break;
                        case EStringKind.PSTRING:
                            {
                                // One encoding is used both to turn the length byte into a prefix
                                // char and to encode the text.
                                Encoding encoding3 = GetEncoding();
                                switch (m_eDeposit)
                                {
                                    case EStringDepository.CHARS:
                                        string aStr;
                                        if (strRValue.Length < m_swString.m_aChars.Length)
                                        {
                                            aStr = strRValue;
                                        }
                                        else
                                        {
                                            aStr = strRValue.Substring(0, m_swString.m_aChars.Length - 1);
                                        }

                                        // Example: capacity 6 with "hello world" cuts to "hello".
                                        // The prefix is the char decoded from byte 5, giving 6
                                        // elements in slots 0..5.
                                        char[] charStr = encoding3.GetChars(new byte[] { (byte)aStr.Length });
                                        char b = charStr[0];

                                        aStr = b + aStr;
                                        Array.Copy(aStr.ToCharArray(), m_swString.m_aChars, aStr.Length);
                                        break;
                                    case EStringDepository.BYTES:
                                        string aStr2;
                                        if (strRValue.Length < m_swString.m_aBytes.Length)
                                        {
                                            aStr2 = strRValue;
                                        }
                                        else
                                        {
                                            aStr2 = strRValue.Substring(0, m_swString.m_aBytes.Length - 1);
                                        }

                                        char[] charStr2 = encoding3.GetChars(new byte[] { (byte)aStr2.Length });
                                        char c = charStr2[0];

                                        aStr2 = c + aStr2;
                                        // Copies aStr2.Length elements of the encoded bytes, so
                                        // the prefix and text land from index 0.
                                        Array.Copy(encoding3.GetBytes(aStr2), m_swString.m_aBytes, aStr2.Length);
                                        break;
                                    case EStringDepository.UNSAFESTORE:
                                        string aStr3;
                                        if (strRValue.Length < m_iUnsafeStoreLength + 1)
                                        {
                                            aStr3 = strRValue;
                                        }
                                        else
                                        {
                                            aStr3 = strRValue.Substring(0, m_iUnsafeStoreLength);
                                        }

                                        // The encoded text goes at offset 1, and offset 0 then
                                        // takes its char count as a byte.
                                        System.Runtime.InteropServices.Marshal.Copy(GetEncoding().GetBytes(aStr3), 0, new IntPtr(m_pUnsafeStore + 1), aStr3.Length);

                                        m_pUnsafeStore[0] = (byte)aStr3.Length;
                                        break;
                                }
                            }
                            break;
                    }
                    return;
                }
                else
                {
                    // Variable length builds a fresh array from the whole string each time. No
                    // UNSAFESTORE case is handled here.
                    switch (m_eKind)
                    {
                        case EStringKind.CLASTRING:
                        case EStringKind.ASTRING:
                            switch (m_eDeposit)
                            {
                                case EStringDepository.CHARS:
                                    m_swString.m_aChars = strRValue.ToCharArray();
                                    break;
                                case EStringDepository.BYTES:
                                    m_swString.m_aBytes = GetEncoding().GetBytes(strRValue);
                                    break;
                            }
                            break;
                        case EStringKind.CSTRING:
                            Encoding encoding4 = GetEncoding();
                            switch (m_eDeposit)
                            {
                                case EStringDepository.CHARS:
                                    // Example: "abc" becomes 4 chars with a trailing zero.
                                    m_swString.m_aChars = (strRValue + "\0").ToCharArray();
                                    break;
                                case EStringDepository.BYTES:
                                    m_swString.m_aBytes = encoding4.GetBytes(strRValue + "\0");
                                    break;
                            }
                            break;
                        case EStringKind.PSTRING:
                            Encoding encoding5 = GetEncoding();
                            // The prefix is computed once, from the full string length, before the
                            // deposit is chosen. "abc" gives a prefix decoded from byte 3 and a
                            // 4-element result.
                            char[] charStr3 = encoding5.GetChars(new byte[] { (byte)strRValue.Length });
                            char c = charStr3[0];
                            switch (m_eDeposit)
                            {
                                case EStringDepository.CHARS:
                                    m_swString.m_aChars = (c + strRValue).ToCharArray();
                                    break;
                                case EStringDepository.BYTES:
                                    m_swString.m_aBytes = encoding5.GetBytes(c + strRValue);
                                    break;
                            }
                            break;
                    }
                    return;
                }
            }
            else if (m_eMode == EStringMode.SLICE)
            {
                // A null source throws for a slice, as in the byte overload. A non-null string is
                // padded or cut to the window width whatever m_eKind is.
                if (strRValue == null)
                {
                    throw new InvalidCastException("Cannot assign null to 'Clarion.ClaString' because it is a slice of Clarion's string");
                }
                switch (m_eDeposit)
                {
                    case EStringDepository.CHARS:
                        // Example: begin 1, end 5 (width 4) writes "xy" as "xy  " into slots 1..4.
                        if (strRValue.Length < m_iIndexEnd - m_iIndexBegin)
                        {
                            Array.Copy(strRValue.PadRight(m_iIndexEnd - m_iIndexBegin).ToCharArray(), 0, m_swString.m_aChars, m_iIndexBegin, m_iIndexEnd - m_iIndexBegin);
                        }
                        else
                        {
                            Array.Copy(strRValue.ToCharArray(0, m_iIndexEnd - m_iIndexBegin), 0, m_swString.m_aChars, m_iIndexBegin, m_iIndexEnd - m_iIndexBegin);
                        }

                        break;
                    case EStringDepository.BYTES:
                        Encoding encoding6 = GetEncoding();
                        if (strRValue.Length < m_iIndexEnd - m_iIndexBegin)
                        {
                            // Encodes the padded or cut string and copies window-width bytes of
                            // it, starting at m_iIndexBegin.
                            Array.Copy(encoding6.GetBytes(strRValue.PadRight(m_iIndexEnd - m_iIndexBegin)), 0, m_swString.m_aBytes, m_iIndexBegin, m_iIndexEnd - m_iIndexBegin);
                        }
                        else
                        {
                            Array.Copy(encoding6.GetBytes(strRValue.Substring(0, m_iIndexEnd - m_iIndexBegin)), 0, m_swString.m_aBytes, m_iIndexBegin, m_iIndexEnd - m_iIndexBegin);
                        }
                        break;
                }
            }

        }
    }


}
