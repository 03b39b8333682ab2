/*
 * Models an expression followed by a parenthesised argument list, such as a procedure call, a
 * delegate invocation or a call through a call's result. ResolveNames resolves the arguments first
 * and then resolves the callee with the argument collection passed in. After that it checks where
 * an inherited ".Construct" call may appear and what a built-in destructor may be given.
 * GetExprType works out which procedure signature is invoked, checks the arguments against
 * delegate signatures, infers lambda parameter types, marks out arguments and caches the return
 * type. Evaluate folds a call to a constant by invoking a runtime method marked Evaluatable
 * through reflection when every argument evaluates to a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ClarionCompiler.AST
{
	public class CASTWithArgumentsExpr : CASTExpression
	{
		/// <summary>
		/// The callee; the Expr setter makes this node its parent.
		/// </summary>
		private CASTExpression			m_oExpr;
		/// <summary>
		/// Null means no collection was assigned; ArgumentsExists reports that case, and Arguments
		/// returns an empty collection instead.
		/// </summary>
		private CASTExpressionCollection m_collArguments;

		public CASTWithArgumentsExpr()
		{
		}

		public CASTWithArgumentsExpr(CASTExpression oExpr)
		{
			Expr = oExpr;
		}

		public CASTWithArgumentsExpr(CASTExpression oExpr, Clarion.CASTPosition oPos)
		{
			Expr = oExpr;
			Pos = oPos;
		}

		public override EExprKind Kind
		{
			get { return EExprKind.WithArguments; }
		}

		public override void CheckNonLocalVar()
		{
			m_oExpr.CheckNonLocalVar();
			// Arguments never returns null, so this loop also runs safely when no collection was
			// assigned.
			foreach (CASTExpression expr in this.Arguments)
				expr.CheckNonLocalVar();
		}

		/// <summary>
		/// Forwarded to the callee; GetExprType uses it to skip the first parameter slot when
		/// matching arguments.
		/// </summary>
		public override bool IsExtension
		{
			get { return m_oExpr.IsExtension; }
			set { m_oExpr.IsExtension = value; }
		}

		public CASTExpression	Expr
		{
			get { return m_oExpr; }
			set
			{
				m_oExpr = value;
				if (m_oExpr != null)
					m_oExpr.InitParent = this;
			}
		}

		public CASTExpressionCollection	Arguments
		{
			get
			{
				// The empty collection is created on each read and never stored, so items added to
				// it are lost; arguments must be attached through the setter.
				if (m_collArguments == null)
					return new CASTExpressionCollection();
				return m_collArguments;
			}
			set { m_collArguments = value; }
		}

		public bool	ArgumentsExists
		{
			get { return m_collArguments != null; }
		}

		public override string ExprName
		{
			get { return m_oExpr.ExprName; }
		}

		public override void Cleanup()
		{
		}

		public override string ToString(System.Collections.Generic.List<ASTQueryClause> oParams)
		{
			// Callee "F" with arguments 1 and 2 prints "F(1, 2)", and with no collection it prints
			// "F()".
			string sText = Expr.ToString(oParams) + "(";
			if (ArgumentsExists)
			{
				int	 iMax = Arguments.Count;
				for (int i = 0; i < iMax; ++i)
				{
					if (i != 0)
						sText += ", ";
					sText += ((CASTExpression) Arguments[i]).ToString(oParams);
				}
			}

			return sText + ")";
		}

		public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
		{
			if (m_oResolvedName != null)
				return this;

			base.ResolveNames(oParent, oOwnerClass, oParams);

			// Arguments are resolved before the callee, because the callee's resolution below is
			// handed this argument collection.
			if (ArgumentsExists)
				Arguments.ResolveNames(this, oOwnerClass, null);

			// An argument that resolved to nothing blocks resolution of the callee and clears this
			// node's ResolvedElement. Object-creation and lambda expressions are exempt, since
			// they may still be unresolved at this point.
			bool bArgumentError = false;
			if (ArgumentsExists)
				foreach (CASTExpression expr in Arguments)
					if (expr.ResolvedElement == null && !(expr is CASTObjectCreateExpr) && !(expr is CASTLambdaExpr))
						bArgumentError = true;

			if (!bArgumentError)
			{
				m_oExpr = (CASTExpression) m_oExpr.ResolveNamesAndSubst(this, oOwnerClass, Arguments );
	
				// check if it resolved to a direct procedure declaration or external delegate/procedure - we need the real procedure/delegate declaration in some cases
				if (m_oExpr.ResolvedElement is CASTProcOrDelegate && ((CASTProcOrDelegate) m_oExpr.ResolvedElement).Proc != null && !m_oExpr.ResolvedElement.ResolvedExternal)
					m_oExpr.ResolvedElement = CompileUnit.ResolveExternal(((CASTProcOrDelegate)m_oExpr.ResolvedElement).Proc, EASTElementKind.REFERENCE, CurrentModule, oParams);
				// A procedure declaration flagged as a delegate cannot be invoked directly.
				if (m_oExpr.ResolvedElement is CASTProcedureDecl && ((CASTProcedureDecl)m_oExpr.ResolvedElement).Delegate)
					Clarion.CError.Report(Clarion.ErrorCode.ERR_Cant_Invoke_Delegate, Pos); 

				// The callee's resolution is copied to this node only when it is overloaded or
				// external.
				if (m_oExpr.ResolvedElement != null)
					if (m_oExpr.ResolvedElement.ResolvedOverloaded || m_oExpr.ResolvedElement.ResolvedExternal)
						this.ResolvedElement = m_oExpr.ResolvedElement;

				if (this.m_oResolvedName != null && this.m_oResolvedName is CASTProcedureDecl)
				{
                    CASTProcedureDecl decl = (CASTProcedureDecl) this.m_oResolvedName;
                    // An inherited ".Construct" call must be the first statement of a class's own
                    // ".Construct" and must go through a SELF or PARENT member reference. The
                    // error is reported only if no other errors are pending.
                    if (decl.Name.Equals(".Construct", StringComparison.CurrentCultureIgnoreCase) && this.ParentObject is CASTExpressionStmt && this.ParentObject.ParentObject is CASTProcedureDefinition)
					{
						CASTProcedureDefinition parent = (CASTProcedureDefinition) this.ParentObject.ParentObject;
						if (!parent.Name.Equals(".Construct", StringComparison.CurrentCultureIgnoreCase) || parent.Class == null || parent.Code[0] != this.ParentObject ||
							!(this.m_oExpr is CASTMemberReferenceExpr) ||
							(!(((CASTMemberReferenceExpr) this.m_oExpr).TargetObject is CASTParentReferenceExpr) &&
							!(((CASTMemberReferenceExpr) this.m_oExpr).TargetObject is CASTSelfReferenceExpr)))
							if (!Clarion.CError.HasErrors())
								Clarion.CError.Report(Clarion.ErrorCode.ERR_Inherited_Ctor_Not_Allowed_Here,this.Pos);
					}

					// The first argument of a built-in destructor call is reported when it is a
					// class that does not derive from IDisposable, unless it is a value type or
					// Clastring that is also ref-assignable.
					if (decl.IsDTOR() && decl.IsBuiltIn)
					{
						CASTType type = ((CASTExpression) this.Arguments[0]).GetExprType();
						if (type != null && type.ResolvedElement != null && type.ResolvedElement.IsClassDecl && !type.ClassDecl.IsInheritedFrom(CASTType.m_oIDisposable.ClassDecl)
                            && (!type.IsValueTypeOrClastring() || !type.IsRefAssignable))
							Clarion.CError.Report(Clarion.ErrorCode.ERR_DeAllocating_Nondisposable_Variable, ((CASTExpression) this.Arguments[0]).Pos);
					}
				}
			}
			else
				this.ResolvedElement = null;

			return this;
		}

		public override CASTType GetExprType()
		{
			// The result is cached in m_oExprType and computed only after name resolution
			// succeeds. It stays null when the callee is not resolved or any check below fails.
			if (m_oExprType == null && m_oResolvedName != null)
			{
				CASTProcedureDecl		oProc = null;
				// The callee is itself a call, as in f()(x), so the inner call's result type must
				// be a delegate, and its procedure signature is checked against these arguments.
				if (m_oExpr is CASTWithArgumentsExpr)
				{
					bool bArgCount = false;
					CASTType type = m_oExpr.GetExprType();
					if (type == null)
					{
						// The inner call is invalid, so this call's type stays unresolved.
					}
                    else if (type.InternalType != EClarType.DELEGATE || (type.ResolvedElement != null && !(type.ResolvedElement is CASTProcedureDecl)))
					    Clarion.CError.Report( Clarion.ErrorCode.ERR_Calling_NonDelegate, Pos);
					else if (type.ResolvedElement != null && !((CASTProcedureDecl) type.ResolvedElement).AcceptsArguments(Arguments, ref bArgCount))
						Clarion.CError.Report(Clarion.ErrorCode.ERR_Arg_To_Delegate_Dont_Match, Pos, "Delegate ", type.GetReportName(), ((CASTProcedureDecl) type.ResolvedElement).FullName, bArgCount ? "(Wrong number of parameters)" : "(Invalid type of a parameter)" );
					else
						oProc = (CASTProcedureDecl) type.ResolvedElement;
				}
				else if (this.ResolvedElement is IASTNamedObjectDecl)
				{
					// The callee is a named declaration such as a variable or an event. Its
					// declared type must be a delegate, and the report calls it an "Event" or a
					// "Delegate" by its kind.
					bool			bArgCount = false;
					IASTNamedObjectDecl	oDecl = (IASTNamedObjectDecl) this.ResolvedElement;
					if (oDecl.Type.InternalType != EClarType.DELEGATE || (oDecl.Type.ResolvedElement != null && !(oDecl.Type.ResolvedElement is CASTProcedureDecl)))
						Clarion.CError.Report( Clarion.ErrorCode.ERR_Calling_NonDelegate, Pos);
					else if (oDecl.Type.ResolvedElement != null && !((CASTProcedureDecl)oDecl.Type.ResolvedElement).AcceptsArguments(Arguments, ref bArgCount))
						Clarion.CError.Report( Clarion.ErrorCode.ERR_Arg_To_Delegate_Dont_Match, Pos, (oDecl is CASTEventDecl) ? "Event " : "Delegate ", oDecl.FullName, ((CASTProcedureDecl) oDecl.Type.ResolvedElement).FullName, bArgCount ? "(Wrong number of parameters)" : "(Invalid type of a parameter)");
					else
						oProc = (CASTProcedureDecl) oDecl.Type.ResolvedElement;
				}
				else if (this.ResolvedElement != null && this.ResolvedElement is CASTPropertyDecl)
				{
					// A property is callable only when its return type is a delegate, whose
					// signature is then checked against the arguments.
					bool			bArgCount = false;
					CASTPropertyDecl oDecl = (CASTPropertyDecl) this.ResolvedElement;
					if (oDecl.ReturnType.InternalType != EClarType.DELEGATE || (oDecl.ReturnType.ResolvedElement != null && !(oDecl.ReturnType.ResolvedElement is CASTProcedureDecl)))
						Clarion.CError.Report( Clarion.ErrorCode.ERR_Calling_NonDelegate, Pos);
					else if (oDecl.ReturnType.ResolvedElement != null && !((CASTProcedureDecl)oDecl.ReturnType.ResolvedElement).AcceptsArguments(Arguments, ref bArgCount))
						Clarion.CError.Report(Clarion.ErrorCode.ERR_Arg_To_Delegate_Dont_Match, Pos, "Delegate ", oDecl.GetReportName(null), ((CASTProcedureDecl)oDecl.ReturnType.ResolvedElement).FullName, bArgCount ? "(Wrong number of parameters)" : "(Invalid type of a parameter)" );
					else
						oProc = (CASTProcedureDecl) oDecl.ReturnType.ResolvedElement;
				}
				else if (this.ResolvedElement != null && this.ResolvedElement is CASTProcedureDecl)
					oProc = (CASTProcedureDecl) this.ResolvedElement;
				else if (this.ResolvedElement != null)
				{
					// A bare class name may be invoked only through SELF or PARENT; any other use
					// needs a reference.
					if ((this.ResolvedElement.IsClassDecl) && !(this.Expr is CASTSelfReferenceExpr) && !(this.Expr is CASTParentReferenceExpr))
						Clarion.CError.Report( Clarion.ErrorCode.ERR_Reference_Required_ClassDecl, Pos, CASTType.GetReportName(((CASTClassDecl) ResolvedElement).FullName) );
					else
					{
						// Otherwise the callee's own expression type decides: a delegate type is
						// checked against the arguments, a namespace gets its own error, and
						// anything else is not callable.
						CASTType t=m_oExpr.GetExprType();

						if (t!=null && t.InternalType==EClarType.DELEGATE)
						{
							bool			bArgCount = false;
							if (t.ResolvedElement != null && !((CASTProcedureDecl) t.ResolvedElement).AcceptsArguments(Arguments, ref bArgCount))
								Clarion.CError.Report(Clarion.ErrorCode.ERR_Arg_To_Delegate_Dont_Match, Pos, "Delegate", "", ((CASTProcedureDecl) t.ResolvedElement).FullName, bArgCount ? "(Wrong number of parameters)" : "(Invalid type of a parameter)" );
							else
								oProc= (CASTProcedureDecl) t.ResolvedElement;
						}
                        else if (m_oExpr.ResolvedElement != null && m_oExpr.ResolvedElement is CASTNamespace)
                            Clarion.CError.Report(Clarion.ErrorCode.ERR_NamespaceInvocation, Pos);
						else
							Clarion.CError.Report( Clarion.ErrorCode.ERR_Calling_NonDelegate, Pos);
					}
						
				}

				if (oProc != null)
				{
					// For an extension call, parameter slot 0 holds the receiver, so Arguments[0]
					// pairs with Parameters[1]. Arguments beyond the parameter count are skipped
					// by the break.
					int iCount = IsExtension ? 1 : 0;
					foreach (CASTExpression param in Arguments)
					{ 
						if (iCount >= oProc.Parameters.Items.Count)
							break;
						if (param is CASTLambdaExpr)
						{
							// A lambda takes its parameter types from the matching parameter's
							// type and is then resolved with this node's owner class.
							if (! ((CASTLambdaExpr)param).InferParameters(((CASTParameterDecl)oProc.Parameters.Items[iCount]).Type))
								Clarion.CError.Report(Clarion.ErrorCode.ERR_LambdaErr, param.Pos); 
							((CASTLambdaExpr)param).OwnerClass = OwnerClass;
							((CASTLambdaExpr)param).ForceResolve();
						}
						else
						if (((CASTParameterDecl)oProc.Parameters.Items[iCount]).IsOut)
							param.IsOutArg = true;
						++iCount;
					}
					CASTType retType=oProc.ReturnType;

					if (retType!=null)
					{
						m_oExprType = oProc.ReturnType;
						// A built-in BOR or BAND with two arguments of the same enum type returns
						// that enum type instead of the declared return type. The type is cloned
						// so that setting Pos does not change the argument's own type.
						if ((oProc.Name.Equals("BOR", StringComparison.CurrentCultureIgnoreCase) || oProc.Name.Equals("BAND", StringComparison.CurrentCultureIgnoreCase)) &&
							(oProc.IsBuiltIn && Arguments.Count ==2 && ((CASTExpression)Arguments[0]).GetExprType().InternalType == EClarType.ENUM && ((CASTExpression)Arguments[0]).GetExprType().IsEqualTo(((CASTExpression)Arguments[1]).GetExprType(),false)))
						{
							m_oExprType=(CASTType)((CASTExpression)Arguments[0]).GetExprType().Clone();
							m_oExprType.Pos=this.Pos;
						}
					}
					else
						m_oExprType=new CASTType(EClarType.VOID,null,0, false, 0);

					m_oExprType.Pos = this.Pos;
				}
			}

			return m_oExprType;
		}

		/// <summary>
		/// Looks for a public method of RTLProcs whose name and parameter count match and whose
		/// parameter types match by full type name, and returns the first such method or null.
		/// Evaluate uses it on the CF path, where ReflectMethod holds a Cecil definition.
		/// </summary>
		public System.Reflection.MethodInfo FindMethod(Mono.Cecil.MethodDefinition met)
		{
			if (met == null) return null;
			Type myType = typeof(Clarion.RTLProcs);
			System.Reflection.MethodInfo[] myMethodInfo = myType.GetMethods();
			if (myMethodInfo == null)
				return null;
			foreach (System.Reflection.MethodInfo mInfo in myMethodInfo)
			{
				if (mInfo.Name != met.Name) continue;
				System.Reflection.ParameterInfo[] metList = mInfo.GetParameters();
				if ( metList.Length != met.Parameters.Count) continue;
				bool found = true;
				int count = 0;
				foreach (System.Reflection.ParameterInfo info in metList)
				{
					Mono.Cecil.ParameterDefinition p = met.Parameters[count];
					if (p.ParameterType.FullName != info.ParameterType.FullName)
					{
						found = false;
						break;
					}
					++count;
				}

				if (found)
					return mInfo;
			}
			return null;
		}

		public override object Evaluate(System.Collections.Hashtable htPath)
		{
			// NotAValue is returned whenever folding is not possible.
			object oResult = CASTExpression.NotAValue;

			if (m_oExpr is CASTSimpleReferenceExpr)
			{
				bool valid = true;
				// The array is null when there are no arguments; the loop stops at the first
				// argument that is null or NotAValue.
				object[] myParams = (Arguments.Count > 0) ? new object[Arguments.Count] : null;
				for (int i = 0; i < Arguments.Count && valid != false; i++)
				{
					myParams[i] = ((CASTExpression)Arguments[i]).Evaluate(htPath);
					if (myParams[i] == null || myParams[i] == CASTExpression.NotAValue)
						valid = false;
				}
				
				if (valid && m_oExpr.ResolvedElement is CASTProcedureDecl)
				{
					System.Reflection.MethodInfo myMethodInfo; 
					if (!IsCF)
						myMethodInfo = (System.Reflection.MethodInfo) ((CASTProcedureDecl) m_oExpr.ResolvedElement).ReflectMethod;
					else // CF
						myMethodInfo = FindMethod((Mono.Cecil.MethodDefinition) ((CASTProcedureDecl) m_oExpr.ResolvedElement).ReflectMethod);
					// Only methods carrying EvaluatableAttribute are invoked at compile time.
					if (myMethodInfo != null && CompileUnit.GetCustomAttribute(typeof(Clarion.EvaluatableAttribute), myMethodInfo) == null)
						myMethodInfo = null;
					
					if (myMethodInfo != null)
					{
						System.Reflection.ParameterInfo [] myMIParams = myMethodInfo.GetParameters();
						// Each argument is converted to the parameter's exact CLR type. Any other
						// parameter type, or a CObjectPicture argument for a string parameter,
						// clears myMethodInfo and abandons folding; an Enum argument is passed
						// unchanged.
						for (int i = 0; myMethodInfo != null && i < myMIParams.Length; i++)
						{
							Type parType = myMIParams[i].ParameterType;
							if (parType == typeof(System.Enum))
							{
								myParams[i] = myParams[i];
							}
							else if (parType == typeof(System.UInt64))
							{
								myParams[i] = Clarion.RTLSupport.CastObjectToULong(myParams[i]);
							}
							else if (parType == typeof(System.Int64))
							{
								myParams[i] = Clarion.RTLSupport.CastObjectToLong(myParams[i]);
							}
							else if (parType == typeof(System.UInt32))
							{
								myParams[i] = Clarion.RTLSupport.CastObjectToUInt(myParams[i]);
							}
							else if (parType == typeof(System.Int32))
							{
								myParams[i] = Clarion.RTLSupport.CastObjectToInt(myParams[i]);
							}
							else if (parType == typeof(string) && !(myParams[i] is Clarion.CObjectPicture))
							{
								myParams[i] = Clarion.RTLSupport.CastObjectToString(myParams[i]);
							}
							else if (parType == typeof(bool))
							{
								myParams[i] = Clarion.RTLSupport.CastObjectToBool(myParams[i]);
							}
							else 
							{
								myMethodInfo = null;
							}
						}

				
						if (myMethodInfo != null)
						{
							try
							{
								// Any exception from the invoked method is swallowed, which leaves
								// the result as NotAValue.
								oResult = myMethodInfo.Invoke(null, myParams);
							}
							catch (System.Exception)
							{
							}
						}
					}
				}
			}


			return oResult;
		}

		public override object Clone()
		{
			CASTWithArgumentsExpr oNewExpr =	(CASTWithArgumentsExpr) base.Clone();

			if (m_oExpr != null)
			{
				oNewExpr.m_oExpr	= (CASTExpression) m_oExpr.Clone();
				oNewExpr.m_oExpr.InitParent = oNewExpr;
			}

			if (ArgumentsExists)
			{
				// The cloned arguments are reparented to the copy, so they do not point back at
				// this node.
				oNewExpr.m_collArguments = (CASTExpressionCollection) m_collArguments.Clone();
				oNewExpr.m_collArguments.SetParent(oNewExpr);
			}

			return oNewExpr;
		}

    } // class CASTWithArgumentsExpr
} // namespace ClarionCompiler.AST
