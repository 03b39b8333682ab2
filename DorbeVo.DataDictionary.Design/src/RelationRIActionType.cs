/*
 * Seven referential actions numbered 0 to 6; the three Server variants are 4 to 6.
 */
namespace DorbeVo.DataDictionary.Design
{
    public enum RelationRIActionType
    {
        None,
        Restrict,
        Cascade,
        Clear,
        RestrictServer,
        CascadeServer,
        ClearServer
    }
}
