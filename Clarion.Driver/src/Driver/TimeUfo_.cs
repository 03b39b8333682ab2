/*
 * Wraps a 4-byte time field. Assign converts an integer with Cla.storebttime and writes it to the
 * bound memory. Long decodes the memory with Cla.loadbttime unless a reference object is attached,
 * in which case it returns Convert.ToInt32 of that object's Value. The constructors chain through
 * the protected one and then Init at width 4. The _ property recasts the inherited an pointer.
 */
namespace Clarion.Driver {
    using Clarion;
    using Clarion.RefWraps;
    
    
    public class TimeUfo_ : LongUfo_ {
        
        public unsafe TimeUfo* _ {
            get {
                return ((TimeUfo*)(this.an));
            }
        }
        
        /// <summary>
        /// Passes the native record size and the optional reference object to the base; each public
        /// constructor runs this before Init.
        /// </summary>
        protected unsafe TimeUfo_(IClaReference o) : 
                base(sizeof(TimeUfo), o) {
        }
        
        public unsafe TimeUfo_(sbyte* m, sbyte copy) : 
                this(null) {
            this.Init(m, 4, copy);
        }
        
        public unsafe TimeUfo_(sbyte* m, sbyte copy, IClaReference o) : 
                this(o) {
            this.Init(m, 4, copy);
        }
        
        /// <summary>
        /// The clone shares the same address and reference object; only copy is passed on to
        /// TimeUfo.@new.
        /// </summary>
        public override unsafe VarUfo* AClone(sbyte copy) {
            return ((VarUfo*)(TimeUfo.@new(this._->address, copy, this.@object)));
        }
        
        public override unsafe void Assign(int l) {
            *((int*)(this._->address)) = Cla.storebttime(l);
        }
        
        /// <summary>
        /// A zero or negative way stores 0; a positive way writes a fixed constant directly,
        /// without passing it through storebttime.
        /// </summary>
        public override unsafe void Clear(sbyte way) {
            if ((way <= 0)) {
                *((int*)(this._->address)) = 0;
                return;
            }
            *((int*)(this._->address)) = 389757795;
        }
        
        public override unsafe int Long() {
            // The reference object takes precedence over memory, so writes made by Assign are not
            // seen here while one is attached.
            if ((this.@object != null)) {
                return System.Convert.ToInt32(@object.Value);
            }
            return Cla.loadbttime(*((int*)(this._->address)));
        }
        
        public override uint Size() {
            return 4;
        }
        
        public override uint Type() {
            return (uint)TypeKind.TYP_BTIME;
        }
    }
}
