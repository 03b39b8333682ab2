using System;
using Clarion;
using Clarion.RTL;

namespace Life
{
  /// <summary>
  /// Provides all the services for clarion globals.
  /// This class is operating at the context root scope. It is limited to only the programming
  /// elements that are marked 'global' : global embeds, global data, external function
  /// definitions etc.
  /// </summary>
  [Clarion.GlobalClassAttribute()]
  public class GlobalMainForm_Designer
  {
    /// <summary>
    /// Initializes the global thread data for each running thread.
    /// </summary>
    static GlobalMainForm_Designer()
    {
        CThreadSupport.AddOnStartHandler(__OnStartThread);
        CThreadSupport.AddOnFinishHandler(__OnFinishThread);
    }
    private static void __OnStartThread(object sender, EventArgs args)
    {
    }
    private static void __OnFinishThread(object sender, EventArgs args)
    {
    }
    public static void __InitThreadSupport()
    {
    }
  }

  public partial class MainForm
  {
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.MenuStrip menuStrip;
    private System.Windows.Forms.ToolStripMenuItem fileMenu;
    private System.Windows.Forms.ToolStripMenuItem exitItem;
    private System.Windows.Forms.ToolStripMenuItem gameMenu;
    internal System.Windows.Forms.ToolStripMenuItem playItem;
    internal System.Windows.Forms.ToolStripMenuItem stepItem;
    internal System.Windows.Forms.ToolStripMenuItem clearItem;
    internal System.Windows.Forms.ToolStripMenuItem randomItem;
    internal System.Windows.Forms.ToolStripMenuItem restoreItem;
    private System.Windows.Forms.ToolStripMenuItem editMenu;
    internal System.Windows.Forms.ToolStripMenuItem cutItem;
    internal System.Windows.Forms.ToolStripMenuItem copyItem;
    internal System.Windows.Forms.ToolStripMenuItem pasteItem;
    internal System.Windows.Forms.ToolStripMenuItem clearSelectedItem;
    internal System.Windows.Forms.ToolStripMenuItem selectNoneItem;
    private System.Windows.Forms.ToolStripMenuItem moveMenu;
    internal System.Windows.Forms.ToolStripMenuItem moveTopItem;
    internal System.Windows.Forms.ToolStripMenuItem moveLeftItem;
    internal System.Windows.Forms.ToolStripMenuItem moveRightItem;
    internal System.Windows.Forms.ToolStripMenuItem moveBottomItem;
    private System.Windows.Forms.ToolStripMenuItem optionsMenu;
    internal System.Windows.Forms.ToolStripMenuItem speedMenu;
    internal System.Windows.Forms.ToolStripMenuItem ms10;
    internal System.Windows.Forms.ToolStripMenuItem ms50;
    internal System.Windows.Forms.ToolStripMenuItem ms100;
    internal System.Windows.Forms.ToolStripMenuItem ms250;
    internal System.Windows.Forms.ToolStripMenuItem ms500;
    internal System.Windows.Forms.ToolStripMenuItem ms1000;
    internal System.Windows.Forms.ToolStripMenuItem useBlurItem;
    internal System.Windows.Forms.ToolStripMenuItem snapshotOnPlayItem;
    internal System.Windows.Forms.ToolStripMenuItem highlightOldCellsItem;
    private System.Windows.Forms.ToolStripMenuItem helpMenu;
    internal System.Windows.Forms.ToolStripMenuItem aboutItem;
    internal System.Windows.Forms.PictureBox fieldBox;
    private System.Windows.Forms.StatusStrip statusStrip;
    internal System.Windows.Forms.ToolStripStatusLabel generationLabel;
    internal System.Windows.Forms.ToolStripStatusLabel cellsLabel;
    internal System.Windows.Forms.ToolStripStatusLabel stateLabel;
    internal System.Windows.Forms.Timer stepTimer;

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
        this.components = new System.ComponentModel.Container();
        this.menuStrip = new System.Windows.Forms.MenuStrip();
        this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
        this.exitItem = new System.Windows.Forms.ToolStripMenuItem();
        this.gameMenu = new System.Windows.Forms.ToolStripMenuItem();
        this.playItem = new System.Windows.Forms.ToolStripMenuItem();
        this.stepItem = new System.Windows.Forms.ToolStripMenuItem();
        this.clearItem = new System.Windows.Forms.ToolStripMenuItem();
        this.randomItem = new System.Windows.Forms.ToolStripMenuItem();
        this.restoreItem = new System.Windows.Forms.ToolStripMenuItem();
        this.editMenu = new System.Windows.Forms.ToolStripMenuItem();
        this.cutItem = new System.Windows.Forms.ToolStripMenuItem();
        this.copyItem = new System.Windows.Forms.ToolStripMenuItem();
        this.pasteItem = new System.Windows.Forms.ToolStripMenuItem();
        this.clearSelectedItem = new System.Windows.Forms.ToolStripMenuItem();
        this.selectNoneItem = new System.Windows.Forms.ToolStripMenuItem();
        this.moveMenu = new System.Windows.Forms.ToolStripMenuItem();
        this.moveTopItem = new System.Windows.Forms.ToolStripMenuItem();
        this.moveLeftItem = new System.Windows.Forms.ToolStripMenuItem();
        this.moveRightItem = new System.Windows.Forms.ToolStripMenuItem();
        this.moveBottomItem = new System.Windows.Forms.ToolStripMenuItem();
        this.optionsMenu = new System.Windows.Forms.ToolStripMenuItem();
        this.speedMenu = new System.Windows.Forms.ToolStripMenuItem();
        this.ms10 = new System.Windows.Forms.ToolStripMenuItem();
        this.ms50 = new System.Windows.Forms.ToolStripMenuItem();
        this.ms100 = new System.Windows.Forms.ToolStripMenuItem();
        this.ms250 = new System.Windows.Forms.ToolStripMenuItem();
        this.ms500 = new System.Windows.Forms.ToolStripMenuItem();
        this.ms1000 = new System.Windows.Forms.ToolStripMenuItem();
        this.useBlurItem = new System.Windows.Forms.ToolStripMenuItem();
        this.snapshotOnPlayItem = new System.Windows.Forms.ToolStripMenuItem();
        this.highlightOldCellsItem = new System.Windows.Forms.ToolStripMenuItem();
        this.helpMenu = new System.Windows.Forms.ToolStripMenuItem();
        this.aboutItem = new System.Windows.Forms.ToolStripMenuItem();
        this.fieldBox = new System.Windows.Forms.PictureBox();
        this.statusStrip = new System.Windows.Forms.StatusStrip();
        this.generationLabel = new System.Windows.Forms.ToolStripStatusLabel();
        this.cellsLabel = new System.Windows.Forms.ToolStripStatusLabel();
        this.stateLabel = new System.Windows.Forms.ToolStripStatusLabel();
        this.stepTimer = new System.Windows.Forms.Timer(this.components);
        this.menuStrip.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.fieldBox)).BeginInit();
        this.statusStrip.SuspendLayout();
        this.SuspendLayout();
        //
        // menuStrip
        //
        this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenu,
            this.gameMenu,
            this.editMenu,
            this.moveMenu,
            this.optionsMenu,
            this.helpMenu});
        this.menuStrip.Location = new System.Drawing.Point(0, 0);
        this.menuStrip.Name = "menuStrip";
        this.menuStrip.Size = new System.Drawing.Size(720, 24);
        this.menuStrip.TabIndex = 0;
        //
        // fileMenu
        //
        this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitItem});
        this.fileMenu.Name = "fileMenu";
        this.fileMenu.Text = "&File";
        //
        // exitItem
        //
        this.exitItem.Name = "exitItem";
        this.exitItem.Text = "E&xit";
        this.exitItem.Click += new System.EventHandler(this.exitItem_Click);
        //
        // gameMenu
        //
        this.gameMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.playItem,
            this.stepItem,
            this.clearItem,
            this.randomItem,
            this.restoreItem});
        this.gameMenu.Name = "gameMenu";
        this.gameMenu.Text = "&Game";
        //
        // playItem
        //
        this.playItem.Name = "playItem";
        this.playItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
        this.playItem.Text = "&Play";
        this.playItem.Click += new System.EventHandler(this.playItem_Click);
        //
        // stepItem
        //
        this.stepItem.Name = "stepItem";
        this.stepItem.ShortcutKeys = System.Windows.Forms.Keys.F6;
        this.stepItem.Text = "&Step";
        this.stepItem.Click += new System.EventHandler(this.stepItem_Click);
        //
        // clearItem
        //
        this.clearItem.Name = "clearItem";
        this.clearItem.Text = "C&lear field";
        this.clearItem.Click += new System.EventHandler(this.clearItem_Click);
        //
        // randomItem
        //
        this.randomItem.Name = "randomItem";
        this.randomItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
        this.randomItem.Text = "&Random...";
        this.randomItem.Click += new System.EventHandler(this.randomItem_Click);
        //
        // restoreItem
        //
        this.restoreItem.Name = "restoreItem";
        this.restoreItem.Text = "Restore s&napshot";
        this.restoreItem.Click += new System.EventHandler(this.restoreItem_Click);
        //
        // editMenu
        //
        this.editMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cutItem,
            this.copyItem,
            this.pasteItem,
            this.clearSelectedItem,
            this.selectNoneItem});
        this.editMenu.Name = "editMenu";
        this.editMenu.Text = "&Edit";
        //
        // cutItem
        //
        this.cutItem.Name = "cutItem";
        this.cutItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
        this.cutItem.Text = "Cu&t";
        this.cutItem.Click += new System.EventHandler(this.cutItem_Click);
        //
        // copyItem
        //
        this.copyItem.Name = "copyItem";
        this.copyItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
        this.copyItem.Text = "&Copy";
        this.copyItem.Click += new System.EventHandler(this.copyItem_Click);
        //
        // pasteItem
        //
        this.pasteItem.Name = "pasteItem";
        this.pasteItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
        this.pasteItem.Text = "&Paste";
        this.pasteItem.Click += new System.EventHandler(this.pasteItem_Click);
        //
        // clearSelectedItem
        //
        this.clearSelectedItem.Name = "clearSelectedItem";
        this.clearSelectedItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
        this.clearSelectedItem.Text = "C&lear";
        this.clearSelectedItem.Click += new System.EventHandler(this.clearSelectedItem_Click);
        //
        // selectNoneItem
        //
        this.selectNoneItem.Name = "selectNoneItem";
        this.selectNoneItem.Text = "Select &none";
        this.selectNoneItem.Click += new System.EventHandler(this.selectNoneItem_Click);
        //
        // moveMenu
        //
        this.moveMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.moveTopItem,
            this.moveLeftItem,
            this.moveRightItem,
            this.moveBottomItem});
        this.moveMenu.Name = "moveMenu";
        this.moveMenu.Text = "&Move";
        //
        // moveTopItem
        //
        this.moveTopItem.Name = "moveTopItem";
        this.moveTopItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Up)));
        this.moveTopItem.Text = "&Top";
        this.moveTopItem.Click += new System.EventHandler(this.moveTopItem_Click);
        //
        // moveLeftItem
        //
        this.moveLeftItem.Name = "moveLeftItem";
        this.moveLeftItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Left)));
        this.moveLeftItem.Text = "&Left";
        this.moveLeftItem.Click += new System.EventHandler(this.moveLeftItem_Click);
        //
        // moveRightItem
        //
        this.moveRightItem.Name = "moveRightItem";
        this.moveRightItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Right)));
        this.moveRightItem.Text = "&Right";
        this.moveRightItem.Click += new System.EventHandler(this.moveRightItem_Click);
        //
        // moveBottomItem
        //
        this.moveBottomItem.Name = "moveBottomItem";
        this.moveBottomItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Down)));
        this.moveBottomItem.Text = "&Bottom";
        this.moveBottomItem.Click += new System.EventHandler(this.moveBottomItem_Click);
        //
        // optionsMenu
        //
        this.optionsMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.speedMenu,
            this.useBlurItem,
            this.snapshotOnPlayItem,
            this.highlightOldCellsItem});
        this.optionsMenu.Name = "optionsMenu";
        this.optionsMenu.Text = "&Options";
        //
        // speedMenu
        //
        this.speedMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ms10,
            this.ms50,
            this.ms100,
            this.ms250,
            this.ms500,
            this.ms1000});
        this.speedMenu.Name = "speedMenu";
        this.speedMenu.Text = "Step &speed";
        //
        // ms10
        //
        this.ms10.Name = "ms10";
        this.ms10.Text = "10 ms";
        this.ms10.Click += new System.EventHandler(this.speedItem_Click);
        //
        // ms50
        //
        this.ms50.Name = "ms50";
        this.ms50.Text = "50 ms";
        this.ms50.Click += new System.EventHandler(this.speedItem_Click);
        //
        // ms100
        //
        this.ms100.Name = "ms100";
        this.ms100.Text = "100 ms";
        this.ms100.Click += new System.EventHandler(this.speedItem_Click);
        //
        // ms250
        //
        this.ms250.Name = "ms250";
        this.ms250.Text = "250 ms";
        this.ms250.Click += new System.EventHandler(this.speedItem_Click);
        //
        // ms500
        //
        this.ms500.Name = "ms500";
        this.ms500.Text = "500 ms";
        this.ms500.Click += new System.EventHandler(this.speedItem_Click);
        //
        // ms1000
        //
        this.ms1000.Name = "ms1000";
        this.ms1000.Text = "1 s";
        this.ms1000.Click += new System.EventHandler(this.speedItem_Click);
        //
        // useBlurItem
        //
        this.useBlurItem.Name = "useBlurItem";
        this.useBlurItem.Text = "Use &blur";
        this.useBlurItem.Click += new System.EventHandler(this.useBlurItem_Click);
        //
        // snapshotOnPlayItem
        //
        this.snapshotOnPlayItem.Name = "snapshotOnPlayItem";
        this.snapshotOnPlayItem.Text = "S&napshot on play";
        this.snapshotOnPlayItem.Click += new System.EventHandler(this.snapshotOnPlayItem_Click);
        //
        // highlightOldCellsItem
        //
        this.highlightOldCellsItem.Name = "highlightOldCellsItem";
        this.highlightOldCellsItem.Text = "&Highlight old cells";
        this.highlightOldCellsItem.Click += new System.EventHandler(this.highlightOldCellsItem_Click);
        //
        // helpMenu
        //
        this.helpMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutItem});
        this.helpMenu.Name = "helpMenu";
        this.helpMenu.Text = "&Help";
        //
        // aboutItem
        //
        this.aboutItem.Name = "aboutItem";
        this.aboutItem.Text = "&About...";
        this.aboutItem.Click += new System.EventHandler(this.aboutItem_Click);
        //
        // fieldBox
        //
        this.fieldBox.BackColor = System.Drawing.Color.White;
        this.fieldBox.Dock = System.Windows.Forms.DockStyle.Fill;
        this.fieldBox.Location = new System.Drawing.Point(0, 24);
        this.fieldBox.Name = "fieldBox";
        this.fieldBox.Size = new System.Drawing.Size(720, 480);
        this.fieldBox.TabIndex = 1;
        this.fieldBox.TabStop = false;
        this.fieldBox.Paint += new System.Windows.Forms.PaintEventHandler(this.fieldBox_Paint);
        this.fieldBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.fieldBox_MouseDown);
        this.fieldBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.fieldBox_MouseMove);
        this.fieldBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.fieldBox_MouseUp);
        //
        // statusStrip
        //
        this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.generationLabel,
            this.cellsLabel,
            this.stateLabel});
        this.statusStrip.Location = new System.Drawing.Point(0, 504);
        this.statusStrip.Name = "statusStrip";
        this.statusStrip.Size = new System.Drawing.Size(720, 22);
        this.statusStrip.TabIndex = 2;
        //
        // generationLabel
        //
        this.generationLabel.Name = "generationLabel";
        this.generationLabel.Text = "Generation: 0";
        //
        // cellsLabel
        //
        this.cellsLabel.Name = "cellsLabel";
        this.cellsLabel.Text = "Cells: 0";
        //
        // stateLabel
        //
        this.stateLabel.Name = "stateLabel";
        this.stateLabel.Text = "Stopped";
        //
        // stepTimer
        //
        this.stepTimer.Interval = 50;
        this.stepTimer.Tick += new System.EventHandler(this.stepTimer_Tick);
        //
        // MainForm
        //
        this.ClientSize = new System.Drawing.Size(720, 526);
        this.Controls.Add(this.fieldBox);
        this.Controls.Add(this.statusStrip);
        this.Controls.Add(this.menuStrip);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.MainMenuStrip = this.menuStrip;
        this.MaximizeBox = false;
        this.Name = "MainForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "Life";
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
        this.menuStrip.ResumeLayout(false);
        this.menuStrip.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.fieldBox)).EndInit();
        this.statusStrip.ResumeLayout(false);
        this.statusStrip.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
  }
}
