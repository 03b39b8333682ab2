// Stand-in for the event data classes of the report library's events, named by the project's
// event handler delegates; only the library item event carries data the project reads.
using System;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UI
{
    public class BandEventArgs : EventArgs { }
    public class BeforeRenderEventArgs : EventArgs { }
    public class ChangeEventArgs : EventArgs { }
    public class DataSourceRowEventArgs : EventArgs { }
    public class DrawEventArgs : EventArgs { }
    public class GetValueEventArgs : EventArgs { }
    public class HtmlEventArgs : EventArgs { }
    public class PreviewMouseEventArgs : EventArgs { }
    public class PrintOnPageEventArgs : EventArgs { }
    public class SummaryGetResultEventArgs : EventArgs { }
    public class TextFormatEventArgs : EventArgs { }
}

namespace DevExpress.XtraReports.UserDesigner
{
    public class ReportLibraryItemEventArgs : EventArgs
    {
        public ReportLibraryItemEventArgs(ReportLibraryItem libraryItem)
        {
            LibraryItem = libraryItem;
        }

        public ReportLibraryItem LibraryItem { get; private set; }
    }

    internal class CommandIDEventArgs : EventArgs { }
    public class DesignerLoadedEventArgs : EventArgs { }
    public class FilterControlPropertiesEventArgs : EventArgs { }
    public class ReportStateEventArgs : EventArgs { }
}

namespace DevExpress.XtraReports.UserDesigner.Native
{
    public class ToolboxEventArgs : EventArgs { }
}

namespace DevExpress.XtraReports.Serialization
{
    public class XRSerializerEventArgs : EventArgs { }
}
