/*
 * Treats size bytes at a native address as a string value whose whole capacity is content;
 * trailing spaces are ignored when hashing. The StringUfo struct embeds a VarUfo for address and
 * flags and a StringNess for size, and it forwards every member to the managed StringUfo_ obtained
 * through __Cla_Class.This. Most conversions in StringUfo_ pass through the Cla value stack: a
 * value is pushed, then popped in the target form. As a result, Assign, Real, Long, Null and
 * Distincts all rest on Push and Pop, which PstringUfo_ overrides. With a reference object
 * attached, Push and Pop move the text to and from that object.
 */
namespace Clarion.Driver
{
    using System;
    using System.Runtime.InteropServices;
    using Clarion.RefWraps;
    
    
    /// <summary> stringUfo </summary>
    public partial struct StringUfo : IStringUfo, IVarUfo, IUfo, IStringNess
    {
        
        /// <summary>
        /// Supplies the address, the flags and the native pointer.
        /// </summary>
        private VarUfo _VarUfo;
        
        /// <summary>
        /// Supplies only the capacity, through size below.
        /// </summary>
        private StringNess _StringNess;
        
        public unsafe sbyte* address
        {
            get
            {
                return this._VarUfo.address;
            }
            set
            {
                this._VarUfo.address = value;
            }
        }
        
        public sbyte flags
        {
            get
            {
                return this._VarUfo.flags;
            }
            set
            {
                this._VarUfo.flags = value;
            }
        }
        
        /// <summary>
        /// Capacity in bytes. After a Push with a reference object attached, it becomes that
        /// object's string length.
        /// </summary>
        public uint size
        {
            get
            {
                return this._StringNess.size;
            }
            set
            {
                this._StringNess.size = value;
            }
        }
        
        /// <summary>
        /// Creates a StringUfo_ over m with capacity sze and returns its native pointer.
        /// </summary>
        public static unsafe StringUfo* @new(sbyte* m, uint sze, sbyte copy)
        {
            return new StringUfo_(m, sze, copy)._;
        }
        
        public static unsafe StringUfo* @new(sbyte* m, uint sze, sbyte copy, IClaReference o)
        {
            return new StringUfo_(m, sze, copy, o)._;
        }
        
        public void delete()
        {
            this.That.delete();
        }
        
        public unsafe StringUfo* @_
        {
            get
            {
                return (StringUfo*)this._VarUfo.@_;
            }
        }
        
        /// <summary>
        /// Looks up the managed StringUfo_ for the native pointer; the cast throws if the pointer
        /// maps to another class.
        /// </summary>
        private unsafe StringUfo_ That
        {
            get
            {
                return (StringUfo_)__Cla_Class.This((ulong)(this.@_));
            }
        }
        
        /// <summary>
        /// The cast throws unless o is a boxed StringUfo; equality is decided by Cla.Same.
        /// </summary>
        public override bool Equals(object o)
        {
            return Cla.Same(this, (StringUfo)o);
        }
        
        public override int GetHashCode()
        {
            return this.That.Hash();
        }
        
        /// <summary>
        /// Every member below forwards to StringUfo_ or its overrides.
        /// </summary>
        public void error(int i)
        {
            this.That.error(i);
        }
        
        public unsafe void Assign(sbyte* s)
        {
            That.Assign(s);
        }
        
        public unsafe void String(sbyte* s, uint max)
        {
            this.That.String(s, max);
        }
        
        public int Distinct(double s)
        {
            return this.That.Distinct(s);
        }
        
        public int Distinct(int l)
        {
            return this.That.Distinct(l);
        }
        
        public int Distinct(ref Ufo u)
        {
            return this.That.Distinct(ref u);
        }
        
        public unsafe Ufo* Clone(sbyte value)
        {
            return this.That.Clone(value);
        }
        
        public int Distincts(double s)
        {
            return this.That.Distincts(s);
        }
        
        public unsafe void Init(sbyte* m, uint size, sbyte copy)
        {
            this.That.Init(m, size, copy);
        }
        
        public uint Type()
        {
            return this.That.Type();
        }
        
