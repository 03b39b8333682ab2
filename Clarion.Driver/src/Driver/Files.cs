/*
 * Declares native-memory structs for a transaction with trailing log-record pointer slots, a log
 * record, a chained request/answer packet and a connection. Each struct has a __Cla_Class wrapper
 * whose constructor sizes the memory through @const, and each struct method reaches its wrapper
 * through That. CIPPacket builds outgoing requests by appending commands and their parameters to
 * the last packet of a chain, and starts a new chained packet when a block grows past 98304 bytes.
 * For replies, Recv resets the chain, Append hands out blocks to fill, and GetAnswer and
 * GetNextAnswer then walk the answers block by block with bounds checks. AddCmd reads the tail's
 * m_pBlock, so Init, which allocates that buffer, must run before commands are added.
 */
using Driver.DorbeVo.Clarion;

namespace Clarion.Driver
{
    #region Struct Transaction

    public unsafe partial struct Transaction : ITransaction
    {
        private Transaction* _outer;
        private THREAD* _thread;
        private void* _driver;
        private uint _files;

        public Transaction* outer
        {
            get => _outer;
            set => _outer = value;
        }

        public THREAD* thread
        {
            get => _thread;
            set => _thread = value;
        }

        public void* driver
        {
            get => _driver;
            set => _driver = value;
        }

        public uint files
        {
            get => _files;
            set => _files = value;
        }

        /// <summary>
        /// Allocates the struct followed by num LOGRECORD pointer slots, which __Op_GetAt and
        /// __Op_SetAt index.
        /// </summary>
        public static Transaction* @new(uint i, uint num) => new Transaction_(i, num)._;
        public void delete() => That.delete();

        private Transaction_ That => (Transaction_)__Cla_Class.This((uint)@_);

        public LOGRECORD* __Op_GetAt(uint idx) => ((LOGRECORD**)(@_ + 1))[idx];

        public void __Op_SetAt(uint idx, LOGRECORD* log) => ((LOGRECORD**)(@_ + 1))[idx] = log;
    }

    public class Transaction_ : __Cla_Class
    {
        public unsafe Transaction* _ => (Transaction*)an;

        public unsafe Transaction_(uint i, uint num)
        {
            // Reserves the struct plus one pointer per slot; with 8-byte pointers and num 4, that
            // adds 32 bytes.
            @const((int)(sizeof(Transaction) + num * sizeof(LOGRECORD*)));
        }
    }

    #endregion
    #region Struct LOGRECORD

    public unsafe partial struct LOGRECORD : I_LOGRECORD
    {
        private Transaction* _trn;
        private ClaFCBBLK* _fcb;
        private int _acc_mode;
        private int _logout;
        private int _rollback;
        private int _commit;
        private int _lock_;
        private int _unlock;
        private ushort _logoutPriority;

        public Transaction* trn
        {
            get => _trn;
            set => _trn = value;
        }

        public ClaFCBBLK* fcb
        {
            get => _fcb;
            set => _fcb = value;
        }

        public int acc_mode
        {
            get => _acc_mode;
            set => _acc_mode = value;
        }

        public int logout
        {
            get => _logout;
            set => _logout = value;
        }

        public int rollback
        {
            get => _rollback;
            set => _rollback = value;
        }

        public int commit
        {
            get => _commit;
            set => _commit = value;
        }

        public int lock_
        {
            get => _lock_;
            set => _lock_ = value;
        }

        public int unlock
        {
            get => _unlock;
            set => _unlock = value;
        }

        public ushort logoutPriority
        {
            get => _logoutPriority;
            set => _logoutPriority = value;
        }

        public static LOGRECORD* @new() => new LOGRECORD_()._;
        public void delete() => That.delete();

        private LOGRECORD_ That => (LOGRECORD_)__Cla_Class.This((uint)@_);
    }

    public class LOGRECORD_ : __Cla_Class
    {
        public unsafe LOGRECORD* _ => (LOGRECORD*)an;

        public unsafe LOGRECORD_()
        {
            // Reserves exactly one LOGRECORD; this constructor sets none of its fields.
            @const(sizeof(LOGRECORD));
        }
    }

    #endregion
    #region Struct CIPPacket

