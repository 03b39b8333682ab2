/*
 * Managed wrapper around a native INetBinding pointer. It keeps a manual reference count and
 * classifies the binding by the interface IDs it reports compatibility with. ToString prefers the
 * PropName string property and falls back to IID, which reads PropIID and returns an empty string
 * when that property is absent. Release disposes the wrapper once the count would reach zero, and
 * disposing disconnects the binding. MakeDialogService wraps a raw pointer and maps a zero pointer
 * to null.
 */
using System;
using System.Runtime.InteropServices;
using __Clarion;

namespace Clarion.ASL
{
	public partial class UINetBinding : IDisposable
	{
		/// <summary>
		/// GUID strings that UIKind checks with IsCompatible; they are mutable static fields, so
		/// reassigning one changes how every binding is classified.
		/// </summary>
		public static string IID_NetBinding = "c2b61077-bc0b-42db-8970-bd7f29bb6ee9";
		public static string IID_AutomationControlManager = "e879fd68-44b3-4225-94bf-75db2083db13";
		public static string IID_NetDialogService = "5e61212c-a4c8-2542-a4e3-6301a8bf28eb";
		public static string IID_DialogManager = "dc7844bf-43f2-4ed5-8dce-908962cf3c8b";
		public static string IID_ViewContentManager = "31dbedf3-b84b-40fc-a2f9-5619f27dd10a";
		public static string IID_AppMainWindow = "ef3f9441-3a34-a242-91f0-06d856bdc194";
		public static string IID_TemplateRegistry = "464e4a1e-c12b-114e-9875-0409b6cffdd4";
		public static string IID_ApplicationOptions = "010b37d0-a76c-cf49-9be1-af1304950832";
		public static string IID_EditModule = "28dfbb7e-f616-ab45-a28b-7029e73217cd";
		public static string IID_EditProcedure = "fcbea87f-1bc4-ab46-a43c-aafa983cfbda";

		/// <summary>
		/// Native binding pointer; MakeDialogService passes its argument to the constructor that
		/// takes one.
		/// </summary>
		private unsafe INetBinding* obj;
		/// <summary>
		/// Raised by AddRef and lowered by Release; pair every AddRef with one Release.
		/// </summary>
		private int count;

		public void AddRef()
		{
			count = count + 1;
		}

		/// <summary>
		/// Example: with count at 2, Release stores 1; at 1, it calls Dispose instead of storing 0;
		/// at 0, it returns without change.
		/// </summary>
		public void Release()
		{
			int num = count - 1;
			if (num >= 0)
			{
				if (num == 0)
				{
					if (this != null)
					{
						Dispose();
					}
				}
				else
				{
					count = num;
				}
			}
		}

		public string IID()
		{
			// A missing PropIID property yields string.Empty rather than null.
			UIStringProperty uIStringProperty = (UIStringProperty)Property(UIControlProperties.PropIID);
			if (uIStringProperty != null)
			{
				return uIStringProperty.ValueOf;
			}
			return string.Empty;
		}

		/// <summary>
		/// Names the binding by PropName when present, otherwise by its IID, which may itself be
		/// empty.
		/// </summary>
		public override string ToString()
		{
			UIStringProperty uIStringProperty = (UIStringProperty)Property(UIControlProperties.PropName);
			if (uIStringProperty != null)
			{
				return uIStringProperty.ValueOf;
			}
			return IID();
		}

		/// <summary>
		/// The first matching IID wins, so a binding compatible with both IID_AppMainWindow and
		/// IID_NetBinding is reported as UI_AppMainWindowControl; the generic NetBinding check must
		/// stay last or it would hide every specific kind.
		/// </summary>
		public UIBindingInterfaceKind UIKind()
		{
			if (this == null)
			{
				return UIBindingInterfaceKind.UI_Unknown;
			}
			if (IsCompatible(IID_AppMainWindow))
			{
				return UIBindingInterfaceKind.UI_AppMainWindowControl;
			}
			if (IsCompatible(IID_TemplateRegistry))
			{
				return UIBindingInterfaceKind.UI_TemplateRegistryControl;
			}
			if (IsCompatible(IID_ApplicationOptions))
			{
				return UIBindingInterfaceKind.UI_ApplicationOptionsControl;
			}
			if (IsCompatible(IID_EditModule))
			{
				return UIBindingInterfaceKind.UI_EditModuleControl;
			}
			if (IsCompatible(IID_EditProcedure))
			{
				return UIBindingInterfaceKind.UI_EditProcedureControl;
			}
			if (IsCompatible(IID_ViewContentManager))
			{
				return UIBindingInterfaceKind.UI_ViewContentManager;
			}
			if (IsCompatible(IID_DialogManager))
			{
				return UIBindingInterfaceKind.UI_DialogManager;
			}
			if (IsCompatible(IID_NetDialogService))
			{
				return UIBindingInterfaceKind.UI_NetDialogService;
			}
			if (IsCompatible(IID_AutomationControlManager))
			{
				return UIBindingInterfaceKind.UI_AutomationControlManager;
			}
			if (!IsCompatible(IID_NetBinding))
			{
				return UIBindingInterfaceKind.UI_Unknown;
			}
			return UIBindingInterfaceKind.UI_NetBinding;
		}

		/// <summary>
		/// IntPtr.Zero returns null rather than a wrapper around a null native pointer.
		/// </summary>
		public static unsafe UINetBinding MakeDialogService(IntPtr srv)
		{
			if (srv == IntPtr.Zero)
			{
				return null;
			}
			return new UINetBinding((INetBinding*)srv.ToPointer());
		}

		/// <summary>
		/// Disconnect runs only on the disposing path.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Disconnect();
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
