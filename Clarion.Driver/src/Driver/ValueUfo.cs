/*
 * Holds one scalar value of several kinds. The struct starts with a Ufo part, then keeps a long, a
 * real, a string descriptor, a decimal buffer pointer, a VARIANT pointer, a ushort string pointer
 * and a type tag. The @new overloads pick the starting kind from the argument type and return the
 * unmanaged pointer of a new ValueUfo_. Every method resolves this struct's address to that
 * managed object through __Cla_Class.This and forwards, so the conversions in ValueUfo_ and its
 * subclasses decide which slot is filled.
 */
#pragma warning disable 109

namespace Clarion.Driver
{
    public partial struct ValueUfo : IValueUfo
    {
        /// <summary>
        /// First field, so the Ufo address doubles as the ValueUfo address that _ returns.
        /// </summary>
        private   Ufo        Ufo;
        private   int        _l;
        private   double        _r;
        private   StrDesc    _s;
        private unsafe sbyte* _d;
        /// <summary>
        /// v and b are plain public fields, which lets ValueUfo_.Pop pass them by ref to
        /// Cla.PopVariantQuery and Cla.PopBStringQuery; a property could not be passed that way.
        /// </summary>
        public unsafe VARIANT*  v;
        public unsafe ushort*   b;
        /// <summary>
        /// Tag naming the current kind; ValueUfo_.Type and BaseType return it unchanged.
        /// </summary>
        private   sbyte        _type;
        public   sbyte        flags
        {
            get { return this.Ufo.flags; }
            set {   this.Ufo.flags = value; }
        }

        public unsafe sbyte* d
        {
            get { return _d; }
            set {   _d = value; }
        }

        public   sbyte        type
        {
            get { return _type; }
            set {   _type = value; }
        }

        /// <summary>
        /// The overload sets the start state. No argument gives long 0, int gives a long, and
        /// double gives a real. sbyte* pushes a C string on the Cla stack and pops it back, ushort*
        /// stores a cloned string, and ref VARIANT goes to the matching ValueUfo_ constructor.
        /// </summary>
        public unsafe static ValueUfo* @new() { return new ValueUfo_()._; }
        public unsafe static ValueUfo* @new(int lo) { return new ValueUfo_(  lo)._; }
        public unsafe static ValueUfo* @new(double dou) { return new ValueUfo_(  dou)._; }
        public unsafe static ValueUfo* @new(sbyte* str) { return new ValueUfo_(  str)._; }
        public unsafe static ValueUfo* @new(ushort* bs) { return new ValueUfo_(  bs)._; }
        public unsafe static ValueUfo* @new(ref  VARIANT va) { return new ValueUfo_( ref  va)._; }
        public   void delete () { That.delete() ; }

        public unsafe ValueUfo* _
        {
            get { return  (ValueUfo*) this.Ufo._; }
        }

        /// <summary>
        /// Maps this address to its managed ValueUfo_; the subclass found there, such as
        /// StrValueUfo_, supplies any overrides.
        /// </summary>
        private unsafe ValueUfo_ That
        {
            get { return (ValueUfo_)__Cla_Class.This((ulong) this._); }
        }

        /// <summary>
        /// o must box a ValueUfo; any other type, or null, throws during unboxing.
        /// </summary>
        public  override bool Equals(object o)
        {
            return Cla.Same(this, (ValueUfo)o);
        }

        public  override int GetHashCode()
        {
            return That.Hash();
        }

        /// <summary>
        /// Each method below forwards unchanged to ValueUfo_, where Address returns null and Size
        /// returns 0.
        /// </summary>
        public   void error (int i) { That.error(i) ; }
        public unsafe void Assign (sbyte* s) { That.Assign( s) ; }
        public unsafe void String (sbyte* s ,uint max) { That.String( s,  max) ; }
        public   int Distinct (double s) { return That.Distinct( s) ; }
        public   int Distinct (int l) { return That.Distinct( l) ; }
        public   int Distinct (ref  Ufo u) { return That.Distinct( ref  u) ; }
        public unsafe Ufo* Clone (sbyte value) { return That.Clone( value) ; }
        public   int Distincts (double s) { return That.Distincts( s) ; }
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
    }
}
