/*
 * Combines IProtoEvaluator and IEVALUATOR, adding an int creator and a Variable method.
 */
namespace Clarion.Driver
{
    public unsafe interface ICWEvaluator : IProtoEvaluator, IEVALUATOR
    {
        int creator { get; set; }
        int Variable(node_kind k, Ufo* u, IVALUE* v);
    }
}
