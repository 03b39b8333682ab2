/*
 * Represents one parameter of a procedure or method in the AST. Most of its boolean properties are
 * bits in the inherited m_iFlags, stored under EState values with other names: IsOptional uses
 * AddedTORProcDef, IsParams uses AsClass, Referenced uses GlobalClass and UsedAsByRef uses Binary.
 * IsConst and Dimensions live on the type object instead. ResolveNames resolves the type and lets
 * TranslateQUEST turn procedure, class and QUEST/ANY types into references. It then checks the
 * default value and reports invalid combinations of by-reference, out and optional.
 */
using System;
using Clarion;

namespace ClarionCompiler.AST
{
	//=========================================================================
	// Class CASTParameterDecl
	//=========================================================================

	public class CASTParameterDecl : CASTDeclaration, IASTNamedObjectDecl, ICloneable
	{
		/////////////////////////////////////////////////////////////////////////
		//
		// CASTParameterDecl constructor
		//
		/////////////////////////////////////////////////////////////////////////

		public CASTParameterDecl() {}

		public CASTParameterDecl(CASTPosition oPos)
		{
				Pos = oPos;
		}

		public CASTParameterDecl(CASTType oType)
		{
			Type = oType;
		}

		public CASTParameterDecl(CASTType oType, string name)
		{
			Type = oType;
			OriginalName = name;
		}

		/////////////////////////////////////////////////////////////////////////
		//
		// Kind override
		//
		/////////////////////////////////////////////////////////////////////////

		public override EDeclKind Kind
		{
			get
			{
				return EDeclKind.Param;
			}
		}
			
		/////////////////////////////////////////////////////////////////////////
		//
		// Type property and constructor
		//
		/////////////////////////////////////////////////////////////////////////

        public CASTType Type
		{
			get
			{
				return m_oType;
			}

			// Setting a type also makes this parameter the type's InitParent. A null type leaves
			// nothing to link.
			set
            {
				m_oType = value;
				if (m_oType != null)
					m_oType.InitParent = this;
			}
		}

	    /// <summary>
	    /// Holds the original lambda parameter name.
	    /// </summary>
	    public string LambdaParamName
	    {
	        get { return m_strLambdaParamName; }
	        set { m_strLambdaParamName = value; }
	    }

		/////////////////////////////////////////////////////////////////////////
		//
		// Dimensions forwarded to type
		//
		/////////////////////////////////////////////////////////////////////////

