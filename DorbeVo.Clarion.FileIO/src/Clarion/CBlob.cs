/*
 * Presents one memo or blob field of a CFile record as a ClaString. Plain memo fields use the
 * inherited string buffer, while blob fields send slicing, writes, file import and export, and the
 * Handle property through CFile's BlobYield, BlobTake and BlobSize calls. Slice arguments here
 * take an exclusive end, which each blob call turns into the inclusive end it passes to CFile.
 * FromFile and ToFile do not throw on failure; they report an error code through
 * Clarion.RTL.ErrData.SetFileError.
 */
using System;
using System.Text;
using System.IO;

namespace Clarion
{
    public class CBlob : ClaString
    {
        /// <summary>
        /// These are distinct powers of two, so they can be combined as bit flags.
        /// </summary>
        public const int MEMO   = 0x01;
        public const int IMAGE  = 0x02;
        public const int mBLOB  = 0x04;

        private CFile m_oFile;
        private int   m_iNum;

        /// <summary>
        /// Read from GetMemoSize once, in the constructor. ToFile uses it as the number of bytes to
        /// export.
        /// </summary>
        public int Size;
        /// <summary>
        /// When false, the slice and file methods take the inherited in-memory path. When true,
        /// they call CFile instead.
        /// </summary>
        public bool IsBlob;

        /// <summary>
        /// The base buffer starts empty. Its flag is true when the file reports the field as binary
        /// or blob. RegMemo then hands this object to the file.
        /// </summary>
        public CBlob(int iNum, CFile oFile) : base(0, oFile.IsBinary(iNum) || oFile.IsBlob(iNum))
	    {
            m_oFile = oFile;
            m_iNum = iNum;

            Size = oFile.GetMemoSize(iNum);
            IsBlob = oFile.IsBlob(iNum);

            oFile.RegMemo(this);
	    }

	    public int GetId()
	    {
            return m_iNum;
	    }

	    public CFile GetFile()
	    {
            return m_oFile;
	    }

        /// <summary>
        /// With one argument, the property is read or written at index 0.
        /// </summary>
        public object this[PROP nProp]
        {
            get { return GetProp(nProp, 0); }
            set { SetProp(nProp, 0, value); }
        }

        public object this[PROP nProp, int nIndex]
        {
            get { return GetProp(nProp, nIndex); }
            set { SetProp(nProp, nIndex, value); }
        }
        
        /// <summary>
        /// For a blob field this returns a new ClaString filled from the file, so changes to it do
        /// not reach the blob.
        /// </summary>
        public ClaString GetReferenceToSlice(int iIndexBegin, int iIndexEnd)
        {
            return GetSlice(iIndexBegin, iIndexEnd);
        }

        public ClaString GetSlice(int iIndexBegin, int iIndexEnd)
        {
            if (!IsBlob)
                return base.GetSlice(iIndexBegin, iIndexEnd);

            ClaString s = new ClaString(0, true);

            int iBytesYielded = 0;
            // The end is exclusive here but inclusive for BlobYield, so GetSlice(4, 10) requests
            // bytes 4 to 9. Only iBytesYielded bytes are copied, and a null result leaves the
            // slice empty.
            byte[] arr = (byte[])m_oFile.BlobYield(this.GetId(), iIndexBegin, iIndexEnd - 1, ref iBytesYielded);
            if (arr != null)
            {
                s.ReplaceSlice(0, iBytesYielded, arr);
            }

            return s;
        }

        public void ReplaceSlice(int iIndexBegin, int iIndexEnd, string strNewValue)
        {
            if (!IsBlob)
            {
                base.ReplaceSlice(iIndexBegin, iIndexEnd, strNewValue);
                return;
            }

            // An empty or reversed range writes nothing.
            if (iIndexBegin < iIndexEnd)
            {
                int iBytes = iIndexEnd - iIndexBegin;

                // This object's own buffer serves as staging. It is emptied, filled with iBytes
                // bytes of the new value from position 0, and those bytes are sent to BlobTake for
                // the inclusive range. For example, ReplaceSlice(5, 8, "abc") sends three bytes
                // for positions 5 to 7. Afterwards the buffer holds only that chunk.
                Length = 0;

                base.ReplaceSlice(0, iBytes, strNewValue);

                m_oFile.BlobTake(GetId(), iIndexBegin, iIndexEnd - 1, GetBytes());
            }
        }

        public void ReplaceSlice(int iIndexBegin, int iIndexEnd, byte[] arrBytes)
        {
            if (!IsBlob)
            {
                base.ReplaceSlice(iIndexBegin, iIndexEnd, arrBytes);
                return;
            }

            if (iIndexBegin < iIndexEnd)
            {
                int iBytes = iIndexEnd - iIndexBegin;

                // Uses the same staging as the string overload, but with raw bytes.
                Length = 0; // cheap clear

                base.ReplaceSlice(0, iBytes, arrBytes);

                m_oFile.BlobTake(GetId(), iIndexBegin, iIndexEnd - 1, GetBytes());
            }
        }

