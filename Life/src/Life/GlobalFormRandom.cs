using System;
using Clarion;
using Clarion.Windows.Forms;

namespace Life
{
	[GlobalClass]
	#region Instance Targets
	#if CLARION_INSTANCE_TARGETS
	#if CLARION_INSTANCE_TARGETS_FULL || CLARION_INSTANCE_TARGETS_FULL_GLOBAL
	[InstanceTargetClass()]
	#endif
	#endif
	#endregion
	public class GlobalFormRandom
	{
		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL || CLARION_INSTANCE_TARGETS_FULL_GLOBAL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Type only support
		static GlobalFormRandom()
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

	[NotTypeOnly()]
	public partial class FormRandom : System.Windows.Forms.Form
	{
		[ClaOffset(0)]
		public int Freq;
		[ClaOffset(1)]
		public int SelectedOnly;

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Class constructor
		public FormRandom(int pFreq, bool pHasSelection)
		{
			__CLA___ClaInit();
			InitializeComponent();
			Freq = pFreq;
			if (Freq < (int) freqUpDown.Minimum)
			{
				Freq = (int) freqUpDown.Minimum;
			}
			if (Freq > (int) freqUpDown.Maximum)
			{
				Freq = (int) freqUpDown.Maximum;
			}
			freqUpDown.Value = Freq;
			selectedOnlyCheck.Enabled = pHasSelection;
			selectedOnlyCheck.Checked = pHasSelection;
		}

		private void __CLA___ClaInit()
		{
			Freq = 0;
			SelectedOnly = 0;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void okButton_Click(object sender, System.EventArgs e)
		{
			Freq = (int) freqUpDown.Value;
			SelectedOnly = selectedOnlyCheck.Checked ? 1 : 0;
		}
	}
}
