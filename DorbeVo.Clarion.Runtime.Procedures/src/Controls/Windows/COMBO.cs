
/*
 * Describes a combo control as an ENTRY subclass built from a picture string, plus the validator
 * that lists the attribute keywords a COMBO declaration may carry. GetValidator creates a new
 * CGenericValidator on each call from the COMBO type, a false flag and that keyword list, in which
 * some keywords are bundled into inner string arrays. Each property marked ClaAttribute shares its
 * name with a keyword in the list. Its getter returns a fixed null, false or empty value, and its
 * setter stores nothing.
 */
namespace Clarion.Controls.Windows { 
    /// <summary>
    /// Summary description for Combo.
    /// </summary>
    public class COMBO : ENTRY {
		
		/// <summary>
		/// Forwards the picture string unchanged to the ENTRY constructor; nothing else is set up
		/// here.
		/// </summary>
		public COMBO(string pict)
			: base(pict) 
        {
        }

        public static CValidator GetValidator()
        {
            // The list opens with the control keyword itself. MARK/IMM, the three scroll forms,
            // the four alignments, INS/OVR and UPR/CAP each sit in one inner array instead of
            // being listed singly, and MASK closes the list.
            CGenericValidator validator = new CGenericValidator(typeof(COMBO), false, new object[] {
                                                                                "COMBO", "FROM", "AT", "CURSOR", "USE"
                                                                              , "DISABLE"
                                                                              , "KEY", "MSG", "HLP", "SKIP"
                                                                              , "FONT", "FORMAT", "DROP", "COLUMN", "VCR"
                                                                              , "FULL"
                                                                              , "GRID", "SCROLL"
                                                                              , "ALRT", "HIDE", "READONLY", "REQ"
                                                                              , "NOBAR", "DROPID", "TIP", "FLAT"
                                                                              , "TRN", "COLOR", new string[] { "MARK", "IMM" }
                                                                              , new string[] { "HSCROLL", "VSCROLL", "HVSCROLL" }
                                                                              , new string[] { "LEFT", "RIGHT", "CENTER", "DECIMAL" }
                                                                              , new string[] { "INS", "OVR" }, new string[] { "UPR", "CAP" }, "MASK" });
           
            return validator;
        }


        /// <summary>
        /// Typed object, so this class imposes no value type on FROM; reading it yields null.
        /// </summary>
        [ClaAttribute]
        public object FROM {
            get
            {
                return null;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public string FORMAT {
            get
            {
                return "";
            }
            set
            {
            }
        }
        /// <summary>
        /// DROP takes a CDropCount and GRID further down takes a ClaCOLOR, so both carry a
        /// structured value rather than an on/off flag.
        /// </summary>
        [ClaAttribute]
        public CDropCount DROP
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
        public bool COLUMN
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
        public bool VCR {
            get
            {
                return false;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public ClaCOLOR GRID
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
        public bool NOBAR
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
        public object MARK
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
        /// HSCROLL, VSCROLL and HVSCROLL match one inner array in the validator list; each reads
        /// false whatever is assigned.
        /// </summary>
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
        public bool VSCROLL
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
        public bool HVSCROLL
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
