using System;
using System.IO;
using int_t = System.Int32;

namespace Clarion
{
    //======================================================
    public class CASTRegion : CASTPosition
    {
        /// <summary>
        /// Its start is CASTPosition's empty state and all its end fields are 0.
        /// </summary>
        public static readonly CASTRegion Empty = new CASTRegion();
        //---------------------------------------

        //-----------------------------------------
        // constructor
        public CASTRegion()
        {
        }

        //-----------------------------------------
        // constructor
        public CASTRegion(int_t iIndex, int_t iPosition, int_t iLine, int_t iColumn,
                          int_t iPositionEnd, int_t iLineEnd, int_t iColumnEnd, string sFile, CASTPragma Pragma)
            : base(iIndex, iPosition, iLine, iColumn, sFile, Pragma)
        {
            m_PositionEnd = iPositionEnd;
            m_LineEnd = iLineEnd;
            m_ColumnEnd = iColumnEnd;
        }

        //------------------------------------------
        // constructor
        public CASTRegion(CASTPosition oPos, int_t iPositionEnd, int_t iLineEnd,
                          int_t iColumnEnd)
            : base(oPos)
        {
            m_PositionEnd = iPositionEnd;
            m_LineEnd = iLineEnd;
            m_ColumnEnd = iColumnEnd;
        }

        //------------------------------------------
        // copy constructor
        public CASTRegion(CASTRegion oPos)
            : base(oPos)
        {
            m_PositionEnd = oPos.PositionEnd;
            m_LineEnd = oPos.LineEnd;
            m_ColumnEnd = oPos.ColumnEnd;
        }

        //------------------------------------------
        // constructor
        public CASTRegion(CASTRegion oStart, CASTRegion oEnd)
            : base(oStart)
        {
            m_PositionEnd = oEnd.PositionEnd;
            m_LineEnd = oEnd.LineEnd;
            m_ColumnEnd = oEnd.ColumnEnd;
        }
        //------------------------------------------
        // constructor

        public CASTRegion(CASTPosition oPos, CASTRegion oEnd)
            : base(oPos)
        {
            // Joins the same way as the region-pair constructor, except that the start may be a
            // bare position.
            m_PositionEnd = oEnd.PositionEnd;
            m_LineEnd = oEnd.LineEnd;
            m_ColumnEnd = oEnd.ColumnEnd;
        }

        //------------------------------------------
        public int_t LineEnd
        {
            get { return m_LineEnd; }
	        set { m_LineEnd=value; }
        }

        //------------------------------------------
        public int_t ColumnEnd
        {
            get { return m_ColumnEnd; }
	        set { m_ColumnEnd=value; }
        }

        //------------------------------------------
        public int_t PositionEnd
        {
            get { return m_PositionEnd; }
	        set { m_PositionEnd=value; }
        }

        //-----------------------------------------
        public override int CompareTo(object obj)
        {
            // Uses a soft cast, so a plain CASTPosition or any other type returns -1, just like
            // null, instead of being compared.
            CASTRegion oP = obj as CASTRegion;
            if (oP == null)
                return -1;

            if (Line != oP.Line)
                return Line.CompareTo(oP.Line);

            if (Column != oP.Column)
                return Column.CompareTo(oP.Column);

            if (LineEnd != oP.LineEnd)
                return LineEnd.CompareTo(oP.LineEnd);

            if (ColumnEnd != oP.ColumnEnd)
                return ColumnEnd.CompareTo(oP.ColumnEnd);

            if (File != null && oP.File != null && !File.Equals(oP.File, StringComparison.CurrentCultureIgnoreCase))
                return File.CompareTo(oP.File);

            return 0;
        }


        //----------------------------data--------------------
        private int_t m_PositionEnd = 0; //offset of end of statement
        private int_t m_LineEnd = 0;        // line of end of statement
        private int_t m_ColumnEnd = 0;      // column of end of statement
    }

    //======================================================
    public class CASTBodyRegion : CASTRegion
    {
        /// <summary>
        /// All start, end and body fields read as 0.
        /// </summary>
        public static readonly CASTBodyRegion Empty = new CASTBodyRegion();

        //-----------------------------------------
        // constructor
        public CASTBodyRegion()
        {
        }

        //------------------------------------------------------------
        // constructor 
        // if not used - this parameters will be same as for CASTRegion
        public CASTBodyRegion(int_t iIndex, int_t iPosition, int_t iLine, int_t iColumn,
                          int_t iPositionEnd, int_t iLineEnd, int_t iColumnEnd, string sFile, CASTPragma Pragma)
            : base(iIndex, iPosition, iLine, iColumn, iPositionEnd, iLineEnd, iColumnEnd, sFile, Pragma)
        {
            m_PositionBody = iPositionEnd;
            m_LineBody = iLineEnd;
            m_ColumnBody = iColumnEnd;
        }

        //------------------------------------------------------------
        // constructor
        public CASTBodyRegion(int_t iIndex, int_t iPosition, int_t iLine, int_t iColumn, int_t iPositionBody,
        int_t iLineBody, int_t iColumnBody, int_t iPositionEnd, int_t iLineEnd, int_t iColumnEnd, string sFile,
        CASTPragma Pragma)
            : base(iIndex, iPosition, iLine, iColumn, iPositionEnd, iLineEnd, iColumnEnd, sFile, Pragma)
        {
            m_PositionBody = iPositionBody;
            m_LineBody = iLineBody;
            m_ColumnBody = iColumnBody;
        }

        //------------------------------------------
        // copy constructor
        public CASTBodyRegion(CASTBodyRegion oPos)
            : base(oPos)
        {
            m_PositionBody = oPos.PositionBody;
            m_LineBody = oPos.LineBody;
            m_ColumnBody = oPos.ColumnBody;
        }

        //------------------------------------------
        // constructorr
        public CASTBodyRegion(CASTPosition oPos, CASTRegion oEnd)
            : base(oPos, oEnd)
        {
            // The body point is copied from oEnd's end, the same values used for this region's
            // end, so body and end coincide.
            m_PositionBody = oEnd.PositionEnd;
            m_LineBody = oEnd.LineEnd;
            m_ColumnBody = oEnd.ColumnEnd;
        }

        //-------------------------------------------------
        // property 
        public int_t LineBody
        {
            get { return m_LineBody; }
	        set { m_LineBody=value; }
        }

        //-------------------------------------------------
        // property 
        public int_t ColumnBody
        {
            get { return m_ColumnBody; }
	        set { m_ColumnBody=value; }
        }

        //-------------------------------------------------
        // property 
        public int_t PositionBody
        {
            // Body fields are not part of the inherited CompareTo, Equals or GetHashCode, so they
            // never affect sorting or equality.
            get { return m_PositionBody; }
	        set { m_PositionBody=value; }
        }

        //-------------------------data--------------------------
        private int_t m_PositionBody = 0; //offset of body of statement (after main line)
        private int_t m_LineBody = 0;        // line of body of statement (after main line)
        private int_t m_ColumnBody = 0;      // column of body of statement (after main line)
    }
}
