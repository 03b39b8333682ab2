// Stand-in for the docking framework of the report library (DevExpress.XtraBars.Docking) and the
// designer's tree-view dock panels: a dock manager places panels along the sides of its form, and
// a tree-view panel shows the design control it creates, with its caption.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking
{
    public enum DockingStyle
    {
        Float,
        Top,
        Bottom,
        Left,
        Right,
        Fill
    }

    /// <summary>Places dock panels on its form.</summary>
    public class DockManager
    {
        public DockManager(ContainerControl form)
        {
            Form = form;
        }

        public ContainerControl Form { get; private set; }

        internal void AddPanel(Control panel, DockingStyle dock)
        {
            panel.Dock = dock == DockingStyle.Float ? DockStyle.None : (DockStyle)Enum.Parse(typeof(DockStyle), dock.ToString());
            Form.Controls.Add(panel);
        }
    }
}

namespace DevExpress.XtraReports.UserDesigner
{
    /// <summary>A dock panel of the designer that shows one tree-view design control.</summary>
    public abstract class TreeViewDesignDockPanel : Panel
    {
        protected TreeViewDesignDockPanel()
        {
            Control control = (Control)CreateTreeViewDesignControl();
            control.Dock = DockStyle.Fill;
            Controls.Add(control);
            Text = LocalizedText;
            Width = 220;
        }

        protected TreeViewDesignDockPanel(DevExpress.XtraBars.Docking.DockManager dockManager, DevExpress.XtraBars.Docking.DockingStyle dock)
            : this()
        {
            dockManager.AddPanel(this, dock);
        }

        protected internal abstract DesignDockPanelType PanelType { get; }
        protected abstract string LocalizedText { get; }
        protected abstract IDesignControl CreateTreeViewDesignControl();

        /// <summary>Runs when the panel becomes the active one.</summary>
        protected virtual void OnActivate()
        {
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            OnActivate();
        }
    }
}

namespace DevExpress.XtraReports.Design.Dialogs
{
}

namespace DevExpress.XtraReports.UserDesigner.SchemaBrowserExtensibility
{
}
