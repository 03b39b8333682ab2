using Clarion;
namespace Clarion
{
    /// <summary>
    /// A key or index of a CFile, identified by its number. All property reads and writes are
    /// passed through to the owning file.
    /// </summary>
    public class CKey
    {
        #region Private Member Variables
        protected int m_iNum;
        protected CFile m_oFile;
        #endregion

        #region Constructors
        /// <summary>
        /// This is the only constructor for CKey.  It handles the initialization
        /// of the m_iNum and the m_oFile.  In addition it registers the key with the
        /// CFile.
        /// </summary>
        /// <param name="iNum">the number of this key.</param>
        /// <param name="oFile">the file that this key is for.</param>
        public CKey(int iNum, CFile oFile)
        {
            m_iNum = iNum;
            m_oFile = oFile;
            // Registration happens in the constructor, so a CKey is visible to its file as soon as
            // it is built.
            oFile.RegKey(this);
        }
        #endregion

        #region Public Access Methods
        /// <summary>
        /// This method returns the id of this key.
        /// </summary>
        /// <returns>the id of this key.</returns>
        public int GetId()
        {
            return m_iNum;
        }

        /// <summary>
        /// This method returns the CFile for this key.
        /// </summary>
        /// <returns>the CFile for this key.</returns>
        public CFile GetFile()
        {
            return m_oFile;
        }

        /// <summary>
        /// This property handles the Get and Set for properties of this CKey. 
        /// No param version for this property
        /// </summary>
        /// <param name="nProp">the property to Get or Set.</param>
        /// <returns>An object as a result of Get.</returns>
        public object this[PROP nProp]
        {
            get
            {
                return GetProp(nProp, 0);
            }
            set
            {
                SetProp(nProp, 0, value);
            }
        }

        /// <summary>
        /// This property handles the Get and Set for properties of this CKey.
        /// Index paramter version
        /// </summary>
        /// <param name="nProp">the property to Get or Set.</param>
        /// <param name="nIndex">the index of the property.  This is usually 0.</param>
        /// <returns>An object as a result of Get.</returns>
        public object this[PROP nProp, int nIndex]
        {
            get
            {
                return GetProp(nProp, nIndex);
            }
            set
            {
                SetProp(nProp, nIndex, value);
            }
        }

        /// <summary>
        /// This method returns the provided property from the file.
        /// </summary>
        /// <param name="nProp">the property to get.</param>
        /// <param name="nIndex">the index of the property.</param>
        /// <returns>An object based on the Get.</returns>
        public object GetProp(PROP nProp)
        {
            return GetProp(nProp, 0);
        }

        public object GetProp(PROP nProp, int nIndex)
        {
            // The file holds the property values, and this key only supplies its own identity.
            return m_oFile.GetKeyProperty(this, nProp, nIndex);
        }

        /// <summary>
        /// This method sets the property for this key to the parameter passed in.
        /// </summary>
        /// <param name="nProp">the property to set.</param>
        /// <param name="nIndex">the index of the property.</param>
        /// <param name="sVal">the value to set.</param>
        public void SetProp(PROP nProp, int nIndex, object sVal)
        {
            m_oFile.SetKeyProperty(this, nProp, nIndex, sVal);
        }

        /// <summary>
        /// This method gets the property of the file and returns it.
        /// </summary>
        /// <param name="nProp">the property to get.</param>
        /// <param name="nIndex">the index of the property.</param>
        /// <returns>the property of this file.</returns>
        public object GetFileProp(PROP nProp, int nIndex)
        {
            // The read goes to the file itself, not to this key. GetDescr uses it to resolve field
            // labels.
            return m_oFile[nProp, nIndex];
        }
        #endregion

        #region GetDescr
        /// <summary>
        /// This builds a string of this key that is in the standard Clarion key
        /// format.  The first part of the string is the field names which make up the
        /// definition of the key and then are followed by DUP - if duplicates are allowed,
        /// NOCASE - if the fields are not case sensitive, OPT - if the key is optional,
        /// and finally PRIMARY - if it is the primary index.
        /// </summary>
        /// <returns>a string containing the whole definition of the key.</returns>
        private string GetDescr()
        {
            // Every property is expected back as a string, so a cast fails for any other type. The
            // result has the form "KEY(+NAME,-DATE),DUP,NOCASE".
            string ret = (string)this.GetProp(PROP.Type, 0);
            ret += "(";
            string strComponents = (string)this.GetProp(PROP.Components, 0);
            // Throws if the component count is not an integer string.
            int iComponents = int.Parse(strComponents);
            for (int i = 0; i < iComponents; i++)
            {
                if (i > 0)
                {
                    ret += ",";
                }
                // Component properties are 1-based, hence i + 1. Only a value starting with "1"
                // means ascending, and anything else gives '-'.
                string direction = (string)this.GetProp(PROP.Ascending, i + 1);
                if (direction.StartsWith("1"))
                {
                    ret += "+";
                }
                else
                {
                    ret += "-";
                }
                string strField = (string)this.GetProp(PROP.Field, i + 1);
                // The component stores a field number, which is turned into a name through the
                // file's Label property.
                int iField = int.Parse(strField);
                string fieldName = (string)this.GetFileProp(PROP.Label, iField);
                ret += fieldName;
            }
            ret += ")";

            // The flags are always appended in the order DUP, NOCASE, OPT, PRIMARY, and each one
            // only when its value starts with "1".
            string KeyDup = (string)this.GetProp(PROP.Dup, 0);
            if (KeyDup.StartsWith("1"))
            {
                ret += ",DUP";
            }
            string KeyNoCase = (string)this.GetProp(PROP.NoCase, 0);
            if (KeyNoCase.StartsWith("1"))
            {
                ret += ",NOCASE";
            }
            string KeyOpt = (string)this.GetProp(PROP.Opt, 0);
            if (KeyOpt.StartsWith("1"))
            {
                ret += ",OPT";
            }
            string KeyPrimary = (string)this.GetProp(PROP.Primary, 0);
            if (KeyPrimary.StartsWith("1"))
            {
                ret += ",PRIMARY";
            }
            return ret;
        }
        #endregion
    }
}
