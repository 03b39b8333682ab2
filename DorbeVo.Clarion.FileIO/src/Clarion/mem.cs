/*
 * Emulates C-style memory, string and lock primitives over raw pointers so code written against a
 * C runtime can run on .NET. Blocks come from the process's unmanaged heap through Marshal, each
 * with an 8-byte header just before the pointer the caller gets; realloc, size and free step back
 * over that header, so they only accept pointers returned by alloc, calloc, realloc, strdup,
 * strset or ToBytes. The copy helpers check which of source and destination lies at the higher
 * address to pick a direction, so overlapping ranges copy correctly. Numbered critical sections
 * live in a shared table, and kernel32 heap and global-memory calls are exposed as thin wrappers.
 */
using System;
using System.Runtime.InteropServices;
using Clarion.RTL;
using Clarion;

namespace Clarion
{
	/// <summary>
	/// The .NET Garbage collector will take care of almost everything, but for API compability purposes,
	/// the mem functions are being kept.
	/// </summary>
	public static partial class mem
	{
		/// <summary>
		/// Header laid out at fixed offsets and exactly 8 bytes, so sizeof gives 8 and stepping a
		/// v_alloc pointer by one moves 8 bytes.
		/// </summary>
		[StructLayout (LayoutKind.Explicit, Size=8)]
			private struct v_alloc
		{
			[FieldOffset (0)] public uint h;
			/// <summary>
			/// Total block length including the header, not the usable size; size() subtracts the
			/// header again.
			/// </summary>
			[FieldOffset (4)] public int  len;

			/// <summary>
			/// Fills the header and returns the address one header past it, which is the pointer
			/// handed to callers.
			/// </summary>
			public unsafe void* Init(uint ph, int nSize, v_alloc *_this)
			{
				h = ph;
				len = nSize;
				return _this+1;
			}
			public uint PH
			{
				get {return h;}
			}
			/// <summary>
			/// Header length used in every size calculation; it must stay equal to the offset that
			/// realloc, size and free step back over.
			/// </summary>
			public unsafe static int size
			{
				get {return sizeof (v_alloc);}
			}
		}

		/// <summary>
		/// Maps each managed thread id to the heap created for it by PH.
		/// </summary>
		private static System.Collections.Hashtable m_htEval  = new System.Collections.Hashtable ();
		/// <summary>
		/// Records each heap handle created by PH with the value 0, and also serves as the lock
		/// object that makes PH's check-then-create atomic.
		/// </summary>
		private static System.Collections.Hashtable m_htAlloc = new System.Collections.Hashtable ();
		/// <summary>
		/// Maps each critical-section number issued by InitializeCriticalSection to its
		/// CriticalSection object.
		/// </summary>
		private static System.Collections.Hashtable m_htLocks = new System.Collections.Hashtable ();
		/// <summary>
		/// Next number to issue; it only counts up, so a deleted number is not handed out again
		/// until the counter wraps.
		/// </summary>
		private static uint m_nLock = 0;

		/// <summary>
		/// Upper bound that EnsureSize keeps buffers under: a larger buffer is shrunk to the
		/// requested size.
		/// </summary>
		public const int BUFFER_MAX_SIZE = 16384;

		/// <summary>
		/// Flag values for the kernel32 heap functions, kept with their Win32 names.
		/// </summary>
		public const int HEAP_NO_SERIALIZE                = 0x00000001;
		public const int HEAP_GROWABLE                    = 0x00000002;
		public const int HEAP_GENERATE_EXCEPTIONS         = 0x00000004;
		public const int HEAP_ZERO_MEMORY                 = 0x00000008;
		public const int HEAP_REALLOC_IN_PLACE_ONLY       = 0x00000010;
		public const int HEAP_TAIL_CHECKING_ENABLED       = 0x00000020;
		public const int HEAP_FREE_CHECKING_ENABLED       = 0x00000040;
		public const int HEAP_DISABLE_COALESCE_ON_FREE    = 0x00000080;
		public const int HEAP_CREATE_ALIGN_16             = 0x00010000;
		public const int HEAP_CREATE_ENABLE_TRACING       = 0x00020000;
		public const int HEAP_MAXIMUM_TAG                 = 0x0FFF;
		public const int HEAP_PSEUDO_TAG_FLAG             = 0x8000;
		public const int HEAP_TAG_SHIFT                   = 24;

