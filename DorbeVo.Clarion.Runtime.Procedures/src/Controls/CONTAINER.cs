/*
 * Defines the report containers FORM, GROUP and OPTION. GROUP keeps a caption and a boxed flag. It
 * places itself before initialising its children, and when boxed it draws a frame whose top edge
 * is broken around the caption before passing printing on to the container base. OPTION is a GROUP
 * meant to hold radios. Its choicefeq property finds the radio that matches the option's use
 * variable, or writes a chosen radio's value into that variable, and its validator rejects
 * children of other types.
 */
using System;

namespace Clarion.Controls
{
    namespace Reports
    {
        public class FORM : CRepControlContainer
        {
            public new static CValidator GetValidator()
            {
                CRepControl.CSimpleValidator val = (CRepControl.CSimpleValidator)CRepControlContainer.GetValidator();
                val.SetType(typeof(FORM));
                return val;
            }
        }

        public class GROUP : CRepControlContainer
        {
            public new static CValidator GetValidator()
            {
                CRepControl.CSimpleValidator val = (CRepControl.CSimpleValidator)CRepControlContainer.GetValidator();
                val.SetType(typeof(GROUP));
                return val;
            }

            public GROUP(string text)
            {
                m_Text = text;
            }

            public GROUP()
            {
                m_Text = "";
            }

            [ClaAttribute()]
            public bool BOXED
            {
                get
                {
                    return m_bBoxed;
                }
                set
                {
                    m_bBoxed = value;
                }
            }

            public override void Init()
            {
                // The group's own coordinates are resolved first, then each child is initialised
                // in list order.
                GetReport().SetCoords(ref m_Area, this, true);

                foreach (CRepControl control in ClaControls)
                {
                    control.Init();
                }
            }

            /// <summary>
            /// Only boxed groups draw here. The box starts half a font height below the group top,
            /// so its top line runs through the middle of the caption. Example with fontHeight 10
            /// and a 40-wide caption: titleWidth is 41, X is 5 and Width is 56. The top edge is
            /// then drawn from Left to Left+5 and from Left+56 to Right, leaving a gap for the
            /// caption. An empty caption gives Width 0 and an unbroken top line.
            /// </summary>
            public override bool Print(ClaGraphics cgr)
            {
                if (m_bBoxed)
                {
                    System.Drawing.Graphics gr = cgr.m_Graphics;
                    cgr.AddCtlPos(m_Area.X, m_Area.Y, m_Area.Height);

                    System.Drawing.Rectangle commonBox = new System.Drawing.Rectangle(0, 0, 0, 0);
                    System.Drawing.Rectangle rect;
                    System.Drawing.SizeF textSize;
                    int fontHeight = (int)base.GetAveFontSize(gr).Height;
                    rect = m_Area;
                    rect.X = 0;
                    rect.Y = 0;
                    SetDefaultSize(ref rect, gr);

                    // Compute the size of the title
                    commonBox.Y = rect.Y;
                    // The caption starts one font height in from the left edge and may run to two
                    // font heights short of the right edge.
                    commonBox.X = rect.X + fontHeight;
                    commonBox.Height = fontHeight;

                    commonBox.Width = rect.Right - (2 * fontHeight);

                    // Put the title in the rectangle
                    FormatOutText(gr, m_Text, commonBox, 0, 0);

                    rect.Y += fontHeight / 2;
                    rect.Height -= fontHeight / 2;
                    uint titleWidth = 0;
                    if (m_Text.Length > 0)
                    {
                        textSize = gr.MeasureString(m_Text, base.GetFont());
                        titleWidth = (uint)(textSize.Width + 1);
                    }

                    // When the caption width plus one font height exceeds the box width, the
                    // caption width is cut to the box width minus one font height.
                    if ((titleWidth + fontHeight) > rect.Width)
                    {
                        titleWidth = (uint)(rect.Width - fontHeight);
                    }

                    ClaFONT claFont = GetClaFont();
                    System.Drawing.Pen pen = new System.Drawing.Pen(claFont.GetColor(), 1);

                    // Draw it.
                    int X = 0;
                    int Width = 0;
                    if (titleWidth > 0)
                    {
                        X = fontHeight / 2;
                        Width = (int)(X + fontHeight + titleWidth);
                    }

                    if (X > 0)
                    {
                        gr.DrawLine(pen, rect.Left + X, rect.Top, rect.Left, rect.Top);
                    }

                    gr.DrawLine(pen, rect.Left, rect.Top, rect.Left, rect.Bottom);
                    gr.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
                    gr.DrawLine(pen, rect.Right, rect.Bottom, rect.Right, rect.Top);
                    // Min keeps the end of the right-hand top segment inside the box when the
                    // caption gap would reach past the right edge.
                    gr.DrawLine(pen, rect.Right, rect.Top, Math.Min(rect.Left + Width, rect.Right), rect.Top);
                }

                // Runs whether or not a box was drawn.
                return base.Print(cgr);
            }

