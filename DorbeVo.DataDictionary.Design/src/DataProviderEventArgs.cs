using System;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// An <see cref="EventArgs"/> that has IApplicationDataProvider.
    /// </summary>
    public class DataProviderEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor. There is no setter, so handlers cannot replace the
        /// provider.
        /// </summary>
        private IApplicationDataProvider _DataProvider;

        /// <summary>
        /// Gets the data provider.
        /// </summary>
        /// <value>The data provider.</value>
        public IApplicationDataProvider DataProvider
        {
            get { return _DataProvider; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataProviderEventArgs"/> class.
        /// </summary>
        /// <param name="dataProvider">The data provider.</param>
        public DataProviderEventArgs(IApplicationDataProvider dataProvider)
        {
            // No null check is made, so DataProvider returns whatever was passed in.
            _DataProvider = dataProvider;
        }
    }
}
