/*
 * Tests the IDE's file dialog, which remembers the last folder used for each file pattern when
 * UseRedirectionFile is on. Run drives the real modal dialog from Application.Idle, records the
 * folder the dialog opened in, then types a name and presses Open, or presses Cancel. The
 * constructor clears the remembered folders, and Dispose turns the flag back off, so that no test
 * sees another's state.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DorbeVo.Ide.Core.Tests
{
    public class FileDialogTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "filedialog-" + Guid.NewGuid().ToString("N"));

        public FileDialogTests()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "x");
            FileDialog.ClearDirectoryCache();
        }

        public void Dispose()
        {
            FileDialogService.UseRedirectionFile = false;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Shows the dialog; once it is up, types the file name (or nothing) and presses Open or
        /// Cancel. Returns the folder the dialog opened in.
        /// </summary>
        private static string Run(DorbeVo.Ide.Core.FileDialog dialog, string fileName, out DialogResult result)
        {
            string shownIn = null;
            EventHandler idle = null;
            // The handler waits until a visible form exists and then detaches itself so it acts
            // only once. BeginInvoke defers the clicks until the dialog's own message loop runs
            // them.
            idle = delegate
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (form == null)
                    return;
                Application.Idle -= idle;
                form.BeginInvoke(new MethodInvoker(delegate
                {
                    shownIn = dialog.InitialDirectory;
                    Control[] all = form.Controls.Cast<Control>().ToArray();
                    if (fileName == null)
                    {
                        all.OfType<Button>().Single(b => b.Text == "Cancel").PerformClick();
                        return;
                    }
                    // The file name box is the one after the "File name:" label.
                    all.OfType<ComboBox>().Single(c => c.Text == "").Text = fileName;
                    all.OfType<Button>().Single(b => b.Text == "Open" || b.Text == "Save").PerformClick();
                }));
            };
            Application.Idle += idle;
            // The finally block detaches the handler even if ShowDialog throws before any form
            // appeared.
            try { result = dialog.ShowDialog(); }
            finally { Application.Idle -= idle; }
            return shownIn;
        }

        [Fact]
        public void OpenDialog_StartsInTheFolderLastUsedForItsPattern()
        {
            FileDialogService.UseRedirectionFile = true;
            DialogResult result;
            using (OpenFileDialog first = FileDialogService.OpenFileDialog())
            {
                first.Filter = "Text|*.txt|All|*.*";
                Run(first, Path.Combine(dir, "notes.txt"), out result);
                Assert.Equal(DialogResult.OK, result);
            }
            using (OpenFileDialog again = FileDialogService.OpenFileDialog())
            {
                // Patterns compare without case; a pattern list is keyed by its first pattern.
                again.Filter = "Text files|*.TXT;*.log";
                // The second dialog's first pattern is *.TXT, which matches the *.txt used above
                // when case is ignored, so it opens in dir.
                Assert.Equal(dir, Run(again, null, out result));
                Assert.Equal(DialogResult.Cancel, result);
            }
            using (OpenFileDialog other = FileDialogService.OpenFileDialog())
            {
                other.Filter = "Text|*.txt|All|*.*";
                // FilterIndex 2 selects *.*, which has no remembered folder, so the dialog does
                // not open in dir.
                other.FilterIndex = 2;
                Assert.NotEqual(dir, Run(other, null, out result));
            }
        }

        [Fact]
        public void WithoutRedirectionFile_NoFolderIsLookedUpOrRecorded()
        {
            FileDialogService.UseRedirectionFile = false;
            // SaveDirectory records the temp folder even while the flag is off. The later lookup
            // finds this entry, not dir.
            FileDialog.SaveDirectory("*.txt", Path.GetTempPath());
            DialogResult result;
            using (OpenFileDialog first = FileDialogService.OpenFileDialog())
            {
                first.Filter = "Text|*.txt";
                first.InitialDirectory = dir;
                // With the flag off, the explicit InitialDirectory is honoured, and picking the
                // file does not record dir.
                Assert.Equal(dir, Run(first, Path.Combine(dir, "notes.txt"), out result));
                Assert.Equal(DialogResult.OK, result);
            }
            FileDialogService.UseRedirectionFile = true;
            using (OpenFileDialog next = FileDialogService.OpenFileDialog())
            {
                next.Filter = "Text|*.txt";
                Assert.Equal(Path.GetTempPath(), Run(next, null, out result));
            }
        }
    }
}
