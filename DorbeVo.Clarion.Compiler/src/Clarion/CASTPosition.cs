using System;
using System.IO;
using int_t = System.Int32;

namespace Clarion
{
    //======================================================
    public class CASTPosition : IDisposable
    {
        public static readonly CASTPosition Empty = new CASTPosition();

        //-----------------------------------------
        // constructor
        public CASTPosition()
        {
        }

        //-----------------------------------------
        // constructor
        public CASTPosition(int_t iIndex, int_t iPosition, int_t iLine, int_t iColumn, string sFile, CASTPragma Pragma)
        {
            m_Start = CLineInfo.GetPos(iLine, sFile, Pragma);
            m_Index = iIndex;
            m_Position = iPosition;
            m_Column = iColumn;
        }

        //-----------------------------------------
        // constructor
        public CASTPosition(CASTPosition oPos)
        {
            // CLineInfo is singleton type, not required to copy
            m_Start = oPos.m_Start;
            m_Index = oPos.Index;
            m_Position = oPos.Position;
            m_Column = oPos.Column;
        }

        //-----------------------------------------
        // property
        public int_t Index
        {
            get { return m_Index; }
	        set { m_Index=value; }
        }

        //-----------------------------------------
        // property
        public int_t Line
        {
            get { return m_Start.Line; }
        }

        //-----------------------------------------
        // property
        public int_t Column
        {
            get { return m_Column; }
        }

        //-----------------------------------------
        // property
        public int_t Position
        {
            get { return m_Position; }
        }

        //-----------------------------------------
        // property
        public string File
        {
            get { return m_Start.File; }
        }

        //-----------------------------------------
        // property
        public string FileName
        {
            get { return Path.GetFileName(m_Start.File); }
        }

        //-----------------------------------------
        // property
        public CASTPragma PragmaLine
        {
            get { return m_Start.Pragma; }
        }

        //-----------------------------------------
        // property
        public bool IsHidden
        {
            get { return m_Start.Pragma.Hidden; }
        }

        //-----------------------------------------
        // property
        public int_t OrigLine
        {
            get { return m_Start.Pragma.OrigLine + Line; }
        }

        //-----------------------------------------
        // property
        public string OrigFile
        {
            get { return m_Start.Pragma.OrigFile; }
        }

        //-----------------------------------------
        // property
        public int_t UserLine
        {
            get
            {
                return OrigLine > 0 ? OrigLine : Line;
            }
        }

        //-----------------------------------------
        // property
        public string UserFile
        {
            get
            {
                // OrigFile is empty by default in CASTPragma, so positions without a file mapping
                // report their own file.
                return OrigFile != string.Empty ? OrigFile : File;
            }
        }

        //-----------------------------------------
        // property
        public string UserFileName
        {
            get { return Path.GetFileName(UserFile); }
        }

        //-----------------------------------------
        public virtual int CompareTo(object obj)
        {
            // A null argument casts to null and returns -1, which puts this position first. Order
            // is line, then column, then file. Files are only told apart at the last step: if a
            // case-insensitive test finds them different, the culture-sensitive, case-sensitive
            // String.CompareTo decides.
            CASTPosition oP = (CASTPosition)obj;
            if (oP == null)
                return -1;
            if (Line != oP.Line)
                return Line.CompareTo(oP.Line);
            if (Column != oP.Column)
                return Column.CompareTo(oP.Column);
            if (File != null && oP.File != null && !File.Equals(oP.File, StringComparison.CurrentCultureIgnoreCase))
                return File.CompareTo(oP.File);
            return 0;
        }

        //-----------------------------------------
        // object.Equals()
        public override bool Equals(object oPosIn)
        {
            // Index and Position take no part in equality, so two tokens at the same line and
            // column of the same file compare equal whatever their token index.
            CASTPosition oPos = oPosIn as CASTPosition;
            if (oPos == null)
                return false;
            if (Line != oPos.Line)
                return false;
            if (Column != oPos.Column)
                return false;
            if (!File.Equals(oPos.File, StringComparison.CurrentCultureIgnoreCase))
                return false;
            return true;
        }

        //-----------------------------------------
        // object.GetHashCode()
        public override int GetHashCode()
        {
            // Combines column, line and file name, hashing the file name without case, to match Equals.
            int iFileHash = File != null ? StringComparer.CurrentCultureIgnoreCase.GetHashCode(File) : 0;
            return m_Column.GetHashCode() + Line.GetHashCode() * 31 + iFileHash;
        }

        //-----------------------------------------
        // IDisposable.Dispose()
        public void Dispose()
        {
            // Only drops this object's link to the shared line record; the record itself stays in
            // CLineInfo's table for other positions.
            m_Start = null;
        }


        //-------------------------data-----------------------
        private int_t m_Index;//index of token in file
        private int_t m_Position;//position of token for beginning of statement
        private int_t m_Column;//column of token
        private CLineInfo m_Start = CLineInfo.Empty;
    }
}
