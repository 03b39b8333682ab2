/*
 * A native-layout record for a 2-byte signed field. It embeds a LongUfo record and has no fields
 * of its own. The @new factories construct a managed ShortUfo_ and return only its ShortUfo
 * pointer. Each member then finds that object through That, passing the record's address as a
 * ulong key to __Cla_Class.This, and calls the same member there. The address and flags properties
 * read and write the embedded LongUfo directly.
 */
namespace Clarion.Driver
{
    using Clarion;
    using Clarion.RefWraps;

    public partial struct ShortUfo : IShortUfo
    {
        /// <summary>
        /// The only field: the base record that holds address and flags, and that supplies the
        /// pointer returned by _.
        /// </summary>
        private LongUfo _LongUfo;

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
        /// Builds a ShortUfo_, which binds the memory at width 2, and keeps only the resulting
        /// record pointer.
        /// </summary>
        public static unsafe ShortUfo* @new(sbyte* m, sbyte copy)
        {
            return new ShortUfo_(m, copy)._;
        }

        /// <summary>
        /// As above, with a reference object; ShortUfo_.Long then reads that object's Value instead
        /// of memory.
        /// </summary>
        public static unsafe ShortUfo* @new(sbyte* m, sbyte copy, IClaReference o)
        {
            return new ShortUfo_(m, copy, o)._;
        }

        /// <summary>
        /// This and every forwarding member below resolve That on each call, so no managed
        /// reference is held in the struct itself.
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
        /// The Ufo is passed by ref, so comparisons run against the caller's value itself.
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

        /// <summary>
        /// Size and Type come from ShortUfo_, which answers 2 and TYP_SHORT.
        /// </summary>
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
        /// Recasts the base record's pointer to this record type; That uses its address as the
        /// lookup key.
        /// </summary>
        public unsafe ShortUfo* _
        {
            get
            {
                return (ShortUfo*)this._LongUfo._;
            }
        }

        /// <summary>
        /// A lookup that returns an object of another class makes this cast throw
        /// InvalidCastException.
        /// </summary>
        private unsafe ShortUfo_ That
        {
            get
            {
                return (ShortUfo_)__Cla_Class.This((ulong)this._);
            }
        }

        /// <summary>
        /// Unboxes o as ShortUfo, so a null or non-ShortUfo argument throws rather than yielding
        /// false.
        /// </summary>
        public override bool Equals(object o)
        {
            return Cla.Same(this, (ShortUfo)o);
        }

        /// <summary>
        /// The hash is taken from the managed Hash so that it follows the stored value rather than
        /// struct fields.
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

        public unsafe int Match(ClassDesc* cd, int n)
        {
            return this.That.Match(cd, n);
        }

        /// <summary>
        /// Store forwards to ShortUfo_.Store, which copies two bytes to p and returns 2.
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
            this.That.Assign(s);
        }

        /// <summary>
        /// The buffer and max are forwarded unchanged; any limit on the text written is applied by
        /// the managed side.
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

        public unsafe void Init(sbyte* m, uint size, sbyte copy)
        {
            this.That.Init(m, size, copy);
        }

        /// <summary>
        /// The vmem is passed by ref, so the managed side can update the caller's vmem.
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

        /// <summary>
        /// ShortUfo_.Clear uses the sign of c: zero gives 0, negative gives -32768, positive gives
        /// 32767.
        /// </summary>
        public void Clear(sbyte c)
        {
            this.That.Clear(c);
        }

        /// <summary>
        /// ShortUfo_.Assign keeps only the low 16 bits of n, so 70000 is stored as 4464.
        /// </summary>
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
        /// Forwards to the managed delete; this struct owns nothing of its own to free.
        /// </summary>
        public void delete()
        {
            this.That.delete();
        }
    }
}
