using System;
using System.ComponentModel;
using System.Globalization;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Converts between a column and its name, resolving names in the table the property belongs to
    /// (its ScopeAttribute target, or else the primary table of the current view).
    /// </summary>
    public class IColumnTableTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string) {
                if (string.IsNullOrEmpty((string)value))
                    return null;
                ITable table = ScopeTable.Find(context, context);
                if (table != null) {
                    IColumn column = table.Column(((string)value).Trim());
                    if (column != null)
                        return column;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string)) {
                if (value == null)
                    return String.Empty;
                if (value is INamedEntity)
                    return ((INamedEntity)value).Name;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
