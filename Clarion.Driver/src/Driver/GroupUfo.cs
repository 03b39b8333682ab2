/*
 * Presents a record-structured memory area as one string-like value whose parts are reached field
 * by field. The constructor builds a ClassDesc from a type descriptor and a record_ufos over the
 * memory; descriptor 0 describes the group itself and fields are numbered from 1. The GroupUfo
 * struct hands out the native block and forwards most calls to the managed GroupUfo_. Its
 * overrides loop over the fields for clearing, hashing, code-page translation, binding and
 * matching, and Free releases ru and cd together.
 */
using System;
using System.Linq;
using Clarion.RefWraps;
using System.Runtime.InteropServices;

namespace Clarion.Driver {
public partial struct GroupUfo : IGroupUfo {
    /// <summary>
    /// Embedded base block; flags, address and size forward to it.
    /// </summary>
    private StringUfo StringUfo;
    public sbyte flags { get { return StringUfo.flags; } set { StringUfo.flags = value; } }
    public unsafe sbyte* address { get { return StringUfo.address; } set { StringUfo.address = value; } }
    public uint size { get { return StringUfo.size; } set { StringUfo.size = value; } }
#region Functions
    public static unsafe GroupUfo* @new(sbyte *m,sbyte *td,sbyte copy) {
        return new GroupUfo_(m, td, copy)._;
    }
    public void delete() {That.delete();}
#endregion
    /// <summary>
    /// Field layout built from the type descriptor; owned by the group and deleted in Free.
    /// </summary>
    unsafe ClassDesc *_cd;
    public unsafe ClassDesc* cd { get {return _cd;} set {_cd = value;} }
    /// <summary>
    /// Per-field values over the group's memory, indexed from 1; owned by the group.
    /// </summary>
    unsafe record_ufos *_ru;
    public unsafe record_ufos* ru { get {return _ru;} set {_ru = value;} }
#region Interface
    public unsafe GroupUfo* _ {get {return (GroupUfo*) StringUfo._;}}
    /// <summary>
    /// Finds the managed GroupUfo_ for this block's address; the forwarding members all use it.
    /// </summary>
    private unsafe GroupUfo_ That {get {return (GroupUfo_) __Cla_Class.This((ulong)_);}}
    public override bool Equals(object o) {return Cla.Same(this, (GroupUfo)o);}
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

public class GroupUfo_ : StringUfo_ {
    public unsafe GroupUfo* _ {get {return (GroupUfo*) an;}}
    /// <summary>
    /// Passes the native struct size and a null owner, so a group never records an owner.
    /// </summary>
    protected unsafe GroupUfo_() : base(sizeof(Clarion.Driver.GroupUfo),null) {
    }
    public unsafe GroupUfo_(sbyte *m,sbyte *td,sbyte copy) : this() {
        _->cd=ClassDesc.@new((byte*)td);
        // ru is built from cd's field list over the memory m, so it depends on cd; Free deletes ru
        // before cd.
        _->ru=record_ufos.@new((field_list*)_->cd,m);
        field_descriptor *ff=_->cd->FieldDesc(0);
        // The group's byte size is descriptor 0's size times its element count; size 20 with 3
        // elements gives 60.
        _->size=ff->size*ff->nelements();
        Init(m, _->size, copy);
    }
    public override unsafe void ANSIOEMTRANS() {
        int oldo=0;
        for(int i=1; i<=_->cd->NFields(); i++) {
            field_descriptor *f=_->cd->FieldDesc((uint)i);
            // Skips type-22 fields and any field whose offset is below the highest offset already
            // translated; offsets 0, 8, 4 translate only the first two, while a repeated offset is
            // still translated.
            if(f->type!=22 && f->offset>=oldo) {
                oldo=f->offset;
                _->ru->field((uint)i)->ANSIOEMTRANS();
            }
        }
    }
    public override unsafe void Bind() {
        int n=(int)_->cd->NFields();
        for(int i=1; i<=n; i++){
            field_descriptor *f=_->cd->FieldDesc((uint)i);
            // A field with a non-empty name is bound under that name, and one with a non-empty
            // comment is bound again under the comment, each through a temporary wrapper freed
            // right after BindV.
            if(*f->name != '\0') {
                Cla.PushCString(f->name);
                VarUfo *v=f->field2ufo(_->address);
                Cla.BindV((Ufo*)v);
                mem.free(v);
            }
            if (*f->comment != '\0') {
                Cla.PushCString(f->comment);
                VarUfo *v=f->field2ufo(_->address);
                Cla.BindV((Ufo*)v);
                mem.free(v);
            }
        }
    }
    public override unsafe void Clear(sbyte way) {
        // The field count here, in Cleared and in Hash comes from descriptor 0's nfields, while
        // the other loops use NFields.
        uint n=(*_->cd->FieldDesc(0)).nfields;
        for(uint i=1; i<=n; i++) 
            _->ru->field(i)->Clear(way);
    }
    public override unsafe int Cleared() {
        uint n=(*_->cd->FieldDesc(0)).nfields;
        for(uint i=1; i<=n; i++) 
            if(_->ru->field(i)->Cleared()==0)
                return 0;
        return 1;
    }
    public override unsafe Ufo *Designate(uint n) {
        // Valid field numbers are 1 to NFields; the result is a new wrapper made by AClone(0) of
        // that field.
        if(n==0||n>_->cd->NFields())error(6);
        return (Ufo*)_->ru->field(n)->AClone(0);
    }
    public override unsafe void Free() {
        // Frees the base storage, then ru, then cd; each pointer is nulled so a repeated Free
        // skips it.
        VarUfo__Free();
        if(_->ru!=null) {
            _->ru->delete();
            _->ru=null;
        }
        if(_->cd!=null) {
            _->cd->delete();
            _->cd=null;
        }
    }
    public override unsafe int Hash() {
        int h=0;
        uint n=(*_->cd->FieldDesc(0)).nfields;
        for(uint i=1; i<=n; i++)
            h^=_->ru->field(i)->Hash();
        return h;
    }
    public override unsafe uint Max() {
        field_descriptor *n=_->cd->FieldDesc(0);
        // Returns 0 for an undimensioned group, otherwise its first dimension.
        if(n->ndims==0) return 0;
        return *(n->dim);
    }
    public override unsafe void OEMANSITRANS() {
        int oldo=0;
        for(int i=1; i<=_->cd->NFields(); i++) {
            field_descriptor *f=_->cd->FieldDesc((uint)i);
            // Same walk as ANSIOEMTRANS, calling the opposite translation on each field.
            if(f->type!=22 && f->offset>=oldo) {
                oldo=f->offset;
                _->ru->field((uint)i)->OEMANSITRANS();
            }
        }
    }
    public override uint Type() {return 18;}
    public override unsafe int Match(ClassDesc *c, int n) {
        field_descriptor *nf=c->FieldDesc((uint)n);
        field_descriptor *f=_->cd->FieldDesc(0);
        // The caller's field n must match descriptor 0, then fields n+1 onward must match the
        // group's fields 1 to NFields; with n 3 and two fields, 3, 4 and 5 are compared with 0, 1
        // and 2.
        if(nf->match(f)==0) return 0;
        int nn=(int)_->cd->NFields();
        for(int i=1; i<=nn; i++) {
            nf=c->FieldDesc((uint)(n+i));
            f=_->cd->FieldDesc((uint)i);
            if(nf->match(f)==0) return 0;
        }
        return 1;
    }
    public override unsafe uint Store(void *StoreTo) {
        // Stores the raw bytes first, then lets a cleaner built from cd pad StoreTo; the returned
        // count comes from the raw store.
        uint n=VarUfo__Store(StoreTo);
        cleaner ss=new cleaner(_->cd);
        ss.pad(StoreTo);
        return n;
    }
}
}
