/*
 * Base report control that stores one control's position, font, color, flags and USE binding,
 * answers numbered property reads and writes, and draws aligned or rotated text onto a GDI+
 * surface. A font or font color is taken from the control first and then from the parent
 * containers, which are cast to CRepControlContainer. Coordinates, ID checks and extent updates go
 * through the REPORT found by walking Parent links, so a control needs a REPORT above it (or must
 * be one) before those calls. The indexers send property IDs to virtual GetProperty/SetProperty. A
 * subclass handles its own IDs on a set only after the base returns false, and on a get before it
 * hands off to the base. CRepGraphicControl adds line width and pens, CRepShapeControl adds a fill
 * color, and a nested validator checks RADIO placement, USE presence and single alignment.
 */
using System;
using System.Drawing;

using Clarion;
using Clarion.Controls;
using Clarion.RefWraps;

namespace Clarion.Controls.Reports
{
    public class CRepControl : delayinfo, IClaControl
    {
        #region class CSimpleValidator
        /// <summary>
        /// Validator for simple report controls; the control type it checks is whatever SetType
        /// last stored.
        /// </summary>
        public class CSimpleValidator : Clarion.Controls.CValidator
        {
            /// <summary>
            /// Null until SetType is called, so a validator fresh from GetValidator never matches
            /// the RADIO check in Validate.
            /// </summary>
            private Type m_Type;
            public void SetType(Type ctrltp) { m_Type = ctrltp; }

            public override Type ControlType { get { return m_Type; } }
            /// <summary>
            /// Returns one error, placed at the validator's own line and column, when a RADIO's
            /// parent is not an OPTION. Every other case returns null rather than an empty array.
            /// </summary>
            public override Clarion.Controls.CValidateResult[] Validate()
            {
                if (ControlType == typeof(RADIO))
                    if (Parent.ControlType != typeof (OPTION))
                    {
                        Clarion.Controls.CValidateResult res = new Clarion.Controls.CValidateResult();
                        res.AttrCol = m_Col;
                        res.AttrLine = m_Line;
                        string code;
                        res.Message = Clarion.Controls.CErr.GetStr(Clarion.ErrorMsg.MSG_RADIOMustInOPTION, out code);
                        res.Code = code;
                        return (new Clarion.Controls.CValidateResult[] { res });
                    }
                return null;
            }

            /// <summary>
            /// Reports MSG_UseMust at the control's position when neither a USE nor a CNT attribute
            /// is present, and returns null when at least one of them is.
            /// </summary>
            public CValidateResult USENeeded()
            {
                Clarion.Controls.CValidateResult res = null;
                Clarion.Controls.CValidator.ClaAttribute cnt = FindAttr("USE");
                Clarion.Controls.CValidator.ClaAttribute use = FindAttr("CNT");
                if ((cnt == null) && (use == null))
                {
                    res = new Clarion.Controls.CValidateResult();
                    res.AttrCol = m_Col;
                    res.AttrLine = m_Line;
                    string code;
                    res.Message = Clarion.Controls.CErr.GetStr(Clarion.ErrorMsg.MSG_UseMust, out code);
                    res.Code = code;
                }
                return res;
            }

            /// <summary>
            /// Walks the attributes in order. The first LEFT, RIGHT, CENTER or DECIMAL only sets
            /// found, and the second one builds the error at its own line and column. For LEFT then
            /// DECIMAL, the error points at DECIMAL; a third alignment is never reached.
            /// </summary>
            public CValidateResult SingleAlign()
            {
                CValidateResult res = null;
                bool found = false;
                foreach (Clarion.Controls.CValidator.ClaAttribute _attr in m_Attrs)
                {
                    switch (_attr.Name)
                    {
                        case "LEFT":
                        case "RIGHT":
                        case "CENTER":
                        case "DECIMAL":
                            // The break here leaves only the switch, so the loop goes on to the
                            // next attribute.
                            if (!found)
                            {
                                found = true;
                                break;
                            }
                            Clarion.Controls.CValidateResult res1 = new Clarion.Controls.CValidateResult(); 
                            res1.AttrLine = _attr.Line;
                            res1.AttrCol = _attr.Col;
                            string code;
                            res1.Message = Clarion.Controls.CErr.GetStr(Clarion.ErrorMsg.MSG_SingleAlign, out code);
                            res1.Code = code;
                            res = res1;
                            break;
                    }
                    // Stops the scan at the first duplicate, so only one error is returned.
                    if (res != null) break;
                }
                return res;
            }
        }
        #endregion

