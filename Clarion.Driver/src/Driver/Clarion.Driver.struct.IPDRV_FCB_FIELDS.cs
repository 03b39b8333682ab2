/*
 * Groups per-file driver state: driver, packet, view block and REMOTEBLOCK pointers; counters and
 * operation codes; remote handles; host, port, user, password and name strings; a lock word; and
 * an inline unSupOp table.
 */
namespace Clarion.Driver
{
    public unsafe partial struct IPDRV_FCB_FIELDS
    {
        public CIPDriver* Drv;
        public CIPPacket* Pkt;
        public ClaVCBBLK* Vcb;
        public REMOTEBLOCK* pOut;
        public int nTotal;
        public int opLast;
        public int opOrig;
        public bool bNomemo;
        public int nCmdPos;
        public bool bSend;
        public uint nSetPos;
        public uint nOwner;
        public uint nRemoteFile;
        public uint nRequestCount;
        public uint nRetVal;
        public uint nLen;
        public short nPort;
        public sbyte* szHost;
        public sbyte* szStrPos;
        public sbyte* szDataDll;
        public sbyte* szUser;
        public sbyte* szPassword;
        public sbyte* szFcbPhyName;
        public sbyte* szFileStruct;
        public sbyte* szPropFilePre;
        public uint csLock;
        /// <summary>
        /// A fixed buffer: its 256 bytes lie inside the struct itself, and indexing it needs unsafe
        /// code.
        /// </summary>
        public fixed byte unSupOp[256];
    }
}
