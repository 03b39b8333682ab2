/*
 * Read-only definition of a table: prefix, file and driver settings, alias link, columns, keys,
 * relations, trigger data, triggers and the code text it produces. Columns and keys are found by
 * name or Guid and converted to and from strings through ToString and FromString pairs. The
 * primary key and the primary-or-unique key each come as the key itself, its Guid and a Has flag.
 * Design-time editing goes through ITableTypeEditor and ITableTypeConverter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;


namespace DorbeVo.DataDictionary.Design
{
    [Editor(typeof(ITableTypeEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(ITableTypeConverter))]
    public interface ITable : INamedDataDictionaryEntity
    {
        string Prefix { get; }

        string FullPathName { get; }
        string DefaultFileName { get; }
        IFileDriver FileDriver { get; }
        string FileDriverParameter { get; }
        bool Create { get; }
        bool Encrypt { get; }
        bool Oem { get; }
        string Owner { get; }

        /// <summary>
        /// IsAlias is paired with AliasedTable, which points at another ITable.
        /// </summary>
        bool IsAlias { get; }
        ITable AliasedTable { get; }

        string FileStruct { get; }
        string FileStatement { get; }
        string FormatedFileStruct(DictionaryItemClipboardFormat format);
        string FormatedStruct(string label, int indent, DictionaryItemClipboardFormat format);
        
        bool Contains(string columnName);
        bool Contains(Guid columnId);
        bool Contains(IColumn column);
        IColumn this[string columnName] { get; }
        IColumn Column(string columnName);
        IColumn Column(Guid columnId);

        int IndexOf(Guid columnId);
        int IndexOf(string columnName);
        int IndexOf(IColumn column);
        IEnumerable<IColumn> Columns { get; }
        IEnumerable<IColumn> ColumnsNotOver { get; }
        IEnumerable<IColumn> ColumnsFromString(string columnsStream);
        string ColumnsToString(IEnumerable<IColumn> columnsCollection);
        string ColumnsToString();
        
        IKey Key(string keyName);
        IKey Key(Guid keyId);
        IEnumerable<IKey> Keys { get; }
        IEnumerable<IKey> KeysFromString(string keysStream);
        string KeysToString(IEnumerable<IKey> keysCollection);
        string KeysToString();

        IKey PrimaryKey { get; }
        Guid PrimaryKeyId { get; }
        bool HasPrimaryKey { get; }

        IKey PrimaryOrUniqueKey { get; }
        Guid PrimaryOrUniqueKeyId { get; }
        bool HasPrimaryOrUniqueKey { get; }

        IEnumerable<IRelation> Relations { get; }
        /// <summary>
        /// Relation is overloaded by the related table's Guid, its ITable or its name;
        /// Related(string) returns the related ITable rather than the IRelation.
        /// </summary>
        IRelation Relation(Guid relatedTableId);
        IRelation Relation(ITable relatedTable);
        IRelation Relation(string relatedTableName);
        ITable Related(string relatedTableName);
        
        bool HasGlobalTriggerData { get; }
        IEnumerable<IDataField> GlobalTriggerData { get; }
        bool HasTriggers { get; }
        IEnumerable<ITrigger> Triggers { get; }
    }
}
