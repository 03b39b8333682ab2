/*
 * Draws report check boxes and radio buttons and answers their numeric property queries. Both
 * share one class: m_bCheck picks a square mark for CHECK or a circle for RADIO, and m_Align
 * places the mark before or after the caption. An optional ClaValue holds the true and false
 * values that the use variable is compared against. A check box works out its state from its own
 * use variable through UseNonZero. A radio asks whether its parent OPTION's variable equals its
 * own value, and OPTION uses the same GetSelectedVal when a choice is set by control number.
 */
using System;
using System.Drawing;

namespace Clarion.Controls
{
    namespace Reports
    {
        public class CHECK : CRepControl
        {
            public new static CValidator GetValidator()
            {
                CSimpleValidator val = (CSimpleValidator)CRepControl.GetValidator();
                val.SetType(typeof(CHECK));
                return val;
            }

            /// <summary>
            /// Starts with an empty caption and no alignment, so Print takes the non-left branch
            /// and puts the mark at the left edge.
            /// </summary>
            public CHECK()
                : base()
            {
                m_Text = "";
                m_Align = EStrAlign.AL_NA;
            }

            /// <summary>
            /// Same as the default constructor but with a caption; with no VALUE set, a radio uses
            /// this caption as its selected value.
            /// </summary>
            public CHECK(string text)
                : base()
            {
                m_Text = text;
                m_Align = EStrAlign.AL_NA;
            }

            /// <summary>
            /// Setting LEFT to false switches to right alignment instead of clearing it, unlike the
            /// numeric left property, which clears to no alignment.
            /// </summary>
            [ClaAttribute()]
            public bool LEFT
            {
                get
                {
                    return (m_Align == EStrAlign.AL_LEFT);
                }

                set
                {
                    if (value == true)
                        m_Align = EStrAlign.AL_LEFT;
                    else
                        m_Align = EStrAlign.AL_RIGHT;
                }
            }

            /// <summary>
            /// Setting RIGHT to false leaves the alignment as it was.
            /// </summary>
            [ClaAttribute()]
            public bool RIGHT
            {
                get
                {
                    return (m_Align == EStrAlign.AL_RIGHT);
                }

                set
                {
                    if (value == true)
                        m_Align = EStrAlign.AL_RIGHT;
                }
            }

            [ClaAttribute()]
            public ClaValue VALUE
            {
                get
                {
                    return (m_Value);
                }
                set
                {
                    m_Value = value;
                }
            }

            /// <summary>
            /// Drawing uses band-local coordinates: AddCtlPos registers the control position and
            /// the rectangle starts at 0,0. The width is recomputed as caption width plus 1 plus
            /// two font heights, and the mark is a square one font height on each side. Example
            /// with fontHeight 10 and a 50-wide caption: the width becomes 71. Left-aligned, the
            /// caption sits at 0 with width 51 and the mark at 61. Otherwise the mark is at 0 and
            /// the caption at 20 with width 51.
            /// </summary>
            public override bool Print(ClaGraphics cgr)
            {
                System.Drawing.Graphics gr = cgr.m_Graphics;
                cgr.AddCtlPos(m_Area.X, m_Area.Y, m_Area.Height);

                System.Drawing.Rectangle Common = new System.Drawing.Rectangle(0, 0, 0, 0);
                System.Drawing.Rectangle rect = m_Area;
                rect.X = 0;
                rect.Y = 0;
                int fontHeight = (int)base.GetAveFontSize(gr).Height;
                System.Drawing.SizeF textSize = gr.MeasureString(m_Text, base.GetFont());
                // Read before the width is recomputed, so it holds the full control width that a
                // right-aligned control is pushed against.
                int fullWidth = rect.Right;
                rect.Width = (int)(textSize.Width + 1 + (2 * fontHeight));
                Common.Y = 0;
                Common.Height = fontHeight;

                int xpos;
                if (m_Align == EStrAlign.AL_LEFT)
                {
                    Common.Width = fontHeight;
                    Common.X = rect.Right - fontHeight;
                    rect.Width -= (fontHeight * 2);
                }
                else
                {
                    Common.X = rect.X;
                    // With right alignment, a 200-wide control and 71-wide content give xpos 129,
                    // and everything shifts right. When the content is wider than the control,
                    // xpos is negative and the shift is skipped.
                    if (m_Align == EStrAlign.AL_RIGHT)
                        xpos = fullWidth - rect.Width;
                    else
                        xpos = rect.X;

                    if (xpos > rect.X)
                        rect.X = xpos;
                    Common.X = rect.X;

                    Common.Width = fontHeight;
                    rect.X += (fontHeight * 2);
                    rect.Width -= (fontHeight * 2);
                }

                base.FormatOutText(gr, m_Text, rect, 0, 0);
                ClaFONT claFont = GetClaFont();
                System.Drawing.Pen pen = new System.Drawing.Pen(claFont.GetColor(), 1);

                // Check boxes get a square mark; radios, with m_bCheck false, get a circle.
                if (m_bCheck)
                {
                    // The use variable should be displayed in some way.
                    if (!m_bUseMark)
                    {
                        // Without usemark the mark is drawn with lines: an outlined square,
                        // crossed by both diagonals when the use variable counts as set.
                        gr.DrawRectangle(pen, Common);
                        if (UseNonZero())
                        {
                            gr.DrawLine(pen, Common.X, Common.Y, Common.Right, Common.Bottom);
                            gr.DrawLine(pen, Common.Right, Common.Y, Common.Left, Common.Bottom);
                        }
                    }
                    else
                    {
                        char ch;
                        // With usemark the mark is a single Wingdings character sized to the mark
                        // height, and UseNonZero picks which of the two characters is drawn.
                        if (UseNonZero())
                            ch = (char)0xFE;
                        else
                            ch = (char)0xA8;

                        string chrString = new string(ch, 1);
                        System.Drawing.Font wingdingFont = new System.Drawing.Font(new System.Drawing.FontFamily("Wingdings"), Common.Height, GraphicsUnit.Pixel);
                        gr.DrawString(chrString, wingdingFont, new System.Drawing.SolidBrush(GetFontColor()), Common);
                    }
                }
                else
                {
                    // Radio outline. When the radio is selected, a filled dot is drawn inside it,
                    // inset by a third of the width and height on each side, so a 10-pixel circle
                    // gets a 4-pixel dot starting 3 pixels in.
                    gr.DrawEllipse(pen, Common);
                    if (IsRadioSelected())
                    {
                        int X = Common.Width / 3;
                        Common.X += X;
                        Common.Width -= 2 * X;
                        X = Common.Height / 3;
                        Common.Y += X;
                        Common.Height -= 2 * X;
                        gr.DrawEllipse(pen, Common);
                        gr.FillEllipse(new System.Drawing.SolidBrush(claFont.GetColor()), Common);
                    }
                }
                return true;
            }

