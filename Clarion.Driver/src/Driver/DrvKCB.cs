/*
 * Describes one key: its owning file block, names, components in fldArr counted by fldCnt, and the
 * runtime ClaKEYDESC.
 */
namespace Clarion.Driver;

public unsafe struct DrvKCB
{
    public DrvFCB* keyFcb;
    public sbyte* keyName;
    public sbyte* labName;
    public DrvCMP* fldArr;
    public uint fldCnt;
    public KeyState sState;
    public uint ulState;
    public uint keyNum;
    public ClaKEYDESC* kcbHnd;
    public IPDRV_KCB_FIELDS ip;
} ;
