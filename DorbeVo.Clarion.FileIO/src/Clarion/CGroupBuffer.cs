using System.Collections;
using System;
using System.Data.SqlTypes;
using Clarion;
namespace Clarion
{
    /// <summary>
    /// Reads and writes typed field values at byte offsets inside a raw record buffer of m_nSize
    /// bytes. Offsets are not range-checked against m_nSize, so the caller must keep every offset
    /// plus field width inside the record.
    /// </summary>
    public class CGroupBuffer
    {
        #region Private Data Members
        /// <summary>
        /// m_htTypeNames is a list of the names of all of the types and the amount of bytes that
        /// they take up.  All types are GroupBuffer types.  Usually the names are CSharp but 
        /// some Clarion types are defined also.  You should be careful in case sensitivity.
        /// </summary>
        protected static Hashtable m_htTypeNames;
        /// <summary>
        /// This pointer is where all groups will start from.  It is a pointer to the beginning of the 
        /// record.
        /// </summary>
        unsafe protected sbyte* m_Record;
        /// <summary>
        /// This is the size of the record.
        /// </summary>
        protected int m_nSize;

        /// <summary>
        /// Scratch nibble array shared by the decimal conversions. It only grows, so one instance
        /// must not run these conversions concurrently.
        /// </summary>
        private byte[] m_arrBytes;
        #endregion

        unsafe public CGroupBuffer(sbyte* Buffer, int nSize)
        {
            m_Record = Buffer;
            m_nSize = nSize;

            // 32 nibbles covers decimals up to 31 digits without reallocating.
            m_arrBytes = new byte[32];
        }

        /// <summary>
        /// this is the static constructor for the class.  This performs the initialization of the m_htTypeNames.
        /// </summary>
        static CGroupBuffer()
        {
            m_htTypeNames = new Hashtable();
            // BOOL is stored as a 4-byte int, not the 1-byte .NET bool.
            m_htTypeNames["System.Boolean"] = 4; // sizeof(int);
            m_htTypeNames["System.Byte"] = 1;
            m_htTypeNames["System.Int16"] = 2;
            m_htTypeNames["System.Int32"] = sizeof(int);
            m_htTypeNames["System.Int64"] = sizeof(long);
            m_htTypeNames["System.UInt16"] = 2;
            m_htTypeNames["System.UInt32"] = sizeof(uint);
            m_htTypeNames["System.UInt64"] = sizeof(ulong);
            m_htTypeNames["System.Single"] = sizeof(float);
            m_htTypeNames["System.Double"] = sizeof(double);
            // A DateTime is stored as a 4-byte date followed by a 4-byte time, as in
            // SetSystem_DateTime.
            m_htTypeNames["System.DateTime"] = 8; // two longs;
            m_htTypeNames["Clarion.ClaDate"] = 4; // 4 bytes;
            m_htTypeNames["Clarion.ClaTime"] = sizeof(int);
            m_htTypeNames["BFLOAT4"] = sizeof(float); // In Clarion we have BFLOAT4;
            m_htTypeNames["BFLOAT8"] = sizeof(double); // In Clarion we have double = REAL;
        }

        /// <summary>
        /// This function just returns the size of the type as passed in, or -1 if it
        /// does not find the type name that is passed in.
        /// </summary>
        /// <param name="strTypeName">the type name to find.</param>
        /// <returns>the length of that type in bytes or -1 if not found.</returns>
        static public int GetTypeSize(string strTypeName)
        {
            // Lookup is case-sensitive and uses full .NET type names, except for the two BFLOAT
            // entries.
            if (m_htTypeNames.Contains(strTypeName))
            {
                return (int)m_htTypeNames[strTypeName];
            }
            return -1;
        }

        #region Set methods for Supported Types

        /// <summary>
        /// This function will set the bool value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void SetSystem_Boolean(bool o, int iOffset)
        {
            *(int *) (m_Record + iOffset) = Convert.ToInt32(o); //Convert because BOOL (int) will be default with o on right.
        }
        /// <summary>
        /// This function will set the byte value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void SetSystem_Byte(byte o, int iOffset)
        {
            *(byte *)(m_Record + iOffset) = o;
        }
        /// <summary>
        /// This function will set the short value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void SetSystem_Int16(short o, int iOffset)
        {
            *(short *)(m_Record + iOffset) = o;
        }
        /// <summary>
        /// This function will set the ushort value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void SetSystem_UInt16(ushort o, int iOffset)
        {
            *(ushort *)(m_Record + iOffset) = o;
        }
        /// <summary>
        /// This function will set the int value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void SetSystem_Int32(int o, int iOffset)
        {
            *(int *)(m_Record + iOffset) = o;
        }
        /// <summary>
        /// This function will set the uint value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void SetSystem_UInt32(uint o, int iOffset)
        {
            *(int *)(m_Record + iOffset) = (int)o;
        }
        /// <summary>
        /// This function will set the long value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void SetSystem_Int64(long o, int iOffset)
        {
            *(long *)(m_Record + iOffset) = o;
        }
        /// <summary>
        /// This function will set the ulong value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void SetSystem_UInt64(ulong o, int iOffset)
        {
            *(long *)(m_Record + iOffset) = unchecked((long)o);
        }
        /// <summary>
        /// This function will set the float value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void SetSystem_Single(float o, int iOffset)
        {
            *(float *)(m_Record + iOffset) = o;
        }
        /// <summary>
        /// This function will set the double value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void SetSystem_Double(double o, int iOffset)
        {
            *(double *)(m_Record + iOffset) = o;
        }
        /// <summary>
        /// This function will set the ClaDate value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void SetClarion_ClaDate(ClaDate o, int iOffset)
        {
            *(byte *)(m_Record + iOffset) = (byte)(ClaDate.Day((int)o));
            *(byte *)(m_Record + iOffset + 1) = (byte)(ClaDate.Month((int)o));
            *(byte *)(m_Record + iOffset + 2) = (byte)(ClaDate.Year((int)o) % 256);
            *(byte *)(m_Record + iOffset + 3) = (byte)(ClaDate.Year((int)o) / 256);
        }


