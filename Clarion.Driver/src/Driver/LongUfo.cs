/*
 * LongUfo is the value-type face of a four-byte signed integer variable. It embeds a VarUfo, so
 * its address and flags are that VarUfo's fields, and ByteUfo embeds a LongUfo in turn. Every
 * method forwards to the managed LongUfo_ object, or an object of a subclass, that the private
 * that property obtains from the struct's own pointer. Behaviour is therefore decided by the
 * virtual overrides in LongUfo_, VarUfo_ and Ufo_. @new creates the managed object and returns the
 * pointer to its struct.
 */
namespace Clarion.Driver
{
    using System;
    using System.Runtime.InteropServices;

    public partial struct LongUfo : ILongUfo, IVarUfo, IUfo
    {
        private VarUfo _VarUfo;

        /// <summary>
        /// Points at the four bytes that LongUfo_ reads and writes as one int.
        /// </summary>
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

        /// <summary>
        /// The CopyMask bit here marks a buffer that Init allocated and that Free must release.
        /// </summary>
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
        /// Creates a LongUfo_ without a reference object. A nonzero copy makes it own a four-byte
        /// copy of *m; zero makes it use m in place.
        /// </summary>
        public static unsafe LongUfo* @new(sbyte* m, sbyte copy)
        {
            return new LongUfo_(m, copy).@_;
        }

        /// <summary>
        /// When o is not null, LongUfo_.Long reads o.Value through Convert.ToInt32 instead of the
        /// memory at address.
        /// </summary>
        public static unsafe LongUfo* @new(sbyte* m, sbyte copy, Clarion.RefWraps.IClaReference o)
        {
            return new LongUfo_(m, copy, o).@_;
        }

        /// <summary>
        /// Casts the result of __Cla_Class.This, given this struct's pointer, to LongUfo_. Each
        /// forwarding member relies on it.
        /// </summary>
        private unsafe LongUfo_ that
        {
            get
            {
                return (LongUfo_) __Cla_Class.This((ulong) this.@_);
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
            that.Assign(s);
        }

        /// <summary>
        /// Because of the cast, this throws rather than returning false when o is null or not a
        /// LongUfo. Cla.Same does the comparison.
        /// </summary>
        public override bool Equals(object o)
        {
            return Cla.Same(this, (LongUfo)o);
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
        /// Uses Ufo_.Hash over the Size() bytes at Address(), which is four bytes for a LongUfo_.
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
        /// <summary>
        /// size is passed through unchanged. The LongUfo_ constructors use 4 and the ByteUfo_
        /// constructors use 1.
        /// </summary>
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

        public int Long()
        {
            return this.that.Long();
        }

        public void Free()
        {
            this.that.Free();
        }

        public void Clear(sbyte c)
        {
            this.that.Clear(c);
        }

        public unsafe sbyte* Address()
        {
            return this.that.Address();
        }

        public void Assign(int n)
        {
            this.that.Assign(n);
        }

        /// <summary>
        /// LongUfo_ truncates the double before storing it, whereas Pop rounds.
        /// </summary>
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
        /// Copies Size() bytes to p and returns that count, which is 4 for LongUfo_.
        /// </summary>
        public unsafe uint Store(void* p)
        {
            return this.that.Store(p);
        }
        /// <summary>
        /// Reinterprets the nested VarUfo's pointer as a LongUfo pointer.
        /// </summary>
        public unsafe LongUfo* @_
        {
            get { return (LongUfo*)this._VarUfo.@_; }
        }
    }
}
