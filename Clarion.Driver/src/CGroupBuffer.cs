/*
 * Reads and writes typed field values inside a record that lives at a raw memory address, and
 * computes display widths from picture strings and field types. The constructor binds an instance
 * to a pointer and a byte count. Each Set method encodes a value at a caller-given byte offset,
 * and the matching Get method decodes it, so both sides must use the same offset and type. The
 * decimal methods share one scratch digit array held by the instance. The static members need no
 * instance: they look up type sizes and parse pictures into widths.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Collections;

namespace Clarion
{
	public class CGroupBuffer
	{
		/// <summary>
		/// Maps a type name to the bytes its Set/Get pair uses. Boolean takes four bytes because it
		/// is stored as an int. DateTime takes eight because it is written as a four-byte date
		/// followed by a four-byte time.
		/// </summary>
		protected static unsafe Hashtable m_htTypeNames = new Hashtable();

		/// <summary>
		/// Borrowed record address: it is stored here but never copied or freed, so the caller
		/// keeps the memory alive and every offset passed in must stay inside it.
		/// </summary>
		protected unsafe sbyte * m_Record = null;
		protected int m_nSize = 0;
		/// <summary>
		/// Scratch array with one nibble per element, used by the decimal methods. It is shared
		/// across calls and replaced with a larger one when a precision needs more room.
		/// </summary>
		private byte[] m_arrBytes;

		static CGroupBuffer()
		{
			m_htTypeNames["System.Boolean"] = sizeof( int );
			m_htTypeNames["System.Byte"] = sizeof( byte );
			m_htTypeNames["System.Int16"] = sizeof( short );
			m_htTypeNames["System.Int32"] = sizeof( int );
			m_htTypeNames["System.Int64"] = sizeof( long );
			m_htTypeNames["System.UInt16"] = sizeof( UInt16 );
			m_htTypeNames["System.UInt32"] = sizeof( UInt32 );
			m_htTypeNames["System.UInt64"] = sizeof( UInt64 );
			m_htTypeNames["System.Single"] = sizeof( float );
			m_htTypeNames["System.Double"] = sizeof( double );
			m_htTypeNames["System.DateTime"] = sizeof( long );
			m_htTypeNames["Clarion.ClaDate"] = sizeof( int );
			m_htTypeNames["Clarion.ClaTime"] = sizeof( int );
			m_htTypeNames["BFLOAT4"] = sizeof( float );
			m_htTypeNames["BFLOAT8"] = sizeof( double );
		}

		public unsafe CGroupBuffer(sbyte * Buffer, int nSize) 
		{
			m_Record = Buffer;
			m_nSize = nSize;
			m_arrBytes = new Byte[32];
		}

		/// <summary>
		/// Returns -1 for any name not in the table, including a name that differs only in letter
		/// case.
		/// </summary>
		public static int GetTypeSize(string strTypeName)
		{
			if(m_htTypeNames.Contains(strTypeName))
				return (int)m_htTypeNames[strTypeName];
			return -1;
		}


		/// <summary>
		/// Stored as a four-byte int: true becomes 1, false 0.
		/// </summary>
		public unsafe void SetSystem_Boolean(bool o, int iOffset)
		{
			*(int*)(m_Record + iOffset) = System.Convert.ToInt32(o);
		}

		public unsafe void SetSystem_Byte(byte o, int iOffset)
		{
			*(byte*)(m_Record + iOffset) = o;
		}

		public unsafe void SetSystem_Int16(short o, int iOffset)
		{
			*(short*)(m_Record + iOffset) = o;
		}

		public unsafe void SetSystem_UInt16(ushort o, int iOffset)
		{
			*(ushort*)(m_Record + iOffset) = o;
		}

		public unsafe void SetSystem_Int32(int o, int iOffset)
		{
			*(int*)(m_Record + iOffset) = o;
		}

		/// <summary>
		/// The cast keeps the bit pattern, so 4294967295 is stored as -1 and GetSystem_UInt32 reads
		/// it back unchanged.
		/// </summary>
		public unsafe void SetSystem_UInt32(uint o, int iOffset)
		{
			*(int*)(m_Record + iOffset) = (int)o;
		}

		public unsafe void SetSystem_Int64(long o, int iOffset)
		{
			*(long*)(m_Record + iOffset) = (long)o;
		}

		public unsafe void SetSystem_UInt64(ulong o, int iOffset)
		{
			*(long*)(m_Record + iOffset) = (long)o;
		}

		public unsafe void SetSystem_Single(float o, int iOffset)
		{
			*(float*)(m_Record + iOffset) = o;
		}


		public unsafe void SetSystem_Double(double o, int iOffset)
		{
			*(double*)(m_Record + iOffset) = o;
		}

		/// <summary>
		/// Four bytes: day, month, then the year as low and high bytes. For 2024 the year bytes are
		/// 232 (2024 % 256) and 7 (2024 / 256).
		/// </summary>
		public unsafe void SetClarion_ClaDate(ClaDate o, int iOffset)
		{
			*(byte*)(m_Record + iOffset + 0) =   (byte) ClaDate.Day((int) o);
			*(byte*)(m_Record + iOffset + 1) = (byte) ClaDate.Month((int) o);
			*(byte*)(m_Record + iOffset + 2) = (byte) (ClaDate.Year((int) o) % 256);
			*(byte*)(m_Record + iOffset + 3) = (byte) (ClaDate.Year((int) o) / 256);
		}

		public unsafe void SetClarion_ClaTime(ClaTime o, int iOffset)
		{
			int nHundredths, nSeconds, nMinutes, nHours;
			// GetClarion_ClaTime rebuilds the value as total hundredths plus 1, so 1 is subtracted
			// before the value is split into hundredths, seconds, minutes and hours bytes.
			ClaTime.GetTime((int)o-1, out nHours, out nMinutes, out nSeconds, out nHundredths);
			*(byte*)(m_Record + iOffset + 0) =   (byte) nHundredths;
			*(byte*)(m_Record + iOffset + 1) = (byte) nSeconds;
			*(byte*)(m_Record + iOffset + 2) = (byte) nMinutes;
			*(byte*)(m_Record + iOffset + 3) = (byte) nHours;
		}

		public void SetSystem_DateTime(System.DateTime o, int iOffset)
		{
			// The date fills offsets 0-3 and the time 4-7, which is the layout GetSystem_DateTime
			// reads back.
			SetClarion_ClaDate((Clarion.ClaDate)o, iOffset);
			SetClarion_ClaTime((Clarion.ClaTime)o, iOffset + 4);
		}


		/// <summary>
		/// Packs the value as sign-first BCD. The sign nibble is 0 for positive or 15 for negative,
		/// followed by Precision digits with the least significant last, two nibbles per byte.
		/// </summary>
		public unsafe void SetClarion_ClaDecimal(ClaDecimal o, int iOffset)
		{
			int iDigits = o.Precision;
			// Precision / 2 + 1 bytes hold the sign and the digits; precision 5 gives 3 bytes, or
			// 6 nibbles.
			int iBytes = (iDigits >> 1) + 1;
			System.Data.SqlTypes.SqlDecimal sqd = (System.Data.SqlTypes.SqlDecimal)o;

			int[] intArray = sqd.Data;
			// Only the low 64 bits of the SqlDecimal's unscaled magnitude are used, so the digits
			// are the integer form of the value without its decimal point.
			UInt64 dData = ((UInt64)intArray[1] << 32) + (UInt64)intArray[0];

			// Need to check and extend m_arrBytes if precision larger than 32
			if(m_arrBytes.Length < iDigits + 1)
				m_arrBytes = new Byte[iDigits + 1];

			if (sqd.IsPositive)
			{
				m_arrBytes[0] = (byte)0;
			}
			else
			{
				m_arrBytes[0] = (byte)15;
			}

			// Fills digits from the right. Value 123 at precision 5 gives nibbles 0,0,0,1,2,3 and
			// bytes 0x00, 0x01, 0x23.
			for (int iDigit = iDigits; iDigit > 0; iDigit--)
			{
				m_arrBytes[iDigit] = (byte)(dData % 10);
				dData = dData / 10;
			}

			int iSize;

			iSize = 0;
			for (int iLoopDex = 0, iSteps = iBytes + iBytes; iLoopDex < iSteps; iLoopDex = iLoopDex + 2)
			{
				m_Record[iOffset + iSize] = (sbyte)((m_arrBytes[iLoopDex] << 4) + m_arrBytes[iLoopDex+1]);
				iSize = iSize + 1;
			}
		}


		/// <summary>
		/// Writes the IEEE single, then rearranges its bits in place. The sign moves from bit 31 to
		/// bit 23, the exponent byte moves to the top byte and gains 2, and the 23 mantissa bits
		/// stay. For 1.0, 0x3F800000 becomes 0x81000000. A zero pattern is left as it is.
		/// </summary>
		public unsafe void SetClarion_BFloat4(double o, int iOffset)
		{
			*(float*)(m_Record + iOffset) = (float)o;

			int iBuffer = (*(int*)(m_Record + iOffset));
			if (iBuffer == 0)
				return;

			*(int*)(m_Record + iOffset) = Convert.ToInt32((iBuffer & 0x80000000) >> 8) + (Convert.ToInt32(iBuffer & 0x7f800000) << 1) + 33554432 + Convert.ToInt32(iBuffer & 0x007fffff);

		}

		/// <summary>
		/// Zero stays all zero: the masked double is 0, BFloat4 leaves its half untouched, and the
		/// merged mantissa is 0. On a little-endian machine, offset + 4 is the high half of the
		/// eight bytes. For 1.0 the eight bytes read as 0x8100000000000000.
		/// </summary>
		public unsafe void SetClarion_BFloat8(double o, int iOffset)
		{
			*(double*)(m_Record + iOffset) = o;

			long iBuffer = (*(long*)(m_Record + iOffset));

			// The top 4 bytes take the converted single for the sign and exponent. The low 52
			// mantissa bits of the double are then shifted left 3 and merged beneath the top 9
			// bits. The mantissa bits below single precision are cleared first, so the single
			// cannot round up into the next exponent.
			SetClarion_BFloat4(BitConverter.Int64BitsToDouble(iBuffer & unchecked((long)0xFFFFFFFFE0000000)), iOffset + 4);

			*(long*)(m_Record + iOffset) = ((*(long*)(m_Record + iOffset)) & unchecked((long)0xff80000000000000)) + Convert.ToInt64((iBuffer & 0x000fffffffffffff) << 3);
		}

		/// <summary>
		/// Packs sign-last BCD: Precision digits with the most significant first, then a sign
		/// nibble of 15 for positive or 13 for negative. Value 123 at precision 5 gives nibbles
		/// 0,0,1,2,3,15 and bytes 0x00, 0x01, 0x2F.
		/// </summary>
		public unsafe void SetClarion_PDecimal(ClaDecimal o, int iOffset)
		{
			int iDigits = o.Precision;
			int iBytes = (iDigits >> 1) + 1;
			System.Data.SqlTypes.SqlDecimal sqd = (System.Data.SqlTypes.SqlDecimal)o;

			int[] intArray = sqd.Data;
			UInt64 dData = ((UInt64)intArray[1] << 32) + (UInt64)intArray[0];

			// Need to check and extend m_arrBytes if precision larger than 32
			if(m_arrBytes.Length < iDigits + 1)
				m_arrBytes = new Byte[iDigits + 1];

			if (sqd.IsPositive)
			{
				m_arrBytes[iDigits] = (byte)15;
			}
			else
			{
				m_arrBytes[iDigits] = (byte)13;
			}

			for (int iDigit = iDigits - 1; iDigit > -1; iDigit--)
			{
				m_arrBytes[iDigit] = (byte)(dData % 10);
				dData = dData / 10;
			}

			int iSize;

			iSize = 0;
			for (int iLoopDex = 0, iSteps = iBytes + iBytes; iLoopDex < iSteps; iLoopDex = iLoopDex + 2)
			{
				m_Record[iOffset + iSize] = (sbyte)((m_arrBytes[iLoopDex] << 4) + m_arrBytes[iLoopDex+1]);
				iSize = iSize + 1;
			}
		}

		/// <summary>
		/// Copies the string's record bytes into the record unless the string's own store already
		/// is this record position, in which case the bytes are already in place. An empty array is
		/// skipped because pinning its element 0 would throw.
		/// </summary>
		public unsafe void SetClarion_ClaString(ClaString o, int iOffset) 
		{
      if ((void*) o.GetUnsafeStore() != m_Record + iOffset)
			{
				// We need to write the characters after the end of this.buf to the buffer
				byte[] defByte = o.GetRecordBytes();

				if (defByte.Length > 0)
				{
					fixed (byte* ji = &(defByte[0]))
					{
						for (int i = 0, oLen = defByte.Length; i < oLen; i++)
						{
							m_Record[iOffset + i] = (sbyte)ji[i];
						}

					}
				}
			}
		}

    /// <summary>
    /// Same copy rule as SetClarion_ClaString.
    /// </summary>
    public unsafe void SetClarion_AString(ClaString o, int iOffset)
		{
			if ((void*)o.GetUnsafeStore() != m_Record + iOffset)			
			{
				// We need to write the characters after the end of this.buf to the buffer
				byte[] defByte = o.GetRecordBytes();

				if(defByte.Length > 0)
				{ 
					fixed (byte* ji = &(defByte[0])) 
					{
						for (int i = 0, oLen = defByte.Length; i < oLen; i++)
						{
							m_Record[iOffset+i] = (sbyte)ji[i];			
						}

					}
				}
			}
		}

    /// <summary>
    /// Same copy rule as SetClarion_ClaString.
    /// </summary>
    public unsafe void SetClarion_CString(ClaString o, int iOffset)
		{
      if ((void*)o.GetUnsafeStore() != m_Record + iOffset)
			{
				// We need to write the characters after the end of this.buf to the buffer
				byte[] defByte = o.GetRecordBytes();

				if(defByte.Length>0)
				{ 
					fixed (byte* ji = &(defByte[0])) 
					{
						for (int i = 0, oLen = defByte.Length; i < oLen; i++)
						{
							m_Record[iOffset+i] = (sbyte)ji[i];			
						}

					}
				}
			}
		}

    /// <summary>
    /// Same copy rule as SetClarion_ClaString.
    /// </summary>
    public unsafe void SetClarion_PString(ClaString o, int iOffset)
		{
      if ((void*)o.GetUnsafeStore() != m_Record + iOffset)
			{
				// We need to write the characters after the end of this.buf to the buffer
				byte[] defByte = o.GetRecordBytes();

				if(defByte.Length > 0)
				{ 
					fixed (byte* ji = &(defByte[0])) 
					{
						for (int i = 0, oLen = defByte.Length; i < oLen; i++)
						{
							m_Record[iOffset+i] = (sbyte)ji[i];			
						}

					}
				}
			}
		}




		/// <summary>
		/// Any nonzero int reads as true.
		/// </summary>
		public unsafe void GetSystem_Boolean(ref bool o, int iOffset)
		{
			o = (*(int*)(m_Record + iOffset) != 0);
		}

		public unsafe void GetSystem_Byte(ref byte o, int iOffset)
		{
			o = *(byte*)(m_Record + iOffset);
		}

		public unsafe void GetSystem_Int16(ref short o, int iOffset)
		{
			o = *(short*)(m_Record + iOffset);
		}

		public unsafe void GetSystem_UInt16(ref ushort o, int iOffset)
		{
			o = *(ushort*)(m_Record + iOffset);
		}

		public unsafe void GetSystem_Int32(ref int o, int iOffset)
		{
			o = *(int*)(m_Record + iOffset);
		}

		public unsafe void GetSystem_UInt32(ref uint o, int iOffset)
		{
			o = *(uint*)(m_Record + iOffset);
		}

		public unsafe void GetSystem_Int64(ref long o, int iOffset)
		{
			o = *(long*)(m_Record + iOffset);
		}

		public unsafe void GetSystem_UInt64(ref ulong o, int iOffset)
		{
			o =(ulong)(*(long*)(m_Record + iOffset));
		}

		public unsafe void GetSystem_Single(ref float o, int iOffset)
		{
			o = *(float*)(m_Record+iOffset);
		}

		public unsafe void GetSystem_Double(ref double o, int iOffset)
		{
			o = *(double*)(m_Record+iOffset);
		}

		public unsafe void GetClarion_ClaDate(ref ClaDate o, int iOffset)
		{
			// Arguments go as month (byte 1), day (byte 0), then the year rebuilt as byte 2 plus
			// byte 3 times 256.
			o = new ClaDate(Clarion.ClaDate.Date((int)(*(byte*)(m_Record + iOffset + 1)), (int)(*(byte*)(m_Record + iOffset)), (int)(*(byte*)(m_Record + iOffset + 2)) + (*(byte*)(m_Record + iOffset + 3) << 8)));
		}

		public unsafe void GetClarion_ClaTime(ref ClaTime o, int iOffset)
		{
			int nHundredths, nSeconds, nMinutes, nHours;

			nHours = (int) *(byte*)(m_Record + iOffset + 3);
			nMinutes = (int) *(byte*)(m_Record + iOffset + 2);
			nSeconds = (int) *(byte*)(m_Record + iOffset + 1);
			nHundredths = (int) *(byte*)(m_Record + iOffset);

			// Total hundredths plus 1; 01:02:03.04 gives 4 + 300 + 12000 + 360000 + 1 = 372305.
			o = new ClaTime(nHundredths + (nSeconds * 100) + (nMinutes * 100 * 60) + (nHours * 100 * 60 * 60) + 1);
		}

		public unsafe void GetSystem_DateTime(ref System.DateTime o, int iOffset)
		{
			int nYear, nMonth, nDay, nHour, nMin, nSec, nHun;

			nYear = (int) *(byte*)(m_Record + iOffset + 2) + (*(byte*)(m_Record + iOffset + 3) << 8);
			nMonth = (int) *(byte*)(m_Record + iOffset +1);
			nDay = (int) *(byte*)(m_Record + iOffset);
			nHour = (int) *(byte*)(m_Record + iOffset + 7);
			nMin = (int) *(byte*)(m_Record + iOffset + 6);
			nSec = (int) *(byte*)(m_Record + iOffset + 5);
			// Hundredths become milliseconds for the DateTime constructor, so 37 hundredths read
			// as 370 ms.
			nHun = (int) *(byte*)(m_Record + iOffset + 4) * 10;

			// A zero year becomes 1, and only then are a zero month, and under that a zero day,
			// raised to 1. An all-zero field therefore reads as 1 January of year 1. A zero month
			// or day with a nonzero year is passed on, and the DateTime constructor throws.
			if (nYear == 0)
			{
				nYear = 1;
				if (nMonth == 0)
				{
					nMonth = 1;
					if (nDay == 0)
					{
						nDay = 1;
				   }
				}
			}
			o = new System.DateTime(nYear, nMonth, nDay, nHour, nMin, nSec, nHun);

		}

		/// <summary>
		/// Reverses SetClarion_ClaDecimal. Each byte is split into its high and low nibbles, and
		/// digits 1..Precision are summed with the last one as units. The value is positive only
		/// when nibble 0 is 0, so bytes 0x00, 0x01, 0x23 at precision 5 give 123. Precision and
		/// Scale come from the passed ClaDecimal, whose value is replaced through Assign.
		/// </summary>
		public unsafe void GetClarion_ClaDecimal(ref ClaDecimal o, int iOffset)
		{
			int iDigits = o.Precision;
			int iBytes = (iDigits >> 1) + 1;
			UInt64 dTest = 1;
			UInt64 dData = 0;
			if(m_arrBytes.Length < iDigits)
				m_arrBytes = new Byte[iDigits];

			int iLoop = 0;
			for (int iLoopDex = 0, iSteps = iBytes + iBytes; iLoopDex < iSteps; iLoopDex = iLoopDex + 2)
			{
				m_arrBytes[iLoopDex] = (byte)((m_Record[iOffset + iLoop] & 240) >> 4);
				m_arrBytes[iLoopDex + 1] = (byte)((m_Record[iOffset + iLoop]) & 15);

				iLoop = iLoop + 1;
			}
			
			for(int iDigit = iDigits; iDigit > 0; iDigit--)
			{
				dData += m_arrBytes[iDigit] * dTest;
				dTest = dTest * 10;
			}

			o.Assign(
				new ClaDecimal(-1, -1, 
				new System.Data.SqlTypes.SqlDecimal(Convert.ToByte(iDigits), Convert.ToByte(o.Scale), (m_arrBytes[0] != 0 ? false : true),
				(int)(dData & 0xFFFFFFFF), (int)((dData >> 32) & 0xFFFFFFFF), 0, 0))
			);
		}

		public void GetClarion_BFloat4(ref double o, int iOffset)
		{
			o = BFloat4_float(iOffset);
		}

		/// <summary>
		/// Undoes SetClarion_BFloat4. The sign at bit 23 returns to bit 31, and 2 is taken from the
		/// top byte before it shifts down to bits 23-30. 0x81000000 becomes 0x3F800000, which is
		/// 1.0, and a zero pattern returns 0.
		/// </summary>
		public unsafe float BFloat4_float(int iOffset)
		{
			int iBuffer = (*(int*)(m_Record + iOffset));
			if (iBuffer == 0)
				return 0;

			iBuffer = (int)(((iBuffer & 0x00800000) << 8) + ((iBuffer - 0x02000000 & 0xff000000) >> 1) + (iBuffer & 0x007fffff));
			return *(float*)(&iBuffer);
		}

		public void GetClarion_BFloat8(ref double o, int iOffset)
		{
			o = BFloat8_double(iOffset);
		}

		/// <summary>
		/// The top four bytes decode as a BFloat4, and widening that to double supplies only the
		/// sign and 11-bit exponent. The 52 mantissa bits come from bits 3-54 of the eight bytes,
		/// and an all-zero field returns 0.
		/// </summary>
		public unsafe double BFloat8_double(int iOffset)
		{
			long iBuffer = (*(long*)(m_Record + iOffset));
			if(iBuffer == 0)
				return 0;

			double BFloat4Part = BFloat4_float(iOffset+4);
			iBuffer = (*(long*)(&BFloat4Part) & unchecked((long)0xfff0000000000000)) + ((iBuffer & 0x007fffffffffffff)>>3);
			return *(double*)(&iBuffer);
		}

		/// <summary>
		/// Reverses SetClarion_PDecimal: digits 0..Precision-1 form the number. The value is
		/// positive only when the nibble after them is 15, so 13 or any other sign nibble reads as
		/// negative.
		/// </summary>
		public unsafe void GetClarion_PDecimal(ref ClaDecimal o, int iOffset)
		{
			int iDigits = o.Precision;
			int iBytes = (iDigits >> 1) + 1;
			UInt64 dTest = 1;
			UInt64 dData = 0;
			if(m_arrBytes.Length < iDigits)
				m_arrBytes = new Byte[iDigits];

			int iLoop = 0;
			for (int iLoopDex = 0, iSteps = iBytes + iBytes; iLoopDex < iSteps; iLoopDex += 2)
			{
				m_arrBytes[iLoopDex] = (byte)((m_Record[iOffset + iLoop] & 240) >> 4);
				m_arrBytes[iLoopDex + 1] = (byte)((m_Record[iOffset + iLoop]) & 15);

				iLoop += 1;
			}

			for (int iDigit = iDigits - 1; iDigit > -1; iDigit--)
			{
				dData += m_arrBytes[iDigit] * dTest;
				dTest = dTest * 10;
			}

			o.Assign(new ClaDecimal(-1, -1, new System.Data.SqlTypes.SqlDecimal(Convert.ToByte(iDigits), Convert.ToByte(o.Scale), (m_arrBytes[iDigits] == 15 ? true : false), (int)(dData & 0xFFFFFFFF), (int)((dData >> 32) & 0xFFFFFFFF), 0, 0)));
		}

		/// <summary>
		/// Copies Length bytes from the record unless the string's store already is this position.
		/// Without an unmanaged store, the string first gets a byte array of that length if it has
		/// none, and the bytes go there. Otherwise they go straight into the store. The pointer
		/// writes have no bounds check, so the target must hold at least Length bytes.
		/// </summary>
		public unsafe void GetClarion_ClaString(ClaString o, int iOffset)
		{
      if ((void*)o.GetUnsafeStore() != m_Record + iOffset)
			{
				int nSize = o.Length;

    		byte* pbyUnsafeStore = o.GetUnsafeStore();

				if(pbyUnsafeStore == null)
				{
					if(!o.IsBytesDeposit())
						o.AssignBytes(new byte[nSize]);

					byte[] defByte = o.GetRecordBytes();
					if(defByte.Length > 0)
					{ 
						fixed (byte* ji = &(defByte[0])) 
						{
							for (int i = 0; i < nSize; i++)
							{
								ji[i] = (byte)m_Record[iOffset+i];			
							}
						}
					}
				}
				else
				{
					for (int i = 0; i < nSize; i++)
					{
						pbyUnsafeStore[i] = (byte)m_Record[iOffset+i];			
					}
				}
			}
		}

		/// <summary>
		/// Like GetClarion_ClaString, but always copies through the byte array, never the unmanaged
		/// store.
		/// </summary>
		public unsafe void GetClarion_AString(ClaString o, int iOffset)
		{
      if ((void*)o.GetUnsafeStore() != m_Record + iOffset)
			{
				int nSize = o.Length;

				if(!o.IsBytesDeposit())
					o.AssignBytes(new byte[nSize]);

				byte[] defByte = o.GetRecordBytes();
				if(defByte.Length>0)
				{ 
					fixed (byte* ji = &(defByte[0])) 
					{
						for (int i = 0; i < nSize; i++)
						{
							ji[i] = (byte)m_Record[iOffset+i];			
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses GetBufferSize rather than Length as the byte count; otherwise as
		/// GetClarion_AString.
		/// </summary>
		public unsafe void GetClarion_CString(ClaString o, int iOffset)
		{
      if ((void*)o.GetUnsafeStore() != m_Record + iOffset)
			{
				int nSize = o.GetBufferSize();

				if(!o.IsBytesDeposit())
					o.AssignBytes(new byte[nSize]);

				byte[] defByte = o.GetRecordBytes();
				if(defByte.Length>0)
				{ 
					fixed (byte* ji = &(defByte[0])) 
					{
						for (int i = 0; i < nSize; i++)
						{
							ji[i] = (byte)m_Record[iOffset+i];			
						}
					}
				}
			}
		}

		/// <summary>
		/// Same as GetClarion_CString.
		/// </summary>
		public unsafe void GetClarion_PString(ClaString o, int iOffset)
		{
	  if ((void*)o.GetUnsafeStore() != m_Record + iOffset)
			{ 
				int nSize = o.GetBufferSize();

				if(!o.IsBytesDeposit())
					o.AssignBytes(new byte[nSize]);

				byte[] defByte = o.GetRecordBytes();
				if(defByte.Length>0)
				{ 
					fixed (byte* ji = &(defByte[0])) 
					{
						for (int i = 0; i < nSize; i++)
						{
							ji[i] = (byte)m_Record[iOffset+i];			
						}
					}
				}
			}
		}
	

		/// <summary>
		/// One or two leading digits select a width: "6" gives 10, "12" gives 8, and an unlisted
		/// number such as 4 throws. "1" and "01" both give 8.
		/// </summary>
		private static ushort DateFieldSize(string pictureString)
		{
			ushort ret = ushort.Parse(pictureString.Substring(0,1));
	
			if ((pictureString.Length > 1) && char.IsDigit(pictureString,1))
			{
				ret = (ushort)(ret * 10 + ushort.Parse(pictureString.Substring(1,1)));
			}
			
			switch(ret)
			{
				case 3: 
					return 11;
		
				case 11: 
					return 6;

				case 13: 
				case 15: 
					return 5;
				
				case 14: 
				case 16: 
					return 7;

				case 1: 
				case 5: 
				case 7: 
				case 9: 
				case 12: 
					return 8;

				case 2: 
				case 6: 
				case 8: 
				case 10: 
					return 10;
				
				default: 
					throw new System.ArgumentException("Invalid Date Picture");
			}
		}

		/// <summary>
		/// Adds the width of an optional currency marker at curPos: '$' counts 1, and text between
		/// tildes counts its characters. "~EUR~9" adds 3 and leaves curPos at 5, on the '9'.
		/// </summary>
		public static void AdjustForCurrency(string pictureString, ref int curPos, ref ushort ret)
		{
			if (pictureString[curPos] == '$')
			{
				curPos++;
				ret++;
			}
			else if (pictureString[curPos] == '~')
			{
				// The currency text runs up to the next '~', searching after the opening one, and its
				// width is the characters between the tildes.
				int startPos = curPos;
				curPos = pictureString.IndexOf('~',startPos + 1);
				if (curPos < 0)
				{
					throw new System.ArgumentException("Invalid Numeric Picture ~ not terminated");
				}
				ret += (ushort)(curPos++ - startPos - 1);
			}
		}
		/// <summary>
		/// Parses left to right: optional currency, then a sign of '-' (adds 1) or '(' (adds 2 and
		/// needs a later ')'), then an optional fill marker. Next come the digit count, one
		/// grouping mark per three digits unless '_' turned grouping off, and a decimal point ('.'
		/// or '`' adds 1, 'v' adds nothing). Last come a trailing '-' (adds 1) or ')', then
		/// trailing currency.
		/// </summary>
		private static ushort NumericFieldSize(string pictureString)
		{
			ushort ret = 0;
			int curPos = 0;
			AdjustForCurrency(pictureString, ref curPos, ref ret);
			
			bool hasSignParenthesis = false;
			if (pictureString[curPos] == '-')
			{
				ret++;
				curPos++;
			}
			else if (pictureString[curPos] == '(')
			{
				ret += 2;
				curPos++;
				hasSignParenthesis = true;
			}
			
			bool rangeMarker = true;
			if (pictureString[curPos] == '*')
			{
				curPos++;
			}
			else if (pictureString[curPos] == '_')
			{
				curPos++;
				rangeMarker = false;
			}

			// "9" gives 9, plus (9 - 1) / 3 = 2 grouping marks, for 11 in all.
			ushort numDec = ushort.Parse(pictureString.Substring(curPos++,1));
			while ((curPos < pictureString.Length) && char.IsDigit(pictureString,curPos))
			{
				numDec = (ushort)(numDec * 10 + ushort.Parse(pictureString.Substring(curPos++,1)));
			}
			ret += numDec;
			if (rangeMarker)
			{
				ret += (ushort)((numDec-1)/3); // add number of punctuation marks
			}
			
			if (curPos < pictureString.Length)
			{
				// With grouping on, a '.' here is taken as the grouping character, so "9.2" still
				// measures 11. With "_9.2" the '.' is the decimal point, and the width is 9 + 1 =
				// 10.
				if (rangeMarker)
				{
					if ((pictureString[curPos] == '.') || (pictureString[curPos] == '-') ||
						(pictureString[curPos] == '_') || (pictureString[curPos] == ','))
					{
						curPos++;
					}
				}
				if (curPos < pictureString.Length)
				{
					bool hasDecimals = false;
					if ((pictureString[curPos] == '.') || (pictureString[curPos] == '`'))
					{
						curPos++;
						hasDecimals = true;
						ret++;
					}
					else if (pictureString[curPos] == 'v')
					{
						curPos++;
						hasDecimals = true;
					}
					if (hasDecimals)
					{
						// Decimal digits are skipped and add nothing to the width.
						while ((curPos < pictureString.Length) && char.IsDigit(pictureString,curPos))
						{
							curPos++;
						}
					}
					if (curPos < pictureString.Length)
					{
						if (pictureString[curPos] == '-')
						{
							ret++;
							curPos++;
						}
						else if (pictureString[curPos] == ')')
						{
							if (hasSignParenthesis)
							{
								curPos++;
								hasSignParenthesis = false;
							}
						}
						if (curPos < pictureString.Length)
						{
							AdjustForCurrency(pictureString, ref curPos, ref ret);
						}

					}
				}
			}
			// "(9" throws here, while "(9)" measures 2 + 9 + 2 = 13.
			if (hasSignParenthesis)
			{
				throw new System.ArgumentException("Invalid Numeric Picture No matching ) for sign");
			}
			return ret;
		}

		/// <summary>
		/// Width is the position of the closing letter, so "###-##P" gives 6. The search uses the
		/// opening letter's case, and a missing letter or one at position 0 throws.
		/// </summary>
		private static ushort PatternFieldSize(string pictureString, char endChar)
		{
			int index = pictureString.IndexOf(endChar);
			if (index <= 0)
			{
				throw new System.ArgumentException("Pattern Picture does not contain terminating " + endChar);
			}
			return (ushort)index;
		}

		/// <summary>
		/// Only the leading digits count: "12.3" gives 12.
		/// </summary>
		private static ushort ScientificFieldSize(string pictureString)
		{
			int curPos = 0;
			ushort numDec = ushort.Parse(pictureString.Substring(curPos++, 1));
			while ((curPos < pictureString.Length) && char.IsDigit(pictureString, curPos))
			{
				numDec = (ushort) (numDec * 10 + ushort.Parse(pictureString.Substring(curPos++, 1)));
			}
			return numDec;
		}

		/// <summary>
		/// A leading 0 is skipped, so "4" and "04" both give 8; numbers outside 1-6 throw.
		/// </summary>
		private static ushort TimeFieldSize(string pictureString)
		{
			ushort ret = ushort.Parse(pictureString.Substring(0, 1));
			if (ret == 0)
			{
				ret = ushort.Parse(pictureString.Substring(1, 1));
			}
			switch(ret)
			{
				case 1: 
					return 5;
		
				case 2: 
					return 4;
				
				case 3: 
					return 7;

				case 4: 
					return 8;

				case 5: 
					return 6;

				case 6: 
					return 10;
				
				default: 
					throw new System.ArgumentException("Invalid Time Picture");
			}
		}

		public static ushort FieldSize(string pictureString)
		{
			if (pictureString.Length < 2)
			{
				throw new System.ArgumentException("String Picture too small");
			}
			int offset = (pictureString[0] == '@')?1:0;
			switch(Char.ToUpper(pictureString[offset]))
			{
				case 'D': 
					return DateFieldSize(pictureString.Substring(offset+1));
		
				case 'E': 
					return ScientificFieldSize(pictureString.Substring(offset+1));

				case 'N': 
					return NumericFieldSize(pictureString.Substring(offset+1));
				
				case 'S': 
					return ushort.Parse(pictureString.Substring(offset+1));

				case 'P': 
					return PatternFieldSize(pictureString.Substring(offset+1),pictureString[offset]);

				case 'T': 
					return TimeFieldSize(pictureString.Substring(offset+1));

				case 'K': 
				case 'L': 
				case 'M': 
				case 'Q': 
				case 'R': 
				case 'O': 
				default:
					throw new ArgumentException("Unknown Picture Format");
			}
		}

		/// <summary>
		/// Byte widths of fixed-size field types; any other type gives 0.
		/// </summary>
		public static ushort FixedSize(ClarionCompilerFile.FieldType fieldType)
		{
			switch(fieldType)
			{
				case ClarionCompilerFile.FieldType.BYTE:
					return 1;
				case ClarionCompilerFile.FieldType.SHORT:
					return 2;
				case ClarionCompilerFile.FieldType.USHORT:
					return 2;
				case ClarionCompilerFile.FieldType.DATE:
					return 4;
				case ClarionCompilerFile.FieldType.TIME:
					return 4;
				case ClarionCompilerFile.FieldType.LONG:
					return 4;
				case ClarionCompilerFile.FieldType.ULONG:
					return 4;
				case ClarionCompilerFile.FieldType.SREAL:
					return 4;
				case ClarionCompilerFile.FieldType.REAL:
					return 8;
				case ClarionCompilerFile.FieldType.SBYTE:
					return 1;
				case ClarionCompilerFile.FieldType.BFLOAT4:
					return 4;
				case ClarionCompilerFile.FieldType.BFLOAT8:
					return 8;
				case ClarionCompilerFile.FieldType.SIGNED:
					return 4;
				case ClarionCompilerFile.FieldType.UNSIGNED:
					return 4;
				default:
					return  0;
			}
		}

		/// <summary>
		/// Copies all m_nSize bytes into a new managed array.
		/// </summary>
		public unsafe sbyte[] ToBytes()
		{
			sbyte[] sbArray = new sbyte[m_nSize];

			for (int i = 0;  i < m_nSize; i++)
			{
				sbArray[i] = m_Record[i];
			}

			return sbArray;
		}

		/// <summary>
		/// Copies at most m_nSize bytes. A shorter source overwrites only the leading bytes and
		/// leaves the rest of the record as it was.
		/// </summary>
		public unsafe void FromBytes(sbyte[] src)
		{
			int arrSize = src.Length;
			if (m_nSize < arrSize)
				arrSize = m_nSize;

			for (int i = 0;  i < arrSize; i++)
			{
				m_Record[i] = src[i];
			}
		}
	}
}