        /// <summary>
        /// The returned validator has no type set; callers must call SetType for Validate to test
        /// anything.
        /// </summary>
        public static CValidator GetValidator()
        {
            return new CSimpleValidator();
        }

        #region Interface Members
        public System.Drawing.Rectangle m_Area;
        public string m_Name = "";

        /// <summary>
        /// The getter yields null when no binding exists. The setter puts in a new ClaAny holding
        /// the reference instead of changing the existing m_Use object.
        /// </summary>
        public IClaReference USE
        {
            get
            {
                if (m_Use == null) return null;
                return m_Use.Reference;
            }
            set
            {
                ClaAny use = new ClaAny();
                use.Reference = value;
                m_Use = use;
            }
        }

        [ClaAttribute()]
        public bool TRN
        { 
            get{return m_bTrn;}
            set{m_bTrn=value;}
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

        #endregion

        #region AttrGetSet
        [ClaAttribute()]
        public ClaAT AT
        {
            get{return m_at;}
            set{m_at = value;}			
        }

        [ClaAttribute()]
        public ClaFONT FONT
        { 
            get{return m_font;}
            set{m_font = value;}
        }

        [ClaAttribute()]
        public ClaCOLOR COLOR
        {
            get{return m_color;}
            set{m_color = value;}
        }

        [ClaAttribute()]
        public bool HIDE
        {		
            // HIDE is kept only as the DFhide bit in ClaFlags, so reading and writing ClaFlags
            // directly also changes it.
            get{return ((ClaFlags&CtrlFlags.DFhide)==CtrlFlags.DFhide);}
            set
            {
                if (value)
                    ClaFlags |= CtrlFlags.DFhide;
                else
                    ClaFlags &= ~CtrlFlags.DFhide;
            }
        }

        [ClaAttribute()]
        public bool DISABLE
        {
            // DISABLE is not stored: it always reads false and writes are dropped.
            get { return false; }
            set { }
        }

        [ClaAttribute()]
        public int LAYOUT
        {
            get { return m_nLayout; }	
            set { m_nLayout=value;}
        }

        [ClaAttribute()]
        public bool FULL
        {
            // FULL behaves like DISABLE: it always reads false and ignores writes.
            get { return false; }
            set { }
        }
        #endregion

        /// <summary>
        /// Converts the stored m_Area through the owning REPORT's coordinate mapping; the base
        /// class keeps no other position.
        /// </summary>
        public virtual void GetPosition(ref int x, ref int y, ref int w, ref int h)
        {
            GetReport().GetCoords(m_Area, ref x, ref y, ref w, ref h);			
        }
        
        /// <summary>
        /// Writes the new values back into m_Area through the REPORT's conversion, so a later
        /// GetPosition reads the converted result.
        /// </summary>
        public virtual void SetPosition(int x, int y, int w, int h)
        {
            GetReport().SetCoords(ref m_Area, x, y, w, h, true);			
        }

        public CRepControl()
        {			
        }

        /// <summary>
        /// Copy constructor used by subclasses. Position, AT, FONT and COLOR get new objects, so
        /// changing the copy's font does not touch the source. The USE binding, parent, flags, ID
        /// and alignment settings are assigned directly.
        /// </summary>
        protected CRepControl(CRepControl ctrl)
        {
            m_Area = new System.Drawing.Rectangle(ctrl.m_Area.Left, ctrl.m_Area.Top, ctrl.m_Area.Width, ctrl.m_Area.Height);
            if(ctrl.m_at!=null)
                m_at = new ClaAT(ctrl.m_at.x, ctrl.m_at.y, ctrl.m_at.width, ctrl.m_at.height);
            if (ctrl.m_font != null)
                m_font = new ClaFONT(ctrl.m_font.typeface, ctrl.m_font.size, ctrl.m_font.color,
                    ctrl.m_font.style, ctrl.m_font.charset);
            // Only the color value is carried over; the other two ClaCOLOR arguments are rebuilt
            // as -1.
            if(ctrl.m_color!=null)
                m_color = new ClaCOLOR(ctrl.m_color.color, -1, -1);
            m_ClaFlags = ctrl.m_ClaFlags;
            m_Name = ctrl.m_Name;
            m_Use = ctrl.m_Use;
            m_nID = ctrl.m_nID;
            m_Parent = ctrl.m_Parent;
            m_Align = ctrl.m_Align;
            m_AlignIndent = ctrl.m_AlignIndent;
            m_nAngle = ctrl.m_nAngle;
            m_nLayout = ctrl.m_nLayout;
            m_bTrn = ctrl.m_bTrn;
        }

        //------Font helpers----------------
        private ClaFONT GetCreClaFont()
        {
            // Before any font property is written, the control makes its own font from the
            // effective (inherited) one. Without this, a write would change the object that
            // GetClaFont returned, which may be the parent's font or a throwaway default.
            if(m_font == null)
            {
                ClaFONT parFont = GetClaFont();
                m_font = new ClaFONT(parFont.typeface, parFont.size, parFont.color, parFont.style, parFont.charset);
            }
            return m_font;
        }
        /// <summary>
        /// Resolves the font by checking the control, then the parent chain, then a default. The
        /// default is a new object each call, so changes to it are not kept.
        /// </summary>
        public ClaFONT GetClaFont()
        {
            if(m_font!=null)
                return m_font;
            if(m_Parent!=null)
                return ((CRepControlContainer)m_Parent).GetClaFont();
            // Fallback with an empty typeface and -1 size, style and charset when no font exists
            // anywhere up the chain.
            return new ClaFONT("",-1,0,-1,-1);
        }
        /// <summary>
        /// Same lookup order as GetClaFont, but returns a System.Drawing.Font, falling back to
        /// ClaFONT's default font.
        /// </summary>
        public System.Drawing.Font GetFont()
        {
            if(m_font!=null)
                return m_font.GetFont();
            if(m_Parent!=null)
                return ((CRepControlContainer)m_Parent).GetFont();
            return ClaFONT.GetDefaultFont();
        }
        /// <summary>
        /// Sizes a field for a picture by measuring a run of '#' as long as the picture's maximum
        /// length; for a max length of 6 it measures "######". Only a zero width or height is
        /// filled in.
        /// </summary>
        public void SetPictureDefaultSize(ref System.Drawing.Rectangle rect, System.Drawing.Graphics gr,
                                          string pic)
        {
            int max_len;
            bool has_pt1;
            string patt;
            ClaString.GetPictureInfo(pic, out max_len, out has_pt1, out patt);
            SetStringDefaultSize(ref rect, gr, new string('#',max_len));
        }
        public void SetStringDefaultSize(ref System.Drawing.Rectangle rect, System.Drawing.Graphics gr,
                                    string text)
        {
            // Sets each dimension only when it is still zero, so sizes given explicitly are kept.
            if(rect.Width==0)
            {                
                SizeF sz= gr.MeasureString(text , GetFont());
                // The measured width is cut down to a whole number and then given one more pixel;
                // 37.6 becomes 38.
                rect.Width = ((int) sz.Width)+1;
            }
            if(rect.Height==0)
            {
                rect.Height = ((int) GetAveFontSize(gr).Height) + 1;
            }
        }
        /// <summary>
        /// Default box is 16 average characters wide and 8 lines high, used only for zero
        /// dimensions.
        /// </summary>
        public void SetDefaultSize(ref System.Drawing.Rectangle rect, System.Drawing.Graphics gr)
        {   
            SizeF fsize = GetAveFontSize(gr);
            if(rect.Width==0)
            {                
                // Truncation happens before the multiply, so an average width of 7.4 gives
                // 7*16=112, not 118.
                rect.Width = ((int) fsize.Width) * 16;
            }
            if(rect.Height==0)
            {
                rect.Height = ((int) fsize.Height) * 8;
            }
        }
        //-------------------------
        //returns ave string size in pixels
        public SizeF GetAveFontSize(System.Drawing.Graphics gr)
        {
            SizeF ave = new SizeF(0,0);
            // With no graphics surface, both dimensions come back as zero.
            if (gr == null) return ave;
            float dpiY = gr.DpiY;
            Font crFont = GetFont();
            // Changes the page unit of the caller's graphics to pixels, and the change stays after
            // return; the measurements below are in pixels.
            gr.PageUnit=System.Drawing.GraphicsUnit.Pixel;

            SizeF sz = gr.MeasureString("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz", crFont);
            // Average character width is the width of all 52 Latin letters divided by 52.
            ave.Width = sz.Width / 52;
            
            FontFamily ff = crFont.FontFamily;
            //cell ascent
            int ascent = ff.GetCellAscent(crFont.Style);
            //cell DEScent
            int descent = ff.GetCellDescent(crFont.Style);
            //cell height
            int ht = ff.GetEmHeight(crFont.Style);

            // Line height is (ascent+descent)/em height × point size × dpi/72. With ascent 1854,
            // descent 434, em 2048, 10 pt and 96 dpi: 2288×10/2048×96/72 ≈ 14.9 pixels. The ints
            // become float at the first multiply, so nothing is truncated.
            ave.Height = (ascent + descent) * crFont.SizeInPoints / ht * dpiY / 72;

            return ave;
        }
        /// <summary>
        /// Resolves the text color in the same order as the font, and uses black when nothing up
        /// the chain has a font.
        /// </summary>
        public System.Drawing.Color GetFontColor()
        {
            if(m_font!=null)
                return m_font.GetColor();
            if(m_Parent!=null)
                return ((CRepControlContainer)m_Parent).GetFontColor();
            return System.Drawing.Color.Black;
        }

        //--------Report navigation helpers---------
        public System.Drawing.Rectangle GetArea()
        {
            return m_Area;
        }

        /// <summary>
        /// Virtual hook; the base ignores the graphics and returns the stored area unchanged.
        /// </summary>
        public virtual System.Drawing.Rectangle GetAreaReal(System.Drawing.Graphics gr)
        {
            return m_Area;
        }

        /// <summary>
        /// Returns this object when it is a REPORT itself, or else the nearest REPORT above it.
        /// Returns null when there is none, and callers here use the result without checking it.
        /// </summary>
        public REPORT GetReport()
        {
            if(this is REPORT)
                return (REPORT)this;
            for(IClaControlContainer par = Parent; par!=null; par = par.Parent)
                if(par is REPORT)
                    return (REPORT)par;
            return null;
        }
        /// <summary>
        /// Unlike GetReport, this search starts at the parent, so a BREAK never finds itself.
        /// </summary>
        public BREAK GetParentBreak()
        {
            for(IClaControlContainer par = Parent; par!=null; par = par.Parent)
                if(par is BREAK)
                    return (BREAK)par;
            return null;
        }

        //for report
        private ClaAT m_at;

        //font of the control. Null if inherits a font from parent
        private ClaFONT m_font;

        //control's color
        protected ClaCOLOR m_color;
        

        private CtrlFlags m_ClaFlags;
        protected ClaAny m_Use;
        
        private int m_nID;

        private IClaControlContainer m_Parent;
        
        /// <summary>
        /// Alignment, indent and angle are read by FormatOutText; m_nAngle is divided by 10
        /// (integer division) before use as degrees.
        /// </summary>
        protected EStrAlign m_Align;
        protected int m_AlignIndent;
        protected int m_nAngle;
        protected int m_nLayout;
        protected bool m_bTrn;

        /// <summary>
        /// Indexed form used for multi-part properties: index 1 selects the base property itself,
        /// index 2 the next enum value, and so on. For AT, index 3 reaches the slot passed as
        /// width. Other properties return false here.
        /// </summary>
        protected virtual bool SetProperty(EProp prop, int idx, object val)
        {
            switch(prop)
            {
                case EProp.at:
                case EProp.font:
                case EProp.use:
                    return SetProperty(prop+idx-1, val);
            }
            return false;
        }
        /// <summary>
        /// Returns true when the ID was handled, even if the value was ignored. It returns false
        /// for unknown IDs, so subclass overrides know to try their own.
        /// </summary>
        protected virtual bool SetProperty(EProp prop, object val)
        {
            switch(prop)
            {
                case EProp.at:
                case EProp.ypos:
                case EProp.width:
                case EProp.height:
                {
                    int v = RTLSupport.CastObjectToInt(val);
                    // Only the slot for this property gets the new value; the other three are
                    // passed to SetPosition as -1.
                    int[] at = new int[4]{-1,-1,-1,-1};
                    at[(int)prop-(int)EProp.at] = v;
                    SetPosition(at[0], at[1], at[2], at[3]);
                    break;
                }
                case EProp.use:
                {
                    if(val is IClaReference) USE=(IClaReference)val;
                    break;
                }
                case EProp.feq:
                {
                    int v = RTLSupport.CastObjectToInt(val);
                    // Setting the ID to its current value does nothing.
                    if(v == ControlID) break;
                    
                    // An ID already used by another control in the report is ignored, so IDs stay
                    // unique within the REPORT.
                    if(GetReport().FindByID(v) != null) break;
                    
                    ControlID = v;
                    break;
                }
                case EProp.font:
                {
                    // Each font sub-property first makes sure the control owns its font, then
                    // changes just that field.
                    ClaFONT font = GetCreClaFont();
                    string v = RTLSupport.CastObjectToString(val);
                    font.typeface = v;
                    break;
                }
                case EProp.fontsize:
                {
                    ClaFONT font = GetCreClaFont();
                    int v = RTLSupport.CastObjectToInt(val);
                    font.size = v;
                    break;
                }
                case EProp.fontstyle:
                {
                    ClaFONT font = GetCreClaFont();
                    int v = RTLSupport.CastObjectToInt(val);
                    font.style = v;
                    break;
                }
                case EProp.fontcolor:
                {
                    ClaFONT font = GetCreClaFont();
                    int v = RTLSupport.CastObjectToInt(val);
                    font.color = v;
                    break;
                }
                case EProp.fontcharset:
                {
                    ClaFONT font = GetCreClaFont();
                    int v = RTLSupport.CastObjectToInt(val);
                    font.charset = v;
                    break;
                }
                case EProp.hide:
                {
                    int v = RTLSupport.CastObjectToInt(val);
                    // Any nonzero value hides the control.
                    HIDE = (v==0)?false:true;
                    break;
                }
                case EProp.color:
                {
                    int v = RTLSupport.CastObjectToInt(val);
                    COLOR = new ClaCOLOR(v, -1, -1);
                    break;
                }
                // Unknown IDs return false so subclasses can handle them after calling the base.
                default:
                    return false;
            }
            return true;	
        }
        /// <summary>
        /// Read-side match of the indexed setter; indexes on other properties read as an empty
        /// string.
        /// </summary>
        protected virtual object GetProperty(EProp prop, int idx)
        {
            switch(prop)
            {
                case EProp.at:
                case EProp.font:
                case EProp.use:
                    return GetProperty(prop+idx-1);
            }
            return "";
        }
        protected virtual object GetProperty(EProp prop)
        {
            switch(prop)
            {
                case EProp.at:
                case EProp.ypos:
                case EProp.width:
                case EProp.height:
                {
                    // Fills all four slots through GetPosition and returns the one matching the
                    // requested property.
                    int[] at = new int[4]{-1,-1,-1,-1};
                    GetPosition(ref at[0], ref at[1], ref at[2], ref at[3]);
                    return at[(int)prop-(int)EProp.at];
                }
                case EProp.use:
                {
                    // Reads the bound value through the reference, or an empty string when there
                    // is no binding.
                    if(USE!=null) return USE.Value;
                    return "";
                }
                case EProp.feq:
                {
                    return ControlID;
                }
                case EProp.font:
                {
                    // Font reads use the inherited font without creating one, so reading never
                    // turns a control's font into its own.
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
                case EProp.hide:
                {
                    return (HIDE==true)?1:0;
                }
                case EProp.color:
                {
                    // -1 means no color was set, and FillBack then paints nothing.
                    if(COLOR!=null)
                        return COLOR.color;
                    else
                        return -1;
                }
            }

            // Unknown property IDs read as an empty string, not null.
            return "";
        }
        /// <summary>
        /// Entry point for numbered property access; the int is cast to EProp and sent to the
        /// virtual handlers, so subclass overrides take part.
        /// </summary>
        public virtual object this[int propID]
        {
            get
            {
                return GetProperty((EProp)propID);
            }
            set
            {
                // The handled/unhandled result is discarded, so writes to unknown IDs are silently
                // ignored.
                SetProperty((EProp)propID, value);
            }
        }
        public virtual object this[int propID, int index]
        {
            get
            {
                return GetProperty((EProp)propID, index);
            }
            set
            {
                SetProperty((EProp)propID, index, value);
            }
        }

        /// <summary>
        /// Base controls print nothing and report false; printable subclasses override this.
        /// </summary>
        public virtual bool Print(ClaGraphics gr)
        {   //not implemented            
            return false;
        }

        protected void PrintMarker(System.Drawing.Graphics gr, String mark)
        {   //just to return the control id in the collection of graphics descriptors
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, 0, 0);
            // The transparent brush keeps the marker string invisible while it still goes through
            // a DrawString call.
            gr.DrawString(mark, GetFont(), new SolidBrush(Color.Transparent), rect);
        }

        /// <summary>
        /// Runs the report's conversion over m_Area for this control, so position reads after Init
        /// see converted coordinates.
        /// </summary>
        public virtual void Init()
        {   //Current conversion
            GetReport().SetCoords(ref m_Area, this, true);
        }

        /// <summary>
        /// Draws one line of text in area using the control's alignment, indent and angle. It fills
        /// the background first, then draws, then reports the covered extent to the report's
        /// current band. The area is a copy, so width changes below stay local to this call.
        /// </summary>
        protected void FormatOutText(System.Drawing.Graphics gr, string strText, System.Drawing.Rectangle area, int color, int fmtstyle)
        {
            Font crFont = GetFont();

            PointF pt = new PointF(0, 0);
            pt.Y = area.Top;

            SizeF extent = gr.MeasureString(strText, crFont);
            int txt_len = strText.Length;

            bool bRotatedText = false;
            Region saved_clip = gr.Clip;

            if(txt_len!=0)
            {
                // Alignment applies only to unrotated non-empty text; empty text just starts at
                // the left edge.
                if(m_nAngle==0)
                {
                    switch(m_Align)
                    {
                        case EStrAlign.AL_LEFT:
                            pt.X = area.Left + m_AlignIndent;
                            // A zero-width area takes the text's width, which later sets the drawn
                            // box and the extent update.
                            if(area.Right==area.Left) area.Width=(int)extent.Width;
                            break;
                            
                        case EStrAlign.AL_CENTER:
                            // Centres on the area's midpoint, then shifts by the indent. For an
                            // area from 100 to 300 and text 80 wide: (400-80)/2 = 160, plus the
                            // indent.
                            pt.X = ((area.Right + area.Left - extent.Width)/2 + m_AlignIndent);
                            break;

                        case EStrAlign.AL_RIGHT:
                            // Right-aligned text ends at the right edge less the indent.
                            pt.X = (area.Right - extent.Width - m_AlignIndent); 
                            break;
                        
                        case EStrAlign.AL_DECIMAL:
                            //position control by the length of str before dec point
                            int idec = GetIntPart(strText, '.');							
                            // For "12.50" idec is 2, so "12" is measured and the decimal point
                            // lands at area.Right minus the indent, with ".50" running past it.
                            // Text with no point is right-aligned whole. Text starting with '.'
                            // gives 0 and is also measured whole.
                            if(idec==0) idec = txt_len;
                            SizeF sz=gr.MeasureString(strText.Substring(0, idec), crFont);
                            pt.X = area.Right - sz.Width - m_AlignIndent;
                            break;

                        default:
                            pt.X = area.Left;
                            break;
                        
                    }//switch
                }
                else
                {//rotated
                    bRotatedText = true;
                    //Resize clip to block only what we intent to clear
                    float w = extent.Width;
                    // A set area width takes the place of the text width for the background and
                    // clip box.
                    if(area.Width!=0) w = area.Width;
                    
                    RectangleF bg = new RectangleF(area.Left, pt.Y, w, area.Height);
                    FillBack(gr, bg, extent);
                    gr.Clip = new Region(bg);
                    // Text is placed around the origin so the rotation turns it about its own
                    // centre.
                    pt = new PointF(-extent.Width/2, -extent.Height/2);
                    // Rotating by 360 minus the angle in degrees is the same as rotating by minus
                    // that angle; an angle of 900 gives 270.
                    gr.RotateTransform(360-m_nAngle/10);
                    // Append applies the move after the rotation, so the rotated text is centred
                    // on the middle of the area.
                    gr.TranslateTransform(area.X + area.Width/2, area.Y + area.Height/2, 
                                                System.Drawing.Drawing2D.MatrixOrder.Append);
                }
            }
            else
                pt.X = area.Left;

            SizeF wextent = extent;
            // The layout box takes the area's width when one is set; its height is always the text
            // height.
            if(area.Width!=0) wextent.Width = area.Width;
            wextent.Height = extent.Height;
            RectangleF rect = new RectangleF(pt.X, pt.Y, wextent.Width, wextent.Height);
            
            //if we use rotation then the background was already filled above
            if(!bRotatedText)
            {
                SizeF aextent = wextent;
                // The unrotated background spans the area's height when set, otherwise just the
                // text's height, and starts at the area's corner, not at the aligned text
                // position.
                if(area.Height!=0) aextent.Height = area.Height;
                RectangleF atemp = new RectangleF(area.X, area.Y, wextent.Width, aextent.Height);

                FillBack(gr, atemp, extent);

            }

            // The text is drawn in the font color resolved through the parent chain, laid out in a
            // box as wide as the area when one is set.
            gr.DrawString(strText,crFont, new SolidBrush(GetFontColor()), rect);
            

            //if rotated then restore initial context
            if(bRotatedText)
            {
                // Clears the rotation and translation and puts back the clip saved on entry, so
                // later drawing on this graphics is unrotated.
                gr.ResetTransform();
                gr.Clip = saved_clip;
            }

            // With a set height, the extent is the stored origin plus the drawn area's size.
            // Otherwise it is origin plus text size; for origin (10,20) and text 50×12 it is
            // (60,32).
            if(m_Area.Height!=0)
                UpdateExtents(m_Area.Left+area.Width,m_Area.Top+area.Height);
            else
                UpdateExtents((int)(m_Area.Left+extent.Width),(int)(m_Area.Top+extent.Height));
        }

        /// <summary>
        /// Paints the area only when the control has its own color; otherwise the background is
        /// left as it is.
        /// </summary>
        private void FillBack(System.Drawing.Graphics gr, RectangleF area, SizeF extent)
        {
            if(m_color == null) return;

            Color bg = ClaCOLOR.GetColor(m_color.color);
            gr.FillRectangle(new SolidBrush(bg), area);
        }

        /// <summary>
        /// Returns the position of the first ptChr, or the string length when there is none.
        /// </summary>
        private int GetIntPart(string str, char ptChr)
        {
            int index = str.IndexOf(ptChr);
            if(index!=-1) return index;
            return str.Length;
        }

        public void UpdateExtents(int x, int y)
        {   //send updated canvas to fit the parent containers
            // Extents go to the report's current band, not to the control's Parent; with no
            // current band, nothing is updated.
            CRepControlContainer par = GetReport().m_CurrentBand;
            if (par!=null)
                par.UpdateExtent(x, y);
        }

        public void AddSkipList(bool printed, int top, int bottom)
        {
            // Only controls with the DFskip flag record regions; the top..bottom range goes into
            // the printed list or the skip list depending on printed.
            if ((ClaFlags & CtrlFlags.DFskip) == CtrlFlags.DFskip)
            {
                REPORT report = GetReport();
                if (printed) report.m_noskips.addregion(top, bottom);	//that would be "printed" sequence
                else report.m_skips.addregion(top, bottom);				//that would be "skip" sequence
            }
        }
    }

