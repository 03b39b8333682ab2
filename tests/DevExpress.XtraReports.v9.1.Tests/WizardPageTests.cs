/*
 * Checks that the page for configuring the data view enables Next only after its schema dialog is
 * confirmed, and that pressing Back requests the dataset page.
 */
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraReports.Design;
using RWClasses;
using Xunit;

// the window tests take turns: one Windows Forms loop under Mono
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WizardPageTests
{
    [Fact]
    public void ConfiguringTheViewEnablesNextAndBackClearsIt()
    {
        using (var wizard = new WizardForm())
        {
            var page = new WizPageConfigClarion(new XRWizardRunnerBase());
            wizard.Page = page;
            wizard.Show();
            // Before any configuring, only Back is enabled and Finish is shown disabled.
            Assert.Equal(WizardButton.Back | WizardButton.DisabledFinish, wizard.WizardButtons);

            // The schema dialog opens modally: a timer names the primary file and presses OK.
            var timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // The timer keeps polling until the dialog exists, then stops, so the dialog is
                // filled in only once.
                SchemaDlg dlg = Application.OpenForms.OfType<SchemaDlg>().FirstOrDefault();
                if (dlg == null)
                    return;
                timer.Stop();
                dlg.Controls.OfType<ComboBox>().Single().Text = "CUSTOMER";
                dlg.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            };
            timer.Start();
            // This click blocks inside the modal dialog until the timer presses OK.
            page.Controls.OfType<SimpleButton>().Single().PerformClick();
            Assert.Equal(WizardButton.Back | WizardButton.Next | WizardButton.DisabledFinish, wizard.WizardButtons);

            // Back is found by its caption among the buttons of the wizard's flow panel.
            wizard.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().First(b => b.Text == "< Back").PerformClick();
            Assert.Equal("WizPageDataset", wizard.RequestedPage);
        }
    }
}