            /// <summary>
            /// Returns false unless the parent is an OPTION with a use variable. The option's
            /// current value is read through a reference, converted to its string form, and
            /// compared with this radio's value from GetSelectedVal.
            /// </summary>
            public bool IsRadioSelected()
            {
                if (!(Parent is OPTION))
                    return false;

                OPTION option = (OPTION)Parent;
                Clarion.RefWraps.IClaReference optionvar = option.USE;
                if (optionvar == null)
                    return false;

                ClaAny OptionAny = new ClaAny();

                OptionAny.Reference = optionvar;
                return ClaAny.Equals(new ClaAny() { Value = OptionAny.ToString() }, GetSelectedVal(), false);
            }

            /// <summary>
            /// Returns the radio's VALUE when one is set, otherwise its caption. A radio without
            /// VALUE therefore counts as selected when the option variable holds its text, and
            /// OPTION's choicefeq setter writes this same value into the option variable.
            /// </summary>
            public ClaAny GetSelectedVal()
            {
                ClaAny ret = new ClaAny();

                if (m_Value != null)
                {
                    ret.Value = m_Value.TrueValue;
                }
                else
                {   // m_Value can be null handle gracefully
                    ret.Value = m_Text;
                }
                return ret;
            }

            /// <summary>
            /// Decides whether a check box counts as checked; with no use variable it does not. A
            /// true value equal to the variable means checked, and it is tested before the false
            /// value, so it wins if both match. A false value equal to the variable means
            /// unchecked. Otherwise the box is checked when the variable differs from 0. Examples:
            /// true value 'Y' and variable 'Y' gives true; no values and variable 5 gives true;
            /// variable 0 gives false.
            /// </summary>
            private bool UseNonZero()
            {
                if (m_Use != null)
                {
                    ClaAny Mystring = new ClaAny();
                    if (m_Value != null)
                    {
                        if (m_Value.TrueValue != null)
                        {
                            Mystring.Value = m_Value.TrueValue;
                            if (ClaAny.Equals(m_Use, Mystring, false))
                                return true;
                        }

                        if (m_Value.FalseValue != null)
                        {
                            Mystring.Value = m_Value.FalseValue;

                            if (ClaAny.Equals(m_Use, Mystring, false))
                                return false;
                        }
                    }

                    Mystring.Value = 0;
                    return !ClaAny.Equals(m_Use, Mystring, false);
                }
                return false;
            }

