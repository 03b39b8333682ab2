/*
 * VarUfo is the value-type face of a variable that lives at a memory address. It embeds the root
 * Ufo for the flags and adds the address pointer, and LongUfo and ByteUfo embed a VarUfo in turn.
 * Apart from those two fields, every member forwards to the managed VarUfo_ object recovered by
 * the private that property. Init, SetAddress, Free, ToMem and FromMem therefore all work on the
 * address and flags held here.
 */
namespace Clarion.Driver
{
    using System;
    using System.Runtime.InteropServices;

    public partial struct VarUfo : IVarUfo, IUfo
    {
        private Ufo _Ufo;
        /// <summary>
        /// Either a buffer that Init allocated, when flags has CopyMask, or memory owned by the
        /// caller. Free releases only the first kind.
        /// </summary>
        private unsafe sbyte* _address;

        public sbyte flags
        {
            get
            {
                return this._Ufo.flags;
            }
            set
            {
                this._Ufo.flags = value;
            }
        }

        /// <summary>
        /// Setting this skips VarUfo_.SetAddress but has the same effect: flags, and with them the
        /// CopyMask ownership bit, stay unchanged.
        /// </summary>
        public unsafe sbyte* address
        {
            get
            {
                return this._address;
            }
            set
            {
                this._address = value;
            }
        }

        /// <summary>
        /// Resolves the managed VarUfo_ behind this struct's pointer through __Cla_Class.This.
        /// </summary>
        private unsafe VarUfo_ that
        {
            get
            {
                return (VarUfo_) __Cla_Class.This((ulong) this.@_);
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
        /// The cast throws when o is null or not a VarUfo. Otherwise Cla.Same decides the result.
        /// </summary>
        public override bool Equals(object o)
        {
            return Cla.Same(this, (VarUfo)o);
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
        /// Resets flags, then either allocates size bytes and copies m into them, or points address
        /// at m. Address must be set this way before the value is read or written.
        /// </summary>
        public unsafe void Init(sbyte* m, uint size, sbyte copy)
        {
            this.that.Init(m, size, copy);
        }

        public uint Type()
        {
            return this.that.Type();
        }

        /// <summary>
        /// Writes the type byte followed by Size() bytes, which is the layout FromMem reads back.
        /// </summary>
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

        /// <summary>
        /// Releases the buffer only when CopyMask is set, then clears address and flags, so a
        /// second call releases nothing more.
        /// </summary>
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

        /// <summary>
        /// Changes only the pointer. If CopyMask is still set, a later Free releases m.
        /// </summary>
        public unsafe void SetAddress(sbyte* m)
        {
            this.that.SetAddress(m);
        }

        /// <summary>
        /// Returns 1 when field n of cd has this variable's type, its size and exactly one element,
        /// and 0 otherwise.
        /// </summary>
        public unsafe int Match(ClassDesc* cd, int n)
        {
            return this.that.Match(cd, n);
        }

        public int Identical(ref VarUfo v)
        {
            return this.that.Identical(ref v);
        }

        /// <summary>
        /// Copies Size() bytes from Address() to p and returns the count.
        /// </summary>
        public unsafe uint Store(void* p)
        {
            return this.that.Store(p);
        }

        /// <summary>
        /// Reinterprets the embedded Ufo's pointer as a VarUfo pointer.
        /// </summary>
        public unsafe VarUfo* @_
        {
            get { return (VarUfo*)this._Ufo.@_; }
        }
    }
}
