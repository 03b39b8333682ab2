/*
 * Builds name and number lookups for one Clarion file's record and keys, for the query code to
 * use. The constructor reads the record and its prefix, then fills three tables in a fixed order:
 * prefix-free upper-case labels to 1-based field positions (from FileUtils.GetFieldsMap), those
 * positions to the record class's field names, and each key's joined component list to its key
 * number. InitRealFields must follow InitFields because it filters on fieldsMap. InitKeys uses
 * m_pre to strip prefixes from key labels. The static helpers read key components straight from a
 * CKey without any instance state.
 */
#region Usings

using Clarion;
using System;
using System.Collections.Generic;
using System.Reflection;

#endregion

namespace LINQToFileProvider.Language
{
    internal class FileProperties
    {

        public FileProperties(CFile file)
        {
            m_file = file;
            // A file without a record structure cannot be mapped, so construction fails here
            // rather than later.
            m_record = file.__CLA_GetRecord();
            if (m_record == null)
                throw new InvalidOperationException(String.Format("File '{0}' doesn't contain record structure",file.Name()));
            m_pre = m_record.__CLA___GetPre();
            // With no record prefix, the prefix is taken from the text after the first '.' of the
            // file's string form: for example "Orders.ORD" gives "ORD". With no '.', m_pre keeps
            // the empty or null value it was given.
            if (String.IsNullOrEmpty(m_pre))
            {
                hasPre = false;
                string fileName = file.ToString();
                if (fileName.Contains("."))
                    m_pre = fileName.Substring(fileName.IndexOf('.')+1);
            }
            // The full name joins the file's string form and the record class name with '+'.
            m_fullName = file + "+" + m_record.GetClassName();
            InitFields(m_record);
            InitRealFields();
            InitKeys();
        }

        /// <summary>
        /// Maps an upper-case, prefix-free component list joined by '+' (for example "CUSTID+DATE")
        /// to the key number passed to CFile.GetKey.
        /// </summary>
        private Dictionary<string,int> fieldsToKeys = new Dictionary<string, int>();
        /// <summary>
        /// Replaced in InitFields; its keys are upper-case labels without prefix and its values are
        /// 1-based positions in the record.
        /// </summary>
        private Dictionary<string, int> fieldsMap = new Dictionary<string, int>();
        /// <summary>
        /// Maps a field position to the record class member name in its original casing, so the
        /// name can be used with Type.GetField.
        /// </summary>
        private Dictionary<int, string> m_iToName = new Dictionary<int, string>();

        #region Properties

        private bool hasPre = true;

        public bool HasPre
        {
            get { return hasPre; }
        }
         
        /// <summary>
        /// The returned names are the upper-case map keys, not the member names.
        /// </summary>
        public string[] Fields
        {
            get
            {
                string[] names = new string[fieldsMap.Count];
                fieldsMap.Keys.CopyTo(names,0);
                return names;
            }
        }

        private CFile m_file;

        public CFile File
        {
            get { return m_file; }
        }

        private CKey m_pk;

        public CKey PrimaryKey
        {
            get { return m_pk; }
        }

        private string m_pre;

        public string Pre
        {
            get { return m_pre; }
        }

        private string m_fullName;

        public string FullName
        {
            get { return m_fullName; }
        }

        private CGroup m_record;

