/*
 * Builds CodeDOM declarations that let generated code read and write Clarion values through
 * reference wrappers from Clarion.RefWraps. For an array element it emits an internal wrapper
 * class. That class derives from the element's reference type, stores the array, the captured
 * indices, a target object and an offset, and overrides SetValue and GetValue to index the array.
 * For class fields it emits GetValue/SetValue accessor pairs named after the field. For ordinary
 * classes the pairs go into the class's own type declaration, walking up its ancestors; for
 * imported classes they go into a separate wrapper class that holds the wrapped instance. A
 * Hashtable of setter names keeps the ancestor walk from adding the same accessor twice, and
 * decimal types are written through Assign instead of plain assignment.
 */
namespace ClarionCompiler.ASTCodeGenerator
{
    using ClarionCompiler.AST;
    using System;
    using System.Collections;
    using System.CodeDom;
    using System.Reflection;

    using Clarion.RefWraps;


    class CASTReferenceWrapperSupport
    {
        /// <summary>
        /// Prepended to accessor names for fields reached through the base object, so they stay
        /// distinct from the plain accessors; a parent field X gives "__Base_SetValueX".
        /// </summary>
        const string m_BasePrefix = "__Base_";
        /// <summary>
        /// Suffixes appended to the wrapper base name to form the reference and variable wrapper
        /// type names, e.g. "Clarion.RefWraps.BFLOAT8Ref" and "Clarion.RefWraps.BFLOAT8RefVar".
        /// </summary>
        const string m_RefPostfix = "Ref";
        const string m_VarPostfix = "RefVar";

        const string m_RTL = "Clarion.RefWraps"; //RTL namespace
        public const string m_SupportNS = "Clarion.RTL.__CLA_InternalSupport"; //wrappers support namespace

        /// <summary>
        /// Used both as the names of the overridden members in array wrappers and as prefixes of
        /// field accessor names.
        /// </summary>
        const string m_SetValue = "SetValue";
        const string m_GetValue = "GetValue";

        /// <summary>
        /// Field accessors are assembly-visible and non-virtual; GenAccessors ORs in Static for
        /// static fields or when forced.
        /// </summary>
        const MemberAttributes m_SetterGetterAttr = MemberAttributes.Assembly | MemberAttributes.Final;
        const MemberAttributes m_PublicAttr = MemberAttributes.Public | MemberAttributes.Final;
        /// <summary>
        /// Emitted with override, so the generated SetValue, GetValue and RefEqual in array
        /// wrappers replace members declared on the base reference type.
        /// </summary>
        const MemberAttributes m_AccessValueAttr = MemberAttributes.Public | MemberAttributes.Override;
        const MemberAttributes m_PrivateAttr = MemberAttributes.Private | MemberAttributes.Final;
        const MemberAttributes m_InternalAttr = MemberAttributes.Assembly;

        public static CodeThisReferenceExpression m_ThisRef = new CodeThisReferenceExpression();
        public static CodeBaseReferenceExpression m_BaseRef = new CodeBaseReferenceExpression();

        /// <summary>
        /// Member names generated in every array wrapper, public constants so other code emitting
        /// calls on wrappers uses the same strings.
        /// </summary>
        public const string m_GetArray = "__GetArray";
        public const string m_GetIndices = "__GetIndices";
        public const string m_GetArrayOffset = "__GetArrayOffset";
        public const string m_GetTarget = "__GetTarget";
        public const string m_ArrayWrapSup = "Clarion.RefWraps.CArrayWrapperSupport";
        public const string m_RefEqual = "RefEqual";

        /// <summary>
        /// Gives the base of the wrapper type names: BFLOAT4, BFLOAT8 and PDECIMAL map to fixed
        /// names, and every other type takes the underscore name from CASTTypeConverter.
        /// </summary>
        static string GenRefVarName(CASTType tp)
        {
            switch (tp.InternalType)
            {
                case EClarType.BFLOAT4:
                    return "BFLOAT4";
                case EClarType.BFLOAT8:
                    return "BFLOAT8";
                case EClarType.PDECIMAL:
                    return "PDECIMAL";
                default:
                    return CASTTypeConverter.GenUnderscoreName(tp);
            }
        }