            /// <summary>
            /// The base class gets the first chance. boxed and trn treat any nonzero number as on,
            /// and text stores the argument's string form.
            /// </summary>
            protected override bool SetProperty(EProp prop, object val)
            {
                bool processed = base.SetProperty(prop, val);

                if (processed == false)
                {
                    int ival = RTLSupport.CastObjectToInt(val);
                    switch (prop)
                    {
                        case EProp.boxed:
                            m_bBoxed = (ival == 0) ? false : true;
                            break;

                        case EProp.trn:
                            m_bTrn = (ival == 0) ? false : true;
                            break;

                        case EProp.text:
                            m_Text = val.ToString();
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
                    case EProp.boxed:
                        return (m_bBoxed) ? 1 : 0;
                    case EProp.trn:
                        return (m_bTrn) ? 1 : 0;
                    case EProp.text:
                        return (m_Text == null) ? "" : m_Text;
                    default:
                        return base.GetProperty(prop);
                }
            }

            private string m_Text;
            private bool m_bBoxed;
        }
        
        public class OPTION : GROUP
        {
            public new static CValidator GetValidator()
            {
                return new COptionValidator();
            }

            public OPTION(string text)
                : base(text)
            {
            }
            public OPTION()
                : base("")
            {
            }

            /// <summary>
            /// Handles only choicefeq, whose number is a control ID. The radio found by that ID has
            /// its selected value written into the option's use variable. choicefeq counts as
            /// handled even when no control is found or there is no use variable, while any other
            /// property the base declines returns false.
            /// </summary>
            protected override bool SetProperty(EProp prop, object val)
            {
                bool processed = base.SetProperty(prop, val);

                if (processed == false)
                {
                    int ival = RTLSupport.CastObjectToInt(val);
                    switch (prop)
                    {
                        case EProp.choicefeq:
                            processed = true;
                            RADIO ctrl =  (RADIO)FindByID(ival);
                            if (ctrl != null)
                            {
                                ClaAny ret = ctrl.GetSelectedVal();
                                if (m_Use != null)
                                {
                                    m_Use.Value = ret.Value;
                                }
                            }
                            break;
                    }
                }
                return processed;
            }

            protected override object GetProperty(EProp prop)
            {
                switch (prop)
                {
                    // Returns the ControlID of the first child radio whose value matches the
                    // option variable, or 0 when none does.
                    case EProp.choicefeq:
                        foreach (RADIO control in ClaControls)
                        {
                            if (control.IsRadioSelected())
                            {
                                return control.ControlID;
                            }
                        }
                        return 0;
                    default:
                        return base.GetProperty(prop);
                }
            }

            /// <summary>
            /// Checks the children before the container checks run. The first child whose type is
            /// known and is not RADIO yields a single error at that child's line and column. Base
            /// validation runs only when every child passes.
            /// </summary>
            public class COptionValidator : CContainerValidator
            {
                public COptionValidator()
                {
                    SetType(typeof(OPTION));
                }

                public override CValidateResult[] Validate()
                {
                    foreach (CValidator validator in Controls)
                    {
                        if (validator.ControlType != null && validator.ControlType != typeof(RADIO))
                        {
                            CValidateResult result = new CValidateResult();
                            result.AttrCol = validator.Col;
                            result.AttrLine = validator.Line;
                            string strCode;
                            result.Message = CErr.GetStr(ErrorMsg.MSG_OnlyRADIO, out strCode);
                            result.Code = strCode;
                            return new CValidateResult[] { result };
                        }
                    }
                    return base.Validate();
                }
            }
        }
    }
}
