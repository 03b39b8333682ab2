/*
 * Drives the report library explorer and design panel as real Windows Forms controls. A helper
 * puts them together on a shown form, and each test opens a library report through the explorer,
 * then checks the tree, the panel's text view and how both follow the library. Results are read
 * from child controls found by type with Single, so each check expects exactly one such control.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UserDesigner;
using Xunit;

public class LibraryExplorerTests
{
    // the library explorer, the designer panel and its manager on a shown form, as a host joins them
    static LibraryExplorerDockPanel Explorer(Form form, ReportLibrary lib, out ReportLibraryManager manager)
    {
        var panel = new XRDesignPanel { Dock = DockStyle.Fill };
        manager = new ReportLibraryManager { XRDesignPanel = panel };
        form.Controls.Add(panel);
        var dock = new LibraryExplorerDockPanel(new DockManager(form), DockingStyle.Left) { ReportLibraryManager = manager };
        form.Show();
        manager.ReportLibrary = lib;
        return dock;
    }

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
            ReportLibraryManager manager;
            var dock = Explorer(form, lib, out manager);
            var panel = manager.XRDesignPanel;

            // the designer opens a report of the library with its name ready to edit
            Assert.True(dock.Init(lib.LibraryItems[0]));
            var tree = dock.Controls.OfType<LibraryExplorerControl>().Single().Controls.OfType<LibraryExplorerTreeView>().Single();
            // The nodes follow the order in which the reports were added to the library.
            Assert.Equal(new[] { "Invoices", "Customers" }, tree.RootLibraryNode.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal("Invoices", panel.Report.Name);
            // The panel shows the report as text, which must include the header label. The tree's
            // inline editor holds the report name ready for renaming.
            Assert.Contains("Invoice list", panel.Controls.OfType<TextBox>().Single().Text);
            Assert.Equal("Invoices", tree.Controls.OfType<TextBoxEditor>().Single().Text);

            // Copy then paste adds a third library item. Renaming that item must update its node
            // straight away, without reopening the explorer.
            manager.CopyReport(lib.LibraryItems[1]);
            manager.PasteReport();
            Assert.Equal(3, tree.RootLibraryNode.Nodes.Count);
            lib.LibraryItems[2].Name = "Clients";
            Assert.Equal("Clients", tree.RootLibraryNode.Nodes[2].Text);
        }
    }

    [Fact]
    public void OpensAReportOfSeveralPagesPageAfterPage()
    {
        var data = new DataSet();
        var towns = data.Tables.Add("Towns");
        towns.Columns.Add("Name");
        foreach (var town in new[] { "Aston", "Berwick", "Crewe" })
            towns.Rows.Add(town);
        // a page holds two details of 400 (1100 less the margins of 100): Crewe goes on page 2
        var report = new XtraReport { Name = "Towns", DataSource = data };
        var detail = new DetailBand { Height = 400 };
        var name = new XRLabel();
        name.DataBindings.Add("Text", null, "Towns.Name", "");
        detail.Controls.Add(name);
        report.Bands.Add(detail);
        var lib = new ReportLibrary();
        lib.AddReport(report);

        using (var form = new Form())
        {
            ReportLibraryManager manager;
            var dock = Explorer(form, lib, out manager);
            var panel = manager.XRDesignPanel;

            // an error box of a failed opening is closed, so that the test fails rather than waits
            var timer = new Timer { Interval = 500 };
            // A Windows Forms timer ticks on the UI thread, and a modal box's own message loop
            // keeps it ticking, so any extra form gets closed within 500 ms.
            timer.Tick += delegate { foreach (var box in Application.OpenForms.OfType<Form>().Where(f => f != form).ToList()) box.Close(); };
            timer.Start();
            Assert.True(dock.Init(lib.LibraryItems[0]));
            // Disposing stops the timer, so it cannot close forms during the checks below.
            timer.Dispose();
            // Carriage returns are dropped so that only line breaks count. The form-feed line is
            // the page break, leaving Crewe alone on page 2.
            Assert.Equal("Aston\nBerwick\n\f\nCrewe\n", panel.Controls.OfType<TextBox>().Single().Text.Replace("\r", ""));
        }
    }
}
