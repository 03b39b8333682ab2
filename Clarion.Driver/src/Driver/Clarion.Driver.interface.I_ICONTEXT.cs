/*
 * Declares an entry table searched by sbyte name, with push and pop, add, remove, find and zap.
 * Three bind overloads attach a name to a Ufo, to an index with a TypeKind, or to an IVALUE.
 */
namespace Clarion.Driver
{
    public unsafe interface I_ICONTEXT
    {
        int term { get; set; }
        void push(int retain);
        int pop();
        int empty();
        void add(ICONTEXTENTRY* c);
        int remove(sbyte* s);
        void zap();
        ICONTEXTENTRY* find(sbyte* s);
        ICONTEXTENTRY* bind(sbyte* s, Ufo* u);
        ICONTEXTENTRY* bind(sbyte* s, int i, TypeKind k, void* tc);
        ICONTEXTENTRY* bind(sbyte* s, IVALUE* v);
    }
}
