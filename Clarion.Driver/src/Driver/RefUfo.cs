/*
 * Describes a string-shaped value that keeps its bytes at a given address and size. The RefUfo
 * struct forwards its members to a managed RefUfo_, which it finds from its own address. RefUfo_
 * inherits almost everything from StringUfo_ and overrides only cloning, clearing and the type
 * code.
 */
using System;
using Clarion;
using Clarion.RefWraps;

namespace Clarion.Driver
{
	public partial struct RefUfo : IRefUfo
	{
		 private StringUfo _StringUfo ;
		 public unsafe  sbyte * address{
			  get{ return _StringUfo.address; }
			  set{_StringUfo.address = value;}
		}
		 public  sbyte flags{
			  get{ return _StringUfo.flags; }
			  set{_StringUfo.flags = value;}
		}
		 public  uint size{
			  get{ return _StringUfo.size; }
			  set{_StringUfo.size = value;}
		}
		public static unsafe RefUfo  *  @new( sbyte  * m, uint  sze, sbyte copy) { return new RefUfo_(  m,   sze,   copy).@_ ; }
		public static unsafe RefUfo  *  @new( sbyte  * m, uint  sze, sbyte copy, IClaReference o) { return new RefUfo_(  m,   sze,   copy,   o).@_ ; }
		 public void delete() { That.delete(); }
		 public unsafe RefUfo  * @_ { get { return (RefUfo  *)_StringUfo.@_; } }
		/// <summary>
		/// Maps the struct's address back to the managed RefUfo_, so the forwarding members run
		/// that object's overrides.
		/// </summary>
		private unsafe RefUfo_ That { get { return (RefUfo_)__Cla_Class.This((ulong)@_); } }
		/// <summary>
		/// The cast unboxes o as a RefUfo, so an argument of another type throws
		/// InvalidCastException and a null one throws NullReferenceException.
		/// </summary>
		public override bool Equals(object o){ return Cla.Same(this, (RefUfo)o); }
		public override int GetHashCode(){ return That.Hash(); }
		 public void error( int i) { That.error(  i); }
		 /// <summary>
		 /// Unlike its neighbours, this call is bound through the Ufo_ declaration of Assign, not
		 /// through RefUfo_.
		 /// </summary>
		 public unsafe  void Assign( sbyte  * s) { ((Ufo_)That).Assign(  s); }
		 public unsafe  void String( sbyte  * s, uint  max) { That.String(  s,   max); }
		 public  int Distinct( double s) { return That.Distinct(  s); }
		 public  int Distinct( int l) { return That.Distinct(  l); }
		 public  int Distinct( ref Ufo u) { return That.Distinct(  ref  u); }
		 public unsafe  Ufo  * Clone( sbyte value) { return That.Clone(  value); }
		 public  int Distincts( double s) { return That.Distincts(  s); }
		 public unsafe  void Init( sbyte  * m, uint size, sbyte copy) { That.Init(  m,   size,   copy); }
		 public  uint Type() { return That.Type(); }
			 public void ToMem( ref vmem v) { That.ToMem(  ref   v); }
			 public void FromMem( ref vmem v) { That.FromMem(  ref   v); }
			 public void OldFromMem( ref vmem v) { That.OldFromMem(  ref   v); }
		 public void Pop() { That.Pop(); }
		 public void Push() { That.Push(); }
		 public void DPop() { That.DPop(); }
		 public void DPush() { That.DPush(); }
		 public double Real() { return That.Real(); }
		 public int Long() { return That.Long(); }
		 public void Free() { That.Free(); }
		 public void Clear( sbyte c) { That.Clear(  c); }
		 public unsafe  sbyte  * Address() { return That.Address(); }
		 public  void Assign( int n) { That.Assign(  n); }
		 public  void Assign( double n) { That.Assign(  n); }
		 public  void Assign( ref Ufo u) { That.Assign(  ref  u); }
		 public unsafe  VarUfo  * AClone( sbyte copy) { return That.AClone(  copy); }
		 public unsafe  Ufo  * Select( uint t) { return That.Select(  t); }
		 public unsafe  Ufo  * Select( uint t, uint u) { return That.Select(  t, u); }
		 public unsafe  Ufo  * Designate( uint t) { return That.Designate(  t); }
		 public  uint Max() { return That.Max(); }
		 public  uint Size() { return That.Size(); }
		 public  uint BaseType() { return That.BaseType(); }
		 public  int DistinctU( ref Ufo u) { return That.DistinctU(  ref  u); }
		 public  int Distincts( ref Ufo u) { return That.Distincts(  ref  u); }
		 public  int Distincts( int l) { return That.Distincts(  l); }
		 public  int Cleared() { return That.Cleared(); }
		 public  int Null() { return That.Null(); }
		 public void OEMANSITRANS() { That.OEMANSITRANS(); }
		 public void ANSIOEMTRANS() { That.ANSIOEMTRANS(); }
		 public void Bind() { That.Bind(); }
		 public void Add( ref Ufo u) { That.Add(  ref  u); }
		 public void Divide( ref Ufo u) { That.Divide(  ref  u); }
		 public  int Hash() { return That.Hash(); }
		 public unsafe  void SetAddress( sbyte  * m) { That.SetAddress(  m); }
		 public unsafe  int Match( ClassDesc  * cd, int n) { return That.Match(  cd,   n);}
		 public  int Identical( ref VarUfo v) { return That.Identical(  ref    v); }
		 public unsafe  uint Store( void  * p) { return That.Store(  p); }
		 /// <summary>
		 /// These three IStringNess members are explicit implementations, reachable only through an
		 /// IStringNess reference.
		 /// </summary>
		 unsafe Ufo  * IStringNess.Select( ref VarUfo u, uint low, uint high) { return That.Select( ref u, low, high); }
		 void IStringNess.ToMem( ref VarUfo u, ref vmem v) { That.ToMem( ref u, ref v); }
		 void IStringNess.FromMem( ref VarUfo u, ref vmem v) { That.FromMem( ref u, ref v); }
	}
	public class RefUfo_ : StringUfo_
	{
		public unsafe RefUfo  * @_ { get { return (RefUfo  *)an; } }
		protected unsafe RefUfo_ (IClaReference o) : base ( sizeof ( RefUfo ),  o)
{
}

		/// <summary>
		/// Casting null picks the protected constructor that takes an owner reference, so this
		/// instance is built with no owner.
		/// </summary>
		public unsafe RefUfo_ ( sbyte  * m, uint  sze, sbyte copy) : this ((IClaReference)null) { 
			 // Init sets up the buffer, and size is then set to sze, so size holds the length
			 // passed in.
			 Init( m, sze, copy); (*@_).size = sze; 
		}
		public unsafe RefUfo_ ( sbyte  * m, uint  sze, sbyte copy, IClaReference o) : this (o) { 
			 Init( m, sze, copy); (*@_).size = sze; 
		}
		public override unsafe VarUfo  * AClone( sbyte  copy)
		{
			// The clone covers the same address and size and shares the owner @object.
			return (VarUfo  *)RefUfo.@new((*@_).address,(*@_).size,copy, @object) ;
		}
		public override unsafe void Clear( sbyte  way)
		{
			 // Every one of the size bytes is set to zero, instead of being filled the way the
			 // string types clear.
			 Clarion.mem.@set((void  *) (*@_).address,(byte  ) 0,(*@_).size) ;
		}
		public override  uint Type()
		{
			// Returns a fixed code of 31 rather than the string type code, so code that dispatches
			// on Type() handles this value apart from plain strings.
			return (uint ) (31) ;
		}
	}
	
}
