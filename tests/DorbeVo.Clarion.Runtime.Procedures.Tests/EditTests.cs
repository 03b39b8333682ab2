using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Clarion.Windows.Forms;
using Xunit;

namespace DorbeVo.Clarion.Runtime.Procedures.Tests
{
    // The runtime's edit controls: the entry's key-in template, the list's in-place text editor
    // and the picture editor's pool of saved pictures (run under Xvfb).
    public class EditTests
    {
        [Fact]
        public void KeyInEntryShowsAValueSetWhileItsTextIsBlank()
        {
            Entry entry = new Entry();
            entry.Picture = "@K###-##K";
            entry.Text = "";
            entry.Value = "123-45";
            Assert.Equal("123-45", entry.Text);

            // Leaving the field keeps the value rather than the template's default.
            entry.ValidatingHandler(entry, new CancelEventArgs());
            Assert.Equal("123-45", entry.Value);
        }

        // The list with its key handling reachable from the test.
        private class TestList : List
        {
            public void Key(Keys key)
            {
                OnKeyDown(new KeyEventArgs(key));
            }
        }

        [Fact]
        public void ListCellEditKeepsTextThePropertyCannotTakeOpen()
        {
            OrderQueue q = new OrderQueue();
            q.Add("Customer 1", 10, false);
            using (Form form = new Form())
            {
                TestList list = new TestList();
                list.Dock = DockStyle.Fill;
                list.AutogenerateColumns = false;
                list.AllowEditRows = true;
                EntryListColumn qty = new EntryListColumn();
                qty.DataPropertyName = "Qty";
                qty.Picture = "@s10";
                list.Columns.Add(qty);
                list.DataSource = q;
                Button other = new Button();
                other.Dock = DockStyle.Bottom;
                form.Controls.Add(list);
                form.Controls.Add(other);
                form.Show();
                Application.DoEvents();

                // Letters typed over a number and a click elsewhere: the editor stays open and the
                // record keeps its number.
                list.Key(Keys.Enter);
                Entry editor = list.Controls.OfType<Entry>().Single();
                editor.Text = "ten";
                other.Focus();
                Application.DoEvents();
                Assert.True(editor.Visible);
                Assert.True(editor.Focused);
                Assert.Equal(10, q.Cast<OrderQueue.Record>().Single().Qty);
            }
        }

        private static void WithPool(string content, Action<string> test)
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, content);
                test(file);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void PicturePoolIsListedAndAnUnusableOneIsNotSavedOver()
        {
            // A pool file that starts with an XML declaration lists its pictures.
            WithPool("<?xml version=\"1.0\"?><PicturesFavourites><Picture name=\"Price\" value=\"@N10.2\"/></PicturesFavourites>",
                file =>
                {
                    using (PictureEditor editor = new PictureEditor("@s20", file))
                    {
                        ComboBox pool = (ComboBox)editor.Controls.Find("poolCombo", true).Single();
                        Assert.Equal(1, pool.Items.Count);
                    }
                });

            // A file that cannot be read as a pool, or has another root, opens the editor and is
            // left as it is when OK is pressed.
            foreach (string content in new[] { "<PicturesFavourites><Picture name=", "<Favourites/>" })
            {
                WithPool(content, file =>
                {
                    using (PictureEditor editor = new PictureEditor("@s20", file))
                    {
                        editor.Show();
                        ((Button)editor.Controls.Find("okButt", true).Single()).PerformClick();
                    }
                    Assert.Equal(content, File.ReadAllText(file));
                });
            }
        }
    }
}
