/*
 * Seven primary flags: None, then Required and Optional, each followed by OptKey and NoKey
 * variants.
 */
namespace DorbeVo.DataDictionary.Design
{
    public enum ViewPrimaryFlag
    {
        None,
        Required,
        RequiredOptKey,
        RequiredNoKey,
        Optional,
        OptionalOptKey,
        OptionalNoKey
    }
}
