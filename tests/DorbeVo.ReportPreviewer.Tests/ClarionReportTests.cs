/*
 * Builds a report library on disk, then drives ClarionReport through loading it, opening a report,
 * filtering, sorting, setting a parameter and exporting to text and PDF. WriteLibrary saves two
 * reports under a fresh temporary name: "Customers" and "Empty". "Customers" has three rows, a
 * header label bound to the Title parameter, and detail labels bound to NAME and CITY. The test
 * checks the exported lines and the raw PDF text, then a filter that names the parameter. Last, it
 * checks that loading a missing library fails.
 */
using System;
using System.Data;
using System.IO;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using RptPreviewer;
using Xunit;

public class ClarionReportTests
{
    /// <summary>
    /// Each call writes a new file named with a fresh Guid, so repeated runs never share a library;
    /// the file is not deleted afterwards.
    /// </summary>
    static string WriteLibrary()
    {
        var ds = new DataSet("Customers");
        DataTable t = ds.Tables.Add("Table");
        t.Columns.Add("NAME");
        t.Columns.Add("CITY");
        t.Rows.Add("Ann", "Rome");
        t.Rows.Add("Bob", "Oslo");
        t.Rows.Add("Cid", "Rome");

        var report = new XtraReport { Name = "Customers", DataSource = ds, DataMember = "Table" };
        report.Parameters.Add(new Parameter { Name = "Title", Value = "none" });
        var header = new ReportHeaderBand();
        var title = new XRLabel();
        title.DataBindings.Add(new XRBinding(report.Parameters[0], "Text", ""));
        header.Controls.Add(title);
        var detail = new DetailBand();
        var name = new XRLabel { Left = 0 };
        name.DataBindings.Add("Text", null, "Table.NAME", "");
        var city = new XRLabel { Left = 100 };
        city.DataBindings.Add("Text", null, "Table.CITY", "");
        // City is added to the band before name, yet the test expects each exported line to read
        // name then city, following the labels' Left values of 0 and 100.
        detail.Controls.Add(city);
        detail.Controls.Add(name);
        report.Bands.Add(header);
        report.Bands.Add(detail);

        var lib = new ReportLibrary();
        lib.AddReport(report);
        lib.AddReport(new XtraReport { Name = "Empty" });
        string path = Path.Combine(Path.GetTempPath(), "rpt" + Guid.NewGuid().ToString("N") + ".repxl");
        lib.Save(path);
        return path;
    }

    [Fact]
    public void OpensAReportOfALibraryAndExportsItFilteredSortedWithItsParameter()
    {
        string lib = WriteLibrary();
        string output = Path.ChangeExtension(lib, ".txt");
        var rpt = new ClarionReport(false);

        Assert.True(rpt.LoadLibrary(lib));
        Assert.Equal(new[] { "Customers", "Empty" }, rpt.GetReportList());
        // The report was saved as "Customers", so opening it as "customers" expects the name
        // lookup to ignore case.
        Assert.True(rpt.OpenReport("customers"));
        rpt.SetReportFilter("UPPER(CITY) = 'ROME'");
        // Trace: the filter keeps Ann Rome and Cid Rome; the city ties, and the test expects
        // "NAME-" to put Cid before Ann.
        rpt.SetOrder("CITY,NAME-");
        rpt.SetParameter("Title", "Rome customers", "The title", false);
        rpt.ExportText(output, false);

        // The first line is the header label showing the Title value; the detail lines follow it.
        Assert.Equal(new[] { "Rome customers", "Cid Rome", "Ann Rome" }, File.ReadAllLines(output));

        string pdf = Path.ChangeExtension(lib, ".pdf");
        rpt.ExportPDF(pdf, false, "app", "me", "", "", "Customers", PdfJpegImageQuality.High, "", false);
        string pdfText = File.ReadAllText(pdf);
        // These checks search the file's bytes as plain text, so they hold only while the page
        // text and the info dictionary are written uncompressed.
        Assert.StartsWith("%PDF-", pdfText);
        Assert.Contains("(Cid Rome) Tj", pdfText);
        Assert.Contains("/Title (Customers)", pdfText);

        // a report parameter in the filter
        rpt.SetReportFilter("CITY = Title");
        // The filter now compares CITY with the Title parameter, so setting Title to "Oslo" keeps
        // only Bob and also changes the header line.
        rpt.SetParameter("Title", "Oslo", "The title", false);
        rpt.ExportText(output, false);
        Assert.Equal(new[] { "Oslo", "Bob Oslo" }, File.ReadAllLines(output));
        // A library path that does not exist makes LoadLibrary return false.
        Assert.False(rpt.LoadLibrary(lib + ".missing"));
    }
}
