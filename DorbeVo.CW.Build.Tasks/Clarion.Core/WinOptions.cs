/*
 * Keeps option settings in memory as a tree of sections. WinOptions owns one root
 * WinOptionSection. CreateSection and CreateEntry return an existing child of that name or add a
 * new one, so callers use the same path to get and to create. Sections and entries are keyed by
 * name ignoring case. Callers read them through the read-only Entries and Sections views, whose
 * enumerators give names. Each WinOptionEntry keeps its value as raw bytes, written and read by
 * string, Int32 or UInt32 accessors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Clarion.ASL;
using Clarion.Core.Options;

namespace Clarion.Core
{
    /// <summary>
    /// The environment options handed to the ASL layer: nested sections of named entries, kept in
    /// memory for the process.
    /// </summary>
    public class WinOptions : IWinOptions
    {
        /// <summary>
        /// Only this root's child sections are reached through WinOptions; the root's own entries
        /// are not exposed by any member here.
        /// </summary>
        private WinOptionSection root = new WinOptionSection();

        public IWinOptionSection Section(string name)
        {
            // Checks first because the dictionary indexer throws KeyNotFoundException for an
            // unknown name; this way an unknown name gives null.
            return root.Sections.ContainsSection(name) ? root.Sections[name] : null;
        }

        public IWinOptionSection CreateSection(string name)
        {
            return root.CreateSection(name);
        }

        public void RemoveSection(string name)
        {
            root.RemoveSection(name);
        }
    }
}

namespace Clarion.Core.Options
{
    public class WinOptionEntry : IWinOptionEntry
    {
        /// <summary>
        /// Starts empty, not null, and the Data setter keeps it so, so the readers below never meet
        /// null.
        /// </summary>
        private byte[] data = new byte[0];
        private bool isString;

        public bool IsString
        {
            get { return isString; }
        }

        public byte[] Data
        {
            get { return data; }
            // Raw bytes clear the string flag; only Store sets it.
            set { data = value ?? new byte[0]; isString = false; }
        }

        public int ValueL
        {
            // Reads the first four bytes in the machine's byte order; with fewer than four, as on
            // a fresh entry, the result is 0.
            get { return data.Length >= 4 ? BitConverter.ToInt32(data, 0) : 0; }
            set { Data = BitConverter.GetBytes(value); }
        }

        public uint ValueUL
        {
            get { return data.Length >= 4 ? BitConverter.ToUInt32(data, 0) : 0; }
            set { Data = BitConverter.GetBytes(value); }
        }

        /// <summary>Values are kept as given; nothing here is encrypted.</summary>
        public string Value(bool decrypt)
        {
            // The flag is not read: the bytes decode as UTF-8 whatever wrote them, including bytes
            // written through ValueL.
            return Encoding.UTF8.GetString(data);
        }

        public void Store(string value, bool encrypt)
        {
            data = Encoding.UTF8.GetBytes(value ?? string.Empty);
            isString = true;
        }
    }

    internal class NamedItems<T> : IEnumerable<string>
    {
        /// <summary>
        /// Names compare ignoring case, so "Path" and "PATH" are one item. WinOptionSection edits
        /// this dictionary directly, while callers see only the read-only views.
        /// </summary>
        internal readonly Dictionary<string, T> Items = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);

        public bool Contains(string name)
        {
            return Items.ContainsKey(name);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return Items.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    internal class Entries : NamedItems<IWinOptionEntry>, IReadOnlyEntries
    {
        public bool ContainsEntry(string entry)
        {
            return Contains(entry);
        }

        public IWinOptionEntry this[string entry]
        {
            get { return Items[entry]; }
        }
    }

    internal class Sections : NamedItems<IWinOptionSection>, IReadOnlySections
    {
        public bool ContainsSection(string section)
        {
            return Contains(section);
        }

        public IWinOptionSection this[string section]
        {
            get { return Items[section]; }
        }
    }

    public class WinOptionSection : IWinOptionSection
    {
        private Entries entries = new Entries();
        private Sections sections = new Sections();

        public IReadOnlyEntries Entries
        {
            get { return entries; }
        }

        public IReadOnlySections Sections
        {
            get { return sections; }
        }

        /// <summary>An existing section of that name is returned as it is.</summary>
        public IWinOptionSection CreateSection(string section)
        {
            IWinOptionSection s;
            // A name that differs only in case finds the existing section, so no second section is
            // added.
            if (!sections.Items.TryGetValue(section, out s))
                sections.Items.Add(section, s = new WinOptionSection());
            return s;
        }

        public IWinOptionEntry CreateEntry(string entry)
        {
            IWinOptionEntry e;
            if (!entries.Items.TryGetValue(entry, out e))
                entries.Items.Add(entry, e = new WinOptionEntry());
            return e;
        }

        public void RemoveEntry(string entry)
        {
            // Removing an unknown name does nothing; the same holds for RemoveSection.
            entries.Items.Remove(entry);
        }

        public void RemoveEntries()
        {
            entries.Items.Clear();
        }

        public void RemoveSection(string name)
        {
            sections.Items.Remove(name);
        }

        public void RemoveSections()
        {
            sections.Items.Clear();
        }
    }
}
