/*
 * Turns an external Clarion procedure declaration into a C# extern method declaration. Convert
 * fills a CodeDOM method with the name, parameters, return type, modifiers and attributes. When
 * the declaration uses legacy DLL import, it also adds DllImport and custom string marshaler
 * attributes. GenSnipped then renders that method as C# text and reshapes it into a body-less
 * extern signature, which is returned as a raw snippet member.
 */
using System;
using System.CodeDom;
using System.Runtime.InteropServices;
using ClarionCompiler.AST;
using System.Diagnostics;

namespace ClarionCompiler.ASTCodeGenerator
{
    class CASTMethodExtConverter : CASTMethodConverterBase
    {
        #region Construction

        public CASTMethodExtConverter(EDeclType eDclTp, CASTProcedureDecl decl)
            : base( eDclTp, decl )
        {
        }

        #endregion

        #region Convert
        /// <summary>
        /// Returns a CodeSnippetTypeMember rather than the CodeMemberMethod, so the caller gets
        /// finished C# text that can no longer be changed through the CodeDOM method object.
        /// </summary>
        public CodeTypeMember Convert()
        {
            var metDecl = new CodeMemberMethod();
                    metDecl.Name = m_decl.Orig_Name;

            //Process class modifiers and attributes
            this.ProcessAttributes();

            //Process parameters
            this.ProcessParameters(metDecl.Parameters);

            //Set the return type
            if (m_decl.ReturnType != null)
            {
                CASTType type = m_decl.ReturnType;
                var returnType = CASTTypeConverter.ConvertType(type, type.Dimensions, type.IsReference);
                metDecl.ReturnType = returnType;

                // Only a CSTRING return value of a legacy DLL import gets the custom string
                // marshaler; other return types keep just the converted type.
                if (m_decl.ReturnType.InternalType != EClarType.VOID && m_decl.DllImportLegacy && m_decl.ReturnType.InternalType == EClarType.CSTRING)
                {
                    CodeAttributeDeclaration at = this.GenMarshalCStringAttr();
                    metDecl.ReturnTypeCustomAttributes.Add(at);
                }
            }

                    // Whatever ProcessAttributes stored in m_Attrs is replaced by Public here.
                    // Public has no Static bit, so the check below always adds Static and the
                    // method comes out public static.
                    m_Attrs = MemberAttributes.Public;

                    //Is it "static" ?
                    metDecl.Attributes = m_Attrs;
                    if ((m_Attrs & MemberAttributes.Static) != MemberAttributes.Static)
                    {
                        metDecl.Attributes |= MemberAttributes.Static;
                    }

            this.GenCustomAttribs(m_decl.Attributes, metDecl);

            // The module name is the positional argument. When an external name is set, it becomes
            // EntryPoint with ExactSpelling true, so the runtime looks up exactly that export
            // name.
            if (m_decl.DllImportLegacy)
            {
                var dllImp = new CodeAttributeDeclaration(new ClaCodeTypeReference("System.Runtime.InteropServices.DllImportAttribute"));
                dllImp.Arguments.Add(new CodeAttributeArgument(new CodePrimitiveExpression(m_decl.ExternalModule)));
                if (m_decl.ExtName != null)
                {
                    dllImp.Arguments.Add(new CodeAttributeArgument("EntryPoint", new CodePrimitiveExpression(m_decl.ExtName)));
                    dllImp.Arguments.Add(new CodeAttributeArgument("ExactSpelling", new CodePrimitiveExpression(true)));
                }

                metDecl.CustomAttributes.Add(dllImp);
            }

            CodeTypeMember code = this.GenSnipped(metDecl);
            return code;
        }

        /// <summary>
        /// Renders the method with the C# provider into memory and keeps only the text before the
        /// first "{", which holds the attributes and signature. It inserts "extern " before the
        /// first "static" and closes the result with ";". For example, "public static int F(int a)
        /// { }" becomes "public extern static int F(int a);".
        /// </summary>
        private CodeTypeMember GenSnipped(CodeMemberMethod metDecl)
        {
            var provider = new Microsoft.CSharp.CSharpCodeProvider();
            var stream = new System.IO.MemoryStream();
            var writer = new System.IO.StreamWriter(stream);

            provider.GenerateCodeFromMember(metDecl, writer, new System.CodeDom.Compiler.CodeGeneratorOptions());

            // The writer must be flushed before rewinding; otherwise its buffered text is not yet
            // in the stream and the reader would get a truncated or empty snippet.
            writer.Flush();
            stream.Seek(0, System.IO.SeekOrigin.Begin);

            System.IO.StreamReader reader = new System.IO.StreamReader(stream);
            var snippet = reader.ReadToEnd();

            var ndx = snippet.IndexOf("{");
            // If no "{" is found, the whole rendered text is kept.
            if (ndx != -1)
            {
                snippet = snippet.Remove(ndx);
            }

            ndx = snippet.IndexOf("static");
            if (ndx != -1)
            {
                snippet = snippet.Insert(ndx, "extern ");
            }

            snippet = snippet + ";";
            return new CodeSnippetTypeMember(snippet);
        }
        
        #endregion //Convert

        #region process
        /// <summary>
        /// Converts parameters in declaration order through ProcessParameter and appends them to
        /// cdParms. For legacy imports, each non-array parameter of the four Clarion string kinds
        /// also gets the custom string marshaler; array parameters are left without it.
        /// </summary>
        private void ProcessParameters(CodeParameterDeclarationExpressionCollection cdParms)
        {
            foreach (CASTParameterDecl parm in m_decl.Parameters.Items)
            {
                CodeParameterDeclarationExpression cdParm;
                var cp = this.ProcessParameter(parm, out cdParm);

                EClarType ct = parm.Type.InternalType;
                if (parm.Dimensions == 0 && m_decl.DllImportLegacy)
                {
                    switch (ct)
                    {
                        case EClarType.CLASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.ASTRING:
                            {
                                CodeAttributeDeclaration at = this.GenMarshalCStringAttr();
                                cp.CustomAttributes.Add(at);
                                break;
                            }
                    }
                }

                cdParms.Add(cp);
            }
        }

        /// <summary>
        /// Builds [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef =
        /// typeof(Clarion.ClaStringMarshaler))] as a new instance on each call, used both for
        /// string parameters and for the CSTRING return value.
        /// </summary>
        private CodeAttributeDeclaration GenMarshalCStringAttr()
        {
            var at = new CodeAttributeDeclaration(new ClaCodeTypeReference("System.Runtime.InteropServices.MarshalAs"));
            at.Arguments.Add(new CodeAttributeArgument(new CodeFieldReferenceExpression(new ClaCodeTypeReferenceExpression("System.Runtime.InteropServices.UnmanagedType"), "CustomMarshaler")));
            at.Arguments.Add(new CodeAttributeArgument("MarshalTypeRef", new CodeTypeOfExpression("Clarion.ClaStringMarshaler")));
            return at;
        }
        #endregion

    }
}
