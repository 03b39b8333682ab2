/*
 * Covers two services the dictionary gives the IDE host: the recent-dictionaries submenu built
 * from FileService's recent list, and per-type field defaults that DataDictionaryOptionsService
 * reads and writes through PropertyService.
 */
using System.Windows.Forms;
using DorbeVo.DataDictionary.Commands;
using DorbeVo.DataDictionary.Design;
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop;
using Xunit;

namespace DorbeVo.DataDictionary.Tests
{
    // What the dictionary offers the IDE host: the recent dictionaries menu and the per-type field defaults.
    public class IdeTests
    {
        [Fact]
        public void RecentDictionariesMenuListsAndClears()
        {
            FileService.RecentOpen.AddLastFile("Dictionary", "/data/a.dct");
            FileService.RecentOpen.AddLastFile("Dictionary", "/data/b.dct");

            ToolStripItem[] items = new RecentDictionariesMenuBuilder().BuildSubmenu(new Codon(), null);
            // The most recently added file comes first, with a numbered access key, and each
            // item's Tag holds the bare path.
            Assert.Equal(new[] { "&1 /data/b.dct", "&2 /data/a.dct" }, System.Array.ConvertAll(items, i => i.Text));
            Assert.Equal("/data/b.dct", items[0].Tag);

            new ClearRecentDictionaries().Run();
            items = new RecentDictionariesMenuBuilder().BuildSubmenu(new Codon(), null);
            // After clearing, the menu still shows one entry, which is disabled, instead of an
            // empty submenu.
            Assert.Single(items);
            Assert.False(items[0].Enabled);
        }

        [Fact]
        public void FieldDefaultsAreKeptPerTypeInTheSettings()
        {
            FieldOptions strings = DataDictionaryOptionsService.Instance.GetTypeOptions(FieldType.STRING);
            Assert.Equal(20u, strings.DefaultCharacters);
            Assert.Equal(0u, DataDictionaryOptionsService.Instance.GetTypeOptions(FieldType.LONG).DefaultCharacters);

            // Setting the option writes straight through to the stored properties, as the lookup
            // below shows.
            strings.DefaultCharacters = 40;

            Properties stored = PropertyService.Get("Clarion.Dictionary", new Properties())
                .Get("DataTypeDefaults", new Properties()).Get("STRING", new Properties());
            Assert.Equal(40u, stored.Get("Characters", 0u));
            // This puts back the default of 20, because the settings are shared by other tests.
            strings.DefaultCharacters = 20;
        }
    }
}
