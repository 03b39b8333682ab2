/*
 * Places len at offset 0 and the pic pointer at 4. In a 64-bit process the pointer fills bytes 4
 * to 11, matching Size 12.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 12)]
    public unsafe partial struct _pstr
    {
        [FieldOffset(0)]
        public uint len;
        [FieldOffset(4)]
        public sbyte* pic;
    }
}
