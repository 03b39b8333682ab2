using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using Clarion;
using ClarionCompiler;
using ClarionCompiler.AST;
using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    public class CodeGeneratorTests
    {
        [Fact]
        public void CompileUnitBecomesClarionSource()
        {
            CodeCompileUnit unit = new CodeCompileUnit();
            CodeNamespace ns = new CodeNamespace("Demo");
            ns.Imports.Add(new CodeNamespaceImport("System"));
            unit.Namespaces.Add(ns);
            CodeTypeDeclaration cls = new CodeTypeDeclaration("Counter");
            ns.Types.Add(cls);
            // An int field, expected back as a SIGNED member carrying PUBLIC.
            CodeMemberField fld = new CodeMemberField(typeof(int), "Count");
            fld.Attributes = MemberAttributes.Public;
            cls.Members.Add(fld);
            CodeMemberMethod met = new CodeMemberMethod();
            met.Name = "Add";
            met.Attributes = MemberAttributes.Public | MemberAttributes.Final;
            met.Parameters.Add(new CodeParameterDeclarationExpression(typeof(int), "n"));
            met.ReturnType = new CodeTypeReference(typeof(int));
            // Count = Count + n, written through this, which must come out as SELF.
            met.Statements.Add(new CodeAssignStatement(
                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "Count"),
                new CodeBinaryOperatorExpression(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "Count"),
                    CodeBinaryOperatorType.Add, new CodeArgumentReferenceExpression("n"))));
            // An if with no else branch, expected as IF ... RETURN 0 ... END.
            met.Statements.Add(new CodeConditionStatement(
                new CodeBinaryOperatorExpression(new CodeArgumentReferenceExpression("n"), CodeBinaryOperatorType.GreaterThan, new CodePrimitiveExpression(10)),
                new CodeMethodReturnStatement(new CodePrimitiveExpression(0))));
            met.Statements.Add(new CodeMethodReturnStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "Count")));
            cls.Members.Add(met);

            StringWriter sw = new StringWriter();
            // Default options, so method bodies are written inline with their class.
            new CodeProvider().GenerateCodeFromCompileUnit(unit, sw, new CodeGeneratorOptions());
            string text = sw.ToString();
            Assert.Contains("NAMESPACE Demo", text);
            Assert.Contains("USING System", text);
            // The \s+ lets the generator pad the label column with any amount of whitespace.
            Assert.Matches(@"Counter\s+CLASS,NETCLASS,PUBLIC", text);
            Assert.Matches(@"Count\s+SIGNED,PUBLIC", text);
            // The int parameter and return type both map to SIGNED inside the PROCEDURE prototype.
            Assert.Matches(@"Add\s+PROCEDURE\(SIGNED n\), SIGNED,PUBLIC", text);
            Assert.Contains("SELF.Count = SELF.Count + n", text);
            // The early return inside IF must close with END before the final RETURN of the field.
            Assert.Matches(@"IF n > 10\s+RETURN 0\s+END\s+RETURN SELF.Count", text);
        }

        /// <summary>
        /// NOINLINE writes the bodies at the end of the unit: a class's method, getter and chained
        /// constructor get theirs whichever type came last, an interface's members none.
        /// </summary>
        [Fact]
        public void BodiesWrittenAtTheEndOfTheUnitAndADelegateType()
        {
            // The same unit is generated twice, with the interface once after the class and once
            // before it, because the bodies must come out whichever type is written last.
            foreach (bool bInterfaceLast in new bool[] { true, false })
            {
                CodeCompileUnit unit = new CodeCompileUnit();
                CodeNamespace ns = new CodeNamespace("Demo");
                unit.Namespaces.Add(ns);
                // A CodeTypeDelegate, expected as a PROCEDURE prototype marked TYPE.
                CodeTypeDelegate del = new CodeTypeDelegate("Notify");
                del.Parameters.Add(new CodeParameterDeclarationExpression(typeof(int), "n"));
                del.ReturnType = new CodeTypeReference(typeof(int));
                CodeTypeDeclaration cls = new CodeTypeDeclaration("Counter");
                CodeMemberMethod met = new CodeMemberMethod();
                met.Name = "Add";
                met.Attributes = MemberAttributes.Public | MemberAttributes.Final;
                met.Statements.Add(new CodeMethodReturnStatement());
                cls.Members.Add(met);
                CodeMemberProperty prop = new CodeMemberProperty();
                prop.Name = "Mark";
                prop.Type = new CodeTypeReference(typeof(char));
                prop.Attributes = MemberAttributes.Public | MemberAttributes.Final;
                // The char '<' is chosen because the Clarion literal must double it, which the
                // regex below checks as '<<'.
                prop.GetStatements.Add(new CodeMethodReturnStatement(new CodePrimitiveExpression('<')));
                cls.Members.Add(prop);
                CodeConstructor ctor = new CodeConstructor();
                ctor.Attributes = MemberAttributes.Public;
                // A constructor chained with the argument 5, expected as a SELF.CONSTRUCT(5) call
                // in its body.
                ctor.ChainedConstructorArgs.Add(new CodePrimitiveExpression(5));
                cls.Members.Add(ctor);
                // A snippet's code may hold comparisons: their < and > are not tags.
                cls.Members.Add(new CodeSnippetTypeMember("<DATA>Limit SIGNED</DATA><CODE>%ClassName.Check PROCEDURE()" + Environment.NewLine
                    + " CODE" + Environment.NewLine + " IF SELF.Limit > 3 AND SELF.Limit <> 9 AND SELF.Limit < 20 THEN RETURN.</CODE>"));
                CodeTypeDeclaration itf = new CodeTypeDeclaration("IThing");
                itf.IsInterface = true;
                CodeMemberMethod touch = new CodeMemberMethod();
                touch.Name = "Touch";
                itf.Members.Add(touch);
                CodeMemberProperty size = new CodeMemberProperty();
                size.Name = "Size";
                size.Type = new CodeTypeReference(typeof(int));
                size.HasGet = true;
                itf.Members.Add(size);
                ns.Types.Add(del);
                // Only the order of the class and the interface changes between the two passes;
                // the delegate stays first.
                ns.Types.AddRange(bInterfaceLast ? new CodeTypeDeclaration[] { cls, itf } : new CodeTypeDeclaration[] { itf, cls });

                CodeGeneratorOptions options = new CodeGeneratorOptions();
                // NOINLINE is a named option this provider reads; with it the bodies go after the
                // type declarations.
                options["NOINLINE"] = true;
                StringWriter sw = new StringWriter();
                new CodeProvider().GenerateCodeFromCompileUnit(unit, sw, options);
                string text = sw.ToString();
                // The delegate prototype must end its line, so nothing such as a body follows it
                // there.
                Assert.Contains("Notify PROCEDURE(SIGNED n), SIGNED,TYPE" + Environment.NewLine, text);
                Assert.Matches(@"Counter\.CONSTRUCT PROCEDURE\(\)\s+CODE\s+SELF\.CONSTRUCT\(5\)", text);
                // The getter body is named GET_Mark and written with a spaced empty parameter
                // list.
                Assert.Matches(@"Counter\.GET_Mark PROCEDURE\( \)\s+CODE\s+RETURN '<<'", text);
                Assert.Matches(@"Counter\.Add PROCEDURE\(\)\s+CODE\s+RETURN", text);
                Assert.Contains("Limit SIGNED", text);
                // The snippet's comparisons must come through unchanged and not be taken as tags.
                Assert.Matches(@"Counter\.Check PROCEDURE\(\)\s+CODE\s+IF SELF\.Limit > 3 AND SELF\.Limit <> 9 AND SELF\.Limit < 20 THEN RETURN\.", text);
                // No IThing. prefix appears anywhere, so interface members get no bodies.
                Assert.DoesNotContain("IThing.", text);
            }
        }

        [Fact]
        public void CompileUnitCompiledByTheProviderGivesAWorkingAssembly()
        {
            CodeCompileUnit unit = new CodeCompileUnit();
            CodeNamespace ns = new CodeNamespace("Demo");
            unit.Namespaces.Add(ns);
            CodeTypeDeclaration cls = new CodeTypeDeclaration("Doubler");
            ns.Types.Add(cls);
            CodeMemberMethod met = new CodeMemberMethod();
            met.Name = "Twice";
            met.Attributes = MemberAttributes.Public | MemberAttributes.Final;
            met.Parameters.Add(new CodeParameterDeclarationExpression(typeof(int), "n"));
            met.ReturnType = new CodeTypeReference(typeof(int));
            met.Statements.Add(new CodeMethodReturnStatement(new CodeBinaryOperatorExpression(
                new CodeArgumentReferenceExpression("n"), CodeBinaryOperatorType.Multiply, new CodePrimitiveExpression(2))));
            cls.Members.Add(met);

            CompilerParameters p = new CompilerParameters();
            // A GUID in N format makes a fresh temp directory per run, so compiled assemblies from
            // separate runs do not collide.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dom" + Guid.NewGuid().ToString("N"))).FullName;
            p.OutputAssembly = Path.Combine(dir, "Demo.dll");
            CompilerResults res = new CodeProvider().CompileAssemblyFromDom(p, unit);
            // The failure message shows the first compiler error when there is one.
            Assert.False(res.Errors.HasErrors, res.Errors.Count > 0 ? res.Errors[0].ToString() : "");
            // The provider must write the assembly to the requested OutputAssembly path.
            Assert.Equal(p.OutputAssembly, res.PathToAssembly);
            Type t = res.CompiledAssembly.GetType("Demo.Doubler");
            // Twice(21) must return 21 * 2 = 42 from the compiled method body.
            Assert.Equal(42, t.GetMethod("Twice").Invoke(Activator.CreateInstance(t), new object[] { 21 }));
            // The temp directory and its assembly are removed recursively once the check passes.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// In a lambda built as an expression tree, a value put into a GROUP fills a new group
        /// through CastClarion_ClaStringToClarion_CGroup and the result is converted to the group
        /// type (Expression.Convert; there is no Expression.New of an expression and a type).
        /// </summary>
        [Fact]
        public void ExpressionTreeConversionToAGroupIsAConvertOfTheGroupFill()
        {
            // The error state and the unit's assemblies and links are set up before the unit is
            // asked for Clarion.BufferGroup.
            CError.Initialize();
            CASTCompileUnit unit = new CASTCompileUnit();
            unit.InitAssms();
            unit.LinkChilds();
            // A GROUP type whose declaration is the runtime's Clarion.BufferGroup, looked up by
            // full name.
            CASTType group = new CASTType(EClarType.GROUP, (CASTDeclaration)unit.GetDeclFromFullName("Clarion.BufferGroup"), ERWAccess.READWRITE, false, 0);
            CASTType[] sources = { new CASTType(EClarType.LONG), new CASTType(EClarType.CLASTRING) };

            Assembly asm = typeof(CodeProvider).Assembly;
            Type lambda = asm.GetType("ClarionCompiler.ASTCodeGenerator.CASTLambdaConverter");
            // A CodeDOM call to the expression factory method Parameter with typeof(long), used as
            // the source expression handed to ConvertExpr.
            object param = lambda.GetMethod("GetExprFactoryMethod", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null,
                new object[] { "Parameter", new CodeExpression[] { new CodeTypeOfExpression(typeof(long)) } });
            // ConvertExpr is picked by its exact parameter list (target type, source type, source
            // expression, flag); the expression parameter type is the converter's nested
            // non-public interface.
            MethodInfo convert = asm.GetType("ClarionCompiler.ASTCodeGenerator.LambdaTypeConverter").GetMethod("ConvertExpr",
                BindingFlags.NonPublic | BindingFlags.Static, null,
                new Type[] { typeof(CASTType), typeof(CASTType), lambda.GetNestedType("ICodeLinqExpression", BindingFlags.NonPublic), typeof(bool) }, null);
            foreach (CASTType from in sources)
            {
                CodeMethodInvokeExpression res = (CodeMethodInvokeExpression)convert.Invoke(null, new object[] { group, from, param, true });
                Assert.Equal("Convert", res.Method.MethodName);
                // Parameters[0] of the Convert is the group-fill call; its second argument names
                // the runtime cast, the same ClaString-to-group cast for the LONG source and for
                // the CLASTRING source.
                Assert.Equal("CastClarion_ClaStringToClarion_CGroup", ((CodePrimitiveExpression)((CodeMethodInvokeExpression)res.Parameters[0]).Parameters[1]).Value);
                // The Convert's second argument is typeof the group type.
                Assert.Equal("Clarion.BufferGroup", ((CodeTypeOfExpression)res.Parameters[1]).Type.BaseType);
            }

            // An object reaches the group through CastObjectToClaString(object, EStringKind).
            CodeMethodInvokeExpression fill = (CodeMethodInvokeExpression)((CodeMethodInvokeExpression)convert.Invoke(null,
                new object[] { group, new CASTType(EClarType.OBJECT), param, true })).Parameters[0];
            // For an object source, the fill's fifth argument wraps the call whose second argument
            // names the unboxing cast.
            CodeMethodInvokeExpression unbox = (CodeMethodInvokeExpression)((CodeMethodInvokeExpression)fill.Parameters[4]).Parameters[0];
            Assert.Equal("CastObjectToClaString", ((CodePrimitiveExpression)unbox.Parameters[1]).Value);
            // The fifth argument of that call holds the string kind, read through a call on
            // typeof(Clarion.ClaString.EStringKind).
            CodeMethodInvokeExpression kind = (CodeMethodInvokeExpression)((CodeMethodInvokeExpression)unbox.Parameters[4]).Parameters[1];
            Assert.Equal("Clarion.ClaString.EStringKind", ((CodeTypeOfExpression)kind.Method.TargetObject).Type.BaseType);
            // So does an object put into a BLOB or MEMO: the call has the kind argument too.
            foreach (EClarType blob in new EClarType[] { EClarType.BLOB, EClarType.MEMO })
            {
                // For a BLOB or MEMO target, the returned call is itself the CastObjectToClaString
                // call.
                unbox = (CodeMethodInvokeExpression)convert.Invoke(null, new object[] { new CASTType(blob), new CASTType(EClarType.OBJECT), param, true });
                Assert.Equal("CastObjectToClaString", ((CodePrimitiveExpression)unbox.Parameters[1]).Value);
                // Five arguments, as in the group case, so the kind argument is present.
                Assert.Equal(5, unbox.Parameters.Count);
            }
        }

        /// <summary>
        /// In a lambda built as an expression tree, a number or a string put into an UNSIGNED or a
        /// ULONG ends in an Expression.Convert to the unsigned type of the target (UInt32, UInt64).
        /// </summary>
        [Fact]
        public void ExpressionTreeConversionToUnsignedAndUlongConvertsToTheUnsignedType()
        {
            CError.Initialize();
            CASTCompileUnit unit = new CASTCompileUnit();
            unit.InitAssms();
            unit.LinkChilds();
            Assembly asm = typeof(CodeProvider).Assembly;
            Type lambda = asm.GetType("ClarionCompiler.ASTCodeGenerator.CASTLambdaConverter");
            object param = lambda.GetMethod("GetExprFactoryMethod", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null,
                new object[] { "Parameter", new CodeExpression[] { new CodeTypeOfExpression(typeof(long)) } });
            MethodInfo convert = asm.GetType("ClarionCompiler.ASTCodeGenerator.LambdaTypeConverter").GetMethod("ConvertExpr",
                BindingFlags.NonPublic | BindingFlags.Static, null,
                new Type[] { typeof(CASTType), typeof(CASTType), lambda.GetNestedType("ICodeLinqExpression", BindingFlags.NonPublic), typeof(bool) }, null);
            // Two signed integer types, a REAL and a CLASTRING, each converted into both unsigned
            // targets.
            EClarType[] sources = { EClarType.LONG, EClarType.SIGNED, EClarType.REAL, EClarType.CLASTRING };
            foreach (EClarType to in new EClarType[] { EClarType.UNSIGNED, EClarType.ULONG })
            {
                foreach (EClarType from in sources)
                {
                    CodeMethodInvokeExpression res = (CodeMethodInvokeExpression)convert.Invoke(null, new object[] { new CASTType(to), new CASTType(from), param, true });
                    Assert.Equal("Convert", res.Method.MethodName);
                    // UNSIGNED maps to UInt32 and ULONG to UInt64, whatever the source type.
                    Assert.Equal(to == EClarType.UNSIGNED ? "System.UInt32" : "System.UInt64", ((CodeTypeOfExpression)res.Parameters[1]).Type.BaseType);
                }
            }
        }
    }
}
