/*
 * Implements a text label control that either shows fixed text or formats a value through a
 * picture. Alignment state (m_Align with m_Indent, m_AlignIndent and m_AlignOffset) is shared
 * between the ClaAttribute properties LEFT, RIGHT, CENTER and DECIMAL and the EProp codes handled
 * by SetProperty and GetProperty, so either route can replace what the other set. The attribute
 * properties write m_Indent, while SetProperty writes m_AlignIndent and m_AlignOffset. Format
 * turns a value into text for one picture, PrintOut chooses the source value and lays the text
 * out, and SetDefaultSize fills the control's size from the picture or the text.
 */
using Clarion.Controls.Reports;
using System.Drawing;
namespace Clarion.Controls.Windows
{
    /// <summary>
    /// Text label control. It shows fixed text, or a value formatted through a picture.
    /// </summary>
    public class STRING : CWinControl
    {
        /// <summary>
        /// Lists the attribute names a STRING declaration accepts. The last element is an array
        /// holding the four alignment names, not a single name.
        /// </summary>
        public static CValidator GetValidator()
        {
            CGenericValidator val = new CGenericValidator(typeof(STRING), false, new object[] {
                    "STRING",
                    "AT",
                    "CURSOR",
                    "USE",
                    "LAYOUT",
                    "DISABLE",
                    "FONT",
                    "FULL",
                    "SCROLL",
                    "HIDE",
                    "TRN",
                    "DROPID",
                    "COLOR",
                    "ANGLE", new string[] {"LEFT", "RIGHT", "CENTER", "DECIMAL"}});
            return val;
        }
        /// <summary>
        /// Starts as "" so callers see an empty string unless Text or the string constructor
        /// assigns null.
        /// </summary>
        private string m_text = "";
        /// <summary>
        /// Only the picture constructor sets this. SetDefaultSize reads it, but PrintOut formats
        /// with the picture passed to it.
        /// </summary>
        private CObjectPicture m_pict;
        public int m_Count;
        public STRING()
        {
            m_text = "";
        }
        /// <summary>
        /// A null text is kept as is, and SetDefaultSize then falls back to the base default size.
        /// </summary>
        public STRING(string text)
        {
            m_text = text;
        }
        /// <summary>
        /// m_text keeps its "" initializer here, so sizing comes from the picture.
        /// </summary>
        public STRING(CObjectPicture pict)
        {
            m_pict = pict;
        }
        public string Text
        {
            get { return m_text; }
            set { m_text = value; }
        }
        /// <summary>
        /// Stores the value in m_nAngle from the base class without any range check.
        /// </summary>
        [ClaAttribute]
        public int ANGLE
        {
            get { return m_nAngle; }
            set { m_nAngle = value; }
        }
        public ClaAny m_Total = new ClaAny();
        /// <summary>
        /// Indent given through the LEFT, RIGHT, CENTER or DECIMAL attribute. It is kept apart from
        /// m_AlignIndent, which SetProperty fills.
        /// </summary>
        private ClaAlign m_Indent;
        /// <summary>
        /// Offset in AT units exactly as set through an offset property code. GetProperty reports
        /// this value, while m_AlignIndent holds the same offset in pixels.
        /// </summary>
        private int m_AlignOffset;
        /// <summary>
        /// LEFT, RIGHT, CENTER and DECIMAL share m_Align and m_Indent, so setting one replaces the
        /// others. Setting null clears only the alignment it names.
        /// </summary>
        [ClaAttribute]
        public ClaAlign LEFT
        {
            // Example: after RIGHT is set, LEFT reads null even though m_Indent holds a value,
            // because m_Align is AL_RIGHT.
            get
            {
                if (m_Align == EStrAlign.AL_LEFT)
                    return (m_Indent);
                return null;
            }
            set
            {
                if (value != null)
                {
                    m_Align = EStrAlign.AL_LEFT;
                    m_Indent = value;
                }
                else
                {
                    // Setting LEFT to null while RIGHT is active changes nothing, and m_Indent is
                    // never cleared here.
                    if (m_Align == EStrAlign.AL_LEFT)
                        m_Align = EStrAlign.AL_NA;
                }
            }
        }
        [ClaAttribute]
        public ClaAlign RIGHT
        {
            get
            {
                if (m_Align == EStrAlign.AL_RIGHT)
                    return (m_Indent);
                return null;
            }
            set
            {
                if (value != null)
                {
                    m_Align = EStrAlign.AL_RIGHT;
                    m_Indent = value;
                }
                else
                {
                    if (m_Align == EStrAlign.AL_RIGHT)
                        m_Align = EStrAlign.AL_NA;
                }
            }
        }
        [ClaAttribute]
        public ClaAlign CENTER
        {
            get
            {
                if (m_Align == EStrAlign.AL_CENTER)
                    return (m_Indent);
                return null;
            }
            set
            {
                if (value != null)
                {
                    m_Align = EStrAlign.AL_CENTER;
                    m_Indent = value;
                }
                else
                {
                    if (m_Align == EStrAlign.AL_CENTER)
                        m_Align = EStrAlign.AL_NA;
                }
            }
        }
        [ClaAttribute]
        public ClaAlign DECIMAL
        {
            get
            {
                if (m_Align == EStrAlign.AL_DECIMAL)
                    return (m_Indent);
                return null;
            }
            set
            {
                if (value != null)
                {
                    m_Align = EStrAlign.AL_DECIMAL;
                    m_Indent = value;
                }
                else
                {
                    if (m_Align == EStrAlign.AL_DECIMAL)
                        m_Align = EStrAlign.AL_NA;
                }
            }
        }

