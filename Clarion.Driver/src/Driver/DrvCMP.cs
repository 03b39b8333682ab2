/*
 * Pairs a field descriptor pointer with an ordinal; DrvKCB.fldArr holds these as key components.
 */
namespace Clarion.Driver;

public unsafe struct DrvCMP
{
    public DrvFLD* fldHnd;
    public int fldOrd;
};
