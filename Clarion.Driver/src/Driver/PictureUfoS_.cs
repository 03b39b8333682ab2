/*
 * Makes a picture value behave as text. Push and Pop move its size bytes at address through the
 * Cla string stack, and assignment and comparison go through that stack unless the other value has
 * a numeric type.
 */
#pragma warning disable 109

namespace Clarion.Driver
{
    public partial class PictureUfoS_ : PictureUfoR_
    {
        public unsafe new  PictureUfoS* _
        {
            get { return  (PictureUfoS*) an; }
        }

        /// <summary>
        /// Reserves sizeof(PictureUfoS) for the unmanaged part and passes o on to the base.
        /// </summary>
        protected unsafe PictureUfoS_(Clarion.RefWraps.IClaReference o) : base(sizeof(PictureUfoS) ,o) {}
        public unsafe PictureUfoS_(sbyte* m ,PicDesc pic ,sbyte copy) : this(null) {}
        public unsafe PictureUfoS_(sbyte* m ,PicDesc pic ,sbyte copy ,Clarion.RefWraps.IClaReference o) : this(o) {}
        public override unsafe VarUfo* AClone (sbyte copy)
        { 
            return (VarUfo*) PictureUfoS.@new(( *_).address ,new PicDesc(( *_).picture) ,copy ,@object);
        }

        public override void Assign (double d)
        { 
            Cla.PushReal(d) ;
            this.Pop() ;
        }
        public override void Assign (ref Ufo u)
        { 
            // Types numbered 14 or below are read through Real() and assigned as a double; other
            // types are pushed and popped here as strings.
            if (u.Type() <= 14u)
            { 
                this.Assign(u.Real()) ;
                return;
            }

            u.Push() ;
            this.Pop() ;
        }
        public override int Distincts (ref Ufo other)
        { 
            if (other.Type() <= 14u)
            { 
                return this.Distinct(other.Real());
            }

            // This value is pushed first and other second, before Cla.StackCompare reads both.
            this.Push() ;
            other.Push() ;
            return Cla.StackCompare();
        }
        public override unsafe void Pop ()
        { 
            // Writes the popped string into the size bytes at address.
            Cla.PopString(( *_).address ,( *_).size) ;
        }
        public override unsafe void Push ()
        { 
            Cla.PushString(( *_).address ,( *_).size) ;
        }
    }
}
