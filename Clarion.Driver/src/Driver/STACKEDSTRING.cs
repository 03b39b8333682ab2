using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    /// <summary>
    /// One entry of the string stack. The kind and allocation sit in heap (kind in the low byte,
    /// allocation in the next); the text is st, or astr/bstr/variant for the other kinds, all at the
    /// same place. space is the entry's own 64-byte buffer. Behaviour is in STACKEDSTRING_.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public unsafe partial struct STACKEDSTRING : ISTACKEDSTRING
    {
        [FieldOffset(0)] private uint _heap;
        [FieldOffset(4)] private uint _size;
        [FieldOffset(8)] public StrDesc st;
        [FieldOffset(8)] private sbyte* _astr;
        [FieldOffset(8)] private ushort* _bstr;
        [FieldOffset(8)] private VARIANT* _variant;
        [FieldOffset(24)] private sbyte* _space;

        public uint heap { get { return _heap; } set { _heap = value; } }
        public uint size { get { return _size; } set { _size = value; } }
        public sbyte* astr { get { return _astr; } set { _astr = value; } }
        public ushort* bstr { get { return _bstr; } set { _bstr = value; } }
        public VARIANT* variant { get { return _variant; } set { _variant = value; } }
        public sbyte* space { get { return _space; } set { _space = value; } }

        // The address of this entry; entries live in the stack's native block.
        public STACKEDSTRING* _ { get { fixed (STACKEDSTRING* p = &this) return p; } }

        private STACKEDSTRING_ That { get { return (STACKEDSTRING_)__Cla_Class.This((ulong)_); } }

        // Registers the behaviour object for this entry and gives it its buffer.
        public void @const() { new STACKEDSTRING_(_); }
        public void delete() { That.delete(); }

        public void kill() { That.kill(); }
        public void clip() { That.clip(); }
        public void reset() { That.reset(); }
        public void clone() { That.clone(); }
        public void clone(int tocopy) { That.clone(tocopy); }
        public void resize(uint len) { That.resize(len); }
        public int changesize(uint len) { return That.changesize(len); }
        public uint length() { return That.length(); }
        public void justify(JustifyKind mode, uint sz) { That.justify(mode, sz); }
        public int compare(ref STACKEDSTRING other) { return That.compare(ref other); }
        public int distinct(ref STACKEDSTRING other) { return That.distinct(ref other); }
        public void @string() { That.@string(); }
        public void bstring() { That.bstring(); }
        public void @decimal() { That.@decimal(); }
        public void format(sbyte* pic) { That.format(pic); }
        public void deformat(sbyte* pic) { That.deformat(pic); }
        public AllocationKind Allocation() { return That.Allocation(); }
        public StringKind Kind() { return That.Kind(); }
        public void __CopyTo(ref StrDesc d) { That.__CopyTo(ref d); }
        public void __Assign(ref STACKEDSTRING s) { That.__Assign(ref s); }
        public void __Add(ref STACKEDSTRING s) { That.__Add(ref s); }
        public bool __NotEqual(ref STACKEDSTRING s) { return That.__NotEqual(ref s); }
    }
}
