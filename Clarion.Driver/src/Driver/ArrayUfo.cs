/*
 * Presents a run of equal elements as one value: a child value describes a single element, and the
 * array covers number copies of it laid out back to back from the array's address. The ArrayUfo
 * struct is the native block created by @new, and most of its members look up the managed
 * ArrayUfo_ for the block and forward to it. ArrayUfo_ takes its type, size and field matching
 * from the child and keeps the child positioned at the array's start. It fills the elements by
 * writing through the child and then calling replicate.
 */
using System;
using System.Linq;
using Clarion.RefWraps;

namespace Clarion.Driver {
public partial struct ArrayUfo : IArrayUfo {
    /// <summary>
    /// Embedded base block; flags and address forward to it and _ reinterprets its self pointer.
    /// </summary>
    private VarUfo VarUfo;
    public sbyte flags { get { return VarUfo.flags; } set { VarUfo.flags = value; } }
    public unsafe sbyte* address { get { return VarUfo.address; } set { VarUfo.address = value; } }
#region Functions
    public static unsafe ArrayUfo* @new(VarUfo *ch,uint dim,sbyte copy) {
        return new ArrayUfo_(ch, dim, copy)._;
    }
    public static unsafe ArrayUfo* @new(VarUfo *ch,uint dim,sbyte copy,IClaReference o) {
        return new ArrayUfo_(ch, dim, copy, o)._;
    }
    public void delete() {That.delete();}
#endregion
    /// <summary>
    /// Descriptor of a single element; owned by the array and deleted in Free.
    /// </summary>
    unsafe VarUfo *_child;
    public unsafe VarUfo* child { get {return _child;} set {_child = value;} }
    /// <summary>
    /// Element count; Size is number times the child's size.
    /// </summary>
    uint _number;
    public uint number { get {return _number;} set {_number = value;} }
#region Interface
    public unsafe ArrayUfo* _ {get {return (ArrayUfo*) VarUfo._;}}
    /// <summary>
    /// Finds the managed ArrayUfo_ registered for this block's address; the forwarding members all
    /// use it.
    /// </summary>
    private unsafe ArrayUfo_ That {get {return (ArrayUfo_) __Cla_Class.This((ulong)_);}}
    public override bool Equals(object o) {return Cla.Same(this, (ArrayUfo)o);}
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
#endregion
}

public partial class ArrayUfo_ : VarUfo_ {
    public unsafe ArrayUfo* _ {get {return (ArrayUfo*) an;}}
    protected unsafe ArrayUfo_(IClaReference o) {
        @const(sizeof(Clarion.Driver.ArrayUfo),o);
    }
    public unsafe ArrayUfo_(VarUfo *ch,uint dim,sbyte copy) : this(null) {
        _->child=ch;
        _->number = dim;
        // Example: a 4-byte child and dim 10 give a 40-byte area starting at the child's current
        // address; copy is handed to Init unchanged.
        Init(ch->Address(), _->number * ch->Size(), copy);
        // Re-points the child at the address Init settled on, so element 1 and the array start
        // coincide.
        _->child->SetAddress(_->address);
    }
    public unsafe ArrayUfo_(VarUfo *ch,uint dim,sbyte copy,IClaReference o) : this(o) {
        _->child=ch;
        _->number = dim;
        Init(ch->Address(), _->number * ch->Size(), copy);
        _->child->SetAddress(_->address);
    }
    private unsafe void replicate() {
        // Passes the first element's address, its size and the element count to Cla.duplicate;
        // Assign and Clear call it only after writing the value into the child.
        Cla.duplicate(_->child->Address(), _->child->Size(), _->number);
    }
    public override unsafe VarUfo* AClone(sbyte copy) {
        // Clones the child with copy 0 and wraps it in a new array of the same length and owner.
        return (VarUfo*)ArrayUfo.@new(_->child->AClone(0),_->number,copy,@object);
    }
    public override unsafe void Assign(double d) {
        _->child->Assign(d);
        replicate();
    }
    public override unsafe void Assign(int lo) {
        _->child->Assign(lo);
        replicate();
    }
    public override unsafe uint BaseType() {return _->child->BaseType();}
    public override unsafe void Clear(sbyte way) {
        _->child->Clear(way);
        replicate();
    }
    public override unsafe Ufo *Designate(uint n) {
        // Designating element n is the same as selecting it.
        return Select(n);
    }
    public override unsafe void Free() {
        // Frees the base storage first, then deletes the child; nulling child stops a second Free
        // from deleting it again.
        VarUfo__Free();
        if (_->child != null) {
            _->child->delete();
            _->child = null;
        }
    }
    public override unsafe uint Size() {return _->number*_->child->Size();}
    /// <summary>
    /// Type and BaseType report the element's type, so the array is seen as its element type.
    /// </summary>
    public override unsafe uint Type() {return _->child->Type();}
    public override unsafe int Match(ClassDesc *c, int n) {
        field_descriptor *f=c->FieldDesc((uint)n);
        // A record field matches only when its type, element size and element count equal the
        // child's type, the child's size and number; a 10-element field of 4-byte items matches a
        // 4-byte child with number 10.
        if(f->type!=_->child->Type()) return 0;
        if(f->size!=_->child->Size()) return 0;
        if(f->nelements()!=_->number) return 0;
        return 1;
    }
    public override unsafe void SetAddress(sbyte *m) {
        // Moves the child together with the array so the two stay aligned.
        _->child->SetAddress(m);
        _->address=m;
    }
}
}
