namespace System.IO {
    using System;
    using global::Clarion.RTL.Resources;

    /// <summary>
    /// Thrown by the INI file classes when a section that is asked for is not in the file.
    /// </summary>
    public class NoSectionException : Exception {
        private string section;

        public NoSectionException(string section)
            : base(string.Format(strings.IniFile_NoSection, section)) {
            this.section = section;
        }

        public string Section {
            get { return section; }
        }
    }

    /// <summary>
    /// Thrown by the INI file classes when an entry that is asked for is not in its section.
    /// </summary>
    public class NoEntryException : Exception {
        private string entry;

        public NoEntryException(string entry)
            : base(string.Format(strings.IniFile_NoEntry, entry)) {
            this.entry = entry;
        }

        public string Entry {
            get { return entry; }
        }
    }
}