    public unsafe partial struct CIPPacket : ICIPPacket
    {
        /// <summary>
        /// nCount holds the command counts of blocks that are already full, m_pLast is the chain's
        /// tail and m_pCurnt is the read cursor. m_nSize is the capacity of m_pBlock, and
        /// m_nCmdOffs is the offset of the command now being built.
        /// </summary>
        private bool _bInit;
        private uint _nCount;
        private int _nPosCnt;
        private bool _m_bRecv;
        private bool _m_bReceive;
        private int _m_nSize;
        private int _m_nCmdOffs;
        private int _m_nReqNum;
        private REMOTEANSWER* _m_pAns;
        private REMOTEBLOCK* _m_pBlock;
        private CIPPacket* _m_pNext;
        private CIPPacket* _m_pLast;
        private CIPPacket* _m_pCurnt;

        public bool bInit
        {
            get => _bInit;
            set => _bInit = value;
        }

        public uint nCount
        {
            get => _nCount;
            set => _nCount = value;
        }

        public int nPosCnt
        {
            get => _nPosCnt;
            set => _nPosCnt = value;
        }

        public bool m_bRecv
        {
            get => _m_bRecv;
            set => _m_bRecv = value;
        }

        public bool m_bReceive
        {
            get => _m_bReceive;
            set => _m_bReceive = value;
        }

        public int m_nSize
        {
            get => _m_nSize;
            set => _m_nSize = value;
        }

        public int m_nCmdOffs
        {
            get => _m_nCmdOffs;
            set => _m_nCmdOffs = value;
        }

        public int m_nReqNum
        {
            get => _m_nReqNum;
            set => _m_nReqNum = value;
        }

        public REMOTEANSWER* m_pAns
        {
            get => _m_pAns;
            set => _m_pAns = value;
        }

        public REMOTEBLOCK* m_pBlock
        {
            get => _m_pBlock;
            set => _m_pBlock = value;
        }

        public CIPPacket* m_pNext
        {
            get => _m_pNext;
            set => _m_pNext = value;
        }

        public CIPPacket* m_pLast
        {
            get => _m_pLast;
            set => _m_pLast = value;
        }

        public CIPPacket* m_pCurnt
        {
            get => _m_pCurnt;
            set => _m_pCurnt = value;
        }

        /// <summary>
        /// The packet starts with no block buffer, so Init must run before the packet is written
        /// to.
        /// </summary>
        public static CIPPacket* @new() => new CIPPacket_()._;
        public void delete() => That.delete();

        private CIPPacket_ That => (CIPPacket_)__Cla_Class.This((uint)@_);
        public void AddCmd(int nCmd, DrvFCB* Fcb, uint nRemoteView) => That.AddCmd(nCmd, Fcb, nRemoteView);
        public void AddNum(int nType, uint nLength) => That.AddNum(nType, nLength);
        public void AddStr(int nType, sbyte* pStr, int nLen) => That.AddStr(nType, pStr, nLen);
        public void AddRec(DrvFCB* Fcb, int nLen) => That.AddRec(Fcb, nLen);
        public void AddRecMB(DrvFCB* Fcb, int nStdSend, int nLen) => That.AddRecMB(Fcb, nStdSend, nLen);
        public void AddMemo(DrvFCB* Fcb, int nMemoNum, void* pBuf, uint nSize) => That.AddMemo(Fcb, nMemoNum, pBuf, nSize);
        public void AddBlock(REMOTEBLOCK* pBlock, CIPPacket* pParent, bool bCmd) => That.AddBlock(pBlock, pParent, bCmd);
        public void Init() => That.Init();
        public void Recv() => That.Recv();
        public void Received() => That.Received();
        public void SetSize(int nNewSize) => That.SetSize(nNewSize);
        public uint GetCmdCount() => That.GetCmdCount();
        public REMOTEBLOCK* Append(int nLen) => That.Append(nLen);
        public REMOTEBLOCK* Get() => That.Get();
        public REMOTEBLOCK* GetNext() => That.GetNext();
        public REMOTEBLOCK* GetLast() => That.GetLast();
        public REMOTEANSWER* GetAnswer() => That.GetAnswer();
        public REMOTEANSWER* GetNextAnswer() => That.GetNextAnswer();
    }

