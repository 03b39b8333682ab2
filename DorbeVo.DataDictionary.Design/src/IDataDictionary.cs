/*
 * Read-only view of a whole dictionary: its file name, its tables, and lookups of keys, columns
 * and global data fields by name or Guid. Tables and columns can be turned to strings and read
 * back through paired ToString and FromString methods. GetEntity finds any entity by its Guid.
 */
using System;
using System.Collections.Generic;


namespace DorbeVo.DataDictionary.Design
{
    public interface IDataDictionary :
        IDataDictionaryEntity,
        IEquatable<IDataDictionaryEntity>
    {
        string FileName { get; }

        bool HasTables { get; }

        bool Contains(Guid tableId);
        bool Contains(string tableName);

        IEnumerable<ITable> Tables { get; }

        IEnumerable<ITable> TablesFromString(string tablesStream);
        string TablesToString(IEnumerable<ITable> tablesCollection);
        string TablesToString();
        string ColumnsToString(IEnumerable<IColumn> columnsCollection);
        IEnumerable<IColumn> ColumnsFromString(string columnsStream);
        IColumn Column(string columnName);
        string KeysToString(IEnumerable<IKey> keysCollection);


        ITable this[string tableName] { get; }
        ITable Table(string tableName);
        ITable Table(Guid tableId);

        IKey FindKey(string keyName);
        IKey FindKey(Guid keyId);

        IColumn FindColumn(string columnName);
        IColumn FindColumn(Guid columnId);

        bool HasGlobalData { get; }
        IEnumerable<IVariable> GlobalData { get; }
        IVariable GlobalDataField(string fieldName);


        /// <summary>
        /// Returns the IDataDictionaryEntity base type, which the dictionary itself and IRelation
        /// also implement.
        /// </summary>
        IDataDictionaryEntity GetEntity(Guid entityId);
    }
}