        /// <summary>
        /// Rectangle is a struct, so ret is a copy and SetDefaultSize never alters m_Area.
        /// </summary>
        public override Rectangle GetAreaReal(Graphics gr)
        {
            Rectangle ret = m_Area;
            SetDefaultSize(ref ret, gr);
            return ret;
        }

        public override bool Draw(ClaGraphics cgr)
        {
            Graphics g = cgr.m_Graphics;
            return true;
        }

        private string Format(ClaAny val, CObjectPicture pic)
        {
            if (pic.Value != null)
            {
                string sPic = pic.Value.Trim().ToUpper();
                if (sPic.StartsWith("@S"))
                {
                    string sVal = val.ToString();
                    int iValLen = sVal.Length;
                    if (sPic.Length > 2)
                    {
                        // "@S" alone, with no digits after it, returns the whole value.
                        int i = (int)Clarion.RTLSupport.CastStringToLong(sPic.Substring(2));
                        // Example: with "@S5", "ABCDEFG" becomes "ABCDE", while "ABC" is shorter
                        // than 5 and is returned whole.
                        if (i < iValLen)
                            return sVal.Substring(0, i);
                    }
                    return sVal;
                }
                else
                {
                    // Any picture other than @S gets the value as a real number, so numeric and
                    // date pictures are formatted from a double.
                    double d = Clarion.RTLSupport.CastObjectToReal(val.Value);
                    return ClaString.Format(d, sPic);
                }
            }
            // A picture object whose Value is null behaves like no picture at all.
            return val.ToString();
        }
        /// <summary>
        /// Uses the picture on the USE variable first, then on m_text. With no picture, m_text is
        /// used as is. Blank output counts as nothing printed.
        /// </summary>
        private bool PrintOut(Graphics gr, CObjectPicture pic, Point origin, bool delayed)
        {
            string sVal = "";
            if (pic == null)
            {
                sVal = m_text;
            }
            else
            {
                // The USE variable takes precedence, so m_text is formatted only when no USE
                // variable is bound.
                if (m_Use != null)
                {
                    sVal = Format(m_Use, pic);
                }
                else
                {
                    if (m_text != null && m_text.Length > 0)
                    {
                        ClaAny val = new ClaAny();
                        val.Value = m_text;
                        sVal = Format(val, pic);
                    }
                }
            }
            bool ret = false;
            // A null Graphics or blank text returns false without any layout, even when text is
            // present.
            if (gr != null && sVal.Trim().Length > 0)
            {
                int max_col = 0;
                Rectangle sz = m_Area;
                sz.X = m_Area.X + origin.X;
                sz.Y = m_Area.Y + origin.Y;
                // The origin offset computed above is overwritten here, so the text is laid out
                // from the control's own top-left.
                sz.X = 0;
                sz.Y = 0;
                // Sizing runs before layout so that FormatOutText works in the default-sized
                // rectangle.
                SetDefaultSize(ref sz, gr);
                FormatOutText(gr, sVal, sz, 0, max_col);
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// A picture takes precedence over the text for sizing. Null text uses the base default
        /// size.
        /// </summary>
        public void SetDefaultSize(ref Rectangle rect, Graphics gr)
        {
            if (m_pict == null)
            {
                if (m_text == null)
                {
                    base.SetDefaultSize(ref rect, gr);
                    return;
                }
                SetStringDefaultSize(ref rect, gr, m_text);
            }
            else
            {
                // Size comes from the picture string, not from the value actually shown, so every
                // value gets the same width.
                SetPictureDefaultSize(ref rect, gr, m_pict.Value);
            }
        }
        public override void Init()
        {
            base.Init();
        }
        protected override bool SetProperty(
EProp prop,
object val)
        {
            // The base class handles a property first. The switch below runs only for codes the
            // base did not accept, and any case it handles returns true.
            bool ret = base.SetProperty(prop, val);
            if (ret == false)
            {
                int i;
                EStrAlign eAlign = EStrAlign.AL_NA;
                switch (prop)
                {
                    case EProp.angle:
                        // Example: ANGLE set from "90" passes through CastObjectToInt, so strings
                        // and numbers are both accepted.
                        i = Clarion.RTLSupport.CastObjectToInt(val);
                        ANGLE = i;
                        break;
                    // Each alignment code sets eAlign and then jumps to the shared case. AL_NA
                    // means the code was center itself.
                    case EProp._decimal:
                        eAlign = EStrAlign.AL_DECIMAL;
                        goto case EProp.center;
                    case EProp.decimaloffset:
                        eAlign = EStrAlign.AL_DECIMAL;
                        goto case EProp.centeroffset;
                    case EProp.right:
                        eAlign = EStrAlign.AL_RIGHT;
                        goto case EProp.center;
                    case EProp.rightoffset:
                        eAlign = EStrAlign.AL_RIGHT;
                        goto case EProp.centeroffset;
                    case EProp.left:
                        eAlign = EStrAlign.AL_LEFT;
                        goto case EProp.center;
                    case EProp.leftoffset:
                        eAlign = EStrAlign.AL_LEFT;
                        goto case EProp.centeroffset;
                    case EProp.center:
                        if (eAlign == EStrAlign.AL_NA)
                            eAlign = EStrAlign.AL_CENTER;
                        i = Clarion.RTLSupport.CastObjectToInt(val);
                        // Zero clears the alignment only when it is the one currently set, and
                        // resets the indent as well.
                        if (i == 0)
                        {
                            if (m_Align == eAlign)
                            {
                                m_Align = EStrAlign.AL_NA;
                                m_AlignIndent = 0;
                                m_AlignOffset = 0;
                            }
                        }
                        else
                        {
                            // Any non-zero value switches to this alignment and replaces whichever
                            // one was set before.
                            m_Align = eAlign;
                        }
                        break;
                    // An offset turns on that alignment, and stores the value converted from AT
                    // units to pixels.
                    case EProp.centeroffset:
                        if (eAlign == EStrAlign.AL_NA)
                            eAlign = EStrAlign.AL_CENTER;
                        m_Align = eAlign;
                        i = Clarion.RTLSupport.CastObjectToInt(val);
                        // Example: rightoffset 120 sets AL_RIGHT, m_AlignOffset 120 and
                        // m_AlignIndent to the pixel width of 120 AT units. This needs the owning
                        // window from GetWindow.
                        int offs = GetWindow().AtToPixelX(i);
                        m_AlignIndent = offs;
                        m_AlignOffset = i;
                        break;
                    case EProp.skip:
                        i = Clarion.RTLSupport.CastObjectToInt(val);
                        // Any non-zero value turns SKIP on, so 2 and -1 count the same as 1.
                        SKIP = !(i == 0);
                        break;
                    case EProp.trn:
                        i = Clarion.RTLSupport.CastObjectToInt(val);
                        TRN = !(i == 0);
                        break;
                    case EProp.text:
                        {
                            // Non-string values are stored in their ToString form. The picture is
                            // left untouched, so sizing still follows m_pict when one is set.
                            string sVal = val.ToString();
                            m_text = sVal;
                        }
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }

        protected override bool SetProperty(
EProp prop, int index,
object val)
        {
            // Adds nothing to the base. Indexed properties are only those the base class supports.
            bool ret = base.SetProperty(prop, index, val);
            if (ret == false)
            {
                return false;
            }
            return true;
        }

        protected override object GetProperty(EProp prop)
        {
            // Unlike SetProperty, this checks its own codes first and consults the base only for
            // codes it does not list.
            EStrAlign eAlign = EStrAlign.AL_NA;
            switch (prop)
            {
                case EProp.angle:
                    return ANGLE;
                case EProp._decimal:
                    eAlign = EStrAlign.AL_DECIMAL;
                    goto case EProp.center;
                case EProp.decimaloffset:
                    eAlign = EStrAlign.AL_DECIMAL;
                    goto case EProp.centeroffset;
                case EProp.right:
                    eAlign = EStrAlign.AL_RIGHT;
                    goto case EProp.center;
                case EProp.rightoffset:
                    eAlign = EStrAlign.AL_RIGHT;
                    goto case EProp.centeroffset;
                case EProp.left:
                    eAlign = EStrAlign.AL_LEFT;
                    goto case EProp.center;
                case EProp.leftoffset:
                    eAlign = EStrAlign.AL_LEFT;
                    goto case EProp.centeroffset;
                case EProp.center:
                    if (eAlign == EStrAlign.AL_NA)
                        eAlign = EStrAlign.AL_CENTER;
                    // Returns 1 only for the alignment that is currently active.
                    return m_Align == eAlign ? 1 : 0;
                case EProp.centeroffset:
                    if (eAlign == EStrAlign.AL_NA)
                        eAlign = EStrAlign.AL_CENTER;
                    // An active alignment reports the offset as it was set, and an inactive one
                    // reports an empty string.
                    if (m_Align == eAlign)
                        return m_AlignOffset;
                    return "";
                case EProp.skip:
                    // Booleans are reported as 1 or 0, matching the non-zero test used when they
                    // are set.
                    return SKIP ? 1 : 0;
                case EProp.trn:
                    return TRN ? 1 : 0;
                case EProp.text:
                    // Returns the raw text, not the picture-formatted output.
                    return m_text;
                default:
                    return base.GetProperty(prop);
            }
        }
        protected override object GetProperty(
EProp prop,
int index)
        {
            // Indexed reads are answered only by the base class.
            return base.GetProperty(prop, index);
        }
    }
}
