/*
 * Declares a stack over a raw STACKEDDECIMAL array with size, sp and creator fields. Push, pop,
 * pick and tos return pointers to entries rather than copies of them.
 */
namespace Clarion.Driver
{
    public unsafe interface IDECIMALSTACK
    {
        STACKEDDECIMAL* Entries { get; set; }
        uint size { get; set; }
        uint sp { get; set; }
        int creator { get; set; }
        uint depth();
        STACKEDDECIMAL* push();
        STACKEDDECIMAL* pop();
        STACKEDDECIMAL* pick(uint idx);
        void rotate(uint idx);
        STACKEDDECIMAL* tos();
        void dup();
        int Unrealize(int k);
    }
}
