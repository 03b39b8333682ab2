/*
 * Exposes a settable raw byte pointer with separate len and size counts.
 */
namespace Clarion.Driver;

public unsafe interface IBufferedString
{
    sbyte *str { get; set; }
    uint len { get; set; }
    uint size { get; set; }
}
