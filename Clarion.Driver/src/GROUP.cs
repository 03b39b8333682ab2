/*
 * Defines fixed-layout descriptors: a 12-byte block of three 32-bit integers, and a 14-byte
 * descriptor that places it at offset 2, after a header.
 */
using System;
using System.Runtime.InteropServices;

namespace Clarion
{
    [StructLayout(LayoutKind.Explicit, Size=12)]
    public struct GroupData {
        [FieldOffset(0)]public Int32 m_nRecLen;
        [FieldOffset(4)]public Int32 m_nFieldNum;
        [FieldOffset(8)]public Int32 m_nSize;
    }

    [StructLayout(LayoutKind.Explicit, Size=14)]
    public struct GroupDesc
    {
        [FieldOffset(0)]public TypeFlags m_Hdr;
        [FieldOffset(2)]public GroupData m_Data;
    };
}
