/*
 * Read-only key of a table: its flags, ordered components and code text. Components are reached by
 * column name, Guid or index, and IndexOf finds a position by column id, column name or component.
 * Design-time editing goes through IKeyTableTypeEditor and IKeyTableTypeConverter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;


namespace DorbeVo.DataDictionary.Design
{
    [Editor(typeof(IKeyTableTypeEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(IKeyTableTypeConverter))]
    public interface IKey : INamedDataDictionaryEntity
    {
        ITable Table { get; }

        string Label { get; }
        string ExternalName { get; }
        bool DoNotAutoPopulate { get; }

        KeyType KeyType { get; }
        bool AutoNumber { get; }
        bool IsCaseSensitive { get; }
        bool ExcludesNulls { get; }
        bool Primary { get; }
        bool Unique { get; }

        IKeyComponent AutoNumberComponent { get; }
        int AutoNumberComponentIndex { get; }

        bool Contains(string columnName);
        bool Contains(IColumn column);
        bool Contains(Guid columnId);

        IKeyComponent Component(string columnName);
        IKeyComponent Component(Guid componentId);
        IKeyComponent Component(int componentIndex);
        int ComponentsCount { get; }
        IEnumerable<IKeyComponent> Components { get; }
        IEnumerable<IColumn> ComponentsColumn { get; }
        /// <summary>
        /// ComponentsFromString and the two ComponentsToString overloads let components be stored
        /// as text; the overload with no parameters takes no list to write.
        /// </summary>
        IEnumerable<IKeyComponent> ComponentsFromString(string componentsStream);

        int IndexOf(Guid columnId);
        int IndexOf(string columnName);
        int IndexOf(IKeyComponent keyComponent);

        string ComponentsToString(IEnumerable<IKeyComponent> componentsCollection);
        string ComponentsToString();

        bool IsInRelation();

        /// <summary>
        /// The key text comes in four forms, struct or statement, each with and without the prefix.
        /// </summary>
        string KeyStruct { get; }
        string KeyStatement { get; }
        string KeyStructNoPrefix { get; }
        string KeyStatementNoPrefix { get; }
    }
}
