using System.ComponentModel;
using System.Globalization;

namespace DorbeVo.DataDictionary.Design.ComponentModel
{
    /// <summary>
    /// Converts comma-separated column names of the table the property belongs to (its
    /// ScopeAttribute target, or else the primary table of the current view).
    /// </summary>
    public class ITableColumnCollectionTypeConverter : StringNamedEntityCollectionTypeConverter<IColumn>
    {
        private ITable table;

        protected override IColumn GetItem(string itemName)
        {
            if (table != null)
                return table.Column(itemName);
            return null;
        }

        protected override void CloseContext()
        {
            table = null;
        }

        protected override bool SetContext(ITypeDescriptorContext context, CultureInfo culture)
        {
            table = ScopeTable.Find(context, context);
            return table != null;
        }
    }
}
