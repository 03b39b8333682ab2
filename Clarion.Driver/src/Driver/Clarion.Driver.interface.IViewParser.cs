/*
 * Holds an int n, a void** k, a ViewDesc and a top DrvFCB, plus an IsValid check taking an int
 * Parent.
 */
namespace Clarion.Driver {
    public unsafe interface IViewParser {
        int n { get; set; }
        void** k { get; set; }
        ViewDesc* Vd { get; set; }
        DrvFCB* topFcb { get; set; }
        int IsValid(int Parent);
    }
}
