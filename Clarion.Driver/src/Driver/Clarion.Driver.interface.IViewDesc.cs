/*
 * Extends i_view_descriptor with a hold_block pointer, a newed byte and a size.
 */
namespace Clarion.Driver {
    public unsafe interface IViewDesc : i_view_descriptor {
        sbyte* hold_block { get; set; }
        sbyte newed { get; set; }
        uint size { get; set; }
    }
}
