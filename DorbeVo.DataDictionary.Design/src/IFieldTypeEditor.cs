/*
 * Modal editor that lets the user pick one field from a selection dialog. The current value,
 * either a field name or a field object, is resolved into the preselected field. The dialog is fed
 * by the procedure provider when one exists, otherwise by the application provider. The choice is
 * handed back in the property's own form: a name, or the field itself. Without a context, a
 * provider or an editor service, the base editor handles the call.
 */
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace DorbeVo.DataDictionary.Design
{
    public class IFieldTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            if (context != null && provider != null) {

                IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (service != null) {
                    IField selected = null;
                    if (value != null) {
                        if (value is string) {
                            // An empty name means nothing is preselected.
                            if (!string.IsNullOrEmpty(value.ToString())) {
                                IFieldProvider fieldprov = (IFieldProvider)context.GetService(typeof(IFieldProvider));
                                // Names are resolved through the IFieldProvider service,
                                // separately from the providers that feed the dialog. The match
                                // arrives through the out parameter.
                                fieldprov.Field(value.ToString(), out selected);
                            }
                        } else {
                            // Any value that is neither a string nor a field gives no
                            // preselection.
                            selected = value as IField;
                        }
                    }

                    IField result = null;
                    IProcedureDataProvider provConfirm = (IProcedureDataProvider)context.GetService(typeof(IProcedureDataProvider));
                    IApplicationDataProvider provApp = null;
                    // The procedure provider takes precedence. If neither provider is found,
                    // result stays null and the property is cleared.
                    if (provConfirm != null) {
                        result = SelectFieldDialog.Select(service, provConfirm, selected);
                    } else {
                        provApp = (IApplicationDataProvider)context.GetService(typeof(IApplicationDataProvider));
                        if (provApp != null) {
                            result = SelectFieldDialog.Select(service, provApp, selected);
                        }
                    }

                    // A string value or string-typed property gets the name, or an empty string
                    // when nothing was chosen. Otherwise the field or null is returned.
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
