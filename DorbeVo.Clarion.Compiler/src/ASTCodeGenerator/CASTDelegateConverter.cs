using System;
using System.Collections.Generic;
using ClarionCompiler.AST;
using System.CodeDom;
using System.Reflection;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using System.IO;

namespace ClarionCompiler.ASTCodeGenerator
{
    class CASTDelegateConverter : CASTMethodConverterBase
    {
        bool m_bInternal;

        public CASTDelegateConverter(EDeclType eDclTp, CASTProcedureDecl decl)
        :base(eDclTp, decl)
        {
        }

        //
        // This function generates a code snippet
        // instead of the generating the delegate directly
        //

        public CodeTypeMember ConvertFix()
        {
            
            // Convert must run first, because it sets m_bInternal, which GenSnipped reads.
            CodeTypeDelegate cdFunc = Convert();
            return GenSnipped(cdFunc);
            
        }


        /// <summary>
        /// Generate a code snipped, which can be compiled later on
        /// as a whole.
        /// This approach is needed, because the built-in method
        /// GenerateCodeFromMember outputs delegates in the wrong order
        /// (hence the compiler cannot interpet the code)
        /// </summary>
        private CodeTypeMember GenSnipped(CodeTypeDelegate deleg)
        {
            CSharpCodeProvider prov = new CSharpCodeProvider();
            MemoryStream ms = new MemoryStream();
            StreamWriter sw = new StreamWriter(ms);
            prov.GenerateCodeFromMember(deleg, sw, new CodeGeneratorOptions());
            // Flush pushes the buffered text into the stream; without it the reader below could
            // get an empty or cut-off string.
            sw.Flush();
            // Rewind so the reader starts at the beginning of the generated text.
            ms.Seek(0, SeekOrigin.Begin);
            StreamReader sr = new StreamReader(ms);
            string code = sr.ReadToEnd();
            if (m_bInternal)
            {
                // The generator writes no access keyword for a NotPublic delegate, so "internal"
                // goes in front of the line that starts with "delegate", after any attribute lines.
                code = code.Insert(code.IndexOf("\ndelegate ") + 1, "internal ");
            }

            CodeSnippetTypeMember cur = new CodeSnippetTypeMember(code);
            return cur;
        }

        /// <summary>
        /// Get the report name of the delegate:
        /// declare&lt;delegateName&gt;&lt;VIRTUAL typeargs:@T&gt;
        /// </summary>
        public string GetFixName()
        {
            CASTType cur = new CASTType(m_decl.Orig_Name, null);
            cur.GenericArgs = m_decl.MakeVirtualArgs();
            if (cur.GenericArgs != null)
            {
                foreach (CASTType c in cur.GenericArgs)
                {
                    // Each virtual type argument gets an "@" prefix, so T appears as @T in the
                    // name, and its resolved element is cleared.
                    c.Name = "@" + c.Name;
                    c.ResolvedElement = null;
                }
            }
            cur.Resolved = true;
            return cur.GetReportName();
        }

        public CodeTypeDelegate Convert()
        {
            CodeTypeDelegate cdFunc = new CodeTypeDelegate ( GetFixName ());

            ProcessAttributes();
            cdFunc.TypeAttributes = m_ClassAttrs;
            // An INTERNAL declaration replaces the attributes from ProcessAttributes and flags
            // GenSnipped to rewrite the access text.
            if (m_decl.AccessModifier == EAccessModifier.INTERNAL)
            {
                cdFunc.TypeAttributes = TypeAttributes.NotPublic;
                m_bInternal = true;
            }

            cdFunc.IsClass = true;

            ProcessParameters(cdFunc.Parameters);

            // With no return type, CodeDom's default void return type stays in place.
            if (m_decl.ReturnType != null)
            {
                CASTType ret = m_decl.ReturnType;
                CodeTypeReference ctr = CASTTypeConverter.ConvertType ( ret, ret.Dimensions, ret.IsReference );
                cdFunc.ReturnType = ctr;
            }
            
            GenCustomAttributes(m_decl.Attributes, cdFunc.CustomAttributes);
            AddTypeParams (m_decl.GenericParams, cdFunc.TypeParameters);
            return cdFunc;
        }

        private void ProcessParameters(CodeParameterDeclarationExpressionCollection cdParms)
        {
            CodeParameterDeclarationExpression cdRelease;
            CodeParameterDeclarationExpression cdParm;

            foreach (CASTParameterDecl parm in m_decl.Parameters.Items)
            {
                cdParm = ProcessParameter(parm, out cdRelease);
                // A release parameter, when produced, is added directly before its own parameter,
                // which keeps the signature order.
                if (cdRelease != null)
                    cdParms.Add(cdRelease);
                cdParms.Add(cdParm);
            }
        }
        
    }
}
