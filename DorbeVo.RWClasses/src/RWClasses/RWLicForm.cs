/*
 * Shows a fixed modal dialog that collects a name and a serial and checks the serial with the
 * SerialsManager it was given. Only then does it write both values into the Properties object it
 * was given. The name box starts with the stored name and the serial box starts empty. Cancel or
 * Escape closes without storing anything; Enter runs the same check as OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ICSharpCode.Core;
using SeriousBit.Licensing;

namespace RWClasses
{
  /// <summary>
  /// RWLicForm asks for the name and serial that activate the Report Writer. Only a serial the
  /// serials manager accepts is stored; the dialog then closes with OK.
  /// </summary>
  public class RWLicForm : Form
  {
    private SerialsManager m_manager;
    private Properties m_prop;
    private TextBox txtName = new TextBox();
    private TextBox txtSerial = new TextBox();

    public RWLicForm(SerialsManager manager, Properties prop)
    {
      m_manager = manager;
      m_prop = prop;
      Text = "Report Writer - Product Activation";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MinimizeBox = MaximizeBox = false;
      StartPosition = FormStartPosition.CenterScreen;
      ClientSize = new Size(360, 120);
      Label lblName = new Label();
      lblName.Text = "&Name:";
      lblName.SetBounds(12, 15, 60, 20);
      txtName.SetBounds(78, 12, 270, 20);
      // When no name is stored, the box gets the empty default rather than null.
      txtName.Text = prop.Get<string>(RWLic.propNameString, "");
      Label lblSerial = new Label();
      lblSerial.Text = "&Serial:";
      lblSerial.SetBounds(12, 45, 60, 20);
      txtSerial.SetBounds(78, 42, 270, 20);
      Button btnOK = new Button();
      btnOK.Text = "OK";
      btnOK.SetBounds(192, 84, 75, 25);
      btnOK.Click += new EventHandler(btnOK_Click);
      Button btnCancel = new Button();
      btnCancel.Text = "Cancel";
      btnCancel.SetBounds(273, 84, 75, 25);
      btnCancel.DialogResult = DialogResult.Cancel;
      Controls.AddRange(new Control[] { lblName, txtName, lblSerial, txtSerial, btnOK, btnCancel });
      AcceptButton = btnOK;
      CancelButton = btnCancel;
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
      string serial = txtSerial.Text.Trim();
      // The trimmed serial is both the one checked and the one stored, so spaces around a pasted
      // serial do not matter. When the check fails, the dialog stays open.
      if (!m_manager.IsValid(serial))
      {
        MessageBox.Show("The Serial number is invalid", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return;
      }
      m_prop.Set<string>(RWLic.propNameString, txtName.Text.Trim());
      m_prop.Set<string>(RWLic.propSerialString, serial);
      // Setting DialogResult closes the modal dialog, and it is set only after both values are
      // stored.
      DialogResult = DialogResult.OK;
    }
  }
}
