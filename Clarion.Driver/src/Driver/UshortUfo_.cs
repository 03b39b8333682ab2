/*
 * Handles a 16-bit unsigned field. Assign narrows an int to ushort, and Long zero-extends the
 * stored value, so results run from 0 to 65535. Clear writes 0 or all ones depending on way. Store
 * copies the two raw bytes to a caller buffer and returns 2. A reference object given at
 * construction replaces memory as the source for Long.
 */
namespace Clarion.Driver {
    using Clarion;
    using Clarion.RefWraps;
    
    
    public class UshortUfo_ : LongUfo_ {
        
        public unsafe UshortUfo* _ {
            get {
                return ((UshortUfo*)(this.an));
            }
        }
        
        protected unsafe UshortUfo_(IClaReference o) : 
                base(sizeof(UshortUfo), o) {
        }
        
        public unsafe UshortUfo_(sbyte* m, sbyte copy) : 
                this(null) {
            this.Init(m, 2, copy);
        }
        
        public unsafe UshortUfo_(sbyte* m, sbyte copy, IClaReference o) : 
                this(o) {
            this.Init(m, 2, copy);
        }
        
        public override unsafe VarUfo* AClone(sbyte copy) {
            return ((VarUfo*)(UshortUfo.@new(this._->address, copy, this.@object)));
        }
        
        /// <summary>
        /// Only the low 16 bits are kept: -1 becomes 65535 and 70000 becomes 4464.
        /// </summary>
        public override unsafe void Assign(int l) {
            *((ushort*)(this._->address)) = ((ushort)(l));
        }
        
        /// <summary>
        /// An unsigned field has no value below zero, so a negative way also stores 0. A positive
        /// way writes 65535 through a short pointer: as a short that is -1, whose bit pattern Long
        /// reads back as 65535.
        /// </summary>
        public override unsafe void Clear(sbyte way) {
            if ((way <= 0)) {
                *((short*)(this._->address)) = 0;
                return;
            }
            *((short*)(this._->address)) = unchecked(((short)(65535)));
        }
        
        public override unsafe int Long() {
            if ((this.@object != null)) {
                // The Value is cast to ushort, so widening to int never yields a negative result.
                return ((ushort)@object.Value);
            }
            return *((ushort*)(this._->address));
        }
        
        public override uint Type() {
            return (uint)TypeKind.TYP_USHORT;
        }
        
        /// <summary>
        /// Writes two bytes at StoreTo and returns that byte count.
        /// </summary>
        public override unsafe uint Store(void* StoreTo) {
            *((ushort*)(StoreTo)) = *((ushort*)(this._->address));
            return 2;
        }
    }
}
