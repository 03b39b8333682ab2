/*
 * Command whose Run only sets a static flag the first time it runs.
 */
using ICSharpCode.Core;

namespace DorbeVo.DataDictionary
{
	internal class CleanupCode : AbstractCommand
	{
		private static bool called = false;
		public override void Run()
		{
			if (!called)
			{
				called = true;
			}
		}
	}
}
