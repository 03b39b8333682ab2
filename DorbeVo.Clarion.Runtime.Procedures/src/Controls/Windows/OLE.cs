
/*
 * Describes an OLE control, derived from CWinControlContainer, and the validator listing the
 * attribute keywords an OLE declaration accepts. GetValidator returns a new CGenericValidator on
 * each call, built from the OLE type, a true flag and the keyword list. The ClaAttribute
 * properties mirror keywords in that list and return fixed values (0, null, empty strings or
 * false), and assigned values are not kept.
 */
namespace Clarion.Controls.Windows { 
    /// <summary>
    /// Summary description for OLE
    /// </summary>
    public class OLE : CWinControlContainer {

		public OLE()
        {
        }

        public static CValidator GetValidator()
        {
            // Passes true, as do the other CWinControlContainer subclasses here (SHEET and TAB),
            // while the plain controls pass false. CREATE/OPEN/LINK/DOCUMENT and
            // CLIP/AUTOSIZE/STRETCH/ZOOM are each bundled in an inner array.
            CGenericValidator validator = new CGenericValidator(typeof(OLE), true, new object[] {
                                                                                "OLE", "AT", "CURSOR", "USE", "LAYOUT"
                                                                              , "DISABLE"
                                                                              , "KEY", "MSG", "HLP", "SKIP"
                                                                              , "FULL"
                                                                              , "TIP", "SCROLL"
                                                                              , "ALRT", "HIDE"
                                                                              , "FONT"
                                                                              , "DROPID", "COMPATIBILITY", "COLOR"
                                                                              , new string[] { "CREATE", "OPEN", "LINK", "DOCUMENT" }
                                                                              , new string[] { "CLIP", "AUTOSIZE", "STRETCH","ZOOM" } });

            return validator;
        }
        /// <summary>
        /// COMPATIBILITY takes an integer value; the getter returns 0.
        /// </summary>
        [ClaAttribute]
        public int COMPATIBILITY {
            get
            {
                return 0;
            }
            set
            {
            }
        }
        /// <summary>
        /// CREATE is typed ClaStr2Vals, unlike OPEN, LINK and DOCUMENT, the three string-valued
        /// siblings in its keyword group.
        /// </summary>
        [ClaAttribute]
        public ClaStr2Vals CREATE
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
        public string OPEN {
            get
            {
                return "";
            }
            set
            {
            }
        }
        [ClaAttribute]
        public string LINK {
            get
            {
                return "";
            }
            set
            {
            }
        }
        [ClaAttribute]
        public string DOCUMENT {
            get
            {
                return "";
            }
            set
            {
            }
        }
        /// <summary>
        /// CLIP, AUTOSIZE, STRETCH and ZOOM are the four boolean members of the last inner array in
        /// the validator list.
        /// </summary>
        [ClaAttribute]
        public bool CLIP {
            get
            {
                return false;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public bool AUTOSIZE {
            get
            {
                return false;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public bool STRETCH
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
        public bool ZOOM {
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
