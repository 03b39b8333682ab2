using System;
using System.Collections.Generic;

namespace Clarion.PRJ
{
    /// <summary>
    /// Kinds of project option a pragma sets.
    /// </summary>
    public enum PragmaType
    {
        DEFINE,
        COPTION,
        LOPTION,
        WARNINGS,
        CHECK,
        CPU
    }

    /// <summary>
    /// What the project builds.
    /// </summary>
    public enum DestTypeEnum
    {
        EXE,
        DLL,
        LIB
    }

    /// <summary>
    /// How the runtime library is linked in.
    /// </summary>
    public enum ModelTypeEnum
    {
        DEFMODEL,
        MULTIDLL
    }

    /// <summary>
    /// Result of a make; Failed and Canceled can be set together.
    /// </summary>
    [Flags]
    public enum MakeResult
    {
        Made = 0,
        Failed = 1,
        Canceled = 2
    }

    /// <summary>
    /// One option of the project or of a single source: type, name and value.
    /// </summary>
    public class Pragma
    {
        private PragmaType type;
        private string name;
        private string value;

        public Pragma(PragmaType type, string name, string value)
        {
            this.type = type;
            this.name = name;
            this.value = value;
        }

        public PragmaType Type
        {
            get { return type; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }
    }

    /// <summary>
    /// A file named by the project (include or link file); Generated is true for files the
    /// project produces itself.
    /// </summary>
    public class GeneratedFile
    {
        private string name;
        private bool generated;

        public GeneratedFile(string name, bool generated)
        {
            this.name = name;
            this.generated = generated;
        }

        public string Name
        {
            get { return name; }
        }

        public bool Generated
        {
            get { return generated; }
        }
    }

    /// <summary>
    /// A variable set by the project for the make (name and value).
    /// </summary>
    public class SetCommand
    {
        private string name;
        private string value;

        public SetCommand(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }
    }

    public class SetCommandList : List<SetCommand>
    {
    }

    /// <summary>
    /// An error or warning of the make, at a line and column of a file.
    /// </summary>
    public class ProjectError
    {
        private string fileName;
        private string errorText;
        private bool isWarning;
        private int line;
        private int column;

        public ProjectError(string fileName, int line, int column, string errorText, bool isWarning)
        {
            this.fileName = fileName;
            this.line = line;
            this.column = column;
            this.errorText = errorText;
            this.isWarning = isWarning;
        }

        public string FileName
        {
            get { return fileName; }
        }

        public string ErrorText
        {
            get { return errorText; }
        }

        public bool IsWarning
        {
            get { return isWarning; }
        }

        public int Line
        {
            get { return line; }
            set { line = value; }
        }

        public int Column
        {
            get { return column; }
            set { column = value; }
        }
    }

    /// <summary>
    /// A step of the make (a source compiled or a file linked) and why it is made.
    /// </summary>
    public class ProjectNode
    {
        private string name;
        private string cause;

        public ProjectNode(string name, string cause)
        {
            this.name = name;
            this.cause = cause;
        }

        public string Name
        {
            get { return name; }
        }

        public string Cause
        {
            get { return cause; }
        }
    }

    /// <summary>
    /// A message of the compiler about a source; %V in the message stands for the source.
    /// </summary>
    public class ProjectEvent
    {
        private string message;
        private string sourceFile;

        public ProjectEvent(string message, string sourceFile)
        {
            this.message = message;
            this.sourceFile = sourceFile;
        }

        public string Message
        {
            get { return message; }
        }

        public string SourceFile
        {
            get { return sourceFile; }
        }
    }

    /// <summary>
    /// A step forward in the compile of a source (the build tasks only count it as a sign of life).
    /// </summary>
    public class ProjectProgress
    {
    }

    /// <summary>
    /// What the make reports back while it runs. A false return asks the make to stop.
    /// </summary>
    public interface IPrjCallBack
    {
        bool Error(ProjectError errMsg);
        bool MakingSource(ProjectNode ipnode, bool before);
        bool CompilerEvent(ProjectEvent evnt);
        bool CompilerProgress(ProjectProgress evnt);
        bool CompilerFrontFinished();
        bool CompileFinished();
        void AbortMessage(ProjectEvent evnt);
        bool ShouldContinue();
        void CreatingFile(string fName);
        void OpeningFile(string fName);
        void FileNotFound(string fName);
        void CopyingFile(string srcFile, string destFile);
    }

    /// <summary>
    /// Whether the project engine is loaded: the first project loads it, PRJFile.PrjUnloaded
    /// marks it unloaded.
    /// </summary>
    public static class PrjInit
    {
        private static bool loaded;

        public static bool Loaded
        {
            get { return loaded; }
        }

        internal static void Load()
        {
            loaded = true;
        }

        public static void Unloaded()
        {
            loaded = false;
        }
    }
}
