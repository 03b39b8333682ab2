/*
 * Lets the property grid pick a DLL path through a file dialog, giving back either the chosen file
 * or the unchanged value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace DevExpress.XtraReports.Design {
    /// <summary>
    /// Edits the library path of an external function: an open-file dialog for a DLL.
    /// </summary>
    public class ClaExternalFunctionPathCollectionEditor : UITypeEditor {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            // Modal makes the grid show an ellipsis button that opens the dialog.
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            using(OpenFileDialog dlg = new OpenFileDialog()) {
                dlg.Filter = "Libraries (*.dll)|*.dll|All files (*.*)|*.*";
                // The dialog opens at the current path; a value that is not text leaves it empty.
                dlg.FileName = value as string;
                if(dlg.ShowDialog() == DialogResult.OK)
                    return dlg.FileName;
            }
            // A cancelled dialog keeps the old value.
            return value;
        }
    }
}
