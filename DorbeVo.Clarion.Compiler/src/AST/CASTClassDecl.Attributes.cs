/*
 * Part of the class-declaration node: it checks and applies the attributes written on a class,
 * group, struct or file declaration, adds constructor and destructor procedures the class lacks,
 * and compares two class declarations by shape. ProcessAttributes walks the attribute list and
 * sets the node's fields: dimensions, module, implemented interfaces, abstract, sealed, thread and
 * type-only. It then calls the base handler and checks which attribute combinations are allowed.
 * CheckDefaultTORs uses the names in m_htTORs to create each missing procedure as a linked
 * declaration and definition pair. IsSignatureEqualTo matches members against another declaration
 * of the same concrete type.
 */
namespace ClarionCompiler.AST
{
using System;
using Clarion;
using ClarionCompilerFile;


	public partial class CASTClassDecl: CASTDeclaration, IASTFileField, IASTWithGenericParams
	{
        /// <summary>
        /// Each attribute that does not fit this kind of declaration is skipped with continue,
        /// which leaves its Processed flag false. The boolean flags computed first describe whether
        /// this node or its parent is a file, group, struct or class.
        /// </summary>
        public override void ProcessAttributes()
        {
            bool ClassParent = (ParentObject is CASTClassDecl);
            bool bFile = (this is CASTFileDecl);
            bool bGroup = (this is CASTGroupDecl);
            bool bStruct = (this is CASTStructDecl);
            bool bFileParent = (ParentObject is CASTFileDecl);
            var preattr = false;
            if (AttributesExists)
            {
                foreach (CASTAttribute attr in Attributes)
                {
                    // A .NET-style AttributeUsageAttribute is accepted only on a class that
                    // inherits from the attribute base class; anywhere else it is reported and
                    // skipped.
                    if (attr.DotNetStyle && attr.Name.Equals("AttributeUsageAttribute", StringComparison.CurrentCultureIgnoreCase) && !(IsInheritedFrom(CASTType.m_oCAttribute.ClassDecl)))
                    {
                        CError.Report(ErrorCode.ATTRIBUTE_USAGE_STYLE_VIOLATED, attr.Pos);
                        continue;
                    }

                    switch (attr.AttrType)
                    {
                        case EASTAttributeType.DIM:
                            // DIM stores one dimension per argument, so DIM(3,4) gives Dimensions
                            // 2. With no arguments an error is reported, but Dimensions is still
                            // set to 0.
                            if (bFile || IsInterface || bFileParent) continue;
                            attr.Processed = true;
                            if (attr.Arguments.Count == 0)
                                CError.Report(ErrorCode.BAD_ATTRIBUTE_ARGUMENTS_NUMBER, attr.Pos, attr.Name);

                            Dimensions = attr.Arguments.Count;
                            DimensionsValues = attr.Arguments;
                            break;
                        case EASTAttributeType.EXTERNAL:
                            if (IsInterface || ClassParent) continue;
                            attr.Processed = true;
	                        // EXTERNAL clears the module first. A group may name its module in one
	                        // string argument; any other kind of declaration must use EXTERNAL
	                        // without parentheses.
	                        m_strModule = string.Empty;
	                        if (this is CASTGroupDecl)
	                        {
		                        if (attr.ArgumentsExists && attr.Arguments.Count > 0)
			                        m_strModule = attr.GetStringFromAttribute(false, 1, 1, 0);
	                            else
					                m_strModule = string.Empty;
	                        }
	                        else
	                        {
		                        if (attr.ArgumentsExists && attr.Arguments.Count > 0)
			                        CError.Report(ErrorCode.NO_PARENTHESED_ARGUMENT_FOR_ATTRIBUTE_ALLOWED, attr.Pos);
				                
	                        }
                            break;
                        case EASTAttributeType.MODULE:
                            if (IsInterface || ClassParent || this is CASTGroupDecl) continue;
                            // MODULE overwrites m_strModule, so when EXTERNAL and MODULE both
                            // appear, the one that comes later in the list wins.
                            m_strModule = attr.GetStringFromAttribute(false, 1, 1, 0);
                            break;
                        case EASTAttributeType.NETCLASS:
                            if (IsInterface || this is CASTGroupDecl || this is CASTStructDecl)
                                continue;
                            IsNetClass = true;
                            attr.Processed = true;
                            break;
	                    case EASTAttributeType.IMPLEMENTS:
			                if (IsInterface || bFile || bFileParent) continue;
							attr.Processed = true;
			                if (this is CASTGroupDecl)
			                {
				                CError.Report(ErrorCode.ATTRIBUTE_IS_NOT_ALLOWED_TO_APPLY, attr.Pos);
				                continue;
			                }
			                if (attr.Arguments.Count != 1)
			                {
				                CError.Report(ErrorCode.IMPLEMENTS_SHOULD_HAVE_ONE_ARGUMENT, attr.Arguments.Pos);
				                continue;
			                }
			                // The single argument is resolved by building a temporary type in this
			                // class's scope and copying the result back onto the expression. A
			                // name that resolves to something other than an interface is reported;
			                // a name that does not resolve is skipped.
			                CASTExpression oExpr = (CASTExpression) attr.Arguments[0];
			                string strName = oExpr.ExprName;
			                CASTType oType = new CASTType(strName, null);
			                oType.Pos = oExpr.Pos;
			                oType.InitParent = this;
			                oType.ResolveNames(ParentObject, this, null);

							if (oExpr.GenericArgsExists)
							{
								foreach	(CASTType oArgType in oExpr.GenericArgs)
								{
									oArgType.ForceResolve();  //for specialized access to generics members
								}
							}

							oExpr.ResolvedElement = oType.ResolvedElement;
							oExpr.Resolved = true;

			                if (oExpr.ResolvedElement != null)
			                {
				                if (!oExpr.ResolvedElement.IsClassDecl || !((CASTClassDecl) oExpr.ResolvedElement).IsInterface)
				                {
					                CError.Report(ErrorCode.ATTRIBUTE_ARGUMENT_SHOULD_BE_INTERFACE, oExpr.Pos);
					                continue;
				                }
			                }
			                if (!(oExpr.ResolvedElement is CASTClassDecl)) continue;
			                var cl = (CASTClassDecl)oExpr.ResolvedElement;
			                if (cl == null) continue;
			                // An imported interface is fully loaded before it is inspected.
			                if (cl.Imported && !cl.FullyLoaded)
				                cl.FullLoad();

			                // A generic interface is kept as its specialized expression type. A
			                // non-generic one is stored by its upper-case full name, so listing
			                // the same interface twice keeps a single entry.
			                if (cl.IsGeneric)
			                {
				                CASTType oRes = oExpr.GetExprType();
				                m_GenInterfaces.Add(oRes);
				                continue;
			                }
			                m_htInterfaces[cl.FullNameUp] = cl;
			                break;
						
	case EASTAttributeType.ABSTRACT:
		if (IsInterface || bFile || bGroup || bStruct) continue;
                            this.IsAbstract = true;
                            attr.Processed = true;
		break;
	case EASTAttributeType.SEALED:
		if (IsInterface || bStruct) continue;
                            this.IsSealed = true;
                            attr.Processed = true;
		break;
	case EASTAttributeType.THREAD:
		// THREAD applies only to group declarations that are not nested inside a class.
		if (IsInterface || ClassParent || !(this is CASTGroupDecl)) continue;
                            this.Threaded = true;
                            attr.Processed = true;
		break;
	case EASTAttributeType.NAME:
		break;
	case EASTAttributeType.TYPE:
		attr.Processed = true;
                            this.TypeOnly = true;
		break;
	case EASTAttributeType.SETONLY:
		break;
	case EASTAttributeType.PARTIAL:
		if (bFile || bFileParent) continue;
                            attr.Processed = true;
		break;
	case EASTAttributeType.STATIC:
		break;
	case EASTAttributeType.PRE:
		// PRE is only recorded here; it is checked after the base attributes have been processed.
		preattr = true;
		break;
	default:
		break;
}
				}
            }

            base.ProcessAttributes();

			// A TYPE declaration may not also carry DIM or THREAD.
			if (TypeOnly)
			{
				if (Dimensions>0)
					CError.Report(ErrorCode.TYPE_MAY_HAVE_NO_DIMENSIONS, Pos);
				if (this.Threaded)
					CError.Report(ErrorCode.TYPE_MAY_HAVE_NO_THREAD, Pos);
			}
			if (TypeOnly)
			{
				// PRE on a TYPE class is allowed only when the compile unit is a C7 file.
				if (preattr && !CompileUnit.C7File)
					CError.Report(ErrorCode.PREATTRIBUTE_APPLIED_TO_CLASS_IS_FOR_CW_ONLY, Pos);
			};

	        if (IsSealed && IsAbstract)
		        CError.Report(ErrorCode.SEALED_ABSTRACT_IS_NOT_ALLOWED, Pos);

        }