		/// <summary>
		/// Flag values for the kernel32 global-memory functions; GMEM_SHARE and GMEM_DDESHARE share
		/// one value.
		/// </summary>
		public const uint  GMEM_FIXED				   = 0x0000;
		public const uint  GMEM_MOVEABLE			   = 0x0002;
		public const uint  GMEM_NOCOMPACT			   = 0x0010;
		public const uint  GMEM_NODISCARD			   = 0x0020;
		public const uint  GMEM_ZEROINIT			   = 0x0040;
		public const uint  GMEM_MODIFY				   = 0x0080;
		public const uint  GMEM_DISCARDABLE			   = 0x0100;
		public const uint  GMEM_NOT_BANKED			   = 0x1000;
		public const uint  GMEM_SHARE				   = 0x2000;
		public const uint  GMEM_DDESHARE			   = 0x2000;
		public const uint  GMEM_NOTIFY				   = 0x4000;
		public const uint  GMEM_LOWER				   = GMEM_NOT_BANKED;


		/// <summary>
		/// Direct kernel32 imports; the handles are passed as 32-bit values.
		/// </summary>
		[DllImportAttribute ("kernel32", EntryPoint="HeapCreate")]
		public static extern  uint HeapCreate (int flags, int size, int max);

		[DllImportAttribute ("kernel32", EntryPoint="HeapDestroy")]
		public static extern  uint HeapDestroy (uint hHeap);

		[DllImportAttribute ("kernel32", EntryPoint="GetProcessHeap")]
		public static extern  uint GetProcessHeap ();

		[DllImportAttribute ("kernel32", EntryPoint="HeapAlloc")]
		public static extern  unsafe void* HeapAlloc (uint hHeap, int flags, int size);

		[DllImportAttribute ("kernel32", EntryPoint="HeapFree")]
		public static extern  unsafe bool HeapFree (uint hHeap, int flags, void* block);

		[DllImportAttribute ("kernel32", EntryPoint="HeapReAlloc")]
		public static extern  unsafe void* HeapReAlloc (uint hHeap, int flags, void* block, int size);

		// The error code of the last platform call; managed code in between leaves it as it is,
		// so there is nothing to put back.
		public static uint GetLastError ()
		{
			return (uint) Marshal.GetLastWin32Error ();
		}

		public static void SetLastError (uint n)
		{
		}

		[DllImportAttribute ("kernel32", EntryPoint="GetTickCount")]
		public static extern  uint GetTickCount ();

		[DllImportAttribute ("kernel32", EntryPoint="Sleep")]
		private static extern  uint Sleep(uint ms);

		[DllImportAttribute ("kernel32", EntryPoint="GlobalAlloc")]
		private static extern System.Int32 GlobalAlloc(uint nFlags, uint nSize);

		[DllImportAttribute ("kernel32", EntryPoint="GlobalReAlloc")]
		private static extern System.Int32 GlobalReAlloc(System.Int32 hGlobal, uint nSize, uint nFlags);

		[DllImportAttribute ("kernel32", EntryPoint="GlobalSize")]
		private static extern System.Int32 GlobalSize(System.Int32 hGlobal);

		[DllImportAttribute ("kernel32", EntryPoint="GlobalLock")]
		private static unsafe extern void* GlobalLock(System.Int32 hGlobal);

		[DllImportAttribute ("kernel32", EntryPoint="GlobalUnlock")]
		private static extern System.Int32 GlobalUnlock(System.Int32 hGlobal);

		[DllImportAttribute ("kernel32", EntryPoint="GlobalFree")]
		private static extern System.Int32 GlobalFree(System.Int32 hGlobal);


		/// <summary>
		/// Returns the managed thread id rather than an operating-system thread id, so every table
		/// keyed by it is keyed per managed thread.
		/// </summary>
		public static uint GetCurrentThreadId ()
		{
			return (uint) System.Threading.Thread.CurrentThread.ManagedThreadId;
		}

		/// <summary>
		/// Gives each calling thread its own heap, creating it with HeapCreate on the thread's
		/// first access and returning the cached handle afterwards.
		/// </summary>
		private static uint PH
		{
			get
			{
				uint ph;
				uint current;

				lock (m_htAlloc)
				{
					current = GetCurrentThreadId();
					// Lookup and creation happen inside one lock, so two first calls on the same
					// thread cannot both create a heap.
					if (!m_htEval.ContainsKey(current))
					{
						ph = HeapCreate (0, 0, 0);
						m_htEval [current] = ph;
						m_htAlloc [ph] = (uint)0;
					}
					else
					{
						ph = (uint) m_htEval [current];
					}
				}
				return ph;
			}
		}

