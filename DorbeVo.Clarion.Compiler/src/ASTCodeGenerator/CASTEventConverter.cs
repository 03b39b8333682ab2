/*
 * Turns an event declaration into a CodeDOM field, reusing the variable converter's processing for
 * its type, name, access and static flags.
 */
using System;
using ClarionCompiler.AST;
using System.CodeDom;
using System.Diagnostics;

namespace ClarionCompiler.ASTCodeGenerator
{
    class CASTEventConverter : CASTVariableConverter
    {
        public CASTEventConverter(EDeclType dt, CASTEventDecl decl)
            :base(dt, decl)
        {
        }

        //
        // Special convert function: it returns always a field
        //

        public CodeTypeMember Convert()
        {
            m_bField = true;
            InitFieldAttribute();
            Process();

            CodeMemberField cur = new CodeMemberField();
            // The event keyword rides in the type name so the emitted field reads as an event
            // declaration; "global::" makes the base type resolve from the root namespace.
            cur.Type = new CodeTypeReference("event global::" + m_Type.BaseType);
            // The reference is rebuilt from a name string, so the generic arguments must be copied
            // over or they would be lost.
            foreach (CodeTypeReference ctr in m_Type.TypeArguments)
                cur.Type.TypeArguments.Add(ctr);
            cur.Name = GetVarName();
            cur.Attributes = m_Attrs;
            if (IsStatic())
                cur.Attributes |= MemberAttributes.Static;
            GenCustomAttributes(m_vd.Attributes, cur.CustomAttributes);
            return cur;
        }
        
    }
}
