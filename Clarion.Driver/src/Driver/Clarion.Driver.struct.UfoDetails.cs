/*
 * Fixes 12 bytes: dims at offset 0, then one pointer slot at 4, read either as a VarUfo** or as a
 * single VarUfo*. In a 64-bit process the pointer fills bytes 4 to 11.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 12)]
    public unsafe partial struct UfoDetails
    {
        [FieldOffset(0)]
        public uint dims;
        [FieldOffset(4)]
        public VarUfo** ufos;
        [FieldOffset(4)]
        public VarUfo* ufo;
    };
}
