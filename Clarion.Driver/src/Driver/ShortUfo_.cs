/*
 * Handles a 16-bit signed field. Assign narrows an int to short and writes it, and Long
 * sign-extends the stored short back to int. Store copies the two raw bytes to a caller buffer and
 * returns 2. Clear picks zero, the short minimum or the short maximum from the sign of way. A
 * reference object given at construction overrides memory when Long is called.
 */
namespace Clarion.Driver {
    using Clarion;
    using Clarion.RefWraps;
    
    
    public class ShortUfo_ : LongUfo_ {
        
        public unsafe ShortUfo* _ {
            get {
                return ((ShortUfo*)(this.an));
            }
        }
        
        protected unsafe ShortUfo_(IClaReference o) : 
                base(sizeof(ShortUfo), o) {
        }
        
        public unsafe ShortUfo_(sbyte* m, sbyte copy) : 
                this(null) {
            this.Init(m, 2, copy);
        }
        
        public unsafe ShortUfo_(sbyte* m, sbyte copy, IClaReference o) : 
                this(o) {
            this.Init(m, 2, copy);
        }
        
        public override unsafe VarUfo* AClone(sbyte copy) {
            return ((VarUfo*)(ShortUfo.@new(this._->address, copy, this.@object)));
        }
        
        /// <summary>
        /// In the default unchecked context the cast keeps the low 16 bits: 70000 becomes 4464 and
        /// 40000 becomes -25536.
        /// </summary>
        public override unsafe void Assign(int l) {
            *((short*)(this._->address)) = ((short)(l));
        }
        
        /// <summary>
        /// The three cases give the full short range: 0 gives zero, negative gives the minimum and
        /// positive gives the maximum.
        /// </summary>
        public override unsafe void Clear(sbyte way) {
            if ((way == 0)) {
                *((short*)(this._->address)) = 0;
                return;
            }
            if ((way < 0)) {
                *((short*)(this._->address)) = -32768;
                return;
            }
            *((short*)(this._->address)) = 32767;
        }
        
        public override unsafe int Long() {
            if ((this.@object != null)) {
                // The attached object's Value is cast to short before widening to int, which
                // sign-extends it.
                return ((short)@object.Value);
            }
            return *((short*)(this._->address));
        }
        
        public override uint Size() {
            return 2;
        }
        
        public override uint Type() {
            return (uint)TypeKind.TYP_SHORT;
        }
        
        /// <summary>
        /// Copies exactly two bytes and returns the count written.
        /// </summary>
        public override unsafe uint Store(void* StoreTo) {
            *((short*)(StoreTo)) = *((short*)(this._->address));
            return 2;
        }
    }
}
