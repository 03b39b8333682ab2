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
	public class GlobalFormRandom_Designer
	{
		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL || CLARION_INSTANCE_TARGETS_FULL_GLOBAL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Type only support
		static GlobalFormRandom_Designer()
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

	public partial class FormRandom
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label freqLabel;
		internal System.Windows.Forms.NumericUpDown freqUpDown;
		internal System.Windows.Forms.CheckBox selectedOnlyCheck;
		internal System.Windows.Forms.Button okButton;
		internal System.Windows.Forms.Button cancelButton;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.freqLabel = new System.Windows.Forms.Label();
			this.freqUpDown = new System.Windows.Forms.NumericUpDown();
			this.selectedOnlyCheck = new System.Windows.Forms.CheckBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.freqUpDown)).BeginInit();
			this.SuspendLayout();
			//
			// freqLabel
			//
			this.freqLabel.AutoSize = true;
			this.freqLabel.Location = new System.Drawing.Point(12, 16);
			this.freqLabel.Name = "freqLabel";
			this.freqLabel.Size = new System.Drawing.Size(110, 13);
			this.freqLabel.TabIndex = 0;
			this.freqLabel.Text = "&Living cells, percent:";
			//
			// freqUpDown
			//
			this.freqUpDown.Location = new System.Drawing.Point(140, 14);
			this.freqUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.freqUpDown.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
			this.freqUpDown.Name = "freqUpDown";
			this.freqUpDown.Size = new System.Drawing.Size(60, 20);
			this.freqUpDown.TabIndex = 1;
			this.freqUpDown.Value = new decimal(new int[] { 70, 0, 0, 0 });
			//
			// selectedOnlyCheck
			//
			this.selectedOnlyCheck.AutoSize = true;
			this.selectedOnlyCheck.Location = new System.Drawing.Point(15, 46);
			this.selectedOnlyCheck.Name = "selectedOnlyCheck";
			this.selectedOnlyCheck.Size = new System.Drawing.Size(160, 17);
			this.selectedOnlyCheck.TabIndex = 2;
			this.selectedOnlyCheck.Text = "Fill the &selected area only";
			//
			// okButton
			//
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(44, 80);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			//
			// cancelButton
			//
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(125, 80);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "Cancel";
			//
			// FormRandom
			//
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(216, 115);
			this.Controls.Add(this.freqLabel);
			this.Controls.Add(this.freqUpDown);
			this.Controls.Add(this.selectedOnlyCheck);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormRandom";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Random fill";
			((System.ComponentModel.ISupportInitialize)(this.freqUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
