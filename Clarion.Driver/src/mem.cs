/*
 * Provides C-runtime-style unmanaged memory and string services for code that works with raw
 * pointers. Blocks come from a private Win32 heap per managed thread. alloc puts an 8-byte header
 * holding the heap handle in front of each block, and realloc and free read that header back. A
 * shared table counts the live blocks on each heap, so free can destroy a heap once its last block
 * is released. The copy, compare and string helpers walk zero-terminated 8-bit buffers, and
 * several of them narrow .NET chars to one byte by casting. The remaining members are thin
 * wrappers over kernel32 and user32 calls, integer-numbered critical sections and global memory
 * handles.
 */
using System;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;
using DorbeVo.Clarion.Win32;
using Clarion.Driver;
using Clarion.RTL;

namespace Clarion
{
    /// <summary>
    /// Summary description for mem.
    /// </summary>
    public static class mem
    {
        /// <summary>
        /// Upper bound checked by EnsureSize: a buffer whose recorded size is above this is
        /// reallocated to the requested size, even when it is already big enough.
        /// </summary>
        public const Int32 BUFFER_MAX_SIZE = 16384;
        #region Heap Wrapper
        /// <summary>
        /// Win32 heap flag values. The heap calls below pass literal flags instead: 8
        /// (HEAP_ZERO_MEMORY) when allocating and 0 everywhere else.
        /// </summary>
        public const int HEAP_NO_SERIALIZE                  = 0x00000001;
        public const int HEAP_GROWABLE                      = 0x00000002;
        public const int HEAP_GENERATE_EXCEPTIONS           = 0x00000004;
        public const int HEAP_ZERO_MEMORY                   = 0x00000008;
        public const int HEAP_REALLOC_IN_PLACE_ONLY         = 0x00000010;
        public const int HEAP_TAIL_CHECKING_ENABLED         = 0x00000020;
        public const int HEAP_FREE_CHECKING_ENABLED         = 0x00000040;
        public const int HEAP_DISABLE_COALESCE_ON_FREE      = 0x00000080;

        public const int HEAP_CREATE_ALIGN_16               = 0x00010000;
        public const int HEAP_CREATE_ENABLE_TRACING         = 0x00020000; 

        public const int HEAP_MAXIMUM_TAG                   = 0x0FFF;
        public const int HEAP_PSEUDO_TAG_FLAG               = 0x8000;
        public const int HEAP_TAG_SHIFT                     = 18 + 6;
        #endregion
        #region GMEM definitions
        /// <summary>
        /// Flag values for the nFlags argument of globalAlloc and globalReAlloc.
        /// </summary>
        public const uint GMEM_FIXED        = 0x0000;
        public const uint GMEM_MOVEABLE     = 0x0002;
        public const uint GMEM_NOCOMPACT    = 0x0010;
        public const uint GMEM_NODISCARD    = 0x0020;
        public const uint GMEM_ZEROINIT     = 0x0040;
        public const uint GMEM_MODIFY       = 0x0080;
        public const uint GMEM_DISCARDABLE  = 0x0100;
        public const uint GMEM_NOT_BANKED   = 0x1000;
        public const uint GMEM_SHARE        = 0x2000;
        public const uint GMEM_DDESHARE     = 0x2000;
        public const uint GMEM_NOTIFY       = 0x4000;
        public const uint GMEM_LOWER        = 0x1000;
        #endregion

        /// <summary>
        /// Heap handles are carried as UInt32 values, because the pseudo-heap below stores them in
        /// block headers and uses them as hashtable keys.
        /// </summary>
        [DllImport("kernel32")]
        public static extern UInt32 HeapCreate(Int32 flags, Int32 size, Int32 max);
        [DllImport("kernel32")]
        public static extern UInt32 HeapDestroy(UInt32 hHeap);
        [DllImport("kernel32")]
        public static extern UInt32 GetProcessHeap();
        [DllImport("kernel32")]
        public static unsafe extern void* HeapAlloc(UInt32 hHeap, Int32 flags, Int32 size);
        [DllImport("kernel32")]
        public static unsafe extern bool HeapFree(UInt32 hHeap, Int32 flags, void* block);
        [DllImport("kernel32")]
        public static unsafe extern void* HeapReAlloc(UInt32 hHeap, Int32 flags, void* block, Int32 size);

        [DllImport("kernel32")]
        public static extern UInt32 GetLastError();
        [DllImport("kernel32")]
        public static extern void SetLastError(UInt32 n);
        [DllImport("kernel32")]
        public static extern UInt32 GetTickCount();

        #region Psuedo-Heap Implementation
        /// <summary>
        /// Maps a managed thread id to the handle of the heap created for that thread.
        /// </summary>
        private static Hashtable m_htEval = new Hashtable();
        /// <summary>
        /// Maps a heap handle to the number of its blocks not yet freed. It also serves as the lock
        /// object for all heap bookkeeping, including access to m_htEval.
        /// </summary>
        private static Hashtable m_htAlloc = new Hashtable();
        /// <summary>
        /// Maps the integer ids handed out by InitializeCriticalSection to their CriticalSection
        /// objects.
        /// </summary>
        private static Hashtable m_htLocks = new Hashtable();
        /// <summary>
        /// Next critical-section id. It only increments, so a deleted id is never handed out again.
        /// </summary>
        private static UInt32 m_nLock = 0;

        /// <summary>
        /// Header placed in front of every block returned by alloc and realloc: the owning heap
        /// handle at offset 0 and the total allocation size, header included, at offset 4.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size=8)]
        private struct v_alloc
        {
            [FieldOffset(0)]public UInt32 h;
            [FieldOffset(4)]public Int32 len;

