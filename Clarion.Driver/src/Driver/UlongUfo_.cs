/*
 * Holds a 4-byte unsigned value on top of the decimal wrapper, with storage fixed at 4 bytes and
 * precision 0. Memory is read as int or uint depending on the call, and DPush, DPop and Store move
 * the raw 32 bits rather than decimal digits.
 */
using Clarion.RefWraps;
namespace Clarion.Driver
{
  public class UlongUfo_ : DecimalUfo_
  {
    public unsafe UlongUfo* _ { get { return(UlongUfo*)an; } }
    protected unsafe UlongUfo_(IClaReference o) : base(sizeof(UlongUfo), o) { }

    public unsafe UlongUfo_(sbyte * m, sbyte copy) : this(null) {
			this.Init(m, 4, copy);
			_->prec = 0;
			_->size = 4;
		}
		public unsafe UlongUfo_(sbyte * m, sbyte copy, IClaReference o) : this(o) {
			this.Init(m, 4, copy);
			_->prec = 0;
			_->size = 4;
		}
		public override unsafe  VarUfo * AClone(sbyte copy) {
			return (VarUfo*)(UlongUfo.@new(_->address, copy, @object));
		}

		public override unsafe  void Assign(int l) {*((int *)_->address) = l;}

		/// <summary>
		/// A positive way sets all 32 bits, the largest unsigned value, while zero or a negative
		/// way stores 0.
		/// </summary>
		public override unsafe  void Clear(sbyte way) {
			if (way > 0) {
				*((int *)_->address) = -1; return;
			}
			*((int *)_->address) = 0;
		}

		public override unsafe  void DPop() {
			*((int *)_->address) = (int)(Cla.DPopUlong());
		}

		public override unsafe  void DPush() {
			Cla.DPushULong(*((uint *)_->address));
		}

		public override unsafe  int Long() {
			if (@object  != null) {
				// Converts the bound value to 64 bits and keeps the low 32, so 4294967295 becomes
				// -1.
				return(unchecked((int)System.Convert.ToInt64(@object.Value)));
			}
			return(*((int *)_->address));
		}

		public override unsafe  double Real() {
			if (@object  != null) {
				return(System.Convert.ToUInt32(@object.Value));
			}
			// Memory is read unsigned here, so bits that Long returns as -1 give 4294967295.0.
			return *((uint *)_->address);
		}

		public override uint Type() {
			return ((uint)TypeKind.TYP_ULONG);
		}


		public override unsafe  uint Store(void * StoreTo) {
			*((int *)StoreTo) = (int)(*((uint *)_->address));
			return(4);
		}
 }
}
