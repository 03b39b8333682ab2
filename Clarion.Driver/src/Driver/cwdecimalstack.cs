/*
 * Keeps a fixed-capacity stack of STACKEDDECIMAL entries for each thread. The DECIMALSTACK and
 * CWDECIMALSTACK structs hold the state in memory reached by pointer, and each of their methods
 * forwards to the managed DECIMALSTACK_ object found from their address. CWDECIMALSTACK_ adds the
 * ten-entry buffer. DECIMALSTACK.CURRENT creates a thread's stack on first use and stores it on
 * the THREAD record, so later calls on that thread share the same entries. Depth 0 always names
 * the top entry.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{	
	[StructLayout(LayoutKind.Sequential)]
	public partial struct DECIMALSTACK : IDECIMALSTACK
	{
		/// <summary>
		/// Base of the entry buffer. size is its capacity and sp the number in use, so while sp is
		/// nonzero the top is Entries[sp - 1].
		/// </summary>
		unsafe private STACKEDDECIMAL* _Entries;
		unsafe public STACKEDDECIMAL* Entries { get { return _Entries; } set { _Entries = value; } }
		private uint _size;
		public uint size { get { return _size; } set { _size = value; } }
		private uint _sp;
		public uint sp { get { return _sp; } set { _sp = value; } }
		private int _creator;
		public int creator { get { return _creator; } set { _creator = value; } }
		public void  delete()
		{
			That.delete();
		}
		unsafe DECIMALSTACK_ That { get { return (DECIMALSTACK_)__Cla_Class.This((ulong)@_);} } 
		public uint depth()
		{
			return That.depth();
		}
		unsafe public STACKEDDECIMAL* push()
		{
			return That.push();
		}
		unsafe public STACKEDDECIMAL* pop()
		{
			return That.pop();
		}
		unsafe public STACKEDDECIMAL* pick(uint idx)
		{
			return That.pick(idx);
		}
		public void  rotate(uint idx)
		{
			That.rotate(idx);
		}
		unsafe public STACKEDDECIMAL* tos()
		{
			return That.tos();
		}
		public void  dup()
		{
			That.dup();
		}
		public int Unrealize(int k)
		{
			return That.Unrealize(k);
		}
		unsafe public static DECIMALSTACK* NEW()
		{
			return DECIMALSTACK_.NEW();
		}
		unsafe public static DECIMALSTACK* CURRENT()
		{
			return DECIMALSTACK_.CURRENT();
		}

	}

	public class DECIMALSTACK_ : __Cla_Class
	{
		unsafe protected DECIMALSTACK_(int nSize)
		{
			@const(nSize);
			@_->Entries = null;
			@_->size = 0;
			@_->sp = 0;
			@_->creator = THREAD.CREATOR();
		}
		/// <summary>
		/// Only resets the count. Freeing Entries is left to the CWDECIMALSTACK_ override.
		/// </summary>
		unsafe protected override void destruct()
		{
			@_->sp = 0;
		}
		unsafe public DECIMALSTACK* @_ { get { return (DECIMALSTACK*)an; } }
		unsafe public uint depth()
		{
			return @_->sp;
		}
		/// <summary>
		/// Claims the slot at sp and resets it, so callers always get a cleared entry. With size 10
		/// and sp 10 it throws an overflow fault and returns null instead.
		/// </summary>
		unsafe public STACKEDDECIMAL* push()
		{
			if (@_->sp >= @_->size)
			{
				THROW(FaultArea.area_decimalstack, FaultCode.fault_overflow);
				return null;
			}
			STACKEDDECIMAL* rc = @_->Entries + @_->sp;
			rc->reset();
			@_->sp++;
			return rc;
		}
		/// <summary>
		/// Lowers sp and returns the old top slot. Its contents stay readable until a later push
		/// resets it. An empty stack throws an underflow fault.
		/// </summary>
		unsafe public STACKEDDECIMAL* pop()
		{
			if (@_->sp == 0)
			{
				THROW(FaultArea.area_decimalstack, FaultCode.fault_underflow);
				return null;
			}
			return @_->Entries + (--(@_->sp));
		}
		/// <summary>
		/// Counts from the top. With sp 5, pick(0) gives Entries[4] and pick(4) gives Entries[0];
		/// an idx of 5 or more throws an index fault.
		/// </summary>
		unsafe public STACKEDDECIMAL* pick(uint idx)
		{
			if (idx >= @_->sp)
			{
				THROW(FaultArea.area_decimalstack, FaultCode.fault_index);
				return null;
			}
			return @_->Entries + @_->sp - idx - 1;
		}
		/// <summary>
		/// Moves the entry at depth idx to the top and shifts the ones above it down by one. With
		/// sp 5 and idx 2, Entries[2] is saved, [3] and [4] move to [2] and [3], and the saved
		/// entry lands in [4]. An idx of 0 leaves the stack unchanged.
		/// </summary>
		unsafe public void rotate(uint idx)
		{
			STACKEDDECIMAL* src;
			if (idx >= @_->sp)
			{
				THROW(FaultArea.area_decimalstack, FaultCode.fault_index);
				return ;
			}
			if (idx == 0)
				return ;
			uint i = @_->sp - idx;
			STACKEDDECIMAL swap = *(@_->Entries + i - 1);
			do
			{
				STACKEDDECIMAL* dst = @_->Entries + i - 1;
				src = @_->Entries + i;
				*dst = *src;
			}
			while (++i < @_->sp);
			*src = swap;
		}
		unsafe public STACKEDDECIMAL* tos()
		{
			return pick(0);
		}
		/// <summary>
		/// Pushes a copy of the top entry, which replaces the reset done by push. If tos or push
		/// fails, no copy is made.
		/// </summary>
		unsafe public void dup()
		{
			STACKEDDECIMAL* tosp;

			if ((tosp = tos()) != null)
			{
				STACKEDDECIMAL* push0;
				if ((push0 = push()) != null)
				{
					*push0 = *tosp;
				}
			}
		}
		/// <summary>
		/// Returns k only when it is nonzero and equals the creator recorded at construction, and
		/// returns 0 otherwise. Nothing is deleted here.
		/// </summary>
		unsafe public int Unrealize(int k)
		{
			if (k != 0 && @_->creator == k)
				return k;
			return 0;
		}
		unsafe public static DECIMALSTACK* NEW()
		{
			return (DECIMALSTACK*)CWDECIMALSTACK.@new();
		}
		/// <summary>
		/// Each thread gets its own stack in THREAD.DecimalStack, created on the first call. A
		/// missing thread record or a failed allocation throws a fault and returns null.
		/// </summary>
		unsafe public static DECIMALSTACK* CURRENT()
		{
			THREAD* thr;
			if ((thr = THREAD.CURRENT()) == null)
			{
				THROW(FaultArea.area_decimalstack, FaultCode.fault_nothread);
				return null;
			}
			if (thr->DecimalStack == null)
			{
				thr->DecimalStack = (DECIMALSTACK*)CWDECIMALSTACK.@new();
				if (thr->DecimalStack == null)
				{
					THROW(FaultArea.area_decimalstack, FaultCode.fault_nomemory);
					return null;
				}
			}
			return thr->DecimalStack;
		}
	}

	/// <summary>
	/// Holds a DECIMALSTACK as its only field, so CWDECIMALSTACK and DECIMALSTACK pointers to the
	/// same memory line up; NEW relies on this when it casts.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CWDECIMALSTACK : ICWDECIMALSTACK
	{
		DECIMALSTACK _DECIMALSTACK;
		unsafe public STACKEDDECIMAL* Entries { get { return _DECIMALSTACK.Entries; } set { _DECIMALSTACK.Entries = value; } }
		public uint size { get { return _DECIMALSTACK.size; } set { _DECIMALSTACK.size = value; } }
		public uint sp { get { return _DECIMALSTACK.sp; } set { _DECIMALSTACK.sp = value; } }
		public int creator { get { return _DECIMALSTACK.creator; } set { _DECIMALSTACK.creator = value; } }
		unsafe public static CWDECIMALSTACK* @new()
		{
			return (new CWDECIMALSTACK_()).@_;
		}
		public void  delete()
		{
			That.delete();
		}
		unsafe public CWDECIMALSTACK* @_ { get { return (CWDECIMALSTACK*)_DECIMALSTACK.@_; } }
		unsafe CWDECIMALSTACK_ That { get { return (CWDECIMALSTACK_)__Cla_Class.This((ulong)@_);} } 
		public uint depth()
		{
			return That.depth();
		}
		unsafe public STACKEDDECIMAL* push()
		{
			return That.push();
		}
		unsafe public STACKEDDECIMAL* pop()
		{
			return That.pop();
		}
		unsafe public STACKEDDECIMAL* pick(uint idx)
		{
			return That.pick(idx);
		}
		public void  rotate(uint idx)
		{
			That.rotate(idx);
		}
		unsafe public STACKEDDECIMAL* tos()
		{
			return That.tos();
		}
		public void  dup()
		{
			That.dup();
		}
		public int Unrealize(int k)
		{
			return That.Unrealize(k);
		}
	}
	public class CWDECIMALSTACK_ : DECIMALSTACK_
	{
		/// <summary>
		/// The buffer never grows, so the eleventh push overflows.
		/// </summary>
		const int DECIMALSTACKSIZE = 10;
		unsafe public CWDECIMALSTACK_()
			: base(sizeof(CWDECIMALSTACK))
		{
			// Each entry is constructed in place with @const right after the raw allocation.
			@_->Entries = (STACKEDDECIMAL*)mem.alloc(sizeof(STACKEDDECIMAL) * DECIMALSTACKSIZE);
			@_->size = DECIMALSTACKSIZE;
			for (int i = 0; i < DECIMALSTACKSIZE; i++)
			{
				@_->Entries[i].@const();
			}
		}
		/// <summary>
		/// Entries is nulled after freeing so no stale pointer is left behind.
		/// </summary>
		unsafe protected override void destruct()
		{
			mem.free(@_->Entries);
			@_->Entries = null;
		}
		unsafe public new CWDECIMALSTACK* @_ { get { return (CWDECIMALSTACK*)an; } }
	}

}