        public static string GetRefName(CASTType tp)
        {
            string strName = GenRefVarName(tp);
            string strRefName = m_RTL + "." + strName + m_RefPostfix;

            return strRefName;
        }

        public static string GetVarName(CASTType tp)
        {
            string strName = GenRefVarName(tp);
            string strVarName = m_RTL + "." + strName + m_VarPostfix;

            return strVarName;
        }

        /// <summary>
        /// Applies the same three special cases as GenRefVarName, then appends "_Dim_" and the
        /// rank, so a two-dimensional PDECIMAL array gives "PDECIMAL_Dim_2". Arrays with the same
        /// element name and rank therefore share one wrapper name.
        /// </summary>
        public static string GetArrayWrapperName(CASTType tp)
        {
            string strElemType = CASTTypeConverter.GenUnderscoreName(tp);
            switch (tp.InternalType)
            {
                case EClarType.PDECIMAL:
                    strElemType = "PDECIMAL";
                    break;
                case EClarType.BFLOAT4:
                    strElemType = "BFLOAT4";
                    break;
                case EClarType.BFLOAT8:
                    strElemType = "BFLOAT8";
                    break;
            }

            string strName = strElemType + "_Dim_" + tp.Dimensions.ToString();

            return strName;
        }

        /// <summary>
        /// The generated class derives from the element's Ref type and implements IArrayWrapper, so
        /// one array element can be used wherever a reference to a single value of that type is
        /// expected.
        /// </summary>
        public static CodeTypeDeclaration GenArrayWrapper(CASTType tp)
        {
            CodeTypeDeclaration cdDecl = new CodeTypeDeclaration();
            cdDecl.IsClass = true;
            cdDecl.Attributes = MemberAttributes.Assembly;
            cdDecl.Name = GetArrayWrapperName(tp);

            cdDecl.BaseTypes.Add(new ClaCodeTypeReference(GetRefName(tp)));
            cdDecl.BaseTypes.Add(new ClaCodeTypeReference(typeof(IArrayWrapper)));

            ClaCodeTypeReference ctRef = new ClaCodeTypeReference(tp.DotNetName());

            // Array type of rank tp.Dimensions over the element type; rank 2 gives element[,], and
            // this is the type of both the arr field and the first constructor parameter.
            CodeTypeReference ctTarg = new CodeTypeReference(ctRef, tp.Dimensions);
            CodeTypeReference ctObj = new ClaCodeTypeReference(typeof(object));
            CodeTypeReference ctInt = new ClaCodeTypeReference(typeof(int));

            //fields
            string strArrVar = "arr";
            string strTargVar = "target";
            string strOffsVar = "offset";
            // arr holds the wrapped array, target the object passed to the constructor and offset
            // an int supplied by the caller; __GetTarget and __GetArrayOffset return them
            // unchanged.
            CodeMemberField cmemArr = new CodeMemberField(ctTarg, strArrVar);
            CodeMemberField cmemT = new CodeMemberField(ctObj, strTargVar);
            CodeMemberField cmemOffs = new CodeMemberField(ctInt, strOffsVar);
            cdDecl.Members.Add(cmemArr);
            cdDecl.Members.Add(cmemT);
            cdDecl.Members.Add(cmemOffs);
            //constructor
            CodeConstructor ccCtr = new CodeConstructor();
            ccCtr.Attributes = m_PublicAttr;
            ccCtr.Parameters.Add(new CodeParameterDeclarationExpression(ctTarg, strArrVar));
            CodeFieldReferenceExpression cmArrRef = new CodeFieldReferenceExpression(
                                                                    new CodeThisReferenceExpression(), strArrVar);
            CodeFieldReferenceExpression crtRef = new CodeFieldReferenceExpression(
                                                                    new CodeThisReferenceExpression(), strTargVar);
            CodeFieldReferenceExpression coffRef = new CodeFieldReferenceExpression(
                                                                    new CodeThisReferenceExpression(), strOffsVar);
            // The array is stored first; the indices, target and offset assignments are appended
            // after it in that order.
            CodeAssignStatement casArr = new CodeAssignStatement(cmArrRef,
                                                       new CodeArgumentReferenceExpression(strArrVar));
            ccCtr.Statements.Add(casArr);
            //set/get methods
            CodeMemberMethod cmSet = new CodeMemberMethod();
            CodeMemberMethod cmGet = new CodeMemberMethod();
            cmSet.Attributes = m_AccessValueAttr;
            cmGet.Attributes = m_AccessValueAttr;
            cmSet.Name = m_SetValue;
            cmGet.Name = m_GetValue;
            cmGet.ReturnType = ctRef;
            cmSet.Parameters.Add(new CodeParameterDeclarationExpression(ctRef, "val"));
            // This indexer starts with no indices; the loop adds indices[i] for each dimension.
            // GetValue and SetValue share the same object, so both address the same element.
            CodeArrayIndexerExpression caiAcc = new CodeArrayIndexerExpression();
            caiAcc.TargetObject = cmArrRef;
            CodeStatement cass;
            // For CLADECIMAL and PDECIMAL the setter calls Assign on the existing element instead
            // of replacing it; every other element type is stored by plain assignment.
            if (tp.InternalType == EClarType.CLADECIMAL || tp.InternalType == EClarType.PDECIMAL)
            {
                cass = new CodeExpressionStatement(new CodeMethodInvokeExpression(caiAcc, "Assign",
                                                                        new CodeArgumentReferenceExpression("val")));
            }
            else
            {
                cass = new CodeAssignStatement(caiAcc, new CodeArgumentReferenceExpression("val"));
            }
            cmSet.Statements.Add(cass);
            cmGet.Statements.Add(new CodeMethodReturnStatement(caiAcc));

            //  Methods to access underlying array and indices of array element
            //   public Array __GetArray() {return arr;}
            //   public long[] __GetIndices() {return indices;}
            //   public int __GetArrayOffset() {return offset;}
            int iD = tp.Dimensions;
            // Indices are long by default and int when the compact option is on; the choice sets
            // the constructor index parameters, the indices field and the __GetIndices return
            // type.
            Type tidx = typeof(long);
            Type tidxArr = typeof(long[]);
            if (CASTCodeGenerator.GetInstance().GetCompOpt().compact)
            {
                tidx = typeof(int);
                tidxArr = typeof(int[]);
            }
            string strIdxVar = "indices";
            CodeMemberField cmemIdxs = new CodeMemberField(tidxArr, strIdxVar);
            cdDecl.Members.Add(cmemIdxs);
            // The null target object makes this a bare field name, so the generated code reads
            // "indices" without a "this." qualifier.
            CodeFieldReferenceExpression cfreIndices = new CodeFieldReferenceExpression(null, strIdxVar);
            // The array creation starts empty, and the loop adds one initializer per index
            // argument, so the constructor assigns indices = new[] { idx0, idx1, ... }.
            CodeArrayCreateExpression carcIdx = new CodeArrayCreateExpression(tidxArr, new CodeExpression[] { });
            ccCtr.Statements.Add(new CodeAssignStatement(cfreIndices, carcIdx));
            // For rank 2 the constructor becomes (arr, idx0, idx1, target, offset), indices = {
            // idx0, idx1 }, and both accessors address arr[indices[0], indices[1]]. A rank of 0
            // produces no index parameters and an empty indexer.
            for (int i = 0; i < iD; i++)
            {
                string strIdx = "idx" + i.ToString();
                CodeParameterDeclarationExpression cParam = new CodeParameterDeclarationExpression(tidx, strIdx);
                CodeArgumentReferenceExpression caArg = new CodeArgumentReferenceExpression(strIdx);
                carcIdx.Initializers.Add(caArg);

                CodeArrayIndexerExpression caiIndex = new CodeArrayIndexerExpression(cfreIndices, new CodePrimitiveExpression(i));
                ccCtr.Parameters.Add(cParam);
                caiAcc.Indices.Add(caiIndex);
            }
            CodeParameterDeclarationExpression cParamT = new CodeParameterDeclarationExpression(typeof(object), strTargVar);
            CodeArgumentReferenceExpression caArgT = new CodeArgumentReferenceExpression(strTargVar);
            CodeParameterDeclarationExpression cParamOffs = new CodeParameterDeclarationExpression(typeof(int), strOffsVar);
            CodeArgumentReferenceExpression caOffsArg = new CodeArgumentReferenceExpression(strOffsVar);
            ccCtr.Parameters.Add(cParamT);
            ccCtr.Parameters.Add(cParamOffs);
            // Target and offset are assigned after the indices so they follow the parameter order.
            CodeAssignStatement lastAssign = new CodeAssignStatement(crtRef, caArgT);
            ccCtr.Statements.Add(lastAssign);
            CodeAssignStatement lastOffsAssign = new CodeAssignStatement(coffRef, caOffsArg);
            ccCtr.Statements.Add(lastOffsAssign);

            CodeMemberMethod cmmGetArr = new CodeMemberMethod();
            cmmGetArr.Name = m_GetArray;
            cmmGetArr.Attributes = MemberAttributes.Public;
            // Returned as System.Array, so callers can inspect the array without knowing its
            // element type or rank.
            cmmGetArr.ReturnType = new ClaCodeTypeReference(typeof(Array));
            cmmGetArr.Statements.Add(new CodeMethodReturnStatement(cmArrRef));
            CodeMemberMethod cmmGetIdx = new CodeMemberMethod();
            cmmGetIdx.Name = m_GetIndices;
            cmmGetIdx.Attributes = MemberAttributes.Public;
            cmmGetIdx.ReturnType = new ClaCodeTypeReference(tidxArr);
            cmmGetIdx.Statements.Add(new CodeMethodReturnStatement(cfreIndices));
            cdDecl.Members.Add(cmmGetArr);
            cdDecl.Members.Add(cmmGetIdx);

            CodeMemberMethod cmmGetOffs = new CodeMemberMethod();
            cmmGetOffs.Name = m_GetArrayOffset;
            cmmGetOffs.Attributes = MemberAttributes.Public;
            cmmGetOffs.ReturnType = new ClaCodeTypeReference(typeof(int));
            cmmGetOffs.Statements.Add(new CodeMethodReturnStatement(coffRef));
            //access to target object
            CodeMemberMethod cmmGetTarg = new CodeMemberMethod();
            cmmGetTarg.Name = m_GetTarget;
            cmmGetTarg.Attributes = MemberAttributes.Public;
            cmmGetTarg.ReturnType = new ClaCodeTypeReference(typeof(object));
            cmmGetTarg.Statements.Add(new CodeMethodReturnStatement(crtRef));
            cdDecl.Members.Add(cmmGetOffs);
            cdDecl.Members.Add(cmmGetTarg);
            //equal method for comp
            CodeMemberMethod cmmIsEqual = new CodeMemberMethod();
            cmmIsEqual.Name = m_RefEqual;
            string strParamName = "claRef";
            cmmIsEqual.Parameters.Add(
                new CodeParameterDeclarationExpression(typeof(IClaReference), strParamName));
            CodeArgumentReferenceExpression cmreRef = new CodeArgumentReferenceExpression(strParamName);
            cmmIsEqual.Attributes = m_AccessValueAttr;
            cmmIsEqual.ReturnType = new ClaCodeTypeReference(typeof(bool));
            ClaCodeTypeReferenceExpression clRef = new ClaCodeTypeReferenceExpression(m_ArrayWrapSup);
            CodeMethodInvokeExpression cmeRef = new CodeMethodInvokeExpression(clRef, m_RefEqual,
                                                                        new CodeThisReferenceExpression(), cmreRef);
            cmmIsEqual.Statements.Add(new CodeMethodReturnStatement(cmeRef));
            cdDecl.Members.Add(cmmIsEqual);
            cdDecl.Members.Add(ccCtr);
            cdDecl.Members.Add(cmSet);
            cdDecl.Members.Add(cmGet);
            // The wrapper class is internal to the generated assembly.
            cdDecl.TypeAttributes = TypeAttributes.NotPublic;

            return cdDecl;
        }

