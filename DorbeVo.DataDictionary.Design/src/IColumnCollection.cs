using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;

namespace DorbeVo.DataDictionary.Design
{
    using ComponentModel;
	
	/// <summary>
	/// A List of <see cref="IColumn"/> with a UITypeEditor and TypeConverter
	/// </summary>
	[TypeConverter(typeof(ITableColumnCollectionTypeConverter))]
	[Editor(typeof(ITableColumnNameCollectionTypeEditor), typeof(UITypeEditor))]
    public class IColumnCollection : List<IColumn>
    {
    }
}
