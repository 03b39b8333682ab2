/*
 * Exposes a decimal value kept at a native address through the Ufo interface. Assign, Long, Real,
 * Null, Push and Pop all pass through the runtime's decimal stack, and DPush and DPop move the
 * value using the field's size and precision. When a reference object is bound, DPush rebuilds the
 * memory bytes from the object's value before pushing. In that case DPop parses the popped text
 * into the object instead of writing memory. ToMem and FromMem share one layout: type, size,
 * precision, then the raw bytes.
 */
using System;
using System.Data.SqlTypes;
using System.Globalization;
using Clarion.RefWraps;

namespace Clarion.Driver
{
    public class DecimalUfo_ : VarUfo_
    {
        public unsafe DecimalUfo* _ { get { return (DecimalUfo*)an; } }

        // *******************************************************************
        //	Constructor
        //
        // *******************************************************************
        protected unsafe DecimalUfo_(IClaReference o)
        {
            @const(sizeof(DecimalUfo), o);
        }

        protected unsafe DecimalUfo_(int nSize, IClaReference o)
        {
            @const(nSize, o);
        }

        /// <summary>
        /// Init prepares sze bytes of storage from m as copy directs, and only then are size and
        /// precision recorded in the struct.
        /// </summary>
        public unsafe DecimalUfo_(sbyte* m, sbyte sze, sbyte pre, sbyte copy)
            : this(null)
        {
            this.Init(m, (uint)sze, copy);
            _->prec = pre;
            _->size = sze;
        }

        public unsafe DecimalUfo_(sbyte* m, sbyte sze, sbyte pre, sbyte copy, IClaReference o)
            : this(o)
        {
            this.Init(m, (uint)sze, copy);
            _->prec = pre;
            _->size = sze;
        }
        public override unsafe VarUfo* AClone(sbyte copy)
        {
            return (VarUfo*)(DecimalUfo.@new(_->address, _->size, _->prec, copy, @object));
        }

        /// <summary>
        /// Pushing and then popping the decimal stack lets DPop do the conversion, either to this
        /// field's size and precision or into the bound object.
        /// </summary>
        public override void Assign(double d)
        {
            Cla.DPushReal(d);
            DPop();
        }

        public override void Assign(int l)
        {
            Cla.DPushLong(l);
            DPop();
        }

        public override void Assign(ref Ufo u)
        {
            u.DPush();
            DPop();
        }


        public override uint BaseType()
        {
            return (uint)TypeKind.TYP_DECIMAL;
        }

        /// <summary>
        /// Type() is virtual, so a subclass that inherits Clear passes its own type code to
        /// Cla.ClearDec.
        /// </summary>
        public override unsafe void Clear(sbyte way)
        {
            Cla.ClearDec(_->address, (uint)_->size, (sbyte)Type(), way);
        }
        public override int Distincts(int l)
        {
            this.DPush();
            Cla.DPushLong(l);
            return (Cla.DecDistinct());
        }

        /// <summary>
        /// Long, decimal and picture operands compare on the decimal stack, and a real compares as
        /// a double through the base class. A string is compared with StackCompare after both
        /// values go through Push. Any other kind trips the assert and yields 0.
        /// </summary>
        public override int Distincts(ref Ufo u)
        {
            TypeKind type = (TypeKind)u.BaseType();

            switch (type)
            {
                case TypeKind.TYP_LONG:
                case TypeKind.TYP_DECIMAL:
                case TypeKind.TYP_PICTURE:
                    {
                        this.DPush();
                        u.DPush();
                        return (Cla.DecDistinct());
                    }
                case TypeKind.TYP_REAL:
                    {
                        return (Ufo__Distincts(u.Real()));
                    }
                case TypeKind.TYP_STRING:
                    {
                        this.Push();
                        u.Push();
                        return (Cla.StackCompare());
                    }
                default:
                    assert(0);
                    return 0;
            }
        }

        /// <summary>
        /// With a bound object, the popped value is taken as text of Cla.StackLen2 characters,
        /// parsed and assigned to the object. Without one, DPopDec writes it into memory.
        /// </summary>
        public override unsafe void DPop()
        {
            if (@object != null)
            {
                StrDesc s;

                s.len = (uint)Cla.StackLen2();
                s.str = (sbyte*)mem.alloc(s.len + 1);
                Cla.PopString(s.str, s.len);
                ((byte*)s.str)[s.len] = 0;

                // Convert.ToDecimal parses with the invariant culture's number format.
                decimal d = Convert.ToDecimal(new string(s.str), CultureInfo.InvariantCulture);
                ((ClaDecimal)@object.Value).Assign(new ClaDecimal(-1, -1, d));

                mem.free(s.str);
            }
            else
            {
                Cla.DPopDec(_->address, (byte)_->size, (byte)_->prec);
            }
        }

