using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Clarion.Core
{
    /// <summary>
    /// One installed product version: its name and the postfix its file names carry, put in for
    /// the %V% macro (any case) of a file name.
    /// </summary>
    public class ClarionVersion
    {
        private string name;
        private string filePostFix;

        public ClarionVersion(string name, string filePostFix)
        {
            this.name = name;
            this.filePostFix = filePostFix;
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>The name of this version's redirection file.</summary>
        public string RedirectionFileName
        {
            get { return Expand("Clarion%V%.red"); }
        }

        public string Expand(string text)
        {
            if (text == null)
                return null;
            return Regex.Replace(text, "%V%", filePostFix.Replace("$", "$$"), RegexOptions.IgnoreCase);
        }
    }

    /// <summary>
    /// The product versions the build knows: this build's own version.
    /// </summary>
    public static class Versions
    {
        private static readonly ClarionVersion current = new ClarionVersion("Clarion " + RevisionClass.Version, RevisionClass.FilePostFix);

        /// <summary>
        /// The version of that name (any case); an empty or unknown name gives the current
        /// version when useDefault is set, else null.
        /// </summary>
        public static ClarionVersion GetVersion(string name, bool useDefault)
        {
            if (!string.IsNullOrEmpty(name) && (name.Equals(current.Name, StringComparison.OrdinalIgnoreCase) || name == RevisionClass.Version))
                return current;
            return useDefault ? current : null;
        }
    }

    /// <summary>
    /// File names (any case) with a value each, such as the folder a file was found in. Names
    /// are stored with their version macros put in.
    /// </summary>
    public class MacroedFileList : Dictionary<string, object>
    {
        private ClarionVersion version;

        public MacroedFileList(ClarionVersion version)
            : base(StringComparer.OrdinalIgnoreCase)
        {
            this.version = version;
        }

        public MacroedFileList(ClarionVersion version, int capacity)
            : base(capacity, StringComparer.OrdinalIgnoreCase)
        {
            this.version = version;
        }

        public string Convert(string name)
        {
            return version == null ? name : version.Expand(name);
        }

        public void AddToList(string name)
        {
            AddToList(name, null);
        }

        /// <summary>
        /// A name already listed keeps its value, unless it had none.
        /// </summary>
        public void AddToList(string name, object value)
        {
            string key = Convert(name);
            object old;
            if (!TryGetValue(key, out old))
                Add(key, value);
            else if (old == null && value != null)
                this[key] = value;
        }
    }
}
