using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UserDesigner;
using Xunit;

public class LibraryExplorerTests
{
    [Fact]
    public void ListsTheLibraryOpensAReportAndFollowsLibraryChanges()
    {
        var lib = new ReportLibrary();
        var report = new XtraReport { Name = "Invoices" };
        var header = new ReportHeaderBand();
        header.Controls.Add(new XRLabel { Text = "Invoice list" });
        report.Bands.Add(header);
        lib.AddReport(report);
        lib.AddReport(new XtraReport { Name = "Customers" });

        using (var form = new Form())
        {
            var panel = new XRDesignPanel { Dock = DockStyle.Fill };
            var manager = new ReportLibraryManager { XRDesignPanel = panel };
            var explorer = new LibraryExplorerControl { ReportLibraryManager = manager, Dock = DockStyle.Left };
            form.Controls.Add(panel);
            form.Controls.Add(explorer);
            form.Show();
            manager.ReportLibrary = lib;

            var tree = explorer.Controls.OfType<LibraryExplorerTreeView>().Single();
            Assert.Equal(new[] { "Invoices", "Customers" }, tree.RootLibraryNode.Nodes.Cast<TreeNode>().Select(n => n.Text));

            explorer.SelectReportLibraryItem(lib.LibraryItems[0]);
            explorer.OpenSelectedItem();
            Assert.Equal("Invoices", panel.Report.Name);
            Assert.Contains("Invoice list", panel.Controls.OfType<TextBox>().Single().Text);

            manager.CopyReport(lib.LibraryItems[1]);
            manager.PasteReport();
            Assert.Equal(3, tree.RootLibraryNode.Nodes.Count);
            lib.LibraryItems[2].Name = "Clients";
            Assert.Equal("Clients", tree.RootLibraryNode.Nodes[2].Text);
        }
    }
}
