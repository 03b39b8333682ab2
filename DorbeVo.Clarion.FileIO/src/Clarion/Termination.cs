
namespace Clarion
{
	/// <summary>
	/// Static entry point that shuts down the legacy runtime, when it was started on this thread.
	/// </summary>
	public class Termination 
	{
		public static void TerminateRTL()
		{
			if (CLegacy.RTLInitialized)
				CLegacy.RTL.TerminateRTL();
		}
	}
}
