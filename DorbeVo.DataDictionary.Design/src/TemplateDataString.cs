/*
 * Wraps a view provider as a named tree node labelled by that provider's description.
 */
namespace DorbeVo.DataDictionary.Design
{
    public class TemplateDataString : INamedEntity
    {
        private IViewProvider _vp = null;

        public TemplateDataString(IViewProvider vp)
        {
            _vp = vp;
        }

        public IViewProvider ViewProvider
        {
            get { return _vp; }
        }

        /// <summary>
        /// Read on every call, not cached.
        /// </summary>
        public string Name
        {
            get { return _vp.Description; }
        }
    }
}
