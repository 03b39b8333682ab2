/*
 * Internal callback given native driver pointers when a file driver is added or about to be
 * removed.
 */
using __Clarion;

namespace Clarion.ASL
{
	internal interface IFileDriverListCB
	{
		unsafe void DriverAdded(IFileDriver* driver);

		unsafe void DriverBeingRemoved(IFileDriver* driver);
	}
}
