using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraReports.Native;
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
            form.Controls.Add(panel);
            var dock = new LibraryExplorerDockPanel(new DockManager(form), DockingStyle.Left) { ReportLibraryManager = manager };
            form.Show();
            manager.ReportLibrary = lib;

            // the designer opens a report of the library with its name ready to edit
            Assert.True(dock.Init(lib.LibraryItems[0]));
            var tree = dock.Controls.OfType<LibraryExplorerControl>().Single().Controls.OfType<LibraryExplorerTreeView>().Single();
            Assert.Equal(new[] { "Invoices", "Customers" }, tree.RootLibraryNode.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal("Invoices", panel.Report.Name);
            Assert.Contains("Invoice list", panel.Controls.OfType<TextBox>().Single().Text);
            Assert.Equal("Invoices", tree.Controls.OfType<TextBoxEditor>().Single().Text);

            manager.CopyReport(lib.LibraryItems[1]);
            manager.PasteReport();
            Assert.Equal(3, tree.RootLibraryNode.Nodes.Count);
            lib.LibraryItems[2].Name = "Clients";
            Assert.Equal("Clients", tree.RootLibraryNode.Nodes[2].Text);
        }
    }
}