        /// <summary>
        /// For each name in m_htTORs, a constructor counts as present if any member has that name.
        /// A destructor counts only if one of its overloads has no parameters. A missing procedure
        /// is added unless the class is an interface or static. A .NET class gets only a
        /// constructor, groups and structs get neither, and the parent must be a namespace, a
        /// procedure definition or a class.
        /// </summary>
        public void CheckDefaultTORs(bool bAddDefinition)
	{
		
			foreach(string strClass in m_htTORs.Values)
			{
				bool bTORExists= false;
				string strCTOR;
				
				// The lexer turns the stored name into the upper-case key used by Declarations.
				strCTOR = CLexAnalyzer.GetID(strClass).NameUp;
				if (strClass.Equals(m_strCTOR, StringComparison.CurrentCultureIgnoreCase))
				{
					bTORExists = DeclarationsExists && Declarations.Contains(strCTOR);
				}
				else
				if (strClass.Equals(m_strDTOR, StringComparison.CurrentCultureIgnoreCase))
				{
					if (DeclarationsExists && Declarations.Contains(m_strDTORup))
					{
						var Destrs = (CASTProcedureList)Declarations[m_strDTORup];
						foreach (CASTProcedureDecl destr in Destrs)
						{
							if (destr.Parameters.Count ==0)
							{
								bTORExists = true;
								// Once a parameterless destructor is found, bTORExists stays true;
								// the rest of the loop changes nothing.
								continue;
							}
						}
					}
				}

				if (!bTORExists && !IsInterface && !IsStatic)
				{
					if (!IsNetClass || strClass.Equals(m_strCTOR, StringComparison.CurrentCultureIgnoreCase))
					{

						if (!(this is CASTGroupDecl) && !(this is CASTStructDecl))
						{
							if (ParentObject is CASTNamespace || ParentObject is CASTProcedureDefinition || ParentObject is CASTClassDecl)
							{
								// Drops any cached overload entry for the name before the new
								// declaration is added under it.
								OverloadedCache.Remove(strCTOR);
								var oDecl = new CASTProcedureDecl(strClass);
								oDecl.AddedTOR = true;
								if (!DeclarationsExists)
									Declarations = new CASTDeclarationCollection();
								Declarations.Add(oDecl);

								// The definition's class type is bound straight to this node, and
								// the declaration and definition point at each other, so neither
								// needs to be resolved later.
								var oDef = new CASTProcedureDefinition(strClass, new CASTType(Name, null));
								oDef.AddedTOR = true;
								oDef.Class.ResolvedElement = this;
								oDef.ResolvedElement = oDecl;
								oDecl.ResolvedElement = oDef;

								if (bAddDefinition)
								{
									// The definition goes into the parent namespace, the enclosing
									// class's current namespace, or the namespace that holds the
									// parent procedure definition.
									CASTNamespace oNs;
									if (ParentObject is CASTNamespace)
										oNs = (CASTNamespace)ParentObject;
									else
									if (ParentObject is CASTClassDecl)
										oNs = ((CASTClassDecl)ParentObject).CurrentNamespace;
									else //definition
										oNs = (CASTNamespace)((CASTProcedureDefinition)ParentObject).ParentObject;
                                    if (!oNs.ProceduresExists)
                                        oNs.Procedures = new CASTProcedureCollection();
									oNs.Procedures.Add(oDef);
								}
							}
						}
					}
				}
			}
		}


