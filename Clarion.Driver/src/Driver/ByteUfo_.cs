/*
 * ByteUfo_ narrows LongUfo_ to one unsigned byte. It reads, writes, clears and stores only the
 * byte at address, and reports a size of 1 and a type of TYP_BYTE. Comparison, stack and
 * conversion logic are inherited from LongUfo_, which calls these Long and Assign overrides.
 */
namespace Clarion.Driver
{
    using System;
    using System.Runtime.InteropServices;

    public class ByteUfo_ : LongUfo_
    {
        public override unsafe VarUfo* AClone(sbyte copy)
        {
            return (VarUfo*) ByteUfo.@new(this.@_->address, copy, base.@object);
        }

        public override unsafe void Assign(int l)
        {
            *((byte*) this.@_->address) = (byte) l;
        }

        /// <summary>
        /// Any way at or below zero gives 0 and any positive way gives 0xFF, the largest byte.
        /// Unlike LongUfo_, there is no separate lowest value.
        /// </summary>
        public override unsafe void Clear(sbyte way)
        {
            if (way <= 0)
            {
                *this.@_->address = 0;
            }
            else
            {
                *this.@_->address = -1;
            }
        }
        
        public override unsafe int Long()
        {
            if (this.@object != null)
            {
                // When a reference object is set, its Value is cast to byte instead of memory
                // being read.
                return (byte) this.@object.Value;
            }
            return *((byte*) this.@_->address);
        }
        public override uint Size()
        {
            return 1;
        }

        public override uint Type()
        {
            return (uint)TypeKind.TYP_BYTE;
        }
        public override unsafe uint Store(void* StoreTo)
        {
            *((byte*) StoreTo) = *((byte*) this.@_->address);
            return 1;
        }
        public unsafe ByteUfo* @_
        {
            get { return (ByteUfo*)an; }
        }
        /// <summary>
        /// Passes sizeof(ByteUfo) to the base setup in place of the LongUfo size.
        /// </summary>
        protected unsafe ByteUfo_(Clarion.RefWraps.IClaReference o) : base(sizeof(ByteUfo), o)
        {
        }

        public unsafe ByteUfo_(sbyte* m, sbyte copy) : this(null)
        {
            this.Init(m, 1, copy);
        }

        public unsafe ByteUfo_(sbyte* m, sbyte copy, Clarion.RefWraps.IClaReference o) : this(o)
        {
            this.Init(m, 1, copy);
        }
    }
}