        /// <summary>
        /// This function will set the ClaTime value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void SetClarion_ClaTime(ClaTime o, int iOffset)
        {
            // The time value is hundredths of a second since midnight plus one. Subtracting one
            // gives the plain count before it is split into parts.
            int h = 0, m = 0, s = 0, c = 0;
            ClaTime.GetTime(o.GetDataAsInt() - 1, ref h, ref m, ref s, ref c);
            byte hour, minute, second, hundredth;
            // Convert.ToByte throws OverflowException for any part above 255.
            hundredth = Convert.ToByte(c);
            second = Convert.ToByte(s);
            minute = Convert.ToByte(m);
            hour = Convert.ToByte(h);

            *(byte *)(m_Record + iOffset) = hundredth;
            *(byte *)(m_Record + iOffset + 1) = second;
            *(byte *)(m_Record + iOffset + 2) = minute;
            *(byte *)(m_Record + iOffset + 3) = hour;
        }

        /// <summary>
        /// This function will set the DateTime value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        public void SetSystem_DateTime(DateTime o, int iOffset)
        {
            // Date occupies bytes 0-3 and time bytes 4-7, matching the layout GetSystem_DateTime
            // reads back.
            SetClarion_ClaDate((ClaDate)o, iOffset);
            SetClarion_ClaTime((ClaTime)o, iOffset + 4);
        }
        /// <summary>
        /// This function will set the ClaDecimal value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void SetClarion_ClaDecimal(ClaDecimal o, int iOffset)
        {
            // Packed layout with a leading sign nibble: 0 for positive, 15 for negative, then the
            // digits, most significant first. For precision 5 and value 12345 the nibbles are
            // 0,1,2,3,4,5, written as bytes 0x01,0x23,0x45. That is 3 bytes, which equals 5/2+1.
            int intLength = o.Precision;
            int intByteLength = (intLength >> 1) + 1;
            ulong ulCurrentDigit;
            // Only the low 64 bits of the SqlDecimal mantissa are used. Digits are taken from the
            // unscaled integer, so the scale is implied by the field and not stored.
            ulong ulSummaryDigit = (ulong)((SqlDecimal)o).Data[0] + ((ulong)((SqlDecimal)o).Data[1] << 32);

            if (m_arrBytes.Length < intLength + 1)
            {
                m_arrBytes = new byte[intLength + 1];
            }

            if (((SqlDecimal)o).IsPositive)
            {
                m_arrBytes[0] = (byte)0;
            }
            else
            {
                m_arrBytes[0] = (byte)15; //1111
            }

            // Digits are filled from the least significant end, at index intLength, backwards.
            // Digits beyond the precision are dropped.
            for (int i = intLength; i > 0; i--)
            {
                ulCurrentDigit = ulSummaryDigit % 10;
                ulSummaryDigit = ulSummaryDigit / 10;
                m_arrBytes[i] = (byte)ulCurrentDigit;
            }

            // Two nibbles make one byte, high nibble first.
            for (int i = 0, j = 0; i < intByteLength + intByteLength; i += 2, j++)
            {
                m_Record[j + iOffset] = (sbyte)((m_arrBytes[i] << 4) + m_arrBytes[i + 1]);
            }
        }
        /// <summary>
        /// This function will set the BFloat4 value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void SetClarion_BFloat4(double o, int iOffset)
        {
            *(float *)(m_Record + iOffset) = (float)o;
            // Rewrites the IEEE single into the legacy layout. The sign moves from bit 31 to bit
            // 23, the 8 exponent bits move up to the top byte, 2 is added to that byte, and the 23
            // mantissa bits stay in place. For 1.0f, 0x3F800000 becomes 0x81000000.
            int v = *(int *)(m_Record + iOffset);
            // Zero is kept as all-zero bytes and is not converted.
            if (v == 0) return;
            *(int *)(m_Record + iOffset) = Convert.ToInt32((v & 0x80000000) >> 8) + Convert.ToInt32((v & 0x7f800000) << 1) + 0x02000000 + Convert.ToInt32(v & 0x7fffff);
        }
        /// <summary>
        /// This function will set the BFloat8 value given at iOffset of the record pointer that is in this class.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void SetClarion_BFloat8(double o, int iOffset)
        {
            *(double *)(m_Record + iOffset) = o;
            // The raw IEEE bits are captured before the upper half is overwritten.
            long v = *(long *)(m_Record + iOffset);
            // The upper 4 bytes take the BFLOAT4 form of the same value, which supplies the
            // converted sign and exponent. The mask below then keeps only that top byte and the
            // sign bit, and the full 52-bit double mantissa is shifted into the low 55 bits.
            // The mantissa bits below single precision are cleared first, so the float
            // conversion is exact and cannot round up into the next exponent.
            SetClarion_BFloat4(BitConverter.Int64BitsToDouble(v & unchecked((long)0xFFFFFFFFE0000000)), iOffset + 4);
            *(long *)(m_Record + iOffset) &= unchecked((long)0xFF80000000000000);
            *(long *)(m_Record + iOffset) += unchecked((long)Convert.ToUInt64((v & 0x000FFFFFFFFFFFFF) << 3));
        }

