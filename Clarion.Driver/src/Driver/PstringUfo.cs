/*
 * Models a length-prefixed string at a native address: the first byte holds the current length and
 * the characters follow it, while size keeps the capacity given at construction. PstringUfo is the
 * native struct. It embeds a StringUfo for address, flags and size, and forwards each member,
 * including the three explicit IStringNess members, to the managed PstringUfo_ found through
 * __Cla_Class.This. PstringUfo_ derives from StringUfo_ and overrides only the operations that
 * depend on the length byte: hashing, storing, stack transfer, clearing, cloning and code-page
 * conversion. Inherited members such as Assign, Real, Long and Distincts call Push and Pop
 * virtually, so they pick up these length-aware versions.
 */
namespace Clarion.Driver
{
    using System;
    using System.Runtime.InteropServices;
    using Clarion.RefWraps;
    
    
    /// <summary> pstringUfo </summary>
    public partial struct PstringUfo : IPstringUfo, IStringUfo, IVarUfo, IUfo, IStringNess
    {
        
        /// <summary>
        /// Embedded StringUfo supplying the address, flags, capacity and native pointer.
        /// </summary>
        private StringUfo _StringUfo;
        
        public unsafe sbyte* address
        {
            get
            {
                return this._StringUfo.address;
            }
            set
            {
                this._StringUfo.address = value;
            }
        }
        
        public sbyte flags
        {
            get
            {
                return this._StringUfo.flags;
            }
            set
            {
                this._StringUfo.flags = value;
            }
        }
        
        public uint size
        {
            get
            {
                return this._StringUfo.size;
            }
            set
            {
                this._StringUfo.size = value;
            }
        }
        
        /// <summary>
        /// Creates a PstringUfo_ over m with capacity sze and returns its native pointer for later
        /// That lookups.
        /// </summary>
        public static unsafe PstringUfo* @new(sbyte* m, uint sze, sbyte copy)
        {
            return new PstringUfo_(m, sze, copy)._;
        }
        
        /// <summary>
        /// Same as above, with o attached as the reference object.
        /// </summary>
        public static unsafe PstringUfo* @new(sbyte* m, uint sze, sbyte copy, IClaReference o)
        {
            return new PstringUfo_(m, sze, copy, o)._;
        }
        
        public void delete()
        {
            this.That.delete();
        }
        
        public unsafe PstringUfo* @_
        {
            get
            {
                return (PstringUfo*)this._StringUfo.@_;
            }
        }
        
        /// <summary>
        /// Maps the native pointer back to the managed PstringUfo_; the cast throws if the pointer
        /// maps to another class.
        /// </summary>
        private unsafe PstringUfo_ That
        {
            get
            {
                return (PstringUfo_)__Cla_Class.This((ulong)(this.@_));
            }
        }
        
        /// <summary>
        /// o must be a boxed PstringUfo or the cast throws; Cla.Same performs the comparison.
        /// </summary>
        public override bool Equals(object o)
        {
            return Cla.Same(this, (PstringUfo)o);
        }
        
        public override int GetHashCode()
        {
            return this.That.Hash();
        }
        
        /// <summary>
        /// Members below forward unchanged; those without a PstringUfo_ override run in StringUfo_.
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
        /// Explicit IStringNess members forward to StringUfo_'s versions, which act on the embedded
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
    
    public class PstringUfo_ : StringUfo_
    {
        
        /// <summary>
        /// Passes sizeof(PstringUfo) through StringUfo_'s sized constructor, so the native block
        /// has this struct's layout.
        /// </summary>
        protected unsafe PstringUfo_(IClaReference o)
        : base(sizeof(PstringUfo), o)
        {
        }
        
        /// <summary>
        /// Init receives sze, and then size is also set on the native struct, because Clear, Pop
        /// and AClone read the capacity from it.
        /// </summary>
        public unsafe PstringUfo_(sbyte* m, uint sze, sbyte copy)
        : this(default(IClaReference))
        {
            this.Init(m, sze, copy);
            (*this._).size = sze;
        }
        
        public unsafe PstringUfo_(sbyte* m, uint sze, sbyte copy, IClaReference o)
        : this(o)
        {
            this.Init(m, sze, copy);
            (*this._).size = sze;
        }
        
        public new unsafe PstringUfo* _
        {
            get
            {
                return (PstringUfo*)this.an;
            }
        }
        
        /// <summary>
        /// The clone keeps the address, capacity and reference object; only copy can differ.
        /// </summary>
        public override unsafe VarUfo* AClone(sbyte copy)
        {
            return (VarUfo*)PstringUfo.@new((*this._).address, (*this._).size, copy, this.@object);
        }
        
        /// <summary>
        /// Converts only the current characters. The count comes from the length byte, and the
        /// conversion starts just after it, leaving the length byte itself untouched. Example: for
        /// 03 'a' 'b' 'c', the bytes at offsets 1 to 3 are converted.
        /// </summary>
        public override unsafe void ANSIOEMTRANS()
        {
            mem.CharToOemBuff(((*this._).address + 1), ((*this._).address + 1), ((byte)((*(*this._).address))));
        }
        
        /// <summary>
        /// Rewrites the buffer through Cla.storepstr with no source and the full capacity. way is
        /// cast to uint, so -1 arrives as 4294967295.
        /// </summary>
        public override unsafe void Clear(sbyte way)
        {
            Cla.storepstr((*this._).address, (*this._).size, null, ((uint)(way)));
        }
        
        /// <summary>
        /// Hashes the length byte plus the current characters, so bytes past the length are
        /// ignored; unlike StringUfo_.Hash, trailing spaces do count. The third hashbyte argument
        /// is the number of bytes still to come: for 03 'a' 'b' 'c', n starts at 4 and the calls
        /// receive 3, 2, 1, 0.
        /// </summary>
        public override unsafe int Hash()
        {
            uint n = 0;
            byte* cp = (byte*)(*this._).address;
            int hash = 0;
            n = (1u 
                        + ((*cp)));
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
        /// Reverse conversion over the same range as ANSIOEMTRANS: the length-byte count of
        /// characters starting at offset 1.
        /// </summary>
        public override unsafe void OEMANSITRANS()
        {
            mem.OemToCharBuff(((*this._).address + 1), ((*this._).address + 1), ((byte)(*(*this._).address)));
        }
        
        /// <summary>
        /// Takes the top string off the Cla stack into the length-prefixed buffer, passing the
        /// capacity size.
        /// </summary>
        public override unsafe void Pop()
        {
            Cla.PopPString((*this._).address, (*this._).size);
        }
        
        /// <summary>
        /// Pushes the text after the length byte, using the length byte as the count, so at most
        /// 255 characters are pushed.
        /// </summary>
        public override unsafe void Push()
        {
            Cla.PushString(((*this._).address + 1), ((byte)((*(*this._).address))));
        }
        
        /// <summary>
        /// Type code given as a literal. BaseType is inherited and stays TYP_STRING, so
        /// StringUfo_.Distincts compares these values as strings.
        /// </summary>
        public override uint Type()
        {
            return 20u;
        }
        
        /// <summary>
        /// Copies the length byte and the current characters, 1 + length bytes, and returns that
        /// count. Example: 03 'a' 'b' 'c' copies 4 bytes. Because the length fits in a byte, at
        /// most 256 bytes are written.
        /// </summary>
        public override unsafe uint Store(void* StoreTo)
        {
            uint size_ = ((1u + ((byte)((*(*this._).address)))));
            mem.cpy(StoreTo, (*this._).address, size_);
            return size_;
        }
    }
}
