/*
 * Supplies a view together with a description, a primary flag and a to-do flag.
 */
namespace DorbeVo.DataDictionary.Design
{
    public interface IViewProvider
    {
        string Description { get; }
        IView View { get; }
        ViewPrimaryFlag PrimaryFlag { get; }
        bool IsToDo { get; }
    }
}
