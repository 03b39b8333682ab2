using System.ComponentModel;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Converts between a table and its name, resolving names in the dictionary of the
    /// IDataDictionaryProvider the context offers.
    /// </summary>
    public class ITableTypeConverter : NamedEntityTypeConverter
    {
        protected override object Find(ITypeDescriptorContext context, string name)
        {
            IDataDictionaryProvider ddprov = context == null ? null : (IDataDictionaryProvider)context.GetService(typeof(IDataDictionaryProvider));
            return ddprov == null ? null : ddprov.DataDictionary.Table(name);
        }
    }
}
