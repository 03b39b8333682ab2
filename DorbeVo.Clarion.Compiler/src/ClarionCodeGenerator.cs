using System;
using System.Globalization;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace ClarionCompiler
{
    public class ClarionCodeGenerator : CodeGenerator
    {
        const int MaxLineLength = 80;

        const GeneratorSupport LanguageSupport =
            GeneratorSupport.GotoStatements |
            GeneratorSupport.MultidimensionalArrays |
            GeneratorSupport.StaticConstructors | 
            GeneratorSupport.TryCatchStatements |
            GeneratorSupport.DeclareDelegates | 
            GeneratorSupport.MultipleInterfaceMembers | 
            GeneratorSupport.PublicStaticMembers | 
            GeneratorSupport.ComplexExpressions | 
            GeneratorSupport.PartialTypes;

        static string[] keywords = new string[]
        {
            "ACCEPT",
            "AND",
            "ASSERT",
            "BEGIN",
            "BREAK",
            "BY",
            "CASE",
            "CATCH",
            "CODE",
            "COMPILE",
            "CONST",
            "CYCLE",
            "DATA",
            "DO",
            "ELSE",
            "ELSIF",
            "END",
            "EXECUTE",
            "EXIT",
            "FALSE",
            "FINALLY",
            "FUNCTION",
            "GOTO",
            "IF",
            "INCLUDE",
            "LOOP",
            "MEMBER",
            "NEW",
            "NOT",
            "OF",
            "OMIT",
            "OR",
            "OROF",
            "PARENT",
            "PRAGMA",
            "PROCEDURE",
            "PROGRAM",
            "RAISE",
            "RETURN",
            "ROUTINE",
            "SECTION",
            "SELF",
            "THEN",
            "TIMES",
            "TO",
            "TRY",
            "TRUE",
            "UNTIL",
            "WHILE",
            "XOR",
            "AS",
            "CHECKED",
            "FALSE",
            "FOREACH",
            "GETTER",
            "INLINE",
            "IS",
            "NAMESPACE",
            "PARAMS",
            "REF",
            "SETTER",
            "SYNCLOCK",
            "THROW",
            "TRUE",
            "TRYAS",
            "TYPEOF",
            "UNCHECKED",
            "USING",
            "WHERE",
            "OUT",
            "YIELD",
            "FROM",
            "DEFAULTOF",
            "IN",
            "APPLICATION",
            "CLASS",
            "DETAIL",
            "FILE",
            "FOOTER",
            "FORM",
            "GROUP",
            "HEADER",
            "INTERFACE",
            "ITEM",
            "ITEMIZE",
            "JOIN",
            "MAP",
            "MENU",
            "MENUBAR",
            "MODULE",
            "OLE",
            "OPTION",
            "QUEUE",
            "RECORD",
            "REPORT",
            "SHEET",
            "TAB",
            "TOOLBAR",
            "VIEW",
            "WINDOW",
            "ENUM",
            "EVENT",
            "INDEXER",
            "PROPERTY",
            "STRUCT"
        };

        private string _className;

        protected override string NullToken
        {
            get { return @"NULL"; }
        }


        // In Clarion Single quote within a string is represented by double single quotes
        // All escape sequences are represented (specified) numerically as byte values
        // E.g. CR/LF is represented as '<13, 10>'
        protected string QuoteSnippetStringClaStyle(string value)
        {
            StringBuilder b = new StringBuilder(value.Length + 5);
            b.Append("'");
            for (int i = 0; i < value.Length; i++)
            {
                Int16 asciiValue = (Int16) value[i];
                switch (value[i])
                {
                    case '\r':
                        b.Append("<" + asciiValue.ToString() + ">");
                        break;
                    case '\t':
                        b.Append("<" + asciiValue.ToString() + ">");
                        break;
                    case '\n':
                        b.Append("<" + asciiValue.ToString() + ">");
                        break;
                    case '\"':
                        b.Append("<" + asciiValue.ToString() + ">");
                        break;
                    case '\'':
                        b.Append("''");
                        break;
                    case '<':
                        b.Append("<<");
                        break;
                    case '{':
                        b.Append("{{");
                        break;
                    case '\0':
                        b.Append("<0>");
                        break;
                    default:
                        b.Append(value[i]);
                        break;
                }
                if (i > 0 && (i % MaxLineLength) == 0)
                {
                    b.Append("\' & \'");
                }
            }
            b.Append("\'");
            return b.ToString();
        }

        protected override string QuoteSnippetString(string value)
        {
            return QuoteSnippetStringClaStyle(value);
        }

        protected override void OutputIdentifier(string ident)
        {
            Output.Write(CreateEscapedIdentifier(ident));
        }

        protected override void OutputType(CodeTypeReference typeRef)
        {
            Output.Write(GetTypeOutput(typeRef));
        }

        //
        // Generator Methods
        //
        protected override void GenerateArrayCreateExpression(CodeArrayCreateExpression e)
        {
            Output.Write("NEW ");

            CodeExpressionCollection initializers = e.Initializers;
            if (initializers.Count > 0)
            {
                OutputType(e.CreateType);
                if (e.CreateType.ArrayRank == 0)
                {
                    Output.Write("[]");
                }
                Output.Write(" {");

                ++Indent;
                OutputExpressionList(initializers, false);

                --Indent;
                Output.Write('}');
            }
            else
            {
                Output.Write(GetBaseTypeOutput(e.CreateType));
                Output.Write('[');
                if (e.SizeExpression != null)
                {
                    GenerateExpression(e.SizeExpression);
                }
                else
                {
                    Output.Write(e.Size);
                }
                Output.Write(']');
            }
        }

        protected override void GenerateBaseReferenceExpression(CodeBaseReferenceExpression e)
        {
            Output.Write("PARENT");
        }

        protected override void GenerateCastExpression(CodeCastExpression e)
        {
            Output.Write("((");
            GenerateExpression(e.Expression);
            Output.Write(" TRYAS ");
            OutputType(e.TargetType);
            Output.Write("))");
        }

        protected override void GenerateDelegateCreateExpression(CodeDelegateCreateExpression e)
        {
            GenerateExpression(e.TargetObject);
            Output.Write(".");
            OutputIdentifier(e.MethodName);
        }

        protected override void GenerateFieldReferenceExpression(
            CodeFieldReferenceExpression e)
        {
            if (e.TargetObject != null)
            {
                GenerateExpression(e.TargetObject);
                Output.Write(".");
            }
            else
            {
                Output.Write("SELF.");
            }
            OutputIdentifier(e.FieldName);
        }

        protected override void GenerateArgumentReferenceExpression(
            CodeArgumentReferenceExpression e)
        {
            OutputIdentifier(e.ParameterName);
        }

        protected override void GenerateVariableReferenceExpression(
            CodeVariableReferenceExpression e)
        {
            OutputIdentifier(e.VariableName);
        }

        protected override void GenerateDefaultValueExpression(CodeDefaultValueExpression e)
        {
            Output.Write("DEFAULTOF(");
            OutputType(e.Type);
            Output.Write(")");
        }

        protected override void GenerateIndexerExpression(CodeIndexerExpression e)
        {
            GenerateExpression(e.TargetObject);

            Output.Write("[");

            bool pass = true;
            foreach (CodeExpression indice in e.Indices)
            {
                if (pass)
                    pass = false;
                else
                    Output.Write(", ");
                GenerateExpression(indice);
            }

            Output.Write("]");
        }

        protected override void GenerateArrayIndexerExpression(CodeArrayIndexerExpression e)
        {
            GenerateExpression(e.TargetObject);

            Output.Write("[");

            bool pass = true;
            foreach (CodeExpression indice in e.Indices)
            {
                if (pass)
                    pass = false;
                else
                    Output.Write(", ");
                GenerateExpression(indice);
            }

            Output.Write("]");
        }

        protected override void GenerateSnippetExpression(CodeSnippetExpression e)
        {
            Output.Write(e.Value);
        }

        protected override void GenerateMethodInvokeExpression(
            CodeMethodInvokeExpression e)
        {
            GenerateMethodReferenceExpression(e.Method);
            Output.Write("(");
            OutputExpressionList(e.Parameters, false);
            Output.Write(")");
        }

        protected override void GenerateMethodReferenceExpression(
            CodeMethodReferenceExpression e)
        {
            if (e.TargetObject != null)
            {
                // if the targetObject is a BinaryOperator then we need to wrap the
                // expression in grouping parens. Basically anywhere anyone tries to
                // call a method on a primitive we need to wrap it in parens. Example would be: 
                // ("abc" + "def").Length, otherwise this would output "abc" + "def".Length
                // which is wrong.
                if (e.TargetObject is CodeBinaryOperatorExpression)
                {
                    Output.Write("(");
                    GenerateExpression(e.TargetObject);
                    Output.Write(")");
                }
                else
                {
                    GenerateExpression(e.TargetObject);
                }
                Output.Write(".");
            }
            OutputIdentifier(e.MethodName);
            if (e.TypeArguments.Count > 0)
            {
                Output.Write(GetTypeArgumentsOutput(e.TypeArguments));
            }
        }

        private string GetTypeArgumentsOutput(CodeTypeReferenceCollection typeArguments)
        {
            StringBuilder sb = new StringBuilder(128);
            GetTypeArgumentsOutput(typeArguments, 0, typeArguments.Count, sb);
            return sb.ToString();
        }

        protected override void GenerateEventReferenceExpression(
            CodeEventReferenceExpression e)
        {
            if (e.TargetObject != null)
            {
                GenerateExpression(e.TargetObject);
                Output.Write(".");
            }
            OutputIdentifier(e.EventName);
        }

        protected override void GenerateDelegateInvokeExpression(
            CodeDelegateInvokeExpression e)
        {
            if (e.TargetObject != null)
            {
                GenerateExpression(e.TargetObject);
            }

            Output.Write("(");
            OutputExpressionList(e.Parameters, false);
            Output.Write(")");
        }

        protected override void GenerateObjectCreateExpression(
            CodeObjectCreateExpression e)
        {
            Output.Write("NEW ");
            OutputType(e.CreateType);
            Output.Write("(");
            OutputExpressionList(e.Parameters, false);
            Output.Write(")");
        }

        protected override void GeneratePrimitiveExpression(CodePrimitiveExpression e)
        {
            if (e.Value is char)
            {
                GeneratePrimitiveChar((char)e.Value);
            }
            else
            {
                base.GeneratePrimitiveExpression(e);
            }
        }

        private void GeneratePrimitiveChar(char c)
        {
            Output.Write(QuoteSnippetStringClaStyle(c.ToString()));
        }

        protected override void GeneratePropertySetValueReferenceExpression(
            CodePropertySetValueReferenceExpression e)
        {
            Output.Write("VALUE");
        }

        protected override void GenerateThisReferenceExpression(
            CodeThisReferenceExpression e)
        {
            Output.Write("SELF");
        }

        protected override void GenerateExpressionStatement(
            CodeExpressionStatement e)
        {
            GenerateExpression(e.Expression);
            Output.WriteLine();
        }

        protected override void GenerateIterationStatement(
            CodeIterationStatement e)
        {
            GenerateStatement(e.InitStatement);
            Output.Write("LOOP ");
            if (e.TestExpression != null)
            {
                Output.Write("WHILE(");
                GenerateExpression(e.TestExpression);
                Output.Write(")");
            }

            Output.WriteLine();
            ++Indent;
            GenerateStatements(e.Statements);
            GenerateStatement(e.IncrementStatement);
            --Indent;
            Output.WriteLine("END");
        }

        protected override void GenerateThrowExceptionStatement(
            CodeThrowExceptionStatement e)
        {
            Output.WriteLine("");
            Output.Write("THROW");
            if (e.ToThrow != null)
            {
                Output.Write(" ");
                GenerateExpression(e.ToThrow);
            }
            Output.WriteLine();
        }

        protected override void GenerateComment(CodeComment e)
        {
            string commentStr = e.Text;

            if (e.DocComment)
            {
                Output.Write("!!! ");
                commentStr = commentStr.Replace("\n", "\n!!! ");
            }
            else
            {
                Output.Write("! ");
                commentStr = commentStr.Replace("\n", "\n! ");
            }

            Output.WriteLine(commentStr);
        }

        protected override void GenerateMethodReturnStatement(
            CodeMethodReturnStatement e)
        {
            Output.Write("RETURN");
            if (e.Expression != null)
            {
                Output.Write(" ");
                GenerateExpression(e.Expression);
            }
            Output.WriteLine();
        }

        protected override void GenerateConditionStatement(CodeConditionStatement e)
        {
            Output.Write("IF ");
            GenerateExpression(e.Condition);
            Output.WriteLine(string.Empty);
            ++Indent;
            GenerateStatements(e.TrueStatements);
            --Indent;
            CodeStatementCollection falseStatements = e.FalseStatements;
            if (falseStatements.Count > 0)
            {
                Output.Write("ELSE");
                Output.WriteLine(string.Empty);
                ++Indent;
                GenerateStatements(e.FalseStatements);
                --Indent;
            }
            Output.WriteLine("END");
        }

        protected override void GenerateTryCatchFinallyStatement(CodeTryCatchFinallyStatement e)
        {
            Output.Write("TRY");
            Output.WriteLine(string.Empty);
            ++Indent;
            GenerateStatements(e.TryStatements);
            --Indent;
            CodeCatchClauseCollection catches = e.CatchClauses;
            if (catches.Count > 0)
            {
                IEnumerator clauses = catches.GetEnumerator();
                while (clauses.MoveNext())
                {
                    Output.WriteLine(string.Empty);
                    CodeCatchClause clause = (CodeCatchClause)clauses.Current;
                    Output.Write("CATCH (");
                    OutputType(clause.CatchExceptionType);
                    Output.Write(" ");
                    OutputIdentifier(clause.LocalName);
                    Output.Write(")");
                    Output.WriteLine(string.Empty);
                    ++Indent;
                    GenerateStatements(clause.Statements);
                    --Indent;
                }
            }

            CodeStatementCollection finallyStatements = e.FinallyStatements;
            if (finallyStatements.Count > 0)
            {
                Output.WriteLine(string.Empty);
                Output.Write("FINALLY");
                Output.WriteLine(string.Empty);
                ++Indent;
                GenerateStatements(finallyStatements);
                --Indent;
            }
            Output.WriteLine("END");
        }

        protected override void GenerateAssignStatement(
            CodeAssignStatement e)
        {
            GenerateExpression(e.Left);
            Output.Write(" = ");
            GenerateExpression(e.Right);
            Output.WriteLine();
        }

        protected override void GenerateAttachEventStatement(CodeAttachEventStatement e)
        {
            GenerateEventReferenceExpression(e.Event);
            Output.Write(" += ");

            // "If the variable is a delegate declaration then
            // the address operator is not needed" [Clarion]
            if (e.Listener is CodeObjectCreateExpression)
            {
                CodeObjectCreateExpression coce = (CodeObjectCreateExpression)e.Listener;
                if (coce.Parameters[0] is CodeMethodReferenceExpression)
                {
                    GenerateExpression(coce.Parameters[0]);
                }
                else
                {
                    GenerateExpression(e.Listener);
                }
            }
            else
            {
                GenerateExpression(e.Listener);
            }
            
            Output.WriteLine();
        }

        protected override void GenerateRemoveEventStatement(CodeRemoveEventStatement e)
        {
            GenerateEventReferenceExpression(e.Event);
            Output.Write(" -= ");
            GenerateExpression(e.Listener);
            Output.WriteLine();
        }

        protected override void GenerateSnippetStatement(
            CodeSnippetStatement e)
        {
            Output.WriteLine(e.Value);
        }

        protected override void GenerateGotoStatement(CodeGotoStatement e)
        {
            Output.Write("GOTO ");
            Output.Write(e.Label);
            Output.WriteLine();
        }

        protected override void GenerateLabeledStatement(
            CodeLabeledStatement e)
        {
            OutputLabel(e.Label);

            if (e.Statement != null)
            {
                GenerateStatement(e.Statement);
            }
        }

        protected override void GenerateVariableDeclarationStatement(CodeVariableDeclarationStatement e)
        {
            OutputLabelVariable(e.Name);
            OutputDeclarationType(e.Type);
            Output.WriteLine();
        }

        protected override void GenerateLinePragmaStart(CodeLinePragma e)
        {
            Output.WriteLine(string.Empty);
            Output.Write(" PRAGMA('line(");
            Output.Write(e.LineNumber);
            if (e.FileName != null && e.FileName.Length > 0)
            {
                Output.Write(",");
                Output.Write(e.FileName);
            }
            Output.Write(")')");
            Output.WriteLine(string.Empty);
        }

        protected override void GenerateLinePragmaEnd(CodeLinePragma e)
        {
            Output.WriteLine();
            Output.WriteLine(" PRAGMA('line(default)')");
            Output.WriteLine();
            Output.WriteLine(@" PRAGMA('line(hidden)')");
        }

        private void OutputLabel(string lbl)
        {
            int tempIndent = Indent;
            Indent = 0;
            Output.Write(lbl);
            Indent = tempIndent;
        }

        private void OutputLabel(string lbl, int padding)
        {
            int tempIndent = Indent;
            Indent = 0;
            Output.Write(CreateEscapedIdentifier(lbl));
            if (padding > 0)
            {
                Output.Write(new string(' ', padding));
            }
            Indent = tempIndent;
        }

        private void OutputLabelMember(string lbl)
        {
            OutputLabel(lbl, MemberPadding - lbl.Length);
        }

        private void OutputLabelVariable(string lbl)
        {
            OutputLabel(lbl, VariablePadding - lbl.Length);
        }

        protected override void GenerateEvent(CodeMemberEvent e, CodeTypeDeclaration c)
        {
            if (IsCurrentDelegate || IsCurrentEnum)
            {
                return;
            }
            if (e.CustomAttributes.Count > 0)
            {
                GenerateAttributes(e.CustomAttributes);
            }

            string name = e.Name;

            OutputLabel(name);
            Output.Write(" EVENT, ");
            OutputType(e.Type);

            if (e.PrivateImplementationType == null)
            {
                OutputMemberAccessModifier(e.Attributes);
            }
        }

        private void OutputDeclarationType(CodeTypeReference refTp)
        {
            Output.Write(" ");
            if (refTp.ArrayRank == 0 && refTp.BaseType.Length != 0)
            {
                OutputType(refTp);
            }
            else
            {
                OutputType(refTp);
            }
        }

        protected override void GenerateField(CodeMemberField e)
        {
            if (IsCurrentDelegate || IsCurrentInterface)
            {
                return;
            }
            if (e.CustomAttributes.Count > 0)
            {
                GenerateAttributes(e.CustomAttributes);
            }

            OutputLabelMember(e.Name);

            if (IsCurrentEnum)
            {
                // Clarion ENUM item
                Output.Write("   ITEM");
                if (e.InitExpression != null)
                {
                    Output.Write("(");
                    GenerateExpression(e.InitExpression);
                    Output.Write(")");
                }
            }
            else
            {
                // normal member variable or parameter
                OutputDeclarationType(e.Type);
                OutputMemberAccessModifier(e.Attributes);
                OutputVTableModifier(e.Attributes);
                OutputFieldScopeModifier(e.Attributes);
            }
        }

        protected override void GenerateSnippetMember(CodeSnippetTypeMember e)
        {
            if (_className == null || UseInLineCode())
            {
                Output.Write(e.Text);
                return;
            }
            /*
             * We want to map any snippets that look like
             *  <DATA>     SomeDataCode   </DATA>
             *  <CODE>     SomeMethodCode   </CODE>
             *  <CODE>     SomeMethodCode1   </CODE>
             *  <DATA>     SomeStaticDataCode   </DATA>
             * 
             * and turn that code into the correct formatted code for the class.
             */
            /*
             * Check the code:
             * 1) templatized code of '%ClassName'.  We should replace this text with the class name
             * 2) data code within <DATA> tags
             * 3) method code within <CODE> tags
             */
            int ParseState = 0;
            const String TagDelimiter = "(?'Tag'DATA|CODE)";
            const String OpenTag = @"(?'OpenTag'<" + TagDelimiter + @"\s*>)";
            const String CloseTag = @"(?'CloseTag'</" + TagDelimiter + @"\s*>)";
            const String Whitespace = @"(?'WhiteSpace'\s+)";
            // a '<' or '>' that does not open a DATA/CODE tag is text (comparisons such as a < b or a <> b)
            const String TextChar = @"([^<\s]|<(?!/?(DATA|CODE)\s*>))";
            const String Text = @"(?'Text'" + TextChar + "(" + Whitespace + TextChar + "|" + TextChar + ")*)";
            const String Rex = OpenTag + "|" + CloseTag + "|" + Text + "|" + Whitespace;

            string dumbText1 = Regex.Replace(e.Text, "%ClassName", _className, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);

            Regex r = new Regex(Rex, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
            int pos = 0;
            Match m;
            for (m = r.Match(dumbText1, pos); m.Success; m = m.NextMatch())
            {
                if (m.Index != pos)
                {
                    throw new SnippetMemberParsingException("unmatched text found.", pos, dumbText1);
                }
                pos = m.Index + m.Length;
                if (m.Groups["Text"].Success)
                {
                    switch (ParseState)
                    {
                        case 0:  /* text outside of any tag */
                            {
                                Output.Write(m.Groups["Text"].Value);
                                break;
                            }
                        case 1:  /* data */
                            {
                                Output.Write(m.Groups["Text"].Value);

                                break;
                            }
                        case 2:  /* code */
                            {
                                // For a code Statement we want to add it to the Statements object.
                                // we can do this by create Snippets and adding it to that
                                m_arrMethodDefs.Add(
                                new Object[2] { new CodeSnippetStatement(m.Groups["Text"].Value), null }
                                );
                                break;
                            }
                    }
                    continue;
                }
                if (m.Groups["OpenTag"].Success)
                {
                    if (ParseState == 0)
                    {
                        if (String.Compare(m.Groups["Tag"].Value, "DATA", true) == 0)
                        {
                            ParseState = 1;
                        }
                        else if (String.Compare(m.Groups["Tag"].Value, "CODE", true) == 0)
                        {
                            ParseState = 2;
                        }
                        else
                        {
                            ParseState = 0;
                        }
                    }
                    continue;
                }
                if (m.Groups["CloseTag"].Success)
                {
                    if (ParseState != 0)
                    {
                        ParseState = 0;
                    }
                    else
                    {
                        if (ParseState == 2)
                        {
                            throw new SnippetMemberParsingException("unmatched closing tag '" + m.Groups["Tag"].Value + "'. Should match 'CODE'.", m.Index, dumbText1);
                        }
                        else
                        {
                            throw new SnippetMemberParsingException("unmatched closing tag '" + m.Groups["Tag"].Value + "'. Should match 'DATA'.", m.Index, dumbText1);
                        }
                    }
                    continue;
                }
            }
        }

        protected override void GenerateParameterDeclarationExpression(CodeParameterDeclarationExpression e)
        {
            if (e.CustomAttributes.Count > 0)
            {
                GenerateAttributes(e.CustomAttributes, null, true);
            }
            if (e.Direction == FieldDirection.Ref)
            {
                Output.Write("REF ");
            }
            if (e.Direction == FieldDirection.Out)
            {
                Output.Write("OUT ");
            }
            OutputType(e.Type);
            Output.Write(" ");
            OutputIdentifier(e.Name);
        }

        protected override void GenerateEntryPointMethod(
            CodeEntryPointMethod e, CodeTypeDeclaration c)
        {
            // hack to get a Main Program Entry point in the code.
            e.Name = "Main";

            GenerateMethod(e, c);
        }

        protected override void OutputParameters(
            CodeParameterDeclarationExpressionCollection parameters)
        {
            bool pass = true;
            bool even = parameters.Count > 15;// Hack to ensure very long lists can scan
            if (even)
            {
                Indent += 3;
            }

            foreach (CodeParameterDeclarationExpression current in parameters)
            {

                if (pass)
                    pass = false;
                else
                    Output.Write(", ");

                if (even)
                {
                    ContinueOnNewLine(" |");
                }

                GenerateExpression(current);
            }
            if (even)
            {
                Indent -= 3;
            }
        }

        private void OutputReturnType(CodeTypeReference refTp)
        {
            if (refTp.BaseType == "System.Void")
                return;

            Output.Write(", ");
            OutputType(refTp);
        }

        private void VarDeclMoveHack(CodeStatementCollection body, CodeStatementCollection data)
        {
            VariablePadding = -1; // calculate variable padding here

            if (body == null) return;
            for (int len = body.Count, i = 0; i < len; ++i)
            {
                CodeStatement stmt = body[i];
                if (stmt is CodeVariableDeclarationStatement)
                {
                    body[i] = SplitVarDecl(stmt, data);
                }
                else if (stmt is CodeIterationStatement)
                {
                    CodeIterationStatement iter = (CodeIterationStatement)stmt;
                    if (iter.InitStatement is CodeVariableDeclarationStatement)
                    {
                        iter.InitStatement = SplitVarDecl(iter.InitStatement, data);
                    }
                    VarDeclMoveHack(iter.Statements, data);
                }
                else if (stmt is CodeTryCatchFinallyStatement)
                {
                    CodeTryCatchFinallyStatement tries = (CodeTryCatchFinallyStatement)stmt;
                    VarDeclMoveHack(tries.TryStatements, data);
                    VarDeclMoveHack(tries.FinallyStatements, data);
                    foreach (CodeCatchClause clause in tries.CatchClauses)
                    {
                        VarDeclMoveHack(clause.Statements, data);
                    }
                }
                else if (stmt is CodeConditionStatement)
                {
                    CodeConditionStatement condition = (CodeConditionStatement)stmt;
                    VarDeclMoveHack(condition.TrueStatements, data);
                    VarDeclMoveHack(condition.FalseStatements, data);
                }
            }
        }

        private CodeStatement SplitVarDecl(CodeStatement stmt, CodeStatementCollection data)
        {
            CodeVariableDeclarationStatement decl = (CodeVariableDeclarationStatement)stmt;
            CodeStatement assign;
            if (decl.InitExpression == null)
            {
                assign = new CodeCommentStatement("Declaration of " + decl.Name + " moved to data section");
            }
            else
            {
                assign = new CodeAssignStatement(new CodeVariableReferenceExpression(decl.Name), decl.InitExpression);
            }

            // Clarion method bodies cannot have variable declarations, we must move them all to data
            // section and keep method body as assignment only
            // used to calculate the left-hand padding of code output
            if (decl.Name.Length > VariablePadding)
            {
                VariablePadding = decl.Name.Length;
            }

            data.Add(decl);
            return assign;
        }

        protected override void GenerateMethod(CodeMemberMethod e, CodeTypeDeclaration c)
        {
            // Only classes, structs and interfaces can have methods.
            if (!IsCurrentClass && !IsCurrentStruct && !IsCurrentInterface)
            {
                return;
            }

            GenerateMethodAux(e, c, false);
        }
        protected void GenerateMethodAux(CodeMemberMethod e, CodeTypeDeclaration c, bool bBody)
        {
            if (!UseInLineCode() && !bBody && !c.IsInterface)
            {
                /* Register the method body for later output (GenerateCompileUnitEnd); an interface method has none */
                this.m_arrMethodDefs.Add(new Object[2] { e, c });
            }
            if (e.CustomAttributes.Count > 0)
            {
                GenerateAttributes(e.CustomAttributes);
            }

            string name = string.Empty;
            if (bBody)
                name += c.Name + ".";

            if (e.PrivateImplementationType != null)
            {
                CodeTypeReference refType = e.PrivateImplementationType;

                // Truncate namespace prefix, if any
                // Necessary because GetTypeOutput
                // can create array notation
                string baseType = refType.BaseType;
                int lastDot = baseType.LastIndexOf('.');
                if (lastDot != -1)
                {
                    baseType = baseType.Substring(lastDot + 1);
                }
                refType.BaseType = baseType;

                name += GetTypeOutput(refType) + ".";
            }
            name += e.Name;
            if (!bBody)
            {
                OutputLabelMember(name);
            }
            else
            {
                OutputLabel(name);
            }
            Output.Write(" PROCEDURE");

            if (!bBody)
            {
                OutputTypeParameters(e.TypeParameters);
            }

            Output.Write("(");

            OutputParameters(e.Parameters);

            Output.Write(")");

            if (!bBody)
            {
                OutputTypeParameterConstraints(e.TypeParameters);

                OutputReturnType(e.ReturnType);

                if (!IsCurrentInterface)
                {
                    if (e.PrivateImplementationType == null)
                    {
                        OutputMemberAccessModifier(e.Attributes);
                        OutputVTableModifier(e.Attributes);
                        OutputMemberScopeModifier(e.Attributes);
                    }
                }
                else
                {
                    OutputVTableModifier(e.Attributes);
                }
            }

            if (!c.IsInterface)
            {
                if (UseInLineCode() || bBody)
                {
                    CodeStatementCollection declarations = new CodeStatementCollection();

                    VarDeclMoveHack(e.Statements, declarations);

                    ++Indent;
                    if (UseInLineCode())
                    {
                        Output.WriteLine(string.Empty);
                        Output.WriteLine("INLINE");
                    }
                    else
                    {
                        Output.WriteLine();
                    }

                    GenerateStatements(declarations);

                    if (UseInLineCode())
                    {
                        Output.Write("CODE");
                    }
                    else
                    {
                        OutputLabel(" CODE");
                    }

                    Output.WriteLine();

                    GenerateStatements(e.Statements);
                    Output.WriteLine(string.Empty);

                    if (UseInLineCode())
                    {
                        Output.WriteLine("END");
                    }

                    --Indent;

                }
            }
        }

        protected override void OutputMemberAccessModifier(
            System.CodeDom.MemberAttributes attributes)
        {
            MemberAttributes access = (attributes & MemberAttributes.AccessMask);

            switch (access)
            {
                case MemberAttributes.Assembly:
                    Output.Write(",INTERNAL");
                    break;
                case MemberAttributes.FamilyAndAssembly:
                    Output.Write(",INTERNAL");
                    break;
                case MemberAttributes.Family:
                    Output.Write(",PROTECTED");
                    break;
                case MemberAttributes.FamilyOrAssembly:
                    Output.Write(",PROTECTED");
                    break;
                case MemberAttributes.Private:
                    Output.Write(",PRIVATE");
                    break;
                case MemberAttributes.Public:
                    Output.Write(",PUBLIC");
                    break;
            }
        }

        protected override void GenerateProperty(CodeMemberProperty e, CodeTypeDeclaration c)
        {
            // Only classes, structs and interfaces can have properties.
            if (!IsCurrentClass && !IsCurrentStruct && !IsCurrentInterface)
            {
                return;
            }

            if (e.CustomAttributes.Count > 0)
            {
                GenerateAttributes(e.CustomAttributes);
            }

            GeneratePropertyAux(e, c, false);

        }

        protected void GeneratePropertyAux(CodeMemberProperty e, CodeTypeDeclaration c, bool bBody)
        {

            if (!UseInLineCode() && !bBody)
            {
                /* Register the method body for later output (GenerateCompileUnitEnd) */
                this.m_arrMethodDefs.Add(new Object[2] { e, c });
            }
            if (!bBody)
            {
                if (e.Parameters.Count > 0 && String.Compare(e.Name, "Item", true, CultureInfo.InvariantCulture) == 0)
                {
                    Output.Write("INDEXER(");
                    OutputParameters(e.Parameters);
                    Output.Write("),");
                }
                else
                {
                    OutputLabelMember(e.Name);
                    Output.Write(" PROPERTY,");
                }
                Output.Write(" ");
                OutputType(e.Type);

                if (!IsCurrentInterface)
                {
                    if (e.PrivateImplementationType == null)
                    {
                        OutputMemberAccessModifier(e.Attributes);
                        OutputVTableModifier(e.Attributes);
                        OutputMemberScopeModifier(e.Attributes);
                    }
                }
                else
                {
                    OutputVTableModifier(e.Attributes);
                }

                if (e.HasGet && !e.HasSet)
                {
                    Output.Write(",GETONLY");
                }

                if (!e.HasGet && e.HasSet)
                {
                    Output.Write(",SETONLY");
                }
                Output.Write(" ");
            }

            if (UseInLineCode())
            {
                ++Indent;
                Output.WriteLine(string.Empty);
                Output.WriteLine("INLINE");
            }

            if (UseInLineCode() || bBody)
            {
                if (e.HasGet && !c.IsInterface)
                {
                    CodeStatementCollection declarations = new CodeStatementCollection();

                    string prcname;
                    if (!UseInLineCode())
                    {
                        prcname = c.Name + "." + "GET_" + e.Name;
                        OutputLabel(prcname);
                        Output.Write(" PROCEDURE");
                        // Procedure parameters
                        Output.Write("( ");
                        OutputParameters(e.Parameters);
                        Output.Write(")");
                    }
                    else
                    {
                        Output.WriteLine("GETTER");
                    }

                    VarDeclMoveHack(e.GetStatements, declarations);

                    Output.WriteLine();
                    GenerateStatements(declarations);

                    Output.WriteLine(" CODE");
                    ++Indent;
                    GenerateStatements(e.GetStatements);
                    --Indent;
                }

                if (e.HasSet && !c.IsInterface)
                {
                    CodeStatementCollection declarations = new CodeStatementCollection();

                    string prcname;
                    if (!UseInLineCode())
                    {
                        prcname = c.Name + "." + "SET_" + e.Name;
                        OutputLabel(prcname);
                        Output.Write(" PROCEDURE");

                        Output.Write("( ");
                        /* Clarion Property Setters don't have a return type, rather it is implied to be the type
                         * of the property.
                         * 
                         * Hence its assignment is modelled by a method with the first parameter being the 
                         * property type and name "value". This emulation is automatic.
                         */
                        OutputParameters(e.Parameters);
                        if (e.Parameters.Count > 0)
                        {
                            Output.Write(",");
                        }
                        OutputType(e.Type);
                        Output.Write(" value");
                        Output.Write(")");
                    }
                    else
                    {
                        Output.WriteLine("SETTER");
                    }

                    VarDeclMoveHack(e.SetStatements, declarations);

                    Output.WriteLine();
                    GenerateStatements(declarations);

                    Output.WriteLine(" CODE");
                    ++Indent;
                    GenerateStatements(e.SetStatements);
                    --Indent;
                }
            }

            if (UseInLineCode())
            {
                Output.WriteLine(" END");
                Indent--;
            }
        }

        protected override void GenerateSingleFloatValue(float s)
        {
            Output.Write(s.ToString(CultureInfo.InvariantCulture));
        }

        protected override void GenerateDecimalValue(decimal d)
        {
            Output.Write(d.ToString(CultureInfo.InvariantCulture));
        }

        private void OutputVTableModifier(MemberAttributes attributes)
        {
            // Clarion doesn't have Virtual table support
        }

        protected override void OutputMemberScopeModifier(MemberAttributes attributes)
        {
            MemberAttributes scope = (attributes & MemberAttributes.ScopeMask);
            switch (scope)
            {
                case MemberAttributes.Abstract:
                    Output.Write(",VIRTUAL");
                    break;
                case MemberAttributes.Final:
                    // Clarion doesn't seem to have a Final usable by the programmer. 
                    Output.Write(String.Empty);
                    break;
                case MemberAttributes.Static:
                    Output.Write(",STATIC");
                    break;
                case MemberAttributes.Override:
                    Output.Write(",DERIVED");
                    break;
                default:
                    switch (attributes & MemberAttributes.AccessMask)
                    {
                        case MemberAttributes.Family:
                            Output.Write(",VIRTUAL");
                            break;
                        case MemberAttributes.Public:
                            Output.Write(",VIRTUAL");
                            break;
                    }
                    break;
            }
        }

        protected override void OutputFieldScopeModifier(MemberAttributes attributes)
        {
            switch (attributes & MemberAttributes.ScopeMask)
            {
                case MemberAttributes.Static:
                    Output.Write(",STATIC");
                    break;
            }
        }

        protected override void GeneratePropertyReferenceExpression(CodePropertyReferenceExpression e)
        {
            if (e.TargetObject != null)
            {
                GenerateExpression(e.TargetObject);
                Output.Write(".");
            }

            OutputIdentifier(e.PropertyName);
        }

        protected override void GenerateConstructor(CodeConstructor e, CodeTypeDeclaration c)
        {
            //Only classes and structs can have constructors.
            if (!IsCurrentClass && !IsCurrentStruct)
            {
                return;
            }

            GenerateConstructorAux(e, c, false);
        }

        protected void GenerateConstructorAux(CodeConstructor e, CodeTypeDeclaration c, bool bBody)
        {
            if (!UseInLineCode() && !bBody)
            {
                /* Register the method body for later output (GenerateCompileUnitEnd) */
                this.m_arrMethodDefs.Add(new Object[2] { e, c });
            }
            if (e.CustomAttributes.Count > 0)
            {
                GenerateAttributes(e.CustomAttributes);
            }

            string lbl = String.Empty;
            if (bBody)
                lbl += c.Name + ".";

            lbl += "CONSTRUCT";
            if (!bBody)
            {
                OutputLabelMember(lbl);
            }
            else
            {
                OutputLabel(lbl);
            }
            Output.Write(" PROCEDURE");

            Output.Write("(");
            this.OutputParameters(e.Parameters);
            Output.Write(")");

            if (UseInLineCode() || !bBody)
            {
                OutputMemberAccessModifier(e.Attributes);
                switch (e.Attributes & MemberAttributes.AccessMask)
                {
                    case MemberAttributes.Family:
                        e.Attributes = e.Attributes ^ MemberAttributes.Family;
                        break;
                    case MemberAttributes.Public:
                        e.Attributes = e.Attributes ^ MemberAttributes.Public;
                        break;
                }

                OutputMemberScopeModifier(e.Attributes);
            }
            if (UseInLineCode() || bBody)
            {
                CodeExpressionCollection baseC = e.BaseConstructorArgs;
                CodeStatementCollection declarations = new CodeStatementCollection();

                VarDeclMoveHack(e.Statements, declarations);

                ++Indent;
                if (UseInLineCode())
                {
                    Output.WriteLine(string.Empty);
                    Output.WriteLine("INLINE");
                }
                else
                {
                    Output.WriteLine();
                }

                GenerateStatements(declarations);
                //Clarion methods must have all declarations within the data sections

                if (UseInLineCode())
                {
                    Output.Write("CODE");
                }
                else
                {
                    OutputLabel(" CODE");
                }

                Output.WriteLine();

                // Call the parent constructor with the base arguments
                if (baseC.Count > 0)
                {
                    Output.Write("PARENT.CONSTRUCT(");
                    OutputExpressionList(baseC, false);
                    Output.Write(")");
                    Output.WriteLine();
                }

                if (e.ChainedConstructorArgs.Count > 0)
                {
                    Output.Write("SELF.CONSTRUCT(");
                    OutputExpressionList(e.ChainedConstructorArgs, false);
                    Output.Write(")");
                    Output.WriteLine();
                }

                GenerateStatements(e.Statements);

                if (UseInLineCode())
                {
                    Output.WriteLine("END");
                }
                --Indent;
            }
        }

        protected override void GenerateTypeConstructor(CodeTypeConstructor e)
        {
            Output.WriteLine("!!Type constructors not supported");
        }

        private void OutputTypeParameters(CodeTypeParameterCollection typeParameters)
        {
            if (typeParameters.Count > 0)
            {
                Output.Write('<');
                bool pass = true;
                for (int j = 0; j < typeParameters.Count; j++)
                {
                    if (pass)
                        pass = false;
                    else
                        Output.Write(", ");

                    if (typeParameters[j].CustomAttributes.Count > 0)
                    {
                        GenerateAttributes(typeParameters[j].CustomAttributes, null, true);
                        Output.Write(' ');
                    }

                    Output.Write(typeParameters[j].Name);
                }
                Output.Write('>');
            }
        }

        private void OutputTypeParameterConstraints(CodeTypeParameterCollection typeParameters)
        {
            if (typeParameters.Count > 0)
            {
                for (int i = 0; i < typeParameters.Count; i++)
                {
                    bool firstPass = true;
                    if (typeParameters[i].Constraints.Count > 0)
                    {
                        foreach (CodeTypeReference constraint in typeParameters[i].Constraints)
                        {
                            if (firstPass)
                            {
                                Output.Write(" WHERE(");
                                Output.Write(typeParameters[i].Name);
                                Output.Write(" = ");
                                firstPass = false;
                            }
                            else
                            {
                                Output.Write(", ");
                            }
                            OutputType(constraint);
                        }
                    }
                    if (typeParameters[i].HasConstructorConstraint)
                    {
                        if (firstPass)
                        {
                            Output.Write(" WHERE( ");
                            Output.Write(typeParameters[i].Name);
                            Output.Write(" = NEW");
                            firstPass = false;
                        }
                        else
                        {
                            Output.Write(", NEW");
                        }
                    }
                    if (!firstPass)
                    {
                        Output.Write(" )");
                    }
                }
            }
        }

        protected override void GenerateTypeStart(CodeTypeDeclaration e)
        {
            InitUseInLineCode();

            if (e.CustomAttributes.Count > 0)
            {
                GenerateAttributes(e.CustomAttributes);
            }

            if (IsCurrentDelegate)
            {
                CodeTypeDelegate del = (CodeTypeDelegate)e;
                OutputLabel(e.Name);
                Output.Write(" PROCEDURE");
                Output.Write('(');
                this.OutputParameters(del.Parameters);
                Output.Write(")");
                this.OutputReturnType(del.ReturnType);
                Output.WriteLine(",TYPE");
            }
            else
            {
                OutputLabel(e.Name);
                OutputTypeType(e);
                OutputTypeParameters(e.TypeParameters);

                // Generate Class inheritance and interface inheritance as a list of extends parameters
                // to the class definition.
                bool pass = true;
                if (e.BaseTypes.Count == 0)
                {
                    OutputTypeParameterConstraints(e.TypeParameters);
                }

                // Base Type (First in list generates with PARENT) 

                // Get the parent object and parameters
                foreach (CodeTypeReference type in e.BaseTypes)
                {
                    if (pass)
                    {
                        Output.Write("(");
                        OutputType(type);
                        Output.Write(")");
                        OutputTypeParameterConstraints(e.TypeParameters);
                        pass = false;
                    }
                    else
                    {
                        Output.Write(",IMPLEMENTS(");
                        OutputType(type);
                        Output.Write(")");
                    }
                }

                if (e.IsClass)
                {
                    if (!UseClarionClass())
                    {
                        Output.Write(",NETCLASS");
                    }
                    _className = e.Name;
                }
                else
                {
                    _className = null;
                }

                if (e.IsPartial)
                {
                    Output.Write(",PARTIAL");
                }

                //Now generate Access Modifiers
                OutputTypeAttributes(e);
                Indent++;
            }
        }

        private void TypeReorderMembers(CodeTypeDeclaration e)
        {
            MemberPadding = -1;
            // Reorder the members so all Methods and Properties occur at the end of the list
            CodeTypeMemberCollection Members = e.Members;
            CodeTypeMember[] tmp = new CodeTypeMember[Members.Count];
            Members.CopyTo(tmp, 0);
            Members.Clear();
            foreach (CodeTypeMember mbr in tmp)
            {
                if (mbr.Name.Length > MemberPadding)
                {
                    MemberPadding = mbr.Name.Length;
                }
                if (mbr is CodeMemberProperty || mbr is CodeMemberMethod)
                {
                    Members.Add(mbr);
                }
                else
                {
                    Members.Insert(0, mbr);
                }
            }
        }

        private void OutputTypeType(CodeTypeDeclaration e)
        {
            if (e.IsStruct)
            {
                Output.Write("      STRUCT");
            }
            else if (e.IsEnum)
            {
                Output.Write("      ENUM");
            }
            else
            {
                switch ((e.TypeAttributes & TypeAttributes.ClassSemanticsMask))
                {
                    case TypeAttributes.NotPublic:
                        Output.Write("    CLASS");
                        break;
                    case TypeAttributes.ClassSemanticsMask:
                        Output.Write("    INTERFACE");
                        break;
                }
            }
        }

        private void OutputTypeAttributes(CodeTypeDeclaration e)
        {
            switch ((e.TypeAttributes & TypeAttributes.VisibilityMask))
            {
                case TypeAttributes.Public:
                case TypeAttributes.NestedPublic:
                    Output.Write(",PUBLIC");
                    break;
                case TypeAttributes.NestedPrivate:
                    Output.Write(",PRIVATE");
                    break;
            }
        }

        protected override void GenerateTypeEnd(CodeTypeDeclaration e)
        {
            if (!IsCurrentDelegate)
            {

                Output.WriteLine();
                Output.WriteLine("END");
                Indent--;
            }
        }

        protected override void GenerateNamespaceStart(CodeNamespace e)
        {
            InitUseInLineCode();
            InitUseClarionClass();

            if (e.Name != null && e.Name.Length > 0)
            {
                Output.WriteLine();
                Output.Write("    NAMESPACE ");
                OutputIdentifier(e.Name);
                Output.WriteLine();
                Output.WriteLine(string.Empty);
            }

        }

        protected override void GenerateCompileUnitStart(CodeCompileUnit e)
        {
            InitUseInLineCode();
            InitUseClarionClass();

            m_arrMethodDefs = new ArrayList();

            if (ShouldGenerateAutogeneratedComment())
            {
                Output.WriteLine("!!------------------------------------------------------------------------------");
                Output.WriteLine("!! <autogenerated>");
                Output.WriteLine("!!     This code was generated by a tool.");
                Output.WriteLine("!!     Runtime Version: " + Environment.Version.ToString());
                Output.WriteLine("!!");
                Output.WriteLine("!! </autogenerated>");
                Output.WriteLine("!!------------------------------------------------------------------------------");
                Output.WriteLine(string.Empty);
            }

            Output.Write("    MEMBER('')");
            Output.WriteLine(string.Empty);

            if (e.AssemblyCustomAttributes.Count > 0)
            {
                GenerateAttributes(e.AssemblyCustomAttributes, "assembly: ");
                Output.WriteLine(string.Empty);
            }
        }

        protected override void GenerateNamespaceEnd(CodeNamespace e)
        {
        }

        protected override void GenerateNamespaceImport(CodeNamespaceImport e)
        {

            OutputLabel(" USING ");
            OutputIdentifier(e.Namespace);
            Output.WriteLine();
        }

        protected override void GenerateAttributeDeclarationsStart(
            CodeAttributeDeclarationCollection attributes)
        {
            Output.Write("[");
        }

        protected override void GenerateAttributeDeclarationsEnd(
            CodeAttributeDeclarationCollection attributes)
        {
            Output.Write("]");
        }

        private void GenerateAttributes(CodeAttributeDeclarationCollection attributes)
        {
            GenerateAttributes(attributes, null, false);
        }

        private void GenerateAttributes(CodeAttributeDeclarationCollection attributes, string prefix)
        {
            GenerateAttributes(attributes, prefix, false);
        }

        private void GenerateAttributes(CodeAttributeDeclarationCollection attributes, string prefix, bool inLine)
        {
            if (attributes.Count == 0)
            {
                return;
            }

            IEnumerator enumerator = attributes.GetEnumerator();
            while (enumerator.MoveNext())
            {
                GenerateAttributeDeclarationsStart(attributes);
                if (prefix != null)
                {
                    Output.Write(prefix);
                }
                CodeAttributeDeclaration current = (CodeAttributeDeclaration)enumerator.Current;
                Output.Write(GetBaseTypeOutput(current.AttributeType));
                Output.Write("(");
                bool pass = true;
                foreach (CodeAttributeArgument arg in current.Arguments)
                {
                    if (pass)
                        pass = false;
                    else
                        Output.Write(", ");
                    OutputAttributeArgument(arg);
                }
                Output.Write(")");
                GenerateAttributeDeclarationsEnd(attributes);
                if (inLine)
                {
                    Output.Write(" ");
                }
                else
                {
                    Output.WriteLine();
                }
            }
        }

        private static bool IsKeyword(string value)
        {
            int index = Array.IndexOf<string>(keywords, value.ToUpper());
            if (index != -1)
            {
                return true;
            }

            return false;
        }

        protected override bool Supports(GeneratorSupport support)
        {
            return (support & LanguageSupport) == support;
        }

        protected override bool IsValidIdentifier(string value)
        {
            if (value == null || value.Length == 0)
            {
                return false;
            }

            if (!value.StartsWith("@@"))
            {
                if (IsKeyword(value))
                {
                    return false;
                }
            }
            else
            {
                value = value.Substring(2);
            }
            return CodeGenerator.IsValidLanguageIndependentIdentifier(value);
        }

        protected override string CreateValidIdentifier(string name)
        {
            if (IsKeyword(name))
            {
                return "_" + name;
            }
            return name;
        }

        protected override string CreateEscapedIdentifier(string name)
        {
            if (IsKeyword(name))
            {
                return "@@" + name;
            }
            return name;
        }

        private string GetBaseTypeOutput(CodeTypeReference typeRef)
        {
            string typeBaseType = typeRef.BaseType;
            string output = CreateEscapedIdentifier(typeBaseType);
            if (output.Length == 0)
            {
                output = string.Empty;
            }
            else if (string.Compare(output, "System.Int16", true, CultureInfo.InvariantCulture) == 0)
            {
                output = "SHORT";
            }
            else if (string.Compare(output, "System.Int32", true, CultureInfo.InvariantCulture) == 0)
            {
                output = "SIGNED";
            }
            else if (string.Compare(output, "System.Int64", true, CultureInfo.InvariantCulture) == 0)
            {
                output = "LONG";
            }
            else if (string.Compare(output, "System.String", true, CultureInfo.InvariantCulture) == 0)
            {
                output = "STRING";
            }
            else if (string.Compare(output, "System.Boolean", true, CultureInfo.InvariantCulture) == 0)
            {
                output = "BOOL";
            }
            else if (string.Compare(output, "System.Char", true, CultureInfo.InvariantCulture) == 0)
            {
                output = "CHAR";
            }
            else
            {
                string name = typeBaseType;
                int startIndex = 0;
                int typeArgumentStart = 0;
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < name.Length; i++)
                {
                    switch (name[i])
                    {
                        case '.':
                        case '+':
                            builder.Append(CreateEscapedIdentifier(name.Substring(startIndex, i - startIndex)));
                            builder.Append('.');
                            i++;
                            startIndex = i;
                            break;

                        case '`':
                            {
                                builder.Append(CreateEscapedIdentifier(name.Substring(startIndex, i - startIndex)));
                                i++;
                                int typeArgumentCount = 0;
                                while ((i < name.Length) && ((name[i] >= '0') && (name[i] <= '9')))
                                {
                                    typeArgumentCount = ((typeArgumentCount * 10) + name[i]) - 0x30;
                                    i++;
                                }
                                GetTypeArgumentsOutput(typeRef.TypeArguments, typeArgumentStart, typeArgumentCount, builder);
                                typeArgumentStart += typeArgumentCount;
                                if ((i < name.Length) && ((name[i] == '+') || (name[i] == '.')))
                                {
                                    builder.Append('.');
                                    i++;
                                }
                                startIndex = i;
                                break;
                            }
                    }
                }
                if (startIndex < name.Length)
                {
                    builder.Append(CreateEscapedIdentifier(name.Substring(startIndex)));
                }
                output = builder.ToString();
            }
            return output;
        }

        private void GetTypeArgumentsOutput(CodeTypeReferenceCollection typeArguments, int start, int length,
            StringBuilder sb)
        {
            sb.Append('<');
            bool firstPass = true;
            for (int i = start; i < (start + length); i++)
            {
                if (firstPass)
                    firstPass = false;
                else
                    sb.Append(", ");

                if (i < typeArguments.Count)
                {
                    sb.Append(GetTypeOutput(typeArguments[i]));
                }
            }
            sb.Append('>');
        }

        protected override string GetTypeOutput(CodeTypeReference typeRef)
        {
            string typeName;
            if (typeRef.ArrayElementType != null)
            {
                typeName = GetTypeOutput(typeRef.ArrayElementType);
            }
            else
            {
                typeName = GetBaseTypeOutput(typeRef);
            }
            if (typeRef.ArrayRank > 0)
            {
                char[] brackets = new char[typeRef.ArrayRank + 1];
                brackets[0] = '[';
                brackets[typeRef.ArrayRank] = ']';
                for (int i = 1; i < typeRef.ArrayRank; i++)
                {
                    brackets[i] = ',';
                }
                typeName = typeName + new string(brackets);
            }
            return typeName;
        }

        protected override void GenerateBinaryOperatorExpression(CodeBinaryOperatorExpression e)
        {
            bool inFixNotation = false;
            bool negateParens = false;
            bool useFirstArgOnly = false;
            bool useSecondArgOnly = false;
            string opStr = String.Empty;

            switch (e.Operator)
            {
                case CodeBinaryOperatorType.Add:
                    // Clarion uses & to concatenate strings and memos 
                    if (e.Left is CodePrimitiveExpression)
                    {
                        if (((CodePrimitiveExpression)e.Left).Value is char ||
                            ((CodePrimitiveExpression)e.Left).Value is string)
                        {
                            opStr = "&";
                        }
                        else
                        {
                            opStr = "+";
                        }
                    }
                    else if (e.Right is CodePrimitiveExpression)
                    {
                        if (((CodePrimitiveExpression)e.Right).Value is char ||
                            ((CodePrimitiveExpression)e.Right).Value is string)
                        {
                            opStr = "&";
                        }
                        else
                        {
                            opStr = "+";
                        }
                    }
                    else
                    {
                        opStr = "+";
                    }
                    inFixNotation = true;
                    break;
                case CodeBinaryOperatorType.Assign:
                    inFixNotation = true;
                    opStr = "=";
                    break;
                case CodeBinaryOperatorType.BitwiseAnd:
                    opStr = "BAND";
                    break;
                case CodeBinaryOperatorType.BitwiseOr:
                    opStr = "BOR";

                    if (e.Left is CodePrimitiveExpression)
                    {
                        if (((CodePrimitiveExpression)e.Left).Value is Boolean &&
                            (Boolean)((CodePrimitiveExpression)e.Left).Value == true)
                        {
                            opStr = "NOT";
                            useSecondArgOnly = true;
                        }
                    }
                    else if (e.Right is CodePrimitiveExpression)
                    {
                        if (((CodePrimitiveExpression)e.Right).Value is Boolean &&
                            (Boolean)((CodePrimitiveExpression)e.Right).Value == true)
                        {
                            opStr = "NOT";
                            useSecondArgOnly = true;
                        }
                    }
                    break;
                case CodeBinaryOperatorType.BooleanAnd:
                    inFixNotation = true;
                    opStr = "AND";
                    break;
                case CodeBinaryOperatorType.BooleanOr:
                    inFixNotation = true;
                    opStr = "OR";
                    break;
                case CodeBinaryOperatorType.Divide:
                    inFixNotation = true;
                    opStr = "/";
                    break;
                case CodeBinaryOperatorType.GreaterThan:
                    inFixNotation = true;
                    opStr = ">";
                    break;
                case CodeBinaryOperatorType.GreaterThanOrEqual:
                    inFixNotation = true;
                    opStr = ">=";
                    break;
                case CodeBinaryOperatorType.IdentityEquality:
                    if (e.Right is CodePrimitiveExpression)
                    {
                        inFixNotation = true;
                        if (((CodePrimitiveExpression)e.Right).Value == null)
                        {
                            opStr = "&=";
                        }
                        else
                        {
                            opStr = "=";
                        }
                    }
                    else if (e.Left is CodePrimitiveExpression)
                    {
                        inFixNotation = true;
                        if (((CodePrimitiveExpression)e.Left).Value == null)
                        {
                            opStr = "&=";
                        }
                        else
                        {
                            opStr = "=";
                        }
                    }
                    else
                    {
                        inFixNotation = true;
                        opStr = "=";
                    }
                    break;
                case CodeBinaryOperatorType.IdentityInequality:
                    if (e.Right is CodePrimitiveExpression)
                    {
                        inFixNotation = true;
                        if (((CodePrimitiveExpression)e.Right).Value == null)
                        {
                            negateParens = true;
                            opStr = "&=";
                        }
                        else
                        {
                            opStr = "~=";
                        }
                    }
                    else if (e.Left is CodePrimitiveExpression)
                    {
                        inFixNotation = true;
                        if (((CodePrimitiveExpression)e.Left).Value == null)
                        {
                            negateParens = true;
                            opStr = "&=";
                        }
                        else
                        {
                            opStr = "~=";
                        }
                    }
                    else
                    {
                        inFixNotation = true;
                        opStr = "<>";
                    }
                    break;
                case CodeBinaryOperatorType.LessThan:
                    inFixNotation = true;
                    opStr = "<";
                    break;
                case CodeBinaryOperatorType.LessThanOrEqual:
                    inFixNotation = true;
                    opStr = "<=";
                    break;
                case CodeBinaryOperatorType.Modulus:
                    inFixNotation = true;
                    opStr = "%";
                    break;
                case CodeBinaryOperatorType.Multiply:
                    inFixNotation = true;
                    opStr = "*";
                    break;
                case CodeBinaryOperatorType.Subtract:
                    inFixNotation = true;
                    opStr = "-";
                    break;
                case CodeBinaryOperatorType.ValueEquality:
                    inFixNotation = true;
                    opStr = "=";
                    break;
            }

            if (inFixNotation)
            {
                if (negateParens)
                {
                    Output.Write("NOT(");
                }

                if (!useSecondArgOnly)
                {
                    if (e.Left is CodeBinaryOperatorExpression)
                    {
                        Output.Write("(");
                        GenerateExpression(e.Left);
                        Output.Write(")");
                    }
                    else
                    {
                        GenerateExpression(e.Left);
                    }
                    Output.Write(" ");
                }

                Output.Write(opStr);

                if (!useFirstArgOnly)
                {
                    Output.Write(" ");
                    if (e.Right is CodeBinaryOperatorExpression)
                    {
                        Output.Write("(");
                        GenerateExpression(e.Right);
                        Output.Write(")");
                    }
                    else
                    {
                        GenerateExpression(e.Right);
                    }
                }

                if (negateParens)
                {
                    Output.Write(")");
                }
            }
            else
            {
                // not inFixNotation so generate Function notation instead
                Output.Write(opStr);
                Output.Write("(");
                if (!useSecondArgOnly)
                {
                    GenerateExpression(e.Left);
                }
                if (!useSecondArgOnly && !useFirstArgOnly)
                {
                    Output.Write(",");
                }
                if (!useFirstArgOnly)
                {
                    GenerateExpression(e.Right);
                }
                Output.Write(")");
            }
        }


        protected override void GenerateCompileUnitEnd(CodeCompileUnit e)
        {
            // Output Method bodies

            foreach (object[] cm in m_arrMethodDefs)
            {
                if (cm[0] is CodeConstructor)
                {
                    GenerateConstructorAux((CodeConstructor)cm[0], (CodeTypeDeclaration)cm[1], true);
                }
                else if (cm[0] is CodeMemberProperty)
                {
                    GeneratePropertyAux((CodeMemberProperty)cm[0], (CodeTypeDeclaration)cm[1], true);
                }
                else if (cm[0] is CodeMemberMethod)
                {
                    GenerateMethodAux((CodeMemberMethod)cm[0], (CodeTypeDeclaration)cm[1], true);
                }
                else if (cm[0] is CodeSnippetStatement)
                {
                    GenerateSnippetStatement((CodeSnippetStatement)cm[0]);
                }
            }

            Output.WriteLine();
            Output.WriteLine("!!End of compile unit");
            base.GenerateCompileUnitEnd(e);

        }

        ArrayList m_arrMethodDefs = new ArrayList();

        private bool _UseInLineCode = true;

        private bool UseInLineCode()
        {
            return _UseInLineCode;
        }

        private void InitUseInLineCode()
        {
            if (Options["NOINLINE"] != null)
            {
                _UseInLineCode = false;
            }
            else
            {
                _UseInLineCode = true;
            }
        }

        private bool _UseClarionClass = false;

        private bool UseClarionClass()
        {
            return _UseClarionClass;
        }

        private void InitUseClarionClass()
        {
            if (Options["CLACLASS"] != null)
            {
                _UseClarionClass = true;
            }
            else
            {
                _UseClarionClass = false;
            }
        }

        private bool ShouldGenerateAutogeneratedComment()
        {
            if (Options["NOAUTOGENCOMMENT"] != null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private int _MemberPadding = 28;
        private int MemberPadding
        {
            set
            {
                if (value < 1)
                {
                    if (Options["MEMBERPADDING"] != null)
                    {
                        try
                        {
                            _MemberPadding = int.Parse(Options["MEMBERPADDING"].ToString());
                            if (_MemberPadding > 50)
                                _MemberPadding = 50;
                        }
                        catch
                        {
                            _MemberPadding = 28;
                        }
                    }
                    else
                        _MemberPadding = 28;
                }
                else if (value > 50)
                    _MemberPadding = 50;
                else
                    _MemberPadding = value;
            }
            get
            {
                return _MemberPadding;
            }
        }

        private int _VariablePadding = 10;
        private int VariablePadding
        {
            set
            {
                if (value < 1)
                {
                    if (Options["VARIABLEPADDING"] != null)
                    {
                        try
                        {
                            _VariablePadding = int.Parse(Options["VARIABLEPADDING"].ToString());
                            if (_VariablePadding > 30)
                                _VariablePadding = 30;
                        }
                        catch
                        {
                            _VariablePadding = 10;
                        }
                    }
                    else
                        _VariablePadding = 10;
                }
                else if (value > 30)
                    _VariablePadding = 30;
                else
                    _VariablePadding = value;
            }

            get
            {
                return _VariablePadding;
            }
        }
    }
}
