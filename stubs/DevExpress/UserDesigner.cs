// Stand-in for the end-user designer of the report library (DevExpress.XtraReports.UserDesigner):
// the designer panel and its command list, as far as the project's designer types name them.
using System.Windows.Forms;

namespace DevExpress.XtraReports.UserDesigner
{
    public enum ReportCommand
    {
        None
    }

    /// <summary>The panel that hosts the report being designed.</summary>
    public class XRDesignPanel : Panel
    {
    }
}
