/*
 * A link between two tables, where each side has a key, the columns linking that key, and column
 * mappings, plus delete and update referential actions. IsOneToMany takes the table that asks, so
 * the answer is given from that table's side.
 */
using System;
using System.Collections.Generic;


namespace DorbeVo.DataDictionary.Design
{
    public interface IRelation :
        IDataDictionaryEntity,
        IEquatable<IDataDictionaryEntity>
    {
        bool IsOneToMany(ITable requestingTable);

        ITable Table { get; }

        IKey TableKey { get; }
        IEnumerable<IColumn> TableKeyColumnLinks { get; }
        IColumn TableKeyColumnLink(IColumn tableKeyColumn);
        IEnumerable<IRelationMapping> TableMappings { get; }

        ITable Relation { get; }

        IKey RelationKey { get; }
        IEnumerable<IColumn> RelationKeyColumnLinks { get; }
        IColumn RelationKeyColumnLink(IColumn relationKeyColumn);
        IEnumerable<IRelationMapping> RelationMappings { get; }


        RelationRIActionType DeleteConstraint { get; }
        RelationRIActionType UpdateConstraint { get; }
    }
}
