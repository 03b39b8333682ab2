/*
 * Declares the text box, list, menu, toolbar, button and entry controls, together with static
 * validators that list the attributes each declaration may carry. TEXT is the only one with
 * working state: it keeps alignment, BOXED, UPR and an RTF source setting, and answers property
 * reads and writes for them. During Draw it offsets its area by the drawing origin and hands it to
 * SetDefaultSize. The other controls expose their attributes as properties whose setters discard
 * the value, so a declaration passes validation but the setting has no effect. The MENUBAR and
 * MENU validators also reject any child that is not a MENU or ITEM.
 */
namespace Clarion.Controls.Windows
{
    using System;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Drawing.Printing;
    using System.Reflection;
    using Clarion.Controls.Reports;
    using Clarion;


    /// <summary>
    /// Multi-line text control whose content comes from USE, or from a file named by USE when RTF
    /// is 1.
    /// </summary>
    public class TEXT : CWinControl
    {

        private bool m_bBoxed;
        private bool m_bUpr;
        /// <summary>
        /// Read by the resize property, which reports 1 only when this flag is set. The RESIZE
        /// attribute setter does not change it.
        /// </summary>
        private  bool m_bResize;
		
        public ClaAny m_svUse;

		public static CValidator GetValidator()
		{
			// The scroll choices and the alignment choices are each passed as one inner array
			// entry.
			CGenericValidator cv = new CGenericValidator(typeof(TEXT),
				false,
				new object[] { 
								 "TEXT", 
								 "AT",
								 "CURSOR", 
								 "USE", 
								 "LAYOUT",
								 "DISABLE", 
								 "KEY", 
								 "MSG", 
								 "HLP",
								 "BOXED",
								 "SKIP",
								 "FONT",
								 "REQ", 
								 "FULL",
								 "SCROLL",
								 "ALRT", 
								 "HIDE",
								 "READONLY",
								 "FLAT", 
								 "DROPID", 
								 "UPR", 
								 "TRN", 
								 "RTF", 
								 "TIP", 
								 new string[] { "HSCROLL", "VSCROLL", "HVSCROLL"},
								 new string[] { "LEFT", "RIGHT", "CENTER" },
								 "COLOR",
								 "SINGLE",
								 "RESIZE" },
				new string[0]);
			return cv;
		}

		// constructors
		public TEXT()
        {
            // Text starts left-aligned, whereas CHECK starts at AL_NA.
            this.m_Align = EStrAlign.AL_LEFT;
		}			


		// props
		[ClaAttribute]
		public bool BOXED
		{
			get { return m_bBoxed; }
			set { m_bBoxed = value; }
		}

        [ClaAttribute]
        public bool UPR
        {
            get { return m_bUpr; }
            set { m_bUpr = value; }
        }


		[ClaAttribute]
		public bool LEFT
		{
			get { return (m_Align == EStrAlign.AL_LEFT); }
			// Setting LEFT to false selects right alignment, while setting RIGHT or CENTER to
			// false leaves the alignment unchanged.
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
			get {return (m_Align == EStrAlign.AL_RIGHT);}
			set
			{
				if (value)
				{
					m_Align = EStrAlign.AL_RIGHT;
				}
			}
	
		}

		[ClaAttribute]
		public bool CENTER
		{
			get {return (m_Align == EStrAlign.AL_CENTER);}
			set
			{
				if (value)
				{
					m_Align = EStrAlign.AL_CENTER;
				}
			}
	
		}
		
		/// <summary>
		/// The value -1 means no RTF source. IsRtf tests against it, and LoadContent reads a file
		/// when the value is 1.
		/// </summary>
		int m_nRtfSrc = -1;

		[ClaAttribute]
		public int RTF
		{
			get {return m_nRtfSrc; }
			set {m_nRtfSrc = value; }
		}

		/// <summary>
		/// READONLY through RESIZE pass validation only: reads return false and writes are dropped.
		/// </summary>
		[ClaAttribute]
		public bool READONLY
		{
			get {return false; }
			set{ }
		}

        [ClaAttribute]
        public bool FLAT
        {
            get { return false; }
			set { }
        }

        [ClaAttribute]
        public bool HSCROLL
        {
            get { return false; }
			set { }
        }

        [ClaAttribute]
        public bool VSCROLL
        {
            get { return false; }
			set { }
        }

        [ClaAttribute]
        public bool HVSCROLL
        {
            get { return false; }
			set { }
        }

        [ClaAttribute]
        public bool SINGLE
        {
            get { return false; }
			set { }
        }

