namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Service for DorbeVo DataDictionary (External services)
    /// </summary>
    public class DataDictionaryUserService
    {
        static IDataDictionaryUserProvider provider;

        /// <summary>
        /// Peform initial configuration (Called by Designer)
        /// </summary>
        public static IDataDictionaryUserProvider ServiceProvider
        {
            get { return provider; }
            // Only the first non-null assignment is kept; once a provider is set, later
            // assignments, including null, are silently ignored for the life of the process.
            set
            {
                if (provider == null)
                {
                    provider = value;
                }
            }
        }
    }
}
