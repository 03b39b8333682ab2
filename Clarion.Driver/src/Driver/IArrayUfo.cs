/*
 * Extends IVarUfo with a settable child VarUfo pointer and a number.
 */
namespace Clarion.Driver
{
    public unsafe interface IArrayUfo : IVarUfo, IUfo
    {
        VarUfo* child { get; set; }
        uint number { get; set; }
    }
}
