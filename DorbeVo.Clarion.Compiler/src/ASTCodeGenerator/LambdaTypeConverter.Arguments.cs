/*
 * Turns one call argument into an expression-tree fragment whose type fits the method parameter it
 * is passed to, for code built through CASTLambdaConverter. ConvertArgument reads the parameter's
 * expected type and the argument's expression type, then walks one if/else chain in which the
 * first matching case decides the whole result, so branch order is a priority order. Most cases
 * start from CASTLambdaConverter.Convert of the argument and may wrap it in named factory calls
 * such as Convert, New, Call, Property, Field or Quote. By-reference cases instead build
 * references through GetRefToBaseType, GetRefToArrayElem or GetRefToField, and QUEST reference
 * parameters receive a ClaAny built around an IClaReference.
 */
using System;
using System.Linq;
using System.Text;
using ClarionCompiler.AST;
using System.CodeDom;

namespace ClarionCompiler.ASTCodeGenerator
{
    /// <summary>
    /// Converter to wrap arguments compatible with the expected types if the method parameters
    /// </summary>
    partial class LambdaTypeConverter
    {
        /// <summary>
        /// Convert the argument expression to an expression compatible with the expected
        /// parameter type.
        /// </summary>
        internal static CASTLambdaConverter.ICodeLinqExpression ConvertArgument(CASTParameterDecl oParam, CASTExpression oArg)
        {
            // The expected and actual types, and their internal Clarion type codes, are read once
            // up front; every later branch is chosen by comparing these five values.
            CASTElement oResolvedElement = oArg.ResolvedElement;
            CASTType oExpectedType = oParam.Type;
            CASTType oExprType = oArg.GetExprType();
            EClarType eparamcode = oExpectedType.InternalType;
            EClarType eexprcode = oExprType.InternalType;
            // Stays null until a branch assigns it; a branch whose inner conditions all fail
            // leaves it null, and that null is what the method returns.
            CASTLambdaConverter.ICodeLinqExpression oConvertedExpr = null;

            // Delegate parameters are checked first, so any argument passed to a delegate
            // parameter goes through ConvertDelegate whatever its own type is.
            if (eparamcode == EClarType.DELEGATE)
            {
                oConvertedExpr = CASTLambdaConverter.ConvertDelegate(oArg);
            }
            // Pass expressions of type NULL as is to reference parameters
            else if (eexprcode == EClarType.NULL &&
                      (oExpectedType.IsReference || oExpectedType.IsArrayReference))
            {
                // NULL needs no wrapping for a reference or array-reference parameter, so the
                // plain converted argument is used.
                oConvertedExpr = CASTLambdaConverter.Convert(oArg);
            }
            // Get the bytes of a string for an array of bytes
            else if (eparamcode == EClarType.BYTE && oExpectedType.Dimensions > 0 &&
                (TypeConverter.IsClaStr(eexprcode) || TypeConverter.IsBlobOrMemo(eexprcode)))
            {
                // A string, blob or memo passed to a byte array parameter becomes a Call factory
                // expression that invokes GetBytes on the converted value, with null as the last
                // argument.
                oConvertedExpr = CASTLambdaConverter.GetExprFactoryMethod("Call", (CodeExpression)CASTLambdaConverter.Convert(oArg), new CodePrimitiveExpression("GetBytes"), new CodePrimitiveExpression(null));
            }


            // Create a ClaString from an array of bytes
            else if ((TypeConverter.IsClaStr(eparamcode) || TypeConverter.IsBlobOrMemo(eparamcode)) &&
                eexprcode == EClarType.BYTE && oExprType.Dimensions > 0)
            {
                // The reverse of the case above: a New factory call on the ClaString constructor
                // whose single parameter type is the generated type of the byte array argument,
                // fed the converted array.
                oConvertedExpr = CASTLambdaConverter.GetExprFactoryMethod("New", new CodeExpression[]
                { GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaString"), new CodeTypeReferenceCollection(new CodeTypeReference[] { TypeConverter.GenerateClaCodeType(oArg.GetExprType()) })) , (CodeExpression)CASTLambdaConverter.Convert(oArg) });
            }
            // Convert array arguments to the expected array type unless both types are the same
            else if ((oExpectedType.ResolvedDecl.FullName.Equals("System.Array", StringComparison.CurrentCultureIgnoreCase) ||
                    oExpectedType.Dimensions > 0) && (!oParam.IsParams ||
                    oExprType.Dimensions != 0 ||
                    oExprType.ResolvedDecl.FullName.Equals("System.Array", StringComparison.CurrentCultureIgnoreCase)))
            {
                // Object-creation arguments are tracked separately because they are converted even
                // when the element type codes already match.
                bool lIsObjectCreateExpr = oArg is CASTObjectCreateExpr;
                // The plain conversion is kept as the result when no Convert wrapper is needed
                // below.
                oConvertedExpr = CASTLambdaConverter.Convert(oArg);
                CodeTypeReference oTargetType = null;
                // Conversion is skipped only when both type codes are equal and the argument is
                // not a NEW expression; for example a BYTE array variable passed to a BYTE array
                // parameter is passed as is.
                if (!(eparamcode == eexprcode && !lIsObjectCreateExpr))
                {
                    if (oParam.IsParams)
                    {
                        if (!lIsObjectCreateExpr ||
                            (lIsObjectCreateExpr && ((CASTObjectCreateExpr)oArg).Dimensions == 0))
                        {
                            // lNested is false only when the expected type can receive the
                            // argument type directly; it is passed to GenerateClaCodeType together
                            // with true when building the target array type.
                            bool lNested = true;
                            if (oExpectedType.CanReceive(oExprType, false))
                                lNested = false;
                            oTargetType = TypeConverter.GenerateClaCodeType(oExpectedType, true, lNested);
                        }
                    }
                    // Reached for non-params parameters, and for params parameters whose argument
                    // is an object creation with dimensions, so every path that gets here ends
                    // with a target type set.
                    if (oTargetType == null)
                    {
                        bool lNested = true;
                        if (oExpectedType.CanReceive(oExprType, false))
                            lNested = false;
                        oTargetType = TypeConverter.GenerateClaCodeType(oExpectedType, true, lNested);
                    }
                    // The converted array is wrapped in a Convert factory call targeting the
                    // generated array type.
                    oConvertedExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", (CodeExpression)oConvertedExpr, new CodeTypeOfExpression(oTargetType));
                }
            }
            // Pass the any/object reference argument as wrapper value since it is already the wrapper
            // object (e.g. when accessing any field of object [*Any] or self variable)
            else if (eparamcode == EClarType.ANY && oExpectedType.IsReference)
            {
                // An ANY reference parameter takes the argument as is, since it is already the
                // wrapper object.
                oConvertedExpr = CASTLambdaConverter.Convert(oArg);
            }
            // Convert for the expected value types passed by reference
            else if ((oExpectedType.IsValueType() || eparamcode == EClarType.QUEST) &&
                (oExpectedType.IsReference || oParam.ByRef) &&
                (oArg.GetType() == typeof(CASTSimpleReferenceExpr) &&
                oExprType.IsValueType() ||
                (TypeConverter.IsClaStr(eexprcode) || eexprcode == EClarType.ANY ||
                eexprcode == EClarType.OBJECT || eexprcode == EClarType.QUEST)))
            {
                // Under this branch the parameter is a value type or QUEST passed by reference,
                // and the argument is either a simple reference to a value type or a string, ANY,
                // OBJECT or QUEST expression; the inner cases pick the wrapper by argument kind.
                if (TypeConverter.IsAny(oExprType))
                {
                    // Any to a question mark wrapper
                    if (eparamcode == EClarType.QUEST && oExpectedType.IsReference)
                    {
                        // A QUEST reference parameter can take the Any argument without further
                        // wrapping.
                        oConvertedExpr = CASTLambdaConverter.Convert(oArg);
                    }
                    // *Any argument to value by reference and pass the wrapper by value
                    else if (oExpectedType.IsValueType() &&
                             oExpectedType.IsReference)
                    {
                        // For a value type passed by reference, the Any's Reference property is
                        // read and converted to ClaString for string parameters or to the matching
                        // Clarion.RefWraps type otherwise.
                        oConvertedExpr = CASTLambdaConverter.Convert(oArg);
                        string sTypeName;
                        if (TypeConverter.IsClaStr(eparamcode))
                            sTypeName = "Clarion.ClaString";
                        else
                            sTypeName = "Clarion.RefWraps." + TypeConverter.GetRefTypeName(eparamcode);
                        oConvertedExpr =
                            CASTLambdaConverter.GetExprFactoryMethod("Convert",
                                CASTLambdaConverter.GetExprFactoryMethod("Property", (CodeExpression)oConvertedExpr, new CodePrimitiveExpression("Reference")),
                                    new CodeTypeOfExpression(new ClaCodeTypeReference(sTypeName)));
                    }
                }
                else if (eexprcode == EClarType.OBJECT || (eexprcode == EClarType.QUEST && 
                    !((CASTClassDecl)oExprType.ResolvedElement).FullName.Equals("Clarion.ClaAny", StringComparison.CurrentCultureIgnoreCase)))
                {
                    // Object to a question wrapper
                    if (eparamcode == EClarType.QUEST && oExpectedType.IsReference)
                    {
                        // Builds a New factory call with no arguments yet; the ClaAny constructor
                        // and its argument are appended to Parameters in that order.
                        CASTLambdaConverter.CodeLinqExpression oQuestWrapperExpression =
                            CASTLambdaConverter.GetExprFactoryMethod("New",
                                new CodeExpression[0]);

                        // First parameter: the ClaAny constructor whose single parameter type is
                        // Clarion.RefWraps.IClaReference.
                        oQuestWrapperExpression.Parameters.Add(
                            GetConstructorInfo(new 
                                ClaCodeTypeReference("Clarion.ClaAny"), new CodeTypeReferenceCollection(new CodeTypeReference[] { new 
                                ClaCodeTypeReference("Clarion.RefWraps.IClaReference") })));
                        // Second parameter: the converted object cast with a Convert factory call
                        // to IClaReference so it matches that constructor.
                        oQuestWrapperExpression.Parameters.Add(
                            CASTLambdaConverter.GetExprFactoryMethod("Convert",
                                    (CodeExpression)CASTLambdaConverter.Convert(oArg), new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RefWraps.IClaReference"))));

                        oConvertedExpr = oQuestWrapperExpression;
                    }
                    // Object to value by reference - Convert
                    else if (oExpectedType.IsValueType() &&
                             oExpectedType.IsReference)
                    {
                        // The target wrapper type is ClaString for string parameters, otherwise
                        // the Clarion.RefWraps type named by GetRefTypeName for the parameter's
                        // type code.
                        string sTypeName;
                        if (TypeConverter.IsClaStr(eparamcode))
                            sTypeName = "Clarion.ClaString";
                        else
                            sTypeName = "Clarion.RefWraps." + TypeConverter.GetRefTypeName(eparamcode);
                        // Pass the object as is to convert it
                        oConvertedExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", (CodeExpression)CASTLambdaConverter.Convert(oArg), new CodeTypeOfExpression(new ClaCodeTypeReference(sTypeName)));
                    }
                }
                else if (oExprType.IsValueType() && oExprType.IsReference)
                {
                    // The field referenced
                    if (eparamcode == EClarType.QUEST && oExpectedType.IsReference)
                    {
                        // A value type that is already a reference is wrapped the same way as the
                        // object case: New ClaAny over the argument converted to IClaReference.
                        CASTLambdaConverter.CodeLinqExpression oQuestWrapperExpression =
                                CASTLambdaConverter.GetExprFactoryMethod("New",
                                    new CodeExpression[0]);

                        oQuestWrapperExpression.Parameters.Add(
                            GetConstructorInfo(new 
                                ClaCodeTypeReference("Clarion.ClaAny"), new CodeTypeReferenceCollection(new CodeTypeReference[] { new 
                                ClaCodeTypeReference("Clarion.RefWraps.IClaReference") })));
                        oQuestWrapperExpression.Parameters.Add(
                            CASTLambdaConverter.GetExprFactoryMethod("Convert",
                                    (CodeExpression)CASTLambdaConverter.Convert(oArg), new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RefWraps.IClaReference"))));

                        oConvertedExpr = oQuestWrapperExpression;
                    }
                    // Pass the wrapper by value
                    else if (oExpectedType.IsValueType() &&
                             oExpectedType.IsReference)
                    {
                        // The argument is already a reference wrapper, so it is passed by value as
                        // is.
                        oConvertedExpr = CASTLambdaConverter.Convert(oArg);
                    }
                }
                else if (TypeConverter.IsClaStr(eexprcode) && !oExprType.IsReference && oExprType.Dimensions == 0)
                {
                    // A plain, non-array string passed to a QUEST reference parameter is wrapped
                    // in a ClaAny over its IClaReference form; other expected types are not
                    // handled in this case.
                    if (eparamcode == EClarType.QUEST && oExpectedType.IsReference)
                    {
                        CASTLambdaConverter.CodeLinqExpression oQuestWrapperExpression =
                            CASTLambdaConverter.GetExprFactoryMethod("New",
                                new CodeExpression[0]);

                        oQuestWrapperExpression.Parameters.Add(
                            GetConstructorInfo(new 
                                ClaCodeTypeReference("Clarion.ClaAny"), new CodeTypeReferenceCollection(new CodeTypeReference[] { new 
                                ClaCodeTypeReference("Clarion.RefWraps.IClaReference") })));
                        oQuestWrapperExpression.Parameters.Add(
                            CASTLambdaConverter.GetExprFactoryMethod("Convert",
                                    (CodeExpression)CASTLambdaConverter.Convert(oArg), new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RefWraps.IClaReference"))));

                        oConvertedExpr = oQuestWrapperExpression;
                    }
                }
                // Convert the built-in Wrapper type, reference to a construct struct instance
                else if (oExprType.IsValueType() && !oExprType.IsReference && oExprType.Dimensions == 0)
                {
                    // The field referenced
                    if (eparamcode == EClarType.QUEST && oExpectedType.IsReference)
                    {
                        // Here the argument is a plain value, so GetRefToBaseType first builds a
                        // reference to it before it is cast to IClaReference for the ClaAny
                        // constructor.
                        CASTLambdaConverter.CodeLinqExpression oQuestWrapperExpression =
                                CASTLambdaConverter.GetExprFactoryMethod("New",
                                    new CodeExpression[0]);

                        oQuestWrapperExpression.Parameters.Add(
                            GetConstructorInfo(new 
                                ClaCodeTypeReference("Clarion.ClaAny"), new CodeTypeReferenceCollection(new CodeTypeReference[] { new 
                                ClaCodeTypeReference("Clarion.RefWraps.IClaReference") })));
                        oQuestWrapperExpression.Parameters.Add(
                            CASTLambdaConverter.GetExprFactoryMethod("Convert",
                                    (CodeExpression)CASTLambdaConverter.GetRefToBaseType(oArg), new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RefWraps.IClaReference"))));

                        oConvertedExpr = oQuestWrapperExpression;
                    }
                    // Convert value reference
                    else if (oExpectedType.IsValueType() &&
                             oExpectedType.IsReference)
                    {
                        // Generate the reference to this field
                        oConvertedExpr = CASTLambdaConverter.GetRefToBaseType(oArg);
                    }
                    // Expected parameter is passed by value/by reference
                    else if (oExpectedType.IsValueType() && oParam.ByRef)
                    {
                        // For a by-ref value parameter, arguments resolving to namespace-level
                        // elements or to by-ref parameters are passed through unchanged.
                        if (oResolvedElement.ParentObject is CASTNamespace)
                        {
                            oConvertedExpr = CASTLambdaConverter.Convert(oArg);
                        }
                        else if (oResolvedElement is CASTParameterDecl && ((CASTParameterDecl)oResolvedElement).ByRef)
                        {
                            oConvertedExpr = CASTLambdaConverter.Convert(oArg);
                        }
                        else if (oArg.ResolvedElement is IASTNamedObjectDecl &&
                            ((IASTNamedObjectDecl)oArg.ResolvedElement).Referenced)
                        {
                            // A named object marked Referenced is accessed through a Field factory
                            // call, using the field name GetVarWrapperTypeValueName returns for
                            // the parameter's type code.
                            oConvertedExpr = CASTLambdaConverter.GetExprFactoryMethod("Field",
                                (CodeExpression)CASTLambdaConverter.Convert(oArg), new CodePrimitiveExpression(TypeConverter.GetVarWrapperTypeValueName(eparamcode)));
                        }
                        else
                        {
                            // Just pass it as is (accessible BY FIELD unnested variable)
                            oConvertedExpr = CASTLambdaConverter.Convert(oArg);
                        }
                    }
                }
                else if (oExprType.IsValueType() && oExprType.Dimensions > 0)
                {
                    // Pass the value type array as is
                    oConvertedExpr = CASTLambdaConverter.Convert(oArg);
                }
            }
            // Convert the array with indices
            else if (((oExpectedType.IsValueType() && oExpectedType.IsReference) ||
                    (eparamcode == EClarType.QUEST && oExpectedType.IsReference)) &&
                    oExprType.IsValueType() && oArg.Kind == EExprKind.WithIndices &&
                    ((CASTWithIndicesExpr)oArg).Expr.GetExprType().Dimensions > 0)
            {
                // An indexed element of an array, for example A[3] passed to a reference
                // parameter, becomes a reference to that element; the base expression must have at
                // least one dimension to reach this branch.
                oConvertedExpr = CASTLambdaConverter.GetRefToArrayElem((CASTWithIndicesExpr)oArg);
                // QUEST reference parameters additionally get that element reference wrapped in a
                // ClaAny through IClaReference.
                if (eparamcode == EClarType.QUEST && oExpectedType.IsReference)
                {
                    CASTLambdaConverter.CodeLinqExpression oQuestWrapperExpression =
                            CASTLambdaConverter.GetExprFactoryMethod("New",
                                new CodeExpression[0]);

                    oQuestWrapperExpression.Parameters.Add(
                            GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaAny"),
                                new CodeTypeReferenceCollection(new CodeTypeReference[] { new ClaCodeTypeReference("Clarion.RefWraps.IClaReference") })));
                   oQuestWrapperExpression.Parameters.Add(
                        CASTLambdaConverter.GetExprFactoryMethod("Convert",
                                (CodeExpression)oConvertedExpr, new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RefWraps.IClaReference"))));

                    oConvertedExpr = oQuestWrapperExpression;
                }
            }
            // Convert the reference to field
            else if (((oExpectedType.IsValueType() && oExpectedType.IsReference) ||
                    (eparamcode == EClarType.QUEST && oExpectedType.IsReference)) &&
                    oExprType.IsValueType() && oArg.GetType() == typeof(CASTMemberReferenceExpr) &&
                    oResolvedElement.GetType() == typeof(CASTVariableDecl))
            {
                // A member reference resolving to a variable declaration becomes a reference to
                // that field, then gets the same ClaAny wrapping when the parameter is a QUEST
                // reference.
                oConvertedExpr = CASTLambdaConverter.GetRefToField((CASTMemberReferenceExpr)oArg);
                if (eparamcode == EClarType.QUEST && oExpectedType.IsReference)
                {
                    CASTLambdaConverter.CodeLinqExpression oQuestWrapperExpression =
                            CASTLambdaConverter.GetExprFactoryMethod("New",
                                new CodeExpression[0]);

                    oQuestWrapperExpression.Parameters.Add(
                            GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaAny"),
                                new CodeTypeReferenceCollection(new CodeTypeReference[] { new ClaCodeTypeReference("Clarion.RefWraps.IClaReference") })));
                    oQuestWrapperExpression.Parameters.Add(
                        CASTLambdaConverter.GetExprFactoryMethod("Convert",
                                (CodeExpression)oConvertedExpr, new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RefWraps.IClaReference"))));

                    oConvertedExpr = oQuestWrapperExpression;
                }
            }
            // Pass a NULL expression as is to a reference parameter
            else if (oExpectedType.IsReference && eexprcode == EClarType.NULL)
            {
                oConvertedExpr = CASTLambdaConverter.Convert(oArg);
            }
            // Convert the class reference when the expected type differs
            // e.g. class reference passed to a super type
            else if (eparamcode == EClarType.CLASS)
            {
                // Signatures are compared case-insensitively with current-culture rules; if they
                // match, the converted argument is passed unchanged.
                if (!oExpectedType.GetSignature().Equals(oExprType.GetSignature(), StringComparison.CurrentCultureIgnoreCase))
                {
                    CodeExpression expr = (CodeExpression)CASTLambdaConverter.Convert(oArg);
                    // A lambda-expression argument is first wrapped in a Quote factory call, and
                    // only its Expression is kept, before the Convert to the expected class type.
                    if (oExprType.InternalType == EClarType.LAMBDAEXP && eparamcode != EClarType.DELEGATE)
                    {
                        expr = CASTLambdaConverter.GetExprFactoryMethod("Quote", expr).Expression;
                    }
                    oConvertedExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert",
                        expr, new CodeTypeOfExpression(CASTTypeConverter.ConvertType(oExpectedType)));

                }
                else
                {
                    oConvertedExpr = CASTLambdaConverter.Convert(oArg);
                }
            }
            // Convert queue object declared types
            else if (eparamcode == EClarType.QUEUE)
            {
                // The queue names are compared case-insensitively; a queue passed to a parameter
                // of type Clarion.CQueue is also left unconverted.
                bool queuesAreEqual = oExprType.ResolvedDecl.FullName.Equals(oExpectedType.ResolvedDecl.FullName, StringComparison.CurrentCultureIgnoreCase);
                bool compilerQueueToCQueue = eexprcode == EClarType.QUEUE && oExpectedType.ResolvedDecl.FullName.Equals("Clarion.CQueue", StringComparison.CurrentCultureIgnoreCase);
                oConvertedExpr = CASTLambdaConverter.Convert(oArg);
                if (!queuesAreEqual && !compilerQueueToCQueue)
                {
                    // Any other queue pairing gets a Convert factory call to the expected queue
                    // declaration's full type name.
                    oConvertedExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert",
                        (CodeExpression)oConvertedExpr, new CodeTypeOfExpression(new ClaCodeTypeReference(oExpectedType.ResolvedDecl.FullName)));
                }
                
            }
            // Pass string references, using a slice when the indices exceed the dimensions
            else if (TypeConverter.IsClaStr(eparamcode) && (oExpectedType.IsReference))
            {
                // Slicing is detected when there are more indices than dimensions, for example a
                // one-dimensional string array indexed with two indices; indexer declarations are
                // excluded.
                if (oArg is CASTWithIndicesExpr &&
                        oArg.ResolvedElement.GetType() != typeof(CASTIndexerDecl) &&
                        ((CASTWithIndicesExpr)oArg).Expr.GetExprType().Dimensions < ((CASTWithIndicesExpr)oArg).Indices.Count)
                {
                    // We have slicing
                    oConvertedExpr = GetSlicingMethod((CASTWithIndicesExpr)oArg, "GetReferenceToSlice");
                }
                else
                {
                    // Without slicing, the plain conversion is the reference passed.
                    oConvertedExpr = CASTLambdaConverter.Convert(oArg);
                }
                // Convert the expression when the string types differ
                if (eparamcode != eexprcode && !oParam.ByRef)
                {
                    // Only string type codes that differ, with a parameter not marked ByRef, are
                    // converted; the first two inner cases rebuild from oArg, so a slice built
                    // above is replaced in those cases.
                    if (oExpectedType.IsGenericArg &&
                        TypeConverter.IsClaStr(eexprcode) &&
                        TypeConverter.IsObjectOrAny(oExpectedType))
                    {
                        oConvertedExpr = CASTLambdaConverter.Convert(oArg);
                    }
                    else if (oExpectedType.IsGenericArg)
                    {
                        // Generic-argument parameters get the general ConvertExpr conversion
                        // instead of a string cast.
                        oConvertedExpr = ConvertExpr(oExpectedType, oArg);
                    }
                    else
                    {
                        // Other differing string types go through a static Call to
                        // ClaString.CastingToClaString with the reference as its argument.
                        oConvertedExpr = CASTLambdaConverter.GetExprFactoryMethod("Call",
                            new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.ClaString")),
                            new CodePrimitiveExpression("CastingToClaString"),
                            new CodePrimitiveExpression(null), (CodeExpression)oConvertedExpr);
                    }
                }
            }                
            // Convert the picture strings
            else if (eexprcode == EClarType.PICTURE)
            {
                // Picture expressions are converted as if their type were STRING, passing the
                // already converted argument and true to ConvertExpr.
                oConvertedExpr = ConvertExpr(oExpectedType, new CASTType(EClarType.STRING), CASTLambdaConverter.Convert(oArg), true);
            }
            // Convert the expression to the expected type
            else
            {
                // A string argument passed to an object or ANY parameter is passed unchanged.
                if (TypeConverter.IsClaStr(eexprcode) && TypeConverter.IsObjectOrAny(oExpectedType))
                {
                    oConvertedExpr = CASTLambdaConverter.Convert(oArg);
                }
                else
                {
                    CASTType oConvType = oExpectedType;
                    // A params argument that cannot be received as a whole is converted
                    // to the element type
                    if (oParam.IsParams && !oExpectedType.CanReceive(oExprType, false))
                    {
                        // For example a single LONG passed to a params LONG array cannot be
                        // received as a whole, so it is converted to the element type LONG
                        // instead.
                        oConvType = oConvType.GetElemType();
                    }
                    if (TypeConverter.IsNullableType(oExprType) && !TypeConverter.IsNullableType(oExpectedType))
                    {
                        // A nullable argument type makes the target nullable too, so a nullable
                        // value is not converted straight to a non-nullable type.
                        oConvType = oConvType.MakeNullable();
                    }

                    // The general conversion to the chosen target type is the default result of
                    // this fallback branch.
                    oConvertedExpr = ConvertExpr(oConvType, oArg);
                }

                // Every non-NULL argument to an ANY parameter ends up inside a New ClaAny built
                // with the constructor that takes System.Object; NULL stays unwrapped.
                if (eparamcode == EClarType.ANY && eexprcode != EClarType.NULL)
                {
                    CASTLambdaConverter.CodeLinqExpression anyExpression = CASTLambdaConverter.GetExprFactoryMethod("New", new CodeExpression[0]);
                    anyExpression.Parameters.Add(GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaAny"),
                        new CodeTypeReferenceCollection(new CodeTypeReference[] { new ClaCodeTypeReference("System.Object") })));
                    anyExpression.Parameters.Add((CodeExpression)oConvertedExpr);
                    oConvertedExpr = anyExpression;
                }

                // For a QUEST parameter that is not a reference, a wrapped reference argument is
                // converted to the CLR type matching its own Clarion type code; when
                // GetSysTypeByClaType returns null, no conversion is added.
                if (eparamcode == EClarType.QUEST && (TypeConverter.IsWrappedReferenceExpr(oArg) &&
                    !oExpectedType.IsReference))
                {
                    string sClrType = TypeConverter.GetSysTypeByClaType(eexprcode);
                    if (sClrType != null)
                    {
                        oConvertedExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert",
                            (CodeExpression)oConvertedExpr, new CodeTypeOfExpression(new ClaCodeTypeReference(sClrType)));
                    }
                }
            }
            // Whatever the first matching branch built is returned, including null when that
            // branch assigned nothing.
            return oConvertedExpr;
        }

    }
}
