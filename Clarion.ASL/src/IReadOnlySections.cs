/*
 * Read-only set of section names, enumerable as strings, with a membership test and lookup of an
 * IWinOptionSection by name.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Clarion.ASL
{
	public interface IReadOnlySections : IEnumerable<string>
	{
		[return: MarshalAs(UnmanagedType.U1)]
		bool ContainsSection(string section);

		IWinOptionSection this[string section]
		{
			get;
		}
	}
}
