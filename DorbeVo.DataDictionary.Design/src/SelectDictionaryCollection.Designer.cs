namespace DorbeVo.DataDictionary.Design
{
	partial class SelectDictionaryCollection<T>
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.SourceTreeViewAdv = new Aga.Controls.Tree.TreeViewAdv();
			this.nodeTextBoxSource = new Aga.Controls.Tree.NodeControls.NodeTextBox();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.locatorSourceTreeViewAdv = new Aga.Controls.Tree.Locator();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.buttonRemoveAll = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonAddAll = new System.Windows.Forms.Button();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.TargetTreeViewAdv = new Aga.Controls.Tree.TreeViewAdv();
			this.nodeTextBoxTarget = new Aga.Controls.Tree.NodeControls.NodeTextBox();
			this.locatorTargetTreeViewAdv = new Aga.Controls.Tree.Locator();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.SuspendLayout();
			// 
			// SourceTreeViewAdv
			// 
			this.SourceTreeViewAdv.BackColor = System.Drawing.SystemColors.Window;
			this.SourceTreeViewAdv.Cursor = System.Windows.Forms.Cursors.Default;
			this.SourceTreeViewAdv.DefaultToolTipProvider = null;
			this.SourceTreeViewAdv.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SourceTreeViewAdv.DragDropMarkColor = System.Drawing.Color.Black;
			this.SourceTreeViewAdv.FullRowSelect = true;
			this.SourceTreeViewAdv.GoToLastWhenClickBelowLast = false;
			this.SourceTreeViewAdv.InactiveRowColor = System.Drawing.SystemColors.ControlDark;
			this.SourceTreeViewAdv.LineColor = System.Drawing.SystemColors.ControlDark;
			this.SourceTreeViewAdv.Location = new System.Drawing.Point(0, 26);
			this.SourceTreeViewAdv.Margin = new System.Windows.Forms.Padding(4);
			this.SourceTreeViewAdv.Model = null;
			this.SourceTreeViewAdv.Name = "SourceTreeViewAdv";
			this.SourceTreeViewAdv.NodeControls.Add(this.nodeTextBoxSource);
			this.SourceTreeViewAdv.SelectedNode = null;
			this.SourceTreeViewAdv.SelectedRowColor = System.Drawing.SystemColors.Highlight;
			this.SourceTreeViewAdv.ShowLines = false;
			this.SourceTreeViewAdv.ShowPlusMinus = false;
			this.SourceTreeViewAdv.Size = new System.Drawing.Size(279, 373);
			this.SourceTreeViewAdv.TabIndex = 1;
			this.SourceTreeViewAdv.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.SourceTreeViewAdv_MouseDoubleClick);
			// 
			// nodeTextBoxSource
			// 
			this.nodeTextBoxSource.EditEnabled = false;
			this.nodeTextBoxSource.IncrementalSearchEnabled = true;
			this.nodeTextBoxSource.LeftMargin = 3;
			this.nodeTextBoxSource.ParentColumn = null;
			this.nodeTextBoxSource.VirtualMode = true;
			// 
			// splitContainer1
			// 
			this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.splitContainer1.Location = new System.Drawing.Point(12, 12);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.SourceTreeViewAdv);
			this.splitContainer1.Panel1.Controls.Add(this.locatorSourceTreeViewAdv);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
			this.splitContainer1.Size = new System.Drawing.Size(611, 399);
			this.splitContainer1.SplitterDistance = 279;
			this.splitContainer1.TabIndex = 2;
			// 
			// locatorSourceTreeViewAdv
			// 
			this.locatorSourceTreeViewAdv.Dock = System.Windows.Forms.DockStyle.Top;
			this.locatorSourceTreeViewAdv.InString = true;
			this.locatorSourceTreeViewAdv.Location = new System.Drawing.Point(0, 0);
			this.locatorSourceTreeViewAdv.Margin = new System.Windows.Forms.Padding(0);
			this.locatorSourceTreeViewAdv.Name = "locatorSourceTreeViewAdv";
			this.locatorSourceTreeViewAdv.Size = new System.Drawing.Size(279, 26);
			this.locatorSourceTreeViewAdv.TabIndex = 2;
			this.locatorSourceTreeViewAdv.TreeToSearch = this.SourceTreeViewAdv;
			// 
			// splitContainer2
			// 
			this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer2.Location = new System.Drawing.Point(0, 0);
			this.splitContainer2.Name = "splitContainer2";
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.buttonRemoveAll);
			this.splitContainer2.Panel1.Controls.Add(this.buttonRemove);
			this.splitContainer2.Panel1.Controls.Add(this.buttonAddAll);
			this.splitContainer2.Panel1.Controls.Add(this.buttonAdd);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.TargetTreeViewAdv);
			this.splitContainer2.Panel2.Controls.Add(this.locatorTargetTreeViewAdv);
			this.splitContainer2.Size = new System.Drawing.Size(328, 399);
			this.splitContainer2.SplitterDistance = 51;
			this.splitContainer2.TabIndex = 0;
			// 
			// buttonRemoveAll
			// 
			this.buttonRemoveAll.Location = new System.Drawing.Point(3, 144);
			this.buttonRemoveAll.Name = "buttonRemoveAll";
			this.buttonRemoveAll.Size = new System.Drawing.Size(45, 30);
			this.buttonRemoveAll.TabIndex = 3;
			this.buttonRemoveAll.Text = "<<-";
			this.buttonRemoveAll.UseVisualStyleBackColor = true;
			this.buttonRemoveAll.Click += new System.EventHandler(this.buttonRemoveAll_Click);
			// 
			// buttonRemove
			// 
			this.buttonRemove.Location = new System.Drawing.Point(3, 106);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Size = new System.Drawing.Size(45, 30);
			this.buttonRemove.TabIndex = 2;
			this.buttonRemove.Text = "<-";
			this.buttonRemove.UseVisualStyleBackColor = true;
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// buttonAddAll
			// 
			this.buttonAddAll.Location = new System.Drawing.Point(3, 68);
			this.buttonAddAll.Name = "buttonAddAll";
			this.buttonAddAll.Size = new System.Drawing.Size(45, 30);
			this.buttonAddAll.TabIndex = 1;
			this.buttonAddAll.Text = "->>";
			this.buttonAddAll.UseVisualStyleBackColor = true;
			this.buttonAddAll.Click += new System.EventHandler(this.buttonAddAll_Click);
			// 
			// buttonAdd
			// 
			this.buttonAdd.Location = new System.Drawing.Point(3, 30);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(45, 30);
			this.buttonAdd.TabIndex = 0;
			this.buttonAdd.Text = "->";
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// TargetTreeViewAdv
			// 
			this.TargetTreeViewAdv.BackColor = System.Drawing.SystemColors.Window;
			this.TargetTreeViewAdv.Cursor = System.Windows.Forms.Cursors.Default;
			this.TargetTreeViewAdv.DefaultToolTipProvider = null;
			this.TargetTreeViewAdv.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TargetTreeViewAdv.DragDropMarkColor = System.Drawing.Color.Black;
			this.TargetTreeViewAdv.FullRowSelect = true;
			this.TargetTreeViewAdv.GoToLastWhenClickBelowLast = false;
			this.TargetTreeViewAdv.InactiveRowColor = System.Drawing.SystemColors.ControlDark;
			this.TargetTreeViewAdv.LineColor = System.Drawing.SystemColors.ControlDark;
			this.TargetTreeViewAdv.Location = new System.Drawing.Point(0, 26);
			this.TargetTreeViewAdv.Margin = new System.Windows.Forms.Padding(4);
			this.TargetTreeViewAdv.Model = null;
			this.TargetTreeViewAdv.Name = "TargetTreeViewAdv";
			this.TargetTreeViewAdv.NodeControls.Add(this.nodeTextBoxTarget);
			this.TargetTreeViewAdv.SelectedNode = null;
			this.TargetTreeViewAdv.SelectedRowColor = System.Drawing.SystemColors.Highlight;
			this.TargetTreeViewAdv.ShowLines = false;
			this.TargetTreeViewAdv.ShowPlusMinus = false;
			this.TargetTreeViewAdv.Size = new System.Drawing.Size(273, 373);
			this.TargetTreeViewAdv.TabIndex = 2;
			this.TargetTreeViewAdv.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.TargetTreeViewAdv_MouseDoubleClick);
			// 
			// nodeTextBoxTarget
			// 
			this.nodeTextBoxTarget.EditEnabled = false;
			this.nodeTextBoxTarget.IncrementalSearchEnabled = true;
			this.nodeTextBoxTarget.LeftMargin = 3;
			this.nodeTextBoxTarget.ParentColumn = null;
			this.nodeTextBoxTarget.VirtualMode = true;
			// 
			// locatorTargetTreeViewAdv
			// 
			this.locatorTargetTreeViewAdv.Dock = System.Windows.Forms.DockStyle.Top;
			this.locatorTargetTreeViewAdv.InString = true;
			this.locatorTargetTreeViewAdv.Location = new System.Drawing.Point(0, 0);
			this.locatorTargetTreeViewAdv.Margin = new System.Windows.Forms.Padding(0);
			this.locatorTargetTreeViewAdv.Name = "locatorTargetTreeViewAdv";
			this.locatorTargetTreeViewAdv.Size = new System.Drawing.Size(273, 26);
			this.locatorTargetTreeViewAdv.TabIndex = 3;
			this.locatorTargetTreeViewAdv.TreeToSearch = this.TargetTreeViewAdv;
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOk.Location = new System.Drawing.Point(437, 418);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(89, 31);
			this.buttonOk.TabIndex = 3;
			this.buttonOk.Text = "Ok";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.Location = new System.Drawing.Point(532, 418);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(89, 31);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// SelectDictionaryCollection
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(633, 458);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.splitContainer1);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(651, 503);
			this.Name = "SelectDictionaryCollection";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SelectDictionaryCollection";
			this.Load += new System.EventHandler(this.SelectDictionaryCollection_Load);
			this.Shown += new System.EventHandler(this.SelectDictionaryCollection_Shown);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SelectDictionaryCollection_FormClosed);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			this.splitContainer2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private Aga.Controls.Tree.TreeViewAdv SourceTreeViewAdv;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.Button buttonRemoveAll;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Button buttonAddAll;
		private System.Windows.Forms.Button buttonAdd;
		private Aga.Controls.Tree.TreeViewAdv TargetTreeViewAdv;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private Aga.Controls.Tree.NodeControls.NodeTextBox nodeTextBoxSource;
		private Aga.Controls.Tree.NodeControls.NodeTextBox nodeTextBoxTarget;
		private Aga.Controls.Tree.Locator locatorSourceTreeViewAdv;
		private Aga.Controls.Tree.Locator locatorTargetTreeViewAdv;
	}
}
