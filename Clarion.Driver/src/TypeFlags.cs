/*
 * Two-byte pair with a type code at offset zero and a flag byte at offset one.
 */
using System.Runtime.InteropServices;
using Clarion;


namespace Clarion
{
    [StructLayout(LayoutKind.Explicit, Pack = 0, CharSet = CharSet.Ansi, Size = 2)]
    public struct TypeFlags {
	    [FieldOffset(0)]
	    public byte	m_Type;
        [FieldOffset(1)]
        public byte	m_Flags;
    }


}
