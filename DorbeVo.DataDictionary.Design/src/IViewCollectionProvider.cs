/*
 * A dictionary provider that also lists view updater providers and all joined tables.
 */
using System.Collections.Generic;

namespace DorbeVo.DataDictionary.Design
{
    public interface IViewCollectionProvider : IDataDictionaryProvider
    {
        IEnumerable<IViewUpdaterProvider> ViewProviders { get; }

        IEnumerable<ITable> AllJoinedTables { get; }
    }
}
