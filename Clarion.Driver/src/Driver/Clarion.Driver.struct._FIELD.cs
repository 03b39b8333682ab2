/*
 * Fixes 16 bytes: a uint Fcb at 0, nOff at 4, nLen at 8 and Buffer at 12. Fcb is a uint here, not
 * a pointer, so its width does not depend on the process bitness.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 16)]
    public unsafe partial struct _FIELD
    {
        [FieldOffset(0)]
        public uint Fcb;
        [FieldOffset(4)]
        public int nOff;
        [FieldOffset(8)]
        public int nLen;
        [FieldOffset(12)]
        public sbyte Buffer;
    }
}
