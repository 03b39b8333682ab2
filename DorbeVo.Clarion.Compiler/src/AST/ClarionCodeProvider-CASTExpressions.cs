namespace ClarionCompiler.AST
{
	using ClarionCompiler;
	using ClarionCompilerFile;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	using Clarion;

	public class CASTIsExpr : CASTExpression
	{
		public CASTIsExpr(CASTExpression oTarget)
		{
			Target = oTarget;
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override EExprKind Kind
		{
			get
			{
				return EExprKind.Is;
			}
		}

		private CASTExpression m_oTarget;
		private CASTType m_oType;

		/// <summary>
		/// see base class
		/// </summary>
		public override void CheckNonLocalVar()
		{
			m_oTarget.CheckNonLocalVar();
			return;
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override string ExprName
		{
			get
			{
				return m_oTarget.ExprName;
			}
		}
		/// <summary>
		/// The type name to be compared with
		/// </summary>
		public CASTType Type
		{
			get
			{
				return m_oType;
			}
			set
			{
				m_oType = value;
			}
		}

		public CASTExpression Target
		{
			get
			{
				return m_oTarget;
			}
			set
			{
				m_oTarget = value;
				if (m_oTarget != null)
					m_oTarget.InitParent = this;
			}
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override void Cleanup()
		{
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override string ToString(List<ASTQueryClause> oParams)
		{
			return "(" + m_oTarget.ToString(oParams) + ") is " + m_oType.ToString();
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override CASTElement ResolveNames(CASTElement oParent,CASTClassDecl oOwnerClass, object oParams)
		{
			//check if already called
			if (m_oResolvedName != null)
				return this;

			base.ResolveNames(oParent,oOwnerClass, oParams);

			m_oType.ResolveNames(this, oOwnerClass, oParams, m_oType.Pos);
			// The target may be replaced by a substitute node, for example an equate turned into a
			// literal, so the result is stored back.
			m_oTarget = (CASTExpression)m_oTarget.ResolveNamesAndSubst(this, oOwnerClass, oParams);

			return this;
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override CASTType GetExprType()
		{
			if (m_oExprType == null)
			{
				// The result of a type test is a read-only LONG. Computing it also marks the
				// target as read.
				m_oExprType = new CASTType(EClarType.LONG, null, ERWAccess.READONLY, false, 0);
				if (m_oTarget != null)
					m_oTarget.RequireReadAccess(false);
			}

			return m_oExprType;
		}

		public override object Clone()
		{
			CASTIsExpr oClone = (CASTIsExpr)base.Clone();

			if (m_oTarget != null)
			{
				oClone.m_oTarget = (CASTExpression)m_oTarget.Clone();
				oClone.m_oTarget.InitParent = oClone;
			}
			return oClone;
		}
	} //class

	public class CASTSimpleReferenceExpr : CASTExpression
	{
		public CASTSimpleReferenceExpr(string name, CASTPosition oPos)
		{
			Name = name;
			Pos = oPos;
		}

		private string m_strName;
		/// <summary>
		/// The name
		/// </summary>
		public string Name
		{
			get
			{
				return m_strName;
			}
			set
			{
				m_strName = value;
			}
		}

		public string NameUp
		{
			get
			{
				if (m_strName != null)
					return CLexAnalyzer.GetID(m_strName).NameUp;
				return null;
			}
		}
		private CASTGenericArgCollection m_GenericArgs;
		public override CASTGenericArgCollection GenericArgs
		{
			get
			{
				return m_GenericArgs;
			}
			set
			{
				m_GenericArgs = value;
			}
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override EExprKind Kind
		{
			get
			{
				return EExprKind.SimpleReference;
			}
		}

		private CASTVariableDecl m_oOfVar;
		/// <summary>
		/// If this variable is used as a viewposition, the property OfVar points to the view
		/// </summary>
		public CASTVariableDecl OfVar
		{
			get
			{
				return m_oOfVar;
			}
			set
			{
				m_oOfVar = value;
			}
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override void CheckNonLocalVar()
		{
			if ((ResolvedElement != null) && (ResolvedElement is CASTVariableDecl))
			{
				// Procedure locals and instance members cannot be given the attributes checked
				// here. Static class members can.
				if( ( ResolvedElement.ParentObject is CASTProcedureDefinition ) ||
					( ( ResolvedElement.ParentObject is CASTClassDecl ) &&
					  !( (CASTVariableDecl)ResolvedElement ).IsStatic ) )
				{
					CError.Report(ErrorCode.ERR_LocalDataAttributes_SpecifiedOut, Pos);
				}//if
			}//if

			return;
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override string ExprName
		{
			get
			{
				return m_strName;
			}
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override void Cleanup()
		{
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override string ToString(List<ASTQueryClause> oParams)
		{
			string result = Name;
			ASTQueryFrom qfrom = null;
			ASTQueryBody qbody = null;
			if (oParams != null && oParams.Count > 0)
			{
				if (oParams[0] is ASTQueryFrom)
					qfrom = (ASTQueryFrom)oParams[0];
				else if (oParams[0] is ASTQueryBody)
					qbody = (ASTQueryBody)oParams[0];
				if (qfrom != null)
				{
					if (qfrom.X != null)
					{
						bool innerleft=false;
						List<int> lst=new List<int>();
						for (int i = 0; i < qfrom.X.Count; i++)
						{
							Dictionary<string, bool> xx = (Dictionary<string, bool>)qfrom.X[i];
							if(xx.ContainsKey(result))
							{
								lst.Add(i+1);
								if(xx[result])
								{
									innerleft=true;
								}
							}
						}
						// Each field containing this name gets a "__Cla_xN." prefix, where N is
						// its 1-based index in X. Prefixes are added in ascending order, so the
						// highest index ends up outermost; a name found in X[0] and X[2] becomes
						// "__Cla_x3.__Cla_x1.name".
						for(int i=0;i<lst.Count;i++)
							result="__Cla_x"+lst[i].ToString()+"."+result;
						//if field exists, it belongs to one of these X
						//it then needs an additional prefix based on
						//how many X have been joined
						//however, this prefix is not needed for the last
						//item on list since what already exists is all there is
						if(innerleft && (lst.Count>0) && (lst[lst.Count-1]!=qfrom.X.Count))
						{
							for(int i=lst[lst.Count-1]+1;i<=qfrom.X.Count;i++)
							{
								result="__Cla_x"+i.ToString()+"."+result;
							}
						}
					}
				}
				else if(qbody!=null)
				{
					// Inside a query body the join list comes from the enclosing query's FROM
					// clause. The prefixing rules are the same as for a FROM clause passed
					// directly.
					if(qbody.Query.From.X!=null)
					{
						bool innerleft=false;
						List<int> lst=new List<int>();
						for (int i = 0; i < qbody.Query.From.X.Count; i++)
						{
							Dictionary<string, bool> xx = (Dictionary<string, bool>)qbody.Query.From.X[i];
							if(xx.ContainsKey(result))
							{
								lst.Add(i+1);
								if(xx[result])
								{
									innerleft=true;
								}
							}
						}
						for(int i=0;i<lst.Count;i++)
							result="__Cla_x"+lst[i].ToString()+"."+result;
						//if field exists, it belongs to one of these X
						//it then needs an additional prefix based on
						//how many X have been joined
						//however, this prefix is not needed for the last
						//item on list since what already exists is all there is
						if(innerleft && (lst.Count>0) && (lst[lst.Count-1]!=qbody.Query.From.X.Count))
						{
							for(int i=lst[lst.Count-1]+1;i<=qbody.Query.From.X.Count;i++)
							{
								result="__Cla_x"+i.ToString()+"."+result;
							}
						}
					}
				}
			}
			if (Name.Contains("`") == false)
				return result;
			else
			{
				// A backtick marks a generic name, and everything from it onward is dropped. The
				// type arguments are then rendered in angle brackets, so "List`1" with one LONG
				// argument becomes "List<...>". This assumes GenericArgs is set whenever the name
				// contains a backtick.
				result = result.Substring(0, result.IndexOf('`'));
				for (int i = 0; i < GenericArgs.Count; i++)
				{
					if (i == 0)
						result += "<" + ((CASTType)GenericArgs[i]).ToString();
					else
						result += ", " + ((CASTType)GenericArgs[i]).ToString();
				}
				result += ">";
				return result;
			}
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override CASTElement ResolveNames(CASTElement oParent,CASTClassDecl oOwnerClass, object oParams)
		{
			//check if already called
			if (m_oResolvedName != null)
				return this;

			CASTElement oCESReturn = this;

			base.ResolveNames(oParent,oOwnerClass, oParams);

			//check if name is an equate
			if ((CurrentModule != null) && (CurrentModule.EquateExists(Name, Pos)))
			{
				CEquateInfo equ = CurrentModule.GetEquate(Name);
				// An ID equate is replaced by a reference to the equated name, which resolves to
				// itself. Any other equate becomes a literal with the equate's value.
				if (equ.Kind == LexemEnum.ID)
				{
					//for ID equates, the equated referenced name is used
					CASTSimpleReferenceExpr re = new CASTSimpleReferenceExpr(equ.Name, Pos);
					re.ResolvedParent = ParentObject;
					re.ResolvedElement = re;
					ResolvedElement = re;
					oCESReturn = re;
				}
				else
				{
					//for non-ID, a primitive is used in place of a reference
					CASTPrimitiveExpr prim = new CASTPrimitiveExpr((equ.Data is StringBuilder) ? equ.Data.ToString() : equ.Data, Pos);

					prim.ResolvedParent = ParentObject;
					prim.ResolvedElement = prim;
					ResolvedElement = prim;
					// Suppresses the duplicate error that would otherwise be reported at this
					// position for the substituted literal.
					CError.SkipErrorAt(Pos, true);       //compensate for unneeded error generated also
					oCESReturn = prim;
				}
			}
			else if (Name.Equals("NULL", StringComparison.CurrentCultureIgnoreCase) == false ||
					 ((ParentObject is CASTWithArgumentsExpr) && ((CASTWithArgumentsExpr)ParentObject).Expr == this))
			{
				// if it ends on the reference mark - it's a var on function call
				char lastchar = Name[Name.Length - 1];
				bool lastCharIsRef = (lastchar == '#') || (lastchar == '$') || (lastchar == '\"') || (lastchar == '?');
				object oParams1 = oParams;

				// if it is OMITTED(0) then simple OMITTED works too
				if (NameUp == "OMITTED" && ParentObject is CASTWithArgumentsExpr
					&& oParams != null && oParams is CASTExpressionCollection)
				{
					CASTExpressionCollection args = (CASTExpressionCollection)oParams;
					// OMITTED applied to a single parameter is looked up as if called with a
					// literal 0, so both forms pick the same overload.
					if (args.Count == 1 && (args[0] as CASTElement).ResolvedElement is CASTParameterDecl)
					{
						CASTExpressionCollection simpleOmit = new CASTExpressionCollection();
						simpleOmit.Add(new CASTPrimitiveExpr(0, Pos));
						oParams1 = simpleOmit;
					}
				}

				// The lookup uses oParams1, not oParams, so the OMITTED substitution above takes
				// part in overload selection.
				m_oResolvedName = ParentObject.Lookup(Name, NameUp, this, EASTElementKind.REFERENCE, oParams1, null, GenericArgs);

				if (m_oResolvedName == null)
				{
					//try this again - you never know
					if (lastCharIsRef)
						m_oResolvedName = ParentObject.Lookup(Name, NameUp, this, EASTElementKind.REFERENCE, this, null, GenericArgs);
				}

				//If resolved name is a member reference expression, we only want to reference the 2nd part (e.g. when resolving a constructor initialization expression),
				//thus provide an exchange new cloned element that contains it.
				if (m_oResolvedName is CASTMemberReferenceExpr)
				{
					// The replacement node becomes the return value, so the caller substitutes it
					// for this one. m_oResolvedName follows the clone's resolution.
					oCESReturn = ((CASTMemberReferenceExpr)m_oResolvedName).CloneBasedOn(this);
					m_oResolvedName = oCESReturn.ResolvedElement;
				}

				// A namespace hit is swapped for a procedure of the same name when one exists.
				// This is skipped when the name is already the member part of a member reference.
				if (m_oResolvedName != null && m_oResolvedName is CASTNamespace && !(ParentObject is CASTMemberReferenceExpr))
				{
					// It may be a member procedure of an namespace, so indirect lookup for it.
					CASTElement oProcedure = ParentObject.Lookup(Name, NameUp, this, EASTElementKind.PROCEDURE, oParams1, null, GenericArgs);
					if (oProcedure != null)
						// Procedure was found, use it instead.
						m_oResolvedName = oProcedure;
				}

				// Names starting with '?' are control field labels. They must not be qualified
				// members or called, and outside declarations they become the control's UseID
				// constant.
				if ((m_oResolvedName != null) && (Name[0] == '?') && (Name.Length>1))
				{
					if (ParentObject is CASTMemberReferenceExpr || (ParentObject is CASTWithArgumentsExpr && ((CASTWithArgumentsExpr)ParentObject).Expr == this))
					{
						CError.Report(ErrorCode.ERR_UnqualifiedMember, Pos, Name);
					}
					else
					{
						if (m_oResolvedName is CASTControlDecl || m_oResolvedName is CASTControlContainerDecl)
						{
							//A reference to a control field (not in a window/report declaration) -
							//We use the Clarion legacy field code for label usage.
							CASTPrimitiveExpr prim = new CASTPrimitiveExpr(((IASTControl)m_oResolvedName).UseID, Pos);
							oCESReturn = prim;
						}
					}
				}

				// if the name still has no resource - check to see if it's a member
				int iDotPos = Name.LastIndexOf(":");

				// A name containing ':' that did not resolve is retried as Owner:Member. Errors
				// are suppressed during the retry so that only ERR_UndeclaredId below is reported
				// when it also fails. SkipErrors(false) must follow on every path.
				if (m_oResolvedName == null && iDotPos > 0 && Name[0] != '?')
				{
					CError.SkipErrors(true);
					CASTSimpleReferenceExpr reOwner = new CASTSimpleReferenceExpr(Name.Substring(0, iDotPos), new CASTPosition(Pos));
					// The owner's region ends just before the ':'. For "Q:F" at column 10, iDotPos
					// is 1 and ColumnEnd is 10.
					reOwner.Reg.ColumnEnd = Pos.Column + iDotPos - 1;
					CASTMemberReferenceExpr mre = new CASTMemberReferenceExpr(reOwner, Name.Substring(iDotPos + 1), new CASTPosition(Pos));

					mre.ResolvedParent = ParentObject;
					reOwner.ResolvedParent = mre;
					mre.ResolveNames(oParent, oOwnerClass, oParams);
					mre.SREName = Name;
					oCESReturn = mre;
					m_oResolvedName = mre.ResolvedElement;
					CError.SkipErrors(false);
				}

				if (m_oResolvedName != null && m_oResolvedName is CASTDeclaration && ((CASTDeclaration)m_oResolvedName).NotSupported)
				{
					CError.Report(ErrorCode.ERR_NotSupported, Pos, Name);
				}

				// ERR_UndeclaredId is reported only when a compile unit is present, so lookups
				// without one fail silently.
				if ((CompileUnit != null) && (m_oResolvedName == null))
					CError.Report(ErrorCode.ERR_UndeclaredId, Pos, CASTType.GetReportName(Name));

				//Check that variable is defined before used
				//But only if they exist explicitly in source file...
				if (m_oResolvedName is CASTVariableDecl && !(OwnerClass is CASTFileDecl))
				{
					if (((CASTVariableDecl)m_oResolvedName).Pos != null)
					{
						CASTPosition pos = ((CASTVariableDecl)m_oResolvedName).Pos;

						// Declaration order is checked only within the same file, and the
						// comparison is by line only. Declarations in FILE-owned classes are
						// exempt.
						if (pos.File == Pos.File && pos.Line > Pos.Line)
						{
							CError.Report(ErrorCode.ERR_VariableBeforeUse, Pos, Name);
						}
					}
				}
			}

			//if variable is non local - check if inside procedure or not class
			if (m_oResolvedName is CASTVariableDecl)
			{
				CASTElement oParentProc = null;
				CASTElement temp = ParentObject;
				//first go up to nearest procedure
				for (; (temp != null) && !(temp is CASTProcedureDefinition); temp = temp.ParentObject)
				{
					oParentProc = temp;
				}

				//now check additional enclosing procedures
				CASTElement oOtherProc = m_oResolvedName.ParentObject;
				for (; (oOtherProc != null) && !(oOtherProc is CASTProcedureDefinition); oOtherProc = oOtherProc.ParentObject)
				{
					;
				}
				// We don't allow inside enclosing procedures anymore
				if ((temp != null) && (temp == oOtherProc) &&
					!(oParentProc is CASTVariableDecl))
				{
					//if current interrogated expression not contained inside any block statements or controls,
					//give error about it...
					temp = ParentObject;
					for (; (temp != null) && !(temp is CASTStatement) && !(temp is CASTControlContainerDecl) && !(temp is CASTFileDecl); temp = temp.ParentObject)
					{
					}
					if (!(temp is CASTStatement) && !(temp is CASTControlContainerDecl) && !(temp is CASTFileDecl))
					{
						CError.Report(ErrorCode.ERR_VariableBeforeUseInProc, Pos);
					}
				}
			}

			//check access
			if (m_oResolvedName != null && m_oResolvedName is CASTDeclaration)
			{
				// An inaccessible declaration is reported and then unresolved, so later stages
				// treat the name as unresolved.
				if (((CASTDeclaration)m_oResolvedName).IsAccessibleBy(OwnerClass) == false)
				{
					CError.Report(ErrorCode.ERR_NoAccess, Pos, ((CASTDeclaration)m_oResolvedName).FullName);
					m_oResolvedName = null;
				}
			}

			return (oCESReturn);
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override object Evaluate(Hashtable htPath)
		{
			if (Name.Equals("NULL", StringComparison.CurrentCultureIgnoreCase))
			{
				return null;
			}
			//if it's an enum item with a value expression thats not null,
			//check for circular reference and then evaluate recursively
			else if ((ResolvedElement is CASTEnumItem) && (((CASTEnumItem)ResolvedElement).ValueExpr != null))
			{
				// htPath holds the enum items currently being evaluated. Meeting one again means a
				// circular definition, reported as ERR_BadSetEquate, and evaluation yields
				// NotAValue.
				if (htPath.ContainsKey(ResolvedElement))
				{
					CError.Report(ErrorCode.ERR_BadSetEquate, ResolvedElement.Pos, false, true, ((CASTDeclaration)ResolvedElement).FullName);
					return NotAValue;
				}
				if (((CASTEnumItem)ResolvedElement).ValueExpr.ResolvedElement == null)
				{
					((CASTEnumItem)ResolvedElement).ValueExpr.ResolveNames(((CASTEnumItem)ResolvedElement).ParentObject, OwnerClass, null);
				}
				// The item is marked before its value expression is evaluated, so self-reference
				// is caught on the way down. It is removed afterwards, so later reuse within
				// the same htPath is not treated as circular.
				htPath[ResolvedElement] = string.Empty;
				object ret = ((CASTEnumItem)ResolvedElement).ValueExpr.Evaluate(htPath);
				htPath.Remove(ResolvedElement);

				if (ret != NotAValue)
				{
					// Enum item values computed from an expression are always converted to LONG.
					return RTLSupport.CastObjectToLong(ret);
				}
				else
				{
					return ret;
				}
			}
			else if (ResolvedElement is CASTEnumItem)
				return ((CASTEnumItem)ResolvedElement).Value;

			//equate found, evaluate that expression
			if ((CurrentModule != null) && (CurrentModule.EquateExists(Name, Pos)))
			{
				CEquateInfo e = CurrentModule.GetEquate(Name);
				return (e.Data is StringBuilder) ? e.Data.ToString() : e.Data;
			}

			return NotAValue;
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override CASTType GetExprType()
		{
			// The type is computed only after resolution. Before resolution it returns null and
			// caches nothing.
			if (m_oExprType == null && m_oResolvedName != null)
			{
				//if NULL constant, set type to handle when using NULL as value
				if (Name.Equals("NULL", StringComparison.CurrentCultureIgnoreCase))
				{
					m_oExprType = new CASTType(EClarType.NULL);
					m_oExprType.Access = ERWAccess.READONLY;
					m_oExprType.IsReference = true;
					m_oExprType.InitParent = this;
				}
				else
					m_oExprType = base.GetExprType();
			}

			return m_oExprType;
		}

		public override int GetOffset()
		{
			if (ResolvedElement is IASTFileField)
				return ((IASTFileField)ResolvedElement).GetOffset();

			return 0;
		}

		public override int GetGroupOffset()
		{
			if (ResolvedElement is IASTFileField)
				return ((IASTFileField)ResolvedElement).GetGroupOffset();

			return 0;
		}

		public override string GetFEQName()
		{
			return Name;
		}

		public override string GetErrorLogName()
		{
			return Name;
		}
		public override object Clone()
		{
			CASTSimpleReferenceExpr oClone = (CASTSimpleReferenceExpr)base.Clone();
			// Generic arguments are deep-copied and re-parented to the clone, so the clone does
			// not share them with this node.
			if (GenericArgsExists)
			{
				oClone.m_GenericArgs = (CASTGenericArgCollection)m_GenericArgs.Clone();
				oClone.m_GenericArgs.SetParent(oClone);
			}
			return oClone;
		}
	} //class

	/// <summary>
	/// SELF access expression
	/// </summary>
	public class CASTSelfReferenceExpr : CASTExpression
	{
		public CASTSelfReferenceExpr()
		{
		}
		public CASTSelfReferenceExpr(CASTPosition oPos)
		{
			Pos = oPos;
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override EExprKind Kind
		{
			get
			{
				return EExprKind.Self;
			}
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override bool IsTypeOnly()
		{
			return false;
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override void CheckNonLocalVar()
		{
			CError.Report(ErrorCode.ERR_LocalDataAttributes_SpecifiedOut, Pos);
			return;
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override string ExprName
		{
			get
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override void Cleanup()
		{
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override string ToString(List<ASTQueryClause> oParams)
		{
			return "self";
		}

		/// <summary>
		/// Resolve this construct, by resolving inner construct names
		/// </summary>
		/// <param name="oParent"></param>
		/// <param name="oOwnerClass"></param>
		/// <param name="oParams"></param>
		/// <returns></returns>
		public override CASTElement ResolveNames(CASTElement oParent,CASTClassDecl oOwnerClass,Object oParams)
		{
			//check if already called
			if (m_oResolvedName != null)
				return this;

			base.ResolveNames(oParent,oOwnerClass, oParams);

			//self refers to a class in which this procedure is defined
			m_oResolvedName = ParentObject.Lookup(String.Empty, String.Empty, this, EASTElementKind.SELF, null, null, null);
			if (m_oResolvedName == null)
			{
				//also ok to use reference parameter referencing Self
				m_oResolvedName = ParentObject.Lookup("Self", "SELF", this, EASTElementKind.REFERENCE, null, null, null);
				if ((CurrentModule.CompileMode == ECompileMode.APPLICATION) &&
					(m_oResolvedName == null))
				{
					CError.Report(ErrorCode.ERR_SelfOutsideClass, Pos);
				}
			}//if

			//Self cannot refer to a procedure definition
			if (m_oResolvedName is CASTProcedureDefinition)
				m_oResolvedName = null;

			//only classes can have a self pointer
			if (m_oResolvedName != null)
			{
				CASTElement oProc = this;
				// Every static variable between this node and its procedure reports an error, but
				// resolution is kept.
				for (; (oProc != null) && !(oProc is CASTProcedureDefinition); oProc = oProc.ParentObject)
				{
					if ((oProc is CASTVariableDecl) && (((CASTVariableDecl)oProc).IsStatic))
					{
						//static variable present - give error (does not break main resolution)
						CError.Report(ErrorCode.ERR_NoSelfInStaticProcedure, Pos, ((CASTVariableDecl)oProc).Name);
					}
				} //for
				//static procedure not allowing SELF rule
				if (oProc is CASTProcedureDefinition)
				{
					// Assumes a procedure definition always resolves to a CASTProcedureDecl or
					// null.
					CASTProcedureDecl pd = (CASTProcedureDecl)((CASTProcedureDefinition)oProc).ResolvedElement;
					if ((pd != null) && (pd.IsStatic))
					{
						//static procedure present - give error (does not break main resolution)
						CError.Report(ErrorCode.ERR_NoSelfInStaticProcedure, Pos, pd.GetReportName(null));
					}
				}
			}//if
			return this;
		} //ResolveNames
	}//class

	/// <summary>
	/// PARENT access expression
	/// </summary>
	public class CASTParentReferenceExpr : CASTExpression
	{
		public CASTParentReferenceExpr(CASTPosition oPos)
		{
			Pos = oPos;
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override EExprKind Kind
		{
			get
			{
				return EExprKind.Parent;
			}
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override bool IsTypeOnly()
		{
			return false;
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override void CheckNonLocalVar()
		{
			CError.Report(ErrorCode.ERR_LocalDataAttributes_SpecifiedOut, Pos);
			return;
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override string ExprName
		{
			get
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override void Cleanup()
		{
		}

		/// <summary>
		/// see base class
		/// </summary>
		public override string ToString(List<ASTQueryClause> oParams)
		{
			return "parent";
		}
		private CASTGenericArgCollection m_GenericArgs;
		public override CASTGenericArgCollection GenericArgs
		{
			get
			{
				return m_GenericArgs;
			}
			set
			{
				m_GenericArgs = value;
			}
		}
		/// <summary>
		/// see base class
		/// </summary>
		public override CASTElement ResolveNames(CASTElement oParent,CASTClassDecl oOwnerClass, object oParams)
		{
			//check if already called
			if (m_oResolvedName != null)
				return this;

			base.ResolveNames(oParent,oOwnerClass, oParams);

			//parent refers to the parent class in which this procedure is defined
			m_oResolvedName = ParentObject.Lookup(String.Empty, String.Empty, this, EASTElementKind.PARENT, null, null, null);
			if (m_oResolvedName == null)
				CError.Report(ErrorCode.ERR_UseOfParentNotValid, Pos);

			//Parent cannot refer to a procedure definition
			if (m_oResolvedName is CASTProcedureDefinition)
				m_oResolvedName = null;

			//only classes can have a parent pointer
			//and then only in non static procedure
			if (m_oResolvedName != null)
			{
				CASTElement oProc = this;
				for (; (oProc != null) && !(oProc is CASTProcedureDefinition); oProc = oProc.ParentObject)
				{
					//just climb up
				} //for
				//static procedure not allowing PARENT rule
				if (oProc is CASTProcedureDefinition)
				{
					CASTProcedureDecl pd = (CASTProcedureDecl)((CASTProcedureDefinition)oProc).ResolvedElement;
					if ((pd != null) && (pd.IsStatic))
					{
						//parent reference in a static procedure - give error (does not break main resolution)
						CError.Report(ErrorCode.ERR_NoParentInStaticProcedure, Pos, pd.GetReportName(null));
					}
				}
			}//if
			return this;
		} //ResolveNames
	}//class
}//namespace
