/*
 * Models label-value pairs and a labelled provider that enumerates them; both interfaces expose
 * getters only.
 */
using System.Collections.Generic;
using DorbeVo.DataDictionary;
using DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary.Schema
{
    public interface ISimpleDataSchema
    {
        string Label { get; }
        string Value { get; }
    }
    
    public interface ISimpleDataSchemaProvider
    {
        string Label { get; }
        IEnumerable<ISimpleDataSchema> SimpleDataSchemas { get; }
    }
}
