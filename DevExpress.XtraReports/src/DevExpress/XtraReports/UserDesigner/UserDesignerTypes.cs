/*
 * Defines the flag sets, states and interfaces through which the end-user report designer shows
 * commands and dock panels, routes report commands to handlers, and sorts undoable actions by
 * kind.
 */
using System;
using System.ComponentModel.Design;
namespace DevExpress.XtraReports.UserDesigner
{
    [Flags]
    public enum CommandVisibility
    {
        None = 0,
        Toolbar = 1,
        ContextMenu = 2,
        Verb = 4,
        /// <summary>
        /// All is Toolbar | ContextMenu | Verb, that is 1 | 2 | 4 = 7.
        /// </summary>
        All = 7
    }
    [Flags]
    public enum DesignDockPanelType
    {
        FieldList = 1,
        PropertyGrid = 2,
        ReportExplorer = 4,
        ToolBox = 8,
        GroupAndSort = 16
    }
    internal enum EUDVisibility
    {
        Default,
        Visible,
        Hidden
    }
    public interface ICommandHandler
    {
        /// <summary>
        /// The ref parameter lets the handler tell its caller whether it handled the command.
        /// </summary>
        void HandleCommand(ReportCommand command, object[] args, ref bool handled);
        bool CanHandleCommand(ReportCommand command);
    }
    public interface IDesignControl
    {
        XRDesignPanel XRDesignPanel { get; set; }
    }
    public interface ISupportCommand
    {
        CommandID CommandID { get; }
    }
    /// <summary>
    /// Adds settable arguments to a command identified by CommandID.
    /// </summary>
    public interface ISupportCommandParameters : ISupportCommand
    {
        object[] Parameters { get; set; }
    }
    public interface ISupportReportCommand
    {
        ReportCommand Command { get; }
    }
    public enum ReportState
    {
        None,
        Opening,
        Opened,
        Changed,
        Saved
    }
    public enum XRDesignRibbonPageGroupKind
    {
        Report,
        Edit,
        Font,
        Alignment,
        SizeAndLayout,
        Zoom,
        View,
        HtmlNavigation
    }
}
namespace DevExpress.XtraReports.UserDesigner.Native
{
    public interface IUndoAction
    {
        void Undo();
        void Redo();
    }
    [Flags]
    public enum UndoActionKind
    {
        /// <summary>
        /// The kinds are powers of two, so they combine: ComponentChanging | ComponentChanged is 3.
        /// </summary>
        ComponentChanging = 1,
        ComponentChanged = 2,
        ComponentRemoved = 4,
        ComponentAdded = 8
    }
}
