/*
 * Ufo_ is the abstract managed base for all variables. Subclasses supply storage, Type, Size and
 * the Long, Real, Assign and stack overrides, and the base builds string conversion, comparison,
 * null testing, hashing and reading of the old serialized format from them. Default versions of
 * operations a subclass does not support report through error, which calls Cla.rterr with the
 * given code. Conversions between types pass through the Cla value stack: Push puts the value on
 * it and Pop takes one back, which is how Assign(sbyte*) and String work.
 */
namespace Clarion.Driver
{
    using System;
    using System.Runtime.InteropServices;

    public abstract partial class Ufo_ : __Cla_Class
    {
        /// <summary>
        /// Flag bit that Init sets when the variable owns an allocated copy. Free and FromMem test
        /// it.
        /// </summary>
        public const sbyte CopyMask = 1;
        public const int COPY = 2;
        /// <summary>
        /// The starting value for Hash before any byte is folded in.
        /// </summary>
        public const int HASHINIT = 0x5aa5a55a;
        public const sbyte KillNode = 2;
        public const sbyte NewFormat = 8;
        /// <summary>
        /// The bits of the two-byte header that OldFromMem reads.
        /// </summary>
        public const ushort OldNewFormat = 0x800;
        /// <summary>
        /// OldTypeMask keeps the low five bits of the old header as the type. OldValueMask and
        /// OldPictureMask are single flag bits that OldFromMem tests.
        /// </summary>
        public const ushort OldPictureMask = 0x20;
        public const ushort OldTypeMask = 0x1f;
        public const ushort OldValueMask = 0x80;
        public const int UVARIANT = 0;
        public const int VALUE = 1;

        public virtual int Cleared()
        {
            return this.Null();
        }

        public abstract uint Type();
        public abstract void Clear(sbyte p);
        public abstract unsafe sbyte* Address();

        /// <summary>
        /// Pushes the C string and lets the subclass's Pop convert it. For LongUfo_, the string
        /// therefore goes through Cla.PopReal and is rounded.
        /// </summary>
        public virtual unsafe void Assign(sbyte* s)
        {
            Cla.PushCString(s);
            this.Pop();
        }

        public abstract void Assign(int p);
        public abstract void Assign(double d);
        public abstract void Assign(ref Ufo u);

        public abstract uint BaseType();
        public virtual void error(int i)
        {
            Cla.rterr(i, "Parameter typing error");
        }

        public virtual unsafe void String(sbyte* s, uint max)
        {
            this.Push();
            Cla.PopCString(s, max);
        }

        public virtual int Distinct(double s)
        {
            return this.Distincts(s);
        }

        /// <summary>
        /// After the equality test, num &gt;= l gives 1 and anything else gives -1. For example, 3
        /// against 7 returns -1.
        /// </summary>
        public virtual int Distincts(int l)
        {
            int num = this.Long();
            if (num == l)
            {
                return 0;
            }
            if (num >= l)
            {
                return 1;
            }
            return -1;
        }

        public virtual int Distincts(double s)
        {
            return this.Ufo__Distincts(s);
        }

