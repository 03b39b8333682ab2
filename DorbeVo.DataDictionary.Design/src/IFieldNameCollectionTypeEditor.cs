/*
 * Lets a property grid user pick several fields in a modal dialog. EditValue takes the field
 * provider from the context and the editor service from the provider. It turns the current value
 * into the starting selection, shows the selection dialog, and returns the result as text or as a
 * list of names.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System;
using System.ComponentModel.Design;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Modal editor for picking several fields, returning comma-style text or a name list matching
    /// the property type.
    /// </summary>
    public class IFieldNameCollectionTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without both a context and a provider, the call goes to the base editor.
            if (context != null && provider != null) {
                IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                // The field provider is requested from the context rather than from provider, so a
                // context that offers none leaves the value unchanged.
                IFieldProvider fieldprov = (IFieldProvider)context.GetService(typeof(IFieldProvider));
                if (fieldprov != null) {
                    List<IField> selected = new List<IField>();

                    if (value != null) {
                        if (value is IEnumerable<string>) {
                            IField field = null;
                            foreach (string item in value as IEnumerable<string>) {
                                // Names the provider cannot resolve are dropped from the initial
                                // selection.
                                if (fieldprov.Field(item, out field))
                                    selected.Add(field);
                            }
                        } else if (value != null) {
                            // Any other non-null value is turned into text with ToString and
                            // parsed by the provider.
                            selected = new List<IField>(fieldprov.FieldsFromString(value.ToString()));
                        }
                    }

                    List<IField> fields = new List<IField>();
                    // The dialog starts from the selection built above, and the list it returns
                    // replaces the empty one just created.
                    fields = SelectFieldCollection.Select(service, "Select fields", fieldprov, selected, new List<IField>());

                    // Text is returned when the old value was text or the property is declared as
                    // string, so the value keeps the shape the property expects.
                    if (value is string || context.PropertyDescriptor.PropertyType == typeof(string)) {
                        // The provider formats the text, keeping it symmetric with
                        // FieldsFromString above.
                        return fieldprov.FieldsToString(fields);
                    } else {
                        // Only names are returned, in the dialog's order: fields A and B give a
                        // list holding "A" and "B".
                        List<string> result = new List<string>();
                        foreach (IField item in fields) {
                            result.Add(item.Name);
                        }
                        return result;
                    }
                }
                // Without a field provider the value is returned unchanged.
                return value;
            }
            return base.EditValue(context, provider, value);
        }
    }
}
