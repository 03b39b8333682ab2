/*
 * Opens the List component editor dialog from the "..." of a list's Columns property and returns
 * the property value unchanged, so the value the grid holds stays the same object.
 */
namespace Clarion.Windows.Forms.Design {
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	/// <summary>
	/// Edits the Columns of a List (the "..." of the property) in the column editor dialog.
	/// </summary>
	public class ListColumnsEditor : UITypeEditor {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			List list = context == null ? null : context.Instance as List;
			// The dialog opens only for a sited List and when the provider gives the editor
			// service; otherwise nothing is shown.
			if (provider != null && list != null && list.Site != null) {
				IWindowsFormsEditorService edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
				if (edSvc != null) {
					using (Form dlg = new ListComponentEditor(list)) {
						edSvc.ShowDialog(dlg);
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
