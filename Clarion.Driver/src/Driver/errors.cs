/*
 * Holds a thread's error state: OS error, error code, C errno, the failing file's control block
 * and three space-padded text fields. ErrorBlock lays these out at fixed offsets. ErrorBlockStack
 * adds a prev link, and ERRDATA adds a creator and a scratch buffer; each begins with the smaller
 * block, so one pointer can be read as any of them. ERRDATA_.CURRENT creates and clears the
 * per-thread record on first use. The set overloads fill that record, and ErrorBlock_.save and
 * restore copy its leading block out and back.
 */
using System;
using System.Runtime.InteropServices;


namespace Clarion.Driver
{
	[StructLayout(LayoutKind.Explicit, Size = 608)]
	public partial struct ErrorBlock : IErrorBlock
	{
		[FieldOffset(0)]
		private UInt32 _OSError;
		public UInt32 OSError { get { return _OSError; } set { _OSError = value; } }
		[FieldOffset(4)]
		private int _ErrCode;
		public int ErrCode { get { return _ErrCode; } set { _ErrCode = value; } }
		[FieldOffset(8)]
		private int _cerrno;
		public int cerrno { get { return _cerrno; } set { _cerrno = value; } }
		[FieldOffset(12)]
		private unsafe ClaFCBBLK* _FileError;
		unsafe public ClaFCBBLK* FileError { get { return _FileError; } set { _FileError = value; } }
		/// <summary>
		/// ErrStr at 16 and FErrStr at 272 take 256 bytes each, and FErrNum at 528 takes 80, which
		/// ends exactly at the declared 608 bytes.
		/// </summary>
		[FieldOffset(16)]
		private unsafe fixed sbyte _ErrStr[4 * 64];
		/// <summary>
		/// These text fields are padded with spaces rather than ended by a zero, so their text ends
		/// at the last nonblank byte, which is how cat finds it.
		/// </summary>
		unsafe public sbyte* ErrStr { get 
		{ 
			fixed (sbyte* _p = _ErrStr) return _p; } }
		[FieldOffset(272)]
		private unsafe fixed sbyte _FErrStr[4 * 64];
		unsafe public sbyte* FErrStr
		{
			get
			{
				fixed (sbyte* _p = _FErrStr) return _p;
			}
		}
		[FieldOffset(528)]
		private unsafe fixed sbyte _FErrNum[80]; 
		unsafe public sbyte* FErrNum
		{
			get
			{
				fixed (sbyte* _p = _FErrNum) return _p;
			}
		}
		public void delete()
		{
			That.delete();
		}
		unsafe ErrorBlock_ That { get { return (ErrorBlock_)__Cla_Class.This((ulong)@_); } } 
		public void save()
		{
			That.save();
		}
		public void restore()
		{
			That.restore();
		}
	}


	public class ErrorBlock_ : __Cla_Class
	{
		unsafe public ErrorBlock* @_ { get { return ((ErrorBlock*)an); } }
		/// <summary>
		/// Copies the first 608 bytes of the thread's ERRDATA, which begin with an ErrorBlock, into
		/// this block. With no current record it stores zero codes and all-blank text instead.
		/// </summary>
		unsafe public void save()
		{
			ERRDATA* e;
			if ((e = ERRDATA.CURRENT()) != null)
			{
				mem.cpy(@_, e, (uint)sizeof(ErrorBlock));
			}
			else
			{
				mem.@set(@_, 0, (uint)sizeof(ErrorBlock));
				mem.@set(@_->ErrStr, (byte)' ', 4 * 64);
				mem.@set(@_->FErrStr, (byte)' ', 4 * 64);
				mem.@set(@_->FErrNum, (byte)' ', 80);
			}
		}
		/// <summary>
		/// Writes the saved block back over the thread's record, or does nothing if there is none.
		/// prev, creator and the scratch buffer lie past the 608 bytes and are left alone.
		/// </summary>
		unsafe public void restore()
		{
			ERRDATA* e;
			if ((e = ERRDATA.CURRENT()) != null)
				mem.cpy(e, @_, (uint)sizeof(ErrorBlock));
		}
	}

