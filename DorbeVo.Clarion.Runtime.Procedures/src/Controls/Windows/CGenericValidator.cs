/*
 * Validates one control declaration. Validate first runs CheckMay, which looks up each attribute's
 * group ID through FindMay and records it in m_AlreadyMay, so that a later attribute from the same
 * group is reported as a repeat or a conflict. It then looks up each required name with FindAttr,
 * and for containers it runs CheckContained, which validates each child and counts MENUBAR and
 * TOOLBAR children. Each problem becomes a CValidateResult with a message and code from CErr and a
 * column and line, and all of them are collected in m_vrs.
 */
using System;
using System.Collections;

namespace Clarion.Controls.Windows
{

    /// <summary>
    /// Checks a control's attributes against the allowed (may) and required (must) lists, and for
    /// containers also validates child controls and checks the menu bar and toolbar limits. Results
    /// accumulate across calls, so each instance should be validated once.
    /// </summary>
    public class CGenericValidator : CValidator
    {

        /// <summary>
        /// Returned by ControlType, which is how a parent container's CheckContained recognises
        /// MENUBAR and TOOLBAR children.
        /// </summary>
        private Type m_Type;
        /// <summary>
        /// Each entry is a name or a String[] of names that are mutually exclusive; an entry's
        /// index is its group ID.
        /// </summary>
        private Object[] m_may;
        /// <summary>
        /// Names that must be present; each one FindAttr cannot find adds one MSG_AttrMust result,
        /// and null skips the check.
        /// </summary>
        private String[] m_must;
        /// <summary>
        /// Group IDs (indexes into m_may) already used by this control; ArrayList.IndexOf compares
        /// the boxed ints by value.
        /// </summary>
        private ArrayList m_AlreadyMay = new ArrayList();
        /// <summary>
        /// Results from this control and, for containers, from its children, in the order they were
        /// found.
        /// </summary>
        private ArrayList m_vrs = new ArrayList();
        /// <summary>
        /// When true, Validate also runs CheckContained over Controls.
        /// </summary>
        private bool m_bContainer;

        /// <summary>
        /// must is params, so passing no names gives an empty array; a null may makes FindMay
        /// return -1 for every name, so every attribute not starting with a quote is reported as
        /// not allowed.
        /// </summary>
        public CGenericValidator(Type ctrltp, bool bContainer, Object[] may, params String[] must)
        {
            m_Type = ctrltp;
            m_may = may;
            m_must = must;
            m_bContainer = bContainer;
        }

        public override Type ControlType
        {
            get { return m_Type; }
        }

        /// <summary>
        /// Returns the index of the may entry containing the name, or -1 if it is not allowed.
        /// </summary>
        private int FindMay(String atrname)
        {
            if (m_may != null)
            {
                // IDs count entries, not names: for may = { "AT", {"LEFT","RIGHT"}, "FONT" }, AT
                // is 0, both LEFT and RIGHT are 1, and FONT is 2.
                int atrID = 0;
                foreach (Object may in m_may)
                {
                    if (may is String)
                    {
                        if ((String)may == atrname)
                        {
                            return atrID;
                        }
                    }
                    else if (may is String[])
                    {
                        String[] arr = (String[])may;
                        foreach (String atrn in arr)
                        {
                            if (atrn == atrname)
                            {
                                return atrID;
                            }

                        }
                    }
                    atrID++;
                }
            }
            return -1;
        }

        private bool IsAlready(int atrID)
        {
            int nID = m_AlreadyMay.IndexOf(atrID);
            if (nID != -1)
            {
                return true;
            }
            return false;
        }

