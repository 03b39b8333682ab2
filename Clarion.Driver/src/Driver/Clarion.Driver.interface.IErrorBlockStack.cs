/*
 * Adds a prev pointer so that error blocks can be chained one behind another.
 */
namespace Clarion.Driver
{
    public unsafe interface IErrorBlockStack : IErrorBlock
    {
        ErrorBlockStack* prev { get; set; }
    }
}