        /// <summary>
        /// Returns false unless both nodes have the same runtime type and the same case-sensitive
        /// name. Every member of this declaration must then have a counterpart in cd. The check
        /// runs in one direction only, so members that exist only in cd are ignored, and a class
        /// with no members matches any same-named class of its type.
        /// </summary>
        public override bool IsSignatureEqualTo(CASTDeclaration oDecl)
        {
			var cd = oDecl as CASTClassDecl;
	        if (cd == null || GetType() != oDecl.GetType()) return false;

			if (Name != oDecl.Name) return false;//name is case sensitive

			if (DeclarationsExists)
			{
				foreach (CASTDeclaration decl in Declarations.Items)
				{
					if (!cd.DeclarationsExists || !cd.Declarations.Contains(decl.NameUp)) return false;
			
					if (decl is CASTProcedureDecl)
					{
						// Errors are suppressed during the overload lookup, so a failed match only
						// returns false and does not report an error.
						CError.SkipErrors(true);
						CASTDeclaration dl = (CASTDeclaration) cd.Lookup(decl.Name, decl.NameUp, decl, EASTElementKind.PROCEDURE, ((CASTProcedureDecl) decl).Parameters, null, null);
						CError.SkipErrors(false);
						if (dl is CASTProcedureDecl) continue;
						return false;
					}
					// Members that are not procedures are compared recursively against cd's member
					// of the same upper-case name.
					if (!decl.IsSignatureEqualTo((CASTDeclaration) cd.Declarations[decl.NameUp]))
						return false;
				}
			}
			return true;
        }
    }

}
