/*
 * Fixes a 4-byte layout holding only the int nCRC at offset 0.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 4)]
    public unsafe partial struct REMOTEPACKET
    {
        [FieldOffset(0)]
        public int nCRC;
    }
}
