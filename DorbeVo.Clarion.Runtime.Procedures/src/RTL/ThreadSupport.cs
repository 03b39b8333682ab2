/*
 * Runs runtime procedures on new threads and keeps track of them. StartThread wraps a delegate and
 * its arguments in a CThreadProc, registers the new thread under a rising integer ID and starts
 * it. On that thread, StartProc raises the start handlers, calls the delegate and then OnFinish,
 * which raises the finish handlers, disposes objects posted for the thread and unregisters it.
 * Static hashtables hold the ID maps, suspend counts and dispose lists, and are changed mostly
 * under a lock on m_htThreadToID. The main thread calls OnStart or OnStartCF first and OnExit
 * last; OnExit waits for the other threads before the runtime is torn down.
 */
using System;
using System.Collections;
using System.Threading;
using System.Reflection;


namespace Clarion.RTL
{
	/// <summary>
	/// Holds one procedure and its arguments until the new thread runs it. Each constructor pairs
	/// an EThreadProcType value with one delegate type and parameter shape, so StartProc can cast
	/// m_Proc and the parameters back safely.
	/// </summary>
	internal class CThreadProc
	{
		/// <summary>
		/// Picks the delegate type and argument casts in StartProc; set once by the constructor.
		/// </summary>
		private EThreadProcType m_eProcType;
		private object m_Proc;
		/// <summary>
		/// Each parameter holds a ClaString or a CGroup, in the order the chosen delegate expects;
		/// slots the delegate does not take stay null.
		/// </summary>
		private object m_param1;
		private object m_param2;
		private object m_param3;
        /// <summary>
        /// Used only by the TP_PROCPARAMS form, which passes the array through unchanged.
        /// </summary>
        private object[] m_params;

		public CThreadProc(ThreadProc0 proc)
		{
			m_eProcType = EThreadProcType.TP_PROC0;
			m_Proc = proc;
		}
		
		public CThreadProc(ThreadProc1 proc, ClaString param1)
		{
			m_eProcType = EThreadProcType.TP_PROC1;
			m_param1 = param1;
			m_Proc = proc;
		}

		public CThreadProc(ThreadProc1Gr proc,CGroup param1)
		{
			m_eProcType = EThreadProcType.TP_PROC1GR;
			m_param1 = param1;
			m_Proc = proc;
		}

		public CThreadProc(ThreadProc2 proc,ClaString param1, ClaString param2)
		{
			m_eProcType = EThreadProcType.TP_PROC2;
			m_param1 = param1;
			m_param2 = param2;
			m_Proc = proc;
		}

		public CThreadProc(ThreadProc2GrStr proc, CGroup param1, ClaString param2)
		{
			m_eProcType = EThreadProcType.TP_PROC2GRSTR;
			m_param1 = param1;
			m_param2 = param2;
			m_Proc = proc;
		}
	
		public CThreadProc(ThreadProc2StrGr proc, ClaString param1, CGroup param2)
		{ 
			m_eProcType = EThreadProcType.TP_PROC2STRGR;
			m_param1 = param1;
			m_param2 = param2;
			m_Proc = proc;
		}

		public CThreadProc(ThreadProc2GrGr proc, CGroup param1, CGroup param2)
		{ 
			m_eProcType = EThreadProcType.TP_PROC2GRGR;
			m_param1 = param1;
			m_param2 = param2;
			m_Proc = proc;
		}

		public CThreadProc(ThreadProc3 proc, ClaString param1, ClaString param2, ClaString param3)
		{
			m_eProcType = EThreadProcType.TP_PROC3;
			m_param1 = param1;
			m_param2 = param2;
			m_param3 = param3;
			m_Proc = proc;
		}
 
		public CThreadProc(ThreadProc3GrStrStr proc, CGroup param1, ClaString param2, ClaString param3)
		{
			m_eProcType = EThreadProcType.TP_PROC3GRSTRSTR;
			m_param1 = param1;
			m_param2 = param2;
			m_param3 = param3;
			m_Proc = proc;
		}