		/// <summary>
		/// Reserves size plus the 8-byte header, zero-filled; for size 10 the block is 18 bytes and
		/// the caller gets 10 usable bytes.
		/// </summary>
		public static unsafe void* alloc (uint size)
		{
			v_alloc *__this = null;
			// Adds the header to the request: for size 10, v_size is 18.
			int v_size = (int) size + v_alloc.size;

			try {
				__this = (v_alloc*)Marshal.AllocHGlobal(v_size);
			}
			catch (Exception) {
				throw new InvalidClarionOperationException ();
			}
			set(__this, 0, v_size);
			// The whole block, header included, has just been zero-filled; Init then writes the
			// header and returns the address 8 bytes in.
			return __this->Init(0, v_size, __this);
		}

		/// <summary>
		/// Casts the size to uint and defers to the uint overload.
		/// </summary>
		public static unsafe void* alloc (int size)
		{
			return mem.alloc ((uint) size);
		}

		/// <summary>
		/// Multiplies the two counts and relies on alloc for the zero fill.
		/// </summary>
		public static unsafe void* calloc (uint num, uint size)
		{
			return mem.alloc (num*size);
		}

		/// <summary>
		/// A null block behaves like alloc. Bytes added at the end are zero-filled.
		/// </summary>
		public static unsafe void* realloc (void* block, uint size)
		{
			if (block == null)
				return mem.alloc(size);

			// Steps back over the header to reach the real block.
			v_alloc *__this = (v_alloc *) ((byte *) block-sizeof (v_alloc));
			// Length is read before the call, because ReAllocHGlobal may move the block and the
			// old address must not be read afterwards.
			int  old_size = __this->len;
			int  v_size = (int) size + v_alloc.size;

			try
			{
				// The returned address can differ from the old one, so callers must use the
				// pointer realloc returns and drop the old one.
				__this = (v_alloc*) Marshal.ReAllocHGlobal ((IntPtr)__this, (IntPtr)v_size);
			}
			catch (Exception)
			{
				throw new InvalidClarionOperationException ();
			}
			// Lengths compare header-inclusive values: growing from 10 to 20 usable bytes moves
			// v_size from 18 to 28, zeroing bytes 18 through 27 of the block.
			if (v_size > old_size)
				set((byte*)__this + old_size, 0, v_size - old_size);

			return __this->Init(0, v_size, __this);
		}

		/// <summary>
		/// Usable size of a block handed out by alloc or realloc.
		/// </summary>
		public static unsafe uint size(void* block)
		{
			if (block == null)
				return 0;

			v_alloc *__this = (v_alloc *) ((byte *) block-sizeof (v_alloc));
			// Subtracts the header from the stored total: a block from alloc(10) stores 18 and
			// reports 10.
			return (uint)(__this->len - v_alloc.size);
		}

		public static unsafe void free(void* block)
		{
			if (block == null)
				return ;

			v_alloc *__this = (v_alloc *) ((byte *) block-sizeof (v_alloc));
			try
			{
				// Frees from the header address, not the caller's pointer; the pointer must come
				// from this class's allocators.
				Marshal.FreeHGlobal ((IntPtr)__this);
			}
			catch (Exception)
			{
				throw new InvalidClarionOperationException ();
			}
		}

		/// <summary>
		/// Behaves like memmove: copies forward when the source lies above the destination and
		/// backward when it lies below, so overlapping ranges are copied without overwriting unread
		/// bytes; equal pointers or a zero count copy nothing.
		/// </summary>
		public static unsafe void* cpy (void *dst, void *src, uint count)
		{
			byte *t_src = (byte *) src;
			byte *t_dst = (byte *) dst;

			if (t_src > t_dst)
			{
				while (count-- != 0)
					*t_dst++ = *t_src++;
			}
			else
			{
				// Backward copy starts one past the end of each range and pre-decrements, so the
				// last byte moves first.
				if (t_src < t_dst)
				{
					t_src += count;
					t_dst += count;
					while (count-- != 0)
						*--t_dst = *--t_src;
				}
			}
			return dst;
		}

