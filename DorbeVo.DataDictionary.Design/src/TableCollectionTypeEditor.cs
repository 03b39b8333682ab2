/*
 * Support for properties holding a set of tables. The converter resolves table names through the
 * dictionary provider, which it holds only between SetContext and CloseContext. The editor shows a
 * table selection dialog and always returns the chosen names joined by commas. With FromDataPad
 * on, candidates are narrowed to the current view, procedure or view collection, whichever service
 * is found first. Otherwise the whole dictionary is offered. IAnyTableCollectionTypeEditor
 * switches that narrowing off.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace DorbeVo.DataDictionary.Design
{
    public class ITableCollectionTypeConverter : StringNamedEntityCollectionTypeConverter<ITable>
    {
        /// <summary>
        /// Set by SetContext and cleared by CloseContext. Outside that window GetItem returns null.
        /// </summary>
        private IDataDictionaryProvider appdct;
        protected override ITable GetItem(string itemName)
        {
            if (appdct!=null)
                return appdct.DataDictionary.Table(itemName);
            return null;
        }
        protected override void CloseContext()
        {
            appdct = null;
        }
        /// <summary>
        /// Returns false when there is no context or no dictionary provider service.
        /// </summary>
        protected override bool SetContext(ITypeDescriptorContext context, System.Globalization.CultureInfo culture)
        {
            if (context != null) {
                appdct = (IDataDictionaryProvider)context.GetService(typeof(IDataDictionaryProvider));
                if (appdct != null)
                    return true;
            }
            return false;
        }
    }
    public class ITableCollectionTypeEditor : UITypeEditor
    {
        protected bool FromDataPad = true;
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            if (context != null && provider != null) {
                IDataDictionaryProvider ddprov = (IDataDictionaryProvider)provider.GetService(typeof(IDataDictionaryProvider));
                if (ddprov != null) {
                    IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                    List<ITable> selected = new List<ITable>();
                    if (value != null) {
                        if (value is string) {
                            // Text such as "Orders, Items" is split on commas and trimmed. Unknown
                            // names and duplicates are skipped.
                            string[] names = value.ToString().Split(new char[] { ',' });
                            ITable tab = null;
                            foreach (string item in names) {
                                tab = ddprov.DataDictionary.Table(item.Trim());
                                if (tab != null && !selected.Contains(tab))
                                    selected.Add(tab);
                            }
                        } else {
                            // Non-text values serve as the preselection only when they are a
                            // List<ITable>.
                            selected = value as List<ITable>;
                        }
                    }

                    List<ITable> tables = new List<ITable>();
                    IEnumerable<ITable> source = ddprov.DataDictionary.Tables;
                    // Services are tried in order: view updater, then procedure, then view
                    // collection. If none is found, the full dictionary stays the source.
                    if (FromDataPad) {
                        IViewUpdaterProvider viewprov = (IViewUpdaterProvider)provider.GetService(typeof(IViewUpdaterProvider));
                        if (viewprov != null) {
                            // A view in the to-do state, or no view at all, gives an empty
                            // candidate set.
                            if (viewprov.IsToDo || viewprov.View == null)
                                source = DummyIDataDictionary.EmptyDictionary.Tables;
                            else
                                source = viewprov.View.JoinedTables;
                        } else {
                            IProcedureDataProvider procprod = (IProcedureDataProvider)provider.GetService(typeof(IProcedureDataProvider));
                            if (procprod != null)
                                source = procprod.AllProcedureTables;
                            else
                            {
                                IViewCollectionProvider colprov = (IViewCollectionProvider)provider.GetService(typeof(IViewCollectionProvider));
                                if (colprov != null)
                                    source = colprov.AllJoinedTables;
                            }
                        }
                    }
                    tables = SelectDictionaryCollection<ITable>.Select(service, "Select tables from the Dictionary", source, selected, new List<ITable>());

                    // The result is always text, even for non-string properties. Choosing no
                    // tables gives an empty string.
                    bool notFirst = false;
                    System.Text.StringBuilder result = new System.Text.StringBuilder();
                    foreach (ITable item in tables) {
                        if (notFirst)
                            result.Append(",");

                        result.Append(item.Name);
                        notFirst = true;
                    }
                    return result.ToString();
                }
            }

            return base.EditValue(context, provider, value);
        }
    }

    public class IAnyTableCollectionTypeEditor : ITableCollectionTypeEditor
    {
        public IAnyTableCollectionTypeEditor()
            : base()
        {
            // Clearing the flag before any edit offers every table in the dictionary.
            FromDataPad = false;
        }
    }
}
