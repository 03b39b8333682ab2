using System.IO;
using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// Programs of several source files (a PROGRAM and its MEMBER modules), and a window program.
    /// </summary>
    public partial class CompileAndRunTests
    {
        [Fact]
        public void MemberModuleProceduresMeetTheirMapPrototypes()
        {
            File.WriteAllText(Path.Combine(m_dir, "main.cln"),
@"  PROGRAM
  MAP
    MODULE('util.cln')
Twice   PROCEDURE(LONG n),LONG
Greet   PROCEDURE(STRING who)
    END
  END
Calls  LONG
  CODE
  Greet('member')
  System.Console.WriteLine(Twice(21) & ' ' & Calls)
");
            File.WriteAllText(Path.Combine(m_dir, "util.cln"),
@"  MEMBER('main.cln')
Prefix  CLASTRING(6)
Twice PROCEDURE(LONG n)
  CODE
  Calls += 1
  RETURN n * 2

Greet PROCEDURE(STRING who)
  CODE
  Prefix = 'Hello'
  System.Console.WriteLine(CLIP(Prefix) & ' ' & who & ' ' & Twice(2))
");
            string output;
            Assert.True(Exec(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "clc.exe"), "main.cln util.cln", m_dir, out output) == 0, output);
            Exec(Path.Combine(m_dir, "main.exe"), "", m_dir, out output);
            Assert.Equal("Hello member 4\n42 2\n", output.Replace("\r\n", "\n"));
        }
        /// <summary>
        /// A window as the compiler's programs make one: a CLASS derived from the Windows Forms
        /// Form holding the runtime's Entry control (picture @n10.2) and a button; shown, the
        /// button clicked, the dialog result and the formatted entry read back. Needs a display
        /// (xvfb-run).
        /// </summary>
        [Fact]
        public void WindowWithRuntimeEntryAndButton()
        {
            string output = CompileAndRun(
@"  PROGRAM
  USING(System.Windows.Forms)
Dlg  CLASS(Form),TYPE
Amount      &Clarion.Windows.Forms.Entry
OkButton    &Button
Construct   PROCEDURE()
     END
W  &Dlg
  CODE
  W &= NEW Dlg()
  W.Show()
  W.Amount.Value = 1234.5
  W.OkButton.PerformClick()
  System.Console.WriteLine(W.DialogResult.ToString() & ' ' & CLIP(LEFT(W.Amount.Text)) & ' ' & W.Controls.Count)
  W.Close()

Dlg.Construct PROCEDURE()
  CODE
  SELF.Amount &= NEW Clarion.Windows.Forms.Entry()
  SELF.Amount.Picture = '@n10.2'
  SELF.Controls.Add(SELF.Amount)
  SELF.OkButton &= NEW Button()
  SELF.OkButton.DialogResult = DialogResult.OK
  SELF.OkButton.Top = 30
  SELF.Controls.Add(SELF.OkButton)
");
            Assert.Equal("OK 1,234.50 2\n", output);
        }
    }
}
