/*
 * Lays out and prints a report text control through a hidden RichTextBox, holding either plain
 * text or RTF and measuring or drawing it in twips with EM_FORMATRANGE. On the non-final Print
 * pass, a copy of the control is made, given its own loaded and styled box, and queued on the
 * ClaGraphics with AddTEXT. With RESIZE set, that pass also measures the needed height and records
 * the grown region on the report. On the final pass, PrintOut draws the stored character range at
 * the area shifted by the graphics origin. Split cuts the text at a height, and the copy it
 * returns shares the same box and takes the remaining characters. The Clarion attribute properties
 * and GetProperty/SetProperty map alignment and flags, and the line and linecount queries rebuild
 * the box before reading it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Clarion.Controls.Reports
{
    public class TEXT : CRepControl
    {
        /// <summary>
        /// Keeps the RichTextBox together with its native handle so that EM_* messages can be sent
        /// straight to it, and stores the alignment so SetText can apply it again to the whole
        /// content.
        /// </summary>
        public class RTFBox
        {
            private System.Windows.Forms.RichTextBox m_rtfbox;
            private IntPtr m_hWnd;
            private EStrAlign m_Align;
            private bool m_bRTF;

            public RTFBox()
            {
                m_rtfbox = new System.Windows.Forms.RichTextBox();
                // Forces the native window to exist before the handle is cached, so the
                // SendMessage calls below have a valid target.
                m_rtfbox.CreateControl();
                m_hWnd = m_rtfbox.Handle;
            }

            public bool IsEmpty()
            {
                if (m_rtfbox.TextLength == 0)
                {
                    return true;
                }
                return false;
            }
            public int GetLineCount()
            {
                // EM_GETLINECOUNT counts the lines as the control wraps them, so it can be larger
                // than the number of Lines entries that GetLine indexes.
                int count = NativeMethods.SendMessage(m_hWnd, NativeMethods.EM_GETLINECOUNT, 0, 0);
                return count;
            }

            public String GetLine(int index)
            {
                // Lines splits only on hard line breaks, and an index past the last one yields an
                // empty string instead of throwing.
                if (m_rtfbox.Lines.Length <= index)
                    return "";
                return m_rtfbox.Lines[index];
            }
            public void SetText(String text)
            {
                // remove EOL trailing space
                text = text.TrimEnd(' ');

                if (IsRTF)
                {
                    try
                    {
                        // The Rtf setter throws on content that is not valid RTF, and then the raw
                        // string is shown as plain text.
                        m_rtfbox.Rtf = text;
                    }
                    catch
                    {
                        m_rtfbox.Text = text;
                    }
                }
                else
                {
                    m_rtfbox.Text = text;
                }
                ApplyAlign();
            }

            private void ApplyAlign()
            {
                // Selecting everything makes the alignment apply to every paragraph, not just the
                // one holding the caret.
                m_rtfbox.SelectAll();
                switch (m_Align)
                {
                    case EStrAlign.AL_RIGHT:
                        m_rtfbox.SelectionAlignment = HorizontalAlignment.Right;
                        break;
                    case EStrAlign.AL_CENTER:
                        m_rtfbox.SelectionAlignment = HorizontalAlignment.Center;
                        break;
                    // AL_LEFT and any other value not matched above give left alignment.
                    default:
                        m_rtfbox.SelectionAlignment = HorizontalAlignment.Left;
                        break;
                }
            }

            public void SetAlign(EStrAlign align)
            {
                m_Align = align;
                ApplyAlign();
            }

            public void SetColor(System.Drawing.Color color)
            {
                m_rtfbox.BackColor = color;
            }
            public void SetTextColor(System.Drawing.Color color)
            {
                m_rtfbox.ForeColor = color;
            }

            public void SetFont(System.Drawing.Font font)
            {
                m_rtfbox.Font = font;
            }
            public bool IsRTF
            {
                set
                {
                    m_bRTF = value;
                }
                get
                {
                    return m_bRTF;
                }
            }

            /// <summary>
            /// Sums the height of the bands the control fills at the given width, one formatting
            /// call per band, with the top-to-bottom height of zero on each call. Every call
            /// restarts at the character where the last one stopped, and the loop ends once a call
            /// makes no progress. Each band adds its twip height plus 1, and the total is converted
            /// to pixels with the vertical DPI.
            /// </summary>
            public Size MeasureText(Graphics gr, int width, CharRange range)
            {
                Rectangle rect;
                NativeMethods.RECT band;
                NativeMethods.FORMATRANGE formatrange = new NativeMethods.FORMATRANGE();

                int charLen; // how many characters to be printed
                int lastChar;
                float dpix = gr.DpiX;
                float dpiy = gr.DpiY;

                // The HDC must be released before the Graphics can be used again, which happens
                // just before the return.
                IntPtr hDC = gr.GetHdc();

                rect = new Rectangle(0, 0, width, 0);

                FillFormatInfo(hDC, dpix, dpiy, rect, range, ref formatrange);
                charLen = Format(ref formatrange, true);

                band = formatrange.rc;
                // The control writes the rectangle it actually used back into rc, so this reads
                // the height of the first band.
                int height = band.bottom - band.top + 1;

                while (true)
                {
                    // Continues from the first character that did not fit. For example, if the
                    // previous call returned 120, the next band starts at 120; if that call also
                    // returns 120, the loop stops.
                    formatrange.chrg.cpMin = charLen;
                    formatrange.rc.bottom = 0;
                    lastChar = charLen;

                    charLen = Format(ref formatrange, true);
                    if (charLen <= lastChar)
                    {
                        break;
                    }
                    band = formatrange.rc;
                    height += band.bottom - band.top + 1;
                }

                int nget = NativeMethods.FromTwips(height, dpiy);

                gr.ReleaseHdc(hDC);
                return new Size(width, nget);

            }
            /// <summary>
            /// Measures the range inside area, or renders it when bDisplay is true, and then sets
            /// area.Height to the pixel height used. Returns the index of the first character that
            /// did not fit, which Split uses as the cut point. With bFull, the rendering is allowed
            /// up to twice the area height.
            /// </summary>
            public int FormatRange(Graphics gr, ref Rectangle area, CharRange range, bool bDisplay, bool bFull)
            {
                float dpix = gr.DpiX;
                float dpiy = gr.DpiY;

                IntPtr hDC = gr.GetHdc();

                int charLen; // how many characters to be printed

                NativeMethods.FORMATRANGE fmt = new NativeMethods.FORMATRANGE();
                FillFormatInfo(hDC, dpix, dpiy, area, range, ref fmt);

                if (bDisplay)
                {
                    // The first time we try to 'fit' control area
                    //to get the exact number of characters that can be
                    // accommodated within the area.Other-
                    //wise the control will display more characters than the

                    // control height can accommodate

                    if (bFull)
                    {
                        int nHeight = fmt.rc.bottom - fmt.rc.top;
                        fmt.rc.bottom = fmt.rc.top + 2 * nHeight; //therefore, we use twice more space 
                    }

                }

                charLen = Format(ref fmt, (!bDisplay));


                if (bDisplay)
                {
                    FlushBand(ref fmt.rc);
                }

                int nHeightInTwips = fmt.rc.bottom - fmt.rc.top;
                int nHeightInPixels = NativeMethods.FromTwips(nHeightInTwips, dpiy);

                // Callers read this updated height back, as Split does when it computes the copy's
                // remaining height.
                area.Height = nHeightInPixels;

                // EM_FORMATRANGE with a null lParam frees the format data the control cached
                // during the calls above.
                ClearBand();

                gr.ReleaseHdc(hDC);

                return charLen;
            }

            private int Format(ref NativeMethods.FORMATRANGE fmt, bool bMeasure)
            {
                // For EM_FORMATRANGE, a wParam of zero measures only and a nonzero wParam renders
                // the text.
                int bMeasureInt = bMeasure ? 0 : 1;
                int charLen = NativeMethods.SendMessage(m_hWnd, NativeMethods.EM_FORMATRANGE, bMeasureInt, ref fmt);
                return charLen;
            }
            private void FillFormatInfo(IntPtr hDC, float dpix, float dpiy, Rectangle rect, CharRange range, ref NativeMethods.FORMATRANGE fmt)
            {
                // Using the same device for drawing and for target layout makes the line breaks
                // match the device that is drawn on.
                fmt.hdc = fmt.hdcTarget = hDC;

                int nLeft = (int)NativeMethods.ToTwips(rect.X, dpix);
                int nRight = (int)NativeMethods.ToTwips(rect.Right, dpix);
                int nTop = (int)NativeMethods.ToTwips(rect.Y, dpiy);
                int nBottom = (int)NativeMethods.ToTwips(rect.Bottom, dpiy);

                fmt.rc.left = nLeft;
                fmt.rc.right = nRight;
                fmt.rc.top = nTop;
                fmt.rc.bottom = nBottom;

                // The page rectangle is set equal to the render rectangle, so the layout never
                // goes past the band itself.
                fmt.rcPage = fmt.rc;

                // An end position of -1 stands for the end of the text, which is the default (0,
                // -1) range.
                fmt.chrg.cpMin = range.m_nStartPos;
                fmt.chrg.cpMax = range.m_nEndPos;

            }

            private void FlushBand(ref NativeMethods.RECT rct)
            {
                NativeMethods.SendMessage(m_hWnd, NativeMethods.EM_DISPLAYBAND, 0, ref rct);
            }

            private void ClearBand()
            {
                NativeMethods.SendMessage(m_hWnd, NativeMethods.EM_FORMATRANGE, 1, 0);
            }

        }
        /// <summary>
        /// Created lazily by Mbox; after Split, the original and the copy hold the same instance.
        /// </summary>
        private RTFBox m_box;
        private bool m_bBoxed;
        private bool m_bUpr;
        private bool m_bResize;
        /// <summary>
        /// -1 means plain text, and any other value makes the content parsed as RTF; 1 also makes
        /// the Use value a file path whose contents are read.
        /// </summary>
        private int m_nRtfSrc = -1;
        public ClaAny m_svUse;
        /// <summary>
        /// Starts as the whole text; Split narrows the original to the part before the cut and
        /// gives the copy the rest.
        /// </summary>
        public CharRange m_CharRange = new CharRange(0, -1);

        public RTFBox Mbox
        {
            get
            {
                if (m_box == null)
                {
                    m_box = new RTFBox();
                }
                return m_box;
            }
            set
            {
                m_box = value;
            }
        }

        /// <summary>
        /// Hides the base static method, reusing the base validator but retargeting it to TEXT.
        /// </summary>
        public static new CValidator GetValidator()
        {
            CSimpleValidator v = (CSimpleValidator)CRepControl.GetValidator();

            v.SetType(typeof(TEXT));
            return v;
        }

        public TEXT()
        {
            m_Align = EStrAlign.AL_LEFT;
        }

        /// <summary>
        /// The box and the character range are not copied, so a copy starts with its own lazily
        /// created box and the whole-text range unless the caller assigns them.
        /// </summary>
        private TEXT(TEXT txt)
            : base(txt)
        {
            m_bBoxed = txt.m_bBoxed;
            m_bUpr = txt.m_bUpr;
            m_bResize = txt.m_bResize;
            m_nRtfSrc = txt.m_nRtfSrc;
        }


        [ClaAttribute]
        public bool BOXED
        {
            set
            {
                m_bBoxed = value;
            }
            get
            {
                return m_bBoxed;
            }
        }

        [ClaAttribute]
        public bool SKIP
        {
            get
            {
                return (ClaFlags & CtrlFlags.DFskip) == CtrlFlags.DFskip;
            }
            set
            {
                // The flag is OR-ed in whatever value is assigned.
                ClaFlags =ClaFlags | CtrlFlags.DFskip;
            }
        }

        [ClaAttribute]
        public bool UPR
        {
            set
            {
                m_bUpr = value;
            }
            get
            {
                return m_bUpr;
            }
        }

        [ClaAttribute]
        public bool LEFT
        {
            set
            {
                // Assigning false switches to right alignment, whereas RIGHT and CENTER ignore
                // false.
                if (value)
                {
                    m_Align = EStrAlign.AL_LEFT;
                }
                else
                {
                    m_Align = EStrAlign.AL_RIGHT;
                }
            }
            get
            {
                return m_Align == EStrAlign.AL_LEFT;
            }
        }

        [ClaAttribute]
        public bool RIGHT
        {
            set
            {

                if (value)
                {
                    m_Align = EStrAlign.AL_RIGHT;
                }
            }
            get
            {
                return m_Align == EStrAlign.AL_RIGHT;
            }
        }

        [ClaAttribute]
        public bool CENTER
        {
            set
            {

                if (value)
                {
                    m_Align = EStrAlign.AL_CENTER;
                }
            }
            get
            {
                return m_Align == EStrAlign.AL_CENTER;
            }

        }

        [ClaAttribute]
        public bool RESIZE
        {
            set
            {
                m_bResize = value;
            }
            get
            {
                return m_bResize;
            }
        }

        [ClaAttribute]
        public int RTF
        {
            set
            {
                m_nRtfSrc = value;
            }
            get
            {
                return m_nRtfSrc;
            }

        }

        /// <summary>
        /// With RTF set to 1, reads the file named by the Use value and returns an empty string on
        /// any read error. Otherwise it returns the Use value as text, uppercased when UPR is set,
        /// or an empty string when there is no Use value.
        /// </summary>
        private String LoadContent()
        {
            if (m_nRtfSrc == 1)
            {
                try
                {
                    using (StreamReader rtf = new StreamReader(m_Use.Value.ToString()))
                    {
                        return rtf.ReadToEnd();
                    }
                }
                catch (Exception)
                {
                    return "";
                }
            }

            if (m_Use != null)
            {
                if (m_bUpr)
                {
                    return m_Use.Value.ToString().ToUpper();
                }
                else
                {
                    return m_Use.Value.ToString();
                }
            }
            return "";
        }

        private bool IsRtf()
        {
            // Any RTF value other than -1, including 0, marks the content as RTF.
            if (m_nRtfSrc == -1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fits as much text as possible into splitheight and keeps that part in this control.
        /// Returns a copy holding the rest of the text, placed at Y 0 and given the leftover
        /// height. That height is measured from the height actually used, not from splitheight: an
        /// area 500 high split at 200 with 190 used gives this control 190 and the copy 310.
        /// </summary>
        public TEXT Split(Graphics gr, int splitheight)
        {

            Rectangle rect = m_Area;

            rect.Height = splitheight;

            int lastCharPos = Mbox.FormatRange(gr, ref rect, m_CharRange, false, false);

            // The copy runs to the end of the text (-1), whatever end this range had.
            CharRange origRange = new CharRange(lastCharPos, -1);
            TEXT txt = new TEXT(this);
            txt.m_CharRange = origRange;
            Rectangle newref = m_Area;
            newref.Y = 0;
            newref.Height = m_Area.Height - rect.Height;
            txt.m_Area = newref;

            // Sharing the box lets the copy format the same loaded text from its new start
            // position.
            txt.Mbox = Mbox;

            m_Area = rect;
            // The end position is exclusive, so it is the first character moved to the copy.
            m_CharRange.m_nEndPos = lastCharPos;

            return txt;
        }

        public override Rectangle GetAreaReal(Graphics gr)
        {
            Rectangle rct = m_Area;
            // A height of zero means the height comes from the text, measured at the current
            // width.
            if (m_Area.Height == 0)
            {
                Size sz = Mbox.MeasureText(gr, rct.Width, m_CharRange);
                rct.Height = sz.Height;
            }
            return rct;
        }

        public override bool Print(ClaGraphics cgr)
        {
            Graphics gr = cgr.m_Graphics;
            if (cgr.m_bFinal)
            {
                PrintOut(cgr);
            }
            else
            {
                // The copy gets its own box loaded with the content and styled here, and that copy
                // is what is queued for the final pass.
                TEXT txt = new TEXT(this);
                txt.m_svUse = new ClaAny();
                txt.m_svUse.Value = txt.LoadContent();
                txt.Mbox.IsRTF = IsRtf();
                txt.Mbox.SetFont(GetFont());

                if (m_color != null)
                {
                    txt.Mbox.SetColor(ClaCOLOR.GetColor(m_color.color));                
                }

                txt.Mbox.SetTextColor(GetFontColor());
                txt.Mbox.SetText(txt.m_svUse.Value.ToString());
                txt.Mbox.SetAlign(m_Align);
                if (m_bResize) // we resize the module to fit the text
                {
                    // The measurement uses this control's own box, loaded the same way as the
                    // copy's, so the copy's box is left as styled above.
                    Mbox.IsRTF = IsRtf();
                    Mbox.SetFont(GetFont());
                    Mbox.SetText(LoadContent());
                    Mbox.SetAlign(m_Align);

                    Rectangle rct = m_Area;
                    SetDefaultSize(ref rct, cgr.m_Graphics);
                    Size sz = Mbox.MeasureText(cgr.m_Graphics, rct.Width, m_CharRange);
                    txt.m_Area.Height = sz.Height;
                    REPORT rpt = GetReport();
                    // Passes the X position, the old bottom and the new bottom; for Y 100, height
                    // 50 and a measured height of 80, the values are X, 150 and 180.
                    rpt.m_resized.addregion(m_Area.X, m_Area.Bottom, m_Area.Y + sz.Height );

                }
                cgr.AddTEXT(txt);
            }

            return true;
        }

        private void PrintOut(ClaGraphics gr)
        {

            // The control's area is relative, so the graphics origin is added before drawing.
            Rectangle rct = m_Area;
            rct.X += gr.m_Origin.X;
            rct.Y += gr.m_Origin.Y;

            SetDefaultSize(ref rct, gr.m_Graphics);

            // Renders the stored range; with RESIZE set, the text may run to twice the area height
            // instead of being cut at the original bottom.
            Mbox.FormatRange(gr.m_Graphics, ref rct, m_CharRange, true, m_bResize);

        }
        // if Clarion requests for attribbutes of a text control, this 
        // procedure will construct a report control accordingly to
        // correspond the request
        public void CreRtfBox()
        {
            // Reloads the content on every call, so line and linecount reflect the current Use
            // value; colours are not set here.
            Mbox.IsRTF = IsRtf();
            Mbox.SetText(LoadContent());
            Mbox.SetAlign(m_Align);
            Mbox.SetFont(GetFont());
        }

        protected override Object GetProperty(EProp prop, int index)
        {
            switch (prop)
            {
                case EProp.line:
                    CreRtfBox();
                    // The index counts hard line breaks, unlike linecount, which counts wrapped
                    // lines.
                    return Mbox.GetLine(index);
                default:
                    break;
            }

            return base.GetProperty(prop, index);
        }

        protected override Object GetProperty(EProp prop)
        {
            switch (prop)
            {
                case EProp.left:  // retrieve the left attribute
                    return (m_Align & EStrAlign.AL_LEFT) == EStrAlign.AL_LEFT ? 1 : 0;
                case EProp.right: // get right attribute
                    return (m_Align & EStrAlign.AL_RIGHT) == EStrAlign.AL_RIGHT ? 1 : 0;
                case EProp.center: // is center property on
                    return (m_Align & EStrAlign.AL_CENTER) == EStrAlign.AL_CENTER ? 1 : 0;
                case EProp.resize:
                    return m_bResize ? 1 : 0;
                case EProp.boxed:
                    return m_bBoxed ? 1 : 0;
                case EProp.trn:
                    return TRN ? 1 : 0;
                case EProp.linecount:
                    CreRtfBox();
                    return Mbox.GetLineCount();
                default:
                    break;
            }

            return base.GetProperty(prop);
        }

        protected override bool SetProperty(EProp prop, Object val)
        {
            // The base class gets the first chance, and only properties it does not handle are
            // treated here.
            bool bRet = base.SetProperty(prop, val);
            if (!bRet)
            {

                int bval = RTLSupport.CastObjectToInt(val);
                EStrAlign align;
                switch (prop)
                {
                    case EProp.left: // set left attribute
                        // Setting left to 0 leaves the alignment unchanged, while right or center
                        // set to 0 return to left alignment; for example, center 0 while right
                        // aligned gives left.
                        if (bval != 0)
                        {
                            m_Align = EStrAlign.AL_LEFT;
                        }
                        return true;
                    case EProp.right:  // set right attribute
                        align = EStrAlign.AL_LEFT;
                        if (bval != 0)
                        {
                            align = EStrAlign.AL_RIGHT;
                        }
                        m_Align = align;
                        return true;
                    case EProp.center: // set the propery of center
                        align = EStrAlign.AL_LEFT;
                        if (bval != 0)
                        {
                            align = EStrAlign.AL_CENTER;
                        }
                        m_Align = align;
                        return true;
                    case EProp.boxed:
                        m_bBoxed = (bval == 0) ? false : true;
                        return true;
                    case EProp.resize:
                        m_bResize = (bval == 0) ? false : true;
                        return true;
                }
            }
            // Properties not handled by the base or this switch return false.
            return bRet;

        }

    }
}
