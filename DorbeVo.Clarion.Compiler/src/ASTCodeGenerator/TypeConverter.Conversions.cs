/*
 * Builds CodeDOM expressions that turn a value of one Clarion type into another for the code the
 * generator emits; nothing is evaluated, only an expression tree is returned. ConvertExpr first
 * tries a direct cast, then unwraps nullable types by calling itself, and reduces QUEUE, GROUP and
 * ANY sources to simpler forms. It then handles OBJECT-like and non-Clarion types, deformats a
 * source that carries a picture, and finally switches on the target kind and, inside each case, on
 * the source kind. The bValueAssign flag changes how queues, chars and strings are read.
 */
using System;
using ClarionCompiler.AST;
using System.CodeDom;
using Clarion;

namespace ClarionCompiler.ASTCodeGenerator
{
    /// <summary>
    /// Class which converts between  different clarion types
    /// </summary>
    internal partial class TypeConverter
    {
        /// <summary>
        /// Returns an expression that yields oExprFrom's value as typeTo. The locals
        /// typeToInternalType and typeFromInternalType start as copies of the two kinds and are
        /// rewritten along the way: a QUEUE source becomes GROUP, a GROUP source becomes CLASTRING,
        /// an ANY source becomes OBJECT, and a QUEUE target becomes GROUP. Several checks still
        /// read typeFrom.InternalType and typeTo.InternalType, which keep the declared kinds, so
        /// the two views can differ inside one call. oExprFrom is also replaced by wrapped forms as
        /// the steps run.
        /// </summary>
        internal static CodeExpression ConvertExpr(CASTType typeTo, CASTType typeFrom, CodeExpression oExprFrom, bool bValueAssign)
        {
            // A direct C# cast is used only when HasDirectCast accepts the pair and neither side
            // is a QUEUE. Queues are kept out of this shortcut so they reach the record-buffer
            // handling further down. The target CodeDOM type is built by
            // CASTTypeConverter.ConvertType with typeTo's own dimension count, so an array target
            // is cast to the converted array form rather than to its element type.
            if (HasDirectCast(typeFrom, typeTo) && typeFrom.InternalType != EClarType.QUEUE && typeTo.InternalType != EClarType.QUEUE)
            {
                CodeCastExpression directCast = new CodeCastExpression(CASTTypeConverter.ConvertType(typeTo, typeTo.Dimensions), oExprFrom);
                return directCast;
            }

            // Working copies of the two kinds. The later steps change these locals and never the
            // CASTType objects, so the caller's types stay untouched while the switch at the end
            // sees the rewritten source kind.
            EClarType typeToInternalType = typeTo.InternalType;
            EClarType typeFromInternalType = typeFrom.InternalType;
            // Both nullable flags are read once here. The nullable-target block below returns on
            // every path, and so does the nullable-source branch, so any code after them runs only
            // for two non-nullable types.
            bool bIsNullableTypeTo = IsNullableType(typeTo);
            bool bFromIsNullable = IsNullableType(typeFrom);


            // Nullable target. Every path in this block ends in a return: either pass the value
            // through, convert between two nullable types with a runtime helper, or convert to the
            // inner type and wrap that in a new System.Nullable.
            if (bIsNullableTypeTo)
            {
                // The inner type of the nullable target. It serves both for the signature
                // comparisons that decide whether any conversion is needed and as the generic type
                // argument of the emitted helper call or Nullable creation.
                CASTType toNullableType = GetInternalNullableType(typeTo);
                if (bFromIsNullable)
                {
                    CASTType fromNullableType = GetInternalNullableType(typeFrom);
                    // Inner signatures are compared ignoring case under the current culture. Equal
                    // signatures mean both sides already hold the same nullable type, so the
                    // source expression is returned unchanged with no cast or call around it.
                    if (toNullableType.GetSignature().Equals(fromNullableType.GetSignature(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        return oExprFrom;
                    }
                    else
                    {
                        // Different inner types: the emitted call is ConvertNullableToNullable
                        // with the value and a literal built from GetSysTypeByClaType of the
                        // target's inner kind. The two generic arguments are added target first
                        // and source second, so for a nullable LONG target and a nullable SHORT
                        // source the call is made generic on the LONG code type, then the SHORT
                        // one; swapping the two Add calls would swap them in the output.
                        CodeMethodInvokeExpression nullableToNullableConv = GetRTLSupportMethod("ConvertNullableToNullable", oExprFrom, 
                            new CodePrimitiveExpression(GetSysTypeByClaType(toNullableType.InternalType)));
                        nullableToNullableConv.Method.TypeArguments.Add(GenerateClaCodeType(toNullableType));
                        nullableToNullableConv.Method.TypeArguments.Add(GenerateClaCodeType(fromNullableType));
                        return nullableToNullableConv;
                    }
                }
                else
                {
                    // A NULL source going to a nullable target is returned as it is, without a
                    // Nullable wrapper or a cast, since a null literal already fits a nullable
                    // slot in the emitted code.
                    if (typeFrom.InternalType == EClarType.NULL)
                    {
                        return oExprFrom;
                    }
                    else
                    {
                        CodeExpression nullableInnerExpr;
                        // If the plain source already has the target's inner signature it is
                        // wrapped directly. Otherwise ConvertExpr calls itself with the inner type
                        // as target, so every plain rule below (pictures, strings, enums,
                        // decimals) runs first and only its result is wrapped.
                        if (toNullableType.GetSignature().Equals(typeFrom.GetSignature(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            nullableInnerExpr = oExprFrom;
                        }
                        else
                        {
                            nullableInnerExpr = TypeConverter.ConvertExpr(toNullableType, typeFrom, oExprFrom, bValueAssign);
                        }
                        
                        // Emits new System.Nullable<T>(inner), naming the generic type in its
                        // metadata form with `1 and adding T, the code type GenerateClaCodeType
                        // gives for the inner type, as the single type argument. For a nullable
                        // LONG target and a SHORT source this is a new Nullable of the LONG code
                        // type around the SHORT-to-LONG conversion.
                        CodeObjectCreateExpression nullableValue = new CodeObjectCreateExpression("System.Nullable`1", nullableInnerExpr);
                        nullableValue.CreateType.TypeArguments.Add(GenerateClaCodeType(toNullableType));
                        return nullableValue;
                    }
                }
            }
            else if (bFromIsNullable)
            {
                // Nullable source with a plain target. The value is cast to its inner type, and
                // ConvertExpr is then called again with that inner type as the source, so the
                // result is whatever the plain conversion from the inner type to typeTo produces,
                // applied to the unwrapped value.
                CASTType fromNullableType = GetInternalNullableType(typeFrom);
                oExprFrom = new CodeCastExpression(CASTTypeConverter.ConvertType(fromNullableType, fromNullableType.Dimensions), oExprFrom);
                return ConvertExpr(typeTo, fromNullableType, oExprFrom, bValueAssign);
            }

            // QUEUE source. When the target is the base Clarion.CQueue or the very same queue type
            // by full name, and this is not a value assignment, the queue reference itself is
            // returned. A value assignment, or any other target, falls through and works on the
            // queue's record buffer instead of the queue object.
            if (typeFromInternalType == EClarType.QUEUE)
            {
                if (typeTo.ResolvedDecl.FullName.Equals("Clarion.CQueue", StringComparison.CurrentCultureIgnoreCase) ||
                    typeTo.ResolvedDecl.FullName.Equals(typeFrom.ResolvedDecl.FullName, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (!bValueAssign)
                        return oExprFrom;
                }
                // Builds source.__GetRecord() cast to Clarion.CGroup and then treats the source as
                // a GROUP, so the group rules just below handle a queue exactly like its record
                // group.
                CodeMethodInvokeExpression getRecord = new CodeMethodInvokeExpression();
                getRecord.Method = new CodeMethodReferenceExpression(oExprFrom, "__GetRecord");
                CodeCastExpression convertToGroup = new CodeCastExpression(new ClaCodeTypeReference("Clarion.CGroup"), getRecord);

                oExprFrom = convertToGroup;
                // Only the local kind is changed; typeFrom.InternalType still reads QUEUE and
                // typeFrom.ResolvedDecl still names the queue, which matters for the full-name
                // comparison in the group step that follows.
                typeFromInternalType = EClarType.GROUP;
            }
            
            // GROUP source, including a queue record from the step above, going to anything but
            // OBJECT. A target that is the base Clarion.CGroup, the same type by full name, or a
            // type IsObjectOrAny accepts takes the group expression unchanged. For a queue source
            // the same-name test compares the target with the queue's name, because typeFrom was
            // not replaced.
            if (typeFromInternalType == EClarType.GROUP && typeTo.InternalType != EClarType.OBJECT) // conversion from group to something
            {
                if (typeTo.ResolvedDecl.FullName.Equals("Clarion.CGroup", StringComparison.CurrentCultureIgnoreCase) ||
                    typeTo.ResolvedDecl.FullName.Equals(typeFrom.ResolvedDecl.FullName, StringComparison.CurrentCultureIgnoreCase) ||
                    IsObjectOrAny(typeTo))
                {                    
                    return oExprFrom;
                }
                else
                {
                    // For any other target the group is first turned into a Clarion string with
                    // RTLGroupSupport.CastClarion_CGroupToClarion_ClaString and the source is
                    // treated as CLASTRING from here on. The rest of the method then sees an
                    // ordinary string source, so a numeric target that reaches the final switch is
                    // read from that string like any other text.
                    CodeMethodInvokeExpression castCGroupToClaString = new CodeMethodInvokeExpression();
                    castCGroupToClaString.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.RTLGroupSupport"), "CastClarion_CGroupToClarion_ClaString");
                    castCGroupToClaString.Parameters.Add(oExprFrom);
                    oExprFrom = castCGroupToClaString;
                    typeFromInternalType = EClarType.CLASTRING;
                }
            }

            // ANY source: its Value property is read and the local source kind becomes OBJECT, so
            // the remaining rules work on the held value rather than on the ANY wrapper that
            // contains it.
            if (IsAny(typeFrom))
            {
                oExprFrom = new CodePropertyReferenceExpression(oExprFrom, "Value");
                typeFromInternalType = EClarType.OBJECT;
            }
            
            /* Conversion to OBJECT type*/
            if (typeTo.InternalType == EClarType.OBJECT || typeTo.InternalType == EClarType.ANY || typeTo.InternalType == EClarType.QUEST)
            {
                // Target OBJECT, ANY or QUEST. Clarion strings, blobs and memos are converted with
                // CastRefClaStringToObject when the source is a reference and with
                // CastClaStringToObject otherwise; every other source is returned with no
                // conversion around it, since those targets take any value.
                if (IsClaStr(typeFrom.InternalType) || IsBlobOrMemo(typeFrom.InternalType))
                {
                    string convStr = typeFrom.IsReference ? "CastRefClaStringToObject" : "CastClaStringToObject";
                    return GetRTLSupportMethod(convStr, oExprFrom);                    
                }
                return oExprFrom;
            }

            // QUEUE type cast to Group, it gives record buffer CGroup
            if (typeToInternalType == EClarType.QUEUE)
                typeToInternalType = EClarType.GROUP;


            /* Conversion from OBJECT type*/
            if (typeFrom.InternalType == EClarType.OBJECT || typeFrom.InternalType == EClarType.ANY || typeFrom.InternalType == EClarType.QUEST || typeFrom.InternalType == EClarType.NULL)
            {
                // Both sides OBJECT-like: nothing to convert, the source is returned as it stands.
                if (typeTo.InternalType == EClarType.OBJECT || typeTo.InternalType == EClarType.ANY || typeTo.InternalType == EClarType.QUEST)
                {
                    return oExprFrom;
                }

                // A NULL source assigned to an ARRAY or to any type with dimensions is returned as
                // it is; arrays get no element conversion on this path.
                if (typeFrom.InternalType == EClarType.NULL)
                {
                    if (typeTo.InternalType == EClarType.ARRAY || typeTo.Dimensions > 0)
                        return oExprFrom;
                }

                // Object-like or NULL source to a Clarion internal kind, a GROUP (a QUEUE target
                // was mapped to GROUP just above) or an ENUM. The switch only picks the RTL method
                // name for the target kind; the branches after it decide which extra argument,
                // outer cast or group copy the call needs.
                if (IsInternalType(typeToInternalType) ||
                    typeToInternalType == EClarType.GROUP ||
                    typeToInternalType == EClarType.ENUM)
                {
                    string convMethod = null;
                    switch (typeToInternalType)
                    {
                        case EClarType.BOOL:
                            // In a value assignment a BOOL target reads the object as a LONG and
                            // tests that number, giving CastNumToBool(CastObjectToLong(x)).
                            // Outside a value assignment the single CastObjectToBool call is used
                            // instead, so the two modes may treat the same object differently.
                            if (bValueAssign)
                            {
                                CodeMethodInvokeExpression castToLong = GetRTLSupportMethod("CastObjectToLong", oExprFrom);
                                CodeMethodInvokeExpression castToBool = GetRTLSupportMethod("CastNumToBool", castToLong);
                                return castToBool;
                            }
                            convMethod = "CastObjectToBool";
                            break;
                        case EClarType.CHAR:
                            convMethod = "CastObjectToChar";
                            break;
                        case EClarType.BYTE:
                            convMethod = "CastObjectToByte";
                            break;
                        case EClarType.SBYTE:
                            convMethod = "CastObjectToSByte";
                            break;
                        case EClarType.SHORT:
                            convMethod = "CastObjectToShort";
                            break;
                        case EClarType.USHORT:
                            convMethod = "CastObjectToUShort";
                            break;
                        case EClarType.SIGNED:
                        // ENUM shares the int conversion here; the int result is cast to the
                        // concrete enum type in the branch after the switch.
                        case EClarType.ENUM:
                            convMethod = "CastObjectToInt";
                            break;
                        case EClarType.UNSIGNED:
                            convMethod = "CastObjectToUInt";
                            break;
                        case EClarType.LONG:
                            convMethod = "CastObjectToLong";
                            break;
                        case EClarType.ULONG:
                            convMethod = "CastObjectToULong";
                            break;
                        case EClarType.SREAL:
                            convMethod = "CastObjectToSReal";
                            break;
                        case EClarType.REAL:
                        // BFLOAT4 and BFLOAT8 targets are read through the same CastObjectToReal
                        // call as REAL.
                        case EClarType.BFLOAT4:
                        case EClarType.BFLOAT8:
                            convMethod = "CastObjectToReal";
                            break;
                        case EClarType.DECIMAL:
                            convMethod = "CastObjectToDecimal";
                            break;
                        case EClarType.CLADECIMAL:
                        // PDECIMAL shares the CLADECIMAL method; which decimal kind is built is
                        // decided by the EDecimalKind argument added after the switch.
                        case EClarType.PDECIMAL:
                            convMethod = "CastObjectToClaDecimal";
                            break;
                        case EClarType.STRING:
                            convMethod = "CastObjectToString";
                            break;
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        // GROUP, BLOB and MEMO targets also read the object as a Clarion string.
                        // BLOB and MEMO then get the CLASTRING kind, and a GROUP target is copied
                        // into a group instance further down.
                        case EClarType.GROUP:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            convMethod = "CastObjectToClaString";
                            break;
                        case EClarType.DATE:
                            convMethod = "CastObjectToClaDate";
                            break;
                        case EClarType.TIME:
                            convMethod = "CastObjectToClaTime";
                            break;
                    }
                    // Enum target: the int from CastObjectToInt is cast to the enum's full name
                    // taken from typeTo.ResolvedElement. That element must be a CASTDeclaration,
                    // otherwise the C# cast of ResolvedElement throws InvalidCastException while
                    // generating code.
                    if (typeTo.InternalType == EClarType.ENUM)
                    {
                        ClaCodeTypeReference enumType = new ClaCodeTypeReference((((CASTDeclaration)typeTo.ResolvedElement).FullName));

                        return new CodeCastExpression(enumType, GetRTLSupportMethod(convMethod, oExprFrom));
                    }
                    else if (IsClaStr(typeTo.InternalType))
                    {
                        // Clarion string targets pass the EStringKind member that GetClaStrKind
                        // gives for the target, so a CSTRING target yields
                        // CastObjectToClaString(x, ClaString.EStringKind.K) with K the CSTRING
                        // kind name, and an ASTRING target differs only in K.
                        CodeFieldReferenceExpression clastrEnum = new CodeFieldReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.ClaString.EStringKind"), GetClaStrKind(typeTo.InternalType).ToString());
                        return GetRTLSupportMethod(convMethod, oExprFrom, clastrEnum);
                    }
                    else if (IsBlobOrMemo(typeTo.InternalType))
                    {
                        // cast to blob or memo can be converted to casting to CLASTRING
                        CodeFieldReferenceExpression clastrEnum = new CodeFieldReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.ClaString.EStringKind"),
                                            GetClaStrKind(EClarType.CLASTRING).ToString());

                        return GetRTLSupportMethod(convMethod, oExprFrom, clastrEnum);
                    }
                    else if (IsClaDec(typeTo.InternalType))
                    {
                        // ClaDecimal targets pass the EDecimalKind member that GetClaDecKind
                        // gives, so CLADECIMAL and PDECIMAL share CastObjectToClaDecimal and
                        // differ only in this argument.
                        CodeFieldReferenceExpression claDecEnum = new CodeFieldReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.ClaDecimal.EDecimalKind"),
                                                GetClaDecKind(typeTo.InternalType).ToString());
                        return GetRTLSupportMethod(convMethod, oExprFrom, claDecEnum);
                    }
                    else if (typeToInternalType == EClarType.GROUP)
                    {
                        // GROUP target: the object is read as a CLASTRING-kind Clarion string, and
                        // that string is then copied into a new instance of the target group type
                        // through RTLGroupSupport.
                        CodeFieldReferenceExpression clastrEnum = new CodeFieldReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.ClaString.EStringKind"),
                                            GetClaStrKind(EClarType.CLASTRING).ToString());
                        oExprFrom = GetRTLSupportMethod(convMethod, oExprFrom, clastrEnum);

                        CodeMethodInvokeExpression castClaStringToCGroup = new CodeMethodInvokeExpression();
                        castClaStringToCGroup.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.RTLGroupSupport"), "CastClarion_ClaStringToClarion_CGroup");
                        string groupType;
                        // The group type is the inner group of a queue declaration, a group's full
                        // name, a generic parameter's bare name, or otherwise a class's full name.
                        // A resolved element of any other kind reaches the last branch, where the
                        // as cast yields null and reading FullName throws a
                        // NullReferenceException.
                        if (typeTo.ResolvedElement is CASTQueueDecl)
                        {                            
                            groupType = (typeTo.ResolvedElement as CASTQueueDecl).GetInnerGroup().FullName;
                        }
                        else if (typeTo.ResolvedElement is CASTGroupDecl)
                        {
                            groupType = (typeTo.ResolvedElement as CASTGroupDecl).FullName;
                        }
                        else if (typeTo.ResolvedElement is CASTGenericParam)
                        {
                            groupType = (typeTo.ResolvedElement as CASTGenericParam).Name;
                        }
                        else
                        {
                            groupType = (typeTo.ResolvedElement as CASTClassDecl).FullName;
                        }
                        // The base Clarion.CGroup is not created directly; Clarion.BufferGroup is
                        // created and also used for the outer cast.
                        if (groupType == "Clarion.CGroup")
                        {
                            groupType = "Clarion.BufferGroup";
                        }
                        // Emits (G)RTLGroupSupport.CastClarion_ClaStringToClarion_CGroup(new G(),
                        // (Clarion.ClaString)s), where G is the chosen group type and s the string
                        // built above. The fresh empty group is the first argument and the string
                        // the second; the outer cast restores the concrete group type.
                        castClaStringToCGroup.Parameters.Add(new CodeObjectCreateExpression(new ClaCodeTypeReference(groupType)));
                        castClaStringToCGroup.Parameters.Add(new CodeCastExpression(new ClaCodeTypeReference("Clarion.ClaString"), oExprFrom));
                        return new CodeCastExpression(new ClaCodeTypeReference(groupType), castClaStringToCGroup);
                    }
                    else
                        return GetRTLSupportMethod(convMethod, oExprFrom);
                }
                else if (typeToInternalType == EClarType.GROUP)
                {
                    // cast from string to group CGroup
                    CodeMethodInvokeExpression castClaStringToCGroup = new CodeMethodInvokeExpression();
                    castClaStringToCGroup.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.RTLGroupSupport"), "CastClarion_ClaStringToClarion_CGroup");
                    string groupType;

                    if (typeTo.ResolvedElement.GetType() == typeof(CASTGroupDecl))
                        groupType = (typeTo.ResolvedElement as CASTGroupDecl).FullName;
                    else if (typeTo.ResolvedElement.GetType() == typeof(CASTGenericParam))
                        groupType = (typeTo.ResolvedElement as CASTGenericParam).Name;
                    else
                    {
                        groupType = (typeTo.ResolvedElement as CASTClassDecl).FullName;
                    }

                    if (groupType == "Clarion.CGroup")
                    {
                        groupType = "Clarion.BufferGroup";
                    }
                    castClaStringToCGroup.Parameters.Add(new CodeObjectCreateExpression(new ClaCodeTypeReference(groupType)));
                    castClaStringToCGroup.Parameters.Add(new CodeCastExpression(new ClaCodeTypeReference("Clarion.ClaString"), oExprFrom));
                    return new CodeCastExpression(new ClaCodeTypeReference(groupType), castClaStringToCGroup);
                }
                else
                {
                    if (typeTo.IsNullable() && typeFromInternalType == EClarType.NULL)
                    {
                        return oExprFrom;
                    }
                    else if(typeFromInternalType == EClarType.NULL)
                    {
                        return oExprFrom;
                    }
                    // Any other target from an object-like source gets a plain C# cast to
                    // GenerateClaCodeType(typeTo), while a NULL source is returned without a cast,
                    // whether or not the target is nullable.
                    return new CodeCastExpression(GenerateClaCodeType(typeTo), oExprFrom);
                }
            }

            /* Conversion where types are not internal types of clarion */
            bool bIsTypeToInt = IsInternalType(typeToInternalType) || typeToInternalType == EClarType.ENUM || typeToInternalType == EClarType.GROUP || typeToInternalType == EClarType.QUEUE;
            // A kind counts as Clarion-internal when IsInternalType accepts it or it is ENUM,
            // GROUP or QUEUE. If either side fails this test, none of the Clarion rules below
            // apply and only the two type names are compared.
            bool bIsTypeFromInt = IsInternalType(typeFromInternalType) || typeFromInternalType == EClarType.ENUM || typeFromInternalType == EClarType.GROUP || typeFromInternalType == EClarType.QUEUE;
			if (!bIsTypeToInt || !bIsTypeFromInt)
            {
                // Generic parameters are compared by their bare name and other types by signature,
                // ignoring case. Equal names need no conversion and the source is returned.
                // Different names get a C# cast to the target, so two unrelated class types A and
                // B give (B)x in the emitted code.
                string tTypeTo = typeTo.InternalType == EClarType.GENERIC_PARAM ? (typeTo.ResolvedElement as CASTGenericParam).Name : typeTo.GetSignature();
                string tTypeFrom = typeFrom.InternalType == EClarType.GENERIC_PARAM ? (typeFrom.ResolvedElement as CASTGenericParam).Name : typeFrom.GetSignature();
                if (!tTypeTo.Equals(tTypeFrom, StringComparison.CurrentCultureIgnoreCase))
                {

                    if (bFromIsNullable && tTypeTo.Equals(GetInternalNullableType(typeFrom).GetSignature(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        return oExprFrom;
                    }
                    else
                    {
                        // A generic target is referenced by its plain parameter name, since it has
                        // no declaration to convert; any other target type goes through
                        // CASTTypeConverter.ConvertType.
                        return new CodeCastExpression(typeTo.InternalType == EClarType.GENERIC_PARAM ? new CodeTypeReference(tTypeTo) : CASTTypeConverter.ConvertType(typeTo), oExprFrom);
                    }
                }
                return oExprFrom;
            }

            // A source with a non-string picture holds formatted text. Unless the target is a
            // Clarion string without its own picture, or is STRING, GROUP, BLOB or MEMO, that text
            // is first run through ClaString.Deformat with the picture prefixed by @. A CLASTRING
            // source with picture P and a LONG target thus becomes
            // CastStringToLong(ClaString.Deformat(x, "@P")).
            if (typeFrom.Picture != null && !ClaString.IsStringPicture("@" + typeFrom.Picture))
            {
                // The target passes this test when it is not a Clarion string at all, or when it
                // is one that has its own picture; the latter case is later re-formatted by the
                // CLASTRING branch.
                if (!IsClaStr(typeTo.InternalType) || typeTo.Picture != null)
                {
                    if (typeTo.InternalType != EClarType.STRING && typeTo.InternalType != EClarType.GROUP &&
                        !IsBlobOrMemo(typeTo.InternalType))
                    {
                        CodeMethodInvokeExpression deformatExpr = new CodeMethodInvokeExpression();
                        deformatExpr.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.ClaString"), "Deformat");
                        deformatExpr.Parameters.Add(oExprFrom);
                        deformatExpr.Parameters.Add(new CodePrimitiveExpression("@" + typeFrom.Picture));
                        oExprFrom = deformatExpr;
                    }
                }
            }

            // newExpr collects the result of the target switch. Many inner cases only prepare a
            // cast's inner expression or a call's method name and leave newExpr null, and a
            // fallback after each inner switch then uses that prepared object as the result.
            CodeExpression newExpr = null;
            
            switch (typeToInternalType)                         // to
            {
                #region BOOL
                case EClarType.BOOL:
                    {
                        // The RTLSupport call is prepared with its single argument before the
                        // method name is known. A System.Enum source is passed through
                        // Convert.ToInt32, a concrete enum through a C# cast to Int32, and
                        // anything else as it is.
                        CodeMethodInvokeExpression convToBool = new CodeMethodInvokeExpression();
                        convToBool.Method = new CodeMethodReferenceExpression();
                        convToBool.Method.TargetObject = new ClaCodeTypeReferenceExpression("Clarion.RTLSupport");
                        if (typeFrom.ResolvedDecl.FullName.Equals("System.Enum", StringComparison.CurrentCultureIgnoreCase))
                        {
                            convToBool.Parameters.Add(new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToInt32", oExprFrom));
                        }
                        else if (typeFromInternalType == EClarType.ENUM)
                        {
                            convToBool.Parameters.Add(new CodeCastExpression(new ClaCodeTypeReference("System.Int32"), oExprFrom));
                        }
                        else
                        {
                            convToBool.Parameters.Add(oExprFrom);
                        }

                        switch (typeFromInternalType) // from
                        {
                            // BOOL to BOOL uses the source as is; setting newExpr makes the
                            // fallback skip the prepared call.
                            case EClarType.BOOL:
                                newExpr = oExprFrom;
                                break;
                            case EClarType.CHAR:
                                if (bValueAssign) // as a value assignment the char is treated as a string
                                {
                                    // Value assignment: the char is turned into text and read as a
                                    // number, giving
                                    // CastNumToBool(CastStringToLong(c.ToString())). The prepared
                                    // call, which still holds the raw char, is discarded because
                                    // newExpr is now set.
                                    oExprFrom = new CodeMethodInvokeExpression(oExprFrom, "ToString");
                                    newExpr = GetRTLSupportMethod("CastNumToBool", GetRTLSupportMethod("CastStringToLong", oExprFrom));
                                    break;
                                }
                                // Outside a value assignment the char goes to CastCharToBool on
                                // the prepared argument.
                                convToBool.Method.MethodName = "CastCharToBool";
                                break;
                            case EClarType.BYTE:
                            case EClarType.SBYTE:
                            case EClarType.SHORT:
                            case EClarType.USHORT:
                            case EClarType.SIGNED:
                            case EClarType.UNSIGNED:
                            case EClarType.LONG:
                            case EClarType.ULONG:
                            case EClarType.SREAL:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                            case EClarType.DATE:
                            case EClarType.TIME:
                            case EClarType.ENUM:
                                // Numeric kinds, DATE, TIME and ENUM all go to CastNumToBool; an
                                // enum has already been turned into an Int32 in the argument, so
                                // CastNumToBool((System.Int32)e) is emitted.
                                convToBool.Method.MethodName = "CastNumToBool";
                                break;
                            case EClarType.DECIMAL:
                                convToBool.Method.MethodName = "CastDecimalToBool";
                                break;
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                                convToBool.Method.MethodName = "CastClaDecimalToBool";
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                if (bValueAssign) // if is value assignment first cast to string and then convert to bool
                                {
                                    // Value assignment gives CastNumToBool(CastStringToLong(s)),
                                    // so text is read as a number first; otherwise
                                    // CastStringToBool tests the string itself.
                                    CodeMethodInvokeExpression castStringToNumber = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                                    CodeMethodInvokeExpression castNumberToBool = GetRTLSupportMethod("CastNumToBool", castStringToNumber);
                                    newExpr = castNumberToBool;
                                }
                                else
                                {
                                    convToBool.Method.MethodName = "CastStringToBool";
                                }
                                break;
                        }
                        // Cases that only named the method leave newExpr null, so the prepared
                        // RTLSupport call becomes the result here.
                        if (newExpr == null)
                            newExpr = convToBool;
                        break;                                                        
                    }
                #endregion BOOL
                #region CHAR
                case EClarType.CHAR:
                    {
                        // Same shape as the BOOL case: the argument is prepared with the same enum
                        // handling and the inner switch names the RTLSupport method. CHAR targets
                        // have no value-assignment variant, so a string source always uses
                        // CastStringToChar.
                        CodeMethodInvokeExpression convToChar = new CodeMethodInvokeExpression();
                        convToChar.Method = new CodeMethodReferenceExpression();
                        convToChar.Method.TargetObject = new ClaCodeTypeReferenceExpression("Clarion.RTLSupport");
                        if (typeFrom.ResolvedDecl.FullName.Equals("System.Enum", StringComparison.CurrentCultureIgnoreCase))
                        {
                            convToChar.Parameters.Add(new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToInt32", oExprFrom));
                        }
                        else if (typeFromInternalType == EClarType.ENUM)
                        {
                            convToChar.Parameters.Add(new CodeCastExpression(new ClaCodeTypeReference("System.Int32"), oExprFrom));
                        }
                        else
                        {
                            convToChar.Parameters.Add(oExprFrom);
                        }

                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                convToChar.Method.MethodName = "CastBoolToChar";
                                break;
                            case EClarType.CHAR:
                                // CHAR to CHAR passes the value through and the prepared call is
                                // dropped.
                                newExpr = oExprFrom;
                                break;
                            case EClarType.BYTE:
                            case EClarType.SBYTE:
                            case EClarType.SHORT:
                            case EClarType.USHORT:
                            case EClarType.SIGNED:
                            case EClarType.UNSIGNED:
                            case EClarType.LONG:
                            case EClarType.ULONG:
                            case EClarType.SREAL:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                            case EClarType.DATE:
                            case EClarType.TIME:
                            case EClarType.ENUM:
                                // Numbers, DATE, TIME and enums (already made Int32 in the
                                // argument) go through CastNumToChar.
                                convToChar.Method.MethodName = "CastNumToChar";
                                break;
                            case EClarType.DECIMAL:
                                convToChar.Method.MethodName = "CastDecimalToChar";
                                break;
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                                convToChar.Method.MethodName = "CastClaDecimalToChar";
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                convToChar.Method.MethodName = "CastStringToChar";
                                break;
                        }
                        if (newExpr == null)
                            newExpr = convToChar;
                        break;
                    }
                #endregion CHAR
                #region BYTE
                case EClarType.BYTE:                            
                    {
                        // Integer targets build a C# cast to the system type and fill in its inner
                        // expression. Most numeric sources go in uncast, so a LONG x becomes
                        // (System.Byte)x, a plain narrowing cast in the emitted code.
                        CodeCastExpression convToByte = new CodeCastExpression();
                        convToByte.TargetType = new ClaCodeTypeReference("System.Byte");

                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                // BOOL is first made a number with CastBoolToLong and then
                                // narrowed to Byte.
                                convToByte.Expression = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                                break;
                            case EClarType.CHAR:
                                // The char is read as text and parsed by CastStringToLong rather
                                // than cast directly, so the emitted code is
                                // (System.Byte)CastStringToLong(c.ToString()), not a C# cast of
                                // the char's code.
                                convToByte.Expression = GetRTLSupportMethod("CastStringToLong", new CodeMethodInvokeExpression(oExprFrom, "ToString"));
                                break;
                            case EClarType.BYTE:
                                newExpr = oExprFrom;
                                break;
                            case EClarType.ENUM:
                                // An enum uses Convert.ToByte, and this result becomes newExpr on
                                // its own, without the outer Byte cast.
                                newExpr = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToByte", oExprFrom);
                                break;
                            case EClarType.SBYTE:
                            case EClarType.SHORT:
                            case EClarType.USHORT:
                            case EClarType.SIGNED:
                            case EClarType.UNSIGNED:
                            case EClarType.LONG:
                            case EClarType.ULONG:
                            case EClarType.SREAL:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                            case EClarType.DATE:
                            case EClarType.TIME:   // implicit in clarion, explicit in C#, leave it as it is                        
                                convToByte.Expression = oExprFrom;
                                break;
                            case EClarType.DECIMAL:
                                // DECIMAL uses CastDecimalToByte on its own instead of a C# cast.
                                newExpr = GetRTLSupportMethod("CastDecimalToByte", oExprFrom);
                                break;
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                                // ClaDecimal sources are put straight inside the Byte cast, so the
                                // emitted code relies on Clarion.ClaDecimal allowing an explicit
                                // conversion to Byte.
                                convToByte.Expression = oExprFrom;
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                // Strings, blobs and memos are parsed with CastStringToLong and
                                // the long result is narrowed, giving
                                // (System.Byte)CastStringToLong(s).
                                convToByte.Expression = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                                break;
                        }
                        // Cases that filled in the cast's expression leave newExpr null, so the
                        // prepared Byte cast becomes the result.
                        if (newExpr == null)
                            newExpr = convToByte;
                        break;             
                    }
                #endregion BYTE
                #region SBYTE
                case EClarType.SBYTE:
                    {
                        // Same rules as BYTE with System.SByte, Convert.ToSByte for enums and
                        // CastDecimalToSByte for DECIMAL. BYTE now sits among the plain-cast
                        // sources, so a BYTE b becomes (System.SByte)b.
                        CodeCastExpression convToSByte = new CodeCastExpression();
                        convToSByte.TargetType = new ClaCodeTypeReference("System.SByte");
                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                // BOOL via CastBoolToLong and char via its text, as for BYTE, each
                                // inside the SByte cast.
                                convToSByte.Expression = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                                break;
                            case EClarType.CHAR:
                                convToSByte.Expression = GetRTLSupportMethod("CastStringToLong", new CodeMethodInvokeExpression(oExprFrom, "ToString"));
                                break;
                            case EClarType.SBYTE:
                                newExpr = oExprFrom;
                                break;
                            case EClarType.ENUM:                                
                                newExpr = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToSByte", oExprFrom);
                                break;
                            case EClarType.BYTE:
                            case EClarType.SHORT:
                            case EClarType.USHORT:
                            case EClarType.SIGNED:
                            case EClarType.UNSIGNED:
                            case EClarType.LONG:
                            case EClarType.ULONG:
                            case EClarType.SREAL:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                            case EClarType.DATE:
                            case EClarType.TIME:   // implicit in clarion, explicit in C#, leave it as it is                        
                                convToSByte.Expression = oExprFrom;
                                break;
                            case EClarType.DECIMAL:
                                newExpr = GetRTLSupportMethod("CastDecimalToSByte", oExprFrom);
                                break;
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                                // ClaDecimal sources go straight into the SByte cast, as for BYTE.
                                convToSByte.Expression = oExprFrom;
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                // Text sources are parsed with CastStringToLong and narrowed to
                                // SByte.
                                convToSByte.Expression = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                                break;
                        }
                        if (newExpr == null)
                            newExpr = convToSByte;
                        break;                
                    }
                #endregion SBYTE
                #region SHORT
                case EClarType.SHORT:
                    {
                        // Same rules with System.Int16: enums use Convert.ToInt16, DECIMAL uses
                        // CastDecimalToShort, and only a SHORT source is passed through unchanged.
                        CodeCastExpression convToShort = new CodeCastExpression();
                        convToShort.TargetType = new ClaCodeTypeReference("System.Int16");

                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                // BOOL and char sources are turned into a number first, exactly as
                                // for BYTE, then cast to Int16.
                                convToShort.Expression = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                                break;
                            case EClarType.CHAR:
                                convToShort.Expression = GetRTLSupportMethod("CastStringToLong", new CodeMethodInvokeExpression(oExprFrom, "ToString"));
                                break;
                            case EClarType.SHORT:
                                newExpr = oExprFrom;
                                break;
                            case EClarType.ENUM:                                
                                newExpr = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToInt16", oExprFrom);
                                break;
                            case EClarType.BYTE:
                            case EClarType.SBYTE:
                            case EClarType.USHORT:
                            case EClarType.SIGNED:
                            case EClarType.UNSIGNED:
                            case EClarType.LONG:
                            case EClarType.ULONG:
                            case EClarType.SREAL:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                            case EClarType.DATE:
                            case EClarType.TIME:   // implicit in clarion, explicit in C#, leave it as it is                        
                                convToShort.Expression = oExprFrom;
                                break;
                            case EClarType.DECIMAL:
                                newExpr = GetRTLSupportMethod("CastDecimalToShort", oExprFrom);
                                break;
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                                // ClaDecimal sources go straight into the Int16 cast.
                                convToShort.Expression = oExprFrom;
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                // Text sources give (System.Int16)CastStringToLong(s).
                                convToShort.Expression = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                                break;
                        }
                        if (newExpr == null)
                            newExpr = convToShort;
                        break;        
                    }
                #endregion SHORT
                #region USHORT
                case EClarType.USHORT:
                    {
                        // Same rules with System.UInt16: enums use Convert.ToUInt16, DECIMAL uses
                        // CastDecimalToUShort, and a USHORT source passes through.
                        CodeCastExpression convToUShort = new CodeCastExpression();
                        convToUShort.TargetType = new ClaCodeTypeReference("System.UInt16");

                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                // BOOL and char are turned into a number first, then cast to
                                // UInt16.
                                convToUShort.Expression = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                                break;
                            case EClarType.CHAR:
                                convToUShort.Expression = GetRTLSupportMethod("CastStringToLong", new CodeMethodInvokeExpression(oExprFrom, "ToString"));
                                break;
                            case EClarType.USHORT:
                                newExpr = oExprFrom;
                                break;
                            case EClarType.ENUM:                                
                                newExpr = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToUInt16", oExprFrom);
                                break;
                            case EClarType.BYTE:
                            case EClarType.SBYTE:
                            case EClarType.SHORT:
                            case EClarType.SIGNED:
                            case EClarType.UNSIGNED:
                            case EClarType.LONG:
                            case EClarType.ULONG:
                            case EClarType.SREAL:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                            case EClarType.DATE:
                            case EClarType.TIME:   // implicit in clarion, explicit in C#, leave it as it is                        
                                convToUShort.Expression = oExprFrom;
                                break;
                            case EClarType.DECIMAL:
                                newExpr = GetRTLSupportMethod("CastDecimalToUShort", oExprFrom);
                                break;
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                                // ClaDecimal sources go straight into the UInt16 cast.
                                convToUShort.Expression = oExprFrom;
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                // Text sources give (System.UInt16)CastStringToLong(s).
                                convToUShort.Expression = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                                break;
                        }
                        if (newExpr == null)
                            newExpr = convToUShort;
                        break;
                    }
                #endregion USHORT
                #region SIGNED
                case EClarType.SIGNED:
                    {
                        // SIGNED targets use System.Int32; enums use Convert.ToInt32, DECIMAL uses
                        // CastDecimalToInt, and a SIGNED source passes through.
                        CodeCastExpression convToSigned = new CodeCastExpression();
                        convToSigned.TargetType = new ClaCodeTypeReference("System.Int32");

                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                // BOOL and char are made numbers first, then cast to Int32.
                                convToSigned.Expression = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                                break;
                            case EClarType.CHAR:
                                convToSigned.Expression = GetRTLSupportMethod("CastStringToLong", new CodeMethodInvokeExpression(oExprFrom, "ToString"));
                                break;
                            case EClarType.SIGNED:
                                newExpr = oExprFrom;
                                break;
                            case EClarType.ENUM:                                
                                newExpr = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToInt32", oExprFrom);
                                break;
                            case EClarType.BYTE:
                            case EClarType.SBYTE:
                            case EClarType.SHORT:
                            case EClarType.USHORT:
                            case EClarType.UNSIGNED:
                            case EClarType.LONG:
                            case EClarType.ULONG:
                            case EClarType.SREAL:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                            case EClarType.DATE:
                            case EClarType.TIME:   // implicit in clarion, explicit in C#, leave it as it is                        
                                convToSigned.Expression = oExprFrom;
                                break;
                            case EClarType.DECIMAL:
                                newExpr = GetRTLSupportMethod("CastDecimalToInt", oExprFrom);
                                break;
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                                // ClaDecimal sources go straight into the Int32 cast.
                                convToSigned.Expression = oExprFrom;
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                // Text sources give (System.Int32)CastStringToLong(s).
                                convToSigned.Expression = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                                break;
                        }
                        if (newExpr == null)
                            newExpr = convToSigned;
                        break;
                    }
                #endregion SIGNED
                #region ENUM
                case EClarType.ENUM:
                    {
                        // The same resolved element on both sides means the same enum declaration,
                        // so no conversion is needed; two different enum types still go through
                        // Int32 below.
                        if (typeTo.ResolvedElement == typeFrom.ResolvedElement)
                        {
                            return oExprFrom;
                        }

                        // The value is first built as an Int32 exactly as for a SIGNED target,
                        // except that CLADECIMAL and PDECIMAL sit among the plain-cast sources
                        // here, and it is then cast to the enum type after the switch.
                        CodeCastExpression convToSigned = new CodeCastExpression();
                        convToSigned.TargetType = new ClaCodeTypeReference("System.Int32");

                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                convToSigned.Expression = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                                break;
                            case EClarType.CHAR:
                                convToSigned.Expression = GetRTLSupportMethod("CastStringToLong", new CodeMethodInvokeExpression(oExprFrom, "ToString"));
                                break;
                            case EClarType.SIGNED:
                                // A SIGNED source is already an Int32 and is used as is before the
                                // enum cast.
                                newExpr = oExprFrom;
                                break;
                            case EClarType.ENUM:
                                // An enum of another type is turned into its number with
                                // Convert.ToInt32 and then cast to the target enum below.
                                newExpr = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToInt32", oExprFrom);
                                break;
                            case EClarType.BYTE:
                            case EClarType.SBYTE:
                            case EClarType.SHORT:
                            case EClarType.USHORT:
                            case EClarType.UNSIGNED:
                            case EClarType.LONG:
                            case EClarType.ULONG:
                            case EClarType.SREAL:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                            case EClarType.DATE:
                            case EClarType.TIME:   // implicit in clarion, explicit in C#, leave it as it is                        
                                convToSigned.Expression = oExprFrom;
                                break;
                            case EClarType.DECIMAL:
                                newExpr = GetRTLSupportMethod("CastDecimalToInt", oExprFrom);
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                // Text sources give (System.Int32)CastStringToLong(s) before the
                                // enum cast.
                                convToSigned.Expression = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                                break;
                        }

                        if (newExpr == null)
                            newExpr = convToSigned;

                        // The enum type is named by a generic parameter's bare name or by the
                        // declaration's full name; a resolved element that is neither yields null
                        // from the as cast, and reading FullName then throws.
                        string toClassRef;
                        if (typeTo.ResolvedElement is CASTGenericParam)
                        {
                            toClassRef = (typeTo.ResolvedElement as CASTGenericParam).Name;
                        }
                        else
                        {
                            toClassRef = (typeTo.ResolvedElement as CASTDeclaration).FullName;
                        }


                        // A System.Enum target is cast to Clarion.RTLSupport.ClaFictituousEnum
                        // instead, since a C# cast from Int32 to System.Enum itself does not
                        // compile. A LONG x thus becomes (ClaFictituousEnum)((System.Int32)x), and
                        // a concrete enum E gives (E)((System.Int32)x).
                        if (toClassRef.Equals("System.Enum", StringComparison.CurrentCultureIgnoreCase))
                        {
                            newExpr = new CodeCastExpression(new ClaCodeTypeReference("Clarion.RTLSupport.ClaFictituousEnum"), newExpr);
                        }
                        else
                        {
                            newExpr = new CodeCastExpression(new ClaCodeTypeReference(toClassRef), newExpr);
                        }
                        break;
                    }
                #endregion ENUM
                #region DATE
                case EClarType.DATE:                                            
                    {                    
                        // DATE and TIME targets compute an Int32 and then wrap it in a
                        // Clarion.ClaDate or Clarion.ClaTime constructor unless the source already
                        // has the target kind.
                        CodeCastExpression convToDate = new CodeCastExpression();
                        convToDate.TargetType = new ClaCodeTypeReference("System.Int32");

                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                // BOOL and char sources become numbers first and are cast to Int32
                                // inside the prepared cast.
                                convToDate.Expression = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                                break;
                            case EClarType.CHAR:
                                convToDate.Expression = GetRTLSupportMethod("CastStringToLong", new CodeMethodInvokeExpression(oExprFrom, "ToString"));
                                break;
                            case EClarType.BYTE:
                            case EClarType.SBYTE:
                            case EClarType.SHORT:
                            case EClarType.USHORT:
                            case EClarType.SIGNED:
                            case EClarType.DATE:
                            case EClarType.TIME:   // implicit in clarion, explicit in C#, leave it as it is                        
                                // Small integers, DATE and TIME are passed without the Int32 cast;
                                // the constructor below still wraps them whenever the source kind
                                // is not DATE.
                                newExpr = oExprFrom;
                                break;
                            case EClarType.ENUM:                                
                                newExpr = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToInt32", oExprFrom);
                                break;
                            case EClarType.UNSIGNED:
                            case EClarType.LONG:
                            case EClarType.ULONG:
                            case EClarType.SREAL:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                                // Wider or floating sources go inside the Int32 cast before the
                                // ClaDate wrap.
                                convToDate.Expression = oExprFrom;
                                break;
                            case EClarType.DECIMAL:
                                newExpr = GetRTLSupportMethod("CastDecimalToInt", oExprFrom);
                                break;
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                                // ClaDecimal sources also go inside the Int32 cast.
                                convToDate.Expression = oExprFrom;
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                // Text sources are parsed with CastStringToLong and narrowed to
                                // Int32.
                                convToDate.Expression = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                                break;
                        }
                        if (newExpr == null)
                            newExpr = convToDate;
                        // Wrapping happens whenever the two kinds differ: a SHORT x becomes new
                        // Clarion.ClaDate(x), a LONG x becomes new
                        // Clarion.ClaDate((System.Int32)x), and a TIME t becomes new
                        // Clarion.ClaDate(t). DATE to DATE returns x alone.
                        if (typeToInternalType != typeFromInternalType)
                        {
                            ClaCodeTypeReference dateType = new ClaCodeTypeReference("Clarion.ClaDate");
                            newExpr = new CodeObjectCreateExpression(dateType, newExpr);                            
                        }
                        break;
                    }
                #endregion DATE
                #region TIME
                case EClarType.TIME:
                    {
                        // Same rules as DATE, with Clarion.ClaTime as the wrapper; a DATE source
                        // is passed as is and then wrapped in a ClaTime.
                        CodeCastExpression convToTime = new CodeCastExpression();
                        convToTime.TargetType = new ClaCodeTypeReference("System.Int32");

                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                // BOOL and char are made numbers first, inside the Int32 cast.
                                convToTime.Expression = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                                break;
                            case EClarType.CHAR:
                                convToTime.Expression = GetRTLSupportMethod("CastStringToLong", new CodeMethodInvokeExpression(oExprFrom, "ToString"));
                                break;
                            case EClarType.BYTE:
                            case EClarType.SBYTE:
                            case EClarType.SHORT:
                            case EClarType.USHORT:
                            case EClarType.SIGNED:
                            case EClarType.DATE:
                            case EClarType.TIME:   // implicit in clarion, explicit in C#, leave it as it is                        
                                newExpr = oExprFrom;
                                break;
                            case EClarType.ENUM:
                                newExpr = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToInt32", oExprFrom);
                                break;
                            case EClarType.UNSIGNED:
                            case EClarType.LONG:
                            case EClarType.ULONG:
                            case EClarType.SREAL:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                                // Wider or floating sources go inside the Int32 cast before the
                                // ClaTime wrap.
                                convToTime.Expression = oExprFrom;
                                break;
                            case EClarType.DECIMAL:
                                newExpr = GetRTLSupportMethod("CastDecimalToInt", oExprFrom);
                                break;
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                                convToTime.Expression = oExprFrom;
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                // Text sources are parsed with CastStringToLong and narrowed to
                                // Int32.
                                convToTime.Expression = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                                break;
                        }
                        if (newExpr == null)
                            newExpr = convToTime;
                        // Wrapping happens whenever the kinds differ, so SHORT x gives new
                        // Clarion.ClaTime(x) and TIME to TIME returns x alone.
                        if (typeToInternalType != typeFromInternalType)
                        {
                            ClaCodeTypeReference timeType = new ClaCodeTypeReference("Clarion.ClaTime");
                            newExpr = new CodeObjectCreateExpression(timeType, newExpr);
                        }
                        break;
                    }
                #endregion TIME
                #region UNSIGNED
                case EClarType.UNSIGNED:
                    {
                        // UNSIGNED targets use System.UInt32; enums use Convert.ToUInt32, DECIMAL
                        // uses CastDecimalToUInt, and ClaDecimal sources sit among the plain-cast
                        // sources.
                        CodeCastExpression convToUnsigned = new CodeCastExpression();
                        convToUnsigned.TargetType = new ClaCodeTypeReference("System.UInt32");

                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                // BOOL and char are made numbers first, then cast to UInt32.
                                convToUnsigned.Expression = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                                break;
                            case EClarType.CHAR:
                                convToUnsigned.Expression = GetRTLSupportMethod("CastStringToLong", new CodeMethodInvokeExpression(oExprFrom, "ToString"));
                                break;
                            case EClarType.UNSIGNED:
                                newExpr = oExprFrom;
                                break;
                            case EClarType.ENUM:
                                newExpr = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToUInt32", oExprFrom);
                                break;
                            case EClarType.BYTE:
                            case EClarType.SBYTE:
                            case EClarType.SHORT:
                            case EClarType.USHORT:
                            case EClarType.SIGNED:
                            case EClarType.LONG:
                            case EClarType.ULONG:
                            case EClarType.SREAL:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                                convToUnsigned.Expression = oExprFrom;
                                break;
                            case EClarType.DATE:
                            case EClarType.TIME:   // implicit in clarion, explicit in C#, leave it as it is                        
                                // DATE and TIME take two casts, first to Int32 and then to UInt32,
                                // so a DATE d becomes (System.UInt32)(System.Int32)d.
                                convToUnsigned.Expression = new CodeCastExpression(new ClaCodeTypeReference("System.Int32"), oExprFrom);
                                break;
                            case EClarType.DECIMAL:
                                newExpr = GetRTLSupportMethod("CastDecimalToUInt", oExprFrom);
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                // Text sources give (System.UInt32)CastStringToLong(s).
                                convToUnsigned.Expression = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                                break;
                        }
                        if (newExpr == null)
                            newExpr = convToUnsigned;
                        break;
                    }
                #endregion UNSIGNED
                #region LONG
                case EClarType.LONG:
                    {                        
                        // LONG targets prepare no cast object; every listed branch sets newExpr
                        // directly, and numeric, ClaDecimal, DATE and TIME sources are cast to
                        // System.Int64.
                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                // BOOL uses CastBoolToLong alone and char its text through
                                // CastStringToLong, with no outer cast since both already give the
                                // LONG result.
                                newExpr = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                                break;
                            case EClarType.CHAR:
                                newExpr = GetRTLSupportMethod("CastStringToLong", new CodeMethodInvokeExpression(oExprFrom, "ToString"));
                                break;
                            case EClarType.LONG:
                                newExpr = oExprFrom;
                                break;
                            case EClarType.ENUM:
                                // An enum uses Convert.ToInt64.
                                newExpr = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToInt64", oExprFrom);
                                break;
                            case EClarType.BYTE:
                            case EClarType.SBYTE:
                            case EClarType.SHORT:
                            case EClarType.USHORT:
                            case EClarType.SIGNED:
                            case EClarType.UNSIGNED:
                            case EClarType.ULONG:
                            case EClarType.SREAL:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                            case EClarType.DATE:
                            case EClarType.TIME:   // implicit in clarion, explicit in C#, leave it as it is                        
                                // A SHORT x thus becomes (System.Int64)x and a DATE d becomes
                                // (System.Int64)d.
                                newExpr = new CodeCastExpression(new ClaCodeTypeReference("System.Int64"), oExprFrom);
                                break;
                            case EClarType.DECIMAL:
                                newExpr = GetRTLSupportMethod("CastDecimalToLong", oExprFrom);
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                // Text sources use CastStringToLong with no outer cast.
                                newExpr = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                                break;
                        }
                        break;
                    }
                #endregion LONG
                #region ULONG
                case EClarType.ULONG:
                    {
                        // ULONG targets use System.UInt64; enums use Convert.ToUInt64, DECIMAL
                        // uses CastDecimalToULong, and ClaDecimal sources go inside the cast.
                        CodeCastExpression convToULong = new CodeCastExpression();
                        convToULong.TargetType = new ClaCodeTypeReference("System.UInt64");

                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                // BOOL and char are made numbers first, then cast to UInt64.
                                convToULong.Expression = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                                break;
                            case EClarType.CHAR:
                                convToULong.Expression = GetRTLSupportMethod("CastStringToLong", new CodeMethodInvokeExpression(oExprFrom, "ToString"));
                                break;
                            case EClarType.ULONG:
                                newExpr = oExprFrom;
                                break;
                            case EClarType.ENUM:
                                newExpr = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToUInt64", oExprFrom);
                                break;
                            case EClarType.BYTE:
                            case EClarType.SBYTE:
                            case EClarType.SHORT:
                            case EClarType.USHORT:
                            case EClarType.SIGNED:
                            case EClarType.UNSIGNED:
                            case EClarType.LONG:
                            case EClarType.SREAL:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                                convToULong.Expression = oExprFrom;
                                break;
                            case EClarType.DATE:
                            case EClarType.TIME:   // implicit in clarion, explicit in C#, leave it as it is                        
                                // DATE and TIME take two casts, Int32 then UInt64, as for
                                // UNSIGNED.
                                convToULong.Expression = new CodeCastExpression(new ClaCodeTypeReference("System.Int32"), oExprFrom);
                                break;
                            case EClarType.DECIMAL:
                                newExpr = GetRTLSupportMethod("CastDecimalToULong", oExprFrom);
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                // Text sources are parsed with CastStringToClaDecimal and the
                                // result is cast to UInt64, giving
                                // (System.UInt64)CastStringToClaDecimal(s).
                                convToULong.Expression = GetRTLSupportMethod("CastStringToClaDecimal", oExprFrom);
                                break;
                        }
                        if (newExpr == null)
                            newExpr = convToULong;
                        break;
                    }
                #endregion ULONG
                #region SREAL
                case EClarType.SREAL:
                    {
                        // Every SREAL result is a cast to System.Single except the SREAL
                        // pass-through and the enum case, which uses Convert.ToSingle.
                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                // BOOL becomes (System.Single)CastBoolToLong(b) and char
                                // (System.Single)CastStringToLong(c.ToString()).
                                newExpr = new CodeCastExpression(new ClaCodeTypeReference("System.Single"), 
                                            GetRTLSupportMethod("CastBoolToLong", oExprFrom));
                                break;
                            case EClarType.CHAR:
                                newExpr = new CodeCastExpression(new ClaCodeTypeReference("System.Single"),
                                            GetRTLSupportMethod("CastStringToLong", new CodeMethodInvokeExpression(oExprFrom, "ToString")));
                                break;
                            case EClarType.SREAL:
                                newExpr = oExprFrom;
                                break;
                            case EClarType.ENUM:
                                newExpr = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToSingle", oExprFrom);
                                break;
                            case EClarType.BYTE:
                            case EClarType.SBYTE:
                            case EClarType.SHORT:
                            case EClarType.USHORT:
                            case EClarType.SIGNED:
                            case EClarType.UNSIGNED:
                            case EClarType.LONG:
                            case EClarType.ULONG:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                            case EClarType.DECIMAL:
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                            case EClarType.DATE:
                            case EClarType.TIME:   // implicit in clarion, explicit in C#, leave it as it is                                                    
                                // Wider reals, decimals, integers, DATE and TIME are all narrowed
                                // or widened by the same Single cast.
                                newExpr = new CodeCastExpression(new ClaCodeTypeReference("System.Single"), oExprFrom);
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                // Text is read as a real and then narrowed, giving
                                // (System.Single)CastStringToReal(s).
                                newExpr = new CodeCastExpression(new ClaCodeTypeReference("System.Single"), GetRTLSupportMethod("CastStringToReal", oExprFrom));
                                break;
                        }
                        break;
                    }
                #endregion SREAL
                #region REAL
                case EClarType.REAL:
                case EClarType.BFLOAT4:
                case EClarType.BFLOAT8:
                    {
                        // REAL, BFLOAT4 and BFLOAT8 targets share one double conversion, and any
                        // of those three as source passes through unchanged.
                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                // BOOL becomes (System.Double)CastBoolToLong(b) and char
                                // (System.Double)CastStringToLong(c.ToString()).
                                newExpr = new CodeCastExpression(new ClaCodeTypeReference("System.Double"),
                                            GetRTLSupportMethod("CastBoolToLong", oExprFrom));
                                break;
                            case EClarType.CHAR:
                                newExpr = new CodeCastExpression(new ClaCodeTypeReference("System.Double"),
                                            GetRTLSupportMethod("CastStringToLong", new CodeMethodInvokeExpression(oExprFrom, "ToString")));
                                break;
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                                newExpr = oExprFrom;
                                break;
                            case EClarType.ENUM:
                                newExpr = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToDouble", oExprFrom);
                                break;
                            case EClarType.BYTE:
                            case EClarType.SBYTE:
                            case EClarType.SHORT:
                            case EClarType.USHORT:
                            case EClarType.SIGNED:
                            case EClarType.UNSIGNED:
                            case EClarType.LONG:
                            case EClarType.ULONG:
                            case EClarType.SREAL:
                            case EClarType.DECIMAL:
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                            case EClarType.DATE:
                            case EClarType.TIME:   // implicit in clarion, explicit in C#, leave it as it is                                                    
                                // All other numeric kinds, DATE and TIME get a plain cast to
                                // System.Double.
                                newExpr = new CodeCastExpression(new ClaCodeTypeReference("System.Double"), oExprFrom);
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                // A string source uses CastStringToReal with no outer cast.
                                newExpr = GetRTLSupportMethod("CastStringToReal", oExprFrom);
                                break;
                        }
                        break;
                    }
                #endregion REAL
                #region DECIMAL
                case EClarType.DECIMAL:
                    {
                        // DECIMAL targets use System.Decimal; the pass-through is only for a
                        // DECIMAL source.
                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                newExpr = new CodeCastExpression(new ClaCodeTypeReference("System.Decimal"), 
                                            GetRTLSupportMethod("CastBoolToLong", oExprFrom));
                                break;
                            case EClarType.CHAR:
                                // A char is read as text through CastStringToDecimal, with no
                                // outer cast.
                                newExpr = GetRTLSupportMethod("CastStringToDecimal", 
                                            new CodeMethodInvokeExpression(oExprFrom, "ToString"));
                                break;
                            case EClarType.DECIMAL:
                                newExpr = oExprFrom;
                                break;
                            case EClarType.ENUM:
                                // An enum uses Convert.ToDecimal.
                                newExpr = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToDecimal", oExprFrom);
                                break;
                            case EClarType.BYTE:
                            case EClarType.SBYTE:
                            case EClarType.SHORT:
                            case EClarType.USHORT:
                            case EClarType.SIGNED:
                            case EClarType.UNSIGNED:
                            case EClarType.LONG:
                            case EClarType.ULONG:
                            case EClarType.SREAL:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                                // Numeric and ClaDecimal sources get a plain cast to
                                // System.Decimal.
                                newExpr = new CodeCastExpression(new ClaCodeTypeReference("System.Decimal"), oExprFrom);
                                break;
                            case EClarType.DATE:
                            case EClarType.TIME:   // implicit in clarion, explicit in C#, leave it as it is                        
                                // DATE and TIME are cast to Int32 first, giving
                                // (System.Decimal)(System.Int32)d.
                                newExpr = new CodeCastExpression(new ClaCodeTypeReference("System.Decimal"),
                                            new CodeCastExpression(new ClaCodeTypeReference("System.Int32"), oExprFrom));
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.GROUP:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                // Text sources are parsed with CastStringToDecimal.
                                newExpr = GetRTLSupportMethod("CastStringToDecimal", oExprFrom);
                                break;
                        }
                        break;
                    }
                #endregion DECIMAL
                #region CLADECIMAL
                case EClarType.CLADECIMAL:
                case EClarType.PDECIMAL:
                    {
                        // claDecEnum names the EDecimalKind for the target kind, so CLADECIMAL and
                        // PDECIMAL targets share all the rules below and differ only in this
                        // argument.
                        CodeFieldReferenceExpression claDecEnum = new CodeFieldReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.ClaDecimal.EDecimalKind"),
                                                GetClaDecKind(typeToInternalType).ToString());
                        
                        switch (typeFromInternalType) // from
                        {
                            case EClarType.BOOL:
                                {
                                    // BOOL builds new Clarion.ClaDecimal(-1, -1,
                                    // CastBoolToLong(b), kind); each constructor call in this case
                                    // passes the same two -1 literals first, then the value, then
                                    // the kind.
                                    CodeObjectCreateExpression objCreate = new CodeObjectCreateExpression();
                                    objCreate.CreateType = new ClaCodeTypeReference("Clarion.ClaDecimal");
                                    objCreate.Parameters.Add(new CodePrimitiveExpression(-1));
                                    objCreate.Parameters.Add(new CodePrimitiveExpression(-1));
                                    objCreate.Parameters.Add(GetRTLSupportMethod("CastBoolToLong", oExprFrom));
                                    objCreate.Parameters.Add(claDecEnum);
                                    newExpr = objCreate; 
                                    break;
                                }
                            case EClarType.CHAR:
                                {
                                    CodeMethodInvokeExpression methodInv = new CodeMethodInvokeExpression();
                                    methodInv.Method = new CodeMethodReferenceExpression(oExprFrom, "ToString");
                                    // A char is read as text through CastStringToClaDecimal with
                                    // the kind, giving CastStringToClaDecimal(c.ToString(), kind).
                                    newExpr = GetRTLSupportMethod("CastStringToClaDecimal", methodInv, claDecEnum);
                                    break;
                                }
                            case EClarType.BYTE:
                            case EClarType.SBYTE:
                            case EClarType.SHORT:
                            case EClarType.USHORT:
                            case EClarType.SIGNED:
                            case EClarType.UNSIGNED:
                            case EClarType.LONG:
                            case EClarType.ULONG:
                            case EClarType.SREAL:
                            case EClarType.REAL:
                            case EClarType.BFLOAT4:
                            case EClarType.BFLOAT8:
                            case EClarType.DECIMAL:
                                {
                                    // Numeric and DECIMAL sources go into the ClaDecimal
                                    // constructor as they are, so a LONG x becomes new
                                    // Clarion.ClaDecimal(-1, -1, x, kind).
                                    CodeObjectCreateExpression objCreate = new CodeObjectCreateExpression();
                                    objCreate.CreateType = new ClaCodeTypeReference("Clarion.ClaDecimal");
                                    objCreate.Parameters.Add(new CodePrimitiveExpression(-1));
                                    objCreate.Parameters.Add(new CodePrimitiveExpression(-1));
                                    objCreate.Parameters.Add(oExprFrom);
                                    objCreate.Parameters.Add(claDecEnum);
                                    newExpr = objCreate;
                                    break;
                                }
                            case EClarType.DATE:
                            case EClarType.TIME:
                            case EClarType.ENUM:
                                {
                                    // implicit in clarion, explicit in C#, leave it as it is
                                    CodeObjectCreateExpression objCreate = new CodeObjectCreateExpression();
                                    objCreate.CreateType = new ClaCodeTypeReference("Clarion.ClaDecimal");
                                    objCreate.Parameters.Add(new CodePrimitiveExpression(-1));
                                    objCreate.Parameters.Add(new CodePrimitiveExpression(-1));
                                    // An enum is passed as Convert.ToInt32(e), while DATE and TIME
                                    // are cast to Int32 before going into the constructor.
                                    if (typeFromInternalType == EClarType.ENUM)
                                        objCreate.Parameters.Add(new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToInt32", oExprFrom));
                                    else
                                        objCreate.Parameters.Add(new CodeCastExpression(new ClaCodeTypeReference("System.Int32"), oExprFrom));
                                    objCreate.Parameters.Add(claDecEnum);
                                    newExpr = objCreate;
                                    break;
                                }
                            case EClarType.CLADECIMAL:
                            case EClarType.PDECIMAL:
                                // The same decimal kind passes through; a CLADECIMAL going to
                                // PDECIMAL, or back, is rebuilt by the constructor with the target
                                // kind.
                                if (typeFromInternalType == typeToInternalType)
                                {
                                    newExpr = oExprFrom;
                                }
                                else
                                {
                                    CodeObjectCreateExpression objCreate = new CodeObjectCreateExpression();
                                    objCreate.CreateType = new ClaCodeTypeReference("Clarion.ClaDecimal");
                                    objCreate.Parameters.Add(new CodePrimitiveExpression(-1));
                                    objCreate.Parameters.Add(new CodePrimitiveExpression(-1));
                                    objCreate.Parameters.Add(oExprFrom);
                                    objCreate.Parameters.Add(claDecEnum);
                                    newExpr = objCreate;
                                }
                                break;
                            case EClarType.STRING:
                            case EClarType.CLASTRING:
                            case EClarType.ASTRING:
                            case EClarType.CSTRING:
                            case EClarType.PSTRING:
                            case EClarType.BLOB:
                            case EClarType.MEMO:
                                // Text sources use CastStringToClaDecimal with the target kind.
                                newExpr = GetRTLSupportMethod("CastStringToClaDecimal", oExprFrom, claDecEnum);
                                break;
                        }
                        break;
                    }
                #endregion CLADECIMAL
                #region STRING
                case EClarType.STRING:
                    {
                        // System string target: NULL and STRING pass through, and Clarion strings,
                        // blobs and memos get a C# cast to System.String.
                        if (typeFromInternalType == EClarType.NULL ||
                            typeFromInternalType == EClarType.STRING)
                        {
                            newExpr = oExprFrom;
                        }
                        else if (IsClaStr(typeFromInternalType) || IsBlobOrMemo(typeFromInternalType))
                        {
                            newExpr = new CodeCastExpression(new ClaCodeTypeReference("System.String"), oExprFrom);
                        }
                        else if (typeFromInternalType == EClarType.BOOL)
                        {
                            // BOOL uses CastBoolToString.
                            newExpr = GetRTLSupportMethod("CastBoolToString", oExprFrom);
                        }
                        else if (typeFromInternalType == EClarType.ENUM)
                        {
                            // An enum is written as its number, Convert.ToInt32(e).ToString(), not
                            // as the member name.
                            newExpr = new CodeMethodInvokeExpression(new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToInt32", oExprFrom), "ToString");
                        }
                        else
                        {
                            CodeMethodInvokeExpression toString = new CodeMethodInvokeExpression();
                            CodeExpression localOExprFrom = oExprFrom;
                            // A reference source, and a floating or decimal one (a local that a
                            // REPORT or WINDOW uses is held in its wrapper, which has no
                            // ToString(culture)), is cast to its system type before ToString, so
                            // the value is formatted rather than the reference.
                            if (typeFrom.IsReference || IsBaseReal(typeFromInternalType) || typeFromInternalType == EClarType.DECIMAL)
                            {
                                localOExprFrom = new CodeCastExpression(new ClaCodeTypeReference(GetSysTypeByClaType(typeFrom.InternalType)),
                                    localOExprFrom);
                            }

                            toString.Method = new CodeMethodReferenceExpression(localOExprFrom, "ToString");
                            // Floating and decimal sources pass GetClaCulture() to ToString, so
                            // the number is written with that culture rather than the thread's
                            // current one; a REAL x becomes a cast of x to its system type, then
                            // ToString(culture).
                            if (typeFromInternalType == EClarType.REAL ||
                                typeFromInternalType == EClarType.BFLOAT4 ||
                                typeFromInternalType == EClarType.BFLOAT8 ||
                                typeFromInternalType == EClarType.SREAL ||
                                typeFromInternalType == EClarType.DECIMAL)
                            {
                                toString.Parameters.Add(GetClaCulture());
                            }
                            newExpr = toString;
                        }
                        break;
                    }
                #endregion STRING
                #region CLASTRING
                case EClarType.CLASTRING:
                case EClarType.ASTRING:
                case EClarType.CSTRING:
                case EClarType.PSTRING:
                    {
                        // clastrEnum names the target's EStringKind and is the second argument of
                        // every new Clarion.ClaString built in this case.
                        CodeFieldReferenceExpression clastrEnum = new CodeFieldReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.ClaString.EStringKind"),
                                                            GetClaStrKind(typeToInternalType).ToString());

                        if (typeTo.Picture != null && !ClaString.IsStringPicture("@" + typeTo.Picture) &&
                            typeFrom.Picture != null && !ClaString.IsStringPicture("@" + typeFrom.Picture)) // first convert then format
                        {
                            // Both sides have non-string pictures: the source text, already
                            // deformatted above, is read as a real and formatted with the target
                            // picture. For target picture T this gives new
                            // ClaString(ClaString.Format(CastStringToReal(ClaString.Deformat(x,
                            // "@S")), "@T"), kind) with S the source picture.
                            CodeMethodInvokeExpression convFormat = new CodeMethodInvokeExpression();
                            convFormat.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.ClaString"), "Format");
                            convFormat.Parameters.Add(GetRTLSupportMethod("CastStringToReal", oExprFrom));
                            convFormat.Parameters.Add(new CodePrimitiveExpression("@" + typeTo.Picture));
                            CodeObjectCreateExpression convToClaString = new CodeObjectCreateExpression();
                            convToClaString.CreateType = new ClaCodeTypeReference("Clarion.ClaString");
                            convToClaString.Parameters.Add(convFormat);
                            convToClaString.Parameters.Add(clastrEnum);
                            newExpr = convToClaString;
                            break;
                        }
                        else if (IsClaStr(typeFromInternalType) && typeFromInternalType == typeToInternalType ||
                                 IsBlobOrMemo(typeFromInternalType))
                        {
                            newExpr = oExprFrom;
                        }
                        else if (IsClaStr(typeFromInternalType) ||
                            typeFromInternalType == EClarType.NULL ||
                            typeFromInternalType == EClarType.STRING)
                        {
                            // Other Clarion string kinds, NULL and STRING are wrapped in new
                            // ClaString(x, kind), which changes the kind, so a CSTRING going to a
                            // PSTRING is rebuilt rather than passed.
                            CodeObjectCreateExpression objCreate = new CodeObjectCreateExpression();
                            objCreate.CreateType = new ClaCodeTypeReference("Clarion.ClaString");
                            objCreate.Parameters.Add(oExprFrom);
                            objCreate.Parameters.Add(clastrEnum);
                            newExpr = objCreate;
                        }
                        else if (typeTo.Picture != null && !ClaString.IsStringPicture("@" + typeTo.Picture))
                        {
                            // format expression
                            CodeMethodInvokeExpression formatMethod = new CodeMethodInvokeExpression();
                            formatMethod.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.ClaString"), "Format");

                            if (typeFromInternalType == EClarType.BOOL)
                            {
                                // BOOL is turned into its number first.
                                oExprFrom = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                            }
                            else if (typeFromInternalType == EClarType.CHAR)
                            {
                                // A char is read as its text and parsed to a number; a reference
                                // char is cast to its system type first so ToString formats the
                                // value rather than the reference.
                                CodeMethodInvokeExpression methodInv = new CodeMethodInvokeExpression();
                                CodeExpression localOExprFrom = oExprFrom;
                                if (typeFrom.IsReference)
                                {
                                    localOExprFrom = new CodeCastExpression(new ClaCodeTypeReference(GetSysTypeByClaType(typeFrom.InternalType)),
                                        localOExprFrom);
                                }
                                methodInv.Method = new CodeMethodReferenceExpression(localOExprFrom, "ToString");
                                oExprFrom = GetRTLSupportMethod("CastStringToLong", methodInv);
                            }

                            // Values IsBaseReal rejects, including the BOOL and CHAR results just
                            // built, are cast to System.Double for Format. A LONG x with target
                            // picture T thus becomes new
                            // ClaString(ClaString.Format((System.Double)x, "@T"), kind).
                            if (!IsBaseReal(typeFromInternalType))
                            {
                                oExprFrom = new CodeCastExpression(new ClaCodeTypeReference("System.Double"), oExprFrom);
                            }
                            formatMethod.Parameters.Add(oExprFrom);
                            formatMethod.Parameters.Add(new CodePrimitiveExpression("@" + typeTo.Picture));

                            // convert to cla string
                            CodeObjectCreateExpression objCreate = new CodeObjectCreateExpression();
                            objCreate.CreateType = new ClaCodeTypeReference("Clarion.ClaString");
                            objCreate.Parameters.Add(formatMethod);
                            objCreate.Parameters.Add(clastrEnum);
                            newExpr = objCreate;
                        }
                        else if (typeFromInternalType == EClarType.BOOL)
                        {
                            // BOOL without a picture uses CastBoolToClaString with the target
                            // kind.
                            newExpr = GetRTLSupportMethod("CastBoolToClaString", oExprFrom, clastrEnum);
                        }
                        else
                        {
                            CodeMethodInvokeExpression toString = new CodeMethodInvokeExpression();

                            if (typeFromInternalType == EClarType.ENUM)
                            {
                                // An enum is written as its number through Convert.ToInt32 before
                                // ToString.
                                toString.Method = new CodeMethodReferenceExpression(new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToInt32", oExprFrom), "ToString");
                            }
                            else
                            {
                                CodeExpression localOExprFrom = oExprFrom;
                                // A floating or decimal source is cast too: a local that a REPORT
                                // or WINDOW uses is held in its wrapper, which has no ToString(culture).
                                if (typeFrom.IsReference || IsBaseReal(typeFromInternalType) || typeFromInternalType == EClarType.DECIMAL)
                                {
                                    localOExprFrom = new CodeCastExpression(new ClaCodeTypeReference(GetSysTypeByClaType(typeFrom.InternalType)),
                                        localOExprFrom);
                                }
                                toString.Method = new CodeMethodReferenceExpression(localOExprFrom, "ToString");
                            }

                            if (typeFromInternalType == EClarType.REAL ||
                                typeFromInternalType == EClarType.BFLOAT4 ||
                                typeFromInternalType == EClarType.BFLOAT8 ||
                                typeFromInternalType == EClarType.SREAL ||
                                typeFromInternalType == EClarType.DECIMAL) // use clarion culture definition
                            {
                                // The culture argument makes floating and decimal text follow
                                // GetClaCulture(); the resulting text is then wrapped with the
                                // target kind.
                                toString.Parameters.Add(GetClaCulture());                                
                            }
                            // convert to cla string
                            CodeObjectCreateExpression objCreate = new CodeObjectCreateExpression();
                            objCreate.CreateType = new ClaCodeTypeReference("Clarion.ClaString");
                            objCreate.Parameters.Add(toString);
                            objCreate.Parameters.Add(clastrEnum);
                            newExpr = objCreate;
                        }
                        break;
                    }
                #endregion CLASTRING
                #region BLOB
                case EClarType.BLOB:
                case EClarType.MEMO:
                    {
                        // BLOB and MEMO targets follow the CLASTRING rules without pictures, and
                        // every ClaString constructor here gets only the value, with no string
                        // kind argument.
                        if (IsClaStr(typeFromInternalType) || IsBlobOrMemo(typeFromInternalType))
                        {
                            newExpr = oExprFrom;
                        }
                        else if (typeFromInternalType == EClarType.NULL ||
                            typeFromInternalType == EClarType.STRING)
                        {
                            // NULL and STRING are wrapped as new Clarion.ClaString(x).
                            CodeObjectCreateExpression objCreate = new CodeObjectCreateExpression();
                            objCreate.CreateType = new ClaCodeTypeReference("Clarion.ClaString");
                            objCreate.Parameters.Add(oExprFrom);
                            newExpr = objCreate;
                        }
                        else if (typeFromInternalType == EClarType.BOOL)
                        {
                            // BOOL uses CastBoolToClaString without a kind.
                            newExpr = GetRTLSupportMethod("CastBoolToClaString", oExprFrom);
                        }
                        else
                        {
                            CodeMethodInvokeExpression toString = new CodeMethodInvokeExpression();
                            if (typeFromInternalType == EClarType.ENUM)
                            {
                                // An enum is written as its number.
                                toString.Method = new CodeMethodReferenceExpression(new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToInt32", oExprFrom), "ToString");
                            }
                            else
                            {
                                CodeExpression localOExprFrom = oExprFrom;
                                // A floating or decimal source is cast too, as for a STRING target.
                                if (typeFrom.IsReference || IsBaseReal(typeFromInternalType) || typeFromInternalType == EClarType.DECIMAL)
                                {
                                    localOExprFrom = new CodeCastExpression(new ClaCodeTypeReference(GetSysTypeByClaType(typeFrom.InternalType)),
                                        localOExprFrom);
                                }
                                toString.Method = new CodeMethodReferenceExpression(localOExprFrom, "ToString");
                            }

                            if (typeFromInternalType == EClarType.REAL ||
                                typeFromInternalType == EClarType.BFLOAT4 ||
                                typeFromInternalType == EClarType.BFLOAT8 ||
                                typeFromInternalType == EClarType.SREAL ||
                                typeFromInternalType == EClarType.DECIMAL) // use clarion culture definition
                            {
                                // Floating and decimal sources use GetClaCulture() for ToString,
                                // as for the string targets.
                                toString.Parameters.Add(GetClaCulture());
                            }
                            // convert to cla string
                            CodeObjectCreateExpression objCreate = new CodeObjectCreateExpression();
                            objCreate.CreateType = new ClaCodeTypeReference("Clarion.ClaString");
                            objCreate.Parameters.Add(toString);
                            newExpr = objCreate;
                        }                        
                        break;
                    }
                #endregion BLOB
                #region GROUP
                case EClarType.GROUP:
                    {
                        // CAST TO GROUP
                        if (IsClaStr(typeFromInternalType) || IsBlobOrMemo(typeFromInternalType))
                        {
                            // Every source is first made into a Clarion string: string-like
                            // sources as they are, NULL and STRING wrapped, BOOL via
                            // CastBoolToClaString with the CLASTRING kind, and anything else via
                            // ToString. Only reference sources are cast before ToString here,
                            // unlike the STRING and CLASTRING targets.
                            newExpr = oExprFrom;
                        }
                        else if (typeFromInternalType == EClarType.NULL ||
                            typeFromInternalType == EClarType.STRING)
                        {
                            CodeObjectCreateExpression objCreate = new CodeObjectCreateExpression();
                            objCreate.CreateType = new ClaCodeTypeReference("Clarion.ClaString");
                            objCreate.Parameters.Add(oExprFrom);
                            newExpr = objCreate;
                        }
                        else if (typeFromInternalType == EClarType.BOOL)
                        {
                            CodeFieldReferenceExpression claStrEnum = new CodeFieldReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.ClaString.EStringKind"),
                                            GetClaStrKind(EClarType.CLASTRING).ToString());
                            newExpr = GetRTLSupportMethod("CastBoolToClaString", oExprFrom, claStrEnum);
                        }
                        else
                        {
                            CodeMethodInvokeExpression toString = new CodeMethodInvokeExpression();
                            if (typeFromInternalType == EClarType.ENUM)
                            {
                                // An enum is written as its number.
                                toString.Method = new CodeMethodReferenceExpression(new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Convert"), "ToInt32", oExprFrom), "ToString");
                            }
                            else
                            {
                                CodeExpression localOExprFrom = oExprFrom;
                                if (typeFrom.IsReference)
                                {
                                    localOExprFrom = new CodeCastExpression(new ClaCodeTypeReference(GetSysTypeByClaType(typeFrom.InternalType)),
                                        localOExprFrom);
                                }
                                toString.Method = new CodeMethodReferenceExpression(localOExprFrom, "ToString");
                            }
                            
                            if (typeFromInternalType == EClarType.REAL ||
                                typeFromInternalType == EClarType.BFLOAT4 ||
                                typeFromInternalType == EClarType.BFLOAT8 ||
                                typeFromInternalType == EClarType.SREAL ||
                                typeFromInternalType == EClarType.DECIMAL)// use clarion culture definition
                                                                           
                            {
                                // Floating and decimal sources pass GetClaCulture() so the text
                                // follows that culture.
                                toString.Parameters.Add(GetClaCulture());
                            }
                            // convert to cla string
                            CodeObjectCreateExpression objCreate = new CodeObjectCreateExpression();
                            objCreate.CreateType = new ClaCodeTypeReference("Clarion.ClaString");
                            objCreate.Parameters.Add(toString);
                            newExpr = objCreate;
                        }

                        // convert to group
                        if (typeFromInternalType != EClarType.NULL)
                        {
                            CodeMethodInvokeExpression castClaStringToCGroup = new CodeMethodInvokeExpression();
                            castClaStringToCGroup.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.RTLGroupSupport"), "CastClarion_ClaStringToClarion_CGroup");
                            string groupType;

                            // The group type comes from a queue declaration's inner group, a
                            // group's full name, a generic parameter's name, or a class's full
                            // name; any other element reaches the last branch and throws on
                            // FullName.
                            if (typeTo.ResolvedElement is CASTQueueDecl)
                            {
                                groupType = (typeTo.ResolvedElement as CASTQueueDecl).GetInnerGroup().FullName;
                            }
                            else if (typeTo.ResolvedElement is CASTGroupDecl)
                            {
                                groupType = (typeTo.ResolvedElement as CASTGroupDecl).FullName;
                            }
                            else if (typeTo.ResolvedElement is CASTGenericParam)
                            {
                                groupType = (typeTo.ResolvedElement as CASTGenericParam).Name;
                            }
                            else
                            {
                                groupType = (typeTo.ResolvedElement as CASTClassDecl).FullName;
                            }

                            // The base Clarion.CGroup is replaced by Clarion.BufferGroup for both
                            // the created instance and the outer cast.
                            if (groupType == "Clarion.CGroup")
                            {
                                groupType = "Clarion.BufferGroup";
                            }

                            CodeTypeReference groupTypeRef;
                            // Generic parameters and names without a dot get a plain
                            // CodeTypeReference, while dotted names use ClaCodeTypeReference; a
                            // group named G with no namespace thus gives new
                            // CodeTypeReference("G").
                            if (typeTo.ResolvedElement is CASTGenericParam)
                            {
                                groupTypeRef = new CodeTypeReference(groupType);
                            }
                            else if (groupType.IndexOf('.') == -1)
                            {
                                groupTypeRef = new CodeTypeReference(groupType);
                            }
                            else
                            {
                                groupTypeRef = new ClaCodeTypeReference(groupType);
                            }
                            castClaStringToCGroup.Parameters.Add(new CodeObjectCreateExpression(groupTypeRef));
                            castClaStringToCGroup.Parameters.Add(newExpr);
                            // The result is
                            // (G)RTLGroupSupport.CastClarion_ClaStringToClarion_CGroup(new G(),
                            // s), with the fresh group first and the string built above second.
                            newExpr = new CodeCastExpression(groupTypeRef, castClaStringToCGroup);
                        }
                        break;
                    }
                #endregion GROUP
            }

            // Every target case ends here; a target kind with no case in the switch leaves newExpr
            // null, and null is then returned.
            return newExpr;
        }
    }
}
