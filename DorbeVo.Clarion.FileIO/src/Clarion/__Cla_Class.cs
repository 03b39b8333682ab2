using System;
using System.Collections;
using System.Data.SqlTypes;
using System.Threading;

using Clarion.RefWraps;

namespace Clarion {
	abstract public partial class __Cla_Class {
		unsafe protected void*	@this = null;

		// These values can't be defined in reference classes.
		protected const int FALSE = 0;
		protected const int TRUE = 1;

		/*
		 * This is a significant weirdness in the Clarion runtime library, dating
		 * from the very first version.  This provides a unique string (probably a
		 * static buffer within CLBLIB) which has a NULL terminator, and nothing
		 * else.  This is all used to confuse the compiler about "function
		 * overloading".  This actually passes *both* SIGNED and CSTVAL* - in
		 * C#, we replace that with 'ref int'.  We initialise this to a zero byte (which
		 * will result in a true null string) if it hasn't already been initialised.
		 */
		unsafe private static sbyte* _ZERO;

		/// <summary>
		/// Allocated lazily on first read. Every later read returns the same one-byte buffer, so
		/// callers share it and must not write past its terminator.
		/// </summary>
		unsafe public static sbyte* ZERO {
			get { 
				// Create ZERO string
				if (_ZERO == null) _ZERO = (sbyte*)mem.alloc(1);
				return _ZERO; 
			}
		}

		/* This class is passed in as "object" - which in most cases will
		 * just be 'this', but containment is a separate issue.  We represent
		 * _this as an unsigned 64-bit number, which holds the whole pointer.
		 */
		unsafe public void *	@const(int size) {
			// Creates new instance of any app class
			_Enter((ulong)mem.alloc(size));
			// Only instances whose block came from @const set this, so delete() frees only memory
			// this class allocated. A block supplied through _Enter by other means is never freed
			// here.
			bCreated = true;	// remember to free it later
			return @this;
		}

		unsafe public void *	@const(int size, IClaReference o) {
			_Enter((ulong)mem.alloc(size));
			bCreated = true;
			@object = o;
			return @this;
		}

		private bool bCreated = false;

		protected IClaReference @object;

		// 64-bit foo: works fine
		public virtual unsafe void delete() {
			// Destructor for all app classes.

			// Sometimes delete wipes this, even though the program is still running.
			// For instance, WPF may destroy the WINDOW that a Clarion program is 
			// still running on.
			if (@this != null) {  
				// Order matters here. destruct() runs while @this is still registered and valid,
				// then the address is unregistered, and only then is the block freed. Freeing
				// first would leave m_htThis mapping a released address.
				destruct();
				_Leave();
				if (bCreated) mem.free(@this);
				// Clearing @this makes a second delete() call a no-op instead of a double free.
				@this = null;
			}		
		}

		/// <summary>
		/// Override hook for per-class cleanup. It runs before the instance is unregistered and its
		/// memory released.
		/// </summary>
		protected virtual void destruct() {
			// The virtual method for actions that all delete() 
			// functions should do.
		}

		// This holds "this" for all class objects, to avoid needing
		// to pass it around.  The only reason this isn't a proper
		// member field is that we need to know the type when we
		// use it.  It's inevitably multithreaded.
		protected static Hashtable m_htThis = new Hashtable();
		/// <summary>
		/// Keyed by the managed string. Each distinct text is converted once, and the shown code
		/// only adds entries, so every converted buffer stays allocated for the life of the
		/// process.
		/// </summary>
		protected static Hashtable m_htText = new Hashtable();

		// This hashtable is for object method calls that don't need to
		// be virtual & don't need a delegate, but do need this.
		protected static Hashtable m_htToCall = new Hashtable();

		// Great name, huh?
		public static __Cla_Class This(ulong o) {
			// Returns null for an address that was never registered or has already been removed by
			// _Leave.
			return (__Cla_Class)m_htThis[o];
		}

		unsafe protected void _Enter(ulong _this) {
			// remember that we're there
			@this = (void *)_this;
			// All access to m_htThis is under the one lock, because instances register and
			// unregister from any thread.
			try {
				Monitor.Enter(m_htThis);
				// Two live objects must never share an address. A duplicate means a block was
				// registered twice without an intervening _Leave.
				if (m_htThis.ContainsKey(_this))
					throw new System.ApplicationException("Internal error.");
				m_htThis[_this] = this;
			} finally {				
				Monitor.Exit(m_htThis);
			}
		}

		unsafe protected void _Leave() {
			// stop tracking this
			try {
				Monitor.Enter(m_htThis);
				// Unregistering an address that is not present is treated as an internal error, so
				// _Leave must be paired with exactly one earlier _Enter.
				if (!m_htThis.ContainsKey((ulong)@this))
					throw new System.ApplicationException("Internal error.");
				m_htThis.Remove((ulong)@this);
			} finally {
				Monitor.Exit(m_htThis);
			}
		}

		// 64-bit foo: works (no idea if this is right with wide characters)
		unsafe static public sbyte* C(string s) {
			// Look for converted string in Hashtable, under a lock on it
			lock (m_htText) {
				if (!m_htText.ContainsKey(s)) {
					m_htText[s] = (long)mem.ToBytes(s);
				}
				return (sbyte *)(long)m_htText[s];
			}
		}

		/// <summary>
		/// These overloads treat false, null and zero as failures and throw ApplicationException
		/// rather than debug-only asserts, so they also fire in release builds.
		/// </summary>
		unsafe protected void assert(bool b) {
			if (!b) throw new System.ApplicationException("Assertion failed.");
		}

		unsafe protected void assert(void * p) {
			if (p == null) throw new System.ApplicationException("Assertion failed.");
		}

		unsafe public void assert(int n) {
			if (n == 0) throw new System.ApplicationException("Assertion failed.");
		}

		unsafe public void assert(uint n) {
			if (n == 0) throw new System.ApplicationException("Assertion failed.");
		}

		/// <summary>
		/// Always throws, using the given text as the message; there is no condition.
		/// </summary>
		unsafe public void assert(string s) {
			throw new System.ApplicationException(s);
		}

		// This throw is a convenience method: it gets used to pad Clarion
		// methods that are not yet implemented in C#, and avoid getting
		// compiler warnings about methods which aren't go to exit.

		unsafe protected static void* THROW() {
			// Declared to return void* so it can stand as the whole body of a value-returning
			// method. It never actually returns.
			throw new ApplicationException("The method is not implemented.");
		}
	}

}