    public partial class CIPPacket_ : __Cla_Class
    {
        public unsafe CIPPacket* _ => (CIPPacket*)an;

        public override unsafe void delete()
        {
            // Frees this packet's block, then detaches and deletes the following packets one at a
            // time. Each successor's m_pNext is set to null before its delete, so that delete
            // frees only its own block and does not walk the rest of the chain.
            CIPPacket* Next = _->m_pNext;
            if (!(_->m_pBlock == null)) {
                mem.free(_->m_pBlock);
                _->m_pBlock = null;
            }
            while (!(Next == null)) {
                Next = _->m_pNext->m_pNext;
                _->m_pNext->m_pNext = null;
                _->m_pNext->delete();
                _->m_pNext = Next;
            }
            base.delete();
        }

        public unsafe CIPPacket_()
        {
            @const(sizeof(CIPPacket));
            _->bInit = false;
            _->nCount = 0;
            _->nPosCnt = 0;
            _->m_bRecv = false;
            _->m_bReceive = false;
            _->m_nSize = 0;
            _->m_nCmdOffs = 0;
            _->m_pAns = null;
            _->m_pBlock = null;
            _->m_pNext = null;
            // A new packet is its own tail and its own cursor, forming a chain of one.
            _->m_pLast = _;
            _->m_pCurnt = _;
        }

        public unsafe void AddCmd(int nCmd, DrvFCB* Fcb, uint nRemoteView)
        {
            // Cmd lives on the stack; AddBlock copies its bytes into the block, so no pointer to
            // it is kept.
            REMOTECOMMAND Cmd;
            Cmd = new REMOTECOMMAND();
            Cmd.nSize = sizeof(REMOTECOMMAND);
            Cmd.nCommand = nCmd;
            Cmd.nParamCnt = 0;
            Cmd.nReqCount = 1;
            Cmd.nRemoteFile = Fcb->ip.nRemoteFile;
            Cmd.nRemoteView = nRemoteView;

            // Records where the command will start so AddNum can find its header and grow it. If
            // AddBlock spills into a new packet, that packet's Init has already set its m_nCmdOffs
            // to the header size, which is where the command lands.
            _->m_pLast->m_nCmdOffs = _->m_pLast->m_pBlock->nSize;
            _->m_pLast->AddBlock((REMOTEBLOCK*)&Cmd, _, true);
            // The option is sent as value 1 because the test has already passed. The flag is then
            // cleared so only this command carries it.
            if (Fcb->ip.bNomemo) {
                _->m_pLast->AddNum((int)ParamType.wtOption, (uint)(Fcb->ip.bNomemo ? 1 : 0));
                Fcb->ip.bNomemo = false;
            }
            // A pending position is sent once. A stored LOCATE paired with a SET command sends
            // wtKeyName, and with any other command sends wtName. A stored SET paired with a
            // LOCATE command sends wtName, and otherwise wtKeyName. Every form counts with or
            // without RU_CMD_SETLOCK added.
            if (Fcb->ip.nSetPos > 0 && Fcb->ip.nCmdPos != (int)VcbAccessModes.RU_CMD_NONE) {
                if (Fcb->ip.nCmdPos == (int)VcbAccessModes.RU_CMD_LOCATE || Fcb->ip.nCmdPos == ((int)VcbAccessModes.RU_CMD_LOCATE + (int)VcbAccessModes.RU_CMD_SETLOCK)) {
                    if (nCmd == (int)VcbAccessModes.RU_CMD_SET || nCmd == ((int)VcbAccessModes.RU_CMD_SET + (int)VcbAccessModes.RU_CMD_SETLOCK))
                        _->m_pLast->AddStr((int)ParamType.wtKeyName, Fcb->ip.szStrPos, (int)Fcb->ip.nLen);
                    else
                        _->m_pLast->AddStr((int)ParamType.wtName, Fcb->ip.szStrPos, (int)Fcb->ip.nLen);
                }
                else if (Fcb->ip.nCmdPos == (int)VcbAccessModes.RU_CMD_SET || Fcb->ip.nCmdPos == ((int)VcbAccessModes.RU_CMD_SET + (int)VcbAccessModes.RU_CMD_SETLOCK)) {
                    if (nCmd == (int)VcbAccessModes.RU_CMD_LOCATE || nCmd == ((int)VcbAccessModes.RU_CMD_LOCATE + (int)VcbAccessModes.RU_CMD_SETLOCK))
                        _->m_pLast->AddStr((int)ParamType.wtName, Fcb->ip.szStrPos, (int)Fcb->ip.nLen);
                    else
                        _->m_pLast->AddStr((int)ParamType.wtKeyName, Fcb->ip.szStrPos, (int)Fcb->ip.nLen);
                }
                // Cleared whenever the outer test passed, even when nCmdPos matched neither form
                // and no string was added.
                Fcb->ip.nSetPos = 0;
            }
            // Counted on the tail block after its parameters, which is the block AddBlock may have
            // just moved to.
            ++_->m_pLast->m_pBlock->nCmdCount;
        }