        /// <summary>
        /// Gives the field name as it appears in generated code. Local static variables use their
        /// static local name, other declarations use Orig_Name, and anything else falls back to
        /// OriginalName. The local-static test comes first, so it wins over the general
        /// CASTDeclaration case.
        /// </summary>
        static string GetRealVarName(IASTNamedObjectDecl decl)
        {
            if (decl is CASTVariableDecl && (decl as CASTVariableDecl).IsLocalStatic)
                return (decl as CASTVariableDecl).m_strStaticLocalName;

            if (decl is CASTDeclaration)
                return (decl as CASTDeclaration).Orig_Name;

            return decl.OriginalName;
        }

        /// <summary>
        /// Getter and setter names differ only in prefix; for a field "Cnt", a base setter is
        /// "__Base_SetValueCnt" and a plain getter is "GetValueCnt".
        /// </summary>
        public static string GenAccessorName(IASTNamedObjectDecl decl, bool bSetter, bool bBase)
        {
            string strAccName;
            string strName = GetRealVarName(decl);
            if (bSetter) //setter has priority
                strAccName = m_SetValue + strName;
            else
                strAccName = m_GetValue + strName;

            if (bBase)
                strAccName = m_BasePrefix + strAccName;

            return strAccName;
        }

        /// <summary>
        /// Imported classes get a separate wrapper class, which is returned. For any other class
        /// the accessors are added to the class's own TypeDeclaration and null is returned, so
        /// callers must handle null.
        /// </summary>
        public static CodeTypeDeclaration GenClassWrapper(CASTClassDecl cls)
        {
            if (cls.Imported)
            {
                return GenImportedClassWrapper(cls);
            }
            else
            {
                GenClassFieldAccessors(cls);
                return null;
            }
        }