    /// <summary>
    /// Report control drawn with a pen, adding a line width and color-based pen creation to the
    /// base.
    /// </summary>
    public class CRepGraphicControl : CRepControl 
    {
        /// <summary>
        /// Width in report units. Zero or less means a one-pixel default; writes through property
        /// IDs are converted to int first.
        /// </summary>
        private float m_nLineWidth;

        [ClaAttribute()]
        public float LINEWIDTH
        {
            get { return m_nLineWidth; }	
            set { m_nLineWidth=value;}
        }
        private Color GetColor()
        {
            if(m_color!=null)
                return ClaCOLOR.GetColor(m_color.color);
            return Color.Black;
        }
        private float GetLineWidth()
        {
            // The width is scaled by 100 before the int cast and divided back afterwards, so
            // fractions survive the REPORT's pixel conversion; 0.5 goes in as 50.
            if(m_nLineWidth<=0)
                return 1;
            else
                return GetReport().AtToPixelX((int)(m_nLineWidth*100))/100;
        }
        /// <summary>
        /// A zero or negative width gives a pen of GDI+'s default width; otherwise the pen uses the
        /// converted pixel width. Color comes from the control's own color, or black.
        /// </summary>
        public Pen GetPen()
        {
            if(m_nLineWidth<=0)
                return new Pen(GetColor());
            else
                return new Pen(GetColor(), GetLineWidth());
        }
        /// <summary>
        /// Base IDs are tried first; layout and line width are handled only when the base returns
        /// false.
        /// </summary>
        protected override bool SetProperty(EProp prop, object val)
        {
            if(!base.SetProperty(prop, val))
            {
                int v;
                switch (prop)
                {
                    case EProp.layout:
                        v = RTLSupport.CastObjectToInt(val);
                        LAYOUT=v;
                        break;
                    case EProp.linewidth:
                        v = RTLSupport.CastObjectToInt(val);
                        LINEWIDTH=v;
                        break;
                    default:
                        return false;
                }
            }
            return true;	
        }

