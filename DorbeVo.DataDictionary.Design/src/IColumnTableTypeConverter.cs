using System.ComponentModel;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Converts between a column and its name, resolving names in the table the property belongs to
    /// (its ScopeAttribute target, or else the primary table of the current view).
    /// </summary>
    public class IColumnTableTypeConverter : NamedEntityTypeConverter
    {
        protected override object Find(ITypeDescriptorContext context, string name)
        {
            ITable table = ScopeTable.Find(context, context);
            return table == null ? null : table.Column(name);
        }
    }
}
