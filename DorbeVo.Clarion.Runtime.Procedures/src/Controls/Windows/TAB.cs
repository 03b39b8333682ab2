/*
 * Describes a tab control, a container constructed from a text string, whose ICON property reads
 * as an empty string. Its validator is built with the true container flag, and SHEET's validator
 * rejects any child control whose type is not TAB.
 */
using System.Windows.Forms;

namespace Clarion.Controls.Windows { 
    /// <summary>
    /// Summary description for Tab
    /// </summary>
    public class TAB : CWinControlContainer {
		
		public TAB(string text)
        {
        }

        [ClaAttribute]
        public string ICON
        {
            get
            {
                return "";
            }
            set
            {
            }
        }
        public static CValidator GetValidator()
        {
            // A flat list with no inner arrays; unlike every other control list here, it omits AT.
            CGenericValidator validator = new CGenericValidator(typeof(TAB), true, new object[] {
                                                                                "TAB", "USE", "LAYOUT"
                                                                              , "KEY", "MSG", "HLP"
                                                                              , "REQ"
                                                                              , "DROPID"
                                                                              , "TIP", "COLOR", "FONT", "ICON", "HIDE","DISABLE" });
            return validator;
        }
    }
}