	[StructLayout(LayoutKind.Explicit, Size = 612)]
	public unsafe struct ErrorBlockStack : IErrorBlockStack
	{
		[FieldOffset(0)]
		private ErrorBlock _ErrorBlock;
		public UInt32 OSError { get { return _ErrorBlock.OSError; } set { _ErrorBlock.OSError = value; } }
		public int ErrCode { get { return _ErrorBlock.ErrCode; } set { _ErrorBlock.ErrCode = value; } }
		public int cerrno { get { return _ErrorBlock.cerrno; } set { _ErrorBlock.cerrno = value; } }
		unsafe public ClaFCBBLK* FileError { get { return _ErrorBlock.FileError; } set { _ErrorBlock.FileError = value; } }
		unsafe public sbyte* ErrStr { get { return _ErrorBlock.ErrStr; } }
		unsafe public sbyte* FErrStr { get { return _ErrorBlock.FErrStr; } }
		unsafe public sbyte* FErrNum { get { return _ErrorBlock.FErrNum; } }
		/// <summary>
		/// The 612-byte size leaves four bytes after the ErrorBlock for this link.
		/// </summary>
		[FieldOffset(608)]
		private ErrorBlockStack* _prev;
		unsafe public ErrorBlockStack* prev { get { return _prev; } set {_prev = value; } }
		unsafe public static ErrorBlockStack* @new()
		{
			return (new ErrorBlockStack_()).@_;
		}

		public void delete()
		{
			That.delete();
		}
		unsafe public ErrorBlockStack* @_
		{
			get { return (ErrorBlockStack*)_ErrorBlock.@_; }
		}
		unsafe ErrorBlockStack_ That { get { return (ErrorBlockStack_)__Cla_Class.This((ulong)@_); } } 
		public void __OpAssign(ref ErrorBlockStack other)
		{
			That.__OpAssign(ref other);
		}
	}

	public class ErrorBlockStack_ : ErrorBlock_
	{
		unsafe public new ErrorBlockStack* @_ { get { return (ErrorBlockStack*)an; } }
		unsafe public ErrorBlockStack_()
		{
			@const(sizeof(ErrorBlockStack));
		}
		/// <summary>
		/// All 612 bytes are copied, including prev, so both blocks then link to the same earlier
		/// entry.
		/// </summary>
		unsafe public void __OpAssign(ref ErrorBlockStack other)
		{
			mem.cpy(@_, other.@_, (uint)sizeof(ErrorBlockStack));
		}
	}

