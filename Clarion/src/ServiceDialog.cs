/*
 * Wraps a native ServiceDlg pointer passed in as an IntPtr and ties its release to the dispose
 * pattern, with ReleaseNative and both Dispose paths calling ek.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Clarion.Broker;
using __Clarion;

namespace Clarion {
	namespace GEN {
		public unsafe partial class ServiceDialog : System.IDisposable {
			private ServiceDlg *win32;
			public ServiceDialog(IntPtr win32Service) {
				// The IntPtr is cast directly, with no null test or ownership check here.
				this.win32 = (ServiceDlg *)win32Service;
			}
			private void ReleaseNative(){
				ek();
			}
			[HandleProcessCorruptedStateExceptions()]
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool _Disposing_) {
				if( _Disposing_ ) {
					ek();
				} else {
					ek();
				}
			}
			public void Dispose() {
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		} // ServiceDialog class
	} // GEN namespace
} // Clarion namespace