        /// <summary>
        /// Adds a GetValue/SetValue pair that reads and writes the field on cdObjectRef. A null
        /// cdObjectRef emits an unqualified field name, a type expression reaches a static field,
        /// and m_BaseRef reaches the base object.
        /// </summary>
        public static void GenAccessors(IASTNamedObjectDecl varDecl, CodeTypeDeclaration cdWrap,
            CodeExpression cdObjectRef, bool bBase, Hashtable htAlready, bool bForceStatic)
        {
            CASTType ctTp = varDecl.Type;
            // Reference-typed fields get no accessors unless their type is a generic parameter.
            if (ctTp.IsReference && ctTp.InternalType != EClarType.GENERIC_PARAM)//avoid wrap ref type
                return;

            CodeMemberMethod cmSetMethod = new CodeMemberMethod();
            CodeMemberMethod cmGetMethod = new CodeMemberMethod();
            string strSetMethod = GenAccessorName(varDecl, true, bBase);

            // htAlready is keyed by setter name; if the name is already present the whole pair is
            // skipped, because the getter name comes from the same declaration. A null table turns
            // this check off.
            if (htAlready != null)
            {
                if (htAlready.Contains(strSetMethod))
                {
                    return;
                }

                htAlready[strSetMethod] = true;
            }

            string strGetMethod = GenAccessorName(varDecl, false, bBase);

            cmSetMethod.Name = strSetMethod;
            cmGetMethod.Name = strGetMethod;

            cmSetMethod.Attributes = m_SetterGetterAttr;
            cmGetMethod.Attributes = m_SetterGetterAttr;

            // && binds tighter than ||, so the accessors become static when the declaration is a
            // static variable, or whenever bForceStatic is set.
            if(varDecl is CASTVariableDecl && (varDecl as CASTVariableDecl).IsStatic || bForceStatic)
            {
                cmSetMethod.Attributes |= MemberAttributes.Static;
                cmGetMethod.Attributes |= MemberAttributes.Static;
            }

            string strVarName = GetRealVarName(varDecl);
            // Setter parameter name, e.g. "Cnt_Param" for field "Cnt".
            string strParamName = strVarName + "_Param";
            CodeTypeReference ctr = CASTTypeConverter.ConvertType(varDecl.Type);
            cmGetMethod.ReturnType = ctr;
            //create param, assigne it to the field
            cmSetMethod.Parameters.Add(new CodeParameterDeclarationExpression(ctr, strParamName));
            CodeArgumentReferenceExpression cmre = new CodeArgumentReferenceExpression(strParamName);
            CodeFieldReferenceExpression cfrVarRef = new CodeFieldReferenceExpression(cdObjectRef, strVarName);
            cmGetMethod.Statements.Add(new CodeMethodReturnStatement(cfrVarRef));
            if (ctTp.InternalType == EClarType.CLADECIMAL || ctTp.InternalType == EClarType.PDECIMAL)
            {
                CodeStatement cs;
                // Only in compact mode for threaded variables: the setter copies the field into a
                // local __CLA_tmp, calls Assign on that local, then writes the local back to the
                // field.
                if (CASTCodeGenerator.GetInstance().GetCompOpt().compact &&
                        varDecl is CASTVariableDecl && ((varDecl as CASTVariableDecl).Threaded))
                {//passed var may be subfield, so must check it
                    CodeVariableDeclarationStatement cdecl = new CodeVariableDeclarationStatement(ctr, "__CLA_tmp", cfrVarRef);
                    CodeVariableReferenceExpression cvre = new CodeVariableReferenceExpression(cdecl.Name);
                    CodeStatement chk = new CodeExpressionStatement(
                                                new CodeMethodInvokeExpression(cvre, "Assign", cmre));

                    CodeStatement cas = new CodeAssignStatement(cfrVarRef, new CodeVariableReferenceExpression(cdecl.Name));
                    cmSetMethod.Statements.Add(cdecl);
                    cmSetMethod.Statements.Add(chk);
                    cmSetMethod.Statements.Add(cas);
                }
                else
                {
                    cs = new CodeExpressionStatement(
                                                    new CodeMethodInvokeExpression(cfrVarRef, "Assign", cmre));//will make dynamic cast from target type to underlying var type
                    cmSetMethod.Statements.Add(cs);
                }
            }
            else
            {
                // Non-decimal fields are set by plain assignment of the parameter.
                cmSetMethod.Statements.Add(new CodeAssignStatement(cfrVarRef, cmre));
            }

            // The getter is added before the setter.
            cdWrap.Members.Add(cmGetMethod);
            cdWrap.Members.Add(cmSetMethod);
        }

