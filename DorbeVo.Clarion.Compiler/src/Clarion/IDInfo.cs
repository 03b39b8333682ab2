/*
 * Keeps one shared IDInfo per exact spelling: GetID returns it, and on first request creates it
 * under a lock, holding the spelling and its upper-case form. The table also gains an entry for
 * the upper-case form, so later spellings that differ only in case get the same upper name.
 */
using System;
using System.Collections;

namespace Clarion
{
    //======================================================
    public class IDInfo : IDisposable
    {
        public IDInfo()
        {
        }

        public IDInfo(IDInfo oID)
        {
            m_strID = oID.Name;
            m_strIDup = oID.NameUp;
        }

        public IDInfo(string strID, string strIDup)
        {
            m_strID = strID;
            m_strIDup = strIDup;
        }

        // property
        public string Name
        {
            get { return m_strID; }
            set
            {
                m_strID = GetID(value).Name;
                // Reads the upper name from the table entry for the stored spelling, so
                // NameUp holds the upper-case form that entry holds.
                m_strIDup = GetID(m_strID).NameUp;
            }
        }

        // property
        public string NameUp
        {
            get { return m_strIDup; }
        }

        // static function
        public static IDInfo GetID(string strID)
        {
            if (strID == null)
            {
                // A null name gives null, and no entry is made.
                return null;
            }
            // no check to skip locking
            IDInfo oInfo = (IDInfo)m_htIDs[strID];
            if (oInfo != null)
            {
                return oInfo;
            }
            // create one
            return CreateID(strID);
        }

        // static function
        //-------------------------------------------------------------------------
        private static IDInfo CreateID(string strID)
        {
            string strIDup = null;
            IDInfo oInfo = (IDInfo)m_htIDs[strID];
            if (oInfo == null)
            {
                lock (m_htIDs)
                {
                    // ToUpper uses the current culture.
                    strIDup = strID.ToUpper();

                    oInfo = (IDInfo)m_htIDs[strIDup];
                    // For example, a first GetID("Foo") stores "FOO" as ("FOO","FOO") and "Foo" as
                    // ("Foo","FOO"). A later GetID("foo") finds "FOO" already there, so only "foo"
                    // as ("foo","FOO") is added.
                    if (oInfo != null)
                    {
                        oInfo = new IDInfo(strID, strIDup);
                    }
                    else
                    {
                        oInfo = new IDInfo(strID, strIDup);
                        m_htIDs[strIDup] = new IDInfo(strIDup, strIDup);
                    }
                    // For a spelling that is already all upper case, this replaces the entry just
                    // stored under the same key with one holding the same strings.
                    m_htIDs[strID] = oInfo;
                }
            }
            return oInfo;
        }

        // iDisposable.Dispose()
        public void Dispose()
        {
            m_strID = string.Empty;
            m_strIDup = string.Empty;
            GC.SuppressFinalize(this);
        }

        //---------------------------private--------------------------------------
        // data

        private static Hashtable m_htIDs = new Hashtable();

        private string m_strID;
        private string m_strIDup;
    }
}
