/*
 * Converts a parsed Clarion enum declaration into a CodeDOM enum type declaration. Convert first
 * lets the base class process attributes, which fills the class attributes given to the result. It
 * then names the type, copies the custom attributes and turns every enum item into an int field
 * whose initial value is the item's value, carrying over the item's comments and attributes.
 */
namespace ClarionCompiler.ASTCodeGenerator
{
    using System;
    using System.CodeDom;
    using ClarionCompiler.AST;

    internal class CASTEnumConverter : CASTDeclarationConverterBase
    {
        private CASTEnumDecl m_enum;

        public CASTEnumConverter(EDeclType tp, CASTEnumDecl decl) : base(tp)
        {
            this.m_enum = decl;
        }

        public CodeTypeDeclaration Convert()
        {
            base.ProcessAttributes();
            CodeTypeDeclaration enum1 = null;
            // A local enum gets a generated unique name, which is stored back on the declaration
            // in CodeGenName so other code can refer to the type by it. Other enums keep their
            // source name.
            if (base.m_eParentDeclType == EDeclType.DT_LOCAL)
            {
                string name = this.m_enum.GenUniqueName();
                this.m_enum.CodeGenName = name;
                enum1 = new CodeTypeDeclaration(name);
            }
            else
            {
                enum1 = new CodeTypeDeclaration(this.m_enum.Orig_Name);
            }
            CASTDeclarationConverterBase.GenCustomAttributes(this.m_enum.Attributes, enum1.CustomAttributes);
            enum1.IsEnum = true;
            enum1.TypeAttributes = base.m_ClassAttrs;
            foreach (CASTEnumItem item in this.m_enum.Items.Items)
            {
                CodeMemberField field1 = new CodeMemberField(typeof(int), item.Orig_Name) {
                    InitExpression = new CodePrimitiveExpression((int)item.Value)
                };
                CASTDeclarationConverter.ConvertComments(item.Comments, field1.Comments);
                CASTDeclarationConverterBase.GenCustomAttributes(item.Attributes, field1.CustomAttributes);
                enum1.Members.Add(field1);
            }
            return enum1;
        }

        public override CASTDeclaration GetDeclaration()
        {
            return this.m_enum;
        }
    }
}
