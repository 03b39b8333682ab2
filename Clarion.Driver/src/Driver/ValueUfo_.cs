/*
 * Carries out the value conversions for ValueUfo. Each constructor reserves sizeof(ValueUfo)
 * through @const, then fills one slot and sets the tag. Every assignment first calls Free. It then
 * either copies a long or real directly, or routes the source through the Cla value stack or
 * decimal stack and lets Pop or DPop choose the slot.
 */
#pragma warning disable 109

namespace Clarion.Driver
{
    public partial class ValueUfo_ : Ufo_
    {
        /// <summary>
        /// DPop allocates decimal buffers of DecSize bytes and passes DecPrec as the precision
        /// argument to Cla.DPopDec.
        /// </summary>
        private const int DecSize = 32;
        private const int DecPrec = 31;
        public unsafe new  ValueUfo* _
        {
            get { return  (ValueUfo*) an; }
        }

        public unsafe ValueUfo_()
        { 
            @const(sizeof(ValueUfo)) ;
            this._->type = TLong;
            *this._->l = 0;
        }
        public unsafe ValueUfo_(int lo)
        { 
            @const(sizeof(ValueUfo)) ;
            this._->type = TLong;
            *this._->l = lo;
        }
        public unsafe ValueUfo_(double dou)
        { 
            @const(sizeof(ValueUfo)) ;
            this._->type = TReal;
            *this._->r = dou;
        }
        /// <summary>
        /// The tag is set before Pop, so the Free at the start of Pop sees a defined tag; Pop then
        /// replaces it with the kind actually popped.
        /// </summary>
        public unsafe ValueUfo_(sbyte* str)
        { 
            @const(sizeof(ValueUfo)) ;
            this._->type = TLong;
            Cla.PushCString(str) ;
            this._->Pop() ;
        }
        public unsafe ValueUfo_(ushort* bs)
        { 
            @const(sizeof(ValueUfo)) ;
            // Stores the clone returned by Cla.CloneBString rather than the caller's pointer.
            this._->b = Cla.CloneBString(bs) ;
            this._->type = TBString;
        }
        /// <summary>
        /// Address returns null and Size returns 0, whatever kind is held.
        /// </summary>
        public override unsafe sbyte* Address ()
        { 
            return null;
        }
        public override unsafe void Assign (double dou)
        { 
            this.Free() ;
            this._->type = TReal;
            *this._->r = dou;
        }
        public override unsafe void Assign (int lo)
        { 
            this.Free() ;
            *this._->l = lo;
        }
        public override unsafe void Assign (ref Ufo u)
        { 
            this.Free() ;
            // Branches on the source's base type. Long and real are copied directly, and decimal
            // goes through the decimal stack. String, picture, bstring and variant go through the
            // value stack, where Pop sets the tag to variant, bstring or string.
            switch (u.BaseType())
            {
                case (int)TypeKind.TYP_LONG:
                    *this._->l = u.Long();
                    this._->type = TLong;
                    return;
                case (int)TypeKind.TYP_DECIMAL:
                    u.DPush() ;
                    this.DPop() ;
                    return;
                case (int)TypeKind.TYP_REAL:
                    *this._->r = u.Real();
                    this._->type = TReal;
                    return;
                case (int)TypeKind.TYP_STRING:
                case (int)TypeKind.TYP_PICTURE:
                case (int)TypeKind.TYP_BSTRING:
                case (int)TypeKind.TYP_VARIANT:
                    u.Push() ;
                    this.Pop() ;
                    break;
                case (int)TypeKind.TYP_ULONG:
                case (int)TypeKind.TYP_FLOAT:
                    return;
            }
        }
        public override unsafe void Clear (sbyte way)
        { 
            this.Free() ;
            // The sign of way picks the value. Clear(-5) stores -2147483648, Clear(0) stores 0 and
            // Clear(3) stores 2147483647.
            if (way < 0)
            { 
                *this._->l = -2147483648;
                return;
            }

            if (way == 0)
            { 
                *this._->l = 0;
                return;
            }

            *this._->l = 2147483647;
        }
        public override unsafe void DPop ()
        { 
            this.Free() ;
            this._->type = TDecimal;
            // Allocates a fresh DecSize-byte buffer on each call; Free has already run before d is
            // overwritten with it.
            this._->d = (sbyte*) mem.alloc(ValueUfo_.DecSize) ;
            Cla.DPopDec(_->d, ValueUfo_.DecSize ,ValueUfo_.DecPrec);
        }
        public override unsafe void Pop ()
        { 
            this.Free() ;
            // A VARIANT on the stack is tried first, then a ushort string. Only when neither
            // matches is a plain string popped into a temporary descriptor, and its length and
            // pointer copied into s.
            if (Cla.PopVariantQuery(ref this._->v) != 0)
            { 
                this._->type = TVariant;
                return;
            }

            if (Cla.PopBStringQuery(ref this._->b) != 0)
            { 
                this._->type = TBString;
                return;
            }

            var s = default(StrDesc);
            Cla.PopTemp(&s) ;
            this._->type = TString;
            ( *this._->s).len = s.len;
            ( *this._->s).str = s.str;
        }
        public override uint Size ()
        { 
            return 0u;
        }
        public override unsafe uint Type ()
        { 
            return (uint)this._->type;
        }
        public override unsafe uint BaseType ()
        { 
            return (uint)this._->type;
        }
    }
}
