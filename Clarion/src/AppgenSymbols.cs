/*
 * Exposes a native InternalSymbol pointer as a managed sequence of strings and as a target for
 * adding values. AppgenSymbols holds the pointer and gives it to a new AppgenSymbolsEnumerator on
 * each GetEnumerator call. Add selects the named symbol through CurrentSymbol before it stores the
 * value. Disposal clears the held pointer.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Collections;
using Clarion.Broker;
using System.Text;
using __Clarion;
using System.Collections.Generic;
using SCB=DorbeVo.Clarion.Broker.StringBuilder;
using Clarion.ASL;
using System.Runtime.CompilerServices;

namespace Clarion {
	namespace GEN {
		public unsafe partial class AppgenSymbolsEnumerator : System.Collections.Generic.IEnumerator<string> {
			private InternalSymbol *win32;
			private bool finished;
			private int pos;
			private Ufo *posUfo;
			internal AppgenSymbolsEnumerator(InternalSymbol *win32) {
				this.win32 = win32;
				// Position starts at -1, before the first symbol, which follows the IEnumerator
				// rule that MoveNext comes before Current is read.
				this.pos = -1;
				this.finished = false;
				// Each enumerator gets its own cursor, created from 0 through the ASL layer.
				posUfo = (Ufo *)Win32ASL.ASL().LongToUfo(0);
			}
			public virtual string Current {
				get {
					// Both Current getters go through GetCurrent, so typed and untyped reads
					// return the same value.
					return GetCurrent();
				} // Current.get
			} // Current property
	
			object IEnumerator.Current {
				get {
					return GetCurrent ();
				} // Current.get
			} // object.Current property
	
			/// <summary>
			/// Reset leaves pos and finished unchanged, so restarting needs a new enumerator from
			/// GetEnumerator.
			/// </summary>
			public virtual void Reset() {} // Reset
	
			public void Dispose() {
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		} // AppgenSymbolsEnumerator class
	
		public unsafe partial class AppgenSymbols: System.Collections.Generic.IEnumerable<string>, System.IDisposable {
			private InternalSymbol *win32;
			public AppgenSymbols(IntPtr win32InternalSymbol) {
				this.win32 = (InternalSymbol *)win32InternalSymbol;
			} // AppgenSymbols.new

			private AppgenSymbols(InternalSymbol *win32) {
				this.win32 = win32;
			}
	
			[return: MarshalAs(UnmanagedType.U1)]
			public bool Add(string symbolName, object value, uint index){
				// The name must become CurrentSymbol before the value-only Add runs, and the
				// CurrentSymbol change remains after the call returns.
				this.CurrentSymbol = symbolName;
				return (Boolean) (this.Add(value, index));
			} // Add
			[return: MarshalAs(UnmanagedType.U1)]
			public bool Add(string symbolName, object value){
				this.CurrentSymbol = symbolName;
				return (Boolean) (this.Add(value));
			} // Add
	
			private void ReleaseNativeOnFinalize(){
				if (this.win32 != (null)) {
					this.win32 = null;
				} // if (this.win32 != (null)) {
			}
			private void ReleaseNativeOnDispose(){
				if (this.win32 != (null)) {
					this.win32 = null;
				} // if (this.win32 != (null)) {
			}
			[HandleProcessCorruptedStateExceptions()]
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool _Disposing_) {
				// The disposing path and the finalizer path clear the pointer in the same way.
				if( _Disposing_ ) {
					ReleaseNativeOnDispose();
				} else {
					ReleaseNativeOnDispose();
				}
			}
			public virtual IEnumerator<string> GetEnumerator() {
				// Every call builds a separate enumerator over the same pointer, so each loop
				// keeps its own position.
				return new AppgenSymbolsEnumerator(this.win32);
			}
			public virtual System.Collections.IEnumerator GetEnumerator2() {
				return new AppgenSymbolsEnumerator(this.win32);
			}
			System.Collections.IEnumerator IEnumerable.GetEnumerator() {
				return this.GetEnumerator2();
			}
			public void Dispose() {
				this.Dispose(true);
				// Dispose(true) has already cleared the pointer, so the finalizer has nothing left
				// to do.
				GC.SuppressFinalize(this);
			}
		} // AppgenSymbols class
	} // GEN namespace
} // Clarion namespace
