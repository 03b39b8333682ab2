/*
 * Provides the base behaviour for Clarion-style window controls and the drawn shapes and
 * containers built on it. Each control holds its attribute values (position, font, colour, flags,
 * USE binding), and callers read and write them by integer property ID through the indexers. The
 * indexers go to a virtual SetProperty/GetProperty chain in which each subclass calls its base
 * first and handles only the IDs the base rejected. Font, font colour and background colour are
 * inherited up the Parent chain of containers when a control has none of its own. Font metrics
 * give controls with a zero width or height a default size, and nested validator classes check
 * declared attributes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using Clarion.RefWraps;
using Clarion.Controls;
using Clarion.Controls.Reports;

namespace Clarion.Controls.Windows
{
    /// <summary>
    /// Base control. The property indexers, font and colour inheritance, default sizing and aligned
    /// or rotated text output are all shared by the subclasses below.
    /// </summary>
    public class CWinControl : IClaControl
    {
        /// <summary>
        /// Declared position and size. Draw methods in this file use only its Width and Height and
        /// draw at the origin.
        /// </summary>
        public Rectangle m_Area;
        private ClaAT m_at;
        /// <summary>
        /// Null means the control has no font of its own and inherits from its parent.
        /// GetCreClaFont fills it on the first font property write.
        /// </summary>
        private ClaFONT m_font;
        /// <summary>
        /// Null means no background colour, so FillBack paints nothing.
        /// </summary>
        protected ClaCOLOR m_color;
        /// <summary>
        /// Bit flags. HIDE reads and writes the DFhide bit here.
        /// </summary>
        private CtrlFlags m_ClaFlags;
        protected ClaAny m_Use;
        public String m_Name = "";
        private int m_nID;
        private IClaControlContainer m_Parent;
        /// <summary>
        /// Alignment and indent used by FormatOutText to place unrotated text horizontally.
        /// </summary>
        protected EStrAlign m_Align;
        protected int m_AlignIndent;
        /// <summary>
        /// Text rotation. FormatOutText divides it by 10 (integer division) to get degrees, and a
        /// value of 0 means unrotated.
        /// </summary>
        protected int m_nAngle;
        protected int m_nLayout;
        protected Boolean m_bTrn;

        public static CValidator GetValidator()
        {
            return new CSimpleValidator();
        }

        public CWinControl()
        {
        }

        //called after the controls are all created
        public virtual void Init()
        {
        }

        /// <summary>
        /// Binding to a variable, held inside a ClaAny wrapper. Reads return null when nothing has
        /// been bound.
        /// </summary>
        public Clarion.RefWraps.IClaReference USE
        {
            get
            {
                if (m_Use == null)
                {
                    return null;
                }
                return m_Use.Reference;
            }
            set
            {
                // Each assignment replaces the wrapper with a new ClaAny rather than updating the
                // existing one.
                ClaAny a = new ClaAny();
                a.Reference = value;
                m_Use = a;
            }
        }

        [ClaAttributeAttribute]
        public Boolean TRN
        {
            get
            {
                return m_bTrn;
            }
            set
            {
                m_bTrn = value;
            }
        }

        public CtrlFlags ClaFlags
        {
            get
            {
                return m_ClaFlags;
            }
            set
            {
                m_ClaFlags = value;
            }
        }

        public int ControlID
        {
            get
            {
                return m_nID;
            }
            set
            {
                m_nID = value;
            }
        }
        public IClaControlContainer Parent
        {
            get
            {
                return m_Parent;
            }
            set
            {
                m_Parent = value;
            }
        }

        /// <summary>
        /// Gives the control its own font before a font attribute is changed. If it has none, it
        /// copies the inherited font (parent's or default) into m_font, so later edits change only
        /// this control and not the parent.
        /// </summary>
        private ClaFONT GetCreClaFont()
        {
            if (m_font == null)
            {
                ClaFONT theFont = GetClaFont();

                m_font = new ClaFONT(theFont.typeface, theFont.size, theFont.color, theFont.style, theFont.charset);
            }

            return m_font;
        }

        /// <summary>
        /// Resolves the effective font: own font first, then the parent's, recursively. With no
        /// parent it returns a fresh placeholder whose size, style and charset are -1. The parent
        /// must be a CWinControlContainer or the cast throws.
        /// </summary>
        public ClaFONT GetClaFont()
        {
            if (m_font != null)
                return m_font;

            if (m_Parent != null)
                return ((CWinControlContainer)m_Parent).GetClaFont();

            return new ClaFONT("", -1, 0, -1, -1);
        }

        /// <summary>
        /// Same lookup order as GetClaFont, but returns a System.Drawing font and falls back to
        /// ClaFONT.GetDefaultFont at the root.
        /// </summary>
        public Font GetFont()
        {
            if (m_font != null)
                return m_font.GetFont();

            if (m_Parent != null)
                return ((CWinControlContainer)m_Parent).GetFont();

            return ClaFONT.GetDefaultFont();
        }

        /// <summary>
        /// Sizes a control from its display picture. It asks ClaString for the picture's minimum
        /// length and measures that many '#' characters, so a picture with minimum length 5 is
        /// sized like "#####".
        /// </summary>
        public void SetPictureDefaultSize(ref Rectangle rect, Graphics gr, String pic)
        {
            int nMinLen;
            bool bSigned;
            string strType;
            ClaString.GetPictureInfo(pic, out nMinLen, out bSigned, out strType);

            SetStringDefaultSize(ref rect, gr, new String('#', nMinLen));
        }

        /// <summary>
        /// 设定矩形长宽的初值为文本的长宽
        /// </summary>
        public void SetStringDefaultSize(ref Rectangle rect, Graphics gr, String text)
        {
            // Only dimensions left at 0 are filled in, so an explicit width or height is kept.
            if (rect.Width == 0)
            {
                SizeF extent = gr.MeasureString(text, GetFont());
                // The +1 makes up for truncating the measured width, for example 37.8 becomes 38.
                rect.Width = (int)(extent.Width) + 1;
            }
            if (rect.Height == 0)
            {
                // Height is one font line from GetAveFontSize, not the measured string height.
                rect.Height = (int)(GetAveFontSize(gr).Height) + 1;
            }
        }

        /// <summary>
        /// 依据控件窗体的比例关系设定矩形的长宽的初值
        /// </summary>
        public void SetDefaultSize(ref Rectangle rect, Graphics gr)
        {
            // Default box is 16 average characters wide and 8 lines high. Each dimension is
            // truncated before multiplying, so an average width of 7.6 gives 7 * 16 = 112.
            SizeF extent = GetAveFontSize(gr);

            if (rect.Width == 0)
            {
                rect.Width = (int)(extent.Width) * 16;
            }
            if (rect.Height == 0)
            {
                rect.Height = (int)(extent.Height) * 8;
            }
        }

        /// <summary>
        /// Returns the average character width and the line height in pixels for the effective
        /// font. With no Graphics it returns 0 by 0.
        /// </summary>
        public SizeF GetAveFontSize(Graphics gr)
        {
            SizeF extent = new SizeF(0, 0);
            if (gr == null)
                return extent;

            string[] m_cArrAlph = {
                "ABCDEFGHIJKLMNOPQRSTUVWXYZ",
                "abcdefghijklmnopqrstuvwxyz"};

            // The vertical DPI is used here; it scales the line height below.
            float m_nPixPerInchX = gr.DpiY;
            Font theFont = GetFont();

            // Side effect: the caller's Graphics is left in pixel page units after this call.
            gr.PageUnit = GraphicsUnit.Pixel;

            //近似取值
            extent = gr.MeasureString(m_cArrAlph[0] + m_cArrAlph[1], theFont);
            // 52 letters were measured (26 upper plus 26 lower case), so dividing by 52 gives the
            // average width of one letter.
            extent.Width /= 52;

            FontFamily ff = theFont.FontFamily;
            int lineSpacing = ff.GetCellAscent(theFont.Style)
                                + ff.GetCellDescent(theFont.Style);

            int designSpace = ff.GetEmHeight(theFont.Style);

            // Line height in points is (ascent + descent) / em height * point size, and * DPI / 72
            // turns points into pixels. With ascent + descent 2300, em 2048, 10 pt and 96 DPI:
            // 2300 * 10 / 2048 = 11.23 pt, and 11.23 * 96 / 72 = 14.97 px.
            extent.Height = (lineSpacing * theFont.SizeInPoints / designSpace) * m_nPixPerInchX / 72;

            return extent;
        }

        /// <summary>
        /// Font colour follows the same own, then parent, order as the font and ends at black.
        /// </summary>
        public Color GetFontColor()
        {
            if (m_font != null)
                return m_font.GetColor();

            if (m_Parent != null)
                return ((CWinControlContainer)m_Parent).GetFontColor();

            return Color.Black;
        }

        public Rectangle GetArea()
        {
            return m_Area;
        }

        /// <summary>
        /// Virtual hook for subclasses whose drawn size differs from m_Area. The base ignores the
        /// Graphics and returns m_Area.
        /// </summary>
        public virtual Rectangle GetAreaReal(Graphics gr)
        {
            return m_Area;
        }

        /// <summary>
        /// Walks up the Parent chain, starting at the parent and not at this control, and returns
        /// the first WINDOW found or null.
        /// </summary>
        public WINDOW GetWindow()
        {
            IClaControlContainer parent;
            for (parent = Parent; parent != null; parent = parent.Parent)
            {
                if (parent is WINDOW)
                    return (WINDOW)parent;
            }

            return null;
        }

        [ClaAttributeAttribute]
        public ClaAT AT
        {
            get
            {
                return m_at;
            }
            set
            {
                m_at = value;
            }
        }

        [ClaAttributeAttribute]
        public ClaFONT FONT
        {
            get
            {
                return m_font;
            }
            set
            {
                m_font = value;
            }
        }

        [ClaAttributeAttribute]
        public ClaCOLOR COLOR
        {
            get
            {
                return m_color;
            }
            set
            {
                m_color = value;
            }
        }

        [ClaAttributeAttribute]
        public String CURSOR
        {
            get { return ""; }
            set { }
        }

        [ClaAttributeAttribute]
        public int KEY
        {
            get 
            {
                return 0;
            }
            set
            {
            }
        }

        [ClaAttributeAttribute]
        public String MSG
        {
            get { return ""; }
            set { }
        }

        [ClaAttributeAttribute]
        public String HLP
        {
            get { return ""; }
            set { }
        }

        [ClaAttributeAttribute]
        public bool SKIP
        {
            get { return false; }
            set { }
        }

        [ClaAttributeAttribute]
        public bool IMM
        {
            get { return false; }
            set { }
        }

        [ClaAttributeAttribute]
        public bool REQ
        {
            get { return false; }
            set { }
        }

        [ClaAttributeAttribute]
        public bool SCROLL
        {
            get { return false; }
            set { }
        }

        [ClaAttributeAttribute]
        public int ALRT
        {
            get { return 0; }
            set { }
        }

        [ClaAttributeAttribute]
        public CDragDropSign DRAGID
        {
            get { return null; }
            set { }
        }

        [ClaAttributeAttribute]
        public CDragDropSign DROPID
        {
            get { return null; }
            set { }
        }

        [ClaAttributeAttribute]
        public String TIP
        {
            get { return ""; }
            set { }
        }

        /// <summary>
        /// Stored as the DFhide bit in ClaFlags; the other flag bits are left unchanged.
        /// </summary>
        [ClaAttributeAttribute]
        public bool HIDE
        {
            get
            {
                if ((ClaFlags & CtrlFlags.DFhide) == CtrlFlags.DFhide)
                    return true;

                return false;
            }
            set
            {
                if (value)
                    ClaFlags |= CtrlFlags.DFhide;
                else
                    ClaFlags &= ~CtrlFlags.DFhide;
            }
        }

        [ClaAttributeAttribute]
        public bool DISABLE
        {
            get { return false; }
            set { }
        }

        [ClaAttributeAttribute]
        public int LAYOUT
        {
            get
            {
                return m_nLayout;
            }
            set
            {
                m_nLayout = value;
            }
        }

        [ClaAttributeAttribute]
        public bool FULL
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Indexed form. For use, at and font it moves to the enum member idx - 1 places after
        /// prop, so index 1 is the property itself and index 2 the next member. Other properties
        /// are rejected with false.
        /// </summary>
        protected virtual bool SetProperty(EProp prop, int idx, object val)
        {
            switch (prop)
            {
                case EProp.use:
                case EProp.at:
                case EProp.font:
                    return SetProperty(prop + idx - 1, val);
            }

            return false;
        }

        /// <summary>
        /// Returns true when this class handled prop. Overrides call this first and look at the ID
        /// themselves only when it returns false.
        /// </summary>
        protected virtual bool SetProperty(EProp prop, object val)
        {
            switch (prop)
            {
                case EProp.use:
                    {
                        // A value that is not an IClaReference is ignored but still reported as
                        // handled.
                        if (val is Clarion.RefWraps.IClaReference)
                        {
                            USE = (Clarion.RefWraps.IClaReference)val;
                        }
                    }
                    break;
                case EProp.feq:
                    {
                        IClaControl theCtrl;
                        int val1 = RTLSupport.CastObjectToInt(val);

                        // Field equate change: the new ID is taken only if no control in the
                        // owning window already uses it, so IDs stay unique. A taken ID is
                        // silently ignored.
                        if (val1 != ControlID)
                        {
                            theCtrl = (GetWindow()).FindByID(val1);
                            if (theCtrl == null)
                                ControlID = val1;
                        }
                    }
                    break;
                case EProp.font:
                    {
                        // Every font sub-property write goes through GetCreClaFont, so it changes
                        // this control's own copy and never the parent's font.
                        ClaFONT theFont = GetCreClaFont();
                        String val1 = RTLSupport.CastObjectToString(val);

                        theFont.typeface  = val1;
                    }
                    break;
                case EProp.fontsize:
                    {
                        ClaFONT theFont = GetCreClaFont();
                        int val1 = RTLSupport.CastObjectToInt(val);

                        theFont.size = val1;
                    }
                    break;
                case EProp.fontstyle:
                    {
                        ClaFONT theFont = GetCreClaFont();
                        int val1 = RTLSupport.CastObjectToInt(val);

                        theFont.style = val1;
                    }
                    break;
                case EProp.fontcolor:
                    {
                        ClaFONT theFont = GetCreClaFont();
                        int val1 = RTLSupport.CastObjectToInt(val);

                        theFont.color = val1;
                    }
                    break;
                case EProp.fontcharset:
                    {
                        ClaFONT theFont = GetCreClaFont();
                        int val1 = RTLSupport.CastObjectToInt(val);

                        theFont.charset = val1;
                    }
                    break;
                case EProp.at:
                case EProp.ypos:
                case EProp.width:
                case EProp.height:
                    {
                        int val1 = RTLSupport.CastObjectToInt(val);
                        int[] val2 = new int[4];
                        for (int i = 0; i < 4; ++i)
                            val2[i] = -1;

                        // Index arithmetic treats at, ypos, width and height as four consecutive
                        // enum members (0 to 3).
                        val2[prop - EProp.at] = val1;
                    }
                    break;
                case EProp.hide:
                    {
                        int val1 = RTLSupport.CastObjectToInt(val);

                        HIDE = (val1 != 0);
                    }
                    break;
                case EProp.color:
                    {
                        int val1 = RTLSupport.CastObjectToInt(val);
                        // Only the first colour component is set; the other two are passed as -1.
                        COLOR = new ClaCOLOR(val1, -1, -1);
                    }
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Indexed read, mapped like the indexed SetProperty. For any other property it returns an
        /// empty string instead of failing.
        /// </summary>
        protected virtual object GetProperty(EProp prop, int idx)
        {
            switch (prop)
            {
                case EProp.use:
                case EProp.at:
                case EProp.font:
                    return GetProperty(prop + idx - 1);
            }

            return ("");
        }

        protected virtual object GetProperty(EProp prop)
        {
            switch (prop)
            {
                case EProp.use:
                    {
                        // An unbound USE reads as an empty string.
                        if (USE != null)
                            return USE.Value;

                        return ("");
                    }
                case EProp.feq:
                    {
                        return ControlID;
                    }
                // Font reads use the effective (possibly inherited) font, so they report what the
                // control draws with even when it has no font of its own.
                case EProp.font:
                    {
                        return GetClaFont().typeface;
                    }
                case EProp.fontsize:
                    {
                        return GetClaFont().size;
                    }
                case EProp.fontstyle:
                    {
                        return GetClaFont().style;
                    }
                case EProp.fontcolor:
                    {
                        return GetClaFont().color;
                    }
                case EProp.fontcharset:
                    {
                        return GetClaFont().charset;
                    }
                case EProp.at:
                case EProp.ypos:
                case EProp.width:
                case EProp.height:
                    {
                        int[] val2 = new int[4];
                        for (int i = 0; i < 4; ++i)
                            val2[i] = -1;

                        return val2[prop - EProp.at];
                    }
                case EProp.hide:
                    {
                        return (HIDE) ? 1 : 0;
                    }
                case EProp.color:
                    {
                        // With no COLOR set this returns -1.
                        if (COLOR != null)
                            return COLOR.color;

                        return -1;
                    }
            }

            return ("");
        }

        /// <summary>
        /// Property access by numeric ID, cast to EProp. The virtual GetProperty/SetProperty chain
        /// sends it to the most derived handler. An unknown ID reads as "" and its write is
        /// ignored.
        /// </summary>
        public virtual Object this[int propID]
        {
            get { return GetProperty((EProp)propID);}
            set { SetProperty((EProp)propID, value); }
        }

        public virtual Object this[int propID, int index]
        {
            get { return GetProperty((EProp)propID, index); }
            set { SetProperty((EProp)propID, index, value); }
        }

        /// <summary>
        /// Base controls draw nothing and return false. Subclasses that render override this and
        /// return true.
        /// </summary>
        public virtual Boolean Draw(ClaGraphics gr) {
            return false;
        }

        /// <summary>
        /// Draws one string inside area using the control's font, font colour, background,
        /// alignment and rotation. Unrotated text is placed by m_Align. Rotated text is centred in
        /// the area and clipped to it.
        /// </summary>
        protected void FormatOutText(Graphics gr ,
            String strText ,
            Rectangle area ,
            int color ,
            int fmtstyle ) {
            Font theFont = GetFont();
            PointF innerPt;
            innerPt = new PointF(0, 0);
            innerPt.Y = area.Top;
            SizeF stringSize = gr.MeasureString(strText, theFont);
            int nLen = strText.Length;
            Boolean rotated = false;
            Region oldClipRegion = gr.Clip;

            // Empty text skips alignment and rotation and starts at area.Left.
            if (nLen != 0)
            {
                if (m_nAngle == 0)
                {
                    switch (m_Align) {
                        case EStrAlign.AL_LEFT :
                            innerPt.X = area.Left + m_AlignIndent;
                            // A zero-width area is widened to the text width so the layout
                            // rectangle below is not empty.
                            if (area.Right == area.Left) {
                                area.Width = (int)stringSize.Width;
                            }
                            break;
                        case EStrAlign.AL_CENTER :
                            // Centres the text between Left and Right. With Left 10, Right 110 and
                            // width 40: (120 - 40) / 2 = 40, so the text spans 40 to 80 around the
                            // midpoint 60.
                            innerPt.X = ((area.Right + area.Left) - stringSize.Width) / 2f + m_AlignIndent;
                            break;
                        case EStrAlign.AL_RIGHT :
                            // Right edge of the text sits m_AlignIndent inside area.Right. With
                            // Right 110, width 40 and indent 5, X = 65.
                            innerPt.X = area.Right - stringSize.Width - m_AlignIndent;
                            break;
                        case EStrAlign.AL_DECIMAL:
                            {
                                // Decimal alignment lines up the integer part: for "12.50" only
                                // "12" is measured, so the decimal point falls at area.Right minus
                                // the indent. A string with no point is measured whole. A leading
                                // point gives index 0, which is also turned into the full length.
                                int nValPartEnd = GetIntPart(strText, '.');
                                if (nValPartEnd == 0)
                                    nValPartEnd = nLen;

                                SizeF stringInt = gr.MeasureString(strText.Substring(0, nValPartEnd), theFont);
                                innerPt.X = area.Right - stringInt.Width - m_AlignIndent;
                            }
                            break;
                        default :
                            innerPt.X = area.Left;
                            break;
                    }
                }
                else
                {
                    
                    rotated = true;
                    float nWidth = stringSize.Width;
                    if (area.Width != 0)
                        nWidth = area.Width;

                    RectangleF stringArea = new RectangleF(area.Left, innerPt.Y, nWidth, area.Height);
                    // The background is filled before the transform is applied, so it stays an
                    // unrotated rectangle over the area.
                    FillBack(gr, stringArea, stringSize);

                    // The clip keeps rotated text inside the area. The old clip was saved above
                    // and is restored after drawing.
                    gr.Clip = new Region(stringArea);

                    // The text is placed centred on the origin, rotated there, and then the
                    // appended translation moves the origin to the area's centre. A stored angle
                    // of 900 gives RotateTransform(270).
                    innerPt = new PointF(-stringSize.Width / 2, -stringSize.Height / 2);
                    gr.RotateTransform(360-(m_nAngle/10));
                    gr.TranslateTransform(area.X + area.Width / 2, area.Y + area.Height / 2, MatrixOrder.Append);
                }
            }
            else
            {
                innerPt.X = area.Left;
            }
            
            // The layout width is the area width when it is set, otherwise the measured text
            // width. The height is always the measured text height.
            float nWid1 = stringSize.Width;
            if (area.Width != 0)
                nWid1 = area.Width;

            float nHeight = stringSize.Height;
            RectangleF strFormat = new RectangleF(innerPt.X, innerPt.Y, nWid1, nHeight);

            if (!rotated)
                FillBack(gr, strFormat, stringSize);

            gr.DrawString(strText, theFont, new SolidBrush(GetFontColor()), 
                strFormat);

            if (rotated)
            {
                // Puts the Graphics back to the identity transform, which also drops any transform
                // it had before this call.
                gr.ResetTransform();
                gr.Clip = oldClipRegion;
            }
        }

        private void FillBack(Graphics gr, RectangleF area, SizeF extent)
        {
            if (m_color == null)
                return;

            Color backgroundColor = ClaCOLOR.GetColor(m_color.color);
            gr.FillRectangle(new SolidBrush(backgroundColor), area);
        }

        /// <summary>
        /// Returns the index of ptChr in str, or the string length when it is absent.
        /// </summary>
        private int GetIntPart(string str, char ptChr)
        {
            int nValPartEnd = str.IndexOf(ptChr);
            if (nValPartEnd == -1)
                nValPartEnd = str.Length;

            return nValPartEnd;
        }

        /// <summary>
        /// Validator for a control declaration. Validate reports only a RADIO whose parent
        /// declaration is not an OPTION, and returns null when there is nothing to report.
        /// </summary>
        public class CSimpleValidator: CValidator
        {
            private Type m_Type;
            public void SetType(Type ctrltp) { m_Type = ctrltp; }

            public override Type ControlType
            {
                get { return m_Type; }
            }

            public override CValidateResult[] Validate()
            {
                if (ControlType == typeof(RADIO))
                {
                    if (Parent.ControlType != typeof(OPTION))
                    { 
                        CValidateResult res = new CValidateResult();
                        CValidateResult[] reparr = new CValidateResult[1];
                        res.AttrCol = m_Col;
                        res.AttrLine = m_Line;
                        string msg1;
                        res.Message = CErr.GetStr(ErrorMsg.MSG_RADIOMustInOPTION, out msg1);
                        res.Code = msg1;
                        reparr[0] = res;
                        return reparr;
                    }
                }

                return null;
            }

            /// <summary>
            /// Returns an error positioned at the declaration when neither a USE nor a CNT
            /// attribute is present, otherwise null.
            /// </summary>
            public CValidateResult USENeeded()
            {
                CValidateResult res = null;
                ClaAttribute attrUSE = FindAttr("USE");
                ClaAttribute attrCNT = FindAttr("CNT");

                if (attrUSE == null && attrCNT == null)
                {
                    res = new CValidateResult();
                    res.AttrCol = m_Col;
                    res.AttrLine = m_Line;
                    string msg1;
                    res.Message = CErr.GetStr(ErrorMsg.MSG_UseMust, out msg1);
                    res.Code = msg1;
                }

                return res;
            }

            /// <summary>
            /// Allows at most one of LEFT, RIGHT, CENTER or DECIMAL. The first one is accepted, and
            /// the error points at the line and column of the second one found.
            /// </summary>
            public CValidateResult SingleAlign()
            {
                CValidateResult res = null;
                bool bAlignOccur = false;
                foreach (ClaAttribute attr in m_Attrs)
                {
                    switch (attr.Name)
                    {
                        case "LEFT":
                        case "RIGHT":
                        case "CENTER":
                        case "DECIMAL":
                            if (bAlignOccur)
                            {
                                res = new CValidateResult();
                                res.AttrLine = attr.Line;
                                res.AttrCol = attr.Col;
                                string msg1;
                                res.Message = CErr.GetStr(ErrorMsg.MSG_SingleAlign, out msg1);
                                res.Code = msg1;

                                return res;
                            }

                            bAlignOccur = true;
                            break;
                    }
                }
                
                return res;
            }
        }
    }

    /// <summary>
    /// Adds a line width for controls drawn with a pen.
    /// </summary>
    public class CWinGraphicControl : CWinControl
    {
        private float m_nLineWidth = 0;

        [ClaAttributeAttribute]
        public float LINEWIDTH
        {
            get
            {
                return m_nLineWidth;
            }
            set
            {
                m_nLineWidth = value;
            }
        }

        private Color GetColor()
        {
            if (m_color != null)
            {
                return ClaCOLOR.GetColor(m_color.color);
            }

            return Color.Black;
        }

        /// <summary>
        /// A width of 0 or below means a 1-pixel line. Otherwise the width is scaled by 100 so two
        /// decimal places survive the integer AtToPixelX conversion, for example 1.5 becomes
        /// AtToPixelX(150) / 100.
        /// </summary>
        private float GetLineWidth()
        {
            if (m_nLineWidth <= 0)
                return 1;

            return GetWindow().AtToPixelX((int)(100 * m_nLineWidth)) / 100;
        }

        public Pen GetPen()
        {
            // The Pen constructor without a width gives the default 1-unit pen.
            if (m_nLineWidth <= 0)
                return new Pen(GetColor());
            return new Pen(GetColor(), GetLineWidth());
        }

        protected override bool SetProperty(EProp prop, object val)
        {
            bool ret = base.SetProperty (prop, val);
            if (!ret)
            {
                // Runs only for IDs the base rejected, and the value is converted to int before
                // the ID is checked.
                int intVal = RTLSupport.CastObjectToInt(val);
                switch (prop)
                {
                    case EProp.layout:
                        {
                            LAYOUT = intVal;
                        }
                        break;
                    case EProp.linewidth:
                        {
                            LINEWIDTH = intVal;
                        }
                        break;
                    default:
                            return false;
                }
            }

            return true;
        }

        protected override object GetProperty(EProp prop)
        {
            switch (prop)
            {
                case EProp.layout:
                    return LAYOUT;
                case EProp.linewidth:
                    return LINEWIDTH;
            }

            return ( base.GetProperty(prop) );
        }
    };

    /// <summary>
    /// Adds a fill colour. -1, the initial value, means the shape is left unfilled.
    /// </summary>
    public class CWinShapeControl : CWinGraphicControl
    {
        int m_nFill = -1;

        [ClaAttributeAttribute]
        public int FILL
        {
            get
            {
                return m_nFill;
            }
            set
            {
                m_nFill = value;
            }
        }

        /// <summary>
        /// Null means no fill, so callers must check before filling. Otherwise a new brush is made
        /// from the colour each call.
        /// </summary>
        public Brush GetFillBrush()
        {
            if (m_nFill == -1)
                return null;

            return new SolidBrush(ClaCOLOR.GetColor(m_nFill));
        }

        protected override bool SetProperty(EProp prop, object val)
        {
            bool ret = base.SetProperty (prop, val);
            if (!ret)
            {
                int intVal;
                switch (prop)
                {
                    case EProp.fill:
                        {
                            intVal = RTLSupport.CastObjectToInt(val);
                            FILL = intVal;
                        }
                        break;
                    default:
                            return false;
                }
            }

            return true;
        }

        protected override object GetProperty(EProp prop)
        {
            switch (prop)
            {
                case EProp.fill:
                    return FILL;
            }

            return ( base.GetProperty(prop) );
        }
    };

    /// <summary>
    /// Control that owns child controls. It forwards Init to them, clears its drawing surface to an
    /// inherited background colour, and gives access to child properties by field equate.
    /// </summary>
    public class CWinControlContainer: CWinControl, IClaControlContainer
    {
        private ClaControlCollection m_Ctrls;

        public static CValidator GetValidator()
        {
            return new CContainerValidator();
        }

        public CMetaGraphics GetTargetGraphics()
        {
            return null;
        }

        /// <summary>
        /// Created on first access with this container as owner, so an empty container has no
        /// collection until it is asked for.
        /// </summary>
        public ClaControlCollection ClaControls
        {
            get
            {
                if (m_Ctrls == null)
                {
                    m_Ctrls = new ClaControlCollection(this);
                }
                return m_Ctrls;
            }
        }

        public IClaControl FindByID(int nID)
        {
            return ClaControls.FindByID(nID);
        }

        /// <summary>
        /// Matches the exact runtime type only, not subclasses, and returns the first match in
        /// collection order or null.
        /// </summary>
        public CWinControl FindByType(System.Type tp)
        {
            foreach (CWinControl ctrl in ClaControls)
            {
                if (ctrl.GetType() == tp)
                {
                    return ctrl;
                }
            }

            return null;
        }

        //called after the controls are all created
        public override void Init()
        {
            // Each child's Init runs, and nested containers recurse through this same override.
            foreach (CWinControl ctrl in ClaControls)
            {
                ctrl.Init();
            }
        }

        /// <summary>
        /// Clears the whole surface to the nearest colour the device can show. Nothing is cleared
        /// when no background colour is found up the chain (Color.Empty).
        /// </summary>
        public override bool Draw(ClaGraphics gr)
        {
            Color bkgcolor = GetBKGColor();
            Color drawColor = gr.m_Graphics.GetNearestColor(bkgcolor);
            if (bkgcolor != Color.Empty)
                gr.m_Graphics.Clear(drawColor);

            return true;
        }

        /// <summary>
        /// Own COLOR first, then the parent container's, recursively. Color.Empty at the root means
        /// none is set anywhere.
        /// </summary>
        private Color GetBKGColor()
        {
            if (m_color != null)
            {
                return ClaCOLOR.GetColor(m_color.color);
            }

            if (Parent != null)
                return ((CWinControlContainer)Parent).GetBKGColor();

            return Color.Empty;
        }

        protected override bool SetProperty(EProp prop, object val)
        {
            bool ret = base.SetProperty (prop, val);
            if (!ret)
            {
                int intVal = 0;
                try
                {
                    // A value that cannot be converted leaves intVal at 0 instead of throwing.
                    intVal = RTLSupport.CastObjectToInt(val);
                }
                catch (Exception)
                {
                }
                switch (prop)
                {
                    case EProp.minwidth:
                        // Minimum and maximum sizes are stored in pixels, converted through the
                        // owning window, so a WINDOW ancestor must exist.
                        m_minwidth = GetWindow().AtToPixelX(intVal);
                        break;
                    case EProp.maxwidth:
                        m_maxwidth = GetWindow().AtToPixelX(intVal);
                        break;
                    case EProp.minheight:
                        m_minheight = GetWindow().AtToPixelY(intVal);
                        break;
                    case EProp.maxheight:
                        m_maxheight = GetWindow().AtToPixelY(intVal);
                        break;
                    default:
                        return false;
                }
            }

            return true;
        }

        protected override object GetProperty(EProp prop)
        {
            int val = 0;
            switch (prop)
            {
                case EProp.minwidth:
                case EProp.minheight:
                case EProp.maxwidth:
                case EProp.maxheight:
                    return val;
            }

            return base.GetProperty(prop);
        }

        /// <summary>
        /// Reads or writes a property on a child found by field equate. A negative index uses the
        /// non-indexed property. For an unknown ID the read returns "" and the write does nothing.
        /// </summary>
        public Object this[int nFeq, int propID, int index]
        {
            get
            {
                IClaControl ctrl = FindByID(nFeq);

                if (ctrl != null)
                {
                    if (index < 0)
                        return ctrl[propID];
                    else
                        return ctrl[propID, index];
                }

                return "";
            }
            set
            {
                IClaControl ctrl = FindByID(nFeq);

                if (ctrl != null)
                {
                    if (index < 0)
                        ctrl[propID] = value;
                    else
                        ctrl[propID, index] = value;
                }
            }
        }

        private int m_maxx;
        private int m_maxy;
        private int m_maxheight;
        private int m_minheight;
        private int m_maxwidth;
        private int m_minwidth;
        private CMetaGraphics m_UserGraphics;

        /// <summary>
        /// Validates a container by collecting the results of every child validator. It always
        /// returns an array, empty when nothing was reported, and skips children that returned
        /// null.
        /// </summary>
        public class CContainerValidator : CSimpleValidator
        {
            public override CValidateResult[] Validate()
            {
                ArrayList resList = new ArrayList();

                foreach (CValidator cab in this.Controls)
                {
                    CValidateResult[] reps = cab.Validate();
                    if (reps != null)
                    {
                        foreach (CValidateResult report in reps)
                        {
                            resList.Add(report);
                        }
                    }
                }
                return (CValidateResult[])resList.ToArray(typeof(CValidateResult));
            }
        }
    };


    /// <summary>
    /// Rectangle shape, drawn with square or rounded corners.
    /// </summary>
    public class BOX : CWinShapeControl
    {
        public static CValidator GetValidator()
        {
            // The list gives the declaration keyword and the attributes a BOX accepts.
            CGenericValidator val = new CGenericValidator(typeof(BOX), false,
                new Object[]{"BOX","AT","USE","DISABLE","COLOR","FILL","ROUND","FULL","SCROLL","HIDE","LINEWIDTH","LAYOUT"});
            return val;
        }

        bool m_bRound;

        [ClaAttributeAttribute]
        public bool ROUND
        {
            get
            {
                return m_bRound;
            }
            set
            {
                m_bRound = value;
            }
        }

        public override Boolean Draw(ClaGraphics cgr)
        {
            Graphics gr = cgr.m_Graphics;
            if (m_bRound)
            {
                DrawRoundRect(gr);
                return true;
            }

            // The box is drawn at the origin of the surface with the declared size, and zero
            // dimensions get the 16-by-8 average-character default.
            Rectangle area = m_Area;
            area.X = 0;
            area.Y = 0;
            SetDefaultSize(ref area, gr);

            gr.DrawRectangle(GetPen(), area);

            Brush fill = GetFillBrush();

            if (fill != null)
                gr.FillRectangle(fill, area);
            
            return true;
       }

        private void DrawRoundRect(Graphics gr)
        {
            Rectangle area = m_Area;
            area.X = 0;
            area.Y = 0;
            SetDefaultSize(ref area, gr);

            DrawRoundRect(gr, area, GetPen(), GetFillBrush());
        }

        /// <summary>
        /// Builds a closed outline with a fixed 10-pixel corner radius whatever the area size. It
        /// goes clockwise: top edge, top-right arc from -90 degrees, right edge, then the bottom
        /// and left corners. For area 0,0,100,50 the top edge runs from (10,0) to (90,0) and the
        /// first arc sits in (80,0,20,20).
        /// </summary>
        public static void DrawRoundRect(Graphics gr, Rectangle area, Pen pen, Brush fill)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddLine(new Point(area.Left+10, area.Top), new Point(area.Right-10, area.Top));

            Rectangle arcrect = new Rectangle(
                area.Right-20, 
                area.Top, 
                20, 20);

            path.AddArc(arcrect, -90, 90);

            path.AddLine(new Point(area.Right, area.Top+10), new Point(area.Right, area.Bottom-10));

            arcrect = new Rectangle(
                area.Right-20, 
                area.Bottom-20, 
                20, 20);

            path.AddArc(arcrect, 0, 90);

            path.AddLine(new Point(area.Right-10, area.Bottom), new Point(area.Left+10, area.Bottom));

            arcrect = new Rectangle(
                area.Left, 
                area.Bottom-20, 
                20, 20);

            path.AddArc(arcrect, 90, 90);

            path.AddLine(new Point(area.Left, area.Bottom-10), new Point(area.Left, area.Top+10));

            arcrect = new Rectangle(
                area.Left, 
                area.Top, 
                20, 20);

            path.AddArc(arcrect, 180, 90);

            // Round joins smooth the places where the lines meet the arcs. The pen belongs to the
            // caller, so its old join is put back afterwards.
            LineJoin oldValue = pen.LineJoin;
            pen.LineJoin = LineJoin.Round;
            gr.DrawPath(pen, path);
            if (fill != null)
                gr.FillPath(fill, path);

            pen.LineJoin = oldValue;
            return;
        }

        protected override bool SetProperty(EProp prop, object val)
        {
            bool ret = base.SetProperty(prop, val);
            if (!ret)
            {
                int intVal;
                switch (prop)
                {
                    case EProp.round :
                            intVal = RTLSupport.CastObjectToInt(val);
                            // Any non-zero value turns rounding on; reads return 1 or 0.
                            ROUND = (intVal != 0);
                            break;
                    default : 
                            return false;
                }
            }

            return true;
        }

        protected override object GetProperty(EProp prop)
        {
            switch (prop)
            {
                case EProp.round :
                    return (ROUND) ? 1 : 0;
            }

            return base.GetProperty(prop);
        }
    }

    public class ELLIPSE : CWinShapeControl
    {
        public static CValidator GetValidator()
        {
            CGenericValidator val = new CGenericValidator(typeof(ELLIPSE), false,
                new Object[]{"ELLIPSE","AT","USE","DISABLE","COLOR","FILL","FULL","SCROLL","HIDE","LINEWIDTH","LAYOUT"});
            return val;
        }

        /// <summary>
        /// Ellipse drawn at the origin within the declared size, with the same default sizing and
        /// optional fill as BOX. The order of sizing and zeroing X and Y does not matter, because
        /// SetDefaultSize changes only Width and Height.
        /// </summary>
        public override Boolean Draw(ClaGraphics cgr)
        {
            Graphics gr = cgr.m_Graphics;
            Rectangle area = m_Area;
            SetDefaultSize(ref area, gr);
            area.X = 0;
            area.Y = 0;

            gr.DrawEllipse(GetPen(), area);
            Brush fill = GetFillBrush();

            if (fill != null)
                gr.FillEllipse(fill, area);

            return true;
       }
   }

}
