/*
 * An ordered list of data fields handled by id, name or position: Add, Insert and Move change the
 * order, Field and TryGetField look fields up, and Count gives the size.
 */
using System;
using System.Collections.Generic;
namespace DorbeVo.DataDictionary.Design
{
    public interface IDataFieldList
    {
        IEnumerable<IDataField> List { get; }

        IDataField Add(IDataField data);
        bool Remove(Guid dataId);
        IDataField Insert(int index, IDataField data);
        IDataField Field(Guid dataId);
        IDataField Field(string name);
        bool Move(int from, int to);
        int Count { get; }
        bool TryGetField(string name, out IDataField dataField);
        bool Exists(string name);
    }
}
