/*
 * Keeps a registry of auto-numbering instances keyed by the runtime type name of a file's record.
 * AddAutoInc builds one instance per key and appends it to that type's list, and the query methods
 * look the list up by the same type-name string. ProcessAutoInc passes a record through each
 * instance registered for its type, in registration order, and hands each instance the record the
 * previous one returned. A record whose type was never registered comes back unchanged.
 */
using System;
using System.Collections.Generic;

using Clarion;
using LINQToFileProvider.Language;

namespace LINQToFileProvider.QueryExtensions.AutoIncrement
{
    /// <summary>
    /// The auto-numbered keys by record type. A key of one component numbers that field from the
    /// key's last entry; a key of several numbers its components from the index on within the
    /// group the components before it select (index 0: all of them).
    /// </summary>
    internal class AutoIncrementManager : IAutoIncrementManager
    {
        /// <summary>
        /// Each list keeps registration order, with one entry per AddAutoInc call; registering the
        /// same key twice adds a second instance.
        /// </summary>
        private Dictionary<string, List<IAutoIncInstance>> m_instances = new Dictionary<string, List<IAutoIncInstance>>();

        public void AddAutoInc(CFile file, CKey key, int index)
        {
            FileProperties props = new FileProperties(file);
            List<string> fields = props.GetKeyFields(key);
            if (fields.Count == 0)
                throw new InvalidOperationException("The key of file '" + file + "' has no fields to auto-increment.");

            IAutoIncInstance instance;
            // The index argument is used only for compound keys. A single-field key ignores it and
            // is built from that field's position in the record.
            if (fields.Count == 1)
                instance = new SingleAutoInc(key, fields[0], props.GetFieldIndex(fields[0]));
            else
                instance = CompoundAutoInc.CreateInstance(key.GetProp(PROP.LABEL, 0).ToString(), file, fields, index);

            // This name must equal record.GetType().ToString() in ProcessAutoInc, or the record is
            // never numbered.
            string recordType = props.Record.GetType().ToString();
            if (!m_instances.ContainsKey(recordType))
                m_instances.Add(recordType, new List<IAutoIncInstance>());
            m_instances[recordType].Add(instance);
        }

        public bool ContainsAutoInc(string recordType)
        {
            return m_instances.ContainsKey(recordType);
        }

        public bool IsFieldAutoInc(string recordType, string fieldName)
        {
            List<IAutoIncInstance> list;
            if (!m_instances.TryGetValue(recordType, out list))
                return false;
            foreach (IAutoIncInstance instance in list)
            {
                if (instance.ContainsField(fieldName))
                    return true;
            }
            return false;
        }

        public CGroup ProcessAutoInc(CGroup record)
        {
            List<IAutoIncInstance> list;
            if (m_instances.TryGetValue(record.GetType().ToString(), out list))
            {
                foreach (IAutoIncInstance instance in list)
                    record = instance.Process(record);
            }
            return record;
        }

        public List<string> GetAutoIncFields(string recordType)
        {
            List<string> result = new List<string>();
            List<IAutoIncInstance> list;
            if (m_instances.TryGetValue(recordType, out list))
            {
                foreach (IAutoIncInstance instance in list)
                    result.AddRange(instance.GetAutoIncFields());
            }
            return result;
        }
    }
}
