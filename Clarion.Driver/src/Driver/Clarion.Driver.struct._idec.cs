/*
 * Packs two bytes, prec at 0 and len at 1; _dec has the identical layout.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 2)]
    public unsafe partial struct _idec
    {
        [FieldOffset(0)]
        public byte prec;
        [FieldOffset(1)]
        public byte len;
    }
}
