/*
 * Declares a stack over a raw STACKEDSTRING array with size, sp and creator fields. Unlike the
 * decimal stack, it adds drop and a by-ref move to another stack, and it has no dup.
 */
namespace Clarion.Driver
{
    public unsafe interface ISTRINGSTACK
    {
        STACKEDSTRING* Entries { get; set; }
        uint size { get; set; }
        uint sp { get; set; }
        int creator { get; set; }
        uint depth();
        STACKEDSTRING* push();
        STACKEDSTRING* pop();
        void drop();
        STACKEDSTRING* pick(uint idx);
        void rotate(uint idx);
        STACKEDSTRING* tos();
        void move(ref STRINGSTACK to, uint n);
        int Unrealize(int k);
    }
}
