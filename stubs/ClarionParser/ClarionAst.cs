// Stand-in for the language parser library of the IDE (DorbeVo.Common.Parser): the classes it
// gives a parsed FILE structure in, as the web data source designer reads them.
using System.Collections.Generic;
using ICSharpCode.SharpDevelop.Dom;

namespace DorbeVo.Common.Parser.Ast
{
    /// <summary>What a parsed structure declares.</summary>
    public enum ClarionType
    {
        File,
        Record
    }
}

namespace DorbeVo.Common.Parser.IDE.Ast
{
    using DorbeVo.Common.Parser.Ast;

    /// <summary>A type of the language's .NET name.</summary>
    public class ClaReturnType : IReturnType
    {
        public ClaReturnType(string dotNetName)
        {
            DotNetName = dotNetName;
        }

        public string DotNetName { get; private set; }
    }

    /// <summary>A field of a parsed structure.</summary>
    public class ClaField : IField
    {
        public ClaField(string name, IReturnType returnType)
        {
            Name = name;
            ReturnType = returnType;
        }

        public string Name { get; private set; }
        public IReturnType ReturnType { get; private set; }
    }

    /// <summary>A KEY of a FILE: its components by field label.</summary>
    public class ClaKeyField : ClaField
    {
        public ClaKeyField(string name, bool isPrimary, params string[] keyFields)
            : base(name, null)
        {
            IsPrimary = isPrimary;
            KeyFields = new List<string>(keyFields);
        }

        public bool IsPrimary { get; private set; }
        public IList<string> KeyFields { get; private set; }
    }

    /// <summary>A parsed structure (a FILE with its KEYs and its RECORD as first inner class).</summary>
    public class ClaClass : IClass
    {
        public ClaClass(ClarionType clarionType, string nameSpace, string name, string preName)
        {
            ClarionType = clarionType;
            Namespace = nameSpace;
            Name = name;
            PreName = preName;
            Fields = new List<IField>();
            InnerClasses = new List<IClass>();
        }

        public ClarionType ClarionType { get; private set; }
        public string Name { get; private set; }
        public string Namespace { get; private set; }
        public string PreName { get; private set; }

        public string FullyQualifiedName
        {
            get { return string.IsNullOrEmpty(Namespace) ? Name : Namespace + "." + Name; }
        }

        public IList<IField> Fields { get; private set; }
        public IList<IClass> InnerClasses { get; private set; }
    }

    /// <summary>The structures of one parsed source file.</summary>
    public class ClaCompilationUnit : ICompilationUnit
    {
        public ClaCompilationUnit()
        {
            Classes = new List<IClass>();
        }

        public IList<IClass> Classes { get; private set; }
    }
}
