/*
 * Models one procedure declaration in the syntax tree: a plain procedure, a class method, or a
 * procedure type used as a delegate. A declaration comes either from source, through the name and
 * position constructors, or from .NET metadata, where the Reflection and Cecil paths both end in
 * InitDecl to build the return type and parameters. Later passes run ResolveNames (which calls
 * ProcessAttributes), then CheckTypes and CheckInheritance, and AcceptsArguments is used to match
 * calls against overloads. Generic use goes through GetConstructed, which clones the declaration
 * and substitutes types through a generic context, and through Infer, which deduces type arguments
 * from a call. Most boolean properties are bits in the shared m_iFlags field. Clone copies
 * references, so a clone shares its parameters, return type and generic parameters with its source
 * until they are replaced.
 */
using System;
using System.Collections;

using Clarion;

namespace ClarionCompiler.AST
{
	/// <summary>
	/// This class represents a procedure declaration.  This is used to declare
	/// a procedure either inside a class, within a module or within a procedure.
	/// It contains parameters, return type and the code associated with the
	/// procedure, if it is defined,
	/// </summary>
	public class CASTProcedureDecl : CASTDeclaration, IASTWithParamters, ICloneable, IASTWithGenericParams
	{
		#region Constructor for Procedures
		public CASTProcedureDecl()
		{
		}

		public CASTProcedureDecl(string name)
		{
			this.OriginalName= name;
		}
		
		public CASTProcedureDecl(string name, CASTPosition oPos)
		{
			this.OriginalName= name;
			this.Pos= oPos;
		}

		#region .NET Constructors
		/// <summary>
		/// Builds a declaration from reflected return and parameter types. bHasPointers comes back
		/// true when the return type or any parameter type is a pointer.
		/// </summary>
		public CASTProcedureDecl(CASTElement oParent, string strName, Type oRetType,
			System.Reflection.ParameterInfo[] arrParams, ref bool bHasPointers)
		{
			InitDecl(oParent, strName, oRetType, arrParams, ref bHasPointers);
		}
		
		/// <summary>
		/// Cecil counterpart of the reflection constructor above, with the same meaning for
		/// bHasPointers.
		/// </summary>
		public CASTProcedureDecl(CASTElement oParent, string strName,
			Mono.Cecil.TypeReference oRetType,
			Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> arrParams, ref bool bHasPointers)
		{
			InitDecl(oParent, strName, oRetType, arrParams, ref bHasPointers);
		}
		#endregion

		#region REFLECTION Constructors to build procedures from .NET libraries
		/// <summary>
		/// Builds a declaration from a reflected method. A generic method gets its name suffixed
		/// with a backtick and the count of its type arguments. Each type argument then becomes a
		/// CASTGenericParam. InitDecl runs before those parameters are added, so parameter types
		/// are built while GenericParams is still null.
		/// </summary>
		public CASTProcedureDecl(CASTElement oParent, System.Reflection.MethodInfo met,
			ref bool bHasPointers)
		{
			string strName= met.Name;
			Type oRetType= met.ReturnType;
			System.Reflection.ParameterInfo[] arrParams= met.GetParameters();
			
			if (met.IsGenericMethod)
			{
				Type[] oGenericArgs= met.GetGenericArguments();
				if (oGenericArgs.Length>0)
				{
					// Example: a method Map with two type arguments is stored as "Map`2";
					// StripName later cuts the name back to "Map" at the backtick.
					strName += "`"+ oGenericArgs.Length.ToString();
					InitDecl(oParent, strName, oRetType, arrParams, ref bHasPointers);
					// GenericParams is created only when the first argument arrives, so a
					// non-generic procedure keeps it null, which is what HasGenericParams and
					// GenericParamsExists test.
					foreach (Type oArg in oGenericArgs)
					{
						CASTGenericParam oGenericParam= new CASTGenericParam(oArg);
						oGenericParam.InitParent= this;
						if (this.GenericParams==null)
							this.GenericParams= new CASTGenericParamCollection();
						this.GenericParams.Add(oGenericParam);
					}
				}
				else
					InitDecl(oParent, strName, oRetType, arrParams, ref bHasPointers);
			}
			else
				InitDecl(oParent, strName, oRetType, arrParams, ref bHasPointers);
		}

		/// <summary>
		/// Cecil version of the method constructor. There is no IsGenericMethod test here; a
		/// non-zero GenericParameters count alone adds the backtick suffix and the generic
		/// parameters.
		/// </summary>
		public CASTProcedureDecl(CASTElement oParent, Mono.Cecil.MethodDefinition met,
			ref bool bHasPointers)
		{
			string strName= met.Name;
			Mono.Cecil.TypeReference oRetType= met.ReturnType;
			Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> arrParams= met.Parameters;
			Mono.Collections.Generic.Collection<Mono.Cecil.GenericParameter> oGenericArgs= met.GenericParameters;

			if (oGenericArgs.Count>0)
			{
				strName += "`"+ oGenericArgs.Count.ToString();
				InitDecl(oParent, strName, oRetType, arrParams, ref bHasPointers);
				foreach (Mono.Cecil.GenericParameter oArg in oGenericArgs)
				{
					CASTGenericParam oGenericParam= new CASTGenericParam(oArg);
					oGenericParam.InitParent= this;
					if (this.GenericParams==null)
						this.GenericParams= new CASTGenericParamCollection();
					this.GenericParams.Add(oGenericParam);
				}
			}
			else
				InitDecl(oParent, strName, oRetType, arrParams, ref bHasPointers);
		}
		#endregion

		#endregion

		#region Local Field Accessors

		#region Generics
		/// <summary>
		/// Set only on the copy returned by GetConstructed, and it maps this procedure's generic
		/// parameters to concrete arguments. GetGenericArgs, CheckConstraints and GetFullSignature
		/// read it; it stays null on the unconstructed declaration.
		/// </summary>
		private CASTGenericContext m_ConstructedContext= null;
		/// <summary>
		/// Re-entrancy guard for GetConstructed. While it is set, a nested call returns this
		/// unchanged instead of recursing.
		/// </summary>
		private bool m_bIsConstructing= false;
		/// <summary>
		/// Holds the result of ProcessAccessModifiers from ResolveNames. ProcessAttributes later
		/// reads it to decide whether a static constructor with a non-private access modifier is
		/// quietly made PRIVATE or reported with E562.
		/// </summary>
		private bool m_bDefAM= false;

		public CASTGenericContext ConstructedContext
		{
			get {return m_ConstructedContext;}
		}

		public override EDeclKind Kind
		{
			get {
				return EDeclKind.ProcDecl;
			}
		}

		public bool HasGenericParams
		{
			get{
				return GenericParams!=null;
			}
		}

		/// <summary>
		/// Same test as HasGenericParams; both read GenericParams for null.
		/// </summary>
		public bool GenericParamsExists
		{
			get {
				return GenericParams!=null;
			}
		}
		#endregion

		protected CASTType m_oInterface;
		/// <summary>
		/// The setter parents the type to this procedure. A non-null Interface makes CheckTypes
		/// require the Inline flag.
		/// </summary>
		public CASTType Interface
		{
			get {
				return m_oInterface;
			}
			set {
				m_oInterface= value;
				if (m_oInterface!=null)
					m_oInterface.InitParent= this;
			}
		}
		
		private CASTClassDecl m_DelegateClass= null;
		/// <summary>
		/// Built on first read and cached. It is null whenever the Delegate flag is off, even when
		/// a class was cached earlier. Lookup uses it to resolve member references such as Invoke
		/// on a procedure type.
		/// </summary>
		public CASTClassDecl DelegateClass
		{
		    get 
			{
				if (!Delegate)
					return null;
				if (m_DelegateClass==null)
				   m_DelegateClass= MakeDelegateClass(); 
				return m_DelegateClass;
			}
		}

		/// <summary>
		/// Produces the class that represents this procedure type. It derives from
		/// System.MulticastDelegate, carries this procedure's name, access and generic parameters,
		/// and holds Invoke, BeginInvoke and EndInvoke, each cloned from this declaration so they
		/// inherit its return type and flags.
		/// </summary>
		private CASTClassDecl MakeDelegateClass()
		{
			if (!Delegate)
				return null;
			
			CASTClassDecl oCDecl= new CASTClassDecl();
			oCDecl.Pos= this.Pos;
			oCDecl.AccessModifier= this.AccessModifier;
			oCDecl.IsDelegate= true;
			oCDecl.OriginalName= this.Name;
			oCDecl.GenericParams= this.GenericParams;
			// The class is parented to the procedure's own parent, so it sits at the same level as
			// the procedure rather than inside it.
			oCDecl.InitParent= this.ParentObject;
			CASTType oBaseType = new CASTType(typeof(System.MulticastDelegate));
			oBaseType.InitParent= this;
			oBaseType.Pos= this.Pos;
			oBaseType.ForceResolve();
			oCDecl.Parent= oBaseType;
			oCDecl.Declarations= new CASTDeclarationCollection();
			
			CASTProcedureDecl oMethodDecl;
			// The clone shares this declaration's parameter collection and return type. Invoke
			// keeps both, so it has exactly the delegate's signature.
			oMethodDecl= (CASTProcedureDecl) this.Clone();
			oMethodDecl.OriginalName= "Invoke";
			oMethodDecl.AccessModifier= EAccessModifier.PUBLIC;
			// Clearing Delegate on the copy keeps Invoke from being treated as a procedure type
			// itself; with the flag off, its DelegateClass is null and CanBeUsedAsType is false.
			oMethodDecl.Delegate= false;
			oMethodDecl.InitParent= oCDecl;
			oMethodDecl.GivenName= oMethodDecl.OriginalName;
			oCDecl.Declarations.Add(oMethodDecl);

			oMethodDecl= (CASTProcedureDecl) this.Clone();
			oMethodDecl.OriginalName= "BeginInvoke";
			oMethodDecl.AccessModifier= EAccessModifier.PUBLIC;
			oMethodDecl.Delegate= false;
			oMethodDecl.InitParent= oCDecl;
			oMethodDecl.GivenName= oMethodDecl.OriginalName;
			// A new collection is assigned before appending the two extra parameters, so the
			// shared collection of this declaration is not changed.
			oMethodDecl.Parameters = new CASTParameterCollection();
			if (this.ParametersExists)
			{
				foreach (CASTParameterDecl oPar in this.Parameters.Items)
					oMethodDecl.Parameters.Add(oPar);
			}
			// The callback and state parameters are made READWRITE so BeginInvoke callers can pass
			// ordinary writable values.
			CASTType oAsyncCallback= new CASTType(typeof(AsyncCallback));
			oAsyncCallback.Pos= this.Pos;
			oAsyncCallback.InitParent= this;
			oAsyncCallback.Access= ERWAccess.READWRITE;
			oAsyncCallback.ForceResolve();
			CASTType oArgsType= new CASTType(typeof(object));
			oArgsType.Pos= this.Pos;
			oArgsType.InitParent= this;
			oArgsType.Access= ERWAccess.READWRITE;
			oArgsType.ForceResolve();
			CASTType oRetType= new CASTType(typeof(IAsyncResult));
			oRetType.Pos= this.Pos;
			oRetType.InitParent= this;
			oRetType.ForceResolve();
			oMethodDecl.Parameters.Add(new CASTParameterDecl(oAsyncCallback));
			oMethodDecl.Parameters.Add(new CASTParameterDecl(oArgsType));
			// The ReturnType setter forces READONLY on oRetType. The READWRITE copy taken next is
			// therefore needed for EndInvoke's parameter.
			oMethodDecl.ReturnType= oRetType;
			CASTType boRetType= (CASTType) oRetType.Clone();
			boRetType.Access= ERWAccess.READWRITE;
			oCDecl.Declarations.Add(oMethodDecl);

			oMethodDecl= (CASTProcedureDecl) this.Clone();
			oMethodDecl.OriginalName= "EndInvoke";
			oMethodDecl.AccessModifier= EAccessModifier.PUBLIC;
			oMethodDecl.Delegate= false;
			oMethodDecl.InitParent= oCDecl;
			oMethodDecl.GivenName= oMethodDecl.OriginalName;
			// The clone's collection is still this declaration's shared one. Only its by-ref and
			// out parameters are copied into EndInvoke, followed by the IAsyncResult. Example:
			// (LONG a, *LONG b) gives EndInvoke(*LONG b, IAsyncResult).
			CASTParameterCollection paramsCollection= oMethodDecl.Parameters;
			oMethodDecl.Parameters = new CASTParameterCollection();
			if (paramsCollection!=null)
			{
				foreach (CASTParameterDecl oPar in paramsCollection.Items)
				{
					if ((oPar.ByRef) || (oPar.IsOut))
						oMethodDecl.Parameters.Add(oPar);
				}
			}
			oMethodDecl.Parameters.Add(new CASTParameterDecl(boRetType));
			oCDecl.Declarations.Add(oMethodDecl);

			return oCDecl;
		}

		private CASTGenericParamCollection m_GenericParams= null;
		public CASTGenericParamCollection GenericParams
		{
			get {return m_GenericParams;}
			set {m_GenericParams= value;}
		}

