/*
 * Fixes 12 bytes: a uint hKey at 0, nLen at 4 and one sbyte Buffer at 8, with bytes 9 to 11 after
 * it.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 12)]
    public unsafe partial struct _KEY
    {
        [FieldOffset(0)]
        public uint hKey;
        [FieldOffset(4)]
        public int nLen;
        [FieldOffset(8)]
        public sbyte Buffer;

    }
}
