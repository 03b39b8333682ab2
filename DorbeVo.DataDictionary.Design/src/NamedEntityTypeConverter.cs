/*
 * Maps a named dictionary entity to its name and back. ConvertFrom asks the subclass's Find for
 * the trimmed text, and ConvertTo reads INamedEntity.Name.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Converts between a named dictionary entity and its name; a subclass finds the entity a name
    /// stands for. Empty text means "none"; text naming nothing falls to the base converter.
    /// </summary>
    public abstract class NamedEntityTypeConverter : TypeConverter
    {
        /// <summary>
        /// Returns null when nothing matches, which hands the text on to the base converter.
        /// </summary>
        protected abstract object Find(ITypeDescriptorContext context, string name);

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
                // Only null or empty text means none. Text such as "  " passes this check, is
                // trimmed to an empty name, and goes to Find.
                if (string.IsNullOrEmpty((string)value))
                    return null;
                object entity = Find(context, ((string)value).Trim());
                if (entity != null)
                    return entity;
            }
            // The base TypeConverter throws NotSupportedException for text it cannot convert, so
            // an unknown name fails here.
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
            // Any other value goes to the base converter, which gives its ToString text for a
            // string target.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
