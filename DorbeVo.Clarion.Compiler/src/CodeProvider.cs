namespace ClarionCompiler
{
    using System;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.IO;

    /// <summary>
    ///   Provides access to instances of the Clarion code generator and code
    ///   compiler.
    /// </summary>
    public class CodeProvider : CodeDomProvider
    {
        /// <summary>
        ///    Gets a <see cref='ClarionCompiler.Compiler'/>
        ///    that can be used to compile
        ///    Clarion source.
        ///
        /// </summary>
        /// <returns>
        ///    A <see cref='ClarionCompiler.Compiler'/> that can be used to compile
        ///    Clarion source.
        ///
        /// </returns>
        [Obsolete]
        public override ICodeCompiler CreateCompiler()
        {
            return new Compiler();
        }

        /// <summary>
        ///    Gets an instance of the Clarion source code
        ///    generator.
        /// </summary>
        /// <returns>
        ///       An reference to an instance of
        ///       <see cref='ClarionCompiler.ClarionCodeGenerator'/>
        ///       .
        /// </returns>
        public override ICodeGenerator CreateGenerator(string s)
        {
            return new ClarionCodeGenerator();
        }

        /// <summary>
        ///       Gets an instance of the Clarion source code
        ///    generator.
        /// </summary>
        /// <returns>
        ///       An reference to an instance of
        ///       <see cref='ClarionCompiler.ClarionCodeGenerator'/>
        ///       .
        /// </returns>
        public override ICodeGenerator CreateGenerator(TextWriter tw)
        {
            return new ClarionCodeGenerator();
        }

        /// <summary>
        ///       Gets an instance of the Clarion source code
        ///    generator.
        /// </summary>
        /// <returns>
        ///       An reference to an instance of
        ///       <see cref='ClarionCompiler.ClarionCodeGenerator'/>
        ///       .
        /// </returns>
        [Obsolete]
        public override ICodeGenerator CreateGenerator()
        {
            return new ClarionCodeGenerator();
        }

        /// <summary>
        ///    Not supported by this version.
        /// </summary>
        /// <returns>
        ///    <see langword='Null'/>.
        /// </returns>
        [Obsolete]
        public override ICodeParser CreateParser()
        {
            return null;
        }

        /// <summary>
        ///    Gets a value
        ///    representing the case insensitivity of the Clarion language.
        /// </summary>
        /// <value>
        ///       The value of
        ///    <see cref='LanguageOptions.CaseInsensitive'/>
        ///    indicating
        ///    that Clarion is a case insensitive language.
        /// </value>
        public override LanguageOptions LanguageOptions
        {
            get
            {
                return LanguageOptions.CaseInsensitive;
            }
        }

        /// <summary>
        /// <para>Gets a value indicating the file extension that can be applied to Clarion source file names.</para>
        /// </summary>
        /// <value>
        ///    <para>The value ".cln".</para>
        /// </value>
        public override string FileExtension
        {
            get
            {
                return ".cln";
            }
        }
    }
}