        public void ToMem(ref vmem v)
        {
            this.That.ToMem(ref v);
        }
        
        public void FromMem(ref vmem v)
        {
            this.That.FromMem(ref v);
        }
        
        public void OldFromMem(ref vmem v)
        {
            this.That.OldFromMem(ref v);
        }
        
        public void Pop()
        {
            this.That.Pop();
        }
        
        public void Push()
        {
            this.That.Push();
        }
        
        public void DPop()
        {
            this.That.DPop();
        }
        
        public void DPush()
        {
            this.That.DPush();
        }
        
        public double Real()
        {
            return this.That.Real();
        }
        
        public int Long()
        {
            return this.That.Long();
        }
        
        public void Free()
        {
            this.That.Free();
        }
        
        public void Clear(sbyte c)
        {
            this.That.Clear(c);
        }
        
        public unsafe sbyte* Address()
        {
            return this.That.Address();
        }
        
        public void Assign(int n)
        {
            this.That.Assign(n);
        }
        
        public void Assign(double n)
        {
            this.That.Assign(n);
        }
        
        public void Assign(ref Ufo u)
        {
            this.That.Assign(ref u);
        }
        
        public unsafe VarUfo* AClone(sbyte copy)
        {
            return this.That.AClone(copy);
        }
        
        public unsafe Ufo* Select(uint t)
        {
            return this.That.Select(t);
        }
        
        public unsafe Ufo* Select(uint t, uint u)
        {
            return this.That.Select(t, u);
        }
        
        public unsafe Ufo* Designate(uint t)
        {
            return this.That.Designate(t);
        }
        
        public uint Max()
        {
            return this.That.Max();
        }
        
        public uint Size()
        {
            return this.That.Size();
        }
        
        public uint BaseType()
        {
            return this.That.BaseType();
        }
        
        public int DistinctU(ref Ufo u)
        {
            return this.That.DistinctU(ref u);
        }
        
        public int Distincts(ref Ufo u)
        {
            return this.That.Distincts(ref u);
        }
        
        public int Distincts(int l)
        {
            return this.That.Distincts(l);
        }
        
        public int Cleared()
        {
            return this.That.Cleared();
        }
        
        public int Null()
        {
            return this.That.Null();
        }
        
        public void OEMANSITRANS()
        {
            this.That.OEMANSITRANS();
        }
        
        public void ANSIOEMTRANS()
        {
            this.That.ANSIOEMTRANS();
        }
        
        public void Bind()
        {
            this.That.Bind();
        }
        
        public void Add(ref Ufo u)
        {
            this.That.Add(ref u);
        }
        
        public void Divide(ref Ufo u)
        {
            this.That.Divide(ref u);
        }
        
        public int Hash()
        {
            return this.That.Hash();
        }
        
        public unsafe void SetAddress(sbyte* m)
        {
            this.That.SetAddress(m);
        }
        
        public unsafe int Match(ClassDesc* cd, int n)
        {
            return this.That.Match(cd, n);
        }
        
        public int Identical(ref VarUfo v)
        {
            return this.That.Identical(ref v);
        }
        
        public unsafe uint Store(void* p)
        {
            return this.That.Store(p);
        }
        
        /// <summary>
        /// Explicit IStringNess members reach StringUfo_, which delegates to the embedded
        /// StringNess part.
        /// </summary>
        unsafe Ufo* IStringNess.Select(ref VarUfo u, uint low, uint high)
        {
            return this.That.Select(ref u, low, high);
        }
        
        void IStringNess.ToMem(ref VarUfo u, ref vmem v)
        {
            this.That.ToMem(ref u, ref v);
        }
        
        void IStringNess.FromMem(ref VarUfo u, ref vmem v)
        {
            this.That.FromMem(ref u, ref v);
        }
    }
    
    public class StringUfo_ : VarUfo_, IStringNess
    {
        
        protected unsafe StringUfo_(IClaReference o)
        {
            @const(sizeof(StringUfo), o);
        }
        
        /// <summary>
        /// Lets derived classes such as PstringUfo_ size the native block for their own struct.
        /// </summary>
        protected unsafe StringUfo_(int nSize, IClaReference o)
        {
            @const(nSize, o);
        }
        
