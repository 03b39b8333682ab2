/*
 * Contracts for referential integrity between a primary file and its related files. A relation is
 * registered either from a related key plus primary field positions or from explicit field pairs.
 * The manager then handles inserted records and modified records marked as delete or update. Each
 * relation instance exposes its two files, its update and delete actions, and a mapping from
 * primary to related fields. It also exposes restrict checks and cascade results over a list of
 * changed fields.
 */
using System;
using System.Collections.Generic;
using Clarion;
using LINQToFileProvider.Language;
using System.Collections;
using System.Reflection;
using System.Collections.ObjectModel;

namespace LINQToFileProvider.QueryExtensions.RIRelation
{
    public enum ModifyActionType
    { 
        Delete,
        Update 
    }

    interface IRIRelationManager
    {
        /// <summary>
        /// One primary field position is required and any number may follow, so a relation always
        /// names at least one field.
        /// </summary>
        void AddRIRelation(CFile primaryFile, CFile relatedFile, RIAction updateAction, RIAction deleteAction,
            CKey relatedKey, int primaryField, params int[] primaryFieldsParam);
        void ProcessModify(CGroup record, ModifyActionType action);


        /// <summary>
        /// As with the positional overload, one field pair is required and further pairs are
        /// optional.
        /// </summary>
        void AddRIRelation(CFile primaryFile, CFile relatedFile, RIAction updateAction, RIAction deleteAction,
            RIFieldPair requiredPair, params RIFieldPair[] optionalPairs);

        bool ProcessInsert(CGroup currentRecord);
    }

    interface IRelationInstance
    {
        ReadOnlyCollection<string> PrimaryKeys { get; }
        bool IsPrimaryField(string field);
        bool ProcessRestrict(List<ChangedField> changedFields);
        IEnumerable<CGroup> ProcessCascade(List<ChangedField> changedFields);
        int StartProcessing();
        int FinishProcessing();
        FileProperties PrimaryFile { get; }
        FileProperties RelatedFile { get; }
        IEnumerable<MemberInfo> GetMappedMembers(Type type);

        string GetRelatedField(string primaryField);

        RIAction OnUpdate { get; }
        RIAction OnDelete { get; }
    }


    interface IModifiableRecord
    {
        void Reget(CFile file);
        void Modify(FileProperties file);
    }

}
