/*
 * Describes a progress control and the validator naming the attribute keywords a PROGRESS
 * declaration accepts. GetValidator builds a new CGenericValidator on each call, with a false flag
 * and a flat list that has no inner arrays. RANGE, SMOOTH and VERTICAL are the ClaAttribute
 * properties added here, and they read null or false.
 */
using System;

namespace Clarion.Controls.Windows { 
    /// <summary>
    /// Summary description for Progress.
    /// </summary>
    public class PROGRESS : CWinControl {
		
		public PROGRESS()
        {
        }

        public static CValidator GetValidator()
        {
            CGenericValidator validator = new CGenericValidator(typeof(PROGRESS), false, new object[] {
                                                                                "PROGRESS", "AT", "CURSOR", "USE", "LAYOUT"
                                                                              , "DISABLE"
                                                                              , "FULL"
                                                                              , "SCROLL"
                                                                              , "HIDE", "TRN"
                                                                              , "COLOR", "DROPID", "RANGE", "SMOOTH", "VERTICAL" });
            return validator;
        }
        /// <summary>
        /// RANGE is typed CRange, the same type SPIN uses for its RANGE keyword, so both controls
        /// take the same kind of range value.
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
        public bool SMOOTH {
            get
            {
                return false;
            }
            set
            {
            }
        }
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