        /// <summary>
        /// Adds a public GetTarget that returns the given object expression typed as object.
        /// </summary>
        public static void GenTargetAccessor(CodeTypeDeclaration cdWrap, CodeExpression cdObjectRef)
        {
            CodeMemberMethod cmGetMethod = new CodeMemberMethod();
            cmGetMethod.Name = "GetTarget";
            cmGetMethod.Attributes = MemberAttributes.Public;
            cmGetMethod.ReturnType = new ClaCodeTypeReference(typeof(object));
            cmGetMethod.Statements.Add(new CodeMethodReturnStatement(cdObjectRef));
            cdWrap.Members.Add(cmGetMethod);
        }

        /// <summary>
        /// The imported-class wrapper implements IClassWrapper and holds the instance in
        /// oWrappedClass, set by an assembly-visible constructor.
        /// </summary>
        static CodeTypeDeclaration GenImportedClassWrapper(CASTClassDecl cls)
        {
            CodeTypeDeclaration cdWrap = new CodeTypeDeclaration();
            cdWrap.Name = cls.GetWrapperName();
            cdWrap.BaseTypes.Add(typeof(IClassWrapper));
            cdWrap.Attributes = MemberAttributes.Assembly;

            ClaCodeTypeReference cctDecl = new ClaCodeTypeReference(cls.FullName);
            string strObjVar = "oWrappedClass";
            CodeMemberField cmObjVar = new CodeMemberField(cctDecl, strObjVar);
            cdWrap.Members.Add(cmObjVar);

            CodeFieldReferenceExpression cfrObjRef = new CodeFieldReferenceExpression(m_ThisRef, strObjVar);
            ClaCodeTypeReferenceExpression cctrWrappedClass = new ClaCodeTypeReferenceExpression(cctDecl);
            //constructor
            CodeConstructor cmCtor = new CodeConstructor();
            cmCtor.Attributes = MemberAttributes.Assembly;
            cmCtor.Parameters.Add(new CodeParameterDeclarationExpression(cctDecl, strObjVar));
            CodeArgumentReferenceExpression cmreObRef = new CodeArgumentReferenceExpression(strObjVar);
            cmCtor.Statements.Add(new CodeAssignStatement(cfrObjRef, cmreObRef));
            //generate accessors for all external members
            if (cls.DeclarationsExists)
            {
                CASTVariableDecl varDecl;
                CASTType varTp;
                // Only declarations whose exact runtime type is CASTVariableDecl are handled, not
                // subclasses. Among those, only public, non-array, value-typed fields with a class
                // declaration get accessors.
                foreach (CASTDeclaration decl in cls.Declarations.Items)
                {
                    if (decl.GetType() == typeof(CASTVariableDecl))
                    {
                        varDecl = (CASTVariableDecl)decl;
                        varTp = varDecl.Type;
                        if (varTp.ClassDecl != null && varTp.IsValueType() && varTp.Dimensions == 0 &&
                            varDecl.AccessModifier == EAccessModifier.PUBLIC)
                        {
                            // Static fields are reached through the wrapped class's type
                            // expression; instance fields go through oWrappedClass.
                            if (varDecl.IsStatic)
                            {
                                GenAccessors(varDecl, cdWrap, cctrWrappedClass, false, null, false);
                            }
                            else
                            {
                                GenAccessors(varDecl, cdWrap, cfrObjRef, false, null, false);
                            }
                        }
                    }
                }
            }
            // GetTarget returns the wrapped instance.
            GenTargetAccessor(cdWrap, cfrObjRef);
            cdWrap.Members.Add(cmCtor);
            cdWrap.TypeAttributes = TypeAttributes.NotPublic;

            return cdWrap;
        }

