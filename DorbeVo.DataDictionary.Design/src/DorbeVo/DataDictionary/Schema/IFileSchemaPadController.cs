/*
 * Read-only settings for a schema pad: whether keys and columns are shown, and which clipboard
 * format to use.
 */
using DorbeVo.DataDictionary.Design;


namespace DorbeVo.DataDictionary.Schema
{
    public interface IFileSchemaPadController
    {
        bool DisplayKeys { get; }
        bool DisplayColumns { get; }
        DictionaryItemClipboardFormat ClipboardFormat { get; }
    }
}
