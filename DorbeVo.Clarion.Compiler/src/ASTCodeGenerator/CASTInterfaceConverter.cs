/*
 * Builds a CodeDOM interface type from a parsed Clarion class declaration. Convert names the type
 * from the stripped original name, adds the parent as a base type, and reads m_ClassAttrs only
 * after ProcessAttributes has run. It then passes each nested declaration to a declaration
 * converter bound to the new type, and finally adds generic parameters and custom attributes.
 */
using System;
using System.CodeDom;
using ClarionCompiler.AST;

namespace ClarionCompiler.ASTCodeGenerator
{
  class CASTInterfaceConverter : CASTDeclarationConverterBase
  {
    public CASTInterfaceConverter(EDeclType eDclTp, CASTClassDecl decl)
      : base(eDclTp)
    {
      m_decl = decl;
    }

    public override CASTDeclaration GetDeclaration()
    {
      return m_decl;
    }

    public CodeTypeDeclaration Convert()
    {
      CodeTypeDeclaration cd = new CodeTypeDeclaration(CASTElement.GetStripName(m_decl.Orig_Name));

      ProcessAttributes();

      if (m_decl.Parent != null)
      {
        CodeTypeReference tp = CASTTypeConverter.ConvertType(m_decl.Parent);
        cd.BaseTypes.Add(tp);
      }

      cd.TypeAttributes = m_ClassAttrs;
      cd.IsInterface = true;

      // Members are added straight into cd through this converter, which is built with interface
      // declaration type and no other context.
      CASTDeclarationConverter px = new CASTDeclarationConverter(EDeclType.DT_INTERFACE,null,cd,null);
      if (m_decl.DeclarationsExists)
      {
        foreach (CASTDeclaration cdl in m_decl.Declarations.Items)
        {
          px.ApplyDeclaration(cdl);
        }
      }

      AddTypeParams(m_decl.GenericParams, cd.TypeParameters);
      GenCustomAttributes(m_decl.Attributes, cd.CustomAttributes, true);
      return cd;
    }

    private CASTClassDecl m_decl;

  }
}
