using System.Windows.Forms;
using Clarion;
using Xunit;

namespace DorbeVo.Clarion.Runtime.Procedures.Tests
{
    // MESSAGE as generated code calls it, answered by pressing one of its buttons (under Xvfb).
    public class MessageTests
    {
        // BUTTON:Yes + BUTTON:No, BUTTON:No as default, ICON:Question.
        private const string Buttons = "6";
        private const int ButtonNo = 4;
        private const string IconQuestion = "\u00FF\x03\0\0";

        private static int AnswerWith(string buttonText, string text)
        {
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Text != "Orders")
                        continue;
                    foreach (Control c in AllControls(f))
                    {
                        Button b = c as Button;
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
            int result = RTLProcs.MESSAGE(text, "Orders", IconQuestion, Buttons, ButtonNo);
            timer.Dispose();
            return result;
        }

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
            Assert.Equal(2, AnswerWith("Yes", "Delete the order?"));
        }

        [Fact]
        public void RefusesButtonsItCannotShow()
        {
            // BUTTON:Ok + BUTTON:Yes is no button set of the message box.
            Assert.Throws<System.ArgumentException>(() => RTLProcs.MESSAGE("x", "Orders", IconQuestion, "3", 1));
        }
    }
}
