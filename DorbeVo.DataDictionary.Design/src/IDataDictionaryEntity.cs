/*
 * Base contract for dictionary entities: a Guid id and description with audit dates, plus named
 * user options, comments and a statistics string.
 */
using System;
using System.Collections.Generic;
using System.Collections;


namespace DorbeVo.DataDictionary.Design
{
    public interface IDataDictionaryEntity :
        IIdEntity,
        IDataDictionaryAudit,
        IEquatable<IDataDictionaryEntity>
    {
        IEnumerable<KeyValuePair<string, string>> UserOptions { get; }
        string UserOption(string optionName);
        bool UserOptionExist(string optionName);

        IEnumerable<IDataDictionaryComment> Comments { get; }
        string Statistics { get; }
    }
}
