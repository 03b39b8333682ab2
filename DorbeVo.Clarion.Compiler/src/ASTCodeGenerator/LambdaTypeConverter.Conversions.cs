/*
 * Emits CodeDom code that, when the generated program runs, builds an expression-tree conversion
 * between two Clarion types. Nodes come from CASTLambdaConverter.GetExprFactoryMethod, named after
 * an Expression factory such as Convert, Call, Property, Constant or New. Calls into runtime
 * support methods come from GetRTLSupportMethod. ConvertExpr calls itself for nullable types, so
 * one request can emit a nested chain, such as an unwrap followed by a numeric conversion. After
 * the wrapper steps, a switch on the target kind leads into an inner switch on the source kind,
 * and the chosen branch passes the expression through or wraps it again.
 */
using ClarionCompiler.AST;
using System;
using System.Collections.Generic;
using System.CodeDom;
using ClarionCompiler.ASTCodeGenerator;

namespace ClarionCompiler.ASTCodeGenerator
{
    internal partial class LambdaTypeConverter
    {
        /// <summary>
        /// Builds a CodeDom description of a LINQ expression-tree node that converts oExprFrom from
        /// typeFrom to typeTo. bValueAssign marks a value assignment rather than a cast or
        /// reference use; it decides whether a queue keeps its reference and how CHAR and string
        /// sources become BOOL. Steps run in a fixed order: nullable unwrapping, queue to group,
        /// group to string, ANY unwrapping, object targets, object sources, class types, then the
        /// per-type switch. Each step rewrites oExprFrom and ef, so later steps see the narrowed
        /// source.
        /// </summary>
        internal static CASTLambdaConverter.ICodeLinqExpression ConvertExpr(CASTType typeTo, CASTType typeFrom, CASTLambdaConverter.ICodeLinqExpression oExprFrom, bool bValueAssign)
        {
            // Queues are excluded from the direct-cast shortcut even when a cast exists. A queue
            // must first be reduced to its record buffer below, and a plain Convert would skip
            // that.
            if (TypeConverter.HasDirectCast(typeFrom, typeTo) && typeFrom.InternalType != EClarType.QUEUE && typeTo.InternalType != EClarType.QUEUE)
                return CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression, new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(typeTo)));

            // et and ef start as the declared kinds, but they are only working copies. Later steps
            // overwrite them: queue becomes GROUP, group becomes CLASTRING, and ANY becomes
            // OBJECT. typeTo and typeFrom keep describing the declared types the whole time. A
            // test that reads typeFrom.InternalType or typeTo.InternalType can therefore disagree
            // with a test on ef or et. When changing a condition below, check which of the two it
            // is meant to use.
            EClarType et = typeTo.InternalType;
            EClarType ef = typeFrom.InternalType;
            // Both flags are read from the declared types before anything is rewritten. The
            // nullable-target block and the nullable-source block each end in a return. All the
            // code after them therefore only ever handles pairs where neither side is nullable,
            // and none of the later steps needs to test for nullable types again.
            bool bNullableTargetType = TypeConverter.IsNullableType(typeTo);
            bool bNullableSourceType = TypeConverter.IsNullableType(typeFrom);
            
