/*
 * Presents a picture-formatted value as a struct made of a RealUfo part followed by a PictureNess
 * part. flags and address are read and written through the first part, and picture, size and type
 * through the second. All behaviour lives in a managed PictureUfoR_ object. Every method reaches
 * it through That, which hands the struct's own address, taken from _RealUfo, to __Cla_Class.This.
 * Instances come from @new, which builds a PictureUfoR_ and returns its unmanaged pointer, and are
 * released with delete.
 */
#pragma warning disable 109

namespace Clarion.Driver
{
    public partial struct PictureUfoR : IPictureUfoR
    {
        /// <summary>
        /// Leading part of the layout. Its _ pointer is cast to PictureUfoR*, which treats the
        /// RealUfo part as starting where the whole struct starts.
        /// </summary>
        private   RealUfo    _RealUfo;
        /// <summary>
        /// Holds the values behind the picture, size and type properties.
        /// </summary>
        public   PictureNess _PictureNess;

        /// <summary>
        /// flags and address pass straight through to the RealUfo part; no checks are made on the
        /// values written.
        /// </summary>
        public   sbyte        flags
        {
            get { return _RealUfo.flags; }
            set {   _RealUfo.flags = value; }
        }

        public unsafe sbyte* address
        {
            get { return _RealUfo.address; }
            set {   _RealUfo.address =  value; }
        }

        public unsafe sbyte* picture
        {
            get { return _PictureNess.picture; }
            set {   _PictureNess.picture =  value; }
        }

        public   uint        size
        {
            get { return _PictureNess.size; }
            set {   _PictureNess.size = value; }
        }

        public   sbyte        type
        {
            get { return _PictureNess.type; }
            set {   _PictureNess.type = value; }
        }

        /// <summary>
        /// Both overloads construct the managed PictureUfoR_ and return its unmanaged pointer; the
        /// second also passes the reference o to the constructor.
        /// </summary>
        public unsafe static PictureUfoR* @new(sbyte* m ,PicDesc pic ,sbyte copy) { return new PictureUfoR_(  m,  pic,  copy)._; }
        public unsafe static PictureUfoR* @new(sbyte* m ,PicDesc pic ,sbyte copy ,Clarion.RefWraps.IClaReference o) { return new PictureUfoR_(  m,  pic,  copy,  o)._; }
        /// <summary>
        /// Forwards to PictureUfoR_.delete through That, so the address lookup must still succeed
        /// at the time of the call.
        /// </summary>
        public   void delete () { That.delete() ; }

        /// <summary>
        /// Address of this value, obtained from the RealUfo part and reinterpreted as a PictureUfoR
        /// pointer; That looks the managed object up by this address.
        /// </summary>
        public unsafe PictureUfoR* _
        {
            get { return  (PictureUfoR*) this._RealUfo._; }
        }

        /// <summary>
        /// Resolves the managed object registered under this address. If the lookup yields an
        /// object that is not a PictureUfoR_, the cast throws.
        /// </summary>
        private unsafe PictureUfoR_ That
        {
            get { return (PictureUfoR_)__Cla_Class.This((ulong) this._); }
        }

        /// <summary>
        /// Compares with Cla.Same after unboxing o, so o must be a boxed PictureUfoR; any other
        /// type, or null, throws instead of giving false.
        /// </summary>
        public  override bool Equals(object o)
        {
            return Cla.Same(this, (PictureUfoR)o);
        }

        /// <summary>
        /// Uses the managed object's Hash, so the hash code agrees with the Hash forwarder below.
        /// </summary>
        public  override int GetHashCode()
        {
            return That.Hash();
        }

        /// <summary>
        /// From here on each method forwards its arguments unchanged to the same-named member of
        /// PictureUfoR_, so virtual overrides in the object found there decide the actual
        /// behaviour.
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
