/*
 * Fixes 8 bytes: nLen at 0 and one sbyte Buffer at 4, followed by three further bytes.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 8)]
    public unsafe partial struct _STR
    {
        [FieldOffset(0)]
        public int nLen;
        [FieldOffset(4)]
        public sbyte Buffer;

    }
}
