/*
 * Fixes a 20-byte block header with Pack 1. Two ints, two uints and nCRC sit at offsets 0 to 16,
 * so the struct maps directly onto raw bytes.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Pack = 1, Size = 20)]
    public unsafe partial struct REMOTEBLOCK
    {
        [FieldOffset(0)]
        public int nSize;
        [FieldOffset(4)]
        public int nPacketNum;
        [FieldOffset(8)]
        public uint nThreadId;
        [FieldOffset(12)]
        public uint nCmdCount;
        [FieldOffset(16)]
        public int nCRC;
    }
}
