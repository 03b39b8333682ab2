/*
 * Value carriers for Clarion control and report attributes, where -1 usually means "use the
 * default". ClaFONT turns its typeface, size, style, colour and character set into a
 * System.Drawing font and colour. The remaining classes hold paper, indent, variable, true/false
 * text, STATE3 and integer values.
 */
using System.Windows.Forms;
using System.Web;

namespace Clarion.Controls
{
	public class ClaFONT
	{
        string m_typeface;
        int m_size;
        int m_color;
        int m_style;
        int m_charset;

        public ClaFONT(
            [ClaDefaultValue("")]string typeface,
            [ClaDefaultValue(-1)]int size,
            [ClaDefaultValue(0)]int color,
            [ClaDefaultValue(-1)]int style,
            [ClaDefaultValue(-1)]int charset)
        {
            m_typeface = typeface;
            m_size = size;
            m_color = color;
            m_style = style;
            m_charset = charset;
        }

        public string typeface
        {
            get
            {
                return m_typeface;
            }
            set
            {
                m_typeface = value;
            }
        }

        public int size
        {
            get
            {
                return m_size;
            }
            set
            {
                m_size = value;
            }
        }
        public int color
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
        public int style
        {
            get
            {
                return m_style;
            }
            set
            {
                m_style = value;
            }
        }

        public int charset
        {
            get
            {
                return m_charset;
            }
            set
            {
                m_charset = value;
            }
        }

        /// <summary>
        /// A style value holds a weight in its low 12 bits, compared against these levels.
        /// </summary>
        private enum FStyle
        {
            F_THIN = 100,
            F_REGULAR = 400,
            F_BOLD = 700,
            F_MASK = 0x0fff
        }

        /// <summary>
        /// Italic, underline and strikeout flags held in the high bits of a style value.
        /// </summary>
        private enum FStyleEx
        {
            F_EX_ITALIC = 0x1000,
            F_EX_UNDERLINE = 0x2000,
            F_EX_STRIKEOUT = 0x4000,
            F_EX_MASK = 0xf000
        }

        /// <summary>
        /// A style of -1 gives Regular. Any weight above 400 gives Bold, and lighter weights give
        /// Regular. 0x12BC (weight 700 plus the italic flag) gives Bold | Italic.
        /// </summary>
        public System.Drawing.FontStyle GetStyle()
        {
            if (style == -1)
                return System.Drawing.FontStyle.Regular;
            else
            {
                System.Drawing.FontStyle st;
                int style1 = style & (int)FStyle.F_MASK;
                int style2 = style & (int)FStyleEx.F_EX_MASK;

                if (style1 > (int)FStyle.F_REGULAR)
                    st = System.Drawing.FontStyle.Bold;
                else
                    st = System.Drawing.FontStyle.Regular;
                if ((style2 & (int)FStyleEx.F_EX_ITALIC) == (int)FStyleEx.F_EX_ITALIC)
                    st |= System.Drawing.FontStyle.Italic;
                if ((style2 & (int)FStyleEx.F_EX_STRIKEOUT) == (int)FStyleEx.F_EX_STRIKEOUT)
                    st |= System.Drawing.FontStyle.Strikeout;
                if ((style2 & (int)FStyleEx.F_EX_UNDERLINE) == (int)FStyleEx.F_EX_UNDERLINE)
                    st |= System.Drawing.FontStyle.Underline;

                return st;
            }
        }

        /// <summary>
        /// An empty typeface falls back to the generic sans-serif family, and a size of -1 to 10.
        /// The typeface must not be null, since its Length is read.
        /// </summary>
        public System.Drawing.Font GetFont() {

            System.Drawing.Font font;
            string sFontName;
            if (typeface.Length == 0)
                sFontName = System.Drawing.FontFamily.GenericSansSerif.Name;
            else
                sFontName = typeface;

            int fontSize = size;
            if (fontSize == -1)
                fontSize = 10;

            // A charset of -1 uses the Font constructor without a character set. Otherwise the
            // charset is passed as a byte, with the size in points.
            if (charset == -1)
                font = new System.Drawing.Font(sFontName, fontSize, GetStyle());
            else
                font = new System.Drawing.Font(sFontName, fontSize, GetStyle(), System.Drawing.GraphicsUnit.Point, (byte)charset);
            return font;
        }