        [ClaAttribute]
        public bool RESIZE
        {
            get { return false; }
			set { }
        }

		/// <summary>
		/// Returns the text to show. When RTF is 1, the USE value is taken as a file path and the
		/// whole file is read. Any failure, including a missing USE, ends in the catch and yields
		/// an empty string. Otherwise the USE value's text is returned, upper-cased when UPR is
		/// set, or an empty string when there is no USE.
		/// </summary>
		private string LoadContent()
		{
			if (m_nRtfSrc == 0x000001)
			{
				System.IO.StreamReader srFile;

				try
				{
					srFile = new System.IO.StreamReader(m_Use.Value.ToString());
					return srFile.ReadToEnd();
				}
				catch (Exception)
				{
					return "";
				}
			}
			else
			{
				if (m_Use != null)
				{
					if (! m_bUpr)
					{
						return m_Use.Value.ToString();
					}
					else
					{
						return m_Use.Value.ToString().ToUpper();
					}
				}
			}
			return "";
		}

		/// <summary>
		/// True for any RTF value other than the initial -1, including 0.
		/// </summary>
		private bool IsRtf()
		{
			return !(m_nRtfSrc == -1);
		}

		/// <summary>
		/// Returns a copy of the stored area; the graphics argument is not consulted.
		/// </summary>
		public override System.Drawing.Rectangle GetAreaReal(Graphics gr)
		{
			Rectangle rect = new Rectangle(m_Area.Location, m_Area.Size);


			return rect;
		}

        /// <summary>
        /// Always reports success; the work is done in PrintOut.
        /// </summary>
        override public bool Draw(ClaGraphics cgr)
        {
            Graphics gr = cgr.m_Graphics;
            PrintOut(cgr);
            return true;
        }

		/// <summary>
		/// Moves the area into drawing coordinates by adding the origin. For example, an area at
		/// (10, 20) with origin (100, 50) becomes (110, 70). It then passes the area by reference,
		/// with the underlying Graphics, to SetDefaultSize.
		/// </summary>
		private void PrintOut(ClaGraphics gr)
		{

			Rectangle rect = new Rectangle(m_Area.Location, m_Area.Size);
			rect.X += gr.m_Origin.X;
			rect.Y += gr.m_Origin.Y;

			this.SetDefaultSize(ref rect, gr.m_Graphics);
			
		}
        #region Properties

        /// <summary>
        /// Any indexed line read returns an empty string whatever the index. Other indexed
        /// properties go to the base class.
        /// </summary>
        protected override object GetProperty(EProp prop, int index)
        {
            switch (prop)
            {
                case EProp.line:
                    return "";
            }
            return base.GetProperty(prop, index);
        }

        /// <summary>
        /// Flags are reported as 1 or 0. left, right and center test the alignment with a mask, so
        /// each reports 1 only when all bits of that alignment value are present.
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
                case EProp.center:
                    if ((m_Align & EStrAlign.AL_CENTER) == EStrAlign.AL_CENTER) 
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }

