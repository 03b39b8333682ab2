/*
 * Edits a RWViewDescriptor through its dictionary path, primary file, filter and order. Leaving
 * the dictionary box, or picking a dictionary with the ... button, opens it and lists its tables
 * as file choices. On OK the values are written into View, which is created if none was set. When
 * a dictionary is named, the descriptor's files, paths and pictures are then filled from it. Any
 * failure shows a message and keeps the dialog open. Callers set View and MayEmpty before showing
 * the dialog and read View after an OK result.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DorbeVo.DataDictionary;

namespace RWClasses
{
  /// <summary>
  /// SchemaDlg edits a view descriptor: its dictionary, primary file, filter and order.
  /// </summary>
  public class SchemaDlg : Form
  {
    private RWViewDescriptor m_View;
    /// <summary>
    /// Read only by btnOK_Click; when false, an empty file name is refused.
    /// </summary>
    private bool m_MayEmpty;
    private TextBox txtDict = new TextBox();
    private Button btnDict = new Button();
    private ComboBox txtFile = new ComboBox();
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
      ClientSize = new Size(360, 180);
      AddRow("&Dictionary:", txtDict, 12);
      txtDict.Validated += new EventHandler(txtDict_Validated);
      // Shrinks the box from 270 to 240 pixels so that it ends at x 318, before the browse button
      // placed at x 324.
      txtDict.Width -= 30;
      btnDict.Text = "...";
      btnDict.SetBounds(324, 11, 24, 22);
      btnDict.Click += new EventHandler(btnDict_Click);
      Controls.Add(btnDict);
      AddRow("&File:", txtFile, 42);
      AddRow("F&ilter:", txtFilter, 72);
      AddRow("&Order:", txtOrder, 102);
      btnOK.Text = "OK";
      btnOK.SetBounds(192, 142, 75, 25);
      btnOK.Click += new EventHandler(btnOK_Click);
      btnCancel.Text = "Cancel";
      btnCancel.SetBounds(273, 142, 75, 25);
      btnCancel.DialogResult = DialogResult.Cancel;
      Controls.Add(btnOK);
      Controls.Add(btnCancel);
      AcceptButton = btnOK;
      CancelButton = btnCancel;
    }

    private void AddRow(string caption, Control box, int top)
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
        // Only the reference is kept and the boxes are copied from it now; the descriptor itself
        // changes only in btnOK_Click. A null value clears every box.
        m_View = value;
        txtDict.Text = value == null ? "" : value.DictName;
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

    private void btnDict_Click(object sender, EventArgs e)
    {
      using (OpenFileDialog dlg = new OpenFileDialog())
      {
        dlg.Filter = "Dictionary (*.dct)|*.dct;*.DCT|All files (*.*)|*.*";
        if (dlg.ShowDialog(this) == DialogResult.OK)
        {
          txtDict.Text = dlg.FileName;
          // Setting Text does not raise Validated, which comes only when focus leaves the box, so
          // the handler is called here to refresh the file list.
          txtDict_Validated(sender, e);
        }
      }
    }

    /// <summary>The dictionary named in the dialog, opened to read; null (and said when asked) when it cannot be.</summary>
    private DataDictionaryUser OpenDictionary(bool say)
    {
      DataDictionaryUser user = null;
      try
      {
        // The path is made absolute against the current directory. Any exception while opening
        // counts the same as a dictionary that did not open.
        user = new DataDictionaryUser(Path.GetFullPath(txtDict.Text.Trim()), true);
      }
      catch (Exception)
      {
      }
      if (user != null && user.IsOpen)
        return user;
      if (say)
        MessageBox.Show(CRWErr.GetStr(RWErrorMsg.ER_OpenDict), CRWErr.GetStr(RWErrorMsg.ER_Error), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      return null;
    }

    /// <summary>The file is picked from the tables of the dictionary.</summary>
    private void txtDict_Validated(object sender, EventArgs e)
    {
      // Clearing first means an empty or unreadable dictionary leaves no old table names in the
      // list.
      txtFile.Items.Clear();
      DataDictionaryUser user = txtDict.Text.Trim().Length == 0 ? null : OpenDictionary(false);
      if (user == null)
        return;
      foreach (DDBaseFile table in ((DDDataDictionary)user.DataDictionary).Tables)
        txtFile.Items.Add(table.Name);
      user.Close();
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
      // A file name made only of spaces counts as empty; with MayEmpty set, the view is saved with
      // an empty File.
      if (txtFile.Text.Trim().Length == 0 && !m_MayEmpty)
      {
        MessageBox.Show(CRWErr.GetStr(RWErrorMsg.ER_MustSelectFile), CRWErr.GetStr(RWErrorMsg.ER_Error), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return;
      }
      if (m_View == null)
        m_View = new RWViewDescriptor();
      // These fields are written before the dictionary is checked, so after a failure below they
      // are already changed in View while the dialog stays open.
      m_View.File = txtFile.Text.Trim();
      m_View.Filter = txtFilter.Text;
      m_View.Order = txtOrder.Text;
      // with a dictionary the view gets what the converter gives it: each file's structure, path and pictures
      if (txtDict.Text.Trim().Length > 0)
      {
        DataDictionaryUser user = OpenDictionary(true);
        if (user == null)
          return;
        try
        {
          string dictName = Path.GetFullPath(txtDict.Text.Trim());
          // Files are looked for next to the dictionary; for example, dictionary C:\Data\app.dct
          // and file CUSTOMER give the path C:\Data\CUSTOMER.TPS.
          m_View.FillFiles((DDDataDictionary)user.DataDictionary, dictName, Path.GetDirectoryName(dictName));
        }
        catch (InvalidDataException err)
        {
          MessageBox.Show(err.Message, CRWErr.GetStr(RWErrorMsg.ER_Error), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          return;
        }
        finally
        {
          // Runs on success, after a reported InvalidDataException and on any other exception
          // alike.
          user.Close();
        }
      }
      DialogResult = DialogResult.OK;
    }
  }
}
