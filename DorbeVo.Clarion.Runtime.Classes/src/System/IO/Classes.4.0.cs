/*
 * Keeps one parsed, in-memory copy of each INI file per path string, shared by every IniFileReader
 * and IniFileWriter opened on that string. Callers lock that copy and call Load, which re-parses
 * the file when a FileSystemWatcher has reported a write; they then query or edit the held
 * sections, and Flush rewrites the whole file only after an edit. Clarion runtime error state
 * lives in thread-static fields of ErrData, which InvalidClarionOperationException reads when it
 * is built without an error code. A set of PropertyDescriptor classes exposes fields, properties
 * and nested members to data binding, shows ClaString members as plain strings and notifies the
 * owning object after each set.
 */
namespace System.IO {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using global::Clarion.RTL.Resources;

    /// <summary>
    /// Holds the parsed form of one INI file. details is an ordered list mixing top-level lines
    /// (strings) and sections (a KeyValuePair of the name and a list whose items are entry pairs or
    /// comment strings). This keeps comments and order intact when the file is rewritten.
    /// </summary>
    internal class IniDetails {
        /// <summary>
        /// Cache of instances keyed by the path string exactly as passed to GetDetails, with the
        /// default case-sensitive comparer. So "a.ini" and "A.INI", or a relative and a full path,
        /// get separate instances and watchers. Entries are never removed.
        /// </summary>
        private static Dictionary<string, IniDetails> detailList = new System.Collections.Generic.Dictionary<string, IniDetails>();
        private string fileName;
        private List<object> details;
        private List<object> original;
        private FileSystemWatcher watcher;
        /// <summary>
        /// Set true by the constructor and by each watcher Changed event, and cleared by Load
        /// before parsing. Events arrive on a watcher thread, and this field is written there
        /// without a lock.
        /// </summary>
        private bool reload;
        /// <summary>
        /// Kept from a failed create in the constructor and never cleared, so every Load on this
        /// instance throws it again.
        /// </summary>
        private Exception error;

