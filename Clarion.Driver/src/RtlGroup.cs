/*
 * Adds a field number and a uint group value after the shared 28-byte RtlField header, making 36
 * bytes.
 */
using System.Runtime.InteropServices;

namespace Clarion
{
    [StructLayout(LayoutKind.Explicit, Pack = 0, CharSet = CharSet.Ansi, Size = 36)]
    public struct RtlGroup
    {
        [FieldOffset(0)]
        public RtlField  Field;
        [FieldOffset(28)]
        public int nFieldNum;
        [FieldOffset(32)]
        public uint Group;
    }

}