        /// <summary>
        /// Appends one fixed-size parameter at the end of the tail block and extends the current
        /// command to cover it.
        /// </summary>
        public unsafe void AddNum(int nType, uint nNumber)
        {
            int incsize = sizeof(REMOTEPARAM);
            int newsize = _->m_pLast->m_pBlock->nSize + incsize;

            if (_->m_pLast->m_nSize < newsize)
                _->m_pLast->SetSize(newsize);

            _->m_pLast->m_pBlock->nSize = newsize;
            // Pointers are worked out only after SetSize, because the realloc there may move the
            // block.
            REMOTECOMMAND* pCmd = (REMOTECOMMAND*)((long)_->m_pLast->m_pBlock + _->m_pLast->m_nCmdOffs);
            // The parameter goes at the end of the command. For example, a command at offset 40
            // with nSize 60 puts it at 100, which matches the block end of 100.
            REMOTEPARAM* pParam = (REMOTEPARAM*)((long)pCmd + pCmd->nSize);

            ++pCmd->nParamCnt;
            pCmd->nSize += incsize;
            pParam->nSize = incsize;
            pParam->nParamType = nType;
            pParam->nNum = nNumber;
        }

        /// <summary>
        /// Bit 1 of nStdSend sends the record and bit 2 sends every memo, so a value of 3 sends
        /// both.
        /// </summary>
        public unsafe void AddRecMB(DrvFCB* Fcb, int nStdSend, int nLen)
        {
            if ((nStdSend & 1) != 0)
                _->m_pLast->AddRec(Fcb, nLen);

            if ((nStdSend & 2) != 0) {
                DrvMCB* pMCB;
                for (int i = 0; i < Fcb->memoCnt; i++) {
                    pMCB = Fcb->memoArr + i;
                    // Blob memos send their ip.blob_buf and blob_size; other memos send memoBuf
                    // and memoLen.
                    if ((pMCB->memoAttr & (uint)ParamAttr.paBlob) != 0)
                        _->m_pLast->AddMemo(Fcb, i, pMCB->ip.blob_buf, pMCB->ip.blob_size);
                    else
                        _->m_pLast->AddMemo(Fcb, i, pMCB->memoBuf, pMCB->memoLen);
                }
            }
        }

        public unsafe void AddBlock(REMOTEBLOCK* pBlock, CIPPacket* pParent, bool bCmd)
        {
            int offs = _->m_pBlock->nSize;

            // Only command blocks trigger a spill, and only once the block already holds more than
            // 98304 bytes, so a block can exceed that by its last addition.
            if (bCmd && offs > 98304) {
                // The high bit marks this block as followed by another. AnswerAt strips it with
                // int.MaxValue.
                _->m_pBlock->nSize |= int.MinValue;
                _->m_pNext = new CIPPacket_()._;
                _->m_pNext->Init();
                _->m_pNext->AddBlock(pBlock, pParent, bCmd);

                // Adds the old tail's command count to the head before the tail moves, so
                // GetCmdCount can return nCount plus the new tail's count.
                pParent->nCount += pParent->m_pLast->m_pBlock->nCmdCount;
                pParent->m_pLast = _->m_pNext;
            }
            else {
                // Otherwise the block's nSize bytes are copied to the end of the used space after
                // growing the buffer.
                int newsize = offs + pBlock->nSize;

                if (_->m_nSize < newsize)
                    SetSize(newsize);

                mem.cpy((void*)((long)_->m_pBlock + offs), pBlock, (uint)pBlock->nSize);
                _->m_pBlock->nSize = newsize;
            }
        }

