/*
 * Tests one named property against an operation and value, given a cancellable argument.
 */
namespace DorbeVo.DataDictionary.Design
{
    public interface IPropertyConditionEvaluator
    {
        bool Evaluate(string propertyName, string operation, string value, SearchCancelEventArgs e);
    }
}
