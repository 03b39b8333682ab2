/*
 * Describes a view over one primary table, with its key, filter text, sort order and the tables
 * reached through its joins, and allows cloning.
 */
namespace DorbeVo.DataDictionary.Design
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing.Design;
	using System.Windows.Forms.Design;
	using System.Xml.Serialization;

	public interface IView : IViewProject, ICloneable
	{
		new ITable PrimaryTable { get; set; }
		new Boolean PrimaryOnly { get; set; }
		new bool LockDuringJoins { get; set; }
		String Filter { get; set; }
		String Order { get; set; }		
		IKey PrimaryKey { get; set; }
		IEnumerable<ITable> JoinedTables { get; }
	}
}