		/// <summary>
		/// Reads two bytes from any address, aligned or not, into a local and returns it in machine
		/// byte order; the other get_ readers do the same for 4 and 8 bytes.
		/// </summary>
		public static unsafe short get_short (void *src)
		{
			short rc;
			uint count = 2;
			byte *t_src = (byte *) src;
			byte *t_dst = (byte *) &rc;

			if (t_src > t_dst)
			{
				while (count-- != 0)
					*t_dst++ = *t_src++;
			}
			else
			{
				if (t_src < t_dst)
				{
					t_src += count;
					t_dst += count;
					while (count-- != 0)
						*--t_dst = *--t_src;
				}
			}
			return rc;
		}

		public static unsafe ushort get_ushort (void *src)
		{
			ushort rc;
			uint count = 2;
			byte *t_src = (byte *) src;
			byte *t_dst = (byte *) &rc;

			if (t_src > t_dst)
			{
				while (count-- != 0)
					*t_dst++ = *t_src++;
			}
			else
			{
				if (t_src < t_dst)
				{
					t_src += count;
					t_dst += count;
					while (count-- != 0)
						*--t_dst = *--t_src;
				}
			}
			return rc;
		}

		public static unsafe int get_int (void *src)
		{
			int rc;
			uint count = 4;
			byte *t_src = (byte *) src;
			byte *t_dst = (byte *) &rc;

			if (t_src > t_dst)
			{
				while (count-- != 0)
					*t_dst++ = *t_src++;
			}
			else
			{
				if (t_src < t_dst)
				{
					t_src += count;
					t_dst += count;
					while (count-- != 0)
						*--t_dst = *--t_src;
				}
			}
			return rc;
		}

		public static unsafe uint get_uint (void *src)
		{
			uint rc;
			uint count = 4;
			byte *t_src = (byte *) src;
			byte *t_dst = (byte *) &rc;

			if (t_src > t_dst)
			{
				while (count-- != 0)
					*t_dst++ = *t_src++;
			}
			else
			{
				if (t_src < t_dst)
				{
					t_src += count;
					t_dst += count;
					while (count-- != 0)
						*--t_dst = *--t_src;
				}
			}
			return rc;
		}

		public static unsafe long get_long (void *src)
		{
			long rc;
			uint count = 8;
			byte *t_src = (byte *) src;
			byte *t_dst = (byte *) &rc;

			if (t_src > t_dst)
			{
				while (count-- != 0)
					*t_dst++ = *t_src++;
			}
			else
			{
				if (t_src < t_dst)
				{
					t_src += count;
					t_dst += count;
					while (count-- != 0)
						*--t_dst = *--t_src;
				}
			}
			return rc;
		}

		public static unsafe ulong get_ulong (void *src)
		{
			ulong rc;
			uint count = 8;
			byte *t_src = (byte *) src;
			byte *t_dst = (byte *) &rc;

			if (t_src > t_dst)
			{
				while (count-- != 0)
					*t_dst++ = *t_src++;
			}
			else
			{
				if (t_src < t_dst)
				{
					t_src += count;
					t_dst += count;
					while (count-- != 0)
						*--t_dst = *--t_src;
				}
			}
			return rc;
		}

		/// <summary>
		/// Writes the value's raw bytes to dst in machine byte order, at any alignment; the other
		/// set overloads with a value argument differ only in width.
		/// </summary>
		public static unsafe void* set (void *dst, int src)
		{
			uint count = 4;
			byte *t_src = (byte *) &src;
			byte *t_dst = (byte *) dst;

			if (t_src > t_dst)
			{
				while (count-- != 0)
					*t_dst++ = *t_src++;
			}
			else
			{
				if (t_src < t_dst)
				{
					t_src += count;
					t_dst += count;
					while (count-- != 0)
						*--t_dst = *--t_src;
				}
			}
			return dst;
		}

		public static unsafe void* set (void *dst, uint src)
		{
			uint count = 4;
			byte *t_src = (byte *) &src;
			byte *t_dst = (byte *) dst;

			if (t_src > t_dst)
			{
				while (count-- != 0)
					*t_dst++ = *t_src++;
			}
			else
			{
				if (t_src < t_dst)
				{
					t_src += count;
					t_dst += count;
					while (count-- != 0)
						*--t_dst = *--t_src;
				}
			}
			return dst;
		}

