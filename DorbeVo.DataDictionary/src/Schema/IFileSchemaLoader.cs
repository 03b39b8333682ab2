/*
 * Single-method contract for loading a supplied FileSchema object.
 */
using DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary.Schema
{
    public interface IFileSchemaLoader
    {
        void Load(FileSchema schema);
    }
}
