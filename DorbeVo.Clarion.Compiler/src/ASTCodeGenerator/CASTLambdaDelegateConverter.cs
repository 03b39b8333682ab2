/*
 * Turns a Clarion lambda expression into a public method on a generated lambda class and returns a
 * CodeDOM expression that creates a delegate bound to that method. Convert first builds the
 * signature and parameters; captured parameters are also mirrored as lambda-class fields. It then
 * appends the base class's optional-parameter init statements, and after that the body. Only then
 * are the statements handed to ProcessLambdaClass along with the parent's lambda class, and the
 * method is added to that class. The delegate is bound through the variable named by
 * m_LambdaClassVar.
 */
namespace ClarionCompiler.ASTCodeGenerator
{
    using System;
    using System.CodeDom;
    using ClarionCompiler.AST;

    internal class CASTLambdaDelegateConverter : CASTMethodConverterBase
    {
        private CASTLambdaExpr m_exp;
        private CodeMemberMethod m_met;
        public static string m_LambdaClassVar = "__CLA_LambdaVar";

        public CASTLambdaDelegateConverter(CASTLambdaExpr exp) : base(EDeclType.DT_CLASS, null)
        {
            this.m_exp = exp;
        }

        public CodeExpression Convert()
        {
            this.m_met = new CodeMemberMethod();
            this.m_met.Name = this.GenUniqueName();
            this.m_met.Attributes = MemberAttributes.Public;
            CASTType rt = this.m_exp.ReturnType;
            if (rt != null)
            {
                // When the body is itself a lambda, this method returns a delegate, so the inner
                // lambda's OppositeType replaces the declared return type. Without any return type
                // the CodeDOM method keeps its default.
                if (this.m_exp.BodyExpr is CASTLambdaExpr)
                {
                    rt = ((CASTLambdaExpr) this.m_exp.BodyExpr).OppositeType;
                }
                this.m_met.ReturnType = CASTTypeConverter.ConvertType(rt, rt.Dimensions, rt.IsReference);
            }
            this.ProcessParameters();
            // These statements are placed after the captured-parameter copies and before every
            // body statement.
            if (this.m_scInitOptionalStatements != null)
            {
                foreach (CodeStatement statement in this.m_scInitOptionalStatements)
                {
                    this.m_met.Statements.Add(statement);
                }
            }
            this.ProcessBody();
            CodeTypeDeclaration decl = this.m_exp.ParentObject.GetLambdaClass();
            CASTMethodConverterBase.ProcessLambdaClass(this.m_exp.LambdaClass, this.m_met.Statements, decl, true, null);
            decl.Members.Add(this.m_met);
            CodeTypeReference type = CASTTypeConverter.ConvertType(this.m_exp.OppositeType);
            // The delegate type comes from the lambda's OppositeType, and the method is reached by
            // name through the lambda-class variable.
            CodeDelegateCreateExpression expression = new CodeDelegateCreateExpression(type, new CodeVariableReferenceExpression(m_LambdaClassVar), this.m_met.Name);
            return expression;
        }

        private void ProcessBody()
        {
            // Expression conversion writes helper statements into the static
            // m_collParentStatements, so it points at this method while the body is converted. It
            // must be restored afterwards, or later conversions would keep writing into this
            // lambda.
            CodeStatementCollection mCollParentStatements = CASTExprConverter.m_collParentStatements;
            CASTExprConverter.m_collParentStatements = this.m_met.Statements;
            CodeExpression expression = CASTExprConverter.Convert(this.m_exp.BodyExpr);
            // With no return type or a VOID one, the body becomes an expression statement followed
            // by a bare return; otherwise its value is returned.
            if ((this.m_exp.ReturnType != null) && (this.m_exp.ReturnType.InternalType != EClarType.VOID))
            {
                this.m_met.Statements.Add(new CodeMethodReturnStatement(expression));
            }
            else
            {
                this.m_met.Statements.Add(new CodeExpressionStatement(expression));
                this.m_met.Statements.Add(new CodeMethodReturnStatement());
            }
            CASTExprConverter.m_collParentStatements = mCollParentStatements;
        }

        private void ProcessParameters()
        {
            if (this.m_exp.ParametersExists)
            {
                CodeParameterDeclarationExpression expression;
                foreach (CASTParameterDecl decl in this.m_exp.Parameters.Items)
                {
                    CodeParameterDeclarationExpression expression2 = ProcessParameter(decl, out expression);
                    this.m_met.Parameters.Add(expression2);

                    // A captured parameter gets a public field of the same type and name on the
                    // lambda class. The field is assigned from the argument at method entry, so
                    // code that reads it through the lambda variable sees the passed value.
                    if (decl.IsCaptured)
                    {
                        CodeTypeDeclaration clarLambdaClass = this.m_exp.GetLambdaClass();
                        CodeMemberField field = new CodeMemberField(expression2.Type, expression2.Name);
                        field.Attributes = MemberAttributes.Public;
                        clarLambdaClass.Members.Add(field);
                        CodeAssignStatement statement = new CodeAssignStatement(new CodeFieldReferenceExpression(new CodeVariableReferenceExpression(m_LambdaClassVar), expression2.Name), new CodeArgumentReferenceExpression(expression2.Name));
                        this.m_met.Statements.Add(statement);

                    }
                }
            }
        }
    }
}
