/*
 * Fixes a 20-byte answer header with Pack 1: five ints at offsets 0, 4, 8, 12 and 16, so its bytes
 * line up with a raw buffer without padding.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 20)]
    public unsafe partial struct REMOTEANSWER
    {
        [FieldOffset(0)]
        public int nSize;
        [FieldOffset(4)]
        public int nAnsCnt;
        [FieldOffset(8)]
        public int nCommand;
        [FieldOffset(12)]
        public int nParamCnt;
        [FieldOffset(16)]
        public int nRetCode;
    }
}
