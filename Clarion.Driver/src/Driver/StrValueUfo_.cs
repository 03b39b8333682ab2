/*
 * Specialises ValueUfo_ so the value is held as a string. Numeric and Ufo assignments push onto
 * the Cla stack and come back through Pop. Free releases any string or decimal buffer and then
 * resets the value to an empty string.
 */
#pragma warning disable 109

namespace Clarion.Driver
{
    public partial class StrValueUfo_ : ValueUfo_
    {
        public unsafe new  StrValueUfo* _
        {
            get { return  (StrValueUfo*) an; }
        }

        /// <summary>
        /// Leaves the value as a string with a null buffer and zero length, the same state Free
        /// restores.
        /// </summary>
        public unsafe StrValueUfo_()
        { 
            @const(sizeof(StrValueUfo)) ;
            this._->type = (sbyte)TypeKind.TYP_STRING;
            ( *this._->s).str = null;
            ( *this._->s).len = 0u;
        }
        public unsafe StrValueUfo_(sbyte* s)
        { 
            @const(sizeof(StrValueUfo)) ;
        }
        public override void Assign (double dou)
        { 
            Cla.PushReal(dou) ;
            this.Pop() ;
        }
        public override void Assign (int lo)
        { 
            Cla.PushLong(lo) ;
            this.Pop() ;
        }
        public override void Assign (ref Ufo u)
        { 
            u.Push() ;
            this.Pop() ;
        }
        /// <summary>
        /// way is not consulted; clearing always leaves an empty string.
        /// </summary>
        public override void Clear (sbyte way)
        { 
            this.Free() ;
        }
        public override void DPop ()
        { 
            // Moves the decimal stack top onto the ordinary value stack so that Pop can read it.
            Cla.DStack2Stack() ;
            this.Pop() ;
        }
        public override unsafe void Free ()
        { 
            // Only the decimal and string tags lead to a mem.free call here. Afterwards the tag is
            // forced back to string with a null buffer, so the value reads as empty.
            if (this._->type == (sbyte)TypeKind.TYP_DECIMAL)
            { 
                mem.free(_->d);
            }

            if (this._->type == (sbyte)TypeKind.TYP_STRING)
            { 
                mem.free((*_->s).str);
            }

            this._->type = (sbyte)TypeKind.TYP_STRING;
            ( *this._->s).str = null;
            ( *this._->s).len = 0u;
        }
    }
}
