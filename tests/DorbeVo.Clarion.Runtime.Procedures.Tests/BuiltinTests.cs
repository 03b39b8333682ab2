/*
 * Drives the RTLProcs built-ins and the thread support as compiled code calls them, checking
 * returned strings, numbers and side effects. Several tests touch the machine: a temporary INI
 * file, a temporary folder made the current directory, a registry key under the current user,
 * child processes and new threads. The file, folder and key tests remove or restore what they
 * changed in finally. The thread tests wait with timeouts, so a lost wake-up fails a run instead
 * of blocking it. The last test drives a List on a shown form until a new row is posted.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Clarion;
using Clarion.RTL;
using Clarion.Windows.Forms;
using Xunit;

namespace DorbeVo.Clarion.Runtime.Procedures.Tests
{
    // The string, number, date, INI and thread built-ins in the form generated code calls them
    // (1-based positions through the b1Based overloads).
    public class BuiltinTests
    {
        [Fact]
        public void StringBuiltins()
        {
            // CLIP removes trailing spaces only.
            Assert.Equal("abc", RTLProcs.CLIP("abc   "));
            Assert.Equal("BCD", RTLProcs.SUB(true, "ABCDEFGHI", 2, 3));
            // A negative start counts from the end: -3 is C in ABCDE, and two characters give CD.
            Assert.Equal("CD", RTLProcs.SUB(true, "ABCDE", -3, 2));
            // With step 1 the result is the character position of the match, 4.
            Assert.Equal(4, RTLProcs.INSTRING(true, "DEF", "ABCDEFG", 1, 1));
            // With a step the position is counted in steps: DEF starts the second 3-character step.
            Assert.Equal(2, RTLProcs.INSTRING(true, "DEF", "ABCDEFG", 3, 1));
            Assert.Equal(0, RTLProcs.INSTRING(true, "XYZ", "ABCDEFG", 1, 1));
        }

        [Fact]
        public void NumberBuiltins()
        {
            Assert.Equal("  1,234.50", RTLProcs.FORMAT(1234.5, "@N10.2"));
            Assert.Equal(1234.5, double.Parse(RTLProcs.DEFORMAT("  1,234.50", "@N10.2"), System.Globalization.CultureInfo.InvariantCulture));
            // The second argument is the step to round to: 0.01 gives 1234.57.
            Assert.Equal(1234.57m, RTLProcs.ROUND(1234.5678m, 0.01));
            // Halves round away from zero.
            Assert.Equal(3m, RTLProcs.ROUND(2.5m, 1));
            Assert.Equal(-3m, RTLProcs.ROUND(-2.5m, 1));
            // 1250 is 12.5 steps of 100; the half rounds away from zero to 13, so 1300.
            Assert.Equal(1300.0, RTLProcs.ROUND(1250.0, 100));
        }

        [Fact]
        public void DateBuiltins()
        {
            // Day 4 is 1 January 1801; a month past December runs into the next year.
            Assert.Equal(4, RTLProcs.DATE(1, 1, 1801));
            // Month 13 of 2023 is January 2024.
            Assert.Equal(RTLProcs.DATE(1, 1, 2024), RTLProcs.DATE(13, 1, 2023));
            int leap = RTLProcs.DATE(2, 29, 2024);
            Assert.Equal(29, RTLProcs.DAY(leap));
            Assert.Equal(2, RTLProcs.MONTH(leap));
            Assert.Equal(2024, RTLProcs.YEAR(leap));
            DateTime today = DateTime.Today;
            Assert.Equal(RTLProcs.DATE(today.Month, today.Day, today.Year), RTLProcs.TODAY());
            int christmas = RTLProcs.DATE(12, 25, 2023);
            Assert.Equal("12/25/2023", RTLProcs.FORMAT(christmas, "@D2"));
            // DEFORMAT gives the day number back as text.
            Assert.Equal(christmas.ToString(), RTLProcs.DEFORMAT("12/25/2023", "@D2"));
        }

        [Fact]
        public void IniWriteThenRead()
        {
            // A new GUID in the name means no earlier run's file is read.
            string file = Path.Combine(Path.GetTempPath(), "procs-" + Guid.NewGuid().ToString("N") + ".ini");
            try
            {
                RTLProcs.PUTINI("Window", "Width", "640", file);
                RTLProcs.PUTINI("Window", "Title", "Orders", file);
                Assert.Equal("640", RTLProcs.GETINI("Window", "Width", "0", file));
                Assert.Equal("Orders", RTLProcs.GETINI("Window", "Title", "", file));
                // A key that is not in the file gives back the default argument.
                Assert.Equal("none", RTLProcs.GETINI("Window", "Height", "none", file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void RunWithTheWaitFlagLeavesTheExitCodeForRunCode()
        {
            // The wait flag 1 makes RUN return after the shell exits, so RUNCODE holds its exit
            // code, 3.
            RTLProcs.RUN("/bin/sh -c \"exit 3\"", 1);
            Assert.Equal(3, RTLProcs.RUNCODE());
            // A later run replaces the code: /bin/true exits with 0.
            RTLProcs.RUN("/bin/true", 1);
            Assert.Equal(0, RTLProcs.RUNCODE());
        }

        [Fact]
        public void DirectoryWithTheFolderAttributeListsEachEntryOnce()
        {
            string dir = Path.Combine(Path.GetTempPath(), "procs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "a.txt"), "x");
            string cwd = Environment.CurrentDirectory;
            // The current directory is process-wide; DIRECTORY lists from it with the relative
            // mask, and finally restores it before the folder is deleted.
            Environment.CurrentDirectory = dir;
            try
            {
                FileListQueue q = new FileListQueue();
                // 0x10 asks for folders as well; the expected list is only a.txt and sub, so no
                // name may repeat and no other name may appear.
                RTLProcs.DIRECTORY(q, "*.*", 0x10);
                string[] names = new string[q.__RECORDS()];
                for (int i = 0; i < names.Length; i++)
                {
                    // GET is 1-based, so record i + 1 fills Buffer for names[i].
                    RTLProcs.GET(q, i + 1);
                    names[i] = ((object)q.Buffer.Name).ToString().Trim();
                }
                // Sorting makes the check independent of the listing order.
                Array.Sort(names);
                Assert.Equal(new[] { "a.txt", "sub" }, names);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void RegistryWriteThenReadWithValueType()
        {
            const uint currentUser = 0x80000001;
            string key = @"Software\ProcsTests-" + Guid.NewGuid().ToString("N");
            try
            {
                // REG_DWORD (4), into a key not there yet: the key is made, the text is kept as a
                // number and read back with its type.
                Assert.Equal(0, RTLProcs.PUTREG(currentUser, key, "Width", "640", new ClaAny(4)));
                // Without a type argument the value is stored as a string, which GETREG reports as
                // type 1.
                Assert.Equal(0, RTLProcs.PUTREG(currentUser, key, "Title", "Orders"));
                ClaAny type = new ClaAny(0);
                Assert.Equal("640", RTLProcs.GETREG(currentUser, key, "Width", type));
                // GETREG writes the value's type into the ClaAny passed to it.
                Assert.Equal(4u, type.Value);
                Assert.Equal("Orders", RTLProcs.GETREG(currentUser, key, "Title", type));
                Assert.Equal(1u, type.Value);
                // REG_BINARY (3): the text's bytes, read back as that text.
                Assert.Equal(0, RTLProcs.PUTREG(currentUser, key, "Logo", "XYZ", new ClaAny(3)));
                Assert.Equal("XYZ", RTLProcs.GETREG(currentUser, key, "Logo", type));
                // REG_MULTI_SZ (7): strings parted by <0>, read back so.
                Assert.Equal(0, RTLProcs.PUTREG(currentUser, key, "Towns", "Rome\0Oslo", new ClaAny(7)));
                Assert.Equal("Rome\0Oslo", RTLProcs.GETREG(currentUser, key, "Towns", type));
            }
            finally
            {
                // DELETEREG removes the whole test key, values included.
                RTLProcs.DELETEREG(currentUser, key);
            }
        }

        [Fact]
        public void StartRunsTheProcedureOnItsOwnThread()
        {
            int startedId = 0, idInside = -1;
            string passed = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // Inside the new thread the procedure records THREAD() and the parameter it got, then
            // signals.
            ThreadProc1 proc = delegate(ClaString p)
            {
                idInside = RTLProcs.THREAD();
                passed = p.ToString().TrimEnd();
                done.Set();
            };
            // START returns the new thread's number; the procedure may run before or after this
            // returns.
            startedId = RTLProcs.START(proc, 0, new ClaString("Customers"));
            // The ten-second cap stops a thread that never runs from hanging the test.
            Assert.True(done.WaitOne(10000));
            Assert.True(startedId > 0);
            Assert.Equal(startedId, idInside);
            Assert.Equal("Customers", passed);
            // The test's own thread has a different number.
            Assert.NotEqual(startedId, RTLProcs.THREAD());
        }

        [Fact]
        public void WaitForTheLastThreadEndsWhenAStartedThreadFinishes()
        {
            // The started procedure ends at about the time the waiting thread begins to wait; the
            // wait must end every time, however the two meet.
            Random random = new Random(1);
            // The fixed seed gives the same spin lengths on every run, so a failing run number can
            // be repeated.
            for (int i = 0; i < 3000; i++)
            {
                int spin = random.Next(0, 3000);
                Thread waiter = new Thread(delegate()
                {
                    CThreadSupport.RegisterThread(Thread.CurrentThread);
                    RTLProcs.START(delegate { Thread.SpinWait(spin); });
                    CThreadSupport.WaitLastThread();
                    CThreadSupport.UnRegisterThread(Thread.CurrentThread);
                });
                // As a background thread, a waiter that never wakes does not keep the process
                // alive.
                waiter.IsBackground = true;
                waiter.Start();
                // A spin of at most 2999 iterations ends far inside five seconds, so a timeout
                // means the wake-up was lost.
                Assert.True(waiter.Join(5000), "no wake-up at run " + i);
            }
        }

        [Fact]
        public void UntypedValuesCastToPackedDecimalsArePacked()
        {
            // Every source, an unset one and a char too, gives a PDECIMAL target its Packed kind.
            ClaDecimal empty = (ClaDecimal)RTLSupport.CastObjectToTypedObject(null, "PDECIMAL");
            // The char '7' is read as its digit, giving 7.
            ClaDecimal seven = (ClaDecimal)RTLSupport.CastObjectToTypedObject('7', "PDECIMAL");
            Assert.Equal(ClaDecimal.EDecimalKind.Packed, empty.Kind);
            Assert.Equal(ClaDecimal.EDecimalKind.Packed, seven.Kind);
            Assert.Equal(7m, (decimal)seven);
        }

        /// <summary>
        /// Exposes the protected OnKeyDown so keys can be sent without a keyboard.
        /// </summary>
        private class KeyList : List
        {
            public void Key(Keys key)
            {
                OnKeyDown(new KeyEventArgs(key));
            }
        }

        [Fact]
        public void NewRowLeftBackwardsPastReadOnlyColumnsIsPosted()
        {
            System.Data.DataTable table = new System.Data.DataTable("Orders");
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Customer", typeof(string));
            table.Rows.Add(1, "Alpha");
            using (Form form = new Form())
            {
                Button ok = new Button();
                form.Controls.Add(ok);
                KeyList list = new KeyList();
                list.Dock = DockStyle.Fill;
                list.AllowAddRows = true;
                list.AllowEditRows = true;
                list.DataSource = table;
                form.Controls.Add(list);
                form.Show();
                // DoEvents runs the shown form's pending messages before column 0 is made
                // read-only.
                Application.DoEvents();
                ((BaseDataListColumn)list.Columns[0]).ReadOnly = true;

                // Insert edits the new row's Customer; leaving it for another control goes
                // backwards, where only the read-only Id lies, and ends the add with the row posted.
                list.Key(Keys.Insert);
                // Insert must open exactly one Entry editor inside the list; Single fails on none
                // or several.
                Entry editor = list.Controls.OfType<Entry>().Single();
                editor.Text = "Bravo";
                // Moving focus to the button leaves the editor; DoEvents lets the focus change and
                // the posting run before the table is read.
                ok.Focus();
                Application.DoEvents();
                Assert.Equal(2, table.Rows.Count);
                Assert.Equal("Bravo", table.Rows[1]["Customer"]);
            }
        }
    }
}
