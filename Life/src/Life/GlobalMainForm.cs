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
	public class GlobalMainForm
	{
		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL || CLARION_INSTANCE_TARGETS_FULL_GLOBAL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Type only support
		static GlobalMainForm()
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
	public partial class MainForm : System.Windows.Forms.Form
	{
		[ClaOffset(0)]
		internal Engine LifeEngine;
		[ClaOffset(1)]
		internal int CellSize;
		[ClaOffset(2)]
		internal int Playing;
		[ClaOffset(3)]
		internal System.Drawing.Rectangle Selection;
		[ClaOffset(4)]
		private System.Drawing.Point SelectStart;
		[ClaOffset(5)]
		private int Selecting;
		[ClaOffset(6)]
		private int Drawing;
		[ClaOffset(7)]
		private int DrawValue;

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Class constructor
		public MainForm()
		{
			__CLA___ClaInit();
			InitializeComponent();
			CellSize = 6;
			LifeEngine = new Engine(120, 80);
			this.ClientSize = new System.Drawing.Size(LifeEngine.Width * CellSize, LifeEngine.Height * CellSize + menuStrip.Height + statusStrip.Height);
			GlobalConfig.__CLA_CVar_Config.Load();
			ApplySettings();
			UpdateStatus();
		}

		private void __CLA___ClaInit()
		{
			LifeEngine = null;
			CellSize = 0;
			Playing = 0;
			Selection = System.Drawing.Rectangle.Empty;
			SelectStart = System.Drawing.Point.Empty;
			Selecting = 0;
			Drawing = 0;
			DrawValue = 0;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Puts the loaded settings on the menu and the timer
		[NonProc()]
		internal void ApplySettings()
		{
			System.Windows.Forms.ToolStripMenuItem SpeedItem = null;
			foreach (System.Windows.Forms.ToolStripItem Item in speedMenu.DropDownItems)
			{
				if (Item.Name == RTLProcs.CLIP((string) GlobalConfig.__CLA_CVar_Config.StepSpeed))
				{
					SpeedItem = (System.Windows.Forms.ToolStripMenuItem) Item;
				}
			}
			if (SpeedItem == null)
			{
				SpeedItem = ms50;
			}
			SetSpeed(SpeedItem);
			useBlurItem.Checked = GlobalConfig.__CLA_CVar_Config.UseBlur != 0;
			snapshotOnPlayItem.Checked = GlobalConfig.__CLA_CVar_Config.ShapshotOnPlay != 0;
			highlightOldCellsItem.Checked = GlobalConfig.__CLA_CVar_Config.HiglightOldCells != 0;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// The speed items are named "ms" and the step time in milliseconds
		[NonProc()]
		internal void SetSpeed(System.Windows.Forms.ToolStripMenuItem pItem)
		{
			foreach (System.Windows.Forms.ToolStripItem Item in speedMenu.DropDownItems)
			{
				((System.Windows.Forms.ToolStripMenuItem) Item).Checked = Item == pItem;
			}
			GlobalConfig.__CLA_CVar_Config.StepSpeed.AssignString(pItem.Name);
			stepTimer.Interval = (int) RTLSupport.CastStringToLong(RTLProcs.SUB(true, pItem.Name, 3, 10));
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		[NonProc()]
		internal void UpdateStatus()
		{
			generationLabel.Text = "Generation: " + LifeEngine.Generation.ToString();
			cellsLabel.Text = "Cells: " + LifeEngine.CountAlive().ToString();
			if (Playing != 0)
			{
				stateLabel.Text = "Playing";
				playItem.Text = "&Pause";
			}
			else
			{
				stateLabel.Text = "Stopped";
				playItem.Text = "&Play";
			}
			restoreItem.Enabled = LifeEngine.HasSnapshot() != 0;
			pasteItem.Enabled = LifeEngine.CanPaste() != 0;
			cutItem.Enabled = !Selection.IsEmpty;
			copyItem.Enabled = !Selection.IsEmpty;
			clearSelectedItem.Enabled = !Selection.IsEmpty;
			fieldBox.Invalidate();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		[NonProc()]
		internal void Play(int pOn)
		{
			if (pOn != 0 && Playing == 0 && GlobalConfig.__CLA_CVar_Config.ShapshotOnPlay != 0)
			{
				LifeEngine.TakeSnapshot();
			}
			Playing = pOn;
			stepTimer.Enabled = Playing != 0;
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Cell under a point of the field
		[NonProc()]
		private System.Drawing.Point CellAt(int pX, int pY)
		{
			int x = pX / CellSize;
			int y = pY / CellSize;
			if (x < 0)
			{
				x = 0;
			}
			if (x >= LifeEngine.Width)
			{
				x = LifeEngine.Width - 1;
			}
			if (y < 0)
			{
				y = 0;
			}
			if (y >= LifeEngine.Height)
			{
				y = LifeEngine.Height - 1;
			}
			return new System.Drawing.Point(x, y);
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void fieldBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Graphics g = e.Graphics;
			System.Drawing.SolidBrush CellBrush = new System.Drawing.SolidBrush(System.Drawing.Color.ForestGreen);
			System.Drawing.SolidBrush OldBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Navy);
			System.Drawing.SolidBrush TrailBrush = null;
			System.Drawing.Pen GridPen = new System.Drawing.Pen(System.Drawing.Color.Gainsboro);
			System.Drawing.Pen SelectPen = new System.Drawing.Pen(System.Drawing.Color.Red);
			int Trail = 0;
			int x = 0;
			int y = 0;
			g.Clear(System.Drawing.Color.White);
			for (x = 0; x <= LifeEngine.Width; x++)
			{
				g.DrawLine(GridPen, x * CellSize, 0, x * CellSize, LifeEngine.Height * CellSize);
			}
			for (y = 0; y <= LifeEngine.Height; y++)
			{
				g.DrawLine(GridPen, 0, y * CellSize, LifeEngine.Width * CellSize, y * CellSize);
			}
			for (x = 0; x < LifeEngine.Width; x++)
			{
				for (y = 0; y < LifeEngine.Height; y++)
				{
					if (LifeEngine.GetCell(x, y) != 0)
					{
						if (GlobalConfig.__CLA_CVar_Config.HiglightOldCells != 0 && LifeEngine.IsOld(x, y) != 0)
						{
							g.FillRectangle(OldBrush, x * CellSize + 1, y * CellSize + 1, CellSize - 1, CellSize - 1);
						}
						else
						{
							g.FillRectangle(CellBrush, x * CellSize + 1, y * CellSize + 1, CellSize - 1, CellSize - 1);
						}
					}
					else if (GlobalConfig.__CLA_CVar_Config.UseBlur != 0)
					{
						Trail = LifeEngine.GetTrail(x, y);
						if (Trail > 0)
						{
							TrailBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(160 * Trail / (LifeEngine.BlurLength + 1), System.Drawing.Color.ForestGreen));
							g.FillRectangle(TrailBrush, x * CellSize + 1, y * CellSize + 1, CellSize - 1, CellSize - 1);
							TrailBrush.Dispose();
						}
					}
				}
			}
			if (!Selection.IsEmpty)
			{
				SelectPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				g.DrawRectangle(SelectPen, Selection.X * CellSize, Selection.Y * CellSize, Selection.Width * CellSize, Selection.Height * CellSize);
			}
			CellBrush.Dispose();
			OldBrush.Dispose();
			GridPen.Dispose();
			SelectPen.Dispose();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Left button draws (or wipes, starting on a living cell), right button selects an area
		private void fieldBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			System.Drawing.Point Cell = CellAt(e.X, e.Y);
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				Drawing = 1;
				DrawValue = 1 - LifeEngine.GetCell(Cell.X, Cell.Y);
				LifeEngine.SetCell(Cell.X, Cell.Y, DrawValue);
			}
			else if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				Selecting = 1;
				SelectStart = Cell;
				Selection = new System.Drawing.Rectangle(Cell.X, Cell.Y, 1, 1);
			}
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void fieldBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			System.Drawing.Point Cell = CellAt(e.X, e.Y);
			if (Drawing != 0)
			{
				LifeEngine.SetCell(Cell.X, Cell.Y, DrawValue);
				UpdateStatus();
			}
			else if (Selecting != 0)
			{
				Selection = System.Drawing.Rectangle.FromLTRB(Math.Min(SelectStart.X, Cell.X), Math.Min(SelectStart.Y, Cell.Y), Math.Max(SelectStart.X, Cell.X) + 1, Math.Max(SelectStart.Y, Cell.Y) + 1);
				UpdateStatus();
			}
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void fieldBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Drawing = 0;
			Selecting = 0;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void stepTimer_Tick(object sender, System.EventArgs e)
		{
			LifeEngine.Step();
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void playItem_Click(object sender, System.EventArgs e)
		{
			Play(1 - Playing);
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void stepItem_Click(object sender, System.EventArgs e)
		{
			Play(0);
			LifeEngine.Step();
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void clearItem_Click(object sender, System.EventArgs e)
		{
			Play(0);
			LifeEngine.Clear();
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void randomItem_Click(object sender, System.EventArgs e)
		{
			FormRandom Dlg = new FormRandom(GlobalConfig.__CLA_CVar_Config.RandomFreq, !Selection.IsEmpty);
			try
			{
				if (Dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
				{
					GlobalConfig.__CLA_CVar_Config.RandomFreq = Dlg.Freq;
					if (Dlg.SelectedOnly != 0)
					{
						LifeEngine.RandomFill(Dlg.Freq, Selection);
					}
					else
					{
						LifeEngine.RandomFill(Dlg.Freq);
					}
					UpdateStatus();
				}
			}
			finally
			{
				Dlg.Dispose();
			}
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void restoreItem_Click(object sender, System.EventArgs e)
		{
			Play(0);
			LifeEngine.RestoreSnapshot();
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void exitItem_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void cutItem_Click(object sender, System.EventArgs e)
		{
			LifeEngine.EditSelected(Selection, SelectedMode.Cut);
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void copyItem_Click(object sender, System.EventArgs e)
		{
			LifeEngine.EditSelected(Selection, SelectedMode.Copy);
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void clearSelectedItem_Click(object sender, System.EventArgs e)
		{
			LifeEngine.EditSelected(Selection, SelectedMode.Clear);
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Pastes at the top left corner of the selected area, or of the field with none
		private void pasteItem_Click(object sender, System.EventArgs e)
		{
			LifeEngine.Paste(Selection.X, Selection.Y);
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void selectNoneItem_Click(object sender, System.EventArgs e)
		{
			Selection = System.Drawing.Rectangle.Empty;
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void moveTopItem_Click(object sender, System.EventArgs e)
		{
			LifeEngine.Move(MovePath.Top);
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void moveLeftItem_Click(object sender, System.EventArgs e)
		{
			LifeEngine.Move(MovePath.Left);
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void moveRightItem_Click(object sender, System.EventArgs e)
		{
			LifeEngine.Move(MovePath.Right);
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void moveBottomItem_Click(object sender, System.EventArgs e)
		{
			LifeEngine.Move(MovePath.Bottom);
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void speedItem_Click(object sender, System.EventArgs e)
		{
			SetSpeed((System.Windows.Forms.ToolStripMenuItem) sender);
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void useBlurItem_Click(object sender, System.EventArgs e)
		{
			useBlurItem.Checked = !useBlurItem.Checked;
			GlobalConfig.__CLA_CVar_Config.UseBlur = useBlurItem.Checked ? 1 : 0;
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void snapshotOnPlayItem_Click(object sender, System.EventArgs e)
		{
			snapshotOnPlayItem.Checked = !snapshotOnPlayItem.Checked;
			GlobalConfig.__CLA_CVar_Config.ShapshotOnPlay = snapshotOnPlayItem.Checked ? 1 : 0;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void highlightOldCellsItem_Click(object sender, System.EventArgs e)
		{
			highlightOldCellsItem.Checked = !highlightOldCellsItem.Checked;
			GlobalConfig.__CLA_CVar_Config.HiglightOldCells = highlightOldCellsItem.Checked ? 1 : 0;
			UpdateStatus();
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void aboutItem_Click(object sender, System.EventArgs e)
		{
			About Dlg = new About();
			try
			{
				Dlg.ShowDialog(this);
			}
			finally
			{
				Dlg.Dispose();
			}
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			Play(0);
			GlobalConfig.__CLA_CVar_Config.Save();
		}
	}
}
