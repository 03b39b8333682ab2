/*
 * Turns a validator message number into its English text and a "CTL" code, filling numbered
 * placeholders from the caller's arguments.
 */
using System;
using System.Collections.Generic;

namespace Clarion.Controls
{
    /// <summary>
    /// Texts of the messages the WINDOW and REPORT validators hand to the compiler. The code is the
    /// message number padded to five digits after "CTL", so it does not clash with the compiler's
    /// own "CLA" codes.
    /// </summary>
    public static class CErr
    {
        /// <summary>
        /// Keyed by the enum, so each message has one text at most; any message absent here falls
        /// back to its enum member's name.
        /// </summary>
        private static readonly Dictionary<ErrorMsg, string> s_texts = new Dictionary<ErrorMsg, string>
        {
            { ErrorMsg.MSG_ATMust, "AT attribute is required here" },
            { ErrorMsg.MSG_UseMust, "USE attribute is required for this control" },
            { ErrorMsg.MSG_SingleAlign, "Only one of LEFT, RIGHT, CENTER or DECIMAL may be given" },
            { ErrorMsg.MSG_NameMustConst, "NAME must be a constant string" },
            { ErrorMsg.MSG_FOOTERAlready, "FOOTER is already declared for this structure" },
            { ErrorMsg.MSG_HEADERAlready, "HEADER is already declared for this structure" },
            { ErrorMsg.MSG_ImageNotFound, "Image file '{0}' not found" },
            { ErrorMsg.MSG_ImageMustConst, "The image file name must be a constant string" },
            { ErrorMsg.MSG_AttrNotHere, "Attribute {0} is not allowed here" },
            { ErrorMsg.MSG_OnlyRADIO, "Only RADIO controls are allowed in an OPTION" },
            { ErrorMsg.MSG_AttrCantUsed, "Attribute {0} cannot be used with this control" },
            { ErrorMsg.MSG_IllUsingAttr, "Attribute {0} conflicts with another one of: {1}" },
            { ErrorMsg.MSG_AttrAlreadySpec, "Attribute {0} is already given" },
            { ErrorMsg.MSG_AttrMust, "Attribute {0} is required for this control" },
            { ErrorMsg.MSG_OnlyMENUBAR, "Only MENUBAR and TOOLBAR are allowed in an APPLICATION" },
            { ErrorMsg.MSG_OnlyMenuInMenubar, "Only MENU and ITEM are allowed in a MENUBAR" },
            { ErrorMsg.MSG_OnlyMenu, "Only MENU and ITEM are allowed in a MENU" },
            { ErrorMsg.MSG_OnlyTab, "Only TAB controls are allowed in a SHEET" },
            { ErrorMsg.MSG_OnlyOneTOOLBAR, "Only one MENUBAR and one TOOLBAR may be declared" },
            { ErrorMsg.MSG_RADIOMustInOPTION, "A RADIO must be placed in an OPTION" },
        };

        public static string GetStr(ErrorMsg msg, out string code, params object[] prms)
        {
            // D5 pads to at least five digits: a message numbered 7 gives CTL00007, and wider
            // numbers are not cut.
            code = String.Format("CTL{0:D5}", (int)msg);
            string text;
            if (!s_texts.TryGetValue(msg, out text))
                text = msg.ToString();
            // With no arguments the text comes back as is, so a placeholder such as {0} stays
            // literal. With arguments, String.Format fills the placeholders and throws
            // FormatException if the text refers to more arguments than were passed.
            return (prms == null || prms.Length == 0) ? text : String.Format(text, prms);
        }
    }
}