        /// <summary>
        /// Walks from cls up through its parent class declarations, adding every accessor to
        /// cls.TypeDeclaration. One Hashtable spans the whole walk, so the nearest declaration of a
        /// name wins.
        /// </summary>
        static void GenClassFieldAccessors(CASTClassDecl cls)
        {
            Hashtable htAlready = new Hashtable();
            bool bFirst = true;

            CASTClassDecl tmpCls = cls;
            // The walk stops at a class with no parent, or at the class whose upper-case full name
            // is CLARION.CGROUP, which is not processed.
            while (tmpCls != null && tmpCls.FullNameUp != "CLARION.CGROUP")
            {
                // The starting class is always processed. An ancestor is processed when it is
                // public or protected, or when it is internal or protected internal and not
                // imported, since && groups with the internal pair.
                if (bFirst ||
                    (tmpCls.AccessModifier == EAccessModifier.PUBLIC ||
                      tmpCls.AccessModifier == EAccessModifier.PROTECTED ||
                      (tmpCls.AccessModifier == EAccessModifier.INTERNAL ||
                      tmpCls.AccessModifier == EAccessModifier.PROTINTERNAL) && !tmpCls.Imported))
                {
                    //generate all accessors
                    if (tmpCls.DeclarationsExists)
                    {
                        CASTVariableDecl varDecl;
                        CASTType varTp;
                        foreach (CASTDeclaration decl in tmpCls.Declarations.Items)
                        {
                            if (decl.GetType() == typeof(CASTVariableDecl))
                            {
                                varDecl = (CASTVariableDecl)decl;
                                varTp = varDecl.Type;
                                // Only value-typed fields with a class declaration, or
                                // generic-parameter fields, qualify; array fields are skipped
                                // below.
                                if ((varTp.ClassDecl != null && varTp.IsValueType())
                                             || varTp.InternalType == EClarType.GENERIC_PARAM)
                                {
                                    if (varTp.Dimensions == 0)
                                    {
                                        // Every qualifying field gets unqualified accessors, and
                                        // ancestor fields also get base-prefixed ones through
                                        // base. If B derives from A and both declare X, B's own
                                        // SetValueX is added first, A's plain pair is skipped by
                                        // the table, and __Base_SetValueX/__Base_GetValueX are
                                        // still added.
                                        GenAccessors(varDecl, cls.TypeDeclaration, null, false, htAlready, false);
                                        if (!bFirst)
                                            GenAccessors(varDecl, cls.TypeDeclaration, m_BaseRef, true, htAlready, false);
                                    }
                                }
                            }
                        }
                    }
                    bFirst = false;
                }
                // Moves to the parent's class declaration, or ends the walk when there is no
                // parent.
                tmpCls = (tmpCls.Parent == null ? null : tmpCls.Parent.ClassDecl);
            }
        }
    }
}
