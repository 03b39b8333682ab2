/*
 * Converts a stacked string entry of any kind into a plain byte string held by the entry, so text
 * can be handled in one form. distinct relies on converting both entries this way before it
 * compares them.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    public unsafe partial class STACKEDSTRING_
    {
        /// <summary>
        /// Turns the entry into a plain string (ST_STRING) that it owns, whatever kind it held.
        /// </summary>
        public void @string()
        {
            switch (Kind())
            {
                case StringKind.ST_STRING:
                    return;
                case StringKind.ST_ASTRING:
                    Cla.AString2String(ref _->st, _->astr);
                    _->heap = 0;
                    clone();
                    return;
                case StringKind.ST_BSTRING:
                case StringKind.ST_VARIANT:
                    {
                        ushort* b = _->bstr;
                        // A BSTRING is released afterwards only when the entry's allocation is on
                        // the heap. A VARIANT is first converted to a fresh BSTRING, which is
                        // always released here.
                        bool own = Allocation() == AllocationKind.ST_HEAP;
                        if (Kind() == StringKind.ST_VARIANT)
                        {
                            b = Cla.Variant2BString(_->variant, 1);
                            own = true;
                        }
                        string t = b == null ? "" : Marshal.PtrToStringBSTR((System.IntPtr)b);
                        if (own)
                            Cla.SysFreeString(b);
                        reset();
                        byte[] bytes = System.Text.Encoding.Default.GetBytes(t);
                        fixed (byte* p = bytes)
                        {
                            // st.str points into a pinned managed array that is valid only inside
                            // this fixed block, so clone() is called before the block ends.
                            _->st.str = (sbyte*)p;
                            _->st.len = (uint)bytes.Length;
                            clone();
                        }
                        return;
                    }
            }
        }

        /// <summary>Nonzero when the two entries hold different text.</summary>
        public int distinct(ref STACKEDSTRING other)
        {
            @string();
            other.@string();
            return Cla.comparestr(_->st.str, _->st.len, other.st.str, other.st.len) != 0 ? 1 : 0;
        }
    }
}
