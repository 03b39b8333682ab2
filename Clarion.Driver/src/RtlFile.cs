/*
 * Packed 35-byte file descriptor whose explicit offsets leave no padding. Each one-byte key and
 * memo count sits directly before its four-byte value, so Keys starts unaligned at 25 and Memos at
 * 30. For example, nRecLen ends at 23, nKeyNum is byte 24, Keys covers 25 to 28, and nMemoNum is
 * byte 29.
 */
using System.Runtime.InteropServices;

namespace Clarion
{
    [StructLayout(LayoutKind.Explicit, Pack = 0, CharSet = CharSet.Ansi, Size = 35)]
    public struct RtlFile
    {
        [FieldOffset(0)]
        public uint sDriverName;
        [FieldOffset(4)]
        public uint sPhysFileName;
        [FieldOffset(8)]
        public uint sDriverString;
        [FieldOffset(12)]
        public uint sOwner;
        [FieldOffset(16)]
        public uint TypeDesc;
        [FieldOffset(20)]
        public int nRecLen;
        [FieldOffset(24)]
        public byte nKeyNum;
        [FieldOffset(25)]
        public uint Keys;
        [FieldOffset(29)]
        public byte nMemoNum;
        [FieldOffset(30)]
        public uint Memos;
        [FieldOffset(34)]
        public byte nAttributes;
    }
}
