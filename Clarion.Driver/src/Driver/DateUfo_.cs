/*
 * Wraps a 4-byte date field. Assign converts the given integer with Cla.storebtdate and writes it
 * to the bound memory. Long either reads that memory back through Cla.loadbtdate or, when a
 * reference object is attached, returns its Value instead. The public constructors chain to the
 * protected one and then bind the memory with Init at width 4. The _ property reinterprets the
 * inherited an pointer so each member reaches the field address.
 */
namespace Clarion.Driver {
    using Clarion;
    using Clarion.RefWraps;
    
    
    public class DateUfo_ : LongUfo_ {
        
        public unsafe DateUfo* _ {
            get {
                return ((DateUfo*)(this.an));
            }
        }
        
        /// <summary>
        /// Hands the native record size and the optional reference object to the base; both public
        /// constructors run this before Init.
        /// </summary>
        protected unsafe DateUfo_(IClaReference o) : 
                base(sizeof(DateUfo), o) {
        }
        
        public unsafe DateUfo_(sbyte* m, sbyte copy) : 
                this(null) {
            this.Init(m, 4, copy);
        }
        
        public unsafe DateUfo_(sbyte* m, sbyte copy, IClaReference o) : 
                this(o) {
            this.Init(m, 4, copy);
        }
        
        /// <summary>
        /// The clone points at the same memory and carries the same reference object; only the copy
        /// flag is left to DateUfo.@new.
        /// </summary>
        public override unsafe VarUfo* AClone(sbyte copy) {
            return ((VarUfo*)(DateUfo.@new(this._->address, copy, this.@object)));
        }
        
        public override unsafe void Assign(int l) {
            *((int*)(this._->address)) = Cla.storebtdate(l);
        }
        
        /// <summary>
        /// A zero or negative way stores 0; a positive way writes a fixed constant straight to
        /// memory without passing it through storebtdate.
        /// </summary>
        public override unsafe void Clear(sbyte way) {
            if ((way <= 0)) {
                *((int*)(this._->address)) = 0;
                return;
            }
            *((int*)(this._->address)) = 655297567;
        }
        
        public override unsafe int Long() {
            // An attached reference object takes precedence over the bound memory, and its Value
            // goes through Convert.ToInt32.
            if ((this.@object != null)) {
                return System.Convert.ToInt32(@object.Value);
            }
            return Cla.loadbtdate(*((int*)(this._->address)));
        }
        
        public override uint Size() {
            return 4;
        }
        
        public override uint Type() {
            return (uint)TypeKind.TYP_BDATE;
        }
    }
}