        /// <summary>
        /// Init gets the capacity, which is then also recorded in size for Clear, Pop and AClone.
        /// </summary>
        public unsafe StringUfo_(sbyte* m, uint sze, sbyte copy)
        : this(default(IClaReference))
        {
            this.Init(m, sze, copy);
            (*this._).size = sze;
        }
        
        public unsafe StringUfo_(sbyte* m, uint sze, sbyte copy, IClaReference o)
        : this(o)
        {
            this.Init(m, sze, copy);
            (*this._).size = sze;
        }
        
        public new unsafe StringUfo* _
        {
            get
            {
                return (StringUfo*)this.an;
            }
        }
        
        /// <summary>
        /// Maps the IStringNess size onto the native struct's size.
        /// </summary>
        unsafe uint IStringNess.size
        {
            get
            {
                return (*this._).size;
            }
            set
            {
                (*this._).size = value;
            }
        }
        
        /// <summary>
        /// The new StringUfo shares the address, capacity and reference object; only copy can
        /// differ.
        /// </summary>
        public override unsafe VarUfo* AClone(sbyte copy)
        {
            return (VarUfo*)StringUfo.@new((*this._).address, (*this._).size, copy, this.@object);
        }
        
        /// <summary>
        /// Converts all size bytes in place, padding included.
        /// </summary>
        public override unsafe void ANSIOEMTRANS()
        {
            mem.CharToOemBuff((*this._).address, (*this._).address, (*this._).size);
        }
        
        /// <summary>
        /// Pushes d and pops it through the virtual Pop, so the number becomes text during the
        /// stack transfer and a derived Pop chooses the stored layout.
        /// </summary>
        public override void Assign(double d)
        {
            Cla.PushReal(d);
            this.Pop();
        }
        
        public override void Assign(int l)
        {
            Cla.PushLong(l);
            this.Pop();
        }
        
        /// <summary>
        /// u pushes its own value first, because Pop takes whatever is on top.
        /// </summary>
        public override void Assign(ref Ufo u)
        {
            u.Push();
            this.Pop();
        }
        
        public override uint BaseType()
        {
            return (uint)TypeKind.TYP_STRING;
        }
        
        /// <summary>
        /// Rewrites all size bytes via Cla.storestr with no source; way is passed as uint.
        /// </summary>
        public override unsafe void Clear(sbyte way)
        {
            Cla.storestr((*this._).address, (*this._).size, null, ((uint)(way)));
        }
        
        /// <summary>
        /// Widens l to double and compares through Distinct.
        /// </summary>
        public override int Distincts(int l)
        {
            return this.Distinct(((double)(l)));
        }
        
        /// <summary>
        /// String and picture operands are both pushed on the string stack and compared by
        /// Cla.StackCompare; decimals go through the decimal stack and Cla.DecDistinct. Every other
        /// type is compared as u.Real(). In both stack cases this is pushed before u.
        /// </summary>
        public override int Distincts(ref Ufo u)
        {
            switch (((TypeKind)u.BaseType()))
            {
                case TypeKind.TYP_STRING:
                
                case TypeKind.TYP_PICTURE:
                    this.Push();
                    u.Push();
                    return Cla.StackCompare();
                case TypeKind.TYP_DECIMAL:
                    this.DPush();
                    u.DPush();
                    return Cla.DecDistinct();
                default:
                    return this.Distinct(u.Real());
            }
        }
        
        /// <summary>
        /// Moves the decimal stack's top onto the main stack first, because Pop reads from the main
        /// stack.
        /// </summary>
        public override void DPop()
        {
            Cla.DStack2Stack();
            this.Pop();
        }
        
        /// <summary>
        /// Reverse order of DPop: the text is pushed, then moved to the decimal stack.
        /// </summary>
        public override void DPush()
        {
            this.Push();
            Cla.Stack2DStack();
        }
        
