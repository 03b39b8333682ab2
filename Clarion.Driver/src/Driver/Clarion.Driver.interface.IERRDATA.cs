/*
 * Extends the error block stack with an int creator and a get-only ErrSpace pointer.
 */
namespace Clarion.Driver
{
    public unsafe interface IERRDATA : IErrorBlockStack
    {
        int creator { get; set; }
        sbyte* ErrSpace { get; }
    }
}
