/*
 * Root access to named option sections: look up, create or remove.
 */
namespace Clarion.ASL
{
	public interface IWinOptions
	{
		IWinOptionSection Section(string name);

		IWinOptionSection CreateSection(string name);

		void RemoveSection(string name);
	}
}
