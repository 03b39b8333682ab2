
namespace Clarion
{
	/// <summary>
	/// Static entry point that shuts down the legacy runtime.
	/// </summary>
	public class Termination 
	{
		public static void TerminateRTL()
		{
			CLegacy.RTL.TerminateRTL();
		}
	}
}
