/*
 * LongUfo_ implements a variable holding a 32-bit signed integer at address. It reads through Long
 * and writes through Assign(int), and routes every other conversion, comparison and stack
 * operation through those two. ByteUfo_ therefore only overrides them to change the width.
 * Comparisons with another value dispatch on that value's base type in Distincts(ref Ufo).
 */
namespace Clarion.Driver
{
    using System;
    using System.Runtime.InteropServices;

    public class LongUfo_ : VarUfo_
    {


        public override unsafe VarUfo* AClone(sbyte copy)
        {
            return (VarUfo*) LongUfo.@new(this.@_->address, copy, base.@object);
        }
        /// <summary>
        /// The cast truncates toward zero: 2.9 stores 2 and -2.9 stores -2.
        /// </summary>
        public override void Assign(double d)
        {
            this.Assign((int) d);
        }
        public override unsafe void Assign(int l)
        {
            *((int*) this.@_->address) = l;
        }
        public override void Assign(ref Ufo u)
        {
            this.Assign(u.Long());
        }
        public override uint BaseType()
        {
            return (uint)TypeKind.TYP_LONG;
        }
        /// <summary>
        /// A zero way clears to 0, a negative way to int.MinValue and a positive way to
        /// int.MaxValue, the lowest and highest values of the type.
        /// </summary>
        public override unsafe void Clear(sbyte way)
        {
            if (way == 0)
            {
                *((int*) this.@_->address) = 0;
            }
            else if (way < 0)
            {
                *((int*) this.@_->address) = int.MinValue;
            }
            else
            {
                *((int*) this.@_->address) = 0x7fffffff;
            }
        }

        /// <summary>
        /// After the equality test, num &lt; l gives -1 and anything else gives 1. For example, a
        /// Long() of 7 against 3 returns 1.
        /// </summary>
        public override int Distincts(int l)
        {
            int num = this.Long();
            if (num == l)
            {
                return 0;
            }
            if (num <= l)
            {
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// Chooses how to compare by the other value's base type: strings and longs compare as ints
        /// via u.Long(), decimals and pictures go through the decimal stack, and reals compare as
        /// doubles. BaseType here returns TYP_LONG, so the TYP_STRING case takes the integer path
        /// unless a subclass reports TYP_PICTURE. Any other base type reaches assert(0) and then
        /// returns 0.
        /// </summary>
        public override int Distincts(ref Ufo u)
        {
            switch (((TypeKind)u.BaseType()))
            {
                case TypeKind.TYP_STRING:
                    if (this.BaseType() != (uint)TypeKind.TYP_PICTURE)
                    {
                        return this.Distinct(u.Long());
                    }
                    this.Push();
                    u.Push();
                    return Cla.StackCompare();
                case TypeKind.TYP_LONG:
                    return this.Distinct(u.Long());

                case TypeKind.TYP_DECIMAL:
                case TypeKind.TYP_PICTURE:
                    this.DPush();
                    u.DPush();
                    return Cla.DecDistinct();

                case TypeKind.TYP_REAL:
                    return this.Distinct(u.Real());
            }
            assert(0);
            return 0;
        }

        public override void DPop()
        {
            this.Assign(Cla.DPopLong());
        }
        public override void DPush()
        {
            Cla.DPushLong(this.Long());
        }
        /// <summary>
        /// When Value is a double, Convert.ToInt32 rounds it to the nearest int, with halves going
        /// to even, and throws on overflow.
        /// </summary>
        public override unsafe int Long()
        {
            if (this.@object != null)
            {
                return Convert.ToInt32(this.@object.Value);
            }
            return *((int*) this.@_->address);
        }
        /// <summary>
        /// Returns 1 only when the value is zero.
        /// </summary>
        public override int Null()
        {
            if (this.Long() != 0)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Cla.lroundd rounds the popped real before the int store, unlike Assign(double), which
        /// truncates.
        /// </summary>
        public override void Pop()
        {
            this.Assign(Cla.lroundd(Cla.PopReal()));
        }

        public override void Push()
        {
            Cla.PushLong(this.Long());
        }

        public override double Real()
        {
            return this.Long();
        }

        public override uint Size()
        {
            return 4;
        }

        public override uint Type()
        {
            return (uint)TypeKind.TYP_LONG;
        }

        public override unsafe uint Store(void* StoreTo)
        {
            *((int*) StoreTo) = *((int*) this.@_->address);
            return 4;
        }

        public unsafe LongUfo* @_
        {
            get { return (LongUfo*)an; }
        }
        /// <summary>
        /// Uses sizeof(LongUfo) for the struct this object sets up. The overload that takes a size
        /// lets ByteUfo_ pass its own.
        /// </summary>
        protected unsafe LongUfo_(Clarion.RefWraps.IClaReference o)
        {
            this.@const(sizeof(LongUfo), o);
        }
        protected unsafe LongUfo_(int nSize, Clarion.RefWraps.IClaReference o)
        {
            this.@const(nSize, o);
        }
        public unsafe LongUfo_(sbyte* m, sbyte copy) : this(null)
        {
            this.Init(m, 4, copy);
        }

        public unsafe LongUfo_(sbyte* m, sbyte copy, Clarion.RefWraps.IClaReference o) : this(o)
        {
            this.Init(m, 4, copy);
        }
    }
}
