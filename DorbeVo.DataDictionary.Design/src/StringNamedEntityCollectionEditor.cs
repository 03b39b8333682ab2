/*
 * Abstract base for modal editors that choose a set of named entities and store them by name.
 * Subclasses supply the title, name lookup, candidate items and omitted items. SetContext runs
 * first and may veto the edit. CloseContext runs before each return, so a subclass can hold
 * services for the duration of one edit. The current value is parsed into a preselection, shown in
 * the dialog, and written back as separator-joined text or a list of names, matching the value's
 * form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace DorbeVo.DataDictionary.Design
{
    public abstract class StringNamedEntityCollectionEditor<T> : UITypeEditor where T : INamedEntity
    {
        protected bool FromDataPad = true;
        protected abstract string Title { get; }
        /// <summary>
        /// The comma separator is used both to split incoming text and to join the result.
        /// </summary>
        protected char Separator {get { return ','; }}
        /// <summary>
        /// Names that GetItem resolves to null are skipped when the preselection is built.
        /// </summary>
        protected abstract T GetItem(string itemName);
        protected abstract IEnumerable<T> GetSourceItems();
        protected abstract IEnumerable<T> GetOmitedItems();

        /// <summary>
        /// The default accepts every call. An override returning false skips the dialog, and the
        /// base editor is used instead.
        /// </summary>
        protected virtual bool SetContext(ITypeDescriptorContext context, IServiceProvider provider)
        {
            return true;
        }

        /// <summary>
        /// The default does nothing. Overrides release whatever SetContext acquired.
        /// </summary>
        protected virtual void CloseContext()
        {
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (SetContext(context, provider)) {
                IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                List<T> selected = new List<T>();
                if (value != null) {
                    if (value is string) {
                        // Text such as "A, B,A" splits into "A", " B" and "A", which trim and
                        // resolve to A and B. Duplicates and unknown names are dropped, and
                        // first-appearance order is kept.
                        string[] names = value.ToString().Split(new char[] { Separator });
                        T item;
                        foreach (string name in names) {
                            item = GetItem(name.Trim());
                            if (item != null && !selected.Contains(item))
                                selected.Add(item);
                        }
                    } else if (value is List<string>) {
                        T item;
                        foreach (string name in value as List<string>) {
                            item = GetItem(name.Trim());
                            if (item != null && !selected.Contains(item))
                                selected.Add(item);
                        }
                    } else if (value is IEnumerable<string>) {
                        T item;
                        foreach (string name in value as IEnumerable<string>) {
                            item = GetItem(name.Trim());
                            if (item != null && !selected.Contains(item))
                                selected.Add(item);
                        }
                    } else if (value is System.Collections.IEnumerable) {
                        T item;
                        foreach (object entity in (System.Collections.IEnumerable)value) {
                            item = GetItem(entity.ToString().Trim());
                            if (item != null && !selected.Contains(item))
                                selected.Add(item);
                        }
                    }
                }

                List<T> entities = new List<T>();
                // The dialog's list replaces the empty list created above. Omitted items come from
                // the subclass.
                entities = SelectDictionaryCollection<T>.Select(service, Title,
                            GetSourceItems(), selected, GetOmitedItems());

                // The property type is consulted only when value is null. For example, a null
                // value on a string property yields a string result.
                Type nullType = NullPropertyType(context, value);
                if (value is string || nullType == typeof(string)) {
                    bool notFirst = false;
                    System.Text.StringBuilder result = new System.Text.StringBuilder();
                    foreach (T item in entities) {
                        if (notFirst)
                            result.Append(Separator);
                        result.Append(item.Name);
                        notFirst = true;
                    }
                    CloseContext();
                    return result.ToString();
                } else if (value is IEnumerable<string> || (nullType != null
                        && typeof(IEnumerable<string>).IsAssignableFrom(nullType)
                        && nullType.IsAssignableFrom(typeof(List<string>)))) {
                    List<string> result = new List<string>();
                    foreach (T item in entities) {
                        result.Add(item.Name);
                    }
                    CloseContext();
                    return result;
                } else if (value is System.Collections.IEnumerable) {
                    List<string> result = new List<string>();
                    foreach (T item in entities) {
                        result.Add(item.Name);
                    }
                    CloseContext();
                    return result;
                }
            }
            // Also reached when value was null for a property type, or of a type, handled by none
            // of the branches above, so the dialog result is discarded there.
            CloseContext();
            return base.EditValue(context, provider, value);
        }

        /// <summary>
        /// Returns the declared property type only when value is null and a descriptor is
        /// available, otherwise null.
        /// </summary>
        private static Type NullPropertyType(ITypeDescriptorContext context, object value)
        {
            if (value != null || context == null || context.PropertyDescriptor == null)
                return null;
            return context.PropertyDescriptor.PropertyType;
        }
    }
}
