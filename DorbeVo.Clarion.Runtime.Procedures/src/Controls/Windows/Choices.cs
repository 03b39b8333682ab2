/*
 * Defines the check box, radio button and option group controls, each with a static validator
 * listing the attributes its declaration may carry. CHECK holds the text, VALUE pair and alignment
 * shared by both button kinds, and draws itself: a box when m_bCheck is set and a circle
 * otherwise. RADIO only clears that flag. An OPTION group and its radios share the group's USE
 * variable. A radio counts as selected when that variable matches its VALUE or text, and setting
 * choicefeq on the group writes the chosen radio's value back into it.
 */
namespace Clarion.Controls.Windows
{
    using System;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Reflection;
    using Clarion;
    using Clarion.Controls.Reports;

    public class OPTION : GROUP
    {
        private bool m_ReadOnly;

		public static CValidator GetValidator()
		{
			return new COptionValidator();
		}

		// constructors
		public OPTION(string text) : base(text)
        {
            m_ReadOnly = false;
		}
		public OPTION() : this(string.Empty)
		{
		}

        // props
        [ClaAttribute]
        public bool READONLY
        {
            get { return m_ReadOnly; }
            set { m_ReadOnly = value; }
        }

        // methods
		protected override bool SetProperty(EProp prop, object val)
		{
			bool b = base.SetProperty(prop, val);

			if (!b)
			{
                // The value is converted before the switch; for choicefeq it is the control ID to
                // look up.
                int choice = RTLSupport.CastObjectToInt( val );
				switch (prop)
				{
				case EProp.choicefeq:
					b = true;
					// If no child has that ID nothing changes, yet the property still counts as
					// handled because b is already true.
					RADIO radio = (RADIO) FindByID(choice);
					if (radio != null)
					{
                        // The radio's VALUE true value, or its text when it has no VALUE, becomes
                        // the group's USE value. Without a USE the call has no effect.
                        ClaAny a = radio.GetSelectedVal();
						if (m_Use != null)
						{
							m_Use.Value = a.Value;
						}
					}
					break;	
				}
			}
			return b;
		}
		protected override object GetProperty(EProp prop)
		{
			switch (prop)
			{
			case EProp.choicefeq:
				// Returns the ControlID of the first radio whose value matches the group's USE, or
				// 0 when none does. The loop casts every child to RADIO, the same rule
				// COptionValidator enforces on the declaration.
				foreach (RADIO radio in ClaControls)
				{
					if (radio.IsRadioSelected())
					{
						return radio.ControlID;
					}
				}
				return 0;
			}
			return base.GetProperty(prop);
		}

		public class COptionValidator : CGenericValidator
		{
			/// <summary>
			/// The second argument is true here, as in the MENUBAR, MENU and TOOLBAR validators,
			/// and false in the other controls' validators.
			/// </summary>
			public COptionValidator() : base(
				typeof(OPTION), 
				true, 
				new object[] { 
								 "OPTION", 
								 "AT", 
								 "CURSOR", 
								 "USE", 
								 "LAYOUT", 
								 "DISABLE", 
								 "KEY", 
								 "MSG", 
								 "HLP", 
								 "BOXED", 
								 "FULL", 
								 "SCROLL", 
								 "HIDE", 
								 "FONT", 
								 "ALRT", 
								 "SKIP", 
								 "DROPID", 
								 "TIP",
								 "TRN", 
								 "COLOR", 
								 "BEVEL",
								 "TRN",
								 "READONLY" 
							 },
				new string[0])
			{
			}

			/// <summary>
			/// Stops at the first child whose type is known and is not RADIO, reporting
			/// MSG_OnlyRADIO at that child's line and column. Children with no ControlType are
			/// skipped, and the generic validation runs only when every child passes.
			/// </summary>
			public override CValidateResult[] Validate()
			{
				foreach (CValidator ctrl in Controls)
				{
					if ( (ctrl.ControlType != null) &&
						(ctrl.ControlType != typeof(RADIO)))
					{
						CValidateResult result = new CValidateResult();
						result.AttrCol = ctrl.Col;
						result.AttrLine = ctrl.Line;
						string msg;
						string code;
						msg = CErr.GetStr(ErrorMsg.MSG_OnlyRADIO, out code);
						result.Message = msg;
						result.Code = code;
						return new CValidateResult[] {result};
					}
				}

				return base.Validate();	
			}
		}
	}	


    /// <summary>
    /// Base for both check boxes and radio buttons. m_bCheck picks box or circle drawing, m_Value
    /// carries the VALUE pair compared against USE, and m_Align places the text relative to the
    /// mark.
    /// </summary>
    public class CHECK : CWinControl
    {
        private string m_Text;
        /// <summary>
        /// Null until VALUE is set or a _value or falsevalue property arrives. While it is null,
        /// comparisons fall back to the text or to zero.
        /// </summary>
        private ClaValue m_Value;
        protected bool m_bCheck = true;
        private ClaState3 m_State3;
        /// <summary>
        /// When set, Draw prints a Wingdings character in place of the drawn box and cross.
        /// </summary>
        protected bool m_bUseMark;
        protected bool m_ReadOnly;

