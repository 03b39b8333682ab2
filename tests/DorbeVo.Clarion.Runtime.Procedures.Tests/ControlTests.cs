/*
 * Places the runtime's List and Entry controls on real, shown forms and drives them as a user
 * would: binding a queue or DataTable, clicking rows and headers, pressing keys, editing through a
 * drop-down and typing into a picture-bound entry. After each change Application.DoEvents runs
 * pending messages so that layout, scrolling and painting are done before the checks. TestList
 * exposes the protected mouse and key handlers, and HasDarkPixel scans a painted bitmap for drawn
 * text. The assembly attribute makes every test in this assembly, BuiltinTests included, run one
 * at a time.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Clarion;
using Clarion.Windows.Forms;
using Xunit;

// Windows Forms under Mono runs one message loop at a time: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorbeVo.Clarion.Runtime.Procedures.Tests
{
    // The runtime's Windows Forms controls on a form (run under Xvfb).
    public class ControlTests
    {
        /// <summary>
        /// Record i gets Customer "Customer i", Qty i * 10 and a flag true for even i; n = 3 gives
        /// Qty 10, 20 and 30.
        /// </summary>
        private static OrderQueue Orders(int n)
        {
            OrderQueue q = new OrderQueue();
            for (int i = 1; i <= n; i++)
                q.Add("Customer " + i, i * 10, i % 2 == 0);
            return q;
        }

        [Fact]
        public void ListBoundToAQueueShowsItsRecords()
        {
            OrderQueue q = Orders(30);
            using (Form form = new Form())
            {
                // The fixed size shows fewer rows than the 30 records, which the scrolling checks
                // rely on.
                form.ClientSize = new Size(400, 300);
                List list = new List();
                list.Dock = DockStyle.Fill;
                list.DataSource = q;
                form.Controls.Add(list);
                form.Show();
                Application.DoEvents();

                // One column per queue field, one row per record, the first one selected.
                Assert.Equal(3, list.Columns.Count);
                Assert.Equal("Customer", ((BaseDataListColumn)list.Columns[0]).DataPropertyName);
                // The queue's boolean third field gets a check-box column.
                Assert.IsType<CheckBoxListColumn>(list.Columns[2]);
                Assert.Equal(30, list.RowCount);
                Assert.Equal(0, list.SelectedRowIndex);
                Assert.Equal("Customer 1", ((OrderQueue.Record)list.SelectedData).Customer.ToString().TrimEnd());

                // Moving the selection down scrolls the rows so that it stays in view.
                list.SelectedRowIndex = 25;
                Application.DoEvents();
                Assert.Equal("Customer 26", ((OrderQueue.Record)list.SelectedData).Customer.ToString().TrimEnd());
                // Row 25 is the 26th record; the list scrolls down so that it is fully visible.
                Assert.True(list.FirstVisibleRow > 0);
                Assert.True(list.LastFullyVisibleRow >= 25);

                // The painted rows show the records: dark text on the white cells.
                using (Bitmap bmp = new Bitmap(list.Width, list.Height))
                {
                    list.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
                    // Cells are white and text is dark, so a pixel below 0.3 brightness in this
                    // strip means text was drawn.
                    Assert.True(HasDarkPixel(bmp, new Rectangle(4, 45, 80, 16)));
                }
            }
        }

        // The list with its mouse and key handling reachable from the test.
        private class TestList : List
        {
            public void Click(Point p)
            {
                // A press and a release at p, in list coordinates, make one left click.
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }

            public void Key(Keys key)
            {
                OnKeyDown(new KeyEventArgs(key));
            }
        }

        [Fact]
        public void MouseAndKeysSelectRowsAndHeaderClicksSort()
        {
            System.Data.DataTable table = new System.Data.DataTable("Orders");
            table.Columns.Add("Customer", typeof(string));
            // Qty holds each name's length; the rows go in unsorted so the sort checks see a
            // change.
            table.Columns.Add("Qty", typeof(int));
            foreach (string name in new[] { "Bravo", "Delta", "Alpha", "Charlie" })
                table.Rows.Add(name, name.Length);
            using (Form form = new Form())
            {
                form.ClientSize = new Size(400, 300);
                TestList list = new TestList();
                list.Dock = DockStyle.Fill;
                list.DataSource = table;
                form.Controls.Add(list);
                form.Show();
                Application.DoEvents();
                BaseDataListColumn customer = (BaseDataListColumn)list.Columns[0];
                Func<string> selected = () => ((System.Data.DataRowView)list.SelectedData)["Customer"].ToString();

                // A click on the third row selects it; the arrow keys and End move from there.
                list.Click(new Point(20, list.HeaderHeight + 2 * list.RowHeight + 10));
                // The click's y lies 10 pixels into the third row below the header, so row 2,
                // Alpha, is selected.
                Assert.Equal(2, list.SelectedRowIndex);
                Assert.Equal("Alpha", selected());
                list.Key(Keys.Up);
                // Up from row 2 moves to row 1, Delta.
                Assert.Equal("Delta", selected());
                list.Key(Keys.End);
                Assert.Equal("Charlie", selected());

                // A click on a header sorts by its column, a second one the other way round.
                Point header = new Point(20, 10);
                // (20, 10) lies in the header over the first column, Customer.
                list.Click(header);
                Application.DoEvents();
                // The sort is applied to the table's DefaultView.
                Assert.Contains("Customer", table.DefaultView.Sort);
                list.Key(Keys.Home);
                Assert.Equal("Alpha", selected());
                list.Click(header);
                Application.DoEvents();
                list.Key(Keys.Home);
                // The second click sorts descending, so Home now gives Delta.
                Assert.Equal("Delta", selected());
            }
        }

        [Fact]
        public void DropDownColumnOverAQueueOffersItsRecords()
        {
            OrderQueue q = Orders(3);
            OrderQueue sizes = new OrderQueue();
            sizes.Add("Small", 10, false);
            sizes.Add("Large", 30, false);
            using (Form form = new Form())
            {
                TestList list = new TestList();
                list.Dock = DockStyle.Fill;
                // Only the combo column is added, so the list has one column, over Qty.
                list.AutogenerateColumns = false;
                list.AllowEditRows = true;
                ComboBoxListColumn qty = new ComboBoxListColumn();
                qty.DataPropertyName = "Qty";
                // The drop-down lists the sizes queue, showing each record's Customer text and
                // writing its Qty.
                qty.DataSource = sizes;
                qty.DisplayMember = "Customer";
                qty.ValueMember = "Qty";
                list.Columns.Add(qty);
                list.DataSource = q;
                form.Controls.Add(list);
                form.Show();
                Application.DoEvents();

                // Enter opens the drop-down over the lookup queue; a click on another row writes
                // the pick back to the edited row alone.
                Func<int, Point> row = i => new Point(20, list.HeaderHeight + i * list.RowHeight + 10);
                // Row 0 is selected after binding, so Enter edits its Qty.
                list.Key(Keys.Enter);
                ComboBox combo = list.Controls.OfType<ComboBox>().Single();
                Assert.Equal(2, combo.Items.Count);
                // Index 1 is Large, 30; the click on row 2 ends the edit, writing 30 to row 0, and
                // selects row 2.
                combo.SelectedIndex = 1;
                list.Click(row(2));
                list.Key(Keys.Enter);
                // Index 0 is Small, 10, written to row 2 by the click on row 0; row 1 keeps its
                // 20.
                combo.SelectedIndex = 0;
                list.Click(row(0));
                Assert.Equal(new[] { 30, 20, 10 }, q.Cast<OrderQueue.Record>().Select(r => r.Qty));
            }
        }

        [Fact]
        public void WindowStringGivesBackTheAlignmentOffsetItWasSet()
        {
            global::Clarion.Controls.Windows.WINDOW window = new global::Clarion.Controls.Windows.WINDOW("Totals");
            global::Clarion.Controls.Windows.STRING total = new global::Clarion.Controls.Windows.STRING("Total");
            window.ClaControls.Add(total);
            // The property is set and read through the same indexer, keyed by the EProp value cast
            // to int.
            total[(int)global::Clarion.Controls.EProp.rightoffset] = 12;
            Assert.Equal(12, total[(int)global::Clarion.Controls.EProp.rightoffset]);
        }

        /// <summary>
        /// Scans column by column and returns at the first pixel below 0.3 brightness; r must lie
        /// within the bitmap.
        /// </summary>
        private static bool HasDarkPixel(Bitmap bmp, Rectangle r)
        {
            for (int x = r.Left; x < r.Right; x++)
                for (int y = r.Top; y < r.Bottom; y++)
                    if (bmp.GetPixel(x, y).GetBrightness() < 0.3f)
                        return true;
            return false;
        }

        [Fact]
        public void EntryShowsAndTakesValuesThroughItsPicture()
        {
            using (Form form = new Form())
            {
                Entry entry = new Entry();
                form.Controls.Add(entry);
                form.Show();
                entry.Picture = "@N10.2";
                // With the picture set first, the value is shown through it: 1234.5 under @N10.2.
                entry.Value = 1234.5m;
                Assert.Equal("  1,234.50", entry.Text);

                entry.Text = "2,000.5";
                CancelEventArgs ok = new CancelEventArgs();
                // The handler is called directly instead of moving the focus; it reads the text
                // through the picture, stores the value and reformats the text.
                entry.ValidatingHandler(entry, ok);
                Assert.False(ok.Cancel);
                Assert.Equal(2000.5m, Convert.ToDecimal(entry.Value));
                Assert.Equal("  2,000.50", entry.Text);

                // Text the picture cannot read is refused and the value stays.
                bool rejected = false;
                // The handler only records that Rejected was raised.
                entry.Rejected += delegate { rejected = true; };
                entry.Text = "abc";
                CancelEventArgs bad = new CancelEventArgs();
                entry.ValidatingHandler(entry, bad);
                Assert.True(bad.Cancel);
                Assert.True(rejected);
                Assert.Equal(2000.5m, Convert.ToDecimal(entry.Value));

                // A DateTime under a numeric picture is shown as its date number.
                entry.Value = new DateTime(2024, 1, 1);
                // The date is stored as its day number, the same one DATE gives for 1 January
                // 2024.
                Assert.Equal((decimal)RTLProcs.DATE(1, 1, 2024), Convert.ToDecimal(entry.Value));
            }
        }

        [Fact]
        public void EntryWithAStringPictureStartsBlank()
        {
            // No form is needed: the text is checked right after the picture is set.
            Entry entry = new Entry();
            entry.Picture = "@s20";
            // A string picture with no value gives empty text, not twenty spaces.
            Assert.Equal("", entry.Text);
        }
    }
}
