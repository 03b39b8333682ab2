/*
 * Converts AST declarations into CodeDOM members and attributes. ProcessAttributes reads the
 * declaration from the subclass's GetDeclaration once and turns its access, static, virtual,
 * override, thread, type-only and dynamic flags into the MemberAttributes and TypeAttributes
 * fields that subclasses use when emitting members. The static helpers build CodeDOM custom
 * attributes: .NET-style attribute usages, OR-ed enum flag arguments, const and parameter-kind
 * markers, and name markers. They also rewrite type references and copy generic parameters.
 * IsStatic reflects the declaration only after ProcessAttributes has run.
 */
using System;
using System.Linq;
using System.CodeDom;
using ClarionCompiler.AST;
using Clarion;
using System.Reflection;

namespace ClarionCompiler.ASTCodeGenerator
{
    internal abstract class CASTDeclarationConverterBase
    {
        /// <summary>
        /// Field names of the Clarion.EParamType enum; GenParamAttribute emits them as field
        /// references on that enum.
        /// </summary>
        public const string m_strPT_ANY = "PT_ANY";
        public const string m_strPT_ANYREF = "PT_ANYREF";
        public const string m_strPT_QUEST = "PT_QUEST";
        public const string m_strPT_QUESTREF = "PT_QUESTREF";
        public const string m_strPT_CLASTRINGBYVAL = "PT_CLASTRINGBYVAL";
        public const string m_strPT_OPTIONAL = "PT_OPTIONAL";
        public const string m_strEParamType = "Clarion.EParamType";
        public const string m_strParamTypeAttr = "Clarion.ParamType";
        const string m_strConstParam = "Clarion.ConstParamAttribute";
        /// <summary>
        /// These flags stay false until ProcessAttributes copies them from the declaration.
        /// </summary>
        protected bool m_bType = false;
        protected bool m_bThread = false;
        protected bool m_bDynamic = false;
        protected bool m_bProcessed = false;
        /// <summary>
        /// Starts as Final, so members are non-virtual unless ProcessAttributes clears the bit for
        /// virtual or derived procedures.
        /// </summary>
        protected MemberAttributes m_Attrs = MemberAttributes.Final;
        protected TypeAttributes m_ClassAttrs = TypeAttributes.AutoLayout | TypeAttributes.NotPublic;
        protected EDeclType m_eParentDeclType = EDeclType.NONE;
        public abstract CASTDeclaration GetDeclaration();

        public CASTDeclarationConverterBase(EDeclType eDclTp)
        {
            m_eParentDeclType = eDclTp;
        }

        /// <summary>
        /// Descends to the innermost array element type so the prefix lands on the element name
        /// rather than the array. A global reference becomes a literal "global::" text prefix, and
        /// toadd is placed before it, so "Foo" with the global option and toadd "X" becomes
        /// "Xglobal::Foo". System.Void is renamed to "void" and never receives "global::".
        /// </summary>
        public static void AddToBaseType(string toadd, CodeTypeReference tp)
        {
            while (tp.ArrayElementType != null)
                tp = tp.ArrayElementType;

            if ((tp.Options & CodeTypeReferenceOptions.GlobalReference) == CodeTypeReferenceOptions.GlobalReference)
            {
                // The option is cleared because the prefix is now part of the name; keeping the
                // option as well would make the generator emit it a second time.
                tp.Options &= ~CodeTypeReferenceOptions.GlobalReference;
                if (tp.BaseType != "System.Void")
                    tp.BaseType = "global::" + tp.BaseType;
            }
            if (tp.BaseType == "System.Void")
            {
                tp.BaseType = "void";
            }
            tp.BaseType = toadd + tp.BaseType;            
        }

        public void InitSupportedAttrs(params EASTAttributeType[] arrAtrTypes)
        {
        }

        /// <summary>
        /// Delegates to the declaration when there is one; otherwise it falls back to the static
        /// name generator.
        /// </summary>
        public string GenUniqueName()
        {
            CASTDeclaration decl = this.GetDeclaration();
            if (decl != null)
                return decl.GenUniqueName();
            return CASTDeclaration.GenUniqueNm();
        }

