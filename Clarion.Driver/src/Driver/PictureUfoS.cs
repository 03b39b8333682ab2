/*
 * Wraps a PictureUfoR as its only field and passes the flags, address, picture, size and type
 * properties through to it, plus a read-only PictureNess pointer. The struct's address comes from
 * the nested PictureUfoR, which in turn takes it from its RealUfo part, so one address serves all
 * three views. Method calls resolve that address to a PictureUfoS_ object through __Cla_Class.This
 * and forward there. As a result Push, Pop, Assign(double), Assign(ref Ufo), Distincts(ref Ufo)
 * and AClone run the string-stack versions that PictureUfoS_ overrides.
 */
#pragma warning disable 109

namespace Clarion.Driver
{
    public partial struct PictureUfoS : IPictureUfoS
    {
        /// <summary>
        /// Only field, so the PictureUfoR layout forms the start of every PictureUfoS and its
        /// pointer can be cast to this type.
        /// </summary>
        private   PictureUfoR _PictureUfoR;

        /// <summary>
        /// Each data property reads and writes the nested PictureUfoR. That struct stores flags and
        /// address in its RealUfo part, and picture, size and type in its PictureNess part.
        /// </summary>
        public   sbyte        flags
        {
            get { return _PictureUfoR.flags; }
            set {   _PictureUfoR.flags = value; }
        }

        public unsafe sbyte* address
        {
            get { return _PictureUfoR.address; }
            set {   _PictureUfoR.address =  value; }
        }

        public unsafe sbyte* picture
        {
            get { return _PictureUfoR.picture; }
            set {   _PictureUfoR.picture =  value; }
        }

        public   uint        size
        {
            get { return _PictureUfoR.size; }
            set {   _PictureUfoR.size = value; }
        }

        public   sbyte        type
        {
            get { return _PictureUfoR.type; }
            set {   _PictureUfoR.type = value; }
        }

        /// <summary>
        /// Pointer to the picture descriptor part of the nested PictureUfoR. It has no setter, so
        /// that part changes only through the picture, size and type properties or through the
        /// returned pointer.
        /// </summary>
        public unsafe PictureNess* PictureNess
        {
            get { return _PictureUfoR.PictureNess; }
        }

        /// <summary>
        /// Builds a PictureUfoS_ rather than a PictureUfoR_, so the returned pointer maps back to
        /// the subclass and its string-based overrides.
        /// </summary>
        public unsafe static PictureUfoS* @new(sbyte* m ,PicDesc pic ,sbyte copy) { return new PictureUfoS_(  m,  pic,  copy)._; }
        public unsafe static PictureUfoS* @new(sbyte* m ,PicDesc pic ,sbyte copy ,Clarion.RefWraps.IClaReference o) { return new PictureUfoS_(  m,  pic,  copy,  o)._; }
        public   void delete () { That.delete() ; }

        /// <summary>
        /// Same address as the nested PictureUfoR, reinterpreted as a PictureUfoS pointer.
        /// </summary>
        public unsafe PictureUfoS* _
        {
            get { return  (PictureUfoS*) this._PictureUfoR._; }
        }

        /// <summary>
        /// Looks the object up by this address and casts it to PictureUfoS_; a plain PictureUfoR_
        /// registered there makes the cast throw.
        /// </summary>
        private unsafe PictureUfoS_ That
        {
            get { return (PictureUfoS_)__Cla_Class.This((ulong) this._); }
        }

        /// <summary>
        /// Unboxes o as PictureUfoS, so a boxed PictureUfoR, any other type, or null throws instead
        /// of returning false.
        /// </summary>
        public  override bool Equals(object o)
        {
            return Cla.Same(this, (PictureUfoS)o);
        }

        /// <summary>
        /// Hash code comes from the managed object's Hash, matching the Hash forwarder.
        /// </summary>
        public  override int GetHashCode()
        {
            return That.Hash();
        }

        /// <summary>
        /// Every method below forwards unchanged to PictureUfoS_. For example, Assign(double) there
        /// pushes the number and pops it into the picture's string storage.
        /// </summary>
        public   void error (int i) { That.error(i) ; }
        public unsafe void Assign (sbyte* s) { That.Assign( s) ; }
        public unsafe void String (sbyte* s ,uint max) { That.String( s,  max) ; }
        public   int Distinct (double s) { return That.Distinct( s) ; }
        public   int Distinct (int l) { return That.Distinct( l) ; }
        public   int Distinct (ref  Ufo u) { return That.Distinct( ref  u) ; }
        public unsafe Ufo* Clone (sbyte value) { return That.Clone( value) ; }
        public   int Distincts (double s) { return That.Distincts( s) ; }
        public unsafe void Init (sbyte* m ,uint size ,sbyte copy) { That.Init( m,  size,  copy) ; }
        public   uint Type () { return That.Type() ; }
        public   void ToMem (ref  vmem v) { That.ToMem( ref  v) ; }
        public   void FromMem (ref  vmem v) { That.FromMem( ref  v) ; }
        public   void OldFromMem (ref  vmem v) { That.OldFromMem( ref  v) ; }
        public   void Pop () { That.Pop() ; }
        public   void Push () { That.Push() ; }
        public   void DPop () { That.DPop() ; }
        public   void DPush () { That.DPush() ; }
        public   double Real () { return That.Real() ; }
        public   int Long () { return That.Long() ; }
        public   void Free () { That.Free() ; }
        public   void Clear (sbyte c) { That.Clear( c) ; }
        public unsafe sbyte* Address () { return That.Address() ; }
        public   void Assign (int n) { That.Assign( n) ; }
        public   void Assign (double n) { That.Assign( n) ; }
        public   void Assign (ref  Ufo u) { That.Assign( ref  u) ; }
        public unsafe VarUfo* AClone (sbyte copy) { return That.AClone( copy) ; }
        public unsafe Ufo* Select (uint t) { return That.Select( t) ; }
        public unsafe Ufo* Select (uint t ,uint u) { return That.Select( t, u) ; }
        public unsafe Ufo* Designate (uint t) { return That.Designate( t) ; }
        public   uint Max () { return That.Max() ; }
        public   uint Size () { return That.Size() ; }
        public   uint BaseType () { return That.BaseType() ; }
        public   int DistinctU (ref  Ufo u) { return That.DistinctU( ref  u) ; }
        public   int Distincts (ref  Ufo u) { return That.Distincts( ref  u) ; }
        public   int Distincts (int l) { return That.Distincts( l) ; }
        public   int Cleared () { return That.Cleared() ; }
        public   int Null () { return That.Null() ; }
        public   void OEMANSITRANS () { That.OEMANSITRANS() ; }
        public   void ANSIOEMTRANS () { That.ANSIOEMTRANS() ; }
        public   void Bind () { That.Bind() ; }
        public   void Add (ref  Ufo u) { That.Add( ref  u) ; }
        public   void Divide (ref  Ufo u) { That.Divide( ref  u) ; }
        public   int Hash () { return That.Hash() ; }
        public unsafe void SetAddress (sbyte* m) { That.SetAddress( m) ; }
        public unsafe int Match (ClassDesc* cd ,int n) { return That.Match( cd,  n) ; }
        public   int Identical (ref  VarUfo v) { return That.Identical( ref  v) ; }
        public unsafe uint Store (void* p) { return That.Store( p) ; }
    }
}
