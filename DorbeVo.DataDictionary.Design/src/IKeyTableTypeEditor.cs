/*
 * Modal editor that lets the user pick a key belonging to one table. The table comes from a
 * ScopeAttribute on the property, which names a sibling property whose value gives the table name.
 * Without that attribute, the primary table of the current view is used. The current key is
 * preselected only if it belongs to that table. If no table can be resolved, no dialog opens and
 * the result is empty. Without a dictionary provider the base editor is used.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System;

namespace DorbeVo.DataDictionary.Design
{
    public class IKeyTableTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && provider != null) {
                IDataDictionaryProvider ddprov = (IDataDictionaryProvider)provider.GetService(typeof(IDataDictionaryProvider));
                if (ddprov != null) {
                    IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                    IKey selected = null;
                    ITable currentTable = null;
                    try {
                        ScopeAttribute scopeAttribute = null;
                        // ScopeAttribute.Scope names another property of the edited instance. For
                        // example, Scope "Table" reads that property, and a value whose Name is
                        // "Orders" selects the Orders table.
                        scopeAttribute = (ScopeAttribute)context.PropertyDescriptor.Attributes[typeof(ScopeAttribute)];
                        if (scopeAttribute != null) {
                            PropertyDescriptorCollection collection = TypeDescriptor.GetProperties(context.Instance);
                            // The property is looked up ignoring case.
                            PropertyDescriptor property = collection.Find(scopeAttribute.Scope, true);
                            Object temp = property.GetValue(context.Instance);
                            String tableName = null;
                            if (temp is INamedEntity) {
                                tableName = ((INamedEntity)temp).Name;
                            } else {
                                tableName = temp.ToString();
                            }
                            currentTable = ddprov.DataDictionary.Table(tableName);
                        } else {
                            IViewProvider viewprov = (IViewProvider)provider.GetService(typeof(IViewProvider));
                            // A view in the to-do state yields no table.
                            if (viewprov != null && !viewprov.IsToDo)
                                currentTable = viewprov.View.PrimaryTable;
                        }
                    } catch {
                        // Any exception while resolving, such as a scope naming no property,
                        // leaves no table.
                        currentTable = null;
                    }
                    // A key object value is taken directly as the preselection.
                    if (value != null && !(value is string))
                        selected = value as IKey;
                    if (currentTable != null) {
                        if (value != null) {
                            // Text values are looked up as key names within the resolved table.
                            if (value is string || context.PropertyDescriptor.PropertyType == typeof(string))
                                selected = currentTable.Key((value as string));
                        }
                        // A preselected key from a different table is dropped, compared by table
                        // name.
                        if (selected != null && currentTable.Name != selected.Table.Name)
                            selected = null;
                    }

                    IKey result = null;
                    // Without a table no dialog is shown and result stays null.
                    if (currentTable != null) {
                        result = SelectKeyDialog.Select(service, ddprov.DataDictionary, currentTable, selected);
                    }
                    // Text properties get the key's name, or an empty string when nothing was
                    // chosen. Others get the key or null.
                    if (value is string || context.PropertyDescriptor.PropertyType == typeof(string)) {
                        if (result != null)
                            return result.Name;
                        else
                            return string.Empty;
                    } else {
                        return result;
                    }
                }
            }
            return base.EditValue(context, provider, value);
        }
    }
}
