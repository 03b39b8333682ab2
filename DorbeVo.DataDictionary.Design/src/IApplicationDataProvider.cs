namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Defines the methods for returning an <see cref="IDataFieldList"/> for the scope
    /// of the global data within the application.
    /// </summary>
    public interface IApplicationDataProvider : IFieldProvider, IDataDictionaryProvider
    {
        /// <summary>
        /// Gets the application global <see cref="IDataFieldList">DataFields </see>.
        /// </summary>
        IDataFieldList GlobalData { get; }
    }
}
