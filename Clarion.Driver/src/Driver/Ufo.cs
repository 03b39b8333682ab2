/*
 * Ufo is the value-type face at the root of the variable hierarchy. It carries only the flags
 * byte, and each of its methods forwards to the managed Ufo_ object that the private that property
 * resolves from the struct's pointer. VarUfo embeds a Ufo, and LongUfo and ByteUfo nest further,
 * so these calls reach the overrides of whichever subclass created the struct. Unlike the other
 * structs, equality here compares values: == and != work through Distinct.
 */
namespace Clarion.Driver
{
    using System;
    using System.Runtime.InteropServices;

    public partial struct Ufo : IUfo
    {
        /// <summary>
        /// The only stored field. VarUfo, LongUfo and ByteUfo expose their flags through it.
        /// </summary>
        private sbyte _flags;

        public sbyte flags
        {
            get
            {
                return this._flags;
            }
            set
            {
                this._flags = value;
            }
        }

        /// <summary>
        /// Casts the object that __Cla_Class.This returns for this struct's pointer to Ufo_, so an
        /// object of any subclass fits.
        /// </summary>
        private unsafe Ufo_ that
        {
            get
            {
                return (Ufo_) __Cla_Class.This((ulong) this.@_);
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
        /// Goes through operator ==, so two Ufos are Equal when Distinct finds them the same value.
        /// The cast throws when o is null or not a Ufo.
        /// </summary>
        public override bool Equals(object o)
        {
            return (this == ((Ufo) o));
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
        /// Hashes the raw Size() bytes at Address() through Ufo_.Hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.that.Hash();
        }

        /// <summary>
        /// True when one.Distinct(ref other) returns 0. The comparison is carried out by the left
        /// operand's Distinct override.
        /// </summary>
        public static bool operator ==(Ufo one, Ufo other)
        {
            return (one.Distinct(ref other) == 0);
        }

        /// <summary>
        /// The negation of ==, computed with its own call to Distinct.
        /// </summary>
        public static bool operator !=(Ufo one, Ufo other)
        {
            return (one.Distinct(ref other) != 0);
        }

        public unsafe void String(sbyte* s, uint max)
        {
            this.that.String(s, max);
        }

        /// <summary>
        /// Forwards to the managed Clone; Ufo_.AClone calls it with 1.
        /// </summary>
        public unsafe Ufo* Clone(sbyte value)
        {
            return this.that.Clone(value);
        }

        public int Distincts(double s)
        {
            return this.that.Distincts(s);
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

        /// <summary>
        /// What c selects depends on the subclass. For example, LongUfo_ stores 0, int.MinValue or
        /// int.MaxValue for a zero, negative or positive c.
        /// </summary>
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

        /// <summary>
        /// Returns 1 when the value counts as null: zero for numbers, or, for strings, when
        /// Cla.StackCompareN reports 0.
        /// </summary>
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
    }
}