		public int Dimensions
		{
			// Both accessors go straight to m_oType, so Type must be set before Dimensions is read
			// or written.
			get
			{
				return m_oType.Dimensions;
			}

			set
			{
				m_oType.Dimensions = value;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		//
		// Default Value property
		//
		/////////////////////////////////////////////////////////////////////////

		public CASTExpression DefaultValue
		{
			get
			{
				return m_oDefaultValue;
			}

			// A non-null default also marks the parameter optional. Assigning null leaves
			// IsOptional unchanged.
			set
			{
				m_oDefaultValue = value;
				if (m_oDefaultValue != null)
					IsOptional = true;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		//
		// Default Attribute property
		//
		/////////////////////////////////////////////////////////////////////////

		public bool DefaultAttribute
		{
			get
			{
				if ((this.m_iFlags & CASTElement.EState.DefaultAttribute) != 0)
				{
					return true;
				}
				else
					return false;
			}

			set
			{
				if (value)
				{
					this.m_iFlags |= CASTElement.EState.DefaultAttribute;
				}
				else
				{
					this.m_iFlags &= ~CASTElement.EState.DefaultAttribute;
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////
		//
		// Clone function
		//
		/////////////////////////////////////////////////////////////////////////

		public virtual object Clone()
		{
			// The clone shares this parameter's Type object and DefaultValue expression rather
			// than holding copies of them.
			CASTParameterDecl clone = new CASTParameterDecl(this.Type);
			clone.Cloned = true;
			clone.m_strName = this.m_strName;
			clone.Attributes = this.Attributes;
			clone.m_oPos = this.m_oPos;
			clone.m_strOriginalName = this.m_strOriginalName;
			clone.m_strExtName = this.m_strExtName;
			clone.m_strGivenName = this.m_strGivenName;
			clone.m_oParent = this.ParentObject;
			clone.AccessModifier = this.AccessModifier;
			clone.DefaultValue = this.DefaultValue;
			clone.DefaultAttribute = this.DefaultAttribute;
			// IsOptional is copied after DefaultValue, whose setter may have set it, so the clone
			// ends with the source's flag.
			clone.IsOptional = this.IsOptional;
			clone.IsParams = this.IsParams;
			// Because the type object is shared, this writes the same Access value back onto it.
			clone.IsConst = this.IsConst;
			clone.Referenced = this.Referenced;
			clone.UsedAsByRef = this.UsedAsByRef;
			clone.ByRef = this.ByRef;
			clone.IsOut = this.IsOut;

			return clone;
		}
		/////////////////////////////////////////////////////////////////////////
		//
		// Optional property
		//
		/////////////////////////////////////////////////////////////////////////

		public bool IsOptional
		{
			get
            {
                if ((m_iFlags & CASTElement.EState.AddedTORProcDef) != 0)
                {
					return true;
				}
				else
					return false;
			}

			set
            {
				if (value)
                {
                    m_iFlags |= CASTElement.EState.AddedTORProcDef;
				}
                else
                {
                    m_iFlags &= ~CASTElement.EState.AddedTORProcDef;
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////
		//
		// Is params property
		//
		/////////////////////////////////////////////////////////////////////////

		public bool IsParams
		{
			get
            {
				if ((this.m_iFlags & CASTElement.EState.AsClass) != 0)
                {
					return true;
				}
				else
					return false;
			}

			set
            {
				if(value)
                {
                    this.m_iFlags |= CASTElement.EState.AsClass;
				}
                else
                {
                    m_iFlags &= ~CASTElement.EState.AsClass;
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////
		//
		// Is Const property
		//
		/////////////////////////////////////////////////////////////////////////

		public bool IsConst
		{
			get
            {
				// A parameter without a type is never const, and setting IsConst on one does
				// nothing. Otherwise constness is the type's READONLY access, which every holder
				// of that type object sees.
				if(m_oType == null)
					return false;
				return (m_oType.Access == ERWAccess.READONLY);
			}

			set
			{
				if(m_oType == null)
					return;
				m_oType.Access = value ? ERWAccess.READONLY : ERWAccess.READWRITE;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		//
		// Referenced property
		//
		/////////////////////////////////////////////////////////////////////////

		public bool Referenced
		{
			get
			{
				if ((this.m_iFlags & CASTElement.EState.GlobalClass) != 0)
				{
					return true;
				}
				else
					return false;
			}

			set
			{
				if (value)
				{
					this.m_iFlags |= CASTElement.EState.GlobalClass;
				}
				else
				{
					m_iFlags &= ~CASTElement.EState.GlobalClass;
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////
		//
		// UsedAsByRef property
		//
		/////////////////////////////////////////////////////////////////////////

		public bool UsedAsByRef
		{
			get
			{
				if ((this.m_iFlags & CASTElement.EState.Binary) != 0)
				{
					return true;
				}
				else
					return false;
			}

			set
            {
				if (value)
                {
                    this.m_iFlags |= CASTElement.EState.Binary;
                }
                else
                {
                    m_iFlags &= ~CASTElement.EState.Binary;
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////
		//
		// Cleanup function
		//
		/////////////////////////////////////////////////////////////////////////

		public override void Cleanup()
		{
		}

		/////////////////////////////////////////////////////////////////////////
		//
		// ToString override
		//
		/////////////////////////////////////////////////////////////////////////

		public override string ToString()
		{
			// Returns the type's original name when there is a type, otherwise the parameter's own
			// original name.
			if (m_oType != null)
				return m_oType.OriginalName;
			else return OriginalName;
		}


		/////////////////////////////////////////////////////////////////////////
		//
		// TranslateQUEST function
		//
		/////////////////////////////////////////////////////////////////////////
		public void TranslateQUEST()
		{
			// Reads m_oType directly, so a type is required. A parameter with a source position
			// becomes a reference when its type resolved to a procedure. It also does when its
			// type resolved to a class and either it has dimensions or the type is neither
			// IsValueTypeOrClastring nor QUEST/ANY. For example, a class parameter with Dimensions
			// 2 gets IsArrayReference, and the same parameter with Dimensions 0 gets IsReference.
			bool isQuest = (m_oType.InternalType == EClarType.QUEST || m_oType.InternalType == EClarType.ANY);
			if (Pos != null && m_oType.ResolvedDecl != null
				&& (m_oType.ResolvedDecl is CASTProcedureDecl 
				    || (m_oType.ResolvedDecl.IsClassDecl 
				        && (Dimensions > 0 || (!m_oType.IsValueTypeOrClastring() && !isQuest)))))
			{
				if (Dimensions == 0)
					m_oType.IsReference = true;
				else
					m_oType.IsArrayReference = true;
			}

			if(Pos != null)
			{
				// Passing a scalar QUEST or ANY by reference is reported as an error; arrays of
				// them are not checked here.
				if(isQuest && ByRef && Dimensions == 0)
				{
					CError.Report(ErrorCode.ERR_QUESTUsedAsByReferenceArgument, m_oType.Pos);
				}
			}

			// This covers references set just above and any that were already marked on the type.
			if (m_oType.IsReference)
			{
				// A reference to QUEST or ANY is retyped as ANY (the runtime's ClaAny, which the
				// call sites build over the argument), and its name is refreshed to match.
				if (isQuest)
				{
					m_oType.ResolvedElement = CASTType.GetResolvedCachedType(EClarType.ANY);
					m_oType.Name = m_oType.DotNetName();
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////
		//
		// IsSignatureEqualTo function (overridden in derived classes!)
		//
		/////////////////////////////////////////////////////////////////////////

		public override bool IsSignatureEqualTo(CASTDeclaration oDecl)
		{
			// Always false here, so two parameter declarations never match by signature through
			// this method.
			return false;
		}

		/////////////////////////////////////////////////////////////////////////
		//
		// ResolveNames function
		//
		/////////////////////////////////////////////////////////////////////////

		public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass,
			Object oParams)
		{
			// The base declaration is resolved first, and the parameter-specific checks follow.
			base.ResolveNames(oParent, oOwnerClass, oParams);


			if (m_oType != null)
			{
				// A value type passed as a by-reference reference is rejected only when the owning
				// class is in the local assembly.
				if (m_oType.IsReference && m_oType.IsValueType() && ByRef)
				{
					if (OwnerClass != null && OwnerClass.IsLocalAssembly)
					{
						CError.Report(ErrorCode.ERR_InvalidParameterTypeForLocalCall, Pos);
					}
				}
				if (m_oType.IsClaString() || 
					m_oType.InternalType == EClarType.CLADECIMAL ||
					m_oType.InternalType == EClarType.PDECIMAL)
				{
					if (IsOut && OwnerClass != null && OwnerClass.IsLocalAssembly)
					{
						CError.Report(ErrorCode.ERR_ClarionTypeOutParameterNotAllowed, Pos);
					}
				}
				// An out parameter is rejected when the owner class is local and the parent object
				// is partial.
				if (IsOut && OwnerClass != null && OwnerClass.IsLocalAssembly && ParentObject != null && ParentObject.IsPartial())
				{
					CError.Report(ErrorCode.ERR_OutParameterNotAllowedForMultiModule, Pos);
				}
				// The type has to be resolved before TranslateQUEST, because that method reads
				// ResolvedDecl and InternalType.
				m_oType.ResolveNames(this, oOwnerClass, null, m_oType.Pos);

				TranslateQUEST();
				// Reports an error when the resolved type is a declaration the owner class cannot
				// access.
				if (m_oType.ResolvedElement != null && m_oType.ResolvedElement is CASTDeclaration
					&& !((CASTDeclaration)m_oType.ResolvedElement).IsAccessibleBy(OwnerClass))
				{
					CError.Report(ErrorCode.ERR_AccessMemberFromWrongContext, Pos, 
						((CASTDeclaration)m_oType.ResolvedElement).FullName);
				}

                if (ParentObject is CASTDeclaration)
                {
                    // Checks that the parameter's type is not less accessible than the declaration
                    // that owns the parameter.
                    m_oType.TestLessAccessibleThan((CASTDeclaration)ParentObject, Pos, false);
                }
			}

			if (m_oDefaultValue != null)
			{
                // The default is replaced by its resolved and substituted form, and it must then
                // evaluate to a constant. NotAValue means it did not.
                m_oDefaultValue = (CASTExpression)m_oDefaultValue.ResolveNamesAndSubst(this, 
					oOwnerClass, oParams);
				if (m_oDefaultValue.Evaluate() == CASTExpression.NotAValue)
				{
					CError.Report(ErrorCode.ERR_DefaultValueConstantExpressionRequired, Pos);
				}
			}

			// Optional covers both an explicit flag and a default value, and either one conflicts
			// with ByRef.
			if (IsOptional && ByRef)
			{
				CError.Report(ErrorCode.ERR_OptionalMustBeValue, Pos);
			}
			if (Pos != null && m_oType != null)
			{
				// Only parameters with a source position are checked for reference use.
				this.m_oType.TestIfRefAllowed(Pos);
			}
			return this;
		}

		/////////////////////////////////////////////////////////////////////////
		//
		// data
		//
		/////////////////////////////////////////////////////////////////////////

		private CASTType			m_oType;

		/// <summary>
		/// Replaced by its resolved form during ResolveNames.
		/// </summary>
		private CASTExpression		m_oDefaultValue;
        private string m_strLambdaParamName;
		
        public override int CompareTo(Object obj) 
        {
            // An object of another type makes this cast throw, while null gives -1. After the base
            // comparison, the fields decide in order: type, IsOptional, IsParams, ByRef. The first
            // difference wins, and false sorts before true, so a required parameter precedes an
            // otherwise equal optional one. IsOut and DefaultValue take no part.
            CASTParameterDecl d = (CASTParameterDecl) obj;
	
            if (d == null) 
            {
                return -1;
            }
		
            // compare common things
            int i = base.CompareTo(obj);
		
            if (i != 0) 
            {
                return i;
            }
		
            // Reads m_oType without a null check, so both parameters need a type by this point.
            i = m_oType.CompareTo(d.Type);
			
            if (i != 0) 
            {
                return i;
            }
            
            if (IsOptional.CompareTo(d.IsOptional) != 0) {
                return IsOptional.CompareTo(d.IsOptional);
            }

            if (this.IsParams != d.IsParams) {
                return this.IsParams.CompareTo(d.IsParams);
            }

            if (this.ByRef != d.ByRef) {
                return this.ByRef.CompareTo(d.ByRef);
            }
            return 0;
        }
		
	}
} // ClarionCompiler.AST
