using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Modal editor for picking one column of a table: the table named by the ScopeAttribute
    /// target, or else the primary table of the current view. Accepts and returns either the
    /// column or its name.
    /// </summary>
    public class IColumnTableTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && provider != null) {
                IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                ITable currentTable = ScopeTable.Find(context, provider);
                IColumn result = null;
                if (currentTable != null) {
                    IColumn selected = null;
                    if (value is string)
                        selected = currentTable.Column((string)value);
                    else
                        selected = value as IColumn;
                    // A column of another table is not preselected, since only this table's
                    // columns are listed.
                    if (selected != null && selected.Table != null && selected.Table.Name != currentTable.Name)
                        selected = null;
                    result = SelectFieldDialog.Select(service, currentTable, selected);
                }
                if (value is string || context.PropertyDescriptor.PropertyType == typeof(string)) {
                    if (result != null)
                        return result.Name;
                    else
                        return string.Empty;
                } else {
                    return result;
                }
            }
            return base.EditValue(context, provider, value);
        }
    }
}
