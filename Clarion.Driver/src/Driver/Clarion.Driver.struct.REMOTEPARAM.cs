/*
 * Fixes a 24-byte parameter: nSize and nParamType, then one payload slot at offset 8, read as a
 * number or as one of six structs.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Pack = 1, Size = 24)]
    public unsafe partial struct REMOTEPARAM
    {
        [FieldOffset(0)]
        public int nSize;
        [FieldOffset(4)]
        public int nParamType;
        /// <summary>
        /// All payload members overlap here, so writing one overwrites the others. _FIELD and _MEMO
        /// are 16 bytes each and reach byte 23.
        /// </summary>
        [FieldOffset(8)]
        public uint nNum;
        [FieldOffset(8)]
        public _STR Str;
        [FieldOffset(8)]
        public _ERR Err;
        [FieldOffset(8)]
        public _KEY Key;
        [FieldOffset(8)]
        public _REC Rec;
        [FieldOffset(8)]
        public _MEMO Memo;
        [FieldOffset(8)]
        public _FIELD Fld;
    }
}
