using Clarion;
using Clarion.Windows.Forms;

namespace Life
{
	[Program]
	[GlobalClass]
	#region Instance Targets
	#if CLARION_INSTANCE_TARGETS
	#if CLARION_INSTANCE_TARGETS_FULL || CLARION_INSTANCE_TARGETS_FULL_GLOBAL
	[InstanceTargetClass()]
	#endif
	#endif
	#endregion
	public class GlobalMain
	{

		internal static void __CLA_Main()
		{
			global::Clarion.RTL.CThreadSupport.OnStart();
			try
			{
				System.Windows.Forms.Application.EnableVisualStyles();
				System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
				System.Windows.Forms.Application.Run(new MainForm());
			}
			finally
			{
				global::Clarion.RTL.CThreadSupport.OnExit();
			}
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL || CLARION_INSTANCE_TARGETS_FULL_GLOBAL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Type only support
		static GlobalMain()
		{
			global::Clarion.RTL.CThreadSupport.AddOnStartHandler(__OnStartThread);
			global::Clarion.RTL.CThreadSupport.AddOnFinishHandler(__OnFinishThread);
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL || CLARION_INSTANCE_TARGETS_FULL_GLOBAL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// On thread start support
		private static void __OnStartThread(object sender, System.EventArgs args) { }

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL || CLARION_INSTANCE_TARGETS_FULL_GLOBAL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// On thread finish support
		private static void __OnFinishThread(object sender, System.EventArgs args) { }

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL || CLARION_INSTANCE_TARGETS_FULL_GLOBAL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Thread init support
		public static void __InitThreadSupport() { }
	}
}
