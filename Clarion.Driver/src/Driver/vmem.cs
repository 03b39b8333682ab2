namespace Clarion.Driver
{
    /// <summary>
    /// A cursor over a block of memory that the Ufo kinds write their values to (ToMem) and read
    /// them back from (FromMem): each put or get moves the cursor past what it handled.
    /// Unsigned values take 4 bytes; a string is its length as an unsigned, then its bytes.
    /// </summary>
    public unsafe struct vmem
    {
        public byte* ptr;

        public vmem(void* p) { ptr = (byte*)p; }

        public byte get_char() { return *ptr++; }

        public void put_char(byte c) { *ptr++ = c; }

        public uint get_unsigned()
        {
            uint u = *(uint*)ptr;
            ptr += sizeof(uint);
            return u;
        }

        public void put_unsigned(uint u)
        {
            *(uint*)ptr = u;
            ptr += sizeof(uint);
        }

        public void get_chars(void* dst, uint n)
        {
            if (n != 0)
                mem.cpy(dst, ptr, n);
            ptr += n;
        }

        public void put_chars(void* src, uint n)
        {
            if (n != 0)
                mem.cpy(ptr, src, n);
            ptr += n;
        }

        public void get_string(DynStr s)
        {
            uint n = get_unsigned();
            s.Set((sbyte*)ptr, n);
            ptr += n;
        }
    }
}
