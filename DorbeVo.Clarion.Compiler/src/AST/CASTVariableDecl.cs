/*
 * Models one variable declaration in the compiler's syntax tree: its type, its optional argument
 * list and an optional external module name, plus yes/no options kept as bits in the inherited
 * flag word. ProcessAttributes turns attributes such as DIM, THREAD, DYNAMIC and EXTERNAL into
 * those settings. ResolveNames resolves the type and arguments, then runs a chain of checks:
 * accessibility, abstract, interface and generic instantiation, and matching the arguments against
 * a Construct member. The same object also describes itself as a FILE field through IASTFileField,
 * deriving field type, length, precision, dimensions and byte size from the type, picture and
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Clarion;


namespace ClarionCompiler.AST
{
    /// <summary>
    /// The IASTFileField members are mostly explicit interface implementations, so callers reach
    /// them only through a cast to that interface. The class itself does this in GetElemSize and
    /// GetSize.
    /// </summary>
    public class CASTVariableDecl : CASTDeclaration, IASTNamedObjectDecl, ClarionCompilerFile.IASTFileField
    {
        /// <summary>
        /// Stays null until a type is assigned. Dimensions, DimensionsValues, Picture and most
        /// checks read it directly, so an object built with the parameterless constructor needs
        /// Type set before any of them is used.
        /// </summary>
        private CASTType m_oType = null;
        /// <summary>
        /// A null value means no argument list was written. This is different from an empty list,
        /// and ArgumentsExists tests exactly that.
        /// </summary>
        private CASTExpressionCollection m_collArguments = null;
        /// <summary>
        /// A null value means the variable is not external. An empty string means EXTERNAL without
        /// a module name; otherwise it holds the module text taken from the attribute or set
        /// through Module.
        /// </summary>
        private string m_strExternal;

        public string m_strStaticVarClassName;
        public string m_strStaticLocalName;

        public CASTVariableDecl()
            : base()
        {
        }

        /// <summary>
        /// The argument must not be null, because the next line and the Type setter both
        /// dereference it.
        /// </summary>
        public CASTVariableDecl(CASTType oType)
        {
            this.Type = oType;
            this.Type.InitParent = this;
        }

        #region of class CASTVariableDecl

        // ============================================================ 

        public override EDeclKind Kind
        {
            get
            {
                return EDeclKind.Variable;
            }
        }

        // ============================================================ 

        public CASTType Type
        {
            get
            {
                return m_oType;
            }

            set
            {
                // Every assigned type gets this declaration as its InitParent, so the type can
                // reach its declaration. A null value throws here.
                m_oType = value;
                m_oType.InitParent  = this;
            }
        }

        // ============================================================ 

        public CASTExpressionCollection Arguments
        {
            // When no list was set, a new empty collection is returned each time and not stored.
            // Items added to it are lost, so code that needs a persistent list must assign one
            // through the setter.
            get
            {
                if (m_collArguments == null)
                    return new CASTExpressionCollection();
                return m_collArguments;
            }
            set
            {
                m_collArguments = value;
            }
        }

        // ============================================================ 

        public bool ArgumentsExists
        {
            // Lets callers tell "no argument list" apart from an empty one, which the Arguments
            // getter hides by never returning null.
            get
            {
                return (m_collArguments == null) ? false : true;
            }
        }

        // ============================================================ 

        public int Dimensions
        {
            // Passes straight through to the type, so DIM attributes change this value only
            // through m_oType.
            get
            {
                return m_oType.Dimensions;
            }
        }

        // ============================================================ 

        public CASTExpressionCollection DimensionsValues
        {
            get
            {
                return m_oType.DimensionsValues;
            }
        }

        // ============================================================ 

        public bool AutoDispose
        {
            get
            {
                // This and the following flag properties each read and write one EState bit in the
                // inherited m_iFlags word. The setter sets or clears only that bit and leaves the
                // others untouched.
                if ((m_iFlags & EState.AutoDispose) != 0)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                    m_iFlags |= EState.AutoDispose;
                else
                    m_iFlags &= ~EState.AutoDispose;
            }
        }

        // ============================================================ 

        public bool Referenced
        {
            get
            {
                // Stored in the EState.AddedTORProcDef bit, whatever the property name suggests.
                if ((m_iFlags & EState.AddedTORProcDef) != 0)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                    m_iFlags |= EState.AddedTORProcDef;
                else
                    m_iFlags &= ~EState.AddedTORProcDef;
            }
        }

        // ============================================================ 

        public bool UsedAsByRef
        {
            get
            {
                // Stored in the EState.AsClass bit.
                if ((m_iFlags & EState.AsClass) != 0)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                    m_iFlags |= EState.AsClass;
                else
                    m_iFlags &= ~EState.AsClass;
            }
        }

        // ============================================================ 

        public bool DynamicString
        {
            get
            {
                // Stored in the EState.Derived bit. ProcessAttributes sets it for a DYNAMIC
                // attribute on a string type.
                if ((m_iFlags & EState.Derived) != 0)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                    m_iFlags |= EState.Derived;
                else
                    m_iFlags &= ~EState.Derived;
            }
        }

        // ============================================================ 

        public bool IsLocalStatic
        {
            get
            {
                // Stored in the EState.ByRef bit.
                if ((m_iFlags & EState.ByRef) != 0)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                    m_iFlags |= EState.ByRef;
                else
                    m_iFlags &= ~EState.ByRef;
            }
        }

        // ============================================================ 

        public bool HasParams
        {
            get
            {
                if ((m_iFlags & EState.HasParams) != 0)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                    m_iFlags |= EState.HasParams;
                else
                    m_iFlags &= ~EState.HasParams;
            }
        }

        // ============================================================ 

        public override string GetDeclModule()
        {
            // Returns null when the variable is not external. When no current module is known, the
            // external module name is returned unchanged.
            string strModule = Module;

            if (strModule != null)
            {
                CASTModule oModule = CurrentModule;
                if (oModule != null)
                {
                    // The external module counts as the current one when it matches the whole
                    // module name or the file part after a backslash (or slash). In that case null is
                    // returned, as for a non-external variable.
                    if (oModule.Name.Equals(strModule, StringComparison.CurrentCultureIgnoreCase) ||
                        oModule.Name.EndsWith("\\" + strModule, StringComparison.CurrentCultureIgnoreCase) ||
                        oModule.Name.EndsWith("/" + strModule, StringComparison.CurrentCultureIgnoreCase))
                    {
                        strModule = null;
                    }
                }
            }

            return strModule;
        }

        // ============================================================ 

        public string Module
        {
            get
            {
                // Returns the raw stored name without the current-module matching that
                // GetDeclModule applies.
                string strModule = m_strExternal;

                return strModule;
            }
            set
            {
                m_strExternal = value;
            }
        }

        // ============================================================ 

        public string Picture
        {
            get
            {
                return m_oType.Picture;
            }
            set
            {
                m_oType.Picture = value;
            }
        }

        // ============================================================ 

        public static string ImplicitVarName(string strVar, ref EClarType eType)
        {
            // Maps an implicitly typed name to a generated name and a type from its last
            // character. For example, "Count#" gives LONG and "__CLA_IVAR_LONG_Count". Names
            // ending in $, " or ? map the same way to REAL, CLASTRING and VAR. Any other ending
            // returns the name unchanged with eType set to NA.
            string strName = strVar;
            eType = EClarType.NA;

            // The name must be non-empty. Indexing position Length - 1 of an empty string throws
            // IndexOutOfRangeException.
            string NameEnd = strVar[strVar.Length - 1].ToString();

            if (NameEnd == "#")
            {
                eType = EClarType.LONG;
                strName = "__CLA_IVAR_LONG_" + strVar;
            }
            else if (NameEnd == "$")
            {
                eType = EClarType.REAL;
                strName = "__CLA_IVAR_REAL_" + strVar;
            }
            else if (NameEnd == "\"")
            {
                eType = EClarType.CLASTRING;
                strName = "__CLA_IVAR_STRING_" + strVar;
            }
            else if (NameEnd == "?")
            {
                eType = EClarType.VAR;
                strName = "__CLA_IVAR_VAR_" + strVar;
            }

            if (eType != EClarType.NA)
            {
                // Removes the type suffix character from the end of the prefixed name. For
                // "Total$", "__CLA_IVAR_REAL_Total$" becomes "__CLA_IVAR_REAL_Total".
                strName = strName.Remove(strName.Length - 1, 1);
            }

            return strName;
        }

        // ============================================================ 

        public override void ProcessAttributes()
        {
            // Each attribute this switch handles may set Processed, so that later processing can
            // tell it apart from attributes no handler has consumed.
            if (AttributesExists)
            {
                foreach (CASTAttribute oAttr in Attributes)
                {
                    switch (oAttr.AttrType)
                    {
                        case EASTAttributeType.AUTODISPOSE:

                            AutoDispose = true;

                            oAttr.Processed = true;

                            break;

                        case EASTAttributeType.DIM:

                            oAttr.Processed = true;

                            // An array reference cannot be given an explicit size. The attribute
                            // is still marked processed before the error, so it is reported only
                            // once.
                            if (m_oType.IsArrayReference)
                            {
                                CError.Report(ErrorCode.COMMAND_DIM_CANT_USE_EXPLICIT_SIZE, oAttr.Pos);
                                break;
                            }
 
                            if (oAttr.Arguments.Count == 0)
                                CError.Report(ErrorCode.COMMAND_DIM_NEEDS_DIMENSION, oAttr.Pos, oAttr.Name);

                            // DIM adds to any dimensions already on the type instead of replacing
                            // them. For example, a type already holding [10] with DIM(3,4) gets
                            // Dimensions raised by 2 and DimensionsValues [10,3,4]. A DIM with no
                            // arguments reports an error and adds nothing.
                            m_oType.Dimensions += oAttr.Arguments.Count;

                            CASTExpressionCollection collDims = new CASTExpressionCollection();
                            if (m_oType.DimensionsValues != null)
                                collDims.AddRange(m_oType.DimensionsValues);
                            
                            if (oAttr.ArgumentsExists)
                            {
                                // Dimension expressions are resolved with this declaration as
                                // parent before they are stored, so named constants can appear as
                                // sizes. Empty slots such as DIM(,5) are reported but still
                                // appended.
                                oAttr.Arguments.ResolveNames(this, OwnerClass, null);
                                foreach (CASTExpression oDim in oAttr.Arguments)
                                {
                                    if (oDim is CASTEmptyExpr)
                                        CError.Report(ErrorCode.COMMAND_DIM_NEED_VLD_IDX_VLU, oAttr.Pos);
                                }
                                collDims.AddRange(oAttr.Arguments);
                            }

                            m_oType.DimensionsValues = collDims;

                            break;

                        case EASTAttributeType.BINDABLE:
                            #region of case EASTAttributeType.BINDABLE:
                            // Only a variable whose type is a GROUP consumes BINDABLE here. For
                            // any other type the attribute is left unprocessed. The cast below
                            // depends on a GROUP type resolving to a CASTGroupDecl.
                            if (Type.InternalType != EClarType.GROUP)
                                break;

                            oAttr.Processed = true;

                            CASTGroupDecl oGroup = (CASTGroupDecl)Type.ResolvedElement;

                            if (!oGroup.TestBindable(true, false))
                            {
                                 CWarning.Report(ErrorCode.W_GRP_IS_NOT_BINDABLE, Pos, FullName);
                            }
                            #endregion
                            break;

                        // BINARY is passed over, so its Processed flag stays as it was.
                        case EASTAttributeType.BINARY:
                            break;

                        case EASTAttributeType.PRE:
                            oAttr.Processed = true;
                            break;

                        case EASTAttributeType.THREAD:
                            Threaded = true;
                            oAttr.Processed = true;
                            break;

                        case EASTAttributeType.DYNAMIC:
                            // DYNAMIC is consumed only for string types. On any other type it is
                            // left unprocessed.
                            if (m_oType.IsClaString())
                            {
                                oAttr.Processed = true;
                                DynamicString = true;
                            }
                            break;

						case EASTAttributeType.EXTERNAL:
							#region
							// Class members skip EXTERNAL here and leave it unprocessed, so the
							// external module name is recorded only for variables outside a class.
							if (ParentObject is CASTClassDecl)
							{
								/* external only applies to properties of a class */
								break;
							}

							if (oAttr.ArgumentsExists && oAttr.Arguments.Count > 0)
							{
								// With arguments, the module name is read from the attribute and
								// Processed is not set in this branch. Without arguments, the
								// empty string marks the variable as external with no module.
								this.m_strExternal = oAttr.GetStringFromAttribute(false, 1, 1, 0);
							}
							else
							{
								this.m_strExternal = "";
								oAttr.Processed = true;
							}

							break;
							#endregion
					}
                }
            }

            // The base class processes the attributes after this switch, once the
            // variable-specific ones have been flagged.
            base.ProcessAttributes();
		}

        // ============================================================ 

        public override bool IsSignatureEqualTo(CASTDeclaration oDecl)
        {
            // Two declarations have the same signature only when their runtime classes are
            // identical, their names match case-insensitively under the current culture, and their
            // types compare equal through IsEqualTo with its second argument set to true.
            if (oDecl == null ||
				!(oDecl is CASTVariableDecl) ||
				GetType() != oDecl.GetType())
				return false;

            CASTVariableDecl o = (CASTVariableDecl)oDecl;

            if (!Name.Equals(o.Name, StringComparison.CurrentCultureIgnoreCase))
                return false;

            if (!m_oType.IsEqualTo(o.Type, true))
                return false;

            return true;
        }

        // ============================================================ 

		public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
		{
            // Collects the outcome of the checks below. Most later checks run only while it is
            // still true, so after the first failure the dependent checks are skipped and their
            // errors are not reported.
            bool bGood = true;

            // The type is resolved first, with the variable's arguments and the type's own
            // position, so that the base resolution and every check below see a resolved type.
            m_oType.ResolveNames(oParent, oOwnerClass, Arguments, m_oType.Pos);        
          
			base.ResolveNames(oParent, oOwnerClass, oParams);

			// Points the resolved type back at this declaration once the base resolution has
			// finished.
			m_oType.ResolvedParent = this;

            if (ArgumentsExists)
			{
				/* resolve the arguments of the variable */
				Arguments.ResolveNames(this, oOwnerClass, oParams);
			}

            // A BLOB or MEMO type must be a reference unless this object is itself a CASTBlobDecl.
            if (m_oType.InternalType == EClarType.BLOB || m_oType.InternalType == EClarType.MEMO)
            {
                if (!m_oType.IsReference && !(this is CASTBlobDecl))
                {
                    CError.Report(ErrorCode.BLOB_AND_MEMO_MUST_BE_REF, Pos);
                    bGood = false;
                }                
            }
                       
            // All semantic checks need a source position to report against. Without one, only the
            // argument check and the access setting at the end run.
            if (Pos != null)
            {
                bool bConstructChecked = false;

				// Rejects a variable whose resolved type declaration cannot be accessed from the
				// owning class.
				if (m_oType.ResolvedElement != null &&
					m_oType.ResolvedElement is CASTDeclaration &&
					!((CASTDeclaration)m_oType.ResolvedElement).IsAccessibleBy(OwnerClass))
                {
					CError.Report(ErrorCode.NOT_ACCESSIBLE, Pos, m_oType.GetReportName());
                    bGood = false;
                }

                if (m_oType.TestLessAccessibleThan(this, Pos, true))
                    bGood = false;

                // A class-typed variable that creates an instance, meaning it has parameters or is
                // not a reference, cannot use an abstract class unless it is an array reference
                // with dimensions. ENUM types are exempt.
                if (bGood && (m_oType.ResolvedElement != null) && (m_oType.ResolvedElement.IsClassDecl))
                {
                    if (HasParams ||
                        !m_oType.IsReference)
                    {
                        if (!m_oType.IsArrayReference || m_oType.Dimensions <= 0)
                        {
                            if (m_oType.InternalType != EClarType.ENUM &&
                                ((CASTClassDecl)m_oType.ResolvedElement).IsAbstract)
                            {
                                bGood = false;
                                CError.Report(ErrorCode.NO_INST_OF_ABSTR_TYPE, Pos, m_oType.GetReportName());
                            }
                        }
                    }
                }

                // A non-reference array of a generic parameter type is rejected, because each
                // element would need an instance of an unresolved type.
                if (bGood && !m_oType.IsArrayReference && m_oType.Dimensions > 0 && m_oType.InternalType == EClarType.GENERIC_PARAM)
                {
                    bGood = false;
                    CError.Report(ErrorCode.UNSTABLE_GENERIC_PARAM_CREAT, Pos, m_oType.GetReportName());
                }

                // Uses the same instantiation rule as the abstract check above, but rejects
                // interfaces and has no ENUM exemption.
                if (bGood && m_oType.ResolvedElement != null && m_oType.ResolvedElement.IsClassDecl)
                {
                    if (HasParams ||
                        !m_oType.IsReference)
                    {
                        if (!m_oType.IsArrayReference || m_oType.Dimensions <= 0)
                        {
                            if (((CASTClassDecl)m_oType.ResolvedElement).IsInterface)
                            {
                                bGood = false;
                                CError.Report(ErrorCode.NO_INST_OF_INTERFACE, Pos, m_oType.GetReportName());
                            }
                        }
                    }
                }

                if (bGood && m_oType.ResolvedElement != null)
                {
                    // Construct matching applies to class types other than groups, in declarations
                    // that are neither keys nor blobs, and to generic parameters. Within that it
                    // applies only when an instance is created and the variable is not an array
                    // reference. The flag set below stops the later ENUM argument check from
                    // running twice.
                    if ((m_oType.ResolvedElement.IsClassDecl &&
                         !(m_oType.ClassDecl is CASTGroupDecl) &&
                         !(this is CASTKeyDecl) &&
                         !(this is CASTBlobDecl)) ||
                         m_oType.InternalType == EClarType.GENERIC_PARAM)
                    {                       
                        if (HasParams ||
                            !m_oType.IsReference)
                        {
                            if (!m_oType.IsArrayReference)
                            {
                                bConstructChecked = true;

                                /* if we have this pattern we can autosize a construct for strings:

                                ClaString oMyString ('@N_20')

                                then we don't need this:

                                ClaString oMyString (20)
                                
                                */
                                if (bGood && m_oType.IsClaString() && Arguments.Count == 1 && Arguments[0] is CASTPrimitiveExpr &&
                                    ((CASTPrimitiveExpr)Arguments[0]).Value is Clarion.CObjectPicture)
                                {
                                    // A single picture literal argument sets the picture and is
                                    // then rewritten in place to a numeric size, so the construct
                                    // lookup below sees a length. For example, a picture whose
                                    // size works out to 20 becomes 20, or 21 for CSTRING and
                                    // PSTRING, which get one extra byte.
                                    Picture = ((CObjectPicture)((CASTPrimitiveExpr)Arguments[0]).Value).Value;

                                    int iSize;
                                    bool bGoodPicture;
                                    string strError;

                                    ClaString.GetPictureInfo("@" + this.Picture, out iSize, out bGoodPicture, out strError);
                                    if (bGoodPicture == true)
                                    {
                                        CASTPrimitiveExpr oFixedSizeExpr = (CASTPrimitiveExpr)Arguments[0];
                                        oFixedSizeExpr.Value = ((uint)(iSize + ((m_oType.InternalType == EClarType.CSTRING || m_oType.InternalType == EClarType.PSTRING) ? 1 : 0)));
                                    }
                                    else
                                    {
                                        CError.Report(strError, ((CASTPrimitiveExpr)Arguments[0]).Pos);
                                        bGood = false;
                                    }
                                }

                                #region of if (bGood && m_oType.ResolvedElement != null && m_oType.InternalType == EClarType.GENERIC_PARAM)
                                // A generic parameter can be constructed only when its constraints
                                // include CLASSTYPE and no arguments are given. Otherwise it is
                                // reported as unsupported. This report does not clear bGood.
                                if (m_oType.ResolvedElement != null && m_oType.InternalType == EClarType.GENERIC_PARAM)
                                {
                                    CASTGenericParam oGenericParam = (CASTGenericParam)m_oType.ResolvedElement;
                                    /* as we have a s group param we can not call a construct */
                                    if ((oGenericParam.GenericAttributes & EConstraints.CLASSTYPE) != EConstraints.CLASSTYPE ||
                                        (ArgumentsExists && Arguments.Count > 0))
                                    {
                                        CError.Report(ErrorCode.UNSUPPORTED_GENERIC_USE, Pos, m_oType.GetTypeName());
                                    }
                                }
                                    

                                #endregion
                                if (bGood && !(this is CASTViewDecl) &&
                                    m_oType.InternalType != EClarType.GENERIC_PARAM)
                                {
                                    #region of if (bGood)
                                    // Finds the Construct member that best fits the arguments,
                                    // using the type's generic context. Views and generic
                                    // parameters skip the lookup. The result becomes this
                                    // declaration's ResolvedElement.
                                    ResolvedElement = m_oType.ResolvedElement.Lookup(
                                        ".Construct",                                      /* vsCONSTRUCT,           */
                                        ".CONSTRUCT",                                      /* "CONSTRUCT KEYWORD"    */
                                        this,                                              /* From <pParent>         */
                                        EASTElementKind.MEMBERREF,                         /* with <iMemberRefType>  */
                                        Arguments,                                         /* and <pFuncArgs>,       */
                                        m_oType.MakeGenericContext(),                      /* and <pGenericContext>  */
                                        null);                                                 /* and out <bOverloaded>? */
                                    if (ResolvedElement == null)
                                    {
                                        // When no constructor fits, a value type with no arguments
                                        // calls CError.SkipErrorAt for this position instead of
                                        // reporting.
                                        if (m_oType.ClassDecl.IsValueType && Arguments.Count == 0)
                                            CError.SkipErrorAt(Pos, true);
                                        
                                        // A reference type that declares a constructor but has
                                        // none matching these arguments is a parameter error.
                                        // Without a declared constructor, more than one argument
                                        // is an error, and a single argument must be receivable by
                                        // the type.
                                        if (!m_oType.ClassDecl.IsValueType && m_oType.ClassDecl.DeclarationsExists && m_oType.ClassDecl.Declarations.Contains(".CONSTRUCT"))
                                        {
                                            CError.Report(ErrorCode.BAD_PARAMETER_TYPE, Pos, m_oType.GetTypeName());
                                            bGood = false;
                                        }
                                        else if (Arguments.Count > 1)
                                        {
                                            CError.Report(ErrorCode.BAD_PARAMETER_TYPE, Pos, m_oType.GetTypeName());
                                            bGood = false;
                                        }
                                        else if (Arguments.Count == 1)
                                        {
                                            // For example, one argument whose type the variable's
                                            // type cannot receive reports TYPE_MISMATCH with the
                                            // argument's class name, or "undefined" when that
                                            // class is unknown. A receivable argument calls
                                            // SkipErrorAt instead.
                                            CASTType oArg = ((CASTExpression)Arguments[0]).GetExprType();

                                            if (oArg != null && !m_oType.CanReceive(oArg, true))
                                            {
                                                string strName = oArg.ClassDecl != null ? oArg.ClassDecl.FullName : "undefined";
                                                CError.Report(ErrorCode.TYPE_MISMATCH, Pos, Name, m_oType.ClassDecl.FullName, strName);
                                                bGood = false;
                                            }
                                            else
                                            {
                                                CError.SkipErrorAt(Pos, true);
                                            }
                                        }
                                    }
                                    else if (!((CASTDeclaration)ResolvedElement).IsAccessibleBy(OwnerClass))
                                    {
                                        if (m_oType.InternalType != EClarType.ENUM)
                                        {
                                            CError.Report(ErrorCode.TYPE_NO_ACCESS, Pos, m_oType.GetTypeName());
                                            bGood = false;
                                        }
                                    }
                                    else if (m_oType.IsBuiltIn)
                                    {
                                        // For built-in types, constant arguments are compared with
                                        // the matched constructor's parameters. The first
                                        // parameter is taken with GetFirst, so the counter starts
                                        // at 1 for the next one.
                                        int iParameterCount = 1;

                                        CASTProcedureDecl oProcDecl = (CASTProcedureDecl)m_oResolvedName;

                                        CASTParameterDecl oProcParam = (CASTParameterDecl)(oProcDecl.Parameters.GetFirst());

                                        for(int i=0;oProcParam != null && i<Arguments.Count;i++)                                            
                                        {                                            
                                            bool bWarning = false;
                                            // Evaluate returns CASTExpression.NotAValue when the
                                            // argument is not a compile-time constant. Such an
                                            // argument is still type-tested when the parameter has
                                            // no dimensions.
                                            object objEval = ((CASTExpression)Arguments[i]).Evaluate();

                                            CASTType oProcParamType = oProcParam.Type;

                                            /* isn't every value a valid due to value type conversion? */
                                            if (objEval != CASTExpression.NotAValue || oProcParamType.Dimensions == 0)
                                            {
                                                // A mismatch arises when a REAL parameter gets no
                                                // floating value, a string parameter gets no string,
                                                // or a non-real integer parameter gets no integral
                                                // value. For example, the constant 5 passed to a
                                                // REAL parameter is an int, so a warning is raised.
                                                bool bIsObjEvalIntegral = objEval is sbyte || objEval is short || objEval is int || objEval is long ||
                                                                            objEval is byte || objEval is ushort || objEval is uint || objEval is ulong;
                                                bool bIsObjEvalCharacter = objEval is string;
                                                bool bIsObjEvalFloat = objEval is float || objEval is double || objEval is decimal || objEval is ClaDecimal; 

                                                /* this test is sloppy, but most testing is covered elsewhere.  Better to allow a legal construct.  */
												if ((oProcParamType.IsReal() &&
                                                   !bIsObjEvalFloat) ||

												 (oProcParamType.HoldsClaString(false) &&
                                                  !bIsObjEvalCharacter) ||
                                                 (oProcParamType.HoldsInt(false) &&
                                                 !oProcParamType.IsReal() &&
                                                   !bIsObjEvalIntegral))
                                                {
                                                    bWarning = true;
                                                }
                                            }

                                            bool bObjEvalIsExpr = objEval == CASTExpression.NotAValue;

                                            // A constant mismatch names the value's runtime type,
                                            // such as System.Int32, and the parameter type. A
                                            // non-constant mismatch gets only the general
                                            // precision warning. m_collArguments is safe to index
                                            // here because the loop runs only when the argument
                                            // list holds items.
                                            if (bWarning && !bObjEvalIsExpr)
                                            {
                                                /* if the evaluated object was a constant, the warning can name its type */
                                                CWarning.Report(ErrorCode.REDUCTION_OF_PRECISION, ((CASTExpression)m_collArguments[i]).Pos, objEval.GetType().ToString(), oProcParamType.GetTypeName());
                                            }
                                            else if (bWarning)
                                            {                                              
                                                CWarning.Report(ErrorCode.LOSE_PRECISION, ((CASTExpression)m_collArguments[i]).Pos);                                                   
                                            }                                          


                                            // Moves to the next parameter, or to null when
                                            // parameters run out. The loop therefore stops at the
                                            // shorter of the parameter and argument lists.
                                            if (iParameterCount < oProcDecl.Parameters.Count)
                                            {                                                
                                                oProcParam = (CASTParameterDecl)(oProcDecl.Parameters.Items[iParameterCount++]);
                                            }
                                            else
                                            {                                                
                                                oProcParam = null;
                                            }                                            
                                        }


                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                }

                // An ENUM variable with parameters that skipped construct matching is reported
                // here, because an ENUM constructor takes no arguments.
                if (!bConstructChecked && HasParams && m_oType.InternalType == EClarType.ENUM)
                {
                    /* CONSTRUCT must have an empty argument list. */
                    CError.Report(ErrorCode.BAD_PARAMETER_TYPE, Pos, m_oType.GetTypeName());
                    bGood = false;
                }

                if (bGood)
                {
                    /* test for error case where a reference type does not allow references - */

                    m_oType.TestIfRefAllowed(Pos);
                }                        

                // Outside key and blob declarations, a plain non-reference BLOB, MEMO or KEY is
                // rejected. So is a type named MEMO or INDEX, compared case-insensitively.
                if (!(this is CASTBlobDecl) &&
                    !(this is CASTKeyDecl) &&
                    !Type.IsRefAssignable &&
                    !Type.IsReference)
                {
                    if (Type.InternalType == EClarType.BLOB ||
                        Type.InternalType == EClarType.MEMO ||
                        Type.InternalType == EClarType.KEY)
                    {
                        CError.Report(ErrorCode.BLOB_KEY_MEMO_NOT_VALID_STMT, m_oPos,Type.InternalType.ToString());
                    }
                    else if (  Type.Name.Equals("MEMO", StringComparison.CurrentCultureIgnoreCase) ||
                                Type.Name.Equals("INDEX", StringComparison.CurrentCultureIgnoreCase))
                    {
                        CError.Report(ErrorCode.BLOB_KEY_MEMO_NOT_VALID_STMT, m_oPos, Type.Name);
                    }
                }
            }

            // Runs whether or not a position was available or earlier checks failed.
            Type.CheckNewObjArguments(Arguments);

			/* needed to allow variable type usage before declaration */
            m_oType.Access = ERWAccess.READWRITE;

            return this;
        }

        // ============================================================ 
        
        public override void Cleanup()
        {
        }

        // ============================================================ 

        int m_iOffset;
        int m_iGroupOffset;

        // ============================================================ 
        
        /// <summary>
        /// conform to IASTFileField
        /// </summary>
        /// <param name="iOffset"></param>
        public void SetFileOffset(int iOffset)
        {
            m_iOffset = iOffset;
        }

        public ClarionCompilerFile.FieldType GetTypeForFILE(ref bool bGood)
        {
            // Byte is the default result, returned unchanged on every failure path and for a
            // System.DateTime class type. bGood tells callers whether the mapping is usable.
            ClarionCompilerFile.FieldType t = ClarionCompilerFile.FieldType.Byte;
            bGood = true;

			// A reference that is not reference-compatible cannot be a file field, so the method
			// returns at once without inspecting the type further.
			if (Type.IsReference && !Type.IsRefCompatible)
			{
				CError.Report(ErrorCode.INVALID_TYPE_FOR_FIELD, Type.Pos, Type.GetTypeName());
				bGood = false;
				return t;
			}

			switch (Type.InternalType)
            {
                case EClarType.BFLOAT4:

                    t = ClarionCompilerFile.FieldType.BFloat4;
                    break;

                case EClarType.BFLOAT8:

                    t = ClarionCompilerFile.FieldType.BFloat8;
                    break;

                case EClarType.BYTE:

                    t = ClarionCompilerFile.FieldType.Byte;
                    break;

                case EClarType.CLADECIMAL:

                    // A decimal field needs a first argument that evaluates to an int or uint. An
                    // optional second argument must also evaluate to one. For example,
                    // DECIMAL(7,2) maps to Decimal, while a non-integral first argument reports an
                    // error and leaves the result as Byte.
                    if (!ArgumentsExists || Arguments.Count == 0)
                    {
                        CError.Report(ErrorCode.CADECIMAL_NEED_PARAM_ZERO, Pos);
                        bGood = false;
                    }
                    else
                    {
                        object oParamZero = ((CASTExpression)Arguments[0]).Evaluate();
                        object oParamOne = (Arguments.Count > 1) ? ((CASTExpression)Arguments[1]).Evaluate() : null;

                        if (oParamZero is int ||
                            oParamZero is uint)
                        {
                            t = ClarionCompilerFile.FieldType.Decimal;
                        }
                        else
                        {
                            CError.Report(ErrorCode.CADECIMAL_NEED_VLD_PARAM_ZERO, Pos);
                            bGood = false;
                        }

                        if (oParamOne != null)
                        {
                            if (!(oParamOne is int) &&
                                !(oParamOne is uint))
                            {
                                CError.Report(ErrorCode.CADECIMAL_NEED_VLD_PARAM_ONE, Pos);
                                bGood = false;
                            }
                        }
                    }

                    break;

                case EClarType.PDECIMAL:

                    if (!ArgumentsExists || Arguments.Count == 0)
                    {
                        CError.Report(ErrorCode.PDECIMAL_NEED_PARAM_ZERO, Pos);
                        bGood = false;
                    }
                    else
                    {
                        object oParamZero = ((CASTExpression)Arguments[0]).Evaluate();
                        object oParamOne = (Arguments.Count > 1) ? ((CASTExpression)Arguments[1]).Evaluate() : null;

                        if (oParamZero is int ||
                            oParamZero is uint)
                        {
                            t = ClarionCompilerFile.FieldType.PDecimal;
                        }
                        else
                        {
                            CError.Report(ErrorCode.PDECIMAL_NEED_VLD_PARAM_ZERO, Pos);
                            bGood = false;
                        }

                        if (oParamOne != null)
                        {
                            if (!(oParamOne is int) &&
                                !(oParamOne is uint))
                            {
                                CError.Report(ErrorCode.PDECIMAL_NEED_VLD_PARAM_ONE, Pos);
                                bGood = false;
                            }
                        }
                    }

                    break;

                case EClarType.SIGNED:
                    t = ClarionCompilerFile.FieldType.Long;
                    break;

                case EClarType.BOOL:
                    t = ClarionCompilerFile.FieldType.Long;
                    break;

                case EClarType.REAL:
                    t = ClarionCompilerFile.FieldType.Real;
                    break;

                case EClarType.SHORT:
                    t = ClarionCompilerFile.FieldType.Short;
                    break;

                case EClarType.SREAL:
                    t = ClarionCompilerFile.FieldType.SReal;
                    break;

                case EClarType.CLASTRING:
                    // String kinds start with bGood false and set it true only when the size
                    // argument evaluates to an int or uint or is a string literal. A missing
                    // argument therefore fails with an error.
                    bGood = false;
                    if (!ArgumentsExists || Arguments.Count == 0)
                    {
                        CError.Report(ErrorCode.STRING_NEED_PARAM_ZERO, Pos);
                    }
                    else
                    {
                        object oParamZero = ((CASTExpression)Arguments[0]).Evaluate();
                        if (oParamZero is int ||
                            oParamZero is uint ||
                            (Arguments[0] is CASTPrimitiveExpr && ((CASTPrimitiveExpr)Arguments[0]).Value is string))
                        {
                            bGood = true;
                            t = ClarionCompilerFile.FieldType.String;
                        }
                        else
                        {
                            CError.Report(ErrorCode.STRING_NEED_VLD_PARAM_ZERO, Pos);
                        }
                    }
                    break;

                case EClarType.PSTRING:
                    bGood = false;
                    if (!ArgumentsExists || Arguments.Count == 0)
                    {
                        CError.Report(ErrorCode.PSTRING_NEED_PARAM_ZERO, Pos);
                    }
                    else
                    {
                        object oParamZero = ((CASTExpression)Arguments[0]).Evaluate();
                        if (oParamZero is int ||
                            oParamZero is uint ||
                            (Arguments[0] is CASTPrimitiveExpr && ((CASTPrimitiveExpr)Arguments[0]).Value is string))
                        {
                            bGood = true;
                            t = ClarionCompilerFile.FieldType.PString;
                        }
                        else
                        {
                            CError.Report(ErrorCode.PSTRING_NEED_VLD_PARAM_ZERO, Pos);
                        }
                    }
                    break;

                case EClarType.ASTRING:
                    bGood = false;
                    if (!ArgumentsExists || Arguments.Count == 0)
                    {
                        CError.Report(ErrorCode.ASTRING_NEED_PARAM_ZERO, Pos);
                    }
                    else
                    {
                        object oParamZero = ((CASTExpression)Arguments[0]).Evaluate();
                        if (oParamZero is int ||
                            oParamZero is uint ||
                            (Arguments[0] is CASTPrimitiveExpr && ((CASTPrimitiveExpr)Arguments[0]).Value is string))
                        {
                            bGood = true;
                            t = ClarionCompilerFile.FieldType.Ascii;
                        }
                        else
                        {
                            CError.Report(ErrorCode.ASTRING_NEED_VLD_PARAM_ZERO, Pos);
                        }
                    }
                    break;

                case EClarType.CSTRING:
                    bGood = false;
                    if (!ArgumentsExists || Arguments.Count == 0)
                    {
                        CError.Report(ErrorCode.CSTRING_NEED_PARAM_ZERO, Pos);
                    }
                    else
                    {
                        object oParamZero = ((CASTExpression)Arguments[0]).Evaluate();
                        if (oParamZero is int ||
                            oParamZero is uint ||
                            (Arguments[0] is CASTPrimitiveExpr && ((CASTPrimitiveExpr)Arguments[0]).Value is string))
                        {
                            bGood = true;
                            t = ClarionCompilerFile.FieldType.CString;
                        }
                        else
                        {
                            CError.Report(ErrorCode.CSTRING_NEED_VLD_PARAM_ZERO, Pos);
                        }
                    }
                    break;

                case EClarType.UNSIGNED:
                    t = ClarionCompilerFile.FieldType.ULong;
                    break;

                case EClarType.USHORT:
                    t = ClarionCompilerFile.FieldType.UShort;
                    break;

                case EClarType.DATE_TIME:
                    t = ClarionCompilerFile.FieldType.Variable;
                    break;

                case EClarType.DATE:
                    t = ClarionCompilerFile.FieldType.Date;
                    break;

                case EClarType.TIME:
                    t = ClarionCompilerFile.FieldType.Time;
                    break;

                case EClarType.GROUP:
                    t = ClarionCompilerFile.FieldType.Struct;
                    break;

                default:
                    // A CLASS type counts as valid only when it resolves to System.DateTime, and
                    // it keeps the default Byte field type. Every other unmapped type is reported
                    // as invalid for a field.
                    if (Type.InternalType != EClarType.CLASS || Type.ResolvedDecl == null || !Type.ResolvedDecl.FullName.Equals("System.DateTime"))
                    {
                        CError.Report(ErrorCode.INVALID_TYPE_FOR_FIELD, Type.Pos, Type.GetTypeName());
                        bGood = false;
                    }
                    break;
            }

            return t;
        }

        public override int CompareTo(object obj)
        {
            // Any non-null object that is not a CASTVariableDecl throws InvalidCastException here,
            // and null compares as -1. The base comparison decides first, and the type comparison
            // only breaks ties.
            CASTVariableDecl oTest = (CASTVariableDecl) obj;

            if (oTest == null)
                return -1;

            int iResult = base.CompareTo(obj);
            if (iResult != 0)
                return iResult;

            iResult = Type.CompareTo(oTest.Type);
            if (iResult != 0)
                return iResult;         

            return 0;
        }
        #endregion

        // ClarionCompilerFile.IASTFileField

        // ============================================================ 

        ClarionCompilerFile.FieldType ClarionCompilerFile.IASTFileField.GetType()
        {
            // The validity flag is discarded, so interface callers get the type alone. Errors are
            // still reported by GetTypeForFILE.
            bool bGood = false;
            return GetTypeForFILE(ref bGood);
        }

        // ============================================================ 

        string ClarionCompilerFile.IASTFileField.GetLabel()
        {
            return Name;
        }

        // ============================================================ 

        string ClarionCompilerFile.IASTFileField.GetName()
        {
            return ExtName;
        }

        // ============================================================ 

        string ClarionCompilerFile.IASTFileField.GetPict()
        {
            // String and key pictures are suppressed, so only other pictures are passed to the
            // file layer.
            if (ClaString.IsStringPicture(Picture) ||
                ClaString.IsKeyInPicture(Picture))
                return null;
            else
                return Picture;
        }

        // ============================================================ 

        int ClarionCompilerFile.IASTFileField.GetLength()
        {
            // A picture, when present, decides the length. The picture size is used plus one byte
            // for CSTRING and PSTRING. Otherwise string types use the size argument, and any other
            // type not handled below has length 1.
            if (Picture != null)
            {
                int iLength;
                bool bGood;
                string strError;

                ClaString.GetPictureInfo("@"+this.Picture, out iLength, out bGood, out strError);

                return iLength + ((this.m_oType.InternalType == EClarType.CSTRING || this.m_oType.InternalType == EClarType.PSTRING) ? 1 : 0);
            }
            else if (Type.IsClaString())
            {
                // A string with no size argument reports length 0. A string literal argument gives
                // its character count as the length, plus one byte for CSTRING and PSTRING.
                if (Arguments.Count == 0)
                    return 0;

                if (Arguments[0] is CASTPrimitiveExpr && ((CASTPrimitiveExpr)Arguments[0]).Value is string)
                    return ((string)((CASTPrimitiveExpr)Arguments[0]).Value).Length + ((this.m_oType.InternalType == EClarType.CSTRING || this.m_oType.InternalType == EClarType.PSTRING) ? 1 : 0);
                else
                    return RTLSupport.CastObjectToInt(((CASTExpression)Arguments[0]).Evaluate());
            }
            else if (Type.InternalType == EClarType.CLADECIMAL ||
                     Type.InternalType == EClarType.PDECIMAL)
            {
                // Length in bytes for a decimal of n digits is n / 2 + 1 with integer division.
                // For example, 7 digits give 4 and 10 digits give 6.
                return (RTLSupport.CastObjectToInt(((CASTExpression)Arguments[0]).Evaluate()) / 2) + 1;
            }           
            else
            {
                return 1;
            }

        }

        // ============================================================ 

        int ClarionCompilerFile.IASTFileField.GetPrecision()
        {
            // Decimal precision is the second argument, or 0 when it is absent. Non-decimal types
            // always report 1.
            if (Type.InternalType == EClarType.CLADECIMAL ||
                Type.InternalType == EClarType.PDECIMAL)
            {
                if (ArgumentsExists && Arguments.Count > 1)
                {
                    return RTLSupport.CastObjectToInt(((CASTExpression)Arguments[1]).Evaluate());
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 1;
            }
        }

        // ============================================================ 

        int[] ClarionCompilerFile.IASTFileField.GetDim()
        {
            // Each dimension must evaluate to a positive integer. A bad one is reported and
            // replaced by 1 so the layout stays computable. For example, DIM(3,0) yields [3,1]
            // with one error.
            if (DimensionsValues == null)
                return null;

            int[] iDims = new int[DimensionsValues.Count];
            for (int i = 0; i < DimensionsValues.Count; i++)
            {
                CASTExpression oCat = (CASTExpression)DimensionsValues[i];

                if (oCat.IsEvaluatable() && oCat.GetEvalInt32() > 0)
                {
                    iDims[i] = oCat.GetEvalInt32();
                }
                else
                {
                    CError.Report(ErrorCode.BAD_VALUE_FOR_DIMENSION, oCat.Pos);
                    iDims[i] = 1;
                }
            }
            return iDims;
        }

        // ============================================================ 

        int ClarionCompilerFile.IASTFileField.GetElemSize()
        {
            // Strings and decimals take their element size from GetLength. A type resolving
            // exactly to CASTGroupDecl, not a subclass, delegates to the group's own element size.
            if (Type.IsClaString() ||
                Type.InternalType == EClarType.CLADECIMAL ||
                Type.InternalType == EClarType.PDECIMAL)
            {
                return ((ClarionCompilerFile.IASTFileField)this).GetLength();
            }
            else if (Type.ResolvedElement != null && Type.ResolvedElement.GetType() == typeof(CASTGroupDecl))
            {
                return ((ClarionCompilerFile.IASTFileField)Type.ResolvedElement).GetElemSize();
            }
            else
            {
                // The paired SkipErrors calls bracket the fixed-size lookup, so it runs while
                // error reporting is skipped.
                CError.SkipErrors(true);
                int iRetVal = CGroupBuffer.FixedSize(((ClarionCompilerFile.IASTFileField)this).GetType());
                CError.SkipErrors(false);

                return iRetVal;
            }
        }

        // ============================================================ 

        public void SetGroupOffset(int off)
        {
            m_iGroupOffset = off;
        }

        int ClarionCompilerFile.IASTFileField.GetGroupOffset()
        {
            return m_iGroupOffset;
        }

        // ============================================================ 

        int ClarionCompilerFile.IASTFileField.GetSize()
        {
            // Total size is the element size times the product of all dimensions. For example, a
            // 10-byte string with DIM(3,4) gives 10 * 12 = 120. Without dimensions it is the
            // element size alone.
            int[] dims = ((ClarionCompilerFile.IASTFileField)this).GetDim();

            if (this.Dimensions == 0 || dims == null)
                return ((ClarionCompilerFile.IASTFileField)this).GetElemSize();

            int mult = 1;
            foreach (int dim in dims)
                mult *= dim;

            return ((ClarionCompilerFile.IASTFileField)this).GetElemSize() * mult;
        }

        ICollection ClarionCompilerFile.IASTFileField.GetFields()
        {
            // Only GROUP types have sub-fields. The list keeps the group's declarations that
            // implement IASTFileField, skipping the others, and is empty when the group declares
            // nothing.
            if (Type.InternalType != EClarType.GROUP)
                return null;

            ArrayList al = new ArrayList();

            if (Type.ClassDecl.DeclarationsExists)
            {
                foreach (CASTDeclaration oDecl in Type.ClassDecl.Declarations.Items)
                {
                    if (oDecl is ClarionCompilerFile.IASTFileField)
                    {
                        al.Add(oDecl);
                    }
                }
            }
            return al;
        }

        int ClarionCompilerFile.IASTFileField.GetOffset()
        {
            return m_iOffset;
        }

        int ClarionCompilerFile.IASTFileField.GetRtlOffset()
        {
            // Always 0 for a variable declaration, unlike GetOffset, which returns the value given
            // to SetFileOffset.
            return 0;
        }        
    }
}
