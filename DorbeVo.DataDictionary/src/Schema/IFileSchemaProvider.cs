/*
 * Gives read-only access to a FileSchema for any implementing object.
 */
namespace DorbeVo.DataDictionary.Schema
{
    public interface IFileSchemaProvider
    {
        FileSchema FileSchema { get; }
    }
}
