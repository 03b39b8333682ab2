/*
 * Describes externally hosted functions and variables so they can be reached in two ways: directly
 * at run time through ExternalClaLibsCaller, or as CodeDOM members whose generated body makes the
 * same call. Both kinds take Path, EntryPoint and Name from the shared base type. Each builds its
 * call arguments from those three plus its own parameter count or length. A function passes every
 * argument as a string, and its generated method declares one string parameter per configured
 * parameter.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;

namespace DevExpress.XtraReports.UI
{
    public class ClaExternalFunction : ClaExternalFunctionBase
    {
        /// <summary>
        /// Backing field for ParametersCount, which starts at 0; the setter keeps it between 0 and
        /// 15 inclusive.
        /// </summary>
        private int parametersCount;

        [System.ComponentModel.DisplayName("Number of parameters")]
        public int ParametersCount
        {
            get { return parametersCount; }
            set
            {
                // Zero passes this check; only negative values are rejected here.
                if (value < 0)
                {
                    throw new InvalidOperationException("Parameters count must be positive");
                }

                if (value > 15)
                {
                    throw new InvalidOperationException("Parameters count must be less than or equal to 15");
                }
                parametersCount = value;
            }
        }
        public ClaExternalFunction(string path, string entryPoint, string name, int parametersCount)
            : this()
        {
            Path = path;
            EntryPoint = entryPoint;
            Name = name;
            // Assigned through the property so the 0 to 15 range check also runs at construction.
            ParametersCount = parametersCount;
        }

        public ClaExternalFunction()
            : base()			
        {
		}

        public object Invoke(object[] args)
        {
            object returnValue = null;
            // Each argument is sent as its string form, so every element must be non-null; for
            // example args {5, true} are passed as "5" and "True".
            string[] mayArgs = new string[args.Length]; 
            int count = 0;
            foreach (object item in args)
            {
                mayArgs[count] =item.ToString();
                count++;
            }
            returnValue = ExternalClaLibsCaller.CallExternalFunction(
                                                Path,
                                                EntryPoint,
                                                mayArgs);
            return returnValue;
        }

        public override CodeTypeMember GenerateCodeMember()
        {
            CodeMemberMethod member=new CodeMemberMethod();   

            member.Name = Name;

            member.ReturnType = new CodeTypeReference(typeof(String));

            List<CodeExpression> codeArgs = new List<CodeExpression>();
            CodeExpression arg1 = new CodePrimitiveExpression(Path);
            CodeExpression arg2 = new CodePrimitiveExpression(EntryPoint);
            codeArgs.Add(arg1);
            codeArgs.Add(arg2);

            // Parameters are numbered from 1, so a ParametersCount of 2 yields param1 and param2,
            // appended after Path and EntryPoint in the call arguments.
            for (int i = 1; i <= ParametersCount; i++)
            {
                CodeParameterDeclarationExpression prm = 
                    new CodeParameterDeclarationExpression(typeof(String), 
                        "param" + i.ToString());
                member.Parameters.Add(prm);
                CodeVariableReferenceExpression vr = new CodeVariableReferenceExpression(
                    "param" + i.ToString());
                codeArgs.Add(vr);
            }

            // The caller class is referenced by its bare type name, so the generated code needs
            // that name in scope to compile.
            CodeVariableReferenceExpression codeRef =
                    new CodeVariableReferenceExpression(typeof(ExternalClaLibsCaller).Name);

            CodeMethodInvokeExpression statement =
                    new CodeMethodInvokeExpression(codeRef,
                        "CallExternalFunction", codeArgs.ToArray());

            // The generated method body is a single statement that returns the call result, and
            // the method is declared to return String.
            CodeMethodReturnStatement mret = new CodeMethodReturnStatement();
            mret.Expression = statement;

            member.Statements.Add(mret);

            return member;
        }
    }

    public class ClaExternalVariable : ClaExternalFunctionBase
    {
        private int length;

        [System.ComponentModel.DisplayName("Length")]
        public int Length
        {
            get { return length; }
            set
            {
                // Zero is allowed; only negative lengths are rejected.
                if (value < 0)
                {
                    throw new InvalidOperationException("Length count must be positive");
                }

                length = value;
            }
        }

        public object GetValue()
        {
            object returnValue = null;
            // Length is forwarded unchanged alongside Path and EntryPoint.
            returnValue = ExternalClaLibsCaller.CallExternalVariable(Path,
                                                EntryPoint,
                                                Length);
            return returnValue;
        }

        public override CodeTypeMember GenerateCodeMember()
        {
            CodeMemberProperty member = new CodeMemberProperty();
            member.Name = Name;
            // The generated property is read-only; its getter repeats the GetValue call.
            member.HasSet = false;

            member.Type = new CodeTypeReference(typeof(string));

            CodeExpression arg1 = new CodePrimitiveExpression(Path);
            CodeExpression arg2 = new CodePrimitiveExpression(EntryPoint);
            // Path, EntryPoint and Length are baked in as literals when code is generated, so
            // later changes to them do not affect code already generated.
            CodeExpression arg3 = new CodePrimitiveExpression(Length);

            CodeVariableReferenceExpression codeRef =
                    new CodeVariableReferenceExpression(typeof(ExternalClaLibsCaller).Name);

            CodeMethodInvokeExpression statement =
                    new CodeMethodInvokeExpression(codeRef,
                        "CallExternalVariable", arg1, arg2, arg3);

            CodeMethodReturnStatement mret = new CodeMethodReturnStatement();
            mret.Expression = statement;

            member.GetStatements.Add(mret);

            return member;
        }
    }

    /// <summary>
    /// Holds functions and variables together through their shared base type and adds no members of
    /// its own.
    /// </summary>
    public class ClaExternalFunctionCollection : List<ClaExternalFunctionBase>
    {        
    }
}
