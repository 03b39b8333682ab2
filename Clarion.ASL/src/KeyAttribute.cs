/*
 * Key attributes a driver may support; later names are aliases, so PerComponent and AscendMix both
 * equal MixedOrder (1).
 */
namespace Clarion.ASL
{
	public enum KeyAttribute
	{
		Descending,
		MixedOrder,
		Unique,
		Case,
		Nulls,
		Primary,
		AutoNumber,
		Ascending,
		UNIQUE = Unique,
		EXCLUDENULLS = Nulls,
		AscendMix = MixedOrder,
		CanBeDescending = Descending,
		PerComponent = MixedOrder
	}
}
