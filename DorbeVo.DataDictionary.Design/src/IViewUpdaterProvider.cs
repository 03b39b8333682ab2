/*
 * A view provider that also accepts an updated IView through Update.
 */
namespace DorbeVo.DataDictionary.Design
{
    public interface IViewUpdaterProvider : IViewProvider
    {
        void Update(IView view);
    }
}
