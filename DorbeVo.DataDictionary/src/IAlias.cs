using System;
using DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// A table's alternate name: a table of its own for the design side, and copyable.
	/// </summary>
	public interface IAlias : ITable, ICloneable
	{
	}
}
