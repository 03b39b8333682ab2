/*
 * Fixes 16 bytes: a uint Fcb at 0, Num at 4, nLen at 8 and Buffer at 12. Unlike the other
 * payloads, nLen here is a uint.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 16)]
    public unsafe partial struct _MEMO
    {
        [FieldOffset(0)]
        public uint Fcb;
        [FieldOffset(4)]
        public int Num;
        [FieldOffset(8)]
        public uint nLen;
        [FieldOffset(12)]
        public sbyte Buffer;

    }
}