		public CThreadProc(ThreadProc3StrGrStr proc, ClaString param1, CGroup param2, ClaString param3)
		{
			m_eProcType = EThreadProcType.TP_PROC3STRGRSTR;
			m_param1 = param1;
			m_param2 = param2;
			m_param3 = param3;
			m_Proc = proc;
		}
		
		public CThreadProc(ThreadProc3GrGrStr proc, CGroup param1, CGroup param2, ClaString param3)
		{
			m_eProcType = EThreadProcType.TP_PROC3GRGRSTR;
			m_param1 = param1;
			m_param2 = param2;
			m_param3 = param3;
			m_Proc = proc;
		}

		public CThreadProc(ThreadProc3StrStrGr proc, ClaString param1, ClaString param2, CGroup param3)
		{
			m_eProcType = EThreadProcType.TP_PROC3STRSTRGR;
			m_param1 = param1;
			m_param2 = param2;
			m_param3 = param3;
			m_Proc = proc;
		}
		
		public CThreadProc(ThreadProc3GrStrGr proc, CGroup param1, ClaString param2, CGroup param3)
		{
			m_eProcType = EThreadProcType.TP_PROC3GRSTRGR;
			m_param1 = param1;
			m_param2 = param2;
			m_param3 = param3;
			m_Proc = proc;
		}

		public CThreadProc(ThreadProc3StrGrGr proc, ClaString param1, CGroup param2, CGroup param3)
		{
			m_eProcType = EThreadProcType.TP_PROC3STRGRGR;
			m_param1 = param1;
			m_param2 = param2;
			m_param3 = param3;
			m_Proc = proc;
		}

		public CThreadProc(ThreadProc3GrGrGr proc, CGroup param1, CGroup param2, CGroup param3)
		{
			m_eProcType = EThreadProcType.TP_PROC3GRGRGR;
			m_param1 = param1;
			m_param2 = param2;
			m_param3 = param3;
			m_Proc = proc;
		}

        /// <summary>
        /// The array is kept by reference, so changes the caller makes before the thread runs are
        /// what the procedure sees.
        /// </summary>
        public CThreadProc(ThreadProcParams proc, object[] parms)
        {
            m_eProcType = EThreadProcType.TP_PROCPARAMS;
            m_params = parms;
            m_Proc = proc;
        }

		public void StartProc()
		{
			// The thread is captured once, so the same object reaches OnStart and OnFinish.
			Thread th = Thread.CurrentThread;
			CThreadSupport.OnStart(th);
			try
			{
				// The cast in each case matches what the constructor stored for that type; a
				// mismatch would throw InvalidCastException on the new thread.
				switch (m_eProcType)
				{
					case EThreadProcType.TP_PROC0:
						((ThreadProc0)m_Proc)();
						break;
					case EThreadProcType.TP_PROC1:
						((ThreadProc1)m_Proc)((ClaString)m_param1);
						break;
					case EThreadProcType.TP_PROC1GR:
						((ThreadProc1Gr)m_Proc)((CGroup)m_param1);
						break;
					case EThreadProcType.TP_PROC2:
						((ThreadProc2)m_Proc)((ClaString)m_param1, (ClaString)m_param2);
						break;
					case EThreadProcType.TP_PROC2GRSTR:
						((ThreadProc2GrStr)m_Proc)((CGroup)m_param1, (ClaString)m_param2);
						break;
					case EThreadProcType.TP_PROC2STRGR:
						((ThreadProc2StrGr)m_Proc)((ClaString)m_param1, (CGroup)m_param2);
						break;
					case EThreadProcType.TP_PROC2GRGR:
						((ThreadProc2GrGr)m_Proc)((CGroup)m_param1, (CGroup)m_param2);
						break;
					case EThreadProcType.TP_PROC3:
						((ThreadProc3)m_Proc)((ClaString)m_param1, (ClaString)m_param2, (ClaString)m_param3);
						break;
					case EThreadProcType.TP_PROC3GRSTRSTR:
						((ThreadProc3GrStrStr)m_Proc)((CGroup)m_param1, (ClaString)m_param2, (ClaString)m_param3);
						break;
					case EThreadProcType.TP_PROC3STRGRSTR:
						((ThreadProc3StrGrStr)m_Proc)((ClaString)m_param1, (CGroup)m_param2, (ClaString)m_param3);
						break;
					case EThreadProcType.TP_PROC3GRGRSTR:
						((ThreadProc3GrGrStr)m_Proc)((CGroup)m_param1, (CGroup)m_param2, (ClaString)m_param3);
						break;
					case EThreadProcType.TP_PROC3STRSTRGR:
						((ThreadProc3StrStrGr)m_Proc)((ClaString)m_param1, (ClaString)m_param2, (CGroup)m_param3);
						break;
					case EThreadProcType.TP_PROC3GRSTRGR:
						((ThreadProc3GrStrGr)m_Proc)((CGroup)m_param1, (ClaString)m_param2, (CGroup)m_param3);
						break;
					case EThreadProcType.TP_PROC3STRGRGR:
						((ThreadProc3StrGrGr)m_Proc)((ClaString)m_param1, (CGroup)m_param2, (CGroup)m_param3);
						break;
					case EThreadProcType.TP_PROC3GRGRGR:
						((ThreadProc3GrGrGr)m_Proc)((CGroup)m_param1, (CGroup)m_param2, (CGroup)m_param3);
						break;
					case EThreadProcType.TP_PROCPARAMS:
						((ThreadProcParams)m_Proc)(m_params);
						break;
				}
			} 
			catch(Exception e)
			{
				// OnFinish also runs on failure, so a failed thread is still unregistered, its
				// posted objects are disposed and a waiting WaitLastThread can be released before
				// the exception propagates.
				CThreadSupport.OnFinish(th);
				throw e;
			}
			// Normal exit takes the same cleanup path as the failure branch.
			CThreadSupport.OnFinish(th);
		}
	}

