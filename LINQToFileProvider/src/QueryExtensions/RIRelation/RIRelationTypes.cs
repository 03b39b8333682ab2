using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

using Clarion;
using LINQToFileProvider.Language;

namespace LINQToFileProvider.QueryExtensions.RIRelation
{
    /// <summary>
    /// What a change of a primary record does to the records related to it. The *Server actions
    /// are left to the database server and not done by the provider.
    /// </summary>
    public enum RIAction
    {
        None,
        Restrict,
        Cascade,
        Clear,
        RestrictServer,
        CascadeServer,
        ClearServer
    }

    /// <summary>A field of the primary file and the field of the related file it links to, by field number.</summary>
    public struct RIFieldPair
    {
        private int m_primary;
        private int m_related;

        public RIFieldPair(int primary, int related)
        {
            m_primary = primary;
            m_related = related;
        }

        public int Primary { get { return m_primary; } }
        public int Related { get { return m_related; } }
    }

    /// <summary>A linking field of a primary record with its stored and its new value.</summary>
    internal class ChangedField
    {
        private string m_name;
        private object m_oldValue;
        private object m_newValue;

        public ChangedField(string name, object oldValue, object newValue)
        {
            m_name = name;
            m_oldValue = oldValue;
            m_newValue = newValue;
        }

        public string Name { get { return m_name; } }
        public object OldValue { get { return m_oldValue; } }
        public object NewValue { get { return m_newValue; } }
    }

    /// <summary>
    /// One direction of a relation between two files: the linking fields of the primary file
    /// mapped to those of the related file, and the actions on update and delete.
    /// </summary>
    internal class RelationInstance : IRelationInstance
    {
        private FileProperties m_primary;
        private FileProperties m_related;
        private RIAction m_onUpdate;
        private RIAction m_onDelete;
        private Dictionary<string, string> m_fields;
        private bool m_wasOpen;

        public RelationInstance(FileProperties primary, FileProperties related, RIAction onUpdate, RIAction onDelete, Dictionary<string, string> mappedFields)
        {
            m_primary = primary;
            m_related = related;
            m_onUpdate = onUpdate;
            m_onDelete = onDelete;
            m_fields = mappedFields;
        }

        public ReadOnlyCollection<string> PrimaryKeys
        {
            get { return new List<string>(m_fields.Keys).AsReadOnly(); }
        }

        public FileProperties PrimaryFile { get { return m_primary; } }
        public FileProperties RelatedFile { get { return m_related; } }
        public RIAction OnUpdate { get { return m_onUpdate; } }
        public RIAction OnDelete { get { return m_onDelete; } }

        public bool IsPrimaryField(string field)
        {
            return m_fields.ContainsKey(field);
        }

        public string GetRelatedField(string primaryField)
        {
            return m_fields[primaryField];
        }

        public IEnumerable<MemberInfo> GetMappedMembers(Type type)
        {
            List<MemberInfo> result = new List<MemberInfo>();
            bool primary = type == m_primary.Record.GetType();
            foreach (KeyValuePair<string, string> pair in m_fields)
            {
                FieldInfo field = type.GetField(primary ? pair.Key : pair.Value);
                if (field != null)
                    result.Add(field);
            }
            return result;
        }

        /// <summary>Opens the related file unless it is open already.</summary>
        public int StartProcessing()
        {
            int code = FileUtils.CheckOpen(m_related.File);
            m_wasOpen = code == FileUtils.Open.Shared;
            return code;
        }

        /// <summary>Closes the related file if StartProcessing opened it.</summary>
        public int FinishProcessing()
        {
            if (!m_wasOpen)
            {
                RTLProcs.CLOSE(m_related.File);
            }
            return RTLProcs.ERRORCODE();
        }

        /// <summary>True (refused) when a related record still links to the stored values.</summary>
        public bool ProcessRestrict(List<ChangedField> changedFields)
        {
            StartProcessing();
            try
            {
                foreach (CGroup record in ProcessCascade(changedFields))
                {
                    return true;
                }
                return false;
            }
            finally
            {
                FinishProcessing();
            }
        }

        /// <summary>
        /// The related records that link to the stored values, each a copy of the record read;
        /// while one is handed out the related file stands on it (POSITION gives its position).
        /// </summary>
        public IEnumerable<CGroup> ProcessCascade(List<ChangedField> changedFields)
        {
            CFile file = m_related.File;
            CGroup buffer = m_related.Record;
            Type type = buffer.GetType();
            RTLProcs.SET(file);
            while (true)
            {
                RTLProcs.NEXT(file);
                if (RTLProcs.ERRORCODE() != 0)
                    break;

                bool linked = true;
                foreach (ChangedField field in changedFields)
                {
                    object value = type.GetField(m_fields[field.Name]).GetValue(buffer);
                    if (!SameValue(value, field.OldValue))
                    {
                        linked = false;
                        break;
                    }
                }
                if (linked)
                {
                    yield return buffer.__CLA____Clone();
                }
            }
        }

        private static bool SameValue(object a, object b)
        {
            string sa = a == null ? "" : a.ToString().TrimEnd();
            string sb = b == null ? "" : b.ToString().TrimEnd();
            return sa == sb;
        }
    }

    /// <summary>A related record to be written once the whole cascade has been worked out.</summary>
    internal abstract class ModifiableRecord : IModifiableRecord
    {
        protected ClaString m_position;

        protected ModifiableRecord(ClaString position)
        {
            m_position = position;
        }

        /// <summary>Reads the record at the stored position into the file's buffer.</summary>
        public void Reget(CFile file)
        {
            RTLProcs.REGET(file, m_position);
            if (RTLProcs.ERRORCODE() != 0)
            {
                throw new InvalidOperationException("Can't read the related record of file '" + file + "': (" + RTLProcs.ERRORCODE() + ") " + RTLProcs.ERROR());
            }
        }

        public abstract void Modify(FileProperties file);
    }

    /// <summary>A related record whose linking fields changed: written back with PUT.</summary>
    internal class UpdatableRecord : ModifiableRecord
    {
        private CGroup m_record;

        public UpdatableRecord(CGroup record, ClaString position)
            : base(position)
        {
            m_record = record;
        }

        public override void Modify(FileProperties file)
        {
            Reget(file.File);
            file.Record.__CLA_CopyFrom(m_record);
            RTLProcs.PUT(file.File);
            if (RTLProcs.ERRORCODE() != 0)
            {
                throw new InvalidOperationException("Can't update the related record of file '" + file.File + "': (" + RTLProcs.ERRORCODE() + ") " + RTLProcs.ERROR());
            }
        }
    }

    /// <summary>A related record removed with its primary record: removed with DELETE.</summary>
    internal class DeletableRecord : ModifiableRecord
    {
        public DeletableRecord(ClaString position)
            : base(position)
        {
        }

        public override void Modify(FileProperties file)
        {
            Reget(file.File);
            RTLProcs.DELETE(file.File);
            if (RTLProcs.ERRORCODE() != 0)
            {
                throw new InvalidOperationException("Can't delete the related record of file '" + file.File + "': (" + RTLProcs.ERRORCODE() + ") " + RTLProcs.ERROR());
            }
        }
    }
}
