/*
 * Gives each managed thread one THREAD record holding pointers to its string stack, decimal stack,
 * evaluator, error data and transaction. THREAD_.CURRENT finds the record by managed thread id in
 * a shared table and creates it on the first call from that thread. DECIMALSTACK_.CURRENT and
 * ERRDATA_.CURRENT store their per-thread objects in it.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
	[StructLayout(LayoutKind.Sequential)]
	public partial struct THREAD : ITHREAD
	{
		unsafe STRINGSTACK* _StringStack;
		unsafe public STRINGSTACK* StringStack { get { return _StringStack; } set { _StringStack = value; } }
		unsafe DECIMALSTACK* _DecimalStack;
		unsafe public DECIMALSTACK* DecimalStack { get { return _DecimalStack; } set { _DecimalStack = value; } }
		unsafe EVALUATOR* _Evaluator;
		unsafe public EVALUATOR* Evaluator { get { return _Evaluator; } set { _Evaluator = value; } }
		unsafe ERRDATA* _ErrData;
		unsafe public ERRDATA* ErrData { get { return _ErrData; } set { _ErrData = value; } }
		unsafe void* _Transact;      // the IP driver's Transaction, which is built with that driver
		unsafe public void* Transact { get { return _Transact; } set { _Transact = value; } }
		public void delete()
		{
			That.delete();
		}
		unsafe THREAD_ That { get { return (THREAD_)__Cla_Class.This((ulong)@_); } }
		unsafe public static THREAD* CURRENT()
		{
			return THREAD_.CURRENT();
		}
		public static int CREATOR()
		{
			return THREAD_.CREATOR();
		}
	}

	public class THREAD_ : __Cla_Class
	{
		/// <summary>
		/// This is the managed thread id, not the operating system's, so records follow managed
		/// threads.
		/// </summary>
		public static uint GetCurrentThreadId()
		{
			return (uint)System.Threading.Thread.CurrentThread.ManagedThreadId;
		}

		unsafe public THREAD* @_ { get { return (THREAD*)an; } }
		unsafe protected THREAD_()
		{
			@const(sizeof(THREAD));
		}
		private static System.Collections.Hashtable m_htData = new System.Collections.Hashtable();
		unsafe public static THREAD* CURRENT()
		{
			THREAD_ thr = null;
			uint n;
			// The lock stops threads from reading and inserting into the shared Hashtable at the
			// same time. Records stay in the table for later calls.
			lock (m_htData)
			{
				n = GetCurrentThreadId();
				if (m_htData.ContainsKey(n))
					thr = (THREAD_)m_htData[n];
				else
				{
					thr = new THREAD_();
					m_htData[n] = thr;
				}
			}
			return thr.@_;
		}

		/// <summary>
		/// Returns 0, which becomes the creator value stored by the decimal stacks and error
		/// records.
		/// </summary>
		public static int CREATOR()
		{
			return 0;
		}
	}

}
