/*
 * None is 0; Clarion, SQL and SQLOrder follow as 1 to 3.
 */
namespace Clarion.Driver
{
    public enum PrintMode : int
    {
        None,
        Clarion,
        SQL,
        SQLOrder
    }
}
