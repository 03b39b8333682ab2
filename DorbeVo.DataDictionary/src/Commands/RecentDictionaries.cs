/*
 * Builds the submenu of recently opened dictionaries from the file service's recent-open list
 * under the "Dictionary" category, and clears that category on request. Each menu item carries its
 * file path in Tag, and the click handler passes that path back to FileService.OpenFile.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop;

namespace DorbeVo.DataDictionary.Commands
{
	/// <summary>
	/// Builds menu items to load recent dictionaries
	/// </summary>
	public class RecentDictionariesMenuBuilder : ISubmenuBuilder
	{
		internal static string recentOpenDictionary = "Dictionary";
		
		public ToolStripItem[] BuildSubmenu(Codon codon, object owner)
		{
			RecentOpen recentOpen = FileService.RecentOpen;
			IList<RecentOpen.RecentOpenDescription> recentList = recentOpen.GetRecentsFromCategory(recentOpenDictionary);
			if (recentList.Count > 0)
			{
				MenuCommand[] items = new MenuCommand[recentList.Count];
				for (int i = 0; i < recentList.Count; ++i) {
					// Only the first ten entries get an access-key prefix. For example, i = 0
					// gives "&1 ", i = 8 gives "&9 ", and i = 9 wraps through the modulo to "&0 ".
					// Later entries get no prefix.
					string title = i < 10 ? "&" + ((i + 1) % 10) + " " : "";
					items[i] = new MenuCommand(title + recentList[i].FileName, LoadRecentFile);
					items[i].Tag = recentList[i].FileName;
					items[i].Description = StringParser.Parse(ResourceService.GetString("Dialog.Componnents.RichMenuItem.LoadFileDescription"),
					                                          new string[,] { {"FILE", recentList[i].FileName} });
				}
				return items;
			}
			else
			{
				// With an empty list, a single disabled placeholder item is returned, so the
				// submenu always shows something.
				MenuCommand noRecentDictionaries = new MenuCommand("${res:DorbeVo.DataDictionary.Menu.NoRecentDictionaries}");
				noRecentDictionaries.Enabled = false;
				return new MenuCommand[] {noRecentDictionaries};
			}
		}
		
		private void LoadRecentFile(object sender, EventArgs e)
		{
			MenuCommand item = (MenuCommand)sender;
			FileService.OpenFile(item.Tag.ToString());
		}
	}

	/// <summary>
	/// Clears all recent dictionaries
	/// </summary>
	public class ClearRecentDictionaries : AbstractMenuCommand
	{
		public override void Run()
		{
			try
			{
				FileService.RecentOpen.ClearRecentItems(RecentDictionariesMenuBuilder.recentOpenDictionary);
			}
			catch {}
		}
	}
}