	[StructLayout(LayoutKind.Explicit, Size = 872)]
	public partial struct ERRDATA : IERRDATA
	{
		[FieldOffset(0)]
		private ErrorBlockStack _ErrorBlockStack;
		public UInt32 OSError { get { return _ErrorBlockStack.OSError; } set { _ErrorBlockStack.OSError = value; } }
		public int ErrCode { get { return _ErrorBlockStack.ErrCode; } set { _ErrorBlockStack.ErrCode = value; } }
		public int cerrno { get { return _ErrorBlockStack.cerrno; } set { _ErrorBlockStack.cerrno = value; } }
		unsafe public ClaFCBBLK* FileError { get { return _ErrorBlockStack.FileError; } set { _ErrorBlockStack.FileError = value; } }
		unsafe public sbyte* ErrStr { get { return _ErrorBlockStack.ErrStr; } }
		unsafe public sbyte* FErrStr { get { return _ErrorBlockStack.FErrStr; } }
		unsafe public sbyte* FErrNum { get { return _ErrorBlockStack.FErrNum; } }
		unsafe public ErrorBlockStack* prev { get { return _ErrorBlockStack.prev; } set { _ErrorBlockStack.prev = value; } }
		/// <summary>
		/// _ErrSpace is the scratch buffer that format writes into. Its 256 bytes end at the
		/// declared 872.
		/// </summary>
		[FieldOffset(612)]
		private int _creator;
		public int creator { get { return _creator; } set { _creator = value; } }
		[FieldOffset(616)]
		internal unsafe fixed sbyte _ErrSpace[256];
		unsafe public static ERRDATA* @new()
		{
			return (new ERRDATA_()).@_;
		}
		public void delete()
		{
			That.delete();
		}
		unsafe public ERRDATA* @_ { get { return (ERRDATA*)_ErrorBlockStack.@_; } }
		unsafe ERRDATA_ That { get { return (ERRDATA_)__Cla_Class.This((ulong)@_); } } 
		public void push()
		{
			That.push();
		}
		public void pop()
		{
			That.pop();
		}
		unsafe public sbyte* format(int err)
		{
			return That.format(err);
		}
		public void clear()
		{
			That.clear();
		}
		unsafe public void cat(sbyte* extra)
		{
			That.cat(extra);
		}
		public void @set(int err)
		{
			That.@set(err);
		}
		unsafe public void @set(sbyte* num, sbyte* msg)
		{
			That.@set(num, msg);
		}
		unsafe public void @set(ClaFCBBLK* fcb)
		{
			That.@set(fcb);
		}
		public void FileName(ref StrDesc d, int verify)
		{
			That.FileName(ref d, verify);
		}
		public int Unrealize(int n)
		{
			return That.Unrealize(n);
		}
		unsafe public static ERRDATA* CURRENT()
		{
			return ERRDATA_.CURRENT(); 
		}
		public static void FAULT(FaultCode e)
		{
			ERRDATA_.FAULT(e);
		}
		unsafe public static int LoadLibString(int err, sbyte* dest, uint len)
		{
			return ERRDATA_.LoadLibString(err, dest, len);
		}
	}

	public partial class ERRDATA_ : ErrorBlockStack_
	{
		/// <summary>
		/// When set(int) gets code 0 it adds OSErrorBase to the OS error, so OS error 2 becomes
		/// code 302.
		/// </summary>
		const int OSErrorBase = 300;
		const int CWErrorBase = 0;
		const int IDS_BAD_ERROR = 81;
		const int IDS_ERROR_IN_FILE = 90;
		unsafe public new ERRDATA* @_ { get { return (ERRDATA*)an; } }
		unsafe public ERRDATA_()
		{
			@const(sizeof(ERRDATA));
			@_->prev = null;
			@_->cerrno = 0;
			@_->creator = THREAD.CREATOR();
		}
		/// <summary>
		/// Calls pop until no saved block remains linked through prev.
		/// </summary>
		unsafe ~ERRDATA_()
		{
			while (@_->prev != null)
				pop();
		}

