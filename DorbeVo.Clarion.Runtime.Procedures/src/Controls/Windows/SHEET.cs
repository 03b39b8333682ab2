
/*
 * Describes a sheet control, a CWinControlContainer whose validator also checks its children.
 * GetValidator returns a new CSheetValidator, which first scans the child validators in Controls
 * and reports an error on the first child whose control type is set and is not TAB. Only when no
 * such child is found does it run the generic keyword validation inherited from CGenericValidator.
 * The ClaAttribute properties match keywords in the list; LEFT, RIGHT, ABOVE and BELOW are typed
 * ClaIntVal and the rest are boolean, and the getters return null or false.
 */
namespace Clarion.Controls.Windows { 
    /// <summary>
    /// Summary description for Sheet
    /// </summary>
    public class SHEET : CWinControlContainer {
		
		public SHEET()
        {
        }

        /// <summary>
        /// Subclasses CGenericValidator so the tab-only rule can run before the inherited check.
        /// The constructor fixes the SHEET type, the true container flag and the keyword list.
        /// </summary>
        public class CSheetValidator : CGenericValidator
        {
            public CSheetValidator() : base(typeof(SHEET), true, new object[] {
                                                                                "SHEET", "AT", "CURSOR", "USE", "LAYOUT"
                                                                              , "DISABLE"
                                                                              , "KEY"
                                                                              , "FULL"
                                                                              , "SCROLL"
                                                                              , "HIDE"
                                                                              , "FONT"
                                                                              , "DROPID","WIZARD","SPREAD","HSCROLL","JOIN","NOSHEET","COLOR"
                                                                              , "UP", "DOWN"
                                                                              , new string[] { "LEFT", "RIGHT", "ABOVE", "BELOW" },"IMM" })
            {
            }

            public override CValidateResult[] Validate()
            {
                foreach (CValidator validator in this.Controls)
                {
                    // A null ControlType is skipped. The test is exact type equality, so a class
                    // derived from TAB would also be rejected. Example: children TAB, TAB, BUTTON
                    // yield one result placed at the BUTTON's line and column.
                    if (validator.ControlType != null && validator.ControlType != typeof(TAB))
                    {
                        CValidateResult[] arrayResult = new CValidateResult[1]; 
                        CValidateResult result = new CValidateResult();

                        result.AttrCol = validator.Col;
                        result.AttrLine = validator.Line;
                        string strFinalMessage;
                        // CErr.GetStr supplies the message text as its return value and a second
                        // string through the out parameter, which becomes the result's Code.
                        result.Message = CErr.GetStr(ErrorMsg.MSG_OnlyTab, out strFinalMessage);
                        result.Code = strFinalMessage;
                        arrayResult[0] = result;
                        // Returns at the first offending child, so later offenders are not
                        // reported and the sheet's own keywords go unchecked in that pass.
                        return arrayResult;
                    }
                }
                // Reached only when every child with a control type is a TAB, or when there are no
                // such children.
                return base.Validate();
            }
        }

        public static CValidator GetValidator()
        {
            return new CSheetValidator();
        }
        [ClaAttribute]
        public bool WIZARD {
            get
            {
                return false;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public bool SPREAD {
            get
            {
                return false;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public bool HSCROLL {
            get
            {
                return false;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public bool JOIN {
            get
            {
                return false;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public bool NOSHEET {
            get
            {
                return false;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public bool UP {
            get
            {
                return false;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public bool DOWN {
            get
            {
                return false;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public ClaIntVal LEFT
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public ClaIntVal RIGHT
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public ClaIntVal ABOVE
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public ClaIntVal BELOW
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
    }
}
