using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

using Clarion.RefWraps;

#if CLASSIC_NET
using Clarion.RefWraps.Refs;
#endif

namespace Clarion
{
    public partial class ClaString : IClaReference, IDisposable, ICloneable, IConvertible, IComparable
    {
        /// <summary>Assign data to this string from another one.
        /// </summary>
        /// <param name="strRValue">Reference to another string.</param>
        /// <remarks>If this string is of PSTRING or CSTRING kind, or if string assigned to is of these kinds,
        /// or if string assigned to is of UnsafeStore depository, method internally uses AssignString (string strRValue) method overload.
        /// </remarks>
        public unsafe void AssignString(ClaString strRValue)
        {
            if (
                    m_eKind == EStringKind.CSTRING ||
                    m_eKind == EStringKind.PSTRING ||
                    (strRValue != null && (
                        strRValue.m_eKind == EStringKind.CSTRING ||
                        strRValue.m_eKind == EStringKind.PSTRING
                        )) ||
                    (strRValue != null && strRValue.m_eDeposit == EStringDepository.UNSAFESTORE && m_eDeposit != EStringDepository.UNSAFESTORE)
                )
            {
                this.AssignString((string)strRValue);
                return;
            }

            if (m_eMode == EStringMode.STRING || m_eMode == EStringMode.NULL)
            {
                if (strRValue == null || strRValue.m_eMode == EStringMode.NULL)
                {
                    m_eMode = EStringMode.NULL;
                    return;
                }

                if (m_eMode == EStringMode.NULL)
                {
                    m_eMode = EStringMode.STRING;
                }

                if (m_bFixedLength)
                {
                    switch (m_eDeposit)
                    {
                        case EStringDepository.CHARS:
                            switch (strRValue.m_eDeposit)
                            {
                                case EStringDepository.CHARS:
                                    if (strRValue.m_eMode == EStringMode.STRING)
                                    {
                                        int iLength = strRValue.m_swString.m_aChars.Length < m_swString.m_aChars.Length ?
                                                            strRValue.m_swString.m_aChars.Length : m_swString.m_aChars.Length;

                                        Array.Copy(strRValue.m_swString.m_aChars, 0, m_swString.m_aChars, 0, iLength);
                                        Array.Copy(new String(' ', m_swString.m_aChars.Length - iLength).ToCharArray(), 0, m_swString.m_aChars, iLength,
                                                        m_swString.m_aChars.Length - iLength);

                                        return;
                                    }
                                    else
                                    {
                                        int iLength = strRValue.m_iIndexEnd - strRValue.m_iIndexBegin < m_swString.m_aChars.Length ?
                                                            strRValue.m_iIndexEnd - strRValue.m_iIndexBegin : m_swString.m_aChars.Length;

                                        Array.Copy(strRValue.m_swString.m_aChars, strRValue.m_iIndexBegin, m_swString.m_aChars,
                                                        0, iLength);
                                        Array.Copy(new String(' ', m_swString.m_aChars.Length - iLength).ToCharArray(), 0, m_swString.m_aChars, iLength,
                                                        m_swString.m_aChars.Length - iLength);

                                        return;
                                    }
                                case EStringDepository.BYTES:
                                    //char[] encoding
                                    Encoding encoding = GetEncoding();

                                    if (strRValue.m_eMode == EStringMode.STRING)
                                    {
                                        if (strRValue.m_swString.m_aBytes.Length < m_swString.m_aChars.Length)
                                        {
                                            Array.Copy(encoding.GetChars(strRValue.m_swString.m_aBytes, 0, strRValue.m_swString.m_aBytes.Length), m_swString.m_aChars,
                                                        strRValue.m_eMode == EStringMode.STRING ? strRValue.m_swString.m_aBytes.Length : strRValue.m_iIndexEnd - strRValue.m_iIndexBegin);
                                            Array.Copy(new String(' ', m_swString.m_aChars.Length - strRValue.m_swString.m_aBytes.Length).ToCharArray(), 0, m_swString.m_aChars, strRValue.m_swString.m_aBytes.Length,
                                                        m_swString.m_aChars.Length - strRValue.m_swString.m_aBytes.Length);

                                            return;
                                        }
                                        else
                                        {
                                            Array.Copy(encoding.GetChars(strRValue.m_swString.m_aBytes, 0, m_swString.m_aChars.Length), m_swString.m_aChars, m_swString.m_aChars.Length);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        if (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin < m_swString.m_aChars.Length)
                                        {
                                            Array.Copy(encoding.GetChars(strRValue.m_swString.m_aBytes, strRValue.m_iIndexBegin, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin), m_swString.m_aChars, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin);
                                            Array.Copy(new String(' ', m_swString.m_aChars.Length - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin)).ToCharArray(), 0, m_swString.m_aChars, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin,
                                                        m_swString.m_aChars.Length - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin));

                                            return;
                                        }
                                        else
                                        {
                                            Array.Copy(encoding.GetChars(strRValue.m_swString.m_aBytes, strRValue.m_iIndexBegin, m_swString.m_aChars.Length), m_swString.m_aChars, m_swString.m_aChars.Length);
                                            return;
                                        }
                                    }
                            }
                            break;
                        case EStringDepository.BYTES:
                            switch (strRValue.m_eDeposit)
                            {
                                case EStringDepository.CHARS:
                                    //byte[] encoding
                                    Encoding viEncoding = GetEncoding();

                                    if (strRValue.m_eMode == EStringMode.STRING)
                                    {
                                        if (strRValue.m_swString.m_aChars.Length < m_swString.m_aBytes.Length)
                                        {
                                            Array.Copy(viEncoding.GetBytes(strRValue.m_swString.m_aChars, 0, strRValue.m_swString.m_aChars.Length), m_swString.m_aBytes, strRValue.m_swString.m_aChars.Length);
                                            Array.Copy(viEncoding.GetBytes(new String(' ', m_swString.m_aBytes.Length - strRValue.m_swString.m_aChars.Length)), 0, m_swString.m_aBytes, strRValue.m_swString.m_aChars.Length,
                                                        m_swString.m_aBytes.Length - strRValue.m_swString.m_aChars.Length);

                                            return;
                                        }
                                        else
                                        {
                                            Array.Copy(viEncoding.GetBytes(strRValue.m_swString.m_aChars, 0, m_swString.m_aBytes.Length), m_swString.m_aBytes,
                                                        m_swString.m_aBytes.Length);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        if (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin < m_swString.m_aBytes.Length)
                                        {
                                            Array.Copy(viEncoding.GetBytes(strRValue.m_swString.m_aChars, strRValue.m_iIndexBegin, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin), m_swString.m_aBytes, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin);
                                            Array.Copy(viEncoding.GetBytes(new String(' ', m_swString.m_aBytes.Length - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin))), 0, m_swString.m_aBytes, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin,
                                                        m_swString.m_aBytes.Length - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin));

                                            return;
                                        }
                                        else
                                        {
                                            Array.Copy(viEncoding.GetBytes(strRValue.m_swString.m_aChars, strRValue.m_iIndexBegin, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin), m_swString.m_aBytes,
                                                        m_swString.m_aBytes.Length);
                                            return;
                                        }
                                    }
                                case EStringDepository.BYTES:
                                    if (strRValue.m_eMode == EStringMode.STRING)
                                    {
                                        if (strRValue.m_swString.m_aBytes.Length < m_swString.m_aBytes.Length)
                                        {
                                            Encoding encoding = GetEncoding();
                                            Array.Copy(strRValue.m_swString.m_aBytes, m_swString.m_aBytes, strRValue.m_swString.m_aBytes.Length);
                                            Array.Copy(encoding.GetBytes(new String(' ', m_swString.m_aBytes.Length - strRValue.m_swString.m_aBytes.Length)), 0, m_swString.m_aBytes, strRValue.m_swString.m_aBytes.Length,
                                                        m_swString.m_aBytes.Length - strRValue.m_swString.m_aBytes.Length);
                                            return;
                                        }
                                        else
                                        {
                                            Array.Copy(strRValue.m_swString.m_aBytes, m_swString.m_aBytes, m_swString.m_aBytes.Length);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        if (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin < m_swString.m_aBytes.Length)
                                        {
                                            Encoding encoding = GetEncoding();
                                            Array.Copy(strRValue.m_swString.m_aBytes, strRValue.m_iIndexBegin, m_swString.m_aBytes, 0, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin);
                                            Array.Copy(encoding.GetBytes(new String(' ', m_swString.m_aBytes.Length - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin))), 0, m_swString.m_aBytes, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin,
                                                        m_swString.m_aBytes.Length - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin));

                                            return;
                                        }
                                        else
                                        {
                                            Array.Copy(strRValue.m_swString.m_aBytes, strRValue.m_iIndexBegin, m_swString.m_aBytes, 0, m_swString.m_aBytes.Length);
                                            return;
                                        }
                                    }
                            }
                            break;
                        case EStringDepository.UNSAFESTORE:
                            switch (strRValue.m_eDeposit)
                            {
                                case EStringDepository.CHARS:
                                    Encoding encoding = GetEncoding();

                                    if (strRValue.m_eMode == EStringMode.STRING)
                                    {
                                        if (strRValue.m_swString.m_aChars.Length < m_iUnsafeStoreLength)
                                        {
                                            System.Runtime.InteropServices.Marshal.Copy(GetEncoding().GetBytes(strRValue.m_swString.m_aChars, 0, strRValue.m_swString.m_aChars.Length),
                                                                                                0, new IntPtr((void*)m_pUnsafeStore), strRValue.m_swString.m_aChars.Length);
                                            System.Runtime.InteropServices.Marshal.Copy(GetEncoding().GetBytes(new String(' ', m_iUnsafeStoreLength - strRValue.m_swString.m_aChars.Length)), 0,
                                                                                                new IntPtr((void*)(m_pUnsafeStore + strRValue.m_swString.m_aChars.Length)),
                                                                                                m_iUnsafeStoreLength - strRValue.m_swString.m_aChars.Length);
                                            return;
                                        }
                                        else
                                        {
                                            System.Runtime.InteropServices.Marshal.Copy(GetEncoding().GetBytes(strRValue.m_swString.m_aChars, 0, m_iUnsafeStoreLength),
                                                                                                0, new IntPtr((void*)m_pUnsafeStore), m_iUnsafeStoreLength);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        if (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin < m_iUnsafeStoreLength)
                                        {
                                            Marshal.Copy(encoding.GetBytes(strRValue.m_swString.m_aChars, strRValue.m_iIndexBegin, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin),
                                                            0, new IntPtr((void*)m_pUnsafeStore), strRValue.m_iIndexEnd - strRValue.m_iIndexBegin);
                                            Marshal.Copy(GetEncoding().GetBytes(new String(' ', m_iUnsafeStoreLength - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin))), 0,
                                                                                                new IntPtr((void*)(m_pUnsafeStore + (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin))),
                                                                                                m_iUnsafeStoreLength - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin));
                                            return;
                                        }
                                        else
                                        {
                                            Marshal.Copy(encoding.GetBytes(strRValue.m_swString.m_aChars, strRValue.m_iIndexBegin, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin),
                                                                                                0, new IntPtr((void*)m_pUnsafeStore), m_iUnsafeStoreLength);
                                            return;
                                        }
                                    }
                                case EStringDepository.BYTES:
                                    if (strRValue.m_eMode == EStringMode.STRING)
                                    {
                                        if (strRValue.m_swString.m_aBytes.Length < m_iUnsafeStoreLength)
                                        {
                                            Marshal.Copy(strRValue.m_swString.m_aBytes, 0, new IntPtr((void*)m_pUnsafeStore), strRValue.m_swString.m_aBytes.Length);
                                            Marshal.Copy(GetEncoding().GetBytes(new String(' ', m_iUnsafeStoreLength - strRValue.m_swString.m_aBytes.Length)), 0,
                                                                                                new IntPtr((void*)(m_pUnsafeStore + strRValue.m_swString.m_aBytes.Length)),
                                                                                                m_iUnsafeStoreLength - strRValue.m_swString.m_aBytes.Length);
                                            return;
                                        }
                                        else
                                        {
                                            Marshal.Copy(strRValue.m_swString.m_aBytes, 0, new IntPtr((void*)m_pUnsafeStore), m_iUnsafeStoreLength);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        if (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin < m_iUnsafeStoreLength)
                                        {
                                            Marshal.Copy(strRValue.m_swString.m_aBytes, strRValue.m_iIndexBegin, new IntPtr((void*)m_pUnsafeStore), strRValue.m_iIndexEnd - strRValue.m_iIndexBegin);
                                            Marshal.Copy(GetEncoding().GetBytes(new String(' ', m_iUnsafeStoreLength - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin))), 0,
                                                                                                new IntPtr((void*)(m_pUnsafeStore + (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin))),
                                                                                                m_iUnsafeStoreLength - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin));
                                            return;
                                        }
                                        else
                                        {
                                            Marshal.Copy(strRValue.m_swString.m_aBytes, strRValue.m_iIndexBegin, new IntPtr((void*)m_pUnsafeStore), m_iUnsafeStoreLength);
                                            return;
                                        }
                                    }
                                case EStringDepository.UNSAFESTORE:
                                    if (strRValue.m_iUnsafeStoreLength < m_iUnsafeStoreLength)
                                    {
                                        for (int j = 0; j < strRValue.m_iUnsafeStoreLength; ++j)
                                        {
                                            m_pUnsafeStore[j] = strRValue.m_pUnsafeStore[j];
                                        }

                                        byte bOfSpace = GetEncoding().GetBytes(" ")[0];

                                        for (int j = strRValue.m_iUnsafeStoreLength; j < m_iUnsafeStoreLength; ++j)
                                        {
                                            m_pUnsafeStore[j] = bOfSpace;
                                        }
                                        return;
                                    }
                                    else
                                    {
                                        for (int j = 0; j < m_iUnsafeStoreLength; ++j)
                                        {
                                            m_pUnsafeStore[j] = strRValue.m_pUnsafeStore[j];
                                        }

                                        return;
                                    }
                            }
                            break;
                    }
                }
                else
                {
                    switch (m_eDeposit)
                    {
                        case EStringDepository.CHARS:
                            switch (strRValue.m_eDeposit)
                            {
                                case EStringDepository.CHARS:
                                    if (strRValue.m_eMode == EStringMode.STRING)
                                    {
                                        m_swString.m_aChars = new char[strRValue.m_swString.m_aChars.Length];
                                        strRValue.m_swString.m_aChars.CopyTo(m_swString.m_aChars, 0);
                                        return;
                                    }
                                    else
                                    {
                                        m_swString.m_aChars = new char[strRValue.m_iIndexEnd - strRValue.m_iIndexBegin];
                                        Array.Copy(strRValue.m_swString.m_aChars, strRValue.m_iIndexBegin, m_swString.m_aChars,
                                            0, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin);
                                        return;
                                    }
                                case EStringDepository.BYTES:
                                    //char[] encoding
                                    if (strRValue.m_eMode == EStringMode.STRING)
                                    {
                                        m_swString.m_aChars = new char[strRValue.m_swString.m_aBytes.Length];
                                        Array.Copy(GetEncoding().GetChars(strRValue.m_swString.m_aBytes), m_swString.m_aChars, strRValue.m_swString.m_aBytes.Length);
                                        return;
                                    }
                                    else
                                    {
                                        m_swString.m_aChars = new char[strRValue.m_iIndexEnd - strRValue.m_iIndexBegin];
                                        Array.Copy(GetEncoding().GetChars(strRValue.m_swString.m_aBytes, strRValue.m_iIndexBegin,
                                            strRValue.m_iIndexEnd - strRValue.m_iIndexBegin), m_swString.m_aChars, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin);
                                        return;
                                    }
                            }
                            break;
                        case EStringDepository.BYTES:
                            switch (strRValue.m_eDeposit)
                            {
                                case EStringDepository.CHARS:
                                    //byte[] encoding
                                    if (strRValue.m_eMode == EStringMode.STRING)
                                    {
                                        Encoding encoding = GetEncoding();
                                        m_swString.m_aBytes = new byte[strRValue.m_swString.m_aChars.Length];

                                        Array.Copy(encoding.GetBytes(strRValue.m_swString.m_aChars), m_swString.m_aBytes, strRValue.m_swString.m_aChars.Length);

                                        return;
                                    }
                                    else
                                    {
                                        Encoding viEncoding = GetEncoding();
                                        m_swString.m_aBytes = new byte[strRValue.m_iIndexEnd - strRValue.m_iIndexBegin];

                                        Array.Copy(viEncoding.GetBytes(strRValue.m_swString.m_aChars, strRValue.m_iIndexBegin, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin), m_swString.m_aBytes,
                                                    strRValue.m_iIndexEnd - strRValue.m_iIndexBegin);

                                        return;
                                    }
                                case EStringDepository.BYTES:
                                    if (strRValue.m_eMode == EStringMode.STRING)
                                    {
                                        m_swString.m_aBytes = new byte[strRValue.m_swString.m_aBytes.Length];
                                        strRValue.m_swString.m_aBytes.CopyTo(m_swString.m_aBytes, 0);
                                        return;
                                    }
                                    else
                                    {
                                        m_swString.m_aBytes = new byte[strRValue.m_iIndexEnd - strRValue.m_iIndexBegin];
                                        Array.Copy(strRValue.m_swString.m_aBytes, strRValue.m_iIndexBegin, m_swString.m_aBytes, 0, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin);
                                        return;
                                    }
                            }
                            break;
                    }
                }
            }
            if (m_eMode == EStringMode.SLICE)
            {
                if (strRValue == null || strRValue.m_eMode == EStringMode.NULL)
                {
                    throw new InvalidCastException("Cannot assign null to 'Clarion.ClaString' because it is a slice of Clarion's string");
                }

                switch (m_eDeposit)
                {
                    case EStringDepository.CHARS:
                        switch (strRValue.m_eDeposit)
                        {
                            case EStringDepository.CHARS:
                                if (strRValue.m_eMode == EStringMode.STRING)
                                {
                                    int iLength = strRValue.m_swString.m_aChars.Length < m_iIndexEnd - m_iIndexBegin ?
                                                        strRValue.m_swString.m_aChars.Length : m_iIndexEnd - m_iIndexBegin;

                                    Array.Copy(strRValue.m_swString.m_aChars, 0, m_swString.m_aChars, m_iIndexBegin, iLength);
                                    Array.Copy(new String(' ', m_iIndexEnd - m_iIndexBegin - iLength).ToCharArray(), 0, m_swString.m_aChars, (m_iIndexBegin + iLength),
                                                    (m_iIndexEnd - m_iIndexBegin - iLength));

                                    return;
                                }
                                else
                                {
                                    int iLength = strRValue.m_iIndexEnd - strRValue.m_iIndexBegin < m_iIndexEnd - m_iIndexBegin ?
                                                        strRValue.m_iIndexEnd - strRValue.m_iIndexBegin : m_iIndexEnd - m_iIndexBegin;

                                    Array.Copy(strRValue.m_swString.m_aChars, strRValue.m_iIndexBegin, m_swString.m_aChars, m_iIndexBegin, iLength);
                                    Array.Copy(new String(' ', m_iIndexEnd - m_iIndexBegin - iLength).ToCharArray(), 0, m_swString.m_aChars, (m_iIndexBegin + iLength),
                                                    (m_iIndexEnd - m_iIndexBegin - iLength));

                                    return;
                                }
                            case EStringDepository.BYTES:
                                if (strRValue.m_eMode == EStringMode.STRING)
                                {
                                    Encoding encoding = GetEncoding();
                                    if (strRValue.m_swString.m_aBytes.Length < m_iIndexEnd - m_iIndexBegin)
                                    {
                                        Array.Copy(encoding.GetChars(strRValue.m_swString.m_aBytes, 0, strRValue.m_swString.m_aBytes.Length),
                                                0, m_swString.m_aChars, m_iIndexBegin, strRValue.m_swString.m_aBytes.Length);
                                        Array.Copy(new String(' ', m_iIndexEnd - m_iIndexBegin - strRValue.m_swString.m_aBytes.Length).ToCharArray(), 0,
                                                m_swString.m_aChars, m_iIndexBegin + strRValue.m_swString.m_aBytes.Length,
                                                m_iIndexEnd - m_iIndexBegin - strRValue.m_swString.m_aBytes.Length);
                                        return;
                                    }
                                    else
                                    {
                                        Array.Copy(encoding.GetChars(strRValue.m_swString.m_aBytes, 0, m_iIndexEnd - m_iIndexBegin), 0, m_swString.m_aChars, m_iIndexBegin, m_iIndexEnd - m_iIndexBegin);
                                        return;
                                    }
                                }
                                else
                                {
                                    Encoding encoding = GetEncoding();

                                    if (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin < m_iIndexEnd - m_iIndexBegin)
                                    {
                                        Array.Copy(encoding.GetChars(strRValue.m_swString.m_aBytes, strRValue.m_iIndexBegin, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin), 0,
                                                        m_swString.m_aChars, m_iIndexBegin, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin);
                                        Array.Copy(new String(' ', m_iIndexEnd - m_iIndexBegin - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin)).ToCharArray(), 0,
                                                        m_swString.m_aChars, m_iIndexBegin + (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin),
                                                        m_iIndexEnd - m_iIndexBegin - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin));
                                        return;
                                    }
                                    else
                                    {
                                        Array.Copy(encoding.GetChars(strRValue.m_swString.m_aBytes, strRValue.m_iIndexBegin, m_iIndexEnd - m_iIndexBegin), 0,
                                                    m_swString.m_aChars, m_iIndexBegin, m_iIndexEnd - m_iIndexBegin);
                                        return;
                                    }
                                }
                        }
                        break;
                    case EStringDepository.BYTES:
                        switch (strRValue.m_eDeposit)
                        {
                            case EStringDepository.CHARS:
                                if (strRValue.m_eMode == EStringMode.STRING)
                                {
                                    Encoding encoding = GetEncoding();
                                    if (strRValue.m_swString.m_aChars.Length < m_iIndexEnd - m_iIndexBegin)
                                    {
                                        Array.Copy(encoding.GetBytes(strRValue.m_swString.m_aChars, 0, strRValue.m_swString.m_aChars.Length),
                                                0, m_swString.m_aBytes, m_iIndexBegin, strRValue.m_swString.m_aChars.Length);
                                        Array.Copy(encoding.GetBytes(new String(' ', m_iIndexEnd - m_iIndexBegin - strRValue.m_swString.m_aChars.Length)), 0, m_swString.m_aBytes,
                                                (m_iIndexBegin + strRValue.m_swString.m_aChars.Length), (m_iIndexEnd - m_iIndexBegin - strRValue.m_swString.m_aChars.Length));
                                        return;
                                    }
                                    else
                                    {
                                        Array.Copy(encoding.GetBytes(strRValue.m_swString.m_aChars, 0, m_iIndexEnd - m_iIndexBegin), 0, m_swString.m_aBytes, m_iIndexBegin,
                                                        m_iIndexEnd - m_iIndexBegin);
                                        return;
                                    }
                                }
                                else
                                {
                                    Encoding encoding = GetEncoding();

                                    if (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin < m_iIndexEnd - m_iIndexBegin)
                                    {
                                        Array.Copy(encoding.GetBytes(strRValue.m_swString.m_aChars, strRValue.m_iIndexBegin,
                                            strRValue.m_iIndexEnd - strRValue.m_iIndexBegin), 0, m_swString.m_aBytes, m_iIndexBegin, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin);
                                        Array.Copy(encoding.GetBytes(new String(' ', m_iIndexEnd - m_iIndexBegin - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin))), 0,
                                            m_swString.m_aBytes, m_iIndexBegin + (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin),
                                            m_iIndexEnd - m_iIndexBegin - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin));
                                        return;
                                    }
                                    else
                                    {
                                        Array.Copy(encoding.GetBytes(strRValue.m_swString.m_aChars, strRValue.m_iIndexBegin, m_iIndexEnd - m_iIndexBegin),
                                                0, m_swString.m_aBytes, m_iIndexBegin, m_iIndexEnd - m_iIndexBegin);
                                        return;
                                    }
                                }
                            case EStringDepository.BYTES:
                                if (strRValue.m_eMode == EStringMode.STRING)
                                {
                                    if (strRValue.m_swString.m_aBytes.Length < m_iIndexEnd - m_iIndexBegin)
                                    {
                                        Encoding encoding = GetEncoding();
                                        Array.Copy(strRValue.m_swString.m_aBytes, 0, m_swString.m_aBytes, m_iIndexBegin, strRValue.m_swString.m_aBytes.Length);

                                        Array.Copy(encoding.GetBytes(new String(' ', m_iIndexEnd - m_iIndexBegin - strRValue.m_swString.m_aBytes.Length)), 0, m_swString.m_aBytes,
                                        m_iIndexBegin + strRValue.m_swString.m_aBytes.Length, m_iIndexEnd - m_iIndexBegin - strRValue.m_swString.m_aBytes.Length);
                                        return;
                                    }
                                    else
                                    {
                                        Array.Copy(strRValue.m_swString.m_aBytes, 0, m_swString.m_aBytes, m_iIndexBegin, m_iIndexEnd - m_iIndexBegin);
                                        return;
                                    }
                                }
                                else
                                {
                                    if (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin < m_iIndexEnd - m_iIndexBegin)
                                    {
                                        Encoding encoding = GetEncoding();
                                        Array.Copy(strRValue.m_swString.m_aBytes, strRValue.m_iIndexBegin, m_swString.m_aBytes, m_iIndexBegin, strRValue.m_iIndexEnd - strRValue.m_iIndexBegin);
                                        Array.Copy(encoding.GetBytes(new String(' ', m_iIndexEnd - m_iIndexBegin - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin))), 0, m_swString.m_aBytes,
                                                m_iIndexBegin + (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin), m_iIndexEnd - m_iIndexBegin - (strRValue.m_iIndexEnd - strRValue.m_iIndexBegin));

                                        return;
                                    }
                                    else
                                    {
                                        Array.Copy(strRValue.m_swString.m_aBytes, strRValue.m_iIndexBegin, m_swString.m_aBytes, m_iIndexBegin, m_iIndexEnd - m_iIndexBegin);
                                        return;
                                    }
                                }
                        }
                        break;
                }
            }
        }

        public unsafe ClaString GetReferenceToSlice(int iIndexBegin, int iIndexEnd)
        {
            if (m_eMode == EStringMode.NULL)
                throw new NullReferenceException();

            ClaString strSlice = null;

            if (iIndexBegin > iIndexEnd)
                throw new Exception("The iIndexEnd should be greater or is equal than iIndexBegin");

            switch (m_eMode)
            {
                case EStringMode.STRING:
                    switch (m_eDeposit)
                    {
                        case EStringDepository.CHARS:
                            if (iIndexBegin < 0 || iIndexBegin >= m_swString.m_aChars.Length || iIndexEnd < 0 || iIndexEnd > m_swString.m_aChars.Length)
                            {
                                throw new IndexOutOfRangeException();
                            }
                            else
                            {
                                strSlice = new ClaString(m_swString, iIndexBegin, iIndexEnd, EStringDepository.CHARS);
                            }
                            break;
                        case EStringDepository.BYTES:
                            if (iIndexBegin < 0 || iIndexBegin >= m_swString.m_aBytes.Length || iIndexEnd < 0 || iIndexEnd > m_swString.m_aBytes.Length)
                            {
                                throw new IndexOutOfRangeException();
                            }
                            else
                            {
                                strSlice = new ClaString(m_swString, iIndexBegin, iIndexEnd, EStringDepository.BYTES);
                            }
                            break;

                        case EStringDepository.UNSAFESTORE:
                            switch (m_eKind)
                            {
                                case EStringKind.CLASTRING:
                                case EStringKind.ASTRING:
                                    if (iIndexBegin < 0 || iIndexBegin >= m_iUnsafeStoreLength ||
                                        iIndexEnd < 0 || iIndexEnd > m_iUnsafeStoreLength)
                                    {
                                        throw new IndexOutOfRangeException();
                                    }
                                    else
                                    {
                                        strSlice = new ClaString(EStringKind.CLASTRING) { m_eDeposit = EStringDepository.UNSAFESTORE, m_pUnsafeStore = m_pUnsafeStore + iIndexBegin,
                                                                                         m_iUnsafeStoreLength = iIndexEnd - iIndexBegin, m_bFixedLength = true };
                                    }
                                    break;
                                case EStringKind.CSTRING:
                                    if (iIndexBegin < 0 || iIndexBegin >= m_iUnsafeStoreLength + 1 ||
                                        iIndexEnd < 0 || iIndexEnd > m_iUnsafeStoreLength + 1)
                                    {
                                        throw new IndexOutOfRangeException();
                                    }
                                    else
                                    {
                                        strSlice = new ClaString(EStringKind.CLASTRING) { m_eDeposit = EStringDepository.UNSAFESTORE, m_pUnsafeStore = m_pUnsafeStore + iIndexBegin,
                                                                                         m_iUnsafeStoreLength = iIndexEnd - iIndexBegin, m_bFixedLength = true };
                                    }
                                    break;
                                case EStringKind.PSTRING:
                                    if (iIndexBegin < 0 || iIndexBegin >= m_iUnsafeStoreLength + 1 ||
                                        iIndexEnd < 0 || iIndexEnd > m_iUnsafeStoreLength + 1)
                                    {
                                        throw new IndexOutOfRangeException();
                                    }
                                    else
                                    {
                                        strSlice = new ClaString(EStringKind.CLASTRING) { m_eDeposit = EStringDepository.UNSAFESTORE, m_pUnsafeStore = m_pUnsafeStore + iIndexBegin,
                                                                                         m_iUnsafeStoreLength = iIndexEnd - iIndexBegin, m_bFixedLength = true };
                                    }
                                    break;
                                default:
                                    throw new IndexOutOfRangeException();
                            }
                            break;
                    }
                    break;
                case EStringMode.SLICE:
                    if (iIndexBegin < 0 || iIndexBegin + m_iIndexBegin >= m_iIndexEnd || iIndexEnd < 0 || iIndexEnd + m_iIndexBegin > m_iIndexEnd)
                    {
                        throw new IndexOutOfRangeException();
                    }
                    else
                    {
                        switch (m_eDeposit)
                        {
                            case EStringDepository.CHARS:
                                strSlice = new ClaString(m_swString, iIndexBegin + m_iIndexBegin, iIndexEnd + m_iIndexBegin, EStringDepository.CHARS);
                                break;
                            case EStringDepository.BYTES:
                                strSlice = new ClaString(m_swString, iIndexBegin + m_iIndexBegin, iIndexEnd + m_iIndexBegin, EStringDepository.BYTES);
                                break;
                        }
                    }
                    break;
            }

            return strSlice;
        }
    }
}
