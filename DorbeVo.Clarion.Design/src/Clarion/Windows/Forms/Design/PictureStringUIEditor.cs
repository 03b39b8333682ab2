namespace Clarion.Windows.Forms.Design {
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	/// <summary>
	/// Edits a picture string (Picture properties of Entry, list columns and styles) in the
	/// runtime's picture editor dialog.
	/// </summary>
	public class PictureStringUIEditor : UITypeEditor {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			if (provider != null) {
				IWindowsFormsEditorService edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
				if (edSvc != null) {
					// No favourites file: the dialog shows no picture pool.
					using (PictureEditor dlg = new PictureEditor(value as string, null)) {
						if (edSvc.ShowDialog(dlg) == DialogResult.OK)
							value = dlg.Picture;
					}
				}
			}
			return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			return UITypeEditorEditStyle.Modal;
		}
	}
}
