/*
 * Stores a decimal value as formatted text in its memory instead of in packed form. PictureUfoD
 * joins the DecimalUfo fields with a PictureNess, and PictureUfoD_ overrides the DecimalUfo_
 * operations so that every transfer goes through the evaluation stack as a string. Push pushes the
 * raw text and deformats it with the picture into a value. Pop formats the top of the stack with
 * the picture and pops the result back into the text buffer. Buffer width comes from
 * PictureNess.size, not from the decimal's own one-byte size.
 */
using System;
using Clarion;
using Clarion.RefWraps;

namespace Clarion.Driver
{
	public partial struct PictureUfoD : IPictureUfoD
	{
		 private DecimalUfo _DecimalUfo ;
		 /// <summary>
		 /// The picture part holds the text width, the picture string and the type code used by
		 /// Size, Clear, Push and Pop below.
		 /// </summary>
		 public PictureNess _PictureNess ;
		 public  sbyte flags{
			  get{ return _DecimalUfo.flags; }
			  set{_DecimalUfo.flags = value;}
		}
		 public unsafe  sbyte * address{
			  get{ return _DecimalUfo.address; }
			  set{_DecimalUfo.address = value;}
		}
		 /// <summary>
		 /// This one-byte size belongs to the decimal part; buffer widths in this type come from
		 /// the PictureNess size instead.
		 /// </summary>
		 public  sbyte size{
			  get{ return _DecimalUfo.size; }
			  set{_DecimalUfo.size = value;}
		}
		 public  sbyte prec{
			  get{ return _DecimalUfo.prec; }
			  set{_DecimalUfo.prec = value;}
		}
		 /// <summary>
		 /// Routes to the picture part, so AClone and stack formatting use the picture held there.
		 /// </summary>
		 public unsafe   sbyte * picture{
			  get{ return _PictureNess.picture; }
			  set{_PictureNess.picture = value;}
		}
		 public  sbyte type{
			  get{ return _PictureNess.type; }
			  set{_PictureNess.type = value;}
		}
		public static unsafe PictureUfoD  *  @new( sbyte  * m, PicDesc pic, sbyte copy) { return new PictureUfoD_(  m,   pic,   copy).@_ ; }
		public static unsafe PictureUfoD  *  @new( sbyte  * m, PicDesc pic, sbyte copy, IClaReference o) { return new PictureUfoD_(  m,   pic,   copy,   o).@_ ; }
		 public void delete() { That.delete(); }
		 public unsafe PictureUfoD  * @_ { get { return (PictureUfoD  *)_DecimalUfo.@_; } }
		private unsafe PictureUfoD_ That { get { return (PictureUfoD_)__Cla_Class.This((ulong)@_); } }
		public override bool Equals(object o){ return Cla.Same(this, (PictureUfoD)o); }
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
	public partial class PictureUfoD_ : DecimalUfo_
	{
		public unsafe PictureUfoD  * @_ { get { return (PictureUfoD  *)an; } }
		protected unsafe PictureUfoD_ (IClaReference o) : base ( sizeof ( PictureUfoD ),  o)
{
}

		public unsafe PictureUfoD_ ( sbyte  * m,  PicDesc pic, sbyte copy) : this (null) { 
			 // Init is given the picture's text width as the buffer size; Type() then returns the
			 // picture's type code, so a picture whose data type is not decimal raises error 9.
			 Init( m, (*(*@_).PictureNess).size, copy); if((*@_).Type()!= (uint)TypeKind.TYP_DECIMAL) {
				(*@_).error(9);
			}

		}
		public unsafe PictureUfoD_ ( sbyte  * m,  PicDesc pic, sbyte copy, IClaReference o) : this (o) { 
			 Init( m, (*(*@_).PictureNess).size, copy); if((*@_).Type()!= (uint)TypeKind.TYP_DECIMAL) {
				(*@_).error(9);
			}

		}
		public override unsafe VarUfo  * AClone( sbyte  copy)
		{
			// Builds a fresh PicDesc from the current picture text, so the clone gets its own copy
			// of the picture over the same memory.
			return (VarUfo  *)PictureUfoD.@new((*@_).address,new PicDesc((*@_).picture),copy, @object) ;
		}
		public override  uint BaseType()
		{
			// BaseType reports a picture value, while Type reports the numeric kind the picture
			// produces.
			return (uint)TypeKind.TYP_PICTURE;
		}
		public override unsafe void Clear( sbyte  way)
		{
			 // Clears with the plain string routine across the text width, since the memory holds
			 // formatted characters.
			 Cla.storestr((*@_).address, (*(*@_).PictureNess).size,null,(uint ) way) ;
		}
		public override unsafe void DPop()
		{
			 // DPopPict takes the picture so the decimal on top of the decimal stack is formatted
			 // into the text buffer.
			 Cla.DPopPict((*@_).address,(*(*@_).PictureNess).size,( (*@_).picture)) ;
		}
		public override void DPush()
		{
			 // Push leaves the deformatted value on the ordinary stack, and Stack2DStack then
			 // moves it to the decimal stack, so the order of these calls matters.
			 this.Push() ;
			 Cla.Stack2DStack() ;
		}
		public override unsafe void Free()
		{
			// Releases the base VarUfo resources and then the owned picture copy.
			VarUfo__Free() ;
			 (*(*@_).PictureNess).Free();
		}
		public override unsafe void Pop()
		{
			 // The value on the stack is first formatted with the picture, then popped as a string
			 // of the text width into the buffer.
			 Cla.StackFORMAT((*@_).picture) ;
			 Cla.PopString((*@_).address,(*(*@_).PictureNess).size) ;
		}
		public override unsafe void Push()
		{
			 Cla.PushString((*@_).address,(*(*@_).PictureNess).size) ;
			 // The raw text goes on the stack first; StackDEFORMAT then turns it into a value
			 // using the picture.
			 Cla.StackDEFORMAT((*@_).picture) ;
		}
		public override unsafe uint Size()
		{
			// Reports the text width, not the decimal's byte size.
			return (*(*@_).PictureNess).size ;
		}
		public override unsafe uint Type()
		{
			// Returns the code set from the picture's data type.
			return (uint ) ((*@_).type) ;
		}
	}
	
}