        /// <summary>
        /// Packed layout with a trailing sign nibble: digits first, then 15 for positive or 13 for
        /// negative. For precision 3 and -123 the nibbles are 1,2,3,13, written as 0x12,0x3D.
        /// </summary>
        unsafe public void SetClarion_PDecimal(ClaDecimal o, int iOffset)
        {
            int intLength = o.Precision;
            int intByteLength = (intLength >> 1) + 1;
            ulong ulCurrentDigit;
            ulong ulSummaryDigit = (ulong)((SqlDecimal)o).Data[0] + ((ulong)((SqlDecimal)o).Data[1] << 32);

            if (m_arrBytes.Length < intLength + 1)
            {
                m_arrBytes = new byte[intLength + 1];
            }

            if (((SqlDecimal)o).IsPositive)
            {
                m_arrBytes[intLength] = (byte)15;
            }
            else
            {
                m_arrBytes[intLength] = (byte)13;
            }

            // The least significant digit sits just before the sign nibble, at index intLength-1.
            for (int i = intLength - 1; i > -1; i--)
            {
                ulCurrentDigit = ulSummaryDigit % 10;
                ulSummaryDigit = ulSummaryDigit / 10;
                m_arrBytes[i] = (byte)ulCurrentDigit;
            }

            for (int i = 0, j = 0; i < intByteLength + intByteLength; i += 2, j++)
            {
                m_Record[j + iOffset] = (sbyte)((m_arrBytes[i] << 4) + m_arrBytes[i + 1]);
            }
        }

        /// <summary>
        /// When the string's store already is this spot in the record, source and target are the
        /// same bytes and nothing is copied.
        /// </summary>
        unsafe public void SetClarion_ClaString(ClaString o, int iOffset)
        {
            //note the use of GetUnsafeStore, this means we can use an IClaStringRef to 
            //point into the record buffer
            if (o.GetUnsafeStore() != m_Record + iOffset)
            {
                // The number of bytes written is the length of GetRecordBytes(), not a field width
                // taken from the record. An empty string writes nothing and leaves the record
                // bytes as they were.
                byte[] arrBytes = o.GetRecordBytes();

                if (arrBytes.Length > 0)
                {
                    fixed (byte* pRecordBytes = &arrBytes[0])
                    {

                        for (int i = 0, j = arrBytes.Length; i < j; i++)
                        {
                            m_Record[iOffset + i] = (sbyte)pRecordBytes[i];
                        }

                    }
                }
            }
        }

        unsafe public void SetClarion_AString(ClaString o, int iOffset)
        {
            //note the use of GetUnsafeStore, this means we can use an IClaStringRef to 
            //point into the record buffer
            if (o.GetUnsafeStore() != m_Record + iOffset)
            {
                byte[] arrBytes = o.GetRecordBytes();

                if (arrBytes.Length > 0)
                {
                    fixed (byte* pRecordBytes = &arrBytes[0])
                    {

                        //set using the alias buffer
                        for (int i = 0, j = arrBytes.Length; i < j; i++)
                        {
                            m_Record[iOffset + i] = (sbyte)pRecordBytes[i];
                        }

                    }
                }
            }
        }

        unsafe public void SetClarion_CString(ClaString o, int iOffset)
        {
            //note the use of GetUnsafeStore, this means we can use an IClaStringRef to 
            //point into the record buffer
            if (o.GetUnsafeStore() != m_Record + iOffset)
            {
                byte[] arrBytes = o.GetRecordBytes();

                if (arrBytes.Length > 0)
                {
                    fixed (byte* pRecordBytes = &arrBytes[0])
                    {

                        //set using the alias buffer
                        for (int i = 0, j = arrBytes.Length; i < j; i++)
                        {
                            m_Record[iOffset + i] = (sbyte)pRecordBytes[i];
                        }

                    }
                }
            }
        }
        unsafe public void SetClarion_PString(ClaString o, int iOffset)
        {
            //note the use of GetUnsafeStore, this means we can use an IClaStringRef to 
            //point into the record buffer
            if (o.GetUnsafeStore() != m_Record + iOffset)
            {
                byte[] arrBytes = o.GetRecordBytes();

                if (arrBytes.Length > 0)
                {
                    fixed (byte* pRecordBytes = &arrBytes[0])
                    {

                        //set using the alias buffer
                        for (int i = 0, j = arrBytes.Length; i < j; i++)
                        {
                            m_Record[iOffset + i] = (sbyte)pRecordBytes[i];
                        }
                    }
                }
            }
        }

