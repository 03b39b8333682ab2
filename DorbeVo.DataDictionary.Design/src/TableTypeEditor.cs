/*
 * Modal editor that picks a single table. The current value is resolved to a table by name, or
 * used directly when it is a table. The dialog gets a dictionary plus an optional set of extra
 * tables. With FromDataPad on, those extras are the view's joined tables, the procedure's tables
 * or the view collection's tables. A to-do or missing view swaps in an empty dictionary. The
 * result is returned as a name or a table depending on the value or property type.
 * IAnyTableTypeEditor turns FromDataPad off.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System;

namespace DorbeVo.DataDictionary.Design
{
    public class ITableTypeEditor : UITypeEditor
    {
        protected bool FromDataPad = true;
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
                    ITable selected = null;
                    if (value != null) {
                        // For a string-typed property holding a named entity, its Name is used.
                        // For example, a value named "Orders" resolves the Orders table. Anything
                        // else is resolved through ToString.
                        if (value is string || context.PropertyDescriptor.PropertyType == typeof(string)) {
                            string tableName = null;
                            if (value is INamedEntity) {
                                tableName = ((INamedEntity)value).Name;
                            } else {
                                tableName = value.ToString();
                            }

                            selected = ddprov.DataDictionary.Table(tableName);
                        }else
                            selected = value as ITable;
                    }
                    IDataDictionary source = ddprov.DataDictionary;
                    IEnumerable<ITable> addtables = null;
                    // Unlike the collection editor, this uses the IViewProvider service. The
                    // dictionary stays the source and the extra tables are passed alongside it.
                    if (FromDataPad) {
                        IViewProvider viewprov = (IViewProvider)provider.GetService(typeof(IViewProvider));
                        if (viewprov != null) {
                            // A to-do or missing view leaves an empty dictionary and no extra
                            // tables.
                            if (viewprov.IsToDo || viewprov.View == null)
                                source = DummyIDataDictionary.EmptyDictionary;
                            else
                                addtables = viewprov.View.JoinedTables;
                        } else {
                            IProcedureDataProvider procprod = (IProcedureDataProvider)provider.GetService(typeof(IProcedureDataProvider));
                            if (procprod != null)
                                addtables = procprod.AllProcedureTables;
                            else
                            {
                                IViewCollectionProvider colprov = (IViewCollectionProvider)provider.GetService(typeof(IViewCollectionProvider));
                                if (colprov != null)
                                    addtables = colprov.AllJoinedTables;
                            }
                        }

                    }
                    ITable result = SelectTableDialog.Select(service, source, (ITable)null, (IEnumerable<ITable>)null, addtables, selected);
                    // Text gets the table's name, or an empty string when nothing was chosen.
                    // Other properties get the table or null.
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

    public class IAnyTableTypeEditor : ITableTypeEditor
    {
        public IAnyTableTypeEditor(): base()
        {
            // With the flag off, no extra tables are gathered and the whole dictionary is offered.
            FromDataPad = false;
        }
    }

}