        public unsafe void Init()
        {
            // Drops all chained packets but keeps this packet's own buffer.
            CIPPacket* Next = _->m_pNext;
            while (!(Next == null)) {
                Next = _->m_pNext->m_pNext;
                _->m_pNext->m_pNext = null;
                _->m_pNext->delete();
                _->m_pNext = Next;
            }
            // The buffer is set to 262144 bytes when it is smaller than a header (including the
            // initial 0) or larger than 262144; sizes in between are reused.
            if (_->m_nSize < sizeof(REMOTEBLOCK) || _->m_nSize > 262144) {
                _->m_nSize = 262144;
                _->m_pBlock = (REMOTEBLOCK*)mem.realloc(_->m_pBlock, (uint)_->m_nSize);
            }
            mem.set(_->m_pBlock, 0, (uint)sizeof(REMOTEBLOCK));
            _->m_pBlock->nSize = sizeof(REMOTEBLOCK);
            _->m_pBlock->nThreadId = mem.CurrentThreadId();
            // The first command starts just after the zeroed header.
            _->m_nCmdOffs = _->m_pBlock->nSize;
            _->m_bRecv = false;
            _->m_bReceive = false;
            _->m_pNext = null;
            _->m_pLast = _;
            _->m_pCurnt = _;
            _->m_nReqNum = 0;

            _->bInit = true;
            _->nCount = 0;
            _->nPosCnt = 0;
        }

        public unsafe void Recv()
        {
            // Like Init, this drops the chain, but it keeps the block's contents and capacity for
            // incoming data.
            CIPPacket* Next = _->m_pNext;
            _->nCount = 0;
            while (!(Next == null)) {
                Next = _->m_pNext->m_pNext;
                _->m_pNext->m_pNext = null;
                _->m_pNext->delete();
                _->m_pNext = Next;
            }
            // m_bRecv makes the next Append reuse this packet's own block, and m_bReceive switches
            // Get, GetNext and GetCmdCount to read mode.
            _->m_bRecv = true;
            _->m_bReceive = true;
            _->m_pNext = null;
            _->m_pLast = _;
            _->m_pCurnt = _;
            _->m_nReqNum = 0;
        }

        public unsafe void Received()
        {
            // With m_nReqNum at 0, GetAnswer starts again at the first answer after the header,
            // and GetNextAnswer then advances once. Because m_bReceive is now false, moving past a
            // block goes through GetNext's consuming branch.
            _->m_nReqNum = 0;
            _->m_bReceive = false;
            _->m_pCurnt = _;
            GetAnswer();
            GetNextAnswer();
        }

        public unsafe void SetSize(int nNewSize)
        {
            // Only grows, and always keeps 4 spare bytes: a capacity of 100 with SetSize(100)
            // becomes 104, and SetSize(90) changes nothing.
            if (_->m_nSize < nNewSize + 4) {
                _->m_nSize = nNewSize + 4;

                _->m_pBlock = (REMOTEBLOCK*)mem.realloc(_->m_pBlock, (uint)_->m_nSize);
            }
        }

        public unsafe uint GetCmdCount()
        {
            // In read mode only the tail block's count is returned. When writing, full blocks of
            // 50 and 30 commands plus a tail of 7 give 87.
            if (_->m_bReceive)
                return _->m_pLast->m_pBlock->nCmdCount;
            else
                return _->nCount + _->m_pLast->m_pBlock->nCmdCount;
        }

        public unsafe REMOTEBLOCK* Append(int nLen)
        {
            REMOTEBLOCK* pBlock;
            CIPPacket* pLast = _->m_pLast;
            // The first positive-length call after Recv grows and returns this packet's own block.
            // Later calls create a new packet, Recv it so its recursive Append reuses its own
            // block, and link it after the old tail.
            if (nLen > 0) {
                if (_->m_bRecv) {
                    SetSize(nLen);
                    pBlock = _->m_pBlock;
                    _->m_bRecv = false;
                }
                else {
                    _->m_pLast = new CIPPacket_()._;
                    _->m_pLast->Recv();
                    pBlock = _->m_pLast->Append(nLen);
                    pLast->m_pNext = _->m_pLast;
                }
            }
            else {
                // A length of zero or less allocates nothing and returns the cursor's block.
                pBlock = _->m_pCurnt->m_pBlock;
            }
            return pBlock;
        }

