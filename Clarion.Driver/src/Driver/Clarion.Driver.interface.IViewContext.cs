/*
 * Combines i_cla_print_context and i_view_context, adding a uint n.
 */
namespace Clarion.Driver {
    public unsafe interface IViewContext : i_cla_print_context, i_view_context {
        uint n { get; set; }
    }
}
