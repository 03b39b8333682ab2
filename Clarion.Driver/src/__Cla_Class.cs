/*
 * Base for objects bound to a block of unmanaged memory, with registries shared by all instances.
 * @const allocates the block and registers the object under its address, This looks an object up
 * by that address, and delete runs destruct, unregisters the object and frees the block. Static
 * helpers hand out integer tokens for MethodInfo objects and resolve them back. Others cache
 * converted strings and turn failed checks and fault codes into ApplicationException.
 */
#pragma warning disable 109

namespace Clarion
{
	using System;

	public abstract class __Cla_Class
	{
		protected const int FALSE = 0;
		protected const int TRUE = 1;

		private static unsafe sbyte* _ZERO;

		private bool bCreated;
		protected Clarion.RefWraps.IClaReference @object;

		/// <summary>
		/// Allocates one byte on the first read and returns that same address afterwards.
		/// </summary>
		public static unsafe sbyte* ZERO
		{
			get
			{
				if (_ZERO == null)
				{
					_ZERO = (sbyte*)mem.alloc(1);
				}

				return _ZERO;
			}
		}

		protected unsafe void* an = null;

		/// <summary>
		/// Sets bCreated so that delete frees the block; returns the registered address.
		/// </summary>
		public unsafe void* @const(int size)
		{
			this._Enter((uint)mem.alloc(size));
			bCreated = true;
			return an;
		}

		public unsafe void* @const(int size, Clarion.RefWraps.IClaReference o)
		{
			this._Enter((uint)mem.alloc(size));
			bCreated = true;
			@object = o;
			return an;
		}

		/// <summary>
		/// Does nothing when no block is attached. After the first call an is null, so a repeat
		/// call returns at once. destruct runs while the object is still registered.
		/// </summary>
		public virtual unsafe void delete()
		{
			if (an != null)
			{
				this.destruct();
				this._Leave();

				if (bCreated)
				{
					mem.free(an);
				}

				an = null;
			}
		}

		protected virtual void destruct()
		{
		}

		protected static System.Collections.Hashtable m_htThis = new System.Collections.Hashtable();
		protected static System.Collections.Hashtable m_htText = new System.Collections.Hashtable();
		protected static System.Collections.Hashtable m_htToCall = new System.Collections.Hashtable();

		/// <summary>
		/// Tokens start at 1 and follow the table size: the first MethodInfo gets 1, the next 2. A
		/// MethodInfo already present keeps its token, found by reference comparison.
		/// </summary>
		public static unsafe void* vfunc(System.Reflection.MethodInfo met)
		{
			uint iRet = 0;

			lock (m_htToCall)
			{
				if (m_htToCall.ContainsValue(met))
				{
					foreach (uint o in m_htToCall.Keys)
					{
						if (m_htToCall[o] == (object)met)
						{
							iRet = o;
							break;
						}
					}
				}
				else
				{
					iRet = (uint)(m_htToCall.Count + 1);
					m_htToCall[iRet] = met;
				}
			}

			return (void*)iRet;
		}

		/// <summary>
		/// Returns null for a token never handed out.
		/// </summary>
		public static unsafe System.Reflection.MethodInfo func_to_call(void* func)
		{
			System.Reflection.MethodInfo ret = null;

			lock (m_htToCall)
			{
				if (m_htToCall.ContainsKey((uint)func))
				{
					ret = (System.Reflection.MethodInfo)m_htToCall[(uint)func];
				}
			}

			return ret;
		}

		public static __Cla_Class This(uint o)
		{
			return (__Cla_Class)m_htThis[o];
		}

		/// <summary>
		/// Throws if the address is already registered; note that an is assigned before that check.
		/// </summary>
		protected unsafe void _Enter(uint _this)
		{
			an = (void*)_this;

			lock (m_htThis)
			{
				if (m_htThis.ContainsKey(_this))
				{
					throw new System.ApplicationException("Internal error.");
				}

				m_htThis[_this] = this;
			}
		}

		/// <summary>
		/// Throws if the current address is not registered.
		/// </summary>
		protected unsafe void _Leave()
		{
			lock (m_htThis)
			{
				if (!m_htThis.ContainsKey((uint)an))
				{
					throw new System.ApplicationException("Internal error.");
				}

				m_htThis.Remove((uint)an);
			}
		}

		/// <summary>
		/// Converted strings are cached for the process lifetime and never freed. The table is read
		/// and written under a lock on itself.
		/// </summary>
		public static unsafe sbyte* C(string s)
		{
			lock (m_htText)
			{
				if (!m_htText.ContainsKey(s))
				{
					m_htText[s] = (int)mem.ToBytes(s);
				}

				return (sbyte*)((int)(m_htText[s]));
			}
		}

		protected void assert(bool b)
		{
			if (!b)
			{
				throw new System.ApplicationException("Assertion failed.");
			}
		}

		protected unsafe void assert(void* p)
		{
			if (p == null)
			{
				throw new System.ApplicationException("Assertion failed.");
			}
		}

		public void assert(int n)
		{
			if (n == 0)
			{
				throw new System.ApplicationException("Assertion failed.");
			}
		}

		public void assert(uint n)
		{
			if (n == 0)
			{
				throw new System.ApplicationException("Assertion failed.");
			}
		}

		public void assert(string s)
		{
			throw new System.ApplicationException(s);
		}

		protected static unsafe void* THROW()
		{
			throw new System.ApplicationException("The method is not implemented.");
		}

		protected static void THROW(Clarion.Driver.FaultArea a, Clarion.Driver.FaultCode c)
		{
			throw new System.ApplicationException(a.ToString() + " " + c.ToString());
		}

		protected static void FAULT()
		{
			THROW(Clarion.Driver.FaultArea.area_stringstack, Clarion.Driver.FaultCode.fault_user);
		}

		/// <summary>
		/// Returns quietly for fault_no_fault; any other code throws with area_stringstack.
		/// </summary>
		public static void FAULT(Clarion.Driver.FaultCode e)
		{
			if (e != Clarion.Driver.FaultCode.fault_no_fault)
			{
				THROW(Clarion.Driver.FaultArea.area_stringstack, e);
			}
		}
	}
}