        /// <summary>
        /// Cla.realdistinct decides equality rather than ==, and 0 is returned only when it reports
        /// no difference. Otherwise the sign comes from m &lt; s.
        /// </summary>
        public int Ufo__Distincts(double s)
        {
            double m = this.Real();
            if (Cla.realdistinct(m, s) == 0)
            {
                return 0;
            }
            if (m < s)
            {
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// Reads a two-byte header, then the value. The header must have OldNewFormat set, or the
        /// assert fires. The type is the low five bits, replaced by 0x12 when OldValueMask is set.
        /// Types up to 6 read a four-byte int, 7 to 9 read an eight-byte double, and higher types
        /// read a string. For example, header 0x0803 has the format bit and type 3, so four bytes
        /// are read and passed to Assign(int); header 0x0885 has the value bit, so a string
        /// follows.
        /// </summary>
        public virtual unsafe void OldFromMem(ref vmem s)
        {
            ushort d;
            sbyte pointer = 0;
            s.get_chars(&d, 2);
            if ((d & OldNewFormat) != 0)
            {
                pointer = 0;
            }
            else
            {
                assert("Error: Cannot read old format variables");
            }
            sbyte type = (sbyte) (d & OldTypeMask);
            if ((d & OldValueMask) != 0)
            {
                type = 0x12;
            }
            if (((pointer != 0) && ((d & OldPictureMask) != 0)) && ((d & OldValueMask) == 0))
            {
                DynStr picture = new DynStr();
                s.get_string(picture);
            }
            if (type <= 9)
            {
                if (type <= 6)
                {
                    int integer;
                    s.get_chars(&integer, 4);
                    this.Assign(integer);
                    return;
                }
                double real;
                s.get_chars(&real, 8);
                this.Assign(real);
                return;
            }
            if (((d & OldValueMask) != 0) || (pointer == 0))
            {
                DynStr rvstr = new DynStr();
                s.get_string(rvstr);
                this.Assign(rvstr.@_);
                return;
            }
            assert("Error: Cannot read old format strings");
        }

        public virtual unsafe VarUfo* AClone(sbyte copy)
        {
            return (VarUfo*) this.Clone(1);
        }

        public virtual int Distinct(ref Ufo u)
        {
            return this.Distincts(ref u);
        }

        /// <summary>
        /// The default for types with no numeric form: it reports error 10 and returns 0.
        /// </summary>
        public virtual double Real()
        {
            this.error(10);
            return 0.0;
        }

        public abstract void Free();

        /// <summary>
        /// Folds each of the Size() bytes at Address() in order. With the two bytes 1 and 2, the
        /// first step gives (HASHINIT + 1) * 8 + 1 and the second gives (previous + 2) * 8 + 0,
        /// because pos counts the bytes still left after the current one.
        /// </summary>
        public virtual unsafe int Hash()
        {
            byte* pointer = (byte*) this.Address();
            int hin = HASHINIT;
            uint remaining;
            for (remaining = this.Size(); remaining != 0; remaining -= 1)
            {
                hin = this.hashbyte(hin, *pointer, remaining - 1);
                pointer += 1;
            }
            return hin;
        }
        
        /// <summary>
        /// Adds the byte, shifts the total left three bits by multiplying by 8, then adds the
        /// position.
        /// </summary>
        public int hashbyte(int hin, byte b, uint pos)
        {
            hin += b;
            hin *= 8;
            return (hin + ((int)pos));
        }

        public unsafe Ufo* @_
        {
            get { return (Ufo*)an; }
        }


        public virtual int Distinct(int l)
        {
            return this.Distincts(l);
        }

        public abstract void ToMem(ref vmem v);

        public abstract void FromMem(ref vmem v);

        public virtual void Pop()
        {
            this.error(10);
        }

        public virtual void Push()
        {
            this.error(10);
        }

        public virtual void DPop()
        {
            this.error(10);
        }

        public virtual void DPush()
        {
            this.error(10);
        }

        public virtual int Long()
        {
            this.error(10);
            return 0;
        }

        /// <summary>
        /// A single index selects the range from t to t.
        /// </summary>
        public virtual unsafe Ufo* Select(uint t)
        {
            return this.Select(t, t);
        }

        public virtual unsafe Ufo* Select(uint t, uint u)
        {
            return this.Ufo__Select(t, u);
        }

        /// <summary>
        /// Variables that are not containers report error 8 for any selection.
        /// </summary>
        public unsafe Ufo* Ufo__Select(uint t, uint u)
        {
            this.error(8);
            return null;
        }

        public virtual unsafe Ufo* Designate(uint t)
        {
            this.error(6);
            return null;
        }

        public virtual uint Max()
        {
            return 0;
        }

        /// <summary>
        /// Strings are tested on the value stack with Cla.StackCompareN. Other types are null when
        /// Distincts(0.0) reports them equal to zero.
        /// </summary>
        public virtual int Null()
        {
            if (this.BaseType() == (uint)TypeKind.TYP_STRING)
            {
                this.Push();
                if (Cla.StackCompareN() == 0)
                {
                    return 1;
                }
                return 0;
            }
            if (this.Distincts(0.0) == 0)
            {
                return 1;
            }
            return 0;
        }
        public abstract uint Size();
        /// <summary>
        /// Does nothing by default, and neither does ANSIOEMTRANS.
        /// </summary>
        public virtual void OEMANSITRANS()
        {
        }

        public virtual void ANSIOEMTRANS()
        {
        }

        public virtual void Bind()
        {
            this.error(7);
        }
    }
}
