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
	public class GlobalAbout_Designer
	{
		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL || CLARION_INSTANCE_TARGETS_FULL_GLOBAL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Type only support
		static GlobalAbout_Designer()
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

	public partial class About
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label titleLabel;
		internal System.Windows.Forms.Label versionLabel;
		private System.Windows.Forms.Label textLabel;
		private System.Windows.Forms.Button okButton;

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
			this.titleLabel = new System.Windows.Forms.Label();
			this.versionLabel = new System.Windows.Forms.Label();
			this.textLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// titleLabel
			//
			this.titleLabel.AutoSize = true;
			this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold);
			this.titleLabel.Location = new System.Drawing.Point(12, 12);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(70, 24);
			this.titleLabel.TabIndex = 0;
			this.titleLabel.Text = "Life 2";
			//
			// versionLabel
			//
			this.versionLabel.AutoSize = true;
			this.versionLabel.Location = new System.Drawing.Point(14, 44);
			this.versionLabel.Name = "versionLabel";
			this.versionLabel.Size = new System.Drawing.Size(60, 13);
			this.versionLabel.TabIndex = 1;
			this.versionLabel.Text = "Version";
			//
			// textLabel
			//
			this.textLabel.Location = new System.Drawing.Point(14, 66);
			this.textLabel.Name = "textLabel";
			this.textLabel.Size = new System.Drawing.Size(270, 60);
			this.textLabel.TabIndex = 2;
			this.textLabel.Text = "Conway's Game of Life.\r\nLeft button: draw or wipe cells.\r\nRight button: select an area to cut, copy, clear or fill.";
			//
			// okButton
			//
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(209, 132);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "OK";
			//
			// About
			//
			this.AcceptButton = this.okButton;
			this.CancelButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(296, 167);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.versionLabel);
			this.Controls.Add(this.textLabel);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About Life";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
