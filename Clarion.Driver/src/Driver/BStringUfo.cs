/*
 * BStringUfo is a value-type handle whose members all forward to a managed BStringUfo_ object,
 * found from the struct's own address. The @new factories build that managed object and hand back
 * its struct pointer, so callers only ever hold pointers. Every later call, including delete, then
 * goes through That, which looks up the registered object by the address given by _. Equals and
 * GetHashCode also forward through Cla.Same and Hash.
 */
using System;
using System.Linq;
using Clarion.RefWraps;
using System.Runtime.InteropServices;

namespace Clarion.Driver {
public partial struct BStringUfo : IBStringUfo {
    /// <summary>
    /// The BStringUfo members are held in this embedded StringUfo, so a BStringUfo has the same
    /// leading layout as StringUfo.
    /// </summary>
    private StringUfo StringUfo;
    /// <summary>
    /// These three accessors read and write straight through to the embedded StringUfo, so a value
    /// set here is the same value seen through a StringUfo view of this struct.
    /// </summary>
    public sbyte flags { get { return StringUfo.flags; } set { StringUfo.flags = value; } }
    public unsafe sbyte* address { get { return StringUfo.address; } set { StringUfo.address = value; } }
    public uint size { get { return StringUfo.size; } set { StringUfo.size = value; } }
#region Functions
    /// <summary>
    /// The wrapped value is addressed as 16-bit units (ushort*). The copy flag and the optional
    /// owner reference are passed to the managed constructor.
    /// </summary>
    public static unsafe BStringUfo* @new(ushort *bs,sbyte copy) {
        // The result is the struct pointer of the new managed object, not the object itself, and
        // later calls through it depend on the registration that That reads.
        return new BStringUfo_(bs, copy)._;
    }
    /// <summary>
    /// This overload also hands the owner reference o to the managed constructor, while the other
    /// passes none.
    /// </summary>
    public static unsafe BStringUfo* @new(ushort *bs,sbyte copy,IClaReference o) {
        return new BStringUfo_(bs, copy, o)._;
    }
    /// <summary>
    /// delete is forwarded like every other call, so it needs a struct whose address is still
    /// registered.
    /// </summary>
    public void delete() {That.delete();}
#endregion
#region Interface
    /// <summary>
    /// The struct pointer is the embedded StringUfo's pointer cast to this type, and That uses that
    /// same address as its lookup key.
    /// </summary>
    public unsafe BStringUfo* _ {get {return (BStringUfo*) StringUfo._;}}
    /// <summary>
    /// Calls are forwarded to the managed BStringUfo_ that is registered for this struct's address.
    /// This struct keeps no state apart from the embedded StringUfo.
    /// </summary>
    private unsafe BStringUfo_ That {get {return (BStringUfo_) __Cla_Class.This((ulong)_);}}
    /// <summary>
    /// The argument is unboxed to BStringUfo, so an object of any other type throws
    /// InvalidCastException and a null argument throws NullReferenceException before Cla.Same is
    /// called.
    /// </summary>
    public override bool Equals(object o) {return Cla.Same(this, (BStringUfo)o);}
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
    /// <summary>
    /// These three are explicit implementations, so they can only be called through an IStringNess
    /// reference, and each passes the given VarUfo on to the managed object.
    /// </summary>
    unsafe Ufo *IStringNess.Select(ref VarUfo u, uint low, uint high) {return That.Select(ref u, low, high);}
    void IStringNess.ToMem(ref VarUfo u, ref vmem v) {That.ToMem(ref u, ref v);}
    void IStringNess.FromMem(ref VarUfo u, ref vmem v) {That.FromMem(ref u, ref v);}
#endregion
}
}