	public class CThreadSupport
	{
		/// <summary>
		/// Together with m_strSupportNS and the escaped assembly name, this builds the startup type
		/// name; it is also the name of the static method InitAsm calls.
		/// </summary>
		const string m_strStartup = "_Startup";
		const string m_strSupportNS = "Clarion.RTL.__CLA_InternalSupport";
		/// <summary>
		/// m_htIDToThread and m_htThreadToID map the same registrations in both directions and must
		/// be updated together; m_htThreadToID also serves as the lock for the thread tables.
		/// </summary>
		private static Hashtable m_htIDToThread = new Hashtable();
		private static Hashtable m_htThreadToID = new Hashtable();
		/// <summary>
		/// Maps a thread ID to its nesting depth of Suspend calls; an entry exists only while the
		/// depth is above zero.
		/// </summary>
		private static Hashtable m_htSuspendCou = new Hashtable();
		/// <summary>
		/// Maps a thread ID to an ArrayList of objects disposed when that thread finishes.
		/// </summary>
		private static Hashtable m_htIDToDispose = new Hashtable();
		private static ArrayList m_alToDisposeMain = new ArrayList();
		/// <summary>
		/// Pre-incremented before use, so the first registered thread gets ID 1 and 0 can mean
		/// unregistered in GetThreadID.
		/// </summary>
		private static int m_nThreadCou = 0;
		private static event EventHandler m_evStartThread;
		private static event EventHandler m_evFinishThread;
		/// <summary>
		/// Cleared by the first InitAssemblies call so later calls skip the scan; InitAsms sets it
		/// again to force a rescan.
		/// </summary>
		private static bool m_bFirstStart = true;
		private static string lc = new String('k', 1);
		/// <summary>
		/// Keys are assembly display names; LoadSubAssemblies uses it so each referenced assembly
		/// is loaded and walked only once, even when references form a cycle.
		/// </summary>
		private static Hashtable m_LoadedAssemblies = new Hashtable();
		private static bool m_bFirstLoad = true;

        /// <summary>
        /// Empties the thread tables but not m_nThreadCou, so IDs keep rising after a cleanup; the
        /// main dispose list and handlers are left as they are.
        /// </summary>
        public static void CleanUp()
        {
            m_htIDToThread = new Hashtable();
            m_htThreadToID = new Hashtable();
            m_htSuspendCou = new Hashtable();
            m_htIDToDispose = new Hashtable();
        }