        #endregion

        #region Gets for all supported types

        /// <summary>
        /// This function will get the value from  the record at iOffset into the reference value passed in.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void GetSystem_Boolean(ref bool o, int iOffset)
        {

            // Any non-zero int reads as true, not only 1.
            if (*(int *)(m_Record + iOffset) == 0)
            {
                o = false;
                return;
            }
            else
            {
                o = true;
            }
        }
        /// <summary>
        /// This function will get the value from the record at iOffset into the reference value passed in.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void GetSystem_Byte(ref byte o, int iOffset)
        {
            o = *(byte *)(m_Record + iOffset);
        }
        /// <summary>
        /// This function will get the value from the record at iOffset into the reference value passed in.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void GetSystem_Int16(ref short o, int iOffset)
        {
            o = *(short *)(m_Record + iOffset);
        }
        /// <summary>
        /// This function will get the value from the record at iOffset into the reference value passed in.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void GetSystem_UInt16(ref ushort o, int iOffset)
        {
            o = *(ushort *)(m_Record + iOffset);
        }
        /// <summary>
        /// This function will get the value from the record at iOffset into the reference value passed in.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void GetSystem_Int32(ref int o, int iOffset)
        {
            o = *(int *)(m_Record + iOffset);
        }
        /// <summary>
        /// This function will get the value from the record at iOffset into the reference value passed in.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void GetSystem_UInt32(ref uint o, int iOffset)
        {
            o = *(uint *)(m_Record + iOffset);
        }
        /// <summary>
        /// This function will get the value from the record at iOffset into the reference value passed in.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void GetSystem_Int64(ref long o, int iOffset)
        {
            o = *(long *)(m_Record + iOffset);
        }
        /// <summary>
        /// This function will get the value from the record at iOffset into the reference value passed in.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void GetSystem_UInt64(ref ulong o, int iOffset)
        {
            o = unchecked((ulong)(*(long *)(m_Record + iOffset)));
        }
        /// <summary>
        /// This function will get the value from the record at iOffset into the reference value passed in.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void GetSystem_Single(ref float o, int iOffset)
        {
            o = *(float *)(m_Record + iOffset);
        }
        /// <summary>
        /// This function will get the value from the record at iOffset into the reference value passed in.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void GetSystem_Double(ref double o, int iOffset)
        {
            o = *(double *)(m_Record + iOffset);
        }
        /// <summary>
        /// This function will get the value from the record at iOffset into the reference value passed in.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void GetClarion_ClaDate(ref ClaDate o, int iOffset)
        {
            // The bytes are day, month, year low, year high. Month is passed first, then day, then
            // year. For 2024, bytes 2 and 3 hold 232 and 7. No month is no date, 0.
            o = new ClaDate(*(byte *)(m_Record + iOffset + 1) == 0 ? 0 : ClaDate.Date(((int)*(byte *)(m_Record + iOffset + 1)),
                (int)*(byte *)(m_Record + iOffset), (int)((*(byte *)(m_Record + iOffset + 2)) + (*(byte *)(m_Record + iOffset + 3) << 8))));

        }
        /// <summary>
        /// This function will get the value from the record at iOffset into the reference value passed in.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void GetClarion_ClaTime(ref ClaTime o, int iOffset)
        {
            int hour = *(byte *)(m_Record + iOffset + 3);
            int minute = *(byte *)(m_Record + iOffset + 2);
            int second = *(byte *)(m_Record + iOffset + 1);
            int hundredth = *(byte *)(m_Record + iOffset);

            // Reverses the +1 removed on write. For example, 10:30:15.25 becomes 25 + 1500 +
            // 180000 + 3600000 + 1 = 3781526. Zero bytes are no time, 0.
            int time = hundredth + (second * 100) + (minute * 60 * 100) + (hour * 60 * 60 * 100);
            o = new ClaTime(time == 0 ? 0 : time + 1);
        }