            if (bNullableTargetType)
            {
                // typeToOrg is the type inside the nullable target. It is compared with the source
                // by signature, and it is the middle step of the two-call chain at the end of this
                // block: the value is first converted to typeToOrg and then wrapped into the
                // nullable target.
                CASTType typeToOrg = TypeConverter.GetInternalNullableType(typeTo);

                if (bNullableSourceType)
                {
                    CASTType typeFromOrg = TypeConverter.GetInternalNullableType(typeFrom);

                    // Signatures are compared ignoring case under the current culture. When both
                    // nullable types wrap the same inner type, the source already has the target's
                    // shape. It is returned with no node added, so no ConvertNullableToNullable
                    // call is emitted for such a pair.
                    if (typeToOrg.GetSignature().Equals(typeFromOrg.GetSignature(), StringComparison.CurrentCultureIgnoreCase))
                        return oExprFrom;

                    // The inner types differ, so the runtime helper does the conversion. The call
                    // is built first with a Constant argument, and that argument is then swapped
                    // for a type array.
                    CASTLambdaConverter.CodeLinqExpression ret = GetRTLSupportMethod("ConvertNullableToNullable",
                        oExprFrom, CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(TypeConverter.GetSysTypeByClaType(typeToOrg.InternalType))));
                    CodeArrayCreateExpression arrType = new CodeArrayCreateExpression(new ClaCodeTypeReference("System.Type"));

                    arrType.Initializers.Add(new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(typeToOrg)));
                    arrType.Initializers.Add(new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(typeFromOrg)));
                    // Replaces the argument at position 2 with a typeof array in the order target
                    // inner type, then source inner type. This order must match what
                    // ConvertNullableToNullable reads.
                    ret.Parameters.RemoveAt(2);
                    ret.Parameters.Insert(2, arrType);

                    return ret;
                }
                else if (typeFrom.InternalType == EClarType.NULL)
                    return oExprFrom;

                // oExprResult carries the value between the two steps. Take a LONG source and a
                // nullable REAL target. The first step converts the LONG to REAL, either through
                // the direct cast at the top of the nested call or through the REAL case of the
                // per-kind switch. The second step then wraps that REAL into the nullable target
                // type. bValueAssign is handed on unchanged to both calls.
                CASTLambdaConverter.ICodeLinqExpression oExprResult; 

                // Converts to the inner type first, then wraps the result into the nullable target
                // with the second call. When the signatures already match, only the wrapping step
                // runs.
                if (typeToOrg.GetSignature().Equals(typeFrom.GetSignature(), StringComparison.CurrentCultureIgnoreCase))
                    oExprResult = oExprFrom;
                else
                    oExprResult = ConvertExpr(typeToOrg, typeFrom, oExprFrom, bValueAssign);

                // This call has a nullable target and a non-nullable source that equals its inner
                // type. It takes the same branch again with the same arguments, so ending the
                // recursion depends on the direct-cast check at the top matching this pair.
                oExprResult = ConvertExpr(typeTo, typeToOrg, oExprResult, bValueAssign);
                return oExprResult;
            }
            
            // A nullable source is unwrapped to its inner type first. The rest of the conversion
            // then treats it as a plain value.
            if (bNullableSourceType)
            {
                CASTType typeFromOrg = TypeConverter.GetInternalNullableType(typeFrom);
                // The first call unwraps the nullable value into its inner type. The second call
                // then starts from that inner type as a plain source, so its own et and ef are
                // read from a non-nullable type. All remaining steps, from queue handling to the
                // per-kind switch, apply to it as to any other value, and bValueAssign is passed
                // on to that second call.
                oExprFrom = ConvertExpr(typeFromOrg, typeFrom, oExprFrom);
                return ConvertExpr(typeTo, typeFromOrg, oExprFrom, bValueAssign);
            }

            // A queue source that keeps its reference (no value assignment) passes through
            // unchanged when the target is the general queue class or the same queue type. All
            // other cases read the current record through __GetRecord and continue as a group.
            if (ef == EClarType.QUEUE)
            {
                // The target is matched by the full name of its resolved declaration, compared
                // ignoring case under the current culture. A queue assigned to a parameter typed
                // as the general Clarion.CQueue therefore keeps its reference exactly like a queue
                // assigned to its own declared type. A queue of any other type never matches and
                // always goes on to read the record.
                if (typeTo.ResolvedDecl.FullName.Equals("Clarion.CQueue", StringComparison.CurrentCultureIgnoreCase) ||
                    typeTo.ResolvedDecl.FullName.Equals(typeFrom.ResolvedDecl.FullName, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (!bValueAssign)
                        return oExprFrom;
                }

                // __GetRecord is called with no arguments, and its result is cast to
                // Clarion.CGroup so the group step below can take over.
                CASTLambdaConverter.CodeLinqExpression oExprCallRecord = CASTLambdaConverter.GetExprFactoryMethod("Call",
                    oExprFrom.Expression, new CodePrimitiveExpression("__GetRecord"), new CodePrimitiveExpression(null));

                CASTLambdaConverter.ICodeLinqExpression oExprCastToGroup =  CASTLambdaConverter.GetExprFactoryMethod("Convert",
                    oExprCallRecord, new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.CGroup")));

                oExprFrom = oExprCastToGroup;
                // From here on the source is handled as a group, although typeFrom still describes
                // the queue.
                ef = EClarType.GROUP;
            }

            // A group keeps its identity when the target is the base group class, the same group
            // type, or an object/ANY type. Any other target gets the group flattened to a
            // ClaString first.
            if (ef == EClarType.GROUP && typeTo.InternalType != EClarType.OBJECT)
            {
                if (typeTo.ResolvedDecl.FullName.Equals("Clarion.CGroup", StringComparison.CurrentCultureIgnoreCase) ||
                    typeTo.ResolvedDecl.FullName.Equals(typeFrom.ResolvedDecl.FullName, StringComparison.CurrentCultureIgnoreCase) ||
                    TypeConverter.IsObjectOrAny(typeTo))
                {
                    // Take a value assignment of a queue to its own type. typeFrom still names the
                    // queue, so the declared-name test on the second line matches. The CGroup read
                    // through __GetRecord is then returned here as it is, without being flattened
                    // to a string. A plain group assigned to Clarion.CGroup or to an ANY target is
                    // likewise returned with no node added.
                    return oExprFrom;
                }
                
                CASTLambdaConverter.CodeLinqExpression oExprGroupToString = CASTLambdaConverter.GetExprFactoryMethod("Call",
                    new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLGroupSupport")),
                    new CodePrimitiveExpression("CastClarion_CGroupToClarion_ClaString"), new CodePrimitiveExpression(null));

                // The group expression is the only argument of the static RTLGroupSupport helper.
                // The target instance is null because the call is static.
                oExprGroupToString.Parameters.Add(oExprFrom.Expression);
        
                // oExprFrom now holds the static helper call with the group as its one argument.
                // Setting ef to CLASTRING makes the inner switches further down take their string
                // branches for this value. With a LONG target, for example, the group text is read
                // through CastStringToLong, exactly like any ClaString source would be.
                oExprFrom = oExprGroupToString;
                ef = EClarType.CLASTRING;
            } 

            // An ANY source is read through its Value property and is treated as an object from
            // here on. Checks further down that read typeFrom.InternalType still see ANY, not
            // OBJECT.
            if (TypeConverter.IsAny(typeFrom))
            {
                oExprFrom = CASTLambdaConverter.GetExprFactoryMethod("Property", oExprFrom.Expression, new CodePrimitiveExpression("Value"));
                ef = EClarType.OBJECT;
            }

            //convert to object type which usually means reference type, so use reference semantic
            if (typeTo.InternalType == EClarType.OBJECT ||
                typeTo.InternalType == EClarType.ANY ||
                typeTo.InternalType == EClarType.QUEST)
            {
                // String-like and blob/memo sources need a runtime helper to become an object. A
                // reference variable uses the Ref variant of the helper; every other source is
                // passed through as it is.
                if (TypeConverter.IsClaStr(typeFrom.InternalType) || TypeConverter.IsBlobOrMemo(typeFrom.InternalType))
                {
                    string sName;

                    if (typeFrom.IsReference)
                        sName = "CastRefClaStringToObject";
                    else
                        sName = "CastClaStringToObject";

                    return GetRTLSupportConvertExpr(oExprFrom, new ClaCodeTypeReference("System.Object"), sName);
                }

                // Every source not caught by the string and blob test is returned for these
                // targets with no Convert node: numbers, bool, dates, and the group or object
                // values left by the steps above. The result is therefore whatever expression the
                // earlier steps produced, and its static type is not changed here.
                return oExprFrom;
            }

            // Queue targets share the group conversion from here on, because the record buffer is
            // what gets assigned.
            if (et == EClarType.QUEUE)
            {
                //nothing to convert since Queue is just file - replace it for goup
                et = EClarType.GROUP;
            }

            //convert between object type and class type which usually mean reference type, but do not reference semantic because ref variable cannot use reference semantic
            if (typeFrom.InternalType == EClarType.OBJECT ||
                typeFrom.InternalType == EClarType.ANY ||
                typeFrom.InternalType == EClarType.QUEST ||
                typeFrom.InternalType == EClarType.NULL)
            {
                // Object-like to object-like needs no conversion node.
                if (typeTo.InternalType == EClarType.OBJECT ||
                typeTo.InternalType == EClarType.ANY ||
                typeTo.InternalType == EClarType.QUEST)
                {
                    return oExprFrom;
                }

                else if (TypeConverter.IsInternalType(et) || et == EClarType.GROUP || et == EClarType.ENUM)
                {
                    string sName = null;

                    // Maps the target kind to the runtime unboxing helper. Several kinds share one
                    // helper: all string kinds, group, blob and memo use CastObjectToClaString,
                    // and enum uses CastObjectToInt. If et has no case here, sName stays null.
                    switch (et)
                    {
                        case EClarType.BOOL:
                            sName = "CastObjectToBool";
                            break;

                        case EClarType.CHAR:
                            sName = "CastObjectToChar";
                            break;

                        case EClarType.BYTE:
                            sName = "CastObjectToByte";
                            break;

                        case EClarType.SBYTE:
                            sName = "CastObjectToSByte";
                            break;

                        case EClarType.SHORT:
                            sName = "CastObjectToShort";
                            break;

                        case EClarType.USHORT:
                            sName = "CastObjectToUShort";
                            break;

                        case EClarType.SIGNED:
                        // ENUM shares the Int32 helper with SIGNED. The enum test further down
                        // takes the int that this helper yields and casts it to the enum declared
                        // by typeTo, so the enum value is built from an int. Adding a new
                        // integer-backed kind here would need the same two-step handling.
                        case EClarType.ENUM:
                            sName = "CastObjectToInt";
                            break;

                        case EClarType.UNSIGNED:
                            sName = "CastObjectToUInt";
                            break;

                        case EClarType.LONG:
                            sName = "CastObjectToLong";
                            break;

                        case EClarType.ULONG:
                            sName = "CastObjectToULong";
                            break;

                        case EClarType.SREAL:
                            sName = "CastObjectToSReal";
                            break;

                        // REAL and both BFLOAT kinds share the Double helper, while SREAL has a
                        // helper of its own. The REAL case of the per-kind switch later on groups
                        // these kinds the same way, with SREAL kept apart as System.Single.
                        case EClarType.REAL:
                        case EClarType.BFLOAT4:
                        case EClarType.BFLOAT8:
                            sName = "CastObjectToReal";
                            break;

                        case EClarType.DECIMAL:
                            sName = "CastObjectToDecimal";
                            break;

                        // The two fixed-decimal kinds share one helper. Which variant is built is
                        // decided by the kind field from GetClaDecKindField, which the IsClaDec
                        // test below adds as the second argument of the call.
                        case EClarType.CLADECIMAL:
                        case EClarType.PDECIMAL:
                            sName = "CastObjectToClaDecimal";
                            break;

                        // STRING is kept apart from the Clarion string kinds. It takes the
                        // one-argument call at the end of this branch. The Clarion string kinds,
                        // blob and memo instead get a kind field from GetClaStrKindField as their
                        // second argument, so that the helper can build the right ClaString
                        // variant.
                        case EClarType.STRING:
                            sName = "CastObjectToString";
                            break;

                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.GROUP:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            sName = "CastObjectToClaString";
                            break;

                        case EClarType.DATE:
                            sName = "CastObjectToClaDate";
                            break;

                        case EClarType.TIME:
                            sName = "CastObjectToClaTime";
                            break;
                    }

                    // An enum target is unboxed as an int first and then cast to the declared enum
                    // type. The cast uses the full name of the resolved declaration.
                    if (typeTo.InternalType == EClarType.ENUM)
                    {
                        CASTLambdaConverter.CodeLinqExpression oExprResult = GetRTLSupportMethod(sName, oExprFrom);
                        return CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprResult,
                            new CodeTypeOfExpression(new ClaCodeTypeReference(((CASTDeclaration)typeTo.ResolvedElement).FullName)));
                    }

                    // String, blob, memo and fixed-decimal targets also pass the kind field (a
                    // blob or memo takes the CLASTRING kind). Without it the helper could not
                    // build the right ClaString or ClaDecimal variant.
                    if (TypeConverter.IsClaStr(typeTo.InternalType) || TypeConverter.IsBlobOrMemo(typeTo.InternalType))
                        return GetRTLSupportMethod(sName, oExprFrom, GetClaStrKindField(typeTo.InternalType));

                    if (TypeConverter.IsClaDec(typeTo.InternalType))
                        return GetRTLSupportMethod(sName, oExprFrom, GetClaDecKindField(typeTo.InternalType));

                    // A group target is built from the unboxed string in three steps: create a new
                    // instance of the target group type, fill it through
                    // CastClarion_ClaStringToClarion_CGroup, and cast the result back to the
                    // target type.
                    if (et == EClarType.GROUP)
                    {
                        // At this point sName is CastObjectToClaString. It is given the CLASTRING
                        // kind whatever the group type is, because a group has no string kind of
                        // its own. The ClaString it yields is what the group fill below reads
                        // from.
                        oExprFrom = GetRTLSupportMethod(sName, oExprFrom, GetClaStrKindField(EClarType.CLASTRING));

                        CASTLambdaConverter.CodeLinqExpression oExprCastToGroup = CASTLambdaConverter.GetExprFactoryMethod("Call", 
                            new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLGroupSupport")),
                            new CodePrimitiveExpression("CastClarion_ClaStringToClarion_CGroup"), new CodePrimitiveExpression(null));

                        string typeSystemName;

                        // For a queue target, the group to fill is the queue's inner group, not
                        // the queue itself. A generic parameter is named by its bare name.
                        if (typeTo.ResolvedElement is CASTQueueDecl)
                            typeSystemName = ((CASTQueueDecl)typeTo.ResolvedElement).GetInnerGroup().FullName;
                        else if (typeTo.ResolvedElement is CASTGroupDecl)
                            typeSystemName = ((CASTGroupDecl)typeTo.ResolvedElement).FullName;
                        else if (typeTo.ResolvedElement is CASTGenericParam)
                            typeSystemName = ((CASTGenericParam)typeTo.ResolvedElement).Name;
                        else
                            typeSystemName = ((CASTClassDecl)typeTo.ResolvedElement).FullName;

                        // The arguments go in this order: first the new instance, made by a
                        // parameterless New node, then the unboxed value, retyped by a Convert to
                        // Clarion.ClaString. The shared GROUP case near the end of the method adds
                        // its two arguments in the same order. Any change to the order or types of
                        // CastClarion_ClaStringToClarion_CGroup's arguments must be made in both
                        // places.
                        oExprCastToGroup.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("New",
                            new CodeTypeOfExpression(new ClaCodeTypeReference(typeSystemName))));
                        oExprCastToGroup.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression,
                            new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.ClaString"))));

                        return CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprCastToGroup, 
                            new CodeTypeOfExpression(new ClaCodeTypeReference(typeSystemName)));
                    }

                    // The targets that reach this call pass the object as the helper's only
                    // argument, with no kind field added. These include the integer and real
                    // kinds, BOOL, CHAR, DECIMAL, DATE, TIME and STRING. Enum, Clarion string,
                    // blob, memo, fixed-decimal and group targets have all returned above.
                    return GetRTLSupportMethod(sName, oExprFrom);
                }

                else if (et == EClarType.GROUP)
                {
                    CASTLambdaConverter.CodeLinqExpression oExprCastToGroup = CASTLambdaConverter.GetExprFactoryMethod("Call", 
                        new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLGroupSupport")),
                        new CodePrimitiveExpression("CastClarion_ClaStringToClarion_CGroup"), new CodePrimitiveExpression(null));
                 
                    string typeSystemName;

                    if (typeTo.ResolvedElement.GetType() == typeof(CASTGroupDecl))
                        typeSystemName = ((CASTGroupDecl)typeTo.ResolvedElement).FullName;
                    else if (typeTo.ResolvedElement.GetType() == typeof(CASTGenericParam))
                        typeSystemName = ((CASTGenericParam)typeTo.ResolvedElement).Name;
                    else
                        typeSystemName = ((CASTClassDecl)typeTo.ResolvedElement).FullName;

                    oExprCastToGroup.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("New",
                        new CodeTypeOfExpression(new ClaCodeTypeReference(typeSystemName))));
                    oExprCastToGroup.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression,
                        new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.ClaString"))));

                    return CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprCastToGroup, 
                        new CodeTypeOfExpression(new ClaCodeTypeReference(typeSystemName)));
                }   
                
                else if (typeTo.IsNullable() && ef == EClarType.NULL)
                    return oExprFrom;
                else
                    return CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression, new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(typeTo)));
            }

            //there is no direct cast between internal types
            bool bToInternalType = TypeConverter.IsInternalType(et) || et == EClarType.ENUM || et == EClarType.GROUP || et == EClarType.QUEUE;
            // Both flags read the rewritten et and ef. A queue source therefore already counts as
            // a group here, and a queue target counts through the QUEUE-to-GROUP rewrite above. If
            // either flag is false, the pair is handled by the name-based Convert below and never
            // reaches the per-kind switch, so a class or generic type on one side is never unboxed
            // or parsed.
            bool bFromInternalType = TypeConverter.IsInternalType(ef) || ef == EClarType.ENUM || ef == EClarType.GROUP || ef == EClarType.QUEUE;
            CodeTypeReference typeInternal;

            if (!bToInternalType || !bFromInternalType)
            {
                string sClassName;

                // A generic parameter has no class declaration, so its name comes from the
                // parameter itself.
                if (typeTo.InternalType != EClarType.GENERIC_PARAM)
                    sClassName = typeTo.ClassDecl.FullName;
                else
                    sClassName = ((CASTGenericParam)typeTo.ResolvedElement).Name;

                string sFromClassName;

                if (typeFrom.InternalType != EClarType.GENERIC_PARAM)
                    sFromClassName = typeFrom.ClassDecl.FullName;
                else
                    sFromClassName = ((CASTGenericParam)typeFrom.ResolvedElement).Name;

                // The second argument asks for the stricter comparison. Only types that compare
                // equal under it skip the Convert.
                if (!typeTo.IsEqualTo(typeFrom, true))
                {
                    // The target type is built together with its dimensions, so array targets
                    // convert to the matching array type.
                    typeInternal = CASTTypeConverter.ConvertType(typeTo, typeTo.Dimensions);
                    return CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression, new CodeTypeOfExpression(typeInternal));
                }

                // When the two types compare equal under the strict test, the source expression is
                // returned and no Convert node is emitted. This covers, for example, an instance
                // of a class assigned to a variable of the same class, or the same generic
                // parameter on both sides.
                return oExprFrom;
            }

            // A source with a non-string picture holds formatted text. Deformat removes the
            // picture so that numeric conversion sees the raw value. This is skipped when the
            // target is a plain string-like type with no picture, or STRING, GROUP, blob or memo,
            // so that the formatted text is kept. The picture gets an "@" prefix; for example, a
            // picture of n10.2 is passed as "@n10.2".
            if ((typeFrom.Picture != null) && !Clarion.ClaString.IsStringPicture("@" + typeFrom.Picture))
            {
                if (((!TypeConverter.IsClaStr(typeTo.InternalType)) || (typeTo.Picture != null)) &&
                    (typeTo.InternalType != EClarType.STRING) && (typeTo.InternalType != EClarType.GROUP) &&
                    (!TypeConverter.IsBlobOrMemo(typeTo.InternalType)))
                { 
                    // Deformat receives two arguments: the source value and the picture with its
                    // "@" prefix, as a Constant node. oExprFrom then holds the deformatted value,
                    // while ef keeps the declared source kind. The switch below therefore still
                    // picks its branch by the declared kind, whatever type Deformat returns.
                    CASTLambdaConverter.CodeLinqExpression oExprDeformating = CASTLambdaConverter.GetExprFactoryMethod("Call", new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.ClaString")),
                            new CodePrimitiveExpression("Deformat"), new CodePrimitiveExpression(null));

                    oExprDeformating.Parameters.Add(oExprFrom.Expression);
                    oExprDeformating.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression("@" + typeFrom.Picture)));
                    oExprFrom = oExprDeformating;
                }
            }

            CASTLambdaConverter.ICodeLinqExpression oConvertExpr = null;
            
            // Per-target conversion. Each case sets oConvertExpr. A combination that matches no
            // inner case leaves it null, and the code after the switch that uses it will then fail
            // during compilation.
            switch (et)
            {
                case EClarType.BOOL:
                    // sMethodConvert is filled only when a single helper call with one argument
                    // gives the result. Branches that build the whole result themselves set
                    // oConvertExpr instead. The block after the inner switch runs only while
                    // oConvertExpr is still null, so exactly one of the two paths supplies the
                    // value.
                    string sMethodConvert = null;

                    switch (ef)
                    {
                        case EClarType.BOOL:
                            oConvertExpr = oExprFrom;
                            break;

                        case EClarType.CHAR:
                            // For a value assignment, a CHAR is turned into its text and then
                            // handled exactly like a string source (the goto). Otherwise it is
                            // cast character to bool.
                            if (bValueAssign)
                            {
                                oExprFrom = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                                goto case EClarType.STRING;
                            }
                            else
                                sMethodConvert = "CastCharToBool";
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
                            // All numeric, date, time and enum sources share CastNumToBool. The
                            // argument block below first gives an enum value the type
                            // System.Int32. A source declared as System.Enum is read through
                            // System.Convert.ToInt32 instead, so the helper always receives a
                            // number.
                            sMethodConvert = "CastNumToBool";
                            break;

                        case EClarType.DECIMAL:
                            sMethodConvert = "CastDecimalToBool";
                            break;

                        case EClarType.CLADECIMAL:
                        case EClarType.PDECIMAL:
                            sMethodConvert = "CastClaDecimalToBool";
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            // For a value assignment, text is read as a long and then tested as a
                            // number, so the result follows the numeric value of the text. For a
                            // cast, the string helper decides.
                            if (bValueAssign)
                            {
                                CASTLambdaConverter.ICodeLinqExpression oExprLongValue = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                                CASTLambdaConverter.ICodeLinqExpression oExprBoolValue = GetRTLSupportMethod("CastNumToBool", oExprLongValue);
                                oConvertExpr = oExprBoolValue;
                            }
                            else
                                sMethodConvert = "CastStringToBool";
                            break;
                    }

                    // For a BOOL source, oConvertExpr is already set at this point, and also for
                    // the value-assignment text path, which a CHAR reaches through its goto. For
                    // every other listed source, the helper is named in sMethodConvert and is
                    // built by this block.
                    if (oConvertExpr == null)
                    {
                        // The helper call is created with its name only, and its single argument
                        // is added afterwards. The enum handling below can then choose between a
                        // System.Convert.ToInt32 call, an Int32 Convert node, or the plain source
                        // expression.
                        CASTLambdaConverter.CodeLinqExpression oExprConvert = GetRTLSupportMethod(sMethodConvert);

                        // A source declared as System.Enum has no fixed underlying type, so it
                        // goes through System.Convert.ToInt32. A concrete enum is cast to Int32
                        // directly.
                        if (typeFrom.ResolvedDecl.FullName.Equals("System.Enum", StringComparison.CurrentCultureIgnoreCase))
                        {
                            oExprConvert.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("Call", new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToInt32"), new CodePrimitiveExpression(null), oExprFrom.Expression));
                        }
                        else if (ef == EClarType.ENUM)
                            oExprConvert.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int32"))));
                        else
                            oExprConvert.Parameters.Add(oExprFrom.Expression);

                        oConvertExpr = oExprConvert;
                    }
                    break;

                case EClarType.CHAR:
                    // sMethodConvert was declared in the BOOL section. All sections of a C# switch
                    // share one scope, so the variable is reused here. It must be reset to null
                    // before this section reads it, or the compiler would reject the read as
                    // unassigned on this path.
                    sMethodConvert = null;

                    switch (ef)
                    {
                        case EClarType.BOOL:
                            sMethodConvert = "CastBoolToChar";
                            break;

                        case EClarType.CHAR:
                            // A CHAR source already has the target kind. Setting oConvertExpr here
                            // skips the helper block below, so no node is added and the expression
                            // is returned as it came in.
                            oConvertExpr = oExprFrom;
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
                            sMethodConvert = "CastNumToChar";
                            break;

                        case EClarType.DECIMAL:
                            sMethodConvert = "CastDecimalToChar";
                            break;

                        case EClarType.CLADECIMAL:
                        case EClarType.PDECIMAL:
                            sMethodConvert = "CastClaDecimalToChar";
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            // Text sources always use CastStringToChar for a CHAR target. Unlike
                            // the BOOL target, bValueAssign plays no part in this case, so a value
                            // assignment and a cast produce the same node.
                            sMethodConvert = "CastStringToChar";
                            break;
                    }

                    if (oConvertExpr == null)
                    {
                        // This argument block is a copy of the one in the BOOL case. A change to
                        // how enum or System.Enum sources are passed must be made in both places,
                        // or BOOL and CHAR targets will read enums differently.
                        CASTLambdaConverter.CodeLinqExpression oExprConvert = GetRTLSupportMethod(sMethodConvert);

                        if (typeFrom.ResolvedDecl.FullName.Equals("System.Enum", StringComparison.CurrentCultureIgnoreCase))
                        {
                            oExprConvert.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("Call", new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToInt32"), new CodePrimitiveExpression(null), oExprFrom.Expression));
                        }
                        else if (ef == EClarType.ENUM)
                            oExprConvert.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int32"))));
                        else
                            oExprConvert.Parameters.Add(oExprFrom.Expression);

                        oConvertExpr = oExprConvert;
                    }
                    break;

                case EClarType.BYTE:
                    // The integer targets share one pattern. Each source is brought to a numeric
                    // value in oConvertExprLong and then gets one final Convert to the target CLR
                    // type. A source that sets oConvertExpr directly skips that final Convert, so
                    // oConvertExprLong must be set whenever oConvertExpr is still null.
                    CASTLambdaConverter.ICodeLinqExpression oConvertExprLong = null;

                    switch (ef)
                    {
                        case EClarType.BOOL:
                            // CastBoolToLong gives a long, and the Convert to System.Byte after
                            // the inner switch narrows it. Every integer target below uses the
                            // same pattern, a BOOL read as a long and then narrowed, except LONG,
                            // where the long from the helper is already the result.
                            oConvertExprLong = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                            break;

                        // A CHAR is read as text and parsed as a number, not taken as its
                        // character code.
                        case EClarType.CHAR:
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oConvertExprLong);
                            break;

                        case EClarType.BYTE:
                            // The same kind needs no node. oConvertExpr is set here, so the final
                            // Convert to System.Byte is skipped and the source expression is
                            // returned unchanged.
                            oConvertExpr = oExprFrom;
                            break;

                        case EClarType.ENUM:
                            // An enum becomes a byte through System.Convert.ToByte and then still
                            // goes through the final Convert.
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Call", 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToByte"), new CodePrimitiveExpression(null), oExprFrom.Expression);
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
                        case EClarType.TIME:
                            // Other numeric kinds, DATE and TIME take no runtime helper. The
                            // Convert node after the inner switch turns them into System.Byte
                            // directly, so the expression tree itself does the narrowing.
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.DECIMAL:
                            // For a BYTE target, CastDecimalToByte feeds oConvertExprLong and
                            // still gets the final Convert to System.Byte. The SBYTE, SHORT,
                            // USHORT and SIGNED targets behave differently: they put their decimal
                            // helper's result straight into oConvertExpr and skip that Convert.
                            oConvertExprLong = GetRTLSupportMethod("CastDecimalToByte", oExprFrom);
                            break;

                        case EClarType.CLADECIMAL:
                        case EClarType.PDECIMAL:
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            // Text goes through CastStringToLong and then through the final
                            // Convert to System.Byte. The helper decides how the text is read, and
                            // the Convert node narrows the resulting long to a byte.
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                            break;
                    }

                    if (oConvertExpr == null)
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oConvertExprLong.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Byte")));

                    break;

                case EClarType.SBYTE:
                    // oConvertExprLong was declared in the BYTE section and shares the switch's
                    // single scope, so it is reset to null here. The SHORT, USHORT, SIGNED, ENUM,
                    // DATE, TIME, UNSIGNED and ULONG sections reset it in the same way before use.
                    oConvertExprLong = null;

                    switch (ef)
                    {
                        case EClarType.BOOL:
                            oConvertExprLong = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                            break;

                        case EClarType.CHAR:
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oConvertExprLong);
                            break;

                        case EClarType.SBYTE:
                            oConvertExpr = oExprFrom;
                            break;

                        case EClarType.ENUM:
                            // In the BYTE case, the System.Convert.ToByte result still goes
                            // through the final Convert. Here the System.Convert.ToSByte result is
                            // stored in oConvertExpr and used as it is, with no further node.
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Call", 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToSByte"), new CodePrimitiveExpression(null), oExprFrom.Expression);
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
                        case EClarType.TIME:
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.DECIMAL:
                            oConvertExpr = GetRTLSupportMethod("CastDecimalToSByte", oExprFrom);
                            break;

                        case EClarType.CLADECIMAL:
                        case EClarType.PDECIMAL:
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                            break;
                    }

                    if (oConvertExpr == null)
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oConvertExprLong.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.SByte")));

                    break;

                // SHORT, USHORT, SIGNED, UNSIGNED and ULONG follow the SBYTE layout. Three kinds
                // of source set oConvertExpr directly: the same kind, ENUM through its matching
                // System.Convert method, and DECIMAL through its own runtime helper. Every other
                // source goes through oConvertExprLong and one final Convert to the target's CLR
                // type.
                case EClarType.SHORT:
                    oConvertExprLong = null;

                    switch (ef)
                    {
                        case EClarType.BOOL:
                            oConvertExprLong = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                            break;

                        case EClarType.CHAR:
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oConvertExprLong);
                            break;

                        case EClarType.SHORT:
                            oConvertExpr = oExprFrom;
                            break;

                        case EClarType.ENUM:
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Call", 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToInt16"), new CodePrimitiveExpression(null), oExprFrom.Expression);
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
                        case EClarType.TIME:
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.DECIMAL:
                            oConvertExpr = GetRTLSupportMethod("CastDecimalToShort", oExprFrom);
                            break;

                        case EClarType.CLADECIMAL:
                        case EClarType.PDECIMAL:
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                            break;
                    }

                    if (oConvertExpr == null)
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oConvertExprLong.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int16")));

                    break;

                case EClarType.USHORT:
                    oConvertExprLong = null;

                    switch (ef)
                    {
                        case EClarType.BOOL:
                            oConvertExprLong = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                            break;

                        case EClarType.CHAR:
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oConvertExprLong);
                            break;

                        case EClarType.USHORT:
                            oConvertExpr = oExprFrom;
                            break;

                        case EClarType.ENUM:
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Call", 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToUInt16"), new CodePrimitiveExpression(null), oExprFrom.Expression);
                            break;

                        // Signed sources such as SHORT or SIGNED reach System.UInt16 through the
                        // same plain Convert node as all the others. The node requested is
                        // Convert, not ConvertChecked, so no range test is emitted here for values
                        // outside the UInt16 range.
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
                        case EClarType.TIME:
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.DECIMAL:
                            oConvertExpr = GetRTLSupportMethod("CastDecimalToUShort", oExprFrom);
                            break;

                        case EClarType.CLADECIMAL:
                        case EClarType.PDECIMAL:
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                            break;
                    }

                    if (oConvertExpr == null)
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oConvertExprLong.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.UInt16")));

                    break;

                case EClarType.SIGNED:
                    oConvertExprLong = null;

                    switch (ef)
                    {
                        case EClarType.BOOL:
                            oConvertExprLong = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                            break;

                        case EClarType.CHAR:
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oConvertExprLong);
                            break;

                        case EClarType.SIGNED:
                            oConvertExpr = oExprFrom;
                            break;

                        case EClarType.ENUM:
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Call", 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToInt32"), new CodePrimitiveExpression(null), oExprFrom.Expression);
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
                        case EClarType.TIME:
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.DECIMAL:
                            oConvertExpr = GetRTLSupportMethod("CastDecimalToInt", oExprFrom);
                            break;

                        case EClarType.CLADECIMAL:
                        case EClarType.PDECIMAL:
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                            break;
                    }

                    if (oConvertExpr == null)
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oConvertExprLong.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int32")));

                    break;

                // The same resolved enum declaration means the same enum, so the expression is
                // returned unchanged.
                case EClarType.ENUM:
                    if (typeTo.ResolvedElement == typeFrom.ResolvedElement)
                        return oExprFrom;

                    oConvertExprLong = null;

                    switch (ef)
                    {
                        case EClarType.BOOL:
                            oConvertExprLong = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                            break;

                        case EClarType.CHAR:
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oConvertExprLong);
                            break;

                        // A SIGNED value is taken as the enum's underlying value with no
                        // intermediate step.
                        case EClarType.SIGNED:
                            oConvertExpr = oExprFrom;
                            break;

                        case EClarType.ENUM:
                            // An enum of another type is read as Int32 through
                            // System.Convert.ToInt32. The cast after the inner switch then turns
                            // that Int32 into the target enum, or into the runtime placeholder
                            // enum when the target is declared as System.Enum.
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Call", 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToInt32"), new CodePrimitiveExpression(null), oExprFrom.Expression);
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
                        case EClarType.TIME:
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.DECIMAL:
                            oConvertExpr = GetRTLSupportMethod("CastDecimalToInt", oExprFrom);
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                            break;
                    }

                    // The shared Int32 Convert gives all sources that went through
                    // oConvertExprLong one common type before the enum cast below. SIGNED, ENUM
                    // and DECIMAL sources set oConvertExpr in the inner switch and skip it.
                    if (oConvertExpr == null)
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oConvertExprLong.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int32")));

                    string sConvertedTypeName;

                    // A generic parameter has no full name, so its bare name is used for the cast,
                    // as in the group branches. Any other resolved element is read as a
                    // declaration, and its full name is used.
                    if (typeTo.ResolvedElement is CASTGenericParam)
                        sConvertedTypeName = ((CASTGenericParam)typeTo.ResolvedElement).Name;
                    else
                        sConvertedTypeName = ((CASTDeclaration)typeTo.ResolvedElement).FullName;

                    // A target declared as System.Enum has no concrete type to cast to, so the
                    // runtime placeholder enum type is used instead.
                    if (sConvertedTypeName.Equals("System.Enum", StringComparison.CurrentCultureIgnoreCase))
                    {
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oConvertExpr.Expression,
                            new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLSupport.ClaFictituousEnum")));
                    }
                    else
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oConvertExpr.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference(sConvertedTypeName)));

                    break;

                case EClarType.DATE:
                    oConvertExprLong = null;

                    switch (ef)
                    {
                        case EClarType.BOOL:
                            oConvertExprLong = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                            break;

                        case EClarType.CHAR:
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oConvertExprLong);
                            break;

                        // Small integers and DATE/TIME are used as they are, so they do not get
                        // the Int32 Convert that the other sources get.
                        case EClarType.BYTE:
                        case EClarType.SBYTE:
                        case EClarType.SHORT:
                        case EClarType.USHORT:
                        case EClarType.SIGNED:
                        case EClarType.DATE:
                        case EClarType.TIME:
                            oConvertExpr = oExprFrom;
                            break;

                        case EClarType.ENUM:
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Call", 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToInt32"), new CodePrimitiveExpression(null), oExprFrom.Expression);
                            break;

                        // Wider integer and floating sources are not passed on as they are. They
                        // go through the Int32 Convert after the inner switch. The ClaDate
                        // constructor below therefore receives an Int32 built by that node rather
                        // than by a runtime helper.
                        case EClarType.UNSIGNED:
                        case EClarType.LONG:
                        case EClarType.ULONG:
                        case EClarType.SREAL:
                        case EClarType.REAL:
                        case EClarType.BFLOAT4:
                        case EClarType.BFLOAT8:
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.DECIMAL:
                            // DECIMAL uses CastDecimalToInt, the same helper as the SIGNED and
                            // ENUM targets. Its result is used as it is, without the shared Int32
                            // Convert.
                            oConvertExpr = GetRTLSupportMethod("CastDecimalToInt", oExprFrom);
                            break;

                        case EClarType.CLADECIMAL:
                        case EClarType.PDECIMAL:
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                            break;
                    }

                    if (oConvertExpr == null)
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oConvertExprLong.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int32")));

                    // Any source that is not already a DATE is wrapped in a new ClaDate built from
                    // the Int32 value. A DATE source is returned as it is.
                    if (et != ef)
                    {
                        // GetConstructorInfo selects the ClaDate constructor whose only parameter
                        // is System.Int32, and the value built above is its single argument. A
                        // TIME source also reaches this step, because only et equal to ef skips
                        // it.
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("New", GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaDate"),
                            new CodeTypeReferenceCollection(new CodeTypeReference[] { new ClaCodeTypeReference("System.Int32") })), oConvertExpr.Expression);
                    }

                    break;

                case EClarType.TIME:
                    oConvertExprLong = null;

                    switch (ef)
                    {
                        case EClarType.BOOL:
                            oConvertExprLong = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                            break;

                        case EClarType.CHAR:
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oConvertExprLong);
                            break;

                        // This uses the same small-integer, DATE and TIME list as the DATE case. A
                        // DATE source is kept here as it is and is then wrapped by the ClaTime
                        // constructor below, because et differs from ef.
                        case EClarType.BYTE:
                        case EClarType.SBYTE:
                        case EClarType.SHORT:
                        case EClarType.USHORT:
                        case EClarType.SIGNED:
                        case EClarType.DATE:
                        case EClarType.TIME:
                            oConvertExpr = oExprFrom;
                            break;

                        case EClarType.ENUM:
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Call",
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToInt32"), new CodePrimitiveExpression(null), oExprFrom.Expression);
                            break;

                        case EClarType.UNSIGNED:
                        case EClarType.LONG:
                        case EClarType.ULONG:
                        case EClarType.SREAL:
                        case EClarType.REAL:
                        case EClarType.BFLOAT4:
                        case EClarType.BFLOAT8:
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.DECIMAL:
                            oConvertExpr = GetRTLSupportMethod("CastDecimalToInt", oExprFrom);
                            break;

                        case EClarType.CLADECIMAL:
                        case EClarType.PDECIMAL:
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                            break;
                    }

                    if (oConvertExpr == null)
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oConvertExprLong.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int32")));

                    // Any source that is not already a TIME is wrapped in a new ClaTime built from
                    // the Int32 value.
                    if (et != ef)
                    {
                        // This mirrors the ClaDate step above, using the ClaTime constructor that
                        // takes one System.Int32.
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("New", GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaTime"),
                            new CodeTypeReferenceCollection(new CodeTypeReference[] { new ClaCodeTypeReference("System.Int32") })), oConvertExpr.Expression);
                    }

                    break;

                case EClarType.UNSIGNED:
                    oConvertExprLong = null;

                    switch (ef)
                    {
                        case EClarType.BOOL:
                            oConvertExprLong = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                            break;

                        case EClarType.CHAR:
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oConvertExprLong);
                            break;

                        case EClarType.UNSIGNED:
                            oConvertExpr = oExprFrom;
                            break;

                        case EClarType.ENUM:
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Call",
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToUInt32"), new CodePrimitiveExpression(null), oExprFrom.Expression);
                            break;

                        // Here CLADECIMAL and PDECIMAL sit in the plain list with the other
                        // numbers. BYTE through SIGNED give them a separate case label instead,
                        // but the effect is the same: oConvertExprLong takes the source as it is.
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
                            oConvertExprLong = oExprFrom;
                            break;

                        // DATE and TIME are converted to Int32 explicitly before the final
                        // Convert.
                        case EClarType.DATE:
                        case EClarType.TIME:
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int32")));
                            break;

                        case EClarType.DECIMAL:
                            oConvertExpr = GetRTLSupportMethod("CastDecimalToUInt", oExprFrom);
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                            break;
                    }

                    if (oConvertExpr == null)
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oConvertExprLong.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.UInt32")));

                    break;

                case EClarType.LONG:
                    // Every LONG branch sets oConvertExpr directly, so there is no shared final
                    // Convert in this case.
                    switch (ef)
                    {
                        case EClarType.BOOL:
                            // A bool becomes a LONG directly through CastBoolToLong, with no
                            // narrowing Convert after it.
                            oConvertExpr = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                            break;

                        case EClarType.CHAR:
                            // oConvertExprLong holds the CHAR's ToString call only as an
                            // intermediate step here. CastStringToLong already yields the long
                            // that is the LONG result, so oConvertExpr is set at once.
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            oConvertExpr = GetRTLSupportMethod("CastStringToLong", oConvertExprLong);
                            break;

                        case EClarType.LONG:
                            oConvertExpr = oExprFrom;
                            break;

                        case EClarType.ENUM:
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Call", 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToInt64"), new CodePrimitiveExpression(null), oExprFrom.Expression);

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
                        case EClarType.TIME:
                            // Every other numeric kind, DATE and TIME, including the fixed-decimal
                            // kinds, gets a single Convert node to System.Int64, with no runtime
                            // helper.
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int64")));
                            break;

                        case EClarType.DECIMAL:
                            oConvertExpr = GetRTLSupportMethod("CastDecimalToLong", oExprFrom);
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            // For text, CastStringToLong gives the LONG value itself, so no
                            // further node follows.
                            oConvertExpr = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                            break;
                    }

                    break;

                case EClarType.ULONG:
                    oConvertExprLong = null;

                    switch (ef)
                    {
                        case EClarType.BOOL:
                            oConvertExprLong = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                            break;

                        case EClarType.CHAR:
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            oConvertExprLong = GetRTLSupportMethod("CastStringToLong", oConvertExprLong);
                            break;

                        case EClarType.ULONG:
                            oConvertExpr = oExprFrom;
                            break;

                        case EClarType.ENUM:
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Call",
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToUInt64"), new CodePrimitiveExpression(null), oExprFrom.Expression);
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
                            oConvertExprLong = oExprFrom;
                            break;

                        case EClarType.DATE:
                        case EClarType.TIME:
                            // DATE and TIME are first made Int32, as in the UNSIGNED case, and
                            // then reach System.UInt64 through the final Convert.
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int32")));
                            break;

                        case EClarType.DECIMAL:
                            oConvertExpr = GetRTLSupportMethod("CastDecimalToULong", oExprFrom);
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            // String sources are parsed as a ClaDecimal here, not as a long,
                            // before the final Convert.
                            oConvertExprLong = GetRTLSupportMethod("CastStringToClaDecimal", oExprFrom);
                            break;
                    }

                    if (oConvertExpr == null)
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oConvertExprLong.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.UInt64")));

                    break;

                case EClarType.SREAL:
                    // Every SREAL branch sets oConvertExpr itself, so no shared Convert follows
                    // the inner switch. The REAL and DECIMAL cases below are built the same way.
                    switch (ef)
                    {
                        case EClarType.BOOL:
                            // A bool becomes a long through the runtime helper, then a Single. A
                            // CHAR is parsed as text in the same way as for the integer targets.
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", GetRTLSupportMethod("CastBoolToLong", oExprFrom), 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Single")));
                            break;

                        case EClarType.CHAR:
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", GetRTLSupportMethod("CastStringToLong", oConvertExprLong), 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Single")));
                            break;

                        case EClarType.SREAL:
                            oConvertExpr = oExprFrom;
                            break;

                        case EClarType.ENUM:
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Call", 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToSingle"), new CodePrimitiveExpression(null), oExprFrom.Expression);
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
                        // DECIMAL is in the plain Convert group here. Every integer target, from
                        // BYTE to ULONG, uses a runtime helper for a DECIMAL source instead.
                        case EClarType.DECIMAL:
                        case EClarType.CLADECIMAL:
                        case EClarType.PDECIMAL:
                        case EClarType.DATE:
                        case EClarType.TIME:
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Single")));
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            // Text is parsed as a real number and then narrowed to Single.
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", GetRTLSupportMethod("CastStringToReal", oExprFrom), 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Single")));
                            break;
                    }

                    break;

                // REAL and both BFLOAT kinds share this target, whose CLR type is System.Double. A
                // source of any of those three kinds passes through with no node.
                case EClarType.REAL:
                case EClarType.BFLOAT4:
                case EClarType.BFLOAT8:
                    switch (ef)
                    {
                        case EClarType.BOOL:
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", GetRTLSupportMethod("CastBoolToLong", oExprFrom), 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Double")));
                            break;

                        case EClarType.CHAR:
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            // A CHAR is parsed by CastStringToLong, not by CastStringToReal as
                            // text sources are. A CHAR source therefore always yields a whole
                            // number before the Double Convert.
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", GetRTLSupportMethod("CastStringToLong", oConvertExprLong), 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Double")));
                            break;

                        case EClarType.REAL:
                        case EClarType.BFLOAT4:
                        case EClarType.BFLOAT8:
                            oConvertExpr = oExprFrom;
                            break;

                        case EClarType.ENUM:
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Call", 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToDouble"), new CodePrimitiveExpression(null), oExprFrom.Expression);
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
                        case EClarType.TIME:
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Double")));
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            // Text is parsed as a real number, which already gives the Double
                            // result, so no further Convert is added.
                            oConvertExpr = GetRTLSupportMethod("CastStringToReal", oExprFrom);
                            break;
                    }

                    break;

                case EClarType.DECIMAL:
                    switch (ef)
                    {
                        case EClarType.BOOL:
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", GetRTLSupportMethod("CastBoolToLong", oExprFrom), 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Decimal")));
                            break;

                        case EClarType.CHAR:
                            oConvertExprLong = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            // A CHAR goes through its text to CastStringToDecimal, the same helper
                            // the string sources below use. The SREAL and REAL targets, by
                            // contrast, use the long parser for CHAR.
                            oConvertExpr = GetRTLSupportMethod("CastStringToDecimal", oConvertExprLong);
                            break;

                        case EClarType.DECIMAL:
                            oConvertExpr = oExprFrom;
                            break;

                        case EClarType.ENUM:
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Call", 
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                new CodePrimitiveExpression("ToDecimal"), new CodePrimitiveExpression(null), oExprFrom.Expression);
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
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Decimal")));
                            break;

                        case EClarType.DATE:
                        case EClarType.TIME:
                            // DATE and TIME are brought to Int32 first, and that Int32 is then
                            // converted to Decimal.
                            oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression,
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int32"))), new CodeTypeOfExpression(new ClaCodeTypeReference("System.Decimal")));
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        // GROUP is listed here only, among the numeric targets, so a group read as
                        // text can become a Decimal.
                        case EClarType.GROUP:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            oConvertExpr = GetRTLSupportMethod("CastStringToDecimal", oExprFrom);
                            break;
                    }

                    break;

                case EClarType.CLADECIMAL:
                case EClarType.PDECIMAL:
                    // The kind field tells the ClaDecimal constructor and the helpers which
                    // fixed-decimal variant to build. It is fetched once and shared by every
                    // branch below.
                    CASTLambdaConverter.CodeLinqExpression kindField = GetClaDecKindField(et);

                    switch (ef)
                    {
                        case EClarType.BOOL:
                            CASTLambdaConverter.CodeLinqExpression oExprNum = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                            // Each ClaDecimal constructor below takes the two Int32 constants -1,
                            // the value, and the kind. The overload is chosen by the type of the
                            // value: Int64 for bool, the source's own system type for numbers,
                            // Int32 for DATE, TIME and ENUM, and ClaDecimal for the other
                            // fixed-decimal kind.
                            CASTLambdaConverter.ICodeLinqExpression oExprNew = CASTLambdaConverter.GetExprFactoryMethod("New", GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaDecimal"),
                                new CodeTypeReferenceCollection(new CodeTypeReference[]
                                {
                                    new ClaCodeTypeReference("System.Int32"), 
                                    new ClaCodeTypeReference("System.Int32"), 
                                    new ClaCodeTypeReference("System.Int64"), 
                                    new ClaCodeTypeReference("Clarion.ClaDecimal.EDecimalKind")
                                })), CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1)), CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1)), oExprNum, kindField);

                            oConvertExpr = oExprNew;
                            break;

                        case EClarType.CHAR:
                            // A CHAR is turned into its text and parsed by CastStringToClaDecimal,
                            // the helper the string kinds use further down. The target kind is
                            // passed as the second argument.
                            CASTLambdaConverter.ICodeLinqExpression oExprString = CASTLambdaConverter.GetExprFactoryMethod("Call", oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            oConvertExpr = GetRTLSupportMethod("CastStringToClaDecimal", oExprString, kindField);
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
                        case EClarType.DECIMAL:
                            // The third parameter type comes from GetSysTypeByClaType(ef). Adding
                            // a numeric kind to this case therefore relies on ClaDecimal offering
                            // a constructor for that kind's system type, with the two Int32 values
                            // and the kind around it.
                            CASTLambdaConverter.ICodeLinqExpression oExprDecNumeric = CASTLambdaConverter.GetExprFactoryMethod("New", GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaDecimal"),
                                new CodeTypeReferenceCollection(new CodeTypeReference[]
                                {
                                    new ClaCodeTypeReference("System.Int32"), 
                                    new ClaCodeTypeReference("System.Int32"), 
                                    new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(ef)), 
                                    new ClaCodeTypeReference("Clarion.ClaDecimal.EDecimalKind")
                                })), CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1)), CASTLambdaConverter.GetExprFactoryMethod("Constant", 
                                new CodePrimitiveExpression(-1)), oExprFrom.Expression, kindField);

                            oConvertExpr = oExprDecNumeric;
                            break;

                        case EClarType.DATE:
                        case EClarType.TIME:
                        case EClarType.ENUM:
                            // The value and the kind are appended after this node is created, in
                            // that order. This follows the constructor's parameter list: Int32,
                            // Int32, Int32, EDecimalKind.
                            CASTLambdaConverter.CodeLinqExpression oExprDecDate = CASTLambdaConverter.GetExprFactoryMethod("New", GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaDecimal"),
                                new CodeTypeReferenceCollection(new CodeTypeReference[]
                                {
                                    new ClaCodeTypeReference("System.Int32"), 
                                    new ClaCodeTypeReference("System.Int32"), 
                                    new ClaCodeTypeReference("System.Int32"), 
                                    new ClaCodeTypeReference("Clarion.ClaDecimal.EDecimalKind")
                                })), CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1)), CASTLambdaConverter.GetExprFactoryMethod("Constant", 
                                new CodePrimitiveExpression(-1)));

                            // Enums go through System.Convert.ToInt32, because a plain Convert of
                            // an enum value to Int32 is not used here. DATE and TIME use Convert.
                            if (ef == EClarType.ENUM)
                            {
                                oExprDecDate.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("Call",
                                    new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                    new CodePrimitiveExpression("ToInt32"), new CodePrimitiveExpression(null), oExprFrom.Expression));
                            }
                            else
                                oExprDecDate.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int32"))));

                            oExprDecDate.Parameters.Add(kindField);
                            oConvertExpr = oExprDecDate;
                            break;

                        case EClarType.CLADECIMAL:
                        case EClarType.PDECIMAL:

                            // The same decimal kind passes through. A different kind is copied
                            // into a new ClaDecimal of the target kind.
                            if (ef == et)
                                oConvertExpr = oExprFrom;
                            else
                            {
                                CASTLambdaConverter.ICodeLinqExpression oExprDecDec = CASTLambdaConverter.GetExprFactoryMethod("New", GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaDecimal"),
                                    new CodeTypeReferenceCollection(new CodeTypeReference[]
                                {
                                    new ClaCodeTypeReference("System.Int32"), 
                                    new ClaCodeTypeReference("System.Int32"), 
                                    new ClaCodeTypeReference("Clarion.ClaDecimal"),
                                    new ClaCodeTypeReference("Clarion.ClaDecimal.EDecimalKind")
                                })), CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1)), CASTLambdaConverter.GetExprFactoryMethod("Constant", 
                                    new CodePrimitiveExpression(-1)), oExprFrom.Expression, kindField);

                                oConvertExpr = oExprDecDec;
                            }
                            break;

                        case EClarType.STRING:
                        case EClarType.CLASTRING:
                        case EClarType.ASTRING:
                        case EClarType.CSTRING:
                        case EClarType.PSTRING:
                        case EClarType.BLOB:
                        case EClarType.MEMO:
                            // Text sources are parsed by CastStringToClaDecimal with the target
                            // kind, so the parsed value already has the target's fixed-decimal
                            // variant.
                            oConvertExpr = GetRTLSupportMethod("CastStringToClaDecimal", oExprFrom, kindField);
                            break;
                    }

                    break;

                case EClarType.STRING:
                    // A NULL source and a STRING source are both returned as they are. A null
                    // reference stays null, and no ToString call is made on it.
                    if ((ef == EClarType.NULL) || (ef == EClarType.STRING))
                        oConvertExpr = oExprFrom;
                    else if (TypeConverter.IsClaStr(ef) || TypeConverter.IsBlobOrMemo(ef))
                    {
                        // ClaString, blob and memo sources become a .NET string by conversion, not
                        // by calling ToString.
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression,
                            new CodeTypeOfExpression(new ClaCodeTypeReference("System.String")));
                    }
                    else if (ef == EClarType.BOOL)
                        oConvertExpr = GetRTLSupportMethod("CastBoolToString", oExprFrom);
                    else if (ef == EClarType.ENUM)
                    {
                        // An enum becomes text through its Int32 value, so the number is produced
                        // and not the member name.
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Call",
                            CASTLambdaConverter.GetExprFactoryMethod("Call", new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                            new CodePrimitiveExpression("ToInt32"), new CodePrimitiveExpression(null), oExprFrom.Expression), new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                    }
                    else
                    {
                        // When typeFrom.IsReference, the value is first converted to the system
                        // type of its kind through GetSysTypeByClaType, and ToString is then
                        // called on that converted value. A non-reference source calls ToString
                        // directly.
                        CASTLambdaConverter.CodeLinqExpression oExprFromToString = CASTLambdaConverter.GetExprFactoryMethod("Call",
                             typeFrom.IsReference ? CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression,
                             new CodeTypeOfExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeFrom.InternalType)))) : oExprFrom.Expression,
                             new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));

                        // Floating and decimal values are formatted with the runtime culture. The
                        // result then does not depend on the culture of the machine running the
                        // program.
                        if (ef == EClarType.REAL || ef == EClarType.BFLOAT4 ||
                            ef == EClarType.BFLOAT8 || ef == EClarType.SREAL ||
                            ef == EClarType.DECIMAL)
                        {
                            oExprFromToString.Parameters.Add(GetClaCulture());
                        }

                        oConvertExpr = oExprFromToString;
                    }

                    break;

                case EClarType.CLASTRING:
                case EClarType.ASTRING:
                case EClarType.CSTRING:
                case EClarType.PSTRING:
                    // oExprStrKind tells the ClaString constructor and the helpers which of the
                    // four string kinds to build. It is created once and is used as the last
                    // argument of every branch below that builds a ClaString.
                    CASTLambdaConverter.CodeLinqExpression oExprStrKind = GetClaStrKindField(typeTo.InternalType);

                    // Both sides have numeric pictures. The source is parsed as a real number and
                    // formatted again with the target picture. Because of the Deformat step above,
                    // the source here is already free of its own picture.
                    if ((typeTo.Picture != null && !(Clarion.ClaString.IsStringPicture("@" + typeTo.Picture))) && 
                        (typeFrom.Picture != null && !(Clarion.ClaString.IsStringPicture("@" + typeFrom.Picture))))
                    {
                        CASTLambdaConverter.CodeLinqExpression oExprFormat = CASTLambdaConverter.GetExprFactoryMethod("Call", new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.ClaString")),
                            new CodePrimitiveExpression("Format"), new CodePrimitiveExpression(null));

                        oExprFormat.Parameters.Add(GetRTLSupportMethod("CastStringToReal", oExprFrom));
                        oExprFormat.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression("@" + typeTo.Picture)));

                        // The formatted text and the kind are appended to this New node
                        // afterwards, matching the constructor's parameter list: string, then
                        // EStringKind. The other ClaString branches below build their New node in
                        // the same two steps.
                        CASTLambdaConverter.CodeLinqExpression oExprNewClaString = CASTLambdaConverter.GetExprFactoryMethod("New", GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaString"),
                            new CodeTypeReferenceCollection(new CodeTypeReference[]
                            {
                                new ClaCodeTypeReference("System.String"), new ClaCodeTypeReference("Clarion.ClaString.EStringKind")
                            })));

                        oExprNewClaString.Parameters.Add(oExprFormat);
                        oExprNewClaString.Parameters.Add(oExprStrKind);
                        oConvertExpr = oExprNewClaString;
                    }
                    else if (TypeConverter.IsClaStr(ef) && (ef == et) ||
                        TypeConverter.IsBlobOrMemo(ef))
                    {
                        // A string of the same kind, or any blob or memo, passes through
                        // unchanged. A Clarion string of a different kind falls to the next branch
                        // and is built again with the target kind.
                        oConvertExpr = oExprFrom;
                    }
                    else if (TypeConverter.IsClaStr(ef) || ef == EClarType.NULL || ef == EClarType.STRING)
                    {
                        // A Clarion string of another kind, a NULL source or a STRING source is
                        // passed straight to the ClaString constructor that takes a string and a
                        // kind.
                        CASTLambdaConverter.CodeLinqExpression oExprNew = CASTLambdaConverter.GetExprFactoryMethod("New", GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaString"),
                            new CodeTypeReferenceCollection(new CodeTypeReference[]
                            {
                                new ClaCodeTypeReference("System.String"), new ClaCodeTypeReference("Clarion.ClaString.EStringKind")
                            })));

                        oExprNew.Parameters.Add(oExprFrom.Expression);
                        oExprNew.Parameters.Add(oExprStrKind);
                        oConvertExpr = oExprNew;
                    }
                    else if (typeTo.Picture != null && !(Clarion.ClaString.IsStringPicture("@" + typeTo.Picture)))
                    {
                        // This branch handles a target with a numeric picture when the source has
                        // no numeric picture. The value is brought to a number first: a bool
                        // through CastBoolToLong, a CHAR through its text and CastStringToLong,
                        // and any other source as it is.
                        CASTLambdaConverter.CodeLinqExpression oExprFormat = CASTLambdaConverter.GetExprFactoryMethod("Call", new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.ClaString")),
                            new CodePrimitiveExpression("Format"), new CodePrimitiveExpression(null));
                        if (ef == EClarType.BOOL)
                            oExprFrom = GetRTLSupportMethod("CastBoolToLong", oExprFrom);
                        else if (ef == EClarType.CHAR)
                        {
                            oExprFrom = CASTLambdaConverter.GetExprFactoryMethod("Call", typeFrom.IsReference ? CASTLambdaConverter.GetExprFactoryMethod("Convert",
                                oExprFrom.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeFrom.InternalType)))) : oExprFrom.Expression, new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                            oExprFrom = GetRTLSupportMethod("CastStringToLong", oExprFrom);
                        }
                        // Format receives a Double, so any source that is not a base real kind
                        // first gets a Convert to System.Double. A LONG of 5, for example, becomes
                        // 5.0 before the target picture is applied.
                        if (!TypeConverter.IsBaseReal(ef))
                        {
                            oExprFrom = CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression,
                                new CodeTypeOfExpression(new ClaCodeTypeReference("System.Double")));
                        }
                        oExprFormat.Parameters.Add(oExprFrom.Expression);
                        oExprFormat.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression("@" + typeTo.Picture)));

                        CASTLambdaConverter.CodeLinqExpression oExprNewClaString = CASTLambdaConverter.GetExprFactoryMethod("New", GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaString"),
                            new CodeTypeReferenceCollection(new CodeTypeReference[]
                            {
                                new ClaCodeTypeReference("System.String"), new ClaCodeTypeReference("Clarion.ClaString.EStringKind")
                            })));

                        oExprNewClaString.Parameters.Add(oExprFormat);
                        oExprNewClaString.Parameters.Add(oExprStrKind);
                        oConvertExpr = oExprNewClaString;
                    }
                    else if (ef == EClarType.BOOL)
                    {
                        // A bool source with no numeric target picture is turned into text by
                        // CastBoolToClaString, which also receives the target kind.
                        CASTLambdaConverter.ICodeLinqExpression oExprNew = GetRTLSupportMethod("CastBoolToClaString", oExprFrom, oExprStrKind);
                        oConvertExpr = oExprNew;
                    }
                    else
                    {
                        // A source that matched none of the branches above becomes text here, for
                        // example a number with no target picture. The text is wrapped in a
                        // ClaString of the target kind. An enum gives its number, not its member
                        // name.
                        CASTLambdaConverter.CodeLinqExpression oExprFromToStr;

                        if (ef == EClarType.ENUM)
                        {
                            oExprFromToStr = CASTLambdaConverter.GetExprFactoryMethod("Call",
                                 CASTLambdaConverter.GetExprFactoryMethod("Call",
                                 new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                 new CodePrimitiveExpression("ToInt32"), new CodePrimitiveExpression(null), oExprFrom.Expression), new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                        }
                        else
                        {
                            oExprFromToStr = CASTLambdaConverter.GetExprFactoryMethod("Call",
                                 typeFrom.IsReference ? CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression,
                                 new CodeTypeOfExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeFrom.InternalType)))) : oExprFrom.Expression,
                                 new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                        }

                        if (ef == EClarType.REAL || ef == EClarType.BFLOAT4 ||
                            ef == EClarType.BFLOAT8 || ef == EClarType.SREAL ||
                            ef == EClarType.DECIMAL)
                        {
                            oExprFromToStr.Parameters.Add(GetClaCulture());
                        }

                        CASTLambdaConverter.CodeLinqExpression oExprNew = CASTLambdaConverter.GetExprFactoryMethod("New", GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaString"),
                            new CodeTypeReferenceCollection(new CodeTypeReference[]
                            {
                                new ClaCodeTypeReference("System.String"), new ClaCodeTypeReference("Clarion.ClaString.EStringKind")
                            })));

                        oExprNew.Parameters.Add(oExprFromToStr);
                        oExprNew.Parameters.Add(oExprStrKind);
                        oConvertExpr = oExprNew;
                    }
                    break;

                case EClarType.BLOB:
                case EClarType.MEMO:
                    // For a blob or memo target, any Clarion string, blob or memo source is
                    // returned as it is, with no change of kind.
                    if (TypeConverter.IsClaStr(ef) || TypeConverter.IsBlobOrMemo(ef))
                    {
                        oConvertExpr = oExprFrom;
                    }
                    else if (ef == EClarType.NULL || ef == EClarType.STRING)
                    {
                        // NULL and STRING sources are wrapped in a new ClaString built from the
                        // string value.
                        CASTLambdaConverter.CodeLinqExpression oExprNew = CASTLambdaConverter.GetExprFactoryMethod("New",
                            GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaString"), new CodeTypeReferenceCollection(new CodeTypeReference[]
                            {
                                new ClaCodeTypeReference("System.String")
                            })));

                        // Blob and memo use the ClaString constructor with a single string
                        // argument, so no kind field is passed.
                        oExprNew.Parameters.Add(oExprFrom.Expression);
                        oConvertExpr = oExprNew;
                    }
                    else if (ef == EClarType.BOOL)
                        oConvertExpr = GetRTLSupportMethod("CastBoolToClaString", oExprFrom);
                    else
                    {
                        // This fallback matches the one in the Clarion string case, except that
                        // the ClaString is built with the single-string constructor and no kind
                        // argument.
                        CASTLambdaConverter.CodeLinqExpression oExprFromToString;

                        if (ef == EClarType.ENUM)
                        {
                            oExprFromToString = CASTLambdaConverter.GetExprFactoryMethod("Call",
                                 CASTLambdaConverter.GetExprFactoryMethod("Call",
                                 new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                 new CodePrimitiveExpression("ToInt32"), new CodePrimitiveExpression(null), oExprFrom.Expression), new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                        }
                        else
                        {
                            oExprFromToString = CASTLambdaConverter.GetExprFactoryMethod("Call",
                                 typeFrom.IsReference ? CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression,
                                 new CodeTypeOfExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeFrom.InternalType)))) : oExprFrom.Expression,
                                 new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                        }

                        if (ef == EClarType.REAL || ef == EClarType.BFLOAT4 ||
                            ef == EClarType.BFLOAT8 || ef == EClarType.SREAL ||
                            ef == EClarType.DECIMAL)
                        {
                            oExprFromToString.Parameters.Add(GetClaCulture());
                        }

                        CASTLambdaConverter.CodeLinqExpression oExprNew = CASTLambdaConverter.GetExprFactoryMethod("New",
                            GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaString"), new CodeTypeReferenceCollection(new CodeTypeReference[]
                            {
                                new ClaCodeTypeReference("System.String")
                            })));

                        oExprNew.Parameters.Add(oExprFromToString);
                        oConvertExpr = oExprNew;
                    }

                    break;

                case EClarType.GROUP:
                    // String-like, blob and memo sources are already ClaStrings and skip straight
                    // to the group fill below.
                    if (TypeConverter.IsClaStr(ef) || TypeConverter.IsBlobOrMemo(ef))
                        oConvertExpr = oExprFrom;
                    else if (ef == EClarType.NULL || ef == EClarType.STRING)
                    {
                        // NULL and STRING sources are wrapped in a ClaString through the
                        // single-string constructor, as in the blob and memo case. For NULL this
                        // ClaString is the final result, because the group fill below is skipped.
                        CASTLambdaConverter.CodeLinqExpression oExprNew = CASTLambdaConverter.GetExprFactoryMethod("New",
                            GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaString"), new CodeTypeReferenceCollection(new CodeTypeReference[]
                            {
                                new ClaCodeTypeReference("System.String")
                            })));

                        oExprNew.Parameters.Add(oExprFrom.Expression);
                        oConvertExpr = oExprNew;
                    }
                    else if (ef == EClarType.BOOL)
                        oConvertExpr = GetRTLSupportMethod("CastBoolToClaString", oExprFrom);
                    else
                    {
                        // Other sources become text in the same way as in the blob and memo case:
                        // an enum by its number, and a reference through its system type. The text
                        // is then wrapped in a ClaString.
                        CASTLambdaConverter.CodeLinqExpression oExprFromToString;

                        if (ef == EClarType.ENUM)
                        {
                            oExprFromToString = CASTLambdaConverter.GetExprFactoryMethod("Call",
                                 CASTLambdaConverter.GetExprFactoryMethod("Call",
                                 new CodeTypeOfExpression(new ClaCodeTypeReference("System.Convert")),
                                 new CodePrimitiveExpression("ToInt32"), new CodePrimitiveExpression(null), oExprFrom.Expression), 
                                 new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                        }
                        else
                        {
                            oExprFromToString = CASTLambdaConverter.GetExprFactoryMethod("Call",
                                 typeFrom.IsReference ? CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression,
                                 new CodeTypeOfExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeFrom.InternalType)))) : oExprFrom.Expression,
                                 new CodePrimitiveExpression("ToString"), new CodePrimitiveExpression(null));
                        }

                        if (ef == EClarType.REAL || ef == EClarType.BFLOAT4 ||
                            ef == EClarType.BFLOAT8 || ef == EClarType.SREAL ||
                            ef == EClarType.DECIMAL)
                        {
                            oExprFromToString.Parameters.Add(TypeConverter.GetClaCulture());
                        }

                        CASTLambdaConverter.CodeLinqExpression oExprNew = CASTLambdaConverter.GetExprFactoryMethod("New",
                            GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaString"), new CodeTypeReferenceCollection(new CodeTypeReference[]
                            {
                                new ClaCodeTypeReference("System.String")
                            })));

                        oExprNew.Parameters.Add(oExprFromToString);
                        oConvertExpr = oExprNew;
                    }

                    // A NULL source stays a bare new ClaString, and no group instance is created.
                    // Every other source is copied into a new instance of the target group.
                    if (ef != EClarType.NULL)
                    {
                        CASTLambdaConverter.CodeLinqExpression oExprCastToGroup = CASTLambdaConverter.GetExprFactoryMethod("Call",
                            new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLGroupSupport")),
                            new CodePrimitiveExpression("CastClarion_ClaStringToClarion_CGroup"), new CodePrimitiveExpression(null));

                        // The name lookup repeats the one in the object-source group branch above,
                        // including the queue case, because a queue target reaches this point with
                        // et rewritten to GROUP.
                        string typeSystemName;

                        if (typeTo.ResolvedElement is CASTQueueDecl)
                            typeSystemName = ((CASTQueueDecl)typeTo.ResolvedElement).GetInnerGroup().FullName;
                        else if (typeTo.ResolvedElement is CASTGroupDecl)
                            typeSystemName = ((CASTGroupDecl)typeTo.ResolvedElement).FullName;
                        else if (typeTo.ResolvedElement is CASTGenericParam)
                            typeSystemName = ((CASTGenericParam)typeTo.ResolvedElement).Name;
                        else
                            typeSystemName = ((CASTClassDecl)typeTo.ResolvedElement).FullName;

                        // Generic parameters, and names without a dot, are referenced as written.
                        // Only dotted names go through ClaCodeTypeReference.
                        CodeTypeReference oTypeSysRef = (typeTo.ResolvedElement is CASTGenericParam || typeSystemName.IndexOf('.') == -1)
                             ? new CodeTypeReference(typeSystemName)
                             : new ClaCodeTypeReference(typeSystemName); 

                        // The new group instance comes first and the ClaString value second. The
                        // closing Convert uses the same type reference as the New node, so the
                        // instance created and the type of the result name the same group.
                        oExprCastToGroup.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("New", new CodeTypeOfExpression(oTypeSysRef)));
                        oExprCastToGroup.Parameters.Add(oConvertExpr.Expression);
                        oConvertExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprCastToGroup, new CodeTypeOfExpression(oTypeSysRef));
                    }

                    break;
            }
            // The result is null when et matched no case of the switch above.
            return oConvertExpr;
        }
    }    
}