		/// <summary>
		/// Because threadHasBeenInitialised is thread-static, this marks only the thread that runs
		/// the static constructor; every other thread starts with null.
		/// </summary>
		static CThreadSupport()
		{
			threadHasBeenInitialised = Thread.CurrentThread;
			m_Evnt = new ManualResetEvent(false);
		}

		/// <summary>
		/// Makes an assembly name usable as part of a type name: any character that is not a letter
		/// or digit, and a leading non-letter, becomes an underscore. For example "My.App-2" gives
		/// "My_App_2" and "1abc" gives "_abc"; null gives "".
		/// </summary>
		public static string GetEscAsmName(string sAsmName)
		{
			string sEscName="";
			for (int i=0;sAsmName!=null && i<sAsmName.Length; i++)
			{
				char ch = sAsmName[i];
				if ((i==0 && !Char.IsLetter(ch))	|| (!Char.IsLetterOrDigit(ch)))
				{
					sEscName+="_";
					continue;
				}
				sEscName+=ch;
			}
			return sEscName;
		}

		/// <summary>
		/// Looks for a startup type in the assembly, such as
		/// Clarion.RTL.__CLA_InternalSupport.My_App_Startup for "My.App", and calls its static
		/// _Startup method. Assemblies without that type are skipped.
		/// </summary>
		private static void InitAsm(Assembly asm)
		{
			string sAsmName = asm.GetName().Name;
			string sTypeName = m_strSupportNS + "." + GetEscAsmName(sAsmName) + m_strStartup;
			Type objType = asm.GetType(sTypeName);
			if (objType!=null)
			{
				MethodInfo meMeth =objType.GetMethod(m_strStartup); //it is static
				try
				{
					meMeth.Invoke(null, new object[0]);
				}
				catch(Exception e)
				{
					// Reflection wraps an exception thrown by the invoked method; unwrapping to
					// the innermost one lets callers see the error _Startup actually raised.
					Exception e1 = e;
					while (e1.InnerException!=null)
						e1 = e1.InnerException;

					throw e1;
				}
			}
		}

		/// <summary>
		/// Forces every loaded assembly's startup method to run again by setting the first-start
		/// flag before calling InitAssemblies.
		/// </summary>
		public static void InitAsms()
		{
			lock(lc)
			{
				m_bFirstStart = true;
				m_bFirstLoad = true;
				InitAssemblies();
			}
		}

		/// <summary>
		/// Runs startup for all assemblies in the current AppDomain once; the flag check and reset
		/// under the lock mean concurrent callers wait, and only the first does the work.
		/// </summary>
		public static void InitAssemblies()
		{
			lock(lc)
			{
				if (!m_bFirstStart)
					return;
				m_bFirstStart = false;

				LoadAllAssemblies();
				Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
				for (int i=0; i<asms.Length; i++)
				{
					InitAsm(asms[i]);
				}
				
			}

		}

		private static void LoadAllAssemblies()
		{
		}

		/// <summary>
		/// Recursively loads the references of an assembly, depth first, recording each by display
		/// name before descending.
		/// </summary>
		private static void LoadSubAssemblies(Assembly asm)
		{
			foreach (AssemblyName name in asm.GetReferencedAssemblies())
			{
				if (!m_LoadedAssemblies.Contains(name.ToString()))
				{
					Assembly refAsm = Assembly.Load(name);
					m_LoadedAssemblies[name.ToString()] = true;
					LoadSubAssemblies(refAsm);
				}
			}
		}

		/// <summary>
		/// Queues obj for disposal when the calling thread finishes. The list is keyed by the
		/// caller's ID, so a thread that is not registered files it under ID 0.
		/// </summary>
		public static void PostForDispose(object obj)
		{
			Thread th = Thread.CurrentThread;
			int nThID = GetThreadID(th);

			lock(m_htThreadToID)
			{
				ArrayList alToDispose=(ArrayList)m_htIDToDispose[nThID];
				if (alToDispose == null)
				{
					alToDispose = new ArrayList();
					m_htIDToDispose[nThID] = alToDispose;
				}
				alToDispose.Add(obj);
			}
		}

