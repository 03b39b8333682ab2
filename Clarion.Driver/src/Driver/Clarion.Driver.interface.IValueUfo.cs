/*
 * Extends IUfo with get-only pointers l, r and s, and settable d and type.
 */
namespace Clarion.Driver
{
    public unsafe interface IValueUfo : IUfo
    {
        int* l { get; }
        double* r { get; }
    
        StrDesc* s { get; }
        sbyte* d { get; set; }
        sbyte type { get; set; }
    }
}
