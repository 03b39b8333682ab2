/*
 * VarUfo_ adds the storage rules for variables held at an address. Init either points at caller
 * memory or allocates a private copy marked with CopyMask, and Free releases only such a copy.
 * ToMem and FromMem serialize the variable as a type byte followed by its raw bytes.
 */
namespace Clarion.Driver
{
    using System;
    using System.Runtime.InteropServices;

    public abstract partial class VarUfo_ : Ufo_
    {
        public unsafe VarUfo* @_
        {
            get { return (VarUfo*)an; }
        }

        public unsafe void Init(sbyte* m, uint size, sbyte copy)
        {
            this.@_->flags = 0;
            // A null m with copy set still allocates size bytes but copies nothing into them.
            if (copy != 0)
            {
                this.@_->flags = (sbyte) (this.@_->flags | CopyMask);
                this.@_->address = (sbyte*) mem.alloc(size);
                if (m != null)
                {
                    mem.cpy(@_->address, m, size);
                }
            }
            else
            {
                this.@_->address = m;
            }
        }

        public virtual unsafe void SetAddress(sbyte* m)
        {
            this.@_->address = m;
        }
        public virtual unsafe int Match(ClassDesc* c, int n)
        {
            return this.VarUfo__Match(c, n);
        }

        public unsafe int VarUfo__Match(ClassDesc* c, int n)
        {
            field_descriptor* pointer = c->FieldDesc((uint) n);
            if (pointer->type != this.Type())
            {
                return 0;
            }
            if (pointer->size != this.Size())
            {
                return 0;
            }
            if (pointer->nelements() != 1)
            {
                return 0;
            }
            return 1;
        }

        public virtual unsafe uint Store(void* StoreTo)
        {
            return this.VarUfo__Store(StoreTo);
        }

        public unsafe uint VarUfo__Store(void* StoreTo)
        {
            uint n = this.Size();
            mem.cpy(StoreTo, this.Address(), n);
            return n;
        }
        public override unsafe sbyte* Address()
        {
            return this.@_->address;
        }
        public override void Free()
        {
            this.VarUfo__Free();
        }



        public unsafe void VarUfo__Free()
        {
            if ((this.@_->flags & CopyMask) != 0)
            {
                mem.free(@_->address);
            }
            this.@_->address = null;
            this.@_->flags = 0;
        }
        /// <summary>
        /// A type byte that does not match calls error(11); if that returns, the bytes are still
        /// read. When the variable does not own its buffer, Init first allocates one of TypeSize
        /// bytes, so the read goes into owned memory rather than the caller's.
        /// </summary>
        public override unsafe void FromMem(ref vmem v)
        {
            if (this.Type() != v.get_char())
            {
                this.error(11);
            }
            // The byte count comes from Cla.TypeSize of the type code, not from Size().
            uint nbytes = (uint) Cla.TypeSize((byte) this.Type());
            if ((this.@_->flags & CopyMask) == 0)
            {
                this.Init(null, nbytes, 1);
            }
            v.get_chars(@_->address, nbytes);
        }
        public override unsafe void ToMem(ref vmem v)
        {
            v.put_char((byte) this.Type());
            v.put_chars(@_->address, this.Size());
        }
    }
}
