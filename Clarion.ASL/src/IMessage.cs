/*
 * Shows a titled message with the given button captions and returns an integer result.
 */
namespace Clarion.ASL
{
	public interface IMessage
	{
		int Show(string message, string title, string[] buttons);
	}
}
