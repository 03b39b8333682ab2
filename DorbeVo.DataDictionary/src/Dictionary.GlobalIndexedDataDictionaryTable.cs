/*
 * Empty class carrying the GlobalClass attribute; it declares no members.
 */
using ICSharpCode.Core;
using Clarion;
using Dictionary=DorbeVo.DataDictionary.DataDictionaryFile;

namespace DorbeVo.DataDictionary
{
	[GlobalClass]
    public class GlobalIndexedDataDictionaryTable
    {
    }
}