		public static void PostForDisposeMain(object obj)
		{
			m_alToDisposeMain.Add(obj);
		}

		/// <summary>
		/// Disposes a thread's posted objects in reverse order of posting, so later objects go
		/// before earlier ones; null entries are skipped.
		/// </summary>
		private static void DisposeThreaded(int thID)
		{
			ArrayList alToDispose = (ArrayList)m_htIDToDispose[thID];
			if (alToDispose == null)
				return;
			int nCoun = alToDispose.Count;
			for(int i=nCoun-1; i>=0; i--)
			{
				object obj = alToDispose[i];
				if (obj == null)
					continue;
				SmartDispose(obj);
			}
		}

		/// <summary>
		/// For an array, each element that is IDisposable is disposed; any other object is disposed
		/// only if it is IDisposable, and everything else is ignored.
		/// </summary>
		public static void SmartDispose(object obj)
		{
			if (obj == null)
				return;
			if (obj is Array)
			{
				foreach(object o in (Array)obj)
					if (o is IDisposable)
						((IDisposable)o).Dispose();
			}
			else
			if (obj is IDisposable)
				((IDisposable)obj).Dispose();
		}

		private static void DisposeMain()
		{
			int nCoun = m_alToDisposeMain.Count;
			for(int i=nCoun-1; i>=0; i--)
			{
				object obj = m_alToDisposeMain[i];
				if (obj == null)
					continue;
				SmartDispose(obj);
			}
		}


		/// <summary>
		/// Order matters: other threads finish first, runtime termination errors are swallowed so
		/// disposal still happens, then this thread's posted objects, the main list, and finally
		/// the registration are cleared.
		/// </summary>
		public static void OnExit()
		{
			WaitLastThread();
			try
			{
				Termination.TerminateRTL();
			}
			catch
			{
			}
			Thread th = Thread.CurrentThread;
			DisposeThreaded(GetThreadID(th));
			DisposeMain();
			UnRegisterThread(th);
		}

		/// <summary>
		/// Entry point for the main thread: registers it, then runs assembly startup once.
		/// </summary>
		public static void OnStart()
		{
			RegisterThread(Thread.CurrentThread);
			InitAssemblies();
		}

		/// <summary>
		/// Variant that initialises only the calling assembly and the named ones; a name that fails
		/// to load is skipped silently.
		/// </summary>
		public static void OnStartCF(params string[] asms)
		{
			RegisterThread(Thread.CurrentThread);
			Assembly asm = Assembly.GetCallingAssembly();
			InitAsm(asm);
			foreach(string name in asms)
			{
				Assembly tmp_asm = null;
				try
				{
					tmp_asm = Assembly.Load(name);
				}
				catch (System.Exception)
				{
				}
				if (tmp_asm!=null)
					InitAsm(tmp_asm);
			}
		}

		/// <summary>
		/// Returns the new ID. StartTh calls this before Start, so the ID is in the tables before
		/// the new thread can reach OnFinish.
		/// </summary>
		public static int RegisterThread(Thread th)
		{
			int nThID;
			lock(m_htThreadToID)
			{
				m_nThreadCou ++;
				nThID = m_nThreadCou;
				m_htThreadToID[th] = nThID;
				m_htIDToThread[nThID] = th;
			}
			return nThID;
		}

		/// <summary>
		/// The thread must be registered: for an unknown thread the lookup is null and the unboxing
		/// cast throws. Its suspend count and dispose list are dropped with the ID.
		/// </summary>
		public static void UnRegisterThread(Thread th)
		{
			int nThID;
			lock(m_htThreadToID)
			{
				nThID = (int)m_htThreadToID[th];
				m_htThreadToID.Remove(th);
				m_htIDToThread.Remove(nThID);
				m_htSuspendCou.Remove(nThID);
				m_htIDToDispose.Remove(nThID);
			}
		}

		/// <summary>
		/// Returns 0 for a thread that was never registered or is already unregistered.
		/// </summary>
		public static int GetThreadID(Thread th)
		{
			object thIDObj = m_htThreadToID[th];
			if (thIDObj == null)
				return 0;
			return (int)thIDObj;
		}

