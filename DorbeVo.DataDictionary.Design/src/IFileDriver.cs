/*
 * Describes a file driver's name, file names and capabilities: whether it is SQL, which table
 * attributes it allows, its key count and key options, and memo support. It is also IDisposable.
 */
using System;
namespace DorbeVo.DataDictionary.Design
{
    public interface IFileDriver : IDisposable
    {
        string Name { get; }
        string Description { get; }
        bool IsSQLDriver { get; }
        bool CanHaveOwnerAttribute { get; }
        bool CanHaveEncryptAttribute { get; }
        bool CanHaveReclaimAttribute { get; }
        bool CanHaveOEMAttribute { get; }
        short Keys { get; }
        bool KeysCanBeUnique { get; }
        bool KeysCanExcludeNulls { get; }
        bool CanHaveMemos { get; }
        bool MemosCanBeBinary { get; }
        string DLLName { get; }
        string LIBName { get; }
        string ExtensionName { get; }
        string Extensions { get; }
    }
}
