/*
 * Wraps one pointer-sized slot that holds a pointer to a runtime string, so the slot can be used
 * through the same value interface as fixed strings. The AStringUfo struct is the native block
 * returned by @new, and most of its members look up the managed AStringUfo_ registered for the
 * block and forward to it. AStringUfo_ reads the current string through ASTR and moves values
 * through the Cla string stack with Push and Pop. It writes to a vmem stream as type, full length,
 * trimmed length and characters, and FromMem reads that layout back.
 */
using System;
using System.Linq;
using Clarion.RefWraps;
using System.Runtime.InteropServices;

namespace Clarion.Driver {
public partial struct AStringUfo : IAStringUfo {
    /// <summary>
    /// Embedded base block; flags, address and size read and write its fields, and _ reuses its
    /// self pointer as this struct's pointer.
    /// </summary>
    private StringUfo StringUfo;
    public sbyte flags { get { return StringUfo.flags; } set { StringUfo.flags = value; } }
    public unsafe sbyte* address { get { return StringUfo.address; } set { StringUfo.address = value; } }
    public uint size { get { return StringUfo.size; } set { StringUfo.size = value; } }
#region Functions
    /// <summary>
    /// Builds the managed object over the caller's pointer slot and returns its native block; the
    /// overload with o also records an owner reference, which AClone passes on.
    /// </summary>
    public static unsafe AStringUfo* @new(sbyte **@as, sbyte copy) {
        return new AStringUfo_(@as, copy)._;
    }
    public static unsafe AStringUfo* @new(sbyte **@as, sbyte copy, IClaReference o) {
        return new AStringUfo_(@as, copy, o)._;
    }
    public void delete() {That.delete();}
#endregion
#region Interface
    public unsafe AStringUfo* _ {get {return (AStringUfo*) StringUfo._;}}
    /// <summary>
    /// Finds the managed AStringUfo_ registered for this block's address; the forwarding members
    /// below all go through it.
    /// </summary>
    private unsafe AStringUfo_ That {get {return (AStringUfo_) __Cla_Class.This((ulong)_);}}
    public override bool Equals(object o) {return Cla.Same(this, (AStringUfo)o);}
    public override int GetHashCode() {return That.Hash();}
    public void error(int i) {That.error(i);}
    public unsafe void Assign(sbyte *s) {That.Assign(s);}
    public unsafe void String(sbyte *s,uint max) {That.String(s,max);}
    public int Distinct(double s) {return That.Distinct(s);}
    public int Distinct(int l) {return That.Distinct(l);}
    public int Distinct(ref Ufo u) {return That.Distinct(ref u);}
    public unsafe Ufo* Clone(sbyte value) {return That.Clone(value);}
    public int Distincts(double s) {return That.Distincts(s);}
    public unsafe void Init(sbyte *m, uint size, sbyte copy) {That.Init(m, size, copy);}
    public uint Type() {return That.Type();}
    public void ToMem(ref vmem v) {That.ToMem(ref v);}
    public void FromMem(ref vmem v) {That.FromMem(ref v);}
    public void OldFromMem(ref vmem v) {That.OldFromMem(ref v);}
    public void Pop() {That.Pop();}
    public void Push() {That.Push();}
    public void DPop() {That.DPop();}
    public void DPush() {That.DPush();}
    public double Real() {return That.Real();}
    public int Long() {return That.Long();}
    public void Free() {That.Free();}
    public void Clear(sbyte c) {That.Clear(c);}
    public unsafe sbyte *Address() {return That.Address();}
    public void Assign(int n) {That.Assign(n);}
    public void Assign(double n) {That.Assign(n);}
    public void Assign(ref Ufo u) {That.Assign(ref u);}
    public unsafe VarUfo *AClone(sbyte copy) {return That.AClone(copy);}
    public unsafe Ufo *Select(uint t) {return That.Select(t);}
    public unsafe Ufo *Select(uint t, uint u) {return That.Select(t, u);}
    public unsafe Ufo *Designate(uint t) {return That.Designate(t);}
    public uint Max() {return That.Max();}
    public uint Size() {return That.Size();}
    public uint BaseType() {return That.BaseType();}
    public int DistinctU(ref Ufo u) {return That.DistinctU(ref u);}
    public int Distincts(ref Ufo u) {return That.Distincts(ref u);}
    public int Distincts(int l) {return That.Distincts(l);}
    public int Cleared() {return That.Cleared();}
    public int Null() {return That.Null();}
    public void OEMANSITRANS() {That.OEMANSITRANS();}
    public void ANSIOEMTRANS() {That.ANSIOEMTRANS();}
    public void Bind() {That.Bind();}
    public void Add(ref Ufo u) {That.Add(ref u);}
    public void Divide(ref Ufo u) {That.Divide(ref u);}
    public int Hash() {return That.Hash();}
    public unsafe void SetAddress(sbyte *m) {That.SetAddress(m);}
    public unsafe int Match(ClassDesc *cd, int n) {return That.Match(cd, n);}
    public int Identical(ref VarUfo v) {return That.Identical(ref v);}
    public unsafe uint Store(void *p) {return That.Store(p);}
    unsafe Ufo *IStringNess.Select(ref VarUfo u, uint low, uint high) {return That.Select(ref u, low, high);}
    void IStringNess.ToMem(ref VarUfo u, ref vmem v) {That.ToMem(ref u, ref v);}
    void IStringNess.FromMem(ref VarUfo u, ref vmem v) {That.FromMem(ref u, ref v);}
#endregion
}

public class AStringUfo_ : StringUfo_ {
    public unsafe AStringUfo* _ {get {return (AStringUfo*) an;}}
    /// <summary>
    /// Passes the native struct size and the owner reference to the base; both public constructors
    /// chain here, one with a null owner.
    /// </summary>
    protected unsafe AStringUfo_(IClaReference o) : base(sizeof(Clarion.Driver.AStringUfo),o) {
    }
    public unsafe AStringUfo_(sbyte **@as,sbyte copy) : this(null) {
        // Init receives the address of the pointer slot, not of the string, with a pointer-sized
        // length, so ASTR has to dereference address once to reach the characters.
        Init((sbyte*)@as, (uint)sizeof(void*), copy);
        _->size=(uint)sizeof(void*);
    }
    public unsafe AStringUfo_(sbyte **@as, sbyte copy, IClaReference o) : this(o) {
        Init((sbyte*)@as, (uint)sizeof(sbyte*), copy);
        _->size=(uint)sizeof(sbyte*);
    }
    public unsafe sbyte *ASTR() {
        // Reads the string pointer out of the slot; null means no string is held, which Null
        // reports as 1.
        return (sbyte*)(*(void**)(_->address));
    }
    public override unsafe VarUfo *AClone(sbyte copy) {
        // The clone is built over this wrapper's current address and keeps the same owner; copy
        // selects the Init mode.
        return (VarUfo*) AStringUfo.@new((sbyte**)_->address, copy,@object);
    }            
    public override void ANSIOEMTRANS() {
        // do nothing
    }
    /// <summary>
    /// Ignores way and simply nulls the slot.
    /// </summary>
    public override unsafe void Clear(sbyte way) {
        *(void **)(_->address)=(void*)null;
    }
    /// <summary>
    /// Reads the layout ToMem writes: type byte, full length mlen, stored length len, then len
    /// characters.
    /// </summary>
    public override unsafe void FromMem(ref vmem v) {
        if (v.get_char() != Type())
            error(11);
        uint mlen = v.get_unsigned();
        // Drops the current state and re-initialises with a pointer-sized slot and copy flag 1,
        // then nulls the slot so a rejected stream leaves no string behind.
        Free();
        Init(null,(uint)sizeof(void*),1);
        *(void **)(_->address)=null;
        uint len = v.get_unsigned();
        if (len > mlen) {
            error(11);
            return;
        }
        // Example: mlen 4, len 2, chars AB: a 4-byte buffer receives AB, those two characters are
        // pushed, the last two bytes are set to spaces, and Pop stores the result in the slot
        // before the buffer is freed.
        sbyte *m = (sbyte*)mem.alloc(mlen);
        v.get_chars(m, len);
        Cla.PushString(m, len);
        mem.set(m + len, (byte) ' ', mlen - len);
        Pop();
        mem.free(m);
    }
    /// <summary>
    /// The value comes from the string's address, not its characters, so equal text in two
    /// different allocations hashes differently.
    /// </summary>
    public override unsafe int Hash() {return (int) (ASTR());}
    public override unsafe int Null() {return ASTR() != null ? 0 : 1;}
    public override void OEMANSITRANS() {
        // do nothing
    }
    /// <summary>
    /// Takes the string from the top of the Cla stack and stores its pointer in the slot; Push does
    /// the reverse with the current pointer.
    /// </summary>
    public override unsafe void Pop() {
        *(void **)(_->address)= Cla.PopAString();
    }
    public override unsafe void Push() {
        Cla.PushAString(ASTR());
    }
    public override unsafe Ufo* Select(uint low, uint high) {
        StrDesc s = new StrDesc();
        Cla.AString2String(ref s, ASTR());
        // low and high are 1-based and inclusive; low 0, low above high, or high past the length
        // fails with error 8 and returns null.
        if(low==0 || low>high || high>s.len){
            error(8);
            return null;
        }
        // Example: for HELLO, Select(2,4) passes a pointer at offset 1 with length 3, covering
        // ELL, with copy 0.
        return (Ufo*)StringUfo.@new(s.str + low - 1, high - low + 1, 0);
    }
    public override unsafe void ToMem(ref vmem v) {
        v.put_char((byte)Type());
        StrDesc s = new StrDesc();
        Cla.AString2String(ref s, ASTR());
        // The full length is written before trimming so FromMem can restore the trailing spaces;
        // 'AB  ' writes 4, then 2, then AB.
        v.put_unsigned(s.len);
        while (s.len!=0 && s.str[s.len-1]==' ') s.len--;
        v.put_unsigned(s.len);
        v.put_chars(s.str, s.len);
    }
    public override uint Type() {return (uint)TypeKind.TYP_ASTRING;}
    public override unsafe uint Store(void *StoreTo) {
        StrDesc s = new StrDesc();
        Cla.AString2String(ref s, ASTR());
        // Copies exactly len bytes with no terminator and returns len, so StoreTo must have room
        // for the whole string.
        mem.cpy(StoreTo, s.str, s.len);
        return s.len;
    }
}
}
