/*
 * Driver-side control block for one file. It holds the name strings, the record buffer and its
 * length, and counted arrays of memo, key and field blocks. It also keeps operation and error
 * state, build settings, and three bookmark buffers, each paired with a length. It links back to
 * the runtime ClaFCBBLK through fcbHnd. Key blocks point back to it through DrvKCB.keyFcb, and
 * memo blocks through DrvMCB.memoFcb, so moving or freeing it affects both.
 */
namespace Clarion.Driver;

public unsafe struct DrvFCB
{
    public sbyte* fileName;
    public sbyte* labName;
    public sbyte* fileOwner;
    public sbyte* fileStr;
    public _fileAttr fileAttr;
    public void* recBuf;
    public uint recLen;
    public DrvMCB* memoArr;
    public uint memoCnt;
    public DrvKCB* keyArr;
    public uint keyCnt;
    public DrvFLD* fldArr;
    public uint fldCnt;
    public uint iMode;
    public uint seqOp;               // previous op-code
    public int seqErr;
    public uint retOp;               // for returning filestatus
    public uint usAct;               // Activities performed
    public uint usState;             // state
    public uint fldState;            // field state
    public int iErro;
    public void *traceFile;         // log file
    public byte dirty;
    public uint buildOp;
    public DrvKCB* buildKcb;
    public sbyte* buildParm;
    public sbyte* buildParm2;
    public short sliceAmount;
    public short buildCompleted;
    public byte* server;
    public sbyte* driver;
    public ClaFCBBLK* fcbHnd;
    public DrvKCB* curkey;
    public byte* seqPos;            // bookmark
    public uint seqPosLen;
    public byte* restorePos;        // bookmark
    public uint restorePosLen;
    public byte* resetPos;          // bookmark
    public uint resetPosLen;
    public int holdSecs;
    public ClaKEYDESC* setFK;
    public int setPtr;
    public byte partInit;
    public DrvKCB* duplicateKey;
    public IPDRV_FCB_FIELDS ip;
};