		public static unsafe void* set (void *dst, long src)
		{
			uint count = 8;
			byte *t_src = (byte *) &src;
			byte *t_dst = (byte *) dst;

			if (t_src > t_dst)
			{
				while (count-- != 0)
					*t_dst++ = *t_src++;
			}
			else
			{
				if (t_src < t_dst)
				{
					t_src += count;
					t_dst += count;
					while (count-- != 0)
						*--t_dst = *--t_src;
				}
			}
			return dst;
		}

		public static unsafe void* set (void *dst, ulong src)
		{
			uint count = 8;
			byte *t_src = (byte *) &src;
			byte *t_dst = (byte *) dst;

			if (t_src > t_dst)
			{
				while (count-- != 0)
					*t_dst++ = *t_src++;
			}
			else
			{
				if (t_src < t_dst)
				{
					t_src += count;
					t_dst += count;
					while (count-- != 0)
						*--t_dst = *--t_src;
				}
			}
			return dst;
		}

		public static unsafe void* set (void *dst, short src)
		{
			uint count = 2;
			byte *t_src = (byte *) &src;
			byte *t_dst = (byte *) dst;

			if (t_src > t_dst)
			{
				while (count-- != 0)
					*t_dst++ = *t_src++;
			}
			else
			{
				if (t_src < t_dst)
				{
					t_src += count;
					t_dst += count;
					while (count-- != 0)
						*--t_dst = *--t_src;
				}
			}
			return dst;
		}


		public static unsafe void* set (void *dst, ushort src)
		{
			uint count = 2;
			byte *t_src = (byte *) &src;
			byte *t_dst = (byte *) dst;

			if (t_src > t_dst)
			{
				while (count-- != 0)
					*t_dst++ = *t_src++;
			}
			else
			{
				if (t_src < t_dst)
				{
					t_src += count;
					t_dst += count;
					while (count-- != 0)
						*--t_dst = *--t_src;
				}
			}
			return dst;
		}

		/// <summary>
		/// Compares bytes as unsigned values and returns the difference at the first mismatch: 0x41
		/// against 0x43 gives -2; a count of zero or less gives 0.
		/// </summary>
		public static unsafe int cmp (void *src, void *dst, int count)
		{
			byte *_src = (byte *) src;
			byte *_dst = (byte *) dst;
			int  n;
			while (count-- > 0)
			{
				if ((n = (*_src++) - (*_dst++)) !=0)
					return n;
			}

            return 0;
		}

		/// <summary>
		/// Same overlap-aware copy as cpy, but when the pointers are equal it still runs the
		/// backward loop, rewriting each byte in place.
		/// </summary>
		public static unsafe byte *move(byte *Dest, byte *Source, uint Length)
		{
			byte *d;
			byte *s;

			if (Source > Dest)
			{
				d = Dest;
				s = Source;
				while (Length-- > 0)
					*d++ = *s++;
			}
			else
			{
				d = Dest+Length;
				s = Source+Length;
				while (Length-- > 0)
					*--d = *--s;
			}
			return Dest;
		}

		/// <summary>
		/// Counts bytes up to the first zero byte; a null pointer gives 0.
		/// </summary>
		public static unsafe int strlen (void* block)
		{
			int len = 0;

			if (block != null)
			{
				byte* src = (byte *) block;
				while (*src++ != 0)
					len++;
			}
			return len;
		}

		/// <summary>
		/// Allocates length plus one through alloc, so the copy can be released with free.
		/// </summary>
		public static unsafe sbyte* strdup (sbyte *src)
		{
            int count = strlen(src);
			sbyte *block = (sbyte *) alloc ((uint) count+1);
			if (block != null)
			{
				for (int i=0;i<count;i++)
					block[i] = src[i];

				block[count] = 0;
			}
			return block;
		}

		/// <summary>
		/// Each char is narrowed to its low byte, so only characters below 256 survive unchanged.
		/// </summary>
		public static unsafe sbyte* strdup (string src)
		{
            int count = src.Length;
			sbyte *block = (sbyte *) alloc ((uint) count+1);
			if (block != null)
			{
				for (int i=0;i<count;i++)
					block[i] = (sbyte) src[i];

				block[count] = 0;
			}
			return block;
		}

		/// <summary>
		/// Copies exactly count bytes, zero bytes included, then adds a terminator at index count.
		/// </summary>
		public static unsafe sbyte* strdup (sbyte *src, int count)
		{
			sbyte *block = (sbyte *) alloc ((uint) count+1);
			if (block != null)
			{
				for (int i=0;i<count;i++)
					block[i] = src[i];

				block[count] = 0;
			}
			return block;
		}

