/*
 * Gives value objects their default copying, arithmetic and comparison, and implements the
 * temporary value that holds a long, real, decimal, string, wide string or variant behind a type
 * tag. Longs and reals are handled directly. Every other kind goes through the evaluation stack:
 * it is pushed with Push and read back with a pop, so any kind can become a long, a real or text.
 * ToMem and FromMem write and read a temporary through a vmem cursor, and FromMem expects exactly
 * what ToMem wrote.
 */
namespace Clarion.Driver
{
    public abstract unsafe partial class Ufo_
    {
        /// <summary>
        /// A copy of the value as a temporary: numbers stay numbers, anything else is its text.
        /// </summary>
        public virtual Ufo* Clone(sbyte copy)
        {
            uint t = BaseType();
            if (t == (uint)TypeKind.TYP_LONG)
                return (Ufo*)ValueUfo.@new(Long());
            if (t == (uint)TypeKind.TYP_REAL)
                return (Ufo*)ValueUfo.@new(Real());
            // Any other type is pushed as its value and popped into a fresh temporary, so the copy
            // takes whatever form the stack gives it.
            Push();
            ValueUfo* v = ValueUfo.@new();
            v->Pop();
            return (Ufo*)v;
        }

        public virtual void Add(ref Ufo u)
        {
            // The sum is computed in doubles, so two longs are added as reals and the result is
            // stored back through Assign.
            Assign(Real() + u.Real());
        }

        public virtual void Divide(ref Ufo u)
        {
            Assign(Real() / u.Real());
        }

        public virtual int DistinctU(ref Ufo u)
        {
            return Distinct(ref u);
        }

        /// <summary>
        /// Orders this value against u: as numbers when both are numbers, else as text. 0 when
        /// equal, 1 when this is greater, -1 when smaller.
        /// </summary>
        public virtual int Distincts(ref Ufo u)
        {
            uint a = BaseType(), b = u.BaseType();
            if ((a == (uint)TypeKind.TYP_LONG || a == (uint)TypeKind.TYP_REAL)
                && (b == (uint)TypeKind.TYP_LONG || b == (uint)TypeKind.TYP_REAL))
                return Distincts(u.Real());
            // This value is pushed before u, and that push order decides which side is which for
            // StackCompare.
            Push();
            u.Push();
            return Cla.StackCompare();
        }
    }

    public abstract unsafe partial class VarUfo_
    {
        /// <summary>Nonzero when v is the same variable: same place and same type.</summary>
        public virtual int Identical(ref VarUfo v)
        {
            return Address() == v.Address() && Type() == v.Type() ? 1 : 0;
        }
    }

    public unsafe partial class ValueUfo_
    {
        // The value types a temporary holds: long, real, decimal, string, wide string, variant.
        private const sbyte TLong = (sbyte)TypeKind.TYP_LONG, TReal = (sbyte)TypeKind.TYP_REAL, TDecimal = (sbyte)TypeKind.TYP_DECIMAL, TString = (sbyte)TypeKind.TYP_STRING, TBString = (sbyte)TypeKind.TYP_BSTRING, TVariant = (sbyte)TypeKind.TYP_VARIANT;

        public ValueUfo_(ref VARIANT va)
        {
            // The VARIANT is copied into a block allocated here, and Free releases that block.
            @const(sizeof(ValueUfo));
            _->v = (VARIANT*)mem.alloc((uint)sizeof(VARIANT));
            *_->v = va;
            _->type = TVariant;
        }

        /// <summary>Releases what the held value owns; the temporary is then the long 0.</summary>
        public override void Free()
        {
            switch (_->type)
            {
                case TString:
                    if ((*_->s).str != null)
                        mem.free((*_->s).str);
                    break;
                case TDecimal:
                    if (_->d != null)
                        mem.free(_->d);
                    break;
                case TBString:
                    Cla.SysFreeString(_->b);
                    break;
                case TVariant:
                    if (_->v != null)
                        mem.free(_->v);
                    break;
            }
            (*_->s).str = null;
            (*_->s).len = 0;
            _->d = null;
            _->b = null;
            _->v = null;
            _->type = TLong;
            *_->l = 0;
        }

        public override void Push()
        {
            switch (_->type)
            {
                case TLong:
                    Cla.PushLong(*_->l);
                    return;
                case TReal:
                    Cla.PushReal(*_->r);
                    return;
                case TString:
                    Cla.PushString((*_->s).str, (*_->s).len);
                    return;
                case TDecimal:
                    {
                        // A decimal is pushed as text. It goes through the decimal stack, comes
                        // back as a C string in an 80-byte buffer, and that string is pushed.
                        sbyte* buf = stackalloc sbyte[80];
                        Cla.DPushDec(_->d, DecSize, DecPrec);
                        Cla.DPopCString(buf, 80);
                        Cla.PushCString(buf);
                        return;
                    }
                case TBString:
                    Cla.PushBString(_->b);
                    return;
                default:
                    Cla.PushNull();
                    return;
            }
        }

        public override int Long()
        {
            if (_->type == TLong)
                return *_->l;
            // A real is truncated toward zero by the cast, so 2.7 gives 2 and -2.7 gives -2.
            if (_->type == TReal)
                return (int)*_->r;
            Push();
            return Cla.PopLong();
        }

        public override double Real()
        {
            if (_->type == TLong)
                return *_->l;
            if (_->type == TReal)
                return *_->r;
            Push();
            return Cla.PopReal();
        }

        /// <summary>Characters t to u (from 1) of the value's text, as a new temporary.</summary>
        public override Ufo* Select(uint t, uint u)
        {
            Push();
            string s = Cla.PopManaged();
            // The range is clamped to the text: from is raised to 1, to is lowered to the length,
            // and the result is empty when to is before from. For "HELLO" with t 2 and u 4 the
            // result is "ELL".
            int from = (int)t < 1 ? 1 : (int)t;
            int to = (int)u > s.Length ? s.Length : (int)u;
            Cla.PushCString(to < from ? "" : s.Substring(from - 1, to - from + 1));
            ValueUfo* v = ValueUfo.@new();
            v->Pop();
            return (Ufo*)v;
        }

        // The type, then the value: a long or real as it is held, any other as counted text.
        public override void ToMem(ref vmem v)
        {
            // Only longs and reals keep their type. A decimal, wide string or variant is written
            // as counted text and comes back from FromMem as a string.
            v.put_char((byte)_->type);
            if (_->type == TLong)
                v.put_chars(_->l, sizeof(int));
            else if (_->type == TReal)
                v.put_chars(_->r, sizeof(double));
            else
            {
                StrDesc d;
                Push();
                Cla.PopTemp(&d);
                v.put_unsigned(d.len);
                v.put_chars(d.str, d.len);
                Cla.freestr(&d);
            }
        }

        public override void FromMem(ref vmem v)
        {
            Free();
            sbyte t = (sbyte)v.get_char();
            // Free has already set the type to TLong, so the long case only needs to read the
            // value bytes.
            if (t == TLong)
                v.get_chars(_->l, sizeof(int));
            else if (t == TReal)
            {
                v.get_chars(_->r, sizeof(double));
                _->type = TReal;
            }
            else
            {
                uint n = v.get_unsigned();
                // One byte more than the length is allocated to hold the terminating zero.
                sbyte* p = (sbyte*)mem.alloc(n + 1);
                v.get_chars(p, n);
                p[n] = 0;
                (*_->s).str = p;
                (*_->s).len = n;
                _->type = TString;
            }
        }
    }
}
