// Stand-in for the report wizard framework of the report library: the wizard window, which shows
// one interior page at a time with Back/Next/Finish buttons, the page base class, the runners and
// the report builder wizard that collects the data set; and the library's plain button.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    [Flags]
    public enum WizardButton
    {
        None = 0,
        Back = 1,
        Next = 2,
        Finish = 4,
        DisabledFinish = 8
    }

    /// <summary>The wizard window: one page at a time, its buttons as the page sets them.</summary>
    public class WizardForm : Form
    {
        readonly Button back = new Button();
        readonly Button next = new Button();
        readonly Button finish = new Button();
        InteriorWizardPage page;
        WizardButton buttons;

        public WizardForm()
        {
            ClientSize = new Size(500, 360);
            FlowLayoutPanel bar = new FlowLayoutPanel();
            bar.Dock = DockStyle.Bottom;
            bar.FlowDirection = FlowDirection.RightToLeft;
            bar.Height = 36;
            finish.Text = "Finish";
            next.Text = "Next >";
            back.Text = "< Back";
            bar.Controls.AddRange(new Control[] { finish, next, back });
            Controls.Add(bar);
            back.Click += delegate { Page.WizardBack(); };
            next.Click += delegate { Page.WizardNext(); };
            finish.Click += delegate
            {
                if (Page.WizardFinish())
                    DialogResult = DialogResult.OK;
            };
        }

        /// <summary>The page name the last Back or Next asked for.</summary>
        public string RequestedPage { get; internal set; }

        public InteriorWizardPage Page
        {
            get { return page; }
            set
            {
                if (page != null)
                    Controls.Remove(page);
                page = value;
                page.Wizard = this;
                page.Dock = DockStyle.Fill;
                Controls.Add(page);
                page.BringToFront();
                page.SetActive();
            }
        }

        public WizardButton WizardButtons
        {
            get { return buttons; }
            set
            {
                buttons = value;
                back.Enabled = (value & WizardButton.Back) != 0;
                next.Enabled = (value & WizardButton.Next) != 0;
                finish.Enabled = (value & WizardButton.Finish) != 0;
            }
        }
    }

    /// <summary>A wizard page with a header: title, subtitle, picture and separator.</summary>
    public class InteriorWizardPage : UserControl
    {
        protected Panel headerPanel = new Panel();
        protected Label titleLabel = new Label();
        protected Label subtitleLabel = new Label();
        protected PictureBox headerPicture = new PictureBox();
        protected Label headerSeparator = new Label();

        public InteriorWizardPage()
        {
            Size = new Size(500, 320);
            headerPanel.SetBounds(0, 0, 500, 58);
            headerPanel.BackColor = Color.White;
            titleLabel.SetBounds(12, 8, 400, 20);
            titleLabel.Font = new Font(Font, FontStyle.Bold);
            subtitleLabel.SetBounds(24, 30, 400, 20);
            headerPicture.SetBounds(440, 4, 48, 48);
            headerSeparator.SetBounds(0, 58, 500, 2);
            headerSeparator.BorderStyle = BorderStyle.Fixed3D;
            Controls.AddRange(new Control[] { titleLabel, subtitleLabel, headerPicture, headerPanel, headerSeparator });
        }

        public WizardForm Wizard { get; set; }

        internal void SetActive() { OnSetActive(); }
        internal void WizardBack() { Wizard.RequestedPage = OnWizardBack(); }
        internal void WizardNext() { Wizard.RequestedPage = OnWizardNext(); }
        internal bool WizardFinish() { return OnWizardFinish(); }

        protected virtual bool OnSetActive()
        {
            UpdateWizardButtons();
            return true;
        }

        protected virtual void UpdateWizardButtons()
        {
            Wizard.WizardButtons = WizardButton.Back | WizardButton.Next;
        }

        protected virtual string OnWizardNext() { return null; }
        protected virtual string OnWizardBack() { return null; }
        protected virtual bool OnWizardFinish() { return true; }
    }
}

namespace DevExpress.XtraEditors
{
    public class SimpleButton : Button
    {
    }
}

namespace DevExpress.XtraReports.Design
{
    /// <summary>What the report wizard collects: the data set and the adapters that fill it.</summary>
    public class NewXtraReportStandardBuilderWizard
    {
        readonly List<IDbDataAdapter> dataAdapters = new List<IDbDataAdapter>();

        public NewXtraReportStandardBuilderWizard()
        {
            DatasetName = "DataSet1";
        }

        public string DatasetName { get; set; }
        public DataSet Dataset { get; set; }
        public List<IDbDataAdapter> DataAdapters { get { return dataAdapters; } }
    }

    public class XRWizardRunnerBase
    {
        public XRWizardRunnerBase()
        {
            Wizard = new NewXtraReportStandardBuilderWizard();
        }

        public object Wizard { get; protected set; }
    }

    /// <summary>Runs the wizard for a new data source only.</summary>
    public class NewDataSourceWizardRunner : XRWizardRunnerBase
    {
    }
}
