using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
namespace DorbeVo.DataDictionary.Design
{
    using ComponentModel;
	
	/// <summary>
	/// A List of <see cref="ITable"/> with a UITypeEditor and TypeConverter
	/// </summary>
	[TypeConverter(typeof(ITableCollectionTypeConverter))]
	[Editor(typeof(ITableCollectionTypeEditor), typeof(UITypeEditor))]
    public class ITableCollection : List<ITable>
    {
    }
}
