/*
 * A field that also carries a Guid id, adding scope, storage location, nested data fields for
 * containers, and several flags.
 */
using System.Collections.Generic;
using System.Drawing.Design;


namespace DorbeVo.DataDictionary.Design
{
    public interface IDataField : IField, IIdEntity
    {
        FieldScopeType Scope { get; }

        IEnumerable<IDataField> ContainedDataFields { get; }

        DataStorageLocation Location { get; }
        bool Static { get; }
        bool IsInApp { get; }
        bool IsTriggerData { get; }
    }
}