		public static Thread GetThread(int thID)
		{
			return (Thread)m_htIDToThread[thID];
		}

		public static int StartThread(ThreadProc0 proc)
		{
			CThreadProc tp = new CThreadProc(proc);
			return StartTh(tp);
		}

		public static int StartThread(ThreadProc1 proc, ClaString param1)
		{
			CThreadProc tp = new CThreadProc(proc, param1);
			return StartTh(tp);
		}

		public static int StartThread(ThreadProc1Gr proc, CGroup param1)
		{
			CThreadProc tp = new CThreadProc(proc, param1);
			return StartTh(tp);
		}

		public static int StartThread(ThreadProc2 proc, ClaString param1, ClaString param2)
		{
			CThreadProc tp = new CThreadProc(proc, param1, param2);
			return StartTh(tp);
		}

		public static int StartThread(ThreadProc2GrStr proc, CGroup param1, ClaString param2)
		{
			CThreadProc tp = new CThreadProc(proc, param1, param2);
			return StartTh(tp);
		}

		public static int StartThread(ThreadProc2StrGr proc, ClaString param1, CGroup param2)
		{
			CThreadProc tp = new CThreadProc(proc, param1, param2);
			return StartTh(tp);
		}

		public static int StartThread(ThreadProc2GrGr proc, CGroup param1, CGroup param2)
		{
			CThreadProc tp = new CThreadProc(proc, param1, param2);
			return StartTh(tp);
		}

		public static int StartThread(ThreadProc3 proc, ClaString param1, ClaString param2, ClaString param3)
		{
			CThreadProc tp = new CThreadProc(proc, param1, param2, param3);
			return StartTh(tp);
		}

		public static int StartThread(ThreadProc3GrStrStr proc, CGroup param1, ClaString param2, ClaString param3)
		{
			CThreadProc tp = new CThreadProc(proc, param1, param2, param3);
			return StartTh(tp);
		}

		public static int StartThread(ThreadProc3StrGrStr proc, ClaString param1, CGroup param2, ClaString param3)
		{
			CThreadProc tp = new CThreadProc(proc, param1, param2, param3);
			return StartTh(tp);
		}

		public static int StartThread(ThreadProc3GrGrStr proc, CGroup param1, CGroup param2, ClaString param3)
		{
			CThreadProc tp = new CThreadProc(proc, param1, param2, param3);
			return StartTh(tp);
		}

		public static int StartThread(ThreadProc3StrStrGr proc, ClaString param1, ClaString param2, CGroup param3)
		{
			CThreadProc tp = new CThreadProc(proc, param1, param2, param3);
			return StartTh(tp);
		}

		public static int StartThread(ThreadProc3GrStrGr proc, CGroup param1, ClaString param2, CGroup param3)
		{
			CThreadProc tp = new CThreadProc(proc, param1, param2, param3);
			return StartTh(tp);
		}

		public static int StartThread(ThreadProc3StrGrGr proc, ClaString param1, CGroup param2, CGroup param3)
		{
			CThreadProc tp = new CThreadProc(proc, param1, param2, param3);
			return StartTh(tp);
		}

		public static int StartThread(ThreadProc3GrGrGr proc, CGroup param1, CGroup param2, CGroup param3)
		{
			CThreadProc tp = new CThreadProc(proc, param1, param2, param3);
			return StartTh(tp);
		}

        public static int StartThread(ThreadProcParams proc, object[] parms)
        {
            CThreadProc tp = new CThreadProc(proc, parms);
            return StartTh(tp);
        }

		/// <summary>
		/// Raises the start handlers once per thread, on the first call from a thread whose
		/// thread-static marker is still null; the thread that ran the static constructor never
		/// raises them here.
		/// </summary>
		public static void OnStart(Thread th)
		{
			if (threadHasBeenInitialised == null)
			{
				threadHasBeenInitialised = Thread.CurrentThread;
				if (m_evStartThread!=null)
					m_evStartThread(th, null);
			}
		}

