/*
 * Extends IVarUfo with settable sbyte size and prec values.
 */
namespace Clarion.Driver {
    public unsafe interface IDecimalUfo : IVarUfo {
        sbyte size { get; set; }
        sbyte prec { get; set; }
    }
}
