/*
 * Declares the event delegate types for report elements, the end-user designer, its toolbox and
 * the serializer. Each takes the raising object as sender plus a matching event-arguments type, so
 * a handler must be a void method of exactly that two-parameter shape. The delegates hold no state
 * and need no call order; they only fix signatures.
 */
namespace DevExpress.XtraReports.UI
{
    public delegate void BandEventHandler(object sender, BandEventArgs e);
    public delegate void BeforeRenderEventHandler(object sender, BeforeRenderEventArgs e);
    public delegate void ChangeEventHandler(object sender, ChangeEventArgs e);
    public delegate void DataSourceRowEventHandler(object sender, DataSourceRowEventArgs e);
    public delegate void DrawEventHandler(object sender, DrawEventArgs e);
    public delegate void GetValueEventHandler(object sender, GetValueEventArgs e);
    public delegate void HtmlEventHandler(object sender, HtmlEventArgs e);
    public delegate void PreviewMouseEventHandler(object sender, PreviewMouseEventArgs e);
    public delegate void PrintOnPageEventHandler(object sender, PrintOnPageEventArgs e);
    public delegate void SummaryGetResultHandler(object sender, SummaryGetResultEventArgs e);
    public delegate void TextFormatEventHandler(object sender, TextFormatEventArgs e);
}
namespace DevExpress.XtraReports.UserDesigner
{
    /// <summary>
    /// Being internal, this delegate type can only be used for events and handlers inside this
    /// assembly.
    /// </summary>
    internal delegate void CommandIDEventHandler(object sender, CommandIDEventArgs e);
    public delegate void DesignerLoadedEventHandler(object sender, DesignerLoadedEventArgs e);
    /// <summary>
    /// The second parameter is named eventArgs rather than e, which does not affect callers that
    /// pass arguments by position.
    /// </summary>
    public delegate void ReportLibraryItemEventHandler(object sender, ReportLibraryItemEventArgs eventArgs);
    public delegate void FilterControlPropertiesEventHandler(object sender, FilterControlPropertiesEventArgs e);
    public delegate void ReportStateEventHandler(object sender, ReportStateEventArgs e);
}
namespace DevExpress.XtraReports.UserDesigner.Native
{
    public delegate void ToolboxEventHandler(object sender, ToolboxEventArgs e);
}
namespace DevExpress.XtraReports.Serialization
{
    public delegate void XRSerializerEventHandler(object sender, XRSerializerEventArgs e);
}
