/*
 * Holds a string's maximum size along with substring selection and the ToMem/FromMem operations
 * that string types share. The StringNess struct stores only the size and forwards to the managed
 * StringNess_ resolved from its native pointer. StringNess_ builds slices: it checks a 1-based
 * inclusive range against this size and returns a new StringUfo that points into the caller's
 * buffer.
 */
namespace Clarion.Driver
{
    using System.Runtime.InteropServices;
    using Clarion.RefWraps;
    
    
    public partial struct StringNess : IStringNess
    {
        
        private uint _size;
        
        /// <summary> max (size) of string </summary>
        public uint size
        {
            get
            {
                return this._size;
            }
            set
            {
                this._size = value;
            }
        }
        
        public void delete()
        {
            this.That.delete();
        }
        
        /// <summary>
        /// Resolves the managed StringNess_ for this struct's native pointer; all three operations
        /// depend on it.
        /// </summary>
        private unsafe StringNess_ That
        {
            get
            {
                return (StringNess_)__Cla_Class.This((ulong)(this.@_));
            }
        }
        
        public unsafe Ufo* Select(ref VarUfo u, uint low, uint high)
        {
            return this.That.Select(ref u, low, high);
        }
        
        public void ToMem(ref VarUfo u, ref vmem v)
        {
            this.That.ToMem(ref u, ref v);
        }
        
        public void FromMem(ref VarUfo u, ref vmem v)
        {
            this.That.FromMem(ref u, ref v);
        }
    }
    
    /// <summary> a base class </summary>
    public partial class StringNess_ : __Cla_Class
    {
        
        protected unsafe StringNess_()
        {
            @const(sizeof(StringNess));
        }
        
        public new unsafe StringNess* @_
        {
            get
            {
                return (StringNess*)this.an;
            }
        }
        
        /// <summary>
        /// Hands the given native pointer to _Enter.
        /// </summary>
        public unsafe void @new(StringNess* _this)
        {
            this._Enter((ulong)(_this));
        }
        
        public unsafe Ufo* Select(ref VarUfo u, uint low, uint high)
        {
            return this.StringNess__Select(ref u, low, high);
        }
        
        /// <summary>
        /// Bounds are checked against this object's size, but the slice is cut from u's address, so
        /// the two must describe the same buffer. On a failed check, u.error(8) is called and a
        /// null pointer is returned.
        /// </summary>
        public unsafe Ufo* StringNess__Select(ref VarUfo u, uint low, uint high)
        {
            StringUfo* p = default(StringUfo*);
            unsafe
            {
                // The range is 1-based and inclusive: low 0, low greater than high, or high past
                // size is rejected. Example: with size 10, low 3 and high 11 fails.
                if (((low == 0u) 
                            || ((low > high) 
                            || ((high > (*this._).size)))))
                {
                    u.error(8);
                    return ((Ufo*)(0));
                }
                // The slice starts low - 1 bytes into u and spans high - low + 1 bytes, passing
                // copy 0. Example: low 3 and high 5 give offset 2 and length 3.
                p = StringUfo.@new((((sbyte*)(((byte*)u.address))) + low) - 1, high - low + 1, 0);
                return (Ufo*)p;
            }
        }
        
        /// <summary> frommem </summary>
        public void FromMem(ref VarUfo u, ref vmem v)
        {
            this.StringNess__FromMem(ref u, ref v);
        }
    }
}
