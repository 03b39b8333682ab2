using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// Trace entry into and exit out of tracing methods.
	/// </summary>
	/// <see href="http://msdn.microsoft.com/en-us/library/t0tbwe83.aspx">Selectively Tracing Different Methods</see>
	public class Tracer : IDisposable
	{
		/// <summary>
		/// Constants are meant to be passed as the trace argument to enable tracing per area.
		/// </summary>
		public const bool traceLoading = false;
		public const bool traceFinding = false;
		public const bool traceUI = true;
		
		/// <summary>
		/// The procedure being traced.
		/// </summary>
		private string proc;
		
		/// <summary>
		/// Whether or not to trace.
		/// </summary>
		private bool trace;
		
		/// <summary>
		/// Tracing serial number.
		/// </summary>
		private static int traceId;

		/// <summary>
		/// The object that will handle all tracing.
		/// </summary>
		private static TraceSource tracing;
		
		/// <summary>
		/// Whether or not to do tracing.
		/// </summary>
		/// <remarks>
		/// If there are no trace listeners, we won't trace.
		/// </remarks>
		private static bool doTrace;
		
		static Tracer()
		{
			// Reading Tracing here also creates the source and sets doTrace before any tracer
			// runs.
			Tracing.Switch.Level = SourceLevels.All;
		}

		/// <summary>
		/// Implements a trace entry and exit specific to the application instance.
		/// </summary>
		/// <param name="proc">Procedure being traced</param>
		public Tracer(string proc, bool trace)
		{
			this.trace = trace;
			// When tracing is off, proc is never stored and nothing is written.
			if (doTrace && this.trace)
			{
				this.proc = proc;
				TraceStart("Start " + proc);
			}
		}

		/// <summary>
		/// Item must not be null because ToString is called on it.
		/// </summary>
		public Tracer(object item, string proc, bool trace)
			:this(proc + ":" + item.ToString(), trace) {}

		public Tracer(object item, string proc)
			:this(item, proc, true) {}

		/// <summary>
		/// Traces a point inside the procedure.
		/// </summary>
		public void Probe()
		{
			if (doTrace && trace)
				TraceStart("Probe " + proc);
		}

		/// <summary>
		/// Implements a trace exit specific to the application instance. 
		/// </summary>
		/// <remarks>
		/// Called on object Dispose to trace the procedure.
		/// </remarks>
		public void Dispose() 
		{
			if (doTrace && trace)
			{
				TraceEnd("End " + proc);
			}
		}
		
		/// <summary>
		/// Handles tracing.
		/// </summary>
		static TraceSource Tracing
		{
		    get 
		    {
				if (tracing == null)
			    {
			        tracing = new TraceSource("DataDictionary");
			        // Removing the lone default listener turns tracing off unless listeners are
			        // configured.
			        if (tracing.Listeners.Count == 1 && tracing.Listeners[0].Name == "Default")
			        {
			        	tracing.Listeners.Remove("Default");
			        }
			        doTrace = tracing.Listeners.Count > 0;
			    }
				return tracing;
		    }
		}

		/// <summary>
		/// Starts a trace block.
		/// </summary>
		public static void TraceStart(string msg)
		{
			if (doTrace)
			{
				// Each start raises the id and indent; TraceEnd lowers both, so calls must pair.
				Tracing.TraceData(TraceEventType.Information, ++traceId, msg);
				System.Diagnostics.Trace.Indent();
				Tracing.Flush();
			}
		}

		/// <summary>
		/// Starts a trace block.
		/// </summary>
		public static void TraceStart(object item, string msg)
		{
			if (doTrace)
			{
				TraceStart(msg + item.ToString());
			}
		}
		
		/// <summary>
		/// Tracing.
		/// </summary>
		public static void Trace(string msg)
		{
			if (doTrace)
			{
				// Uses the current id without changing it, tagging the message with the open
				// block.
				Tracing.TraceData(TraceEventType.Information, traceId, msg);
				Tracing.Flush();
			}
		}

		/// <summary>
		/// Ends a trace block.
		/// </summary>
		public static void TraceEnd(string msg)
		{
			if (doTrace)
			{
				System.Diagnostics.Trace.Unindent();
				Tracing.TraceData(TraceEventType.Information, --traceId, msg);
				Tracing.Flush();
			}
		}

		/// <summary>
		/// Ends a trace block.
		/// </summary>
		public static void TraceEnd(object item, string msg)
		{
			if (doTrace)
			{
				TraceEnd(msg + item.ToString());
			}
		}

	}
}