        unsafe public void GetSystem_DateTime(ref DateTime o, int iOffset)
        {
            int year = (int)((*(byte *)(m_Record + iOffset + 2)) + (*(byte *)(m_Record + iOffset + 3) << 8));
            int month = (int)*(byte *)(m_Record + iOffset + 1);
            int day = (int)*(byte *)(m_Record + iOffset);

            int hour = (int)*(byte *)(m_Record + iOffset + 7);
            int minute = (int)*(byte *)(m_Record + iOffset + 6);
            int second = (int)*(byte *)(m_Record + iOffset + 5);
            // The stored unit is hundredths, so a value of 25 becomes 250 ms.
            int millisecond = (int)*(byte *)(m_Record + iOffset + 4) * 10;

            // An all-zero date is mapped to 1 Jan 0001 because DateTime rejects year, month or day
            // 0. The month and day are substituted only when the year is also zero.
            if (year == 0)
            {
                year = 1;
                if (month == 0)
                {
                    month = 1;
                    if (day == 0)
                    {
                        day = 1;
                    }
                }
            }

            // Throws ArgumentOutOfRangeException if any byte is outside DateTime's ranges, such as
            // month 13 or hour 24.
            o = new System.DateTime(year, month, day, hour, minute, second, millisecond);

        }
        /// <summary>
        /// This function will get the value from the record at iOffset into the reference value passed in.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>
        unsafe public void GetClarion_ClaDecimal(ref ClaDecimal o, int iOffset)
        {
            int intLength = o.Precision;
            int intByteLength = (intLength >> 1) + 1;
            ulong ulCurrentBehavior = 1;
            ulong ulSummaryDigit = 0;

            if (m_arrBytes.Length < intLength)
            {
                m_arrBytes = new byte[intLength];
            }
            // Unpacks every byte into two nibbles, so index 0 holds the sign nibble and indexes 1
            // to intLength hold the digits.
            for (int i = 0, j = intByteLength + intByteLength, k = 0; i < j; i += 2, k++)
            {
                m_arrBytes[i] = (byte)((m_Record[iOffset + k] & 0xF0) >> 4);
                m_arrBytes[i + 1] = (byte)(m_Record[iOffset + k] & 0x0F);
            }
            // Rebuilds the integer from the least significant digit up. With more than 19 digits
            // the ulong wraps.
            for (int i = intLength; i > 0; i--)
            {
                ulSummaryDigit += m_arrBytes[i] * ulCurrentBehavior;
                ulCurrentBehavior *= 10;
            }
            // The sign nibble 0 means positive, and any other value means negative. The precision
            // and scale come from the target o, so o must already describe the field.
            o.Assign(new ClaDecimal(-1, -1, new SqlDecimal(Convert.ToByte(intLength), Convert.ToByte(o.Scale), (m_arrBytes[0] == 0), (int)(ulSummaryDigit & 0xffffffff), (int)((ulSummaryDigit >> 32) & 0xffffffff), 0, 0)));
        }

        /// <summary>
        /// This function will get the bfloat4 value from the record at iOffset into the reference value passed in.
        /// </summary>
        /// <param name="o">the value to set.</param>
        /// <param name="iOffset">the offset of the value set.</param>        
        public void GetClarion_BFloat4(ref double o, int iOffset)
        {
            o = BFloat4_float(iOffset);
        }
        unsafe public float BFloat4_float(int iOffset)
        {
            int iBuffer = *(int *)(m_Record + iOffset);
            if (iBuffer == 0) return 0;
            // Moves the legacy sign from bit 23 back to bit 31.
            int iSign = (iBuffer & 0x800000) << 8;
            // Removes the 2 added to the exponent byte on write, then shifts that byte down one
            // bit into IEEE position. For 0x81000000 this gives 0x3F800000, which is 1.0f.
            iBuffer -= 0x02000000;
            int iExponent = (int)((iBuffer & 0xFF000000L) >> 1);
            int iMantissa = (iBuffer & 0x7FFFFF);
            int iBits = iSign + iExponent + iMantissa;
            return *(float *)&iBits;
        }

        public void GetClarion_BFloat8(ref double o, int iOffset)
        {
            o = BFloat8_double(iOffset);
        }

        public double BFloat8_double(int iOffset)
        {
            unsafe
            {
                long iBuffer = *(long *)(m_Record + iOffset);
                // All eight bytes zero decode as 0, which mirrors SetClarion_BFloat4 leaving zero
                // untouched.
                if (iBuffer == 0) return 0;
                double BFloat4Part = BFloat4_float(iOffset + 4);
                // The sign and 11-bit exponent are taken from the upper half decoded as a float
                // and widened to double. Only the mantissa comes from the low 55 bits, shifted
                // back down by 3.
                long iSignAndExponent = *(long *)(&BFloat4Part) & unchecked((long)0xFFF0000000000000);
                iBuffer = ((iBuffer & 0x7FFFFFFFFFFFFF) >> 3) + iSignAndExponent;
                return *(double *)&iBuffer;
            }
        }

        unsafe public void GetClarion_PDecimal(ref ClaDecimal o, int iOffset)
        {
            int intLength = o.Precision;
            int intByteLength = (intLength >> 1) + 1;
            ulong ulCurrentBehavior = 1;
            ulong ulSummaryDigit = 0;

            if (m_arrBytes.Length < intLength)
            {
                m_arrBytes = new byte[intLength];
            }
            for (int i = 0, j = intByteLength + intByteLength, k = 0; i < j; i += 2, k++)
            {
                m_arrBytes[i] = (byte)((m_Record[iOffset + k] & 0xF0) >> 4);
                m_arrBytes[i + 1] = (byte)(m_Record[iOffset + k] & 0x0F);
            }
            // Digits sit at indexes 0 to intLength-1, and the sign nibble at intLength.
            for (int i = intLength - 1; i > -1; i--)
            {
                ulSummaryDigit += m_arrBytes[i] * ulCurrentBehavior;
                ulCurrentBehavior *= 10;
            }
            // Only sign nibble 15 reads as positive, so 13 and every other value give a negative
            // number.
            o.Assign(new ClaDecimal(-1, -1, new SqlDecimal((byte)intLength, (byte)o.Scale, (m_arrBytes[intLength] == 15), (int)(ulSummaryDigit & 0xffffffff), (int)((ulSummaryDigit >> 32) & 0xffffffff), 0, 0)));
        }

