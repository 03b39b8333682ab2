/*
 * Packed 14-byte memo descriptor holding two uint name values and a one-byte number and attributes
 * at 8 and 9. An unaligned int size follows at offset 10.
 */
using System.Runtime.InteropServices;

namespace Clarion
{
    [StructLayout(LayoutKind.Explicit, Pack = 0, CharSet = CharSet.Ansi, Size = 14)]
    public struct RtlMemo
    {
        [FieldOffset(0)]
        public uint sFieldName;
        [FieldOffset(4)]
        public uint sLabelName;
        [FieldOffset(8)]
        public byte nMemoNum;
        [FieldOffset(9)]
        public byte nAttrs;
        [FieldOffset(10)]
        public int nSize;
    }
}