		// makes an arg collection using stored generic params
		public CASTGenericArgCollection GetGenericArgs()
		{
			// Null for a non-generic procedure and for one that has not been constructed.
			// Otherwise each parameter's virtual type is resolved through the stored context,
			// giving the concrete type arguments in declaration order.
			if (!GenericParamsExists)
				return null;
			
			if (m_ConstructedContext==null)
				return null;
			
			CASTGenericArgCollection oNewArgs= new CASTGenericArgCollection();
			foreach (CASTGenericParam oParam in GenericParams.Items)
			{
				oNewArgs.Add(MakeVirtualType(oParam).GetConstructed(m_ConstructedContext));
			}
			return oNewArgs;
		}

		// makes an arg collection of virtual types from params
		public CASTGenericArgCollection MakeVirtualArgs()
		{
			if (!GenericParamsExists)
				return null;
			
			CASTGenericArgCollection oNewArgs= new CASTGenericArgCollection();
			foreach (CASTGenericParam oParam in GenericParams.Items)
			{
				oNewArgs.Add(MakeVirtualType(oParam));
			}
			return oNewArgs;
		}

		/// <summary>
		/// Wraps each generic parameter in an infer type. Infer constructs a copy with these as
		/// arguments, so InferFrom calls on its parameter types record the deduced types in them.
		/// </summary>
		public CASTGenericArgCollection MakeInferArgs()
		{
			if (!GenericParamsExists)
				return null;
			
			CASTGenericArgCollection oNewArgs= new CASTGenericArgCollection();
			foreach (CASTGenericParam oParam in GenericParams.Items)
			{
				oNewArgs.Add(MakeInferType(oParam));
			}
			return oNewArgs;
		}


		/// <summary>
		/// The order of the tests matters. A non-generic procedure in a non-generic owner class
		/// counts as constructed without looking at its types. A generic one without a context does
		/// not. Otherwise the return type and every parameter type must themselves be constructed.
		/// When the owner class is null, the first test does not apply and the type checks decide.
		/// </summary>
		public bool IsConstructed
		{
			get {
				if ((!HasGenericParams) && (m_oOwnerClass) != null && (!m_oOwnerClass.IsGeneric))
					return true;
				if (HasGenericParams && m_ConstructedContext==null)
					return false;
				if ((ReturnType!=null) && (!ReturnType.IsConstructed))
					return false;
				if (ParametersExists)
				{
					foreach (CASTParameterDecl oParam in Parameters.Items)
					{
						if (!oParam.Type.IsConstructed)
							return false;
					}
				}

				return true;
			}
		}

		/// <summary>
		/// Wraps GenGenericContext with this procedure's own generic parameters; InheritConstraints
		/// uses it to build a parent-to-child mapping.
		/// </summary>
		public CASTGenericContext MakeContext(
			CASTGenericContext context, CASTGenericArgCollection args)
		{
			context = GenGenericContext(context, args, this.GenericParams);
			return context;
		}


		// Takes args for the generic params of this procedure and returns
		// a copy of the procedure with all generic usages resolved.  If the
		// procedure does not depend on generic params, returns itself since
		// no construction needs to happen;
		public CASTProcedureDecl GetConstructed(
			CASTGenericContext context, CASTGenericArgCollection args)
		{
			// Every exit path below clears the guard again; an exception on the way would leave it
			// set.
			if (m_bIsConstructing)
				return this;
			m_bIsConstructing= true;

			// Read before the context is built, so it reflects the declaration as it stands, not
			// the copy.
			bool bIsConstructed= this.IsConstructed;
			context = GenGenericContext(context, args, this.GenericParams);
			
			// A null or empty context means there is nothing to substitute, and the original
			// declaration is returned.
			if (context == null || context.Count == 0)
			{
				m_bIsConstructing= false;
				return this;
			}

			CASTProcedureDecl oProdDecl= (CASTProcedureDecl) this.Clone();
			oProdDecl.m_ConstructedContext= context;
			
			// An already constructed procedure still gets a clone, so the copy carries the context
			// that GetGenericArgs and GetFullSignature rely on.
			if  (bIsConstructed)
			{
				m_bIsConstructing= false;
				return oProdDecl;
			}
			
			if (ReturnType != null)
			{
				oProdDecl.ReturnType= ReturnType.GetConstructed(context);
				// The setter forces READONLY on the constructed return type. When the original
				// return type had a different access, a clone is given that access, so the object
				// GetConstructed returned is left unchanged.
				if (ReturnType.Access != oProdDecl.ReturnType.Access)
				{
					oProdDecl.ReturnType= (CASTType)oProdDecl.ReturnType.Clone();
					oProdDecl.ReturnType.Access= ReturnType.Access;
				}
			}
			if (ParametersExists)
			{
				// Until this assignment the copy shares the original's parameter collection;
				// constructing it replaces that with substituted parameter types.
				oProdDecl.Parameters= Parameters.GetConstructed(context);
			}

			m_bIsConstructing= false;

			return oProdDecl;
		}

		/// <summary>
		/// Deduces generic type arguments from the expressions passed in a call, and returns null
		/// when they cannot match. The fixed parameter count must equal the argument count, unless
		/// the last parameter is a params array, in which case at least that many arguments are
		/// required. Optional parameters get no allowance here.
		/// </summary>
		public CASTGenericArgCollection Infer(object oParams)
		{
			if (!(oParams is CASTExpressionCollection))
				return null;
			if (!ParametersExists)
				return null;
			
			CASTExpressionCollection oPassedParams= (CASTExpressionCollection) oParams;
			
			int iToCheck= Parameters.Count;
			if (iToCheck==0)
				return null;
			bool bHaveParams= false;
			// A trailing params parameter is left out of the fixed count. Example: (T a, params
			// T[] rest) gives iToCheck 1, so one, two or three arguments pass the count check and
			// zero arguments fail.
			if (((CASTParameterDecl)Parameters.Items[Parameters.Count-1]).IsParams)
			{
				iToCheck--;
				bHaveParams= true;
			}
			
			if ((iToCheck>oPassedParams.Count) || (!bHaveParams && iToCheck!=oPassedParams.Count))
				return null;
			
			// make an arg collection of InferTypes for our params

			CASTGenericArgCollection oArgs= MakeInferArgs();
			
			// we need to build a procedure with params as infer types so that
			// inferred args are assigned correctly to the infer types

			CASTProcedureDecl oIProc= GetConstructed(null, oArgs);

			// still have to do ref type checks in the PR/FV, and just know that
			// if the types infer ok, we have a match..
			
			// check the non-varargs first
			for (int i=0; i < iToCheck; i++)
			{
				CASTParameterDecl oParam = 
					(CASTParameterDecl) oIProc.Parameters.Items[i];
				CASTExpression oPassedParam= (CASTExpression) oPassedParams[i];
				// A lambda has no type of its own until it is resolved against the parameter's
				// (infer) type. A lambda that cannot be resolved rules out the match.
				if (oPassedParam is CASTLambdaExpr)
				{
					oPassedParam= ((CASTLambdaExpr)oPassedParam).InferAndResolveClone(oParam.Type);
					if (oPassedParam==null)
						return null;
				}

				CASTType oPassedType= oPassedParam.GetExprType();
				
				// Parameters whose type is already inferred are skipped. A failed InferFrom means
				// the argument type conflicts with what was deduced so far.
				if (oPassedType!=null && !(oParam.Type.IsInferred))
				{
					bool bResult= oParam.Type.InferFrom(oPassedType);
					if (!bResult)
						return null;
				}
			}

			// check the varargs
			if (bHaveParams && oPassedParams.Count > iToCheck)
			{
				CASTType oPassedType= 
					((CASTExpression)oPassedParams[iToCheck]).GetExprType();

				CASTParameterDecl oParam = 
					(CASTParameterDecl) oIProc.Parameters.Items[iToCheck];
 
				if (!oParam.Type.IsInferred)
				{
					bool bResult= oParam.Type.InferFrom(oPassedType);
					if (!bResult)
						return null;
				}
			}

			// Every infer type must have received a type. A type parameter that no argument
			// mentions, for example one used only in the return type, leaves its slot empty, and
			// the whole inference returns null.
			CASTGenericArgCollection collArgs= new CASTGenericArgCollection();
			foreach (CASTType tpType in oArgs)
			{
				CASTInferType oInfer= (CASTInferType) tpType.ResolvedElement;
				if (oInfer.Type==null)
				{
					return null;
				}
				else
				{
					collArgs.Add(oInfer.Type);
				}
			}

			return collArgs;
		}

		/// <summary>
		/// Infers this procedure's generic types from another parameter list and a return type,
		/// position by position. A parameter whose type is already inferred, or whose dimensions or
		/// extended dimensions differ from the other side, is skipped rather than failing. A count
		/// mismatch fails at once.
		/// </summary>
		public bool SetInfer(CASTParameterCollection parms, CASTType tpRet)
		{
			if (this.Parameters.Count != parms.Count)
				return false;

			if (ParametersExists)
			{
				int idx= 0;
				foreach (CASTParameterDecl oPar in this.Parameters.Items)
				{
					CASTType thisType= oPar.Type;
					CASTType oType= ((CASTParameterDecl)parms.Items[idx]).Type;
					if (!thisType.IsInferred && thisType.Dimensions == oType.Dimensions && thisType.EqualExtDims(oType))
					{
						bool bResult= thisType.InferFrom(oType);
						if (!bResult)
							return false;
					}
					idx++;
				}
			}

			if (ReturnType != null && !ReturnType.IsInferred)
			{
				bool bResult= ReturnType.InferFrom(tpRet);
				if (!bResult)
					return false;
			}
			
			return true;
		}

		public void CheckConstraints()
		{
			// Uses the context stored by GetConstructed and discards the result.
			CheckConstraints(m_ConstructedContext);
		}

		public bool CheckConstraints(CASTGenericContext context)
		{
			if (!HasGenericParams)
				return true;
			
			// Without a context nothing is bound yet, so there is nothing to check and the call
			// reports success.
			if (context==null)
				return true;

			bool result= true;
			foreach (CASTGenericParam genParam in this.GenericParams.Items)
			{
				// Because && short-circuits, once one parameter fails, CheckConstraints is not
				// called on the parameters after it.
				result= result && genParam.CheckConstraints(context);
			}

			return result;
		}

