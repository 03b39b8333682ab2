/*
 * Adds a length and a uint sStrPic value after the 28-byte RtlField header, making 36 bytes.
 */
using System.Runtime.InteropServices;

namespace Clarion
{
    [StructLayout(LayoutKind.Explicit, Pack = 0, CharSet = CharSet.Ansi, Size = 36)]
    public struct RtlString
    {
        [FieldOffset(0)]
        public RtlField  Field;
        [FieldOffset(28)]
        public int nLength;
        [FieldOffset(32)]
        public uint sStrPic;
    }
}
