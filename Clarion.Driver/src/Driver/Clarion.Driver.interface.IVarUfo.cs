/*
 * Extends IUfo with a settable address, address setting, matching, identity and storage calls.
 * Free repeats IUfo's signature.
 */
namespace Clarion.Driver {
    public unsafe interface IVarUfo : IUfo {
        sbyte* address { get; set; }
        void Free();
        void SetAddress(sbyte* m);
        int Match(ClassDesc* cd, int n);
        int Identical(ref VarUfo v);
        uint Store(void* p);
    }
}
