/*
 * Lets the driver treat 8 bytes at a native address as a real value behind the shared Ufo
 * interfaces. The Bfloat8Ufo struct is the native view: it embeds a RealUfo for address, flags and
 * pointer, and each member finds the managed Bfloat8Ufo_ through __Cla_Class.This and forwards to
 * it. Bfloat8Ufo_ supplies the 8-byte reads, writes, clearing and cloning. Store is not overridden
 * there, so it resolves to RealUfo_. An attached reference object takes precedence over memory
 * when the value is read.
 */
namespace Clarion.Driver
{
    using System;
    using System.Runtime.InteropServices;
    using Clarion.RefWraps;
    
    
    public partial struct Bfloat8Ufo : IBfloat8Ufo, IRealUfo, IVarUfo, IUfo
    {
        
        /// <summary>
        /// Embedded base part holding the address, flags and native pointer that the properties
        /// below expose.
        /// </summary>
        private RealUfo _RealUfo;
        
        public unsafe sbyte* address
        {
            get
            {
                return this._RealUfo.address;
            }
            set
            {
                this._RealUfo.address = value;
            }
        }
        
        public sbyte flags
        {
            get
            {
                return this._RealUfo.flags;
            }
            set
            {
                this._RealUfo.flags = value;
            }
        }
        
        /// <summary>
        /// Builds a Bfloat8Ufo_, which runs Init over m with width 8, and returns its native
        /// pointer; That later maps the pointer back to that managed object.
        /// </summary>
        public static unsafe Bfloat8Ufo* @new(sbyte* m, sbyte copy)
        {
            return new Bfloat8Ufo_(m, copy)._;
        }
        
        /// <summary>
        /// As above, but attaches o, which Real reads in preference to the bytes at m.
        /// </summary>
        public static unsafe Bfloat8Ufo* @new(sbyte* m, sbyte copy, IClaReference o)
        {
            return new Bfloat8Ufo_(m, copy, o)._;
        }
        
        public void delete()
        {
            this.That.delete();
        }
        
        /// <summary>
        /// Native pointer from the RealUfo part, retyped as Bfloat8Ufo*; it is the key that That
        /// looks up.
        /// </summary>
        public unsafe Bfloat8Ufo* @_
        {
            get
            {
                return (Bfloat8Ufo*)this._RealUfo.@_;
            }
        }
        
        /// <summary>
        /// The result is cast to Bfloat8Ufo_, so the cast throws when the pointer maps to a
        /// different managed class; every member below depends on this lookup.
        /// </summary>
        private unsafe Bfloat8Ufo_ That
        {
            get
            {
                return (Bfloat8Ufo_)__Cla_Class.This((ulong)(this.@_));
            }
        }
        
        /// <summary>
        /// The unboxing cast throws unless o is a boxed Bfloat8Ufo; Cla.Same decides equality.
        /// </summary>
        public override bool Equals(object o)
        {
            return Cla.Same(this, (Bfloat8Ufo)o);
        }
        
        public override int GetHashCode()
        {
            return this.That.Hash();
        }
        
        /// <summary>
        /// Remaining members forward unchanged; those that Bfloat8Ufo_ does not override run in
        /// RealUfo_.
        /// </summary>
        public void error(int i)
        {
            this.That.error(i);
        }
        
        public unsafe void Assign(sbyte* s)
        {
            this.That.Assign(s);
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
    }
    
    /// <summary> bf8 </summary>
    public class Bfloat8Ufo_ : RealUfo_, IBfloat8Ufo
    {
        
        /// <summary>
        /// Gives RealUfo_ the native size of Bfloat8Ufo and the optional reference object o; o is
        /// null when the two-argument constructor is used.
        /// </summary>
        protected unsafe Bfloat8Ufo_(IClaReference o)
        : base(sizeof(Bfloat8Ufo), o)
        {
        }
        
        /// <summary>
        /// Fixed width of 8 bytes; copy is handed to Init as given.
        /// </summary>
        public unsafe Bfloat8Ufo_(sbyte* m, sbyte copy)
        : this(default(IClaReference))
        {
            this.Init(m, 8u, copy);
        }
        
        public unsafe Bfloat8Ufo_(sbyte* m, sbyte copy, IClaReference o)
        : this(o)
        {
            this.Init(m, 8u, copy);
        }
        
        public new unsafe Bfloat8Ufo* _
        {
            get
            {
                return (Bfloat8Ufo*)this.an;
            }
        }
        
        /// <summary>
        /// Creates another Bfloat8Ufo over the same address that shares the reference object; only
        /// the copy flag can differ.
        /// </summary>
        public override unsafe VarUfo* AClone(sbyte copy)
        {
            return (VarUfo*)Bfloat8Ufo.@new((*this._).address, copy, this.@object);
        }
        
        /// <summary>
        /// Writes d into the 8 bytes at address with Cla.bstorefloat. A reference object, if
        /// attached, keeps its own value, and Real continues to return that value.
        /// </summary>
        public override unsafe void Assign(double d)
        {
            Cla.bstorefloat((*this._).address, d);
        }
        
        /// <summary>
        /// way 0 zeroes all 8 bytes, and any nonzero way sets them to 0xFF. A positive way then
        /// puts 0x7F at offset 6. Example: way 1 gives FF FF FF FF FF FF 7F FF, and way -1 gives
        /// eight FF bytes.
        /// </summary>
        public override unsafe void Clear(sbyte way)
        {
            mem.@set((*this._).address, ((byte)(((way != 0)) ? 255 : 0)), 8);
            if ((way > 0))
            {
                *(((*this._).address + 6)) = 0x7F;
            }
        }
        
        /// <summary>
        /// A non-null reference object short-circuits the memory read: its Value is cast to double.
        /// Only without one is Cla.bloadfloat applied to the 8 bytes.
        /// </summary>
        public override unsafe double Real()
        {
            if ((this.@object != null))
            {
                return ((double)(this.@object.Value));
            }
            return Cla.bloadfloat((*this._).address);
        }
        
        /// <summary>
        /// Constant width, consistent with the 8 passed to Init and to mem.set in Clear.
        /// </summary>
        public override uint Size()
        {
            return 8u;
        }
        
        public override uint Type()
        {
            return (uint)TypeKind.TYP_BFLOAT8;
        }
    }
}
