// Stand-in for the IDE host libraries (ICSharpCode.Core and ICSharpCode.SharpDevelop), the members
// the build tasks call: string tables registered from an assembly's resources, the folder of
// the host's settings files, and the project output kinds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;

namespace ICSharpCode.Core
{
    public static partial class ResourceService
    {
        static readonly List<ResourceManager> registered = new List<ResourceManager>();

        /// <summary>Adds the string table baseName of the assembly; GetString looks in it.</summary>
        public static void RegisterStrings(string baseName, Assembly assembly)
        {
            lock (registered)
                registered.Add(new ResourceManager(baseName, assembly));
        }

        /// <summary>The text of name in the registered string tables, last registered first; null if none holds it.</summary>
        static string LookUp(string name)
        {
            lock (registered)
                for (int i = registered.Count - 1; i >= 0; i--)
                {
                    string s = registered[i].GetString(name);
                    if (s != null)
                        return s;
                }
            return null;
        }
    }

    public static partial class PropertyService
    {
        static string configDirectory;

        /// <summary>The folder of the host's settings files (made on first use); by default
        /// DorbeVo under the user's application data.</summary>
        public static string ConfigDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(configDirectory))
                    configDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DorbeVo");
                Directory.CreateDirectory(configDirectory);
                return configDirectory;
            }
            set { configDirectory = value; }
        }
    }
}

namespace ICSharpCode.SharpDevelop.Project
{
    /// <summary>What a project builds.</summary>
    public enum OutputType
    {
        Exe,
        WinExe,
        Library,
        Module,
        StaticLibrary
    }
}
