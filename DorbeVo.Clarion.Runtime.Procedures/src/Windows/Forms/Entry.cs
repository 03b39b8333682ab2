/*
 * A text box that keeps an unformatted stored value apart from the text it shows. It formats that
 * value through a picture string for display, and turns typed text back into the value when the
 * control validates. A picture that PictTemplate supports is parsed into an array of PictPlace
 * slots. Those slots drive keystroke editing, defaults, formatting and deformatting. Other
 * pictures go through ClaString's Format and Deformat. The Picture setter fills m_temp, m_bSPict
 * and MaxLength, which the key handlers, SetValue and ToText all read, and Value converts the
 * stored string to and from a typed object.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Clarion;

namespace Clarion.Windows.Forms
{
    /// <summary>
    /// m_val holds the value, and Text is derived from it by SetValue and ToText. Validation copies
    /// edited text back into m_val, so reading Value mid-edit returns the last validated value, not
    /// the text on screen.
    /// </summary>
    [
    Designer("Clarion.Windows.Forms.Design.EntryDesigner, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939"),
    System.Drawing.ToolboxBitmap(typeof(ClaRTLProcs.Resources.Entry)),
    ]
    public class Entry : TextBox
    {
        public Entry()
            : base()
        {
            // Gives m_val a string before ToText, SetValue or Value read it; with no picture yet,
            // Text becomes the empty string as well.
            SetValue("");
            if (!DesignMode)
                base.Validating += new CancelEventHandler(this.ValidatingHandler);
        }

        /// <summary>
        /// Deformats the current Text, through the template when one exists and otherwise through
        /// ClaString with m_pict. bValid reports whether the text fits the picture; it is called
        /// only from ValidatingHandler when a non-string picture is set.
        /// </summary>
        private string FromText(out bool bValid)
        {
            string sResult;
            if (m_temp != null)
                sResult = m_temp.Deformat(Text, out bValid);
            else
                sResult = ClaString.Deformat(Text, m_pict, out bValid, true);
            return sResult;
        }
        /// <summary>
        /// Handles the base Validating event. For a non-string picture it deformats the text: on
        /// success the value is stored and SetValue redraws Text in formatted form; on failure
        /// Cancel keeps focus in the control, Rejected is raised, and a beep may sound. Without
        /// such a picture the raw Text is stored. The new Validating event fires last, so its
        /// handlers see Cancel already set and can change it.
        /// </summary>
        public void ValidatingHandler(object sender, CancelEventArgs e)
        {
            if (m_pict != null && !m_bSPict)
            {
                bool bValid;
                string sValue = FromText(out bValid);
                e.Cancel = !bValid;
                if (bValid)
                    SetValue(sValue);
                else
                {
                    if (Rejected != null)
                        Rejected(sender, new EventArgs());
                    if (m_beep)
                    {
                        // Any exception from the beep is discarded, so the sound cannot stop
                        // validation or skip the forwarded event.
                        try { RTLProcs.BEEP(0xffffffff); }
                        catch (Exception) { }
                    }
                }
            }
            else
                SetValue(this.Text);
            // forward event
            if (Validating != null)
                Validating(sender, e);
        }

        /// <summary>
        /// Builds display text from m_val. A blank entry with a blank value under a template shows
        /// the template default. A blank time or date value shows as empty instead of a formatted
        /// zero.
        /// </summary>
        private string ToText()
        {
            // The blank test looks at the current Text and not only at m_val, so the default is
            // used only while the control shows nothing but spaces. For a template of digit, '-',
            // digit with an empty value this returns "0-0".
            if (Text.Trim(new char[] { ' ' }) == "")
            {
                if (m_temp != null && m_pict != null && PictTemplate.IsSupported(m_pict) &&
                    m_val.Trim(new char[] { ' ' }) == "")
                    return m_temp.GetDefault();
                else if (m_val.Trim(new char[] { ' ' }) == "")
                {
                    if (ClaString.IsTimePicture(m_pict) || 
                        ClaString.IsDatePicture(m_pict))
                        return "";
                }
            }
            // String pictures and no picture show m_val unchanged; SetValue truncates in that case
            // instead of calling here, but the Picture setter always calls here.
            if (m_pict == null || m_bSPict)
                return m_val;
            if (m_temp != null)
                return m_temp.Format(m_val);
            // Any other picture treats the value as a number: "12.5" becomes the real 12.5 and is
            // then formatted by ClaString.
            double nVal = RTLSupport.CastStringToReal(m_val);
            return ClaString.Format(nVal, m_pict);
        }

        // Cancel event
        public new event CancelEventHandler Validating;
        // Rejected event
        public event EventHandler Rejected;

        /// <summary>
        /// Overwrite mode, read only by OnKeyPress when no template is in use.
        /// </summary>
        [
        Category("Behavior"),
        Description("Set override input mode"),
        ]
        public bool Ovr
        {
            get { return m_ovr; }
            set
            {
                m_ovr = value;
            }
        }

        /// <summary>
        /// With a template, Delete does not remove the character at the caret but puts that slot's
        /// default character in its place and moves the caret one right, so the text length always
        /// equals the slot count. With digit slots and text "123", Delete at caret 2 gives "120".
        /// Past the last slot it falls through to normal TextBox handling.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && m_temp != null)
            {
                int nPos = SelectionStart;
                if (nPos < m_temp.GetLength())
                {
                    // Selecting one character and assigning SelectedText replaces that character
                    // in place.
                    SelectionLength = 1;
                    SelectedText = "" + m_temp.Places[nPos].GetDefaultChar();
                    SelectionStart = nPos + 1;
                    SelectionLength = 0;
                    e.Handled = true;
                }
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// With a template, Backspace resets the slot before the caret to its default, and a
        /// printable key is placed in the first slot from the caret that accepts it. Display slots
        /// passed on the way are rewritten with their own character, and a non-display slot that
        /// rejects the key stops the scan with a beep. Handled is set for every printable key, so
        /// the TextBox never inserts on its own and a key typed at the end is dropped. Without a
        /// template, overwrite mode is applied if enabled.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs args)
        {
            if (m_temp != null)
            {
                if (args.KeyChar == (char)Keys.Back)
                {
                    int nPos = SelectionStart;
                    if (nPos != 0 && nPos - 1 < m_temp.GetLength())
                    {
                        SelectionStart = nPos - 1;
                        SelectionLength = 1;
                        SelectedText = "" + m_temp.Places[nPos - 1].GetDefaultChar();
                        SelectionLength = 0;
                        // The caret is put back on the cleared slot, not left after it, so
                        // repeated Backspace walks left one slot at a time.
                        SelectionStart = nPos - 1;
                        args.Handled = true;
                    }
                }
                else if (!Char.IsControl(args.KeyChar))
                {
                    char nKeyChar = args.KeyChar;
                    // try to find next match
                    int nPos = SelectionStart;
                    // Example: slots digit, '-', digit with the caret at 1 and key '5': slot 1
                    // rejects '5' but is a display slot, so '-' is rewritten and the scan moves
                    // on; slot 2 accepts '5' and the scan ends.
                    while (nPos < m_temp.GetLength())
                    {
                        if (m_temp.Places[nPos].IsMatch(nKeyChar))
                        {
                            SelectionStart = nPos;
                            SelectionLength = 1;
                            SelectedText = "" + nKeyChar;
                            SelectionLength = 0;
                            break;
                        }
                        else if (m_temp.Places[nPos].IsDisplay())
                        {
                            SelectionStart = nPos;
                            SelectionLength = 1;
                            SelectedText = "" + m_temp.Places[nPos].Display;
                            SelectionLength = 0;
                            ++nPos;
                        }
                        else
                        {
                            RTLProcs.BEEP(0xffffffff);
                            break;
                        }
                    }
                    args.Handled = true;
                }
                // Base handling still runs so KeyPress subscribers see the key, with Handled
                // already set.
                base.OnKeyPress(args);
            }
            else
            {
                // In overwrite mode the character at the caret is replaced instead of inserting.
                // With MaxLength 5 and the caret at 5 the key is dropped; Handled blocks the
                // normal insert either way.
                if (m_ovr && !Char.IsControl(args.KeyChar))
                {
                    if (SelectionStart < MaxLength)
                    {
                        SelectionLength = 1;
                        SelectedText = "" + args.KeyChar;
                        SelectionLength = 0;
                    }
                    args.Handled = true;
                }
                base.OnKeyPress(args);
            }
        }

        /// <summary>
        /// The get accessor converts m_val to the type chosen by ValueType. The set accessor
        /// converts any supported object to a string according to the picture and redisplays it
        /// through SetValue. It is hidden from designer serialization, so only code or data binding
        /// sets it.
        /// </summary>
        [
        Description("Set/get value for the control"),
        Category("Data"),
        Bindable(true),
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        System.ComponentModel.DisplayName("Value")
        ]
        public object Value
        {
            get
            {
                return TypeConvFromValue();
            }
            set
            {
                string sValue = TypeConvToValue(value);
                SetValue(sValue);
            }
        }

        /// <summary>
        /// m_val is always updated, but Text is left alone in design mode. Non-string pictures show
        /// the formatted value. Otherwise the text is cut to MaxLength: with MaxLength 3, "abcde"
        /// shows "abc" while m_val keeps "abcde".
        /// </summary>
        private void SetValue(string strVal)
        {
            m_val = strVal;
            if (DesignMode)
                return;
            if (m_pict != null && !m_bSPict)
                Text = ToText();
            else if (MaxLength < m_val.Length)
                Text = m_val.Substring(0, MaxLength);
            else
                Text = m_val;
        }

        /// <summary>
        /// Each member selects one conversion in TypeConvFromValue.
        /// </summary>
        public enum EntryValueType
        {
            STRING, CLASTRING, ASTRING, CSTRING, PSTRING,
            DECIMAL, CLADECIMAL, PDECIMAL,
            TIME, DATE, DATETIME, 
            BOOL, CHAR, SBYTE, BYTE, SHORT, USHORT, SIGNED, UNSIGNED, LONG, ULONG,
            REAL, SREAL,
        };

        private EntryValueType m_eValueType;
        /// <summary>
        /// Stays true until ValueType is first assigned; from then on m_eValueType is returned and
        /// the picture no longer decides the type.
        /// </summary>
        private bool m_bDefaultValueType = true;

        [Category("Behavior")]
        [Description("Get/Set type of value for the control")]
        public EntryValueType ValueType
        {
            // In default mode the type follows the picture, tested in order: time, date, numeric
            // or scientific, then STRING. Changing Picture therefore changes what Value returns
            // until ValueType is set explicitly.
            get {
                if (m_bDefaultValueType) {
                    if (ClaString.IsTimePicture(m_pict))
                        return EntryValueType.TIME;
                    else if (ClaString.IsDatePicture(m_pict))
                        return EntryValueType.DATE;
                    else if (ClaString.IsNumericPicture(m_pict) ||
                             ClaString.IsScientificPicture(m_pict))
                        return EntryValueType.CLADECIMAL;
                    else
                        return EntryValueType.STRING;
                }
                else
                    return m_eValueType;
            }
            set { m_eValueType = value; m_bDefaultValueType = false; }
        }

        /// <summary>
        /// Uses exact Type equality, so a class derived from a listed type is rejected.
        /// </summary>
        private bool IsSupportedType(Type oType)
        {
            if (oType == typeof(string) ||
               oType == typeof(ClaString) ||
               oType == typeof(decimal) ||
               oType == typeof(ClaDecimal) ||
               oType == typeof(ClaTime) ||
               oType == typeof(ClaDate) ||
               oType == typeof(DateTime) ||
               oType == typeof(bool) ||
               oType == typeof(char) ||
               oType == typeof(sbyte) ||
               oType == typeof(byte) ||
               oType == typeof(short) ||
               oType == typeof(ushort) ||
               oType == typeof(int) ||
               oType == typeof(uint) ||
               oType == typeof(long) ||
               oType == typeof(ulong) ||
               oType == typeof(double) ||
               oType == typeof(float))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Converts an assigned value to stored text. DBNull is treated as null. Unsupported types
        /// throw InvalidCastException. Time and date pictures convert through ClaTime and ClaDate,
        /// and accept DateTime directly. For other pictures, a DateTime becomes its date number under
        /// numeric pictures and plain text otherwise.
        /// </summary>
        private string TypeConvToValue(object oVal)
        {
            // A DBNull from data binding is handled as null.
            if (oVal == System.DBNull.Value)
                oVal = null;
            // Unsupported types are refused before any conversion is tried.
            if (oVal != null && !IsSupportedType(oVal.GetType()))
                throw new InvalidCastException();
            string sVal;
            // The picture is tested before the runtime type, so under a time or date picture a
            // DateTime becomes a ClaTime or ClaDate rather than text.
            if (ClaString.IsTimePicture(m_pict))
            {
                if (oVal is DateTime)
                    sVal = ((ClaTime)(DateTime)oVal).ToString();
                else
                    sVal = RTLSupport.CastObjectToTypedObject(
                            oVal, "Clarion.ClaTime" ).ToString();
            }
            else if (ClaString.IsDatePicture(m_pict))
            {
                if (oVal is DateTime)
                    sVal = ((ClaDate)(DateTime)oVal).ToString();
                else
                    sVal = RTLSupport.CastObjectToTypedObject(
                            oVal, "Clarion.ClaDate").ToString();
            }
            else if (oVal is DateTime)
            {
                // Under a numeric picture a DateTime is stored as its ClaDate number, which ToText
                // then formats as a number.
                if (ClaString.IsNumericPicture(m_pict) ||
                    ClaString.IsScientificPicture(m_pict))
                    sVal = (string)RTLSupport.CastObjectToTypedObject(
                                (decimal)(ClaDate)(DateTime)oVal, "System.String");
                else
                    sVal = Convert.ToString(oVal);
            }
            else
                sVal = (string)RTLSupport.CastObjectToTypedObject(oVal, "System.String");
            return sVal;
        }

        /// <summary>
        /// Every case passes m_val and a target type name to RTLSupport.CastObjectToTypedObject.
        /// DECIMAL also unwraps the ClaDecimal result to a plain decimal, and DATETIME turns a
        /// ClaTime or ClaDate into DateTime.
        /// </summary>
        private object TypeConvFromValue()
        {
            object oRet;
            switch (ValueType)
            {
            case EntryValueType.STRING:
                oRet = m_val;
                break;
            case EntryValueType.CLASTRING:
                oRet = RTLSupport.CastObjectToTypedObject(
                                    m_val, "Clarion.ClaString");
                break;
            case EntryValueType.ASTRING:
                oRet = RTLSupport.CastObjectToTypedObject(
                                    m_val, "ASTRING");
                break;
            case EntryValueType.CSTRING:
                oRet = RTLSupport.CastObjectToTypedObject(
                                    m_val, "CSTRING");
                break;
            case EntryValueType.PSTRING:
                oRet = RTLSupport.CastObjectToTypedObject(
                                    m_val, "PSTRING");
                break;
            case EntryValueType.TIME:
                oRet = RTLSupport.CastObjectToTypedObject(
                                    m_val, "Clarion.ClaTime");
                break;
            case EntryValueType.DATE:
                oRet = RTLSupport.CastObjectToTypedObject(
                                    m_val, "Clarion.ClaDate");
                break;
            case EntryValueType.DATETIME:
                if (ClaString.IsTimePicture(m_pict))
                    oRet = (DateTime)(ClaTime)(RTLSupport.CastObjectToTypedObject(
                                                m_val, "Clarion.ClaTime"));
                else if (ClaString.IsDatePicture(m_pict))
                    oRet = (DateTime)(ClaDate)(RTLSupport.CastObjectToTypedObject(
                                                m_val, "Clarion.ClaDate"));
                else
                {
                    // With no time or date picture the stored text is parsed directly; an
                    // InvalidCastException yields new DateTime(), which equals DateTime.MinValue.
                    try {
                        oRet = Convert.ToDateTime(m_val);
                    }
                    catch (InvalidCastException) {
                        oRet = new DateTime();
                    }
                }
                break;
            case EntryValueType.DECIMAL:
                oRet = (decimal)(ClaDecimal)RTLSupport.CastObjectToTypedObject(
                                    m_val, "Clarion.ClaDecimal");
                break;
            case EntryValueType.CLADECIMAL:
                oRet = RTLSupport.CastObjectToTypedObject(
                                    m_val, "Clarion.ClaDecimal");
                break;
            case EntryValueType.PDECIMAL:
                oRet = RTLSupport.CastObjectToTypedObject(
                                    m_val, "PDECIMAL");
                break;
            case EntryValueType.BOOL:
                oRet = RTLSupport.CastObjectToTypedObject(m_val, "System.Boolean");
                break;
            case EntryValueType.CHAR:
                oRet = RTLSupport.CastObjectToTypedObject(m_val, "System.Char");
                break;
            case EntryValueType.SBYTE:
                oRet = RTLSupport.CastObjectToTypedObject(m_val, "System.SByte");
                break;
            case EntryValueType.BYTE:
                oRet = RTLSupport.CastObjectToTypedObject(m_val, "System.Byte");
                break;
            case EntryValueType.SHORT:
                oRet = RTLSupport.CastObjectToTypedObject(m_val, "System.Int16");
                break;
            case EntryValueType.USHORT:
                oRet = RTLSupport.CastObjectToTypedObject(m_val, "System.UInt16");
                break;
            case EntryValueType.SIGNED:
                oRet = RTLSupport.CastObjectToTypedObject(m_val, "System.Int32");
                break;
            case EntryValueType.UNSIGNED:
                oRet = RTLSupport.CastObjectToTypedObject(m_val, "System.UInt32");
                break;
            case EntryValueType.LONG:
                oRet = RTLSupport.CastObjectToTypedObject(m_val, "System.Int64");
                break;
            case EntryValueType.ULONG:
                oRet = RTLSupport.CastObjectToTypedObject(m_val, "System.UInt64");
                break;
            case EntryValueType.REAL:
                oRet = RTLSupport.CastObjectToTypedObject(m_val, "System.Double");
                break;
            case EntryValueType.SREAL:
                oRet = RTLSupport.CastObjectToTypedObject(m_val, "System.Single");
                break;
            default:
                oRet = m_val;
                break;
            }
            return oRet;
        }

        /// <summary>
        /// Read only when validation rejects the text.
        /// </summary>
        private bool m_beep;

        [Category("Behavior")]
        [Description("If beep on error")]
        public bool BeepOnError
        {
            get { return m_beep; }
            set { m_beep = value; }
        }

        /// <summary>
        /// The setter checks the picture with GetPictureInfo and throws NotSupportedException with
        /// its message when it is invalid. A string picture sets MaxLength to the picture length
        /// and uses no template. A picture that PictTemplate supports builds one and uses its slot
        /// count, and any other picture allows 32000 characters. A null value skips all of this and
        /// leaves m_temp, m_bSPict and MaxLength as they were.
        /// </summary>
        [
        Category("Behavior"),
        Description("Set picture for the control"),
        Editor("Clarion.Windows.Forms.Design.PictureStringUIEditor, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939", typeof(System.Drawing.Design.UITypeEditor))
        ]
        public string Picture
        {
            get { return m_pict; }
            set
            {
                if (value != null)
                {
                    int nLen;
                    bool bResult;
                    string sErrMsg;
                    ClaString.GetPictureInfo(value, out nLen, out bResult, out sErrMsg);
                    if (!bResult)
                        throw new System.NotSupportedException(sErrMsg);
                    m_bSPict = ClaString.IsStringPicture(value);
                    // Cleared first, so a template from an earlier picture never survives a change
                    // to a picture that has none.
                    m_temp = null;
                    if (m_bSPict)
                        this.MaxLength = nLen;
                    else if (PictTemplate.IsSupported(value))
                    {
                        m_temp = new PictTemplate();
                        m_temp.ParsePicture(value);
                        this.MaxLength = m_temp.GetLength();
                    }
                    else
                        this.MaxLength = 32000;
                }
                // Text is rebuilt from the stored value, so assigning a picture reformats what is
                // shown without changing m_val.
                m_pict = value; this.Text = ToText();
            }
        }

        /// <summary>
        /// True for string pictures, which skip both formatting and deformatting.
        /// </summary>
        private bool m_bSPict;
        /// <summary>
        /// The unformatted value; Text is only a view of it.
        /// </summary>
        private string m_val;
        private string m_pict;
        private bool m_ovr;
        /// <summary>
        /// Non-null only for pictures that PictTemplate.IsSupported accepts.
        /// </summary>
        private PictTemplate m_temp;
    }

    /// <summary>
    /// Parses a picture into one PictPlace per displayed character. ParsePicture must be called
    /// first, since m_places is null until then. Entry uses the slots for editing and defaults, and
    /// Format and Deformat convert between stored and displayed text.
    /// </summary>
    public class PictTemplate
    {
        public PictTemplate() : base()
        {
        }

        /// <summary>
        /// Set to PIC_PATTERN by ParsePatternPict; Format and Deformat branch on it.
        /// </summary>
        private PictType m_pictype;

        private string m_pict;
        private bool m_blank;
        private PictPlace[] m_places;

        private static bool IsKeyInPict(string pict)
        {
            pict = pict.Trim();
            if (pict.Length < 3)
                return false;
            if (pict[0] != '@')
                return false;
            if (pict[1] != 'K' && pict[1] != 'k')
                return false;
            return true;
        }
        /// <summary>
        /// Same test as IsKeyInPict, with 'P' or 'p' as the second character.
        /// </summary>
        private static bool IsPatternPict(string pict)
        {
            pict = pict.Trim();
            if (pict.Length < 3)
                return false;
            if (pict[0] != '@')
                return false;
            if (pict[1] != 'P' && pict[1] != 'p')
                return false;
            return true;
        }
        public static bool IsSupported(string pict)
        {
            return IsKeyInPict(pict) || IsPatternPict(pict);
        }

        public PictPlace[] Places { get { return m_places; } }
        /// <summary>
        /// The slot count, used by Entry as MaxLength and as the bound for caret editing.
        /// </summary>
        public int GetLength() { return m_places.Length; }

        /// <summary>
        /// Pattern pictures are formatted as numbers. Otherwise str is matched slot by slot: any
        /// mismatch returns the default text. When str covers every slot, it is cut to the slot
        /// count. When it ends early, it is returned as is if its last character sits on a StopHere
        /// slot, and otherwise padded with the remaining defaults. Example: three digit slots and
        /// "12" give "000" cut to "0", so "120".
        /// </summary>
        public string Format(string str)
        {
            if (m_pictype == PictType.PIC_PATTERN)
            {
                double nVal = RTLSupport.CastStringToReal(str);
                return ClaString.Format(nVal, m_pict);
            }
            bool bMatchs = true, bNotAll = true;
            int nIndex = 0;
            foreach (PictPlace place in m_places)
            {
                if (nIndex < str.Length)
                {
                    if (place.IsMatch(str[nIndex]))
                        ++nIndex;
                    else
                    {
                        bMatchs = false;
                        break;
                    }
                }
                else
                {
                    bNotAll = false;
                    break;
                }
            }
            if (bMatchs)
            {
                if (bNotAll)
                    return str.Substring(0, nIndex);
                else
                {
                    if (str.Length > 0 && str.Length <= m_places.Length &&
                        m_places[str.Length - 1].StopHere)
                        return str;
                    else
                    {
                        string sResult = GetDefault();
                        if (str.Length > 0) {
                            sResult = sResult.Substring(str.Length);
                            sResult = str + sResult;
                        }
                        return sResult;
                    }
                }
            }
            else
                return GetDefault();
        }

        /// <summary>
        /// Pattern pictures use ClaString.Deformat. Key-in text is split at the first StopHere
        /// slot: characters up to and including it always go into the result, and the rest is kept
        /// only if a non-display slot after it holds something other than ' ' or '0'. A '0' in a
        /// blank-zero slot becomes ' ', and bValid is always true here.
        /// </summary>
        public string Deformat(string str, out bool bValid)
        {
            if (m_pictype == PictType.PIC_PATTERN)
            {
                string sRet = ClaString.Deformat(
                                        str, m_pict, out bValid, true);
                return sRet;
            }
            else if (m_pictype == PictType.PIC_KEYIN)
            {
                bValid = true;
                string sRet1 = "", sRet2 = "";
                bool bNotEmpty = false, bStopped = true;
                int nIndex = 0;
                foreach (char chit in str)
                {
                    if (nIndex >= GetLength())
                        break;
                    // Example: slots digit, digit|, digit, digit. "1200" returns "12" and "1234"
                    // returns "1234"; with no StopHere slot every character stays in the first
                    // part.
                    if (bStopped) {
                        if (m_places[nIndex].ElemType == PictElemType.EL_DIGITBLANKZERO &&
                            chit == '0')
                            sRet1 += ' ';
                        else
                            sRet1 += chit;
                        if (m_places[nIndex].StopHere)
                            bStopped = false;
                    } else {
                        if (m_places[nIndex].ElemType == PictElemType.EL_DIGITBLANKZERO &&
                            chit == '0')
                            sRet2 += ' ';
                        else
                            sRet2 += chit;
                        if (m_places[nIndex].ElemType != PictElemType.EL_DISPLAYCHAR &&
                            chit != ' ' && chit != '0')
                            bNotEmpty = true;
                    }
                    ++nIndex;
                }
                return sRet1 + (bNotEmpty ? sRet2 : "");
            }
            else
            {
                string sRet = "";
                bValid = true;
                int nIndex = 0;
                foreach (char chit in str)
                {
                    if (nIndex >= GetLength())
                        break;
                    if (m_places[nIndex].ElemType == PictElemType.EL_DIGITBLANKZERO)
                        sRet += ' ';
                    else
                        sRet += chit;
                    ++nIndex;
                }
                return sRet;
            }
        }
        /// <summary>
        /// One default character per slot, so digit, '-', blank-zero gives "0- ".
        /// </summary>
        public string GetDefault()
        {
            string sResult = "";
            foreach (PictPlace place in m_places)
                sResult += place.GetDefaultChar();
            return sResult;
        }

        /// <summary>
        /// ClaString supplies the pattern string: '#' becomes a digit slot, '&lt;' a blank-zero
        /// digit slot, and any other character a display slot. An invalid picture throws
        /// ArgumentException with ClaString's message.
        /// </summary>
        public void ParsePatternPict(string pict)
        {
            int nLen;
            bool bResult;
            string sErrMsg;
            string sPtn;
            bool bBlank;
            System.Collections.ArrayList arrPlaces = new System.Collections.ArrayList();
            ClaString.GetPatternPictureInfo(pict, out nLen, out bResult, out sErrMsg, out sPtn, out bBlank);
            if (!bResult)
                throw new System.ArgumentException(sErrMsg);
            m_blank = bBlank;
            for (int n = 0; n < sPtn.Length; ++n)
            {
                char chp = sPtn[n];
                switch (chp)
                {
                case '#':
                    arrPlaces.Add(new PictPlace(PictElemType.EL_DIGIT));
                    break;
                case '<':
                    arrPlaces.Add(new PictPlace(PictElemType.EL_DIGITBLANKZERO));
                    break;
                default:
                    arrPlaces.Add(new PictPlace(chp));
                    break;
                }
            }
            m_places = (PictPlace[])arrPlaces.ToArray(typeof(PictPlace));
            m_pictype = PictType.PIC_PATTERN;
        }
        /// <summary>
        /// m_pict is stored first because pattern Format and Deformat pass it back to ClaString. In
        /// the key-in mask, '@' is a letter, '#' a digit, '&lt;' a blank-zero digit, '?' any
        /// character, '^' upper case, '_' lower case, and '\' makes the next character a display
        /// slot. A backslash at the end throws. So "##|-##" yields digit, digit with StopHere, '-',
        /// digit, digit.
        /// </summary>
        public void ParsePicture(string pict)
        {
            m_pict = pict;
            if (IsPatternPict(pict)) {
                ParsePatternPict(pict);
                return;
            }
            int nLen;
            bool bResult;
            string sErrMsg;
            string sMask;
            bool bBlank;
            System.Collections.ArrayList arrPlaces = new System.Collections.ArrayList();
            ClaString.GetKeyInPictureInfo(pict, out nLen, out bResult, out sErrMsg, out sMask, out bBlank);
            if (!bResult)
                throw new System.ArgumentException(sErrMsg);
            m_blank = bBlank;
            for (int n = 0; n < sMask.Length; ++n)
            {
                char chm = sMask[n];
                switch (chm)
                {
                case '@':
                    arrPlaces.Add(new PictPlace(PictElemType.EL_LETTER));
                    break;
                case '#':
                    arrPlaces.Add(new PictPlace(PictElemType.EL_DIGIT));
                    break;
                case '<':
                    arrPlaces.Add(new PictPlace(PictElemType.EL_DIGITBLANKZERO));
                    break;
                case '\\':
                    if (n + 1 < sMask.Length) {
                        arrPlaces.Add(new PictPlace(sMask[n + 1]));
                        ++n;
                    }
                    else
                        throw new System.ArgumentException("Illegal picture token");
                    break;
                case '?':
                    arrPlaces.Add(new PictPlace(PictElemType.EL_ANYCHAR));
                    break;
                case '^':
                    arrPlaces.Add(new PictPlace(PictElemType.EL_UPPERCHAR));
                    break;
                case '_':
                    arrPlaces.Add(new PictPlace(PictElemType.EL_LOWERCHAR));
                    break;
                default:
                    arrPlaces.Add(new PictPlace(chm));
                    break;
                }
                // A '|' after a token marks the slot just added as StopHere and is skipped, so it
                // never becomes a slot of its own.
                if (n + 1 < sMask.Length && sMask[n + 1] == '|') 
                {
                    if (arrPlaces.Count > 0)
                        ((PictPlace)arrPlaces[arrPlaces.Count - 1]).StopHere = true;
                    ++n;
                }
            }
            m_places = (PictPlace[])arrPlaces.ToArray(typeof(PictPlace));
        }
    }

    /// <summary>
    /// A single picture position: an element type, a literal character for display slots, and a
    /// StopHere flag.
    /// </summary>
    public class PictPlace
    {
        /// <summary>
        /// A character argument always makes a display slot that shows that character.
        /// </summary>
        public PictPlace(char ch)
        {
            m_display = ch;
            m_type = PictElemType.EL_DISPLAYCHAR;
        }
        public PictPlace(PictElemType tp)
        {
            m_type = tp;
        }

        private PictElemType m_type;
        private char m_display;
        private bool m_stophere;
        
        public bool StopHere
        {
            get { return m_stophere; }
            set { m_stophere = value; }
        }

        public bool IsDisplay() { return m_type == PictElemType.EL_DISPLAYCHAR; }
        public char Display { get { return m_display; } }
        public PictElemType ElemType { get { return m_type; } }
        /// <summary>
        /// Digits default to '0', display slots to their own character, and every other slot,
        /// including blank-zero, to a space.
        /// </summary>
        public char GetDefaultChar()
        {
            switch (m_type)
            {
            case PictElemType.EL_DIGIT:
                return '0';
            case PictElemType.EL_DIGITBLANKZERO:
                return ' ';
            case PictElemType.EL_DISPLAYCHAR:
                return m_display;
            default:
                return ' ';
            }
        }

        /// <summary>
        /// Letter, upper and lower slots also accept a space, and so do blank-zero slots; plain
        /// digit slots do not accept a space.
        /// </summary>
        public bool IsMatch(char ch)
        {
            switch (m_type)
            {
            case PictElemType.EL_LETTER:
                // Char.IsLetter is Unicode-aware, so accented and non-Latin letters match as well.
                return Char.IsLetter(ch) || ch == ' ';
            case PictElemType.EL_DIGIT:
                return Char.IsDigit(ch);
            case PictElemType.EL_DIGITBLANKZERO:
                return Char.IsDigit(ch) || ch == ' ';
            case PictElemType.EL_DISPLAYCHAR:
                return ch == m_display;
            case PictElemType.EL_ANYCHAR:
                return true;
            case PictElemType.EL_UPPERCHAR:
                return (Char.IsLetter(ch) && Char.IsUpper(ch)) || ch == ' ';
            case PictElemType.EL_LOWERCHAR:
                return (Char.IsLetter(ch) && Char.IsLower(ch)) || ch == ' ';
            default:
                return false;
            }
        }
    }
}
