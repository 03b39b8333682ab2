/*
 * Smallest shared identity: a Guid plus a description.
 */
using System;
namespace DorbeVo.DataDictionary.Design
{
    public interface IIdEntity
    {
        Guid Id { get; }

        string Description { get; }
    }
}