        public unsafe REMOTEBLOCK* Get()
        {
            REMOTEBLOCK* pBlock;
            // In read mode this is the cursor's block; otherwise it is this packet's own block.
            if (_->m_bReceive)
                pBlock = _->m_pCurnt->m_pBlock;
            else
                pBlock = _->m_pBlock;
            return pBlock;
        }

        public unsafe REMOTEBLOCK* GetNext()
        {
            REMOTEBLOCK* pBlock = null;
            CIPPacket* pNext = _->m_pNext;
            // In read mode the cursor moves one packet along and nothing is freed; it returns null
            // at the end of the chain.
            if (_->m_bReceive) {
                if (!(_->m_pCurnt->m_pNext == null)) {
                    _->m_pCurnt = _->m_pCurnt->m_pNext;
                    pBlock = _->m_pCurnt->m_pBlock;
                }
            }
            else if (!(pNext == null)) {
                // Otherwise the next packet is consumed: its block becomes this packet's block,
                // and the old block is handed to it so that its delete frees that block. m_nSize
                // takes the adopted block's nSize header value.
                pBlock = pNext->m_pBlock;

                _->m_pNext = pNext->m_pNext;
                pNext->m_pNext = null;
                pNext->m_pBlock = _->m_pBlock;
                _->m_pBlock = pBlock;
                _->m_nSize = pBlock->nSize;
                pNext->delete();
            }
            return pBlock;
        }

        public unsafe REMOTEBLOCK* GetLast()
        {
            // Returns the tail packet's block, where new commands are being written.
            return  _->m_pLast->m_pBlock;
        }

        public unsafe REMOTEANSWER* GetAnswer()
        {
            // Only the first call after a reset finds the answer; m_pBlock + 1 points just past
            // the block header. Later calls return the same answer without moving on.
            if (_->m_nReqNum == 0) {
                _->m_pAns = AnswerAt(_, (long)(_->m_pBlock + 1));
                _->m_nReqNum++;
            }
            return _->m_pAns;
        }

        /// <summary>
        /// Returns the answer at addr only if it lies wholly inside the used part of pPacket's
        /// block, and null otherwise. The used size has the high bit removed and is capped at the
        /// capacity. For example, nSize int.MinValue|600 with a capacity of 1024 gives 600, so an
        /// answer at offset 580 with nSize 40 is rejected.
        /// </summary>
        private unsafe REMOTEANSWER* AnswerAt(CIPPacket* pPacket, long addr)
        {
            if (pPacket == null || pPacket->m_pBlock == null)
                return null;
            long start = (long)pPacket->m_pBlock;
            long size = pPacket->m_pBlock->nSize & int.MaxValue;
            if (size > pPacket->m_nSize)
                size = pPacket->m_nSize;
            long offs = addr - start;
            if (offs < sizeof(REMOTEBLOCK) || offs + sizeof(REMOTEANSWER) > size)
                return null;
            REMOTEANSWER* pAns = (REMOTEANSWER*)addr;
            long ansSize = (long)pAns->nSize;
            if (ansSize < sizeof(REMOTEANSWER) || offs + ansSize > size)
                return null;
            return pAns;
        }

        public unsafe REMOTEANSWER* GetNextAnswer()
        {
            REMOTEBLOCK* pBlock = _->m_pCurnt->m_pBlock;
            // While this block still has commands left, the next answer starts nSize bytes after
            // the current one. A null answer stays null, and m_nReqNum then stays unchanged.
            if (_->m_nReqNum < pBlock->nCmdCount) {
                if (_->m_pAns != null)
                    _->m_pAns = AnswerAt(_->m_pCurnt, (long)_->m_pAns + (long)_->m_pAns->nSize);
            }
            else {
                // Otherwise GetNext moves to the next block, and reading restarts at its first
                // answer after the header. When GetNext takes the consuming branch, m_pCurnt is
                // this packet, which now holds the block it took.
                pBlock = GetNext();
                _->m_nReqNum = 0;
                if (pBlock != null)
                    _->m_pAns = AnswerAt(_->m_pCurnt, (long)(pBlock + 1));
                else
                    _->m_pAns = null;
            }
            // m_nReqNum counts answers returned from the current block, and it is reset when
            // moving to the next block.
            if (_->m_pAns != null)
                _->m_nReqNum++;
            return _->m_pAns;
        }
    }
    #endregion
    #region Struct CConnection

