/*
 * Bridges managed file, view, blob and expression calls to a native runtime library. The
 * constructor picks and loads one of three DLLs based on the calling assembly. Most operations
 * then go through one ClaData block: InitParams points it at three reusable unmanaged buffers, the
 * caller sets op-specific numbers, and a ClaCall overload runs the native entry with the GetValue
 * callback. ClaCall then records or clears the error state, pulls the record back when asked, and
 * frees what the callback allocated. One instance per native thread is created lazily through RTL.
 * GetValue resolves bound names against the top table of a bind stack that PushBind and PopBind
 * keep in step with the runtime.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;
using Clarion;
using Clarion.Driver;
using Clarion.RTL;
using Clarion.RefWraps;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Policy;
using System.Security;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.ConstrainedExecution;

namespace Clarion
{
	/// <summary>
	/// Each instance owns its own scratch buffers and bind stack, so it is meant to be reached
	/// through the per-thread RTL property rather than shared between threads.
	/// </summary>
	public class CLegacy : Clarion.Driver.CDriver
	{
		/// <summary>
		/// Values the runtime leaves in nRetType after a successful call. RECORD makes ClaCall
		/// reload the managed record, and STRING or STRING2 copy nRetVal into nLen1 or nLen2 so
		/// callers read the right number of returned characters.
		/// </summary>
		public const int 	REMOTEPARAM_RECORD = 2;
		public const int 	REMOTEPARAM_NUMBER = 15;
		public const int 	REMOTEPARAM_STRING = 17;
		public const int 	REMOTEPARAM_STRING2 = 18;

		public const int 	UNSUPPORTED_CLARION_CALL = 80;

		/// <summary>
		/// Signature of the callback the runtime calls back into during an operation, with the same
		/// data block it was given; here it is always GetValue.
		/// </summary>
		unsafe delegate void ClaCB	(ClaData* p);
		/// <summary>
		/// Common shape of the three native imports, so ClaRtlCall can hold whichever one the
		/// constructor selected.
		/// </summary>
		unsafe delegate int ClaRtlCallFunc	(ClaData* p, ClaCB pf);

		/// <summary>
		/// Unmanaged scratch buffers owned by this instance and handed to the runtime as s1, s2 and
		/// s3 on every call. Text returned in them is only valid until the next call reuses them.
		/// </summary>
		unsafe sbyte* str1;
		unsafe sbyte* str2;
		unsafe sbyte* str3;
		/// <summary>
		/// Current capacities of str1..str3, kept in step by mem.EnsureSize and passed to the
		/// runtime as the maxLen fields.
		/// </summary>
		int nAlloc1;
		int nAlloc2;
		int nAlloc3;

		/// <summary>
		/// Stack of Hashtables mapping uppercased names to BindVal entries; the last one is the
		/// active scope. The constructor adds the base table and PopBind never removes it, so there
		/// is always at least one.
		/// </summary>
		ArrayList		m_arrBinds;
		/// <summary>
		/// Delegate for GetValue handed to the native code on each call; the field and m_gcH keep
		/// it reachable while the runtime may call it.
		/// </summary>
		ClaCB			m_pEval;
		/// <summary>
		/// Handle that keeps m_pEval allocated for the instance's lifetime; the finalizer frees it.
		/// </summary>
		GCHandle		m_gcH;
		/// <summary>
		/// True only while Evaluate runs, so GetValue does not reload records from files during an
		/// expression evaluation.
		/// </summary>
		bool			m_bEval;

		/// <summary>
		/// Shared map from native thread id to that thread's CLegacy; every access locks on the
		/// table itself.
		/// </summary>
		static Hashtable	m_htEval = new Hashtable();

		/// <summary>
		/// SetLastError is on so a failed load can be diagnosed with Marshal.GetLastWin32Error in
		/// the constructor.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("Kernel32.dll", EntryPoint="LoadLibrary", SetLastError=true)]
		private static extern IntPtr LoadLibrary(string sPath);

		[System.Runtime.InteropServices.DllImport("Kernel32.dll", EntryPoint="FreeLibrary", SetLastError=true)]
		private static extern int FreeLibrary(IntPtr hModule);
		/// <summary>
		/// Module handle from LoadLibrary; IntPtr.Zero means nothing is loaded yet or it has been
		/// released.
		/// </summary>
		IntPtr m_hModule = IntPtr.Zero;

		/// <summary>
		/// Static, so each constructor reassigns it and every instance calls whichever entry point
		/// the most recent constructor selected.
		/// </summary>
		static ClaRtlCallFunc ClaRtlCall;

		/// <summary>
		/// The same exported entry point is imported from three different DLLs; the constructor
		/// decides which binding ClaRtlCall uses.
		/// </summary>
		[DllImport("ClarionDrv.dll", EntryPoint="ClarionDrv")]
		static extern unsafe int Win32RtlCall(ClaData* p, ClaCB pf);

		[DllImport("ClaIde.dll", EntryPoint="ClarionDrv")]
		static extern unsafe int IdeRtlCall(ClaData* p, ClaCB pf);

		[DllImport("ClarionDrvRW.dll", EntryPoint="ClarionDrv")]
		static extern unsafe int RwRtlCall(ClaData* p, ClaCB pf);

		/// <summary>
		/// Compares the expected key byte by byte with the public key of the given assembly. A
		/// length mismatch fails immediately, and the loop stops at the first differing byte, so
		/// the result is true only for an exact match.
		/// </summary>
		private	bool IsValidKey(byte [] key, AssemblyName callerName)
		{
			byte [] tokenKey = callerName.GetPublicKey();
			bool isValidKey = key.Length == tokenKey.Length;
			if (isValidKey)
			{
				for (int i=0; i<key.Length && isValidKey != false; i++)
				{
					isValidKey = key[i] == tokenKey[i];
				}
			}
			return isValidKey;
		}

		/// <summary>
		/// With an entry assembly, the runtime file is ClaIde.dll only for entry assemblies named
		/// Clarion, ReportWriter, ClarionCL or ClarionCLDev (any case) whose public key matches the
		/// matching Public key. Otherwise it is ClarionDrv.dll. Without an entry assembly the
		/// outermost stack frame's assembly is checked instead, and only claprnet with a matching
		/// key gets ClarionDrvRW.dll.
		/// </summary>
		public unsafe CLegacy()
		{
			bool	isClarion = false;
			bool	isReportWriter = false;
			string	baseDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
			string	rtlfile;
			string	caller = String.Empty;

			// GetEntryAssembly is null when the process was not started from a managed executable,
			// which sends control to the stack-trace branch.
			Assembly	entryAssm = Assembly.GetEntryAssembly();

			if (entryAssm != null)
			{
				AssemblyName name = entryAssm.GetName();
				caller = name.Name;
				isClarion = caller.Equals("Clarion", StringComparison.OrdinalIgnoreCase);
				isClarion = isClarion || caller.Equals("ReportWriter", StringComparison.OrdinalIgnoreCase);

				byte[] key = null;
				if (isClarion)
				{
					key = Public.clarionKey;
				}
				else if (caller.Equals("ClarionCL", StringComparison.OrdinalIgnoreCase))
				{
					isClarion = true;
					key = Public.clarionclKey;
				}
				else if (name.Name.Equals("ClarionCLDev", StringComparison.OrdinalIgnoreCase))
				{
					isClarion = true;
					key = Public.clarioncldevKey;
				}
				// A name match alone is not enough: isClarion is dropped back to false unless the
				// key check passes, which then selects ClarionDrv.dll.
				if (isClarion)
					isClarion = IsValidKey(key, name);

				rtlfile = baseDir.Substring(0) + (isClarion ? "ClaIde.dll" : "ClarionDrv.dll");
			}
			else
			{
				//well sometimes, we are using this as a crappy lib, more than we should.
				StackTrace st = new StackTrace();

				// The last frame is the outermost managed method on this thread, so its assembly
				// stands in for the host that called in.
				AssemblyName name = st.GetFrame(st.FrameCount - 1).GetMethod().Module.Assembly.GetName();
				caller = name.Name;
				isReportWriter = caller.Equals("claprnet", StringComparison.OrdinalIgnoreCase);
				if (isReportWriter)
					isReportWriter = IsValidKey(Public.clarionKey, name);

				rtlfile = baseDir.Substring(0) + (isReportWriter ? "ClarionDrvRW.dll" : "ClarionDrv.dll");
			}
			// At most two attempts. Only when there is no entry assembly and the first choice was
			// not the report-writer file does a failed load retry with ClarionDrvRW.dll. For
			// example, a host named "foo" tries ClarionDrv.dll, then ClarionDrvRW.dll, and on
			// success binds RwRtlCall. isClarion is checked first when picking the binding.
			while (true)
			{
				m_hModule = LoadLibrary(rtlfile);
				if (m_hModule != IntPtr.Zero)
				{
					if (isClarion)
					{
						ClaRtlCall = new ClaRtlCallFunc(IdeRtlCall);
						break;
					}

					if (isReportWriter)
					{
						ClaRtlCall = new ClaRtlCallFunc(RwRtlCall);
						break;
					}

					ClaRtlCall = new ClaRtlCallFunc(Win32RtlCall);
					break;
				}
				else if (entryAssm == null && !isReportWriter)
				{
					isReportWriter = true;
					rtlfile = baseDir.Substring(0) + (isReportWriter ? "ClarionDrvRW.dll" : "ClarionDrv.dll");
				}
				else
				{
					break;
				}
			}

			// The Win32 error is read right after the failed load, before any other call can
			// overwrite it. Code 193 gets the CPU-target message; otherwise the file's existence
			// decides between a Win32Exception and a not-found ApplicationException.
			if (m_hModule == IntPtr.Zero)
			{
				int	error = Marshal.GetLastWin32Error();
				if (error == 193)
					throw new ApplicationException(string.Format("FileIO couldn't load the RTL {0}.  This is probably because the program has been compiled targetting AnyCPU and you are running on an x64 System.  Please obtain a copy of the program that targets x86.  Caller was {1}. The file exist but is missing some dependencies", rtlfile, caller));
				if (File.Exists(rtlfile))
					throw new System.ComponentModel.Win32Exception(error, string.Format("FileIO couldn't load the RTL {0}.  Error Code was {2}.  Caller was {1}. The file exist but is missing some dependencies", rtlfile, caller, error));
				throw new ApplicationException(string.Format("FileIO couldn't find the RTL {0}.  Error Code was {2}.  Caller as {1}.", rtlfile, caller, error));
			}

			// Buffers start null with zero capacity so EnsureSize allocates each to 16384 bytes;
			// InitParams relies on this minimum on every call.
			str1 = null;
			str2 = null;
			str3 = null;
			nAlloc1 = 0;
			nAlloc2 = 0;
			nAlloc3 = 0;
			mem.EnsureSize(ref str1, ref nAlloc1, 16384);
			mem.EnsureSize(ref str2, ref nAlloc2, 16384);
			mem.EnsureSize(ref str3, ref nAlloc3, 16384);

			// Base bind scope; GetValue and Bind always use the last table in this list.
			m_arrBinds = new ArrayList();
			m_arrBinds.Add(new Hashtable());

			m_pEval = new ClaCB(GetValue);
			m_gcH = GCHandle.Alloc(m_pEval);
			m_bEval = false;
		}

		/// <summary>
		/// Releases the DLL handle, the delegate handle and the three scratch buffers. It runs on
		/// the finalizer thread, not the thread the instance served.
		/// </summary>
		unsafe ~CLegacy()
		{
			if (m_hModule != IntPtr.Zero)
			{
				FreeLibrary(m_hModule);
				m_hModule = IntPtr.Zero;
			}
			if (m_gcH.IsAllocated)
				m_gcH.Free();

			mem.free(str1);
			mem.free(str2);
			mem.free(str3);
		}

		/// <summary>
		/// Reports whether the current native thread already has an instance, without creating one
		/// the way RTL does.
		/// </summary>
		static public bool RTLInitialized
		{
			get
			{
				uint nThread = mem.GetCurrentThreadId();
				bool	lockTaken = false;
				Hashtable lockMgrSource = null;

				try 
				{
					// Monitor.Enter with the lockTaken flag lets the finally block release the
					// lock only if it was actually acquired.
					System.Threading.Monitor.Enter(lockMgrSource = m_htEval, ref lockTaken);

					return m_htEval.ContainsKey(nThread);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(lockMgrSource);
					}
				}
			}
		}

		/// <summary>
		/// Returns the current thread's instance, creating it on first use. The new instance is
		/// stored before the runtime is told about the thread with ATTACHTHREAD, so a GetValue
		/// callback during that call already finds it. The lock is held across construction and the
		/// native call.
		/// </summary>
		static unsafe public CLegacy RTL
		{
			get
			{
				CLegacy m_eval = null;

				uint nThread = mem.GetCurrentThreadId();
				bool	lockTaken = false;
				Hashtable lockMgrSource = null;

				try 
				{
					System.Threading.Monitor.Enter(lockMgrSource = m_htEval, ref lockTaken);

					if (!m_htEval.ContainsKey(nThread)) 
					{
						m_eval = new CLegacy();
						m_htEval[nThread] = m_eval;
						ClaData* p = stackalloc ClaData[1];

						m_eval.InitParams(p, eClaOp.ATTACHTHREAD);
						ClaRtlCall(p, m_eval.m_pEval);
					}
					else
					{
						m_eval = (CLegacy)m_htEval[nThread];
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(lockMgrSource);
					}
				}
				return m_eval;
			}
		}

		/// <summary>
		/// Single place that supplies the callback pointer to every runtime call.
		/// </summary>
		[InternalProc]	private ClaCB GetCB()
		{
			return m_pEval;
		}

		#region RTL Calls
		/// <summary>
		/// Each method in this region stack-allocates one ClaData, lets the file or view fill it
		/// for the operation, adds op-specific numbers, and calls ClaCall. The first flag pushes
		/// the managed record into the native buffer before the call. The second flag updates the
		/// error state; operations passing false leave the previous error code untouched.
		/// </summary>
		[InternalProc]	public override unsafe void Add (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ADD);
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Add (CFile o, int Length)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ADDlen);
			// The record length goes in n1 for the runtime to use with ADDlen.
			p->n1 = Length;
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Append (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.APPEND);
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Append (CFile o, int Length)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.APPENDlen);
			p->n1 = Length;
			ClaCall(p, o, true, true);
		}

		/// <summary>
		/// Neither stores the record nor touches the error state.
		/// </summary>
		[InternalProc]	public override unsafe void Bind (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.BINDfile);
			ClaCall(p, o, false, false);
		}

		/// <summary>
		/// The prefix name goes in s1 through InitParams and the field number in n1.
		/// </summary>
		[InternalProc]	public override unsafe void BindPre (CFile o, string sPreName, int nField)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.BINDpre, sPreName);
			p->n1 = nField;
			ClaCall(p, o, false, false);
		}

		/// <summary>
		/// The flag comes back in nRetVal.
		/// </summary>
		[InternalProc]	public override unsafe int Bof (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.BOF);
			ClaCall(p, o, false, true);
			return p->nRetVal;
		}

		/// <summary>
		/// The property number is passed to InitParams and the result comes back in s2. Writing a
		/// zero at nLen2 ends the string there, because new string(sbyte*) reads up to the first
		/// zero byte.
		/// </summary>
		[InternalProc]	public override unsafe object BlobGetProperty(CFile o, int nBlob, PROP nProp, int nIndex)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.BLOB_GETPROPERTY, (int) nProp);
			p->n1 = nIndex;
			p->n2 = nBlob;
			ClaCall(p, o, false, false);

			p->s2[p->nLen2] = (sbyte) '\0';
			return new string(p->s2);			
		}

		/// <summary>
		/// Only string values are sent; any other object type makes the call do nothing.
		/// </summary>
		[InternalProc]	public override unsafe void BlobSetProperty(CFile o, int nBlob, PROP nProp, int nIndex, object obj)
		{
			if (obj.GetType() == typeof(string))
			{
				ClaData* p = stackalloc ClaData[1];
				string s = (string) obj;
				o.InitParams(p, eClaOp.BLOB_SETPROPERTY, (int) nProp, s);
				p->n1 = nIndex;
				p->n2 = nBlob;
				ClaCall(p, o, false, false);
			}
		}

		[InternalProc]	public override unsafe int BlobSize(CFile o, int nBlob)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.BLOB_SIZE);
			p->n1 = nBlob;
			ClaCall(p, o, false, true);
			return p->nRetVal;
		}

		/// <summary>
		/// The blob number goes in n1 and the range in n2 and nLen2, so nLen2 carries the end index
		/// here rather than a length. The bytes are copied into s1 after growing it; an empty array
		/// skips the copy, because &amp;arrBytes[0] would fail on it.
		/// </summary>
		[InternalProc]	public override unsafe void BlobTake(CFile o, int nBlob, int iIndexBegin, int iIndexEnd, byte[] arrBytes)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.BLOB_TAKE);
			p->n1 = nBlob;
			p->n2 = iIndexBegin;
			p->nLen2 = iIndexEnd;

			mem.EnsureSize(ref str1, ref nAlloc1, arrBytes.Length);
			p->s1 = str1;
			p->nLen1 = arrBytes.Length;
			if (arrBytes.Length > 0)
			{
				fixed (byte* pbuf = &arrBytes[0])
				{
					mem.cpy(p->s1, pbuf, (uint) arrBytes.Length);
				}
			}
			ClaCall(p, o, false, true);
		}

		/// <summary>
		/// Requests the bytes from iIndexBegin to iIndexEnd inclusive; for example 0..9 gives iLen
		/// 10. The array has at least one byte so the fixed statement is valid even for an empty
		/// range. Data is copied back only on success with a non-zero nLen1, and nLen reports how
		/// many bytes the runtime returned, which can be fewer than the array holds.
		/// </summary>
		[InternalProc]	public override unsafe object BlobYield(CFile o, int nBlob, int iIndexBegin, int iIndexEnd, ref int nLen)
		{
			int nRetVal;
			int iLen = (iIndexEnd + 1 - iIndexBegin);
			byte[] arrBytes = new byte[iLen > 0 ? iLen : 1];

			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.BLOB_YIELD);
			p->n1 = nBlob;
			p->n2 = iIndexBegin;
			p->nLen2 = iIndexEnd;

			mem.EnsureSize(ref str1, ref nAlloc1, iLen);
			p->s1 = str1;
			p->nLen1 = iLen;
			p->maxLen1 = this.nAlloc1;
			nRetVal = ClaCall(p, o, false, true);
			if (nRetVal == 0 && p->nLen1 > 0)
			{
				fixed (byte* pbuf = &arrBytes[0])
				{
					mem.cpy(pbuf, p->s1, (uint) p->nLen1);
				}
			}
			nLen = p->nLen1;
			return arrBytes;
		}

		/// <summary>
		/// Only the buffer size (n1) and read-ahead count (n2) are placed in the block; nBehind and
		/// nTimeout are not passed on.
		/// </summary>
		[InternalProc]	public override unsafe void Buffer (CFile o, int aBufSize, int nBehind, int nAhead, int nTimeout)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.BUFFER);
			p->n1 = aBufSize;
			p->n2 = nAhead;
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Buffer (CView o, int aBufSize, int nBehind, int nAhead, int nTimeout)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewBUFFER);
			p->n1 = aBufSize;
			p->n2 = nAhead;
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Build (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.BUILD);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Build (CFile o, CKey pKey)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.BUILDkey);
			// GetClaKey turns the managed key into the native key pointer the runtime expects in
			// pKey.
			p->pKey = o.GetClaKey(pKey);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Build (CFile o, CKey pKey, string sComponents)
		{
			ClaData* p = stackalloc ClaData[1];
			// The component list travels in s1.
			o.InitParams(p, eClaOp.BUILDdyn, sComponents);
			p->pKey = o.GetClaKey(pKey);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Build (CFile o, CKey pKey, string sComponents, string sFilter)
		{
			ClaData* p = stackalloc ClaData[1];
			// The components go in s1 and the filter text in s2.
			o.InitParams(p, eClaOp.BUILDdynfilter, sComponents, sFilter);
			p->pKey = o.GetClaKey(pKey);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe int Bytes (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.BYTES);
			ClaCall(p, o, false, true);
			return p->nRetVal;
		}

		/// <summary>
		/// Clearing the file buffer leaves the error state as it was.
		/// </summary>
		[InternalProc]	public override unsafe void Clear (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.CLEARfile);
			ClaCall(p, o, false, false);
		}

		[InternalProc]	public override unsafe void ClearRec (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.CLEARrec);
			ClaCall(p, o, false, false);
		}

		[InternalProc]	public override unsafe void Close (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.CLOSE);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Close (CView o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewCLOSE);
			ClaCall(p, o, false, true);
		}

		/// <summary>
		/// The target file name goes in s1.
		/// </summary>
		[InternalProc]	public override unsafe void Copy (CFile o, string sNewFile)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.COPY, sNewFile);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Create (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.CREATE);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Delete (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.DELETEfile);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Delete (CView o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewDELETE);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Destroy (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.DESTROY);
			// The native thread id is passed in n1 alongside the file.
			p->n1 = (int) mem.GetCurrentThreadId();
			ClaCall(p, o, false, true);
		}

		/// <summary>
		/// The record is stored first and nRetVal carries the result.
		/// </summary>
		[InternalProc]	public override unsafe int Duplicate (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.DUPLICATE);
			ClaCall(p, o, true, true);
			return p->nRetVal;
		}

		[InternalProc]	public override unsafe int Duplicate (CFile o, CKey pKey)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.DUPLICATEkey);
			p->pKey = o.GetClaKey(pKey);
			ClaCall(p, o, true, true);
			return p->nRetVal;
		}

		[InternalProc]	public override unsafe void Empty (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.EMPTY);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe int Eof (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.EOFfile);
			ClaCall(p, o, false, true);
			return p->nRetVal;
		}

		[InternalProc]	public override unsafe void Flush (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.FLUSH);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Flush (CView o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewFLUSH);
			ClaCall(p, o, false, true);
		}

		/// <summary>
		/// The state handle, as returned by GetState, goes in n1.
		/// </summary>
		[InternalProc]	public override unsafe void FreeState (CFile o, int nSavedState)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.FREESTATE);
			p->n1 = nSavedState;
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Get (CFile o, CKey pKey)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.GET);
			p->pKey = o.GetClaKey(pKey);
			ClaCall(p, o, true, true);
		}

		/// <summary>
		/// The record pointer goes in n1; the GETptrlen overload also puts a length in n2.
		/// </summary>
		[InternalProc]	public override unsafe void Get (CFile o, int nPtr)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.GETptr);
			p->n1 = nPtr;
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Get (CFile o, int nPtr, int nLen)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.GETptrlen);
			p->n1 = nPtr;
			p->n2 = nLen;
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Get (CFile o, CKey pKey, uint nPtr)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.GETkeyptr);
			p->pKey = o.GetClaKey(pKey);
			p->n1 = (int)nPtr;
			ClaCall(p, o, true, true);
		}

		/// <summary>
		/// The null information comes back in s1 and is ended at nLen1 before being turned into a
		/// string.
		/// </summary>
		[InternalProc]	public override unsafe string GetNulls (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.GETNULLS);
			ClaCall(p, o, false, true);

			p->s1[p->nLen1] = (sbyte)'\0';
			return new string(p->s1);			
		}

		/// <summary>
		/// For Key the returned text is not used and the managed key at nIndex is returned. For
		/// Blob the number after the first ':' in s2 is parsed and passed to GetMemo; for example
		/// "x:3" gives GetMemo(3), and text without a colon gives null. Any other property is
		/// returned as the s2 text.
		/// </summary>
		[InternalProc]	public override unsafe object GetProperty (CFile o, PROP nProp, int nIndex)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.GET_PROPERTY, (int)nProp);
			p->n1 = nIndex;
			ClaCall(p, o, false, false);
			p->s2[p->nLen2] = (sbyte)'\0';

			switch(nProp)
			{
				case PROP.Key:
				{
					return o.GetKey(nIndex);
				}
				case PROP.Blob:
				{
					sbyte* ptr = mem.strchr(p->s2, ':');
					if (ptr == (sbyte*) 0)
						return null;

					ptr++;

					return o.GetMemo(int.Parse(new string(ptr)));
				}
				default:
				{
					p->s2[p->nLen2] = (sbyte)'\0';
					return new string(p->s2);
				}
			}
		}

		/// <summary>
		/// For File and FieldsFile, s2 holds a decimal number that is parsed, cast to a native file
		/// pointer and mapped back to its managed file by the view. Every other property comes back
		/// as text.
		/// </summary>
		[InternalProc]	public override unsafe object GetProperty (CView o, PROP nProp, int nIndex)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewGET_PROPERTY, (int)nProp);
			p->n1 = nIndex;
			ClaCall(p, o, false, false);
			p->s2[p->nLen2] = (sbyte)'\0';

			switch(nProp)
			{
				case PROP.File:
				case PROP.FieldsFile:
					return o.GetFile(((ClaFile *)int.Parse(new string(p->s2))));
			}

			p->s2[p->nLen2] = (sbyte)'\0';
			return new string(p->s2);
		}

		/// <summary>
		/// Works like GetProperty but addresses a key through pKey, and always returns the text.
		/// </summary>
		[InternalProc]	public override unsafe object GetKeyProperty (CFile o, CKey pKey, PROP nProp, int nIndex)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.KEY_GET_PROPERTY, (int)nProp);
			p->n1 = nIndex;
			p->pKey = o.GetClaKey(pKey);
			ClaCall(p, o, false, false);

			p->s2[p->nLen2] = (sbyte)'\0';
			return new string(p->s2);
		}

		/// <summary>
		/// The bool goes in n1 as 0 or 1, and nRetVal is the handle later given to RestoreState or
		/// FreeState.
		/// </summary>
		[InternalProc]	public override unsafe int GetState (CFile o, bool bSaveBlob)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.GETSTATE);
			p->n1 = System.Convert.ToInt32(bSaveBlob);
			ClaCall(p, o, false, true);
			return p->nRetVal;
		}

		[InternalProc]	public override unsafe void Hold (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.HOLD);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Hold (CView o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewHOLD);
			ClaCall(p, o, false, true);
		}

		/// <summary>
		/// The timeout in seconds goes in n1.
		/// </summary>
		[InternalProc]	public override unsafe void Hold (CFile o, int nSeconds)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.HOLDsec);
			p->n1 = nSeconds;
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Hold (CView o, int nSeconds)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewHOLDsec);
			p->n1 = nSeconds;
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Lock (CFile o, int nSeconds)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.LOCKsec);
			p->n1 = nSeconds;
			ClaCall(p, o, false, true);
		}

		/// <summary>
		/// The runtime's name for the file comes back in s2.
		/// </summary>
		[InternalProc]	public override unsafe string Name (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.NAME);
			ClaCall(p, o, false, false);

			p->s2[p->nLen2] = (sbyte)'\0';
			return new string(p->s2);
		}

		[InternalProc]	public override unsafe void Next (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.NEXT);
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Next (CView o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewNEXT);
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void NoMemo (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.NOMEMO);
			ClaCall(p, o, false, true);
		}

		/// <summary>
		/// Any non-zero nRetVal counts as null.
		/// </summary>
		[InternalProc]	public override unsafe bool Null (CFile o, int nFld)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.NULLfile);
			p->n1 = nFld;
			ClaCall(p, o, false, true);
			if (p->nRetVal != 0)
				return true;
			return false;
		}

		[InternalProc]	public override unsafe void Open (CView o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewOPEN);
			ClaCall(p, o, false, true);
		}

		/// <summary>
		/// The open mode goes in n1 as a signed int.
		/// </summary>
		[InternalProc]	public override unsafe void Open (CFile o, uint nMode)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.OPEN);
			p->n1 = (int) nMode;
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Pack (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.PACK);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe int Pointer (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.POINTER);
			ClaCall(p, o, false, true);
			return p->nRetVal;
		}

		[InternalProc]	public override unsafe int Pointer (CFile o, CKey pKey)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.POINTERkey);
			p->pKey = o.GetClaKey(pKey);
			ClaCall( p, o, true, true );
			return p->nRetVal;
		}

		/// <summary>
		/// A failed call or an empty result gives an empty ClaString. Otherwise nLen1 bytes are
		/// copied out of s1 at once, because the shared buffer is reused by the next call.
		/// </summary>
		[InternalProc]	public override unsafe ClaString Position (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.POSITION);
			int nRetVal = ClaCall(p, o, false, true);
			if (nRetVal != 0 || p->nLen1 == 0)
				return new ClaString();

			byte[] arrBytes = new byte[p->nLen1];
			fixed (byte* pbuf = &arrBytes[0])
			{
				mem.cpy(pbuf, p->s1, (uint) p->nLen1);
			}

			ClaString sPosition = new ClaString();
			sPosition.AssignString(arrBytes);
			return sPosition;
		}

		/// <summary>
		/// There is no error check here: a zero nLen1 gives an empty position, and the length guard
		/// keeps fixed away from an empty array.
		/// </summary>
		[InternalProc]	public override unsafe ClaString Position (CView o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewPOSITION);
			ClaCall(p, o, false, true);

			byte[] arrBytes = new byte[p->nLen1];
			if (arrBytes.Length > 0)
			{
				fixed (byte* pbuf = &arrBytes[0])
				{
					mem.cpy(pbuf, p->s1, (uint) p->nLen1);
				}
			}

			ClaString sPosition = new ClaString();
			sPosition.AssignString(arrBytes);
			return sPosition;
		}

		[InternalProc]	public override unsafe ClaString Position (CFile o, CKey pKey)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.POSITIONkey);
			p->pKey = o.GetClaKey(pKey);
			int nRetVal = ClaCall(p, o, false, true);
			if (nRetVal != 0 || p->nLen1 == 0)
				return new ClaString();

			byte[] arrBytes = new byte[p->nLen1];
			fixed (byte* pbuf = &arrBytes[0])
			{
				mem.cpy(pbuf, p->s1, (uint) p->nLen1);
			}
			ClaString sPosition = new ClaString();
			sPosition.AssignString(arrBytes);
			return sPosition;
		}

		[InternalProc]	public override unsafe void Previous (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.PREVIOUS);
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Previous (CView o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewPREVIOUS);
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Put (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.PUT);
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Put (CView o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewPUT);
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Put (CFile o, int nPtr)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.PUTptr);
			p->n1 = nPtr;
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Put (CFile o, int nPtr, int nLen)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.PUTptrlen);
			p->n1 = nPtr;
			p->n2 = nLen;
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe int Records (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.RECORDS);
			ClaCall(p, o, false, true);
			return p->nRetVal;
		}

		/// <summary>
		/// The view count comes back as nRetVal reinterpreted as unsigned.
		/// </summary>
		[InternalProc]	public override unsafe uint Records (CView o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewRECORDS);
			ClaCall(p, o, false, true);
			return (uint) p->nRetVal;
		}

		[InternalProc]	public override unsafe int Records (CFile o, CKey pKey)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.RECORDSkey);
			p->pKey = o.GetClaKey(pKey);
			ClaCall(p, o, true, true);
			return p->nRetVal;
		}

		/// <summary>
		/// The position bytes are sent through the ClaString form of the view or file InitParams.
		/// </summary>
		[InternalProc]	public override unsafe void Reget (CFile o, ClaString sPosition)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.REGET, sPosition);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Reget (CView o, ClaString sPosition)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewREGET, sPosition);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Reget (CFile o, CKey pKey, ClaString sPosition)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.REGETkey, sPosition);
			p->pKey = o.GetClaKey(pKey);
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Release (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.RELEASE);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Release (CView o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewRELEASE);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Remove (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.REMOVE);
			ClaCall(p, o, false, true);
		}

		/// <summary>
		/// The new name is wrapped in a ClaString so the ClaString form of InitParams is used.
		/// </summary>
		[InternalProc]	public override unsafe void Rename (CFile o, string sNewFile)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.RENAME, new ClaString(sNewFile));
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Reset (CView o, CFile pFile)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewRESETfile);
			p->pFile = pFile.GetClaFile();
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Reset (CFile o, ClaString sPosition)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.RESET, sPosition);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Reset (CView o, ClaString sPosition)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewRESET, sPosition);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Reset (CFile o, CKey pKey, ClaString sPosition)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.RESETkey, sPosition);
			p->pKey = o.GetClaKey(pKey);
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void RestoreState (CFile o, int nSavedState, bool bRestore)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.RESTORESTATE);
			p->n1 = nSavedState;
			p->n2 = System.Convert.ToInt32(bRestore);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe string Send (CFile o, string sMessage)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.SEND, sMessage);
			ClaCall(p, o, false, true);

			p->s2[p->nLen2] = (sbyte)'\0';
			return new string(p->s2);
		}

		[InternalProc]	public override unsafe void Set (CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.SET);
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Set (CView o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewSET);
			ClaCall(p, o, true, true);
		}

		/// <summary>
		/// Uses the same ViewSET operation as the plain overload, with the number added in n1.
		/// </summary>
		[InternalProc]	public override unsafe void Set (CView o, int nNumber)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewSET);
			p->n1 = nNumber;
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Set (CFile o, CKey pKey)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.SETfilekey);
			p->pKey = o.GetClaKey(pKey);
			ClaCall( p, o, true, true );
		}

		[InternalProc]	public override unsafe void Set (CFile o, int nPtr)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.SETfileptr);
			p->n1 = nPtr;
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void SetKey (CFile o, CKey pKey)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.SETkey);
			p->pKey = o.GetClaKey(pKey);
			ClaCall(p, o, true, true);
		}

		/// <summary>
		/// The two keys go in pKey and pKey2; the overload below also adds a record pointer in n1.
		/// </summary>
		[InternalProc]	public override unsafe void Set (CFile o, CKey pKey, CKey pKey2)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.SETkeykey);
			p->pKey = o.GetClaKey(pKey);
			p->pKey2 = o.GetClaKey(pKey2);
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Set (CFile o, CKey pKey, CKey pKey2, uint nPtr)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.SETkeykeyptr);
			p->pKey = o.GetClaKey(pKey);
			p->pKey2 = o.GetClaKey(pKey2);
			p->n1 = (int) nPtr;
			ClaCall(p, o, true, true);
		}

		[InternalProc]	public override unsafe void Set (CFile o, CKey pKey, uint nPtr)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.SETkeyptr);
			p->pKey = o.GetClaKey(pKey);
			p->n1 = (int) nPtr;
			ClaCall(p, o, true, true);
		}

		/// <summary>
		/// The field number goes in n1; SetNull uses the same layout.
		/// </summary>
		[InternalProc]	public override unsafe void SetNoNull (CFile o, int nFld)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.SETNONULL);
			p->n1 = nFld;
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void SetNull (CFile o, int nFld)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.SETNULL);
			p->n1 = nFld;
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void SetNulls (CFile o, string sNullValue)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.SETNULLS, sNullValue);
			ClaCall(p, o, false, true);
		}

		/// <summary>
		/// The property number and value go to InitParams, and the error state is left unchanged.
		/// </summary>
		[InternalProc]	public override unsafe void SetProperty (CFile o, PROP nProp, ClaString sVal)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.SET_PROPERTY, (int)nProp, sVal);
			ClaCall(p, o, false, false);
		}

		[InternalProc]	public override unsafe void SetProperty (CFile o, PROP nProp, int nIndex, ClaString sVal)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.SET_PROPERTY, (int)nProp, sVal);
			p->n1 = nIndex;
			ClaCall(p, o, false, false);
		}

		/// <summary>
		/// For Filter, BevelStyle and JoinExpression, the view keeps the raw text and the runtime
		/// gets the ParseExpr form built against the current bind stack. The other properties are
		/// sent unchanged.
		/// </summary>
		[InternalProc]	public override unsafe void SetProperty (CView o, PROP nProp, int nIndex, ClaString sVal)
		{
			ClaString stValue = null;
			switch (nProp)
			{
				case PROP.Filter:
					o.Filter = (string) sVal;
					stValue = new ClaString(ParseExpr((string)sVal, null, m_arrBinds));
					break;

				case PROP.BevelStyle:
					o.Order = (string) sVal;
					stValue = new ClaString(ParseExpr((string)sVal, null, m_arrBinds));
					break;

				case PROP.JoinExpression:
					// Join expressions are numbered from 1. With three stored expressions, index 3
					// writes slot 2, while index 0 or 4 stores nothing but is still parsed and
					// sent.
					if (o.m_arrJoinExprs != null)
					{
						if (nIndex > 0 && nIndex < (o.m_arrJoinExprs.Length + 1))
						{
							o.m_arrJoinExprs[nIndex-1] = (string) sVal;
						}
					}
					stValue = new ClaString(ParseExpr((string)sVal, null, m_arrBinds));
					break;

				default:
					stValue = sVal;
					break;
			}

			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewSET_PROPERTY, (int)nProp, stValue);
			p->n1 = nIndex;
			ClaCall(p, o, false, false);
		}

		[InternalProc]	public override unsafe void SetKeyProperty (CFile o, CKey pKey, PROP nProp, int nIndex, ClaString sVal)
		{
			ClaData*	p = stackalloc ClaData[1];

			o.InitParams(p, eClaOp.KEY_SET_PROPERTY, (int)nProp, sVal);
			p->n1 = nIndex;
			p->pKey = o.GetClaKey(pKey);
			ClaCall(p, o, false, false);
		}

		[InternalProc]	public override unsafe void Share (CFile o, uint nMode)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.SHARE);
			p->n1 = (int) nMode;
			ClaCall(p, o, false, true);
		}

		/// <summary>
		/// A negative or positive count goes in n1; the view overload uses the same layout.
		/// </summary>
		[InternalProc]	public override unsafe void Skip (CFile o, int nCount)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.SKIP);
			p->n1 = nCount;
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Skip (CView o, int nCount)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewSKIP);
			p->n1 = nCount;
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Stream(CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.STREAM);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Unlock(CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.UNLOCK);
			ClaCall(p, o, false, false);
		}

		[InternalProc]	public override unsafe void Watch(CFile o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.WATCH);
			ClaCall(p, o, false, true);
		}

		[InternalProc]	public override unsafe void Watch(CView o)
		{
			ClaData* p = stackalloc ClaData[1];
			o.InitParams(p, eClaOp.ViewWATCH);
			ClaCall(p, o, false, true);
		}

		#endregion

		/// <summary>
		/// Sends only the op code with a zeroed block and no callback. Any managed exception from
		/// the native call becomes InvalidClarionOperationException. ClaRtlCall is set only after a
		/// constructor has run.
		/// </summary>
		[InternalProc]	public unsafe void InitRTL()
		{
			ClaData* p = stackalloc ClaData[1];
			mem.set(p, 0, (uint) sizeof(ClaData));
			p->nOp = eClaOp.RTLinit;
			try
			{
				ClaRtlCall(p, null);
			}
			catch (System.Exception)
			{
				throw new Clarion.RTL.InvalidClarionOperationException();
			}
		}

		/// <summary>
		/// Same pattern as InitRTL, sending the shutdown op.
		/// </summary>
		public unsafe void TerminateRTL()
		{
			ClaData* p = stackalloc ClaData[1];
			mem.set(p, 0, (uint) sizeof(ClaData));
			p->nOp = eClaOp.CLOSEDOWN;
			try
			{
				ClaRtlCall(p, null);
			}
			catch (System.Exception)
			{
				throw new Clarion.RTL.InvalidClarionOperationException();
			}
		}

		/// <summary>
		/// Asks the runtime about the driver id in n1 and reinterprets nRetVal as a pointer to its
		/// registration record, which belongs to the native side.
		/// </summary>
		public unsafe DRVREG* Details(ushort id)
		{
			ClaData* p = stackalloc ClaData[1];
			mem.set(p, 0, (uint) sizeof(ClaData));
			p->nOp = eClaOp.GETDRVREG;
			p->n1 = id;
			try
			{
				ClaRtlCall(p, null);
			}
			catch (System.Exception)
			{
				throw new Clarion.RTL.InvalidClarionOperationException();
			}
			return ((DRVREG*) p->nRetVal);
		}

		#region Interface to NativeFileDriver

		/// <summary>
		/// Zeroes the block, makes sure each buffer holds at least 16384 bytes, and points s1..s3
		/// at them. Each length is set to 16384 and each maxLen to the real capacity. Every
		/// overload below starts here, then narrows the fields it fills.
		/// </summary>
		[InternalProc]	public unsafe void InitParams(ClaData* p, eClaOp nOp)
		{
			mem.set(p, 0, (uint) sizeof(ClaData));
			mem.EnsureSize(ref str1, ref nAlloc1, 16384);
			mem.EnsureSize(ref str2, ref nAlloc2, 16384);
			mem.EnsureSize(ref str3, ref nAlloc3, 16384);
			p->nOp = nOp;
			p->nLen1 = 16384;
			p->maxLen1 = nAlloc1;
			p->s1 = str1;
			p->nLen2 = 16384;
			p->maxLen2 = nAlloc2;
			p->s2 = str2;
			p->nLen3 = 16384;
			p->maxLen3 = nAlloc3;
			p->s3 = str3;
		}

		[InternalProc]	public unsafe void InitParams(ClaData* p, eClaOp nOp, string s)
		{
			InitParams(p, nOp);
			// Grows s1 to the string and its terminator before copying, then resets the length so
			// the driver sees only the characters given.
			mem.EnsureSize(ref str1, ref nAlloc1, s.Length + 1);
			p->s1 = str1;
			StrCopy(p->s1, s);
			p->nLen1 = s.Length;
			p->maxLen1 = nAlloc1;
		}

		/// <summary>
		/// The number is sent as decimal text in s1 and the string in s2; for example n = 42 gives
		/// s1 "42" with nLen1 2.
		/// </summary>
		[InternalProc]	public unsafe void InitParams(ClaData* p, eClaOp nOp, int n, string s)
		{
			string sTemp = Convert.ToString(n, 10);
			InitParams(p, nOp);
			mem.EnsureSize(ref str1, ref nAlloc1, sTemp.Length);
			mem.EnsureSize(ref str2, ref nAlloc2, s.Length + 1);
			p->s1 = str1;
			p->s2 = str2;
			StrCopy(p->s1, sTemp);
			p->nLen1 = sTemp.Length;
			p->maxLen1 = nAlloc1;
			StrCopy(p->s2, s);
			p->nLen2 = s.Length;
			p->maxLen2 = nAlloc2;
		}

		/// <summary>
		/// Same layout as the string overload, taking the text and length from a ClaString.
		/// </summary>
		[InternalProc]	public unsafe void InitParams(ClaData* p, eClaOp nOp, int n, ClaString s)
		{
			string sTemp = Convert.ToString(n, 10);
			InitParams(p, nOp);
			mem.EnsureSize(ref str1, ref nAlloc1, sTemp.Length);
			mem.EnsureSize(ref str2, ref nAlloc2, s.Length + 1);
			p->s1 = str1;
			p->s2 = str2;
			StrCopy(p->s1, sTemp);
			p->nLen1 = sTemp.Length;
			p->maxLen1 = nAlloc1;
			StrCopy(p->s2, (string)s);
			p->nLen2 = s.Length;
			p->maxLen2 = nAlloc2;
		}

		/// <summary>
		/// Two strings, each copied with a terminator into s1 and s2, with their lengths in nLen1
		/// and nLen2.
		/// </summary>
		[InternalProc]	public unsafe void InitParams(ClaData* p, eClaOp nOp, string z1, string z2)
		{
			InitParams(p, nOp);
			mem.EnsureSize(ref str1, ref nAlloc1, z1.Length + 1);
			mem.EnsureSize(ref str2, ref nAlloc2, z2.Length + 1);
			p->s1 = str1;
			p->s2 = str2;
			StrCopy(p->s1, z1);
			p->nLen1 = z1.Length;
			p->maxLen1 = nAlloc1;
			StrCopy(p->s2, z2);
			p->nLen2 = z2.Length;
			p->maxLen2 = nAlloc2;
		}

		/// <summary>
		/// Maps a method's parameter count to the bind op the runtime uses. Counts 1 to 9 pick
		/// BIND1..BIND9; for example three parameters give BIND3. Zero, or more than nine, stays at
		/// plain BIND.
		/// </summary>
		static eClaOp BindFunc(MethodInfo o)
		{
			eClaOp nBindFunc = eClaOp.BIND;
			int nParms = o.GetParameters().Length;

			switch (nParms)
			{
				case 1: nBindFunc = eClaOp.BIND1; break;
				case 2: nBindFunc = eClaOp.BIND2; break;
				case 3: nBindFunc = eClaOp.BIND3; break;
				case 4: nBindFunc = eClaOp.BIND4; break;
				case 5: nBindFunc = eClaOp.BIND5; break;
				case 6: nBindFunc = eClaOp.BIND6; break;
				case 7: nBindFunc = eClaOp.BIND7; break;
				case 8: nBindFunc = eClaOp.BIND8; break;
				case 9: nBindFunc = eClaOp.BIND9; break;
			}

			return nBindFunc;
		}

		/// <summary>
		/// Used for runtime-wide operations with no file: no record is stored or reloaded, and
		/// native exceptions are not wrapped. With bSet, -1 becomes a generic "Internal Error", and
		/// any other code becomes a file error built from n1 and the s1..s3 texts.
		/// </summary>
		[InternalProc]	unsafe void ClaCall(ClaData* p, bool bSet)
		{
			int nError = ClaRtlCall(p, GetCB());

			if (nError != 0)
			{
				if (bSet)
				{
					if (nError == -1)
					{
						ErrData.ClearError();
						ErrData.SetError(nError, "Internal Error");
					}
					else
					{
						ErrData.SetFileError(p->n1, new string(p->s1), new string(p->s2), new string(p->s3));
					}
				}
			}
			else
			{
				if (bSet)
				{
					ErrData.ClearError();
				}

				switch (p->nRetType)
				{
					case REMOTEPARAM_STRING: 	p->nLen1 = p->nRetVal; break;
					case REMOTEPARAM_STRING2:	p->nLen2 = p->nRetVal; break;
				}
			}

			// GetValue pushes an ExprDesc for every value it allocates during the call. This walk
			// frees each value and node whatever the outcome.
			ExprDesc* pTemp = p->pList;
			ExprDesc* pNext;
			while (pTemp != (ExprDesc*) 0)
			{
				pNext = pTemp->pNext;
				mem.free(pTemp->sValue);
				mem.free(pTemp);
				pTemp = pNext;
			}
		}

		/// <summary>
		/// Fills the native file pointer and driver name, and stores the record first if asked. A
		/// record longer than 65536 bytes gives code 47 without calling the runtime. CLEARrec on a
		/// file with no pipe succeeds without a call. Otherwise the runtime runs, and any exception
		/// becomes InvalidClarionOperationException. The returned code is what the Position
		/// overloads test.
		/// </summary>
		[InternalProc]	public unsafe int ClaCall(ClaData* p, CFile oFile, bool bStoreRec, bool bSet)
		{
			int nError = 0;
			p->pFile = oFile.GetClaFile();
			p->sDrvName = oFile.DrvName;

			if (bStoreRec)
			{
				oFile.StoreRec();
			}
			if (p->pFile != null && p->pFile->rec_len > 65536)
			{
				nError = 47;
			}
			else if(p->pFile != null && p->nOp == eClaOp.CLEARrec && p->pFile->pipe == null)
			{
				nError = 0;
			}
			else
			{
				try
				{
					nError = ClaRtlCall(p, GetCB());
				}
				catch (System.Exception)
				{
					throw new Clarion.RTL.InvalidClarionOperationException();
				}
			}

			if (nError != 0)
			{
				if (bSet)
				{
					if (nError == -1)
					{
						ErrData.ClearError();
						ErrData.SetError(nError, "Internal Error");
					}
					else
					{
						ErrData.SetFileError(p->n1, new string(p->s1), new string(p->s2), new string(p->s3));
					}
				}
			}
			else
			{
				if (bSet)
				{
					ErrData.ClearError();
				}

				switch (p->nRetType)
				{
					case REMOTEPARAM_STRING: 	p->nLen1 = p->nRetVal; break;
					case REMOTEPARAM_STRING2:	p->nLen2 = p->nRetVal; break;
					// The runtime wrote a record, so the managed fields are refreshed from the
					// native buffer.
					case REMOTEPARAM_RECORD:	oFile.RetrieveRec(); break;
				}
			}

			ExprDesc* pTemp = p->pList;
			ExprDesc* pNext;
			while (pTemp != (ExprDesc*) 0)
			{
				pNext = pTemp->pNext;
				mem.free(pTemp->sValue);
				mem.free(pTemp);
				pTemp = pNext;
			}

			return nError;
		}

		/// <summary>
		/// Works like the file overload but uses the view's primary file for pFile and the driver
		/// name, and skips the record-length and CLEARrec checks.
		/// </summary>
		unsafe void ClaCall(ClaData* p, CView oView, bool bStoreRec, bool bSet)
		{
			if (bStoreRec)
			{
				oView.StoreRec();
			}

			int nError = 0;
			p->pFile = oView.Primary.GetClaFile();
			p->sDrvName = oView.Primary.DrvName;

			try
			{
				nError = ClaRtlCall(p, GetCB());
			}
			catch (System.Exception)
			{
				throw new Clarion.RTL.InvalidClarionOperationException();
			}
			if (nError != 0)
			{
				if (bSet)
				{
					if (nError == -1)
					{
						ErrData.ClearError();
						ErrData.SetError(nError, "Internal Error");
					}
					else
					{
						ErrData.SetFileError(p->n1, new string(p->s1), new string(p->s2), new string(p->s3));
					}
				}
			}
			else
			{
				if (bSet)
				{
					ErrData.ClearError();
				}

				switch (p->nRetType)
				{
					case REMOTEPARAM_STRING: 	p->nLen1 = p->nRetVal; break;
					case REMOTEPARAM_STRING2:	p->nLen2 = p->nRetVal; break;
					case REMOTEPARAM_RECORD:	oView.RetrieveRec(); break;
				}
			}

			ExprDesc* pTemp = p->pList;
			ExprDesc* pNext;
			while (pTemp != (ExprDesc*) 0)
			{
				pNext = pTemp->pNext;
				mem.free(pTemp->sValue);
				mem.free(pTemp);
				pTemp = pNext;
			}
		}

		/// <summary>
		/// Runs only when the op the runtime asked for matches the method's parameter count;
		/// otherwise it returns without setting sValue. Each argument is a ClaString made from
		/// sParam1..sParamN. The method is invoked with no target, so it must be static. The
		/// result's ToString is copied into an unmanaged string in sValue.
		/// </summary>
		static unsafe void InvokeFunction(MethodInfo o, ClaData* p)
		{
			eClaOp nBindFunc = BindFunc(o);

			if (nBindFunc != p->nOp)
				return;

			switch (nBindFunc)
			{
				default:
					return;
				case eClaOp.BIND:
					p->sValue = mem.strset(o.Invoke(null, null).ToString());
					return;

				case eClaOp.BIND1:
					p->sValue = mem.strset(o.Invoke(null,
						new object[1]{new ClaString(new string(p->sParam1))}).ToString());
					return;

				case eClaOp.BIND2:
					p->sValue = mem.strset(o.Invoke(null,
						new object[2]{new ClaString(new string(p->sParam1)),
						new ClaString(new string(p->sParam2))}).ToString());
					return;

				case eClaOp.BIND3:
					p->sValue = mem.strset(o.Invoke(null,
						new object[3]{new ClaString(new string(p->sParam1)),
						new ClaString(new string(p->sParam2)), new ClaString(new string(p->sParam3))}).ToString());
					return;

				case eClaOp.BIND4:
					p->sValue = mem.strset(o.Invoke(null,
						new object[4]{new ClaString(new string(p->sParam1)),
						new ClaString(new string(p->sParam2)), new ClaString(new string(p->sParam3)), new ClaString(new string(p->sParam4))}).ToString());
					return;

				case eClaOp.BIND5:
					p->sValue = mem.strset(o.Invoke(null,
						new object[5]{new ClaString(new string(p->sParam1)),
						new ClaString(new string(p->sParam2)), new ClaString(new string(p->sParam3)), new ClaString(new string(p->sParam4)),
						new ClaString(new string(p->sParam5))}).ToString());
					return;

				case eClaOp.BIND6:
					p->sValue = mem.strset(o.Invoke(null,
						new object[6]{new ClaString(new string(p->sParam1)),
						new ClaString(new string(p->sParam2)), new ClaString(new string(p->sParam3)), new ClaString(new string(p->sParam4)),
						new ClaString(new string(p->sParam5)), new ClaString(new string(p->sParam6))}).ToString());
					return;

				case eClaOp.BIND7:
					p->sValue = mem.strset(o.Invoke(null,
						new object[7]{new ClaString(new string(p->sParam1)),
						new ClaString(new string(p->sParam2)), new ClaString(new string(p->sParam3)), new ClaString(new string(p->sParam4)),
						new ClaString(new string(p->sParam5)), new ClaString(new string(p->sParam6)), new ClaString(new string(p->sParam7))}).ToString());
					return;

				case eClaOp.BIND8:
					p->sValue = mem.strset(o.Invoke(null,
						new object[8]{new ClaString(new string(p->sParam1)),
						new ClaString(new string(p->sParam2)), new ClaString(new string(p->sParam3)), new ClaString(new string(p->sParam4)),
						new ClaString(new string(p->sParam5)), new ClaString(new string(p->sParam6)), new ClaString(new string(p->sParam7)),
						new ClaString(new string(p->sParam8))}).ToString());
					return;

				case eClaOp.BIND9:
					p->sValue = mem.strset(o.Invoke(null,
						new object[9]{new ClaString(new string(p->sParam1)),
						new ClaString(new string(p->sParam2)), new ClaString(new string(p->sParam3)), new ClaString(new string(p->sParam4)),
						new ClaString(new string(p->sParam5)), new ClaString(new string(p->sParam6)), new ClaString(new string(p->sParam7)),
						new ClaString(new string(p->sParam8)), new ClaString(new string(p->sParam9))}).ToString());
					return;
			}
		}

		/// <summary>
		/// Callback the runtime uses to read a bound name. It looks up p-&gt;sName, trimmed and
		/// uppercased, in the top bind table of the current thread's instance. A method is invoked,
		/// an array is indexed by the number in sParam1, and a reference's value is written into
		/// sValue. nRetVal holds the byte count, defaulting to strlen+1.
		/// </summary>
		static unsafe void GetValue(ClaData* p)
		{
			if (p != null)
			{
				Hashtable hashTable = (Hashtable)RTL.m_arrBinds[RTL.m_arrBinds.Count - 1];

				string s = new string(p->sName).Trim().ToUpper();

				BindVal bindVal = (BindVal)hashTable[s];
				object pTemp = bindVal.m_o;

				if (pTemp != null)
				{
					p->nRetVal = 0;
					if (pTemp is MethodInfo)
					{
						InvokeFunction((MethodInfo)pTemp, p);
					}
					else
					{
						// The owning file's record is reloaded first so the value reflects the
						// native buffer, except during Evaluate.
						if (bindVal.m_p != null && !RTL.m_bEval)
							bindVal.m_p.RetrieveRec();

						if (pTemp.GetType().IsSubclassOf(typeof(Array)))
						{
							Array oArray = (Array)pTemp;
							int i = int.Parse(new string(p->sParam1));
							p->sValue = mem.strset(oArray.GetValue(i).ToString());
						}
						else
						{
							IClaReference o = (IClaReference)pTemp;
							object obj = o.Value;
							// When the reference itself is a ClaString, it is used directly
							// instead of its Value.
							if (o.GetType() == typeof(ClaString))
								obj = o;
							if (obj.GetType() == typeof(ClaString))
							{
								ClaString szTemp = (ClaString)obj;
								// Raw bytes are copied without text conversion, and names bound as
								// 'S' get a trailing zero. For example, a 5-byte value bound as
								// 'S' allocates 6 bytes and sets nRetVal to 6.
								if (szTemp.IsBytesDeposit())
								{
									byte[] arrBytes = szTemp.GetBytes();
									p->sValue = (sbyte*) mem.alloc((uint)(szTemp.Length + (bindVal.m_t == 'S' ? 1 : 0)));
									if (arrBytes.Length > 0)
									{
										fixed (byte* pbuf = &arrBytes[0])
										{
											mem.cpy(p->sValue, pbuf, (uint)szTemp.Length);
										}
										if (bindVal.m_t == 'S')
											p->sValue[szTemp.Length] = 0;
									}
									p->nRetVal = szTemp.Length + (bindVal.m_t == 'S' ? 1 : 0);
								}
							}
							// nRetVal still zero means the raw-byte path did not apply. bool
							// becomes "1" or "0", and anything else is formatted with the
							// invariant culture.
							if (p->nRetVal == 0)
							{
								if (obj is bool)
									p->sValue = mem.strset(((bool)obj) ? 1.ToString() : 0.ToString());
								else
									p->sValue = mem.strset(System.Convert.ToString(obj, System.Globalization.CultureInfo.InvariantCulture));
							}
						}
					}

					// Records the allocated value on p->pList so the ClaCall that started this
					// callback can free it afterwards.
					ExprDesc* pNew = (ExprDesc*) mem.alloc((uint)sizeof(ExprDesc));
					pNew->pNext = p->pList;
					pNew->sValue = p->sValue;

					if (p->nRetVal == 0)
					{
						p->nRetVal = mem.strlen(p->sValue) + 1;
					}

					p->pList = pNew;
				}
			}
		}

		/// <summary>
		/// Registers a name in the top bind table and tells the runtime its type letter: 'S'
		/// string, 'L' integer-like, 'R' real. Methods and arrays are always 'S'. Field references
		/// are typed by RefType and other wrappers by the runtime type of their value. An
		/// unrecognised type, or a null object, binds nothing. A field reference without a file
		/// gets the file of its owning group.
		/// </summary>
		[InternalProc]	public override unsafe void Bind(string i, object o, CFile pFile)
		{
			ClaData* p = stackalloc ClaData[1];
			string s = i.ToUpper().Trim();
			char t = ' ';
			Hashtable hashTable = (Hashtable)m_arrBinds[m_arrBinds.Count - 1];

			//check to see which type of object it is and what the bind-key type shoule be
			eClaOp nBindFunc = eClaOp.BIND;

			if (o != null)
			{
				if (o is MethodInfo)
				{
					nBindFunc = BindFunc((MethodInfo)o);
					t = 'S';
				}
				else if (o.GetType().IsSubclassOf(typeof(Array)))
				{
					nBindFunc = eClaOp.BIND1;
					t = 'S';
				}
				else
				{
					IClaReference im = (IClaReference)o;
					if (pFile == null && o is IClaFieldReference)
					{
						//try to fill the value
						IClaFieldReference fr = (IClaFieldReference)o;
						object oTemp = fr.__GetTarget();
						if (oTemp is CGroup)
						{
							CGroup target = (CGroup)oTemp;
							pFile = target.__CLA____GetFile();
						}
					}

					//for binding purposes of fields in a file we really need the reftype
					if (im.GetType() == typeof(Clarion.RefWraps.CFieldReference))
					{
						if (im.RefType == typeof(ClaString))
							t = 'S';
						else if (im.RefType == typeof(ClaDate) || im.RefType == typeof(ClaTime) || im.RefType == typeof(bool) ||
							im.RefType == typeof(byte) || im.RefType == typeof(short) || im.RefType == typeof(ushort) ||
							im.RefType == typeof(int) || im.RefType == typeof(uint))
							//ClaEnums are enums so they will take the default
							t = 'L';
						else if (im.RefType == typeof(ClaDecimal) || im.RefType == typeof(double))
							t = 'R';
					}
					else //its a non ctor initialized variable (it's an operator ctor created wrapper)
					{
						if (im.GetType() == typeof(ClaString) || im.GetType() == typeof(CMemo) || im.RefType == typeof(string))
							t = 'S';
						else if (im.Value.GetType() == typeof(ClaDate) || im.Value.GetType() == typeof(ClaTime) || im.Value.GetType() == typeof(bool) ||
							im.Value.GetType() == typeof(byte) || im.Value.GetType() == typeof(short) || im.Value.GetType() == typeof(ushort) ||
							im.Value.GetType() == typeof(int) || im.Value.GetType() == typeof(uint))
							//ClaEnums are enums so they will take the default
							t = 'L';
						else if (im.Value.GetType() == typeof(ClaDecimal) || im.Value.GetType() == typeof(double) || im.Value.GetType() == typeof(float))
							t = 'R';
					}

					//no bind should ultimately take place if t is invalid.
					if (t == ' ')
						return;
				}


				bool lockTaken = false;
				Hashtable lockMgrSource = null;
				try
				{
					System.Threading.Monitor.Enter(lockMgrSource = hashTable, ref lockTaken);

					// An existing entry under the same name is replaced, under the table's lock.
					if (hashTable.Contains(s))
					{
						hashTable.Remove(s);
					}
					hashTable.Add(s, new BindVal(o, pFile, t));
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(lockMgrSource);
					}
				}

				// The runtime receives i as given, while the table key is the uppercased, trimmed
				// form; the error state is not touched.
				InitParams(p, nBindFunc, i, new string(t, 1));
				ClaCall(p, false);
			}
		}

		/// <summary>
		/// Stores the expression text under the uppercased name in the top table only; nothing is
		/// sent to the runtime and no lock is taken.
		/// </summary>
		[InternalProc]	public override void BindExpression(string s, string e)
		{
			string sKey = s.ToUpper();
			Hashtable hashTable = (Hashtable)m_arrBinds[m_arrBinds.Count - 1];
			if (hashTable.Contains(sKey))
			{
				hashTable.Remove(sKey);
			}
			hashTable.Add(sKey, new BindVal(e, null, 'S'));
		}

		/// <summary>
		/// The expression is first rewritten by ParseExpr against the bind stack. m_bEval is set
		/// around the call so GetValue does not reload records. The result in s2 is returned only
		/// when the error code is noError; otherwise the result is an empty string.
		/// </summary>
		[InternalProc]	public override unsafe string Evaluate(string e)
		{
			ClaData* p = stackalloc ClaData[1];
			string s = ParseExpr(e, null, m_arrBinds);
			m_bEval = true;
			InitParams(p, eClaOp.EVALUATE, s);
			ClaCall(p, true);
			m_bEval = false;
			if (ErrData.CurrentErrorCode == ErrData.noError)
			{
				p->s2[p->nLen2] = (sbyte)'\0';
				return new string(p->s2);
			}
			return String.Empty;
		}

		/// <summary>
		/// The base table is never removed, but POPBIND is still sent, so the runtime's stack can
		/// move while the managed one stays at one table.
		/// </summary>
		[InternalProc]	public override unsafe void PopBind()
		{
			ClaData* p = stackalloc ClaData[1];
			if (m_arrBinds.Count > 1)
				m_arrBinds.RemoveAt(m_arrBinds.Count - 1);
			InitParams(p, eClaOp.POPBIND);
			ClaCall(p, false);
		}

		/// <summary>
		/// nCopy zero starts an empty scope; any other value starts a shallow copy of the current
		/// table. The runtime gets the same nCopy in n1.
		/// </summary>
		[InternalProc]	public override unsafe void PushBind(int nCopy)
		{
			ClaData* p = stackalloc ClaData[1];
			Hashtable hashTable = (Hashtable)m_arrBinds[m_arrBinds.Count - 1];

			if (nCopy == 0)
				m_arrBinds.Add(new Hashtable());
			else
				m_arrBinds.Add(hashTable.Clone());

			InitParams(p, eClaOp.PUSHBIND);
			p->n1 = nCopy;
			ClaCall(p, false);
		}

		/// <summary>
		/// Clears only the top scope, then tells the runtime to do the same.
		/// </summary>
		[InternalProc]	public override unsafe void Unbind()
		{
			ClaData* p = stackalloc ClaData[1];
			Hashtable hashTable = (Hashtable)m_arrBinds[m_arrBinds.Count - 1];
			hashTable.Clear();
			InitParams(p, eClaOp.UNBIND);
			ClaCall(p, false);
		}

		/// <summary>
		/// Removes the entry for s from the top scope and sends the name in s1 to the runtime.
		/// </summary>
		[InternalProc]	public override unsafe void Unbind(string s)
		{
			ClaData* p = stackalloc ClaData[1];
			Hashtable hashTable = (Hashtable)m_arrBinds[m_arrBinds.Count - 1];
			if (hashTable.Contains(s))
			{
				hashTable.Remove(s);
			}
			InitParams(p, eClaOp.UNBINDname, s);
			ClaCall(p, false);
		}

		/// <summary>
		/// The timeout goes in n1 and n2 is set to zero; Commit and Rollback below send only their
		/// op codes, and all three update the error state.
		/// </summary>
		[InternalProc]	public override unsafe void Logout (int nTimeout)
		{
			ClaData*	p = stackalloc ClaData[1];

			InitParams(p, eClaOp.LOGOUT);
			p->n1 = nTimeout;
			p->n2 = 0;
			ClaCall(p, true);
		}

		[InternalProc]	public override unsafe void Commit()
		{
			ClaData*	p = stackalloc ClaData[1];

			InitParams(p, eClaOp.COMMIT);
			ClaCall(p, true);
		}

		[InternalProc]	public override unsafe void Rollback()
		{
			ClaData*	p = stackalloc ClaData[1];

			InitParams(p, eClaOp.ROLLBACK);
			ClaCall(p, true);
		}

		/// <summary>
		/// Copy, Rename and Remove here act on file names rather than open files; the names go in
		/// s1 and s2.
		/// </summary>
		[InternalProc]	public unsafe void Copy(string s1, string s2)
		{
			ClaData*	p = stackalloc ClaData[1];

			InitParams(p, eClaOp.COPYfile, s1, s2);
			ClaCall(p, true);
		}

		[InternalProc]	public unsafe void Rename(string s1, string s2)
		{
			ClaData*	p = stackalloc ClaData[1];

			InitParams(p, eClaOp.RENAMEfile, s1, s2);
			ClaCall(p, true);
		}

		[InternalProc]	public unsafe void Remove(string s)
		{
			ClaData*	p = stackalloc ClaData[1];

			InitParams(p, eClaOp.REMOVEfile, s);
			ClaCall(p, true);
		}

		/// <summary>
		/// The locale parameter goes in s1 and its value in s2.
		/// </summary>
		[InternalProc]	public unsafe void Locale(string parameter, string value)
		{
			ClaData* p = stackalloc ClaData[1];

			InitParams(p, eClaOp.LOCALE, parameter, value);
			ClaCall(p, true);
		}

		#endregion
	}
}
