// Stand-in for the end-user designer of the report library (DevExpress.XtraReports.UserDesigner):
// the designer panel, which here shows the opened report as its printed lines, the report library
// manager behind the library explorer, the in-place name editor and the designer's message box.
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraReports.Design;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UserDesigner
{
    /// <summary>
    /// Has only None in this stub, unlike the library's ReportCommand, which lists the designer's
    /// many commands.
    /// </summary>
    public enum ReportCommand
    {
        None
    }

    /// <summary>The panel that hosts the report being designed, with the library commands.</summary>
    public class XRDesignPanel : Panel
    {
        readonly TextBox view = new TextBox();

        public XRDesignPanel()
        {
            view.Multiline = true;
            view.ReadOnly = true;
            view.ScrollBars = ScrollBars.Both;
            view.Dock = DockStyle.Fill;
            Controls.Add(view);
        }

        public ReportLibraryManager ReportLibraryManager { get; internal set; }
        public XtraReport Report { get; private set; }

        public void OpenReport(XtraReport report)
        {
            Report = report;
            StringBuilder sb = new StringBuilder();
            foreach (string[] line in report.CreateDocument())
                sb.AppendLine(line == null ? "\f" : string.Join(" ", line));
            view.Text = sb.ToString();
        }

        int newReports;

        public void AddNewReportToLibrary()
        {
            ReportLibraryManager.AddReport(new XtraReport { Name = "Report" + (++newReports) });
        }

        /// <summary>
        /// The report wizard with its data-source page: on Finish the new report, over the data set
        /// and adapter the page collected, lists the rows, a label for each column.
        /// </summary>
        public void AddNewReportToLibraryWithWizard()
        {
            NewDataSourceWizardRunner runner = new NewDataSourceWizardRunner();
            NewXtraReportStandardBuilderWizard wizard = (NewXtraReportStandardBuilderWizard)runner.Wizard;
            using (WizardForm form = new WizardForm { Page = new WizPageConfigClarion(runner) })
                if (form.ShowDialog() != DialogResult.OK)
                    return;
            DataTable table = wizard.Dataset.Tables[0];
            XtraReport report = new XtraReport { Name = "Report" + (++newReports), DataSource = wizard.Dataset, DataMember = table.TableName, DataAdapter = wizard.DataAdapters[0] };
            DetailBand detail = new DetailBand { Height = 25 };
            foreach (DataColumn column in table.Columns)
            {
                XRLabel label = new XRLabel { Left = 150 * detail.Controls.Count, Width = 150, Height = 25 };
                label.DataBindings.Add("Text", wizard.Dataset, table.TableName + "." + column.ColumnName, "");
                detail.Controls.Add(label);
            }
            report.Bands.Add(detail);
            ReportLibraryManager.AddReport(report);
        }

        public void AddExistingReportToLibrary()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "Reports (*.repx)|*.repx|All files (*.*)|*.*";
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;
                using (Stream s = File.OpenRead(dlg.FileName))
                {
                    XtraReport report = XtraReport.FromStream(s, true);
                    if (string.IsNullOrEmpty(report.Name))
                        report.Name = Path.GetFileNameWithoutExtension(dlg.FileName);
                    ReportLibraryManager.AddReport(report);
                }
            }
        }

        public void NewReportLibrary()
        {
            ReportLibraryManager.ReportLibrary = new ReportLibrary();
        }

        public void OpenReportLibraryFile()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "Report libraries (*.repxl)|*.repxl|All files (*.*)|*.*";
                if (dlg.ShowDialog() == DialogResult.OK)
                    ReportLibraryManager.ReportLibrary = ReportLibrary.Load(dlg.FileName, this);
            }
        }

        public void SaveReportLibrary()
        {
            ReportLibrary lib = ReportLibraryManager.ReportLibrary;
            string fileName = lib.FileName;
            if (string.IsNullOrEmpty(fileName))
                using (SaveFileDialog dlg = new SaveFileDialog())
                {
                    dlg.Filter = "Report libraries (*.repxl)|*.repxl";
                    if (dlg.ShowDialog() != DialogResult.OK)
                        return;
                    fileName = dlg.FileName;
                }
            lib.Save(fileName);
        }
    }

    /// <summary>Holds the report library being designed and carries out the explorer's commands.</summary>
    public class ReportLibraryManager
    {
        static ReportLibraryItem copied;
        ReportLibrary reportLibrary;
        XRDesignPanel designPanel;

        public event EventHandler ReportLibraryChanged;
        public event EventHandler ReportCollectionChanged;

        public ReportLibrary ReportLibrary
        {
            get { return reportLibrary; }
            set
            {
                reportLibrary = value;
                if (ReportLibraryChanged != null)
                    ReportLibraryChanged(this, EventArgs.Empty);
            }
        }

        public XRDesignPanel XRDesignPanel
        {
            get { return designPanel; }
            set
            {
                designPanel = value;
                if (value != null)
                    value.ReportLibraryManager = this;
            }
        }

        /// <summary>The grid that shows the selected item's properties, when the host has one.</summary>
        public PropertyGrid PropertyGrid { get; set; }

        public void ShowObjectInPropertyGrid(object obj)
        {
            if (PropertyGrid != null)
                PropertyGrid.SelectedObject = obj;
        }

        public void OpenLibraryItemInEditor(ReportLibraryItem item)
        {
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(item.Report)))
                XRDesignPanel.OpenReport(XtraReport.FromStream(ms, true));
        }

        public void AddReport(XtraReport report)
        {
            reportLibrary.AddReport(report);
            OnReportCollectionChanged();
        }

        public void RemoveReport(ReportLibraryItem item)
        {
            reportLibrary.LibraryItems.Remove(item);
            OnReportCollectionChanged();
        }

        /// <summary>The copy is kept for this process.</summary>
        public void CopyReport(ReportLibraryItem item)
        {
            copied = new ReportLibraryItem { Name = item.Name, Report = item.Report };
        }

        public bool IsReportInClipboard()
        {
            return copied != null;
        }

        public void PasteReport()
        {
            if (copied == null)
                return;
            reportLibrary.LibraryItems.Add(new ReportLibraryItem { Name = "Copy of " + copied.Name, Report = copied.Report });
            OnReportCollectionChanged();
        }

        void OnReportCollectionChanged()
        {
            if (ReportCollectionChanged != null)
                ReportCollectionChanged(this, EventArgs.Empty);
        }
    }
}

namespace DevExpress.XtraReports.Native
{
    /// <summary>Edits a library item's name in place: Enter accepts, Escape cancels.</summary>
    public class TextBoxEditor : TextBox
    {
        ReportLibraryItem item;

        public event EventHandler AcceptEditing;
        public event EventHandler CancelEditing;

        public ReportLibraryItem Item
        {
            get { return item; }
            set
            {
                item = value;
                Text = value == null ? "" : value.Name;
            }
        }

        public void AcceptChanges()
        {
            if (item != null && Text.Trim().Length > 0)
                item.Name = Text.Trim();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Return && AcceptEditing != null)
            {
                AcceptEditing(this, EventArgs.Empty);
                return true;
            }
            if (keyData == Keys.Escape && CancelEditing != null)
            {
                CancelEditing(this, EventArgs.Empty);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}

namespace DevExpress.XtraReports.Services
{
}

namespace DevExpress.XtraReports.Wizard
{
}

namespace DevExpress.XtraReports.Design.Commands
{
}

namespace DevExpress.XtraEditors
{
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // This stub passes the call to the plain Windows Forms message box, unlike the
            // library's XtraMessageBox, which shows its own skinned message form.
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
