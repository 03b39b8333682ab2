/*
 * ByteUfo is the value-type face of a one-byte variable. It embeds a LongUfo, which embeds a
 * VarUfo, so its address and flags are the fields stored in that nested VarUfo. Every other member
 * forwards to the managed ByteUfo_ object that the private that property recovers from the
 * struct's own pointer, so the behaviour lives in ByteUfo_ and the classes it inherits from.
 * Instances are made through @new, which builds a ByteUfo_ and returns a pointer to its struct.
 */
namespace Clarion.Driver
{
    using System;
    using System.Runtime.InteropServices;

    public partial struct ByteUfo : IByteUfo, ILongUfo, IVarUfo, IUfo
    {
        private LongUfo _LongUfo;

        /// <summary>
        /// Points at the single byte this variable reads and writes. Setting it changes only the
        /// pointer and leaves the CopyMask bit in flags as it was.
        /// </summary>
        public unsafe sbyte* address
        {
            get
            {
                return this._LongUfo.address;
            }
            set
            {
                this._LongUfo.address = value;
            }
        }

        /// <summary>
        /// Holds the CopyMask bit, which Init sets when the variable owns a private copy of its
        /// byte and which Free checks before releasing it.
        /// </summary>
        public sbyte flags
        {
            get
            {
                return this._LongUfo.flags;
            }
            set
            {
                this._LongUfo.flags = value;
            }
        }

        /// <summary>
        /// Builds a ByteUfo_ with no reference object. A nonzero copy makes Init allocate one byte
        /// and copy *m into it; zero makes the variable point straight at m.
        /// </summary>
        public static unsafe ByteUfo* @new(sbyte* m, sbyte copy)
        {
            return new ByteUfo_(m, copy).@_;
        }

        /// <summary>
        /// Same as the two-argument form, but passes o on; while o is not null, ByteUfo_.Long reads
        /// the value from o instead of from memory.
        /// </summary>
        public static unsafe ByteUfo* @new(sbyte* m, sbyte copy, Clarion.RefWraps.IClaReference o)
        {
            return new ByteUfo_(m, copy, o).@_;
        }

        /// <summary>
        /// Passes this struct's own pointer, as a 64-bit number, to __Cla_Class.This and casts the
        /// result to ByteUfo_. Every forwarding member below goes through it.
        /// </summary>
        private unsafe ByteUfo_ that
        {
            get
            {
                return (ByteUfo_) __Cla_Class.This((ulong) this.@_);
            }
        }
        public void delete()
        {
            this.that.delete();
        }

        public void error(int i)
        {
            this.that.error(i);
        }

        public unsafe void Assign(sbyte* s)
        {
            this.that.Assign(s);
        }

        /// <summary>
        /// Casting o to ByteUfo throws when o is null or of another type, so Equals does not return
        /// false in those cases. The comparison itself is left to Cla.Same.
        /// </summary>
        public override bool Equals(object o)
        {
            return Cla.Same(this, (ByteUfo)o);
        }

        public int Distinct(double s)
        {
            return this.that.Distinct(s);
        }

        public int Distinct(int l)
        {
            return this.that.Distinct(l);
        }

        public int Distinct(ref Ufo u)
        {
            return this.that.Distinct(ref u);
        }

        /// <summary>
        /// The hash comes from Ufo_.Hash, which folds the Size() bytes at Address(); for this type
        /// that is one byte.
        /// </summary>
        public override int GetHashCode()
        {
            return this.that.Hash();
        }

        public unsafe void String(sbyte* s, uint max)
        {
            this.that.String(s, max);
        }

        public unsafe Ufo* Clone(sbyte value)
        {
            return this.that.Clone(value);
        }

        public int Distincts(double s)
        {
            return this.that.Distincts(s);
        }

        public unsafe void Init(sbyte* m, uint size, sbyte copy)
        {
            this.that.Init(m, size, copy);
        }

