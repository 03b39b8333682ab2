/*
 * Gives a string-valued ValueUfo a struct face. The only field is a ValueUfo, and every property
 * passes through it: l, r and s are read-only pointers, while d, v, b and type can be written.
 * @new creates a StrValueUfo_ and returns its unmanaged pointer; the no-argument form starts as an
 * empty string. Each method turns this struct's address into the managed StrValueUfo_ with
 * __Cla_Class.This and forwards there, so the string-specific overrides in StrValueUfo_ take
 * effect.
 */
#pragma warning disable 109

namespace Clarion.Driver
{
    public partial struct StrValueUfo : IStrValueUfo
    {
        /// <summary>
        /// Sole field, whose address the _ property casts to StrValueUfo*.
        /// </summary>
        private   ValueUfo    ValueUfo;
        public   sbyte        flags
        {
            get { return this.ValueUfo.flags; }
            set {   this.ValueUfo.flags = value; }
        }

        /// <summary>
        /// l, r and s have getters only, so callers change the long, real or string descriptor
        /// through the returned pointer rather than by replacing it.
        /// </summary>
        public unsafe int* l
        {
            get { return this.ValueUfo.l; }
        }

        public unsafe double* r
        {
            get { return this.ValueUfo.r; }
        }

        public unsafe StrDesc* s
        {
            get { return this.ValueUfo.s; }
        }

        /// <summary>
        /// StrValueUfo_.Free passes d to mem.free when type is TYP_DECIMAL. ValueUfo_.DPop fills it
        /// from mem.alloc.
        /// </summary>
        public unsafe sbyte* d
        {
            get { return this.ValueUfo.d; }
            set {   this.ValueUfo.d = value; }
        }

        public unsafe VARIANT* v
        {
            get { return this.ValueUfo.v; }
            set {   this.ValueUfo.v = value; }
        }

        public unsafe ushort* b
        {
            get { return this.ValueUfo.b; }
            set {   this.ValueUfo.b = value; }
        }

        /// <summary>
        /// Tag that Free and Pop consult or set to record what the value currently holds.
        /// </summary>
        public   sbyte        type
        {
            get { return this.ValueUfo.type; }
            set {   this.ValueUfo.type = value; }
        }

        /// <summary>
        /// The parameterless form yields an empty string, with a null text pointer and length 0;
        /// the other overload passes s to the StrValueUfo_ constructor.
        /// </summary>
        public unsafe static StrValueUfo* @new() { return new StrValueUfo_()._; }
        public unsafe static StrValueUfo* @new(sbyte* s) { return new StrValueUfo_(  s)._; }
        public   void delete () { That.delete() ; }

        public unsafe StrValueUfo* _
        {
            get { return  (StrValueUfo*) this.ValueUfo._; }
        }

        /// <summary>
        /// Finds the managed StrValueUfo_ registered under this address; a different class
        /// registered there makes the cast throw.
        /// </summary>
        private unsafe StrValueUfo_ That
        {
            get { return (StrValueUfo_)__Cla_Class.This((ulong) this._); }
        }

        /// <summary>
        /// o must box a StrValueUfo; anything else, null included, throws during unboxing.
        /// </summary>
        public  override bool Equals(object o)
        {
            return Cla.Same(this, (StrValueUfo)o);
        }

        public  override int GetHashCode()
        {
            return That.Hash();
        }

        /// <summary>
        /// All methods below forward unchanged to StrValueUfo_. For instance, Assign(int) there
        /// pushes the number onto the Cla stack and pops it back as a string.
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
