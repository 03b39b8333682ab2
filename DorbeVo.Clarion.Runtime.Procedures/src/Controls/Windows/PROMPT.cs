
/*
 * Describes a prompt control, constructed from a text string, and the validator listing its
 * attribute keywords. GetValidator returns a new CGenericValidator on each call with a false flag.
 * The LEFT, RIGHT and CENTER properties match the one inner array in that list, and each reads
 * false.
 */
namespace Clarion.Controls.Windows { 
    /// <summary>
    /// Summary description for Prompt.
    /// </summary>
    public class PROMPT : CWinControl {
		
		public PROMPT(string text)
        {
        }

        public static CValidator GetValidator()
        {
            // The alignment group here holds only LEFT, RIGHT and CENTER; unlike the COMBO and
            // SPIN lists, it has no DECIMAL entry.
            CGenericValidator validator = new CGenericValidator(typeof(PROMPT), false, new object[] {
                                                                                "PROMPT", "AT", "CURSOR", "USE", "LAYOUT"
                                                                              , "DISABLE"
                                                                              , "FONT"
                                                                              , "FULL"
                                                                              , "SCROLL"
                                                                              , "TRN"
                                                                              , "HIDE", "DROPID", new string[] { "LEFT", "RIGHT", "CENTER" }
                                                                              , "COLOR" });
            return validator;
        }
        /// <summary>
        /// These alignments are boolean, in contrast with SHEET, whose LEFT and RIGHT take a
        /// ClaIntVal.
        /// </summary>
        [ClaAttribute]
        public bool LEFT
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public bool RIGHT
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public bool CENTER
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
