/*
 * Holds a byte string built inside a fixed-capacity buffer the caller supplies. The struct keeps
 * the length, capacity and pointer, and each operation is forwarded through That to a
 * BufferedString_ object, which reaches the struct again through @_. Every append stops at size -
 * 1 bytes, so one byte is always left for the terminator that Str() writes. A null address or a
 * zero size makes the string use a shared one-byte buffer, so nothing can be appended to it.
 */
using System;
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    public unsafe partial struct BufferedString : IBufferedString
    {
        #region Fields

        private uint _len;
        private uint _size;

        #endregion Fields

        #region Properties

        public uint len { get { return _len; } set { _len = value; } }
        public uint size { get { return _size; } set { _size = value; } }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Builds the managed BufferedString_ over the given buffer and returns the address of the
        /// struct it lays out.
        /// </summary>
        public static BufferedString* @new(uint sz, sbyte* adr) { return new BufferedString_(sz, adr).@_; }
        public void delete() { That.delete(); }

        #region Helper

        /// <summary>
        /// Finds the managed BufferedString_ for this struct by passing the struct's own address to
        /// __Cla_Class.This.
        /// </summary>
        private BufferedString_ That => (BufferedString_)__Cla_Class.This((ulong)@_);
        public void clip() { That.clip(); }
        public void fill(sbyte c) { That.fill(c); }
        public void fill(sbyte c, uint count) { That.fill(c, count); }
        public uint strlen() { return That.strlen(); }
        public void __Add(sbyte* s) { That.__Add(s); }
        public void __Add(ref StrDesc s) { That.__Add(s); }
        public void __Add(uint n) { That.__Add(n); }
        public void __Add(int n) { That.__Add(n); }
        public void __Add(double n) { That.__Add(n); }
        public void __Add(sbyte c) { That.__Add(c); }
        public void __Add(Ufo* u) { That.__Add(u); }
        #endregion Helper

        #endregion Methods
    }
    public unsafe partial struct BufferedString : IBufferedString
    {
        #region Fields

        private sbyte* _str;

        #endregion Fields

        #region Properties

        public sbyte* str { get { return this._str; } set { this._str = value; } }
        #endregion Properties
        #region Helper        
        public sbyte* __sbyte { get { return str; } }
        #endregion Helper
    }
    public unsafe class BufferedString_ : __Cla_Class
    {
        #region Constructors

        public BufferedString_(uint sz, sbyte* adr)
        {
            @const(sizeof(BufferedString));
            @_->len = 0;
            // With no usable buffer, size is set to 1, so the writable room, size - 1, is 0.
            // Appends and fill then do nothing, and Str() still has a byte for its terminator.
            if (adr == null || sz == 0)
            { @_->str = DUMMY; @_->size = 1; return; }
            @_->str = adr;
            @_->size = sz;
        }

        #endregion Constructors

        #region Fields

        /// <summary>
        /// A single one-byte buffer shared by every BufferedString built without storage. Str()
        /// writes the terminator into it.
        /// </summary>
        private static sbyte* DUMMY = (sbyte*)mem.alloc(1);

        #endregion Fields

        #region Methods

        public BufferedString* @_ => (BufferedString*)this.an;

        public void clip()
        {
            uint i = @_->len;
            // Walks back over trailing spaces only. For example, "ab   " with len 5 ends with len
            // 2. A string made only of spaces ends with len 0.
            for (; i != 0 && (@_->str[i - 1] == ' '); i--) ;

            @_->len = i;
        }
        public void fill(sbyte c)
        {
            // uint.MaxValue selects the "fill to capacity" path in fill(c, count).
            fill(c, uint.MaxValue);
        }

        public void fill(sbyte c, uint count)
        {
            // Clamps count to the free room before the terminator byte. With size 10 and len 3,
            // uint.MaxValue or any count of 7 or more becomes 6, so the result is len 9.
            if (count == uint.MaxValue || count + @_->len >= @_->size)
            {
                count = @_->size - 1 - @_->len;
            }
            if (count != 0)
            {
                mem.set(@_->str + @_->len, (byte)c, count);
                @_->len += count;
            }
        }
        public uint strlen()
        { return @_->len; }

        public void __Add(string s)
        {
            // Converts the managed string to bytes with mem.GetSBytes and pins the first element,
            // so the pointer stays valid during the call to the pointer overload.
            fixed (sbyte* x = &mem.GetSBytes(s)[0])
            { __Add(x); }

        }
        public void __Add(sbyte* s)
        {
            if (s != null)
            {
                // The length is measured up to the terminator, so the terminator itself is never
                // copied.
                StrDesc D; D.str = s; D.len = (uint)mem.strlen(s);
                __Add(D);
            }
        }
        public void __Add(StrDesc s)
        {
            if (s.str != null && s.len != 0)
            {
                // Truncates to fit. With size 10, len 7 and s.len 5, only 2 bytes are copied and
                // len becomes 9.
                if (s.len + @_->len > @_->size - 1) { s.len = @_->size - 1 - @_->len; }
                if (s.len != 0) { mem.cpy(@_->str + @_->len, s.str, s.len); @_->len += s.len; }
            }
        }
        public void __Add(uint v)
        {
            // ultoa writes decimal text with a terminator, which the pointer overload then
            // measures with mem.strlen.
            sbyte* buf = stackalloc sbyte[20];
            Cla.ultoa(v, buf, 10);
            __Add(buf);
        }
        public void __Add(int v)
        {
            sbyte* buf = stackalloc sbyte[20];
            Cla.ltoa(v, buf, 10);
            __Add(buf);
        }

        public void __Add(double v)
        {
            sbyte* buf = stackalloc sbyte[40];
            uint len = (uint)mem.strlen(STACKEDDECIMAL_.gcvt(v, 15, buf));
            // Removes a trailing decimal point left by gcvt. For example, "3." becomes "3", while
            // "3.5" is left as it is.
            if (len != 0 && buf[len - 1] == '.') buf[len - 1] = 0;

            __Add(buf);
        }

        public void __Add(sbyte c)
        {
            // Appends one character only when a byte still remains after it for the terminator.
            if (@_->len + 1 <= @_->size - 1)
            {
                @_->str[@_->len] = c;
                @_->len = @_->len + 1;
            }
        }
        public void __Add(Ufo* u)
        {

            if (u != null && @_->len < @_->size - 1)
            {
                // The value is pushed, then popped as terminated text straight into the free tail,
                // which is limited to size - len bytes. The length is then measured again from the
                // start of str, and trailing spaces are trimmed.
                u->Push();
                Cla.PopCString(@_->str + @_->len, @_->size - @_->len);
                @_->len = (uint)mem.strlen(@_->str);
                clip();
            }
        }
        public sbyte* Str()
        {
            // Writes the terminator at len. This stays inside the buffer because every append
            // keeps len at or below size - 1.
            @_->str[@_->len] = 0;
            return @_->str;
        }

        #endregion Methods

    }
}
