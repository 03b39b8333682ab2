/*
 * Declares size, bounded Select, and memory transfer calls, each taking a VarUfo by ref.
 */
namespace Clarion.Driver
{
    public unsafe interface IStringNess
    {
        uint size { get; set; }
        Ufo* Select(ref VarUfo u, uint low, uint high);
        void ToMem(ref VarUfo u, ref vmem v);
        void FromMem(ref VarUfo u, ref vmem v);
    }
}
