/*
 * Models the application frame: a container whose validator accepts a fixed set of attribute names
 * and rejects any child control other than a menu bar or toolbar. The only real state is the
 * title, which is read and written through the text property. Every attribute property declared
 * here returns a fixed default and discards what is assigned. Numeric property access goes through
 * the indexer into GetProperty and SetProperty: writes try the base class first, and reads fall
 * back to it.
 */
using Clarion.Controls.Reports;
namespace Clarion.Controls.Windows
{
    public class APPLICATION : CWinControlContainer
    {
        /// <summary>
        /// Builds a new validator on each call.
        /// </summary>
        public static CValidator GetValidator()
        {
            return new CAppValidator();
        }
        public class CAppValidator : CGenericValidator
        {
            /// <summary>
            /// Passes the control type, a flag and the accepted attribute names to the base
            /// validator; each inner string array passes a set of related names as one group
            /// instead of as separate entries.
            /// </summary>
            public CAppValidator() : base(typeof(APPLICATION), true, new object[] {
                    "APPLICATION",
                    "AT",
                    "CENTER",
                    "SYSTEM",
                    "MAX",
                    "ICON",
                    "STATUS",
                    "HLP",
                    "CURSOR",
                    "TIMER",
                    "ALRT",
                    "ICONIZE",
                    "MAXIMIZE",
                    "MASK",
                    "FONT",
                    "MSG",
                    "IMM",
                    "AUTO",
                    "PALETTE",
                    "LAYOUT",
                    "WALLPAPER",
                    new string[] {"TILED", "CENTERED" },
                    new string[] {"HSCROLL","VSCROLL","HVSCROLL" },
                    new string[] {"DOUBLE","NOFRAME","RESIZE" }
                    }
                    ) { }
            /// <summary>
            /// Stops at the first child whose ControlType is set but is neither MENUBAR nor
            /// TOOLBAR, and returns only that one error, placed at the child's column and line.
            /// Children with a null ControlType are skipped. Base validation runs only when no
            /// child fails, so base errors are never reported together with this one.
            /// </summary>
            public override CValidateResult[] Validate()
            {
                foreach(CValidator childVal in Controls)
                {
                    if (childVal.ControlType != null && childVal.ControlType != typeof(MENUBAR)&&
                        childVal.ControlType != typeof(TOOLBAR))
                    {
                        CValidateResult res = new CValidateResult();
                        res.AttrCol = childVal.Col;
                        res.AttrLine = childVal.Line;
                        string code;
                        // GetStr returns the message text and hands back the matching error code
                        // through the out parameter.
                        res.Message = CErr.GetStr(ErrorMsg.MSG_OnlyMENUBAR, out code);
                        res.Code = code;
                        return new CValidateResult[] { res };
                    }
                }
                return base.Validate();
            }
        }
        /// <summary>
        /// Starts empty, but the constructor overwrites it with whatever is passed, null included.
        /// </summary>
        private string m_Title = "";
        public APPLICATION([ClaDefaultValueAttribute("")] string title)
        {
            m_Title = title;
        }

        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }
        /// <summary>
        /// Each of these placeholders reads back its default whatever was assigned: setting CENTER
        /// to true and then reading it gives false.
        /// </summary>
        [ClaAttribute]
        public bool CENTER { get { return false; } set { } }
        [ClaAttribute]
        public bool SYSTEM { get { return false; } set { } }
        [ClaAttribute]
        public bool MAX { get { return false; } set { } }
        [ClaAttribute]
        public string ICON { get { return ""; } set { } }
        [ClaAttribute]
        public ClaIntVals STATUS { get { return null; } set { } }
        [ClaAttribute]
        public int TIMER { get { return 0; } set { } }
        [ClaAttribute]
        public bool ICONIZE { get { return false; } set { } }
        [ClaAttribute]
        public bool MAXIMIZE { get { return false; } set { } }
        [ClaAttribute]
        public bool MASK { get { return false; } set { } }
        [ClaAttribute]
        public bool AUTO { get { return false; } set { } }
        [ClaAttribute]
        public int PALETTE { get { return 0; } set { } }
        [ClaAttribute]
        public string WALLPAPER { get { return ""; } set { } }
        [ClaAttribute]
        public bool TILED { get { return false; } set { } }
        [ClaAttribute]
        public bool CENTERED { get { return false; } set { } }
        [ClaAttribute]
        public bool HSCROLL { get { return false; } set { } }
        [ClaAttribute]
        public bool VSCROLL { get { return false; } set { } }
        [ClaAttribute]
        public bool HVSCROLL { get { return false; } set { } }
        [ClaAttribute]
        public bool DOUBLE { get { return false; } set { } }
        [ClaAttribute]
        public bool NOFRAME { get { return false; } set { } }
        [ClaAttribute]
        public bool RESIZE { get { return false; } set { } }


        public void Close()
        {
        }

        /// <summary>
        /// Each of these four conversions returns 0 for any input, so any size computed through
        /// them is zero.
        /// </summary>
        public int AtToPixelX(int x)
        {
            return 0;
        }
        public int AtToPixelY(int y)
        {
            return 0;
        }
        public int PixelToAtX(int x)
        {
            return 0;
        }
        public int PixelToAtY(int y)
        {
            return 0;
        }

        /// <summary>
        /// Returns true if the base class handled the property. Otherwise only text is handled
        /// here, by converting the value to a string and storing it as the title; any other
        /// property returns false.
        /// </summary>
        protected override bool SetProperty(
EProp prop,
object val)
        {
            bool ret = base.SetProperty(prop, val);
            if (ret == false)
            {
                switch (prop)
                {
                    case EProp.text:
                        {
                            string sVal = Clarion.RTLSupport.CastObjectToString(val);
                            Title = sVal;
                        }
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Text is answered from Title before the base class is asked, so the base class never
        /// supplies the text value.
        /// </summary>
        protected override object GetProperty(EProp prop)
        {
            switch (prop)
            {
                case EProp.text:
                    return Title;
                default:
                    return base.GetProperty(prop);
            }
        }
        /// <summary>
        /// Casts the id to EProp without a range check. The setter ignores SetProperty's result, so
        /// writes to unsupported properties are dropped without any error.
        /// </summary>
        public override object this[int propID]
        {
            get
            {
                return GetProperty((EProp)propID);
            }
            set
            {
                SetProperty((EProp)propID, value);
            }
        }
    }
}
