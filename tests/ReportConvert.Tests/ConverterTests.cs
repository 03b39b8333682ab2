/*
 * Checks that the converter turns a text report library into a report library file and that the
 * converted reports behave as the text describes. The first tests build a dictionary, write a
 * library text next to it, call Converter.Convert and read the resulting .repxl, or the dictionary
 * written from the library's [FILES], back to inspect bands, bindings, paper, totals and fonts.
 * The printing tests compile and run a small program with clc to fill a data file, convert a
 * library over it, open the first report through ClarionReport and compare its text export line by
 * line. The last two tests drive the wizard's modal dialogs from a WinForms timer, which ticks
 * inside the modal message loop while PerformClick is blocked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraReports.Design;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UserDesigner;
using DorbeVo.DataDictionary;
using ReportConvert;
using RWClasses;
using Xunit;

/// <summary>
/// Each test works in its own GUID-named temporary folder, so dictionaries, data files and outputs
/// of different tests never meet.
/// </summary>
public class ConverterTests
{
    const string Txr =
        "[LIBRARY]\r\n" +
        "  VERSION(1)\r\n" +
        "\r\n" +
        "[REPORTS]\r\n" +
        "Customers REPORT,AT(1000,1000,6000,9000),PAPER(9),MARGINS(500,600,700,800),LANDSCAPE\r\n" +
        "  HEADER,AT(1000,1000,6000,500)\r\n" +
        "    STRING('Customer list'),AT(0,0,3000,200)\r\n" +
        "  END\r\n" +
        "  DETAIL,AT(1000,1500,6000,300)\r\n" +
        "    STRING(@s20),AT(0,0,2000,200),USE(Name)\r\n" +
        "  END\r\n" +
        "  END\r\n";

    // A new dictionary SHOP.DCT in a folder of its own, with the table Customer(Name).
    static string CustomerDictionary(out string dir)
    {
        // The dictionary, the library text and the converter's output all live in this folder, so
        // the output's path can be predicted from the text's path.
        dir = Path.Combine(Path.GetTempPath(), "txr" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string dct = Path.Combine(dir, "SHOP.DCT");
        // The object is discarded; only its effect on the path matters before DataDictionaryUser
        // opens the same file.
        new DataDictionaryFile(dct);
        var user = new DataDictionaryUser(dct, false);
        var dd = (DDDataDictionary)user.DataDictionary;
        // One table driven by TOPSPEED with a single field Name of length 20, the field the
        // reports bind to.
        dd.AddTable("Customer", "TOPSPEED", "", new Dictionary<string, uint> { { "Name", 20 } }).Insert(1);
        dd.IsDirty = true;
        dd.Save();
        // Closed before returning, so the converter opens the dictionary file afresh.
        user.Close();
        return dct;
    }

    [Fact]
    public void ConvertsATextLibraryIntoAReportLibrary()
    {
        string dir, dct = CustomerDictionary(out dir);
        string txr = Path.Combine(dir, "OLD.TXR");
        File.WriteAllText(txr, Txr);
        string newLib = null;

        // False here, with the dictionary already made; the tests that pass true have no
        // dictionary and let the converter write one from the text's [FILES].
        Assert.True(new Converter().Convert(txr, dct, false, ref newLib));

        // The output takes the text's name and folder with the .repxl extension: OLD.TXR gives
        // OLD.repxl.
        Assert.Equal(Path.Combine(dir, "OLD.repxl"), newLib);
        ReportLibrary lib = ReportLibrary.Load(newLib, null);
        Assert.Equal("Customers", lib.LibraryItems.Single().Name);
        XtraReport report;
        // A library item holds its layout as a string, so it is turned into UTF-8 bytes for
        // XtraReport.FromStream.
        using (var ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(lib.LibraryItems[0].Report)))
            report = XtraReport.FromStream(ms, true);
        XRControl name = report.Bands[BandKind.Detail].Controls.Single();
        // USE(Name) binds to Table.Name, and the Clarion picture is carried over unchanged as the
        // format string.
        Assert.Equal("Table.Name", name.DataBindings["Text"].DataMember);
        Assert.Equal("@s20", name.DataBindings["Text"].FormatString);
        Assert.Equal("Customer list", report.Bands[BandKind.PageHeader].Controls.Single().Text);
        Assert.Equal(System.Drawing.Printing.PaperKind.A4, report.PaperKind);
        // MARGINS(500,600,700,800) lands as left 50, top 60, right 70, bottom 80: each value
        // divided by ten, with the second and third swapped into Margins' left, right, top, bottom
        // order.
        Assert.Equal(new System.Drawing.Printing.Margins(50, 70, 60, 80), report.Margins);
        // an A4 page, turned, and the PDF printed on it within the margins
        Assert.Equal(new object[] { true, 1169, 827 }, new object[] { report.Landscape, report.PageWidth, report.PageHeight });
        report.ExportToPdf(Path.Combine(dir, "OLD.pdf"));
        string pdf = File.ReadAllText(Path.Combine(dir, "OLD.pdf"));
        // The landscape page of 1169 by 827 hundredths of an inch is 841 by 595 points in the PDF.
        Assert.Contains("/MediaBox [0 0 841 595]", pdf);
        // 36 points is half an inch, the left margin of 50 hundredths, so the first text starts at
        // the margin.
        Assert.Contains(" 36 542 Td", pdf);
    }

    [Fact]
    public void AReportViewBecomesTheReportsTableFromTheDictionary()
    {
        string dir, dct = CustomerDictionary(out dir);
        string txr = Path.Combine(dir, "OLD.TXR");
        // The view names the dictionary's table Customer for the report Customers.
        File.WriteAllText(txr, Txr + "\r\n[REPORTVIEWS]\r\nCustomers VIEW(Customer)\r\n  END\r\n");
        string newLib = null;

        Assert.True(new Converter().Convert(txr, dct, false, ref newLib));

        // The field appears named Cus, a colon and its label; the serialized layout writes the
        // colon as _x003A_, the XmlConvert form.
        Assert.Contains("name=\"Cus_x003A_Name\"", ReportLibrary.Load(newLib, null).LibraryItems.Single().Report);
    }

    [Fact]
    public void ANewDictionaryIsMadeFromTheLibrarysFiles()
    {
        string dir = Path.Combine(Path.GetTempPath(), "txr" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string txr = Path.Combine(dir, "SHOP.TXR");
        // Product's record holds a nested RECORD named inner between Name and Price.
        File.WriteAllText(txr, "[LIBRARY]\r\n  VERSION(1)\r\n\r\n[FILES]\r\n" +
            "Product FILE,DRIVER('TOPSPEED'),PRE(PRO),CREATE\r\nrecord RECORD\r\nName STRING(20)\r\ninner RECORD\r\nCity STRING(20)\r\n  END\r\nPrice DECIMAL(7,2)\r\n  END\r\n  END\r\n");
        string dct = Path.Combine(dir, "SHOP.DCT");
        string newLib = null;

        // True because SHOP.DCT does not exist yet; the converter writes it from [FILES].
        Assert.True(new Converter().Convert(txr, dct, true, ref newLib));

        var user = new DataDictionaryUser(dct, true);
        // a nested RECORD's fields join the record, and the fields after it follow
        Assert.Equal(new[] { "Name", "City", "Price" }, ((DDDataDictionary)user.DataDictionary).Tables.Find("Product").Fields.Select(f => f.Label));
        user.Close();
    }

    [Fact]
    public void ATotalWithPageOrResetRunsOverThePageOrItsBreak()
    {
        string dir, dct = CustomerDictionary(out dir);
        string txr = Path.Combine(dir, "OLD.TXR");
        // PerPage counts under PAGE, PerBreak counts under RESET(Brk); the footer inside
        // BREAK(Name) shows PerBreak and the footer after the break shows PerPage.
        File.WriteAllText(txr, string.Join("\r\n", "[LIBRARY]", "  VERSION(1)", "", "[REPORTS]", "Customers REPORT,AT(1000,1000,6000,9000)",
            "PerPage TOTAL(@n3),USE(Name),CNT,PAGE", "PerBreak TOTAL(@n3),USE(Name),CNT,RESET(Brk)",
            "Brk BREAK(Name)", "  DETAIL,AT(0,0,6000,300)", "  END", "  FOOTER,AT(0,0,6000,300)", "    STRING(@n3),AT(0,0,500,200),USE(PerBreak)", "  END", "  END",
            "  FOOTER,AT(0,10000,6000,300)", "    STRING(@n3),AT(0,0,500,200),USE(PerPage)", "  END", "  END", ""));
        string newLib = null;

        Assert.True(new Converter().Convert(txr, dct, false, ref newLib));

        XtraReport report;
        using (var ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(ReportLibrary.Load(newLib, null).LibraryItems[0].Report)))
            report = XtraReport.FromStream(ms, true);
        // The footer outside the break becomes the page footer, and its total runs over the page.
        Assert.Equal(SummaryRunning.Page, ((XRLabel)report.Bands[BandKind.PageFooter].Controls.Single()).Summary.Running);
        // The footer inside the break becomes the group footer, and RESET makes its total run over
        // the group.
        Assert.Equal(SummaryRunning.Group, ((XRLabel)report.Bands[BandKind.GroupFooter].Controls.Single()).Summary.Running);
    }

    [Fact]
    public void AKeylessReportBracketABlankLineInABandAndTrailingSpacesConvertAndNormalWeightsStayRegular()
    {
        string dir, dct = CustomerDictionary(out dir);
        string txr = Path.Combine(dir, "OLD.TXR");
        // REPORT() has empty brackets, a blank line sits between two controls of the detail, the
        // last END carries trailing spaces, and the three fonts differ only in weight.
        File.WriteAllText(txr, string.Join("\r\n", "[LIBRARY]", "  VERSION(1)", "", "[REPORTS]", "Customers REPORT(),AT(1000,1000,6000,9000)",
            "  DETAIL,AT(1000,1500,6000,300)", "    STRING('Plain'),AT(0,0,2000,200),FONT('Arial',10,,400)", "",
            "    STRING('Semi'),AT(2000,0,2000,200),FONT('Arial',10,,600)", "    STRING('Strong'),AT(4000,0,2000,200),FONT('Arial',10,,700)", "  END", "  END  "));
        string newLib = null;

        Assert.True(new Converter().Convert(txr, dct, false, ref newLib));

        XtraReport report;
        using (var ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(ReportLibrary.Load(newLib, null).LibraryItems.Single().Report)))
            report = XtraReport.FromStream(ms, true);
        Assert.Equal(new[] { "Plain", "Semi", "Strong" }, report.Bands[BandKind.Detail].Controls.Cast<XRControl>().Select(c => c.Text));
        // the controls' fonts: only a weight of 700 or more is bold
        Assert.Equal(new[] { false, false, true }, new[] { 400, 600, 700 }.Select(w => new ReportConvert.TxrParser.FontInfo { Style = w }.ToFont().Bold));
    }

    // the table's data file, written by a program compiled with clc
    static void WriteCustomers(string dir, string first, string second)
    {
        // The program creates Customer.TPS in the folder and adds two records with the names
        // given.
        File.WriteAllText(Path.Combine(dir, "prog.cln"), string.Join("\r\n", "  PROGRAM", "  MAP", "  END",
            "Customer FILE,DRIVER('TOPSPEED'),NAME('Customer.TPS'),PRE(CUS),CREATE", "record RECORD", "Name CLASTRING(20)", "  END", "  END",
            "  CODE", "  CREATE(Customer)", "  OPEN(Customer)", "  CUS:Name = '" + first + "'", "  ADD(Customer)", "  CUS:Name = '" + second + "'", "  ADD(Customer)", "  CLOSE(Customer)", ""));
        string bin = AppDomain.CurrentDomain.BaseDirectory;
        // The compiler sits five levels above the test output, in the build configuration folder
        // named by the output folder's parent.
        Run(Path.Combine(bin, "../../../../../DorbeVo.Clarion.Compiler/clc/bin", new DirectoryInfo(bin).Parent.Name, "net48/clc.exe"), "prog.cln", dir);
        // Run with the folder as working directory, so the data file is written beside the
        // dictionary.
        Run(Path.Combine(dir, "prog.exe"), "", dir);
    }

    static void Run(string exe, string args, string dir)
    {
        var psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false, WorkingDirectory = dir };
        // Lets mono find, in the test output folder, the assemblies the compiled program loads.
        psi.EnvironmentVariables["MONO_PATH"] = AppDomain.CurrentDomain.BaseDirectory;
        using (var p = System.Diagnostics.Process.Start(psi))
            p.WaitForExit();
    }

    // The first report of these reports and views opened by ClarionReport, converted with Product of
    // [FILES] over its data file, written by a program compiled with clc (Plum 110.50, Fig 0.75, Apple 12.50).
    static RptPreviewer.ClarionReport Open(params string[] reportsAndViews)
    {
        string dir = Path.Combine(Path.GetTempPath(), "txr" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string txr = Path.Combine(dir, "SHOP.TXR");
        File.WriteAllText(txr, string.Join("\r\n", new[] { "[LIBRARY]", "  VERSION(1)", "", "[FILES]",
            "Product FILE,DRIVER('TOPSPEED'),PRE(PRO),CREATE", "record RECORD", "Name STRING(20)", "Price DECIMAL(7,2)", "  END", "  END", "" }.Concat(reportsAndViews)));
        // Same record layout as the [FILES] entry, so the converted dictionary reads the file this
        // program writes: three products, Plum, Fig and Apple.
        File.WriteAllText(Path.Combine(dir, "prog.cln"), string.Join("\r\n", "  PROGRAM", "  MAP", "  END",
            "Product FILE,DRIVER('TOPSPEED'),NAME('Product.TPS'),PRE(PRO),CREATE", "record RECORD", "Name CLASTRING(20)", "Price CLADECIMAL(7,2)", "  END", "  END",
            "  CODE", "  CREATE(Product)", "  OPEN(Product)", "  PRO:Name = 'Plum'", "  PRO:Price = 110.5", "  ADD(Product)",
            "  PRO:Name = 'Fig'", "  PRO:Price = 0.75", "  ADD(Product)", "  PRO:Name = 'Apple'", "  PRO:Price = 12.5", "  ADD(Product)", "  CLOSE(Product)", ""));
        string bin = AppDomain.CurrentDomain.BaseDirectory;
        Run(Path.Combine(bin, "../../../../../DorbeVo.Clarion.Compiler/clc/bin", new DirectoryInfo(bin).Parent.Name, "net48/clc.exe"), "prog.cln", dir);
        Run(Path.Combine(dir, "prog.exe"), "", dir);
        string newLib = null;

        // True: the dictionary SHOP.DCT is written from [FILES] before the reports are converted.
        Assert.True(new Converter().Convert(txr, Path.Combine(dir, "SHOP.DCT"), true, ref newLib));

        var report = new RptPreviewer.ClarionReport(false);
        report.LoadLibrary(newLib);
        // Index 0: the first report of the converted library.
        report.OpenReport(0);
        return report;
    }

    static string[] Print(RptPreviewer.ClarionReport report)
    {
        string output = Path.GetTempFileName();
        // The export goes to a new temporary file, whose lines are the printed report.
        report.ExportText(output, false);
        return File.ReadAllLines(output);
    }

    [Fact]
    public void AConvertedReportPrintsTheRecordsOfItsViewsDataFile()
    {
        // FILTER drops Fig at 0.75; each group prints its header price, the detail and the running
        // Total, so the second footer shows 12.50 + 110.50 = 123.00, as does the page footer.
        string[] lines = Print(Open("[REPORTS]", "Products REPORT,AT(1000,1000,6000,9000)", "Total TOTAL(@n10.2),USE(PRO:Price),SUM",
            "Brk BREAK(PRO:Price)", "  HEADER,AT(0,0,6000,300)", "    STRING(@n10.2),AT(2000,0,1000,200),USE(PRO:Price)", "  END", "  DETAIL,AT(0,0,6000,300)", "    STRING(@s20),AT(0,0,2000,200),USE(PRO:Name)", "    STRING(@n10.2),AT(2000,0,1000,200),USE(PRO:Price)", "  END",
            "  FOOTER,AT(0,0,6000,300)", "    STRING(@n10.2),AT(2000,0,1000,200),USE(Total)", "  END", "  END",
            "  FOOTER,AT(0,10000,6000,300)", "    STRING(@n10.2),AT(2000,0,1000,200),USE(Total)", "  END", "  END", "",
            "[REPORTVIEWS]", "Products VIEW(Product),FILTER('PRO:Price > 1'),ORDER('PRO:Name')", "  END", ""));

        // groups in the order of the prices' numbers; a total without RESET runs on over the breaks
        Assert.Equal(new[] { "     12.50", "Apple      12.50", "     12.50", "    110.50", "Plum     110.50", "    123.00", "    123.00" }, lines);
    }

    [Fact]
    public void ARuntimeParametersValueOrTheValueSetPrintsAndFiltersTheView()
    {
        // In a Clarion string << stands for a single <, so the view keeps products under MaxPrice,
        // 20 by its VALUE.
        var report = Open("[REPORTS]", "Products REPORT,AT(1000,1000,6000,9000)", "MaxPrice RUNTIME(@n10.2),VALUE('20')",
            "  HEADER,AT(0,0,6000,300)", "    STRING(@n10.2),AT(0,0,1000,200),USE(MaxPrice)", "    STRING(@n3),AT(5000,0,500,200),PAGENO", "  END",
            "  DETAIL,AT(0,0,6000,300)", "    STRING(@s20),AT(0,0,2000,200),USE(PRO:Name)", "  END", "  END", "",
            "[REPORTVIEWS]", "Products VIEW(Product),FILTER('PRO:Price << MaxPrice'),ORDER('PRO:Name')", "  END", "");

        // Apple 12.50 and Fig 0.75 are under 20; the header also shows PAGENO, 1.
        Assert.Equal(new[] { "     20.00 1", "Apple", "Fig" }, Print(report));
        report.SetParameter("MaxPrice", 200, "", false);
        // At 200 Plum at 110.50 passes as well.
        Assert.Equal(new[] { "    200.00 1", "Apple", "Fig", "Plum" }, Print(report));
    }

    [Fact]
    public void TwoReportsTakingTurnsEachFilterByTheirOwnParametersAndRecords()
    {
        // With MinPrice at its VALUE of 1, Apple 12.50 and Plum 110.50 pass and Fig 0.75 does not.
        string[] lines = { "[REPORTS]", "Products REPORT,AT(1000,1000,6000,9000)", "MinPrice RUNTIME(@n10.2),VALUE('1')",
            "  HEADER,AT(0,0,6000,300)", "    STRING(@n10.2),AT(0,0,1000,200),USE(MinPrice)", "  END",
            "  DETAIL,AT(0,0,6000,300)", "    STRING(@s20),AT(0,0,2000,200),USE(PRO:Name)", "  END", "  END", "",
            "[REPORTVIEWS]", "Products VIEW(Product),FILTER('PRO:Price > MinPrice'),ORDER('PRO:Name')", "  END", "" };
        var r1 = Open(lines);
        r1.SetParameter("MinPrice", 50, "", false);
        Assert.Equal(new[] { "     50.00", "Plum" }, Print(r1));
        var r2 = Open(lines);
        Assert.Equal(new[] { "      1.00", "Apple", "Plum" }, Print(r2));

        // Printing r1 again after r2 was opened and printed still uses r1's 50, so the two reports
        // keep their parameters apart.
        Assert.Equal(new[] { "     50.00", "Plum" }, Print(r1));
    }

    [Fact]
    public void AConditionalAndALogicalFormulaPrintTheirValues()
    {
        // Tripled quotes put a quoted literal inside the quoted THEN and ELSE; Mid is a logical
        // value printed through @n3 and @s3.
        string[] lines = Print(Open("[REPORTS]", "Products REPORT,AT(1000,1000,6000,9000)",
            "Kind FORMULA(@s5),IF('PRO:Price > 10'),THEN('''dear'''),ELSE('''cheap''')", "Mid FORMULA(@n3),VALUE('PRO:Price > 1 and PRO:Price << 100')",
            "  DETAIL,AT(0,0,6000,300)", "    STRING(@s20),AT(0,0,2000,200),USE(PRO:Name)", "    STRING(@s5),AT(2000,0,500,200),USE(Kind)", "    STRING(@n3),AT(2500,0,500,200),USE(Mid)", "    STRING(@s3),AT(3000,0,500,200),USE(Mid)", "  END", "  END", "",
            "[REPORTVIEWS]", "Products VIEW(Product),ORDER('PRO:Name')", "  END", ""));

        // Apple 12.50 is over 10 and between 1 and 100; Fig 0.75 is cheap and under 1; Plum 110.50
        // is dear but not under 100.
        Assert.Equal(new[] { "Apple dear   1 1", "Fig cheap   0 0", "Plum dear   0 0" }, lines);
    }

    [Fact]
    public void APageHeadersFormulaAndFieldPrintOnTheFirstPage()
    {
        // TODAY() under @d6 prints as dd/MM/yyyy, and the header's field shows the first record by
        // ORDER, Apple.
        string[] lines = Print(Open("[REPORTS]", "Products REPORT,AT(1000,1000,6000,9000)", "Day FORMULA(@d6),VALUE('TODAY()')",
            "  HEADER,AT(0,0,6000,300)", "    STRING(@d6),AT(0,0,1000,200),USE(Day)", "    STRING(@s20),AT(1000,0,2000,200),USE(PRO:Name)", "  END",
            "  DETAIL,AT(0,0,6000,300)", "  END", "  END", "", "[REPORTVIEWS]", "Products VIEW(Product),ORDER('PRO:Name')", "  END", ""));

        Assert.Equal(DateTime.Today.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " Apple", lines[0]);
    }

    [Fact]
    public void AFormPrintsAtTheTopOfEachPageInItsRoom()
    {
        string[] lines = Print(Open("[REPORTS]", "Products REPORT,AT(1000,1000,6000,9000)", "  FORM,AT(0,0,6000,2000)", "    STRING('Letterhead'),AT(0,0,2000,200)", "  END",
            "  DETAIL,AT(0,0,6000,3000)", "    STRING(@s20),AT(0,0,2000,200),USE(PRO:Name)", "  END", "  END", "", "[REPORTVIEWS]", "Products VIEW(Product),ORDER('PRO:Name')", "  END", ""));

        // an A4 page less its margins leaves 969: the FORM's 200 and two details of 300
        Assert.Equal(new[] { "Letterhead", "Apple", "Fig", "\f", "Letterhead", "Plum" }, lines);
    }

    [Fact]
    public void TheWizardsDataSourceReadsTheFileOfTheTablePickedInItsDictionary()
    {
        string dir, dct = CustomerDictionary(out dir);
        WriteCustomers(dir, "Ann", "Bob");
        var runner = new XRWizardRunnerBase();
        var chosen = (NewXtraReportStandardBuilderWizard)runner.Wizard;
        // Reads the first column of the wizard's first table, trimmed because the fixed-length
        // names come padded.
        Func<string[]> names = () => chosen.Dataset.Tables[0].Rows.Cast<DataRow>().Select(r => r[0].ToString().Trim()).ToArray();

        // The schema dialog opens modally: a timer names the dictionary, its table and the filter and
        // presses OK, then closes whatever else opens (a message box).
        bool configured = false;
        string filter = "", first;
        using (var timer = new Timer { Interval = 100 })
        using (var wizard = new WizardForm { Page = new WizPageConfigClarion(runner) })
        {
            timer.Tick += delegate
            {
                // The newest modal form is the one the blocked PerformClick is waiting on.
                Form dlg = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dlg == null)
                    return;
                // After the dialog is configured, any later modal form is closed so the test can
                // go on.
                if (configured)
                {
                    dlg.Close();
                    return;
                }
                configured = true;
                // The first text box takes the dictionary path, the second the filter; every combo
                // box gets the table.
                dlg.Controls.OfType<TextBox>().First().Text = dct;
                foreach (ComboBox file in dlg.Controls.OfType<ComboBox>())
                    file.Text = "Customer";
                dlg.Controls.OfType<TextBox>().ElementAt(1).Text = filter;
                dlg.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            };
            wizard.Show();
            timer.Start();
            // The page's only SimpleButton opens the schema dialog modally; the timer fills it in
            // and presses OK.
            wizard.Page.Controls.OfType<SimpleButton>().Single().PerformClick();
            Button next = wizard.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().First(b => b.Text == "Next >");
            // Next reads the file into the wizard's dataset, giving Ann and Bob.
            next.PerformClick();
            first = string.Join(",", names());
            // the view changed in the dialog (the page keeps its adapter when asked) is read anew by the next Next
            configured = false;
            filter = "CUS:Name = 'Bob'";
            ((Clarion.Data.DynFileAdapter)chosen.DataAdapters[0]).ShowConfigDialog();
            next.PerformClick();
        }

        Assert.Equal("Ann,Bob", first);
        // After the second Next only Bob remains in the dataset.
        Assert.Equal(new[] { "Bob" }, names());
    }

    [Fact]
    public void TheLibraryExplorersNewReportWithTheWizardListsTheRowsOfTheFilePickedInTheDictionary()
    {
        string dir, dct = CustomerDictionary(out dir);
        WriteCustomers(dir, "Cy", "Di");
        var lib = new ReportLibrary();
        string[] lines;
        using (var timer = new Timer { Interval = 100 })
        using (var form = new Form())
        {
            var panel = new XRDesignPanel { Dock = DockStyle.Fill };
            var manager = new ReportLibraryManager { XRDesignPanel = panel };
            form.Controls.Add(panel);
            // The library explorer is docked in the form and driven by the same manager as the
            // design panel.
            var dock = new LibraryExplorerDockPanel(new DockManager(form), DockingStyle.Left) { ReportLibraryManager = manager };
            form.Show();
            manager.ReportLibrary = lib;
            // The wizard and its schema dialog open modally: a timer presses the page's button (once, posted),
            // names the dictionary and its table in the dialog and presses OK, then presses Finish.
            bool asked = false;
            timer.Tick += delegate
            {
                Form dlg = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dlg is SchemaDlg)
                {
                    dlg.Controls.OfType<TextBox>().First().Text = dct;
                    dlg.Controls.OfType<ComboBox>().Single().Text = "Customer";
                    dlg.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                }
                else if (dlg is WizardForm)
                {
                    Button finish = dlg.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().First(b => b.Text == "Finish");
                    if (finish.Enabled)
                        finish.PerformClick();
                    else if (!asked)
                        dlg.BeginInvoke((Action)((WizardForm)dlg).Page.Controls.OfType<SimpleButton>().Single().PerformClick);
                    asked = true;
                }
            };
            timer.Start();
            // Blocks while the wizard runs; when Finish is pressed it returns with one new item in
            // the library.
            dock.Controls.OfType<LibraryExplorerControl>().Single().ContextMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text == "Add with wizard").PerformClick();
            manager.OpenLibraryItemInEditor(lib.LibraryItems.Single());
            // The opened report's layout shows in the panel as a single text box whose lines are
            // compared.
            lines = panel.Controls.OfType<TextBox>().Single().Lines;
        }

        // Blank lines and padding are dropped before comparing with the two names written to the
        // file.
        Assert.Equal(new[] { "Cy", "Di" }, lines.Select(l => l.Trim()).Where(l => l.Length > 0));
    }
}