        unsafe public void GetClarion_ClaString(ClaString o, int iOffset)
        {
            if (o.GetUnsafeStore() != m_Record + iOffset)
            {
                // For ClaString and AString the copy length is o.Length. CString and PString use
                // GetBufferSize() instead.
                int intLength = o.Length;

                byte *pOUnsafe = o.GetUnsafeStore();

                // A string with no external store gets a byte array of its own if it has none, and
                // the bytes go there. Otherwise they are written straight through its store
                // pointer.
                if (pOUnsafe == null)
                {
                    //doesn't point to a buffer, can just write into its arrBytes
                    if (!o.IsBytesDeposit())
                    {
                        o.AssignBytes(new byte[intLength]);
                    }

                    byte[] arrBytes = o.GetRecordBytes();

                    if (arrBytes.Length > 0)
                    {
                        fixed (byte* pBytes = &arrBytes[0])
                        {

                            for (int i = 0; i < intLength; i++)
                            {
                                pBytes[i] = (byte) m_Record[iOffset + i];
                            }

                        }
                    }
                }
                else
                {
                    //fill in the returned string, this should put all bytes into its referenced buffer
                    for (int i = 0; i < intLength; i++)
                    {
                        pOUnsafe[i] = (byte)(m_Record[iOffset + i]);
                    }
                }
            }
        }
        unsafe public void GetClarion_AString(ClaString o, int iOffset)
        {
            if (o.GetUnsafeStore() != m_Record + iOffset)
            {
                int intLength = o.Length;

                //need to create an alias buffer
                if (!o.IsBytesDeposit())
                {
                    o.AssignBytes(new byte[intLength]);
                }

                byte[] arrBytes = o.GetRecordBytes();

                if (arrBytes.Length > 0)
                {
                    fixed (byte* pBytes = &arrBytes[0])
                    {

                        //fill in the returned string
                        for (int i = 0; i < intLength; i++)
                        {
                            pBytes[i] = (byte)m_Record[iOffset + i];
                        }

                    }
                }
            }
        }
        unsafe public void GetClarion_CString(ClaString o, int iOffset)
        {
            if (o.GetUnsafeStore() != m_Record + iOffset)
            {
                int intLength = o.GetBufferSize();

                //need to create an alias buffer
                if (!o.IsBytesDeposit())
                {
                    o.AssignBytes(new byte[intLength]);
                }

                byte[] arrBytes = o.GetRecordBytes();

                if (arrBytes.Length > 0)
                {
                    fixed (byte* pBytes = &arrBytes[0])
                    {

                        //fill in the returned string
                        for (int i = 0; i < intLength; i++)
                        {
                            pBytes[i] = (byte)m_Record[iOffset + i];
                        }

                    }
                }
            }
        }
        unsafe public void GetClarion_PString(ClaString o, int iOffset)
        {
            if (o.GetUnsafeStore() != m_Record + iOffset)
            {
                int intLength = o.GetBufferSize();

                //need to create an alias buffer
                if (!o.IsBytesDeposit())
                {
                    o.AssignBytes(new byte[intLength]);
                }

                byte[] arrBytes = o.GetRecordBytes();

                if (arrBytes.Length > 0)
                {
                    fixed (byte* pBytes = &arrBytes[0])
                    {

                        //fill in the returned string
                        for (int i = 0; i < intLength; i++)
                        {
                            pBytes[i] = (byte)m_Record[iOffset + i];
                        }

                    }
                }
            }

        }
        #endregion

        #region public static functions that may be necessary to finish the implementation.
        /// <summary>
        /// This returns the size of a Date(n) picture.
        /// </summary>
        /// <param name="pictureString">the last n characters of a Date(n) picture.</param>
        /// <returns>the size of the n characters.</returns>
        private static ushort DateFieldSize(string pictureString)
        {
            // The date code is one or two digits after D. Anything following them, such as
            // separator or fill characters, is ignored. For example, "@D6" gives code 6, which is
            // 10 characters.
            ushort ret = ushort.Parse(pictureString.Substring(0, 1));
            if (pictureString.Length > 1 && Char.IsDigit(pictureString, 1))
            {
                ret = (ushort)((ret * 10) + ushort.Parse(pictureString.Substring(1, 1)));
            }
            switch (ret)
            {
                case 13: //lyyz YYMMDD    
                case 15: //Hyyz
                    return 5;
                case 11: //yydyz DD/MM/YY
                    return 6;
                case 14: //hyz YYYYMMDD  
                case 16: //Iyz
                    return 7;
                case 1: //dMyM US 
                case 5: //duMuM   
                case 7: //dyM     
                case 9: //dwMwM EUR
                case 12: //lydyz MM/DD/YY
                    return 8;
                case 2: //dMym long US
                case 6: //dMym ( uppercase M )
                case 8: //dyMy long
                case 10: //dwMwy long EUR
                    return 10;
                case 3: //yymd NATO ???
                    return 11;
                default: //x
                    throw new System.ArgumentException("Invalid Date Picture");
            }
        }