		public static CValidator GetValidator()
		{
			// An inner string array, such as LEFT with RIGHT, is passed as a single entry of the
			// list.
			CGenericValidator cv = new CGenericValidator(typeof(CHECK),
				 false,
				 new object[] { 
								 "CHECK", 
								 "AT",  
								 "CURSOR",  
								 "USE", 
								 "DISABLE", 
								 "KEY", 
								 "MSG", 
								 "HLP", 
								 "SKIP", 
								 "FONT", 
								 "ICON", 
								 "FULL", 
								 "SCROLL", 
								 "ALRT", 
								 "HIDE",
								 "DROPID", 
								 "TIP", 
								 new string[]{ "LEFT", "RIGHT" }, 
								 "VALUE",
								 "TRN", 
								 "COLOR",
								 "FLAT", 
								 "LAYOUT", 
								 "READONLY", 
								 "STATE3" },
				 new string[0]);
			return cv;
		}
		// constructors
		public CHECK()
        {
            // Alignment starts as AL_NA, which Draw lays out with the mark first and the text
            // after it.
            m_Text = "";
            this.m_Align = EStrAlign.AL_NA;
		}

		public CHECK(string text)
		{
			m_Text = text;
			m_Align = EStrAlign.AL_NA;
		}


        // props
        [ClaAttribute]
        public bool LEFT
        {
            get {return (m_Align == EStrAlign.AL_LEFT); }
			// Setting LEFT to false switches to right alignment, while setting RIGHT to false
			// leaves the alignment as it is.
			set
			{
				if (value)
				{
					m_Align = EStrAlign.AL_LEFT;	
				}
				else
				{
					m_Align = EStrAlign.AL_RIGHT;	
				}

			}
        }

        [ClaAttribute]
        public bool RIGHT
        {
            get {return (m_Align == EStrAlign.AL_RIGHT); }
			set
			{
				if (value)
				{
					m_Align = EStrAlign.AL_RIGHT;
				}
			}
	
        }

        [ClaAttribute]
        public ClaValue VALUE
        {
            get {return m_Value;}
            set {m_Value = value; }
        }

        [ClaAttribute]
        public ClaState3 STATE3
        {
            get {return m_State3;}
            set {m_State3 = value; }
        }

        [ClaAttribute]
        public bool READONLY
        {
            get {return m_ReadOnly; }
            set {m_ReadOnly = value; }
        }

        /// <summary>
        /// FLAT and ICON pass validation, but their setters discard the value and their getters
        /// return fixed results.
        /// </summary>
        [ClaAttribute]
        public bool FLAT
        {
            get {return false; }
			set {}
        }

        [ClaAttribute]
        public string ICON
        {
            set { }
            get { return ""; }
        }


