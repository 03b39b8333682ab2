/*
 * Command that calls DataDictionaryService.StartupCode on its first Run only, recording that in
 * Called.
 */
using ICSharpCode.Core;

namespace DorbeVo.DataDictionary
{
	internal class StartupCode : AbstractCommand
	{
		internal static bool Called;
		
		public override void Run()
		{
			if (!Called)
			{
				DataDictionaryService.StartupCode();
				Called = true;
			}
			
		}
	}
}
