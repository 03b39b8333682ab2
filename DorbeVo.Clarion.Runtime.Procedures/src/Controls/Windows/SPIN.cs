
/*
 * Describes a spin control as an ENTRY subclass built from a picture string, with a validator
 * listing its attribute keywords. GetValidator creates a new CGenericValidator on every call, with
 * a false flag and a keyword list that groups related keywords in inner string arrays. The
 * ClaAttribute properties REPEAT, DELAY, RANGE, STEP, FROM and the three scroll forms match list
 * entries, and they return 0, null or false.
 */
namespace Clarion.Controls.Windows { 
    /// <summary>
    /// Summary description for Spin.
    /// </summary>
    public class SPIN : ENTRY {
		
		/// <summary>
		/// Hands the picture string to the ENTRY constructor unchanged.
		/// </summary>
		public SPIN(string pict)
			: base(pict) 
        {
        }

        public static CValidator GetValidator()
        {
            // RANGE and FROM share one inner array, while STEP stands alone after it. UPR/CAP, the
            // four alignments, INS/OVR and the scroll forms make up the other groups.
            CGenericValidator validator = new CGenericValidator(typeof(SPIN), false, new object[] {
                                                                                "SPIN", "AT", "CURSOR", "USE", "LAYOUT"
                                                                              , "DISABLE"
                                                                              , "KEY", "MSG", "HLP", "SKIP"
                                                                              , "FONT"
                                                                              , "FULL"
                                                                              , "SCROLL"
                                                                              , "ALRT", "HIDE", "READONLY", "REQ"
                                                                              , "IMM", "TIP", "FLAT", "TRN"
                                                                              , "DROPID"
                                                                              , "COLOR", "REPEAT", "DELAY", "MASK"
                                                                              , new string[] { "UPR", "CAP" }, new string[] { "LEFT", "RIGHT", "CENTER", "DECIMAL" }
                                                                              , new string[] { "INS", "OVR" }, new string[] { "RANGE", "FROM" }, "STEP"
                                                                              , new string[] { "HSCROLL", "VSCROLL", "HVSCROLL" } });
            return validator;
        }     
        
        /// <summary>
        /// REPEAT and DELAY, below, take integer values and read 0.
        /// </summary>
        [ClaAttribute]
        public int REPEAT {
            get
            {
                return 0;
            }
            set
            {
            }
        }
        [ClaAttribute]
        public int DELAY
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
        /// RANGE takes a CRange, as in PROGRESS, while FROM below is typed object and reads null.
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
        [ClaAttribute]
        public object FROM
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
        /// The three scroll properties mirror the last inner array of the list.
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
