/*
 * Read-only set of entry names, enumerable as strings, with a membership test and lookup of an
 * IWinOptionEntry by name.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Clarion.ASL
{
	public interface IReadOnlyEntries : IEnumerable<string>
	{
		[return: MarshalAs(UnmanagedType.U1)]
		bool ContainsEntry(string entry);

		IWinOptionEntry this[string entry]
		{
			get;
		}
	}
}
