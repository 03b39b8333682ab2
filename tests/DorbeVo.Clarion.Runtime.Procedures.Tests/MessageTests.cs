/*
 * MESSAGE and FILEDIALOG block until their dialog closes, so each helper first starts a Windows
 * Forms timer whose ticks run while the dialog pumps messages. A tick looks through
 * Application.OpenForms for the dialog. It then finds a button by its text among all nested
 * controls and clicks it. After that the runtime call returns and the test checks the result.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Clarion;
using Xunit;

namespace DorbeVo.Clarion.Runtime.Procedures.Tests
{
    // MESSAGE and FILEDIALOG as generated code calls them, answered by pressing one of their
    // buttons (under Xvfb).
    public class MessageTests
    {
        // BUTTON:Yes + BUTTON:No, BUTTON:No as default, ICON:Question.
        private const string Buttons = "6";
        /// <summary>
        /// MESSAGE returns this value when No is pressed, and the same value is passed as the
        /// default button.
        /// </summary>
        private const int ButtonNo = 4;
        private const string IconQuestion = "\u00FF\x03\0\0";

        // buttonText null presses the button that has the focus, as Enter does.
        private static int AnswerWith(string buttonText, string text, string buttons = Buttons, int defaultButton = ButtonNo)
        {
            // A System.Windows.Forms timer raises Tick on the UI thread, the one that runs the
            // message box's modal loop.
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    // Only the box with the caption passed to MESSAGE is answered.
                    if (f.Text != "Orders")
                        continue;
                    if (buttonText == null)
                    {
                        // The timer is stopped before the click so that a later tick cannot press
                        // a button a second time.
                        timer.Stop();
                        ((Button)f.ActiveControl).PerformClick();
                        return;
                    }
                    foreach (Control c in AllControls(f))
                    {
                        Button b = c as Button;
                        // Mnemonic ampersands are dropped, so a button shown as &Yes matches
                        // "Yes".
                        if (b != null && b.Text.Replace("&", "") == buttonText)
                        {
                            timer.Stop();
                            b.PerformClick();
                            return;
                        }
                    }
                }
            };
            timer.Start();
            int result = RTLProcs.MESSAGE(text, "Orders", IconQuestion, buttons, defaultButton);
            timer.Dispose();
            return result;
        }

        /// <summary>
        /// The walk is recursive, so buttons and boxes nested in panels are found as well as direct
        /// children.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in AllControls(c))
                    yield return d;
            }
        }

        [Fact]
        public void ReturnsTheButtonPressed()
        {
            Assert.Equal(ButtonNo, AnswerWith("No", "Delete the order?"));
            // Yes returns 2 and No returns ButtonNo (4).
            Assert.Equal(2, AnswerWith("Yes", "Delete the order?"));
        }

        [Fact]
        public void DefaultButtonHasTheFocus()
        {
            // BUTTON:Cancel as default of Yes/No/Cancel, BUTTON:Retry of Retry/Cancel.
            Assert.Equal(64, AnswerWith(null, "Save the order?", "70", 64));
            Assert.Equal(16, AnswerWith(null, "Disk not ready.", "80", 16));
        }

        // FILEDIALOG with a timer answering each dialog that opens: the name given is typed into
        // its file name box and the button named is pressed.
        private static int AnswerFileDialog(string fileName, string buttonText, int flag, ref ClaString names, out int dialogs)
        {
            // Counts the buttons pressed and is passed out as dialogs, so a test can tell how many
            // dialogs were answered.
            int answered = 0;
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    // Forms that are not shown are skipped.
                    if (!f.Visible)
                        continue;
                    // Every combo box of the DropDown style, which can be typed into, gets the
                    // name.
                    foreach (Control c in AllControls(f))
                        if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)
                            c.Text = fileName;
                    foreach (Control c in AllControls(f))
                        if (c is Button && c.Text.Replace("&", "") == buttonText)
                        {
                            // The press is counted but the timer keeps running, so a dialog that
                            // opens after this one is answered and counted too.
                            answered++;
                            ((Button)c).PerformClick();
                            return;
                        }
                }
            };
            timer.Start();
            int result = RTLProcs.FILEDIALOG("Orders", ref names, "All files|*.*", flag);
            timer.Dispose();
            dialogs = answered;
            return result;
        }

        [Fact]
        public void FileDialogPicksGiveTheFolderAndTheNames()
        {
            string dir = Path.Combine(Path.GetTempPath(), "procs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.txt"), "");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "");
            // The test works in the temp folder and puts back the previous current folder in
            // finally, before deleting the temp folder.
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                // FILE:Multi: the first file with its path, the others by name; the folder becomes
                // the current one.
                ClaString names = new ClaString(500);
                int dialogs;
                Assert.Equal(1, AnswerFileDialog("\"a.txt\" \"b.txt\"", "Open", 8, ref names, out dialogs));
                // a.txt comes back with the full path of dir, and b.txt follows after one space.
                Assert.Equal(Path.Combine(dir, "a.txt") + " b.txt", names.ToString().TrimEnd());
                Assert.Equal(dir, RTLProcs.PATH());
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void FolderDialogCancelledOpensNoOther()
        {
            // FILE:Directory cancelled gives 0 and an empty name.
            ClaString names = new ClaString(500);
            // The value is set beforehand so the test shows that cancelling clears it.
            names.AssignString("x");
            int dialogs;
            Assert.Equal(0, AnswerFileDialog("", "Cancel", 32, ref names, out dialogs));
            // One answered dialog means no other dialog opened after the cancelled one.
            Assert.Equal(1, dialogs);
            Assert.Equal("", names.ToString().TrimEnd());
        }

        [Fact]
        public void RefusesButtonsItCannotShow()
        {
            // BUTTON:Ok + BUTTON:Yes is no button set of the message box.
            Assert.Throws<System.ArgumentException>(() => RTLProcs.MESSAGE("x", "Orders", IconQuestion, "3", 1));
        }
    }
}