        public System.Drawing.Color GetColor()
        {
            return ClaCOLOR.GetColor(m_color);
        }

        public static System.Drawing.Font GetDefaultFont()
        {
            // Every setting is the default, so the result is a 10-point regular generic sans-serif
            // font.
            ClaFONT f = new ClaFONT("",-1,-1,-1,-1);
            return f.GetFont();
        }

    }

    public class ClaPAPER
    {
        int m_type;
        int m_width;
        int m_height;
        public ClaPAPER(
            [ClaDefaultValue(-1)]int type, 
            [ClaDefaultValue(-1)]int width, 
            [ClaDefaultValue(-1)]int height)
        {
            m_type = type;
            m_width = width;
            m_height = height;
        }

        public int type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }

        public int width
        {
            get
            {
                return m_width;
            }
            set
            {
                m_width = value;
            }
        }

        public int height
        {
            get
            {
                return m_height;
            }
            set
            {
                m_height = value;
            }
        }
    }

    public class ClaAlign {
        int m_nIndent;
        public ClaAlign([ClaDefaultValue(0)]int indent)
        {
            m_nIndent = indent;
        }

        public int Indent
        {
            get
            {
                return m_nIndent;
            }
            set 
            {
                m_nIndent = value;
            }
        }
    }

    public class ClaVar {
        ClaAny m_var;

        public ClaVar([ParamType(EParamType.AnyRef), ClaDefaultValue] ClaAny vr)
        {
            m_var = vr;
        }

        public ClaAny var
        {
            get
            {
                return m_var;
            }
            set 
            {
                m_var = value;
            }
        }

        /// <summary>
        /// Copies val's value into the referenced variable. Nothing happens when no variable is
        /// held.
        /// </summary>
        public void Assign(ClaAny val)
        {
            if (m_var != null)
                m_var.Value = val.Value;
        }
    }

    public class ClaValue
    {
        string m_True;
        string m_False;

        /// <summary>
        /// With only a true value given, the false value is the empty string.
        /// </summary>
        public ClaValue(string trueVal)
        {
            m_True = trueVal;
            m_False = "";
        }

        public ClaValue(string trueVal, string falseVal)
        {
            m_True = trueVal;
            m_False = falseVal;
        }

        public string TrueValue
        {
            get
            {
                return m_True;
            }
            set
            {
                m_True = value;
            }
        }

        public string FalseValue
        {
            get
            {
                return m_False;
            }
            set
            {
                m_False = value;
            }
        }
        
    }

    public class ClaState3
	{
	    string m_State3;

        public ClaState3()
        {
            m_State3=string.Empty;
        }

        public ClaState3(string state3Val)
        {
            m_State3 = state3Val;
        }

        /// <summary>
        /// Always true, whatever the held value.
        /// </summary>
        public bool Enable
        {
            get 
            {
                return true;
            }
        }
        
        public string Value
        {
            get
            {
                return m_State3;
            }
            set
            {
                m_State3 = value;
            }
        }


        /// <summary>
        /// Gives "STATE3" when no value is set (null or empty), otherwise, for example,
        /// "STATE3(x)".
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(m_State3))
                return "STATE3";
            return "STATE3(" + m_State3 + ")";
        }
	}

    /// <summary>
    /// Tells an explicitly given integer apart from one that was left out.
    /// </summary>
    public class ClaIntVal
    {
        bool m_bDefault = false;
        int m_val;

        /// <summary>
        /// Only this constructor marks the value as defaulted. Value then reads 0.
        /// </summary>
        public ClaIntVal()
        {
            m_bDefault = true;
        }

        public ClaIntVal(int val)
        {
            m_val = val;
        }

        public int Value
        {
            get
            {
                return m_val;
            }
        }

        public bool IsDefault
        {
            get
            {
                return m_bDefault;
            }
        }
    }

    public class ClaIntVals
    {
        public ClaIntVals([ClaDefaultValue(0)]params int[] vals)
        {
        }
    }

    public class ClaStr2Vals
    {
        public ClaStr2Vals(string val, [ClaDefaultValue("")]   string val1)
        {
        }
    }
}
