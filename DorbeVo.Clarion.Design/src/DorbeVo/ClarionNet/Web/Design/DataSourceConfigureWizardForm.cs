/*
 * Lets the user choose the FILE of a data source and which of its fields it uses. The constructor
 * fills the combo from the file list the designer builds from the source's current file and
 * fields. Choosing a file refills the checked list with "*" at index 0, then that file's fields,
 * each checked as the file info marks it. The ItemCheck handler keeps "*" and single fields apart,
 * and FileName and FieldNames read the choice once the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DorbeVo.ClarionNet.Web.Design
{
    /// <summary>
    /// Configures a ClarionDataSource: the FILE it reads (from the files of the current project)
    /// and its fields, all of them ("*") or those checked.
    /// </summary>
    public class DataSourceConfigureWizardForm : Form
    {
        private const string AllFields = "*";

        private Dictionary<string, ClarionDataSourceDesigner.FileStructureInfo> m_files;
        private ComboBox cmbFile;
        private CheckedListBox lstFields;
        private Label lblFile;
        private Label lblFields;
        private Button btnOk;
        private Button btnCancel;

        public DataSourceConfigureWizardForm(ClarionDataSource dataSource)
        {
            InitializeComponent();
            this.Text = "Configure Data Source - " + dataSource.ID;
            m_files = ClarionDataSourceDesigner.GetFilesList(dataSource.FileName, dataSource.Fields);
            foreach (string file in m_files.Keys)
            {
                cmbFile.Items.Add(file);
            }
            // The file set before is chosen again, else the first one.
            int index = dataSource.FileName == null ? -1 : cmbFile.FindStringExact(dataSource.FileName);
            if (index < 0 && cmbFile.Items.Count > 0)
                index = 0;
            // A change of SelectedIndex raises cmbFile_SelectedIndexChanged, which fills the field
            // list; with no files the index stays -1 and OK stays disabled.
            cmbFile.SelectedIndex = index;
            btnOk.Enabled = index >= 0;
        }

        /// <summary>The chosen file.</summary>
        public string FileName
        {
            get { return cmbFile.SelectedItem as string; }
        }

        /// <summary>"*" for every field, else the checked fields separated by ";".</summary>
        public string FieldNames
        {
            get
            {
                // No checks at all count as every field, as does a checked "*"; checked fields A
                // and C give "A;C".
                if (lstFields.CheckedItems.Count == 0 || lstFields.GetItemChecked(0))
                    return AllFields;
                List<string> names = new List<string>();
                foreach (object item in lstFields.CheckedItems)
                    names.Add((string)item);
                return string.Join(";", names.ToArray());
            }
        }

        private void cmbFile_SelectedIndexChanged(object sender, EventArgs e)
        {
            lstFields.Items.Clear();
            ClarionDataSourceDesigner.FileStructureInfo info;
            // With no chosen file, or a name missing from m_files, the field list stays empty.
            if (FileName == null || !m_files.TryGetValue(FileName, out info))
                return;
            // "*" must stay at index 0: lstFields_ItemCheck and FieldNames both test that
            // position.
            lstFields.Items.Add(AllFields, info.Checked);
            foreach (KeyValuePair<string, ClarionDataSourceDesigner.FileStructureFieldInfo> field in info.Fields)
            {
                lstFields.Items.Add(field.Key, field.Value.Checked);
            }
            btnOk.Enabled = true;
        }

        private void lstFields_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // "*" and single fields exclude each other.
            if (e.NewValue != CheckState.Checked)
                return;
            // ItemCheck fires before the new state is stored; the SetItemChecked calls re-enter
            // this handler with Unchecked, so they return at once.
            if (e.Index == 0)
            {
                for (int i = 1; i < lstFields.Items.Count; i++)
                    lstFields.SetItemChecked(i, false);
            }
            else
            {
                lstFields.SetItemChecked(0, false);
            }
        }

        private void InitializeComponent()
        {
            this.lblFile = new Label();
            this.cmbFile = new ComboBox();
            this.lblFields = new Label();
            this.lstFields = new CheckedListBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            //
            // lblFile
            //
            this.lblFile.AutoSize = true;
            this.lblFile.Location = new Point(12, 15);
            this.lblFile.Text = "File:";
            //
            // cmbFile
            //
            this.cmbFile.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbFile.Location = new Point(80, 12);
            this.cmbFile.Size = new Size(292, 21);
            this.cmbFile.TabIndex = 0;
            this.cmbFile.SelectedIndexChanged += new EventHandler(this.cmbFile_SelectedIndexChanged);
            //
            // lblFields
            //
            this.lblFields.AutoSize = true;
            this.lblFields.Location = new Point(12, 45);
            this.lblFields.Text = "Fields:";
            //
            // lstFields
            //
            this.lstFields.CheckOnClick = true;
            this.lstFields.Location = new Point(80, 42);
            this.lstFields.Size = new Size(292, 184);
            this.lstFields.TabIndex = 1;
            this.lstFields.ItemCheck += new ItemCheckEventHandler(this.lstFields_ItemCheck);
            //
            // btnOk
            //
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(216, 238);
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "Ok";
            //
            // btnCancel
            //
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(297, 238);
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            //
            // DataSourceConfigureWizardForm
            //
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(384, 273);
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.cmbFile);
            this.Controls.Add(this.lblFields);
            this.Controls.Add(this.lstFields);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
