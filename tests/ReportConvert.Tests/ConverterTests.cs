using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.XtraReports.UI;
using DorbeVo.DataDictionary;
using ReportConvert;
using Xunit;

public class ConverterTests
{
    const string Txr =
        "[LIBRARY]\r\n" +
        "  VERSION(1)\r\n" +
        "\r\n" +
        "[REPORTS]\r\n" +
        "Customers REPORT,AT(1000,1000,6000,9000)\r\n" +
        "  HEADER,AT(1000,1000,6000,500)\r\n" +
        "    STRING('Customer list'),AT(0,0,3000,200)\r\n" +
        "  END\r\n" +
        "  DETAIL,AT(1000,1500,6000,300)\r\n" +
        "    STRING(@s20),AT(0,0,2000,200),USE(Name)\r\n" +
        "  END\r\n" +
        "  END\r\n";

    [Fact]
    public void ConvertsATextLibraryIntoAReportLibrary()
    {
        string dir = Path.Combine(Path.GetTempPath(), "txr" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string dct = Path.Combine(dir, "SHOP.DCT");
        new DataDictionaryFile(dct);
        var user = new DataDictionaryUser(dct, false);
        var dd = (DDDataDictionary)user.DataDictionary;
        dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Name", 20 } }).Insert(1);
        dd.IsDirty = true;
        dd.Save();
        user.Close();
        string txr = Path.Combine(dir, "OLD.TXR");
        File.WriteAllText(txr, Txr);
        string newLib = null;

        Assert.True(new Converter().Convert(txr, dct, false, ref newLib));

        Assert.Equal(Path.Combine(dir, "OLD.repxl"), newLib);
        ReportLibrary lib = ReportLibrary.Load(newLib, null);
        Assert.Equal("Customers", lib.LibraryItems.Single().Name);
        XtraReport report;
        using (var ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(lib.LibraryItems[0].Report)))
            report = XtraReport.FromStream(ms, true);
        XRControl name = report.Bands[BandKind.Detail].Controls.Single();
        Assert.Equal("Table.Name", name.DataBindings["Text"].DataMember);
        Assert.Equal("@s20", name.DataBindings["Text"].FormatString);
        Assert.Equal("Customer list", report.Bands[BandKind.PageHeader].Controls.Single().Text);
    }

    [Fact]
    public void AReportViewBecomesTheReportsTableFromTheDictionary()
    {
        string dir = Path.Combine(Path.GetTempPath(), "txr" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string dct = Path.Combine(dir, "SHOP.DCT");
        new DataDictionaryFile(dct);
        var user = new DataDictionaryUser(dct, false);
        var dd = (DDDataDictionary)user.DataDictionary;
        dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Name", 20 } }).Insert(1);
        dd.IsDirty = true;
        dd.Save();
        user.Close();
        string txr = Path.Combine(dir, "OLD.TXR");
        File.WriteAllText(txr, Txr + "\r\n[REPORTVIEWS]\r\nCustomers VIEW(Customer)\r\n  END\r\n");
        string newLib = null;

        Assert.True(new Converter().Convert(txr, dct, false, ref newLib));

        Assert.Contains("name=\"Cus_x003A_Name\"", ReportLibrary.Load(newLib, null).LibraryItems.Single().Report);
    }

    [Fact]
    public void ANewDictionaryIsMadeFromTheLibrarysFiles()
    {
        string dir = Path.Combine(Path.GetTempPath(), "txr" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string txr = Path.Combine(dir, "SHOP.TXR");
        File.WriteAllText(txr, "[LIBRARY]\r\n  VERSION(1)\r\n\r\n[FILES]\r\n" +
            "Product FILE,DRIVER('TOPSPEED'),PRE(PRO),CREATE\r\nrecord RECORD\r\nName STRING(20)\r\nPrice DECIMAL(7,2)\r\n  END\r\n  END\r\n");
        string dct = Path.Combine(dir, "SHOP.DCT");
        string newLib = null;

        Assert.True(new Converter().Convert(txr, dct, true, ref newLib));

        var user = new DataDictionaryUser(dct, true);
        Assert.Equal(new[] { "Name", "Price" }, ((DDDataDictionary)user.DataDictionary).Tables.Find("Product").Fields.Select(f => f.Label));
        user.Close();
    }
}
