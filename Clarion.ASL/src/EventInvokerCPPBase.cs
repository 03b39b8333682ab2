/*
 * Abstract base that connects UI control events to a native UIEventInvoker. Subclasses implement
 * the Fire methods. Register hands the native invoker to the event that a binding exposes for an
 * event code, and UnRegister detaches that event. Dispose frees the native invoker and clears both
 * fields. After that, Register passes a null invoker, so Register should only be called while the
 * object is undisposed.
 */
using System;
using System.Runtime.InteropServices;
using __Clarion;

namespace Clarion.ASL
{
	public abstract class EventInvokerCPPBase : IUIEventInvoker, IDisposable
	{
		protected System.Windows.Forms.Control wnd;

		/// <summary>
		/// Native invoker owned by this object; ReleaseInvoker frees it and sets it to null.
		/// </summary>
		protected unsafe UIEventInvoker* invoker;

		public abstract void Fire(UIControlEvents ev);

		public abstract void FireLong(UIControlEvents ev, int v);

		public abstract void FireLong2(UIControlEvents ev, int v1, int v2);

		public abstract void FireString(UIControlEvents ev, string s);

		public abstract void FireString2(UIControlEvents ev, string s1, string s2);

		public abstract void FireLongString(UIControlEvents ev, int v, string s);

		public abstract void FireBinding(UIControlEvents ev, UINetBinding b);

		/// <summary>
		/// Runs the native cleanup and delete only when a pointer is held, then clears both fields,
		/// so a second call leaves native memory alone.
		/// </summary>
		private unsafe void ReleaseInvoker()
		{
			UIEventInvoker* ptr = invoker;
			if (ptr != null)
			{
				global::Module1.ut((dr*)((byte*)ptr + 4));
				global::Module1.delete(ptr);
			}
			invoker = null;
			wnd = null;
		}

		public unsafe void Register(UINetBinding CWObject, UIControlEvents ev)
		{
			// A binding that exposes no event for this code returns null, and the call is skipped;
			// a null CWObject throws NullReferenceException.
			UINetEvent uINetEvent = CWObject.Event(ev);
			if (uINetEvent != null)
			{
				uINetEvent.Register(invoker);
			}
		}

		public void UnRegister(UINetBinding CWObject, UIControlEvents ev)
		{
			UINetEvent uINetEvent = CWObject.Event(ev);
			if (uINetEvent != null)
			{
				uINetEvent.UnRegister();
			}
		}

		/// <summary>
		/// Only the disposing path releases the invoker; with false, native memory is not touched.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseInvoker();
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
