/*
 * Stores a number as picture-formatted text in a fixed-size buffer, converting through the value
 * stack with its own copy of the picture string. Writing formats a stacked real with the picture
 * and pops the text into the buffer, while reading pushes the text and deformats it. Type reports
 * real but BaseType reports picture.
 */
using Clarion;
using Clarion.RefWraps;
using System.Runtime.CompilerServices;
namespace Clarion.Driver
{
    /// <summary>
    /// A sort of string that contains an internal picture.
    /// </summary>
    public class PictureUfoR_ : RealUfo_
    {
        /// <summary>
        /// Views the base's raw storage as the picture layout.
        /// </summary>
        public unsafe PictureUfoR* @_ 
        { 
            get 
            { 
                return ((PictureUfoR*)an); 
            } 
        }

        protected unsafe PictureUfoR_ (IClaReference o) : base (sizeof (PictureUfoR), o) { }

		protected PictureUfoR_ (int nSize, IClaReference o) : base (nSize, o) { }

        public unsafe PictureUfoR_ (sbyte* m, PicDesc pic, sbyte copy) : this (null)
        {
            // The buffer size comes from the picture's width, and Init runs after size is set
            // because it is passed in.
            @_->size = pic.h.width;
            @_->type = (sbyte)TypeKind.TYP_REAL;
            @_->picture = mem.strdup(pic.picture);
            Init(m, @_->size, copy);
        }

        public unsafe PictureUfoR_(sbyte* m, PicDesc pic, sbyte copy, IClaReference o) : this(o)
        {
            @_->size = pic.h.width;
            @_->type = (sbyte)TypeKind.TYP_REAL;
            @_->picture = mem.strdup(pic.picture);
            Init(m, @_->size, copy);
        }

        public override unsafe VarUfo* AClone(sbyte copy)
        {
            // The clone shares the buffer address and rebuilds a descriptor from the stored
            // picture.
            return (VarUfo*)PictureUfoR.@new(@_->address, new PicDesc(@_->picture), copy, @object);
        }

        public override void Assign(double d)
		{
			Cla.PushReal(d);
			Pop();
		}

        public override uint BaseType()
		{
            return (uint)TypeKind.TYP_PICTURE;
		}

        public override unsafe void Clear(sbyte way)
		{
			Cla.storestr(@_->address, @_->size, null, (uint)way);
		}

        public override unsafe void Free()
		{
			VarUfo__Free();
			// Releases the picture copy made in the constructor and clears the field.
			mem.free(@_->picture);
			@_->picture = null;
		}

        public override unsafe void Pop()
        {
            // Formatting must precede PopString so the buffer receives picture text; Push
            // deformats after pushing, in reverse order.
            Cla.StackFORMAT(@_->picture);
            Cla.PopString(@_->address, @_->size);
        }

        public override unsafe void Push()
        {
            Cla.PushString(@_->address, @_->size);
            Cla.StackDEFORMAT(@_->picture);
        }

        public override double Real()
		{
			Push();
			return Cla.PopReal();
		}

        public override unsafe uint Size()
		{
            return @_->size;
		}

        public override unsafe uint Type()
		{
			return (uint)@_->type;
		}

        public override unsafe uint Store(void* StoreTo)
		{
			return VarUfo__Store(StoreTo);
		}
	}
}