		public static unsafe sbyte* strchr (sbyte *block, char ch)
		{
			sbyte *rc = null;
			if (block != null)
			{
				sbyte *src = block;
				while (*src != 0 && *src != (sbyte) ch)
					src++;

				// Reached either at the match or at the terminator; searching for 0 therefore
				// returns the terminator's address, and a missing character returns null.
				if (*src == (sbyte) ch)
					rc = src;
			}
			return rc;
		}

		/// <summary>
		/// Searches a fixed number of bytes without stopping at zero; SearchChar is compared to
		/// each unsigned byte, so values outside 0 to 255 never match.
		/// </summary>
		public static unsafe byte *chr(void *Obj, int SearchChar,uint NumChars)
		{
			byte *chrs = (byte *) Obj;
			while (NumChars-- != 0)
			{
				if (*chrs == SearchChar)
					return chrs;
				chrs++;
			}
			return null;
		}

		public static unsafe sbyte* strchr (sbyte *block, sbyte ch)
		{
			sbyte *rc = null;
			if (block != null)
			{
				sbyte *src = block;
				while (*src != 0 && *src != ch)
					src++;

				if (*src == ch)
					rc = src;
			}
			return rc;
		}

		/// <summary>
		/// Appends src2 with its terminator to the end of src1, which must have room; a null src2
		/// leaves src1 untouched and returns null.
		/// </summary>
		public static unsafe sbyte* strcat (sbyte *src1, sbyte *src2)
		{
			if (src2 != null)
			{
				int dst = strlen (src1);
                int src = strlen(src2) + 1;
				for (int i=0;i<src;i++)
				{
					src1[dst] = src2[i];
					dst++;
				}
				// dst has passed the copied terminator, so this points one byte beyond it:
				// appending "c" to "ab" writes indexes 2 and 3 and returns &src1[4].
				return &src1[dst];
			}
			return null;
		}

		/// <summary>
		/// Unlike the pointer overload, this writes the terminator separately and returns its
		/// address, so appending "c" to "ab" returns &amp;src1[3].
		/// </summary>
		public static unsafe sbyte* strcat (sbyte *src1, string src2)
		{
			if (src2 != null)
			{
				int dst = strlen (src1);
				int src = src2.Length;
				for (int i=0;i<src;i++)
				{
					src1[dst] = (sbyte) src2[i];
					dst++;
				}
				src1[dst] = 0;
				return &src1[dst];
			}
			return null;
		}
		public static unsafe void strcpy (void* dst, void *src)
		{
			if (dst != null && src != null)
			{
				byte *t_src = (byte *) src;
				byte *t_dst = (byte *) dst;
                // Length plus one, so the terminator is copied too.
                int count = strlen(t_src) + 1;

				if (t_src > t_dst)
				{
					while (count-- != 0)
						*t_dst++ = *t_src++;
				}
				else
				{
					if (t_src < t_dst)
					{
						t_src += count;
						t_dst += count;
						while (count-- != 0)
							*--t_dst = *--t_src;
					}
				}
			}
		}


		public static unsafe void strcpy (void* dst, string s)
		{
			// GetSBytes returns a terminated array, and fixed pins it so the garbage collector
			// cannot move it during the copy.
			fixed (sbyte *src= &(mem.GetSBytes(s))[0])
			{
				strcpy(dst,src);
			}
		}

		/// <summary>
		/// Copies exactly count bytes in the overlap-safe direction, ignoring zero bytes and
		/// writing no terminator of its own.
		/// </summary>
		public static unsafe void strncpy (void* dst, void *src, int count)
		{
			if (dst != null && src != null)
			{
				byte *t_src = (byte *) src;
				byte *t_dst = (byte *) dst;

				if (t_src > t_dst)
				{
					while (count-- != 0)
						*t_dst++ = *t_src++;
				}
				else
				{
					if (t_src < t_dst)
					{
						t_src += count;
						t_dst += count;
						while (count-- != 0)
							*--t_dst = *--t_src;
					}
				}
			}
		}


