/*
 * Gives an entity its created and last-changed DateTime values.
 */
using System;
namespace DorbeVo.DataDictionary.Design
{
    public interface IDataDictionaryAudit
    {
        DateTime DateCreated { get; }
        DateTime DateChanged { get; }
    }
}
