/*
 * Extends i_field_list with a field_descriptor array, nfields and a freemem byte.
 */
namespace Clarion.Driver {
    public unsafe interface IClassDesc : i_field_list {
        field_descriptor* fields { get; set; }
        uint nfields { get; set; }
        byte freemem { get; set; }
    }
}