		/// <summary>
		/// The end of the string acts as a zero byte, so "ab" against "abc" stops with 0 - 'c',
		/// giving -99.
		/// </summary>
		public static unsafe int strcmp (sbyte *Str1, string Str2)
		{
			int idx = 0;
			sbyte ch1 = *Str1;
			sbyte ch2 = idx < Str2.Length ? (sbyte) Str2[idx] : (sbyte) 0;

			while (ch1 != 0 && ch2 != 0)
			{
				if (ch1 != ch2)
					return ch1-ch2;
				Str1++;
				idx++;
				ch1 = *Str1;
				ch2 = idx < Str2.Length ? (sbyte) Str2[idx] : (sbyte) 0;
			}
			// Bytes are signed here, so values of 0x80 and up sort below ASCII, unlike cmp, which
			// treats them as unsigned.
			return ch1-ch2;
		}

		public static unsafe int strcmp (sbyte *Str1, sbyte *Str2)
		{
			sbyte ch1 = *Str1;
			sbyte ch2 = *Str2;
			while (ch1 != 0 && ch2 != 0)
			{
				if (ch1 != ch2)
					return ch1-ch2;
				Str1++;
				Str2++;
				ch1 = *Str1;
				ch2 = *Str2;
			}
			return ch1-ch2;
		}

		/// <summary>
		/// Upper-cases both sides before each comparison, so "abc" against "ABD" returns 'C' - 'D',
		/// which is -1.
		/// </summary>
		public static unsafe int stricmp (sbyte *Str1, sbyte *Str2)
		{
			sbyte ch1 = (sbyte)char.ToUpper((char)(*Str1));
			sbyte ch2 = (sbyte)char.ToUpper((char)(*Str2));
			while (ch1 != 0 && ch2 != 0)
			{
				if (ch1 != ch2)
					return ch1-ch2;
				Str1++;
				Str2++;
				ch1 =  (sbyte)char.ToUpper((char)(*Str1));
				ch2 =  (sbyte)char.ToUpper((char)(*Str2));
			}
			return ch1-ch2;
		}

		/// <summary>
		/// Fills count copies of b; alloc and realloc use this to zero new blocks.
		/// </summary>
		public static unsafe void set (void* dst, byte b, int count)
		{
			byte *t_dst = (byte *) dst;
			while (count-- != 0)
				*t_dst++ = b;
		}

		public static unsafe void set (void* dst, byte b, uint count)
		{
			byte *t_dst = (byte *) dst;
			while (count-- > 0)
				*t_dst++ = b;
		}

		/// <summary>
		/// Builds a terminated copy in a new block from alloc; like ToBytes, each char keeps only
		/// its low byte.
		/// </summary>
		public static unsafe sbyte* strset (string s)
		{
			int count = s.Length;
			int i = 0;
			sbyte* p = (sbyte *) alloc ((uint) (count-i+1));

			while (i<count)
			{
				p[i] = ((sbyte)s[i]);
				i++;
			}
			p[count] = 0;
			return p;
		}

		public static unsafe sbyte* strupr (sbyte* c)
		{
			sbyte* s = c;
			while (*s != 0)
			{
				*s = (sbyte) char.ToUpper ((char)(*s));
				s++;
			}
			return c;
		}

		public static unsafe sbyte* strlwr (sbyte* c)
		{
			sbyte* s = c;
			while (*s != 0)
			{
				*s = (sbyte) char.ToLower ((char)(*s));
				s++;
			}
			return c;
		}

		/// <summary>
		/// Formats with string.Format and writes the low byte of each char plus a terminator;
		/// buffer must hold the result's length plus one.
		/// </summary>
		public static unsafe void sprintf (sbyte* buffer, string format, params object[] list)
		{
			string s = string.Format(format, list);
			char[] data = s.ToCharArray();

			fixed (char* pt_s = &data[0])
			{
				int i = 0;
				int count = data.Length;

				while (i<count)
				{
					buffer[i] = (sbyte) pt_s[i];
					i++;
				}
				buffer[count] = 0;
			}
		}

		/// <summary>
		/// Copies the bytes without a terminator and returns the address just past them, so several
		/// copies can be chained; an empty array returns p unchanged.
		/// </summary>
		public static unsafe sbyte* ArrayCopy (sbyte* p, byte[] Array)
		{
			int count = Array.Length;
			int i = 0;
			if (count>0)
			{
				fixed (byte* pt = &Array[0])
				{
					while (i<count)
					{
						p[i] = (sbyte)pt[i];
						i++;
					}
				}
			}
			return p+i;
		}
		/// <summary>
		/// Writes into a caller buffer that must hold the string's length plus one.
		/// </summary>
		public static unsafe void StrCopy (sbyte* p, string s)
		{
			int count = s.Length;
			int i = 0;
			while (i < count)
			{
				p[i] = ((sbyte)s[i]);
				i++;
			}
			p[s.Length] = 0;
		}

