/*
 * Kinds of key a driver may support, numbered 0 to 3.
 */
namespace Clarion.ASL
{
	public enum KeyType
	{
		Key,
		Index,
		DynamicIndex,
		Order
	}
}
