using System;

namespace ClarionCompiler.AST
{
    /// <summary>
    /// A Clarion Routine Definition node.
    /// </summary>
	/// <remarks>
	///	<code>
	/// Routine:
	///		RoutineDecl			--- m_collData, m_collCode, m_oCodePos
	/// </code>
	/// </remarks>
    public class CASTRoutineDefinition : CASTDeclaration
    {
        /// <summary>
        /// Left null until the first declaration arrives; DataExists tells an empty routine apart
        /// from one with data.
        /// </summary>
        private CASTDeclarationCollection m_collData;

        private CASTStatementCollection m_collCode;
        private Clarion.CASTPosition m_oCodePos;

        public CASTRoutineDefinition(string sName)
        {
            OriginalName = sName;
        }

        public override EDeclKind Kind
        {
            get
            {
                return EDeclKind.Routine;
            }
        }

        /// <summary>
        /// Only declarations are kept; any other element passed in is silently dropped.
        /// </summary>
        public void AddChild(CASTElement oElem)
        {
            if( oElem is CASTDeclaration )
            {
                if(!DataExists)
                    Data = new CASTDeclarationCollection();
                Data.Add(oElem);
            }
        }

        /// <summary>
        /// When no data was added this returns a fresh empty collection each time, so adding to it
        /// is lost; use AddChild or assign Data instead.
        /// </summary>
        public CASTDeclarationCollection Data
        {
            get
            {
                if(m_collData == null)
                    return new CASTDeclarationCollection();
                return m_collData;
            }
            set
            {
                m_collData = value;
            }
        }

        public bool DataExists
        {
            get
            {
                return m_collData != null;
            }
        }

        public virtual Clarion.CASTPosition CodePos
        {
            get
            {
                return m_oCodePos;
            }
            set
            {
                this.m_oCodePos = value;
            }
        }

        /// <summary>
        /// Like Data, an empty fresh collection is returned when no code was set, so changes to it
        /// are not kept.
        /// </summary>
        public CASTStatementCollection Code
        {
            get
            {
                if(m_collCode == null)
                    return new CASTStatementCollection();
                return m_collCode;
            }
            set
            {
                m_collCode = value;
            }
        }

        public bool CodeExists
        {
            get
            {
                return m_collCode != null;
            }
        }

        public override void Cleanup()
        {
        }

        /// <summary>
        /// Routines never count as signature-equal, so two routines are never treated as matching
        /// overloads of each other.
        /// </summary>
        public override bool IsSignatureEqualTo(CASTDeclaration oDecl)
        {
            return false;
        }

        /// <summary>
        /// Data is resolved before Code so statements can find the routine's local declarations
        /// through Lookup.
        /// </summary>
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent,oOwnerClass,oParams);

            if(DataExists)
                Data.ResolveNames(this,oOwnerClass,oParams);
                
            if(CodeExists)
                Code.ResolveNames(this,oOwnerClass,oParams);

            // The routine name is looked up as a ROUTINE in the parent, after the body has been
            // resolved.
            m_oResolvedName = ParentObject.Lookup(Name, NameUp, this, EASTElementKind.ROUTINE, null, null, null);

            // A routine inside a procedure that implements a property is reported as invalid.
            if(ParentObject is CASTProcedureDefinition && ParentObject.ResolvedElement is CASTPropertyDecl)
                Clarion.CError.Report(Clarion.ErrorCode.ERR_PROP_INVALID_IN_METHOD_IMP, Pos);
            