            /// <summary>
            /// The base class gets the first chance. left and right set the matching alignment on a
            /// nonzero value and clear to no alignment on zero. value and falsevalue create the
            /// ClaValue on first use and store the argument's string form. usemark becomes a
            /// boolean from the numeric form.
            /// </summary>
            protected override bool SetProperty(EProp prop, object val)
            {
                bool processed = base.SetProperty(prop, val);

                if (processed == false)
                {
                    int ival = 0;
                    switch (prop)
                    {
                        case EProp.left:
                            ival = RTLSupport.CastObjectToInt(val);
                            if (ival == 0)
                                m_Align = EStrAlign.AL_NA;
                            else
                                m_Align = EStrAlign.AL_LEFT;
                            break;

                        case EProp.right:
                            ival = RTLSupport.CastObjectToInt(val);
                            if (ival == 0)
                                m_Align = EStrAlign.AL_NA;
                            else
                                m_Align = EStrAlign.AL_RIGHT;
                            break;

                        case EProp._value:
                            if (m_Value == null)
                                m_Value = new ClaValue("");

                            m_Value.TrueValue = val.ToString();
                            break;

                        case EProp.falsevalue:
                            if (m_Value == null)
                                m_Value = new ClaValue("");
                            m_Value.FalseValue = val.ToString();
                            break;

                        case EProp.usemark:
                            ival = RTLSupport.CastObjectToInt(val);
                            if (ival == 0)
                                m_bUseMark = false;
                            else
                                m_bUseMark = true;
                            break;
                        default:
                            return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Indexed value: index 1 stores the true value, and every other index, including 0 and
            /// 2, stores the false value.
            /// </summary>
            protected override bool SetProperty(EProp prop, int index, object val)
            {
                bool processed = base.SetProperty(prop, index, val);

                if (processed == false)
                {
                    switch (prop)
                    {
                        case EProp._value:
                            if (index == 1)
                                SetProperty(EProp._value, val);
                            else
                                SetProperty(EProp.falsevalue, val);
                            break;
                        default:
                            return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// With no ClaValue set, the value property falls back to the caption for a radio,
            /// matching GetSelectedVal, while a check box reports an empty string.
            /// </summary>
            protected override object GetProperty(EProp prop)
            {
                switch (prop)
                {
                    case EProp.left:
                        if ((m_Align & EStrAlign.AL_LEFT) == EStrAlign.AL_LEFT)
                            return 1;
                        else
                            return 0;

                    case EProp.right:
                        if ((m_Align & EStrAlign.AL_RIGHT) == EStrAlign.AL_RIGHT)
                            return 1;
                        else
                            return 0;

                    case EProp._value:
                        if (m_Value == null)
                        {
                            if (this is RADIO)
                                return m_Text;
                            else
                                return "";
                        }
                        else
                        {
                            return m_Value.TrueValue;
                        }

                    case EProp.falsevalue:
                        if (m_Value == null)
                            return "";
                        else
                            return m_Value.FalseValue;
                    case EProp.usemark:
                        return (m_bUseMark) ? 1 : 0;
                    default:
                        return base.GetProperty(prop);
                }
            }

            /// <summary>
            /// Uses the same index rule as the indexed setter: 1 reads the true value and any other
            /// index reads the false value. Other properties go to the base class.
            /// </summary>
            protected override object GetProperty(EProp prop, int index)
            {
                switch (prop)
                {
                    case EProp._value:
                        if (index == 1)
                            return GetProperty(EProp._value);
                        else
                            return GetProperty(EProp.falsevalue);
                }
                return base.GetProperty(prop, index);
            }

            /// <summary>
            /// Set through the usemark property; makes Print draw a Wingdings character instead of
            /// lines.
            /// </summary>
            protected bool m_bUseMark;
            /// <summary>
            /// True for check boxes. RADIO's constructors clear it, which switches Print to circles
            /// and to the parent-option selection test.
            /// </summary>
            protected bool m_bCheck = true;
            private string m_Text;
            /// <summary>
            /// Null until VALUE or a value property is set; UseNonZero, GetSelectedVal and
            /// GetProperty each handle the null case.
            /// </summary>
            private ClaValue m_Value;
        }

        /// <summary>
        /// Radio button with the same drawing and properties as CHECK, but m_bCheck is cleared so
        /// it draws a circle and takes its state from the parent OPTION.
        /// </summary>
        public class RADIO : CHECK
        {
            public RADIO()
                : base()
            {
                m_bCheck = false;
            }

            public RADIO(string text)
                : base(text)
            {
                m_bCheck = false;
            }

            public new static CValidator GetValidator()
            {
                CSimpleValidator val = (CSimpleValidator)CRepControl.GetValidator();
                val.SetType(typeof(RADIO));
                return val;
            }
        }
    }
} // namespace Clarion.Controls.Reports
