/*
 * Lets an item report its identifying Guid through one method.
 */
using System;

namespace DorbeVo.DataDictionary
{
    public interface IItemWithGuid
    {
        Guid GetGuid();
    }
}
