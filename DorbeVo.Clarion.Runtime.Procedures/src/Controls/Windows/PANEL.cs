
/*
 * Describes a panel control with its validator, whose keyword list includes FILL and BEVEL, the
 * two ClaAttribute properties defined here. REGION derives from this class and inherits both
 * properties, whose getters return null.
 */
namespace Clarion.Controls.Windows { 
    /// <summary>
    /// Summary description for Panel.
    /// </summary>
    public class PANEL : CWinControl {
		
		public PANEL()
        {
        }

        public static CValidator GetValidator()
        {
            // Every keyword is listed singly, with no inner arrays, and the false flag matches the
            // other non-container controls.
            CGenericValidator validator = new CGenericValidator(typeof(PANEL), false, new object[] {
                                                                                "PANEL", "AT", "USE", "LAYOUT"
                                                                              , "DISABLE"
                                                                              , "FULL"
                                                                              , "FILL", "SCROLL"
                                                                              , "HIDE", "BEVEL" });
            return validator;
        }
        [ClaAttribute]
        public ClaCOLOR FILL {
            get
            {
                return null;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public CBevel BEVEL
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
