/*
 * Replaces text in one named property and returns a bool.
 */
namespace DorbeVo.DataDictionary.Design
{
    public interface IPropertyValueReplacer
    {
        bool Replace(string propertyName, string findWhat, string newValue, SearchCancelEventArgs e);
    }
}
