/*
 * Keeps referential-integrity relations between files and applies them to updates, deletes and
 * inserts. Each registration stores a relation under the primary record's type name and a mirrored
 * relation, with the field map reversed, under the related record's type name. ProcessModify
 * empties a queue and walks the changed record's primary-side relations recursively. That walk
 * checks restrictions and collects cascaded or cleared child records per related file, and only
 * then are the queued records written. ProcessInsert runs the restrict check of each mirrored
 * relation against the inserted record's key values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Clarion;

namespace LINQToFileProvider.QueryExtensions.RIRelation
{
    internal class RelationManager : IRIRelationManager
    {
        /// <summary>
        /// Pairs primary field numbers with the related key's fields by position: primary [3, 5]
        /// against key fields [2] gives (3, 2) and (5, 0). BuildFieldsMap drops the zero pair, so
        /// only 3 maps to 2. Key fields beyond the primary count are ignored.
        /// </summary>
        public void AddRIRelation(CFile primaryFile, CFile relatedFile, RIAction updateAction, RIAction deleteAction, CKey relatedKey, int primaryField, params int[] primaryFieldsParam)
        {
            Language.FileProperties primaryProps = new Language.FileProperties(primaryFile);
            Language.FileProperties relatedProps = new Language.FileProperties(relatedFile);
            List<int> relatedFields = Language.FileProperties.ParseKeyToFields(relatedKey, relatedProps.Pre);

            // A key that yields no fields leaves nothing to pair, so the registration is refused.
            if (relatedFields.Count == 0)
            {
                throw new InvalidOperationException("Invalid related key while adding RI relation between files '" + primaryFile + "' and '" + relatedFile + "'.");
            }

            List<int> primaryFields = new List<int>();
            primaryFields.Add(primaryField);
            primaryFields.AddRange(primaryFieldsParam);

            List<KeyValuePair<int, int>> fields = new List<KeyValuePair<int, int>>();
            for (int i = 0; i < primaryFields.Count; ++i)
            {
                int primaryId = primaryFields[i];
                int relatedId = i >= relatedFields.Count ? 0 : relatedFields[i];
                fields.Add(new KeyValuePair<int, int>(primaryId, relatedId));
            }

            Dictionary<string, string> mappedFields = BuildFieldsMap(primaryProps, relatedProps, fields);

            AddRIRelation(primaryProps, relatedProps, updateAction, deleteAction, mappedFields);

        }

        /// <summary>
        /// Order matters: the queue is emptied, and the whole relation tree is walked, possibly
        /// throwing, before anything is written. The collected related records are written last.
        /// </summary>
        public void ProcessModify(CGroup record, ModifyActionType action)
        {
            ClearModifiableStack();

            ProceedModify(record, true, action);

            ModifyRecords();
        }

        public void AddRIRelation(CFile primaryFile, CFile relatedFile, RIAction updateAction, RIAction deleteAction, RIFieldPair requiredPair, params RIFieldPair[] optionalPairs)
        {
            Language.FileProperties primaryProps = new Language.FileProperties(primaryFile);
            Language.FileProperties relatedProps = new Language.FileProperties(relatedFile);

            int primaryId = requiredPair.Primary;
            int relatedId = requiredPair.Related;

            // A zero on either side of the required pair registers nothing and raises no error;
            // zeros in optional pairs are skipped later by BuildFieldsMap.
            if (primaryId == 0 || relatedId == 0)
            {
                return;
            }

            List<KeyValuePair<int, int>> fields = new List<KeyValuePair<int, int>>();
            fields.Add(new KeyValuePair<int, int>(primaryId, relatedId));
            foreach (RIFieldPair pair in optionalPairs)
            {
                int oPrimaryId = pair.Primary;
                int oRelatedId = pair.Related;
                fields.Add(new KeyValuePair<int, int>(oPrimaryId, oRelatedId));
            }

            Dictionary<string, string> mappedFields = BuildFieldsMap(primaryProps, relatedProps, fields);

            AddRIRelation(primaryProps, relatedProps, updateAction, deleteAction, mappedFields);

        }

        /// <summary>
        /// Resolves field numbers to names on each file. Pairs with a zero on either side are
        /// skipped, and an unknown number throws IndexOutOfRangeException. A primary field listed
        /// twice makes Dictionary.Add throw.
        /// </summary>
        private static Dictionary<string, string> BuildFieldsMap(Language.FileProperties primaryFile, Language.FileProperties relatedFile, IEnumerable<KeyValuePair<int, int>> fields)
        {
            Dictionary<string, string> mappedFields = new Dictionary<string, string>();
            foreach (KeyValuePair<int, int> item in fields)
            {
                int primaryId = item.Key;
                int relatedId = item.Value;
                if (primaryId == 0 || relatedId == 0)
                {
                    continue;
                }

                string primaryFieldName = primaryFile.GetFieldName(primaryId);
                string relatedFieldName = relatedFile.GetFieldName(relatedId);

                if (string.IsNullOrEmpty(primaryFieldName))
                {
                    throw new IndexOutOfRangeException(string.Format("File '{0}' doesn't contain field with index '{1}'.", primaryFile.File, primaryId));
                }

                if (string.IsNullOrEmpty(relatedFieldName))
                {
                    throw new IndexOutOfRangeException(string.Format("File '{0}' doesn't contain field with index '{1}'.", relatedFile.File, relatedId));
                }

                mappedFields.Add(primaryFieldName, relatedFieldName);
            }

            return mappedFields;
        }


        /// <summary>
        /// Relations are keyed by the record's runtime type name, so every file using the same
        /// record type shares one relation list.
        /// </summary>
        private void AddRIRelation(Language.FileProperties primaryFile, Language.FileProperties relatedFile, RIAction updateAction, RIAction deleteAction, Dictionary<string, string> mappedFields)
        {
            CGroup primaryRecord = primaryFile.Record;
            string primaryRecordType = primaryRecord.GetType().ToString();
            if (!m_asPrimary.ContainsKey(primaryRecordType))
            {
                m_asPrimary.Add(primaryRecordType, new List<IRelationInstance>());
            }

            List<IRelationInstance> relations = m_asPrimary[primaryRecordType];
            IRelationInstance relation = new RelationInstance(primaryFile, relatedFile, updateAction, deleteAction, mappedFields);
            relations.Add(relation);

            CGroup relatedRecord = relatedFile.Record;
            string relatedRecordType = relatedRecord.GetType().ToString();
            if (!m_asRelated.ContainsKey(relatedRecordType))
            {
                m_asRelated.Add(relatedRecordType, new List<IRelationInstance>());
            }

            List<IRelationInstance> relatedRelations = m_asRelated[relatedRecordType];
            // The mirrored relation treats the related file as primary; two primary fields mapped
            // to the same related field would make this Add throw.
            Dictionary<string, string> reversedMap = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> item in mappedFields)
            {
                reversedMap.Add(item.Value, item.Key);
            }

            IRelationInstance relatedRelation = new RelationInstance(relatedFile, primaryFile, updateAction, deleteAction, reversedMap);
            relatedRelations.Add(relatedRelation);
        }

        /// <summary>
        /// isRoot is true only for the record passed to ProcessModify; recursive calls for cascaded
        /// or cleared children pass false.
        /// </summary>
        private void ProceedModify(CGroup record, bool isRoot, ModifyActionType action)
        {
            Type recordType = record.GetType();

            if (!m_asPrimary.ContainsKey(recordType.ToString()))
            {
                return;
            }

            List<IRelationInstance> primary = m_asPrimary[recordType.ToString()];
            foreach (IRelationInstance master in primary)
            {
                // A delete uses the relation's delete action, any other action type its update
                // action.
                RIAction riAction = action == ModifyActionType.Delete ? master.OnDelete : master.OnUpdate;

                // None and the server-side actions are skipped here, so only Restrict, Cascade and
                // Clear reach the switch below.
                if (riAction == RIAction.None || riAction == RIAction.RestrictServer || riAction == RIAction.CascadeServer || riAction == RIAction.ClearServer)
                {
                    continue;
                }

                List<ChangedField> changedFields = new List<ChangedField>();
                foreach (string field in master.PrimaryKeys)
                {
                    FieldInfo fieldInfo = recordType.GetField(field);
                    object currentValue = fieldInfo.GetValue(record);
                    // The original value comes from the primary file's record buffer, the current
                    // one from the record being modified.
                    object originalValue = fieldInfo.GetValue(master.PrimaryFile.Record);
                    switch (action)
                    {
                        case ModifyActionType.Update:
                            if (!currentValue.Equals(originalValue))
                            {
                                changedFields.Add(new ChangedField(field, originalValue, currentValue));
                            }
                            break;
                        case ModifyActionType.Delete:
                            // A delete reports every key field with its old value as both old and
                            // new, so the relation is always processed.
                            changedFields.Add(new ChangedField(field, originalValue, originalValue));
                            break;
                        default:
                            throw new InvalidOperationException("Unknown action type while modifying file '" + master.PrimaryFile.File + "'.");
                    }
                }

                // An update that leaves every key field unchanged has no effect on this relation.
                if (changedFields.Count == 0)
                {
                    continue;
                }

                switch (riAction)
                {
                    case RIAction.Restrict:
                        bool modificationDenied = master.ProcessRestrict(changedFields);
                        // A denied change throws unless this is the root record and its type has
                        // exactly one relation; in that case no exception is raised.
                        if (modificationDenied && !(isRoot && primary.Count == 1))
                        {
                            throw new InvalidOperationException("Can't " + action.ToString().ToLower() + " record from file '" + master.PrimaryFile.File + "'. Restriction is set in RI relation with '" + master.RelatedFile.File + "'");
                        }
                        break;
                    case RIAction.Cascade:
                        try
                        {
                            // The finally block pairs this StartProcessing with FinishProcessing
                            // even when the recursion below throws.
                            master.StartProcessing();
                            IEnumerable<CGroup> issued = master.ProcessCascade(changedFields);
                            List<IModifiableRecord> compliting = new List<IModifiableRecord>();
                            foreach (CGroup item in issued)
                            {
                                if (action == ModifyActionType.Update)
                                {
                                    Type relatedRecordType = item.GetType();
                                    foreach (ChangedField field in changedFields)
                                    {
                                        string relatedField = master.GetRelatedField(field.Name);
                                        FieldInfo fieldInfo = relatedRecordType.GetField(relatedField);
                                        // Copies each changed key's new value into the mapped
                                        // field of the child, so children follow the parent's new
                                        // key.
                                        fieldInfo.SetValue(item, field.NewValue);
                                    }
                                }

                                // Recursing before queuing lets the child's own relations be
                                // checked and cascaded with its updated keys.
                                ProceedModify(item, false, action);
                                switch (action)
                                {
                                    case ModifyActionType.Update:
                                        // The child's position in the related file is captured
                                        // now, so the queued record can be written back there
                                        // later.
                                        compliting.Add(new UpdatableRecord(item, Clarion.RTLProcs.POSITION(master.RelatedFile.File)));
                                        break;
                                    case ModifyActionType.Delete:
                                        compliting.Add(new DeletableRecord(Clarion.RTLProcs.POSITION(master.RelatedFile.File))); ;
                                        break;
                                    default:
                                        throw new InvalidOperationException("Unknown action type while modifying file '" + master.PrimaryFile.File + "'.");
                                }
                            }

                            // Only relations that produced children add an entry, so a file with
                            // nothing to write never appears in the queue.
                            if (compliting.Count != 0)
                            {
                                if (!m_modifiableRecords.ContainsKey(master.RelatedFile))
                                {
                                    m_modifiableRecords.Add(master.RelatedFile, new List<IModifiableRecord>());
                                }
                                List<IModifiableRecord> modifyRecords = m_modifiableRecords[master.RelatedFile];
                                modifyRecords.AddRange(compliting);
                            }

                        }
                        catch (InvalidOperationException exc)
                        {
                            // Rethrown as a new InvalidOperationException carrying only the
                            // original message.
                            throw new InvalidOperationException(exc.Message);
                        }
                        finally
                        {
                            master.FinishProcessing();
                        }
                        break;
                    case RIAction.Clear:
                        try
                        {
                            master.StartProcessing();
                            IEnumerable<CGroup> issued = master.ProcessCascade(changedFields);
                            List<IModifiableRecord> compliting = new List<IModifiableRecord>();
                            foreach (CGroup item in issued)
                            {
                                Type relatedRecordType = item.GetType();
                                foreach (ChangedField field in changedFields)
                                {
                                    string relatedField = master.GetRelatedField(field.Name);
                                    FieldInfo fieldInfo = relatedRecordType.GetField(relatedField);

                                    Type fieldType = fieldInfo.FieldType;
                                    // Reference-typed fields become null and value types their
                                    // default; for example, an int key becomes 0.
                                    if (fieldType.IsValueType == false)   // if string or custom class
                                    {
                                        fieldInfo.SetValue(item, null);
                                    }
                                    else
                                    {
                                        fieldInfo.SetValue(item, Activator.CreateInstance(fieldType));
                                    }
                                }

                                // Clearing changes the child's keys, so it is always processed as
                                // an update, even when the parent was deleted.
                                ProceedModify(item, false, ModifyActionType.Update );
                                compliting.Add(new UpdatableRecord(item, Clarion.RTLProcs.POSITION(master.RelatedFile.File)));
                            }

                            if (compliting.Count != 0)
                            {
                                if (!m_modifiableRecords.ContainsKey(master.RelatedFile))
                                {
                                    m_modifiableRecords.Add(master.RelatedFile, new List<IModifiableRecord>());
                                }
                                List<IModifiableRecord> modifyRecords = m_modifiableRecords[master.RelatedFile];
                                modifyRecords.AddRange(compliting);
                            }

                        }
                        catch (InvalidOperationException exc)
                        {
                            throw new InvalidOperationException(exc.Message);
                        }
                        finally
                        {
                            master.FinishProcessing();
                        }
                        break;
                }
            }
        }

        private void ClearModifiableStack()
        {
            m_modifiableRecords.Clear();
        }


        private void ModifyRecords()
        {
            foreach (KeyValuePair<Language.FileProperties, List<IModifiableRecord>> item in m_modifiableRecords)
            {
                CFile mainFile = item.Key.File;

                // If CheckOpen reports the file as opened shared, its position is saved and
                // restored after the writes, with NEXT re-reading the record there; any other file
                // is closed afterwards.
                bool reset = Language.FileUtils.CheckOpen(mainFile) == Language.FileUtils.Open.Shared;
                ClaString position = null;
                if (reset)
                {
                    position = Clarion.RTLProcs.POSITION(mainFile);
                }

                // Each queued entry writes itself through the file's properties object, in the
                // order it was queued.
                foreach (ModifiableRecord record in item.Value)
                {
                    record.Modify(item.Key);
                }

                if (!reset)
                {
                    Clarion.RTLProcs.CLOSE(mainFile);
                }
                else
                {
                    Clarion.RTLProcs.RESET(mainFile, position);
                    Clarion.RTLProcs.NEXT(mainFile);
                }
            }
        }

        /// <summary>
        /// Walks the mirrored relations, whose primary keys are the inserted record's own fields.
        /// Every relation is checked, and the result is false if any restrict check returns true;
        /// no relations means true.
        /// </summary>
        public bool ProcessInsert( CGroup currentRecord)
        {
            Type recordType = currentRecord.GetType();

            if (!m_asRelated.ContainsKey(recordType.ToString()))
            {
                return true;
            }
            bool result = true;
            List<IRelationInstance> relatedCheck = m_asRelated[recordType.ToString()];
            foreach (IRelationInstance relationship in relatedCheck)
            {
                List<ChangedField> changedFields = new List<ChangedField>();
                foreach (string field in relationship.PrimaryKeys)
                {
                    FieldInfo fieldInfo = recordType.GetField(field);
                    object currentValue = fieldInfo.GetValue(currentRecord);
                    changedFields.Add(new ChangedField(field, currentValue, currentValue));
                }

                if (changedFields.Count > 0)
                { 
                    if (relationship.ProcessRestrict(changedFields))
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Relations keyed by the type name of the record on the primary side, used by
        /// ProceedModify.
        /// </summary>
        private Dictionary<string, List<IRelationInstance>> m_asPrimary = new Dictionary<string, List<IRelationInstance>>();
        /// <summary>
        /// Mirrored relations keyed by the type name of the record on the related side, used by
        /// ProcessInsert.
        /// </summary>
        private Dictionary<string, List<IRelationInstance>> m_asRelated = new Dictionary<string, List<IRelationInstance>>();
        /// <summary>
        /// Records to write per related file, filled during ProceedModify and emptied at the start
        /// of each ProcessModify.
        /// </summary>
        private Dictionary<Language.FileProperties, List<IModifiableRecord>> m_modifiableRecords = new Dictionary<Language.FileProperties, List<IModifiableRecord>>();
    }


}