		/// <summary>
		/// Disposal must come before UnRegisterThread, because that removes both the ID mapping
		/// GetThreadID needs and the dispose list itself.
		/// </summary>
		public static void OnFinish(Thread th)
		{
			if( m_evFinishThread!=null)
				m_evFinishThread(th, null);

			DisposeThreaded(GetThreadID(th));
			lock(m_htThreadToID)
			{
				UnRegisterThread(th);
				// Once at most one thread remains registered, the event wakes the thread blocked
				// in WaitLastThread.
				if (IsLastThread())
					m_Evnt.Set();
			}
		}

		/// <summary>
		/// Counts the calling thread too, so true means only one registered thread (normally the
		/// waiting main thread) or none is left.
		/// </summary>
		private static bool IsLastThread()
		{
			lock(m_htThreadToID)
			{
				if (m_htThreadToID.Count<=1) return true;
			}
			return false;
		}

		public static void WaitLastThread()
		{
			if (IsLastThread())
				return;

			lock(m_htThreadToID)
			{
				// The check after Reset runs under the same lock as OnFinish, so a thread that
				// finished before the Reset is seen here and no signal is missed.
				m_Evnt.Reset();
				if (IsLastThread())
					return;
			}
			// Blocks until OnFinish of the thread that leaves one or no registrations sets the
			// event.
			m_Evnt.WaitOne();
		}

		/// <summary>
		/// Runs assembly startup if still needed, then registers the thread before starting it, so
		/// the returned ID is valid at once.
		/// </summary>
		private static int StartTh(CThreadProc tp)
		{
			InitAssemblies();
			Thread th = new Thread(new ThreadStart(tp.StartProc));
			int nThID = RegisterThread(th);
			th.Start();
			return nThID;
		}

		/// <summary>
		/// Each thread has its own copy; OnStart uses null here to detect the first call on a
		/// thread.
		/// </summary>
		[ThreadStatic]
		private static Thread threadHasBeenInitialised;
		/// <summary>
		/// Manual-reset and created unsignalled; OnFinish sets it and WaitLastThread resets it.
		/// </summary>
		private static ManualResetEvent m_Evnt;

		/// <summary>
		/// Handlers run on the thread being started, with that Thread as sender and null event
		/// arguments.
		/// </summary>
		public static void AddOnStartHandler(EventHandler eh)
		{
			m_evStartThread += eh;
		}

		public static void AddOnFinishHandler(EventHandler eh)
		{
			m_evFinishThread += eh;
		}

		private static int GetSuspendCou(int nThID)
		{
			object objSuspendCou = m_htSuspendCou[nThID];
			if (objSuspendCou == null)
				return 0;
			return (int)objSuspendCou;
		}

		/// <summary>
		/// A count of zero or less removes the entry, so the table holds only suspended threads.
		/// </summary>
		private static void SetSuspendCou(int nThID, int cou)
		{
			if (cou > 0)
				m_htSuspendCou[nThID] = cou;
			else
				m_htSuspendCou.Remove(nThID);
		}

		/// <summary>
		/// Nested calls are counted: only the first one actually suspends the thread. Returns false
		/// if the ID is not registered.
		/// </summary>
		public static bool Suspend(int nThID)
		{
			Thread th;
			int nOldCou;
			lock (m_htThreadToID)
			{
				th = GetThread(nThID);
				if (th==null)
					return false;
				nOldCou = GetSuspendCou(nThID);
				SetSuspendCou(nThID, nOldCou + 1);
			}
			if (nOldCou == 0)
				th.Suspend();
			return true;
		}

		/// <summary>
		/// Only the call that brings the count from 1 to 0 resumes the thread. For example, two
		/// Suspend calls need two Resume calls; a Resume at count 0 does nothing but still returns
		/// true.
		/// </summary>
		public static bool Resume(int nThID)
		{
			lock (m_htThreadToID)
			{
				Thread th = GetThread(nThID);
				if (th==null)
					return false;
				int nOldCou = GetSuspendCou(nThID);
				if (nOldCou>0)
				{
					if (nOldCou == 1)
					{
						th.Resume();
					}
					SetSuspendCou(nThID, nOldCou - 1);
				}
			}
			return true;
		}
	}

}
