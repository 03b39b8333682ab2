using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Base for converters between a list of named entities and their comma-separated names.
    /// Names are resolved by GetItem only between SetContext and CloseContext.
    /// </summary>
    public abstract class StringNamedEntityCollectionTypeConverter<T> : TypeConverter where T : INamedEntity
    {
        protected char Separator { get { return ','; } }
        protected abstract T GetItem(string itemName);

        /// <summary>
        /// Subclasses return false when the services they need are missing; the text is then left
        /// to the base converter.
        /// </summary>
        protected virtual bool SetContext(ITypeDescriptorContext context, CultureInfo culture)
        {
            return true;
        }

        protected virtual void CloseContext()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Unknown names are skipped and repeats kept once. The list is of the property's own type
        /// when that is a List of T (ITableCollection, IColumnCollection).
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string && SetContext(context, culture)) {
                List<T> result = null;
                if (context != null && context.PropertyDescriptor != null
                    && typeof(List<T>).IsAssignableFrom(context.PropertyDescriptor.PropertyType)
                    && context.PropertyDescriptor.PropertyType.GetConstructor(Type.EmptyTypes) != null)
                    result = (List<T>)Activator.CreateInstance(context.PropertyDescriptor.PropertyType);
                else
                    result = new List<T>();
                foreach (string name in ((string)value).Split(Separator)) {
                    if (name.Trim().Length == 0)
                        continue;
                    T item = GetItem(name.Trim());
                    if (item != null && !result.Contains(item))
                        result.Add(item);
                }
                CloseContext();
                return result;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string)) {
                if (value == null)
                    return String.Empty;
                if (value is IEnumerable<T>) {
                    System.Text.StringBuilder result = new System.Text.StringBuilder();
                    foreach (T item in (IEnumerable<T>)value) {
                        if (result.Length > 0)
                            result.Append(Separator);
                        result.Append(item.Name);
                    }
                    return result.ToString();
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
