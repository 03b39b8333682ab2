/*
 * Declares a compiler tied to an EVALUATOR. It compiles sbyte strings against an ICONTEXT passed
 * by ref, offers errpos and tail pointer queries, and reports errors.
 */
namespace Clarion.Driver
{
    public  unsafe interface I_ICOMPILER
    {
        EVALUATOR* evaluator { get; set; }
        void setup(ref ICONTEXT c);
        IVALUE* compile(sbyte* s, ref ICONTEXT c);
        /// <summary>
        /// Both the source pointer and the context are passed by ref, so the caller's pointer can
        /// be advanced.
        /// </summary>
        IVALUE* subexpr(ref sbyte* s, ref ICONTEXT c);
        sbyte* errpos();
        sbyte* tail();
        void error(int n, sbyte* s);
        void fatal(int n, sbyte* s);
    }
}
