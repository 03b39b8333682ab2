/*
 * 24-byte view descriptor made of six four-byte aligned slots. They hold filter and order values,
 * the type descriptor, the size, the component count and the components.
 */
using System.Runtime.InteropServices;

namespace Clarion
{
    [StructLayout(LayoutKind.Explicit, Pack = 0, CharSet = CharSet.Ansi, Size = 24)]
    public struct RtlView
    {
        [FieldOffset( 0)]
        public uint sFilter;
        [FieldOffset(4)]
        public uint sOrder;
        [FieldOffset(8)]
        public uint TypeDesc;
        [FieldOffset(12)]
        public int nSize;
        [FieldOffset(16)]
        public int nCompNum;
        [FieldOffset(20)]
        public uint Comps;
    }
}
