/*
 * Contracts for auto-numbering: the manager registers instances and routes records to them by
 * record type name, while each instance numbers its own fields in a record and reports which
 * fields it covers.
 */
using System.Collections.Generic;
using Clarion;

namespace LINQToFileProvider.QueryExtensions.AutoIncrement
{
    internal interface IAutoIncrementManager
    {
        void AddAutoInc(CFile file, CKey key, int index);
        bool ContainsAutoInc(string recordType);
        bool IsFieldAutoInc(string recordType, string fieldName);
        CGroup ProcessAutoInc(CGroup record);
        List<string> GetAutoIncFields(string recordType);
    }

    internal interface IAutoIncInstance
    {
        string Label
        {
            get;
        }

        CGroup Process(CGroup record);
        List<string> GetAutoIncFields();
        bool ContainsField(string fieldName);
    }
}
