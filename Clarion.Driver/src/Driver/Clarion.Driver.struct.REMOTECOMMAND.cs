/*
 * Fixes a 24-byte command header with Pack 1. Six 4-byte fields sit at offsets 0 to 20, ending
 * with the remote file and view numbers.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 24)]
    public unsafe partial struct REMOTECOMMAND
    {
        [FieldOffset(0)]
        public int nSize;
        [FieldOffset(4)]
        public uint nReqCount;
        [FieldOffset(8)]
        public int nCommand;
        [FieldOffset(12)]
        public int nParamCnt;
        [FieldOffset(16)]
        public uint nRemoteFile;
        [FieldOffset(20)]
        public uint nRemoteView;
    }
}
