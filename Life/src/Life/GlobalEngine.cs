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
	public class GlobalEngine
	{
		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL || CLARION_INSTANCE_TARGETS_FULL_GLOBAL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Type only support
		static GlobalEngine()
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
	internal class Engine
	{
		[ClaOffset(0)]
		public int Width;
		[ClaOffset(1)]
		public int Height;
		[ClaOffset(2)]
		public int Generation;
		[ClaOffset(3)]
		public int OldAge;
		[ClaOffset(4)]
		public int BlurLength;
		[ClaOffset(5)]
		private byte[,] Cells;
		[ClaOffset(6)]
		private int[,] Ages;
		[ClaOffset(7)]
		private byte[,] Trails;
		[ClaOffset(8)]
		private byte[,] SnapshotCells;
		[ClaOffset(9)]
		private byte[,] ClipCells;
		[ClaOffset(10)]
		private int SnapshotGeneration;

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Class constructor
		public Engine(int pWidth, int pHeight)
		{
			__CLA___ClaInit();
			Width = pWidth;
			Height = pHeight;
			OldAge = 10;
			BlurLength = 4;
			Cells = new byte[Width, Height];
			Ages = new int[Width, Height];
			Trails = new byte[Width, Height];
		}

		private void __CLA___ClaInit()
		{
			Width = 0;
			Height = 0;
			Generation = 0;
			OldAge = 0;
			BlurLength = 0;
			Cells = null;
			Ages = null;
			Trails = null;
			SnapshotCells = null;
			ClipCells = null;
			SnapshotGeneration = 0;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		[NonProc()]
		public int GetCell(int x, int y)
		{
			if (x < 0 || y < 0 || x >= Width || y >= Height)
			{
				return 0;
			}
			return Cells[x, y];
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		[NonProc()]
		public void SetCell(int x, int y, int pAlive)
		{
			if (x < 0 || y < 0 || x >= Width || y >= Height)
			{
				return;
			}
			if (pAlive != 0)
			{
				if (Cells[x, y] == 0)
				{
					Cells[x, y] = 1;
					Ages[x, y] = 0;
				}
			}
			else
			{
				Cells[x, y] = 0;
				Ages[x, y] = 0;
			}
			Trails[x, y] = 0;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Generations left of the trail a dead cell leaves for blur drawing
		[NonProc()]
		public int GetTrail(int x, int y)
		{
			if (x < 0 || y < 0 || x >= Width || y >= Height)
			{
				return 0;
			}
			return Trails[x, y];
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		[NonProc()]
		public int IsOld(int x, int y)
		{
			if (GetCell(x, y) != 0 && Ages[x, y] >= OldAge)
			{
				return 1;
			}
			return 0;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		[NonProc()]
		public int CountAlive()
		{
			int Cou = 0;
			int x = 0;
			int y = 0;
			for (x = 0; x < Width; x++)
			{
				for (y = 0; y < Height; y++)
				{
					if (Cells[x, y] != 0)
					{
						Cou += 1;
					}
				}
			}
			return Cou;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Living neighbours of a cell; the field wraps round at its edges
		[NonProc()]
		public int CountNeighbours(int x, int y)
		{
			int Cou = 0;
			int dx = 0;
			int dy = 0;
			for (dx = -1; dx <= 1; dx++)
			{
				for (dy = -1; dy <= 1; dy++)
				{
					if (dx == 0 && dy == 0)
					{
						continue;
					}
					if (Cells[(x + dx + Width) % Width, (y + dy + Height) % Height] != 0)
					{
						Cou += 1;
					}
				}
			}
			return Cou;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// One generation: a dead cell with 3 neighbours is born, a living one with 2 or 3 stays
		[NonProc()]
		public void Step()
		{
			byte[,] NewCells = new byte[Width, Height];
			int Nei = 0;
			int x = 0;
			int y = 0;
			for (x = 0; x < Width; x++)
			{
				for (y = 0; y < Height; y++)
				{
					Nei = CountNeighbours(x, y);
					if (Cells[x, y] != 0)
					{
						if (Nei == 2 || Nei == 3)
						{
							NewCells[x, y] = 1;
						}
					}
					else if (Nei == 3)
					{
						NewCells[x, y] = 1;
					}
				}
			}
			for (x = 0; x < Width; x++)
			{
				for (y = 0; y < Height; y++)
				{
					if (NewCells[x, y] != 0)
					{
						if (Cells[x, y] != 0)
						{
							Ages[x, y] += 1;
						}
						else
						{
							Ages[x, y] = 0;
						}
						Trails[x, y] = 0;
					}
					else
					{
						if (Cells[x, y] != 0)
						{
							Trails[x, y] = (byte) BlurLength;
						}
						else if (Trails[x, y] > 0)
						{
							Trails[x, y] -= 1;
						}
						Ages[x, y] = 0;
					}
				}
			}
			Cells = NewCells;
			Generation += 1;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		[NonProc()]
		public void Clear()
		{
			Cells = new byte[Width, Height];
			Ages = new int[Width, Height];
			Trails = new byte[Width, Height];
			Generation = 0;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Every cell of the area comes alive with a chance of pFreq percent
		[NonProc()]
		public void RandomFill(int pFreq, System.Drawing.Rectangle pArea)
		{
			int x = 0;
			int y = 0;
			pArea = System.Drawing.Rectangle.Intersect(pArea, new System.Drawing.Rectangle(0, 0, Width, Height));
			for (x = pArea.Left; x < pArea.Right; x++)
			{
				for (y = pArea.Top; y < pArea.Bottom; y++)
				{
					if (RTLProcs.RANDOM(1, 100) <= pFreq)
					{
						SetCell(x, y, 1);
					}
					else
					{
						SetCell(x, y, 0);
					}
				}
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
		public void RandomFill(int pFreq)
		{
			RandomFill(pFreq, new System.Drawing.Rectangle(0, 0, Width, Height));
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Shifts the whole pattern one cell; what leaves one edge comes in at the other
		[NonProc()]
		public void Move(MovePath pPath)
		{
			byte[,] NewCells = new byte[Width, Height];
			int[,] NewAges = new int[Width, Height];
			byte[,] NewTrails = new byte[Width, Height];
			int dx = 0;
			int dy = 0;
			int x = 0;
			int y = 0;
			int nx = 0;
			int ny = 0;
			switch (pPath)
			{
				case MovePath.Top:
					dy = -1;
					break;
				case MovePath.Left:
					dx = -1;
					break;
				case MovePath.Right:
					dx = 1;
					break;
				case MovePath.Bottom:
					dy = 1;
					break;
			}
			for (x = 0; x < Width; x++)
			{
				for (y = 0; y < Height; y++)
				{
					nx = (x + dx + Width) % Width;
					ny = (y + dy + Height) % Height;
					NewCells[nx, ny] = Cells[x, y];
					NewAges[nx, ny] = Ages[x, y];
					NewTrails[nx, ny] = Trails[x, y];
				}
			}
			Cells = NewCells;
			Ages = NewAges;
			Trails = NewTrails;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Cut and Copy keep the area's cells for Paste; Cut and Clear empty the area
		[NonProc()]
		public void EditSelected(System.Drawing.Rectangle pArea, SelectedMode pMode)
		{
			int x = 0;
			int y = 0;
			pArea = System.Drawing.Rectangle.Intersect(pArea, new System.Drawing.Rectangle(0, 0, Width, Height));
			if (pArea.Width <= 0 || pArea.Height <= 0)
			{
				return;
			}
			if (pMode == SelectedMode.Cut || pMode == SelectedMode.Copy)
			{
				ClipCells = new byte[pArea.Width, pArea.Height];
				for (x = 0; x < pArea.Width; x++)
				{
					for (y = 0; y < pArea.Height; y++)
					{
						ClipCells[x, y] = Cells[pArea.Left + x, pArea.Top + y];
					}
				}
			}
			if (pMode == SelectedMode.Cut || pMode == SelectedMode.Clear)
			{
				for (x = pArea.Left; x < pArea.Right; x++)
				{
					for (y = pArea.Top; y < pArea.Bottom; y++)
					{
						SetCell(x, y, 0);
					}
				}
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
		public int CanPaste()
		{
			if (ClipCells != null)
			{
				return 1;
			}
			return 0;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		// Puts the cut or copied cells with their top left corner at the given cell
		[NonProc()]
		public void Paste(int pLeft, int pTop)
		{
			int x = 0;
			int y = 0;
			if (ClipCells == null)
			{
				return;
			}
			for (x = 0; x < ClipCells.GetLength(0); x++)
			{
				for (y = 0; y < ClipCells.GetLength(1); y++)
				{
					SetCell(pLeft + x, pTop + y, ClipCells[x, y]);
				}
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
		public void TakeSnapshot()
		{
			SnapshotCells = (byte[,]) Cells.Clone();
			SnapshotGeneration = Generation;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		[NonProc()]
		public int HasSnapshot()
		{
			if (SnapshotCells != null)
			{
				return 1;
			}
			return 0;
		}

		#region Instance Targets
		#if CLARION_INSTANCE_TARGETS
		#if CLARION_INSTANCE_TARGETS_FULL
		[System.Diagnostics.DebuggerHidden()]
		#endif
		#endif
		#endregion
		[NonProc()]
		public void RestoreSnapshot()
		{
			if (SnapshotCells == null)
			{
				return;
			}
			Clear();
			Cells = (byte[,]) SnapshotCells.Clone();
			Generation = SnapshotGeneration;
		}
	}
}
