/*
 * Stores a LONG value as formatted text in its memory. PictureUfoL joins the LongUfo fields with a
 * PictureNess, and its size is the picture's text width. PictureUfoL_ overrides LongUfo_ so values
 * move through the evaluation stack. Push pushes the raw text and deformats it with the picture,
 * and Pop formats the top of the stack and pops the text into the buffer. Assign, Long and
 * Identical are built on that pair, so each one converts between the text and a number.
 */
using System;
using Clarion;
using Clarion.RefWraps;

namespace Clarion.Driver
{
	public partial struct PictureUfoL : IPictureUfoL
	{
		 private LongUfo _LongUfo ;
		 public PictureNess _PictureNess ;
		 public  sbyte flags{
			  get{ return _LongUfo.flags; }
			  set{_LongUfo.flags = value;}
		}
		 public unsafe  sbyte * address{
			  get{ return _LongUfo.address; }
			  set{_LongUfo.address = value;}
		}
		 /// <summary>
		 /// Unlike the decimal picture type, size here is the picture's text width itself, so the
		 /// methods below can use it directly.
		 /// </summary>
		 public  uint size{
			  get{ return _PictureNess.size; }
			  set{_PictureNess.size = value;}
		}
		 public unsafe   sbyte * picture{
			  get{ return _PictureNess.picture; }
			  set{_PictureNess.picture = value;}
		}
		 public  sbyte type{
			  get{ return _PictureNess.type; }
			  set{_PictureNess.type = value;}
		}
		public static unsafe PictureUfoL  *  @new( sbyte  * m, PicDesc pic, sbyte copy) { return new PictureUfoL_(  m,   pic,   copy).@_ ; }
		public static unsafe PictureUfoL  *  @new( sbyte  * m, PicDesc pic, sbyte copy, IClaReference o) { return new PictureUfoL_(  m,   pic,   copy,   o).@_ ; }
		 public void delete() { That.delete(); }
		 public unsafe PictureUfoL  * @_ { get { return (PictureUfoL  *)_LongUfo.@_; } }
		private unsafe PictureUfoL_ That { get { return (PictureUfoL_)__Cla_Class.This((ulong)@_); } }
		public override bool Equals(object o){ return Cla.Same(this, (PictureUfoL)o); }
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
	}
	public partial class PictureUfoL_ : LongUfo_
	{
		public unsafe PictureUfoL  * @_ { get { return (PictureUfoL  *)an; } }
		protected unsafe PictureUfoL_ (IClaReference o) : base ( sizeof ( PictureUfoL ),  o)
{
}

		public unsafe PictureUfoL_ ( sbyte  * m,  PicDesc pic, sbyte copy) : this (null) { 
			 // Init receives the text width already held in the picture part; Type() then reports
			 // the picture's type code, and a picture that is not a LONG picture raises error 9.
			 Init( m, (*@_).size, copy); if((*@_).Type()!= (uint)TypeKind.TYP_LONG) {
				(*@_).error(9);
			}

		}
		public unsafe PictureUfoL_ ( sbyte  * m,  PicDesc pic, sbyte copy, IClaReference o) : this (o) { 
			 Init( m, (*@_).size, copy); if((*@_).Type()!= (uint)TypeKind.TYP_LONG) {
				(*@_).error(9);
			}

		}
		public override unsafe VarUfo  * AClone( sbyte  copy)
		{
			// Builds a fresh PicDesc from the current picture text, so the clone gets its own copy
			// of the picture over the same memory.
			return (VarUfo  *)PictureUfoL.@new((*@_).address,new PicDesc((*@_).picture),copy, @object) ;
		}
		public override void Assign( int l)
		{
			 // The number is pushed, and Pop then formats it through the picture into the text
			 // buffer, so the stored form always matches the picture.
			 Cla.PushLong(l) ;
			this.Pop() ;
		}
		public override  uint BaseType()
		{
			// BaseType reports a picture value, while Type reports the LONG kind the picture
			// produces.
			return (uint)TypeKind.TYP_PICTURE;
		}
		public override unsafe void Clear( sbyte  way)
		{
			 // Clears with the plain string routine across the text width, since the memory holds
			 // formatted characters.
			 Cla.storestr((*@_).address, (*@_).size,null,(uint ) way) ;
		}
		public override unsafe void DPop()
		{
			 // DPopPict formats the value on top of the decimal stack through the picture into the
			 // text buffer.
			 Cla.DPopPict((*@_).address,(*@_).size,( (*@_).picture)) ;
		}
		public override unsafe void Free()
		{
			// Releases the base VarUfo resources and then the owned picture copy.
			VarUfo__Free() ;
			 (*(*@_).PictureNess).Free();
		}
		public override int Long()
		{
			 // Push deformats the text onto the stack; the value is then popped as a real and
			 // rounded with lroundd to give the integer.
			 this.Push() ;
			return Cla.lroundd( Cla.PopReal()) ;
		}
		public override unsafe void Pop()
		{
			 // The value is formatted with the picture first, then popped as a string of the text
			 // width into the buffer.
			 Cla.StackFORMAT((*@_).picture) ;
			 Cla.PopString((*@_).address,(*@_).size) ;
		}
		public override unsafe void Push()
		{
			 // The raw text goes on the stack first; StackDEFORMAT then turns it into a value
			 // using the picture.
			 Cla.PushString((*@_).address,(*@_).size) ;
			 Cla.StackDEFORMAT((*@_).picture) ;
		}
		public override unsafe uint Size()
		{
			return (*@_).size ;
		}
		public override unsafe uint Type()
		{
			return (uint ) ((*@_).type) ;
		}
		/// <summary>
		/// Compares the two values as rounded LONGs: 5 against 7 gives -1, 7 against 5 gives 1 and
		/// equal values give 0. Texts whose numbers round to the same integer therefore count as
		/// identical.
		/// </summary>
		public override int Identical( ref VarUfo other)
{
			 int h = this.Long();
			 int l = other.Long() ;
			if(h==l)
{
				return 0;
			}

			// Equality has already returned, so this test is reached only when h differs from l
			// and acts as h less than l.
			if(h<=l)
{
				return -1;
			}

			return 1;
		}
		/// <summary>
		/// Store uses the general VarUfo storing routine, not the LONG one, which fits memory that
		/// holds text.
		/// </summary>
		public override unsafe uint Store( void  * StoreTo)
			{ return VarUfo__Store(StoreTo); }
	}
	
}
