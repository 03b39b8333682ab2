using System;
using System.ComponentModel;
using System.Globalization;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Converts between a table and its name, resolving names in the dictionary of the
    /// IDataDictionaryProvider the context offers.
    /// </summary>
    public class ITableTypeConverter : TypeConverter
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
                // Empty text means "no table".
                if (string.IsNullOrEmpty((string)value))
                    return null;
                IDataDictionaryProvider ddprov = context == null ? null : (IDataDictionaryProvider)context.GetService(typeof(IDataDictionaryProvider));
                if (ddprov != null) {
                    ITable table = ddprov.DataDictionary.Table(((string)value).Trim());
                    if (table != null)
                        return table;
                }
            }
            // Text naming no table falls to the base converter.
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
