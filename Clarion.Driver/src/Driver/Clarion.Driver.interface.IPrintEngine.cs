/*
 * Extends I_IPRINTER with an untyped p_c pointer, expand_symbols and print_node.
 */
namespace Clarion.Driver
{
    public unsafe interface IPrintEngine : I_IPRINTER
    {
        void* p_c { get; set; }
        int expand_symbols { get; set; }
        print_type print_node { get; set; }
    }
}