            return this;
        }       

        /// <summary>
        /// Searches local data first, then code labels, then the parent scope; the result is passed
        /// through external resolution unless it is already resolved that way.
        /// </summary>
        public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args)
        {
            CASTElement oFound = null;

            /// decide what kind of element we are interested by 
            bool bVarOrRef = (eKind == EASTElementKind.LOCAL_ID ||
                              eKind == EASTElementKind.REFERENCE ||
                              eKind == EASTElementKind.VAR);

            // VAR is left out here, so the type pass below only runs for LOCAL_ID, REFERENCE and
            // TYPE.
            bool bTypeOrVarOrRef = (eKind == EASTElementKind.LOCAL_ID ||
                                    eKind == EASTElementKind.REFERENCE ||
                                    eKind == EASTElementKind.TYPE);

            if(bTypeOrVarOrRef && DataExists && Data.Contains(strNameUp))

            {
                CASTElement oFoundInData = (CASTElement)Data[strNameUp];

                // Only Enums and Classes can be used as Types outside of Interfaces
                // The way we do this, we ignore Structs defined locally for Types.
                // This could cause problems if the struct is used in the place of a class or enum. Should be caught then elsewhere.
                if (oFoundInData is CASTEnumDecl || oFoundInData.IsClassDecl || 
                    (oFoundInData is CASTMemberReferenceExpr && oFoundInData.ResolvedElement != null && oFoundInData.ResolvedElement.IsClassDecl))
                    if (oFound == null) // cannot replace a realized var w/ a declared type
                        oFound = oFoundInData;
            }

            // A class declared type-only or as an interface is not returned as a variable,
            // directly or through a member reference, since it has no instance.
            if(bVarOrRef && DataExists && Data.Contains(strNameUp) && oFound == null)
            {
                CASTElement oFoundInData = (CASTElement)Data[strNameUp];
                // The cast is only reached when IsClassDecl is true, so it cannot fail for
                // non-class entries.
                if (!oFoundInData.IsClassDecl || !((CASTClassDecl)oFoundInData).IsTypeOnlyOrInterface() )
                    if(!(oFoundInData is CASTMemberReferenceExpr) ||
                        oFoundInData.ResolvedElement == null ||
                        !oFoundInData.ResolvedElement.IsClassDecl ||
                        !((CASTClassDecl)oFoundInData.ResolvedElement).IsTypeOnlyOrInterface())
                            // Only find classes that aren't abstract for VARS (not TYPE) - prevents registering instanceless implementations
                            // We already ignore structs to prevent these for TYPE
                            oFound = oFoundInData; 
            }

            /// try lookup label if no other found
            if (oFound == null && eKind == EASTElementKind.LABEL)
                oFound = Code.Lookup (strName);

            /// try parent
            if (oFound == null && 
                eKind != EASTElementKind.LOCAL_ID && 
                eKind != EASTElementKind.LABEL && 
                eKind != EASTElementKind.CYCLE)              
                oFound = base.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);

            /// if it is external resolve it
            if (oFound != null && !oFound.ResolvedExternal)
                oFound = CompileUnit.ResolveExternal(oFound, eKind, CurrentModule, oParams);

            // Null when nothing matched; LOCAL_ID, LABEL and CYCLE never reach the parent scope.
            return oFound;
        }
    
        /// <summary>
        /// A routine with no code always passes the type check.
        /// </summary>
        public bool CheckTypes()
        {
            return !CodeExists || Code.CheckTypes();
        }

        /// <summary>
        /// Any routine with a different name sorts as -1 in both directions, so this is only a
        /// consistent order among routines sharing a name, ordered by position.
        /// </summary>
        public override int CompareTo(object obj)
        {
            // A direct cast throws for objects of other types rather than yielding null.
            CASTRoutineDefinition oRoutine = (CASTRoutineDefinition)obj;
            if( oRoutine == null )
                return -1;
            if( !Name.Equals(oRoutine.Name,System.StringComparison.CurrentCultureIgnoreCase) )
                return -1;
            int i = Pos.CompareTo(oRoutine.Pos);
            if( i != 0 )
                return i;
            return 0;
        }
    }
    /// <summary>
    /// Collection of RoutineDefinitions. Used for routine collections in AST classes.
    /// </summary>
    public class CASTRoutineCollection : CASTDeclarationCollection
    {
        public override System.Type ElemType()
        {
            return typeof(CASTRoutineDefinition);
        }

        public CASTRoutineCollection()
        {

        }
    }
}
