/*
 * A native-layout record for a decimal field that holds the base VarUfo record plus a byte-sized
 * size and precision. Every operation is forwarded to a managed DecimalUfo_ object. The @new
 * factories build that object and return only its raw DecimalUfo pointer. Each later call finds
 * the object again through That, which passes the record's address to __Cla_Class.This as a lookup
 * key. The address and flags properties read and write the embedded base record directly.
 */
using System;

namespace Clarion.Driver
{
    using Clarion.RefWraps;
    using Clarion;

    public partial struct DecimalUfo : IDecimalUfo
    {
        /// <summary>
        /// The embedded base record: address and flags are stored here, and _ takes its pointer
        /// from it.
        /// </summary>
        private VarUfo _VarUfo;   // VarUfo is base.
        /// <summary>
        /// The decimal width and precision live in this record beside the base; as sbyte each holds
        /// -128..127.
        /// </summary>
        private sbyte _size;
        private sbyte _prec;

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

        public sbyte size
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

        public sbyte prec
        {
            get
            {
                return this._prec;
            }
            set
            {
                this._prec = value;
            }
        }

        /// <summary>
        /// Builds the managed DecimalUfo_ and keeps only its pointer. Calls made through that
        /// pointer reach the object again by address via That.
        /// </summary>
        public static unsafe DecimalUfo* @new(sbyte* m, sbyte sze, sbyte pre, sbyte copy)
        {
            return new DecimalUfo_(m, sze, pre, copy)._;
        }

        public static unsafe DecimalUfo* @new(sbyte* m, sbyte sze, sbyte pre, sbyte copy, IClaReference o)
        {
            return new DecimalUfo_(m, sze, pre, copy, o)._;
        }

        /// <summary>
        /// From here on each member does no work of its own: it resolves That and calls the member
        /// of the same name, so all behaviour lives in DecimalUfo_.
        /// </summary>
        public int Distinct(double s)
        {
            return this.That.Distinct(s);
        }

        public int Distinct(int l)
        {
            return this.That.Distinct(l);
        }

        /// <summary>
        /// Ufo and VarUfo arguments are passed by ref, so the managed side works on the caller's
        /// value and not on a copy.
        /// </summary>
        public int Distinct(ref Ufo u)
        {
            return this.That.Distinct(ref u);
        }

        public int Distincts(int l)
        {
            return this.That.Distincts(l);
        }

        public int Distincts(double s)
        {
            return this.That.Distincts(s);
        }

        public int Distincts(ref Ufo u)
        {
            return this.That.Distincts(ref u);
        }

        public int DistinctU(ref Ufo u)
        {
            return this.That.DistinctU(ref u);
        }

        public int Identical(ref VarUfo v)
        {
            return this.That.Identical(ref v);
        }

        public int Cleared()
        {
            return this.That.Cleared();
        }

        public int Null()
        {
            return this.That.Null();
        }

        public int Hash()
        {
            return this.That.Hash();
        }

        public uint Max()
        {
            return this.That.Max();
        }

        public uint Size()
        {
            return this.That.Size();
        }

        public uint Type()
        {
            return this.That.Type();
        }

        public uint BaseType()
        {
            return this.That.BaseType();
        }

        public double Real()
        {
            return this.That.Real();
        }

        public int Long()
        {
            return this.That.Long();
        }

        public unsafe sbyte* Address()
        {
            return this.That.Address();
        }

        public unsafe VarUfo* AClone(sbyte copy)
        {
            return this.That.AClone(copy);
        }

        public unsafe Ufo* Clone(sbyte value)
        {
            return this.That.Clone(value);
        }

        /// <summary>
        /// The record's own pointer, taken from the base record and recast. That uses its numeric
        /// value as the lookup key.
        /// </summary>
        public unsafe DecimalUfo* _
        {
            get
            {
                return (DecimalUfo*)this._VarUfo._;
            }
        }

        /// <summary>
        /// Casts the address to ulong for __Cla_Class.This and then casts the result to
        /// DecimalUfo_. If a different class is registered under that address, the cast throws
        /// InvalidCastException.
        /// </summary>
        private unsafe DecimalUfo_ That
        {
            get
            {
                return (DecimalUfo_)__Cla_Class.This((ulong)this._);
            }
        }

        /// <summary>
        /// Unboxes o as DecimalUfo before comparing with Cla.Same. A null or differently typed
        /// argument therefore throws instead of returning false.
        /// </summary>
        public override bool Equals(object o)
        {
            return Cla.Same(this, (DecimalUfo)o);
        }

        /// <summary>
        /// The hash comes from the managed object's Hash and not from the struct fields, which
        /// keeps it in step with whatever DecimalUfo_ compares.
        /// </summary>
        public override int GetHashCode()
        {
            return this.That.Hash();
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

        public unsafe void SetAddress(sbyte* m)
        {
            this.That.SetAddress(m);
        }

        /// <summary>
        /// The class descriptor pointer and count are passed through untouched; any matching rule
        /// belongs to DecimalUfo_.
        /// </summary>
        public unsafe int Match(ClassDesc* cd, int n)
        {
            return this.That.Match(cd, n);
        }

        /// <summary>
        /// Store returns whatever byte count DecimalUfo_ reports after writing to p.
        /// </summary>
        public unsafe uint Store(void* p)
        {
            return this.That.Store(p);
        }

        public void error(int i)
        {
            this.That.error(i);
        }

        public unsafe void Assign(sbyte* s)
        {
            That.Assign(s);
        }

        /// <summary>
        /// The caller's buffer and max are forwarded unchanged, so any bounding of the written text
        /// happens in DecimalUfo_.
        /// </summary>
        public unsafe void String(sbyte* s, uint max)
        {
            this.That.String(s, max);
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

        /// <summary>
        /// Init forwards the caller's size as given and does not substitute the size field held in
        /// this record.
        /// </summary>
        public unsafe void Init(sbyte* m, uint size, sbyte copy)
        {
            this.That.Init(m, size, copy);
        }

        /// <summary>
        /// The vmem is passed by ref, so ToMem, FromMem and OldFromMem may change the caller's vmem
        /// directly.
        /// </summary>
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

        /// <summary>
        /// Pop, Push, DPop and DPush all forward unchanged; their pairing and order are up to the
        /// caller and DecimalUfo_.
        /// </summary>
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

        public void Free()
        {
            this.That.Free();
        }

        public void Clear(sbyte c)
        {
            this.That.Clear(c);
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

        /// <summary>
        /// Forwards to the managed object's delete; this struct keeps no state of its own to
        /// release.
        /// </summary>
        public void delete()
        {
            this.That.delete();
        }
    }
}
