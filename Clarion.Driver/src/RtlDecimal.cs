/*
 * Extends the 28-byte RtlField header with length and precision at offsets 28 and 32, making 36
 * bytes.
 */
using System.Runtime.InteropServices;

namespace Clarion
{
    [StructLayout(LayoutKind.Explicit, Pack = 0, CharSet = CharSet.Ansi, Size = 36)]
    public struct RtlDecimal
    {
        [FieldOffset(0)]
        public RtlField  Field;
        [FieldOffset(28)]
        public int nLength;
        [FieldOffset(32)]
        public int nPrecision;
    }

}
