using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ICSharpCode.Core;

namespace Clarion.Core.Redirection
{
    /// <summary>
    /// Tells where files are opened from and created in. The redirection file holds sections
    /// ("[Debug]") of lines "pattern = folder;folder", e.g. "*.obj = obj\debug"; lines starting
    /// with "--" are comments, lines before any section belong to [Common]. A file name is looked
    /// up in the sections activated by ActivateSection, then in the active sections (ActiveSection,
    /// separated by ';'), then in [Common]; the first line whose pattern matches gives its
    /// folders, relative ones taken from the folder of the query. A name no line matches, or a
    /// name with a folder of its own, stays in the folder of the query.
    /// </summary>
    public class RedirectionFile
    {
        private static string configDir;

        private class Rule
        {
            internal Regex Pattern;
            internal string[] Folders;
        }

        private string fullName;
        private ClarionVersion version;
        private List<KeyValuePair<string, List<Rule>>> sections;
        private string activeSection = string.Empty;
        private List<string> activated = new List<string>();
        private string libPath;
        private Dictionary<string, string> created = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private RedirectionFile(string fullName, ClarionVersion version)
        {
            this.fullName = fullName;
            this.version = version;
        }

        /// <summary>
        /// Sets the configuration folder: the redirection file is looked for there when the
        /// given folder has none, and the host keeps its settings files there.
        /// </summary>
        public static void Initialize(string configDirectory)
        {
            configDir = configDirectory;
            if (!string.IsNullOrEmpty(configDirectory))
                PropertyService.ConfigDirectory = configDirectory;
        }

        /// <summary>
        /// The redirection file of the version in directory, else (searchConfigDir) in the
        /// configuration folder. Where there is none: an empty redirection when allowEmpty is
        /// set, else null. The file is read on the first lookup.
        /// </summary>
        public static RedirectionFile GetRedirectionFile(string directory, string version, bool searchConfigDir, bool allowEmpty)
        {
            ClarionVersion ver = Versions.GetVersion(version, true);
            string path = Path.Combine(string.IsNullOrEmpty(directory) ? "." : directory, ver.RedirectionFileName);
            if (!File.Exists(path) && searchConfigDir && !string.IsNullOrEmpty(configDir))
                path = Path.Combine(configDir, ver.RedirectionFileName);
            if (File.Exists(path))
                return new RedirectionFile(Path.GetFullPath(path), ver);
            return allowEmpty ? new RedirectionFile(string.Empty, ver) : null;
        }

        /// <summary>The full name of the redirection file, empty when there is none.</summary>
        public string FullName
        {
            get { return fullName; }
        }

        public string ActiveSection
        {
            get { return activeSection; }
            set { activeSection = value ?? string.Empty; }
        }

        public void ActivateSection(string name)
        {
            activated.Insert(0, name);
        }

        public void DeactivateSection(string name)
        {
            activated.Remove(name);
        }

        /// <summary>A folder searched first when opening, until set to null.</summary>
        public void SetLibPath(string path)
        {
            libPath = path;
        }

        private void Load()
        {
            if (sections != null)
                return;
            List<KeyValuePair<string, List<Rule>>> read = new List<KeyValuePair<string, List<Rule>>>();
            if (fullName.Length > 0)
            {
                List<Rule> current = new List<Rule>();
                read.Add(new KeyValuePair<string, List<Rule>>("Common", current));
                string[] lines = File.ReadAllLines(fullName);
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i].Trim();
                    if (line.Length == 0 || line.StartsWith("--"))
                        continue;
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        current = new List<Rule>();
                        read.Add(new KeyValuePair<string, List<Rule>>(line.Substring(1, line.Length - 2).Trim(), current));
                        continue;
                    }
                    int eq = line.IndexOf('=');
                    if (eq <= 0)
                        throw new FormatException(string.Format("{0}({1}): \"pattern = folders\" expected: {2}", fullName, i + 1, line));
                    Rule rule = new Rule();
                    string pattern = Regex.Escape(line.Substring(0, eq).Trim()).Replace("\\*", ".*").Replace("\\?", ".");
                    rule.Pattern = new Regex("^" + pattern + "$", RegexOptions.IgnoreCase);
                    rule.Folders = version.Expand(line.Substring(eq + 1)).Replace('\\', Path.DirectorySeparatorChar)
                        .Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int f = 0; f < rule.Folders.Length; f++)
                        rule.Folders[f] = rule.Folders[f].Trim();
                    current.Add(rule);
                }
            }
            sections = read;
        }

        private IEnumerable<string> SectionOrder()
        {
            foreach (string s in activated)
                yield return s;
            foreach (string s in activeSection.Split(';'))
                if (s.Trim().Length > 0)
                    yield return s.Trim();
            yield return "Common";
        }

        private string[] Folders(string file)
        {
            Load();
            foreach (string name in SectionOrder())
                foreach (KeyValuePair<string, List<Rule>> section in sections)
                    if (section.Key.Equals(name, StringComparison.OrdinalIgnoreCase))
                        foreach (Rule rule in section.Value)
                            if (rule.Pattern.IsMatch(file))
                                return rule.Folders;
            return null;
        }

        private static bool HasFolder(string file)
        {
            return Path.IsPathRooted(file) || file.IndexOf('/') >= 0 || file.IndexOf('\\') >= 0;
        }

        private List<string> Candidates(string file, string dir)
        {
            if (string.IsNullOrEmpty(dir))
                dir = ".";
            List<string> names = new List<string>();
            string made;
            if (created.TryGetValue(file, out made))
                names.Add(made);
            if (HasFolder(file))
            {
                names.Add(Path.Combine(dir, file.Replace('\\', Path.DirectorySeparatorChar)));
                return names;
            }
            if (!string.IsNullOrEmpty(libPath))
                names.Add(Path.Combine(libPath, file));
            string[] folders = Folders(file);
            if (folders == null || folders.Length == 0)
                names.Add(Path.Combine(dir, file));
            else
                foreach (string folder in folders)
                    names.Add(Path.Combine(Path.Combine(dir, folder), file));
            return names;
        }

        /// <summary>Every place the file is found, in lookup order.</summary>
        public List<string> OpenNames(string file, string dir)
        {
            List<string> found = new List<string>();
            foreach (string name in Candidates(file, dir))
            {
                string full = Path.GetFullPath(name);
                if (File.Exists(full) && !found.Contains(full))
                    found.Add(full);
            }
            return found;
        }

        public bool Exists(string file, string dir)
        {
            return OpenNames(file, dir).Count > 0;
        }

        /// <summary>Where the file is opened from; where it is not found, where it would be created.</summary>
        public string OpenName(string file, string dir)
        {
            List<string> found = OpenNames(file, dir);
            return found.Count > 0 ? found[0] : FirstPlace(file, dir);
        }

        private string FirstPlace(string file, string dir)
        {
            if (string.IsNullOrEmpty(dir))
                dir = ".";
            if (HasFolder(file))
                return Path.GetFullPath(Path.Combine(dir, file.Replace('\\', Path.DirectorySeparatorChar)));
            string[] folders = Folders(file);
            if (folders == null || folders.Length == 0)
                return Path.GetFullPath(Path.Combine(dir, file));
            return Path.GetFullPath(Path.Combine(Path.Combine(dir, folders[0]), file));
        }

        /// <summary>
        /// Where the file is created: the first folder of its line. The folder is made, and later
        /// lookups of the name find the file there first.
        /// </summary>
        public string CreateName(string file, string dir)
        {
            string path = FirstPlace(file, dir);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            created[file] = path;
            return path;
        }
    }
}