        public void FromFile(string fileName)
        {
            if (!IsBlob)
                return;

            Int16 iErrorCode = 0;

            if (String.IsNullOrEmpty(fileName))
                iErrorCode = (Int16)ErrorCodeEnum.NameError;
            
            // File.Exists is also false for a null or empty name, so FileNotFound replaces
            // NameError in that case.
            if (!System.IO.File.Exists(fileName))
                iErrorCode = (Int16)ErrorCodeEnum.FileNotFound;

            try
            {
                if (iErrorCode == 0)
                {
                    byte[] fileBytes = System.IO.File.ReadAllBytes(fileName);
                    // An empty source file leaves the blob unchanged and sets no error.
                    if (fileBytes.Length > 0)
                        ReplaceSlice(0, fileBytes.Length, fileBytes);
                }
            }
            catch (System.IO.PathTooLongException)
            {
                iErrorCode = (Int16)ErrorCodeEnum.NameError;
            }
            catch (System.Security.SecurityException)
            {
                iErrorCode = (Int16)ErrorCodeEnum.Access;
            }
            catch (System.UnauthorizedAccessException)
            {
                iErrorCode = (Int16)ErrorCodeEnum.Access;
            }
            catch (System.IO.IOException)
            {
                iErrorCode = (Int16)ErrorCodeEnum.DirectoryError;
            }
            catch (System.Exception)
            {
                iErrorCode = (Int16)ErrorCodeEnum.InvalidFileOperation;
            }
            finally
            {
                // Error codes are reported only here, and no exception escapes the method.
                if (iErrorCode > 0)
                    Clarion.RTL.ErrData.SetFileError(iErrorCode, fileName);
            }

        }

        public void ToFile(string fileName)
        {
            if (!IsBlob)
                return;

            // A zero Size exports nothing and creates no file.
            if (Size == 0)
                return;

            Int16 iErrorCode = 0;

            if (String.IsNullOrEmpty(fileName))
                iErrorCode = (Int16)ErrorCodeEnum.NameError;

            try
            {
                if (iErrorCode == 0)
                {
                    int iSize = 0;
                    int iBegin = 0;
                    int iDone = this.Size - 1;

                    // Requests bytes 0 to Size - 1. The array is trimmed when fewer bytes come
                    // back, and a null result writes no file and sets no error.
                    byte[] arr = (byte[])m_oFile.BlobYield(this.GetId(), iBegin, iDone, ref iSize);
                    if (arr != null)
                    {
                        if (iSize < arr.Length)
                            Array.Resize(ref arr, iSize);
                        System.IO.File.WriteAllBytes(fileName, arr);
                    }
                }
            }
            catch (System.IO.PathTooLongException)
            {
                iErrorCode = (Int16)ErrorCodeEnum.NameError;
            }
            catch (System.Security.SecurityException)
            {
                iErrorCode = (Int16)ErrorCodeEnum.Access;
            }
            catch (System.UnauthorizedAccessException)
            {
                iErrorCode = (Int16)ErrorCodeEnum.Access;
            }
            catch (System.IO.IOException)
            {
                iErrorCode = (Int16)ErrorCodeEnum.DirectoryError;
            }
            catch (System.Exception)
            {
                iErrorCode = (Int16)ErrorCodeEnum.InvalidFileOperation;
            }
            finally
            {
                if (iErrorCode > 0)
                    Clarion.RTL.ErrData.SetFileError(iErrorCode, fileName);
            }
        }

        public object GetProp(PROP nProp, int nIndex)
        {
            // Handle returns the whole blob content as a new ClaString, sized by BlobSize at the
            // time of the call rather than by Size.
            if (nProp == PROP.Handle)
            {
                int iSize = 0;
                ClaString retVal = new ClaString(0, true);

                iSize = m_oFile.BlobSize(this.GetId());

                if (iSize > 0)
                {
                    int iBytesYielded = 0;
                    byte[] arr = (byte[])m_oFile.BlobYield(this.GetId(), 0, iSize - 1, ref iBytesYielded);
                    if (arr != null)
                    {
                        retVal.ReplaceSlice(0, iBytesYielded, arr);
                    }
                }
                return retVal;
            }

            // Every other property is looked up in the file by field number and index.
            return m_oFile.GetBlobProperty(m_iNum, nProp, nIndex);
        }

        public void SetProp(PROP nProp, int nIndex, object o)
        {
            // Only string values are acted on; values of any other type are ignored.
            if (o.GetType() == typeof(string))
            {
                string str = (string)o;
                if (nProp == PROP.Handle) // replace
                {
                    // Handle writes the string's bytes to positions 0 to Length - 1 directly,
                    // without staging them in this object's buffer.
                    ClaString claStr = new ClaString(str);

                    m_oFile.BlobTake(GetId(), 0, claStr.Length - 1, claStr.GetBytes());
                    return;
                }

                m_oFile.SetBlobProperty(m_iNum, nProp, nIndex, str);
            }
        }
    }

}
