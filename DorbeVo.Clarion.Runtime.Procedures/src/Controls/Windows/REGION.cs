
/*
 * Describes a region control as a PANEL subclass, so it inherits the FILL and BEVEL properties and
 * adds none of its own.
 */
namespace Clarion.Controls.Windows { 
    /// <summary>
    /// Summary description for Region.
    /// </summary>
    public class REGION : PANEL {
		
		public REGION()
        {
        }

        /// <summary>
        /// Declared new, it hides PANEL.GetValidator. A call made through REGION gets this list,
        /// which adds CURSOR, COLOR, IMM, DRAGID and DROPID to the panel keywords.
        /// </summary>
        public static new CValidator GetValidator()
        {
            CGenericValidator validator = new CGenericValidator(typeof(PANEL), false, new object[] {
                                                                                             "REGION", "AT", "CURSOR", "USE", "LAYOUT"
                                                                                           , "DISABLE", "FILL"
                                                                                           , "COLOR", "IMM"
                                                                                           , "FULL"
                                                                                           , "SCROLL"
                                                                                           , "HIDE", "DRAGID", "DROPID", "BEVEL" });
            return validator;
        }
    }
}
