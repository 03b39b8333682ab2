using System;
using System.Drawing;
using System.Windows.Forms;

namespace RWClasses
{
  /// <summary>
  /// SchemaDlg edits a view descriptor: its primary file, filter and order.
  /// </summary>
  public class SchemaDlg : Form
  {
    private RWViewDescriptor m_View;
    private bool m_MayEmpty;
    private TextBox txtFile = new TextBox();
    private TextBox txtFilter = new TextBox();
    private TextBox txtOrder = new TextBox();
    private Button btnOK = new Button();
    private Button btnCancel = new Button();

    public SchemaDlg()
    {
      Text = "View Descriptor";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MinimizeBox = MaximizeBox = false;
      StartPosition = FormStartPosition.CenterParent;
      ClientSize = new Size(360, 150);
      AddRow("&File:", txtFile, 12);
      AddRow("F&ilter:", txtFilter, 42);
      AddRow("&Order:", txtOrder, 72);
      btnOK.Text = "OK";
      btnOK.SetBounds(192, 112, 75, 25);
      btnOK.Click += new EventHandler(btnOK_Click);
      btnCancel.Text = "Cancel";
      btnCancel.SetBounds(273, 112, 75, 25);
      btnCancel.DialogResult = DialogResult.Cancel;
      Controls.Add(btnOK);
      Controls.Add(btnCancel);
      AcceptButton = btnOK;
      CancelButton = btnCancel;
    }

    private void AddRow(string caption, TextBox box, int top)
    {
      Label label = new Label();
      label.Text = caption;
      label.SetBounds(12, top + 3, 60, 20);
      box.SetBounds(78, top, 270, 20);
      Controls.Add(label);
      Controls.Add(box);
    }

    public RWViewDescriptor View
    {
      get { return m_View; }
      set
      {
        m_View = value;
        txtFile.Text = value == null ? "" : value.File;
        txtFilter.Text = value == null ? "" : value.Filter;
        txtOrder.Text = value == null ? "" : value.Order;
      }
    }

    /// <summary>When true the dialog may be closed with OK and no file chosen.</summary>
    public bool MayEmpty
    {
      get { return m_MayEmpty; }
      set { m_MayEmpty = value; }
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
      if (txtFile.Text.Trim().Length == 0 && !m_MayEmpty)
      {
        MessageBox.Show(CRWErr.GetStr(RWErrorMsg.ER_MustSelectFile), CRWErr.GetStr(RWErrorMsg.ER_Error), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return;
      }
      if (m_View == null)
        m_View = new RWViewDescriptor();
      m_View.File = txtFile.Text.Trim();
      m_View.Filter = txtFilter.Text;
      m_View.Order = txtOrder.Text;
      DialogResult = DialogResult.OK;
    }
  }
}
