/*
 * Looks up the dorbeVo.clarionSharp section group and registers it when it is absent. New groups
 * and their sections are written into the machine-wide configuration file, which is saved after
 * each change.
 */
using System.Configuration;

namespace Clarion.RTL.Configuration
{
    public class ClarionSharpConfigurationSectionGroup : ConfigurationSectionGroup
	{
        public static string SectionName { get { return "dorbeVo.clarionSharp"; } }        

        public static ClarionSharpConfigurationSectionGroup Instance(System.Configuration.Configuration config)
        {
            return (ClarionSharpConfigurationSectionGroup)config.GetSectionGroup(SectionName);
        }

        public static ClarionSharpConfigurationSectionGroup Create(System.Configuration.Configuration config)
        {
            ClarionSharpConfigurationSectionGroup o = Instance(config);
            if (o == null)
            {
                // A missing group is registered in the machine configuration, not in the config
                // passed in. The passed config serves only for the first lookup.
                config = ConfigurationManager.OpenMachineConfiguration();
                ConfigurationSectionGroupCollection coll = config.SectionGroups;

                o = new ClarionSharpConfigurationSectionGroup();
                coll.Add(SectionName, o);
                config.Save(ConfigurationSaveMode.Full);
            }

            return o;
        }

        public void Add(string name, ConfigurationSection subSection)
        {
            System.Configuration.Configuration config = ConfigurationManager.OpenMachineConfiguration();
            ClarionSharpConfigurationSectionGroup o = Instance(config);
            // If Create has not yet registered the group in the machine configuration, o is null
            // here and this line throws.
            o.Sections.Add(name, subSection);
            config.Save(ConfigurationSaveMode.Full);
        }
    }
}