        /// <summary>
        /// This is used as a quick helper for parsing pictures.  It is used to adjust the current
        /// position of the parse where $ and ~ occur.
        /// </summary>
        /// <param name="pictureString">the picture string being parsed.</param>
        /// <param name="curPos">the current position of the picture string.</param>
        /// <param name="ret">the length of the field that is being determined.</param>
        public static void AdjustForCurrency(string pictureString, ref int curPos, ref ushort ret)
        {
            // '$' adds one character. A '~...~' currency string instead adds the characters between
            // the opening and the closing tilde to the running width, and leaves curPos just past
            // the closing tilde.
            if (pictureString[curPos] == '$')
            {
                curPos++;
                ret++;
            }
            else if (pictureString[curPos] == '~')
            {
                // The search starts just after the opening tilde at curPos.
                int start = curPos;
                curPos = pictureString.IndexOf('~', start + 1);
                if (curPos <= start)
                {
                    throw new System.ArgumentException("Invalid Numeric Picture ~ not terminated");
                }
                ret += (ushort)(curPos++ - start - 1);
            }

        }

        /// <summary>
        /// This is a helper method for the FieldSize method.  This returns the size of the field for
        /// Numeric pictures.  This also parses the picture string in the sense that it will advance 
        /// the pointer through the picture string.  
        /// ASSUMPTION: that the '@' character has been passed in and the @ as well as the n in the n-n 
        /// picture notation should have n chars taken out.
        /// </summary>
        /// <param name="pictureString">The picture string to parse.</param>
        /// <returns>the size of the field based on the picture</returns>
        private static ushort NumericFieldSize(string pictureString)
        {
            // The width counts the sign, parentheses, leading digits, grouping separators, the
            // decimal point and currency. Digits after the decimal point are skipped and not
            // counted. For "@N9" the width is 9 + (9-1)/3 = 11.
            ushort ret = 0;

            int curPos = 0;
            AdjustForCurrency(pictureString, ref curPos, ref ret);
            bool fParens = false;
            if (pictureString[curPos] == '-')
            {
                ret++;
                curPos++;
            }
            else if (pictureString[curPos] == '(')
            {
                ret += 2;
                curPos++;
                fParens = true;
            }
            // Grouping is on unless '_' appears before the digit count. '*' is consumed without
            // changing the width.
            bool fComma = true;
            if (pictureString[curPos] == '*')
            {
                curPos++;
            }
            else if (pictureString[curPos] == '_')
            {
                curPos++;
                fComma = false;
            }

            // At least one digit must follow the sign and fill markers, or ushort.Parse throws
            // FormatException.
            ushort leadLen = ushort.Parse(pictureString.Substring(curPos++, 1));
            while (curPos < pictureString.Length && Char.IsDigit(pictureString, curPos))
            {
                leadLen = (ushort)((leadLen * 10) + ushort.Parse(pictureString.Substring(curPos++, 1)));
            }
            ret += leadLen;
            // One separator for every full group of three after the first digit, so 3 digits need
            // none and 4 digits need one.
            if (fComma) ret += (ushort)((leadLen - 1) / 3);
            if (curPos < pictureString.Length)
            {
                if (fComma)
                {
                    // With grouping on, one grouping character right after the digit count is
                    // consumed here, before the decimal point check.
                    if (pictureString[curPos] == '.' ||
                        pictureString[curPos] == '-' ||
                        pictureString[curPos] == '_' ||
                        pictureString[curPos] == ',')
                        curPos++;
                }
                if (curPos < pictureString.Length)
                {
                    bool decimal_point = false;
                    if (pictureString[curPos] == '.' ||
                        pictureString[curPos] == '`')
                    {
                        curPos++;
                        decimal_point = true;
                        ret++;
                    }
                    else if (pictureString[curPos] == 'v')
                    {
                        // 'v' marks an implied decimal point, so it takes no width.
                        curPos++;
                        decimal_point = true;
                    }
                    if (decimal_point)
                    {
                        for (; curPos < pictureString.Length && Char.IsDigit(pictureString, curPos); curPos++)
                        {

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
                            // A ')' without an opening '(' is left unconsumed.
                            if (fParens)
                            {
                                curPos++;
                                fParens = false;
                            }
                        }
                        if (curPos < pictureString.Length)
                        {
                            AdjustForCurrency(pictureString, ref curPos, ref ret);
                        }
                    }
                }
            }
            // An opening '(' must be closed by ')', which is why both parentheses were counted at
            // the start.
            if (fParens)
            {
                throw new System.ArgumentException("Invalid Numeric Picture No matching ) for sign");
            }
            return ret;
        }

        /// <summary>
        /// This method gets the size of the field for Pxyz pictures.
        /// </summary>
        /// <param name="pictureString">This parameter includes only the xyz portion the is necessary for finding the size.</param>
        /// <returns>the size of this field.</returns>
        private static ushort PatternFieldSize(string pictureString, char endChar)
        {
            // The width is the number of characters before the first repeat of the opening P or p.
            // For "@P###-##P" the width is 6. A terminator at index 0 or no terminator at all
            // throws.
            int ret = pictureString.IndexOf(endChar);
            if (ret <= 0)
            {
                throw new System.ArgumentException("Pattern Picture does not contain terminating " + endChar);
            }
            return (ushort)ret;
        }

