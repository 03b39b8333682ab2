/*
 * Overlays five layouts at offset 0 within 12 bytes, so writing one changes what the others read.
 * _dec and _idec cover only the first two bytes, while the three string forms reach all 12.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 12)]
    public unsafe partial struct _t
    {
        [FieldOffset(0)]
        public _dec dec;
        [FieldOffset(0)]
        public _idec idec;
        [FieldOffset(0)]
        public _str str;
        [FieldOffset(0)]
        public _cstr cstr;
        [FieldOffset(0)]
        public _pstr pstr;
    }
}