		/// <summary>
		/// Returns text in the shared _ErrSpace, so the next call overwrites it. Code 0 is treated
		/// as IDS_BAD_ERROR. When err has no text, the IDS_BAD_ERROR text is followed by " : " and
		/// err in decimal, so 1234 gives that text plus " : 1234".
		/// </summary>
		unsafe public sbyte* format(int err)
		{
			if (err == 0)
				err = IDS_BAD_ERROR;
			*@_->_ErrSpace = 0;
			if (LoadLibString(err, @_->_ErrSpace, 256) == 0)
			{
				uint len = (uint)LoadLibString(IDS_BAD_ERROR, @_->_ErrSpace, 256);
				@_->_ErrSpace[len++] = (sbyte)' ';
				@_->_ErrSpace[len++] = (sbyte)':';
				@_->_ErrSpace[len++] = (sbyte)' ';
				Cla.itoa(err, @_->_ErrSpace + len, 10);
			}
			return @_->_ErrSpace;
		}
		/// <summary>
		/// Resets the codes and the file link and blank-fills all three text fields, which is their
		/// empty state. cerrno and prev are kept.
		/// </summary>
		unsafe public void clear()
		{
			@_->OSError = 0;
			@_->ErrCode = 0;
			@_->FileError = null;
			mem.@set(@_->ErrStr, (byte)' ', 256);
			mem.@set(@_->FErrStr, (byte)' ', 256);
			mem.@set(@_->FErrNum, (byte)' ', 80);
		}
		/// <summary>
		/// Always records GetLastError as OSError first, which is why CURRENT preserves the last
		/// error. Leading spaces of the text are skipped, at most 255 bytes are copied and the rest
		/// of the 256 bytes are blank-filled, so byte 255 always ends up a space.
		/// </summary>
		unsafe public void @set(int err)
		{
			@_->OSError = (uint)dosexterr();
			if (err == 0)
				err = (int)(@_->OSError + OSErrorBase);
			@_->ErrCode = err;
			@_->FileError = null;

			sbyte* str = format(err);
			while (*str == ' ')
				str++;
			uint bytes = (uint)mem.strlen(str);
			if (bytes == 0)
				mem.@set(@_->ErrStr, (byte)' ', 256);
			else
			{
				if (bytes > 255)
					bytes = 255;
				mem.move((byte*)@_->ErrStr, (byte*)str, bytes);
				mem.@set(@_->ErrStr + bytes, (byte)' ', 256 - bytes);
			}
		}
		/// <summary>
		/// Appends after the last nonblank byte and leaves one space before the new text. With
		/// "File error" in bytes 0 to 9, place stops at 10 and the first new byte goes to 11.
		/// Copying stops at extra's ending zero or after byte 254; byte 255 is never written.
		/// </summary>
		unsafe public void cat(sbyte* extra)
		{
			uint place = 256;
			while (place != 0 && @_->ErrStr[place - 1] == ' ')
				--place;
			while (*extra != 0 && ++place < 255)
				@_->ErrStr[place] = *extra++;
		}

		/// <summary>
		/// FErrNum gets num without leading spaces, cut to 80 bytes and blank-padded; a null num
		/// leaves it all blank. FErrStr gets msg, trimmed and cut the same way to 255 bytes. When
		/// msg is null it gets the IDS_ERROR_IN_FILE text, " : " and the number instead, so num
		/// "42" gives that text plus " : 42".
		/// </summary>
		unsafe public void @set(sbyte* num, sbyte* msg)
		{
			uint len;
			if (num != null)
			{
				while (*num == ' ')
					num++;
				len = (uint)mem.strlen(num);
				if (len > 80)
					len = 80;
				if (len != 0)
					mem.move((byte*)@_->FErrNum, (byte*)num, len);
			}
			else
				len = 0;
			if (len < 80)
				mem.@set(@_->FErrNum + len, (byte)' ', 80 - len);
			uint llen;
			if (msg == null)
			{
				// The limit keeps the loaded text, " : " and the number together within 256 bytes.
				llen = (uint)LoadLibString(IDS_ERROR_IN_FILE,
					@_->FErrStr, 256 - len - 3);
				@_->FErrStr[llen++] = (sbyte)' ';
				@_->FErrStr[llen++] = (sbyte)':';
				@_->FErrStr[llen++] = (sbyte)' ';
				if (len != 0)
					mem.move((byte*)(@_->FErrStr + llen), (byte*)@_->FErrNum, len);
				llen += len;
			}
			else
			{
				while (*msg == ' ')
					msg++;
				mem.strncpy(@_->FErrStr, msg, 256 - 1);
				// The zero makes strlen stop inside the field. The blank fill below then
				// overwrites it and everything after the text.
				@_->FErrStr[256 - 1] = 0;
				llen = (uint)mem.strlen(@_->FErrStr);
			}
			if (llen < 256)
				mem.@set(@_->FErrStr + llen, (byte)' ', 256 - llen);
		}