        public uint Type()
        {
            return this.that.Type();
        }

        public void ToMem(ref vmem v)
        {
            this.that.ToMem(ref v);
        }

        public void FromMem(ref vmem v)
        {
            this.that.FromMem(ref v);
        }

        public void OldFromMem(ref vmem v)
        {
            this.that.OldFromMem(ref v);
        }

        public void Pop()
        {
            this.that.Pop();
        }

        public void Push()
        {
            this.that.Push();
        }

        public void DPop()
        {
            this.that.DPop();
        }

        public void DPush()
        {
            this.that.DPush();
        }

        public double Real()
        {
            return this.that.Real();
        }

        /// <summary>
        /// ByteUfo_ reads the byte as unsigned, so a stored 0xFF comes back as 255, not -1.
        /// </summary>
        public int Long()
        {
            return this.that.Long();
        }

        public void Free()
        {
            this.that.Free();
        }

        /// <summary>
        /// In ByteUfo_, a c at or below zero stores 0 and any positive c stores 0xFF.
        /// </summary>
        public void Clear(sbyte c)
        {
            this.that.Clear(c);
        }

        public unsafe sbyte* Address()
        {
            return this.that.Address();
        }

        /// <summary>
        /// ByteUfo_.Assign keeps only the low byte of the int, so 300 is stored as 44.
        /// </summary>
        public void Assign(int n)
        {
            this.that.Assign(n);
        }

        public void Assign(double n)
        {
            this.that.Assign(n);
        }

        public void Assign(ref Ufo u)
        {
            this.that.Assign(ref u);
        }

        public unsafe VarUfo* AClone(sbyte copy)
        {
            return this.that.AClone(copy);
        }

        public unsafe Ufo* Select(uint t)
        {
            return this.that.Select(t);
        }

        public unsafe Ufo* Select(uint t, uint u)
        {
            return this.that.Select(t, u);
        }

        public unsafe Ufo* Designate(uint t)
        {
            return this.that.Designate(t);
        }

        public uint Max()
        {
            return this.that.Max();
        }

        public uint Size()
        {
            return this.that.Size();
        }

        public uint BaseType()
        {
            return this.that.BaseType();
        }

        public int DistinctU(ref Ufo u)
        {
            return this.that.DistinctU(ref u);
        }

        public int Distincts(ref Ufo u)
        {
            return this.that.Distincts(ref u);
        }

        public int Distincts(int l)
        {
            return this.that.Distincts(l);
        }

        public int Cleared()
        {
            return this.that.Cleared();
        }

        public int Null()
        {
            return this.that.Null();
        }

        public void OEMANSITRANS()
        {
            this.that.OEMANSITRANS();
        }

        public void ANSIOEMTRANS()
        {
            this.that.ANSIOEMTRANS();
        }

        public void Bind()
        {
            this.that.Bind();
        }

        public void Add(ref Ufo u)
        {
            this.that.Add(ref u);
        }

        public void Divide(ref Ufo u)
        {
            this.that.Divide(ref u);
        }

        public int Hash()
        {
            return this.that.Hash();
        }

        public unsafe void SetAddress(sbyte* m)
        {
            this.that.SetAddress(m);
        }

        public unsafe int Match(ClassDesc* cd, int n)
        {
            return this.that.Match(cd, n);
        }

        public int Identical(ref VarUfo v)
        {
            return this.that.Identical(ref v);
        }

        /// <summary>
        /// Writes one byte to p and returns 1, the number of bytes written.
        /// </summary>
        public unsafe uint Store(void* p)
        {
            return this.that.Store(p);
        }

        /// <summary>
        /// Reinterprets the nested LongUfo's pointer as a ByteUfo pointer; that relies on it to
        /// find the managed object.
        /// </summary>
        public unsafe ByteUfo* @_
        {
            get { return (ByteUfo*)this._LongUfo.@_; }
        }
    }
}
