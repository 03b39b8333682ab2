/*
 * Wraps a zero-terminated character buffer in native memory as a typed value. The CstringUfo
 * struct sits over that memory and forwards each member to a managed CstringUfo_, which it finds
 * through __Cla_Class.This from its own address. CstringUfo_ extends StringUfo_ and overrides
 * hashing, storing, cloning, clearing, stack push and pop, conversion to real, and in-place
 * OEM/ANSI translation. Most of these overrides work on the text up to the first zero byte, not on
 * the full capacity in size. Construction runs Init and then writes the capacity back into size.
 */
using System;
using Clarion;
using Clarion.RefWraps;

namespace Clarion.Driver
{
	public partial struct CstringUfo : ICstringUfo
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
		public static unsafe CstringUfo  *  @new( sbyte  * m, uint  sze, sbyte copy) { return new CstringUfo_(  m,   sze,   copy).@_ ; }
		public static unsafe CstringUfo  *  @new( sbyte  * m, uint  sze, sbyte copy, IClaReference o) { return new CstringUfo_(  m,   sze,   copy,   o).@_ ; }
		 public void delete() { That.delete(); }
		 public unsafe CstringUfo  * @_ { get { return (CstringUfo  *)_StringUfo.@_; } }
		/// <summary>
		/// Maps the struct's address back to the managed CstringUfo_, so each forwarding member
		/// below runs that object's override, not the struct's copy of the data.
		/// </summary>
		private unsafe CstringUfo_ That { get { return (CstringUfo_)__Cla_Class.This((ulong)@_); } }
		/// <summary>
		/// The cast unboxes o as a CstringUfo, so an argument of another type throws
		/// InvalidCastException and a null one throws NullReferenceException.
		/// </summary>
		public override bool Equals(object o){ return Cla.Same(this, (CstringUfo)o); }
		/// <summary>
		/// GetHashCode uses the content hash, so two values holding the same text hash alike.
		/// </summary>
		public override int GetHashCode(){ return That.Hash(); }
		 public void error( int i) { That.error(  i); }
		 public unsafe  void Assign( sbyte  * s) { That.Assign(  s); }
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
		 /// IStringNess reference and taking the owning VarUfo as a parameter.
		 /// </summary>
		 unsafe Ufo  * IStringNess.Select( ref VarUfo u, uint low, uint high) { return That.Select( ref u, low, high); }
		 void IStringNess.ToMem( ref VarUfo u, ref vmem v) { That.ToMem( ref u, ref v); }
		 void IStringNess.FromMem( ref VarUfo u, ref vmem v) { That.FromMem( ref u, ref v); }
	}
	public class CstringUfo_ : StringUfo_
	{
		public unsafe CstringUfo  * @_ { get { return (CstringUfo  *)an; } }
		/// <summary>
		/// Passes sizeof(CstringUfo) to the base constructor so the native struct is laid out with
		/// the fields this type adds.
		/// </summary>
		protected unsafe CstringUfo_ (IClaReference o) : base ( sizeof ( CstringUfo ),  o)
{
}

		/// <summary>
		/// Init sets up the buffer, and size is then set to sze, so size holds the capacity passed
		/// in and not the current text length.
		/// </summary>
		public unsafe CstringUfo_ ( sbyte  * m, uint  sze, sbyte copy) : this (null) { 
			 Init( m, sze, copy); (*@_).size = sze; 
		}
		public unsafe CstringUfo_ ( sbyte  * m, uint  sze, sbyte copy, IClaReference o) : this (o) { 
			 Init( m, sze, copy); (*@_).size = sze; 
		}
		public override unsafe VarUfo  * AClone( sbyte  copy)
		{
			// The clone points at the same address and capacity, shares the owner @object, and
			// passes copy on to Init.
			return (VarUfo  *)CstringUfo.@new((*@_).address,(*@_).size,copy, @object) ;
		}
		public override unsafe void ANSIOEMTRANS()
		{
			// The length comes from strlen, so only the characters before the terminator are
			// translated, in place; the terminator itself is left alone.
			Clarion.mem.CharToOemBuff((*@_).address,(*@_).address,(uint ) Clarion.mem.strlen((*@_).address)) ;
		}
		public override unsafe void OEMANSITRANS()
		{
			Clarion.mem.OemToCharBuff((*@_).address,(*@_).address,(uint ) Clarion.mem.strlen((*@_).address)) ;
		}
		public override unsafe void Clear( sbyte  way)
		{
			 // The full capacity in size is passed, so storecstr can fill the whole buffer
			 // according to way.
			 Cla.storecstr((*@_).address,(*@_).size,null,(uint ) way) ;
		}
		public override unsafe void DPush()
		{
			 Cla.DPushCString((*@_).address) ;
		}
		/// <summary>
		/// Hashes every character plus the terminating zero, so "ab" and "ab" followed by other
		/// bytes past the zero hash the same.
		/// </summary>
		public override unsafe int Hash()
		{
			 sbyte  * s = (*@_).address;
			int h = HASHINIT;
			 // For "ab" l starts at 3; because l is decremented in the test, hashbyte sees (a,2),
			 // (b,1) and (0,0), and the loop then ends.
			 uint l = (uint ) (1+Clarion.mem.strlen((*@_).address));
			while( (l-- != 0))
{
				h = hashbyte(h,(byte ) *s,l) ;
				s++;

			}
			 return h;
		}
		public override unsafe void Pop()
		{
			 // Popping is bounded by the capacity in size, while Push and DPush send the text only
			 // up to its terminator.
			 Cla.PopCString((*@_).address,(*@_).size) ;
		}
		public override unsafe void Push()
		{
			 Cla.PushCString((*@_).address) ;
		}
		public override unsafe double Real()
		{
			// The conversion reads the text only up to its terminator.
			return Cla.atof((*@_).address) ;
		}
		public override  uint Type()
		{
			return (uint)TypeKind.TYP_CSTRING;
		}
		public override unsafe uint Store( void  * StoreTo)
		{
			 // Copies the terminator too and returns that count: "abc" writes 4 bytes to StoreTo
			 // and returns 4, so the target must have room for strlen+1.
			 uint l = (uint ) (1+Clarion.mem.strlen((*@_).address));
			 Clarion.mem.cpy( StoreTo,(*@_).address,l) ;
			return l ;
		}
	}
	
}
