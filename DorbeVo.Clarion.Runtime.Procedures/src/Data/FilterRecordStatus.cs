/*
 * Result of checking a record: Ok (zero, the default), OutOfRange or Filtered.
 */
namespace Clarion.Data
{
	public enum FilterRecordStatus
	{
		Ok = 0,
		OutOfRange = 1,
		Filtered = 2
	}

}
