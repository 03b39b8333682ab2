/*
 * Minimal contract for anything that exposes a Name string.
 */
namespace DorbeVo.DataDictionary.Design
{
    public interface INamedEntity
    {
        string Name { get; }
    }
}
