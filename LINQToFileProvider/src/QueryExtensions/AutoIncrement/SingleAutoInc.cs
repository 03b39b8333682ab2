/*
 * Fills one auto-increment field of a record with one more than the value at an end of a key's
 * order. Process positions the file on the key, reads the first or last entry depending on the
 * key's direction property, takes that entry's field value and adds 1.
 */
using System;
using System.Collections.Generic;

using Clarion;

namespace LINQToFileProvider.QueryExtensions.AutoIncrement
{
    class SingleAutoInc : IAutoIncInstance
    {
        private int m_fieldIndex;

        private string m_fieldName;

        private CKey m_key;

        private string m_label;

        /// <summary>
        /// The field is found by name in the record passed to Process, but by index in the file's
        /// own record buffer.
        /// </summary>
        public SingleAutoInc(CKey key, string fieldName, int fieldIndex)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            m_key = key;
            m_label = m_key.GetProp(PROP.LABEL, 0).ToString();
            m_fieldName = fieldName;
            m_fieldIndex = fieldIndex;
        }

        public string Label
        {
            get
            {
                return m_label;
            }
        }

        public CGroup Process(CGroup record)
        {
            CFile file = m_key.GetFile();
            // The file is closed at the end only when CheckOpen does not report it as opened
            // shared.
            bool wasOpened = Language.FileUtils.CheckOpen(file) == Language.FileUtils.Open.Shared;

            RTLProcs.SET(m_key); RTLProcs.ERRORCODE();
            // A non-empty value at index 1 reads backward with PREVIOUS; otherwise NEXT reads
            // forward from the start of the key order.
            string direction = (string)m_key.GetProp(PROP.ASCENDING, 1);
            if (!String.IsNullOrEmpty(direction))
            {
                RTLProcs.PREVIOUS(file); RTLProcs.ERRORCODE();
            }
            else
            {
                RTLProcs.NEXT(file); RTLProcs.ERRORCODE();
            }

            System.Reflection.FieldInfo fieldInfo = record.GetType().GetField(m_fieldName);

            ClaAny one = new ClaAny(1);
            // Read from the file's buffer just filled by the read, then written into the caller's
            // record: 7 read gives 8.
            ClaAny keyValue = RTLProcs.WHAT(file.__CLA_GetRecord(), m_fieldIndex);
            ClaAny res = ClaAny.Add(keyValue, one);

            fieldInfo.SetValue(record, res.Value);

            if (!wasOpened)
            {
                RTLProcs.CLOSE(file);
            }

            return record;
        }

        public List<string> GetAutoIncFields()
        {
            return new List<string> { m_fieldName };
        }

        public bool ContainsField(string fieldName)
        {
            return m_fieldName.Equals(fieldName);
        }

    }
}
