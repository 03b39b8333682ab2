/*
 * Packed 17-byte key descriptor with two names and attributes in twelve bytes. A one-byte
 * component count sits at 12 and is directly followed by an unaligned Comps value at 13.
 */
using System.Runtime.InteropServices;

namespace Clarion
{
    [StructLayout(LayoutKind.Explicit, Pack = 0, CharSet = CharSet.Ansi, Size = 17)]
    public struct RtlKey
    {
        [FieldOffset(0)]
        public uint sPhysicalName;
        [FieldOffset(4)]
        public uint sLabelName;
        [FieldOffset(8)]
        public int nAttributes;
        [FieldOffset(12)]
        public byte nCompNum;
        [FieldOffset(13)]
        public uint Comps;
    }
}
