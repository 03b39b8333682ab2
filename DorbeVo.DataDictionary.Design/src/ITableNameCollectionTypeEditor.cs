#region Using...

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Default CollectionEditor for all TableCollection properties.
    /// </summary>
    /// <remarks>
    /// Derived from <see cref="StringNamedEntityCollectionEditor{T}"/> so that name resolution is done on
    /// the <see cref="IDataDictionary"/> retrieved from the <see cref="IDataDictionaryProvider"/>.
    /// </remarks>
    public class ITableNameCollectionTypeEditor : StringNamedEntityCollectionEditor<ITable>
    {
        #region Private Fields
        /// <summary>
        /// Both fields are set together by SetContext and cleared together by CloseContext, so they
        /// are only non-null between those two calls.
        /// </summary>
        private IServiceProvider provider;
        private IDataDictionaryProvider appdct;
        #endregion

        #region Public Properties
        #region Title

        /// <summary>
        /// Gets the form text.
        /// </summary>
        protected override string Title
        {
            get { return "Select tables from the Dictionary"; }
        }

        #endregion Title
        #endregion Public Properties

        #region Abstract Implementations
        #region Get Items
        /// <summary>
        /// Retrieve a <see cref="ITable"/> based on its name.
        /// </summary>
        /// <param name="itemName">The name of the table to retrieve.</param>
        /// <returns>The <see cref="ITable"/> with a name that matches the string value, or null when no dictionary is available.</returns>
        protected override ITable GetItem(string itemName)
        {
            // The dictionary provider is only present between SetContext and CloseContext; outside
            // that window no name can be resolved and null is returned.
            if (appdct != null)
            {
                return appdct.DataDictionary.Table(itemName);
            }
            return null;
        }

        #endregion Get Items

        /// <summary>
        /// Captures the <see cref="IServiceProvider"/> to be used to retrieve source lists.
        /// </summary>
        /// <param name="context">The <see cref="ITypeDescriptorContext"/> used to retrieve the <see cref="IComponent"/> instance that contains the object.</param>
        /// <param name="provider">An <see cref="IServiceProvider"/>.</param>
        /// <returns>True if successful, otherwise false.</returns>
        protected override bool SetContext(ITypeDescriptorContext context, IServiceProvider provider)
        {
            if (provider != null)
            {
                this.provider = provider;
                // The context counts as usable only if the provider supplies a dictionary service;
                // a provider without one leaves appdct null and SetContext returns false.
                this.appdct = (IDataDictionaryProvider)provider
                    .GetService(typeof(IDataDictionaryProvider));
                if (appdct != null) return true;
            }
            return false;
        }

        /// <summary>
        /// Releases the resources used by the <see cref="IServiceProvider"/>.
        /// </summary>
        protected override void CloseContext()
        {
            provider = null;
            appdct = null;
        }

        /// <summary>
        /// Uses the <see cref="IServiceProvider"/> to retrieve appropriate source items.
        /// Source items are the allowed <see cref="ITable">ITables</see> that can be stored in the property
        /// </summary>
        /// <returns><see cref="ITable">ITables</see> retrieved via the <see cref="IServiceProvider"/>.</returns>
        /// <remarks>
        /// If an <see cref="IViewUpdaterProvider"/> is located, then the primary and joined tables are retrieved from the current view.
        /// <para>
        /// If the <see cref="IProcedureDataProvider"/> is located, then the primary and joined tables are retrieved from the procedure.
        /// </para>
        /// <para>
        /// If the <see cref="IViewCollectionProvider"/> is located, then all primary and joined tables are retrieved.
        /// </para>
        /// <para>
        /// Otherwise, the entire table collection is retrieved from the <see cref="IDataDictionaryProvider.DataDictionary"/> property of the located <see cref="IDataDictionaryProvider"/>.
        /// </para>
        /// </remarks>
        protected override IEnumerable<ITable> GetSourceItems()
        {
            // With no captured provider this stays null, so callers must cope with a null source
            // list.
            IEnumerable<ITable> retVal = null;
            if (provider != null)
            {
                IViewUpdaterProvider viewProvider = (IViewUpdaterProvider)provider
                    .GetService(typeof(IViewUpdaterProvider));
                if (viewProvider != null)
                {
                    // A view still marked to-do, or one with no view at all, offers no tables, so
                    // the empty dictionary's table list is used rather than null.
                    if (viewProvider.IsToDo || viewProvider.View == null)
                    {
                        retVal = DummyIDataDictionary.EmptyDictionary.Tables;
                    }
                    else
                    {
                        retVal = viewProvider.View.JoinedTables;
                    }
                }
                else
                {
                    // The service lookups are tried in a fixed order: view updater, then procedure
                    // data, then view collection. The first one found decides the source, even
                    // when later ones are also present.
                    IProcedureDataProvider procDataProvider = (IProcedureDataProvider)provider
                        .GetService(typeof(IProcedureDataProvider));
                    if (procDataProvider != null)
                    {
                        retVal = procDataProvider.AllProcedureTables;
                    }
                    else
                    {
                        IViewCollectionProvider viewCollectionProvider = (IViewCollectionProvider)provider
                            .GetService(typeof(IViewCollectionProvider));
                        if (viewCollectionProvider != null)
                        {
                            retVal = viewCollectionProvider.AllJoinedTables;
                        }
                        else
                        {
                            // This is reached only when provider is non-null, and after a
                            // successful SetContext appdct is non-null too.
                            retVal = appdct.DataDictionary.Tables;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// No tables are ever excluded; a fresh empty list is returned on each call.
        /// </summary>
        protected override IEnumerable<ITable> GetOmitedItems()
        {
            return new List<ITable>();
        }
        #endregion
    }
 

}
