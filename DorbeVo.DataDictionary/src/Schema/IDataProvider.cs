/*
 * Exposes an application data provider and paired methods to attach and detach handlers that
 * receive DataProviderEventArgs.
 */
using System;

namespace DorbeVo.DataDictionary.Schema
{
    public interface IDataProvider
    {
        void AttachDataProviderHandler(EventHandler<Design.DataProviderEventArgs> handler);
        void DetachDataProviderHandler(EventHandler<Design.DataProviderEventArgs> handler);
        Design.IApplicationDataProvider Application { get; }
    }
}