        /// <summary>
        /// This gets the size of the field from an E n type picture.
        /// </summary>
        /// <param name="pictureString">This picture includes only the n portion that is necessary to get the size.</param>
        /// <returns>The size of the field.</returns>
        private static ushort ScientificFieldSize(string pictureString)
        {
            int curChar = 0;
            // The width is just the number after E, for example 12 for "@E12.". Other characters
            // after the digits are ignored.
            ushort ret = ushort.Parse(pictureString.Substring(curChar++, 1));
            while (curChar < pictureString.Length && Char.IsDigit(pictureString, curChar))
            {
                ret = (ushort)((ret * 10) + ushort.Parse(pictureString.Substring(curChar++, 1)));
            }
            return ret;
        }

        /// <summary>
        /// Gets the size of the field from a T type picture.
        /// </summary>
        /// <param name="pictureString">This picture includes only the n part of the Tn notation.</param>
        /// <returns>The size of the field.</returns>
        private static ushort TimeFieldSize(string pictureString)
        {
            // A leading 0 is skipped, so "@T04" and "@T4" both give 8. Only one digit is read
            // after it.
            ushort ret = ushort.Parse(pictureString.Substring(0, 1));
            if (ret == 0)
            {
                ret = ushort.Parse(pictureString.Substring(1, 1));
            }
            switch (ret)
            {
                case 1: //hh:mm 
                    return 5;
                case 2: //hhmm      
                    return 4;
                case 3:
                    return 7;
                case 4: //hh:mm:ss 
                    return 8;
                case 5: //hhmmss    
                    return 6;
                case 6:
                    return 10;
                default://x
                    throw new System.ArgumentException("Invalid Time Picture");

            }
        }

        /// <summary>
        /// This gets the size of a field when given a picture.
        /// </summary>
        /// <param name="pictureString">The picture string including the @ at the beginning and the Pxyz or Nn-n.  Also valid are D, E, T and S pictures.</param>
        /// <returns>The size of the field as given by the picture.</returns>
        public static ushort FieldSize(string pictureString)
        {
            // The picture must have at least a type letter plus one more character. A leading '@'
            // is optional.
            if (pictureString.Length < 2)
            {
                throw new System.ArgumentException("String Picture too small");
            }
            int curChar = pictureString[0] == '@' ? 1 : 0; //This should be the only time that an @ is used or the @ needs to be taken out.
            switch (pictureString[curChar])
            {
                case 'D':
                case 'd':
                    return DateFieldSize(pictureString.Substring(++curChar));
                case 'E':
                case 'e':
                    return ScientificFieldSize(pictureString.Substring(++curChar));
                case 'N':
                case 'n':
                    return NumericFieldSize(pictureString.Substring(++curChar));
                case 'P':
                case 'p':
                    // The opening P or p is passed along as the terminator to look for.
                    return PatternFieldSize(pictureString.Substring(++curChar), pictureString[curChar - 1]);
                case 'S':
                case 's':
                    // The whole rest of the picture must be digits, for example "@S30" gives 30.
                    // Anything else makes ushort.Parse throw.
                    return ushort.Parse(pictureString.Substring(++curChar));
                case 'T':
                case 't':
                    return TimeFieldSize(pictureString.Substring(++curChar));
                default:
                    break;

            }
            throw new System.ArgumentException("Unknown Picture Format");
        }

        /// <summary>
        /// This method gets the size of the type FieldType passed in.  This only works for Clarion types.
        /// It will return 0 for any string type which is not a fixed size.
        /// </summary>
        /// <param name="fieldType">See FieldType for the enumeration of available types.  These are mostly Clarion types.</param>
        /// <returns>returns the size of the type.</returns>
        public static ushort FixedSize(ClarionCompilerFile.FieldType fieldType)
        {
            switch (fieldType)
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
                    // Strings, decimals and any other variable-width type give 0. Callers must
                    // size those from their own declaration.
                    return 0;
            }
        }

        /// <summary>
        /// This method will return all the data in the group as an array of bytes.  You cannot
        /// use pointers here as it will just return a copy.
        /// </summary>
        /// <returns>An array of bytes for each bit in the group buffer.</returns>
        unsafe public sbyte[] ToBytes()
        {
            // This is a snapshot copy, so later changes to the record are not reflected in the
            // array.
            sbyte[] buffer = new sbyte[m_nSize];
            for (int i = 0; i < m_nSize; i++)
            {
                buffer[i] = m_Record[i];
            }
            return buffer;
        }

        /// <summary>
        /// This is the inverse of ToBytes - It lets you set the entire contents of a CGroupBuffer from an array of sbytes
        /// </summary>
        /// <param name="src">An array of sbytes</param>
        unsafe public void FromBytes(sbyte[] src)
        {
            // Copies up to the shorter of the two lengths. A short source leaves the rest of the
            // record unchanged, and a long one is truncated.
            for (int i = 0; i < Math.Min(src.Length, m_nSize); i++)
            {
                m_Record[i] = src[i];
            }
        }
        #endregion
    }
}
