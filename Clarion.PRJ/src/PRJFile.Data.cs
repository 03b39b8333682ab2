using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Clarion.PRJ
{
    /// <summary>
    /// The managed half of the project wrapper: the project's data lives in the lists the other
    /// half declares, and the project text is one line per entry, fields split by tabs:
    /// result, dest, model, set, pragma, include, link, reference, call, compile, and
    /// source-pragma (a pragma of the compile line before it). Lines starting with "--" are
    /// comments.
    /// </summary>
    public partial class PRJFile
    {
        /// <summary>
        /// These defaults stand until a dest, model or result line is read. ToString writes dest
        /// and model even when they were never set.
        /// </summary>
        private DestTypeEnum destType = DestTypeEnum.EXE;
        private ModelTypeEnum modelType = ModelTypeEnum.DEFMODEL;
        private string resultFile = string.Empty;
        private List<string> calls;

        public PRJFile()
        {
            PrjInit.Load();
            this.Populate();
        }

        private void PopulateLinks()
        {
            this.links = new List<GeneratedFile>();
        }

        private void PopulatePragmas()
        {
            this.pragmas = new List<Pragma>();
            this.references = new List<string>();
        }

        private void PopulateSets()
        {
            this.sets = new SetCommandList();
        }

        private void PopulateIncludes()
        {
            this.includes = new List<GeneratedFile>();
        }

        private void PopulateCalls()
        {
            this.calls = new List<string>();
        }

        private void PopulateCompiles()
        {
            this.compiles = new ProjectCompileList();
        }

        public List<Pragma> Pragmas
        {
            get { return pragmas; }
        }

        public List<GeneratedFile> LinkFiles
        {
            get { return links; }
        }

        public List<GeneratedFile> Includes
        {
            get { return includes; }
        }

        public List<string> References
        {
            get { return references; }
        }

        public SetCommandList Sets
        {
            get { return sets; }
        }

        public ProjectCompileList ProjectFiles
        {
            get { return compiles; }
        }

        public DestTypeEnum DestType
        {
            get { return destType; }
            set { destType = value; }
        }

        public ModelTypeEnum ModelType
        {
            get { return modelType; }
            set { modelType = value; }
        }

        public string ResultFile
        {
            get { return resultFile; }
            // Null is stored as empty, so ToString can check the length without a null test.
            set { resultFile = value ?? string.Empty; }
        }

        /// <summary>
        /// Reads a project file into this project; null when it was read, else the error.
        /// </summary>
        public ProjectError AddFileData(string fileName)
        {
            string text;
            try
            {
                text = File.ReadAllText(fileName);
            }
            catch (Exception e)
            {
                // A file that cannot be read is reported with line and column 0, which sets it
                // apart from parse errors, whose line numbers count from 1.
                return new ProjectError(fileName, 0, 0, e.Message, false);
            }
            return Read(text, fileName);
        }

        /// <summary>
        /// Adds project text to this project; null when it was read, else the error.
        /// </summary>
        public ProjectError AddStringData(string text)
        {
            return Read(text, string.Empty);
        }

        private ProjectError Read(string text, string fileName)
        {
            ProjectCompile last = null;
            string[] lines = (text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                // Blank lines, and lines that start with -- after leading whitespace, are skipped.
                // i still counts them, so reported line numbers match the text.
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("--"))
                    continue;
                string[] f = line.Split('\t');
                // A line with too few fields, or an enum name that does not parse, throws here,
                // and the catch reports it with the exception's message. Lines read before it stay
                // applied.
                try
                {
                    switch (f[0])
                    {
                        case "result":
                            resultFile = f[1];
                            break;
                        case "dest":
                            // Enum names are matched without regard to case, so "exe" and "EXE"
                            // read the same.
                            destType = (DestTypeEnum)Enum.Parse(typeof(DestTypeEnum), f[1], true);
                            break;
                        case "model":
                            modelType = (ModelTypeEnum)Enum.Parse(typeof(ModelTypeEnum), f[1], true);
                            break;
                        case "set":
                            sets.Add(new SetCommand(f[1], f[2]));
                            break;
                        case "pragma":
                            pragmas.Add(ReadPragma(f));
                            break;
                        case "include":
                            // Only a third field of exactly "1" marks the file as generated. A
                            // missing field or any other text means not generated.
                            includes.Add(new GeneratedFile(f[1], f.Length > 2 && f[2] == "1"));
                            break;
                        case "link":
                            links.Add(new GeneratedFile(f[1], f.Length > 2 && f[2] == "1"));
                            break;
                        case "reference":
                            references.Add(f[1]);
                            break;
                        case "call":
                            calls.Add(f[1]);
                            break;
                        case "compile":
                            // A missing third field gives an empty To, which ToString writes back
                            // as a two-field compile line.
                            last = compiles.Add(f[1], f.Length > 2 ? f[2] : string.Empty);
                            if (last == null)
                                return new ProjectError(fileName, i + 1, 1, "Source " + f[1] + " is in the project twice", false);
                            break;
                        case "source-pragma":
                            if (last == null)
                                return new ProjectError(fileName, i + 1, 1, "Source pragma before any source", false);
                            last.Pragmas.Add(ReadPragma(f));
                            break;
                        default:
                            // An unknown first field, including a misspelled keyword, stops the
                            // read with the whole line in the message.
                            return new ProjectError(fileName, i + 1, 1, "Unknown project line: " + line, false);
                    }
                }
                catch (Exception e)
                {
                    return new ProjectError(fileName, i + 1, 1, e.Message, false);
                }
            }
            // Null means every line was read.
            return null;
        }

        private static Pragma ReadPragma(string[] f)
        {
            // Fields 1 to 3 are type, name and value. A line with fewer than four fields throws
            // IndexOutOfRangeException, which Read turns into an error for that line.
            return new Pragma((PragmaType)Enum.Parse(typeof(PragmaType), f[1], true), f[2], f[3]);
        }

        private static void Write(StringBuilder sb, params string[] fields)
        {
            // Fields are joined by tabs and each line ends in CRLF, which Read folds back to a
            // plain newline.
            sb.Append(string.Join("\t", fields)).Append("\r\n");
        }

        /// <summary>
        /// The project text, in the form AddStringData reads.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The result line is left out when it is empty, and Read then keeps the empty default.
            if (resultFile.Length > 0)
                Write(sb, "result", resultFile);
            Write(sb, "dest", destType.ToString());
            Write(sb, "model", modelType.ToString());
            foreach (SetCommand s in sets)
                Write(sb, "set", s.Name, s.Value);
            foreach (Pragma p in pragmas)
                Write(sb, "pragma", p.Type.ToString(), p.Name, p.Value);
            foreach (GeneratedFile g in includes)
                Write(sb, "include", g.Name, g.Generated ? "1" : "0");
            foreach (GeneratedFile g in links)
                Write(sb, "link", g.Name, g.Generated ? "1" : "0");
            foreach (string r in references)
                Write(sb, "reference", r);
            foreach (string c in calls)
                Write(sb, "call", c);
            foreach (ProjectCompile pc in compiles)
            {
                if (string.IsNullOrEmpty(pc.To))
                    Write(sb, "compile", pc.FileName);
                else
                    Write(sb, "compile", pc.FileName, pc.To);
                foreach (Pragma p in pc.Pragmas)
                    Write(sb, "source-pragma", p.Type.ToString(), p.Name, p.Value);
            }
            return sb.ToString();
        }

        private unsafe void ReleaseNative()
        {
            // The compile list is disposed only when it was created, and base is cleared
            // afterwards.
            if (compiles != null)
                compiles.Dispose();
            this.@base = null;
        }
    }

    public partial class ProjectCompile
    {
        private string fileName;
        private string to;

        internal ProjectCompile(string fileName, string to)
        {
            this.fileName = fileName;
            this.to = to;
            this.pragmas = new List<Pragma>();
        }

        public string FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// The name the source is compiled to, empty for the default.
        /// </summary>
        public string To
        {
            get { return to; }
        }

        public List<Pragma> Pragmas
        {
            get { return pragmas; }
        }

        private unsafe void ReleaseNative()
        {
            this.@base = null;
        }
    }

    public partial class ProjectCompileList
    {
        /// <summary>
        /// Adds a source; null when the list holds it already.
        /// </summary>
        public ProjectCompile Add(string fileName, string to)
        {
            // A name already in the list gives null without adding, and Read reports that as a
            // source listed twice.
            if (Contains(fileName))
                return null;
            ProjectCompile pc = new ProjectCompile(fileName, to);
            Add(pc);
            return pc;
        }

        private unsafe void ReleaseNative()
        {
            // Each entry is disposed before the list drops its base reference.
            foreach (ProjectCompile pc in this)
                pc.Dispose();
            this.@base = null;
        }
    }
}