        private void CheckMay()
        {
            foreach (ClaAttribute attr in m_Attrs)
            {
                // Names starting with a quote are skipped and never validated.
                if (attr.Name.StartsWith("'"))
                {
                    continue;
                }
                int atrId = FindMay(attr.Name);
                // A disallowed attribute is reported at the control's own position and is not
                // recorded, so each repeat of it is reported again.
                if (atrId == -1)
                {
                    CValidateResult vr = new CValidateResult();
                    vr.AttrCol = m_Col;
                    vr.AttrLine = m_Line;
                    String msg = null;
                    String code = null;
                    msg = CErr.GetStr(ErrorMsg.MSG_AttrCantUsed, out code, attr.Name);
                    vr.Message = msg;
                    vr.Code = code;
                    m_vrs.Add(vr);
                    continue;
                }
                else if (IsAlready(atrId) == true)
                {
                    // ALRT may be repeated.
                    if (attr.Name != "ALRT")
                    {
                        CValidateResult vr = new CValidateResult();
                        vr.AttrCol = m_Col;
                        vr.AttrLine = m_Line;
                        String msg;
                        String code;
                        // A repeated group entry means two exclusive attributes were used
                        // together, so the message lists the whole group.
                        if (m_may[atrId] is String[])
                        {
                            String[] mays = (String[])m_may[atrId];
                            String strMayed = "";
                            foreach (String mayAtr in mays)
                            {
                                if (strMayed.Length > 0)
                                {
                                    strMayed += ", ";
                                }

                                strMayed += mayAtr;
                            }
                            msg = CErr.GetStr(ErrorMsg.MSG_IllUsingAttr, out code, attr.Name, strMayed);
                            vr.Message = msg;
                            vr.Code = code;
                        }
                        else
                        {
                            msg = CErr.GetStr(ErrorMsg.MSG_AttrAlreadySpec, out code, attr.Name);
                            vr.Message = msg;
                            vr.Code = code;
                        }

                        m_vrs.Add(vr);
                    }
                    continue;
                }
                else
                {
                    // Only the first use of a group is recorded. With LEFT recorded as group 1, a
                    // later RIGHT finds group 1 and gets MSG_IllUsingAttr listing "LEFT, RIGHT".
                    m_AlreadyMay.Add(atrId);
                }
            }
        }
        private void CheckContained()
        {
            bool bToolBarExits = false;
            bool bMenuBarExits = false;
            bool bTooMenus = false;
            foreach (CValidator valid in Controls)
            {
                // The child's own results are added before any MENUBAR or TOOLBAR count error for
                // that same child.
                CValidateResult[] vrs = valid.Validate();
                if (vrs != null)
                {
                    foreach (CValidateResult vr in vrs)
                    {
                        m_vrs.Add(vr);
                    }
                }

                // Menu bars and toolbars are counted with separate flags, so one of each is
                // accepted; an extra one of either kind gets the same MSG_OnlyOneTOOLBAR message.
                if (valid.ControlType == typeof(MENUBAR))
                {
                    if (bMenuBarExits)
                    {
                        bTooMenus = true;
                    }
                    else
                    {
                        bMenuBarExits = true;
                    }
                }
                if (valid.ControlType == typeof(TOOLBAR))
                {
                    if (bToolBarExits)
                    {
                        bTooMenus = true;
                    }
                    else
                    {
                        bToolBarExits = true;
                    }
                }
                // Reported on the second MENUBAR or second TOOLBAR. The flag is reset so each
                // extra one gets its own message.
                if (bTooMenus)
                {
                    CValidateResult vr = new CValidateResult();

                    // The error points at the extra child's position, not at the container's.
                    vr.AttrCol = valid.Col;
                    vr.AttrLine = valid.Line;
                    String code;
                    String msg = CErr.GetStr(ErrorMsg.MSG_OnlyOneTOOLBAR, out code);
                    vr.Message = msg;
                    vr.Code = code;
                    m_vrs.Add(vr);
                    bTooMenus = false;
                }
            }
        }

        public override CValidateResult[] Validate()
        {
            // Results are gathered in a fixed order: attribute-list errors first, then missing
            // required attributes, then child results.
            CheckMay();

            if (m_must != null)
            {
                foreach (String must in m_must)
                {
                    // A required name is only checked for presence; it must also appear in the may
                    // list, or CheckMay has already reported it as not allowed.
                    ClaAttribute attr = FindAttr(must);
                    if (attr == null)
                    {
                        CValidateResult vr = new CValidateResult();
                        vr.AttrCol = m_Col;
                        vr.AttrLine = m_Line;
                        String msg;
                        String code;
                        msg = CErr.GetStr(ErrorMsg.MSG_AttrMust, out code, must);
                        vr.Message = msg;
                        vr.Code = code;
                        m_vrs.Add(vr);
                    }
                }
            }

            if (m_bContainer)
            {
                CheckContained();
            }

            // null, not an empty array, means no errors.
            if (m_vrs.Count == 0)
            {
                return null;
            }

            // Converts the list to a typed array, keeping the order in which results were added.
            return (CValidateResult[])m_vrs.ToArray(typeof(CValidateResult));
        }
    }
}