        public CGroup Record
        {
            get { return m_record; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The name must match a whole component list in key order, such as "CustId+Date"; a single
        /// field of a multi-part key finds nothing. Returns null when no key matches.
        /// </summary>
        public CKey GetKey(string fieldName)
        {
            if (!fieldsToKeys.ContainsKey(fieldName.ToUpper()))
                return null;
            return m_file.GetKey(fieldsToKeys[fieldName.ToUpper()]);
        }

        /// <summary>
        /// Returns 0 for an unknown name; 0 is never a real position because positions start at 1.
        /// </summary>
        public int GetFieldIndex(string fieldName)
        {
            if (!fieldsMap.ContainsKey(fieldName.ToUpper()))
                return 0;
            return fieldsMap[fieldName.ToUpper()];
        }

        public bool ContainsField(string fieldName)
        {
            return fieldsMap.ContainsKey(fieldName.ToUpper());
        }

        /// <summary>
        /// Returns "" for a position with no matching class member.
        /// </summary>
        public string GetFieldName(int index)
        {
            if (!m_iToName.ContainsKey(index))
                return "";
            return m_iToName[index];
        }


        public IEnumerable<string> GetMappedFields()
        {
            var result = new string[m_iToName.Count];
            m_iToName.Values.CopyTo(result,0);
            return result;
        }

        /// <summary>
        /// Throws when the key belongs to a different file. Each component's field number is looked
        /// up in m_iToName. Components with no matching member are dropped, so the list can be
        /// shorter than the component count. The names suit UpdateRecord(CGroup, CGroup,
        /// IEnumerable&lt;string&gt;).
        /// </summary>
        public List<string> GetKeyFields(CKey key)
        {
            if (key.GetFile() != m_file)
                throw new InvalidOperationException(String.Format("The key doesn't match the table. Key:{0} Table:{1}", key.GetProp(PROP.NAME, 0).ToString(),m_file.Name()));

            List<string> result = new List<string>();
            string seq = (string)key.GetProp(PROP.COMPONENTS,1);
            int cnt;
            // A count that does not parse leaves cnt at 0, and the loop then adds nothing.
            int.TryParse(seq,out cnt);
            for (int i = 1; i <= cnt; i++)
            {
                string num = (string)key.GetProp(PROP.FIELD,i);
                int n;
                int.TryParse(num, out n);
                string f;
                if(m_iToName.TryGetValue(n,out f))
                    result.Add(m_iToName[n]);
            }
            return result;
        }
        #endregion

        #region Code

        private void InitFields(CGroup record)
        {
            fieldsMap = FileUtils.GetFieldsMap(record);
        }


        /// <summary>
        /// Connects a label position to a class member by matching the member name, upper-cased,
        /// against fieldsMap. Public fields that have no label are ignored.
        /// </summary>
        private void InitRealFields()
        {
            FieldInfo[] members = m_record.GetType().GetFields();
            foreach (FieldInfo member in members)
            {
                if (fieldsMap.ContainsKey(member.Name.ToUpper()))
                    m_iToName.Add(fieldsMap[member.Name.ToUpper()], member.Name);
            }
        }

        /// <summary>
        /// Keys are read from number 1 upward until GetKey returns null. If more than one key
        /// reports PRIMARY "1", the last one becomes m_pk. Labels "ORD:CUSTID" and "ORD:DATE" with
        /// m_pre "ord" give the entry "CUSTID+DATE".
        /// </summary>
        private void InitKeys()
        {
            int idx = 1;
            do 
            {
                CKey k = m_file.GetKey(idx);
                if(k==null)
                    break;
                string primary = (string)k.GetProp(PROP.PRIMARY,0);
                if(primary == "1")
                {
                    m_pk = k;
                }
                string component = "";
                string compCount = (string)k.GetProp(PROP.COMPONENTS,0);
                int cout;
                int.TryParse(compCount, out cout);
                for (int j = 1; j <= cout; j++)
                {
                    string index = (string)k.GetProp(PROP.FIELD,j);
                    int i;
                    int.TryParse(index, out i);
                    // The label is looked up by the record field number of the component, not by
                    // the component's place in the key.
                    string comp = (string)k.GetFileProp(PROP.LABEL, i);
                    // m_pre may be null when the file name has no "."; the component is then kept
                    // as is.
                    comp = comp.Contains(":") && m_pre != null ? comp.Replace(m_pre.ToUpper() + ":", "") : comp;
                    component = (j == 1) ? comp : component + "+" + comp;
                }

                // Of two keys with the same component list, the first one is kept.
                if (!fieldsToKeys.ContainsKey(component.ToUpper()))
                    fieldsToKeys.Add(component.ToUpper(),idx);
                idx++;
            } while (true);
        }

        /// <summary>
        /// Returns the label of the key's component at that place, with "PRE:" removed. pre must
        /// not be null when the label contains ':'.
        /// </summary>
        public static string GetKeyField(CKey key,int index,string pre)
        {
            string num = (string)key.GetProp(PROP.FIELD, index);
            int i;
            int.TryParse(num, out i);
            string comp = (string)key.GetFileProp(PROP.LABEL, i);
            if (!comp.Contains(":"))
                return comp;
            return comp.Replace(pre.ToUpper() + ":", "");
        }

        /// <summary>
        /// Returns the record field number of the component, or 0 when the property text is not
        /// numeric.
        /// </summary>
        public static int GetKeyFieldIndex(CKey key, int indexInKey, string pre)
        {
            string num = (string)key.GetProp(PROP.FIELD, indexInKey);
            int i;
            int.TryParse(num, out i);
            return i;
        }

        /// <summary>
        /// Returns the components' field numbers in key order. Any component whose field number is
        /// not numeric is left out.
        /// </summary>
        public static List<int> ParseKeyToFields(CKey key, string pre)
        {
            var result = new List<int>();
            string count = (string)key.GetProp(PROP.COMPONENTS,1);
            int cnt;
            int.TryParse(count, out cnt);
            for (int i = 1; i <= cnt; i++)
            {
                string num = (string)key.GetProp(PROP.FIELD, i);
                int n;
                if (int.TryParse(num, out n))
                {
                    result.Add(n);
                }
            }

            return result;
        }
        #endregion
    }
}