		public static unsafe sbyte* ToBytes (string s)
		{
			int count = s.Length;
			int i = 0;
			sbyte* p = (sbyte *) alloc (s.Length+1);

			while (i < count)
			{
				p[i] = ((sbyte)s[i]);
				i++;
			}
			p[s.Length] = 0;
			return p;
		}

		/// <summary>
		/// Converts through ClaString's byte encoding rather than casting chars, and returns an
		/// array one longer than those bytes with a trailing zero.
		/// </summary>
		public static unsafe sbyte[] GetSBytes (string s)
		{
			ClaString cs = new ClaString(s);
			byte[] b = cs.GetBytes();
			sbyte[] sb = new sbyte[b.Length + 1];

			fixed(byte *pb = &b[0])
				fixed(sbyte *psb = &sb[0])
			{
				mem.cpy(psb,pb,(uint)b.Length);
				psb[b.Length] = 0;
			}

			return sb;
		}

		[InternalProcAttribute]
		public static unsafe void EnsureSize(ref sbyte* s, ref int nAlloc, int nSize)
		{
			// Reallocates when the buffer is too small, above BUFFER_MAX_SIZE or null: nAlloc 100
			// with nSize 200 grows to 200, nAlloc 20000 with nSize 50 shrinks to 50, and nAlloc
			// 300 with nSize 50 is kept.
			if (nAlloc < nSize || nAlloc > BUFFER_MAX_SIZE || s == null)
			{
				s = (sbyte*) mem.realloc(s,(uint)nSize);
				nAlloc = nSize;
			}
		}

		public static uint CurrentThreadId ()
		{
			return mem.GetCurrentThreadId();
		}

		/// <summary>
		/// Issues the next number under the table lock and stores a new CriticalSection under it;
		/// callers keep the number and pass it to the other calls.
		/// </summary>
		public static void InitializeCriticalSection (ref uint n)
		{
			lock (m_htLocks)
			{
				n = m_nLock++;
				m_htLocks [n] = new CriticalSection ();
			}
		}

		/// <summary>
		/// Looks the number up without taking the table lock; an unknown or deleted number makes
		/// this and LeaveCriticalSection do nothing.
		/// </summary>
		public static void EnterCriticalSection (uint n)
		{
			if (m_htLocks.ContainsKey(n))
			{
				CriticalSection cs = (CriticalSection) m_htLocks[n];
				if (cs != null)
					cs.enter();
			}
		}

		public static void LeaveCriticalSection (uint n)
		{
			if (m_htLocks.ContainsKey(n))
			{
				CriticalSection cs = (CriticalSection) m_htLocks[n];
				if (cs != null)
					cs.leave();
			}
		}

		/// <summary>
		/// Only drops the table entry; a thread still inside the section is not released by this
		/// call.
		/// </summary>
		public static void DeleteCriticalSection (uint n)
		{
			lock (m_htLocks)
			{
				if (m_htLocks.ContainsKey(n))
				{
					m_htLocks.Remove(n);
				}
			}
		}

		/// <summary>
		/// The global-memory wrappers pass their arguments straight to kernel32; globalUnlock and
		/// globalFree discard the result.
		/// </summary>
		public static int globalAlloc(uint nFlags, uint nSize)
		{
			return (mem.GlobalAlloc (nFlags, nSize));
		}

		public static int globalReAlloc(int hGlobal, uint nSize, uint nFlags)
		{
			return (mem.GlobalReAlloc (hGlobal, nSize ,nFlags));
		}

		public static int globalSize(int hGlobal)
		{
            return (mem.GlobalSize (hGlobal));
		}

		public static unsafe void *globalLock(int hGlobal)
		{
			return (mem.GlobalLock (hGlobal));
		}

		public static void globalUnlock (int hGlobal)
		{
            mem.GlobalUnlock (hGlobal);
		}

		public static void globalFree (int hGlobal)
		{
            mem.GlobalFree (hGlobal);
		}

		/// <summary>
		/// Uses the managed Thread.Sleep, not the kernel32 Sleep import.
		/// </summary>
		public static void sleep (int n)
		{
			System.Threading.Thread.Sleep (n);
		}
	}
}