    public unsafe partial struct CConnection : ICConnection
    {
        /// <summary>
        /// The state is kept in public fields that the properties below also expose.
        /// </summary>
        public byte* _pSSL;
        public nint _Socket;
        public bool _bConnected;
        public uint _nPosition;
        public uint _nConnNum;
        public int _nPacketNum;
        public byte* _SockAddr;
        public int _SockErr;
        public bool _bCheck;
        public bool _bLostSession;
        public uint _OutLock;

        public bool m_bConnected
        {
            get => _bConnected; 
            set => _bConnected = value;
        }

        public uint m_nPosition
        {
            get => _nPosition; 
            set =>_nPosition = value;
        }

        public uint m_nConnNum
        {
            get => _nConnNum; 
            set => _nConnNum = value;
        }

        public int m_nPacketNum
        {
            get => _nPacketNum;
            set => _nPacketNum = value;
        }

        public int m_SockErr
        {
            get => _SockErr;
            set => _SockErr = value;
        }

        public bool m_bCheck
        {
            get => _bCheck;
            set => _bCheck = value;
        }

        public bool m_bLostSession
        {
            get => _bLostSession;
            set => _bLostSession = value;
        }

        public nint m_Socket
        {
            get => _Socket; 
            set => _Socket = value;
        }

        public byte* m_pSSL
        {
            get => _pSSL;
            set => _pSSL = value;
        }

        /// <summary>
        /// Each method forwards to the CConnection_ wrapper found from the struct's address.
        /// </summary>
        public void delete() => That.delete();
        private CConnection_ That => (CConnection_)__Cla_Class.This((uint)@_);
        public int Connect(DrvFCB* Fcb) => That.Connect(Fcb);
        public int Disconnect() => That.Disconnect();
        public bool IsConnected() => That.IsConnected();
        public DrvKCB* FindKeyByLabel(DrvFCB* Fcb, sbyte* szLabel, int nLen) => That.FindKeyByLabel(Fcb, szLabel, nLen);
        public int Recv(DrvFCB* Fcb, sbyte* pBuf, int nSize) => That.Recv(Fcb, pBuf, nSize);
        public int RecvBlock(DrvFCB* Fcb, CIPPacket* pIn) => That.RecvBlock(Fcb, pIn);
        public int Send(DrvFCB* Fcb, sbyte* pBuf, int nSize, int nPosition) => That.Send(Fcb, pBuf, nSize, nPosition);
        public int SendBlock(DrvFCB* Fcb, REMOTEBLOCK* pOut) => That.SendBlock(Fcb, pOut);
        public int SendPacket(CIPPacket* pPacket, DrvFCB* Fcb, ClaVCBBLK* Vcb) => That.SendPacket(pPacket, Fcb, Vcb);
        public void SetFileError(sbyte* txt, int nErr) => That.SetFileError(txt, nErr);
        public void SetFileMemo(DrvFCB* Fcb, int nMemoNum, void* pBuf, uint nLen) => That.SetFileMemo(Fcb, nMemoNum, pBuf, nLen);
        public int GetPacketNum() => That.GetPacketNum();
        public void Enter() => That.Enter();
        public void Leave() => That.Leave();
        public int Handshake(DrvFCB* Fcb) => That.Handshake(Fcb);
        public int CheckConnect(DrvFCB* Fcb) => That.CheckConnect(Fcb);
        public int CheckAnswer(CIPPacket* pPacket, DrvFCB* Fcb, ClaVCBBLK* Vcb) => That.CheckAnswer(pPacket, Fcb, Vcb);
    }
    #endregion
}
