/*
 * Combines the application, view, dictionary and field providers for one procedure. It adds the
 * procedure's name, its other tables, its local data fields, and an EventHandler subscription for
 * view-list changes.
 */
using System;
using System.Collections.Generic;
namespace DorbeVo.DataDictionary.Design
{
    public interface IProcedureDataProvider :
        IApplicationDataProvider,
        IViewCollectionProvider,
        IDataDictionaryProvider,
        IFieldProvider
    {
        string Name { get; }
        IEnumerable<ITable> OtherTables { get; }
        IEnumerable<ITable> AllProcedureTables { get; }

        bool AddOtherTable(ITable table);
        bool RemoveOtherTable(Guid tableId);

        IDataFieldList LocalData { get; }

        void AttachViewListChangedHandler(EventHandler handler);
        void DetachViewListChangedHandler(EventHandler handler);
    }
}
