// Stand-in for the IDE host libraries (SharpDevelop: ICSharpCode.SharpDevelop, .Dom, .Project)
// that the web data source designer asks for the current project's source files and their parse
// results. The host hands in the project and the parse results; these classes keep and return them.
using System.Collections.Generic;

namespace ICSharpCode.SharpDevelop.Project
{
    public enum ItemType
    {
        None,
        Compile,
        Content
    }

    public class ProjectItem
    {
        public ProjectItem(ItemType itemType, string fileName)
        {
            ItemType = itemType;
            FileName = fileName;
        }

        public ItemType ItemType { get; private set; }
        public string FileName { get; private set; }
    }

    public interface IProject
    {
        ICollection<ProjectItem> Items { get; }
    }

    /// <summary>A project: the list of its files.</summary>
    public class Project : IProject
    {
        private List<ProjectItem> m_items = new List<ProjectItem>();

        public ICollection<ProjectItem> Items
        {
            get { return m_items; }
        }
    }

    public static class ProjectService
    {
        /// <summary>The project open in the IDE, or null.</summary>
        public static IProject CurrentProject { get; set; }
    }
}

namespace ICSharpCode.SharpDevelop.Dom
{
    public interface IReturnType
    {
        /// <summary>The .NET name of the type, e.g. "System.Int32".</summary>
        string DotNetName { get; }
    }

    public interface IField
    {
        string Name { get; }
        IReturnType ReturnType { get; }
    }

    public interface IClass
    {
        string Name { get; }
        string Namespace { get; }
        string FullyQualifiedName { get; }
        IList<IField> Fields { get; }
        IList<IClass> InnerClasses { get; }
    }

    public interface ICompilationUnit
    {
        IList<IClass> Classes { get; }
    }

    /// <summary>The result of parsing one source file.</summary>
    public class ParseInformation
    {
        public ParseInformation(ICompilationUnit unit)
        {
            MostRecentCompilationUnit = unit;
        }

        public ICompilationUnit MostRecentCompilationUnit { get; private set; }
    }
}

namespace ICSharpCode.SharpDevelop
{
    using ICSharpCode.SharpDevelop.Dom;

    /// <summary>The parse results of the project's files, by file name.</summary>
    public static class ParserService
    {
        private static Dictionary<string, ParseInformation> s_parsed = new Dictionary<string, ParseInformation>();

        public static void RegisterParseInformation(string fileName, ICompilationUnit unit)
        {
            s_parsed[fileName] = new ParseInformation(unit);
        }

        /// <summary>The file's parse result, or null when it has not been parsed.</summary>
        public static ParseInformation GetParseInformationIfExist(string fileName)
        {
            ParseInformation info;
            s_parsed.TryGetValue(fileName, out info);
            return info;
        }
    }
}
