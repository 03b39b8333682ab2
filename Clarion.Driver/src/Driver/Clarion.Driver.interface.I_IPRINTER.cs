/*
 * Declares a text printer writing into a BufferedString. OutText is overloaded for a string, a
 * single character or no argument, alongside quoted output, value printing, expansion control,
 * Abort and an untyped Context.
 */
namespace Clarion.Driver
{
    public unsafe interface I_IPRINTER
    {
        BufferedString* ptr { get; set; }
        void OutText(sbyte* s);
        void OutText(sbyte c);
        void OutText();
        void OutQuoted(sbyte* s);
        void Print(ref EVALUATOR e, IVALUE* v);
        void Expand(int n);
        int Expanding();
        void Abort();
        void* Context();
    }
}