        /// <summary>
        /// Trailing spaces are trimmed before hashing, so padded and unpadded text give the same
        /// hash, and an all-space buffer returns HASHINIT. Example: "ab  " with size 4 trims to n =
        /// 2, and hashbyte receives 'a' with 1 and then 'b' with 0.
        /// </summary>
        public override unsafe int Hash()
        {
            int hash = 0;
            byte* cp = (byte*)(*this._).address;
            uint n = (*this._).size;
            while (((n > 0) 
                        && (*(((cp + n) - 1)) == 32)))
            {
                n = (n - 1);
            }
            hash = HASHINIT;
            cp = (byte*)(*this._).address;
            while ((n != 0))
            {
                hash = hashbyte(hash, *cp, n = (n - 1));
                cp = (cp + 1);
            }
            return hash;
        }
        
        /// <summary>
        /// Conversion through the stack: the text is pushed and popped as a long.
        /// </summary>
        public override int Long()
        {
            this.Push();
            return Cla.PopLong();
        }
        
        /// <summary>
        /// Returns 1 exactly when Cla.StackCompareN gives 0 for the pushed value, and 0 otherwise.
        /// </summary>
        public override int Null()
        {
            this.Push();
            if ((Cla.StackCompareN() != 0))
            {
                return 0;
            }
            return 1;
        }
        
        public override unsafe void OEMANSITRANS()
        {
            mem.OemToCharBuff((*this._).address, (*this._).address, (*this._).size);
        }
        
        public override unsafe void Pop()
        {
            // With a reference object attached, the popped text goes to that object and the native
            // buffer is left unchanged.
            if ((this.@object != null))
            {
                // The len + 1 byte buffer is zero-terminated so that new string(sbyte*) stops at
                // the end; an embedded zero byte would cut the text short. The buffer is freed
                // after the assignment.
                StrDesc s = default(StrDesc);
                s.len = (uint)Cla.StackLen2();
                s.str = ((sbyte*)(mem.alloc((s.len + 1))));
                Cla.PopString(s.str, s.len);
                *(((byte*)(s.str)) + s.len) = 0;
                ((ClaString)this.@object.Value).AssignString(new string(s.str));
                mem.free(s.str);
                return;
            }
            // Without a reference object, the text is written into address using the capacity
            // size.
            Cla.PopString((*this._).address, (*this._).size);
        }
        
        public override unsafe void Push()
        {
            // With a reference object, the native buffer is replaced by a strdup of its text
            // before pushing, and size becomes that text's length.
            if ((this.@object != null))
            {
                string s = this.@object.Value.ToString();
                // CopyMask marks the address as a buffer this object owns. Only then is the old
                // buffer freed, and setting the flag lets the next Push free this one.
                if ((((*this._).flags & CopyMask) != 0))
                {
                    mem.free((*this._).address);
                }
                (*this._).flags = ((sbyte)(((*this._).flags | CopyMask)));
                (*this._).address = mem.strdup(s);
                (*this._).size = ((uint)(s.Length));
                Cla.PushString((*this._).address, (*this._).size);
                return;
            }
            Cla.PushString((*this._).address, (*this._).size);
        }
        
        /// <summary>
        /// Push followed by Cla.PopReal turns the text into a number.
        /// </summary>
        public override double Real()
        {
            this.Push();
            return Cla.PopReal();
        }
        
        /// <summary>
        /// Capacity, or the last pushed reference text length; see Push.
        /// </summary>
        public override unsafe uint Size()
        {
            return (*this._).size;
        }
        
        public override uint Type()
        {
            return (uint)TypeKind.TYP_STRING;
        }
        
        /// <summary>
        /// Delegates to the StringNess part, which checks the range against size.
        /// </summary>
        public unsafe Ufo* Select(ref VarUfo u, uint low, uint high)
        {
            return (*(*this._).StringNess).Select(ref u, low, high);
        }
        
        public unsafe void ToMem(ref VarUfo u, ref vmem v)
        {
            (*(*this._).StringNess).ToMem(ref u, ref v);
        }
        
        public unsafe void FromMem(ref VarUfo u, ref vmem v)
        {
            (*(*this._).StringNess).FromMem(ref u, ref v);
        }
    }
}
