using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Clarion.Windows.Forms;
using Xunit;

namespace DorbeVo.Clarion.Runtime.Procedures.Tests
{
    // The list control's data handling: tree views over a table, sorting, the virtual buffer.
    public class ListTests
    {
        // Parts with a parent part; the part with no parent is the root of the tree.
        private static DataTable Parts(params object[] idAndParent)
        {
            DataSet set = new DataSet();
            DataTable table = set.Tables.Add("Parts");
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("ParentID", typeof(int));
            table.Columns.Add("Name", typeof(string));
            for (int i = 0; i < idAndParent.Length; i += 2)
                table.Rows.Add(idAndParent[i], idAndParent[i + 1], "Part " + idAndParent[i]);
            set.Relations.Add("Kids", table.Columns["ID"], table.Columns["ParentID"], false);
            return table;
        }

        private class TestList : List
        {
            public void Click(Point p)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }
        }

        [Fact]
        public void TreeViewOverATableSortsAndRefusesACycle()
        {
            // Over a view made from the table alone (no view manager) a sort is applied to the root's children.
            DataTable table = Parts(1, DBNull.Value, 2, 1, 3, 1, 4, 1);
            table.Rows[1]["Name"] = "Zeta";
            IBindingList tree = new RootDataView(new DataView(table), "Kids");
            Assert.Equal(3, tree.Count);
            tree.ApplySort(TypeDescriptor.GetProperties(tree[0])["Name"], ListSortDirection.Descending);
            Assert.Equal("Zeta", ((DataRowView)tree[0])["Name"]);

            // Parents 2 and 3 point at each other, so the first row never reaches a root: the
            // view is refused instead of climbing for ever.
            DataTable cycle = Parts(1, 2, 2, 3, 3, 2);
            Exception error = null;
            Thread climb = new Thread(() =>
            {
                try { new RootDataView(cycle.DefaultView, "Kids"); }
                catch (Exception e) { error = e; }
            });
            climb.IsBackground = true;
            climb.Start();
            Assert.True(climb.Join(5000), "the constructor did not return");
            Assert.IsType<ArgumentException>(error);
        }

        [Fact]
        public void ChildRowsFollowAResetAndADeleteOnce()
        {
            DataTable table = Parts(1, DBNull.Value, 2, 1, 3, 2, 4, 2, 5, 2);
            using (Form form = new Form())
            {
                form.ClientSize = new Size(400, 300);
                List list = new List();
                list.Dock = DockStyle.Fill;
                list.DataSource = new RootDataView(table.DefaultView, "Kids");
                form.Controls.Add(list);
                form.Show();
                Application.DoEvents();

                // Part 2 opened shows its three children under it.
                list.SetRowOpened(0, true);
                Assert.Equal(4, list.RowCount);
                list.SelectedRowIndex = 1;
                DataView children = ((DataRowView)list.SelectedData).DataView;

                // Sorting the child rows reloads them; deleting one then takes one row away.
                children.Sort = "Name DESC";
                Assert.Equal(4, list.RowCount);
                table.Rows[2].Delete();
                Assert.Equal(3, list.RowCount);
            }
        }

        [Fact]
        public void HeaderClickSortsByTheColumnsCurrentProperty()
        {
            DataTable table = new DataTable("Orders");
            table.Columns.Add("Customer", typeof(string));
            table.Columns.Add("Qty", typeof(int));
            table.Rows.Add("Alpha", 3);
            table.Rows.Add("Bravo", 1);
            using (Form form = new Form())
            {
                form.ClientSize = new Size(400, 300);
                TestList list = new TestList();
                list.Dock = DockStyle.Fill;
                list.AutogenerateColumns = false;
                EntryListColumn column = new EntryListColumn();
                column.DataPropertyName = "Customer";
                list.Columns.Add(column);
                list.DataSource = table;
                form.Controls.Add(list);
                form.Show();
                Application.DoEvents();

                Point header = new Point(20, 10);
                list.Click(header);
                Assert.Contains("Customer", table.DefaultView.Sort);

                // The column is pointed at another field: its header now sorts by that one.
                column.DataPropertyName = "Qty";
                list.Click(header);
                Assert.Contains("Qty", table.DefaultView.Sort);
            }
        }

        [Fact]
        public void VirtualListReadsTheSelectedRowOutsideTheBuffer()
        {
            using (Form form = new Form())
            {
                form.ClientSize = new Size(400, 400);
                List list = new List();
                list.Dock = DockStyle.Fill;
                list.AutogenerateColumns = false;
                list.Columns.Add(new EntryListColumn());
                list.RowDataNeeded += (s, e) =>
                {
                    for (int i = 0; i < e.DataBuffer.Count; i++)
                        e.DataBuffer[i] = "Row " + (e.RowIndex + i);
                };
                form.Controls.Add(list);
                form.Show();
                Application.DoEvents();
                list.VirtualMode = true;
                list.VirtualModeBufferSize = 2;
                list.RowCount = 100;
                VScrollBar bar = list.Controls.OfType<VScrollBar>().Single();
                Action<int> scrollTo = row => typeof(ScrollBar)
                    .GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(bar, new object[] { new ScrollEventArgs(ScrollEventType.ThumbPosition, row) });

                // The scroll bar moves the rows away from the selection, which stays where it is:
                // the selected row is read from below the buffered rows, then from above them.
                list.SelectedRowIndex = 99;
                scrollTo(0);
                Assert.Equal("Row 99", list.SelectedData);
                list.SelectedRowIndex = 1;
                Assert.Equal("Row 1", list.SelectedData);
                list.SelectedRowIndex = 0;
                scrollTo(80);
                Assert.Equal("Row 0", list.SelectedData);
                list.SelectedRowIndex = 81;
                Assert.Equal("Row 81", list.SelectedData);
            }
        }
    }
}
