/*
 * Converts between field objects and their names for the property grid. ConvertTo turns a field
 * into its name and passes text through. It returns an empty string for anything else, including a
 * null value or context. ConvertFrom resolves a name first against the procedure's local data and
 * then against the application's global data. A name found in neither, or a value that is not
 * text, goes to the base converter.
 */
using System.ComponentModel;
using System;
using System.ComponentModel.Design;
using System.Globalization;

namespace DorbeVo.DataDictionary.Design
{
    public class IFieldTypeConverter : IColumnTableTypeConverter
    {
        /// <summary>
        /// With a null value or null context the result is String.Empty, not null. For example, a
        /// field named "Qty" shown as string becomes "Qty".
        /// </summary>
        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {

            if (value != null && context != null) {
                if (destinationType == typeof(string)) {
                    if (value is IField) {
                        IField field = value as IField;
                        return field.Name;
                    } else if (value is string) {
                        return value;
                    }
                } else if (value is string) {
                    return value;
                }
            }
            return String.Empty;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Null or empty text maps to null, so clearing the cell clears the property.
            if (value == null)
                return null;
            if (value is string && string.IsNullOrEmpty(value as string))
                return null;

            if (value is string && value != null && context != null) {
                // A local field of the procedure wins over a global field of the same name.
                IProcedureDataProvider provider = (IProcedureDataProvider)context.GetService(typeof(IProcedureDataProvider));
                IApplicationDataProvider app = null;
                string text = (string)value;
                if (provider != null) {
                    if (provider.LocalData != null && provider.LocalData.Count > 0) {
                        IField field = provider.LocalData.Field(text);
                        if (field != null)
                            return field;
                    }
                    // The procedure provider is also used as the application provider for the
                    // global lookup. The IApplicationDataProvider service is requested only when
                    // no procedure provider exists.
                    app = provider;
                } else {
                    app = (IApplicationDataProvider)context.GetService(typeof(IApplicationDataProvider));
                }

                if (app != null && app.GlobalData != null && app.GlobalData.Count > 0) {
                    IField field = app.GlobalData.Field(text);
                    if (field != null)
                        return field;
                }
            }
            // Reached for non-string values, a missing context, or a name found in neither scope.
            return base.ConvertFrom(context, culture, value);
        }
    }
}
