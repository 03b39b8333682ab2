/*
 * Modal editor for a list of column names drawn from a single table. The table is named by the
 * sibling property that the property's ScopeAttribute points at. The current value becomes the
 * preselected columns, either read as a sequence of names or parsed as text by the table. The
 * dialog offers every column of that table and omits none. The chosen columns come back as a
 * comma-joined string for text properties, or as a list of names otherwise.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System;
using System.Windows.Forms.Design;

namespace DorbeVo.DataDictionary.Design
{
    public class ITableColumnNameCollectionTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && provider != null) {
                IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                IDataDictionaryProvider ddprov = (IDataDictionaryProvider)provider.GetService(typeof(IDataDictionaryProvider));
                ITable currentTable = null;
                // Any failure while resolving the scope table (missing attribute target, null
                // value, no dictionary provider) is swallowed and treated as "no table", so the
                // editor then returns the value unchanged.
                try {
                    ScopeAttribute scopeAttribute = null;
                    // The attribute's Scope is the name of another property on the edited
                    // instance. That property's value supplies the table name, through its Name
                    // when it is a named entity and through ToString otherwise.
                    scopeAttribute = (ScopeAttribute)context.PropertyDescriptor.Attributes[typeof(ScopeAttribute)];
                    if (scopeAttribute != null) {
                        PropertyDescriptorCollection collection = TypeDescriptor.GetProperties(context.Instance);
                        // The search ignores case, so the scope name need not match the property's
                        // casing.
                        PropertyDescriptor property = collection.Find(scopeAttribute.Scope, true);
                        Object temp = property.GetValue(context.Instance);
                        String tableName = null;
                        if (temp is INamedEntity) {
                            tableName = ((INamedEntity)temp).Name;
                        } else {
                            tableName = temp.ToString();
                        }
                        currentTable = ddprov.DataDictionary.Table(tableName);
                    }
                } catch {
                    currentTable = null;
                }

                if (currentTable != null) {
                    List<IColumn> selected = new List<IColumn>();

                    if (value != null) {
                        // Each name is looked up on its own, so the preselection keeps the order
                        // of the names.
                        if (value is IEnumerable<string>) {
                            foreach (string item in value as IEnumerable<string>) {
                                selected.Add(currentTable.Column(item));
                            }
                        }
                        else if (value != null) {
                            // Any other value is turned into text and parsed by the table's
                            // ColumnsFromString.
                            selected = new List<IColumn>(currentTable.ColumnsFromString(value.ToString()));
                        }
                    }

                    List<IColumn> columns = new List<IColumn>();
                    // The empty list created above is replaced by the dialog's result. The title
                    // includes the table name, and the empty list passed last omits no columns.
                    columns = SelectDictionaryCollection<IColumn>.Select(service, "Select columns from tables " + currentTable.Name, currentTable.Columns, selected, new List<IColumn>());

                    // No spaces are added between names, so choosing ID and Name gives "ID,Name".
                    // Choosing nothing gives an empty string.
                    if (value is string || context.PropertyDescriptor.PropertyType == typeof(string)) {
                        bool notFirst = false;
                        System.Text.StringBuilder resultcolumns = new System.Text.StringBuilder();
                        foreach (IColumn item in columns) {
                            if (notFirst)
                                resultcolumns.Append(",");
                            resultcolumns.Append(item.Name);
                            notFirst = true;
                        }
                        return resultcolumns.ToString();
                    } else {
                        // A new List<string> is returned rather than the original collection being
                        // updated.
                        List<string> result = new List<string>();
                        foreach (IColumn item in columns) {
                            result.Add(item.Name);
                        }
                        return result;
                    }
                }
                // Without a resolvable table the editor cannot open, so the value is kept as given.
                return value;
            }
            return base.EditValue(context, provider, value);
        }
    }
}
