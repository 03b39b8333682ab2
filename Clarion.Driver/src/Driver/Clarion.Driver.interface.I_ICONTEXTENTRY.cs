/*
 * Declares an entry exposing kind, type, name, a value computed through an EVALUATOR, and a Ufo.
 */
namespace Clarion.Driver
{
    public unsafe interface I_ICONTEXTENTRY
    {
        node_kind kind { get; set; }
        node_type type { get; set; }
        sbyte* name();
        IVALUE* value(ref EVALUATOR e);
        Ufo* var();
    }
}