        /// <summary>
        /// Lays out a square mark one average font height wide beside the text, draws the text,
        /// then draws the mark. A check box gets a box with a diagonal cross or a Wingdings glyph;
        /// a radio gets a circle with a filled inner dot. Always returns true.
        /// </summary>
        override public bool Draw(ClaGraphics cgr)
        {
            Graphics gr = cgr.m_Graphics;

			Rectangle rect = new System.Drawing.Rectangle(0, 0, 0, 0);
            Rectangle area = m_Area;
            area.X = 0;
            area.Y = 0;

            int nHt = (int) base.GetAveFontSize(gr).Height;

            SizeF szText = gr.MeasureString(m_Text, GetFont()); 
            int nAreaRight = area.Right;
            // The width is recomputed from the text. For example, text 40 pixels wide with nHt 13
            // gives 40 + 1 + 26 = 67: the text plus two font heights for the mark and its gap.
            area.Width = (int) (szText.Width + 1 + (2 * nHt));

            rect.Y = 0;
            rect.Height = nHt;

            // LEFT puts the text first and the mark at the far end. With width 67 the mark sits at
            // x 54, and the text gets 67 - 26 = 41 pixels from x 0.
            if (m_Align == EStrAlign.AL_LEFT)
            {
                rect.Width = nHt;
                rect.X = area.Right - nHt;
                area.Width -= (nHt * 2);
            }
            else
            {
                rect.X = area.X;
                int nAreaX;
                // For RIGHT the text area is pushed toward the control's original right edge. In a
                // control 100 wide, nAreaX is 100 - 67 = 33, so the text starts at 33 + 26 = 59
                // and ends at 100. The mark rect stays at x 0 as set above.
                if (m_Align == EStrAlign.AL_RIGHT)
                {
                    nAreaX = nAreaRight - area.Width;
                }
                else
                {
                    nAreaX = area.X;
                }
                // When the control is narrower than the needed width, the text area does not move
                // left of x 0.
                if (nAreaX > area.X)
                {
                    area.X = nAreaX;
                }

                rect.Width = nHt;
                area.X += (nHt * 2);
                area.Width -= (nHt * 2);
            }
	
			FormatOutText(gr, m_Text, area, 0, 0);

			ClaFONT font = GetClaFont();
			Pen pen = new Pen(font.GetColor(), 1);
			if (m_bCheck)
			{
				if (! m_bUseMark)
				{
					gr.DrawRectangle(pen, rect);
					// The cross is drawn only when UseNonZero reports the USE variable as set.
					if (UseNonZero())
					{
						gr.DrawLine(pen, rect.X, rect.Y, rect.Right, rect.Bottom);
						gr.DrawLine(pen, rect.Right, rect.Y, rect.Left, rect.Bottom);
                    }
				}
				else
				{
					// The character code drawn follows UseNonZero, and the glyph is sized in
					// pixels to the mark height.
					char ch;
					if (UseNonZero())
					{
						ch = (char)254;
                    }
					else
					{
						ch = (char)168;
                    }
					string str = new String(ch, 1);
                    Font fntWin = new Font(new FontFamily("Wingdings"), rect.Height, GraphicsUnit.Pixel);
					gr.DrawString(str, fntWin, new SolidBrush(GetFontColor()), rect);
				}
			}
			else
			{
				gr.DrawEllipse(pen, rect);
				if (IsRadioSelected())
				{
					// Shrinks the circle by a third of its size on each side. For example, a 13
					// pixel mark gives an inner dot 13 - 2 * 4 = 5 pixels wide, offset 4 from the
					// outer edge.
					int nCenterOffsetWidth = rect.Width / 3;

					rect.X += nCenterOffsetWidth;
					rect.Width -= 2 * nCenterOffsetWidth;

					int nCenterOffsetHeight = rect.Height / 3;

					rect.Y += nCenterOffsetHeight;
					rect.Height -= 2 * nCenterOffsetHeight;

					gr.DrawEllipse(pen, rect);
					gr.FillEllipse(new SolidBrush(font.GetColor()), rect);
				}
			}


            return true;
        }

		/// <summary>
		/// Reports selected only for a child of an OPTION whose USE is set. The group's USE value,
		/// as a string, is compared with this control's GetSelectedVal. For instance, a radio with
		/// text Red and no VALUE is selected when the group's USE holds Red.
		/// </summary>
		public bool IsRadioSelected()
		{
			if (! (Parent is OPTION))
			{
				return false;
			}

			OPTION opt = (OPTION) Parent;

			Clarion.RefWraps.IClaReference refAny = opt.USE;

			if (refAny == null)
			{
				return false;
			}

            ClaAny a = new ClaAny();
			a.Reference = refAny;


			return ClaAny.Equals(new ClaAny() { Value = a.ToString() }, this.GetSelectedVal(), false);
		}


		/// <summary>
		/// Returns VALUE's true value, or the text when there is no VALUE. OPTION writes this into
		/// its USE when a radio is chosen through choicefeq.
		/// </summary>
		public ClaAny GetSelectedVal()
		{
            ClaAny a = new ClaAny();

			if (m_Value != null)
			{
				a.Value = m_Value.TrueValue;
			}
			else
			{
				a.Value = m_Text;
			}
			return a;
		}
		/// <summary>
		/// Decides the checked state from this control's own USE. A match with VALUE's true value
		/// gives true, a match with its false value gives false, and otherwise any USE value other
		/// than 0 counts as checked. With VALUE('Y','N'), a USE of Y draws the cross and N does
		/// not; without VALUE, 5 is checked and 0 is not. No USE means unchecked.
		/// </summary>
		private bool UseNonZero()
		{
			if (m_Use != null)
			{
				ClaAny aAny = new ClaAny();
				if (m_Value != null)
				{
					if (m_Value.TrueValue != null)
					{
						aAny.Value = m_Value.TrueValue;
						if (ClaAny.Equals(m_Use, aAny, false))
						{
							return true;
						}
					}
					if (m_Value.FalseValue != null)
					{
						aAny.Value = m_Value.FalseValue;
						if (ClaAny.Equals(m_Use, aAny, false))
						{
							return false;
						}
					}
				}
				aAny.Value = 0;
				return !(ClaAny.Equals(m_Use, aAny, false));
			}
			return false;
        }

        #region Properties

