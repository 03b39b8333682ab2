using ICSharpCode.Core;
using DorbeVo;
using DorbeVo.Clarion.Runtime;
using DorbeVo.Clarion.Runtime.Procedures;
using DorbeVo.Resources;
using DataDictionary;
using Dictionary=DorbeVo.DataDictionary.DataDictionaryFile;

namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// This class has no members.
	/// </summary>
	[GlobalClass]
    public class GlobalAuditGroupAccessor
    {
    }
}
