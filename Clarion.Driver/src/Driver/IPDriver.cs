/*
 * Runs file and view operations on a remote server. Each public override takes a CFile or CView,
 * finds the DrvFCB hung off the runtime file block, and calls a table-entry method. That method
 * packs an opcode and numbered arguments into the file's CIPPacket and sends it over the file's
 * CIPDriver connection. The Std*Op helpers all follow one order: EnterOp, add the arguments, then
 * LeaveOp, which sends and releases the file's csLock. Replies come back in Fcb->ip, nRetVal for
 * numbers and szStrPos with nLen for text, and are copied into szBuffer, or into szBuffer2 for
 * views. Blobs are held locally in movable global memory, and view requests pass through
 * View_Handler, which trades strings with callers on the runtime value stack.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using DorbeVo.Runtime.Marshal;

namespace Clarion.Driver
{
	using Cla;
	using mem;

	public partial class IPDriver:CDriver
	{
		// Structure used to compute lengths
		// the only purpose is to pick a size as large as we can given
		// "how we want to split the structure memory usage"  In the old
		// 16bit days a structure could be no larger than 64K.  The 32
		// bit days a structure could be almost 4 Gig in size. 
		// So, arbitrarily I've left them both the same because the use
		// of memory splits between other structures and packet buffer size
		// remain the same Sort of.
		private const uint DRIVER_RECORD_LEN   = 65535u;
		/// <summary>
		/// DRIVER_RECORD_LEN also caps the running record length that drv_ParseGroup adds up: once
		/// a field would push the total past 65535, parsing stops. The field limit is two below it,
		/// and the _32 pair carries the same values.
		/// </summary>
		private const uint DRIVER_FIELD_LEN    = 65533u;
		private const uint DRIVER_RECORD_LEN_32 = 65535u;
		private const uint DRIVER_FIELD_LEN_32 = 65533u;

		/// <summary>
		/// Limits for array dimensions, keys and memos per file; the memo size below is 0x7FFFFFFF,
		/// int.MaxValue, the largest positive 32-bit value.
		/// </summary>
		private const int DRIVER_FIELD_DIMS = 4;
		private const int DRIVER_MAX_NDX    = 255;
		private const int DRIVER_MEMO_COUNT = 255;
		
		private const int DRIVER_MEMO_SIZE  = ( 0x7FFFFFFF );
		private const int DRIVER_MEMO_SIZE_32 = ( 0x7FFFFFFF );

		/// <summary>
		/// Compile-time capability switches for SQL, views, thread safety, keys, indexes, dynamic
		/// indexes and transactions, followed by the per-kind options for keys, indexes and dynamic
		/// indexes.
		/// </summary>
		private const bool DRIVER_SQL    = false;
		private const bool DRIVER_SUPPORTS_VIEWS = true;
		private const bool DRIVER_IS_THREAD_SAFE   = true;
		private const bool DRIVER_HAS_KEYS    = true;
		private const bool DRIVER_HAS_INDEXES = true;
		private const bool DRIVER_HAS_DYNINDEXES  = true;
		private const bool DRIVER_HAS_TRANSACTIONS    = true;

		private const bool DRIVER_KEY_HAS_DUP        = true;
		private const bool DRIVER_KEY_HAS_NAME       = false;
		private const bool DRIVER_KEY_HAS_DESCENDING = true;
		private const bool DRIVER_KEY_HAS_ASCDSC     = false;
		private const bool DRIVER_KEY_HAS_OPT        = true;
		private const bool DRIVER_KEY_HAS_NOCASE     = true;

		private const bool DRIVER_NDX_HAS_NAME       = false;
		private const bool DRIVER_NDX_HAS_DESCENDING = true;
		private const bool DRIVER_NDX_HAS_ASCDSC     = false;
		private const bool DRIVER_NDX_HAS_OPT        = false;
		private const bool DRIVER_NDX_HAS_NOCASE     = false;

		private const bool DRIVER_DYN_HAS_NAME       = false;
		private const bool DRIVER_DYN_HAS_DESCENDING = true;
		private const bool DRIVER_DYN_HAS_ASCDSC     = false;
		private const bool DRIVER_DYN_HAS_OPT        = false;
		private const bool DRIVER_DYN_HAS_NOCASE     = false;
			
		private const bool DRIVER_MEMO_HAS_BINARY = true;

		/// <summary>
		/// Field data types the driver accepts; TIMESTAMP is the only one switched off in this
		/// group.
		/// </summary>
		private const bool DRIVER_HAS_BYTE       = true;
		private const bool DRIVER_HAS_SHORT      = true;
		private const bool DRIVER_HAS_USHORT     = true;
		private const bool DRIVER_HAS_DATE       = true;
		private const bool DRIVER_HAS_TIME       = true;
		private const bool DRIVER_HAS_LONG       = true;
		private const bool DRIVER_HAS_ULONG      = true;
		private const bool DRIVER_HAS_FLOAT      = true;
		private const bool DRIVER_HAS_REAL       = true;
		private const bool DRIVER_HAS_DECIMAL    = true;
		private const bool DRIVER_HAS_IDECIMAL   = true;
		private const bool DRIVER_HAS_BFLOAT4    = true;
		private const bool DRIVER_HAS_BFLOAT8    = true;
		private const bool DRIVER_HAS_STRING     = true;
		private const bool DRIVER_HAS_CSTRING    = true;
		private const bool DRIVER_HAS_PSTRING    = true;
		private const bool DRIVER_HAS_MEMO       = true;
		private const bool DRIVER_HAS_BLOBS      = true;
		private const bool DRIVER_HAS_ARRAY      = true;
		private const bool DRIVER_HAS_TIMESTAMP  = false;

		/// <summary>
		/// File-level features and entry points; RECLAIM and OEMCVT are the only ones switched off
		/// in this group.
		/// </summary>
		private const bool DRIVER_FILE_HAS_CREATE    = true;
		private const bool DRIVER_FILE_HAS_ENCRYPT   = true;
		private const bool DRIVER_FILE_HAS_OWNER     = true;
		private const bool DRIVER_FILE_HAS_RECLAIM   = false;
		private const bool DRIVER_HAS_HOLD           = true;
		private const bool DRIVER_HAS_LOCK           = true;
		private const bool DRIVER_HAS_OEMCVT         = false;
		private const bool DRIVER_HAS_REGET          = true;
		private const bool DRIVER_HAS_NOMEMO         = true;
		private const bool DRIVER_HAS_POINTERfile    = true;
		private const bool DRIVER_HAS_POINTERkey     = true;
		private const bool DRIVER_CALLS_NTR          = true;
		private const bool DRIVER_CALLS_XIT          = true;
		private const bool DRIVER_HAS_WATCH          = true;
		private const bool DRIVER_OPEN_EXCLUSIVE   = true;
		private const bool DRIVER_HAS_SEND      	 = true;
		private const bool DRIVER_HAS_ADDfilelen     = true;
		private const bool DRIVER_HAS_APPENDlen      = true;
		private const bool DRIVER_HAS_BOF            = true;
		private const bool DRIVER_HAS_BUILDdynfilter = true;
		private const bool DRIVER_HAS_CEOF           = true;
		private const bool DRIVER_HAS_GET_PROPERTY   = true;
		private const bool DRIVER_HAS_SET_PROPERTY   = true;
		private const bool DRIVER_HAS_LOCKfilesec    = true;
		private const bool DRIVER_HAS_NAME           = true;
		private const bool DRIVER_HAS_NULL           = true;
		private const bool DRIVER_HAS_SETNULL        = true;
		private const bool DRIVER_HAS_SETNONNULL     = true;
		private const bool DRIVER_HAS_VLEN           = true;
		private const bool DRIVER_HAS_GETfileptrlen  = true;
		private const bool DRIVER_HAS_BYTES          = true;
		private const bool DRIVER_HAS_GET_KEY_PROPERTY = true;
		private const bool DRIVER_HAS_SET_KEY_PROPERTY = true;

		// Set to true to force a name to be defined for all fields when they are declared
		// This allows the more efficient translation table of CLA Numbers-->Driver Numbers 
		// to be used, otherwise the driver must to a name-->driver number translation first
		private const bool DRIVER_FLD_NAME_NEEDED_ON_CREATE    = true;
		/// <summary>
		/// With ON_CREATE true and ALWAYS false, field names are demanded when the file is created
		/// but not on every declaration; the memo and key pairs below follow the same pattern.
		/// </summary>
		private const bool DRIVER_FLD_NAME_NEEDED_ALWAYS       = false;

		// Set to true to force a name to be defined for all memos when they are declared
		// This allows the more efficient translation table of CLA Numbers-->Driver Numbers 
		// to be used, otherwise the driver must to a name-->driver number translation first
		private const bool DRIVER_MEMO_NAME_NEEDED_ON_CREATE    = true;
		private const bool DRIVER_MEMO_NAME_NEEDED_ALWAYS       = false;

		// Set to true to force a name to be defined for all keys when they are declared
		// This allows the more efficient translation table of CLA Numbers-->Driver Numbers 
		// to be used, otherwise the driver must to a name-->driver number translation first
		private const bool DRIVER_KEY_NAME_NEEDED_ON_CREATE    = true;
		private const bool DRIVER_KEY_NAME_NEEDED_ALWAYS       = false;


		/// <summary>
		/// Bits of a file state word, each a distinct power of two up to VST at 0x2000, so they
		/// combine with | and are tested with &amp;. XCL and WRI are listed out of numeric order,
		/// 0x0080 before 0x0040.
		/// </summary>
		private const int OPE = 0x0001;
		private const int REC = 0x0002;
		private const int LOG = 0x0004;
		private const int STR = 0x0008;
		private const int LCK = 0x0010;
		private const int SET = 0x0020;
		private const int XCL = 0x0080;
		private const int WRI = 0x0040;
		private const int DOP = 0x0100;
		private const int VST = 0x2000;

		/// <summary>
		/// WTC to HEL continue the same word from 0x0200 to 0x1000. BUL repeats DOP's 0x0100, so
		/// the two cannot be told apart by value.
		/// </summary>
		private const int WTC = 0x0200;
		private const int WTD = 0x0400;
		private const int HOL = 0x0800;
		private const int HEL = 0x1000;
		private const int BUL = 0x0100;
		
		/// <summary>
		/// A second group whose values, 0x0001 to 0x0010, reuse those of OPE to LCK, so a value on
		/// its own does not tell which group it belongs to.
		/// </summary>
		private const int CLR = 0x0001;
		private const int SEQ = 0x0004;
		private const int RET = 0x0008;
		private const int RTC = 0x0002;
		private const int RCL = 0x0010;

		//
		// Property equates
		//
		public const int Drv_FCB_NAME    = 0x0001;
		public const int Drv_FCB_OWNER   = 0x0002;
		public const int Drv_FCB_DRVSTR  = 0x0004;
		public const int Drv_FCB_SLICE   = 0x8000;

		//
		// Error equates
		//
		private const int OK        =   0;
		private const int HALTEOJ   =   0;
		public const int FILNFD    =    2;
		public const int PATHNFD   =    3;
		public const int TOMNYFLS  =    4;
		public const int ACCDNID   =    5;
		public const int CORRMEM   =    7;
		public const int NOMEM     =    8;
		public const int ENTNFND   =   30;
		public const int FLALLK    =   32;
		public const int RECNAV    =   33;
		public const int NOSREC    =   35;
		public const int BADDAT    =   36;
		public const int FLNTOP    =   37;
		public const int BADINX    =   38;
		public const int RECONF    =   40;
		public const int RCALHD    =   43;
		public const int BADNAM    =   45;
      	public const int KEYFLBAD  =   46;
      	public const int BADDEC    =   47;
      	public const int CANTLOG   =   48;
      	public const int FLALOP    =   52;
      	public const int BADFIL    =   53;
      
      	public const int NOCRET    =   54;
      	public const int FNOTSHR   =   55;
      	public const int LOGACT    =   56;
      	public const int BADMEM    =   57;
      	public const int EXCLREQ   =   63;
      	public const int SHRVIO    =   64;
      	public const int CANTROL   =   65;
      	public const int NOMEMOF   =   73;
      	public const int BADTYPD   =   75;
      	public const int BADDYNI   =   76;
      	public const int DYNNOACC  =   77;
      	public const int NUMPARM   =   78;
      	public const int BADFDTYP  =   79;
      	public const int NODRVFUNC =   80;
      	public const int BADERR    =   81;
      	public const int REPNOTDIM =   82;
      	public const int INVSCRN   =   83;
      	public const int GRAPH2BIG =   84;
      	public const int INVSCRROW =   85;
      	public const int INVSCRCOL =   86;
      	public const int AREA2BIG  =   87;
      	public const int KEY2BIG   =   88;
      	public const int RECCHGD   =   89;
      	public const int FILEERROR =   90;
      	public const int NOLOGOUT  =   91;
      	public const int BUILDACTIVE  =   92;
		public const int BUILDCANCELLED  =   93;
		public const int RECORDLIMIT  =   94;
		public const int SERVERNOTFOUND= 95;
		public const int SERVERDENIED= 96;
		public const int STREAMERROR= 97;
		public const int BADERROR= 99;
		public const int TRIGGERERROR= 100;

		//
		// Equates from FILE Structure
		//
		const uint FILOWN  =    0x0001;
		const uint FILCRYP =    0x0002;
		const uint FILCREA =    0x0004;
		const uint FILRECL =    0x0008;
		const uint FILTHRD =    0x0010;
		const uint FILOEM  =    0x0020;
		const uint FILCD   =    0x0040;

		//
		// I$Property  parameters
		//
		public const int Drv_FCB_OPEN    = 0x0001;
		public const int Drv_FCB_REC     = 0x0002;
		public const int Drv_FCB_LOG     = 0x0004;
		public const int Drv_FCB_STR     = 0x0008;
		public const int Drv_FCB_LOCK    = 0x0010;
		public const int Drv_FCB_SET     = 0x0020;
		public const int Drv_FCB_WRI     = 0x0040;
		public const int Drv_FCB_XCL     = 0x0080;
		public const int Drv_KCB_OPEN    = 0x0100;
		public const int Drv_FCB_BULKREAD=0x0100;
		public const int Drv_FCB_WATCH   = 0x0200;
		public const int Drv_FCB_WATCHED = 0x0400;
		public const int Drv_FCB_HOLD    = 0x0800;
		public const int Drv_FCB_HELD    = 0x1000;
		public const int Drv_VCB_SET     = 0x2000;
		public const int Drv_FCB_BUILDING= 0x4000;
		public const int Drv_FCB_CLR     = 0x0001;
		public const int Drv_RET_CLR     = 0x0002;
		public const int Drv_FCB_SEQ     = 0x0004;
		public const int Drv_FCB_RET     = 0x0008;
		public const int Drv_RES_CLR     = 0x0010;

		/// <summary>
		/// 0xFFFF, the largest ushort, serves as a sentinel. NOT_A_FIELD marks a view entry that is
		/// a memo rather than a field, and ALL_FIELDS means a view file lists every field of its
		/// record. JOIN_CONDITION, -1, is the component value the view walkers treat as a plain
		/// file slot rather than a key.
		/// </summary>
		private const ushort NOT_A_FIELD =    0xFFFF;
		private const ushort NOT_A_MEMO =     0xFFFF;
		private const sbyte JOIN_CONDITION =     -1;
		private const ushort ALL_FIELDS =     0xFFFF;

		//
		// Used to compute nStdSend parameter on StdXOp functions
		//
		public const int STD_SEND_REC =     1;
		public const int STD_SEND_MEMO =    2;
		public const int STD_SEND_ALL =    (STD_SEND_REC | STD_SEND_MEMO);

		/// <summary>
		/// Two 65536-byte work buffers owned by each instance, allocated by the constructor and
		/// freed by the finalizer. File-level replies (positions, properties, null maps, Send
		/// results) are copied into szBuffer. View replies and the converted filter text go to
		/// szBuffer2. ReplyLen keeps each copy at 65535 bytes or less, which leaves a byte for a
		/// terminator. Every reply overwrites the last, so a pointer handed out is good only until
		/// the next call on the same instance.
		/// </summary>
		private unsafe sbyte* szBuffer;
		private unsafe sbyte* szBuffer2;

		/// <summary>
		/// Lazily made copy of the driver's name, kept in the static _name so all instances share
		/// one allocation built on first read.
		/// </summary>
		private unsafe sbyte* DriverName
		{
			get
			{
				if(_name == null)
				{
					_name = global::mem.strdup("IPDRV");
				}
				return _name;
			}
		}

		/// <summary>
		/// Lazily allocated 100-byte scratch buffer held in the static _temp, so every instance and
		/// thread writes into the same bytes. setValue formats numbers into it and
		/// _get_Memo_Property copies the blob reference into it, so each such call replaces the
		/// previous result. 100 bytes comfortably holds any 32-bit value in decimal, which needs at
		/// most 11 characters.
		/// </summary>
		private unsafe sbyte* temp
		{
			get
			{
				if(_temp == null)
				{
					_temp = (sbyte*)global::mem.alloc(100u); 
				}
				return _temp;
			}
		}

		//
		// Return fcb for file where "o" in caller thread. Creation
		// of the mcb structure from the Tr_mkmcb function is
		// unaffected by this as the real mcbs will be build dynamically
		// in fcb->rblock->memoArr. Then when we close the file we will
		// free up this mcb structure
		//

		[InternalProcAttribute]
		public override unsafe DrvFCB* GetDrvFCB(CFile o) 
		{
			// The runtime file block comes from GetClaFile. drv_InitRblock allocates a zeroed
			// DrvFCB for it, copies the names in and finishes the setup, and the block is returned
			// from f->rblock. If the allocation fails, the status is dropped and rblock is null,
			// so the caller gets null.
			ClaFCBBLK* f = (ClaFCBBLK*)o.GetClaFile();
			// DrvReg is a static struct field, which C# treats as a movable variable, so its
			// address can only be taken inside fixed.
			fixed(DRVREG* p = &DrvReg)
				drv_InitRblock(f, p);
			return (DrvFCB*)f->rblock;
		}

		[InternalProcAttribute]
		private unsafe DrvKCB* GetDrvKCB(DrvFCB* Fcb, sbyte* lname, int nLen)
		{ 
			// Linear search of the file's keys by label. A key matches only when its label is
			// exactly nLen bytes long and mem.cmp finds those bytes equal, so a longer or shorter
			// label never matches. It returns null when nothing matches, and the key overrides
			// below pass that result straight on.
			for (int i = 0; i < Fcb->keyCnt; i++)
			{
				DrvKCB* k = Fcb->keyArr + i;
				ClaKEYDESC* kd = k->kcbHnd;
				if (nLen == kd->lname.len && global::mem.cmp(kd->lname.str, lname, (int)kd->lname.len) == 0) {
					return k;
				}
			}
			return null;
		}


		[InternalProcAttribute]
		private unsafe int _get_Memo_Property(DrvFCB* Fcb, DrvMCB* memo, byte memoNum, PROP prop, sbyte** retStr, uint* retLen)
		{
			// Answers one memo or blob property from the local DrvMCB: bit 0x04 of memoAttr marks
			// a blob and bit 0x02 a binary memo. retVal ends 0 for blob Size, for blob Text/Value
			// (after the out values are filled) and for unlisted properties, and 1 otherwise.
			int retVal = 1;
			switch(prop) {
			case PROP.Blob:
				if((memo->memoAttr & 0x04) != 0)  //blobs
				{
					// connect to the driver for this file
					DynStr c = new DynStr();
					// Builds a blob reference as text: the FCB handle's address as a number, a
					// colon, then memoNum. GetProperty later takes everything after the colon as
					// the memo number, so a reference ending in ':3' leads to GetMemo(3).
					c.cat((double)(long)(ulong)Fcb->fcbHnd);
					c.cat((sbyte)':');
					c.cat((int)memoNum);
					
					// The text is copied into the shared temp buffer, so the pointer returned does
					// not point into the DynStr.
					mem.strcpy(temp, c._);
					setStr(temp, retStr, retLen);
				}
				break;
			case PROP.Size:
				// For a blob, Size fills nothing and returns 0; a plain memo reports memoLen as
				// decimal text through setValue.
				if( (memo->memoAttr & 0x04) != 0)     //blobs
					retVal = 0;
				else
					setValue(memo->memoLen, retStr, retLen);
				break;
			case PROP.Type:
					// The type is chosen by the blob bit alone: BLOB when 0x04 is set, MEMO
					// otherwise.
					setStr ((memo->memoAttr & 0x04) != 0 ? __Cla_Class.C("BLOB") : __Cla_Class.C("MEMO"), retStr, retLen);
				break;
			case PROP.Label:
				setStr(memo->labName, retStr, retLen);
				break;
			case PROP.Name:
				setStr(memo->memoName, retStr, retLen);
				break;
			case PROP.Binary:
				// Binary answers '1' or '0' from bit 0x02 of memoAttr.
				setTrueFalse(  (memo->memoAttr & 0x02) != 0, retStr, retLen);
				break;
			case PROP.Text:
			case PROP.Value:
				// Text and Value return a pointer into the live data, not a copy: the blob's
				// global-memory buffer with blob_size, or the memo's own buffer with memoLen.
				if( (memo->memoAttr & 0x04) != 0)     //blobs
				{
					*retStr = (sbyte*)Blob_Buffer(memo);
					*retLen = Blob_GetSize(memo);
					retVal = 0;
				}
				else
				{
					*retStr = (sbyte*)memo->memoBuf;
					*retLen = memo->memoLen;
				}
				break;
			default:  
				retVal = 0;
				break;
			}
			return retVal;
		}

		[InternalProcAttribute]
		private unsafe int _getMemoProperty(DrvFCB* Fcb, PROP prop, int ndx, sbyte** retStr, uint* retLen, int* p)
		{
			// ndx arrives 1-based and may be given as a negative number; abs accepts either sign,
			// so 2 and -2 both select memoArr[1]. The memo number passed on is ndx+1, back to
			// 1-based. An index at or past memoCnt returns OK, which is 0, without touching the
			// out values.
			int retVal = OK;
			ndx = Cla.abs(ndx)-1;
			if(ndx < Fcb->memoCnt)
			{
				DrvMCB* memo = Fcb->memoArr + ndx;
				retVal = _get_Memo_Property(Fcb, memo, (byte)(ndx+1), prop, retStr, retLen);
			}
			return retVal;
		}

		[InternalProcAttribute]
		private unsafe int _getKeyOrFieldProperty(DrvFCB* Fcb, PROP prop, int ndx, sbyte** retStr, uint* retLen, int* p)
		{ 
			// Key and field properties answered from the local tables. PROP.Key returns the key's
			// kcbHnd address as decimal text for a 1-based ndx up to keyCnt; past that it still
			// returns 1 but fills nothing. Every other property uses the field table, also
			// 1-based. A field index past fldCnt returns OK (0) with nothing filled, and the
			// switch gives 0 for unlisted properties and 1 for the rest.
			int retVal = 1;
			if( prop == PROP.Key ) 
			{
				DrvKCB* k=null;
				if (ndx <= Fcb->keyCnt){
					k = Fcb->keyArr + ndx - 1;
				}
				if(k!=null){
					setValue((int)k->kcbHnd, retStr, retLen);
				}
				return retVal;
			}
			
			DrvFLD* f=null;
			if( ndx <= Fcb->fldCnt) 
			{  
				f = Fcb->fldArr + ndx-1;     // everything else goes through fields
			}
			else
			{
				return OK;
			}

			switch(prop) {
				case PROP.Label:
					setStr(f->labName, retStr, retLen);
					break;
				case PROP.Name:
					// Name is reported only when it differs from the label: with no label, or with
					// a name that is set and not equal to the label. Otherwise the answer is the
					// empty string. A field whose comment was empty gets a name copied from its
					// label in drv_setFldInfo, so it answers ''.
					if(f->labName == null || (f->fldName != null && mem.strcmp(f->labName, f->fldName) != 0))
						setStr(f->fldName, retStr, retLen);
					else
						setStr(__Cla_Class.C(""), retStr, retLen);
					break;
				case PROP.Picture:
					setStr(f->t.str.pic, retStr, retLen);
					break;
				case PROP.Fields:
					// Type 22 is GROUP in drv_GetTypeName's table. A group reports grpCnt, the
					// number of entries nested inside it; any other field reports 1.
					if(f->fldType == 22) {    // is a group
						setValue(f->grpCnt, retStr, retLen);
					}
					else
						setValue(1u, retStr, retLen);  // equiv. to non-dim i.e. 1 field declared.
					break;
				case PROP.Size: 
				{  
					uint i;
					// fldLen covers the whole array, so dividing by fldDim gives one element's
					// bytes; a DIM(4) field of 40 bytes reports 10.
					i = f->fldLen/f->fldDim;

					// Types 10 and 11 (DECIMAL and PDECIMAL in the type table) report i*2-1 rather
					// than i, so a 3-byte element reports 5.
					if (f->fldType == 10 || f->fldType == 11)   // decimal, is unusual
						setValue((uint)(i*2-1), retStr, retLen); // since 999.9 is 4 in clarion
					else
						setValue(i, retStr, retLen); 
				} 
					break;
				case PROP.Type:
					setStr(drv_GetTypeName(f->fldType), retStr, retLen);
					break;
				case PROP.Dim:
					// Dim answers 0 for a scalar, where fldDim is 1, and otherwise the total
					// element count. drv_setFldInfo multiplied all dimensions together, so
					// DIM(3,4) reports 12.
					if(f->fldDim > 1)
						setValue(f->fldDim, retStr, retLen);
					else
						setValue(0, retStr, retLen);
					break;
				case PROP.Over:
					setValue(f->fldOvrFld, retStr, retLen);
					break;
				case PROP.Places:
					// Places is filled only for the two decimal types, from their stored
					// precision; for any other type nothing is filled and the return stays 1.
					if(f->fldType == 11) {   // pdecimal
						setValue((uint)f->t.idec.prec, retStr, retLen); 
					}
					if(f->fldType == 10) {   // decimal
						setValue((uint)f->t.dec.prec, retStr, retLen);
					}
					break;
			default: 
				retVal = 0;
				break;
			}
			return retVal;
		}

		//-------------------------------------------------------------------
		// Given a type number, gets the type name
		//-------------------------------------------------------------------
		[InternalProcAttribute]
		private unsafe sbyte* drv_GetTypeName(int kind)
		{ 
			// The table is built once into the static TypeNames and indexed directly by type
			// number: 10 is DECIMAL, 11 PDECIMAL, 18 STRING, 19 CSTRING, 20 PSTRING and 22 GROUP,
			// the codes tested elsewhere in this class. Its 31 entries cover 0 to 30, and any
			// number outside that range gives UNKNOWN.
			if( TypeNames == null )
			{ 
				TypeNames = new sbyte*[] {   __Cla_Class.C("END"),
					__Cla_Class.C("BYTE"),
					__Cla_Class.C("SHORT"),
					__Cla_Class.C("USHORT"),
					__Cla_Class.C("DATE"),
					__Cla_Class.C("TIME"),
					__Cla_Class.C("LONG"),
					__Cla_Class.C("ULONG"),
					__Cla_Class.C("SREAL"),
					__Cla_Class.C("REAL"),
					__Cla_Class.C("DECIMAL"),
					__Cla_Class.C("PDECIMAL"),
					__Cla_Class.C("DUM1"),
					__Cla_Class.C("BFLOAT4"),
					__Cla_Class.C("BFLOAT8"),
					__Cla_Class.C("ANY"),
					__Cla_Class.C("TEMPUFO"),
					__Cla_Class.C("(17)"),
					__Cla_Class.C("STRING"),
					__Cla_Class.C("CSTRING"),
					__Cla_Class.C("PSTRING"),
					__Cla_Class.C("MEMO"),
					__Cla_Class.C("GROUP"),
					__Cla_Class.C("CLASS"),
					__Cla_Class.C("ARRAY"),
					__Cla_Class.C("FIELD"),
					__Cla_Class.C("QUEUE"),
					__Cla_Class.C("BLOB"),
					__Cla_Class.C(""),   //reserved
					__Cla_Class.C("PICTURE"),
					__Cla_Class.C("STDNUM"), 
				};
			}

			if (kind < 0 || kind >= TypeNames.Length)
				return __Cla_Class.C("UNKNOWN");
			else
				return TypeNames[kind];
		}

		[InternalProcAttribute]
		private unsafe void setStr(sbyte* s, sbyte** retStr, uint* retLen)
		{
			*retStr = s;
			if (s != null)
				*retLen = (uint)mem.strlen(s);
		}

		[InternalProcAttribute]
		private static unsafe void setTrueFalse(bool val, sbyte** retStr, uint* retLen)
		{
			// A boolean comes back as the one-character text '1' or '0' with length 1.
			if (val)
				*retStr = __Cla_Class.C("1");
			else
				*retStr = __Cla_Class.C("0");
			*retLen = 1u;
		}

		[InternalProcAttribute]
		private unsafe void setValue(int i, sbyte** retStr, uint* retLen)
		{
			// Formats i in base 10 into the shared 100-byte temp buffer, so -42 becomes '-42' with
			// length 3; the next setValue call overwrites it.
			Cla.ltoa(i, temp, 10);
			*retStr = temp;
			*retLen = (uint)mem.strlen(temp);
		}

		[InternalProcAttribute]
		private unsafe void setValue(uint i, sbyte** retStr, uint* retLen)
		{
			// Unsigned twin of the above, so a value above int.MaxValue, such as 4000000000,
			// prints without a sign.
			Cla.ultoa(i, temp, 10);
			*retStr = temp;
			*retLen = (uint)mem.strlen(temp);
		}

		[InternalProcAttribute]
		private unsafe int drv_InitRblock(ClaFCBBLK* pFCB, DRVREG* DrvReg)
		{
			// Two-stage setup: the partial stage allocates and names the block, and
			// _drv_FinishInitRblock runs with the registration record only when that stage
			// returned OK. The first failing status is returned.
			int status = drv_PartialInitRblock(pFCB);
			if (status == OK)
				status = _drv_FinishInitRblock(pFCB, DrvReg, false);
			return status;
		}

		[InternalProcAttribute]
		private unsafe int drv_PartialInitRblock(ClaFCBBLK* pFCB)
		{
			// calloc zeroes the new DrvFCB, so every pointer field starts null and doNames can
			// free the name fields before filling them. fcbHnd links the driver block back to the
			// runtime block. The result is NOMEM when the allocation fails, and otherwise whatever
			// Init_File returns, which is OK.
			pFCB->rblock = mem.calloc(1u, (uint)sizeof(DrvFCB));
			if (pFCB->rblock != null)
			{
				DrvFCB* Fcb = (DrvFCB*)pFCB->rblock;
				Fcb->fcbHnd = pFCB;
				doNames(pFCB);
				Fcb->traceFile = null;
				return Init_File(Fcb, true);
			}
			return NOMEM;
		}

		[InternalProcAttribute]
		private unsafe void doNames(ClaFCBBLK* pFCB)
		{
			DrvFCB* Fcb = (DrvFCB*)pFCB->rblock;
			// Refreshes the three name strings from the runtime block. Old copies are freed first,
			// so repeated calls never keep more than one copy, and a source of length zero leaves
			// the field null. Each copy is made from the length-counted source, so a physical name
			// of length 8 yields an 8-character string.
			mem.free(Fcb->fileName);
			Fcb->fileName = null;
			mem.free(Fcb->fileOwner);
			Fcb->fileOwner = null;
			mem.free(Fcb->fileStr);
			Fcb->fileStr = null;
			if (pFCB->phyname.len > 0)
				Fcb->fileName = mem.strdup(pFCB->phyname.str, (int)pFCB->phyname.len);
			if (pFCB->oname.len > 0)
				Fcb->fileOwner = mem.strdup(pFCB->oname.str, (int)pFCB->oname.len);
			if (pFCB->drvstr.len > 0)
				Fcb->fileStr = mem.strdup(pFCB->drvstr.str, (int)pFCB->drvstr.len);
		}

		[InternalProcAttribute]
		private unsafe void activate_drv(void* f, int acc_mode, int logoutop, int rollbackop, int commitop, int lockop, int unlockop)
		{
			// Attaches a LOGRECORD to the runtime block's fblock on first use, recording the
			// access mode and the five operation values. On a block that already has one, only
			// acc_mode is updated and the other five keep their first values.
			ClaFCBBLK* fcb = (ClaFCBBLK*)f;
			LOGRECORD* log = (LOGRECORD*)fcb->fblock;
			if (log == null)
			{
				log = LOGRECORD.@new();
				log->trn = null;
				log->fcb = fcb;
				log->acc_mode = acc_mode;
				log->logout = logoutop;
				log->rollback = rollbackop;
				log->commit = commitop;
				log->lock_ = lockop;
				log->unlock = unlockop;
				fcb->fblock = log;
				return;
			}
			log->acc_mode = acc_mode;
		}

		[InternalProcAttribute]
		private unsafe void deactivate_drv(void* f)
		{
			// fblock is cleared before the record is deleted, so the block never holds a pointer
			// to a deleted LOGRECORD; with no record this does nothing. drv_FreeRblock calls it on
			// every path.
			ClaFCBBLK* fcb = (ClaFCBBLK*)f;
			LOGRECORD* log = (LOGRECORD*)fcb->fblock;
			if (log != null)
			{
				fcb->fblock = null;
				log->delete();
			}
		}

		private unsafe int drv_ParseGroup(DrvFCB* Fcb, DrvFLD* G, ref ClassDesc TypeDesc, uint iG, uint n, uint* totalLen)
		{
			// Walks the n field descriptors of one nesting level and fills the matching DrvFLD
			// entries. iG is 0 for the top level, where numbering starts at 1 and offsets at 0.
			// Otherwise G is the group's own entry: its overlay flag and start offset are
			// inherited and its first child follows it. offset tracks where the next plain field
			// must begin. A field starting past it leaves a gap and gives BADTYPD, and one
			// starting before it overlays earlier memory.
			int status = OK;
			uint ovr, offset;
			if (iG == 0)
			{
				ovr = 0;
				offset = 0;
			}
			else
			{
				ovr = G->fldOvr;
				offset = G->fldOfs;
				G++;
			}

			DrvFLD* fld = G;
			// iG becomes the first child's number and n the exclusive end, so a group at number 4
			// with 3 entries walks numbers 5, 6 and 7, while fldNum stores each number minus one.
			uint fieldNo = iG = iG + 1;
			n += iG;
			while (fieldNo < n)
			{
				field_descriptor* desc = TypeDesc.FieldDesc(fieldNo);
				fld->fldNum = fieldNo - 1;
				fld->fldType = desc->type;
				fld->fldOfs = (uint)desc->offset;
				fld->fldOvrFld = 0;
				fld->fldOvr = ovr;

				if (fld->fldOfs > offset)
					return BADTYPD;

				// An overlay must start exactly where an earlier sibling starts. prev scans from
				// the first sibling, skipping a whole group by its grpCnt+1 entries, while ovrNo
				// tracks prev's 1-based number. Example: A at 0 with length 4, B at 4 with length
				// 2, C at 0. When C arrives offset is 6, the scan matches A, and C gets fldOvrFld
				// 1. If no sibling has that offset, the result is BADTYPD.
				if (fld->fldOfs < offset)
				{
					fld->fldOvr = 1;
					uint ovrNo = iG;
					DrvFLD* prev = G;
					while (prev < fld)
					{
						if (prev->fldOfs == fld->fldOfs)
						{
							fld->fldOvrFld = ovrNo;
							break;
						}
						if (prev->fldType == 22)
						{
							ovrNo += prev->grpCnt + 1;
							prev += prev->grpCnt + 1;
						}
						else
						{
							ovrNo++;
							prev++;
						}
					}
					if (prev >= fld)
						return BADTYPD;
				}

				status = drv_setFldInfo(Fcb, desc, fld);
				if (status != OK)
					return status;

				// Only real storage counts toward the record length: overlays and group headers
				// are skipped because their bytes are already counted through other fields. If a
				// single field exceeds 65535, or adding it would pass that total, parsing stops
				// here with OK and the remaining entries stay unfilled.
				if (fld->fldOvr == 0 && fld->fldType != 22)
				{
					if (DRIVER_RECORD_LEN < fld->fldLen)
						return OK;
					// Comparing totalLen with 65535 minus fldLen, after the check above has ruled
					// out fldLen > 65535, keeps the unsigned sum from wrapping past uint.MaxValue.
					if (*totalLen > DRIVER_RECORD_LEN - fld->fldLen)
						return OK;
					*totalLen = *totalLen + fld->fldLen;
				}

				// offset moves on only for a field laid at it that overlays nothing, so a group
				// advances it by its full length and its children are parsed against the group's
				// own start.
				if (fld->fldOvrFld == 0 && fld->fldOfs == offset)
					offset += fld->fldLen;

				// A group's children are parsed by the recursive call on the same descriptor, and
				// then both cursors skip the group entry plus all grpCnt entries inside it.
				if (fld->fldType == 22)
				{
					uint count = fld->grpCnt;
					if (count > 0)
					{
						status = drv_ParseGroup(Fcb, fld, ref TypeDesc, fieldNo, count, totalLen);
						if (status != OK)
							return status;
					}
					fld += count + 1;
					fieldNo += count + 1;
				}
				else
				{
					fld++;
					fieldNo++;
				}
			}
			return OK;
		}

		private unsafe int drv_setFldInfo(DrvFCB* Fcb, field_descriptor* Field, DrvFLD* drvField)
		{
			// Copies one descriptor into a DrvFLD. An overlay field of a file with the create
			// attribute that has neither a name nor a comment is left unfilled, counts as OK, and
			// keeps labName and fldName null. Otherwise a failed strdup returns NOMEM, and the
			// copies already made stay in place for drv_FreeRblock to release.
			if (drvField->fldOvr != 0 && Fcb->fileAttr.create)
			{
				if (Field->name == null || *Field->name == 0)
				{
					if (Field->comment == null || *Field->comment == 0)
						return OK;
				}
			}

			drvField->labName = mem.strdup(Field->name);
			if (drvField->labName == null)
				return NOMEM;

			drvField->fldComment = mem.strdup(Field->comment);
			if (drvField->fldComment == null)
				return NOMEM;

			// The external name is the comment when one is given and the label otherwise.
			// fldNameIsLabel records which, and the Name case in _getKeyOrFieldProperty relies on
			// the label copy matching the label.
			if (*drvField->fldComment == 0)
			{
				drvField->fldNameIsLabel = 1;
				drvField->fldName = mem.strdup(drvField->labName);
			}
			else
			{
				drvField->fldNameIsLabel = 0;
				drvField->fldName = mem.strdup(drvField->fldComment);
			}
			if (drvField->fldName == null)
				return NOMEM;

			// dim is the product of all dimensions (1 for a scalar) and fldLen the total bytes, so
			// DIM(3,4) of 5-byte elements gives dim 12 and fldLen 60.
			uint dim = 1;
			for (int i = 0; i < Field->ndims; i++)
				dim *= Field->dim[i];
			drvField->fldDim = dim;
			drvField->fldLen = Field->size * dim;

			// Per-type details use one element's length, fldLen/dim. A group keeps its entry
			// count. The decimal types, 11 and 10, keep their length and the precision from info.
			// The string types 19, 20 and 18 keep their length and a copy of the picture, which
			// drv_FreeRblock frees for exactly those three types.
			switch (Field->type)
			{
				case 22:
					drvField->grpCnt = Field->nfields;
					break;
				case 11:
					drvField->t.idec.len = (byte)(drvField->fldLen / dim);
					drvField->t.idec.prec = (byte)Field->info;
					break;
				case 10:
					drvField->t.dec.len = (byte)(drvField->fldLen / dim);
					drvField->t.dec.prec = (byte)Field->info;
					break;
				case 19:
					drvField->t.cstr.len = drvField->fldLen / dim;
					drvField->t.cstr.pic = mem.strdup(Field->picture);
					break;
				case 20:
					drvField->t.pstr.len = drvField->fldLen / dim;
					drvField->t.pstr.pic = mem.strdup(Field->picture);
					break;
				case 18:
					drvField->t.str.len = drvField->fldLen / dim;
					drvField->t.str.pic = mem.strdup(Field->picture);
					break;
			}
			return OK;
		}

		private unsafe int drv_FreeRblock(ClaFCBBLK* pFCB)
		{
			// Releases everything hung off the run block: Free_File first, then the name and
			// position strings, each field's names, its comment and, for string types 18, 19 and
			// 20, its picture, then the keys and memos and finally the block itself. rblock is
			// cleared, so a second call skips all of this. deactivate_drv runs even when there was
			// no block.
			if (pFCB->rblock != null)
			{
				DrvFCB* Fcb = (DrvFCB*)pFCB->rblock;
				Free_File(Fcb);
				mem.free(Fcb->fileName);
				mem.free(Fcb->labName);
				mem.free(Fcb->fileOwner);
				mem.free(Fcb->fileStr);
				mem.free(Fcb->server);
				mem.free(Fcb->seqPos);
				mem.free(Fcb->restorePos);
				mem.free(Fcb->resetPos);
				if (Fcb->fldArr != null)
				{
					for (uint i = 0; i < Fcb->fldCnt; i++)
					{
						DrvFLD* fld = Fcb->fldArr + i;
						mem.free(fld->fldName);
						mem.free(fld->labName);
						mem.free(fld->fldComment);
						switch (fld->fldType)
						{
							case 18:
								mem.free(fld->t.str.pic);
								break;
							case 19:
								mem.free(fld->t.cstr.pic);
								break;
							case 20:
								mem.free(fld->t.pstr.pic);
								break;
						}
					}
					mem.free(Fcb->fldArr);
				}
				drv_FreeRkeys(Fcb);
				drv_FreeRmemos(Fcb);
				mem.free(Fcb);
				pFCB->rblock = null;
			}
			deactivate_drv(pFCB);
			return OK;
		}

		private unsafe void drv_FreeRkeys(DrvFCB* pRB)
		{
			// Frees each key's names and field array, then the key array, and zeroes keyArr and
			// keyCnt so later walks see no keys and a repeat call does nothing.
			if (pRB != null && pRB->keyArr != null)
			{
				for (uint i = 0; i < pRB->keyCnt; i++)
				{
					DrvKCB* k = pRB->keyArr + i;
					mem.free(k->keyName);
					mem.free(k->labName);
					mem.free(k->fldArr);
				}
				mem.free(pRB->keyArr);
				pRB->keyArr = null;
				pRB->keyCnt = 0;
			}
		}

		private unsafe void drv_FreeRmemos(DrvFCB* pRB)
		{
			// Same pattern as the keys. It also clears memo_data on each memo's runtime handle
			// before the array is freed.
			if (pRB != null && pRB->memoArr != null)
			{
				for (uint i = 0; i < pRB->memoCnt; i++)
				{
					DrvMCB* m = pRB->memoArr + i;
					mem.free(m->memoName);
					mem.free(m->labName);
					mem.free(m->memoBuf);
					if (m->memoHnd != null)
						m->memoHnd->memo_data = null;
				}
				mem.free(pRB->memoArr);
				pRB->memoArr = null;
				pRB->memoCnt = 0;
			}
		}

		//
		// clears or sets the runtime error for a file operation
		//
		private unsafe void ReportStatus(CFile o, int err)
		{
			// Any nonzero err, including the positive driver codes, sets the runtime error and
			// names the file through o.DrvFCB->fcbHnd.
			if (err == OK)
			{
				Cla.clearerror();
			}
			else
			{
				Cla.seterror(err);
				Cla.SetErrorFile(o.DrvFCB->fcbHnd);
			}
		}

		[InternalProcAttribute]
		public override unsafe void Add(CFile o)
		{
			// StoreRec runs before the request is built. The status always goes through
			// ReportStatus, so every call leaves the runtime error either cleared or set.
			o.StoreRec();
			ReportStatus(o, Add_Rec(o.DrvFCB));
		}

		[InternalProcAttribute]
		public override unsafe void Add(CFile o, int nLength)
		{
			o.StoreRec();
			ReportStatus(o, Add_RecLen(o.DrvFCB, (uint)nLength));
		}

		[InternalProcAttribute]
		public override unsafe void Append(CFile o)
		{
			o.StoreRec();
			ReportStatus(o, Append_Rec(o.DrvFCB));
		}

		[InternalProcAttribute]
		public override unsafe void Append(CFile o, int nLength)
		{
			o.StoreRec();
			ReportStatus(o, Append_RecLen(o.DrvFCB, (uint)nLength));
		}

		[InternalProcAttribute]
		public override void Bind(CFile o)
		{
		}

		[InternalProcAttribute]
		public override void BindPre(CFile o, string sPreName, int nField)
		{
		}

		[InternalProcAttribute]
		public override unsafe object BlobGetProperty(CFile o, int nBlob, PROP nProp, int nIndex)
		{
			// Blob properties are read from the locally held blob, not from the server. The text
			// sits in szBuffer and is turned into a managed string before any later call can reuse
			// that buffer.
			uint len = 0;
			sbyte* val = null;
			int err = Blob_GetProperty(o.DrvFCB, (ushort)nBlob, nProp, &val, &len);
			ReportStatus(o, err);
			return new string(val);
		}

		[InternalProcAttribute]
		public override unsafe void BlobSetProperty(CFile o, int nBlob, PROP nProp, int nIndex, object obj)
		{
			// Only string values are handled; any other type leaves both the blob and the error
			// state untouched. The byte buffer has a spare slot for the terminator that StrCopy
			// writes, and the length passed leaves it out.
			if (obj.GetType() == typeof(string))
			{
				string s = (string)obj;
				byte[] buf = new byte[s.Length + 1];
				fixed (byte* p = &buf[0])
				{
					mem.StrCopy((sbyte*)p, s);
					ReportStatus(o, Blob_SetProperty(o.DrvFCB, (ushort)nBlob, nProp, (sbyte*)p, (uint)s.Length));
				}
			}
		}

		[InternalProcAttribute]
		public override unsafe int BlobSize(CFile o, int nBlob)
		{
			// The size is read from the local blob_size, and the uint is cast to int for the
			// caller.
			uint size = 0;
			ReportStatus(o, Blob_Size(o.DrvFCB, (ushort)nBlob, &size));
			return (int)size;
		}

		[InternalProcAttribute]
		public override unsafe void BlobTake(CFile o, int nBlob, int iIndexBegin, int iIndexEnd, byte[] arrBytes)
		{
			byte* p;
			uint len;
			// Blob_Take grows the blob if the range ends past it and returns the position to write
			// at. Bytes are copied from the caller's array into the blob only on OK, so a refused
			// resize writes nothing.
			int err = Blob_Take(o.DrvFCB, (ushort)nBlob, (uint)iIndexBegin, (uint)iIndexEnd, &p, &len);
			if (err == OK)
			{
				fixed (byte* src = &arrBytes[0])
				{
					mem.cpy(p, src, len);
				}
			}
			ReportStatus(o, err);
		}

		[InternalProcAttribute]
		public override unsafe object BlobYield(CFile o, int nBlob, int iIndexBegin, int iIndexEnd, ref int nLen)
		{
			byte* p;
			// len is seeded from the range, but Blob_Yield recomputes and clamps it. The managed
			// array is sized to the clamped length, so reading past the end returns a shorter
			// array: a 15-byte blob read from 10 to 19 gives 5 bytes. nLen is updated only on OK.
			uint len = (uint)(iIndexEnd + 1 - iIndexBegin);
			if (iIndexEnd < iIndexBegin)
				len = 1;
			int err = Blob_Yield(o.DrvFCB, (ushort)nBlob, (uint)iIndexBegin, (uint)iIndexEnd, &p, &len);
			byte[] data = new byte[len];
			if (err == OK)
			{
				if (len > 0)
				{
					fixed (byte* dst = &data[0])
					{
						mem.cpy(dst, p, len);
					}
				}
				nLen = (int)len;
			}
			ReportStatus(o, err);
			return data;
		}

		[InternalProcAttribute]
		public override unsafe int Bof(CFile o)
		{
			// A failed request returns 1 from Bof together with the error status; Eof below does
			// the same.
			int ret = 0;
			int err = Test_Bof(o.DrvFCB, &ret);
			if (err != OK)
				ret = 1;
			ReportStatus(o, err);
			return ret;
		}

		[InternalProcAttribute]
		public override unsafe void Buffer(CFile o, int aBufSize, int nBehind, int nAhead, int nTimeout)
		{
			ReportStatus(o, Buffer_File(o.DrvFCB, (uint)aBufSize, (uint)nAhead));
		}

		[InternalProcAttribute]
		public override unsafe void Buffer(CView o, int aBufSize, int nBehind, int nAhead, int nTimeout)
		{
			// A view buffers through its primary file, and errors are reported against that file.
			ReportStatus(o.Primary, Buffer_File(o.Primary.DrvFCB, (uint)aBufSize, (uint)nAhead));
		}

		[InternalProcAttribute]
		public override unsafe void Build(CFile o)
		{
			// o.Owner travels as the owner string; when the file is closed, Build_File uses it to
			// set up a temporary run block.
			ReportStatus(o, Build_File(o.DrvFCB, o.Owner));
		}

		[InternalProcAttribute]
		public override unsafe void Build(CFile o, CKey pKey)
		{
			ClaKey* k = o.GetClaKey(pKey);
			// The runtime key is mapped to the driver key by its label through GetDrvKCB; every
			// key overload below does the same lookup first.
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			ReportStatus(o, Build_Key(o.DrvFCB, key, o.Owner));
		}

		[InternalProcAttribute]
		public override unsafe void Build(CFile o, CKey pKey, string sComponents)
		{
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			// The components are copied into a zero-terminated byte buffer one longer than the
			// string, pinned for the duration of the call.
			byte[] components = new byte[sComponents.Length + 1];
			fixed (byte* p = &components[0])
			{
				mem.StrCopy((sbyte*)p, sComponents);
				ReportStatus(o, Build_DynKey(o.DrvFCB, key, (sbyte*)p));
			}
		}

		[InternalProcAttribute]
		public override unsafe void Build(CFile o, CKey pKey, string sComponents, string sFilter)
		{
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			byte[] components = new byte[sComponents.Length + 1];
			byte[] filter = new byte[sFilter.Length + 1];
			fixed (byte* p = &components[0])
			{
				mem.StrCopy((sbyte*)p, sComponents);
				fixed (byte* pf = &filter[0])
				{
					mem.StrCopy((sbyte*)pf, sFilter);
					ReportStatus(o, Build_DynKeyFilter(o.DrvFCB, key, (sbyte*)p, (sbyte*)pf));
				}
			}
		}

		[InternalProcAttribute]
		public override unsafe int Bytes(CFile o)
		{
			int ret = 0;
			ReportStatus(o, Bytes_File(o.DrvFCB, &ret));
			return ret;
		}

		[InternalProcAttribute]
		public override void Clear(CFile o)
		{
		}

		[InternalProcAttribute]
		public override void ClearRec(CFile o)
		{
		}

		[InternalProcAttribute]
		public override unsafe void Close(CFile o)
		{
			ReportStatus(o, Close_File(o.DrvFCB));
		}

		[InternalProcAttribute]
		public override unsafe void Close(CView o)
		{
			// View operations go through View_Handler with the opcode named in its switch. Errors
			// are raised inside the handler, so there is no ReportStatus here.
			View_Handler(7, o.ClaVCBBLK, null);
		}

		[InternalProcAttribute]
		public override unsafe void Copy(CFile o, string sNewFile)
		{
			byte[] name = new byte[sNewFile.Length + 1];
			fixed (byte* p = &name[0])
			{
				mem.StrCopy((sbyte*)p, sNewFile);
				ReportStatus(o, Copy_File(o.DrvFCB, (sbyte*)p, o.Owner));
			}
		}

		[InternalProcAttribute]
		public override unsafe void Create(CFile o)
		{
			int err;
			// Refused locally with NOCRET unless the file declares the create attribute; the
			// server is not contacted in that case.
			if (!o.DrvFCB->fileAttr.create)
				err = NOCRET;
			else
				err = Create_File(o.DrvFCB, o.Owner);
			ReportStatus(o, err);
		}

		[InternalProcAttribute]
		public override unsafe void Delete(CFile o)
		{
			ReportStatus(o, Delete_Rec(o.DrvFCB));
		}

		[InternalProcAttribute]
		public override unsafe void Delete(CView o)
		{
			View_Handler(11, o.ClaVCBBLK, null);
		}

		[InternalProcAttribute]
		public override unsafe void Destroy(CFile o)
		{
			// Passes the current thread's id; no status is reported back.
			Destroy_File(o.DrvFCB, mem.CurrentThreadId());
		}

		[InternalProcAttribute]
		public override unsafe int Duplicate(CFile o)
		{
			int ret = 0;
			// StoreRec runs before the request, and the answer returned is the reply's nRetVal as
			// copied out by Duplicate_File.
			o.StoreRec();
			ReportStatus(o, Duplicate_File(o.DrvFCB, &ret, 0u));
			return ret;
		}

		[InternalProcAttribute]
		public override unsafe int Duplicate(CFile o, CKey pKey)
		{
			int ret = 0;
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			o.StoreRec();
			ReportStatus(o, Duplicate_Key(o.DrvFCB, key, &ret, 0u));
			return ret;
		}

		[InternalProcAttribute]
		public override unsafe void Empty(CFile o)
		{
			ReportStatus(o, Empty_File(o.DrvFCB));
		}

		[InternalProcAttribute]
		public override unsafe int Eof(CFile o)
		{
			int ret = 0;
			int err = Test_Eof(o.DrvFCB, &ret);
			if (err != OK)
				ret = 1;
			ReportStatus(o, err);
			return ret;
		}

		[InternalProcAttribute]
		public override unsafe void Flush(CFile o)
		{
			ReportStatus(o, Flush_File(o.DrvFCB));
		}

		[InternalProcAttribute]
		public override unsafe void Flush(CView o)
		{
			View_Handler(29, o.ClaVCBBLK, null);
		}

		[InternalProcAttribute]
		public override void FreeState(CFile o, int nSavedState)
		{
		}

		[InternalProcAttribute]
		public override unsafe void Get(CFile o, CKey pKey)
		{
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			// StoreRec runs before the keyed read and RetrieveRec after it, even when the request
			// fails.
			o.StoreRec();
			ReportStatus(o, Get_RecKey(o.DrvFCB, key));
			o.RetrieveRec();
		}

		[InternalProcAttribute]
		public override unsafe void Get(CFile o, int nPtr)
		{
			// Passing recLen makes Get_RecFile use its plain form, which sends only the pointer.
			ReportStatus(o, Get_RecFile(o.DrvFCB, nPtr, o.DrvFCB->recLen));
			o.RetrieveRec();
		}

		[InternalProcAttribute]
		public override unsafe void Get(CFile o, int nPtr, int nLen)
		{
			// Any length other than recLen makes Get_RecFile send both the pointer and the length.
			ReportStatus(o, Get_RecFile(o.DrvFCB, nPtr, (uint)nLen));
			o.RetrieveRec();
		}

		[InternalProcAttribute]
		public override unsafe void Get(CFile o, CKey pKey, uint nPtr)
		{
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			o.StoreRec();
			ReportStatus(o, Get_RecKeyPtr(o.DrvFCB, key, nPtr));
			o.RetrieveRec();
		}

		[InternalProcAttribute]
		public override unsafe string GetNulls(CFile o)
		{
			uint len = 0;
			sbyte* val = null;
			// The null map comes back in szBuffer with len at most 65535, so the terminator
			// written at val[len] stays inside the 65536-byte buffer.
			ReportStatus(o, Get_Nulls(o.DrvFCB, &val, &len));
			if (val == null)
				return string.Empty;
			((byte*)val)[len] = 0;
			return new string(val);
		}

		[InternalProcAttribute]
		public override unsafe object GetProperty(CFile o, PROP nProp, int nIndex)
		{
			int err = 0;
			uint len = 0;
			sbyte* val = null;
			// Local tables answer first. Only when drv_Get_Property returns 0 does the request go
			// to the server through Get_Property. Only a server failure raises an error, and a
			// successful lookup leaves the runtime error state as it was.
			if (drv_Get_Property(o.DrvFCB, nProp, nIndex, &val, &len, &err) == 0)
			{
				err = Get_Property(o.DrvFCB, nProp, nIndex, &val, &len);
				if (err != OK)
				{
					Cla.seterror(err);
					Cla.SetErrorFile(o.DrvFCB->fcbHnd);
				}
			}
			if (nProp == PROP.Blob)
			{
				// A Blob answer is the 'handle:memo' text built by _get_Memo_Property. The digits
				// after the colon pick the memo object, and text without a colon gives null.
				sbyte* memoNo = mem.strchr(val, ':');
				if (memoNo == null)
					return null;
				memoNo++;
				return o.GetMemo(int.Parse(new string(memoNo)));
			}
			if (val == null)
				return string.Empty;
			((byte*)val)[len] = 0;
			return new string(val);
		}

		[InternalProcAttribute]
		public override unsafe object GetProperty(CView o, PROP nProp, int nIndex)
		{
			StrDesc result = default(StrDesc);
			// Follows the protocol of View_Handler's case 72. The property number goes on the
			// runtime value stack; the handler pops it, answers, and pushes the result. That
			// result is popped here into a fresh buffer one byte longer than its length, so it can
			// be terminated.
			Cla.PushLong((int)nProp);
			View_Handler(72, o.ClaVCBBLK, (uint)nIndex);
			result.len = Cla.StackLen2();
			result.str = (sbyte*)mem.alloc(result.len + 1u);
			Cla.PopString(result.str, result.len);
			((byte*)result.str)[result.len] = 0;
			string value = new string(result.str);
			if (result.str != null)
				mem.free(result.str);
			// File and FieldsFile answers are file block addresses printed in decimal by
			// View_Get_Property. Parsing them back gives the pointer used to find the CFile.
			if (nProp == PROP.File || nProp == PROP.FieldsFile)
				return o.GetFile((ClaFile*)(nint)int.Parse(value));
			return value;
		}

		[InternalProcAttribute]
		public override unsafe object GetKeyProperty(CFile o, CKey pKey, PROP nProp, int nIndex)
		{
			int err = 0;
			uint len = 0;
			sbyte* val = null;
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			// Same local-then-remote order as GetProperty, applied to a key; errors are reported
			// against the owning file.
			if (drv_Get_Key_Property(key, nProp, nIndex, &val, &len, &err) == 0)
			{
				err = Get_Key_Property(key, nProp, nIndex, &val, &len);
				if (err != OK)
				{
					Cla.seterror(err);
					Cla.SetErrorFile(o.DrvFCB->fcbHnd);
				}
			}
			if (val == null)
				return string.Empty;
			((byte*)val)[len] = 0;
			return new string(val);
		}

		[InternalProcAttribute]
		public override int GetState(CFile o, bool bSaveBlob)
		{
			return 0;
		}

		[InternalProcAttribute]
		public override unsafe void Hold(CFile o)
		{
			// The plain form sends zero seconds; both Hold overloads go through Set_HoldTime as a
			// single number.
			ReportStatus(o, Set_HoldTime(o.DrvFCB, 0));
		}

		[InternalProcAttribute]
		public override unsafe void Hold(CView o)
		{
			View_Handler(18, o.ClaVCBBLK, null);
		}

		[InternalProcAttribute]
		public override unsafe void Hold(CFile o, int nSeconds)
		{
			ReportStatus(o, Set_HoldTime(o.DrvFCB, nSeconds));
		}

		[InternalProcAttribute]
		public override unsafe void Hold(CView o, int nSeconds)
		{
			View_Handler(19, o.ClaVCBBLK, (uint)nSeconds);
		}

		[InternalProcAttribute]
		public override unsafe void Lock(CFile o, int nSeconds)
		{
			ReportStatus(o, Lock_FileSeconds(o.DrvFCB, nSeconds));
		}

		[InternalProcAttribute]
		public override string Name(CFile o)
		{
			return string.Empty;
		}

		[InternalProcAttribute]
		public override unsafe void Next(CFile o)
		{
			o.StoreRec();
			// After a successful move, the position is fetched through curkey when one is set,
			// else through the file. Set_Key, Set_KeyKey, Set_KeyKeyPtr, Set_KeyPtr and Reset_Key
			// set curkey; the other Set and Reset entries clear it. The position text is dropped
			// here. The call still consumes a queued position answer from a batched packet, or
			// asks the server when none is queued.
			int err = Next_Rec(o.DrvFCB);
			if (err == OK)
			{
				DrvFCB* Fcb = o.DrvFCB;
				sbyte* pos = null;
				uint len;
				if (Fcb->curkey != null)
					Position_Key(Fcb, Fcb->curkey, &pos, &len);
				else
					Position_File(Fcb, &pos, &len);
			}
			ReportStatus(o, err);
			o.RetrieveRec();
		}

		[InternalProcAttribute]
		public override unsafe void Next(CView o)
		{
			// View moves are bracketed by StoreRec and RetrieveRec the same way file moves are.
			o.StoreRec();
			View_Handler(24, o.ClaVCBBLK, null);
			o.RetrieveRec();
		}

		[InternalProcAttribute]
		public override unsafe void NoMemo(CFile o)
		{
			ReportStatus(o, No_Memo(o.DrvFCB));
		}

		[InternalProcAttribute]
		public override bool Null(CFile o, int nFld)
		{
			return false;
		}

		[InternalProcAttribute]
		public override unsafe void Open(CView o)
		{
			View_Handler(25, o.ClaVCBBLK, null);
		}

		[InternalProcAttribute]
		public override unsafe void Open(CFile o, uint nMode)
		{
			// nMode goes to the server unchanged; Share below sends exactly the same request.
			ReportStatus(o, Open_File(o.DrvFCB, nMode, o.Owner));
		}

		[InternalProcAttribute]
		public override unsafe void Pack(CFile o)
		{
			ReportStatus(o, Pack_File(o.DrvFCB));
		}

		[InternalProcAttribute]
		public override unsafe int Pointer(CFile o)
		{
			int ret = 0;
			ReportStatus(o, Pointer_File(o.DrvFCB, &ret));
			return ret;
		}

		[InternalProcAttribute]
		public override unsafe int Pointer(CFile o, CKey pKey)
		{
			int ret = 0;
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			ReportStatus(o, Pointer_Key(o.DrvFCB, key, &ret));
			return ret;
		}

		[InternalProcAttribute]
		public override unsafe ClaString Position(CFile o)
		{
			uint len = 0;
			sbyte* pos = null;
			// The position bytes are copied out of szBuffer into a managed array at once, because
			// the next reply reuses that buffer. On failure, or with an empty position, the result
			// is an empty string.
			int err = Position_File(o.DrvFCB, &pos, &len);
			ReportStatus(o, err);
			byte[] data = new byte[len];
			if (err == OK && len > 0)
			{
				fixed (byte* p = &data[0])
				{
					mem.cpy(p, pos, len);
				}
			}
			ClaString result = new ClaString();
			result.AssignString(data);
			return result;
		}

		[InternalProcAttribute]
		public override unsafe ClaString Position(CView o)
		{
			StrDesc pos = default(StrDesc);
			// View_Handler's case 61 always pushes a result string, even on failure, so it is
			// popped here to keep the value stack balanced. The bytes are used only when err is
			// OK.
			int err = View_Handler(61, o.ClaVCBBLK, null);
			pos.len = Cla.StackLen2();
			pos.str = (sbyte*)mem.alloc(pos.len + 1u);
			Cla.PopString(pos.str, pos.len);
			byte[] data = new byte[pos.len];
			if (err == OK && pos.len > 0)
			{
				fixed (byte* p = &data[0])
				{
					mem.cpy(p, pos.str, pos.len);
				}
			}
			mem.free(pos.str);
			ClaString result = new ClaString();
			result.AssignString(data);
			return result;
		}

		[InternalProcAttribute]
		public override unsafe ClaString Position(CFile o, CKey pKey)
		{
			uint len = 0;
			sbyte* pos = null;
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			// Keyed twin of the file form: the lookup by label comes first, then the same copy-out
			// of szBuffer.
			int err = Position_Key(o.DrvFCB, key, &pos, &len);
			ReportStatus(o, err);
			byte[] data = new byte[len];
			if (err == OK && len > 0)
			{
				fixed (byte* p = &data[0])
				{
					mem.cpy(p, pos, len);
				}
			}
			ClaString result = new ClaString();
			result.AssignString(data);
			return result;
		}

		[InternalProcAttribute]
		public override unsafe void Previous(CFile o)
		{
			o.StoreRec();
			// Mirror of Next: the same position fetch follows a successful Previous.
			int err = Previous_Rec(o.DrvFCB);
			if (err == OK)
			{
				DrvFCB* Fcb = o.DrvFCB;
				sbyte* pos = null;
				uint len;
				if (Fcb->curkey != null)
					Position_Key(Fcb, Fcb->curkey, &pos, &len);
				else
					Position_File(Fcb, &pos, &len);
			}
			ReportStatus(o, err);
			o.RetrieveRec();
		}

		[InternalProcAttribute]
		public override unsafe void Previous(CView o)
		{
			o.StoreRec();
			View_Handler(31, o.ClaVCBBLK, null);
			o.RetrieveRec();
		}

		[InternalProcAttribute]
		public override unsafe void Put(CFile o)
		{
			o.StoreRec();
			ReportStatus(o, Put_Rec(o.DrvFCB));
		}

		[InternalProcAttribute]
		public override unsafe void Put(CView o)
		{
			o.StoreRec();
			View_Handler(30, o.ClaVCBBLK, null);
		}

		[InternalProcAttribute]
		public override unsafe void Put(CFile o, int nPtr)
		{
			o.StoreRec();
			// The full record length goes with the pointer; the overload below lets the caller
			// choose the length.
			ReportStatus(o, Put_RecPtr(o.DrvFCB, nPtr, o.DrvFCB->recLen));
		}

		[InternalProcAttribute]
		public override unsafe void Put(CFile o, int nPtr, int nLen)
		{
			o.StoreRec();
			ReportStatus(o, Put_RecPtr(o.DrvFCB, nPtr, (uint)nLen));
		}

		[InternalProcAttribute]
		public override unsafe int Records(CFile o)
		{
			int ret = 0;
			ReportStatus(o, Records_File(o.DrvFCB, &ret));
			return ret;
		}

		[InternalProcAttribute]
		public override unsafe uint Records(CView o)
		{
			uint count = 0;
			// The address of count travels as the uint argument, and View_Handler's Records case
			// writes the result through it.
			View_Handler(32, o.ClaVCBBLK, (uint)(&count));
			return count;
		}

		[InternalProcAttribute]
		public override unsafe int Records(CFile o, CKey pKey)
		{
			int ret = 0;
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			ReportStatus(o, Records_Key(o.DrvFCB, key, &ret));
			return ret;
		}

		[InternalProcAttribute]
		public override unsafe void Reget(CFile o, ClaString sPosition)
		{
			// The position bytes are pinned and sent with their exact length; RetrieveRec then
			// runs whatever the outcome.
			byte[] pos = sPosition.GetBytes();
			fixed (byte* p = &pos[0])
			{
				ReportStatus(o, Reget_File(o.DrvFCB, (sbyte*)p, pos.Length));
			}
			o.RetrieveRec();
		}

		[InternalProcAttribute]
		public override unsafe void Reget(CView o, ClaString sPosition)
		{
			byte[] pos = sPosition.GetBytes();
			fixed (byte* p = &pos[0])
			{
				// The position is pushed on the value stack for View_Handler's case 66 to pop.
				Cla.PushString((sbyte*)p, (uint)pos.Length);
				View_Handler(66, o.ClaVCBBLK, null);
			}
			o.RetrieveRec();
		}

		[InternalProcAttribute]
		public override unsafe void Reget(CFile o, CKey pKey, ClaString sPosition)
		{
			byte[] pos = sPosition.GetBytes();
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			fixed (byte* p = &pos[0])
			{
				ReportStatus(o, Reget_Key(o.DrvFCB, key, (sbyte*)p, pos.Length));
			}
			o.RetrieveRec();
		}

		[InternalProcAttribute]
		public override unsafe void Release(CFile o)
		{
			ReportStatus(o, Release_Rec(o.DrvFCB));
		}

		[InternalProcAttribute]
		public override unsafe void Release(CView o)
		{
			View_Handler(36, o.ClaVCBBLK, null);
		}

		[InternalProcAttribute]
		public override unsafe void Remove(CFile o)
		{
			ReportStatus(o, Remove_File(o.DrvFCB, o.Owner));
		}

		[InternalProcAttribute]
		public override unsafe void Rename(CFile o, string sNewFile)
		{
			// The new name goes through ClaString, and the buffer is sized from that string's
			// length plus a terminator.
			ClaString newName = new ClaString(sNewFile);
			byte[] name = new byte[newName.Length + 1];
			fixed (byte* p = &name[0])
			{
				mem.StrCopy((sbyte*)p, (string)newName);
				ReportStatus(o, Rename_File(o.DrvFCB, (sbyte*)p, o.Owner));
			}
		}

		[InternalProcAttribute]
		public override unsafe void Reset(CView v, CFile o)
		{
			// The file block's address travels as the uint argument; case 83 reads it back as a
			// ClaFCBBLK pointer and uses that file's run block.
			View_Handler(83, v.ClaVCBBLK, (uint)o.GetClaFile());
		}

		[InternalProcAttribute]
		public override unsafe void Reset(CFile o, ClaString sPosition)
		{
			byte[] pos = sPosition.GetBytes();
			fixed (byte* p = &pos[0])
			{
				ReportStatus(o, Reset_File(o.DrvFCB, (sbyte*)p, pos.Length));
			}
		}

		[InternalProcAttribute]
		public override unsafe void Reset(CView o, ClaString sPosition)
		{
			byte[] pos = sPosition.GetBytes();
			fixed (byte* p = &pos[0])
			{
				Cla.PushString((sbyte*)p, (uint)pos.Length);
				// The position goes on the value stack for case 63, which pops it into a buffer
				// before calling View_Reset.
				View_Handler(63, o.ClaVCBBLK, null);
			}
		}

		[InternalProcAttribute]
		public override unsafe void Reset(CFile o, CKey pKey, ClaString sPosition)
		{
			byte[] pos = sPosition.GetBytes();
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			fixed (byte* p = &pos[0])
			{
				ReportStatus(o, Reset_Key(o.DrvFCB, key, (sbyte*)p, pos.Length));
			}
		}

		[InternalProcAttribute]
		public override void RestoreState(CFile o, int nSavedState, bool bRestore)
		{
		}

		[InternalProcAttribute]
		public override unsafe string Send(CFile o, string sMessage)
		{
			sbyte* val = null;
			uint len = 0;
			byte[] message = new byte[sMessage.Length + 1];
			fixed (byte* p = &message[0])
			{
				mem.StrCopy((sbyte*)p, sMessage);
				// The message goes out zero-terminated. The reply, copied into szBuffer by
				// Send_File, is terminated in place; with no reply text the result is an empty
				// string.
				ReportStatus(o, Send_File(o.DrvFCB, (sbyte*)p, &val, &len));
			}
			if (val == null)
				return string.Empty;
			((byte*)val)[len] = 0;
			return new string(val);
		}

		[InternalProcAttribute]
		public override unsafe void Set(CFile o)
		{
			o.StoreRec();
			ReportStatus(o, Set_File(o.DrvFCB));
		}

		[InternalProcAttribute]
		public override unsafe void Set(CView o)
		{
			o.StoreRec();
			// A two-element array of zeros, so case 81 reads 0 from vArgs[0].
			View_Handler(81, o.ClaVCBBLK, new uint[2]);
		}

		[InternalProcAttribute]
		public override unsafe void Set(CFile o, CKey pKey)
		{
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			o.StoreRec();
			ReportStatus(o, Set_FileKey(o.DrvFCB, key));
		}

		[InternalProcAttribute]
		public override unsafe void Set(CFile o, int nPtr)
		{
			o.StoreRec();
			ReportStatus(o, Set_FilePtr(o.DrvFCB, nPtr));
		}

		[InternalProcAttribute]
		public override unsafe void Set(CView o, int nNumber)
		{
			o.StoreRec();
			View_Handler(81, o.ClaVCBBLK, (uint)nNumber);
		}

		[InternalProcAttribute]
		public override unsafe void SetKey(CFile o, CKey pKey)
		{
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			o.StoreRec();
			ReportStatus(o, Set_Key(o.DrvFCB, key));
		}

		[InternalProcAttribute]
		public override unsafe void Set(CFile o, CKey pKey, CKey pKey2)
		{
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			o.StoreRec();
			ReportStatus(o, Set_KeyKey(o.DrvFCB, key));
		}

		[InternalProcAttribute]
		public override unsafe void Set(CFile o, CKey pKey, CKey pKey2, uint nPtr)
		{
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			o.StoreRec();
			ReportStatus(o, Set_KeyKeyPtr(o.DrvFCB, key, nPtr));
		}

		[InternalProcAttribute]
		public override unsafe void Set(CFile o, CKey pKey, uint nPtr)
		{
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			o.StoreRec();
			ReportStatus(o, Set_KeyPtr(o.DrvFCB, key, nPtr));
		}

		[InternalProcAttribute]
		public override unsafe void SetNoNull(CFile o, int nFld)
		{
			// The field number travels as its decimal text, so 7 becomes the one-byte string '7'.
			ClaString field = new ClaString(System.Convert.ToString(nFld, 10));
			byte[] data = field.GetBytes();
			fixed (byte* p = &data[0])
			{
				ReportStatus(o, SetNonNull_Fld(o.DrvFCB, p, data.Length));
			}
		}

		[InternalProcAttribute]
		public override unsafe void SetNull(CFile o, int nFld)
		{
			ClaString field = new ClaString(System.Convert.ToString(nFld, 10));
			byte[] data = field.GetBytes();
			fixed (byte* p = &data[0])
			{
				ReportStatus(o, SetNull_Fld(o.DrvFCB, p, data.Length));
			}
		}

		[InternalProcAttribute]
		public override unsafe void SetNulls(CFile o, string sNullValue)
		{
			// Each char is cast to a byte, keeping only its low 8 bits. The extra zero byte means
			// the array always has an element to pin, even for an empty string.
			byte[] data = new byte[sNullValue.Length + 1];
			for (int i = 0, len = sNullValue.Length; i < len; i++)
				data[i] = (byte)sNullValue[i];
			fixed (byte* p = &data[0])
			{
				ReportStatus(o, Set_Nulls(o.DrvFCB, (sbyte*)p, (uint)sNullValue.Length));
			}
		}

		[InternalProcAttribute]
		public override unsafe void SetProperty(CFile o, PROP nProp, ClaString sVal)
		{
			// The length passed is val.Length, the text plus its terminator. Errors are raised
			// directly rather than through ReportStatus, so success leaves the error state
			// unchanged.
			byte[] val = new byte[sVal.Length + 1];
			fixed (byte* p = &val[0])
			{
				mem.StrCopy((sbyte*)p, (string)sVal);
				int err = Set_Property(o.DrvFCB, nProp, 0, (sbyte*)p, (uint)val.Length);
				if (err != OK)
				{
					Cla.seterror(err);
					Cla.SetErrorFile(o.DrvFCB->fcbHnd);
				}
			}
		}

		[InternalProcAttribute]
		public override unsafe void SetProperty(CFile o, PROP nProp, int nIndex, ClaString sVal)
		{
			byte[] val = new byte[sVal.Length + 1];
			fixed (byte* p = &val[0])
			{
				mem.StrCopy((sbyte*)p, (string)sVal);
				int err = Set_Property(o.DrvFCB, nProp, nIndex, (sbyte*)p, (uint)val.Length);
				if (err != OK)
				{
					Cla.seterror(err);
					Cla.SetErrorFile(o.DrvFCB->fcbHnd);
				}
			}
		}

		[InternalProcAttribute]
		public override unsafe void SetProperty(CView o, PROP nProp, int nIndex, ClaString sVal)
		{
			byte[] val = new byte[sVal.Length + 1];
			// Filter text is also kept on the view object. The property number and then the value
			// are pushed, so View_Handler's case 71 pops the value first and the number second.
			if (nProp == PROP.Filter)
				o.Filter = (string)sVal;
			else if (nProp == PROP.BevelStyle)
				o.Order = (string)sVal;
			fixed (byte* p = &val[0])
			{
				mem.StrCopy((sbyte*)p, (string)sVal);
				Cla.PushLong((int)nProp);
				Cla.PushString((sbyte*)p, (uint)val.Length);
				View_Handler(71, o.ClaVCBBLK, (uint)nIndex);
			}
		}

		[InternalProcAttribute]
		public override unsafe void SetKeyProperty(CFile o, CKey pKey, PROP nProp, int nIndex, ClaString sVal)
		{
			byte[] val = new byte[sVal.Length + 1];
			ClaKey* k = o.GetClaKey(pKey);
			DrvKCB* key = GetDrvKCB(o.DrvFCB, k->lname, k->lname_len);
			fixed (byte* p = &val[0])
			{
				mem.StrCopy((sbyte*)p, (string)sVal);
				int err = Set_Key_Property(key, nProp, nIndex, (sbyte*)p, (uint)val.Length);
				if (err != OK)
				{
					Cla.seterror(err);
					Cla.SetErrorFile(o.DrvFCB->fcbHnd);
				}
			}
		}

		[InternalProcAttribute]
		public override unsafe void Share(CFile o, uint nMode)
		{
			// Share sends exactly what Open sends.
			ReportStatus(o, Open_File(o.DrvFCB, nMode, o.Owner));
		}

		[InternalProcAttribute]
		public override unsafe void Skip(CFile o, int nCount)
		{
			ReportStatus(o, Skip_File(o.DrvFCB, nCount));
		}

		[InternalProcAttribute]
		public override unsafe void Skip(CView o, int nCount)
		{
			View_Handler(49, o.ClaVCBBLK, (uint)nCount);
		}

		[InternalProcAttribute]
		public override unsafe void Stream(CFile o)
		{
			ReportStatus(o, Stream_File(o.DrvFCB));
		}

		[InternalProcAttribute]
		public override unsafe void Unlock(CFile o)
		{
			ReportStatus(o, Unlock_File(o.DrvFCB));
		}

		[InternalProcAttribute]
		public override unsafe void Watch(CFile o)
		{
			ReportStatus(o, Watch_File(o.DrvFCB));
		}

		[InternalProcAttribute]
		public override unsafe void Watch(CView o)
		{
			View_Handler(58, o.ClaVCBBLK, null);
		}

		public static void CloseThread(uint hThreadId)
		{
		}

		/// <summary>
		/// Static state shared by all instances and threads: the name copy, the 100-byte scratch
		/// buffer, the type-name table and the registration record passed to drv_InitRblock.
		/// </summary>
		private static unsafe sbyte* _name = null;
		private static unsafe sbyte* _temp = null;

		private static unsafe sbyte*[] TypeNames = null;

		private static DRVREG DrvReg = default(DRVREG);

		/// <summary>
		/// Maps a thread id to that thread's IPDriver; access is guarded by locking the table
		/// object itself.
		/// </summary>
		private static System.Collections.Hashtable m_htData = new System.Collections.Hashtable();
		/// <summary>
		/// Ensures each thread has its own instance
		/// </summary>
		private static IPDriver @this
		{
			get
			{
				// The lookup and the insert happen inside one lock, so the table is never read
				// while another thread is adding an entry.
				var currentThreadId = mem.GetCurrentThreadId();

				IPDriver m_this = null;

				lock(m_htData)		// kind of slow but needs to be thread safe
				{
					// Because C# cannot maintain the psuedo
					// static thread based object we have 
					// to store it in a hashtable 
					// using the thread id
					if (! m_htData.ContainsKey(currentThreadId))
					{
						// doesn't exist, create it
						m_this = new IPDriver();
						m_htData[currentThreadId] = m_this;
					}
					else
					{
						// exists, return existing object
						m_this = (IPDriver)m_htData[currentThreadId];
					}
				}
				
				return m_this;
			}
		}

		private CriticalSection initProtect = new CriticalSection();

		private unsafe IPDriver()
		{
			// Each instance gets its own pair of 65536-byte buffers, one byte more than ReplyLen
			// ever copies.
			szBuffer = (sbyte*)global::mem.alloc(65536);
			szBuffer2 = (sbyte*)global::mem.alloc(65536);
		}

		unsafe ~IPDriver()
		{
			// The buffers are released only when the instance is finalized.
			mem.free(szBuffer);
			mem.free(szBuffer2);
		}



		public static IPDriver @new()
		{
			// Returns the calling thread's instance, so all driver work on one thread shares the
			// same szBuffer and szBuffer2.
			return (IPDriver.@this);
		}

		//
		// get the file name, used by errors pages
		//
		private unsafe void GetFCBLabel(DrvFCB* Fcb, sbyte* szLabel, int nMaxLen)
		{ 
			// The label is the name of field 1 of the file's class descriptor. At most nMaxLen-1
			// characters are copied and then a terminator is written. With a 6-character label and
			// nMaxLen 4, len goes from 7 to 4, three characters are copied, and szLabel[3] becomes
			// 0.
			ClaFCBBLK* f = Fcb->fcbHnd;
			ClassDesc* c = ClassDesc.@new((byte*)f->t_desc, (byte)0);
			sbyte* fn = c->FieldName(1u);

			int len = global::mem.strlen(fn) + 1;  // +1 for null char
			len = len < nMaxLen ? len : nMaxLen;
			global::mem.cpy(szLabel, fn, (uint)(len-1));
			szLabel[len-1] = 0;
		}


		//
		// KillRunBlock - terminate refereces to remote server.
		// 
		// given - thread has terminated 
		//         Fcb
		private unsafe void KillRunBlock(DrvFCB* Fcb)
		{
			// Only the thread that owns the run block tears it down; for any other thread, or
			// after an earlier call has reset nOwner to 0, nothing happens. The work runs under
			// the shared file list's lock. It drops the connection pointer, deletes the packet,
			// and frees every connection string, including host, user and password. It then
			// deletes csLock, clears the owner, and removes the block from the list.
			if( Fcb->ip.nOwner == mem.CurrentThreadId() )
			{
				CFiles_.List->Lock();
		
				if(Fcb->ip.Drv != null)
				{  
					Fcb->ip.Drv = null;
				}
		
				if(Fcb->ip.Pkt != null)
				{
					Fcb->ip.Pkt->delete();     
					Fcb->ip.Pkt = null;
				}
		
				if(Fcb->ip.szStrPos != null)
				{
					mem.free(Fcb->ip.szStrPos);
					Fcb->ip.szStrPos = null;
				}
		
				if(Fcb->ip.szFcbPhyName != null)
				{
					mem.free(Fcb->ip.szFcbPhyName);
					Fcb->ip.szFcbPhyName = null;
				}

				if(Fcb->ip.szDataDll != null)
				{
					mem.free(Fcb->ip.szDataDll);
					Fcb->ip.szDataDll = null;
				}

				if(Fcb->ip.szFileStruct != null)
				{
					mem.free(Fcb->ip.szFileStruct);
					Fcb->ip.szFileStruct = null;
				}
		
				if(Fcb->ip.szPropFilePre != null)
				{
					mem.free(Fcb->ip.szPropFilePre);
					Fcb->ip.szPropFilePre = null;
				}
		
				if(Fcb->ip.szHost != null)
				{
					mem.free(Fcb->ip.szHost);
					Fcb->ip.szHost = null;
				}
		
				if(Fcb->ip.szUser != null)
				{
					mem.free(Fcb->ip.szUser);
					Fcb->ip.szUser = null;
				}
		
				if(Fcb->ip.szPassword != null)
				{
					mem.free(Fcb->ip.szPassword);
					Fcb->ip.szPassword = null;
				}

				// From here on csLock must not be entered until the run block is set up again.
				mem.DeleteCriticalSection(Fcb->ip.csLock);
				Fcb->ip.nOwner = 0;

				CFiles_.List->Remove(Fcb);
				CFiles_.List->Unlock();
			}
		}

		//
		// create a new connection to the remote server
		//
		public unsafe int NewConnection(DrvFCB* Fcb, ref CConnection* ppDrv)
		{
			int status = OK;
			// A fresh CIPDriver connects and then handshakes. It is handed back through ppDrv only
			// when both steps return OK; otherwise it is freed, ppDrv stays null, and the first
			// failing status is returned.
			CIPDriver* Drv = CIPDriver.@new ( false );
			ppDrv = null;  
    
			status = Drv->Connect(Fcb);
			if (status == OK)
				status = Drv->Handshake(Fcb);
			if (status == OK) 
			{
				ppDrv = (CConnection*)Drv;
			}
			else
				mem.free(Drv);

			return status;
		}

		//
		// length of the current server reply, limited to what the work
		// buffers hold while leaving room for a terminating null
		//
		private unsafe uint ReplyLen(DrvFCB* Fcb)
		{
			// Example: a 70000-byte reply is cut to 65535, while a 20-byte reply passes through
			// unchanged.
			uint nReply = (uint)Fcb->ip.nLen;
			return nReply < 65535u ? nReply : 65535u;
		}

		private unsafe void free_blob(DrvMCB* m) {
			// Unlocks and frees the global block, then zeroes the handle, pointer and size
			// together, so blob_handle alone tells whether a blob exists. With no handle this does
			// nothing.
			if(m->ip.blob_handle != 0) {
				mem.globalUnlock(m->ip.blob_handle);
				mem.globalFree(m->ip.blob_handle);
				m->ip.blob_handle = 0;
				m->ip.blob_buf   = null;
				m->ip.blob_size  = 0;
			}
		}

		private unsafe bool set_blob_size(DrvMCB* m, uint size) {
			// Resizes a blob held in movable global memory. Zero frees it, and anything above
			// 671088640 bytes (640 × 1024 × 1024) is refused with false. A new block starts with
			// blob_size 0, so the lock step below always runs for it. An existing block of another
			// size is unlocked, reallocated and locked again, which can move blob_buf. Asking for
			// the current size does nothing.
			if(size == 0) {
				free_blob(m);
			} else {
				if(size > 671088640u) return false;
				if(m->ip.blob_handle == 0) {
					m->ip.blob_handle = mem.globalAlloc(2u, size);   // moveable
					m->ip.blob_size   = 0;
				} else if( m->ip.blob_size != size) {
					mem.globalUnlock(m->ip.blob_handle);
					m->ip.blob_handle = mem.globalReAlloc(m->ip.blob_handle, size, 2u);
				}
				if(m->ip.blob_size != size) {
					m->ip.blob_size   = size;
					m->ip.blob_buf    = (byte*)mem.globalLock(m->ip.blob_handle);
				}
			}
			return true;
		}

		///////////////////////////////////////////////////////////
		//
		//                     Standard entry points              
		//
		//                       in alphabetical order            
		//
		///////////////////////////////////////////////////////////

		////////////////////////////////
		//  Table entry No. 00  Add   //
		////////////////////////////////
		public unsafe int  Add_Rec(DrvFCB* Fcb)                                   // table entry No.  0
		{ 
			// Opcode 1 goes out with nStdSend STD_SEND_ALL; Add_RecLen below adds the length as
			// numeric argument 15 through StdFileLenOp.
			return StdFileOp(1, Fcb, null, STD_SEND_ALL, null);
		}

		//////////////////////////////////////
		//  Table entry No. 01  Add - nLen  //
		//////////////////////////////////////
		public unsafe int  Add_RecLen(DrvFCB* Fcb, uint nLen)                   // table entry No.  1
		{ 
			return StdFileLenOp(51, Fcb, nLen, STD_SEND_ALL);
		}

		////////////////////////////////
		//  Table entry No. 02  Append//
		////////////////////////////////
		public unsafe int  Append_Rec(DrvFCB* Fcb)               // table entry No.  2
		{ 
			return StdFileOp(4, Fcb, null, STD_SEND_ALL, null);
		}

		//////////////////////////////////////////
		//  Table entry No. 03  Append - nLen   //
		//////////////////////////////////////////
		public unsafe int  Append_RecLen(DrvFCB* Fcb, uint nLen)         // table entry No.  3
		{
			return StdFileLenOp(59, Fcb, nLen, STD_SEND_ALL);
		}

		////////////////////////////////
		//  Table entry No. 04  Bof   //
		////////////////////////////////
		public unsafe int  Test_Bof(DrvFCB* Fcb, int* pRet)                 // table entry No.  4
		{
			// Numeric answers arrive in Fcb->ip.nRetVal. *pRet is written only on OK, so Bof's
			// preset 0 stays until Bof itself replaces it with 1 on failure.
			int err = StdFileOp(2, Fcb, null, 0, null);
			if( err == OK)
				*pRet = (int)Fcb->ip.nRetVal;
			return err;
		}

		public unsafe int Blob_Yield(DrvFCB* Fcb, ushort memo, uint start, uint stop, byte** p, uint* len)
		{
			// memo is 1-based. p points at start within the buffer and len is the inclusive range
			// stop-start+1, clamped: an inverted range or a start past the end gives 0, and a
			// range running past the end is cut, e.g. size 15, start 10 and stop 19 give 5.
			// Reading marks the blob touched.
			DrvMCB* m = Fcb->memoArr + (memo - 1);
			*p = m->ip.blob_buf + start;
			*len = stop + 1 - start;
			m->ip.blob_touched = true;
			if (stop < start || start > m->ip.blob_size)
				*len = 0;
			else if (*len > m->ip.blob_size - start)
				*len = m->ip.blob_size - start;
			return OK;
		}

		public unsafe int Blob_Take(DrvFCB* Fcb, ushort memo, uint start, uint stop, byte** p, uint* len)
		{
			int status = OK;
			DrvMCB* m = Fcb->memoArr + (memo - 1);
			*len = stop + 1 - start;
			if (stop < start)
				*len = 0;
			if (start + *len > m->ip.blob_size && !set_blob_size(m, start + *len))
				status = NODRVFUNC;
			*p = m->ip.blob_buf + start;
			return status;
		}

		public unsafe int Blob_Size(DrvFCB* Fcb, ushort memo, uint* size)
		{
			// The size is answered locally from blob_size, with no server request.
			DrvMCB* m = Fcb->memoArr + (memo - 1);
			*size = m->ip.blob_size;
			return OK;
		}

		public unsafe int Blob_GetProperty(DrvFCB* Fcb, ushort memo, PROP prop, sbyte** retStr, uint* retLen)
		{
			int value = 0;
			DrvMCB* m = Fcb->memoArr + (memo - 1);
			// Touched, Size and Handle are answered as decimal text in szBuffer, and any other
			// property answers '0'. Touched turns true into 1 through Convert.ToInt32.
			switch (prop)
			{
				case PROP.Touched:
					value = System.Convert.ToInt32(m->ip.blob_touched);
					break;
				case PROP.Size:
					value = (int)m->ip.blob_size;
					break;
				case PROP.Handle:
					value = m->ip.blob_handle;
					break;
			}
			StrCopy(szBuffer, System.Convert.ToString(value, 10));
			*retStr = szBuffer;
			*retLen = (uint)mem.strlen(szBuffer);
			return OK;
		}

		public unsafe int Blob_SetProperty(DrvFCB* Fcb, ushort memo, PROP prop, sbyte* valStr, uint valLen)
		{
			int status = OK;
			int value = 0;
			DrvMCB* m = Fcb->memoArr + (memo - 1);
			// The value is read as a decimal by keeping only digit characters, so '1,024' gives
			// 1024 and '-5' gives 5.
			for (uint i = 0; i < valLen; i++)
			{
				sbyte ch = valStr[i];
				if (ch >= '0' && ch <= '9')
					value = value * 10 + (ch - '0');
			}

			// Size resizes the blob and marks it touched; a refused size becomes NODRVFUNC.
			if (prop == PROP.Size)
			{
				m->ip.blob_touched = true;
				if (!set_blob_size(m, (uint)value))
					status = NODRVFUNC;
			}
			else if (prop == PROP.Handle)
			{
				// Handle copies the whole contents of another global block into the blob, sized by
				// globalSize, and 0 empties the blob. The source block is locked only for the copy
				// and is not freed here.
				int handle = value;
				m->ip.blob_touched = true;
				if (handle == 0)
				{
					free_blob(m);
				}
				else if (set_blob_size(m, (uint)mem.globalSize(handle)))
				{
					mem.cpy(m->ip.blob_buf, mem.globalLock(handle), m->ip.blob_size);
					mem.globalUnlock(handle);
				}
				else
				{
					status = NODRVFUNC;
				}
			}
			return status;
		}

		public static unsafe int Blob_Set(DrvMCB* blob, sbyte* str, uint len)
		{
			// Static entry point that forwards to the calling thread's instance.
			return @this._Blob_Set(blob, str, len);
		}

		private unsafe int _Blob_Set(DrvMCB* blob, sbyte* str, uint len)
		{
			// Replaces the whole blob with len bytes from str; a len of 0 frees it and copies
			// nothing. Touched is set only when the resize succeeds.
			int status = OK;
			if (!set_blob_size(blob, len))
			{
				status = NODRVFUNC;
			}
			else
			{
				blob->ip.blob_touched = true;
				mem.cpy(blob->ip.blob_buf, str, len);
			}
			return status;
		}

		public unsafe void* Blob_Buffer(DrvMCB* blob)
		{
			return blob->ip.blob_buf;
		}

		public unsafe uint Blob_GetSize(DrvMCB* blob)
		{
			return blob->ip.blob_size;
		}

		public unsafe int Buffer_File(DrvFCB* Fcb, uint nBufSize, uint nAhead)
		{
			// The buffer size and read-ahead go as numeric arguments 15 and 16.
			return StdFileNum2Op(80, Fcb, nBufSize, nAhead, 0);
		}

		public unsafe int Build_DynKey(DrvFCB* Fcb, DrvKCB* key, sbyte* fields)
		{
			return StdFileKeyStrOp(5, Fcb, key, fields, 0);
		}

		public unsafe int Build_DynKeyFilter(DrvFCB* Fcb, DrvKCB* key, sbyte* fields, sbyte* filter)
		{
			return StdFileKeyStr2Op(34, Fcb, key, fields, filter, 0);
		}

		/// <summary>
		/// Owner-less form of the overload below.
		/// </summary>
		public unsafe int Build_File(DrvFCB* Fcb)
		{
			return Build_File(Fcb, (string)null);
		}

		public unsafe int Build_File(DrvFCB* Fcb, string owner)
		{
			// An open file builds over its live connection. A closed one gets a temporary run
			// block from InitRunBlock. Under csLock, command 3 goes out with szPropFilePre,
			// szFcbPhyName and szDataDll, and KillRunBlock tears the block down afterwards
			// whatever the outcome.
			if ((Fcb->usState & Drv_FCB_OPEN) != 0)
				return StdFileOp(3, Fcb, null, 0, null);

			int err = InitRunBlock(Fcb, owner);
			if (err == OK)
			{
				mem.EnterCriticalSection(Fcb->ip.csLock);
				if (Fcb->ip.Drv != null)
				{
					CIPDriver* Drv = Fcb->ip.Drv;
					CIPPacket* pkt = Fcb->ip.Pkt;
					pkt->Init();
					pkt->AddCmd(3, Fcb, 0);
					pkt->AddStr(6, Fcb->ip.szPropFilePre, -1);
					pkt->AddStr(9, Fcb->ip.szFcbPhyName, -1);
					pkt->AddStr(11, Fcb->ip.szDataDll, -1);
					err = Drv->SendPacket(pkt, Fcb, null);
				}
				else
					err = FLNTOP;
				mem.LeaveCriticalSection(Fcb->ip.csLock);
			}
			KillRunBlock(Fcb);
			return err;
		}

		public unsafe int Build_Key(DrvFCB* Fcb, DrvKCB* key)
		{
			return Build_Key(Fcb, key, (string)null);
		}

		public unsafe int Build_Key(DrvFCB* Fcb, DrvKCB* key, string owner)
		{
			// The closed-file path sends two packets over one temporary connection. The first
			// carries the FCB address as numeric argument 1. Only if it succeeds does the second
			// go out with the key's remote handle as argument 3.
			if ((Fcb->usState & Drv_FCB_OPEN) != 0)
				return StdFileKeyOp(6, Fcb, key, 0);

			int err = InitRunBlock(Fcb, owner);
			if (err == OK)
			{
				mem.EnterCriticalSection(Fcb->ip.csLock);
				if (Fcb->ip.Drv != null)
				{
					CIPDriver* Drv = Fcb->ip.Drv;
					CIPPacket* pkt = Fcb->ip.Pkt;
					pkt->Init();
					pkt->AddCmd(-100, Fcb, 0);
					pkt->AddStr(6, Fcb->ip.szPropFilePre, -1);
					pkt->AddStr(9, Fcb->ip.szFcbPhyName, -1);
					pkt->AddStr(11, Fcb->ip.szDataDll, -1);
					pkt->AddNum(1, (uint)Fcb);
					err = Drv->SendPacket(pkt, Fcb, null);
					if (err == OK)
					{
						pkt->Init();
						pkt->AddCmd(6, Fcb, 0);
						pkt->AddStr(6, Fcb->ip.szPropFilePre, -1);
						pkt->AddStr(9, Fcb->ip.szFcbPhyName, -1);
						pkt->AddStr(11, Fcb->ip.szDataDll, -1);
						pkt->AddNum(3, key->ip.hRemoteKey);
						err = Drv->SendPacket(pkt, Fcb, null);
					}
				}
				mem.LeaveCriticalSection(Fcb->ip.csLock);
			}
			else
				err = FLNTOP;
			KillRunBlock(Fcb);
			return err;
		}

		////////////////////////////////
		//  Table entry No. 05 Bytes  //
		////////////////////////////////
		public unsafe int  Bytes_Rec(DrvFCB* Fcb, int* pRet)                 // table entry No.  5
		{
			int err = StdFileOp(FLALOP, Fcb, null, 0, null);
			if( err == OK)
				*pRet = (int)Fcb->ip.nRetVal;
			return err;
		}

		public unsafe int Bytes_File(DrvFCB* Fcb, int* pRet)
		{
			int err = StdFileOp(FLALOP, Fcb, null, 0, null);
			if (err == OK)
				*pRet = (int)Fcb->ip.nRetVal;
			return err;
		}

		////////////////////////////////
		//  Table entry No. 06  Ceof  //
		////////////////////////////////
		public unsafe int  Test_Eof(DrvFCB* Fcb, int* pRet)                  // table entry No.  6
		{
			int err = StdFileOp(14, Fcb, null, 0, null);
			if( err == OK)
				*pRet = (int)Fcb->ip.nRetVal;
			return err;
		}

		////////////////////////////////
		//  Table entry No. 08  Close //
		////////////////////////////////
		public unsafe int  Close_File(DrvFCB* Fcb)                                // table entry No.  8
		{ 
			// The close request's status is ignored. The open flag and mode are cleared, the run
			// block is torn down, and OK is returned even if the server failed.
			StdFileOp(7, Fcb, null, 0, null);
			Fcb->usState &= ~(uint)Drv_FCB_OPEN;
			Fcb->iMode	= 0;
			KillRunBlock(Fcb);
			return OK;
		}

		////////////////////////////////
		//  Table entry No. 09  Commit//
		////////////////////////////////
		public unsafe int  Commit_File(DrvFCB* Fcb)                               // table entry No.  9
		{ 
			return StdFileOp(8, Fcb, null, 0, null);
		}

		////////////////////////////////////////
		//  Table entry No. 10  Copy - newfile//
		////////////////////////////////////////
		public unsafe int  Copy_File(DrvFCB* Fcb, sbyte* szNewFile)       // table entry No. 10
		{ 
			return Copy_File(Fcb, szNewFile, null);
		}

		public unsafe int Copy_File(DrvFCB* Fcb, sbyte* szNewFile, string owner)
		{
			// Copying needs a closed file, so an open one gets FLALOP at once. The target name
			// goes as string argument 17 after the usual three names, over a temporary run block.
			if ((Fcb->usState & Drv_FCB_OPEN) != 0)
				return FLALOP;

			int err = InitRunBlock(Fcb, owner);
			if (err == OK)
			{
				mem.EnterCriticalSection(Fcb->ip.csLock);
				if (Fcb->ip.Drv != null)
				{
					CIPDriver* Drv = Fcb->ip.Drv;
					CIPPacket* pkt = Fcb->ip.Pkt;
					pkt->Init();
					pkt->AddCmd(9, Fcb, 0);
					pkt->AddStr(6, Fcb->ip.szPropFilePre, -1);
					pkt->AddStr(9, Fcb->ip.szFcbPhyName, -1);
					pkt->AddStr(11, Fcb->ip.szDataDll, -1);
					pkt->AddStr(17, szNewFile, -1);
					err = Drv->SendPacket(pkt, Fcb, null);
				}
				else
					err = FLNTOP;
				mem.LeaveCriticalSection(Fcb->ip.csLock);
			}
			KillRunBlock(Fcb);
			return err;
		}

		////////////////////////////////
		//  Table entry No. 11  Create//
		////////////////////////////////
		public unsafe int  Create_File(DrvFCB* Fcb)                                  // table entry No. 11
		{ 
			return Create_File(Fcb, null);
		}

		public unsafe int Create_File(DrvFCB* Fcb, string owner)
		{
			// Same shape as Copy_File without a target name; the CFile-level Create has already
			// checked the create attribute.
			if ((Fcb->usState & Drv_FCB_OPEN) != 0)
				return FLALOP;

			int err = InitRunBlock(Fcb, owner);
			if (err == OK)
			{
				mem.EnterCriticalSection(Fcb->ip.csLock);
				if (Fcb->ip.Drv != null)
				{
					CIPDriver* Drv = Fcb->ip.Drv;
					CIPPacket* pkt = Fcb->ip.Pkt;
					pkt->Init();
					pkt->AddCmd(10, Fcb, 0);
					pkt->AddStr(6, Fcb->ip.szPropFilePre, -1);
					pkt->AddStr(9, Fcb->ip.szFcbPhyName, -1);
					pkt->AddStr(11, Fcb->ip.szDataDll, -1);
					err = Drv->SendPacket(pkt, Fcb, null);
				}
				else
					err = FLNTOP;
				mem.LeaveCriticalSection(Fcb->ip.csLock);
			}
			KillRunBlock(Fcb);
			return err;
		}

		////////////////////////////////
		//  Table entry No. 12 Delete //
		////////////////////////////////
		public unsafe int  Delete_Rec(DrvFCB* Fcb)                                   // table entry No. 12
		{ 
			return StdFileOp(11, Fcb, null, 0, null);
		}

		////////////////////////////////
		//  Table entry No. 13 Destroy//
		////////////////////////////////
		public unsafe void Destroy_File(DrvFCB* Fcb, uint ThreadId)				// table entry No. 13
		{
			StdFileNumOp(104, Fcb, ThreadId, null, 0, null);
		}

		///////////////////////////////////////
		//  Table entry No. 14   Dup - memos //
		///////////////////////////////////////
		public unsafe int  Duplicate_File(DrvFCB* Fcb, int* pRet, uint dummy)	// table entry No. 14
		{ 
			// nStdSend 3 is STD_SEND_ALL; the answer is read from nRetVal.
			int err = StdFileOp(12, Fcb, null, 3, null);
			if(err == OK)
				*pRet = (int)Fcb->ip.nRetVal;
			return err;
		}

		public unsafe int Duplicate_Key(DrvFCB* Fcb, DrvKCB* key, int* pRet, uint dummy)
		{
			int err = StdFileKeyOp(57, Fcb, key, 3);
			if (err == OK)
				*pRet = (int)Fcb->ip.nRetVal;
			return err;
		}

		///////////////////////////////////
		//  Table entry No. 15 Empty     //
		///////////////////////////////////
		public unsafe int  Empty_File(DrvFCB* Fcb)					// table entry No. 15 
		{ 
			return StdFileOp(13, Fcb, null, 0, null);
		}


		//////////////////////////////////
		//  Table entry No. 17   Flush  //
		//////////////////////////////////
		public unsafe int  Flush_File(DrvFCB* Fcb)					// table entry No. 17
		{ 
			return StdFileOp(29, Fcb, null, 0, null);
		}


		////////////////////////////////////////////
		//  Table entry No. 18 Reference   //
		////////////////////////////////////////////
		public unsafe int Get_RecKey(DrvFCB* Fcb, DrvKCB* key)                // table entry No. 18
		{ 
			return StdFileKeyOp(15, Fcb, key, 1);
		}


		////////////////////////////////////////////
		//  Table entry No. 19  GET - nLen  //
		////////////////////////////////////////////
		public unsafe int Get_RecFile(DrvFCB* Fcb, int ptr, uint len)         // table entry No. 19
		{ 
			// A full-length read sends only the pointer; any other length sends the pointer and
			// the length as two numbers under a different opcode.
			if(Fcb->recLen == len)
				return StdFileNumOp(16, Fcb, (uint)ptr, null, 0, null);
			else
				return StdFileNum2Op(BADFIL, Fcb, (uint)ptr, len, 0);
		}

		////////////////////////////////////////////
		//  Table entry No. 20      GET - key  //
		////////////////////////////////////////////
		public unsafe int Get_RecKeyPtr(DrvFCB* Fcb, DrvKCB* key, uint ptr)   // table entry No. 20
		{ 
			return StdFileKeyNumOp(17, Fcb, key, ptr, 1);
		}


		//////////////////////////////////
		//  Table entry No. 21  Get nulls   //
		//////////////////////////////////
		public unsafe int Get_Nulls(DrvFCB* Fcb, sbyte** ppVal, uint* pLen)    // table entry No. 21
		{
			// On OK the reply text is copied into szBuffer and returned with its capped length.
			int err = StdFileOp(96, Fcb, null, 0, null);
			if(err == OK) {
				uint nReply = ReplyLen(Fcb);
				*pLen = nReply;
				*ppVal = szBuffer;
				if(Fcb->ip.szStrPos != null) {
					global::mem.cpy(szBuffer, Fcb->ip.szStrPos, nReply);
				}
			}
			return err;
		}

#pragma warning disable 675

		////////////////////////////////
		//  Table entry No. 22  get//
		////////////////////////////////
		public unsafe int Get_Property(DrvFCB* Fcb, PROP prop, int PropNdx, sbyte** ppVal, uint* pLen)  // table entry No. 22
		{ 
			// IPRequestCount is answered locally from the packet's count of queued commands.
			// opOrig is set to opLast, so when Xit_File later copies opOrig back, opLast is
			// unchanged and the Position methods' cached-answer test is not disturbed by this
			// read.
			switch (prop)
			{
				case PROP.IPRequestCount: 
					mem.sprintf(szBuffer, "{0:d}", Fcb->ip.Pkt->nCount);
					*pLen = (uint)mem.strlen(szBuffer);
					*ppVal = szBuffer;
					Fcb->ip.opOrig = Fcb->ip.opLast;
					return OK;

				default:
					break;
			}

			// Other properties go to the server named by their number as decimal text, which
			// ToString("d") produces, so a PROP value of 42 is sent as '42'. The temporary C
			// string is freed right after the request.
			string s = prop.ToString("d");
			sbyte* pError= (sbyte*)global::mem.alloc((uint)(s.Length+1));
			mem.StrCopy(pError, s);


			int err =  StdFileNumStrOp(72, Fcb, (uint)PropNdx, pError, null, 0);
			mem.free(pError);

			if( err == OK) 
			{
				// nReply is capped at 65535, so the terminator written after the copy stays inside
				// szBuffer.
				uint nReply = ReplyLen(Fcb);
				*pLen = nReply;
				*ppVal = szBuffer;
				if( Fcb->ip.szStrPos != null) 
				{
					mem.cpy(szBuffer, Fcb->ip.szStrPos, nReply);
				}
				((byte*)szBuffer)[nReply] = 0;
			}

			return err;
		}
#pragma warning restore 675
		////////////////////////////////
		//  Table entry No. 23  key get/set prop //
		////////////////////////////////
		public unsafe int Get_Key_Property(DrvKCB* key, PROP prop, int PropNdx, 
			sbyte** ppVal, uint* pLen)																	// table entry No. 23
		{ 
			DrvFCB* Fcb = key->keyFcb;
			// The key's owning FCB carries the connection. The key's remote handle, the index and
			// the property number go out. The reply is copied as in Get_Property but not
			// terminated here; GetKeyProperty terminates it.
			int err = StdFileKeyNumStrOp(INVSCRCOL, Fcb, key, (uint)PropNdx, prop, null, 0);
			if( err == OK) 
			{
				uint nReply = ReplyLen(Fcb);
				*pLen = nReply;
				*ppVal = szBuffer;
				if( Fcb->ip.szStrPos != null) 
				{
					mem.cpy(szBuffer, Fcb->ip.szStrPos, nReply);
				}
			}
			return err;
		}

		///////////////////////////////////
		//  Table entry No. 24  HOLD - sec//
		///////////////////////////////////
		public unsafe int Set_HoldTime(DrvFCB* Fcb, int nSec)				// table entry No. 24
		{ 
			return StdFileNumOp(18, Fcb, (uint)nSec, null, 0, null);
		}

		//////////////////////////////////
		//  Table entry No. 25      LOCK  //
		//////////////////////////////////
		public unsafe int Lock_File(DrvFCB* Fcb)					// table entry No. 25
		{ 
			return StdFileOp(20, Fcb, null, 0, null);
		}

		//////////////////////////////////////
		//  Table entry No. 26     LOCK - sec  //
		//////////////////////////////////////
		public unsafe int Lock_FileSeconds(DrvFCB* Fcb, int nSec)			// table entry No. 26
		{ 
			return StdFileNumOp(21, Fcb, (uint)nSec, null, 0, null);
		}

		//////////////////////////////////////
		//  Table entry No. 27     Logout   //
		//////////////////////////////////////
		public unsafe int Logout_File(DrvFCB* Fcb)					// table entry No. 27
		{ 
			return Logout_File(Fcb, 0);
		}
	
		///////////////////////////////////////////
		//  Table entry No. 28     Logout - nSec  //
		///////////////////////////////////////////
		public unsafe int Logout_File(DrvFCB* Fcb, int nSec)				// table entry No. 28
		{ 
			// The no-argument form of Logout sends 0 seconds.
			return StdFileNumOp(22, Fcb, (uint)nSec, null, 0, null);
		}

		//////////////////////////////////
		//  Table entry No. 29  Next    //
		//////////////////////////////////
		public unsafe int Next_Rec(DrvFCB* Fcb)						// table entry No. 29
		{ 
			// With request batching, answers to several queued commands arrive together and nCount
			// tells how many remain. If the next answer belongs to a Position request (61 or 62),
			// it is checked and skipped. If the answer after it belongs to this Next (24), its
			// status is the result. nCount, nPosCnt and nSetPos then drop by one on success, or
			// are all cleared on failure so no further queued answers are taken.
			if(Fcb == null)
				return FLNTOP;

			if(Fcb->ip.Drv == null)
				return FLNTOP;

			//ensure that the multiple POSITION response doesn't get 
			//lost due to recombination of requests.
			mem.EnterCriticalSection(Fcb->ip.csLock);
			{
				if( Fcb->ip.Pkt->nCount > 0 )
				{
					int OCret;
	
					REMOTEANSWER* parsnipPtr = Fcb->ip.Pkt->GetAnswer();
	
					if(parsnipPtr != null && (parsnipPtr->nCommand == 61 || parsnipPtr->nCommand == 62) ) 
					{
						OCret = Fcb->ip.Drv->CheckAnswer(Fcb->ip.Pkt, Fcb, null);
						parsnipPtr = Fcb->ip.Pkt->GetNextAnswer();
					}
					
					if(Fcb->ip.Pkt->nCount > 0 && parsnipPtr != null && parsnipPtr->nCommand == 24 ) 
					{
						OCret = Fcb->ip.Drv->CheckAnswer(Fcb->ip.Pkt, Fcb, null);
						if(OCret == OK) {
							Fcb->ip.Pkt->GetNextAnswer();
							Fcb->ip.Pkt->nCount -= 1;
							Fcb->ip.Pkt->nPosCnt -= 1;
							Fcb->ip.nSetPos--;
						} else {
							Fcb->ip.Pkt->nCount = 0;
							Fcb->ip.Pkt->nPosCnt = 0;
							Fcb->ip.nSetPos = 0;
						}

						mem.LeaveCriticalSection(Fcb->ip.csLock);
						return OCret;
					}
				}
			}
			// The lock is released before StdFileOp, which goes through EnterOp and LeaveOp; with
			// nothing queued, a fresh Next goes out with nStdSend 1.
			mem.LeaveCriticalSection(Fcb->ip.csLock);
			return StdFileOp(24, Fcb, null, 1, null);
		}

		////////////////////////////////////
		//  Table entry No. 30  No memo   //
		////////////////////////////////////
		public unsafe int No_Memo(DrvFCB* Fcb)					// table entry No. 30
		{ 
			// Only sets a flag on the run block; nothing is sent here.
			Fcb->ip.bNomemo = true;
			return OK;
		}
		////////////////////////////////////////
		//  Table entry No. 31  Mark rec null //
		////////////////////////////////////////
		public unsafe int Null_Fld(DrvFCB* Fcb, void* sParam, int nLen, int* pRet)		// table entry No. 31
		{ 
			// The field identifier travels as a length-counted string argument, and the answer
			// comes back in nRetVal.
			int err =  StdFilePosOp(68, Fcb, (sbyte*)sParam, nLen, null, 0, null);
			if(err == OK)
				*pRet = (int)Fcb->ip.nRetVal;
			return err;
		}

		////////////////////////////////
		//  Table entry No. 32   Open //
		////////////////////////////////
		public unsafe int Open_File(DrvFCB* Fcb, uint nMode)						// table entry No. 32
		{ 
			return Open_File(Fcb, nMode, null); 
		}

		public unsafe int Open_File(DrvFCB* Fcb, uint nMode, string owner)
		{
			// A second open is refused with FLALOP. Otherwise InitRunBlock sets up the connection,
			// and under csLock the open request carries the FCB address, the mode, the structure
			// name, the physical name, szDataDll and, when present, the driver string.
			if ((Fcb->usState & Drv_FCB_OPEN) != 0)
				return FLALOP;

			int err = InitRunBlock(Fcb, owner);
			if (err == OK)
			{
				mem.EnterCriticalSection(Fcb->ip.csLock);
				if (Fcb->ip.Drv != null)
				{
					*szBuffer = 0;
					// The structure name is the prefix, a dollar sign and the file structure, so
					// 'APP' and 'CUST' give 'APP$CUST', built in szBuffer.
					mem.strcat(szBuffer, Fcb->ip.szPropFilePre);
					mem.strcat(szBuffer, "$");
					mem.strcat(szBuffer, Fcb->ip.szFileStruct);

					CIPDriver* Drv = Fcb->ip.Drv;
					CIPPacket* pkt = Fcb->ip.Pkt;
					pkt->Init();
					pkt->AddCmd(25, Fcb, 0);
					pkt->AddNum(1, (uint)Fcb);
					pkt->AddNum(15, nMode);
					pkt->AddStr(6, szBuffer, -1);
					pkt->AddStr(9, Fcb->ip.szFcbPhyName, -1);
					pkt->AddStr(11, Fcb->ip.szDataDll, -1);
					if (Fcb->fileStr != null)
						pkt->AddStr(10, Fcb->fileStr, -1);
					err = Drv->SendPacket(pkt, Fcb, null);
				}
				else
					err = FLNTOP;
				mem.LeaveCriticalSection(Fcb->ip.csLock);
			}

			// Success marks the FCB open and keeps the run block for later requests. A failure
			// other than FLALOP tears the block down, so the next Open starts from scratch.
			if (err == OK)
			{
				Fcb->usState |= Drv_FCB_OPEN;
				Fcb->iMode = nMode;
			}
			else if (err != FLALOP)
			{
				KillRunBlock(Fcb);
			}
			return err;
		}

		////////////////////////////////////
		//  Table entry No. 34  Pack       //
		////////////////////////////////////
		public unsafe int Pack_File(DrvFCB* Fcb)						// table entry No. 34
		{ 
			return StdFileOp(26, Fcb, null, 0, null);
		}

		////////////////////////////////
		//  Table entry No. 35  Pointer//
		////////////////////////////////
		public unsafe int Pointer_File(DrvFCB* Fcb, int* pRet)				// table entry No. 35
		{ 
			int err = StdFileOp(27, Fcb, null, 0, null);
			if(err == OK)
				*pRet = (int)Fcb->ip.nRetVal;
			return err;
		}

		//////////////////////////////////////
		//  Table entry No. 36  ptr - key   //
		//////////////////////////////////////
		public unsafe int Pointer_Key(DrvFCB* Fcb, DrvKCB* key, int* pRet)		// table entry No. 36
		{ 
			int err = StdFileKeyOp(28, Fcb, key, 0);
			if(err == OK)
				*pRet = (int)Fcb->ip.nRetVal;
			return err;
		}

		//////////////////////////////////////
		//  Table entry No. 37 Position     //
		//////////////////////////////////////
		public unsafe int Position_File(DrvFCB* Fcb, sbyte** ppVal, uint* pLen)		// table entry No. 37
		{ 
			// Three paths, all under csLock. If a batch is pending, or one position answer is left
			// over (nCount 0, nPosCnt 1), a queued answer to 61 is checked, its text copied into
			// szBuffer and the packet advanced, and opLast becomes 61. If the queued answer is
			// something else but the last operation was already 61, the text from that earlier
			// answer is reused. Otherwise a fresh request 61 is sent.
			int err=OK;

			if(Fcb == null)
				return FLNTOP;

			if(Fcb->ip.Drv == null)
				return FLNTOP;

			mem.EnterCriticalSection(Fcb->ip.csLock);
			if( Fcb->ip.Pkt->nCount > 0 || (Fcb->ip.Pkt->nCount == 0 && Fcb->ip.Pkt->nPosCnt == 1))
			{
				REMOTEANSWER* parsnipPtr = Fcb->ip.Pkt->GetAnswer();
				if(parsnipPtr != null && parsnipPtr->nCommand == 61 ) 
				{
					err = Fcb->ip.Drv->CheckAnswer(Fcb->ip.Pkt, Fcb, null);
					if(err == OK && Fcb->ip.szStrPos != null) 
					{
						// On a failed check, or with no reply text, length 0 is returned, but
						// ppVal still points at szBuffer.
						uint nReply = ReplyLen(Fcb);
						mem.cpy(szBuffer, Fcb->ip.szStrPos, nReply);
						*pLen = nReply;
					} 
					else 
					{
						*pLen = 0;
					}
					*ppVal = szBuffer;
					Fcb->ip.Pkt->GetNextAnswer();
					Fcb->ip.opLast = 61;
					mem.LeaveCriticalSection(Fcb->ip.csLock);
					return err;
				} 
				else if(Fcb->ip.opLast == 61) {
					uint nReply = ReplyLen(Fcb);
					*pLen = nReply;
					*ppVal = szBuffer;
					if(Fcb->ip.szStrPos != null) 
					{
						mem.cpy(szBuffer, Fcb->ip.szStrPos, nReply);
					}
					mem.LeaveCriticalSection(Fcb->ip.csLock);
					return OK;
				}
			}

			mem.LeaveCriticalSection(Fcb->ip.csLock);
			err = StdFileOp(61, Fcb, null, 0, null);
			if(err == OK) {
				uint nReply = ReplyLen(Fcb);
				*pLen = nReply;
				*ppVal = szBuffer;
				if(Fcb->ip.szStrPos != null) {
					mem.cpy(szBuffer, Fcb->ip.szStrPos, nReply);
				}
			}
			return err;
		}

		////////////////////////////////////////
		//  Table entry No. 38 Position - kcb //
		////////////////////////////////////////
		public unsafe int Position_Key(DrvFCB* Fcb, DrvKCB* key, 
			sbyte** ppVal, uint* pLen)																		// table entry No. 38
		{ 
			// Same three paths as Position_File, with 62 in place of 61; the fresh request carries
			// the key's remote handle.
			int err=OK;

			mem.EnterCriticalSection(Fcb->ip.csLock);
			if( Fcb->ip.Pkt->nCount > 0 || (Fcb->ip.Pkt->nCount == 0 && Fcb->ip.Pkt->nPosCnt == 1)) 
			{
				REMOTEANSWER* parsnipPtr = Fcb->ip.Pkt->GetAnswer();
				if(parsnipPtr != null && parsnipPtr->nCommand == 62) 
				{
					err = Fcb->ip.Drv->CheckAnswer(Fcb->ip.Pkt, Fcb, null);
					if(err == OK && Fcb->ip.szStrPos != null) 
					{
						uint nReply = ReplyLen(Fcb);
						mem.cpy(szBuffer, Fcb->ip.szStrPos, nReply);
						*pLen = nReply;
					} 
					else 
					{
						*pLen = 0;
					}
					*ppVal = szBuffer;
					Fcb->ip.Pkt->GetNextAnswer();
					Fcb->ip.opLast = 62;
					mem.LeaveCriticalSection(Fcb->ip.csLock);
					return err;
				} 
				else if(Fcb->ip.opLast == 62) {
					uint nReply = ReplyLen(Fcb);
					*pLen = nReply;
					*ppVal = szBuffer;
					if(Fcb->ip.szStrPos != null) 
					{
						mem.cpy(szBuffer, Fcb->ip.szStrPos, nReply);
					}
					mem.LeaveCriticalSection(Fcb->ip.csLock);
					return OK;
				}
			}

			mem.LeaveCriticalSection(Fcb->ip.csLock);
			err = StdFileKeyOp(62, Fcb, key, 0);
			if(err == OK) {
				uint nReply = ReplyLen(Fcb);
				*pLen = nReply;
				*ppVal = szBuffer;
				if(Fcb->ip.szStrPos != null) 
				{
					mem.cpy(szBuffer, Fcb->ip.szStrPos, nReply);
				}
			}
			return err;
		}

		////////////////////////////////////
		//  Table entry No. 39 Previous   //
		////////////////////////////////////
		public unsafe int Previous_Rec(DrvFCB* Fcb)							// table entry No. 39
		{ 
			// Mirror of Next_Rec with 31 as this command's answer. The queued-position skip and
			// the counter handling are identical, and with nothing queued the request goes out
			// with nStdSend 0.
			if(Fcb == null)
				return FLNTOP;

			if(Fcb->ip.Drv == null)
				return FLNTOP;

			mem.EnterCriticalSection(Fcb->ip.csLock);

			{
				if( Fcb->ip.Pkt->nCount > 0 ) 
				{
					int OCret;
	
					REMOTEANSWER* parsnipPtr = Fcb->ip.Pkt->GetAnswer();
	
					if(parsnipPtr != null && (parsnipPtr->nCommand == 61 || parsnipPtr->nCommand == 62) ) 
					{
						OCret = Fcb->ip.Drv->CheckAnswer(Fcb->ip.Pkt, Fcb, null);
						parsnipPtr = Fcb->ip.Pkt->GetNextAnswer();
					}
					
					if(Fcb->ip.Pkt->nCount > 0 && parsnipPtr != null && parsnipPtr->nCommand == 31 ) 
					{
						OCret = Fcb->ip.Drv->CheckAnswer(Fcb->ip.Pkt, Fcb, null);
						if(OCret == OK) {
							Fcb->ip.Pkt->GetNextAnswer();
							Fcb->ip.Pkt->nCount -= 1;
							Fcb->ip.Pkt->nPosCnt -= 1;
							Fcb->ip.nSetPos--;
						} else {
							Fcb->ip.Pkt->nCount = 0;
							Fcb->ip.Pkt->nPosCnt = 0;
							Fcb->ip.nSetPos = 0;
						}

						mem.LeaveCriticalSection(Fcb->ip.csLock);
						return OCret;
					}
				}
			}

			mem.LeaveCriticalSection(Fcb->ip.csLock);
			return StdFileOp(31, Fcb, null, 0, null);
		}

		////////////////////////////////
		//  Table entry No. 40   Put   //
		////////////////////////////////
		public unsafe int Put_Rec(DrvFCB* Fcb)							// table entry No. 40
		{ 
			// nStdSend 3 sends the record and memos along with the Put.
			return StdFileOp(30, Fcb, null, 3, null);
		}

		////////////////////////////////
		//  Table entry No. 41  Put - nn//
		////////////////////////////////
		public unsafe int Put_RecPtr(DrvFCB* Fcb, int Ptr, uint nLen)		// table entry No. 41
		{ 
			// The pointer and length go as two numbers, with nStdSend 3.
			return StdFileNum2Op(FNOTSHR, Fcb, (uint)Ptr, nLen, 3);
		}

		////////////////////////////////
		//  Table entry No. 42 Records //
		////////////////////////////////
		public unsafe int Records_File(DrvFCB* Fcb, int* pRet)					// table entry No. 42
		{ 
			int err = StdFileOp(32, Fcb, null, 0, null);
			if(err == OK)
				*pRet = (int)Fcb->ip.nRetVal;
			return err;
		}

		///////////////////////////////////
		//  Table entry No. 43 Records -key//
		///////////////////////////////////
		public unsafe int Records_Key(DrvFCB* Fcb, DrvKCB* key, int* pRet)			// table entry No. 43
		{ 
			int err = StdFileKeyOp(RECNAV, Fcb, key, 0);
			if(err == OK)
				*pRet = (int)Fcb->ip.nRetVal;
			return err;
		}

		///////////////////////////////////////////////////
		//  Table entry No. 45  Reget - nLen            //
		///////////////////////////////////////////////////
		public unsafe int Reget_File(DrvFCB* Fcb, sbyte* pos, int len)					// table entry No. 45
		{ 
			return StdFilePosOp( 66, Fcb, pos, len, null, 0, null);
		}

		//////////////////////////////////////////
		//  Table entry No. 46 Reget - key      //
		//////////////////////////////////////////
		public unsafe int Reget_Key(DrvFCB* Fcb, DrvKCB* key, sbyte* pos, int len)              // table entry No. 46
		{ 
			return StdFileKeyPosOp(67, Fcb, key, pos, len, 0);
		}

		///////////////////////////////////////
		//  Table entry No. 47     Release    //
		///////////////////////////////////////
		public unsafe int Release_Rec(DrvFCB* Fcb)                 // table entry No. 47
		{ 
			return StdFileOp(BADDAT, Fcb, null, 0, null);
		}

		///////////////////////////////////////
		//  Table entry No. 48     Remove     //
		///////////////////////////////////////
		public unsafe int Remove_File(DrvFCB* Fcb)                              // table entry No. 48
		{ 
			return Remove_File(Fcb, null);
		}

		public unsafe int Remove_File(DrvFCB* Fcb, string owner)
		{
			if ((Fcb->usState & Drv_FCB_OPEN) != 0)
				return FLALOP;

			int err = InitRunBlock(Fcb, owner);
			if (err == OK)
			{
				mem.EnterCriticalSection(Fcb->ip.csLock);
				if (Fcb->ip.Drv != null)
				{
					CIPDriver* Drv = Fcb->ip.Drv;
					CIPPacket* pkt = Fcb->ip.Pkt;
					pkt->Init();
					pkt->AddCmd(37, Fcb, 0);
					pkt->AddStr(6, Fcb->ip.szPropFilePre, -1);
					pkt->AddStr(9, Fcb->ip.szFcbPhyName, -1);
					pkt->AddStr(11, Fcb->ip.szDataDll, -1);
					err = Drv->SendPacket(pkt, Fcb, null);
				}
				else
					err = FLNTOP;
				mem.LeaveCriticalSection(Fcb->ip.csLock);
			}
			KillRunBlock(Fcb);
			return err;
		}

		// Table entry No. 49: Rename - CName
		public unsafe int Rename_File(DrvFCB* Fcb, sbyte* szNewFile)       // table entry No. 49
		{ 
			return Rename_File(Fcb, szNewFile, null);
		}

		public unsafe int Rename_File(DrvFCB* Fcb, sbyte* szNewFile, string owner)
		{
			if ((Fcb->usState & Drv_FCB_OPEN) != 0)
				return FLALOP;

			int err = InitRunBlock(Fcb, owner);
			if (err == OK)
			{
				mem.EnterCriticalSection(Fcb->ip.csLock);
				if (Fcb->ip.Drv != null)
				{
					CIPDriver* Drv = Fcb->ip.Drv;
					CIPPacket* pkt = Fcb->ip.Pkt;
					pkt->Init();
					pkt->AddCmd(38, Fcb, 0);
					pkt->AddStr(6, Fcb->ip.szPropFilePre, -1);
					pkt->AddStr(9, Fcb->ip.szFcbPhyName, -1);
					pkt->AddStr(11, Fcb->ip.szDataDll, -1);
					pkt->AddStr(17, szNewFile, -1);
					err = Drv->SendPacket(pkt, Fcb, null);
				}
				else
					err = FLNTOP;
				mem.LeaveCriticalSection(Fcb->ip.csLock);
			}
			KillRunBlock(Fcb);
			return err;
		}

		///////////////////////////////////////
		//  Table entry No. 50 Reset  -position  //
		///////////////////////////////////////
		public unsafe int Reset_File(DrvFCB* Fcb, sbyte* pos, int len) 
		{
			// Clearing curkey makes the next Next or Previous fetch its position through the file
			// rather than through a key.
			Fcb->curkey = null;
			return StdFilePosOp(EXCLREQ, Fcb, pos, len, null, 0, null);
		}

		/////////////////////////////////////
		//  Table entry No. 51 Reset - key //
		/////////////////////////////////////
		public unsafe int Reset_Key(DrvFCB* Fcb, DrvKCB* key, sbyte* pos, int len) 
		{
			// Recording the key makes later Next and Previous fetch their position through it.
			Fcb->curkey = key;
			return StdFileKeyPosOp(SHRVIO, Fcb, key, pos, len, 0);
		}

		//////////////////////////////////////
		//  Table entry No. 52  Rollback //
		//////////////////////////////////////
		public unsafe int Rollback_File(DrvFCB* Fcb)                    // table entry No. 52
		{ 
			return StdFileOp(RECONF, Fcb, null, 0, null);
		}

		//////////////////////////////
		//  Table entry No. 53 Send //
		//////////////////////////////
		public unsafe int Send_File(DrvFCB* Fcb, sbyte* pIn, sbyte** ppVal, uint* pLen)     // table entry No. 53
		{
			int err =  StdFileStrOp(60, Fcb, pIn, 0);
			if(err == OK) {
				uint nReply = ReplyLen(Fcb);
				*pLen = nReply;
				*ppVal = szBuffer;
				if(Fcb->ip.szStrPos != null) {
					mem.cpy(szBuffer, Fcb->ip.szStrPos, nReply);
				}
			}
			return err;
		}

		//////////////////////////////////
		//  Table entry No. 54 Set       //
		//////////////////////////////////
		public unsafe int Set_File(DrvFCB* Fcb)					// table entry No. 54
		{ 
			// Set on the file alone, Set by key order (Set_FileKey) and Set by pointer all clear
			// curkey, while the Set_Key variants below record their key.
			Fcb->curkey = null;
			return StdFileOp(41, Fcb, null, 1, null);
		}

		//////////////////////////////////////
		//  Table entry No. 55     Set - key  //
		//////////////////////////////////////
		public unsafe int Set_FileKey(DrvFCB* Fcb, DrvKCB* key)	// table entry No. 55
		{ 
			Fcb->curkey = null;
			return StdFileKeyOp(42, Fcb, key, 1);
		}

		//////////////////////////////////////
		//  Table entry No. 56     Set - ptr  //
		//////////////////////////////////////
		public unsafe int Set_FilePtr(DrvFCB* Fcb, int ptr)		// table entry No. 56
		{ 
			Fcb->curkey = null;
			return StdFileNumOp(RCALHD, Fcb, (uint)ptr, null, 1, null);
		}

		//////////////////////////////////////
		//  Table entry No. 57   Set - kcb    //
		//////////////////////////////////////
		public unsafe int Set_Key(DrvFCB* Fcb, DrvKCB* key)	// table entry No. 57
		{ 
			Fcb->curkey = key;
			return StdFileKeyOp(44, Fcb, key, 1);
		}

		//////////////////////////////////////
		//  Table entry No. 58 Set - kcb,kcb  //
		//////////////////////////////////////
		public unsafe int Set_KeyKey(DrvFCB* Fcb, DrvKCB* key)  // table entry No. 58
		{ 
			Fcb->curkey = key;
			return StdFileKeyOp(BADNAM, Fcb, key, 1);
		}

		////////////////////////////////////
		//  Table entry No. 59 Set-kcb,kcb  //
		////////////////////////////////////
		public unsafe int Set_KeyKeyPtr(DrvFCB* Fcb, DrvKCB* key, uint ptr)  // table entry No. 59
		{ 
			Fcb->curkey = key;
			return StdFileKeyNumOp(BADDEC, Fcb, key, ptr, 1);
		}

		////////////////////////////////////
		//  Table entry No. 60 Set-kcb, nnn //
		////////////////////////////////////
		public unsafe int Set_KeyPtr(DrvFCB* Fcb, DrvKCB* key, uint ptr)  // table entry No. 60
		{ 
			Fcb->curkey = key;
			return StdFileKeyNumOp(KEYFLBAD, Fcb, key, ptr, 1);
		}

		////////////////////////////////////
		//  Table entry No. 61 SetNonNull  //
		////////////////////////////////////
		public unsafe int SetNonNull_Fld(DrvFCB* Fcb, void* sParam, int nLen)  // table entry No. 61
		{ 
			return StdFilePosOp(70, Fcb, (sbyte*)sParam, nLen, null, 0, null);
		}


		////////////////////////////////////
		//  Table entry No. 62 SetNull     //
		////////////////////////////////////
		public unsafe int SetNull_Fld(DrvFCB* Fcb, void* sParam, int nLen)          // table entry No. 62
		{ 
			return StdFilePosOp(69, Fcb, (sbyte*)sParam, nLen, null, 0, null);
		}

		////////////////////////////////////
		//  Table entry No. 63     Setnulls//
		////////////////////////////////////
		public unsafe int Set_Nulls(DrvFCB* Fcb, sbyte* sDesc, uint nLen)			// table entry No. 63
		{ 
			// The null map goes with its explicit length rather than up to a terminator.
			return StdFilePosOp(STREAMERROR, Fcb, sDesc, (int)nLen, null, 0, null);
		}

		////////////////////////////////////
		//  Table entry No. 64 set prop    //
		////////////////////////////////////
		public unsafe int Set_Property(DrvFCB* Fcb, PROP prop, int PropNdx,
			sbyte* pVal, uint uLen)										// table entry No. 64
		{
			// IPRequestCount and Logout are handled locally, and every other property is sent with
			// its index, number and value.
			if(Fcb == null)
				return FLNTOP;

			if(Fcb->ip.Drv == null)
				return FLNTOP;

			int nRet = OK;
			if (prop == PROP.IPRequestCount)
			{
				// The value is copied into szBuffer and terminated at uLen, so int.Parse sees only
				// that text; a non-numeric value makes int.Parse throw a FormatException.
				mem.EnterCriticalSection(Fcb->ip.csLock);
				{
					mem.cpy(szBuffer, pVal, uLen);
					((byte*)szBuffer)[uLen] = 0;
					int nCount = int.Parse(new string(szBuffer));


					// -1 means send the queued batch now. If batching is on and the packet holds
					// commands, nRequestCount is set to that command count for the send and then
					// to 0, and the send status is returned. With nothing queued, -1 just turns
					// batching off.
					if (nCount == -1) 
					{//perform the queued request now.
						nCount = 0;
						if (Fcb->ip.nRequestCount > 0)
						{
							CIPDriver* Drv=Fcb->ip.Drv;
							REMOTEBLOCK* blockPtr = Fcb->ip.Pkt->Get();

							if(blockPtr->nCmdCount > 0) 
							{
								Fcb->ip.nRequestCount = blockPtr->nCmdCount;
								nRet = Drv->SendPacket(Fcb->ip.Pkt, Fcb, null);
								Fcb->ip.nRequestCount = (uint)nCount;
								mem.LeaveCriticalSection(Fcb->ip.csLock);
								return nRet;
							}
						}
					} 
					else if((nCount & 0xFFF00000L) != 0)
					{//don't allow mask bits below the mask to be set.
						// Any value with a bit set in the top twelve, that is 0x00100000 (1048576)
						// or above, or any negative other than -1, is forced to 0, which turns
						// batching off.
						nCount = 0;
					}

					// The chosen count is stored and the packet reset, which drops any commands
					// not yet sent.
					Fcb->ip.nRequestCount = (uint)nCount;
					Fcb->ip.Pkt->Init();   
	
				}
				mem.LeaveCriticalSection(Fcb->ip.csLock);
			}
			else if( prop == PROP.Logout ) 
			{
				// Logout needs an open file. A negative number of seconds removes the file from
				// the runtime's logout set, and zero or more adds it with that time.
				if( (Fcb->usState & Drv_FCB_OPEN) != 0)
				{
					mem.cpy(szBuffer, pVal, uLen);
					((byte*)szBuffer)[uLen] = 0;

					int nSec = int.Parse(new string(szBuffer));

					if (nSec < 0)
						nRet = Cla.deleteLogoutFile(Fcb->fcbHnd);
					else
						nRet = Cla.addLogoutFile(Fcb->fcbHnd, nSec);
				}
				else
					nRet = FLNTOP;
			}
			else 
			{
				// Other properties go to the server as the index, the property number and the raw
				// value bytes of length uLen.
				nRet =  StdFileNumStr2Op(71, Fcb, (uint)PropNdx, prop, pVal, uLen, null, 0);
			}
			return nRet;
		}

		////////////////////////////////////
		//  Table entry No. 65   set key prop //
		////////////////////////////////////
		public unsafe int Set_Key_Property(DrvKCB* key, PROP prop, int PropNdx,
			sbyte* pVal, uint nLen)						// table entry No. 65
		{ 
			// The key's own FCB carries the request, as in Get_Key_Property.
			DrvFCB* Fcb = key->keyFcb;
			return StdFileKeyNumStr2Op(INVSCRROW, Fcb, key, (uint)PropNdx, prop, pVal, nLen, null, 0);
		}

		////////////////////////////////////
		//  Table entry No. 66    Skip       //
		////////////////////////////////////
		public unsafe int Skip_File(DrvFCB* Fcb, int nRecs)		// table entry No. 66
		{ 
			// A negative count is sent as its uint bit pattern, so -1 goes as 4294967295.
			return StdFileNumOp(49, Fcb, (uint)nRecs, null, 0, null);
		}

		////////////////////////////////////
		//  Table entry No. 67     Stream  //
		////////////////////////////////////
		public unsafe int Stream_File(DrvFCB* Fcb)			// table entry No. 67
		{ 
			return StdFileOp(LOGACT, Fcb, null, 0, null);
		}
		////////////////////////////////////
		//  Table entry No. 68     Unlock  //
		////////////////////////////////////
		public unsafe int Unlock_File(DrvFCB* Fcb)			// table entry No. 68
		{ 
			return StdFileOp(50, Fcb, null, 0, null);
		}

		////////////////////////////////////
		//  Table entry No. 69     Watch   //
		////////////////////////////////////
		public unsafe int Watch_File(DrvFCB* Fcb)			// table entry No. 69
		{ 
			return StdFileOp(58, Fcb, null, 0, null);
		}

		//////////////////////////////////////////////
		//  Table entry No. 74   File Struct Init   //
		//////////////////////////////////////////////

		public unsafe int Init_File(DrvFCB* Fcb, bool s)      // redundancy in WIN32    
		{ 
			// Nothing is set up per file; drv_PartialInitRblock returns this OK as its status.
			return OK;
		}

		//////////////////////////////////////////////
		//  Table entry No. 75  File Struct Destroy //
		//////////////////////////////////////////////
		public unsafe void Free_File(DrvFCB* Fcb)      // redundancy in WIN32
		{ 
		}

		public enum ChgFldType : int { cFileName = 0, cFileOwner = 1, cFiledrvStr = 2 }

		//////////////////////////////////////////////
		//                                          //
		//              File changed                //
		//                                          //
		//////////////////////////////////////////////
		public unsafe int Field_Changed(DrvFCB* Fcb, ChgFldType t)      // redundancy in WIN32
		{  // not used in the net:file or net:network
			return OK;
		}

		
		//////////////////////////////////////////////
		//                                          //
		//              File NTR                    //
		//                                          //
		//////////////////////////////////////////////
		public unsafe int Ntr_File(DrvFCB* Fcb, int opCode)
		{
			// Records the operation being entered; Xit_File copies it into opLast on exit, and the
			// Position methods compare opLast with 61 and 62. A null Fcb is ignored.
			if(Fcb != null)
				Fcb->ip.opOrig = opCode;
			return OK;
		}

		//////////////////////////////////////////////
		//                                          //
		//              File XIT                    //
		//                                          //
		//////////////////////////////////////////////
		public unsafe int Xit_File(DrvFCB* Fcb, int opCode)
		{
			// Closing half of Ntr_File; together they leave opLast holding the last operation that
			// ran.
			if(Fcb != null)
				Fcb->ip.opLast = Fcb->ip.opOrig;
			return OK;
		}



///////////////////////////////////////////////////////////////////
//                                                              //
//			VIEWACT Action				// 
//                                                              //
//////////////////////////////////////////////////////////////////

// CLIENT SIDE ROUTINES

		public unsafe delegate uint counter_proc(ClaVCBBLK* Vcb, ViewDesc* Vd, int dummy);

        /// <summary>
        /// Counts every join below the current node: each join adds 1 for itself plus its own
        /// descendants. set_join moves the descriptor into a join and unset_join moves it back, so
        /// the two calls must stay paired. A node with joins J1, which holds one nested join, and
        /// J2 gives (1+1) + (0+1) = 3.
        /// </summary>
        private static unsafe uint children(ViewDesc* vd)
		{
			uint n = 0;
			
			// The number of joins is read once before the loop, because set_join changes which
			// node the descriptor is looking at.
			for(byte i=(byte)vd->joins(),j=1; j <=i ; j++)
			{
				vd->set_join((sbyte) j);
				n += children(vd) + 1;
				vd->unset_join();
			}

			return n;
		}

        /// <summary>
        /// Adapter with the counter_proc signature, so count can apply it to a node.
        /// </summary>
        private static unsafe uint children(ClaVCBBLK* Vcb, ViewDesc* vd, int dummy)
		{
			return children(vd);
		}

        private static unsafe uint countFields(ClaVCBBLK* cvcb, ViewDesc* vd, int n)
		{
			// Field count of view slot n: an explicit list gives its own length, and ALL_FIELDS
			// gives the whole record. For a slot past the first, the component count is read, and
			// any value other than JOIN_CONDITION means the slot holds a key, whose parent file is
			// then used.
			ushort flds = vd->fields();

			if( flds == ALL_FIELDS )
			{
				ClaFCBBLK* f;
				sbyte cmp = JOIN_CONDITION;
			
				if (n > 0)
					cmp = vd->components();

				f = (ClaFCBBLK*)*(cvcb->k + n);

				if (cmp != JOIN_CONDITION)
				{
					ClaKEYDESC* k = (ClaKEYDESC*)f;
					f = k->parent;
				}

				ClassDesc* c = ClassDesc.@new((byte*)f->t_desc, (byte)0);
				return c->NFields();
			}
			else
			{
				return flds;
			}
		}



        /// <summary>
        /// Finds the dest-th node of the join tree in preorder, the top node being 1, and applies
        /// counter to it, with n tracking that node's slot in cvcb-&gt;k. Whole subtrees that end
        /// before dest are skipped by advancing i and n by their size. Example: top, J1 with nested
        /// J1a, then J2 are nodes 1 to 4. For dest 4, the J1 subtree (size 2) takes i to 3 and n to
        /// 3, then J2 takes i to 4, and counter sees slot 3. A dest past the tree gives 0.
        /// </summary>
        private static unsafe uint count(ClaVCBBLK* cvcb, ViewDesc* vd, ref int n, uint start, uint dest, counter_proc counter)
		{
			uint i;
			byte j,cmp;

			i = start;

			if ( start == dest )
				return counter(cvcb, vd, n);

			cmp = (byte)vd->joins();

			n++;
			for ( j = 1; j <= cmp; j++ )
			{
				start = i;

				vd->set_join((sbyte) j);

				uint n_children = children(cvcb, vd, n) + (uint)1;

				i += n_children;             

				if ( i >= dest )
				{
					return count(cvcb, vd, ref n,start + 1, dest, counter);
				}
				else
				{
					n += (int)n_children;
				}

				vd->unset_join();
			}

			return 0;                                  /* not found */
		}

        /// <summary>
        /// Preorder walk that adds each slot's field count to flds and moves n to the next slot.
        /// With fldNo 0 it only totals. Otherwise it stops at the slot where the running total
        /// first reaches fldNo and returns either that slot's file address (when file is true) or
        /// the field's number within the file. For ALL_FIELDS that number is fldNo minus the fields
        /// before the slot; for an explicit list it is the listed id, or the memo number negated
        /// for a NOT_A_FIELD entry. With 5 fields in the first slot and all 8 in the second, fldNo
        /// 7 returns 7-5 = 2.
        /// </summary>
        private static unsafe int fields(ClaVCBBLK* cvcb, ViewDesc* vd, ref int n, ref int flds, int fldNo, bool file)
		{
			ClaFCBBLK* f;
			sbyte cmp = JOIN_CONDITION;
			int n_flds = flds;

			int temp = System.Convert.ToInt32((n > 0)) ;

			if (temp != 0)
			{
				cmp = vd->components();
			}

			f = (ClaFCBBLK*)*(cvcb->k + n);

			n++;

			if (cmp != JOIN_CONDITION)
			{   
				ClaKEYDESC* k = (ClaKEYDESC*)f;
				f = k->parent;
			}

			ushort n_fields = vd->fields(); // prefixed to make them unsigned

			if( n_fields == ALL_FIELDS )      // ALL_FIELDS = ushort 0xFFFF
			{
				ClassDesc* dc = ClassDesc.@new((byte*)f->t_desc, (byte)0);     
				flds += (int)dc->NFields();  
			}
			else
			{
				flds += n_fields;               
			}



			if (fldNo != 0 && flds >= fldNo)
			{
				// The address is returned as an int, which View_Get_Property prints and
				// GetProperty(CView) parses back into a pointer.
				if (file)
					return (int)f;

				if (n_fields == ALL_FIELDS)          
					return (fldNo - n_flds);       
				else
				{
					ushort fld = vd->field((ushort)(fldNo - n_flds));
					if (fld == NOT_A_FIELD)
						return -vd->memo((ushort)(fldNo - n_flds));
					else
						return fld;               
				}
			}

			byte m = (byte) vd->joins();

			if (m != 0)
			{
				for (byte i = 1; i <= m; i++)
				{
					vd->set_join((sbyte)i);

					int p = fields(cvcb, vd, ref n, ref flds, fldNo, @file);

					if (fldNo != 0 && p != 0)
						return p;             

					if (~fldNo != 0)         
						flds += p;            

					vd->unset_join();
				}
			}
			return 0;
		}

        /// <summary>
        /// ndx 0 asks for the total number of fields across the view; a nonzero ndx asks for the
        /// field count of the ndx-th file in preorder, through count and countFields.
        /// </summary>
        private static unsafe int fields(ClaVCBBLK* cvcb, int ndx)    /* NFields or field id */
		{
			int n, flds;
			ViewDesc* vd;

			n = 0;
			flds = 0;

			vd = ViewDesc.@new(cvcb->ViewDescriptor);

			if (ndx != 0)
				return (int)count(cvcb, vd, ref n, 1, (uint)ndx, new counter_proc(countFields));
			else
			{
				fields(cvcb, vd, ref n, ref flds, 0, false);
				return flds;
			}
		}

        /// <summary>
        /// Maps a view-wide field number to its id inside its file, using the walker with file
        /// false.
        /// </summary>
        private static unsafe int field(ClaVCBBLK* cvcb, int fld)
		{
			int n, flds;
			ViewDesc* vd;

			n = 0;
			flds = 0;

			vd = ViewDesc.@new(cvcb->ViewDescriptor);

			return fields(cvcb, vd, ref n, ref flds, fld, false);
		}


        /// <summary>
        /// Same walk with file true, returning the address of the file that holds the field.
        /// </summary>
        private static unsafe int fieldsfile(ClaVCBBLK* cvcb, int fld)
		{
			int n, flds;
			ViewDesc* vd;

			n = 0;
			flds = 0;

			vd = ViewDesc.@new(cvcb->ViewDescriptor);

			return fields(cvcb, vd, ref n, ref flds, fld, true);
		}


        ////////////////////////////////////////////////////////////
		private unsafe int CheckView(ClaVCBBLK* Vcb, uint* n, int* nLen)
		{ 
			// Parses the view descriptor. When it is valid, n becomes the parser's n, nLen the
			// descriptor's allocated size, and the result is 1. Otherwise both out values keep
			// what the caller put in, zeros in View_Handler. The descriptor and parser wrappers
			// are deleted either way.
			ViewDesc* vd;
			ViewParser* vp;
			int status=0;

			vd = ViewDesc.@new(Vcb->ViewDescriptor);
			vp = ViewParser.@new(vd, Vcb->k);

			if ((*vp).IsValid(0) != 0)
				{
				*n = (uint)(*vp).n;
				*nLen = (int)global::mem.size(Vcb->ViewDescriptor);
				status = 1;
				}

			(*vd).delete();
			(*vp).delete();
			return status;
		}

		////////////////////////////////////////////////////////////
		private unsafe int ConvertFilter(ClaVCBBLK* Vcb, sbyte* src, uint n)
		{ 
			// Rewrites the view's filter text through the runtime expression parser and printer,
			// with a view context, into szBuffer2. A null or empty filter leaves szBuffer2 empty
			// with status 0. A printer failure also leaves it empty and returns the runtime's
			// current error code. The parse tree and context are freed in both cases.
			int status = 0;

			bool hasVcbFilter =  (src != null && *src != 0);
			if(hasVcbFilter)
			{
				ViewContext* cc = ViewContext.@new(Vcb, n);

				DynStr c =  new DynStr(src);


				node* n0 = Cla.ParseCString(c._);
				sbyte* s0 = Cla.PrintClarion(n0,(cla_print_context*)cc);
				if(s0 == null)
				{
					*szBuffer2 = 0;
					status = Cla.ERRORCODE();
				}
				else
				{
					mem.strcpy(szBuffer2, s0);
					global::mem.free(s0);
				}
				Cla.FreeParsed((IVALUE*) n0);
				(*cc).delete();
				return status;
			}
			else
			{
				*szBuffer2 = 0;
			}

			return status;
		}

		////////////////////////////////////////////////////////////
		public unsafe int  View_Close(ClaVCBBLK* Vcb, DrvFCB* Fcb)
		{
			// Sends the close, then removes the view from the connection's table whatever the
			// status.
			if(Fcb == null)
				return FLNTOP;

			if(Fcb->ip.Drv == null)
				return FLNTOP;

			int err = StdFileOp(32775, Fcb, Vcb, 0, null);
			Fcb->ip.Drv->Remove(Vcb);
			return err;
		}

		////////////////////////////////////////////////////////////
		public unsafe int  View_Delete(ClaVCBBLK* Vcb, DrvFCB* Fcb)
		{ 
			// Delete, Flush, Release and Watch on a view are single requests tagged with the view
			// block.
			return StdFileOp(32779, Fcb, Vcb, 0, null);
		}

		////////////////////////////////////////////////////////////
		public unsafe int  View_Flush(ClaVCBBLK* Vcb, DrvFCB* Fcb)
		{ 
			return StdFileOp(32797, Fcb, Vcb, 0, null);
		}

		////////////////////////////////////////////////////////////
		public unsafe int View_Get_Property(ClaVCBBLK* Vcb,
			DrvFCB* Fcb, 
			PROP prop, int PropNdx,
			ref sbyte* ppVal, 
			ref uint pLen, uint n, int nLen)
		{ 
			// Fields, Field, Files, File and FieldsFile are answered from the local view layout as
			// decimal text in szBuffer2, without asking the server. Files is the slot count n from
			// CheckView.
			switch (prop)
			{
			case PROP.Fields:
				mem.sprintf(szBuffer2, "{0:d}", fields(Vcb, PropNdx));             // Fcb int filed/prop count
				pLen = (uint)mem.strlen(szBuffer2);
				ppVal = szBuffer2;
				return OK;
				
			case PROP.Field:
				mem.sprintf(szBuffer2, "{0:d}", field(Vcb, PropNdx));           // Fcb int field id or memo index
				pLen = (uint)mem.strlen(szBuffer2);
				ppVal = szBuffer2;
				return OK;
				
			case PROP.Files:
				mem.sprintf(szBuffer2, "{0:d}", n);               // Fcb int fields in view
				pLen = (uint)mem.strlen(szBuffer2);
				ppVal = szBuffer2;
				return OK;

			case PROP.File:
			{
				// File walks the first PropNdx slots. A slot whose cbSize is not a file block's
				// size holds a key, and its parent file is used instead. The last file reached is
				// printed as its address, so PropNdx 2 gives the second slot's file and PropNdx 0
				// prints 0.
				void** kh = Vcb->k;
				ClaFCBBLK* f=null;

				for(int ndx=0;ndx<PropNdx;ndx++)
				{
					f=(ClaFCBBLK*)*kh;
					if(f->cbSize != sizeof(ClaFCBBLK))
					{
						ClaKEYDESC* k=(ClaKEYDESC*)*kh;
						f = k->parent;
					}
					kh++;
				}


				mem.sprintf(szBuffer2, "{0:d}", (int)f);   // Fcb int address of file
				pLen = (uint)mem.strlen(szBuffer2);
				ppVal = szBuffer2;
				return OK;
				}

			case PROP.FieldsFile:
				{
				mem.sprintf(szBuffer2, "{0:d}", fieldsfile(Vcb, PropNdx));
				pLen = (uint)mem.strlen(szBuffer2);
				ppVal = szBuffer2;
				return OK;
				}

			default:
				break;
			}

			
			if(Fcb == null)
				return FLNTOP;

			if(Fcb->ip.Drv == null)
				return FLNTOP;


			// IPRequestCount is answered locally here too, with the same opOrig adjustment as in
			// Get_Property.
			if(prop == PROP.IPRequestCount)
			{
				mem.sprintf(szBuffer2, "{0:d}", Fcb->ip.Pkt->nCount);
				pLen = (uint)mem.strlen(szBuffer2);
				ppVal = szBuffer2;
				Fcb->ip.opOrig = Fcb->ip.opLast;
				return OK;
			}

			
			int err = OK;

			CIPDriver* Drv = Fcb->ip.Drv;
			CIPPacket* pkt = Fcb->ip.Pkt;

			// A view the connection has not yet registered (Get returns 0) is first described to
			// the server. The description holds the descriptor bytes, the converted filter, the
			// order, the slot count, and for each slot the remote handle of its key or file. A key
			// slot whose driver key cannot be found by label stops with BADDEC.
			if(Drv->Get(Vcb) == 0)
			{
				if(ConvertFilter(Vcb, Vcb->filter, n) != 0)
					return OK;

				pkt->Init();
				pkt->AddCmd(-101, Fcb, 0);
				pkt->AddStr(19, Vcb->ViewDescriptor, nLen);

				if(Vcb->filter != null)
					pkt->AddStr(23, szBuffer2, -1);

				if(Vcb->order != null)
					pkt->AddStr(24, Vcb->order, -1);
          
				void** kh = Vcb->k;

				if ( n > 0 )
					pkt->AddNum(21, n);

				for (int ndx = 0; ndx < n; ndx++ )
				{
					uint hRemoteFile;
					ClaFCBBLK* f=(ClaFCBBLK*)*kh;
					if(f->cbSize != sizeof(ClaFCBBLK))
					{
						ClaKEYDESC* k=(ClaKEYDESC*)*kh;
						f = k->parent;
						DrvKCB* Kcb = Drv->FindKeyByLabel((DrvFCB*)f->rblock, k->lname.str, (int)k->lname.len);
						if(Kcb == null)
							return BADDEC;
						hRemoteFile = Kcb->ip.hRemoteKey;
					}
					else
					{
						DrvFCB* Fcb2 = (DrvFCB*)f->rblock;
						hRemoteFile = Fcb2->ip.nRemoteFile;
					}

					pkt->AddNum(22, hRemoteFile);
					kh++;
				}

				err = Drv->SendPacket(pkt, Fcb, Vcb);
			}

			if( err == OK) 
			{
				// The property request goes out only once registration has succeeded or was
				// already done.
				err = StdFileNumStrOp(32840, Fcb, (uint)PropNdx, prop, Vcb, 0);
			}

			if( err == OK) 
			{
				uint nReply = ReplyLen(Fcb);
				pLen = nReply;
				ppVal = szBuffer2;
				if( Fcb->ip.szStrPos != null) 
				{
					mem.cpy(szBuffer2, Fcb->ip.szStrPos, nReply);
				}
			}

			return err;
		}

		////////////////////////////////////////////////////////////
		public unsafe int  View_Hold(ClaVCBBLK* Vcb, DrvFCB* Fcb, int nSec)
		{ 
			// The seconds value goes as numeric argument 15, tagged with the view block.
			return StdFileNumOp(32786, Fcb, (uint)nSec, Vcb, 0, null);
		}

		////////////////////////////////////////////////////////////
		public unsafe int View_Next(ClaVCBBLK* Vcb, DrvFCB* Fcb, uint n)
		{ 
			if(Fcb == null)
				return FLNTOP;

			if(Fcb->ip.Drv == null)
				return FLNTOP;


			// Same batched-answer scheme as Next_Rec, with 32829 as the queued position answer and
			// 32792 as this request's answer. View_Handler already holds csLock around this call.
			if( Fcb->ip.Pkt->nCount > 0 ) 
			{
				int OCret = OK;
				REMOTEANSWER* parsnipPtr = Fcb->ip.Pkt->GetAnswer();
				if(parsnipPtr != null && parsnipPtr->nCommand == 32829 ) 
				{
					OCret = Fcb->ip.Drv->CheckAnswer(Fcb->ip.Pkt, Fcb, null);
					parsnipPtr = Fcb->ip.Pkt->GetNextAnswer();
				}

				if (Fcb->ip.Pkt->nCount > 0 && parsnipPtr != null && parsnipPtr->nCommand == 32792 )
				{
					OCret = Fcb->ip.Drv->CheckAnswer(Fcb->ip.Pkt, Fcb, null);
					if(OCret == OK) 
					{
						Fcb->ip.Pkt->GetNextAnswer();
						Fcb->ip.Pkt->nCount -= 1;
						Fcb->ip.Pkt->nPosCnt -= 1;
						Fcb->ip.nSetPos--;
					} 
					else 
					{
						Fcb->ip.Pkt->nCount = 0;
						Fcb->ip.Pkt->nPosCnt = 0;
						Fcb->ip.nSetPos = 0;
					}
					return OCret;
				}
			}

			// The filter is converted into szBuffer2 before the request, which sends it as
			// argument 23.
			if( ConvertFilter(Vcb, Vcb->filter, n) != 0 )
				return OK;


			return StdFileOp(32792, Fcb, Vcb, 0, szBuffer2);
		}

		////////////////////////////////////////////////////////////
		public unsafe int View_Open(ClaVCBBLK* Vcb, 
			DrvFCB* Fcb, uint n,int nLen)
		{ 
			if(Fcb == null)
				return FLNTOP;

			if(Fcb->ip.Drv == null)
				return FLNTOP;


			// Registers the view the same way View_Get_Property does when needed, then sends the
			// open with the connection's handle for this view.
			int err = OK;

			CIPDriver* Drv = Fcb->ip.Drv;
			CIPPacket* pkt = Fcb->ip.Pkt;

			if(Drv->Get(Vcb) == 0)
			{
				if(ConvertFilter(Vcb, Vcb->filter, n) != 0)
					return OK;


				pkt->Init();
				pkt->AddCmd(-101, Fcb, 0);
				pkt->AddStr(19, Vcb->ViewDescriptor, nLen);

				if(Vcb->filter != null)
					pkt->AddStr(23, szBuffer2, -1);

				if(Vcb->order != null)
					pkt->AddStr(24, Vcb->order, -1);
          
				void** kh = Vcb->k;

				if ( n > 0 )
					pkt->AddNum(21, n);

				for (int ndx = 0; ndx < n; ndx++ )
				{
					uint hRemoteFile;
					ClaFCBBLK* f=(ClaFCBBLK*)*kh;
					if(f->cbSize != sizeof(ClaFCBBLK))
					{
						ClaKEYDESC* k=(ClaKEYDESC*)*kh;
						f = k->parent;
						DrvKCB* Kcb = Drv->FindKeyByLabel((DrvFCB*)f->rblock, k->lname.str, (int)k->lname.len);
						if(Kcb == null)
							return BADDEC;
						hRemoteFile = Kcb->ip.hRemoteKey;
					}
					else
					{
						DrvFCB* Fcb2 = (DrvFCB*)f->rblock;
						hRemoteFile = Fcb2->ip.nRemoteFile;
					}

					pkt->AddNum(22, hRemoteFile);
					kh++;
				}

				err = Drv->SendPacket(pkt, Fcb, Vcb);
			}


			if( err == OK)
			{
				pkt->Init();
				pkt->AddCmd(32793, Fcb, Drv->Get(Vcb));
				err = Drv->SendPacket(pkt, Fcb, Vcb);
			}

			return err;
		}

		////////////////////////////////////////////////////////////
		public unsafe int View_Position(ClaVCBBLK* Vcb, DrvFCB* Fcb, 
			ref sbyte* ppVal, ref uint pLen)
		{ 
			int err =OK;

			if(Fcb == null)
				return FLNTOP;

			if(Fcb->ip.Drv == null)
				return FLNTOP; 

			// Same three paths as Position_File, keyed on 32829 and using szBuffer2. The reuse
			// path also requires that the earlier answer was for this same view, which is why Vcb
			// is stored alongside opLast.
			if( Fcb->ip.Pkt->nCount > 0 || (Fcb->ip.Pkt->nCount == 0 && Fcb->ip.Pkt->nPosCnt == 1))
			{
				REMOTEANSWER* parsnipPtr = Fcb->ip.Pkt->GetAnswer();
				if(parsnipPtr != null && parsnipPtr->nCommand == 32829 ) 
				{
					err = Fcb->ip.Drv->CheckAnswer(Fcb->ip.Pkt, Fcb, null);
					if(err == OK && Fcb->ip.szStrPos != null) 
					{
						uint nReply = ReplyLen(Fcb);
						mem.cpy(szBuffer2, Fcb->ip.szStrPos, nReply);
						pLen = nReply;
					} 
					else 
					{
						pLen = 0;
					}
					ppVal = szBuffer2;
					Fcb->ip.Pkt->GetNextAnswer();
					Fcb->ip.opLast = 32829;
					Fcb->ip.Vcb = Vcb;
					return err;
				} 
				else if(Fcb->ip.opLast == 32829 && (nint)Fcb->ip.Vcb == (nint)Vcb) 
				{
					uint nReply = ReplyLen(Fcb);
					pLen = nReply;
					ppVal = szBuffer2;
					if(Fcb->ip.szStrPos != null) {
						mem.cpy(szBuffer2, Fcb->ip.szStrPos, nReply);
					}
					return OK;
				}
			}

			err = StdFileOp(32829, Fcb, Vcb, 0, null);
			if(err == OK) {
				uint nReply = ReplyLen(Fcb);
				pLen = nReply;
				ppVal = szBuffer2;
				if(Fcb->ip.szStrPos != null) 
				{
					mem.cpy(szBuffer2, Fcb->ip.szStrPos, nReply);
				}
			}
			return err;
		}

		////////////////////////////////////////////////////////////
		public unsafe int View_Previous(ClaVCBBLK* Vcb, DrvFCB* Fcb, uint n)
		{ 
			if(Fcb == null)
				return FLNTOP;

			if(Fcb->ip.Drv == null)
				return FLNTOP;


			if( Fcb->ip.Pkt->nCount > 0 ) 
			{
				int OCret = OK;
				REMOTEANSWER* parsnipPtr = Fcb->ip.Pkt->GetAnswer();
				if(parsnipPtr != null && parsnipPtr->nCommand == 32829 ) 
				{
					OCret = Fcb->ip.Drv->CheckAnswer(Fcb->ip.Pkt, Fcb, null);
					parsnipPtr = Fcb->ip.Pkt->GetNextAnswer();
				}

				if(Fcb->ip.Pkt->nCount > 0 && parsnipPtr != null && parsnipPtr->nCommand == 32799)
				{
					OCret = Fcb->ip.Drv->CheckAnswer(Fcb->ip.Pkt, Fcb, null);
					if(OCret == OK) 
					{
						Fcb->ip.Pkt->GetNextAnswer();
						Fcb->ip.Pkt->nCount -= 1;
						Fcb->ip.Pkt->nPosCnt -= 1;
						Fcb->ip.nSetPos--;
					} 
					else 
					{
						Fcb->ip.Pkt->nCount = 0;
						Fcb->ip.Pkt->nPosCnt = 0;
						Fcb->ip.nSetPos = 0;
					}
					return OCret;
				}
			}

			if( ConvertFilter(Vcb, Vcb->filter, n) != 0 )
				return OK;

			return StdFileOp(32799, Fcb, Vcb, 0, szBuffer2);
		}

		////////////////////////////////////////////////////////////
		public unsafe int View_Put(ClaVCBBLK* Vcb, DrvFCB* Fcb, uint n)
		{
			return StdFileOp(32798, Fcb, Vcb, 3, null);
		}

		////////////////////////////////////////////////////////////
		public unsafe int View_Records(ClaVCBBLK* Vcb, DrvFCB* Fcb, uint n, ref uint pRet)
		{ 
			if(Fcb == null)
				return FLNTOP;

			if(Fcb->ip.Drv == null)
				return FLNTOP;

			// The record count comes back in nRetVal and is written to pRet only on OK.
			int err = StdFileOp(32800, Fcb, Vcb, 0, null);
			if(err == OK)
				pRet = (uint)Fcb->ip.nRetVal;
			return err;
		}

		////////////////////////////////////////////////////////////
		public unsafe int View_Reget(ClaVCBBLK* Vcb, DrvFCB* Fcb, sbyte* pos, int len)
		{ 
			return StdFilePosOp( 32834, Fcb, pos, len, Vcb, 0, null);
		}

		////////////////////////////////////////////////////////////
		public unsafe int View_Release(ClaVCBBLK* Vcb, DrvFCB* Fcb)
		{ 
			return StdFileOp(32804, Fcb, Vcb, 0, null);
		}

		////////////////////////////////////////////////////////////
		public unsafe int View_Reset(ClaVCBBLK* Vcb, DrvFCB* Fcb, 
			sbyte* pos, int len, uint n)
		{ 
			// Reset, Reset_File, SetViewFields and SetFilePtr all convert the current filter into
			// szBuffer2 first and send it as argument 23.
			if( ConvertFilter(Vcb, Vcb->filter, n) != 0 )
				return OK;

			return StdFilePosOp(32831, Fcb, pos, len, Vcb, 0, szBuffer2);
		}


		////////////////////////////////////////////////////////////
		public unsafe int View_Reset_File(ClaVCBBLK* Vcb, DrvFCB* Fcb, 
			DrvFCB* File, uint n)
		{ 
			if( ConvertFilter(Vcb, Vcb->filter, n) != 0 )
				return OK;

			// The target file is identified to the server by its nRemoteFile number.
			return StdFileNumOp(32851,
				Fcb, (uint)File->ip.nRemoteFile, Vcb, 0, szBuffer2);
		}

		////////////////////////////////////////////////////////////
		public unsafe int View_SetViewFields(ClaVCBBLK* Vcb, DrvFCB* Fcb, int ptr, uint n)
		{ 
			if( ConvertFilter(Vcb, Vcb->filter, n) != 0 )
				return OK;

			return StdFileNumOp(32849, Fcb, (uint)ptr, Vcb, 1, szBuffer2);
		}

		////////////////////////////////////////////////////////////
		public unsafe int View_SetFilePtr(ClaVCBBLK* Vcb, DrvFCB* Fcb, int ptr, uint n)
		{ 
			if( ConvertFilter(Vcb, Vcb->filter, n) != 0 )
				return OK;

			return StdFileNumOp(32811, Fcb, (uint)ptr, Vcb, 0, szBuffer2);
		}

		////////////////////////////////////////////////////////////
		public unsafe int View_Set_Property(ClaVCBBLK* Vcb,
			DrvFCB* Fcb, 
			PROP prop, int PropNdx,
			StrDesc* pVal, 
			uint n, int nLen)
		{
			if(Fcb == null)
				return FLNTOP;

			if(Fcb->ip.Drv == null)
				return FLNTOP;


			int err = OK;

			CIPDriver* Drv = Fcb->ip.Drv;
			CIPPacket* pkt = Fcb->ip.Pkt;

			// Same batching control as Set_Property, reading the value from the popped StrDesc.
			if(prop == PROP.IPRequestCount)
			{
				mem.cpy(szBuffer2, pVal->str, pVal->len);
				((byte*)szBuffer2)[pVal->len] = 0;
				int nCount = int.Parse(new string(szBuffer2) );


				if (nCount == -1) 
				{	//perform the queued request now.
					nCount = 0;
					if (Fcb->ip.nRequestCount > 0)
					{
						REMOTEBLOCK* blockPtr = Fcb->ip.Pkt->Get();

						if(blockPtr->nCmdCount > 0) 
						{
							Fcb->ip.nRequestCount = blockPtr->nCmdCount;
							err = Drv->SendPacket(Fcb->ip.Pkt, Fcb, null);
							Fcb->ip.nRequestCount = (uint)nCount;
							return err;
						}
					}
				} 
				else if((nCount & 0xFFF00000L) != 0)
				{	//don't allow mask bits below the mask to be set.
					nCount = 0;
				}

				Fcb->ip.nRequestCount = (uint)nCount;
				Fcb->ip.Pkt->Init();   

				return err;
			}
			

			// Registration as in View_Get_Property, when the connection does not know the view
			// yet.
			if(Drv->Get(Vcb) == 0)
			{
				if(ConvertFilter(Vcb, Vcb->filter, n) != 0)
					return OK;

				pkt->Init();
				pkt->AddCmd(-101, Fcb, 0);
				pkt->AddStr(19, Vcb->ViewDescriptor, nLen);

				if(Vcb->filter != null)
					pkt->AddStr(23, szBuffer2, -1);

				if(Vcb->order != null)
					pkt->AddStr(24, Vcb->order, -1);
          
				void** kh = Vcb->k;

				for (int ndx = 0; ndx < n; ndx++ )
				{
					uint hRemoteFile;
					ClaFCBBLK* f=(ClaFCBBLK*)*kh;

					if( n > 0 ) 
						pkt->AddNum(21, n);

					if(f->cbSize != sizeof(ClaFCBBLK))
					{
						ClaKEYDESC* k=(ClaKEYDESC*)*kh;
						f = k->parent;
						DrvKCB* Kcb = Drv->FindKeyByLabel((DrvFCB*)f->rblock, k->lname.str, (int)k->lname.len);
						if(Kcb == null)
							return BADDEC;
						hRemoteFile = Kcb->ip.hRemoteKey;
					}
					else
					{
						DrvFCB* Fcb2 = (DrvFCB*)f->rblock;
						hRemoteFile = Fcb2->ip.nRemoteFile;
					}

					pkt->AddNum(22, hRemoteFile);
					kh++;
				}

				err = Drv->SendPacket(pkt, Fcb, Vcb);
			}

			if( err == OK) 
			{
				switch(prop) {
				// A new filter is terminated and converted first, and only the converted text in
				// szBuffer2 is sent.
				case PROP.Filter:
					mem.cpy(szBuffer2, pVal->str, pVal->len);
					((byte*)szBuffer2)[pVal->len] = 0;

					err = ConvertFilter(Vcb, szBuffer2, n);
					if( err == OK)
					{
						err = StdFileNumStr2Op(32839, Fcb, (uint)PropNdx, prop, szBuffer2, (uint)mem.strlen(szBuffer2), Vcb, 0);
					}
					else
					{
						err = 0;		// PropertyFilter actions are forgiving
					}
					break;

				default:
					// Every other property is sent with its raw value bytes and length.
					err = StdFileNumStr2Op(32839, Fcb, (uint)PropNdx, prop, pVal->str, pVal->len, Vcb, 0);
					break;
				}
			}

			return err;
		}

		////////////////////////////////////////////////////////////
		public unsafe int View_Skip(ClaVCBBLK* Vcb, DrvFCB* Fcb, int nRecs)
		{ 
			return StdFileNumOp(32817, Fcb, (uint)nRecs, Vcb, 0, null);
		}

		////////////////////////////////////////////////////////////
		private unsafe int View_Watch(ClaVCBBLK* Vcb, DrvFCB* Fcb)
		{ 
			return StdFileOp(32826, Fcb, Vcb, 0, null);
		}


		//***********************************************************************
		//
		//                       View Actions
		//
		//***********************************************************************
        public unsafe int View_Handler(int iOpCode, ClaVCBBLK* Vcb, params uint[] vArgs)
		{
			// Single entry point for view operations, chosen by iOpCode as the case comments name
			// them. Arguments arrive either in vArgs as uints or, for Reset, Reget and the two
			// property cases, on the runtime value stack, and Position and Get property push their
			// answer back on that stack. The first slot's file supplies the run block and
			// connection, and its csLock is held across the dispatch when the file is connected.
			string s = String.Empty;
			StrDesc buffer = new StrDesc();
			StrDesc buffer2 = new StrDesc();

			sbyte* ppsz = null;
			uint plen = 0;
			uint ptr = 0;
			int err = OK;
			uint n = 0;
			int nLen = 0;
			ClaFCBBLK* f = null;
			ClaFCBBLK* f2 = (ClaFCBBLK*)*Vcb->k;
			DrvFCB* Fcb = (DrvFCB*)f2->rblock;

			Cla.clearerror ();
			// n and nLen start at 0 and stay 0 if the descriptor does not validate.
			CheckView(Vcb, &n, &nLen);

			if(Fcb != null && Fcb->ip.Drv != null)
				mem.EnterCriticalSection(Fcb->ip.csLock);

			switch (iOpCode)
			{
				case 7:                          // Close
					err = View_Close(Vcb, Fcb);
					break;
				case 11:                         // Delete
					err =  View_Delete(Vcb, Fcb);
					break;
				case 18:                         // HOLD
					err =  View_Hold(Vcb, Fcb, (int)0);
					break;
				case 19:                         // HOLD-sec.
					ptr = vArgs[0];
					err =  View_Hold(Vcb, Fcb, (int)ptr);
					break;
				case 24:                         // Next
					err =  View_Next(Vcb, Fcb, n);
					break;
				case 25:                         // Open
					err =  View_Open(Vcb, Fcb, n, nLen);
					break;
				case 29:                         // Flush
					err =  View_Flush(Vcb, Fcb);
					break;
				case 30:                         // Put
					err =  View_Put(Vcb, Fcb, n);
					break;
				case 31:                         // Previous
					err =  View_Previous(Vcb, Fcb, n);
					break;
				case 32:                         // Records
					// vArgs[0] holds the address of the caller's count, which is written only on
					// OK.
					err = View_Records(Vcb, Fcb, n, ref ptr);
					if (err == OK)
						*(int*)vArgs[0] = (int)ptr;
					break;
				case 36:                         // Release
					err =  View_Release(Vcb, Fcb);
					break;
				case 43:                         // Set pointer
					ptr = vArgs[0];
					err =  View_SetFilePtr(Vcb, Fcb, (int)ptr, n);
					break;
				case 49:                         // Skip
					ptr = vArgs[0];
					err =  View_Skip(Vcb, Fcb, (int)ptr);
					break;
				case 58:                         // Watch
					err =  View_Watch(Vcb, Fcb);
					break;
				case 61:                         // Position
					err = View_Position (Vcb, Fcb, ref ppsz, ref plen);
					break;
				case 81:                         // Set view fields
					ptr = vArgs[0];
					err = View_SetViewFields(Vcb, Fcb, (int)ptr, n);
					break;
				case 83:                         // Reset to file
					// vArgs[0] is a file block address, and that file's run block is the target.
					f = (ClaFCBBLK*)vArgs[0];
					err = View_Reset_File(Vcb, Fcb, (DrvFCB*)f->rblock, n);
					break;

				case 63:                         // Reset
				case 66:                         // Reget
				case 71:                         // Set property
				case 72:                         // Get property element
					// These four cases first pop one string: the position for Reset and Reget, the
					// value for Set property, and the property number for Get property. Set
					// property then pops the property number as a second string.
					buffer.len = Cla.StackLen2 ();
					buffer.str = (sbyte*)global::mem.alloc(buffer.len +1);

					Cla.PopString (buffer.str, buffer.len);
					switch (iOpCode)
					{
					case 72:
							ptr = vArgs[0];
							((byte*)buffer.str)[buffer.len] = 0;
							s = new string(buffer.str);

							// The property number arrives as decimal text and is converted back to
							// PROP.
							err = View_Get_Property(Vcb, Fcb, (PROP)System.Convert.ToInt32(s, 10), (int)ptr, ref ppsz, ref plen, n, nLen);

							break;

					case 71:
							buffer2.len = Cla.StackLen2 ();
							buffer2.str = (sbyte*)global::mem.alloc(buffer2.len+1);

							Cla.PopString (buffer2.str, buffer2.len);
							ptr = vArgs[0];
							((byte*)buffer2.str)[buffer2.len] = 0;
							s = new string(buffer2.str);
							err = View_Set_Property(Vcb, Fcb, 
								(PROP)System.Convert.ToInt32(s, 10),
								(int)ptr,
								&buffer,
								n, nLen);
							break;

					case 66:
							err =  View_Reget(Vcb, Fcb, buffer.str, (int)buffer.len);
							break;

					case 63:
							err = View_Reset(Vcb, Fcb, buffer.str, (int)buffer.len, n);
							break;
					}
					break;

				default:
					err =  NODRVFUNC;
					break;
			}


			switch (iOpCode)
			{
				// Position and Get property push a result every time, even an empty or failed one,
				// so the callers' pops stay balanced.
				case 61:
				case 72:
					Cla.PushString (ppsz, plen);
					break;
			}

			if (buffer.str != null) 
			{
				mem.free(buffer.str);
			}

			if (buffer2.str != null) 
			{
				mem.free(buffer2.str);
			} 

        
			if(err != OK) 
			{
				Cla.SetErrorFile (f2);

				// Errors 1010 and 1011 still name the file but leave the error code unset.
				if (err != 1010 && err != 1011) 
				{
					Cla.seterror (err);
				}

			}

			if(Fcb != null && Fcb->ip.Drv != null)
				mem.LeaveCriticalSection(Fcb->ip.csLock);

			return err;
		} // ViewAction

		private unsafe int LeaveOp(ref int status, DrvFCB* Fcb, ClaVCBBLK* Vcb)
		{
			// Completes a Std*Op. When EnterOp returned 0, the packet is sent, csLock is released,
			// and the send status replaces the 0. With a nonzero status nothing is sent and the
			// lock is not touched here.
			if(status == 0)
			{
				status = Fcb->ip.Drv->SendPacket(Fcb->ip.Pkt, Fcb, Vcb);
				mem.LeaveCriticalSection(Fcb->ip.csLock);
			}
			return status;
		}

		/////////////////////////////////////////////////////////////
		private unsafe int StdFileOp(int nFileOp, DrvFCB* Fcb, ClaVCBBLK* Vcb, 
			int nStdSend, sbyte* filter)
		{ 
			// While batching is on (nRequestCount > 0) and the packet's first queued command
			// already has this opcode, EnterOp is passed false. That first command record sits
			// directly after the REMOTEBLOCK header.
			bool nOkToSend = true;

			if(Fcb != null && Fcb->ip.Pkt != null)
			{
				REMOTEBLOCK* blockPtr = Fcb->ip.Pkt->Get();
				REMOTECOMMAND* cmdPtr = (REMOTECOMMAND*)(blockPtr+1);

				if(Fcb->ip.nRequestCount > 0 && blockPtr->nCmdCount > 0 && cmdPtr->nCommand == nFileOp)
				{
					nOkToSend = false;
				}
			}


			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, Vcb, nOkToSend);
			// The filter is appended as argument 23 only when EnterOp succeeded.
			if( filter != null && nRet == OK)
				Fcb->ip.Pkt->AddStr (23, filter, -1);

			return LeaveOp(ref nRet, Fcb, Vcb);
		}

		/////////////////////////////////////////////////////////////
		private unsafe int StdFileLenOp(int nFileOp, DrvFCB* Fcb, uint nLen, int nStdSend)
		{ 
			bool nOkToSend = true;

			if(Fcb != null && Fcb->ip.Pkt != null)
			{
				REMOTEBLOCK* blockPtr = Fcb->ip.Pkt->Get();
				REMOTECOMMAND* cmdPtr = (REMOTECOMMAND*)(blockPtr+1);

				if(Fcb->ip.nRequestCount > 0 && blockPtr->nCmdCount > 0 && cmdPtr->nCommand == nFileOp)
				{
					nOkToSend = false;
				}
			}


			// Same batching test as StdFileOp, then the length as numeric argument 15.
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, null, nOkToSend);
			if( nRet == OK)
			{
				Fcb->ip.Pkt->AddNum(15, nLen);
			}
			return LeaveOp(ref nRet, Fcb, null);
		}

		/////////////////////////////////////////////////////////////
		private unsafe int StdFileNumOp(int nFileOp, DrvFCB* Fcb, uint nNum, 
			ClaVCBBLK* Vcb, int nStdSend, sbyte* filter)
		{ 
			// The helpers from here on always pass true. Their argument ids are consistent: 3 a
			// remote key handle, 15 the first number, 16 a second number, 17 a string or position,
			// 18 a second string or value, 23 a filter.
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, Vcb, true);
			if( nRet == OK)
			{
				CIPPacket* pkt = Fcb->ip.Pkt;
				pkt->AddNum(15, nNum);

				if( filter != null) 
					pkt->AddStr (23, filter, -1);
			}
			return LeaveOp(ref nRet, Fcb, Vcb);
		}

		/////////////////////////////////////////////////////////////

		private unsafe int StdFileNum2Op(int nFileOp, DrvFCB* Fcb, uint nNum, uint nNum2, int nStdSend)
		{ 
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, null, true);
			if( nRet == OK)
			{
				CIPPacket* pkt = Fcb->ip.Pkt;
				pkt->AddNum(15, nNum);
				pkt->AddNum(16, nNum2); 
			}
			return LeaveOp(ref nRet, Fcb, null);
		}

		/////////////////////////////////////////////////////////////
		private unsafe int StdFileNumStrOp(int nFileOp, DrvFCB* Fcb, uint nNum, 
			sbyte* szStr, ClaVCBBLK* Vcb, int nStdSend)
		{ 

			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, Vcb, true);
			if( nRet == OK)
			{
				CIPPacket* pkt = Fcb->ip.Pkt;

				pkt->AddNum(15, nNum);
				pkt->AddStr (17, szStr, -1);
			}
			return LeaveOp(ref nRet, Fcb, Vcb);
		}

		/////////////////////////////////////////////////////////////
		private unsafe int StdFileNumStrOp(int nFileOp, DrvFCB* Fcb, uint nNum, 
			PROP prop, ClaVCBBLK* Vcb, int nStdSend)
		{ 

			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, Vcb, true);
			if( nRet == OK)
			{
				// The property number goes as decimal text through a temporary C string, freed
				// once AddStr has been called.
				string s = prop.ToString("d");
				sbyte* pError= (sbyte*)global::mem.alloc( (uint)(s.Length+1));
				mem.StrCopy(pError, s);

				CIPPacket* pkt = Fcb->ip.Pkt;
	
				pkt->AddNum(15, nNum);
				pkt->AddStr (17, pError, -1);
				
				mem.free(pError);
			}
			return LeaveOp(ref nRet, Fcb, Vcb);
		}


		/////////////////////////////////////////////////////////////
		private unsafe int StdFileStrOp(int nFileOp, DrvFCB* Fcb, sbyte* szStr, int nStdSend)
		{ 
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, null, true);
			if( nRet == OK)
			{
				CIPPacket* pkt = Fcb->ip.Pkt;

				pkt->AddStr (17, szStr, -1);
			}
			return LeaveOp(ref nRet, Fcb, null);
		}

		/////////////////////////////////////////////////////////////
		private unsafe int StdFileNumStr2Op(int nFileOp, DrvFCB* Fcb, uint nNum, 
			sbyte* szStr, sbyte* szStr2, uint nLen, ClaVCBBLK* Vcb, int nStdSend)
		{ 
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, Vcb, true);
			if( nRet == OK)
			{
				CIPPacket* pkt = Fcb->ip.Pkt;

				pkt->AddNum(15, nNum);
				pkt->AddStr (17, szStr, -1);
				pkt->AddStr (18, szStr2, (int)nLen);
			}
			return LeaveOp(ref nRet, Fcb, Vcb);
		}


		/////////////////////////////////////////////////////////////
		private unsafe int StdFileNumStr2Op(int nFileOp, DrvFCB* Fcb, uint nNum, 
			PROP prop, 
			sbyte* szStr2, uint nLen, ClaVCBBLK* Vcb, int nStdSend)
		{ 
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, Vcb, true);
			if( nRet == OK)
			{
				string s = prop.ToString("d");
				sbyte* pError= (sbyte*)global::mem.alloc((uint)(s.Length+1));
				mem.StrCopy(pError, s);

				CIPPacket* pkt = Fcb->ip.Pkt;
	
				pkt->AddNum(15, nNum);
				pkt->AddStr (17, pError, -1);
				pkt->AddStr (18, szStr2, (int)nLen);
				mem.free(pError);
			}
			return LeaveOp(ref nRet, Fcb, Vcb);
		}

		/////////////////////////////////////////////////////////////
		private unsafe int StdFilePosOp(int nFileOp, DrvFCB* Fcb, sbyte* szPos, int nPosLen, ClaVCBBLK* Vcb, int nStdSend, sbyte* filter)
		{ 
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, Vcb, true);
			if( nRet == OK)
			{
				CIPPacket* pkt = Fcb->ip.Pkt;

				// The position goes with its explicit length nPosLen rather than up to a
				// terminator.
				pkt->AddStr (17, szPos, nPosLen);


				if(filter != null)
					pkt->AddStr (23, filter, -1);
			}
			return LeaveOp(ref nRet, Fcb, Vcb);
		}

		/////////////////////////////////////////////////////////////
		private unsafe int StdFileKeyOp(int nFileOp, DrvFCB* Fcb, DrvKCB* key, int nStdSend)
		{ 
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, null, true);
			if( nRet == OK)
			{
				CIPPacket* pkt = Fcb->ip.Pkt;
				// The key is identified to the server only by its remote handle, argument 3.
				pkt->AddNum(3, key->ip.hRemoteKey);   
			}
			return LeaveOp(ref nRet, Fcb, null);
		}

		/////////////////////////////////////////////////////////////
		private unsafe int StdFileKeyNumOp(int nFileOp, DrvFCB* Fcb, DrvKCB* key, 
			uint nNum, 
			int nStdSend)
		{ 
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, null, true);
			if( nRet == OK)
			{
				CIPPacket* pkt = Fcb->ip.Pkt;

				pkt->AddNum(3, key->ip.hRemoteKey);   
				pkt->AddNum(15, nNum);
			}
			return LeaveOp(ref nRet, Fcb, null);
		}

		/////////////////////////////////////////////////////////////
		private unsafe int StdFileKeyPosOp(int nFileOp, DrvFCB* Fcb, DrvKCB* key, 
			sbyte* szPos, int nPosLen,
			int nStdSend)
		{ 
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, null, true);
			if( nRet == OK)
			{
				CIPPacket* pkt = Fcb->ip.Pkt;
				pkt->AddNum(3, key->ip.hRemoteKey);   
				pkt->AddStr (17, szPos, nPosLen);
			}
			return LeaveOp(ref nRet, Fcb, null);
		}


		/////////////////////////////////////////////////////////////
		private unsafe int StdFileKeyStrOp(int nFileOp, DrvFCB* Fcb, DrvKCB* key, sbyte* szStr, int nStdSend)
		{ 
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, null, true);
			if( nRet == OK)
			{
				CIPPacket* pkt = Fcb->ip.Pkt;
				pkt->AddNum(3, key->ip.hRemoteKey);   
				pkt->AddStr (17, szStr, -1);
			}
			return LeaveOp(ref nRet, Fcb, null);
		}

		/////////////////////////////////////////////////////////////
		private unsafe int StdFileKeyStr2Op(int nFileOp, DrvFCB* Fcb, DrvKCB* key,
			sbyte* szStr, sbyte* szStr2, int nStdSend)
		{ 
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, null, true);
			if( nRet == OK)
			{
				CIPPacket* pkt = Fcb->ip.Pkt;
				pkt->AddNum(3, key->ip.hRemoteKey);   
				pkt->AddStr (17, szStr, -1);
				pkt->AddStr (18, szStr2, -1);
			}
			return LeaveOp(ref nRet, Fcb, null);
		}


		/////////////////////////////////////////////////////////////
		private unsafe int StdFileKeyNumStrOp(int nFileOp, DrvFCB* Fcb, DrvKCB* key, 
			uint nNum, sbyte* szStr, ClaVCBBLK* Vcb, int nStdSend)
		{ 
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, Vcb, true);
			if( nRet == OK)
			{
				CIPPacket* pkt = Fcb->ip.Pkt;

				pkt->AddNum(3, key->ip.hRemoteKey);   
				pkt->AddNum(15, nNum);
				pkt->AddStr (17, szStr, -1);
			}
			return LeaveOp(ref nRet, Fcb, Vcb);
		}

		/////////////////////////////////////////////////////////////
		private unsafe int StdFileKeyNumStrOp(int nFileOp, DrvFCB* Fcb, DrvKCB* key, 
			uint nNum, PROP prop, ClaVCBBLK* Vcb, int nStdSend)
		{ 
		
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, Vcb, true);
			if( nRet == OK)
			{
				// Same temporary-string handling of the property number as in StdFileNumStrOp.
				string s = prop.ToString("d");
				sbyte* pError= (sbyte*)global::mem.alloc( (uint)(s.Length+1));
				mem.StrCopy(pError, s);
				
				CIPPacket* pkt = Fcb->ip.Pkt;

				pkt->AddNum(3, key->ip.hRemoteKey);   
				pkt->AddNum(15, nNum);
				pkt->AddStr (17, pError, -1);

				mem.free(pError);
			}
			return LeaveOp(ref nRet, Fcb, Vcb);
		}

		/////////////////////////////////////////////////////////////
		private unsafe int StdFileKeyNumStr2Op(int nFileOp, DrvFCB* Fcb, DrvKCB* key,
			uint nNum, 
			sbyte* szStr, sbyte* szStr2, uint nLen, ClaVCBBLK* Vcb, int nStdSend)
		{ 
			
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, Vcb, true);
			if( nRet == OK)
			{
				CIPPacket* pkt = Fcb->ip.Pkt;

				pkt->AddNum(3, key->ip.hRemoteKey);   
				pkt->AddNum(15, nNum);
				pkt->AddStr (17, szStr, -1);
				pkt->AddStr (18, szStr2, (int)nLen);
			}
			return LeaveOp(ref nRet, Fcb, Vcb);
		}
		
		/////////////////////////////////////////////////////////////
		private unsafe int StdFileKeyNumStr2Op(int nFileOp, DrvFCB* Fcb, DrvKCB* key, 
			uint nNum, 
			PROP prop, 
			sbyte* szStr2, uint nLen, ClaVCBBLK* Vcb, int nStdSend)
		{ 
			int nRet =  EnterOp(nFileOp, nStdSend, Fcb, Vcb, true);
			if( nRet == OK)
			{
				string s = prop.ToString("d");
				sbyte* pError= (sbyte*)global::mem.alloc( (uint)(s.Length+1));
				mem.StrCopy(pError, s);
				
				CIPPacket* pkt = Fcb->ip.Pkt;

				pkt->AddNum(3, key->ip.hRemoteKey);   
				pkt->AddNum(15, nNum);
				pkt->AddStr (17, pError, -1);
				pkt->AddStr (18, szStr2, (int)nLen);
				mem.free(pError);
			}
			return LeaveOp(ref nRet, Fcb, Vcb);
		}
	}

}