        /// <summary>
        /// Handles alignment, the VALUE parts and usemark when the base class does not. Returns
        /// true if either side handled the property, and false for any other property.
        /// </summary>
        protected override bool SetProperty(EProp prop, object val)
		{
			bool b = base.SetProperty(prop, val);
			if (b == false)
			{
                int choice;

				switch (prop)
				{
                    // Unlike the LEFT property setter, a zero here resets alignment to AL_NA
                    // rather than selecting right.
                    case EProp.left:
						choice =  RTLSupport.CastObjectToInt( val );
						if (choice != 0)
						{
							this.m_Align = EStrAlign.AL_LEFT;
						}
						else
						{
							this.m_Align = EStrAlign.AL_NA;
						}
						break;
					case EProp.right:
						choice =  RTLSupport.CastObjectToInt( val );
                        if (choice == 0)
						{
							this.m_Align = EStrAlign.AL_NA;
						}
						else
						{
							this.m_Align = EStrAlign.AL_RIGHT;
						}
                        break;
                    // Creating an empty ClaValue first lets the true and false halves be set in
                    // either order.
                    case EProp._value:
						if (m_Value == null)
						{
							m_Value = new ClaValue("");
						}
						m_Value.TrueValue = val.ToString();
						break;
					case EProp.falsevalue:
						if (m_Value == null)
						{
							m_Value = new ClaValue("");
						}
						m_Value.FalseValue = val.ToString();
                        break;
                    case EProp.usemark:
						choice =  RTLSupport.CastObjectToInt( val );
						if (choice == 0)
						{
							m_bUseMark = false;
						}
						else
						{
                            m_bUseMark = true;
                        }
						break;

					default:
						return false;
				}
			}
            return true;
        }

        /// <summary>
        /// The indexed form of _value maps index 1 to the true value and any other index, such as
        /// 2, to the false value.
        /// </summary>
        protected override bool SetProperty(EProp prop, int index, object val)
        {
            bool b = base.SetProperty(prop, index, val);
            if (!b)
            {
                switch (prop)
                {
                    case EProp._value:
                        if (index == 1)
                        {
                            SetProperty(EProp._value, val);
                        }
                        else
                        {
                            SetProperty(EProp.falsevalue, val);
                        }
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// left and right test the alignment bits with a mask and report 1 or 0.
        /// </summary>
        protected override object GetProperty(EProp prop)
        {
            switch (prop)
            {
                case EProp.left:
                    if ((m_Align & EStrAlign.AL_LEFT) == EStrAlign.AL_LEFT)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }

                case EProp.right:
                    if ((m_Align & EStrAlign.AL_RIGHT) == EStrAlign.AL_RIGHT)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }

                // With no VALUE, a RADIO reports its text and a CHECK an empty string, mirroring
                // the text fallback in GetSelectedVal.
                case EProp._value:
                    if (m_Value == null)
                    {
                        if (this is RADIO)
                        {
                            return m_Text;
                        }
                        return  "";
                    }
                    return m_Value.TrueValue;

                case EProp.falsevalue:
                    if (m_Value == null)
                    {
                        return "";
                    }
                    return m_Value.FalseValue;

                case EProp.usemark:
                    if (m_bUseMark)
                    {
                        return 1;
                    }
                    return 0;

                default:
                    return base.GetProperty(prop);
            }
        }

        /// <summary>
        /// Index 1 reads the true value and any other index the false value, matching the indexed
        /// setter.
        /// </summary>
        protected override object GetProperty(EProp prop, int index)
        {
            switch (prop)
            {
                case EProp._value:
                    if (index == 1)
                    {
                        return GetProperty(EProp._value);
                    }
                    return GetProperty(EProp.falsevalue);
            }
            return base.GetProperty(prop, index);
        }
        #endregion Properties
    }

	/// <summary>
	/// A CHECK drawn as a circle, because m_bCheck is false. Its selected state comes from the
	/// parent OPTION's USE rather than from its own.
	/// </summary>
	public class RADIO : CHECK
	{
		// constructors
		public RADIO() : base("")
		{
			this.m_bCheck = false;
		}
		public RADIO(string text) : base(text)
		{
			this.m_bCheck = false;
		}

		/// <summary>
		/// Hides CHECK's validator. This list has no READONLY or STATE3 entries.
		/// </summary>
		public static new CValidator GetValidator()
		{
			CGenericValidator cv = new CGenericValidator(typeof(RADIO),
				false,
				new object[] { 
								 "RADIO", 
								 "AT", 
								 "CURSOR", 
								 "USE", 
								 "LAYOUT", 
								 "DISABLE", 
								 "KEY",
								 "MSG", 
								 "HLP", 
								 "SKIP", 
								 "FONT", 
								 "ICON",
								 "FULL", 
								 "SCROLL",
								 "HIDE", 
								 "ALRT", 
								 "DROPID", 
								 "VALUE", 
								 "TIP", 
								 "TRN", 
								 "COLOR", 
								 "FLAT",
								 new string[]{ "LEFT", "RIGHT" } },
				new string[0]);
			return cv;
		}

	}
}
