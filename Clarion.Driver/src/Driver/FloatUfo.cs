/*
 * Gives the native FloatUfo struct the full Ufo interface by forwarding every call to the managed
 * FloatUfo_ that created it. The struct's only field is an embedded RealUfo under sequential
 * layout, so address and flags belong to that embedded struct. The pointer from _ is that same
 * memory read as a FloatUfo. The @new factories construct a FloatUfo_ and return its struct
 * pointer. That maps the pointer back to the managed object on each forwarded call.
 */
using System.Runtime.InteropServices;
using core=System;
using ksys=Clarion;

namespace Clarion.Driver
{
  [StructLayout(LayoutKind.Sequential)]
  public partial struct FloatUfo : IFloatUfo
  {
    /// <summary>
    /// As the sole field, it gives this struct the same layout as RealUfo, which the pointer casts
    /// in _ and in FloatUfo_ rely on.
    /// </summary>
    RealUfo _RealUfo;
    public unsafe sbyte* address
    {
      get { return this._RealUfo.address; }
      set { this._RealUfo.address = value; }
    }
    public sbyte flags
    {
      get { return this._RealUfo.flags; }
      set { this._RealUfo.flags = value; }
    }

    /// <summary>
    /// Returns the pointer to the struct the new FloatUfo_ set up, not the managed object.
    /// </summary>
    public static unsafe FloatUfo* @new(sbyte * m, sbyte copy) {
			return(new FloatUfo_(m, copy)._);
		}
		public static unsafe FloatUfo* @new(sbyte * m, sbyte copy, Clarion.RefWraps.IClaReference o) {
			return(new FloatUfo_(m, copy, o)._);
		}
   	public void delete() {That.delete();}
    public unsafe FloatUfo* _ { get { return (FloatUfo*)_RealUfo._; } }
    /// <summary>
    /// Resolves the managed wrapper from this struct's address through __Cla_Class.This; every
    /// forwarding member below depends on it.
    /// </summary>
    unsafe FloatUfo_ That { get { return (FloatUfo_)__Cla_Class.This((ulong)_); } }
   
    /// <summary>
    /// Equality is decided by Cla.Same. o must be a boxed FloatUfo, or the unboxing cast throws.
    /// </summary>
    public override bool Equals(object o)
    {
      return Cla.Same(this, (FloatUfo)o);
    }
    public override int GetHashCode()
    {
      return That.Hash();
    }
    /// <summary>
    /// Each member from here on passes its arguments unchanged to the same-named member of the
    /// wrapper, so behaviour is defined in FloatUfo_ and its base classes.
    /// </summary>
    public void error( int i) {That.error(i);}
			public unsafe void Assign(sbyte * s) {That.Assign(s);}
			public unsafe void String( sbyte * s,  uint max) {That.String(s, max);}
			public  int Distinct( double s) {return That.Distinct(s);}
			public  int Distinct( int l) {return That.Distinct(l);}
			public  int Distinct(ref Ufo  u) {return That.Distinct(ref u);}
			public unsafe Ufo * Clone(sbyte value) {return That.Clone(value);}
			public  int Distincts( double s) {return That.Distincts(s);}
			public unsafe void Init(sbyte * m,  uint size,  sbyte copy) {That.Init(m, size, copy);}
			public  uint Type() { return That.Type(); }
			public  void ToMem(ref vmem  v) {That.ToMem(ref v);}
			public  void FromMem(ref vmem  v) {That.FromMem(ref v);}
			public  void OldFromMem(ref vmem  v) {That.OldFromMem(ref v);}
			public   void Pop() {That.Pop();}
			public   void Push() {That.Push();}
			public   void DPop() {That.DPop();}
			public   void DPush() {That.DPush();}
			public   double Real() { return That.Real(); }
			public   int Long() { return That.Long(); }
			public   void Free() {That.Free();}
			public   void Clear(sbyte  c) {That.Clear(c);}
			public unsafe  sbyte * Address() { return That.Address(); }
			public   void Assign(int  n) {That.Assign(n);}
			public   void Assign(double  n) {That.Assign(n);}
			public   void Assign(ref Ufo  u) {That.Assign(ref u);}
			public unsafe  VarUfo * AClone(sbyte copy) {return That.AClone(copy);}
			public unsafe  Ufo * Select(uint t) {return That.Select(t);}
			public unsafe  Ufo * Select(uint t, uint u) {return That.Select(t, u);}
			public unsafe  Ufo * Designate(uint t) {return That.Designate(t);}
			public   uint Max() { return That.Max(); }
			public   uint Size() { return That.Size(); }
			public   uint BaseType() { return That.BaseType(); }
			public   int DistinctU(ref Ufo  u) {return That.DistinctU(ref u);}
			public   int Distincts(ref Ufo  u) {return That.Distincts(ref u);}
			public   int Distincts(int  l) {return That.Distincts(l);}
			public   int Cleared() { return That.Cleared(); }
			public   int Null() { return That.Null(); }
			public   void OEMANSITRANS() {That.OEMANSITRANS();}
			public   void ANSIOEMTRANS() {That.ANSIOEMTRANS();}
			public   void Bind() {That.Bind();}
			public   void Add(ref Ufo  u) {That.Add(ref u);}
			public   void Divide(ref Ufo  u) {That.Divide(ref u);}
			public   int Hash() { return That.Hash(); }
		    public unsafe void SetAddress(sbyte * m) {That.SetAddress(m);}
		    public unsafe int Match(ClassDesc * cd, int n) { return That.Match(cd, n); }
		    public int Identical(ref VarUfo  v) {return That.Identical(ref v);}
			public unsafe uint Store( void * p) {return That.Store(p);}
	}

}
