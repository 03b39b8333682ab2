// The members of __Cla_Class and mem that the evaluator and value layer of Clarion.Driver/src/Driver call and
// the FileIO copies (DorbeVo.Clarion.FileIO's __Cla_Class.cs, mem.cs) do not hold.
using System;
using System.Collections;
using System.Reflection;
using Clarion.Driver;

namespace Clarion
{
	abstract public partial class __Cla_Class {
		// The Driver files name the block address of an instance 'an'.
		unsafe protected void* an {
			get { return @this; }
			set { @this = value; }
		}

		// A small handle for a method a user function calls; handles start at 1.
		public static unsafe void* vfunc(MethodInfo met) {
			ulong iRet = 0;
			lock (m_htToCall) {
				foreach (DictionaryEntry d in m_htToCall) {
					if (d.Value == (object)met) {
						iRet = (ulong)d.Key;
						break;
					}
				}
				if (iRet == 0) {
					iRet = (ulong)(m_htToCall.Count + 1);
					m_htToCall[iRet] = met;
				}
			}
			return (void*)iRet;
		}

		// The method behind a vfunc handle, or null.
		public static unsafe MethodInfo func_to_call(void* func) {
			lock (m_htToCall) {
				return (MethodInfo)m_htToCall[(ulong)func];
			}
		}

		protected static void THROW(FaultArea a, FaultCode c) {
			throw new ApplicationException(a.ToString() + " " + c.ToString());
		}

		protected static void FAULT() {
			THROW(FaultArea.area_stringstack, FaultCode.fault_user);
		}

		public static void FAULT(FaultCode e) {
			if (e != FaultCode.fault_ok)
				THROW(FaultArea.area_stringstack, e);
		}
	}

	public static partial class mem
	{
		// OEM and ANSI text are the same bytes here: the buffers are copied as they are.
		public static unsafe int CharToOemBuff(sbyte* lpszSrc, sbyte* lpszDst, uint cchDstLength) {
			if (lpszSrc != lpszDst)
				mem.move((byte*)lpszDst, (byte*)lpszSrc, cchDstLength);
			return 1;
		}

		public static unsafe int OemToCharBuff(sbyte* lpszSrc, sbyte* lpszDst, uint cchDstLength) {
			if (lpszSrc != lpszDst)
				mem.move((byte*)lpszDst, (byte*)lpszSrc, cchDstLength);
			return 1;
		}
	}
}
