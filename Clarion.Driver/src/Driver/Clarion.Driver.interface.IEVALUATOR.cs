/*
 * Declares an evaluator that holds context, compiler and printer pointers. It turns sbyte strings
 * into IVALUE or Ufo pointers, reads IVALUEs back in several result types, and reports errors and
 * fatal errors.
 */
namespace Clarion.Driver
{
    public unsafe interface IEVALUATOR
    {
        ICONTEXT* context { get; set; }
        ICOMPILER* compiler { get; set; }
        IPRINTER* printer { get; set; }
        ICONTEXT* CONTEXT(ICONTEXT* c);
        ICOMPILER* COMPILER(ICOMPILER* c);
        IPRINTER* PRINTER(IPRINTER* p);
        IVALUE* compile(sbyte* s);
        /// <summary>
        /// The source pointer is passed by ref, so the call can advance the caller's own pointer.
        /// </summary>
        IVALUE* subexpr(ref sbyte* s);
        Ufo* variable(sbyte* s);
        void S(IVALUE* v);
        int L(IVALUE* v);
        double R(IVALUE* v);
        int B(IVALUE* v);
        Ufo* U(IVALUE* v);
        void U(Ufo* u, IVALUE* v);
        void SFunc(IVALUE* v);
        int LFunc(IVALUE* v);
        double RFunc(IVALUE* v);
        int IsValid(IVALUE* v, int n);
        void Realize(int n);
        int Unrealize(int n);
        void error(int n, sbyte* s);
        void fatal(int n, sbyte* s);        
    }
}