        public override unsafe void DPush()
        {
            if (@object != null)
            {
                // A buffer this wrapper already owns is freed before a new one of size + 1 bytes
                // replaces it, and CLOWNED marks the new buffer as owned.
                if ((_->flags & (sbyte)Flag.CLOWNED) != 0)
                {
                    mem.free(_->address);
                }

                _->flags |= (sbyte)Flag.CLOWNED;
                _->address = (sbyte*)mem.alloc(_->size + 1);

                var cd = (ClaDecimal)@object.Value;

                var precision = cd.Precision;
                // Holds the sign nibble plus the precision digits, two nibbles per byte: precision
                // 5 gives tlen 3 and six nibble slots.
                var tlen = (precision >> 1) + 1;

                var val = (SqlDecimal)cd;

                var data = val.Data;
                // Only the low 64 bits of the unscaled magnitude are taken from the SqlDecimal
                // data words.
                var v = ((ulong)data[1] << 32) + (ulong)data[0];
                // Slot 0 holds the sign nibble, with 0xF for negative, and the remaining slots hold
                // the digits, most significant first.
                var a = new byte[tlen + tlen];
                if (val.IsPositive)
                {
                    a[0] = 0;
                }
                else
                {
                    a[0] = 0xF;
                }

                // Digits fill from the last slot back to slot 1, and any that do not fit are
                // dropped. For example, v = 12345 in six slots gives 0,1,2,3,4,5.
                for (int i = a.Length - 1; i > 0; i--)
                {
                    a[i] = (byte)(v % 10);
                    v /= 10;
                }

                var a2 = 0;
                var j = 0;
                // Each slot pair becomes one byte, high nibble first. The example packs to 0x01
                // 0x23 0x45, or to 0xF1 0x23 0x45 when the value is negative.
                for (var end = tlen + tlen; a2 < end; a2 += 2, j++)
                {
                    _->address[j] = (sbyte)((a[a2] << 4) + a[a2 + 1]);
                }

                Cla.DPushDec(_->address, (byte)_->size, (byte)_->prec);
            }
            else
            {
                Cla.DPushDec(_->address, (byte)_->size, (byte)_->prec);
            }

        }

        /// <summary>
        /// Reads the layout ToMem writes, and a wrong type code raises error 11. If the size
        /// differs, or the wrapper does not own its buffer, the buffer is freed and replaced by
        /// storage from Init(null, s, 1) before the bytes are copied in.
        /// </summary>
        public override unsafe void FromMem(ref vmem v)
        {
            if (v.get_char() != Type())
            {
                this.error(11);
            }
            sbyte s = (sbyte)v.get_char();
            if (s != _->size || ((_->flags & (sbyte)Flag.CLOWNED) == 0))
            {
                this.Free();
                this.Init(null, (uint)s, 1);
            }
            _->prec = (sbyte)v.get_char();
            v.get_chars(_->address, (uint)_->size);
        }

        public override int Long()
        {
            DPush();
            return (Cla.DPopLong());
        }

        /// <summary>
        /// Returns 1 when Cla.DecCompareN on the pushed value gives 0, and 0 otherwise.
        /// </summary>
        public override int Null()
        {
            this.DPush();
            if (Cla.DecCompareN() != 0)
            {
                return (0);
            }
            return (1);
        }
        public override void Pop()
        {
            Cla.Stack2DStack();
            DPop();
        }

        public override void Push()
        {
            this.DPush();
            Cla.DStack2Stack();
        }

        public override double Real()
        {
            DPush();
            return (Cla.DPopReal());
        }
        public override unsafe uint Size()
        {
            return ((uint)_->size);
        }

        public override unsafe void ToMem(ref vmem v)
        {
            v.put_char((byte)Type());
            v.put_char((byte)_->size);
            v.put_char((byte)_->prec);
            v.put_chars(_->address, (uint)_->size);
        }
        public override uint Type()
        {
            return ((uint)TypeKind.TYP_DECIMAL);
        }

        /// <summary>
        /// Matches only when the base check passes and the descriptor's info equals this field's
        /// precision.
        /// </summary>
        public override unsafe int Match(ClassDesc* c, int n)
        {
            if (VarUfo__Match(c, n) == 0)
            {
                return (0);
            }

            field_descriptor* f = c->FieldDesc((uint)n);

            if ((long)(ulong)f->info != _->prec)
            {
                return (0);
            }

            return (1);
        }
    }
}
