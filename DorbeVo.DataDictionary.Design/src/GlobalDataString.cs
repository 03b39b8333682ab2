/*
 * Labels the fixed Global Data tree node and keeps the application whose global data it stands
 * for.
 */
namespace DorbeVo.DataDictionary.Design
{
    public class GlobalDataString : INamedEntity
    {
        private IApplicationDataProvider _Application = null;

        public GlobalDataString(IApplicationDataProvider Application)
        {
            _Application = Application;
        }
                
        public IApplicationDataProvider Application
        {
            get { return _Application; }
        }

        /// <summary>
        /// Constant label that does not depend on the application.
        /// </summary>
        public string Name
        {
            get { return "Global Data"; }
        }
    }
}
