/*
 * Lets a property grid edit a view descriptor that is stored as an XML string. EditValue turns the
 * current string into an RWViewDescriptor, hands it to a modal SchemaDlg, and serializes it back
 * to XML only when the dialog returns OK. ViewTypeConverter converts only to string, so the grid
 * shows a fixed placeholder instead of the XML and offers no typed-in editing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace Clarion.Data
{
  public class ViewUITypeEditor : System.Drawing.Design.UITypeEditor
  {
    private RWClasses.RWViewDescriptor m_View;

    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      // Modal makes the grid show an ellipsis button that opens EditValue.
      return System.Drawing.Design.UITypeEditorEditStyle.Modal;
    }

    private void Init()
    {
      DynFileAdapter.InitRTL();
    }
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
    {
      Init();      

      // Display editor form
      using (RWClasses.SchemaDlg editorForm = new RWClasses.SchemaDlg())
      {
        // A null or empty value starts from a fresh descriptor. The fresh descriptor is also kept
        // when the XML cannot be parsed, after the message box is shown.
        Object result = new RWClasses.RWViewDescriptor();

        if (value != null && ((string)value).Length > 0)
        {
          StringReader sr = new StringReader((string)value);
          try
          {
            result = m_ser.Deserialize(sr);
          }
          catch (Exception err)
          {
            MessageBox.Show(err.Message, RWClasses.CRWErr.GetStr(RWClasses.RWErrorMsg.ER_Error), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          }
        }

        // Display editor form
        m_View = (RWClasses.RWViewDescriptor)result;

        editorForm.View = m_View;
        editorForm.MayEmpty = true;
        editorForm.ShowDialog();

        // Commit changes if OK button pressed
        if (editorForm.DialogResult == DialogResult.OK)
        {
          // A descriptor with no File name is stored as an empty string rather than as XML, so the
          // next edit starts from a fresh descriptor.
          if ((m_View.File != null) && (m_View.File.Length > 0))
          {
            StringWriter sw = new StringWriter();
            m_ser.Serialize(sw, m_View);
            return sw.ToString();
          }
          else
          {
            return "";
          }

        }
      }

      // Cancelling the dialog leaves the property value unchanged.
      return value;
    }

    /// <summary>
    /// A single serializer per editor instance is used both to read and to write.
    /// </summary>
    private XmlSerializer m_ser = new XmlSerializer(typeof(RWClasses.RWViewDescriptor));

  }

  class ViewTypeConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return false;
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type sourceType)
    {
      if (sourceType == typeof(string))
      {
        return true;
      }
      return false;
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
      return "(View Descriptor)";

    }
  }
}
