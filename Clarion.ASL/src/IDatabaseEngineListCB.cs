/*
 * Internal callback given native data dictionary pointers when a database is added or about to be
 * removed.
 */
using __Clarion;

namespace Clarion.ASL
{
	internal interface IDatabaseEngineListCB
	{
		unsafe void DatabaseAdded(IDataDictionary* dd);

		unsafe void DatabaseBeingRemoved(IDataDictionary* dd);
	}
}