		/// <summary>
		/// Follows constructor chaining to detect cycles. When the definition's first statement is
		/// a call on SELF that resolves to a procedure, this procedure is recorded in htAlready and
		/// the check continues from the callee. Reaching a recorded procedure again reports E555 at
		/// the call's position. Example: A calls SELF.B and B calls SELF.A. Calls through PARENT
		/// are not followed.
		/// </summary>
		public void CheckCtorChain(Hashtable htAlready, CASTPosition pos)
		{
			if (htAlready.Contains(this))
			{
				CError.Report(ErrorCode.E555_cyclic_ctor_chain, pos);
				return;
			}
			CASTProcedureDefinition oNextDecl= 
				this.ResolvedElement as CASTProcedureDefinition;
			
			if (oNextDecl != null && oNextDecl.CodeExists && oNextDecl.Code.Count>0)
			{
				CASTExpressionStmt oStmt= 
					 oNextDecl.Code[0] as CASTExpressionStmt;
				
				if (oStmt!=null)
				{
					CASTExpression oExpr= oStmt.Expr; 
					// A call with arguments wraps the member reference; unwrapping it lets both
					// SELF.B and SELF.B(x) be recognised.
					if (oExpr is CASTWithArgumentsExpr)
						oExpr= ((CASTWithArgumentsExpr)oExpr).Expr;
					if (oExpr is CASTMemberReferenceExpr &&
						((CASTMemberReferenceExpr)oExpr).TargetObject
						is CASTSelfReferenceExpr)
					{
						CASTProcedureDecl oProc= 
							oExpr.ResolvedElement as CASTProcedureDecl;
						if (oProc!=null)
						{
							htAlready.Add(this, "");
							oProc.CheckCtorChain(htAlready, oExpr.Pos);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the return type and parameter list from reflection data. A missing return type
		/// becomes ANY. A non-array return of a non-value type is marked as a reference, and any
		/// array return is marked as an array reference. bHasPointers starts from the return type
		/// and accumulates over the parameters.
		/// </summary>
		private void InitDecl(CASTElement oParent, string strName, Type oRetType,
		     System.Reflection.ParameterInfo[] arrParams, ref bool bHasPointers)
		{
			Parameters           = new CASTParameterCollection();
			ResolvedParent       = oParent;
			OriginalName         = strName;
			m_oReturnType        = (oRetType!=null)? (new CASTType(oRetType)) :
					(new CASTType(EClarType.ANY));
			m_oReturnType.Access = ERWAccess.READONLY;
			m_oReturnType.ResolvedParent= this;
				
			if (m_oReturnType.Dimensions == 0)
				m_oReturnType.IsReference= (oRetType!=null) && (!oRetType.IsValueType);
			else
				m_oReturnType.IsArrayReference= true;
				
			bHasPointers= m_oReturnType.IsPointer();

			bool bOptional= false;
			CASTParameterDecl oPar;
			CASTParameterDecl oPrev = null;
			foreach (System.Reflection.ParameterInfo info in arrParams)
			{
				bOptional  = false;
				oPar = new CASTParameterDecl();
				oPar.OriginalName = info.Name;
				oPar.ByRef = info.ParameterType.IsByRef;
				// A parameter counts as out only when reflection marks it out, it is by-ref, and
				// it is not also marked in. Being out then forces ByRef.
				oPar.IsOut = 
				   (info.IsOut) && (info.ParameterType.IsByRef) && (!info.IsIn);
				if (oPar.IsOut)
					oPar.ByRef= true;

				Type oType= info.ParameterType;
				// a by-ref parameter is typed by the type it refers to, as the Cecil form strips its "&"
				if (oType.IsByRef)
					oType= oType.GetElementType();
				// By default, reference-ness follows whether the referred-to type is a value type.
				// The ParamTypeAttribute branches below override it.
				bool bIsRef= !oType.IsValueType;
				CASTType oCType= null;

				Object obj= CompileUnit.GetCustomAttribute(
					typeof(ParamTypeAttribute), info);
				if (obj != null)
				{
					EParamType ePType= ((ParamTypeAttribute)obj).ParamType;
					// The Optional bit is read and then cleared, so the remaining value can be
					// compared against exactly one of the As... kinds. Example: AsString|Optional
					// gives optional and a CLASTRING type.
					bOptional= ((ePType&EParamType.Optional)==EParamType.Optional);
					ePType &= ~EParamType.Optional;
					if (ePType==EParamType.AsAny)
					{
						oCType= new CASTType(EClarType.ANY);
						bIsRef= false;
					}
					else if (ePType==EParamType.AsAnyRef)
					{
						// a variable by reference, like *? (BIND's variable): passed as a ClaAny over it
						oCType= new CASTType(EClarType.QUEST);
						bIsRef= true;
					}
					else if (ePType==EParamType.AsString || ePType==EParamType.StringRef)
					{
						// PT_CLASTRINGBYVAL, which the generator writes for a CLASTRING by value;
						// START's passed values (StringRef) take any string the same way
						oCType= new CASTType(EClarType.CLASTRING);
						bIsRef= false;
					}
					else if (ePType==EParamType.AsCstring)
					{
						oCType= new CASTType(EClarType.CSTRING);
						bIsRef= false;
					}
					else if (ePType==EParamType.AsCstringRef)
					{
						oCType= new CASTType(EClarType.CSTRING);
						bIsRef= true;
					}
				}

				obj= CompileUnit.GetCustomAttribute(
					typeof(ClaTypeAttribute),info);
				// ClaTypeAttribute replaces any type chosen from ParamTypeAttribute, but the
				// bIsRef value set there is kept.
				if (obj != null)
					oCType= CASTType.GenType(((ClaTypeAttribute)obj).ClaType);

				bool bIsConst= (null !=
					CompileUnit.GetCustomAttribute(typeof(ConstParamAttribute),info));
				
				// default value
				obj= CompileUnit.GetCustomAttribute(
					typeof(ClaDefaultValueAttribute), info);
				// A null default value becomes a reference to the name NULL. DefaultAttribute
				// records that the default came from metadata.
				if (obj != null)
				{
					object oValue= ((ClaDefaultValueAttribute)obj).Value;
					CASTExpression oDefault= null;
					if (oValue != null)
						oDefault= new CASTPrimitiveExpr(oValue, oPar.Pos);
					else
						oDefault= new CASTSimpleReferenceExpr("NULL", null);
					oDefault.ResolvedParent= oPar;
					oPar.DefaultValue= oDefault;
					oPar.DefaultAttribute= true;
				}
				oPar.IsParams= 
					(null != CompileUnit.GetCustomAttribute(typeof(
					ParamArrayAttribute),info));
				
				// With no attribute-supplied type, the CLR type itself is wrapped.
				if (oCType==null)
					oCType= new CASTType(oType);

				obj= CompileUnit.GetCustomAttribute(
					typeof(AsDelegateAttribute),info);
				if (obj != null)
					oCType.AsDelegate= true;

				oPar.Type            = oCType;
				oPar.Type.IsReference= bIsRef;
				oPar.IsConst         = bIsConst;
				oPar.Type.ResolvedParent= this;
				// optional flags on params MUST be combined with first optional
				// param flag so that after all params are built, we can set
				// the proc's hasoptionalparams always correctly
				oPar.IsOptional= 
					(oPar.IsOptional?true:bOptional);

				oPar.ResolvedParent  = this;
				if (oPar.Type.Dimensions>0)
					oPar.Type.IsArrayReference= true;

				// Runs after the type, reference flag and optional flag are set, so it sees the
				// parameter's final state.
				oPar.TranslateQUEST();

				bHasPointers= bHasPointers || oPar.Type.IsPointer();
				 
				// A parameter is added to the list only when the next parameter is processed and
				// that next one is not marked Optional by ParamTypeAttribute. The last one is
				// added after the loop. Example: (a, b) adds a and then b; with b marked Optional,
				// a is not added and the list holds only b.
				if (!(bOptional) && (oPrev != null))
				{
					if (!ParametersExists)
						Parameters = new CASTParameterCollection();
					
					Parameters.Add(oPrev);
				}
				
				oPrev = oPar;  
			}

			if (oPrev != null)
			{
				if (!ParametersExists)
					Parameters = new CASTParameterCollection();
					
				Parameters.Add(oPrev);
			}  

			// HasOptionalParams is only ever set here, never cleared. One parameter with a default
			// or the optional flag is enough.
			foreach (CASTParameterDecl decl in Parameters.Values)
			{
				if (decl.DefaultValue!=null || decl.IsOptional)
				{
					this.HasOptionalParams= true;
					break;
				}
			}
		}
		
		/// <summary>
		/// Cecil version of InitDecl. A missing return type becomes VOID instead of ANY, and
		/// System.Void is never marked as a reference. By-ref is read from the ByReferenceType
		/// wrapper. Out does not force ByRef, because the out test already requires it.
		/// </summary>
		private void InitDecl(CASTElement oParent, string strName,
			Mono.Cecil.TypeReference oRetType,
			Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> arrParams,
			ref bool bHasPointers)
		{
			Parameters           = new CASTParameterCollection();
			ResolvedParent       = oParent;
			OriginalName         = strName;
			m_oReturnType        = (oRetType!=null)? (new CASTType(oRetType)) :
				(new CASTType(EClarType.VOID));
			m_oReturnType.Access = ERWAccess.READONLY;
			m_oReturnType.ResolvedParent= this;
				
			if (m_oReturnType.Dimensions == 0)
				m_oReturnType.IsReference= (oRetType!=null) &&
					(!oRetType.IsValueType) && (oRetType.FullName != "System.Void");
			else
				m_oReturnType.IsArrayReference= true;
				
			bHasPointers= m_oReturnType.IsPointer();

			bool bOptional= false;
			CASTParameterDecl oPar;
			CASTParameterDecl oPrev = null;
			foreach (Mono.Cecil.ParameterDefinition info in arrParams)
			{
				bOptional  = false;
				oPar = new CASTParameterDecl();
				oPar.OriginalName = info.Name;
				// In Cecil a by-ref parameter type is a ByReferenceType wrapper.
				oPar.ByRef        = (info.ParameterType is Mono.Cecil.ByReferenceType);
				oPar.IsOut        = 
					(info.IsOut) && (oPar.ByRef) && (!info.IsIn);

				Mono.Cecil.TypeReference oType= null;
				Mono.Cecil.TypeReference oType2= null;

				// Parameter types are looked up by name in CompileUnit.Name2Type. The name has a
				// trailing "&" removed for oType, and additionally a trailing "[]" removed for
				// oType2. Example: "System.Int32[]&" gives "System.Int32[]" for the parameter type
				// and "System.Int32" for deciding reference-ness.
				string fullName=
					(info.ParameterType.FullName!=null)?
					info.ParameterType.FullName: 
				info.ParameterType.Name;
				string name=fullName;
				name= name.EndsWith("&")?name.Substring(0, name.Length-1):name;
				string name2= name.EndsWith("[]")?
					name.Substring(0,name.Length-2):name;
				// When nothing was stripped, the Cecil type is used directly. A failed lookup
				// yields null, which the fallbacks below replace with the Cecil type.
				oType= (!(name.Equals(fullName, StringComparison.CurrentCultureIgnoreCase)))?
					((Mono.Cecil.TypeReference)CompileUnit.Name2Type[CLexAnalyzer.GetID(name).NameUp]):
					info.ParameterType;
				oType2= (!(name2.Equals(info.ParameterType.FullName, StringComparison.CurrentCultureIgnoreCase)))?
					((Mono.Cecil.TypeReference)CompileUnit.Name2Type[CLexAnalyzer.GetID(name2).NameUp]):
					info.ParameterType;
				if (oType==null)
					oType= info.ParameterType;
				if (oType2==null)
					oType2= info.ParameterType;
				// Reference-ness comes from the element type after "[]" is stripped. An array of a
				// value type therefore starts as non-reference here, whereas the reflection path
				// tests the array type itself.
				bool bIsRef= !oType2.IsValueType;
				CASTType oCType= null;

				Object obj= CompileUnit.GetCustomAttribute(
					typeof(ParamTypeAttribute), info);
				if (obj != null)
				{
					EParamType ePType= ((ParamTypeAttribute)obj).ParamType;
					bOptional= ((ePType&EParamType.Optional)==EParamType.Optional);
					ePType &= ~EParamType.Optional;
					if (ePType==EParamType.AsAny)
					{
						oCType= new CASTType(EClarType.ANY);
						bIsRef= false;
					}
					else if (ePType==EParamType.AsAnyRef)
					{
						// a variable by reference, like *? (BIND's variable): passed as a ClaAny over it
						oCType= new CASTType(EClarType.QUEST);
						bIsRef= true;
					}
					else if (ePType==EParamType.AsString || ePType==EParamType.StringRef)
					{
						// PT_CLASTRINGBYVAL, which the generator writes for a CLASTRING by value;
						// START's passed values (StringRef) take any string the same way
						oCType= new CASTType(EClarType.CLASTRING);
						bIsRef= false;
					}
					else if (ePType==EParamType.AsCstring)
					{
						oCType= new CASTType(EClarType.CSTRING);
						bIsRef= false;
					}
					else if (ePType==EParamType.AsCstringRef)
					{
						oCType= new CASTType(EClarType.CSTRING);
						bIsRef= true;
					}
				}

				obj= CompileUnit.GetCustomAttribute(
					typeof(ClaTypeAttribute),info);
				if (obj != null)
					oCType= CASTType.GenType(((ClaTypeAttribute)obj).ClaType);

				bool bIsConst= (null !=
					CompileUnit.GetCustomAttribute(typeof(ConstParamAttribute),info));
				
				// default value
				obj= CompileUnit.GetCustomAttribute(
					typeof(ClaDefaultValueAttribute), info);
				if (obj != null)
				{
					object oValue= ((ClaDefaultValueAttribute)obj).Value;
					CASTExpression oDefault= null;
					if (oValue != null)
						oDefault= new CASTPrimitiveExpr(oValue, oPar.Pos);
					else
						oDefault= new CASTSimpleReferenceExpr(CLexAnalyzer.GetID("NULL").Name, null);
					oDefault.ResolvedParent= oPar;
					oPar.DefaultValue= oDefault;
					oPar.DefaultAttribute= true;
				}
				oPar.IsParams= 
					(null != CompileUnit.GetCustomAttribute(typeof(
					ParamArrayAttribute),info));
				
				if (oCType==null)
					oCType= new CASTType(oType);

				obj= CompileUnit.GetCustomAttribute(
					typeof(AsDelegateAttribute),info);
				if (obj != null)
					oCType.AsDelegate= true;

				oPar.Type            = oCType;
				oPar.Type.IsReference= bIsRef;
				oPar.IsConst         = bIsConst;
				oPar.Type.ResolvedParent= this;
				// optional flags on params MUST be combined with first optional
				// param flag so that after all params are built, we can set
				// the proc's hasoptionalparams always correctly
				oPar.IsOptional= 
					(oPar.IsOptional?true:bOptional);

				oPar.ResolvedParent  = this;
				if (oPar.Type.Dimensions>0)
					oPar.Type.IsArrayReference= true;

				oPar.TranslateQUEST();

				bHasPointers= bHasPointers || oPar.Type.IsPointer();
				 
				if (!(bOptional) && (oPrev != null))
				{
					if (!ParametersExists)
						Parameters = new CASTParameterCollection();
					
					Parameters.Add(oPrev);
				}
				
				oPrev = oPar;  
			}

			if (oPrev != null)
			{
				if (!ParametersExists)
					Parameters = new CASTParameterCollection();
					
				Parameters.Add(oPrev);
			}  
			
			foreach (CASTParameterDecl decl in Parameters.Values)
			{
				if (decl.DefaultValue!=null || decl.IsOptional)
				{
					this.HasOptionalParams= true;
					break;
				}
			}
		}

		/// <summary>
		/// Matches a method named Dispose (case-insensitive) that has no parameters.
		/// </summary>
		public bool IsDTOR()
		{
			return (
				this.Name.Equals("Dispose", StringComparison.CurrentCultureIgnoreCase)&&
				Parameters.Count==0);
		}

		#region CTOR Access
		/// <summary>
		/// Constructors carry the internal name ".Construct". The match ignores case and does not
		/// look at parameters.
		/// </summary>
		public bool IsCTOR()
		{
			return (
				this.Name.Equals(".Construct", StringComparison.CurrentCultureIgnoreCase));
		}

		#region AddedCtor
		private bool m_bAddedCtor= false;
		public bool AddedCtor
		{
			get {return m_bAddedCtor;}
			set {m_bAddedCtor= value;}
		}

		#endregion
		#endregion

		#region Parameters
		protected CASTParameterCollection m_collParameters= null;
		/// <summary>
		/// With no stored collection, the getter returns a fresh empty collection on every call
		/// without keeping it, so items added to that result are lost. Test ParametersExists, and
		/// assign a collection before adding.
		/// </summary>
		public CASTParameterCollection Parameters
		{
			get {
				if (m_collParameters==null)
					return new CASTParameterCollection();
				return m_collParameters;
			}
			set {
				m_collParameters= value;
			}
		}
		public bool ParametersExists
		{
			get {
				return m_collParameters!=null;
			}
		}
		#endregion

		#region Return type
		protected CASTType m_oReturnType;
		/// <summary>
		/// The setter parents the type and forces READONLY. Code that needs a different access must
		/// set it after assigning, as GetConstructed does.
		/// </summary>
		public CASTType ReturnType
		{
			get {
				return m_oReturnType;
			}
			set {
				m_oReturnType= value;
				if (m_oReturnType != null)
				{
					m_oReturnType.InitParent= this;
					m_oReturnType.Access= ERWAccess.READONLY;
				}
			}
		}
		#endregion

		#region misc
		public bool NeedRealization
		{
			get {
				// Each flag property below owns one EState bit in m_iFlags. Some bits carry
				// another concept's name (AtAt, AsClass, Binary, Bindable and others), but only
				// the bit value matters. Two properties given the same bit would alias each other.
				if ((m_iFlags & EState.NeedRealization) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.NeedRealization;
				else
					m_iFlags &= ~EState.NeedRealization;
			}
		}		

		private CASTProcedureDecl m_OriginalProc= null;
		public CASTProcedureDecl OriginalProc
		{
			get {return m_OriginalProc;}
			set {m_OriginalProc= value;}
		}

		#region AddedTOR
		public bool AddedTOR
		{
			get {
				if ((m_iFlags & EState.AtAt) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.AtAt;
				else
					m_iFlags &= ~EState.AtAt;
			}
		}
		#endregion
		#region DllImportLegacy
		public bool DllImportLegacy
		{
			// True only when the procedure is declared directly in a module declaration whose
			// DllImport is set.
			get{
				if (!(ParentObject is CASTModuleDecl))
					return false;
				return ((CASTModuleDecl)ParentObject).DllImport;
			}
		}
		#endregion
		#region DllImportDotNet
		public bool DllImportDotNet
		{
			get {
				if ((m_iFlags & EState.DllImport) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.DllImport;
				else
					m_iFlags &= ~EState.DllImport;
			}
		}
		#endregion
		#region Module name
		/// <summary>
		/// Returns the external source file of the enclosing module declaration, or null when that
		/// file is the module being compiled. It counts as the same module when it matches the
		/// module name exactly, or the name ends with a backslash or slash followed by it, ignoring
		/// case. Example: module "src\Util.clw" and external file "util.clw" give null.
		/// </summary>
		public override string GetDeclModule()
		{
			string sourceFile= ExternalModule;
			if (sourceFile != null)
			{
				CASTModule oModule= CurrentModule;
				if (oModule!=null)
				{
					if ((oModule.Name.Equals(sourceFile,
						StringComparison.CurrentCultureIgnoreCase))
						||
				        (oModule.Name.EndsWith(@"\"+sourceFile,
						StringComparison.CurrentCultureIgnoreCase))
						||
				        (oModule.Name.EndsWith("/"+sourceFile,
						StringComparison.CurrentCultureIgnoreCase)))
					{
						sourceFile= null;
					}
				}
			}
			return sourceFile;
		}

		public string ExternalModule
		{
			get {
				CASTElement oTest= ParentObject;
				if (!(oTest is CASTModuleDecl))
					return null;
				return ((CASTModuleDecl)oTest).ExternalSourceFile;
			}
		}
		#endregion
		
		/// <summary>
		/// Only procedure types can stand for a type, through their generated delegate class.
		/// </summary>
		public override bool CanBeUsedAsType()
		{
			return Delegate;
		}
		#endregion

		#endregion

		#region Getting Naming informations
		public virtual bool IsDefined()
		{
			// A declaration counts as defined once it has been resolved to a definition.
			return this.ResolvedElement != null;
		}

		public virtual string GetReportName(CASTClassDecl oOwner)
		{
			return GetReportName(oOwner, true);
		}

		/// <summary>
		/// Covers a method declared directly in a class and a method inside an interface
		/// realization, whose owning class sits one level further up.
		/// </summary>
		public CASTClassDecl ParentClass
		{
			get {
				if (ParentObject is CASTClassDecl)
					return (CASTClassDecl) ParentObject;
				else if (ParentObject is CASTInterfaceRealization)
					return (CASTClassDecl)((CASTInterfaceRealization)ParentObject).ParentObject;
				else
					return null;
			}
		}

		/// <summary>
		/// Builds the name used in diagnostics. The owner class is the one passed in, otherwise the
		/// parent class. A delegate class is replaced by its own parent, and an interface
		/// realization is replaced by its class. Constructors and destructors are named by role
		/// first. After that, the form depends on where the procedure lives: interface method with
		/// or without the interface name, built-in procedure, class method, namespace procedure, or
		/// module procedure.
		/// </summary>
		public virtual string GetReportName(CASTClassDecl oClassOwner,
											bool bPrintInterface)
		{
			CASTDeclaration ownerClass= oClassOwner;
			if (oClassOwner == null)
				if (ParentObject is CASTClassDecl)
					ownerClass= (CASTDeclaration)ParentObject;
			
			if ((ownerClass is CASTClassDecl) && 
				((CASTClassDecl)ownerClass).IsDelegate &&
				(ownerClass.ParentObject is CASTDeclaration))
				ownerClass= (CASTDeclaration)ownerClass.ParentObject;

			if (oClassOwner==null)
				if (ParentObject is CASTInterfaceRealization)
					ownerClass= 
						(CASTDeclaration)((CASTInterfaceRealization)
						ParentObject).ParentObject;

			// Example: a ".Construct" declared in class Ns.Cls yields "constructor for class
			// 'Ns.Cls'" in its report form; with no owner it is just "constructor".
			if (Name.Equals(".Construct", StringComparison.CurrentCultureIgnoreCase))
				if (ownerClass != null)
					return ("constructor for class '" +
						        CASTType.GetReportName(ownerClass.FullName) + "'");
				else
					return "constructor";

			if (IsDTOR())
				if (ownerClass != null)
					return ("destructor for class '" +
						        CASTType.GetReportName(ownerClass.FullName) + "'");
				else
					return "destructor";

			if (ParentObject is CASTInterfaceRealization)
				if (bPrintInterface)
					return ("method '" +
							CASTType.GetReportName(
							((CASTClassDecl)ParentObject.ParentObject).FullName) +
							"." +
							CASTType.GetReportName(((CASTInterfaceRealization)
							ParentObject).Interface.ClassDecl.GivenName) +
							"." + GetStripName(GivenName) + "'");

			if ((ParentObject is CASTInterfaceRealization) && (!bPrintInterface))
					return ("method '" +
							CASTType.GetReportName(
							((CASTClassDecl)ParentObject.ParentObject).FullName) +
							"." + GetStripName(GivenName) + "'");

			if ((ParentObject is CASTClassDecl) &&
				(ParentObject == CompileUnit.BuiltInClass))
				return ("procedure '" +
						      GetStripName(GivenName) + "'");

			if (ParentObject is CASTClassDecl)
				return ("method '" +
						CASTType.GetReportName(ownerClass.FullName) +
						"." + GetStripName(GivenName) + "'");

			if (ParentObject is CASTNamespace)
				return ("procedure '" +
						((CASTNamespace)ParentObject).FullName +
						"." + GetStripName(GivenName) + "'");

			// A module inside a namespace is qualified by the namespace. Any other module parent
			// is treated as a procedure definition, and GivenName is used there without stripping.
			if (ParentObject is CASTModuleDecl)
				if (ParentObject.ParentObject is CASTNamespace)
					return ("procedure '" +
							((CASTNamespace)ParentObject.ParentObject).FullName +
							"." + GetStripName(GivenName) +  "'");
				else
					return ("procedure '" +
							((CASTProcedureDefinition)ParentObject.ParentObject).FullName +
							"." + GivenName +  "'");

			return "procedure '" + GetStripName(GivenName) + "'";
		}
		#endregion

		#region Accessors for flags
		public bool IsConstructor {
			get {
				if ((m_iFlags & EState.IsConstructor) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.IsConstructor;
				else
					m_iFlags &= ~EState.IsConstructor;
			}
		}
		public bool IsOperator {
			get {
				if ((m_iFlags & EState.AutoDispose) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.AutoDispose;
				else
					m_iFlags &= ~EState.AutoDispose;
			}
		}
		public bool IsDestructor {
			get {
				if ((m_iFlags & EState.IsDestructor) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.IsDestructor;
				else
					m_iFlags &= ~EState.IsDestructor;
			}
		}
		public bool Virtual {
			get {
				if ((m_iFlags & EState.AsClass) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.AsClass;
				else
					m_iFlags &= ~EState.AsClass;
			}
		}
		/// <summary>
		/// Final has no bit of its own; it reads and writes IsSealed.
		/// </summary>
		public bool Final {
			get {
				return IsSealed;
			}
			set {
				IsSealed= value;
			}
		}
		public bool Derived {
			get {
				if ((m_iFlags & EState.Derived) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.Derived;
				else
					m_iFlags &= ~EState.Derived;
			}
		}
		public bool Delegate {
			get {
				if ((m_iFlags & EState.Delegate) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.Delegate;
				else
					m_iFlags &= ~EState.Delegate;
			}
		}

		/// <summary>
		/// Text before the first backtick. Example: "Map`2" gives "Map", and a name without a
		/// backtick is returned whole.
		/// </summary>
		public string StripName {
			get {
				int i= Name.IndexOf('`');
				if (i==-1)
					return Name;
				else 
					return Name.Substring(0, i);
			}
		}

		public bool Inline {
			get {
				if ((m_iFlags & EState.Binary) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.Binary;
				else
					m_iFlags &= ~EState.Binary;
			}
		}
		public bool GlobalProc {
			get {
				if ((m_iFlags & EState.DefaultAttribute) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.DefaultAttribute;
				else
					m_iFlags &= ~EState.DefaultAttribute;
			}
		}
		public bool ProcAttr {
			get {
				if ((m_iFlags & EState.AttrAllowMultiple) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.AttrAllowMultiple;
				else
					m_iFlags &= ~EState.AttrAllowMultiple;
			}
		}
		public bool ImplicitInherited {
			get {
				if ((m_iFlags & EState.AddedTORProcDef) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.AddedTORProcDef;
				else
					m_iFlags &= ~EState.AddedTORProcDef;
			}
		}
		public bool ReplaceTOR {
			get {
				if ((m_iFlags & EState.AttrInherited) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.AttrInherited;
				else
					m_iFlags &= ~EState.AttrInherited;
			}
		}
		public CASTProcedureDefinition ProcDef {
			get {
				// A direct cast, so this is null while unresolved.
				return (CASTProcedureDefinition)ResolvedElement;
			}
		}
		#endregion

		#region Access to procedure parameters
		/// <summary>
		/// Pairs this declaration's parameters with a definition's parameter list by position. The
		/// definition parameters take their type and params flag from the declaration, the
		/// declaration takes the definition's names, and each side's ResolvedElement points to the
		/// other. Extra trailing parameters are handled by the two branches below.
		/// </summary>
		public void MergeParameterInfo(CASTParameterCollection collParms)
		{
			int i= 1;
			CASTParameterDecl oMyParm= (CASTParameterDecl) Parameters.GetFirst();
			foreach (CASTParameterDecl oParm in collParms.Items)
			{
				// For a setter list, a parameter that is last and has no declared counterpart is
				// the value parameter. An explicit type must equal the property's return type; an
				// untyped one gets a writable copy of it. Example: a get-only declaration with no
				// parameters and a setter list (value) takes this branch for value.
				if ((oMyParm==null)
					&& (collParms.SetterParameters)
					&& (collParms.Items.IndexOf(oParm)
					     == (collParms.Items.Count-1)))
				{
					// this is the set_ conversion, this parm contains the
					// final param not declared in user props
					if (oParm.Type!=null)
					{
						// Access is made equal before the comparison so that only the types are
						// compared, and it is restored afterwards.
						ERWAccess returnAccess= ReturnType.Access;
						ReturnType.Access= oParm.Type.Access;
						if (!oParm.Type.IsEqualTo(ReturnType, false))
						{
							if (this is CASTIndexerDecl)
								CError.Report(ErrorCode.E122_indexer_set_param_different_type,
									oParm.Pos, ReturnType.GetTypeName());
							else
								CError.Report(ErrorCode.E123_property_set_param_different_type,
									oParm.Pos, ReturnType.OriginalName);
						}
						ReturnType.Access= returnAccess;
					}
					else
					{
						oParm.Type= (CASTType)ReturnType.Clone();
						oParm.Type.Access= ERWAccess.READWRITE;
					}
				}
				else if (oMyParm==null)
				{
					CError.Report(ErrorCode.E124_set_param_for_get_property,
						Pos, Name);
				}
				else
				{
					oMyParm.OriginalName= oParm.OriginalName;
					oParm.Type= oMyParm.Type;
					oParm.IsParams= oMyParm.IsParams;
					oMyParm.ResolvedElement= oParm;
					oParm.ResolvedElement= oMyParm;
					if (i < Parameters.Count)
						oMyParm= (CASTParameterDecl)Parameters.Items[i++];
					else
						oMyParm= null;
				}
			}
		}
		
		// builds a string signature containing the signature of the parameters
		// for identification in a clasdef.
		protected string m_strParamSignature= null;

		/// <summary>
		/// Computed on first call and cached. Later changes to the parameters do not update it,
		/// while a clone starts with no cache. Each parameter contributes C (const), B (by-ref) and
		/// P (params) markers, its dimension count, the extended dimensions, R and A for reference
		/// and array reference, and then its type signature. Example: a const by-ref
		/// one-dimensional array reference with extended dimension 3 gives "CB1E3A" followed by the
		/// type signature.
		/// </summary>
		public string GetParamSignature()
		{
			if (m_strParamSignature==null)
			{
				m_strParamSignature= string.Empty;	
				foreach (CASTParameterDecl oParam in Parameters.Items)
				{
					string strBaseSig= oParam.Type.GetSignature();
					// we need to make sure these include args/constraints to generic
					// params for disambiguation of unicall procedures
					m_strParamSignature=
						m_strParamSignature + (oParam.IsConst?"C":string.Empty)
						+(oParam.ByRef?"B":string.Empty)
						+(oParam.IsParams?"P":string.Empty)
						+oParam.Type.Dimensions + ExtSig(oParam.Type)
						+(oParam.Type.IsReference?"R":string.Empty)
						+(oParam.Type.IsArrayReference?"A":string.Empty)
						+ strBaseSig;
				}
			}
			return m_strParamSignature;
		}

		/// <summary>
		/// Example: extended dimensions {2, 5} give "E2E5"; null gives an empty string.
		/// </summary>
		private string ExtSig(CASTType tp)
		{
			if (tp.ExtDims == null)
				return "";
			string strRes= "";
			foreach (int iDim in tp.ExtDims)
			{
				strRes= strRes + "E" + iDim;
			}
			return strRes;
		}

		protected string m_strFullSignature= null;
		/// <summary>
		/// The class part is built from the parent class made under this procedure's constructed
		/// context, so the constructed versions of a generic method get distinct signatures. A
		/// procedure with no class starts with ":TP". The result is cached in upper case.
		/// </summary>
		public string GetFullSignature()
		{
			if (m_strFullSignature == null)
			{
				string strRes= "";
				if (ParentClass != null)
				{
					CASTType tpClass= ParentClass.MakeType(m_ConstructedContext);
					strRes= tpClass.GetSignature();
				}
				strRes += ":TP" + GetParamSignature();
				strRes= CLexAnalyzer.GetID(strRes).NameUp;

				m_strFullSignature= strRes;
			}
			return m_strFullSignature;
		}
		#endregion

		#region Check passed parameters (Final Visitor)
		/// <summary>
		/// Decides whether a call's arguments fit this procedure. bWrongParamNum stays true only
		/// when the argument count alone rules the procedure out. iMinParamNum is the position of
		/// the last parameter that is neither optional nor the params array. Example: (a, b
		/// optional) gives a minimum of 1 and a maximum of 2, so three arguments fail unless there
		/// is a params array.
		/// </summary>
		public bool AcceptsArguments(CASTExpressionCollection collExprs,
									 ref bool bWrongParamNum)
		{
			bWrongParamNum= true;
			bool bResult= true;
			bool bConversion= false;
			int iMinParamNum= 0, i= 0;
			CASTParameterDecl oVarArgs= null;
			
			if (((CASTParameterDecl)Parameters.GetLast() != null) &&
				(((CASTParameterDecl)Parameters.GetLast()).IsParams))
				oVarArgs= (CASTParameterDecl)Parameters.GetLast();

			foreach (CASTParameterDecl oParm in Parameters.Items)
			{
				i++;
				if (!(oParm.IsOptional) && (oParm != oVarArgs))
					iMinParamNum= i;
			}

			// No argument collection is accepted only when every parameter can be left out.
			if (collExprs == null)
				bResult= (iMinParamNum == 0);
			else if ((iMinParamNum > collExprs.Count)
				|| ((collExprs.Count > i) && (oVarArgs == null)))
				bResult= false;
			else
			{
				bWrongParamNum= false;
				bool bInParams= true;
				bool bIsArrayParams= false;
				int iIndexResolve= 1;
				CASTParameterDecl oParm= (CASTParameterDecl) Parameters.GetFirst();
				for (int j= 0; j<collExprs.Count; j++)
				{
					CASTExpression oExpr= (CASTExpression) collExprs[j];
					if (oExpr is CASTLambdaExpr)
					{
						CASTExpression oNewExpr= ((CASTLambdaExpr)oExpr).InferAndResolveClone(oParm.Type);
						if (oNewExpr!=null)
							oExpr= oNewExpr;
					}

					CASTType oPassedType= oExpr.GetExprType();

					CASTElement oResolved= oExpr.ResolvedElement;

					// True when the argument is a READONLY parameter of the caller, or an indexed
					// element of such a parameter that is an array. It is passed to CanReceive
					// only when the target parameter is by-ref.
					bool bPassedRef= 
						(oPassedType != null)
						&& (oPassedType.Access == ERWAccess.READONLY)
						&& ((oExpr.ResolvedElement is CASTParameterDecl)
								|| ((oExpr.ResolvedElement is
									 CASTWithIndicesExpr)
									&& (((CASTWithIndicesExpr)
											oExpr.ResolvedElement).Expr.ResolvedElement is
										CASTParameterDecl)
									&& (((CASTWithIndicesExpr)
											oExpr.ResolvedElement).Expr.GetExprType().Dimensions>0)));

					// An omitted argument is allowed only in an optional slot.
					if (oExpr is CASTEmptyExpr)
					{
						if (!(oParm.IsOptional))
							bResult= false;
					}
					else if ((oPassedType == null) || (!oPassedType.ResolvedOrNull() && oPassedType.DelegateCandidates == null))
					{
						bResult= false;
					}
					else if (oParm.Type.IsPointer())
					{
						if (oPassedType.InternalType != EClarType.NULL)
							bResult= false;
						else
							bConversion= true;
					}
					else if (oParm.Type.ResolvedElement == null) 
					{
						bResult= false;
					}
					else if ((oParm.ByRef) &&
					    ((oParm.Type.ResolvedElement.IsClassDecl) && 
						(!(oParm.Type.IsEqualTo(oPassedType, true)))))
					{
						bResult= false;
					}
					else 
					{
						// A by-ref parameter needs an argument that resolves to storage or a type:
						// a class, variable, parameter, enum or indexed expression. Other
						// expressions, such as calls and literals, are rejected.
						if ((oParm.ByRef) &&
							((!(oExpr is CASTEmptyExpr)) || (!oParm.IsOptional)) &&
							(!(oResolved.IsClassDecl)) && 
							(!(oResolved is CASTVariableDecl)) &&
							(!(oResolved is CASTParameterDecl)) &&
							(!(oResolved is CASTEnumDecl)) &&
							(!(oResolved is CASTWithIndicesExpr)))
						{
							bResult= false;
						}
						else if ((oParm.Type.IsReference) &&
							((oParm.Type.InternalType == EClarType.ANY)
								|| (oParm.Type.InternalType == EClarType.QUEST)) &&
							(((!oPassedType.IsValueTypeOrClastring())
								&& (oPassedType.InternalType != EClarType.ANY)
								&& (oPassedType.InternalType != EClarType.QUEST))
							|| (oPassedType.Access != ERWAccess.READWRITE)))
						{
							bResult= false;
						}
						else if ((oExpr.ByRef && 
							 (!(oParm.ByRef)))
							|| ((oExpr.IsOut) &&
								(!(oParm.IsOut))))
							bResult= false;
						else if ((!oParm.IsParams) &&
							(!oParm.Type.CanReceive(oPassedType, false,
								oParm.ByRef || oParm.Type.IsReference ||
								oParm.Type.IsArrayReference, bPassedRef && oParm.ByRef)))
						{
							bResult= false;
						}
						else if (oParm.Type.IsValueType() &&
							oParm.Type.IsNonStringReference() &&
							(oParm.Type.InternalType != EClarType.DELEGATE) &&
							((!oExpr.GetExprType().IsReference) || (oExpr.GetExprType().Dimensions != 0)) &&
							((oExpr.GetExprType().Access != ERWAccess.READWRITE) ||
								(!oExpr.CanBeTreatedAsReference(true))))
						{
							bResult= false;
						}
						else if ((bIsArrayParams) ||
							((!bInParams) &&
								(!(oParm.Type.GetElemType().CanReceive(oPassedType,
									false, oParm.ByRef || oParm.Type.IsReference ||
									oParm.Type.IsArrayReference, bPassedRef && oParm.ByRef)))))
						{
							bResult= false;
						}
						else if (bInParams && oParm.IsParams)
						{	
							// variable args, we can handle these here
							if (oParm.Type.CanReceive(oPassedType, false,
									oParm.ByRef || oParm.Type.IsReference ||
									oParm.Type.IsArrayReference, bPassedRef && oParm.ByRef))
							{
								bIsArrayParams= true;
								oExpr.IsArrayParams= true;
							}
							else if (!oParm.Type.GetElemType().CanReceive(oPassedType, false,
									oParm.ByRef || oParm.Type.IsReference ||
									oParm.Type.IsArrayReference, bPassedRef && oParm.ByRef))
							{
								bResult= false;
							}
						}
						else if (
							((oExpr.ResolvedElement is CASTParameterDecl) && 
															oPassedType.ResolvedElement.IsClassDecl &&
															oPassedType.ClassDecl.IsValueType))
						{
							CASTParameterDecl oPDecl= (CASTParameterDecl) oExpr.ResolvedElement;
							if ((oPDecl.ByRef) &&
								(oParm.Type.IsNonStringReference()) && 
								(oParm.Type.InternalType != EClarType.ARRAY))  
							{
								bResult= false;
							}
						}
					}

					// Moves to the next declared parameter. After the last one, a params parameter
					// stays current and bInParams turns false, so the remaining arguments are
					// checked against its element type.
					if ((iIndexResolve < Parameters.Items.Count) || (oVarArgs==null))
					{
						if (iIndexResolve < Parameters.Items.Count)
							oParm= (CASTParameterDecl)Parameters.Items[iIndexResolve++];
						else
							oParm= null;
					}
					else
					{
						bInParams= false;
					}
				}
			}

			// Reported only when everything else matched. The error names the constructor's class
			// or the procedure and is placed at the first argument.
			if (bResult && bConversion) 
			{
				if (IsCTOR())
				{
					CError.Report(ErrorCode.E452_no_null_ctor,
						((CASTExpression)collExprs[0]).Pos, ParentClass.FullName);
				}
				else
				{
					CError.Report(ErrorCode.E451_no_convert_from_null,
						((CASTExpression)collExprs[0]).Pos, OriginalName);
				}
				bResult= false;
			}

			return bResult;
		}

		public bool IsGroupComparator
		{
			// Computed from the signature: exactly two parameters, a SIGNED result, no optional
			// parameters, and both parameters GROUP-typed or resolved to group declarations.
			get {
				bool result= (Parameters.Count==2) &&
					(ReturnType.InternalType == EClarType.SIGNED) &&
					(!HasOptionalParams);

				if (result)
				{
					CASTParameterDecl param1= (CASTParameterDecl)Parameters.GetFirst();
					CASTParameterDecl param2= (CASTParameterDecl)Parameters.GetLast();
					result= (param1.Type.InternalType == EClarType.GROUP)  ||
						(param1.Type.ResolvedElement is CASTGroupDecl);

					result= result &&
						((param2.Type.InternalType == EClarType.GROUP)  ||
						(param2.Type.ResolvedElement is CASTGroupDecl));
				}
			
				return result;
			}
			set {
				if (value)
					m_iFlags |=  EState.GroupComparator;
				else
					m_iFlags &= ~EState.GroupComparator;
			}
		}
		#endregion

		#region QueueSortFuncs
		public bool QueueSortFunc
		{
			get {
				if ((m_iFlags & EState.Bindable) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.Bindable;
				else
					m_iFlags &= ~EState.Bindable;
			}
		}
		public bool QueueSortKeys {
			get {
				if ((m_iFlags & EState.QueueSortKeys) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.QueueSortKeys;
				else
					m_iFlags &= ~EState.QueueSortKeys;
			}
		}
		#endregion

		#region Has Optional Params
		/// <summary>
		/// Set from parameter defaults and optional flags in InitDecl and ResolveNames;
		/// AcceptsArguments itself reads each parameter's IsOptional instead.
		/// </summary>
		public bool HasOptionalParams {
			get {
				if ((m_iFlags & EState.HasOptionalParams) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.HasOptionalParams;
				else
					m_iFlags &= ~EState.HasOptionalParams;
			}
		}
		#endregion

		#region TranslatedIntoClass flag
		public bool TranslatedIntoClass {
			get {
				if ((m_iFlags & EState.IsCreate) != 0)
					return true;
				return false;
			}
			set {
				if (value)
					m_iFlags |=  EState.IsCreate;
				else
					m_iFlags &= ~EState.IsCreate;
			}
		}
		#endregion

		#region Access to interface information
		protected CASTType m_oBelongsToInterface= null;
		public CASTType BelongsToInterface
		{
			get {return m_oBelongsToInterface;}
			set {m_oBelongsToInterface= value;}
		}

		protected CASTProcedureDecl m_oIntProc= null;
		public CASTProcedureDecl IntProc
		{
		   get {return m_oIntProc;}
		   set {m_oIntProc= value;}
		}

		/// <summary>
		/// Stays null until InitInterfaceProcs runs, so GetInterfaceProcs returns null before that.
		/// </summary>
		protected Hashtable m_htInterfaceProcs= null;
		public void InitInterfaceProcs()
		{
			m_htInterfaceProcs= new Hashtable();
		}
		public Hashtable GetInterfaceProcs()
		{
		   return m_htInterfaceProcs;
		}
		#endregion

		#region Reflection Info
		// placeholder for cross-language support when only the decl is known
		protected object m_oReflectMethod= null;
		public object ReflectMethod
		{
		   get {return m_oReflectMethod;}
		   set {m_oReflectMethod= value;}
		}
		#endregion

		#region default attributes for methods (public default)
		
		/// <summary>
		/// Applies procedure-specific attributes that are not yet processed. ABSTRACT and SEALED
		/// take effect only in a non-interface class; elsewhere they stay unprocessed for the base
		/// pass. STATIC sets IsStatic but is left unprocessed, so the base still sees it. After the
		/// base pass, conflicting combinations are reported.
		/// </summary>
		public override void ProcessAttributes()
		{
			if (AttributesExists)
			{
				foreach (CASTAttribute oAttr in this.Attributes)
				{
					bool bFoundCtor= false;

					if (!oAttr.Processed)
					{
						switch (oAttr.AttrType)
						{
							case EASTAttributeType.ABSTRACT:
							{
								if ((ParentObject is CASTClassDecl) && 
									(!((CASTClassDecl)ParentObject).IsInterface))
								{
									IsAbstract= true;
									Virtual= true;
									oAttr.Processed= true;
									bFoundCtor= true;
								}
								break;
							}
							case EASTAttributeType.DELEGATE:
							case EASTAttributeType.TYPE:
							{
								oAttr.Processed= true;
								// DELEGATE and TYPE both make the procedure a procedure type; on a
								// procedure nested in another procedure this is reported but still
								// applied.
								Delegate= true;
								if (ParentObject is CASTProcedureDecl)
									CError.Report(ErrorCode.E125_delegate_nested_procedure,
									              Pos);
								break;
							}
							case EASTAttributeType.DERIVED:
							{
								oAttr.Processed= true;
								Derived= true;
								bFoundCtor= true;
								break;
							}
							case EASTAttributeType.VIRTUAL:
							{
								oAttr.Processed= true;
								Virtual= true;
								bFoundCtor= true;
								break;
							}
							case EASTAttributeType.SEALED:
							{
								if ((ParentObject is CASTClassDecl) && 
									(!((CASTClassDecl)ParentObject).IsInterface))
								{
									IsSealed= true;
									Derived= true;
									oAttr.Processed= true;
									bFoundCtor= true;
								}
								break;
							}
							case EASTAttributeType.INLINE:
							case EASTAttributeType.HIDDEN:
							case EASTAttributeType.PRIVATE:
							case EASTAttributeType.PROTECTED:
							case EASTAttributeType.PUBLIC:
							{
								// these are handled elsewhere
								break;
							}
							case EASTAttributeType.STATIC:
							{
								IsStatic= true;
								break;
							}
							case EASTAttributeType.THREAD:
							{
								CError.Report(ErrorCode.E126_method_member_attribute,
								              oAttr.Pos, oAttr.AttrType.ToString());
								oAttr.Processed= true;
								break;
							}
							case EASTAttributeType.PROC:
							{
								ProcAttr= true;
								oAttr.Processed= true;
								break;
							}
							case EASTAttributeType.REPLACE:
							{
								if ((this.Name.Equals(".Construct",
									StringComparison.CurrentCultureIgnoreCase))
									|| (this.IsDTOR()))
								{
									oAttr.Processed= true;
									ReplaceTOR = true;
								}
								break;
							}
							case EASTAttributeType.PARTIAL:
							{
								if ( (!(this.GetType().Equals(typeof(CASTProcedureDecl)))) ||
								     ((this.ParentObject == null) || 
								      (!this.ParentObject.IsPartial())) )
								{
									CError.Report(ErrorCode.E126_method_member_attribute,
									              oAttr.Pos, oAttr.AttrType.ToString());
								}
								oAttr.Processed= true;
								break;
							}
							case EASTAttributeType.RAW:
							case EASTAttributeType.RECLAIM:
							case EASTAttributeType.SETONLY:
							case EASTAttributeType.USE:
							{
								// not applicable here
								break;
							}
							default:
								break;
						}

						// bFoundCtor is set by the attributes that imply overriding (ABSTRACT,
						// DERIVED, VIRTUAL, SEALED), and these are rejected on constructors and
						// Dispose destructors of a class.
						if (bFoundCtor && this.ParentObject is CASTClassDecl)
						{
							if (Name.Equals(".Construct", 
							                StringComparison.CurrentCultureIgnoreCase))
							{
								CError.Report(ErrorCode.E127_ctor_nonvirtual_attribute,
								              oAttr.Pos, oAttr.AttrType.ToString());
								oAttr.Processed= true;
							}
							if (IsDTOR())
							{
								CError.Report(ErrorCode.E128_dctor_nonvirtual_attribute,
								              oAttr.Pos, oAttr.AttrType.ToString());
								oAttr.Processed= true;
							}
						}
					}
				}
			}

			base.ProcessAttributes();

			if (Delegate &&
				IsStatic)
			{
				CError.Report(ErrorCode.E129_delegate_no_static, Pos);
			}

			if (IsAbstract && IsStatic)
				CError.Report(ErrorCode.E546_static_no_abstract, Pos);
			if (Virtual && IsStatic)
				CError.Report(ErrorCode.E500_nonvirtual_over_virtual, Pos);
			if (IsStatic && (ParentObject is CASTClassDecl) && (ParentObject.ParentObject is CASTProcedureDefinition))
			{
				CError.Report(ErrorCode.E130_static_no_in_local_class, Pos);
			}
			if (IsSealed && IsAbstract)
				CError.Report(ErrorCode.E543_abstract_no_sealed, Pos);

			// A static constructor must be PRIVATE. When no access modifier was written, it is
			// made PRIVATE silently; an explicit non-private one is reported.
			if (IsCTOR() && IsStatic && (m_eAccessModifier != EAccessModifier.PRIVATE))
			{
				if (m_bDefAM)
					m_eAccessModifier= EAccessModifier.PRIVATE;
				else
					CError.Report(ErrorCode.E562_ctor_static_no_access, Pos);
			}
		}
		
		public override bool IsSignatureEqualTo(CASTDeclaration oDecl)
		{
			// Always reports unequal. Compare procedures with IsEqualTo or CanReceive.
			return false;
		}
		#endregion

		#region Visitor passes
		#region Resolve Names
		/// <summary>
		/// Resolve pass for the declaration. Access modifiers are processed before attributes so
		/// that m_bDefAM is known there. Attributes are skipped for imported declarations.
		/// Parameters resolve before the base pass, which receives them. The checks that follow may
		/// return early.
		/// </summary>
		public override CASTElement ResolveNames(CASTElement oParent, 
			CASTClassDecl oOwnerClass, object oParams)
		{
			if (ParentObject == null)
				m_oParent= oParent;

			if (OwnerClass == null)
				OwnerClass= oOwnerClass;

			m_bDefAM= ProcessAccessModifiers();

			if (!Imported)
				ProcessAttributes();

			if (ParametersExists)
			{
				if ((IsCTOR() && this.IsStatic))
				{
					CError.Report(ErrorCode.E563_ctor_static_no_params, Pos);
				}

				Parameters.ResolveNames(this, oOwnerClass, oParams);
			}

			base.ResolveNames(oParent, oOwnerClass, Parameters);

			if ((IsExtension) && (!IsStatic))
				CError.Report(ErrorCode.E526_extension_not_static, Pos);

			// A generic procedure that is not a procedure type must be a class member. Otherwise
			// the error is reported, and the return-type handling and remaining checks below are
			// skipped.
			if (!(Delegate)&&(GenericParamsExists))
			{
				if (ParentObject==null || !(ParentObject is CASTClassDecl))
				{
					CError.Report(ErrorCode.E478_generic_nodelegate,
						Pos);
					return this;
				}
			}

			if ((IsConstructor || IsDestructor) && GenericParamsExists)
			{
				CError.Report(ErrorCode.E556_no_generic_for_ctor_dctor,
					Pos);
				return this;
			}

			// this block checks if procedure is inlined: setter/getter can have name
			// get_PropName or set_PropName but only the ones generated by the compiler
			// for the properties. If these procedures are user defined then compiler
			// reports error.
			{
				bool bIsInlinedProc= false;
				if ((m_oResolvedName != null) && 
					(m_oResolvedName is CASTProcedureDefinition) &&
					((((CASTProcedureDefinition) m_oResolvedName).Inline)))
				{
					bIsInlinedProc= true;
				}

				if (!bIsInlinedProc)
				{
					if ((Pos != null) && (Name.StartsWith(
						CIDInfo.m_strGET, StringComparison.CurrentCultureIgnoreCase)))
					{
						CError.Report(ErrorCode.E131_get_name_reserved,
							Pos);
					}
					if ((Pos != null) && (Name.StartsWith(
						CIDInfo.m_strSET, StringComparison.CurrentCultureIgnoreCase)))
					{
						CError.Report(ErrorCode.E132_set_name_reserved,
							Pos);
					}                           
				}
			}
	
			// The source checks below run only for declarations with a position; the metadata
			// paths in InitDecl set none.
			if (Pos!=null)
			{
				if ((ParentObject is CASTStructDecl) &&
					(Name.Equals(".Construct", StringComparison.CurrentCultureIgnoreCase))&&
					(Parameters.Count==0))
				{
					CError.Report(ErrorCode.E133_structs_no_def_ctor, Pos);
				}
			}
			
			// A params parameter must be last, must be a one-dimensional array, and is not allowed
			// on a property accessor. Defaults are not allowed on a procedure type.
			foreach (CASTParameterDecl oParm in Parameters.Items)
			{
				if (oParm.IsParams && Parameters.Items.IndexOf(oParm) < Parameters.Items.Count-1)
					CError.Report(ErrorCode.E134_params_shouldbe_last,
						              oParm.Pos);
				else if ((oParm.IsParams) && (oParm.Dimensions != 1))
					CError.Report(ErrorCode.E135_params_load_with_array,
						              oParm.Pos);
				else if ((oParm.IsParams) && 
					(ParentObject.ParentObject is CASTPropertyDecl))
					CError.Report(ErrorCode.E136_params_no_property,
						              oParm.Pos);

				if (oParm.DefaultValue!=null && Delegate)
				{
					CError.Report(ErrorCode.E137_default_params_noin_delegates,
						              oParm.Pos);
				}
			}

			// A procedure without a declared result gets VOID. A partial procedure may not declare
			// one.
			if (m_oReturnType == null)
			{
				m_oReturnType= new CASTType(EClarType.VOID);
				m_oReturnType.ResolvedParent= this;
				m_oReturnType.Pos= this.Pos;
			}
			else if (IsPartial())
			{
				CError.Report(ErrorCode.E529_partial_result_decl, 
					              m_oReturnType.Pos);
			}
			m_oReturnType.ResolveNames(this, oOwnerClass, null, m_oReturnType.Pos);
			m_oReturnType.TestIfRefAllowed(Pos);
			// A by-value return whose declaration is a procedure type, an array of a class, or a
			// non-integral class is turned into a reference, or an array reference when it has
			// dimensions.
			if ((Pos!=null) && (!m_oReturnType.IsReference))
				if (m_oReturnType.ResolvedDecl != null)
				{
					if ((m_oReturnType.ResolvedDecl is CASTProcedureDecl) ||
					   ((m_oReturnType.ResolvedDecl.IsClassDecl) &&
						((m_oReturnType.Dimensions > 0) ||
						 (!m_oReturnType.IsIntegralType()))))
					{
						if (m_oReturnType.Dimensions == 0)
							m_oReturnType.IsReference= true;
						else
							m_oReturnType.IsArrayReference= true;
					}
				}

			foreach (CASTParameterDecl par in Parameters.Values)
			{
				if (par.DefaultValue!=null || par.IsOptional)
				{
					this.HasOptionalParams= true;
					break;
				}
			}
			
			// A procedure in a module inside a namespace whose name and parameters match a
			// built-in procedure is only warned about, not rejected.
			if (Pos!=null && oParent!=null && !(oParent.IsClassDecl) 
				&& (oParent.ParentObject is CASTNamespace))
			{
				CASTElement oRes= CompileUnit.BuiltInClass.Lookup(Name, NameUp,
					this, EASTElementKind.METHODDEF, Parameters, null, null);
				if (oRes != null)
				{
					CWarning.Report(ErrorCode.E410_clash_with_builtin,
						Pos, OriginalName);
				}                        
			}

			if (GenericParamsExists)
				GenericParams.ForceResolve();
			
			// A qualified name keeps only the part after the first dot. Example: "Cls.Method"
			// becomes "Method". ".Construct" has its dot at index 0 and is left alone.
			if (Name.IndexOf(".") > 0)
				OriginalName = OriginalName.Substring(OriginalName.IndexOf(".")+1);
			return this;
		}

		#region CheckParentCtor
		/// <summary>
		/// True when there is no base class, the base is not a class, or the base has a default
		/// constructor. Otherwise the definition's first statement must be a .Construct call made
		/// through PARENT or SELF.
		/// </summary>
		private bool CheckParentCtor()
		{
			if (ParentClass == null || ParentClass.Parent == null)
				return true;
			CASTDeclaration oBaseClass= ParentClass.Parent.ResolvedDecl;
			if (oBaseClass == null || !(oBaseClass is CASTClassDecl))
				return true;
			CASTClassDecl oClassDecl= (CASTClassDecl)oBaseClass;
			if (oClassDecl.HasDefaultCtor())
				return true;

			CASTStatement oFirstStmt= GetFirstStmt();
			if ((oFirstStmt == null) || (!(oFirstStmt is CASTExpressionStmt)))
				return false;

			CASTExpression oExpr= ((CASTExpressionStmt)oFirstStmt).Expr;
			if (!(oExpr.ResolvedElement is CASTProcedureDecl))
				return false;

			CASTProcedureDecl oDecl= (CASTProcedureDecl)(oExpr.ResolvedElement);
			if (oDecl.Name != ".Construct")
				return false;

			if (oExpr is CASTWithArgumentsExpr)
				oExpr= ((CASTWithArgumentsExpr)oExpr).Expr;

			if (!(oExpr is CASTMemberReferenceExpr))
				return false;

			if (!(((CASTMemberReferenceExpr)oExpr).TargetObject is 
				CASTParentReferenceExpr) && !(((CASTMemberReferenceExpr)oExpr).TargetObject is 
				CASTSelfReferenceExpr))
				return false;

			return true;
		}

		private CASTStatement GetFirstStmt()
		{
			if (ProcDef == null)
				return null;

			if ((ProcDef.Code == null) || (ProcDef.Code.Count==0))
				return null;

			return (CASTStatement) ProcDef.Code[0];
		}
		#endregion

		/// <summary>
		/// Post-resolve checks that report each problem and return false if any failed. The result
		/// type must not be less accessible than the procedure. Constructors need a valid parent
		/// constructor call. Generic procedures must not be compiled as classes. Interface
		/// implementations must be inline.
		/// </summary>
		public bool CheckTypes()
		{
			// Test for returning something you cannot access
			bool bResult= true;
			if ((m_oReturnType!= null) &&
				(m_oReturnType.TestLessAccessibleThan(this, null, false)))
				bResult= false;
			if (IsCTOR() && !CheckParentCtor())
			{
				// An implicit constructor has no position of its own, so the error is placed at
				// the class.
				if (Pos == null)
					Pos= ParentClass.Pos;
				CError.Report(ErrorCode.E97_implicit_ctor_call_missing,
					Pos, ParentClass.Parent.GetReportName());
				bResult= false;
			}

			if (ProcDef != null)
			{
				if (GenericParamsExists && ClarionCompiler.ASTCodeGenerator.CASTMethodAsClassConverter.IsCompiledAsClass(this))
				{
					CError.Report(ErrorCode.E482_generic_byref,
						Pos, GetReportName(null));
					bResult= false;
				}
			}

			if ((Interface != null))
			{
				if (!Inline)
				{
					CError.Report(ErrorCode.E559_implement_must_be_inline,
						Pos, GetReportName(null));
					bResult= false;
				}
				if (AttributesExists)
				{
					foreach (CASTAttribute oAttr in Attributes)
						if (!oAttr.DotNetStyle)
							CWarning.Report(ErrorCode.E560_impl_inline_no_attrs,
								Pos);
				}
			}

			return bResult;
		}
		#endregion

		#region Lookup
		/// <summary>
		/// LOCAL_ID looks only at parameters and never falls back to enclosing scopes. TYPE looks
		/// at generic parameters first, and MEMBERREF at the delegate class members. Anything not
		/// found goes to the base lookup without generic context or arguments.
		/// </summary>
		public override CASTElement Lookup(string strName, string strNameUp,
			CASTElement oToResolve, EASTElementKind eKind, object oParams, 
			CASTGenericContext context, CASTGenericArgCollection args)
		{
			CASTElement oPoss= null;

			if (eKind == EASTElementKind.LOCAL_ID)
			{
				if (ParametersExists && 
					        Parameters.Contains(strNameUp) &&
					                oPoss == null)
					oPoss = (CASTElement) Parameters[strNameUp];
			}
			else if ((eKind == EASTElementKind.TYPE)
				&& (HasGenericParams))
			{
				oPoss= (CASTElement) GenericParams[strNameUp];
			}
			else if ((eKind == EASTElementKind.MEMBERREF)
				&& (DelegateClass!=null))
			{
				oPoss= DelegateClass.Lookup(strName, strNameUp, oToResolve, eKind,
					oParams, context, args);
			}

			if ((oPoss == null) && (eKind!=EASTElementKind.LOCAL_ID)) {
				oPoss= base.Lookup(strName, strNameUp, oToResolve, eKind, oParams,
					null, null);
			}

			return oPoss;
		}
		#endregion

		#region Load From Reflection
		/// <summary>
		/// Loads a .NET delegate type as a procedure type. The signature comes from its Invoke
		/// method, the name is the type's full name, the type's generic arguments become generic
		/// parameters, and the access follows Invoke's visibility.
		/// </summary>
		public override void LoadFrom(Type oType, CASTElement oParent)
		{
			System.Reflection.MethodInfo method=
				 oType.GetMethod("Invoke",
				System.Reflection.BindingFlags.Instance |
				System.Reflection.BindingFlags.Public |
				System.Reflection.BindingFlags.NonPublic);

			bool bHasPointers= false;
			InitDecl(oParent, oType.FullName, method.ReturnType,
				method.GetParameters(), ref bHasPointers);
			
			if (oType.IsGenericType)
			{
				Type[] oGenericArgs= oType.GetGenericArguments();
				if (oGenericArgs.Length>0)
				{
					foreach (Type oArg in oGenericArgs)
					{
						CASTGenericParam oGenericParam= new CASTGenericParam(oArg);
						oGenericParam.InitParent= this;
						if (this.GenericParams==null)
							this.GenericParams= new CASTGenericParamCollection();
						this.GenericParams.Add(oGenericParam);
					}
				}
			}

			Virtual= false;
			Imported= true;
			IsStatic= false;
			ResolvedParent= oParent;
			SetAccessModifier(method.IsAssembly, method.IsFamilyAndAssembly,
				method.IsFamily, method.IsFamilyOrAssembly,
				method.IsPrivate, method.IsPublic);
			Delegate= true;
		}

		public override void LoadFrom(Mono.Cecil.TypeDefinition oType, CASTElement oParent)
		{
			// Takes the first method named Invoke; a type without one ends in an
			// IndexOutOfRangeException here.
			Mono.Cecil.MethodDefinition[] methods= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(oType.Methods, m => m.Name == "Invoke"));
			Mono.Cecil.MethodDefinition method= methods[0];

			bool bHasPointers= false;
			InitDecl(oParent, oType.FullName, method.ReturnType,
				method.Parameters, ref bHasPointers);
			
			if (oType.GenericParameters!=null && oType.GenericParameters.Count>0)
			{
				foreach (Mono.Cecil.GenericParameter oArg in oType.GenericParameters)
				{
					CASTGenericParam oGenericParam= new CASTGenericParam(oArg);
					oGenericParam.InitParent= this;
					if (this.GenericParams==null)
						this.GenericParams= new CASTGenericParamCollection();
					this.GenericParams.Add(oGenericParam);
				}
			}
			
			Virtual= false;
			Imported= true;
			IsStatic= false;
			ResolvedParent= oParent;
			SetAccessModifier(method.IsAssembly, method.IsFamilyAndAssembly,
				method.IsFamily, method.IsFamilyOrAssembly,
				method.IsPrivate, method.IsPublic);
			Delegate= true;
		}
		#endregion

		#region Checking Overriding
		/// <summary>
		/// Validates this procedure against the one it overrides or implements, after copying the
		/// parent's original name. An override must match the parent's optional flags, defaults,
		/// out flags, access, return type and static-ness, and property overrides must keep
		/// get-only, set-only and accessor access. Inherited generic constraints are applied at the
		/// end in every case.
		/// </summary>
		public void CheckInheritance(CASTProcedureDecl oParentDecl, string strParent)
		{
			this.OriginalName= oParentDecl.OriginalName;
		
			if (oParentDecl.IsAbstract && !Derived)
			{
				CError.Report(ErrorCode.E548_must_override_abstract, Pos,
				              FullName, oParentDecl.GetReportName(null));
			}

			if (((oParentDecl.Virtual) || (oParentDecl.Derived)) 
                  && ((Virtual) || (Derived)))
			{
				if (oParentDecl.Final && 
					(!Name.Equals(".Construct", StringComparison.CurrentCultureIgnoreCase)) &&
					(!IsDTOR()))
				{
					CError.Report(ErrorCode.E139_override_final, Pos,
						FullName, oParentDecl.GetReportName(null));
				}
			}

			if (((Virtual) || (Derived) ||
				((Implicit) && ((oParentDecl.Virtual) || (oParentDecl.Derived)))))
			{
				if (Delegate || oParentDecl.Delegate)
				{
					CError.Report(ErrorCode.E140_no_override_delegates, Pos);
				}

				if (oParentDecl is CASTPropertyDecl)
				{
					CASTPropertyDecl oPDecl= (CASTPropertyDecl) oParentDecl;
					if ((oPDecl is CASTIndexerDecl) &&
						(!(this is CASTIndexerDecl)))
					{
						CError.Report(ErrorCode.E141_indexer_not_override_method,
						              Pos, 
						              ((this is CASTPropertyDecl)?
						               "property":"procedure"),
						              GivenName, strParent);
					}
					else if (!(this is CASTPropertyDecl))
					{
						CError.Report(ErrorCode.E142_noproperty_cannot_override_property,
						              Pos, GivenName, strParent);
					}
					else
					{
						CASTPropertyDecl oThisDecl= (CASTPropertyDecl) this;
						if (oPDecl.GetOnly && (!(oThisDecl.GetOnly)))
						{
							CError.Report(ErrorCode.E143_general_not_override_getonly,
							              Pos, (this is CASTIndexerDecl)?
							              "Indexer":"Property ", GivenName, strParent);
						}
						if (oPDecl.SetOnly && (!(oThisDecl.SetOnly)))
						{
							CError.Report(ErrorCode.E144_general_not_override_setonly,
							              Pos, (this is CASTIndexerDecl)?
							              "Indexer":"Property ", GivenName, strParent);
						}
						if ((!(oPDecl.GetOnly)) && (oThisDecl.GetOnly))
						{
							CError.Report(ErrorCode.E145_general_not_override_writeonly,
							              Pos, (this is CASTIndexerDecl)?
							              "Indexer":"Property ", GivenName, strParent);
						}
						if ((!(oPDecl.SetOnly)) && (oThisDecl.SetOnly))
						{
							CError.Report(ErrorCode.E146_general_not_override_readonly,
							              Pos, (this is CASTIndexerDecl)?
							              "Indexer":"Property ", GivenName, strParent);
						}
						if ((oThisDecl.GetGetterAccessModifier() != 
							    oPDecl.GetGetterAccessModifier()) ||
							(oThisDecl.GetSetterAccessModifier() != 
							    oPDecl.GetSetterAccessModifier()))
						{
							CError.Report(ErrorCode.E150_diff_access_getter,
							              Pos, GivenName, strParent);
						}
					}
				}
				CASTParameterDecl oMyParam;
				CASTParameterDecl oParentParam;
				// Parameters are compared only up to the shorter of the two counts; a difference
				// in count is not reported here.
				for (int j= 0; j < this.Parameters.Count && j < oParentDecl.Parameters.Count; j++)
				{
					oMyParam= (CASTParameterDecl) Parameters.Items[j];
					oParentParam= (CASTParameterDecl) oParentDecl.Parameters.Items[j];
					if (oMyParam.IsOptional && (!(oParentParam.IsOptional)))
						CError.Report(ErrorCode.E147_extra_optional_params, 
						              Pos, oMyParam.Name, strParent);
					if ((!(oMyParam.IsOptional)) && (oParentParam.IsOptional))
						CError.Report(ErrorCode.E148_parent_optional_not_sonso, 
						              Pos, oMyParam.Name, strParent);
					if ((oMyParam.IsOptional) && (oParentParam.IsOptional))
					{
						// Defaults differ when they are not the same object and their evaluated
						// values are not equal; a default missing on only one side counts as
						// different.
						if ((!(oMyParam.DefaultValue == oParentParam.DefaultValue)) &&
							((oMyParam.DefaultValue == null) ||
							        (oParentParam.DefaultValue == null) ||
							        !oMyParam.DefaultValue.Evaluate().Equals(
							                oParentParam.DefaultValue.Evaluate())))
						{
							CError.Report(ErrorCode.E149_params_need_samedefault, 
							              Pos, oMyParam.Name, strParent);
						}
					}
					if (oMyParam.IsOut != oParentParam.IsOut)
					{
					    CError.Report(ErrorCode.E513_param_need_same_out, 
						              Pos, oMyParam.Name, strParent);
					}
				}
	
				EAccessModifier parentAM= oParentDecl.AccessModifier;
				// For an imported parent, the DOTNETASSEMBLY bit is masked off before comparing
				// access modifiers.
				if (oParentDecl.Imported)
					parentAM= (EAccessModifier) (byte)
						(oParentDecl.AccessModifier & ~EAccessModifier.DOTNETASSEMBLY);
				if (AccessModifier != parentAM)
				{
					CError.Report(ErrorCode.E150_diff_access_getter,
					              Pos, GivenName, strParent);
				}
	
				if (!(ReturnType.IsEqualTo(oParentDecl.ReturnType, true)))
					CError.Report(ErrorCode.E151_diffrent_returntype,
					              Pos, GivenName, strParent, oParentDecl.ReturnType.GetTypeName());
				if ((this.IsStatic)&&(!(oParentDecl.IsStatic)))
					CError.Report(ErrorCode.E152_static_ovr_nonstatic, 
					              Pos, GivenName, strParent);
				if ((!(this.IsStatic))&&(oParentDecl.IsStatic))
					CError.Report(ErrorCode.E153_nonstatic_ovr_staic, 
					              Pos, GivenName, strParent);
			}
			else if ((oParentDecl.ParentObject != null) &&
				(oParentDecl.ParentObject is CASTInterfaceRealization)
				&& (oParentDecl is CASTPropertyDecl))
			{
				CASTPropertyDecl oPDecl= (CASTPropertyDecl) oParentDecl;
				if ((oPDecl is CASTIndexerDecl) &&
					(!(this is CASTIndexerDecl)))
				{
					CError.Report(ErrorCode.E141_indexer_not_override_method,
					              Pos, 
					              ((this is CASTPropertyDecl)?
					               "property":"procedure"),
					              GivenName, strParent);
				}
				else if (!(this is CASTPropertyDecl))
				{
					CError.Report(ErrorCode.E142_noproperty_cannot_override_property,
					              Pos, GivenName, strParent);
				}
				else
				{
					CASTPropertyDecl oThisDecl= (CASTPropertyDecl) this;
					if ((!(oPDecl.GetOnly)) && (oThisDecl.GetOnly))
					{
						CError.Report(ErrorCode.E145_general_not_override_writeonly,
						              Pos, (this is CASTIndexerDecl)?
						              "Indexer":"Property ", GivenName, strParent);
					}
					if ((!(oPDecl.SetOnly)) && (oThisDecl.SetOnly))
					{
						CError.Report(ErrorCode.E146_general_not_override_readonly,
						              Pos, (this is CASTIndexerDecl)?
						              "Indexer":"Property ", GivenName, strParent);
					}
					if ((!(oPDecl.GetOnly)) && (!(oPDecl.SetOnly)) &&
						(oThisDecl.GetGetterAccessModifier() != 
						         oThisDecl.GetSetterAccessModifier()))
					{
						CError.Report(ErrorCode.E524_diff_access_getter_setter,
						              Pos, GivenName, strParent);
					}
				}
			}
			InheritConstraints(oParentDecl);
		}

		/// <summary>
		/// With the same number of generic parameters, each child parameter that has not yet
		/// inherited and declares no constraints of its own takes the parent's attributes and
		/// constraints, with the parent's parameters substituted by the child's. Example: parent
		/// M&lt;T&gt; constrained to IComparable&lt;T&gt; gives child M&lt;U&gt; the constraint
		/// IComparable&lt;U&gt;. A child with its own constraints is reported once ConstrInherited
		/// is still false.
		/// </summary>
		private void InheritConstraints(CASTProcedureDecl oParentDecl)
		{
			if ((GenericParamsExists) 
				&& (oParentDecl.GenericParamsExists)
				&& (GenericParams.Count == oParentDecl.GenericParams.Count))
			{
				CASTGenericContext oCxt= oParentDecl.MakeContext(
					oParentDecl.m_ConstructedContext,  MakeVirtualArgs());

				int i=0;
				foreach (CASTGenericParam oChildParam in GenericParams.Items)
				{
					if (!oChildParam.ConstrInherited)
					{
						if (oChildParam.GenericAttributes==EConstraints.None
							&& !oChildParam.ConstraintsExists)
						{
							CASTGenericParam oParParam=
								(CASTGenericParam)oParentDecl.GenericParams.Items[i];
							
							oChildParam.GenericAttributes= oParParam.GenericAttributes;
							
							if (oParParam.ConstraintsExists)
							{
								oChildParam.Constraints= new CASTConstraintCollection();

								foreach (CASTType oConstr in oParParam.Constraints)
								{
									oChildParam.Constraints.Add(
										oConstr.GetConstructed(oCxt));
								}
							}
							oChildParam.ConstrInherited= true;
						}
						else
						{
							CError.Report(ErrorCode.E535_generic_child_constr,
								Pos, oChildParam.Name,
								GetReportName(null));
						}
					}
					i++;
				}
			}
		}

		#endregion

		#region Equality , Cloning

		/// <summary>
		/// True when a procedure of this signature can take oProc: equal parameter count, a result
		/// that is equal, derived, or an array assignable to a scalar, and parameters that match
		/// or, when neither is by-ref, derive or take a Clarion string as a STRING.
		/// </summary>
		public bool CanReceive(CASTProcedureDecl oProc)
		{
			// && binds tighter than ||, so this rejects exactly the cases where one return type is
			// null and the other is not.
			if ((ReturnType != null) && (oProc.ReturnType == null) ||
				(ReturnType == null) && (oProc.ReturnType != null))
				return false;

			bool bResult= true;

			if (ReturnType != null)
			{
				bResult= ((Parameters.Count == oProc.Parameters.Count) && 
					((ReturnType.IsEqualTo(oProc.ReturnType, true)) ||
					(oProc.ReturnType.IsInheritedFrom(ReturnType)) ||
					((oProc.ReturnType.Dimensions > 0) &&
					 (ReturnType.Dimensions==0) &&
					 (ReturnType.CanReceive(oProc.ReturnType, false, true, false)))));
			}

			for (int i= 0; bResult && (i < Parameters.Count); i++)
			{
				CASTParameterDecl oParm= (CASTParameterDecl)
					Parameters.Items[i];
				CASTParameterDecl oTestParm= (CASTParameterDecl)
					oProc.Parameters.Items[i];

				// Grouping: the optional flags must be equal, and then one of three holds: equal
				// types with the same by-ref flag, neither by-ref with an inherited type, or the
				// Clarion string to STRING case.
				bResult= ((oParm.IsOptional == oTestParm.IsOptional) &&
					((oParm.Type.IsEqualTo(oTestParm.Type, false)) &&
					(oParm.ByRef == oTestParm.ByRef) ||
					((!(oParm.ByRef)) && (!(oTestParm.ByRef)) &&
					 (oParm.Type.IsInheritedFrom(oTestParm.Type))) ||
					 PassesClaStringAsString(oParm, oTestParm)));
			}
			return bResult;
		}

		/// <summary>
		/// A Clarion string parameter of a procedure type, by value, takes a procedure whose
		/// parameter is a STRING (by value or *); the generator wraps that procedure in a lambda
		/// that converts the value. Example: START(Worker, 0, Name) with Worker(STRING Name).
		/// </summary>
		public static bool PassesClaStringAsString(CASTParameterDecl oParm, CASTParameterDecl oTestParm)
		{
			return !oParm.ByRef && !oTestParm.ByRef && oParm.Type.IsClaString() && oParm.Type.Dimensions == 0 &&
				oTestParm.Type.InternalType == EClarType.STRING && oTestParm.Type.Dimensions == 0;
		}

		/// <summary>
		/// Clones are compared through OriginalProc. Clone always points it at the first uncloned
		/// declaration, so copies of copies still share one origin.
		/// </summary>
		public bool HasSameOrigin(CASTProcedureDecl decl)
		{
		    CASTProcedureDecl oMyDef= 
	    		(this.Cloned ? this.OriginalProc : this);
	    	CASTProcedureDecl oThatDef= 
	    		(decl.Cloned ? decl.OriginalProc : decl);
		    return oMyDef == oThatDef;
		}

		/// <summary>
		/// Stricter than CanReceive: same parameter count, equal return types, and each parameter
		/// equal in type, optional flag and by-ref flag.
		/// </summary>
		public bool IsEqualTo(CASTProcedureDecl oProc)
		{
			if ((ReturnType != null) && (oProc.ReturnType == null) ||
				(ReturnType == null) && (oProc.ReturnType != null))
				return false;

			bool bResult= true;

			if (ReturnType != null)
			{
				bResult= ((Parameters.Count == oProc.Parameters.Count) && 
					(ReturnType.IsEqualTo(oProc.ReturnType, true)));
			}

			for (int i= 0; bResult && (i < Parameters.Count); i++)
			{
				CASTParameterDecl oParm= (CASTParameterDecl)
					Parameters.Items[i];
				CASTParameterDecl oTestParm= (CASTParameterDecl)
					oProc.Parameters.Items[i];

				bResult= ((oParm.Type.IsEqualTo(oTestParm.Type, false)) &&
					(oParm.IsOptional == oTestParm.IsOptional) &&
					(oParm.ByRef == oTestParm.ByRef));
			}
			return bResult;
		}

		/// <summary>
		/// Shallow copy: flags, names, position, parent, access and the resolved definition are
		/// copied, while parameters, attributes, return type and generic parameters are shared.
		/// When the source has no parameter collection, the getter hands a new empty one to the
		/// clone, so the clone's ParametersExists is true. The constructed context and cached
		/// signatures are not copied.
		/// </summary>
		virtual public Object Clone()
		{
			CASTProcedureDecl oDecl = new CASTProcedureDecl(m_strOriginalName);
			oDecl.m_iFlags = m_iFlags;
			oDecl.Cloned = true;
			if (OriginalProc == null)
			{
				oDecl.OriginalProc = this;
			}
			else
			{
				oDecl.OriginalProc = OriginalProc;
			}
			oDecl.m_strName = m_strName;
			oDecl.Parameters = Parameters;
			oDecl.Attributes = Attributes;
			oDecl.m_oPos = m_oPos;
			oDecl.m_oReturnType = m_oReturnType;
			oDecl.m_strExtName = m_strExtName;
			oDecl.m_strGivenName = m_strGivenName;
			oDecl.m_oParent = ParentObject;
			oDecl.Inline = Inline;
			oDecl.m_oBelongsToInterface = m_oBelongsToInterface;
			oDecl.m_oIntProc = m_oIntProc;
			oDecl.AccessModifier = AccessModifier;
			oDecl.GenericParams= this.GenericParams;
			oDecl.m_oResolvedName = m_oResolvedName;
			return oDecl;
		}
		#endregion

		#region Cleanup
		public override void Cleanup()
		{
		}
		#endregion

		#region ReportGeneration
		/// <summary>
		/// Orders declarations for reports: base ordering, then return type, parameters, the
		/// Implicit, Virtual, Derived and Delegate flags, whether each is defined, the definitions,
		/// and finally definition positions. bool.CompareTo sorts false before true. A null
		/// argument sorts after this one.
		/// </summary>
		public override int CompareTo(object obj)
		{
			CASTProcedureDecl decl= (CASTProcedureDecl) obj;
			if (decl == null)
				return -1;

			int ii= base.CompareTo(obj);
			if (ii != 0)
				return ii;

			ii= m_oReturnType.CompareTo(decl.ReturnType);
			if (ii != 0)
				return ii;

			ii= Parameters.CompareTo(decl.Parameters);
			if (ii != 0)
				return ii;

			if (this.Implicit != decl.Implicit)
				return this.Implicit.CompareTo(decl.Implicit);

			if (this.Virtual != decl.Virtual)
				return this.Virtual.CompareTo(decl.Virtual);

			if (this.Derived != decl.Derived)
				return this.Derived.CompareTo(decl.Derived);

			if (this.Delegate != decl.Delegate)
				return this.Delegate.CompareTo(decl.Delegate);

			if (IsDefined() != decl.IsDefined())
				return this.IsDefined().CompareTo(decl.IsDefined());

			if (IsDefined() && decl.IsDefined())
			{
				ii=this.ProcDef.CompareTo(decl.ProcDef);
				if (ii!=0)
					return ii;
			}

			if ((ProcDef != null) && (decl.ProcDef != null))
			{
				if ((ProcDef.Pos == null) != (decl.ProcDef.Pos == null))
						return (ProcDef.Pos == null).CompareTo(decl.ProcDef.Pos == null);
				if (ProcDef.Pos != null)
				{
					ii= ProcDef.Pos.CompareTo(decl.ProcDef.Pos);
					if (ii != 0)
						return ii;
				}
			}
			
			return 0;
		}
		#endregion
	}
	#endregion
}