        /// <summary>
        /// Own IDs are checked before the base, and everything else goes through CRepControl's
        /// handler.
        /// </summary>
        protected override object GetProperty(EProp prop)
        {
            switch(prop)
            {
                case EProp.layout:
                    return LAYOUT;
                case EProp.linewidth:
                    return LINEWIDTH;
                default:
                    return base.GetProperty(prop);
            }
        }

        public CRepGraphicControl():base()
        {
        }
    }

    /// <summary>
    /// Graphic control that can also fill its interior with a solid color.
    /// </summary>
    public class CRepShapeControl : CRepGraphicControl 
    {
        /// <summary>
        /// -1 means no fill; any other value is a color code passed to ClaCOLOR.GetColor.
        /// </summary>
        private int m_nFill=-1;

        [ClaAttribute()]
        public int FILL
        {
            get { return m_nFill; }	
            set { m_nFill=value;}
        }
        /// <summary>
        /// Returns null when there is no fill, so callers must skip filling in that case.
        /// </summary>
        public Brush GetFillBrush()
        {
            if(m_nFill==-1) return null;
            return new SolidBrush(ClaCOLOR.GetColor(m_nFill));
        }
        /// <summary>
        /// Tried after both base classes have turned the ID down, so fill is the last ID handled in
        /// the chain.
        /// </summary>
        protected override bool SetProperty(EProp prop, object val)
        {
            if(!base.SetProperty(prop, val))
            {
                int v;
                switch (prop)
                {
                    case EProp.fill:
                        v = RTLSupport.CastObjectToInt(val);
                        FILL=v;
                        break;
                    default:
                        return false;
                }
            }
            return true;	
        }

        /// <summary>
        /// Fill is answered here; every other ID goes to CRepGraphicControl and then CRepControl.
        /// </summary>
        protected override object GetProperty(EProp prop)
        {
            switch(prop)
            {
                case EProp.fill:
                    return FILL;
                default:
                    return base.GetProperty(prop);
            }
        }
    }
}
