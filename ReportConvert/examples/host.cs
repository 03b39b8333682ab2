// Converts shop.txr (its dictionary made from its [FILES]) and prints the report ByCity.
using System.IO;
class Host
{
    static void Main()
    {
        string lib = null;
        new ReportConvert.Converter().Convert(Path.GetFullPath("shop.txr"), Path.GetFullPath("SHOP.DCT"), true, ref lib);
        var rpt = new RptPreviewer.ClarionReport(false);
        rpt.LoadLibrary(lib);
        rpt.OpenReport("ByCity");
        rpt.SetParameter("Title", "Products by city", "Title", false);
        rpt.ExportText("bycity.txt", false);
        rpt.ExportCSV("bycity.csv", false);
        rpt.ExportHTML("bycity.html", false);
        rpt.ExportPDF("bycity.pdf", false);
        rpt.PreviewReport();
    }
}
