/*
 * Every incoming value ends up in Assign(double), and every outgoing one starts from Real(). This
 * covers the integer and Ufo overloads, the decimal-stack and general-stack transfers, and Long.
 * Because both methods are virtual, a subclass such as FloatUfo_ changes the stored format for all
 * those paths by overriding them together with Clear, Size and Store.
 */
using System;
using Clarion.RefWraps;

namespace Clarion.Driver
{
    /// <summary>
    /// A double wrapper; every comparison is done in floating point, and a bound object is read in
    /// place of the memory, while Assign writes to both.
    /// </summary>
    public class RealUfo_ : VarUfo_
    {
        public unsafe RealUfo* _ { get { return (RealUfo*)an; } }

        // *******************************************************************
        //	Constructor
        //
        // *******************************************************************
        protected unsafe RealUfo_(IClaReference o)
        {
			@const(sizeof(RealUfo), o);
        }

        protected unsafe RealUfo_(int nSize, IClaReference o)
        {
			@const(nSize, o);
        }

        public unsafe RealUfo_(sbyte * m, sbyte copy) : this(null) {
			this.Init(m, 8, copy);
		}
		public unsafe RealUfo_(sbyte * m, sbyte copy, IClaReference o) : this(o) {
			this.Init(m, 8, copy);
		}
		public override unsafe /*virtual*/  VarUfo * AClone(sbyte copy) {
			return (VarUfo*)(RealUfo.@new(_->address, copy, @object));
		}

		/// <summary>
		/// Writes to memory, and to the bound object when there is one.
		/// </summary>
		public override unsafe /*virtual*/  void Assign(double d) {
			*((double *)(_->address)) = d;
			if (@object != null) {
				@object.Value = d;
			}
		}

		public override void Assign(int l) {
			Assign((double)l);
		}

		public override void Assign(ref Ufo u) {
			Assign(u.Real());
		}

		public override uint BaseType() {
			return ((uint)TypeKind.TYP_REAL);
		}

		/// <summary>
		/// A way of 0 stores zero, a negative way stores a large negative bound, and a positive way
		/// stores the matching positive bound. Only memory is written.
		/// </summary>
		public override unsafe /*virtual*/  void Clear(sbyte way) {
			if (way == 0) {
				*((double *)(_->address)) = 0.0; return;
			}
			else if (way < 0) {
				*((double *)(_->address)) = -1.79769313486231E+308; return;
			}
			*((double *)(_->address)) = 1.79769313486231E+308;
		}

		public override int Distincts(int l) {
			return(Distinct((double) l));
		}

		public override int Distincts(ref Ufo u) {
			return(Distinct(u.Real()));
		}

		public override /*virtual*/  void DPop() {
			Assign(Cla.DPopReal());
		}

		public override /*virtual*/  void DPush() {
			Cla.DPushReal(Real());
		}

		/// <summary>
		/// Rounds the double from Real through Cla.lroundd, so a bound object's value is used when
		/// there is one.
		/// </summary>
		public override /*virtual*/  int Long() {
			return(Cla.lroundd(Real()));
		}

		/// <summary>
		/// Returns 1 only when Distinct finds no difference from 0.0.
		/// </summary>
		public override int Null() {
			if (Distinct((double)0) != 0) {
				return (0);
			}
			return (1);
		}
		public override void Pop() {
			Assign(Cla.PopReal());
		}

		public override void Push() {
			Cla.PushReal(Real());
		}

		public override unsafe /*virtual*/  double Real() {
			if (@object != null) {
				return ((Double)@object.Value);
			}
			return (*((double *)_->address));
		}
		public override uint Size() {
			return 8;
		}

		public override uint Type() {
			return ((uint)TypeKind.TYP_REAL);
		}



		/// <summary>
		/// Copies the 8 bytes from memory rather than from a bound object, and returns the number
		/// of bytes written.
		/// </summary>
		public override unsafe /*virtual*/  uint Store(void * StoreTo) {
			*((double *)StoreTo) = *((double *)(_->address));
			return(8);
		}
    }
}