        /// <summary>
        /// Runs once per converter because m_bProcessed short-circuits later calls, so repeated
        /// calls cannot OR flags in again. It requires a non-null declaration, since its access
        /// modifier is read straight away.
        /// </summary>
        public void ProcessAttributes()
        {
            if (m_bProcessed)
                return;

            CASTDeclaration decl = this.GetDeclaration();
            EAccessModifier eAccessMod = decl.AccessModifier;
            // Global private declarations are emitted with internal (assembly) visibility.
            if (decl.IsGlobalPrivate)
                eAccessMod = EAccessModifier.INTERNAL;

			switch (eAccessMod)
			{
				case EAccessModifier.PUBLIC:
					m_Attrs |= MemberAttributes.Public;
                    m_ClassAttrs |= TypeAttributes.Public;
					break;
				case EAccessModifier.PROTECTED:
					m_Attrs |= MemberAttributes.Family;
                    m_ClassAttrs |= TypeAttributes.NestedFamily;
					break;
				case EAccessModifier.INTERNAL:
					m_Attrs |= MemberAttributes.Assembly;
                    m_ClassAttrs = TypeAttributes.NestedAssembly;
					break;
				case EAccessModifier.PROTINTERNAL:
                    m_ClassAttrs |= TypeAttributes.VisibilityMask;
					m_Attrs |= MemberAttributes.FamilyOrAssembly;
					break;
				case EAccessModifier.PRIVATE:
					m_Attrs |= MemberAttributes.Private;
                    m_ClassAttrs |= TypeAttributes.NestedPrivate;
                    break;

                case EAccessModifier.NONE:
                default:
                    // NONE or an unknown modifier is reported, and no visibility bits are added.
                    CError.Report(ErrorCode.INV_ACC_MODIF);
                    break;
            }
            // A derived procedure becomes a non-final override, and a virtual procedure just drops
            // Final. Other procedures keep the Final bit set in the field initializer.
            if (decl is CASTProcedureDecl)
            {
                CASTProcedureDecl pDecl = (CASTProcedureDecl) this.GetDeclaration();
                if (pDecl.Derived)
                {
                    m_Attrs &= ~MemberAttributes.Final;
                    m_Attrs |= MemberAttributes.Override;
                }
                else if (pDecl.Virtual)
                    m_Attrs &= ~MemberAttributes.Final;
            }
            else if (decl != null && decl.IsClassDecl)
            {
                m_bType = ((CASTClassDecl)decl).TypeOnly;
            }
            else if (decl is CASTVariableDecl )
            {
                m_bDynamic = ((CASTVariableDecl)decl).DynamicString;
            }
            // The static and thread checks apply to every kind of declaration, not only to the
            // branches above.
            if (decl.IsStatic)
                m_Attrs |= MemberAttributes.Static;
            m_bThread = decl.Threaded;
            if (decl is CASTViewDecl)
            { // don't need threaded if no thread file
                // A view overrides the thread flag it just received, based on whether it has a
                // thread file.
                m_bThread = ((CASTViewDecl) decl).HasThreadFile();
            }
            m_bProcessed = true;
        }

        public static void AddTypeParams(CASTGenericParamCollection parms, CodeTypeParameterCollection outparms)
        {
            AddTypeParams(parms, outparms, false);
        }

        /// <summary>
        /// A null collection adds nothing. With bIgnoreConstr each parameter is copied by name
        /// only; otherwise CASTTypeConverter builds each one.
        /// </summary>
        public static void AddTypeParams(CASTGenericParamCollection parms, CodeTypeParameterCollection outparms, bool bIgnoreConstr)
        {
            if (parms == null)
                return;

            foreach (CASTGenericParam gen in parms.Items)
            {
                if (bIgnoreConstr)
                    outparms.Add(new CodeTypeParameter(gen.Name));
                else
                    outparms.Add(CASTTypeConverter.ConvertTypeParam(gen));
            }
        }

		public static void GenCustomAttributes(CASTAttributeCollection attrs, CodeAttributeDeclarationCollection cdAttrs)
		{
			GenCustomAttributes(attrs, cdAttrs, false);
		}

