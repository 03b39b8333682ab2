
/*
 * Describes a slider control so that its declaration can be checked. GetValidator lists the
 * attributes a SLIDER may carry, and the ClaAttribute properties give each attribute's value type.
 * Getters return fixed defaults and setters discard their input, so an instance holds no state.
 */
namespace Clarion.Controls.Windows { 
    /// <summary>
    /// Summary description for Slider.
    /// </summary>
    public class SLIDER : CWinControl {
		
		public SLIDER()
        {
        }

        /// <summary>
        /// Tick placement LEFT, RIGHT, ABOVE, BELOW, BOTH and NOTICKS is one exclusive group, so at
        /// most one may be given.
        /// </summary>
        public static CValidator GetValidator()
        {
            // No FONT, ALRT, REQ or scroll-style attributes appear here, unlike COMBO and SPIN, so
            // a slider declaration that uses any of them is rejected.
            CGenericValidator validator = new CGenericValidator(typeof(SLIDER), false, new object[] {
                                                                                "SLIDER", "AT", "CURSOR", "USE", "LAYOUT"
                                                                              , "DISABLE"
                                                                              , "FULL"
                                                                              , "SCROLL"
                                                                              , "HIDE"
                                                                              , "HLP", "MSG", "TIP", "KEY", "SKIP","TRN","COLOR"
                                                                              , "DROPID", "RANGE", "STEP", "VERTICAL"
                                                                              , new string[] { "LEFT", "RIGHT", "ABOVE", "BELOW", "BOTH", "NOTICKS" } });
            return validator;
        }
        /// <summary>
        /// RANGE returns null, so reading it gives no default range, and any range given in a
        /// declaration is not kept by this class.
        /// </summary>
        [ClaAttribute]
        public CRange RANGE {
            get
            {
                return null;
            }
            set
            {
            }
        }
        /// <summary>
        /// STEP returns 0 as its default value.
        /// </summary>
        [ClaAttribute]
        public int STEP
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }
        /// <summary>
        /// Tick placement attributes are typed ClaIntVal, so each can carry a number, unlike
        /// PROMPT's boolean alignment flags.
        /// </summary>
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
        /// <summary>
        /// BOTH and NOTICKS extend the tick group beyond SHEET's LEFT, RIGHT, ABOVE and BELOW, so
        /// only a slider accepts them.
        /// </summary>
        [ClaAttribute]
        public ClaIntVal BOTH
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
        public ClaIntVal NOTICKS
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        /// <summary>
        /// VERTICAL sits outside the tick group, so it can be combined with any single tick
        /// placement, for example VERTICAL with LEFT.
        /// </summary>
        [ClaAttribute]
        public bool VERTICAL
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
    }
}
