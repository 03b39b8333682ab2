/*
 * A dock panel that hosts a LibraryExplorerControl, creating it lazily when the base panel asks
 * for its design control and handing it the panel's ReportLibraryManager. The manager can be set
 * before or after the control exists: the setter forwards it to an existing control, and the
 * factory method copies it at creation. Init rebuilds and focuses the tree, and its item overload
 * then selects the item, opens it in the editor and starts renaming it.
 */
#region Using directives
using System;
using DevExpress.XtraBars.Docking;
using System.Windows.Forms;
using DevExpress.XtraReports.Design;
using DevExpress.XtraReports.Design.Dialogs;
using DevExpress.XtraReports.UI;
using System.Reflection;
using System.IO;
using DevExpress.XtraReports.Design.Commands;
using DevExpress.XtraReports.UserDesigner.SchemaBrowserExtensibility;
#endregion

namespace DevExpress.XtraReports.UserDesigner
{
    public class LibraryExplorerDockPanel : TreeViewDesignDockPanel {
        LibraryExplorerControl libraryExplorer;
        ReportLibraryManager reportLibraryManager;

        protected internal override DesignDockPanelType PanelType {
            get { return DesignDockPanelType.ReportExplorer; }
        }

        protected override string LocalizedText {
            get { return "Library Explorer"; }
        }
        
        public LibraryExplorerDockPanel(DockManager dockManager, DockingStyle dock)
            : base(dockManager, dock) {
        }

        public LibraryExplorerDockPanel() {
        }

        public LibraryExplorerDockPanel(ReportLibraryManager manager)
            : this() {
            ReportLibraryManager = manager;
        }

        /// <summary>
        /// The control is created once and returned again on later calls, so the tree state
        /// survives repeated requests.
        /// </summary>
        protected override IDesignControl CreateTreeViewDesignControl() {
            if(libraryExplorer == null) {
                libraryExplorer = new LibraryExplorerControl();
                libraryExplorer.ReportLibraryManager = this.ReportLibraryManager;
            }
            return libraryExplorer;
        }
         
        /// <summary>
        /// Returns false and does nothing when the control has not been created yet.
        /// </summary>
        public bool Init() {
            if(libraryExplorer != null) {
                libraryExplorer.BuildNodes();
                libraryExplorer.Focus();
                return true;
            }
            return false;
        }

        /// <summary>
        /// If the item has no node, selecting and renaming do nothing, and OpenSelectedItem acts on
        /// whatever the tree has selected after the rebuild.
        /// </summary>
        public bool Init(ReportLibraryItem item) {
            bool result = Init();
            if(result) {
                libraryExplorer.SelectReportLibraryItem(item);
                libraryExplorer.OpenSelectedItem();
                libraryExplorer.StartEditItemName(item);
            }
            return result;
        }
        
        public ReportLibraryManager ReportLibraryManager {
            get { return reportLibraryManager; }
            set { 
                // Stored even while no control exists, so that the factory method can pass it on
                // later.
                reportLibraryManager = value;
                if(libraryExplorer != null)
                    libraryExplorer.ReportLibraryManager = value;
            }
        }

        /// <summary>
        /// Expects the control to have been created already, since libraryExplorer is used without
        /// a null check; it puts the selected item back into the property grid.
        /// </summary>
        protected override void OnActivate() {
            base.OnActivate();
            libraryExplorer.SelectCurrentLibraryItemInPropertyGrid();
        }
        #region Help Topic
        /// <summary>
        /// The same F1 handling as the hosted control, but GetType gives this panel's own type
        /// name, so the help topic differs.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {

            if(keyData == Keys.F1) {
                string topic = GetType().FullName.Replace('.', '_') + ".htm";
                topic = topic.Replace('+', '_');

                Assembly assm = Assembly.GetEntryAssembly();
                FileInfo fi = new FileInfo(assm.Location);

                string filename = Path.Combine(fi.DirectoryName, "ClarionRW.chm");
                if(File.Exists(filename))
                    Help.ShowHelp(this, filename, HelpNavigator.Topic, topic);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion
    }
}