        /// <summary>
        /// Only .NET-style attributes that carry a DotNetAttrib produce output. When bApplyFalse is
        /// set, attributes marked ApplyToInst are skipped.
        /// </summary>
        public static void GenCustomAttributes(CASTAttributeCollection attrs, CodeAttributeDeclarationCollection cdAttrs, bool bApplyFalse)
        {
            if (attrs == null || cdAttrs == null)
                return;

            foreach (CASTAttribute attr in attrs)
            {
                if (attr.DotNetStyle)
                {
					if (bApplyFalse && attr.ApplyToInst)
						continue;
                    if (attr.DotNetAttrib != null)
                    {
                        // Positional arguments walk the resolved constructor's parameters in
                        // order. The first parameter is taken before the loop, so the index starts
                        // at 1. For arguments (a, b, P = c) against parameters p0 and p1: a is
                        // converted with p0's type, b with p1's type, and the cursor then becomes
                        // null.
                        int index = 1;
                        CASTVariableDecl decl = attr.DotNetAttrib;
                        CASTProcedureDecl pDecl = (CASTProcedureDecl)decl.ResolvedElement;
                        CodeTypeReference resTP = CASTTypeConverter.ConvertType(decl.Type);
                        CodeAttributeDeclaration cd = new CodeAttributeDeclaration(resTP);

                        CASTParameterDecl param = null;
                        if (pDecl.Parameters != null &&
                            pDecl.Parameters.Count > 0)
                            param = (CASTParameterDecl)pDecl.Parameters.GetFirst();
            
                        foreach (CASTExpression expr in decl.Arguments)
                        {
                            CodeAttributeArgument cdAttr = null;
                            if (expr is CASTBinaryOperatorExpr &&
                                ((CASTBinaryOperatorExpr)expr).DotNetAttrAssignment)
                            { //name assignment
                                CASTBinaryOperatorExpr binExpr = (CASTBinaryOperatorExpr)expr;
                                CASTDeclaration leftDecl = (CASTDeclaration) binExpr.LeftExpr.ResolvedElement;
                                CASTType leftExprTp = null;
                                if (leftDecl is CASTVariableDecl)
                                    leftExprTp = ((CASTVariableDecl)leftDecl).Type;
                                else if (leftDecl is CASTPropertyDecl)
                                    leftExprTp = ((CASTPropertyDecl)leftDecl).ReturnType;

                                // The member's type is resolved before TypeConverter uses it.
                                leftExprTp.ForceResolve();

                                CodeExpression res = TypeConverter.ConvertExpr(leftExprTp, binExpr.RightExpr);
                                // The argument name is taken from leftDecl.Orig_Name.
                                cdAttr = new CodeAttributeArgument(leftDecl.Orig_Name, res);
                            }
                            else
                            {
                                CodeExpression res = TypeConverter.ConvertExpr(param.Type, expr);
                                cdAttr = new CodeAttributeArgument(res);
                                if (index < pDecl.Parameters.Count)
                                    param = (CASTParameterDecl)pDecl.Parameters.Items[index++];
                                else
                                    param = null;

                            }
                            cd.Arguments.Add(cdAttr);
                        }
                        cdAttrs.Add(cd);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the attribute with an OR-chain of fields from tpEnum, grouped from the left:
        /// flags A, B, C give ((A | B) | C). With no flags, the attribute has no arguments.
        /// </summary>
        public static CodeAttributeDeclaration GenAttributeWithFlags(string strAttr, Type tpEnum, params string[] orflags)
        {
            CodeAttributeDeclaration cd = new CodeAttributeDeclaration(new ClaCodeTypeReference(strAttr));
            if (orflags.Length == 0)
                return cd;

            CodeExpression orExpr = null;
            ClaCodeTypeReferenceExpression typeexpr = new ClaCodeTypeReferenceExpression(tpEnum);
            foreach (string str in orflags)
            {
                CodeExpression fieldExpr = new CodeFieldReferenceExpression(typeexpr, str);
                if (orExpr == null)
                    orExpr = fieldExpr;
                else
                    orExpr = new CodeBinaryOperatorExpression(orExpr, CodeBinaryOperatorType.BitwiseOr, fieldExpr);
            }

            {
                CodeAttributeArgument flags = new CodeAttributeArgument(orExpr);
                cd.Arguments.Add(flags);
                return cd;
            }
        }

        /// <summary>
        /// Returns a const-parameter attribute only for read-only parameter types, and null
        /// otherwise, so callers must check before adding the result.
        /// </summary>
        public static CodeAttributeDeclaration GenConstParamAttribute(CASTParameterDecl param)
        {
            if (param.Type.Access == ERWAccess.READONLY)
            {
                CodeAttributeDeclaration cd = new CodeAttributeDeclaration(new ClaCodeTypeReference(m_strConstParam));
                return cd;
            }
            return null;
        }

        /// <summary>
        /// Produces Clarion.ParamType(EParamType.kind), with EParamType.PT_OPTIONAL OR-ed in when
        /// bOptional is set.
        /// </summary>
        public static CodeAttributeDeclaration GenParamAttribute(string paramType, bool bOptional)
        {
            CodeExpression fieldExpr = new CodeFieldReferenceExpression(new ClaCodeTypeReferenceExpression(m_strEParamType), paramType);
            if (bOptional)
            {
                CodeExpression exprOp = new CodeFieldReferenceExpression(new ClaCodeTypeReferenceExpression(m_strEParamType), m_strPT_OPTIONAL);
                fieldExpr = new CodeBinaryOperatorExpression(fieldExpr, CodeBinaryOperatorType.BitwiseOr, exprOp);
            }

            CodeAttributeArgument parmType = new CodeAttributeArgument(fieldExpr);
            CodeAttributeDeclaration cd = new CodeAttributeDeclaration(new ClaCodeTypeReference(m_strParamTypeAttr), parmType);
            return cd;
        }

        /// <summary>
        /// Array parameters (Dimensions &gt; 0) and CLASTRING passed by reference get no attribute.
        /// ANY and QUEST always get one, choosing the REF kind for references, so an optional
        /// by-value ANY yields PT_ANY | PT_OPTIONAL.
        /// </summary>
        public static CodeAttributeDeclaration GenParamAttribute(CASTParameterDecl param)
        {
            CASTType clType = param.Type;
            if (param.Dimensions > 0)
                return null;

            string type;
            bool bOptional = param.IsOptional;
            switch (clType.InternalType)
            {
                case EClarType.CLASTRING:
                    if( clType.IsReference )
                        return null;

                    type = m_strPT_CLASTRINGBYVAL;
                    break;
                case EClarType.ANY:
                    if( clType.IsReference )
                        type = m_strPT_ANYREF;
                    else
                        type = m_strPT_ANY;
                    break;
                case EClarType.QUEST:
                    if( clType.IsReference )
                        type = m_strPT_QUESTREF;
                    else
                        type = m_strPT_QUEST;
                    break;

                case EClarType.OBJECT:
                    if (!param.IsOptional)
                        return null;
                    // For OBJECT and the default case, the kind itself is PT_OPTIONAL, so
                    // bOptional is cleared to avoid OR-ing PT_OPTIONAL with itself. Non-optional
                    // parameters of these kinds get no attribute.
                    bOptional = false;
                    type = m_strPT_OPTIONAL;
                    break;
                default:
                    if (param.IsOptional)
                    {
                        bOptional = false;
                        type = m_strPT_OPTIONAL;
                    }
                    else
                    {
                        return null;
                    }
                    break;
            }

           return GenParamAttribute(type, bOptional);
        }

        /// <summary>
        /// Adds a Clarion.Name attribute whose single argument is the given string; a null name
        /// adds nothing.
        /// </summary>
        protected void MakeNameAttribute(string name, CodeTypeMember cdMember)
        {
            if (name == null)
                return;
            CodeAttributeDeclaration cd = new CodeAttributeDeclaration(new ClaCodeTypeReference("Clarion.Name"));
            CodePrimitiveExpression strName = new CodePrimitiveExpression(name);
            cd.Arguments.Add(new CodeAttributeArgument(strName));
            cdMember.CustomAttributes.Add(cd);
        }

        /// <summary>
        /// Tests the Static bit in m_Attrs, so it stays false until ProcessAttributes has set that
        /// bit.
        /// </summary>
        public virtual bool IsStatic()
        {
            if ((m_Attrs & MemberAttributes.Static) == MemberAttributes.Static)
                return true;
            return false;
        }

        public bool IsThread()
        {
            return m_bThread;
        }

        /// <summary>
        /// Reports only the parameter's ByRef flag; the reference state of its type is not
        /// consulted.
        /// </summary>
        public static bool IsParamReference(CASTParameterDecl param)
        {
            return param.ByRef;
        }
    }
}