        /// <summary>
        /// Re-parses the file into details when flagged, keeping blank lines, comments and stray
        /// lines as strings so Flush can write them back. Callers already hold the lock on this
        /// instance; the inner lock is the same monitor and simply re-enters.
        /// </summary>
        internal void Load() {
            // A file that neither existed nor could be created throws the reason on every use.
            if (error != null) {
                throw error;
            }
            // Parsing happens only when the watcher has flagged a change, or on first use. Without
            // a watcher (a missing win.ini) nothing is ever read.
            if (reload && watcher != null) {
                reload = false;
                lock (this) {
                    int I = 0;
                    string[] lines = null;
                    // Up to four read attempts (i from 1 to 4), with 100 ms sleeps between, for a
                    // file still held open by its writer. After the fourth IOException the flag is
                    // set again and the previous entries remain, so the next Load tries again.
                    // Other exceptions propagate.
                    for (int i = 1; i < 5; i++) {
                        try {
                            lines = File.ReadAllLines(fileName, global::Clarion.ClaString.GetEncoding());
                            break;
                        } catch (IOException) {
                            if (i == 4) {
                                reload = true;
                                return;
                            }
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                    // The held entries are dropped only once the file has been read.
                    details = new List<object>();
                    // pair holds the section being filled. It starts as default, whose Key is
                    // null, meaning no section is open yet. A section is added to details only
                    // when the next header or the end of the file is reached.
                    KeyValuePair<string, List<Object>> pair = new KeyValuePair<string, List<object>>();
                    foreach (string line in lines) {
                        ++I;
                        if (line.Trim().Length > 0) {
                            // The test is on the untrimmed line, so a header preceded by spaces is
                            // not a header. "[Main] ;x" gives section "Main", and "[Main" with no
                            // closing bracket also gives "Main".
                            if (line[0] == '[') {
                                int end = line.IndexOf(']');
                                if (pair.Key != null) {
                                    details.Add(pair);
                                }
                                if (end != -1) {
                                    pair = new System.Collections.Generic.KeyValuePair<string, List<object>>(line.Substring(1, end - 1), new List<object>());
                                } else {
                                    pair = new System.Collections.Generic.KeyValuePair<string, List<object>>(line.Substring(1), new List<object>());
                                }
                            } else {
                                if (pair.Key != null) {
                                    // Comment lines inside a section stay in that section's list
                                    // as strings.
                                    if (line[0] == ';') {
                                        pair.Value.Add(line);
                                    } else {
                                        // Splits at the first '=' with no trimming: "Path =
                                        // C:\a=b" gives key "Path " and value " C:\a=b".
                                        int pos = line.IndexOf('=');
                                        if (pos == -1) {
                                            // A line with no '=' inside a section goes to the
                                            // top-level list, not into the section.
                                            details.Add(line);
                                        } else {
                                            pair.Value.Add(new KeyValuePair<string, string>(line.Substring(0, pos), line.Substring(pos + 1)));
                                        }
                                    }
                                } else {
                                    // Text before the first header is kept at top level.
                                    details.Add(line);
                                }
                            }
                        } else {
                            // Blank or whitespace-only lines are kept at top level unchanged.
                            details.Add(line);
                        }
                    }
                    if (pair.Key != null) {
                        details.Add(pair);
                    }
                    // Snapshot of the top-level list as loaded. Flush replaces it after each
                    // write, and a change drops it, so Flush writes only when something changed.
                    this.original = new List<object>(this.details);
                }
            }
        }

        /// <summary>
        /// Watcher callback that only flags the change; parsing waits for the next Load under the
        /// lock.
        /// </summary>
        private void Reload(object sender, FileSystemEventArgs e) {
            reload = true;
        }

        /// <summary>
        /// Private, so instances come only from GetDetails. A missing file other than win.ini is
        /// created empty so it can be watched and later written. A missing win.ini is left alone
        /// and gets no watcher, so Load never parses it.
        /// </summary>
        private IniDetails(string fName) {
            fileName = Path.GetFullPath(fName);
            bool exists = false;
            if (File.Exists(fileName)) {
                exists = true;
            } else {
                // This is a suffix match on the full path, so any name ending in "win.ini", such
                // as "mywin.ini", is treated the same way.
                if (!fileName.EndsWith("win.ini", StringComparison.OrdinalIgnoreCase)) {
                    try {
                        // Create returns an open stream; the empty using closes it at once so the
                        // file is not held open.
                        using (File.Create(fileName)) { }
                        exists = true;
                    } catch (Exception e) {
                        error = e;
                    }
                }
            }
            if (exists) {
                // GetDirectoryName of a full path is already rooted, so Combine returns it
                // unchanged. The filter is the bare file name, so only this file is watched, and
                // only last-write changes raise events.
                watcher = new FileSystemWatcher(Path.Combine(Path.GetPathRoot(fileName), Path.GetDirectoryName(fileName)), Path.GetFileName(fileName));
                watcher.NotifyFilter = NotifyFilters.LastWrite;
                watcher.EnableRaisingEvents = true;
                watcher.Changed += new FileSystemEventHandler(this.Reload);
                // Forces the first Load to parse.
                reload = true;
            }
        }

        /// <summary>
        /// Detaches the change handler when the instance is finalized.
        /// </summary>
        ~IniDetails() {
            if (watcher != null) {
                watcher.Changed -= new FileSystemEventHandler(this.Reload);
            }
        }

        /// <summary>
        /// Returns the shared instance for this exact path string, creating it on first request.
        /// The static lock stops two threads from building two instances, and two watchers, for one
        /// key; construction, including file creation, happens inside that lock.
        /// </summary>
        internal static IniDetails GetDetails(string fName) {
            IniDetails rtn;
            lock (detailList) {
                if (!detailList.TryGetValue(fName, out rtn)) {
                    rtn = new IniDetails(fName);
                    detailList.Add(fName, rtn);
                }
            }
            return rtn;
        }

        internal Dictionary<string, string> Section(string section) {
            foreach (object o in details) {
                if (o is KeyValuePair<string, List<Object>>) {
                    KeyValuePair<string, List<Object>> pair = (KeyValuePair<string, List<Object>>)o;
                    if (pair.Key.Equals(section, StringComparison.CurrentCultureIgnoreCase)) {
                        Dictionary<string, string> rtn = new System.Collections.Generic.Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                        foreach (object l in pair.Value) {
                            if (l is KeyValuePair<string, string>) {
                                KeyValuePair<string, string> pair1 = (KeyValuePair<string, string>)l;
                                if (!rtn.ContainsKey(pair1.Key)) {
                                    rtn.Add(pair1.Key, pair1.Value);
                                }
                            }
                        }
                        return rtn;
                    }
                }
            }
            throw new NoSectionException(section);
        }

        /// <summary>
        /// Lists section names as a set keyed and valued by the name, ignoring case; for duplicates
        /// the first spelling is kept. It is rebuilt on each get.
        /// </summary>
        internal Dictionary<string, string> Sections {
            get {
                Dictionary<string, string> rtn = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                foreach (object o in details) {
                    if (o is KeyValuePair<string, List<Object>>) {
                        KeyValuePair<string, List<Object>> pair = (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<object>>)o;
                        if (!rtn.ContainsKey(pair.Key)) {
                            rtn.Add(pair.Key, pair.Key);
                        }
                    }
                }
                return rtn;
            }
        }

        internal string Value(string section, string entry) {
            foreach (object o in details) {
                if (o is KeyValuePair<string, List<Object>>) {
                    KeyValuePair<string, List<Object>> pair = (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<object>>)o;
                    if (pair.Key.Equals(section, StringComparison.CurrentCultureIgnoreCase)) {
                        foreach (object l in pair.Value) {
                            if (l is KeyValuePair<string, string>) {
                                KeyValuePair<string, string> pair1 = (System.Collections.Generic.KeyValuePair<string, string>)l;
                                if (pair1.Key.Equals(entry, StringComparison.CurrentCultureIgnoreCase)) {
                                    return pair1.Value;
                                }
                            }
                        }
                        throw new NoEntryException(entry);
                    }
                }
            }
            throw new NoSectionException(section);
        }

        /// <summary>
        /// Removes the first matching entry of the first matching section and clears the snapshot,
        /// so the next Flush writes. The removal inside the foreach is followed at once by return,
        /// so the enumeration never continues over the changed list.
        /// </summary>
        internal void Delete(string section, string entry) {
            foreach (object o in details) {
                if (o is KeyValuePair<string, List<Object>>) {
                    KeyValuePair<string, List<Object>> pair = (KeyValuePair<string, List<Object>>)o;
                    if (pair.Key.Equals(section, StringComparison.CurrentCultureIgnoreCase)) {
                        foreach (object l in pair.Value) {
                            if (l is KeyValuePair<string, string>) {
                                KeyValuePair<string, string> pair1 = (System.Collections.Generic.KeyValuePair<string, string>)l;
                                if (pair1.Key.Equals(entry, StringComparison.CurrentCultureIgnoreCase)) {
                                    original = null;
                                    pair.Value.Remove(l);
                                    return;
                                }
                            }
                        }
                        throw new NoEntryException(entry);
                    }
                }
            }
            throw new NoSectionException(section);
        }

        /// <summary>
        /// Removes only the first section with that name, together with its comments, using the
        /// same return-after-remove pattern.
        /// </summary>
        internal void Delete(string section) {
            foreach (object o in details) {
                if (o is KeyValuePair<string, List<Object>>) {
                    KeyValuePair<string, List<Object>> pair = (KeyValuePair<string, List<Object>>)o;
                    if (pair.Key.Equals(section, StringComparison.CurrentCultureIgnoreCase)) {
                        original = null;
                        details.Remove(o);
                        return;
                    }
                }
            }
            throw new NoSectionException(section);
        }

        /// <summary>
        /// Edits the first matching section. An existing entry is replaced at the same position,
        /// with its key taking the caller's spelling (setting "NAME" over "Name" writes
        /// "NAME=..."); otherwise the entry is appended at the section's end. Returns false only
        /// when no section matches, leaving details unchanged.
        /// </summary>
        private bool TrySet(string section, string entry, string value) {
            foreach (object o in details) {
                if (o is KeyValuePair<string, List<Object>>) {
                    KeyValuePair<string, List<Object>> pair = (KeyValuePair<string, List<Object>>)o;
                    if (pair.Key.Equals(section, StringComparison.CurrentCultureIgnoreCase)) {
                        for (int i = 0; i < pair.Value.Count; i++) {
                            object l = pair.Value[i];
                            if (l is KeyValuePair<string, string>) {
                                KeyValuePair<string, string> pair1 = (System.Collections.Generic.KeyValuePair<string, string>)l;
                                if (pair1.Key.Equals(entry, StringComparison.CurrentCultureIgnoreCase)) {
                                    pair.Value.RemoveAt(i);
                                    pair.Value.Insert(i, new KeyValuePair<string, string>(entry, value));
                                    return true;
                                }
                            }
                        }
                        pair.Value.Add(new KeyValuePair<string, string>(entry, value));
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Marks the copy as changed before editing. When the section does not exist, an empty one
        /// is appended at the end of the file, and the second TrySet then finds it and adds the
        /// entry.
        /// </summary>
        internal void Set(string section, string entry, string value) {
            original = null;
            if (!TrySet(section, entry, value)) {
                KeyValuePair<string, List<Object>> pair = new KeyValuePair<string, List<object>>(section, new List<object>());
                details.Add(pair);
                if (!TrySet(section, entry, value)) {
                    throw new NoSectionException(section);
                }
            }
        }

        internal void Flush() {
            // Nothing is written without a watcher, so win.ini or a file that could not be created
            // is never written, nor while the snapshot is held (nothing changed since the last
            // load or write).
            if (details != null && original == null && watcher != null) {
                // The change handler is detached during the write, so Changed events that reach
                // this instance while the file is being written do not flag a reload.
                watcher.Changed -= new FileSystemEventHandler(this.Reload);
                // A failed write still re-attaches the handler, so later outside changes are read.
                try {
                    // The file is rewritten in full in the ANSI code page it is read in.
                    using (StreamWriter writer = new StreamWriter(fileName, false, global::Clarion.ClaString.GetEncoding())) {
                        // length counts characters written, including each line break (eol, e.g. 2
                        // for "\r\n"), not bytes. "[Main]" adds 4+2+2 = 8, and "a=1" adds 1+1+1+2
                        // = 5.
                        int length = 0;
                        int eol = writer.NewLine.Length;
                        foreach (object o in details) {
                            if (o is KeyValuePair<string, List<Object>>) {
                                KeyValuePair<string, List<Object>> pair = (KeyValuePair<string, List<object>>)o;
                                writer.WriteLine("[" + pair.Key + "]");
                                length += pair.Key.Length + 2 + eol;
                                foreach (object l in pair.Value) {
                                    if (l is KeyValuePair<string, string>) {
                                        KeyValuePair<string, string> pair1 = (System.Collections.Generic.KeyValuePair<string, string>)l;
                                        writer.WriteLine(pair1.Key + "=" + pair1.Value);
                                        length += pair1.Key.Length + pair1.Value.Length + 1 + eol;
                                    } else {
                                        // Comment lines held in a section are written back
                                        // unchanged.
                                        writer.WriteLine(l.ToString());
                                        length += l.ToString().Length + eol;
                                    }
                                    // Once the count passes 65535, writing stops. This break
                                    // leaves the section's entries, and the check below leaves the
                                    // outer loop, so the rest is not written to the file although
                                    // it stays in details.
                                    if (length > 65535) {
                                        break;
                                    }
                                }
                            } else {
                                writer.WriteLine(o.ToString());
                                length += o.ToString().Length + eol;
                            }
                            if (length > 65535) {
                                break;
                            }
                        }
                    }
                } finally {
                    watcher.Changed += new FileSystemEventHandler(this.Reload);
                }
                // Reached only when the write did not throw. After a failure the snapshot stays
                // null, so the next Flush writes again.
                this.original = new List<Object>(this.details);
            }
        }
    }

    /// <summary>
    /// Read-only view over the shared IniDetails for a path. Every call locks that shared instance
    /// and runs Load, so an outside change since the last call is parsed first, then queries.
    /// Readers and writers on the same path string see one another's unflushed edits.
    /// </summary>
    public class IniFileReader {
        private IniDetails details;

        /// <summary>
        /// Construction does not read the file; the first query does. For a file that could not be
        /// created, that query throws the stored exception.
        /// </summary>
        public IniFileReader(string fileName) {
            this.details = IniDetails.GetDetails(fileName);
        }

        /// <summary>
        /// Returns a copy; changing it does not edit the file.
        /// </summary>
        public Dictionary<string, string> Entries(string section) {
            lock (this.details) {
                this.details.Load();
                return this.details.Section(section);
            }
        }

        public Dictionary<string, string> Sections {
            get {
                lock (this.details) {
                    this.details.Load();
                    return this.details.Sections;
                }
            }
        }

        public string Entry(string section, string entry) {
            lock (this.details) {
                this.details.Load();
                return this.details.Value(section, entry);
            }
        }

        /// <summary>
        /// Uses the Sections set, so the name match ignores case with invariant rules.
        /// </summary>
        public bool Exists(string section) {
            lock (this.details) {
                this.details.Load();
                return this.details.Sections.ContainsKey(section);
            }
        }

        /// <summary>
        /// The nested Exists call takes the same lock again and loads again; the monitor is
        /// re-entrant and the reload flag is already cleared. Returns false when the section is
        /// missing; otherwise the entry match ignores case.
        /// </summary>
        public bool Exists(string section, string entry) {
            lock (this.details) {
                this.details.Load();
                if (this.Exists(section)) {
                    return this.details.Section(section).ContainsKey(entry);
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the path from the parent of the system folder, e.g. C:\Windows\System32 gives
        /// C:\Windows\win.ini. Each get makes a new reader, but all of them share one IniDetails
        /// because the path string is the same.
        /// </summary>
        public static IniFileReader WinIni {
            get {
                return new IniFileReader(Path.Combine(Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.System)).FullName, "win.ini"));
            }
        }
    }

    /// <summary>
    /// Editing view over the shared IniDetails. Edits change only the in-memory copy until Flush,
    /// Close, the finalizer or AutoFlush writes the whole file. Because the copy is shared, any
    /// writer on the same path string also writes edits made through other writers.
    /// </summary>
    public class IniFileWriter {
        private IniDetails details;
        private bool flush;

        public IniFileWriter(string fileName, bool autoFlush) {
            this.details = IniDetails.GetDetails(fileName);
            this.AutoFlush = autoFlush;
        }

        /// <summary>
        /// Writes pending edits when the writer is finalized, on the finalizer thread, under the
        /// same lock.
        /// </summary>
        ~IniFileWriter() {
            Close();
        }

        /// <summary>
        /// Load runs first. When the watcher has flagged an outside write, the held entries,
        /// including edits not yet flushed, are replaced by the file's content before this edit is
        /// applied.
        /// </summary>
        public void Write(string section, string entry, string value) {
            lock (this.details) {
                this.details.Load();
                this.details.Set(section, entry, value);
                if (flush) {
                    this.details.Flush();
                }
            }
        }

        public void Delete(string section) {
            lock (this.details) {
                this.details.Load();
                this.details.Delete(section);
                if (flush) {
                    this.details.Flush();
                }
            }
        }

        public void Delete(string section, string entry) {
            lock (this.details) {
                this.details.Load();
                this.details.Delete(section, entry);
                if (flush) {
                    this.details.Flush();
                }
            }
        }

        /// <summary>
        /// Read on each edit. Turning it on does not write edits already pending.
        /// </summary>
        public bool AutoFlush {
            get {
                return flush;
            }
            set {
                flush = value;
            }
        }

        /// <summary>
        /// Identical to Close. Close releases nothing, and the writer stays usable afterwards.
        /// </summary>
        public void Flush() {
            Close();
        }

        /// <summary>
        /// Writes only if something changed since the last load or write. It does not call Load, so
        /// pending edits are written over the file without first reading outside changes.
        /// </summary>
        public void Close() {
            lock (this.details) {
                details.Flush();
            }
        }

        /// <summary>
        /// autoFlush is true, so each edit rewrites win.ini at once when the file exists. A missing
        /// win.ini has no watcher and is never written.
        /// </summary>
        public static IniFileWriter WinIni {
            get {
                return new IniFileWriter(Path.Combine(Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.System)).FullName, "win.ini"), true);
            }
        }
    }
}

namespace Clarion.RTL {
    using System;
    using System.Collections;
    using System.Data;
    using System.Reflection;
    using global::Clarion.RTL.Resources;

    /// <summary>
    /// Exception carrying a Clarion error code, an optional extended (file) code and message, and
    /// optional operation text. Message is composed from resource formats on each get.
    /// </summary>
    public class InvalidClarionOperationException : System.InvalidOperationException {
        int errorCode;
        string extendedErrorCode;
        string extendedErrorMsg;
        string information;

        /// <summary>
        /// Snapshots the calling thread's ErrData state at construction, so later changes to
        /// ErrData do not affect it. The error file is not captured.
        /// </summary>
        public InvalidClarionOperationException()
            : base() {
            this.errorCode = ErrData.CurrentErrorCode;
            this.extendedErrorCode = ErrData.FileErrorCode;
            this.extendedErrorMsg = ErrData.FileError;
            this.information = null;
        }

        /// <summary>
        /// Takes only the code. The extended fields stay null and ErrData is not read.
        /// </summary>
        public InvalidClarionOperationException(int errorCode)
            : base() {
            this.errorCode = errorCode;
            this.extendedErrorCode = null;
            this.extendedErrorMsg = null;
            this.information = null;
        }

        public InvalidClarionOperationException(int errorCode, string fileErrorCode, string fileErrorMessage)
            : this(errorCode) {
            this.extendedErrorCode = fileErrorCode;
            this.extendedErrorMsg = fileErrorMessage;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so it also captures the current thread's error
        /// state; the message becomes the operation text.
        /// </summary>
        public InvalidClarionOperationException(string message)
            : this() {
            this.information = message;
        }

        /// <summary>
        /// Clarion error code
        /// </summary>
        public int ErrorCode {
            get {
                return errorCode;
            }
        }

        /// <summary>
        /// Clarion error message
        /// </summary>
        public string Error {
            // Looked up from resources on every get through ErrData.ErrorMessage.
            get {
                return Clarion.RTL.ErrData.ErrorMessage(errorCode);
            }
        }

        /// <summary>
        /// Class extended error code
        /// </summary>
        public string FileErrorCode {
            get {
                return extendedErrorCode;
            }
        }

        /// <summary>
        /// Class extended error message
        /// </summary>
        public string FileError {
            get {
                return extendedErrorMsg;
            }
        }

        /// <summary>
        /// Three cases. Code 90 (ErrData.extendedError) shows only the extended code and message.
        /// Any other code with a non-empty extended part shows the code, its message and both
        /// extended parts. Otherwise only the code and message are shown: code 2 with null extended
        /// values uses the short format.
        /// </summary>
        protected virtual string MessageDetails {
            get {
                if (errorCode == 90) {
                    return string.Format(strings.Clarion_Exception_Extended_Error_Format, extendedErrorCode, extendedErrorMsg);
                }
                if (!string.IsNullOrEmpty(extendedErrorCode) || !string.IsNullOrEmpty(extendedErrorMsg)) {
                    return string.Format(strings.Clarion_Exception_Extended_Format, errorCode, Error, extendedErrorCode, extendedErrorMsg);
                }
                return string.Format(strings.Clarion_Exception_Format, errorCode, Error);
            }
        }

        /// <summary>
        /// When operation text is present, it is combined with the details through a further
        /// format.
        /// </summary>
        public override string Message {
            get {
                if (string.IsNullOrEmpty(information)) {
                    return MessageDetails;
                }
                return string.Format(strings.Clarion_Exception_Operation, information, MessageDetails);
            }
        }

        /// <summary>
        /// Throws only when the calling thread's error code is non-zero; throwing does not clear
        /// the error.
        /// </summary>
        public static void TryThrow()
        {
            TryThrow((string)null);
        }

        public static void TryThrow(string extendedMessage)
        {
            if (ErrData.CurrentErrorCode != 0) {
                throw new InvalidClarionOperationException(extendedMessage);
            }
        }
    }

    /// <summary>
    /// Per-thread Clarion error state: the last code and message, an extended file error code and
    /// message, and the affected file, plus a per-thread stack to save and restore them. The class
    /// cannot be instantiated.
    /// </summary>
    public class ErrData {
        private struct ErrEntry {
            public string currentError;
            public int currentErrorCode;
            public string fileError;
            public string fileErrorCode;
            public string errorFile;
        }

        /// <summary>
        /// Clarion error code numbers; ErrorMessage maps each one to its resource text.
        /// </summary>
        public const int noError = 0;
        public const int fileNotFound = 2;
        public const int pathNotFound = 3;
        public const int tooManyOpenFiles = 4;
        public const int accessDenied = 5;
        public const int memoryCorrupted = 7;
        public const int noMemory = 8;
        public const int badDriver = 15;
        public const int entryNotFound = 30;
        public const int isLocked = 32;
        public const int noRecord = 33;
        public const int recordNotFound = 35;
        public const int badFile = 36;
        public const int notOpen = 37;
        public const int invalidKey = 38;
        public const int duplicateKey = 40;
        public const int isHeld = 43;
        public const int badName = 45;
        public const int badKey = 46;
        public const int invalidFile = 47;
        public const int logoutFailed = 48;
        public const int isOpen = 52;
        public const int noCreate = 54;
        public const int noShare = 55;
        public const int logoutActive = 56;
        public const int badMemo = 57;
        public const int needExclusiveAccess = 63;
        public const int shareViolation = 64;
        public const int rollbackFailed = 65;
        public const int memoMissing = 73;
        public const int invalidFileLayout = 75;
        public const int badIndexString = 76;
        public const int indexAccessFailed = 77;
        public const int badParameter = 78;
        public const int badFieldType = 79;
        public const int noDriverSupport = 80;
        public const int keyLength = 88;
        public const int recordChanged = 89;
        public const int extendedError = 90;
        public const int noLogout = 91;
        public const int buildActive = 92;
        public const int buildCancelled = 93;
        public const int recordLimit = 94;
        public const int streamError = 97;
        public const int triggerFailed = 100;
        public const int driverFailed = 101;

        /// <summary>
        /// ThreadStatic initializers run only on the thread that first touches the class. On other
        /// threads these fields start as null or 0, which is why the getters below turn null into
        /// empty.
        /// </summary>
        [global::System.ThreadStatic]
        private static string currentError = string.Empty;
        [global::System.ThreadStatic]
        private static int currentErrorCode = 0;
        [global::System.ThreadStatic]
        private static string fileError = string.Empty;
        [global::System.ThreadStatic]
        private static string fileErrorCode = string.Empty;
        [global::System.ThreadStatic]
        private static string errorFile = string.Empty;
        // Made by the first PushErrors on each thread.
        [global::System.ThreadStatic]
        private static Stack stackErrors;
        /// <summary>
        /// Not thread-static: one setting for the whole process.
        /// </summary>
        private static bool throwExceptions = false;

        private ErrData() {
        }

        public static bool DotNetStyleErrors {
            get { return throwExceptions; }
            set { throwExceptions = value; }
        }

        public static string CurrentError {
            get {
                if (currentError == null) {
                    currentError = string.Empty;
                }
                return currentError;
            }
        }

        public static int CurrentErrorCode {
            get { return currentErrorCode; }
        }

        public static string FileError {
            get {
                if (fileError == null) {
                    fileError = string.Empty;
                }
                return fileError;
            }
        }

        /// <summary>
        /// Unlike the other string getters, this one does not replace null, so it can return null
        /// on a thread that never set it.
        /// </summary>
        public static string FileErrorCode {
            get { return fileErrorCode; }
        }

        /// <summary>
        /// Resets every value for this thread; the push stack is left as it is.
        /// </summary>
        public static void ClearError() {
            currentErrorCode = noError;
            currentError = string.Empty;
            fileError = string.Empty;
            fileErrorCode = string.Empty;
            errorFile = string.Empty;
        }

        public static string ErrorFile {
            get {
                if (errorFile == null) {
                    errorFile = string.Empty;
                }
                return errorFile;
            }
        }

        /// <summary>
        /// Looks up the resource named "CLAMSG" plus the decimal code, so code 35 gives "CLAMSG35".
        /// A missing or failing lookup falls back to the Unknown_ErrorCode format, and if that also
        /// fails, to a fixed English text; the method never throws.
        /// </summary>
        internal static string ErrorMessage(int errorCode) {
            string tmpStr = null;
            try {
                tmpStr = strings.ResourceManager.GetString("CLAMSG" + errorCode.ToString());
            } catch {
            }
            try {
                if (tmpStr == null) {
                    tmpStr = string.Format(strings.Unknown_ErrorCode, errorCode);
                }
            } catch {
                tmpStr = "Unknown Error Code: " + errorCode.ToString() + " CLAMSG" + errorCode.ToString();
            }
            return tmpStr;
        }

        /// <summary>
        /// Sets only the code and message. An earlier extended file error and error file stay until
        /// ClearError or the four-argument SetFileError.
        /// </summary>
        public static void SetError(int errorCode) {
            SetError(errorCode, ErrorMessage(errorCode));
        }

        public static void SetError(int errorCode, string errorMessage) {
            currentError = errorMessage;
            currentErrorCode = errorCode;
        }

        private static void SetErrorFile(string ErrorFile) {
            errorFile = ErrorFile;
        }

        /// <summary>
        /// Leaves the extended code and message unchanged.
        /// </summary>
        public static void SetFileError(int errorCode, string errorFile) {
            ErrData.SetError(errorCode);
            ErrData.SetErrorFile(errorFile);
        }

        public static void SetFileError(int errorCode, string extendedErrorCode, string extendedErrorMessage, string errorFile) {
            ErrData.SetError(errorCode);
            fileErrorCode = extendedErrorCode;
            fileError = extendedErrorMessage;
            ErrData.SetErrorFile(errorFile);
        }

        /// <summary>
        /// Saves this thread's five values as a struct, boxed in the non-generic Stack. Nothing is
        /// cleared, so the current state is unchanged after the push.
        /// </summary>
        public static void PushErrors() {
            ErrEntry tmpErr = new ErrEntry();
            tmpErr.currentError = currentError;
            tmpErr.currentErrorCode = currentErrorCode;
            tmpErr.fileError = fileError;
            tmpErr.fileErrorCode = fileErrorCode;
            tmpErr.errorFile = errorFile;

            if (stackErrors == null) {
                stackErrors = new Stack();
            }
            stackErrors.Push(tmpErr);
        }

        /// <summary>
        /// Restores the most recent push; with no pushes on this thread it does nothing. Pushes and
        /// pops must pair up on each thread.
        /// </summary>
        public static void PopErrors() {
            if (stackErrors != null && stackErrors.Count > 0) {
                ErrEntry tmpErr = (ErrEntry)stackErrors.Pop();
                currentError = (tmpErr.currentError);
                currentErrorCode = (tmpErr.currentErrorCode);
                fileError = (tmpErr.fileError);
                fileErrorCode = (tmpErr.fileErrorCode);
                errorFile = (tmpErr.errorFile);
            }
        }
    };

}

namespace Clarion.RTL {
    using System;
    using System.ComponentModel;
    using System.Reflection;

    /// <summary>
    /// Base descriptor that exposes one reflected member to data binding. It reports ClaString
    /// members as string, offers no reset or serialization support, and turns change events from a
    /// subscribed source into ValueChanged notifications. Subclasses supply the member through
    /// GetMemberInfo and do the get and set.
    /// </summary>
    public abstract class CSimplePropertyDescriptor : PropertyDescriptor, IPropSubscriber {
        private Type m_tpOwner;
        private Type m_type;
        private string m_displayName;
        /// <summary>
        /// Subclasses set this true for members without a setter; IsReadOnly reports it.
        /// </summary>
        protected bool m_ReadOnly = false;

        public abstract MemberInfo GetMemberInfo();

        /// <summary>
        /// Passes null attributes to the base, so the descriptor has no attributes of its own.
        /// </summary>
        public CSimplePropertyDescriptor(Type tpOwner, string name, string displayName, Type type)
            : base(name, null) {
            m_tpOwner = tpOwner;
            if (type == typeof(Clarion.ClaString)) {
                m_type = typeof(string);
            } else {
                m_type = type;
            }
            m_displayName = displayName;
        }

        /// <summary>
        /// After a set, tells the component which property changed, using this descriptor's Name.
        /// Components that do not implement IClaNotifyPropertyChanged are not told.
        /// </summary>
        protected void PropChangedNtf(object src) {
            if (src is IClaNotifyPropertyChanged) {
                IClaNotifyPropertyChanged src1 = (IClaNotifyPropertyChanged)src;
                src1.OnPropertyChanged(this.Name);
            }
        }

        public override string DisplayName {
            get {
                if (m_displayName == null) {
                    return this.Name;
                } else {
                    return m_displayName;
                }
            }
        }

        /// <summary>
        /// Returns null when the subclass gives no member info; otherwise the
        /// TypeContainedAttribute lookup on that member decides.
        /// </summary>
        public Type GetContainedType() {
            MemberInfo attrInfo = GetMemberInfo();
            if (attrInfo != null) {
                return TypeContainedAttribute.GetContainedType(attrInfo);
            }
            return null;
        }
        #region PropertyDescriptor

        public override bool CanResetValue(object obj) {
            return false;
        }

        public override void ResetValue(object obj) {
        }

        public override bool ShouldSerializeValue(object obj) {
            return false;
        }

        public override Type PropertyType {
            get {
                return m_type;
            }
        }

        public override Type ComponentType {
            get {
                return m_tpOwner;
            }
        }

        public override bool IsReadOnly {
            get {
                return m_ReadOnly;
            }
        }

        #endregion PropertyDescriptor
        #region IPropSubscriber

        /// <summary>
        /// Any PropertyChanged from the source raises ValueChanged for this descriptor, whatever
        /// property name the event carries.
        /// </summary>
        private void PropChangedEH(object sender, PropertyChangedEventArgs args) {
            OnValueChanged(sender, args);
        }

        /// <summary>
        /// Each call adds another handler and nothing removes it, so subscribing twice raises
        /// ValueChanged twice per change.
        /// </summary>
        public void Subscribe(INotifyPropertyChanged src) {
            src.PropertyChanged += new PropertyChangedEventHandler(PropChangedEH);
        }

        #endregion IPropSubscriber Members
    }
}

namespace Clarion.RTL {
    using System;
    using System.Data;
    using System.ComponentModel;
    using System.Reflection;

    /// <summary>
    /// Descriptor over a field given as a FieldInfo; the owning type comes from the field's
    /// DeclaringType.
    /// </summary>
    public class CFieldPropertyDescriptor : CSimplePropertyDescriptor {
        private FieldInfo m_fi;

        public CFieldPropertyDescriptor(FieldInfo fi, string name, string displayName)
            : base(fi.DeclaringType, name, displayName, fi.FieldType) {
            m_fi = fi;
        }

        #region PropertyDescriptor

        /// <summary>
        /// A ClaString field is not replaced. Its existing instance receives the text through
        /// AssignString, so val must be a string or null, and the field must already hold an
        /// instance. Fields of other types are set by reflection without conversion.
        /// </summary>
        public override void SetValue(object comp, object val) {
            if (m_fi.FieldType == typeof(Clarion.ClaString)) {
                ((ClaString)m_fi.GetValue(comp)).AssignString((String)val);
            } else {
                m_fi.SetValue(comp, val);
            }

            //notify the change to the parents
            PropChangedNtf(comp);
        }

        /// <summary>
        /// ClaString values come back as their text, matching the string PropertyType.
        /// </summary>
        public override object GetValue(object comp) {
            if (m_fi.FieldType == typeof(Clarion.ClaString)) {
                return m_fi.GetValue(comp).ToString();
            } else {
                return m_fi.GetValue(comp);
            }
        }

        #endregion PropertyDescriptor
        #region CSimplePropertyDescriptor

        public override MemberInfo GetMemberInfo() {
            return m_fi;
        }

        #endregion CSimplePropertyDescriptor Members
    }

}

namespace Clarion.RTL {

    using System;
    using System.ComponentModel;
    using System.Reflection;

    /// <summary>
    /// Descriptor over a property given as a PropertyInfo; the owning type comes from its
    /// DeclaringType.
    /// </summary>
    public class CPropPropertyDescriptor : CSimplePropertyDescriptor {
        private PropertyInfo m_propi;

        /// <summary>
        /// A property without a setter is reported read-only.
        /// </summary>
        public CPropPropertyDescriptor(PropertyInfo propi, string name, string displayName)
            : base(propi.DeclaringType, name, displayName, propi.PropertyType) {
            m_propi = propi;
            if (!propi.CanWrite) {
                m_ReadOnly = true;
            }
        }

        #region PropertyDescriptor

        /// <summary>
        /// As with fields, a ClaString property's current instance is read through the getter and
        /// assigned in place, so the getter is used even for a set. The empty index array targets a
        /// non-indexed property.
        /// </summary>
        public override void SetValue(object comp, object val) {
            if (m_propi.PropertyType == typeof(Clarion.ClaString)) {
                ((ClaString)m_propi.GetValue(comp, new object[] { })).AssignString((String)val);
            } else {
                m_propi.SetValue(comp, val, new object[] { });
            }

            //notify the change to the parents
            PropChangedNtf(comp);
        }

        public override object GetValue(object comp) {
            if (m_propi.PropertyType == typeof(Clarion.ClaString)) {
                return m_propi.GetValue(comp, null).ToString();
            } else {
                return m_propi.GetValue(comp, null);
            }
        }

        #endregion PropertyDescriptor
        #region CSimplePropertyDescriptor

        public override MemberInfo GetMemberInfo() {
            return m_propi;
        }

        #endregion CSimplePropertyDescriptor Members
    }

}

namespace Clarion.RTL {
    using System;
    using System.Data;
    using System.ComponentModel;

    /// <summary>
    /// Flattens a nested member. The parent descriptor reads an intermediate object from the
    /// component, and the child descriptor reads or writes a member of that object, so for example
    /// Address.City can appear as one column.
    /// </summary>
    public class CChildPropertyDescriptor : PropertyDescriptor, IPropSubscriber {
        PropertyDescriptor m_parent;
        PropertyDescriptor m_child;

        /// <summary>
        /// base(child) copies the child's name and attributes; Name and DisplayName are overridden
        /// below.
        /// </summary>
        public CChildPropertyDescriptor(PropertyDescriptor parent, PropertyDescriptor child)
            : base(child) {
            m_parent = parent;
            m_child = child;
        }

        protected void PropChangedNtf(object src) {
            if (src is IClaNotifyPropertyChanged) {
                IClaNotifyPropertyChanged src1 = (IClaNotifyPropertyChanged)src;
                src1.OnPropertyChanged(this.Name);
            }
        }

        #region PropertyDescriptor

        public override bool CanResetValue(object obj) {
            return m_child.CanResetValue(obj);
        }

        public override void ResetValue(object obj) {
            m_child.ResetValue(obj);
        }

        public override bool ShouldSerializeValue(object obj) {
            return m_child.ShouldSerializeValue(obj);
        }

        public override Type PropertyType {
            get {
                return m_child.PropertyType;
            }
        }

        public override Type ComponentType {
            get {
                return m_parent.ComponentType;
            }
        }

        public override bool IsReadOnly {
            get {
                return m_child.IsReadOnly;
            }
        }

        /// <summary>
        /// Example: parent "Address" and child "City" give "Address_City". DisplayName reuses this
        /// and ignores the child's display name.
        /// </summary>
        public override string Name {
            get {
                return m_parent.Name + "_" + m_child.Name;
            }
        }

        public override string DisplayName {
            get {
                return this.Name;
            }
        }

        /// <summary>
        /// When the parent value is null, the set is dropped silently and no notification is sent.
        /// The child's own notification goes to the intermediate object; this one tells the outer
        /// component under the combined name.
        /// </summary>
        public override void SetValue(object comp, object val) {
            object obj = m_parent.GetValue(comp);

            if (null != obj) {
                m_child.SetValue(obj, val);
                PropChangedNtf(comp);
            }
        }

        /// <summary>
        /// Returns null when the intermediate object is null.
        /// </summary>
        public override object GetValue(object comp) {
            object obj = m_parent.GetValue(comp);

            if (null != obj) {
                return m_child.GetValue(obj);
            }

            return null;
        }

        #endregion PropertyDescriptor
        #region IPropSubscriber

        private void PropChangedEH(object sender, PropertyChangedEventArgs args) {
            OnValueChanged(sender, args);
        }

        /// <summary>
        /// Each call adds another handler and nothing removes it, as in the base descriptor.
        /// </summary>
        public void Subscribe(INotifyPropertyChanged src) {
            src.PropertyChanged += new PropertyChangedEventHandler(PropChangedEH);
        }

        #endregion IPropSubscriber Members
    }
}
