/*
 * Gives read-only access to an object's container, typed only as object.
 */
namespace DorbeVo.Design
{
    public interface IContainedProperties
    {
        object Container { get; }
    }
}
