/*
 * Declares a string stack entry: heap and size counters, plus sbyte, ushort, VARIANT and space
 * pointers.
 */
namespace Clarion.Driver
{
    public unsafe interface ISTACKEDSTRING
    {
        uint heap { get; set; }
        uint size { get; set; }
        sbyte* astr { get; set; }
        ushort* bstr { get; set; }

        VARIANT* variant { get; set; }
        sbyte* space { get; set; }
    }
}