		unsafe public void @set(ClaFCBBLK* fcb)
		{
			@_->FileError = fcb;
		}

		/// <summary>
		/// Fills d with the physical name of the FileError file. It gives a null string and length
		/// 0 when there is no file, no name or an empty name. A phyname.len of UInt32.MaxValue
		/// marks a zero-ended name whose length is counted. 0xFFFFFFFE marks a name whose first
		/// byte holds the length, and str is moved past that byte. Any other value is the length
		/// itself.
		/// </summary>
		unsafe public void FileName(ref StrDesc d, int verify)
		{
			uint len = 0;
			sbyte* str = null;

			if (@_->FileError != null && (str = @_->FileError->phyname.str) != null)
			{
				len = @_->FileError->phyname.len;
				if (len == UInt32.MaxValue)
				{
					if (verify != 0)
					{
						sbyte* chp;
						for (len = 0, chp = str; !IsBadReadPtr(chp, sizeof(sbyte)); chp++)
							if (*chp == 0)
								break;
							else
								len++;
					}
					else
						len = (uint)mem.strlen(str);
				}
				else if (len == 0xFFFFFFFE)
				{
					if (verify != 0)
					{
						len = 0;
						if (!IsBadReadPtr(str, sizeof(sbyte)))
						{
							uint bk = (byte)*str;
							if (!IsBadReadPtr(str + 1, bk))
							{
								len = bk;
								str++;
							}
						}
					}
					else
						len = (byte)*str++;
				}
				else if (verify != 0 && IsBadReadPtr(str, len))
					len = 0;

				if (len == 0)
					str = null;
			}
			d.str = str;
			d.len = len;
		}

		/// <summary>
		/// Deletes the record and returns k only when k is nonzero and equals the stored creator.
		/// Otherwise it returns 0 and keeps the record.
		/// </summary>
		unsafe public int Unrealize(int k)
		{
			if (k != 0 && @_->creator == k)
			{
				@_->delete();
				return k;
			}
			return 0;
		}

		/// <summary>
		/// Saves the last OS error first and puts it back on success, so the lookup does not change
		/// the value set(int) later reads. A new record is cleared so its text fields start blank.
		/// </summary>
		unsafe public static ERRDATA* CURRENT()
		{
			uint save = mem.GetLastError();
			THREAD* thr = THREAD.CURRENT();
			if (thr == null)
			{
				THROW(FaultArea.area_errdata, FaultCode.fault_nothread);
				return null;
			}
			if (thr->ErrData == null)
			{
				if ((thr->ErrData = ERRDATA.@new()) == null)
				{
					THROW(FaultArea.area_errdata, FaultCode.fault_nomemory);
					return null;
				}
				thr->ErrData->clear();
			}
			mem.SetLastError(save);
			return thr->ErrData;
		}

		/// <summary>
		/// fault_ok is ignored; any other code is thrown in the errdata area.
		/// </summary>
		public static void FAULT(FaultCode e)
		{
			if (e != FaultCode.fault_ok)
				THROW(FaultArea.area_errdata, e);
		}
		unsafe private int dosexterr()
		{
			return (int)mem.GetLastError();
		}

		unsafe private bool IsBadReadPtr(void* p, uint len)
		{
			return false;
		}

		/// <summary>
		/// The returned length is below len because a zero is written at dest[len - 1]. A null
		/// dest, a len of 0 or a code with no message returns 0, and format and set(num, msg) take
		/// that as missing text.
		/// </summary>
		unsafe public static int LoadLibString(int err, sbyte* dest, uint len)
		{
			int rc;
			if (dest == null || len == 0)
				return 0;
			sbyte* p;
			if ((p = Cla.IsfGetMsg((uint)err)) == null)
				return 0;
			mem.strcpy(dest, p);
			dest[len - 1] = 0;
			rc = mem.strlen(dest);
			return rc;
		}
	}
}
