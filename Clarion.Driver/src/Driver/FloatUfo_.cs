/*
 * Narrows the real wrapper to a 4-byte float. Storage is initialised at 4 bytes, writes and clears
 * store floats, and Real widens either the stored float or the bound object's value to double.
 */
using Clarion.RefWraps;

namespace Clarion.Driver
{
    public class FloatUfo_ : RealUfo_
    {
        public unsafe FloatUfo* _ { get { return (FloatUfo*)an; } }

        // *******************************************************************
        //	Constructor
        //
        // *******************************************************************
        protected unsafe FloatUfo_(IClaReference o) : base(sizeof(FloatUfo), o) { }

		public unsafe FloatUfo_(sbyte * m, sbyte copy) : this(null) {
			this.Init(m, 4, copy);
		}
		public unsafe FloatUfo_(sbyte * m, sbyte copy, IClaReference o) : this(o) {
			this.Init(m, 4, copy);
		}
		public override unsafe /*virtual*/  VarUfo * AClone(sbyte copy) {
			return (VarUfo*)(FloatUfo.@new(_->address, copy, @object));
		}

		/// <summary>
		/// The double is narrowed to float, and only memory is written here.
		/// </summary>
		public override unsafe /*virtual*/  void Assign(double d) {
			*((float *)(_->address)) = (float) d;
		}

		/// <summary>
		/// A way of 0 stores zero, a negative way stores the lowest float, and a positive way
		/// stores the highest.
		/// </summary>
		public override unsafe /*virtual*/  void Clear(sbyte way) {
			if (way == 0) {
				*((float *)(_->address)) = (float) 0.0; return;
			}
			else if (way < 0) {
				*((float *)(_->address)) = float.MinValue; return;
			}
			*((float *)(_->address)) = float.MaxValue;
		}

		public override unsafe /*virtual*/  double Real() {
			if (@object  != null) {
				return ((float) @object.Value);
			}
			return (*((float *)(_->address)));
		}
		public override uint Size() {return 4;}

		public override uint Type() {
			return ((uint)TypeKind.TYP_FLOAT);
		}


		/// <summary>
		/// Copies the 4 bytes from memory and returns the count written.
		/// </summary>
		public override unsafe /*virtual*/  uint Store(void * StoreTo) {
			*((float *)StoreTo) = *((float *)(_->address));
			return(4);
		}
    }
}
