/*
 * One trigger of a table: its TriggerType, code text and variables.
 */
using System;
using System.Collections.Generic;


namespace DorbeVo.DataDictionary.Design
{
    public interface ITrigger
    {
        ITable Table { get; }
        TriggerType Type { get; }
        string Code { get; }
        IEnumerable<IVariable> Variables { get; }
    }
}
