/*
 * Describes one memo: its names, buffer and length, attributes, owning file block and runtime
 * ClaMEMODESC.
 */
namespace Clarion.Driver;

public unsafe struct DrvMCB
{
    public sbyte* memoName;
    public sbyte* labName;
    public void* memoBuf;
    public uint memoLen;
    public uint memoAttr;
    public DrvFCB* memoFcb;
    public ClaMEMODESC* memoHnd;
    public IPDRV_MCB_FIELDS ip;
} ;
