/*
 * Fixed 28-byte layout used as the header of RtlDecimal, RtlGroup and RtlString. It holds seven
 * four-byte slots: size, type, label and name values, dimension data and offset. Type fits four
 * bytes because eClaType is int-based.
 */
using System;
using System.Runtime.InteropServices;
using Clarion;

namespace Clarion
{
    [StructLayout(LayoutKind.Explicit, Pack = 0, CharSet = CharSet.Ansi, Size = 28)]
    public struct RtlField
    {
        [FieldOffset(0)]
        public int nStructSize;
        [FieldOffset(4)]
        public eClaType Type;
        [FieldOffset(8)]
        public uint sLabel;
        [FieldOffset(12)]
        public uint sName;
        [FieldOffset(16)]
        public int DimSize;
        [FieldOffset(20)]
        public uint Dim;
        [FieldOffset(24)]
        public int Offset;
    };
}
