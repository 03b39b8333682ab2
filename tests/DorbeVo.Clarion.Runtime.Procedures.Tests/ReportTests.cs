/*
 * Each test builds a REPORT from band objects (HEADER, DETAIL, FOOTER) holding STRING controls,
 * placed with ClaAT in thousandths of an inch. The report's preview property points at a
 * PrintPreviewFileQueue, and a naming function makes each page a PNG file in a temporary folder.
 * The calls follow the generated-code order: OPEN, optional drawing into a band after SETTARGET,
 * PRINT of details, then CLOSE. The tests then load the page images and use Inked to check that
 * regions, converted from thousandths to pixels, hold dark pixels or stay blank.
 */
using System;
using System.Drawing;
using System.IO;
using Clarion;
using Clarion.Controls;
using Clarion.Controls.Reports;
using Clarion.Internal;
using Xunit;

namespace DorbeVo.Clarion.Runtime.Procedures.Tests
{
    // A REPORT built as generated code builds one, printed into preview page images.
    public class ReportTests
    {
        [Fact]
        public void TwentyDetailsMakeTwoPagesWithHeaderAndPageNumbers()
        {
            // A folder of its own for the page images, removed with its files in finally.
            string dir = Path.Combine(Path.GetTempPath(), "procs-report-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                ClaString customer = new ClaString(20);
                ClaString qty = new ClaString(6);
                REPORT report = new REPORT("Orders");
                HEADER header = new HEADER();
                STRING title = new STRING("Order list");
                DETAIL detail = new DETAIL();
                STRING customerString = new STRING(new CObjectPicture("@s20"));
                STRING qtyString = new STRING(new CObjectPicture("@n6"));
                FOOTER footer = new FOOTER();
                STRING pageNo = new STRING(new CObjectPicture("@n3"));
                // USE ties each STRING to its variable, so the value assigned before each PRINT is
                // what that detail shows.
                customerString.USE = customer;
                qtyString.USE = qty;
                report.ClaControls.Add(header);
                header.ClaControls.Add(title);
                report.ClaControls.Add(detail);
                detail.ClaControls.Add(customerString);
                detail.ClaControls.Add(qtyString);
                report.ClaControls.Add(footer);
                footer.ClaControls.Add(pageNo);
                // Thousandths of an inch: 4 inches of details, 0.3 inch a detail, so 13 a page.
                report.THOUS = true;
                // ClaAT is x, y, width, height: details fill page y 1000 to 5000, and 20 details
                // give 13 on page 1 and 7 on page 2.
                report.AT = new ClaAT(500, 1000, 7500, 4000);
                header.AT = new ClaAT(500, 400, 7500, 500);
                // Controls are placed relative to their band: the title at 0,0 of the header lands
                // at page 500,400, where the header check looks.
                title.AT = new ClaAT(0, 0, 3000, 250);
                detail.AT = new ClaAT(0, 0, 7500, 300);
                customerString.AT = new ClaAT(0, 0, 3000, 250);
                qtyString.AT = new ClaAT(3500, 0, 1000, 250);
                // The footer starts at 5200, below the detail area's end at 5000.
                footer.AT = new ClaAT(500, 5200, 7500, 400);
                pageNo.AT = new ClaAT(6000, 0, 1000, 250);
                pageNo.PAGENO = true;
                PrintPreviewFileQueue preview = new PrintPreviewFileQueue();
                report[(int)EProp.preview] = preview;
                // Called for each page; pages are numbered from 1, as the files page1.png and
                // page2.png read below show.
                report[(int)EProp.tempnamefunc] = (MetaNameProc)(page => Path.Combine(dir, "page" + page + ".png"));

                RTLProcs.OPEN(report);
                // A rule drawn into the header with the drawing built-ins.
                RTLProcs.SETTARGET(header);
                // Within the header the box covers y 300 to 400, so 700 to 800 on the page; its
                // span from 0 to 7000 covers page x 4000, the spot the rule check tests.
                RTLProcs.BOX(0, 300, 7000, 100, 0);
                // Targeting is reset so nothing later draws into the header.
                RTLProcs.SETTARGET((IClaControlContainer)null);
                for (int i = 1; i <= 20; i++)
                {
                    customer.AssignString("Customer " + i);
                    qty.AssignString((i * 10).ToString());
                    RTLProcs.PRINT(detail);
                }
                // The page images are read only after the report is closed.
                RTLProcs.CLOSE(report);

                Assert.Equal(2, preview.__RECORDS());
                using (Bitmap page1 = new Bitmap(Path.Combine(dir, "page1.png")))
                using (Bitmap page2 = new Bitmap(Path.Combine(dir, "page2.png")))
                {
                    float dpi = page1.HorizontalResolution;
                    // Converts thousandths of an inch to pixels, e.g. 500 at 96 dpi gives 48.
                    Func<int, int> px = thou => (int)(thou * dpi / 1000);
                    foreach (Bitmap page in new[] { page1, page2 })
                    {
                        Assert.True(Inked(page, new Rectangle(px(500), px(400), px(3000), px(250))), "header");
                        // 6500 is the footer's 500 plus the page number's 6000; 5200 is the
                        // footer's top.
                        Assert.True(Inked(page, new Rectangle(px(6500), px(5200), px(1000), px(250))), "page number");
                        Assert.True(Inked(page, new Rectangle(px(500), px(1000), px(3000), px(250))), "first detail");
                    }
                    Assert.True(Inked(page1, new Rectangle(px(4000), px(720), px(100), px(60))), "rule");
                    // The 10th detail of a page is there on the first page only (7 go on the second).
                    Rectangle tenth = new Rectangle(px(500), px(1000 + 9 * 300), px(3000), px(250));
                    // The slot's top is 1000 + 9 * 300 = 3700, the 10th detail's place.
                    Assert.True(Inked(page1, tenth));
                    Assert.False(Inked(page2, tenth));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void PieAndTypedTextDrawnIntoAHeader()
        {
            string dir = Path.Combine(Path.GetTempPath(), "procs-report-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                REPORT report = new REPORT("Chart");
                HEADER header = new HEADER();
                DETAIL detail = new DETAIL();
                report.ClaControls.Add(header);
                report.ClaControls.Add(detail);
                report.THOUS = true;
                // The detail area starts at 2000, which leaves the header 400 to 1900 for the
                // drawing.
                report.AT = new ClaAT(500, 2000, 7500, 4000);
                header.AT = new ClaAT(500, 400, 7500, 1500);
                detail.AT = new ClaAT(0, 0, 7500, 300);
                PrintPreviewFileQueue preview = new PrintPreviewFileQueue();
                report[(int)EProp.preview] = preview;
                report[(int)EProp.tempnamefunc] = (MetaNameProc)(page => Path.Combine(dir, "page" + page + ".png"));

                RTLProcs.OPEN(report);
                RTLProcs.SETTARGET(header);
                // four slices and three colours: the slice without a colour is left out; both
                // edges of the second slice are at the back, it runs round the front, so its
                // side wall shows below it
                RTLProcs.PIE(4000, 0, 1000, 1000, new[] { 10, 80, 10, 5 }, new[] { 0xFF, 0x8000, 0xFF0000 }, 100, 0, 0);
                // each TYPE goes on where the one before ended
                RTLProcs.TYPE("Type one;");
                RTLProcs.TYPE("Type two;");
                RTLProcs.TYPE("Type three.");
                RTLProcs.SETTARGET((IClaControlContainer)null);
                RTLProcs.PRINT(detail);
                RTLProcs.CLOSE(report);

                using (Bitmap page = new Bitmap(Path.Combine(dir, "page1.png")))
                {
                    float dpi = page.HorizontalResolution;
                    Func<int, int> px = thou => (int)(thou * dpi / 1000);
                    // The pie spans page x 4500 to 5500 (the header's 500 plus 4000, width 1000),
                    // so 4950 to 5050 is its middle; y 1320 to 1380 lies near its lower edge at
                    // 1400.
                    Assert.True(Inked(page, new Rectangle(px(4950), px(1320), px(100), px(60))), "side wall");
                    // The header's top line, 1500 to the right of its left edge, where the third
                    // piece of text follows the first two.
                    Assert.True(Inked(page, new Rectangle(px(500 + 1500), px(400), px(400), px(150))), "third text");
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void WithPriorWithoutAValueTakesThePriorDetailToTheNextPage()
        {
            string dir = Path.Combine(Path.GetTempPath(), "procs-report-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                REPORT report = new REPORT("Totals");
                DETAIL line = new DETAIL();
                STRING lineText = new STRING("Order line");
                DETAIL total = new DETAIL();
                STRING totalText = new STRING("Total");
                report.ClaControls.Add(line);
                line.ClaControls.Add(lineText);
                report.ClaControls.Add(total);
                total.ClaControls.Add(totalText);
                report.THOUS = true;
                // 4000 / 300 gives 13 whole lines a page, with no header or footer taking room.
                report.AT = new ClaAT(500, 1000, 7500, 4000);
                line.AT = new ClaAT(0, 0, 7500, 300);
                lineText.AT = new ClaAT(0, 0, 3000, 250);
                total.AT = new ClaAT(0, 0, 7500, 300);
                totalText.AT = new ClaAT(0, 0, 3000, 250);
                // WITHPRIOR with no value keeps the total with one detail before it.
                total.WITHPRIOR = new ClaIntVal();
                PrintPreviewFileQueue preview = new PrintPreviewFileQueue();
                report[(int)EProp.preview] = preview;
                report[(int)EProp.tempnamefunc] = (MetaNameProc)(page => Path.Combine(dir, "page" + page + ".png"));

                RTLProcs.OPEN(report);
                // 13 lines fill the first page, so the total and the 13th line go on to the second.
                for (int i = 1; i <= 13; i++)
                    RTLProcs.PRINT(line);
                RTLProcs.PRINT(total);
                RTLProcs.CLOSE(report);

                Assert.Equal(2, preview.__RECORDS());
                using (Bitmap page1 = new Bitmap(Path.Combine(dir, "page1.png")))
                using (Bitmap page2 = new Bitmap(Path.Combine(dir, "page2.png")))
                {
                    float dpi = page1.HorizontalResolution;
                    Func<int, int> px = thou => (int)(thou * dpi / 1000);
                    // n is zero-based: slot n has its top at 1000 + n * 300, e.g. slot(12) at 4600
                    // is the 13th line's place.
                    Func<int, Rectangle> slot = n => new Rectangle(px(500), px(1000 + n * 300), px(3000), px(250));
                    Assert.True(Inked(page1, slot(11)));
                    Assert.False(Inked(page1, slot(12)));
                    Assert.True(Inked(page2, slot(1)));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void RoundBoxAndRotatedPageNumberAreDrawnWhereTheyArePlaced()
        {
            string dir = Path.Combine(Path.GetTempPath(), "procs-report-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                REPORT report = new REPORT("Boxes");
                HEADER header = new HEADER();
                DETAIL detail = new DETAIL();
                FOOTER footer = new FOOTER();
                STRING pageNo = new STRING(new CObjectPicture("@n3"));
                report.ClaControls.Add(header);
                report.ClaControls.Add(detail);
                report.ClaControls.Add(footer);
                footer.ClaControls.Add(pageNo);
                report.THOUS = true;
                report.AT = new ClaAT(500, 2000, 7500, 4000);
                header.AT = new ClaAT(500, 400, 7500, 1500);
                detail.AT = new ClaAT(0, 0, 7500, 300);
                // The footer runs from 6200 to 7200; the page number box at 6000 within it is 1000
                // square, so on the page it covers x 6500 to 7500 and y 6200 to 7200.
                footer.AT = new ClaAT(500, 6200, 7500, 1000);
                pageNo.AT = new ClaAT(6000, 0, 1000, 1000);
                // a page number turned a quarter round, drawn once the page is done
                pageNo.PAGENO = true;
                // In tenths of a degree: 900 is 90 degrees.
                pageNo.ANGLE = 900;
                PrintPreviewFileQueue preview = new PrintPreviewFileQueue();
                report[(int)EProp.preview] = preview;
                report[(int)EProp.tempnamefunc] = (MetaNameProc)(page => Path.Combine(dir, "page" + page + ".png"));

                RTLProcs.OPEN(report);
                RTLProcs.SETTARGET(header);
                // The box starts at the header's origin, page 500,400, and the corner check looks
                // at the 60 by 80 area from that point.
                RTLProcs.ROUNDBOX(0, 0, 2000, 1000, -1);
                RTLProcs.SETTARGET((IClaControlContainer)null);
                RTLProcs.PRINT(detail);
                RTLProcs.CLOSE(report);

                using (Bitmap page = new Bitmap(Path.Combine(dir, "page1.png")))
                {
                    float dpi = page.HorizontalResolution;
                    Func<int, int> px = thou => (int)(thou * dpi / 1000);
                    // the outline turns round the top left corner of the box
                    Assert.True(Inked(page, new Rectangle(px(500), px(400), px(60), px(80))), "corner");
                    Assert.True(Inked(page, new Rectangle(px(6500), px(6200), px(1000), px(1000))), "page number");
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Scans the rectangle column by column and stops at the first pixel with brightness under
        /// 0.5; a blank region returns false. GetPixel throws for a point outside the bitmap, so
        /// every region checked must fit on the page.
        /// </summary>
        private static bool Inked(Bitmap bmp, Rectangle r)
        {
            for (int x = r.Left; x < r.Right; x++)
                for (int y = r.Top; y < r.Bottom; y++)
                    if (bmp.GetPixel(x, y).GetBrightness() < 0.5f)
                        return true;
            return false;
        }
    }
}
