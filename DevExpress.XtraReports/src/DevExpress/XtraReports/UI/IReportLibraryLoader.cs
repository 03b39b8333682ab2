/*
 * Loads a ReportLibrary from a named file for an owner window and gives a description.
 */
using System.Windows.Forms;
namespace DevExpress.XtraReports.UI
{
    public interface IReportLibraryLoader
    {
        ReportLibrary LoadLibrary(string filename, IWin32Window owner);
        string GetDescription();
    }
}