                case EProp.boxed:
                    if (m_bBoxed) 
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }

                case EProp.resize:
                    if (m_bResize)
                    {
                        return 1;
                    }
                    return 0;

                // trn mirrors the TRN property inherited from the base control.
                case EProp.trn:
                    if (TRN)
                    {
                        return 1;
                    }
                    return 0;

                // linecount is always reported as 0.
                case EProp.linecount:
                    return 0;
            }
            return base.GetProperty(prop);
        }


        /// <summary>
        /// The base class tries first, and this method returns true when the base handled the
        /// property. The value is converted to an int once for all the cases below.
        /// </summary>
        protected override bool SetProperty(EProp prop, object val)
        {
			bool b = base.SetProperty(prop, val);
			if (b == false)
			{
                int choice = RTLSupport.CastObjectToInt( val );
				switch (prop)
				{
					// A zero for left leaves the alignment as it is, whereas a zero for right or
					// center falls back to left alignment.
					case EProp.left:
						if (choice != 0)
						{
							m_Align = EStrAlign.AL_LEFT;
						}
						break;
					case EProp.right:
						EStrAlign eRight = EStrAlign.AL_LEFT;
                        if (choice != 0)
						{
							eRight = EStrAlign.AL_RIGHT;
						}
						m_Align = eRight;
						break;
					case EProp.center:
						EStrAlign eCenter = EStrAlign.AL_LEFT;
                        if (choice != 0)
						{
							eCenter = EStrAlign.AL_CENTER;
						}
						m_Align = eCenter;
						break;
						
					// centeroffset returns the base result, which is false at this point. It is
					// therefore reported as not handled, like any property outside these cases.
					case EProp.centeroffset:
						return b;
						
					case EProp.boxed:
						m_bBoxed = (choice != 0);
						break;

					default:
						return b;
				}
			}
			return true;
        }

        #endregion Properties

		public CharRange m_CharRange = new CharRange(0, -1);
    }

    /// <summary>
    /// List control whose attributes pass its validator but whose properties are write-only and
    /// discard what they receive.
    /// </summary>
    public class LIST : CWinControl
    {
		public static CValidator GetValidator()
		{
			Type c = typeof(LIST);
			bool b = false;
			object[] os = new object[]{
										  "LIST", 
										  "FROM", 
										  "AT", 
										  "CURSOR", 
										  "USE", 
										  "DISABLE", 
										  "KEY",
										  "MSG", 
										  "HLP", 
										  "SKIP", 
										  "FONT", 
										  "FORMAT", 
										  "DROP", 
										  "COLUMN", 
										  "VCR", 
										  "FULL",
										  "SCROLL",
										  "NOBAR", 
										  "FLAT", 
										  "ALRT",
										  "HIDE",
										  "DRAGID", 
										  "DROPID", 
										  "TIP", 
										  "GRID", 
										  "TRN", 
										  "COLOR",
										  "LAYOUT",
										  new string[] { "MARK", "IMM" },
										  new string[] { "HSCROLL", "VSCROLL", "HVSCROLL"},
										  new string[] { "LEFT", "RIGHT",  "CENTER", "DECIMAL"}
									  };
			// FROM is passed again in the final array, which the other validators in these files
			// leave empty.
			string[] s2 = new string[]{"FROM"};
			return new CGenericValidator(c, b, os, s2);
		}

        /// <summary>
        /// These properties have setters only: without a getter they can be assigned but not read
        /// from code.
        /// </summary>
        [ClaAttribute]
        public object FROM
        {
            set { }
        }

        [ClaAttribute]
        public string FORMAT
        {
            set { }
        }

        [ClaAttribute]
        public ClaIntVals DROP
        {
            set { }
        }

        [ClaAttribute]
        public bool COLUMN
        {
            set { }
        }

        [ClaAttribute]
        public bool VCR
        {
            set { }
        }

        [ClaAttribute]
        public bool NOBAR
        {
            set { }
        }

        [ClaAttribute]
        public bool FLAT
        {
            set { }
        }

        [ClaAttribute]
        public ClaCOLOR GRID
        {
            set { }
        }

        [ClaAttribute]
        public object MARK
        {
            set { }
        }


        [ClaAttribute]
        public bool HSCROLL
        {
            set { }
        }

        [ClaAttribute]
        public bool VSCROLL
        {
            set { }
        }

        [ClaAttribute]
        public bool HVSCROLL
        {
            set { }
        }

        [ClaAttribute]
        public bool LEFT
        {
            set { }
        }

        [ClaAttribute]
        public bool RIGHT
        {
            set { }
        }

        [ClaAttribute]
        public bool CENTER
        {
            set { }
        }


        [ClaAttribute]
        public bool DECIMAL
        {
            set { }
        }

    }

    // MENUBAR
    public class MENUBAR : CWinControlContainer
    {
        public MENUBAR()
        { }
		public static new CValidator GetValidator()
		{
			return new CMenuBarValidator();
		}


        /// <summary>
        /// NOMERGE passes validation but has no effect: it reads false and ignores writes.
        /// </summary>
        [ClaAttribute]
        public bool NOMERGE
        {
            get { return false; }
            set { }
        }

		/// <summary>
		/// Checks the children before running the generic attribute check.
		/// </summary>
		public class CMenuBarValidator : CGenericValidator
		{
			public CMenuBarValidator() : base(typeof(MENUBAR), 
				true, 
				new object[] { "MENUBAR", "USE", "NOMERGE", "FONT" },
				new string[0])
			{
			}

			/// <summary>
			/// Reports MSG_OnlyMenuInMenubar at the first child of known type other than MENU or
			/// ITEM, and stops there. Children without a ControlType are skipped.
			/// </summary>
			public override CValidateResult[] Validate()
			{
				foreach (CValidator ctrl in Controls)
				{
					if ( (ctrl.ControlType != null) && 
						(ctrl.ControlType != typeof(MENU)) && 
						(ctrl.ControlType != typeof(ITEM)))
					{
						CValidateResult result = new CValidateResult();
						result.AttrCol = ctrl.Col;
						result.AttrLine = ctrl.Line;
						string msg;
						string code;
						msg = CErr.GetStr(ErrorMsg.MSG_OnlyMenuInMenubar, out code);
						result.Message = msg;
						result.Code = code;
						return new CValidateResult[] {result};
					}
				}

				return base.Validate();	
			}
		}

    }

    // MENU
    public class MENU : CWinControlContainer
    {
        /// <summary>
        /// The text argument is not stored; ClaDefaultValue marks an empty string as its default.
        /// </summary>
        public MENU([ClaDefaultValue("")]string text)
        {
        }

		public static new CValidator GetValidator()
		{
			return new CMenuValidator();
		}

        /// <summary>
        /// STD, RIGHT, LEFT, FIRST, LAST and ICON read as fixed values and drop writes; LEFT is an
        /// int here rather than a bool.
        /// </summary>
        [ClaAttribute]
        public int STD
        {
            get { return 0; }
            set { }
        }

        [ClaAttribute]
        public bool RIGHT
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public int LEFT
        {
            get { return 0; }
            set { }
        }

        [ClaAttribute]
        public bool FIRST
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool LAST
        {
            get { return false; }
            set { }
        }


        [ClaAttribute]
        public string ICON
        {
            get { return ""; }
            set { }
        }

		public class CMenuValidator : CGenericValidator
		{
			/// <summary>
			/// FIRST and LAST are given together as one inner array entry.
			/// </summary>
			public CMenuValidator() : base(typeof(MENU), 
				true, 
				new object[] { 
								 "MENU", 
								 "USE", 
								 "KEY", 
								 "MSG", 
								 "HLP",
								 "STD", 
								 "RIGHT", 
								 "DISABLE", 
								 "COLOR", 
								 "LEFT",
								 "ICON", 
								 "FONT",
								 "HIDE",
								 new string[]{"FIRST", "LAST"}  
							 },
				new string[0])
			{
			}
			
			/// <summary>
			/// Same rule as the menu bar: a child of known type other than MENU or ITEM stops
			/// validation with MSG_OnlyMenu. Nested menus and items are accepted.
			/// </summary>
			public override CValidateResult[] Validate()
			{
				foreach (CValidator ctrl in Controls)
				{
					if ( (ctrl.ControlType != null) && 
						(ctrl.ControlType != typeof(MENU)) && 
						(ctrl.ControlType != typeof(ITEM)))
					{
						CValidateResult result = new CValidateResult();
						result.AttrCol = ctrl.Col;
						result.AttrLine = ctrl.Line;
						string msg;
						string code;
						msg = CErr.GetStr(ErrorMsg.MSG_OnlyMenu, out code);
						result.Message = msg;
						result.Code = code;
						return new CValidateResult[] {result};
					}
				}

				return base.Validate();	
			}
		}

    }


    // ITEM
    public class ITEM : CWinControl
    {
        /// <summary>
        /// Neither constructor keeps its text, and every attribute property below returns a fixed
        /// value and ignores writes.
        /// </summary>
        public ITEM()
        {
        }
        public ITEM(string text)
        {
        }
		public static new CValidator GetValidator()
		{
			// CHECK appears here as an attribute name of an item, matching the CHECK property
			// below rather than the CHECK control class.
			CGenericValidator cv = new CGenericValidator(typeof(ITEM),
				false,
				new object[] { 
								 "ITEM", 
								 "AT", 
								 "USE", 
								 "KEY", 
								 "MSG", 
								 "HLP", 
								 "STD", 
								 "CHECK", 
								 "DISABLE", 
								 "COLOR", 
								 "LEFT", 
								 "SEPARATOR", 
								 "ICON", 
								 "FONT", 
								 "HIDE", 
								 new string[]{"FIRST", "LAST"} },
				new string[0]);
			return cv;
		}

        [ClaAttribute]
        public int STD
        {
            get { return 0; }
            set { }
        }

        [ClaAttribute]
        public bool CHECK
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public int LEFT
        {
            get { return 0; }
            set { }
        }

        [ClaAttribute]
        public bool SEPARATOR
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool FIRST
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool LAST
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public string ICON
        {
            get { return ""; }
            set { }
        }
    }

    /// <summary>
    /// Toolbar container whose validator takes WALLPAPER, with TILED and CENTERED grouped in one
    /// inner array. Its attribute properties read as constants and ignore writes.
    /// </summary>
    public class TOOLBAR : CWinControlContainer
    {
        public TOOLBAR()
        {
        }

		public static new CValidator GetValidator()
		{
			CGenericValidator cv = new CGenericValidator(typeof(TOOLBAR),
				true,
				new object[] { 
								 "TOOLBAR", 
								 "AT", 
								 "USE", 
								 "CURSOR", 
								 "FONT", 
								 "NOMERGE", 
								 "COLOR", 
								 "WALLPAPER", 
								 new string[]{"TILED", "CENTERED"}  },
				new string[0]);
			return cv;
		}

        [ClaAttribute]
        public bool NOMERGE
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public string WALLPAPER
        {
            get { return ""; }
            set { }
        }

        [ClaAttribute]
        public bool TILED
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool CENTERED
        {
            get { return false; }
            set { }
        }
    }

    /// <summary>
    /// Button control with no stored state: the constructors ignore their text, and every attribute
    /// property reads a constant and drops assignments.
    /// </summary>
    public class BUTTON : CWinControl
    {
        public BUTTON(string text)
        {
        }

        public BUTTON()
        {
        }
        
		public static new CValidator GetValidator()
		{
			// Of these names, only STD, ICON, DEFAULT, FLAT, REPEAT, DELAY, LEFT and RIGHT are
			// declared on BUTTON itself.
			CGenericValidator cv = new CGenericValidator(typeof(BUTTON),
				false,
				new object[] { 
								 "BUTTON", 
								 "AT", 
								 "CURSOR", 
								 "USE", 
								 "DISABLE",
								 "KEY", 
								 "MSG", 
								 "HLP", 
								 "SKIP", 
								 "COLOR", 
								 "STD", 
								 "FONT", 
								 "ICON", 
								 "DEFAULT",
								 "IMM", 
								 "REQ", 
								 "FULL", 
								 "SCROLL", 
								 "ALRT", 
								 "HIDE",
								 "DROPID", 
								 "TIP", 
								 "FLAT",
								 "REPEAT",
								 "DELAY",
								 new string[]{"LEFT", "RIGHT"},
								 "TRN",
								 "LAYOUT"
							 },
				new string[0]);
			return cv;
		}

        [ClaAttribute]
        public int STD
        {
            get { return 0; }
            set { }
        }

        [ClaAttribute]
        public string ICON
        {
            get { return ""; }
            set { }
        }

        [ClaAttribute]
        public bool DEFAULT
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool FLAT
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public int REPEAT
        {
            get { return 0; }
            set { }
        }

        [ClaAttribute]
        public int DELAY
        {
            get { return 0; }
            set { }
        }

        [ClaAttribute]
        public bool LEFT
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool RIGHT
        {
            get { return false; }
            set { }
        }

    }


    /// <summary>
    /// Entry field declared only for validation: the picture passed to the constructor is not kept.
    /// </summary>
    public class ENTRY : CWinControl
    {
        public ENTRY(string pict)
        {
        }

		public static new CValidator GetValidator()
		{
			// INS with OVR, CAP with UPR, and the four alignment names each form one inner array
			// entry.
			CGenericValidator cv = new CGenericValidator(typeof(ENTRY),
				false,
				new object[] { 
								 "ENTRY", 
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
								 "IMM", 
								 "PASSWORD", 
								 "REQ", 
								 "FULL", 
								 "SCROLL", 
								 "ALRT", 
								 "HIDE", 
								 "TIP", 
								 "FLAT", 
								 "TRN", 
								 "READONLY", 
								 "DROPID", 
								 new string[]{"INS", "OVR"}, 
								 new string[]{"CAP", "UPR"}, 
								 new string[]{"LEFT", "RIGHT", "CENTER", "DECIMAL"}, 
								 "COLOR",
								 "MASK" },
				new string[0]);
			return cv;
		}

        /// <summary>
        /// Each attribute property here, down to MASK, is a bool that reads false whatever is
        /// assigned to it.
        /// </summary>
        [ClaAttribute]
        public bool PASSWORD
        {
            get { return false; }
            set { }
        }


        [ClaAttribute]
        public bool FLAT
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool READONLY
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool INS
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool OVR
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool CAP
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool UPR
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool LEFT
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool RIGHT
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool CENTER
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool DECIMAL
        {
            get { return false; }
            set { }
        }

        [ClaAttribute]
        public bool MASK
        {
            get { return false; }
            set { }
        }


    }

}
