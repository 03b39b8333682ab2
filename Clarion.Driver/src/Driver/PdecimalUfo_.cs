/*
 * A PDECIMAL variant of the decimal wrapper. It moves values through the Pdec stack calls and
 * reports TYP_PDECIMAL, which the inherited Clear hands to Cla.ClearDec.
 */
namespace Clarion.Driver
{
  public class PdecimalUfo_ : DecimalUfo_
  {
    public unsafe PdecimalUfo* _ { get { return (PdecimalUfo*)an; } }
    protected unsafe PdecimalUfo_(Clarion.RefWraps.IClaReference o) : base(sizeof(PdecimalUfo), o) { }
    
		/// <summary>
		/// After Init sets up sze bytes, size and precision go into the PdecimalUfo struct's own
		/// fields.
		/// </summary>
		public unsafe PdecimalUfo_(sbyte * m, sbyte sze, sbyte pre, sbyte copy) : this(null) {
			this.Init(m, (uint)sze, copy);
			_->prec = pre;
			_->size = sze;
		}
		public unsafe PdecimalUfo_(sbyte * m, sbyte sze, sbyte pre, sbyte copy, Clarion.RefWraps.IClaReference o) : this(o) {
			this.Init(m, (uint)sze, copy);
			_->prec = pre;
			_->size = sze;
		}
		public override unsafe  VarUfo * AClone(sbyte copy) {
			return (VarUfo*)(PdecimalUfo.@new(_->address, _->size, _->prec, copy, @object));
		}

		public override unsafe  void DPop() {
			Cla.DPopPdec(_->address, (byte)_->size, (byte)_->prec);
		}

		public override unsafe  void DPush() {
			Cla.DPushPdec(_->address, (byte)_->size, (byte)_->prec);
		}

		public override uint Type() {
			return ((uint)TypeKind.TYP_PDECIMAL);
		}
 }
}
