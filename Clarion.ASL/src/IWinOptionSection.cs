/*
 * A node in a tree of option sections. It exposes its entries and child sections as read-only
 * views, and all creation and removal goes through these methods.
 */
namespace Clarion.ASL
{
	public interface IWinOptionSection
	{
		IReadOnlyEntries Entries
		{
			get;
		}

		IReadOnlySections Sections
		{
			get;
		}

		IWinOptionSection CreateSection(string section);

		IWinOptionEntry CreateEntry(string entry);

		void RemoveEntry(string entry);

		void RemoveEntries();

		void RemoveSection(string name);

		void RemoveSections();
	}
}
