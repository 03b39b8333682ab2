using System;
using Clarion;
using Clarion.Windows.Forms;
using Microsoft.Win32;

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
	public class GlobalConfig
	{
		[ClaOffset(0)]
		[FieldValueType(EFieldValueType.Victim)]
		internal static Config __CLA_CVar_Config;

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL || CLARION_INSTANCE_TARGETS_FULL_GLOBAL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Type only support
		static GlobalConfig()
		{
			global::Clarion.RTL.CThreadSupport.AddOnStartHandler(__OnStartThread);
			global::Clarion.RTL.CThreadSupport.AddOnFinishHandler(__OnFinishThread);
			__CLA_CVar_Config = new Config();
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
	internal class Config
	{
		[ClaType(EClaType.String)]
		[FieldValueType(EFieldValueType.Victim)]
		[ClaOffset(1)]
		private ClaString RegistryKey;
		[ClaOffset(2)]
		[ClaType(EClaType.CString)]
		[FieldValueType(EFieldValueType.Victim)]
		public ClaString StepSpeed;
		[ClaOffset(3)]
		public int UseBlur;
		[ClaOffset(4)]
		public int ShapshotOnPlay;
		[ClaOffset(5)]
		public int HiglightOldCells;
		[ClaOffset(6)]
		public int RandomFreq;

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Class constructor
		public Config()
		{
			__CLA___ClaInit();
			RegistryKey.AssignString("HKEY_CURRENT_USER\\Software\\AlroTra\\Life 2\\Settings");
			StepSpeed.AssignString("ms50");
			UseBlur = 1;
			ShapshotOnPlay = 1;
			HiglightOldCells = 1;
			RandomFreq = 70;
		}

		private void __CLA___ClaInit()
		{
			RegistryKey = new ClaString(255, ClaString.EStringKind.Length);
			StepSpeed = new ClaString(255, ClaString.EStringKind.CString);
			UseBlur = 0;
			ShapshotOnPlay = 0;
			HiglightOldCells = 0;
			RandomFreq = 0;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		[NonProc()]
		public void Load()
		{
			String Msg = String.Empty;
			try
			{
				if (Registry.GetValue(RTLProcs.CLIP((string) RegistryKey), "StepSpeed", RTLSupport.CastClaStringToObject(StepSpeed)) != null)
				{
					StepSpeed.AssignString(RTLSupport.CastObjectToClaString(Registry.GetValue(RTLProcs.CLIP((string) RegistryKey), "StepSpeed", RTLSupport.CastClaStringToObject(StepSpeed)), ClaString.EStringKind.CString));
				}
			}
			catch (Exception e)
			{
				Msg = "Error on load setting: " + e.Message;
				System.Windows.Forms.MessageBox.Show(Msg, "Life", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			try
			{
				if (Registry.GetValue(RTLProcs.CLIP((string) RegistryKey), "UseBlur", UseBlur) != null)
				{
					UseBlur = RTLSupport.CastObjectToInt(Registry.GetValue(RTLProcs.CLIP((string) RegistryKey), "UseBlur", UseBlur));
				}
			}
			catch (Exception e)
			{
				Msg = "Error on load setting: " + e.Message;
				System.Windows.Forms.MessageBox.Show(Msg, "Life", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			try
			{
				if (Registry.GetValue(RTLProcs.CLIP((string) RegistryKey), "ShapshotOnPlay", ShapshotOnPlay) != null)
				{
					ShapshotOnPlay = RTLSupport.CastObjectToInt(Registry.GetValue(RTLProcs.CLIP((string) RegistryKey), "ShapshotOnPlay", ShapshotOnPlay));
				}
			}
			catch (Exception e)
			{
				Msg = "Error on load setting: " + e.Message;
				System.Windows.Forms.MessageBox.Show(Msg, "Life", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			try
			{
				if (Registry.GetValue(RTLProcs.CLIP((string) RegistryKey), "HiglightOldCells", HiglightOldCells) != null)
				{
					HiglightOldCells = RTLSupport.CastObjectToInt(Registry.GetValue(RTLProcs.CLIP((string) RegistryKey), "HiglightOldCells", HiglightOldCells));
				}
			}
			catch (Exception e)
			{
				Msg = "Error on load setting: " + e.Message;
				System.Windows.Forms.MessageBox.Show(Msg, "Life", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		[NonProc()]
		public void Save()
		{
			String Msg = String.Empty;
			try
			{
				Registry.SetValue(RTLProcs.CLIP((string) RegistryKey), "StepSpeed", RTLProcs.CLIP((string) StepSpeed), Microsoft.Win32.RegistryValueKind.String);
			}
			catch (Exception e)
			{
				Msg = "Error on save setting: " + e.Message;
				System.Windows.Forms.MessageBox.Show(Msg, "Life", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			try
			{
				Registry.SetValue(RTLProcs.CLIP((string) RegistryKey), "UseBlur", RTLProcs.CLIP(UseBlur.ToString()), Microsoft.Win32.RegistryValueKind.DWord);
			}
			catch (Exception e)
			{
				Msg = "Error on save setting: " + e.Message;
				System.Windows.Forms.MessageBox.Show(Msg, "Life", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			try
			{
				Registry.SetValue(RTLProcs.CLIP((string) RegistryKey), "ShapshotOnPlay", RTLProcs.CLIP(ShapshotOnPlay.ToString()), Microsoft.Win32.RegistryValueKind.DWord);
			}
			catch (Exception e)
			{
				Msg = "Error on save setting: " + e.Message;
				System.Windows.Forms.MessageBox.Show(Msg, "Life", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			try
			{
				Registry.SetValue(RTLProcs.CLIP((string) RegistryKey), "HiglightOldCells", RTLProcs.CLIP(HiglightOldCells.ToString()), Microsoft.Win32.RegistryValueKind.DWord);
			}
			catch (Exception e)
			{
				Msg = "Error on save setting: " + e.Message;
				System.Windows.Forms.MessageBox.Show(Msg, "Life", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}
	}
}