            /// <summary>
            /// Fills the header in place and returns the address just past it, which is the pointer
            /// callers see. _this must be the header's own address.
            /// </summary>
            public unsafe void* Init(UInt32 ph, Int32 nSize, v_alloc* _this)
            {
                h = ph;
                len = nSize;
                return _this + 1;
            }
            public UInt32 PH 
            {
                get { return h; }
            }
            /// <summary>
            /// Always 8, because the explicit layout fixes the struct size. alloc and realloc add
            /// this to every request.
            /// </summary>
            unsafe public static int size
            {
                get { return sizeof(v_alloc); }
            }

        }
        /// <summary>
        /// Used only by sleep; the argument is in milliseconds.
        /// </summary>
        [DllImport("kernel32")]
        private static extern UInt32 Sleep(UInt32 ms);

        /// <summary>
        /// Returns the managed thread id, not the OS thread id, so heap ownership follows managed
        /// threads.
        /// </summary>
        public static UInt32 GetCurrentThreadId()
        {
            return (UInt32)System.Threading.Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Returns the calling thread's heap, creating it on first use.
        /// </summary>
        private static UInt32 PH
        {
            get
            {
                UInt32 p;
                UInt32 nThread;
                // alloc already holds this same lock when it reads PH. Monitor locks are
                // reentrant, so the nested lock does not block.
                lock (m_htAlloc)
                {
                    nThread = GetCurrentThreadId();
                    if (!m_htEval.ContainsKey(nThread))
                    {
                        // Zero flags and zero initial and maximum sizes create a growable,
                        // serialized heap. Its live-block count starts at 0, and alloc raises it
                        // immediately.
                        p = HeapCreate(0, 0, 0);
                        m_htEval[nThread] = p;
                        m_htAlloc[p] = (UInt32)0;
                    }
                    else
                        p = (UInt32)m_htEval[nThread];
                }
                return p;
            }
        }

        /// <summary>
        /// Allocates size zero-filled bytes on the caller's heap and returns a pointer 8 bytes past
        /// the start of the underlying heap block. The pointer must be released with free or
        /// resized with realloc, never passed to HeapFree directly.
        /// </summary>
        unsafe public static void* alloc(UInt32 size)
        {
            UInt32 p;
            v_alloc* ptr = null;
            // Total request including the header; for example, alloc(10) asks the heap for 18
            // bytes.
            Int32 n = (Int32)size + v_alloc.size;
            lock (m_htAlloc)
            {
                p = PH;
                try
                {
                    // Flag 8 zero-fills the block. Without HEAP_GENERATE_EXCEPTIONS, a failed
                    // request returns null, which the next check turns into
                    // InvalidClarionOperationException.
                    ptr = (v_alloc*)HeapAlloc(p, 8, n);
                }
                catch (Exception)
                { throw new InvalidClarionOperationException(); }
                if (ptr == null)
                    throw new InvalidClarionOperationException();

                // The count is raised inside the lock, so free on another thread cannot see the
                // heap at zero and destroy it between these steps.
                m_htAlloc[p] = (UInt32)m_htAlloc[p] + 1;
            }
            // If HeapAlloc returned 0x1000, the header occupies 0x1000 to 0x1007 and the caller
            // receives 0x1008.
            return ptr->Init(p, n, ptr);
        }

        /// <summary>
        /// Signed convenience overload; the size is reinterpreted as UInt32.
        /// </summary>
        unsafe public static void* alloc(Int32 size)
        {
            return mem.alloc((UInt32)size);
        }
        
        /// <summary>
        /// The zero-filling comes from alloc's HEAP_ZERO_MEMORY flag.
        /// </summary>
        unsafe public static void* calloc(UInt32 num, UInt32 size)
        {
            return mem.alloc(num * size);
        }

        /// <summary>
        /// A null block behaves like alloc. Otherwise the block is resized on the heap recorded in
        /// its header, which is not necessarily the caller's heap. The live-block count is
        /// unchanged, because the number of blocks stays the same.
        /// </summary>
        unsafe public static void* realloc(void* block, UInt32 size)
        {
            if (block == null)
                return mem.alloc(size);

            // Steps back from the caller's pointer to the header written by Init.
            v_alloc* p = ((v_alloc*)block) - 1;
            UInt32 h = p->PH;
            Int32 n = (Int32)size + v_alloc.size;

            try
            {
                // HeapReAlloc may move the block. It keeps the old contents up to the smaller
                // size, and flag 8 zero-fills any growth.
                p = (v_alloc*)HeapReAlloc(h, 8, p, n);
            }
            catch (Exception)
            { throw new InvalidClarionOperationException(); }
            if (p == null)
                throw new InvalidClarionOperationException();
            // Rewrites the header at the possibly new address with the new total size, then
            // returns the address past it.
            return p->Init(h, n, p);
        }
    
        /// <summary>
        /// A null block is ignored. When the heap's live-block count reaches zero, the whole heap
        /// is destroyed. The owning thread's heap mapping is also dropped, so that thread's next
        /// alloc creates a fresh heap.
        /// </summary>
        unsafe public static void free(void* block)
        {
            if (block == null)
                return;

            // The heap handle is read from the header before HeapFree, because the header memory
            // belongs to the heap once the block is freed.
            v_alloc* p = ((v_alloc*)block) - 1;
            UInt32 h = p->PH;
            try
            {
                // The free itself runs outside the lock. Only the counter update and any heap
                // teardown below are serialized.
                HeapFree(h, 0, p);
            }
            catch (Exception)
            { throw new InvalidClarionOperationException(); }

            UInt32 nAlloc;
            UInt32 nThread;
            
            lock (m_htAlloc)
            {
                // Drops this heap's live count by one. Passing a pointer that alloc did not return
                // breaks this lookup.
                nAlloc = (UInt32)m_htAlloc[h] - 1;
                m_htAlloc[h] = nAlloc;
                if (nAlloc == 0)
                {
                    m_htAlloc.Remove(h);
                    // The mapping removed here is the one that points to heap h, whichever
                    // thread owns it.
                    object owner = null;
                    // Linear scan over every thread's entry, since the heap handle is a value in
                    // m_htEval, not a key.
                    foreach (DictionaryEntry e in m_htEval)
                        if ((UInt32)e.Value == h)
                            owner = e.Key;
                    if (owner != null)
                    {
                        nThread = (UInt32)owner;
                        m_htEval.Remove(nThread);
                    }
                    // Destroyed while the lock is still held, so no alloc can fetch this handle
                    // through PH between the mapping removal and the destroy.
                    HeapDestroy(h);
                }
            }
        }
        #endregion

        /// <summary>
        /// memmove-style copy of count bytes that handles overlapping ranges by choosing the
        /// direction. For "abcd" with cpy(buf+1, buf, 3), s is below d, so it copies backward from
        /// the end and leaves "aabc".
        /// </summary>
        unsafe public static void* cpy(void* dst, void* src, UInt32 count)
        {
            byte* s = (byte*)src;
            byte* d = (byte*)dst;

            if (s > d)
            {
                while (count-- != 0)
                    *d++ = *s++;
            }
            else if (s < d)
            {
                s += count;
                d += count;
                while (count-- != 0)
                    *(--d) = *(--s);
            }
            // When src and dst are equal, neither branch runs and nothing is copied.
            return dst;
        }
        #region get functions
        /// <summary>
        /// Reads two bytes from any address, aligned or not, into a local, in the machine's byte
        /// order. On a little-endian machine, bytes 34 12 give 0x1234. The direction test compares
        /// against the stack local, and either branch fills the same two bytes.
        /// </summary>
        unsafe public static Int16 get_short(void* src)
        {
            Int16 i;
            UInt32 count = 2;
            byte* s = (byte*)src;
            byte* dst = (byte*)&i;
            byte* d = dst;

            if (s > d)
            {
                while (count-- != 0)
                    *d++ = *s++;
            }
            else if (s < d)
            {
                s += count;
                d += count;
                while (count-- != 0)
                    *(--d) = *(--s);
            }
            return i;
        }
        /// <summary>
        /// Same two-byte read as get_short, returned unsigned.
        /// </summary>
        unsafe public static UInt16 get_ushort(void* src)
        {
            UInt16 i;
            UInt32 count = 2;
            byte* s = (byte*)src;
            byte* dst = (byte*)&i;
            byte* d = dst;

            if (s > d)
            {
                while (count-- != 0)
                    *d++ = *s++;
            }
            else if (s < d)
            {
                s += count;
                d += count;
                while (count-- != 0)
                    *(--d) = *(--s);
            }
            return i;
        }
        /// <summary>
        /// Same byte-wise read over four bytes, so misaligned record fields can be read.
        /// </summary>
        unsafe public static Int32 get_int(void* src)
        {
            Int32 i;
            UInt32 count = 4;
            byte* s = (byte*)src;
            byte* dst = (byte*)&i;
            byte* d = dst;

            if (s > d)
            {
                while (count-- != 0)
                    *d++ = *s++;
            }
            else if (s < d)
            {
                s += count;
                d += count;
                while (count-- != 0)
                    *(--d) = *(--s);
            }
            return i;
        }
        /// <summary>
        /// Four-byte unsigned variant of get_int.
        /// </summary>
        unsafe public static UInt32 get_uint(void* src)
        {
            UInt32 i;
            UInt32 count = 4;
            byte* s = (byte*)src;
            byte* dst = (byte*)&i;
            byte* d = dst;

            if (s > d)
            {
                while (count-- != 0)
                    *d++ = *s++;
            }
            else if (s < d)
            {
                s += count;
                d += count;
                while (count-- != 0)
                    *(--d) = *(--s);
            }
            return i;
        }
        /// <summary>
        /// Eight-byte read into a local, in machine byte order.
        /// </summary>
        unsafe public static Int64 get_long(void* src)
        {
            Int64 i;
            UInt32 count = 8;
            byte* s = (byte*)src;
            byte* dst = (byte*)&i;
            byte* d = dst;

            if (s > d)
            {
                while (count-- != 0)
                    *d++ = *s++;
            }
            else if (s < d)
            {
                s += count;
                d += count;
                while (count-- != 0)
                    *(--d) = *(--s);
            }
            return i;
        }
        /// <summary>
        /// Eight-byte unsigned variant of get_long.
        /// </summary>
        unsafe public static UInt64 get_ulong(void* src)
        {
            UInt64 i;
            UInt32 count = 8;
            byte* s = (byte*)src;
            byte* dst = (byte*)&i;
            byte* d = dst;

            if (s > d)
            {
                while (count-- != 0)
                    *d++ = *s++;
            }
            else if (s < d)
            {
                s += count;
                d += count;
                while (count-- != 0)
                    *(--d) = *(--s);
            }
            return i;
        }
        #endregion
        #region set functions
        /// <summary>
        /// Writes the four bytes of src to dst in machine byte order at any alignment, and returns
        /// dst so calls can be chained.
        /// </summary>
        unsafe public static void* set(void* dst, Int32 src)
        {
            UInt32 count = 4;
            byte* s = (byte*)&src;
            byte* d = (byte*)dst;

            if (s > d)
            {
                while (count-- != 0)
                    *d++ = *s++;
            }
            else if (s < d)
            {
                s += count;
                d += count;
                while (count-- != 0)
                    *(--d) = *(--s);
            }
            return dst;
        }
        /// <summary>
        /// Unsigned four-byte variant of the Int32 set.
        /// </summary>
        unsafe public static void* set(void* dst, UInt32 src)
        {
            UInt32 count = 4;
            byte* s = (byte*)&src;
            byte* d = (byte*)dst;

            if (s > d)
            {
                while (count-- != 0)
                    *d++ = *s++;
            }
            else if (s < d)
            {
                s += count;
                d += count;
                while (count-- != 0)
                    *(--d) = *(--s);
            }
            return dst;
        }
        /// <summary>
        /// Writes eight bytes; the caller must own eight bytes at dst.
        /// </summary>
        unsafe public static void* set(void* dst, Int64 src)
        {
            UInt32 count = 8;
            byte* s = (byte*)&src;
            byte* d = (byte*)dst;

            if (s > d)
            {
                while (count-- != 0)
                    *d++ = *s++;
            }
            else if (s < d)
            {
                s += count;
                d += count;
                while (count-- != 0)
                    *(--d) = *(--s);
            }
            return dst;
        }
        /// <summary>
        /// Unsigned eight-byte variant.
        /// </summary>
        unsafe public static void* set(void* dst, UInt64 src)
        {
            UInt32 count = 8;
            byte* s = (byte*)&src;
            byte* d = (byte*)dst;

            if (s > d)
            {
                while (count-- != 0)
                    *d++ = *s++;
            }
            else if (s < d)
            {
                s += count;
                d += count;
                while (count-- != 0)
                    *(--d) = *(--s);
            }
            return dst;
        }
        /// <summary>
        /// Writes two bytes.
        /// </summary>
        unsafe public static void* set(void* dst, Int16 src)
        {
            UInt32 count = 2;
            byte* s = (byte*)&src;
            byte* d = (byte*)dst;

            if (s > d)
            {
                while (count-- != 0)
                    *d++ = *s++;
            }
            else if (s < d)
            {
                s += count;
                d += count;
                while (count-- != 0)
                    *(--d) = *(--s);
            }
            return dst;
        }
        /// <summary>
        /// Unsigned two-byte variant.
        /// </summary>
        unsafe public static void* set(void* dst, UInt16 src)
        {
            UInt32 count = 2;
            byte* s = (byte*)&src;
            byte* d = (byte*)dst;

            if (s > d)
            {
                while (count-- != 0)
                    *d++ = *s++;
            }
            else if (s < d)
            {
                s += count;
                d += count;
                while (count-- != 0)
                    *(--d) = *(--s);
            }
            return dst;
        }
        #endregion
        #region equivalent to memxxx
        /// <summary>
        /// memcmp-style comparison. It returns the first nonzero difference of the src byte minus
        /// the dst byte, or 0 when all count bytes match or when count is 0 or less. For "AB"
        /// against "AC" it returns 'B' - 'C' = -1.
        /// </summary>
        unsafe public static Int32 cmp(void* src, void* dst, Int32 count)
        {
            Int32 v = 0;
            byte* d = (byte*)src;
            byte* s = (byte*)dst;
            while (count-- > 0)
            {
                // The bytes are unsigned, so the difference lies in -255 to 255, not just -1, 0 or
                // 1.
                if ((v = (Int32)(*d++ - *s++)) != 0)
                    break;
            }
            return v;
        }
        /// <summary>
        /// Overlap-safe copy of Length bytes that returns Dest. It copies forward when Source is
        /// above Dest and backward otherwise.
        /// </summary>
        unsafe public static byte* move(byte* Dest, byte* Source, UInt32 Length)
        {
            byte* d;
            byte* s;

            if (Source > Dest)
            {
                d = Dest;
                s = Source;
                while (Length-- > 0)
                    *d++ = *s++;
            }
            else
            {
                // Equal pointers also take this backward path, copying each byte onto itself.
                d = Dest + Length;
                s = Source + Length;
                while (Length-- > 0)
                    *(--d) = *(--s);
            }
            return Dest;
        }
        #endregion
        #region string services
        /// <summary>
        /// Counts bytes up to the first zero. A null pointer gives 0.
        /// </summary>
        unsafe public static Int32 strlen(void* block)
        {
            Int32 rc = 0;
            if (block != null)
            {
                byte* p = (byte*)block;
                while (*p++ != 0)
                    rc++;
            }
            return rc;
        }
        /// <summary>
        /// Copies a zero-terminated string into a new alloc block of length plus one. The caller
        /// must release it with free.
        /// </summary>
        unsafe public static sbyte* strdup(sbyte* src)
        {
            Int32 n = mem.strlen(src);
            sbyte* dst = (sbyte*)mem.alloc(n+1);

            if (dst != null)
            {
                for (Int32 a = 0; a < n; a++)
                    dst[a] = src[a];
                dst[n] = 0;
            }
            return dst;
        }
        /// <summary>
        /// Each char is cast to sbyte, so only its low 8 bits are kept. The result is always
        /// terminated and must be released with free.
        /// </summary>
        unsafe public static sbyte* strdup(string src)
        {
            Int32 n = src.Length;
            sbyte* dst = (sbyte*)mem.alloc(n + 1);

            if (dst != null)
            {
                for (Int32 a = 0; a < n; a++)
                    dst[a] = (sbyte)src[a];
                dst[n] = 0;
            }
            return dst;
        }
        /// <summary>
        /// Copies exactly count bytes, including any zero bytes among them, then appends a
        /// terminator at index count.
        /// </summary>
        unsafe public static sbyte* strdup(sbyte* src, Int32 count)
        {
            sbyte* dst = (sbyte*)mem.alloc(count + 1);

            if (dst != null)
            {
                for (Int32 n = 0; n < count; n++)
                    dst[n] = src[n];
                dst[count] = 0;
            }
            return dst;
        }

        /// <summary>
        /// Returns a pointer to the first byte equal to ch, or null when ch is absent or block is
        /// null. ch is narrowed to its low 8 bits before comparing.
        /// </summary>
        unsafe public static sbyte* strchr(sbyte* block, char ch)
        {
            sbyte* rc = null;
            if (block != null)
            {
                sbyte* p = block;
                while (*p != 0 && *p != (sbyte)ch)
                    p++;
                // Because the loop also stops at the terminator, searching for 0 returns the
                // address of the terminator itself.
                if (*p == (sbyte)ch)
                    rc = p;
            }
            return rc;
        }
        /// <summary>
        /// memchr-style search over exactly NumChars bytes, ignoring zeros. Bytes are compared as 0
        /// to 255, so a SearchChar outside that range is never found.
        /// </summary>
        unsafe public static byte* chr(void* Obj, Int32 SearchChar, UInt32 NumChars)
        {
            byte* p = (byte*)Obj;
            while(NumChars-- > 0)
            {
                if(*p == SearchChar)
                    return p;
                p++;
            }
            return null;
        }


        /// <summary>
        /// Same search as the char overload, without narrowing ch.
        /// </summary>
        unsafe public static sbyte* strchr(sbyte* block, sbyte ch)
        {
            sbyte* rc = null;
            if (block != null)
            {
                sbyte* p = block;
                while (*p != 0 && *p != ch)
                    p++;
                if (*p == ch)
                    rc = p;
            }
            return rc;
        }
        /// <summary>
        /// Appends src2, including its terminator, to the end of src1. src1 must have room for both
        /// strings. A null src2 leaves src1 unchanged and returns null.
        /// </summary>
        unsafe public static sbyte* strcat(sbyte* src1, sbyte* src2)
        {
            if (src2 != null)
            {
                Int32 n = mem.strlen(src1);
                Int32 a = mem.strlen(src2);
                for (Int32 i = 0; i < a + 1; i++)
                {
                    src1[n] = src2[i];
                    n++;
                }
                // n now counts past the copied terminator. For "ab" plus "cd", bytes are written
                // at 2, 3 and 4, and the returned pointer is &src1[5].
                return &src1[n];
            }
            return null;
        }

        /// <summary>
        /// Appends the low byte of each char of src2 and then a terminator. Unlike the sbyte
        /// overload, the returned pointer is the address of that terminator.
        /// </summary>
        unsafe public static sbyte* strcat(sbyte* src1, string src2)
        {
            if (src2 != null)
            {
                Int32 n = mem.strlen(src1);
                Int32 a = src2.Length;
                for (Int32 i = 0; i < a; i++)
                {
                    src1[n] = (sbyte)src2[i];
                    n++;
                }
                src1[n] = 0;
                return &src1[n];
            }
            return null;
        }

        /// <summary>
        /// Overlap-safe copy of a zero-terminated string, including its terminator. If either
        /// pointer is null, nothing is copied.
        /// </summary>
        unsafe public static void strcpy(void* dst, void* src)
        {
            if ((dst != null) && (src != null))
            {
                byte* s = (byte*)src;
                byte* d = (byte*)dst;
                // The length is measured before copying, so an overlapping destination cannot
                // change how many bytes are moved.
                Int32 n = mem.strlen(s) + 1;

                if (s > d)
                {
                    while (n-- != 0)
                        *d++ = *s++;
                }
                else if (s < d)
                {
                    s += n;
                    d += n;
                    while (n-- != 0)
                        *(--d) = *(--s);
                }
            }
        }

        /// <summary>
        /// Encodes s through GetSBytes, then copies it with the pointer overload. The array always
        /// ends with an appended zero, so &amp;chrs[0] is valid even for an empty s.
        /// </summary>
        unsafe public static void strcpy(void* dst, string s)
        {
            sbyte[] chrs = mem.GetSBytes(s);
            fixed (SByte* p = &chrs[0])
            {
                mem.strcpy(dst, p);
            }
        }
        /// <summary>
        /// Copies exactly count bytes in the overlap-safe direction. It neither stops at a zero
        /// byte nor appends one, and a count of 0 copies nothing.
        /// </summary>
        unsafe public static void strncpy(void* dst, void* src, Int32 count)
        {
            if ((dst != null) && (src != null))
            {
                byte* s = (byte*)src;
                byte* d = (byte*)dst;

                if (s > d)
                {
                    while (count-- != 0)
                        *d++ = *s++;
                }
                else if (s < d)
                {
                    s += count;
                    d += count;
                    while (count-- != 0)
                        *(--d) = *(--s);
                }
            }
        }
        /// <summary>
        /// Compares a zero-terminated buffer with a .NET string, treating the end of Str2 as a zero
        /// byte. For "ab" against "abc", the loop ends with c1 = 0 and c2 = 'c', giving -99.
        /// </summary>
        unsafe public static Int32 strcmp(sbyte* Str1, string Str2)
        {
            Int32 n = 0;
            sbyte c1 = *Str1;
            sbyte c2 = (n < Str2.Length) ? (sbyte)Str2[n] : (sbyte)0;
            while ((c1 != 0) && (c2 != 0))
            {
                if (c1 != c2)
                    return c1 - c2;
                Str1++;
                n++;
                c1 = *Str1;
                c2 = (n < Str2.Length) ? (sbyte)Str2[n] : (sbyte)0;
            }
            return c1 - c2;
        }
        /// <summary>
        /// Compares signed bytes, so bytes of 0x80 and above are negative and sort before ASCII.
        /// The result is the first difference, or 0 when both strings end together.
        /// </summary>
        unsafe public static Int32 strcmp(sbyte* Str1, sbyte* Str2)
        {
            sbyte c1 = *Str1;
            sbyte c2 = *Str2;
            while ((c1 != 0) && (c2 != 0))
            {
                if (c1 != c2)
                    return c1 - c2;
                Str1++;
                Str2++;
                c1 = *Str1;
                c2 = *Str2;
            }
            return c1 - c2;
        }
        /// <summary>
        /// Like the signed strcmp, but each byte is passed through Char.ToUpper first, so "abc" and
        /// "ABC" return 0.
        /// </summary>
        unsafe public static Int32 stricmp(sbyte* Str1, sbyte* Str2)
        {
            sbyte c1 = (sbyte)(Char.ToUpper((char)*Str1));
            sbyte c2 = (sbyte)(Char.ToUpper((char)*Str2));
            while ((c1 != 0) && (c2 != 0))
            {
                if (c1 != c2)
                    return c1 - c2;
                Str1++;
                Str2++;
                c1 = (sbyte)(Char.ToUpper((char)*Str1));
                c2 = (sbyte)(Char.ToUpper((char)*Str2));
            }
            return c1 - c2;
        }
        /// <summary>
        /// memset-style fill of count bytes with b.
        /// </summary>
        unsafe public static void set(void* dst, byte b, Int32 count)
        {
            byte* d = (byte*)dst;
            while (count-- != 0)
                *d++ = b;
        }
        /// <summary>
        /// Unsigned-count variant of the fill.
        /// </summary>
        unsafe public static void set(void* dst, byte b, UInt32 count)
        {
            byte* d = (byte*)dst;
            while (count-- != 0)
                *d++ = b;
        }

        /// <summary>
        /// Allocates a terminated copy of s with each char narrowed to one byte. The caller must
        /// release it with free.
        /// </summary>
        unsafe public static sbyte* strset(string s)
        {
            Int32 n = 0;
            Int32 c = s.Length;
            sbyte* dest = (sbyte*)mem.alloc(c - n + 1);
            while (n < c)
            {
                dest[n] = (sbyte)s[n];
                n++;
            }
            dest[c] = 0;
            return dest;
        }
        /// <summary>
        /// Upper-cases bytes in place up to the terminator and returns the original pointer.
        /// </summary>
        unsafe public static sbyte* strupr(sbyte* c)
        {
            sbyte* rc = c;
            while (*rc != 0)
            {
                *rc = (sbyte)Char.ToUpper((char)*rc);
                rc++;
            }
            return c;
        }
        /// <summary>
        /// Lower-cases bytes in place and returns the original pointer.
        /// </summary>
        unsafe public static sbyte* strlwr(sbyte* c)
        {
            sbyte* rc = c;
            while (*rc != 0)
            {
                *rc = (sbyte)Char.ToLower((char)*rc);
                rc++;
            }
            return c;
        }
        #endregion



        /// <summary>
        /// Formats with string.Format, so placeholders are {0}-style, not printf specifiers. It
        /// then writes the low byte of each char and a terminator. For example, sprintf(buf,
        /// "{0}-{1}", 7, "x") writes "7-x" and a zero, so buffer must hold the formatted length
        /// plus one.
        /// </summary>
        unsafe public static void sprintf(sbyte* buffer, string format, params object[] list)
        {
            string s = string.Format(format, list);
            char[] arr = s.ToCharArray();
            fixed (char* p = arr)
            {
                Int32 k = 0;
                Int32 n = arr.Length;
                while (k < n)
                {
                    buffer[k] = (sbyte)p[k];
                    k++;
                }
                buffer[k] = 0;
            }
        }
        /// <summary>
        /// Bound explicitly to the ANSI export, so the 8-bit buffers are passed to the matching
        /// entry point.
        /// </summary>
        [DllImport("kernel32", EntryPoint="GetFullPathNameA")]
        unsafe public static extern int GetFullPathNameA(sbyte* lpFileName, int nBuffLen, sbyte* lpBuff, sbyte** lpFilePart);

        unsafe public static int GetFullPathName(sbyte* lpFileName, int nBuffLen, sbyte* lpBuff, sbyte** lpFilePart)
        {
            return GetFullPathNameA(lpFileName, nBuffLen, lpBuff, lpFilePart);
        }

        /// <summary>
        /// With the default ANSI character set and without exact spelling, the runtime resolves
        /// this name to the A-suffixed export. The same applies to lstrcmpi, lstrcmp,
        /// GetCurrentDirectory and the user32 conversions below.
        /// </summary>
        [DllImport("kernel32", EntryPoint="GetShortPathName")]
        unsafe public static extern uint GetShortPathName(sbyte* lpLongPath, sbyte* lpShortPath, uint nSize);

        [DllImport("kernel32", EntryPoint="GetPrivateProfileStringA")]
        unsafe public static extern uint GetPrivateProfileStringA(sbyte* lpAppName, sbyte* lpKeyName, sbyte* lpDefault, sbyte* lpRetStr, uint nSize, sbyte* lpFileName);

        /// <summary>
        /// Reads a value from a named ini file into lpRetStr, which holds at most nSize characters.
        /// </summary>
        unsafe public static uint GetPrivateProfileString(sbyte* lpAppName, sbyte* lpKeyName, sbyte* lpDefault, sbyte* lpRetStr, uint nSize, sbyte* lpFileName)
        {
            return GetPrivateProfileStringA(lpAppName, lpKeyName, lpDefault, lpRetStr, nSize, lpFileName);
        }

        [DllImport("kernel32", EntryPoint="GetProfileStringA")]
        unsafe public static extern uint GetProfileStringA(sbyte* lpAppName, sbyte* lpKeyName, sbyte* lpDefault, sbyte* lpRetStr, uint nSize);

        /// <summary>
        /// Same as GetPrivateProfileString, but reads from the system profile instead of a named
        /// file.
        /// </summary>
        unsafe public static uint GetProfileString(sbyte* lpAppName, sbyte* lpKeyName, sbyte* lpDefault, sbyte* lpRetStr, uint nSize)
        {
            return GetProfileStringA(lpAppName, lpKeyName, lpDefault, lpRetStr, nSize);
        }

        [DllImport("kernel32", EntryPoint="lstrcmpi")]
        unsafe public static extern int lstrcmpi(sbyte* lpStr1, sbyte* lpStr2);

        [DllImport("kernel32", EntryPoint="lstrcmp")]
        unsafe public static extern int lstrcmp(sbyte* lpStr1, sbyte* lpStr2);

        [DllImport("kernel32", EntryPoint = "GetCurrentDirectory")]
        unsafe public static extern int GetCurrentDirectory(int nLen, sbyte* lpBuf);

        /// <summary>
        /// Both time calls take a pointer to a caller-owned SYSTEMTIME.
        /// </summary>
        [DllImport("kernel32", EntryPoint="GetLocalTime")]
        unsafe public static extern void GetLocalTime(SYSTEMTIME* st);

        [DllImport("kernel32", EntryPoint="SetLocalTime")]
        unsafe public static extern void SetLocalTime(SYSTEMTIME* st);
        #region user32 - char conversion functions
        /// <summary>
        /// Converts between the ANSI and OEM code pages. The Buff variants take an explicit length
        /// instead of relying on a terminator.
        /// </summary>
        [DllImport("user32", EntryPoint="CharToOem")]
        unsafe public static extern int CharToOem(sbyte* lpszSrc, sbyte* lpszDst);
        [DllImport("user32", EntryPoint = "OemToChar")]
        unsafe public static extern int OemToChar(sbyte* lpszSrc, sbyte* lpszDst);
        [DllImport("user32", EntryPoint = "CharToOemBuff")]
        unsafe public static extern int CharToOemBuff(sbyte* lpszSrc, sbyte* lpszDst, UInt32 cchDstLength);
        [DllImport("user32", EntryPoint = "OemToCharBuff")]
        unsafe public static extern int OemToCharBuff(sbyte* lpszSrc, sbyte* lpszDst, UInt32 cchDstLength);
        #endregion
        #region utility functions
        /// <summary>
        /// Returns nonzero when the file APIs use the ANSI code page, and zero when they use OEM.
        /// </summary>
        [DllImport("kernel32", EntryPoint="AreFileApisANSI")]
        public static extern Int32 AreFileApisANSI();
        /// <summary>
        /// Allocates a terminated copy of s with each char cast to one byte, like strset. The
        /// caller must release it with free.
        /// </summary>
        unsafe public static sbyte* ToBytes(string s)
        {
            sbyte* p = (sbyte*)mem.alloc(s.Length + 1);
            Int32 n = 0;
            Int32 l = s.Length;
            while (n < l)
            {
                p[n] = (sbyte)s[n];
                n++;
            }
            p[s.Length] = 0;
            return p;
        }
        /// <summary>
        /// Unlike ToBytes, encodes through ClaString.GetBytes and returns a managed array, so
        /// nothing needs freeing. The array is one element longer than the encoding, and that last
        /// element is 0.
        /// </summary>
        unsafe public static sbyte[] GetSBytes(string s)
        {
            ClaString str = new ClaString(s);
            byte[] b = str.GetBytes();
            sbyte[] arr = new sbyte[b.Length + 1];
            fixed (byte* p = b)
            {
                fixed (sbyte* p1 = &arr[0])
                {
                    mem.cpy(p1, p, (UInt32)b.Length);
                    p1[b.Length] = 0;
                }
            }
            return arr;
        }

        /// <summary>
        /// Copies the array's bytes to p without a terminator and returns the address just past the
        /// last byte written, so calls can be chained. An empty array skips &amp;Array[0], which
        /// would throw, and returns p unchanged.
        /// </summary>
        unsafe public static sbyte* ArrayCopy(sbyte* p, byte[] Array)
        {
            int i = 0;
            if (Array.Length > 0)
            {
                fixed (byte* p1 = &Array[0])
                {
                    int j = Array.Length;
                    while (i < j)
                    {
                        p[i] = (sbyte)p1[i];
                        i++;
                    }
                }
            }
            return p + i;
        }

        /// <summary>
        /// Writes the low byte of each char and a terminator into caller-owned memory, with no
        /// allocation. p needs s.Length + 1 bytes.
        /// </summary>
        unsafe public static void StrCopy(sbyte* p, string s)
        {
            int n = 0;
            int c = s.Length;
            while (n < c)
            {
                p[n] = (sbyte)s[n];
                n++;
            }
            p[s.Length] = 0;
        }

        /// <summary>
        /// Makes s point to a buffer of at least nSize bytes and records its size in nAlloc. It
        /// reallocates when s is null, when nAlloc is smaller than nSize, or when nAlloc is above
        /// BUFFER_MAX_SIZE. For example, nAlloc 20000 with nSize 100 shrinks the buffer to 100,
        /// while nAlloc 100 with nSize 50 leaves it untouched.
        /// </summary>
        [InternalProcAttribute]
        unsafe public static void EnsureSize(ref sbyte* s, ref int nAlloc, int nSize)
        {
            if ((nAlloc < nSize) || (nAlloc > mem.BUFFER_MAX_SIZE) || (s == null))
            {
                // realloc allocates when s is null and otherwise keeps existing contents up to the
                // new size.
                s = (sbyte*)mem.realloc(s, (uint)nSize);
                nAlloc = nSize;
            }
        }

        #endregion
        #region thread
        /// <summary>
        /// Same managed thread id that keys the per-thread heaps.
        /// </summary>
        public static UInt32 CurrentThreadId()
        {
            return GetCurrentThreadId();
        }

        /// <summary>
        /// Hands back a new id through n and registers a fresh CriticalSection under it. The
        /// counter is read and bumped under m_htLocks, so two threads never receive the same id.
        /// </summary>
        public static void InitializeCriticalSection(ref UInt32 n)
        {
            lock (m_htLocks)
            {
                n = m_nLock++;
                m_htLocks[n] = new CriticalSection();
            }
        }

        /// <summary>
        /// An id that was never issued or was already deleted is silently ignored. This lookup runs
        /// without taking m_htLocks.
        /// </summary>
        public static void EnterCriticalSection(UInt32 n)
        {
            if (m_htLocks.ContainsKey(n))
            {
                CriticalSection cs = (CriticalSection)m_htLocks[n];
                if (cs != null)
                    cs.enter();
            }
        }

        /// <summary>
        /// Mirrors EnterCriticalSection: an unknown id does nothing.
        /// </summary>
        public static void LeaveCriticalSection(UInt32 n)
        {
            if (m_htLocks.ContainsKey(n))
            {
                CriticalSection cs = (CriticalSection)m_htLocks[n];
                if (cs != null)
                    cs.leave();
            }
        }

        /// <summary>
        /// Only removes the mapping. Later enter or leave calls with this id become no-ops.
        /// </summary>
        public static void DeleteCriticalSection(UInt32 n)
        {
            lock (m_htLocks)
            {
                if (m_htLocks.ContainsKey(n))
                    m_htLocks.Remove(n);
            }
        }
        #endregion

        #region  global memory
        [DllImport("kernel32")]
        private static extern Int32 GlobalAlloc(UInt32 nFlags, UInt32 nSize);

        /// <summary>
        /// Returns the Win32 global-memory handle as an Int32. The flags are the GMEM values
        /// defined above.
        /// </summary>
        public static Int32 globalAlloc(UInt32 nFlags, UInt32 nSize)
        {
            return GlobalAlloc(nFlags, nSize);
        }

        [DllImport("kernel32")]
        private static extern Int32 GlobalReAlloc(Int32 hGlobal, UInt32 nSize, UInt32 nFlags);

        /// <summary>
        /// Argument order follows the Win32 call: handle, new size, then flags.
        /// </summary>
        public static Int32 globalReAlloc(Int32 hGlobal, UInt32 nSize, UInt32 nFlags)
        {
            return GlobalReAlloc(hGlobal, nSize, nFlags);
        }
        
        [DllImport("kernel32")]
        private static extern Int32 GlobalSize(Int32 hGlobal);

        public static Int32 globalSize(Int32 hGlobal)
        {
            return GlobalSize(hGlobal);
        }

        [DllImport("kernel32")]
        private unsafe extern static void* GlobalLock(Int32 hGlobal);

        /// <summary>
        /// The returned pointer stays usable until the matching globalUnlock. For GMEM_MOVEABLE
        /// blocks, the handle itself is not a pointer.
        /// </summary>
        public unsafe static void* globalLock(Int32 hGlobal)
        {
            return GlobalLock(hGlobal);
        }

        [DllImport("kernel32")]
        private extern static Int32 GlobalUnlock(Int32 hGlobal);
        /// <summary>
        /// The Win32 result is discarded.
        /// </summary>
        public static void globalUnlock(Int32 hGlobal)
        {
            GlobalUnlock(hGlobal);
        }

        [DllImport("kernel32")]
        private static extern Int32 GlobalFree(Int32 hGlobal);

        /// <summary>
        /// Releases the handle; the Win32 result is discarded.
        /// </summary>
        public static void globalFree(Int32 hGlobal)
        {
            GlobalFree(hGlobal);
        }
        #endregion
        /// <summary>
        /// Blocks the calling thread for n milliseconds. The value is reinterpreted as UInt32.
        /// </summary>
        public static void sleep(Int32 n)
        {
            mem.Sleep((UInt32)n);
        }
    }
}
