/*
 * Converts a boxed value of any supported runtime type into the type named by strTypeTo, and
 * returns the result boxed as object. The input is normalized first. A reference wrapper is
 * replaced by its Value, and a value accepted by IsConvertableNullableInteranalClarionTypeOfExpr
 * is replaced by GetNullableValue. The normalized value is then tested against one source type at
 * a time, and inside that branch a string switch on the target name picks the conversion, handing
 * parsing and bool or char rules to other RTLSupport Cast helpers. Any source type or target name
 * without a matching case ends in InvalidCastException.
 */
using Clarion;
using System;

namespace Clarion
{
    public partial class RTLSupport
    {
        /// <summary>
        /// Target names are matched exactly and case-sensitively by the string switches. Framework
        /// types use full names such as System.Int32. Clarion types use Clarion.ClaDecimal,
        /// Clarion.ClaString, Clarion.ClaDate and Clarion.ClaTime. The Clarion variants use the
        /// bare names PDECIMAL, ASTRING, CSTRING and PSTRING. A null strTypeTo matches no case
        /// label, so it leads to the InvalidCastException of whichever branch is reached. The
        /// return type is object, so value-type results arrive boxed and must be unboxed by the
        /// caller to the exact type produced.
        /// </summary>
        public static object CastObjectToTypedObject(object oAny, string strTypeTo)
        {
            // Unwrapping comes first so that every type test below sees the referenced value
            // rather than the wrapper that holds it.
            if (oAny is Clarion.RefWraps.IClaReference)
            {
                // Only the wrapper's current Value is converted. The result is a new value that is
                // not linked back to the reference.
                oAny = ((Clarion.RefWraps.IClaReference)oAny).Value;
            }

            // This test runs after the reference unwrap, so a reference that holds such a value is
            // handled too. It also runs before the null test, so whatever GetNullableValue
            // returns, including null, goes through the same null test and type branches below.
            if (IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
            {
                oAny = GetNullableValue(oAny);
            }

            // A null input gives the zero or empty value of the target rather than an error.
            // Numbers become 0, System.String becomes an empty string, and each Clarion string
            // kind becomes an empty ClaString of that kind.
            if (oAny == null)
            {
                switch (strTypeTo)
                {
                    case "System.Boolean": return default(bool);
                    // Char is the one target whose null result is a space rather than
                    // default(char), which would be the character with code 0.
                    case "System.Char": return ' ';
                    case "System.Byte": return default(byte);
                    case "System.SByte": return default(sbyte);
                    case "System.Int16": return default(short);
                    case "System.UInt16": return default(ushort);
                    case "System.Int32": return default(int);
                    case "System.UInt32": return default(uint);
                    case "System.Int64": return default(long);
                    case "System.UInt64": return default(ulong);
                    case "System.Single": return default(float);
                    case "System.Double": return default(double);
                    case "System.Decimal": return default(decimal);
                    // ClaDecimal results here and in every later branch use the same -1, -1
                    // leading constructor arguments. Only the value and the EDecimalKind differ:
                    // Normal for Clarion.ClaDecimal and Packed for PDECIMAL.
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, 0, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, 0, ClaDecimal.EDecimalKind.Packed);
                    case "System.String": return "";
                    // Each Clarion string target name maps to one EStringKind throughout the
                    // method: Clarion.ClaString to Normal, ASTRING to Any, CSTRING to C and
                    // PSTRING to Pascal.
                    case "Clarion.ClaString": return new ClaString("", ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString("", ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString("", ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString("", ClaString.EStringKind.Pascal);
                    // The null path has no System.DateTime case, so a null requested as DateTime
                    // throws. Non-null ClaDate, ClaTime, DateTime and ClaAny inputs do accept that
                    // target.
                    case "Clarion.ClaDate": return default(ClaDate);
                    case "Clarion.ClaTime": return default(ClaTime);
                }

                // Target names not listed above, including Clarion.ClaString.Buffer and
                // System.DateTime, throw for a null input.
                throw new InvalidCastException();
            }

            // Bool branch: every numeric target and both date and time constructors take their
            // value from CastBoolToLong. Changing that helper therefore changes every numeric
            // result of a boolean.
            if (oAny is bool)
            {
                // targetType is only a local copy of strTypeTo. Some branches switch on the copy
                // and others on strTypeTo directly, with the same effect.
                var targetType = strTypeTo;
                switch (targetType)
                {
                    // In most branches the same-type target returns the boxed input itself, so no
                    // new box is made. The enum, ClaString, ClaDate and ClaTime branches build a
                    // new value instead.
                    case "System.Boolean": return oAny;
                    case "System.Char": return CastBoolToChar((bool)oAny);
                    case "System.Byte": return (byte)CastBoolToLong((bool)oAny);
                    case "System.SByte": return (sbyte)CastBoolToLong((bool)oAny);
                    case "System.Int16": return (short)CastBoolToLong((bool)oAny);
                    case "System.UInt16": return (ushort)CastBoolToLong((bool)oAny);
                    case "System.Int32": return (int)CastBoolToLong((bool)oAny);
                    case "System.UInt32": return (uint)CastBoolToLong((bool)oAny);
                    case "System.Int64": return CastBoolToLong((bool)oAny);
                    case "System.UInt64": return (ulong)CastBoolToLong((bool)oAny);
                    case "System.Single": return (float)CastBoolToLong((bool)oAny);
                    case "System.Double": return (double)CastBoolToLong((bool)oAny);
                    case "System.Decimal": return (decimal)CastBoolToLong((bool)oAny);
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, CastBoolToLong((bool)oAny), ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, CastBoolToLong((bool)oAny), ClaDecimal.EDecimalKind.Packed);
                    // System.String yields "1" or "0", while the four ClaString kinds below yield
                    // "True" or "False". Code that compares results across these targets must
                    // allow for the different text.
                    case "System.String": return (bool)(oAny) ? "1" : "0";
                    case "Clarion.ClaString": return (bool)(oAny) ? new ClaString("True", ClaString.EStringKind.Normal) : new ClaString("False", ClaString.EStringKind.Normal);
                    case "ASTRING": return (bool)(oAny) ? new ClaString("True", ClaString.EStringKind.Any) : new ClaString("False", ClaString.EStringKind.Any);
                    case "CSTRING": return (bool)(oAny) ? new ClaString("True", ClaString.EStringKind.C) : new ClaString("False", ClaString.EStringKind.C);
                    case "PSTRING": return (bool)(oAny) ? new ClaString("True", ClaString.EStringKind.Pascal) : new ClaString("False", ClaString.EStringKind.Pascal);
                    case "Clarion.ClaDate": return new ClaDate((int)CastBoolToLong((bool)oAny));
                    case "Clarion.ClaTime": return new ClaTime((int)CastBoolToLong((bool)oAny));
                }

                // Every source branch ends in its own throw, so an unsupported target name never
                // falls through to a later source test.
                throw new InvalidCastException();
            }

            // Char branch: numeric targets do not use the character's code. The char is turned
            // into a one-character string and handed to CastStringToLong, so '7' is read as the
            // text "7" rather than as its code point.
            if (oAny is char)
            {
                var targetType = strTypeTo;
                switch (targetType)
                {
                    // CastCharToBool decides the boolean for a char, a separate helper from the
                    // CastStringToBool used for string sources.
                    case "System.Boolean": return CastCharToBool((char)oAny);
                    case "System.Char": return oAny;
                    case "System.Byte": return (byte)CastStringToLong(((char)oAny).ToString());
                    case "System.SByte": return (sbyte)CastStringToLong(((char)oAny).ToString());
                    case "System.Int16": return (short)CastStringToLong(((char)oAny).ToString());
                    case "System.UInt16": return (ushort)CastStringToLong(((char)oAny).ToString());
                    case "System.Int32": return (int)CastStringToLong(((char)oAny).ToString());
                    case "System.UInt32": return (uint)CastStringToLong(((char)oAny).ToString());
                    case "System.Int64": return CastStringToLong(((char)oAny).ToString());
                    case "System.UInt64": return (ulong)CastStringToLong(((char)oAny).ToString());
                    // Single and Double also go through CastStringToLong here, unlike the string
                    // branch, which uses CastStringToReal. The result is therefore always a whole
                    // number.
                    case "System.Single": return (float)CastStringToLong(((char)oAny).ToString());
                    case "System.Double": return (double)CastStringToLong(((char)oAny).ToString());
                    // Decimal and both ClaDecimal targets instead use CastStringToDecimal and
                    // CastStringToClaDecimal on the same one-character string.
                    case "System.Decimal": return CastStringToDecimal(((char)oAny).ToString());
                    case "Clarion.ClaDecimal": return CastStringToClaDecimal(((char)oAny).ToString(), ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return CastStringToClaDecimal(((char)oAny).ToString(), ClaDecimal.EDecimalKind.Packed);
                    // The char becomes a one-character string, so '5' gives "5".
                    case "System.String": return ((char)oAny).ToString();
                    case "Clarion.ClaString": return new ClaString(((char)oAny).ToString(), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((char)oAny).ToString(), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((char)oAny).ToString(), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((char)oAny).ToString(), ClaString.EStringKind.Pascal);
                    // Date and time also parse the one-character text through CastStringToLong
                    // before narrowing it to int.
                    case "Clarion.ClaDate": return new ClaDate((int)CastStringToLong(((char)oAny).ToString()));
                    case "Clarion.ClaTime": return new ClaTime((int)CastStringToLong(((char)oAny).ToString()));
                }

                throw new InvalidCastException();
            }

            // Byte branch: integral targets use plain C# casts. In the default unchecked context,
            // a narrowing cast keeps the low bits, so byte 200 cast to System.SByte gives -56.
            if (oAny is byte)
            {
                var targetType = strTypeTo;
                switch (targetType)
                {
                    // Boolean and Char targets go through CastNumToBool and CastNumToChar, which
                    // every numeric branch from byte to double shares. The decimal and ClaDecimal
                    // branches use their own helpers instead.
                    case "System.Boolean": return CastNumToBool((byte)oAny);
                    case "System.Char": return CastNumToChar((byte)oAny);
                    case "System.Byte": return oAny;
                    case "System.SByte": return (sbyte)(byte)oAny;
                    case "System.Int16": return (short)(byte)oAny;
                    case "System.UInt16": return (ushort)(byte)oAny;
                    case "System.Int32": return (int)(byte)oAny;
                    case "System.UInt32": return (uint)(byte)oAny;
                    case "System.Int64": return (long)(byte)oAny;
                    case "System.UInt64": return (ulong)(byte)oAny;
                    case "System.Single": return (float)(byte)oAny;
                    case "System.Double": return (double)(byte)oAny;
                    case "System.Decimal": return (decimal)(byte)oAny;
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, (byte)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, (byte)oAny, ClaDecimal.EDecimalKind.Packed);
                    // Numeric text is formatted with the ClaCulture provider in every plain
                    // numeric branch. The ClaDecimal, ClaDate and ClaTime branches further down
                    // call ToString() without a provider.
                    case "System.String": return ((byte)oAny).ToString(ClaCulture);
                    case "Clarion.ClaString": return new ClaString(((byte)oAny).ToString(ClaCulture), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((byte)oAny).ToString(ClaCulture), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((byte)oAny).ToString(ClaCulture), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((byte)oAny).ToString(ClaCulture), ClaString.EStringKind.Pascal);
                    // A byte widens implicitly to the ClaDate and ClaTime constructor argument, so
                    // 5 becomes new ClaDate(5).
                    case "Clarion.ClaDate": return new ClaDate((byte)oAny);
                    case "Clarion.ClaTime": return new ClaTime((byte)oAny);
                }

                throw new InvalidCastException();
            }

            // Sbyte branch: when unchecked, a negative value cast to an unsigned target wraps, so
            // -1 gives 255 as System.Byte and 65535 as System.UInt16.
            if (oAny is sbyte)
            {
                var targetType = strTypeTo;
                switch (targetType)
                {
                    case "System.Boolean": return CastNumToBool((sbyte)oAny);
                    case "System.Char": return CastNumToChar((sbyte)oAny);
                    case "System.Byte": return (byte)(sbyte)oAny;
                    case "System.SByte": return oAny;
                    case "System.Int16": return (short)(sbyte)oAny;
                    case "System.UInt16": return (ushort)(sbyte)oAny;
                    case "System.Int32": return (int)(sbyte)oAny;
                    case "System.UInt32": return (uint)(sbyte)oAny;
                    case "System.Int64": return (long)(sbyte)oAny;
                    case "System.UInt64": return (ulong)(sbyte)oAny;
                    case "System.Single": return (float)(sbyte)oAny;
                    case "System.Double": return (double)(sbyte)oAny;
                    case "System.Decimal": return (decimal)(sbyte)oAny;
                    // The ClaDecimal constructor receives the signed value unchanged, so -3 stays
                    // -3 here, unlike the wrapped unsigned targets above.
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, (sbyte)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, (sbyte)oAny, ClaDecimal.EDecimalKind.Packed);
                    case "System.String": return ((sbyte)oAny).ToString(ClaCulture);
                    case "Clarion.ClaString": return new ClaString(((sbyte)oAny).ToString(ClaCulture), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((sbyte)oAny).ToString(ClaCulture), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((sbyte)oAny).ToString(ClaCulture), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((sbyte)oAny).ToString(ClaCulture), ClaString.EStringKind.Pascal);
                    case "Clarion.ClaDate": return new ClaDate((sbyte)oAny);
                    case "Clarion.ClaTime": return new ClaTime((sbyte)oAny);
                }

                throw new InvalidCastException();
            }

            // Short branch: the same pattern as byte. Narrowing to System.Byte keeps the low 8
            // bits, so 300 becomes 44 when unchecked.
            if (oAny is short)
            {
                var targetType = strTypeTo;
                switch (targetType)
                {
                    case "System.Boolean": return CastNumToBool((short)oAny);
                    case "System.Char": return CastNumToChar((short)oAny);
                    case "System.Byte": return (byte)(short)oAny;
                    case "System.SByte": return (sbyte)(short)oAny;
                    case "System.Int16": return oAny;
                    case "System.UInt16": return (ushort)(short)oAny;
                    case "System.Int32": return (int)(short)oAny;
                    case "System.UInt32": return (uint)(short)oAny;
                    case "System.Int64": return (long)(short)oAny;
                    case "System.UInt64": return (ulong)(short)oAny;
                    case "System.Single": return (float)(short)oAny;
                    case "System.Double": return (double)(short)oAny;
                    case "System.Decimal": return (decimal)(short)oAny;
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, (short)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, (short)oAny, ClaDecimal.EDecimalKind.Packed);
                    case "System.String": return ((short)oAny).ToString(ClaCulture);
                    case "Clarion.ClaString": return new ClaString(((short)oAny).ToString(ClaCulture), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((short)oAny).ToString(ClaCulture), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((short)oAny).ToString(ClaCulture), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((short)oAny).ToString(ClaCulture), ClaString.EStringKind.Pascal);
                    case "Clarion.ClaDate": return new ClaDate((short)oAny);
                    case "Clarion.ClaTime": return new ClaTime((short)oAny);
                }

                throw new InvalidCastException();
            }

            // Ushort branch: when unchecked, values above 32767 turn negative as System.Int16, so
            // 40000 gives -25536.
            if (oAny is ushort)
            {
                var targetType = strTypeTo;
                switch (targetType)
                {
                    case "System.Boolean": return CastNumToBool((ushort)oAny);
                    case "System.Char": return CastNumToChar((ushort)oAny);
                    case "System.Byte": return (byte)(ushort)oAny;
                    case "System.SByte": return (sbyte)(ushort)oAny;
                    case "System.Int16": return (short)(ushort)oAny;
                    case "System.UInt16": return oAny;
                    case "System.Int32": return (int)(ushort)oAny;
                    case "System.UInt32": return (uint)(ushort)oAny;
                    case "System.Int64": return (long)(ushort)oAny;
                    case "System.UInt64": return (ulong)(ushort)oAny;
                    case "System.Single": return (float)(ushort)oAny;
                    case "System.Double": return (double)(ushort)oAny;
                    case "System.Decimal": return (decimal)(ushort)oAny;
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, (ushort)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, (ushort)oAny, ClaDecimal.EDecimalKind.Packed);
                    case "System.String": return ((ushort)oAny).ToString(ClaCulture);
                    case "Clarion.ClaString": return new ClaString(((ushort)oAny).ToString(ClaCulture), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((ushort)oAny).ToString(ClaCulture), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((ushort)oAny).ToString(ClaCulture), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((ushort)oAny).ToString(ClaCulture), ClaString.EStringKind.Pascal);
                    case "Clarion.ClaDate": return new ClaDate((ushort)oAny);
                    case "Clarion.ClaTime": return new ClaTime((ushort)oAny);
                }

                throw new InvalidCastException();
            }

            // Int branch: the Int32 target returns the same boxed object. Other integral targets
            // truncate or wrap, so -1 as System.UInt32 gives 4294967295 in an unchecked context.
            if (oAny is int)
            {
                var targetType = strTypeTo;
                switch (targetType)
                {
                    case "System.Boolean": return CastNumToBool((int)oAny);
                    case "System.Char": return CastNumToChar((int)oAny);
                    case "System.Byte": return (byte)(int)oAny;
                    case "System.SByte": return (sbyte)(int)oAny;
                    case "System.Int16": return (short)(int)oAny;
                    case "System.UInt16": return (ushort)(int)oAny;
                    case "System.Int32": return oAny;
                    case "System.UInt32": return (uint)(int)oAny;
                    case "System.Int64": return (long)(int)oAny;
                    case "System.UInt64": return (ulong)(int)oAny;
                    case "System.Single": return (float)(int)oAny;
                    case "System.Double": return (double)(int)oAny;
                    case "System.Decimal": return (decimal)(int)oAny;
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, (int)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, (int)oAny, ClaDecimal.EDecimalKind.Packed);
                    case "System.String": return ((int)oAny).ToString(ClaCulture);
                    case "Clarion.ClaString": return new ClaString(((int)oAny).ToString(ClaCulture), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((int)oAny).ToString(ClaCulture), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((int)oAny).ToString(ClaCulture), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((int)oAny).ToString(ClaCulture), ClaString.EStringKind.Pascal);
                    // An int passes straight to the ClaDate and ClaTime constructors. The wider
                    // sources below reach them only after an explicit (int) cast.
                    case "Clarion.ClaDate": return new ClaDate((int)oAny);
                    case "Clarion.ClaTime": return new ClaTime((int)oAny);
                }

                throw new InvalidCastException();
            }

            // Enum branch: a boxed enum fails the "is int" test above even when its underlying
            // type is int, so it lands here. The unboxing cast (int)oAny succeeds only when the
            // enum's underlying type is Int32. An enum backed by byte, long or any other type
            // throws InvalidCastException at that cast, whatever the target.
            if (oAny is Enum)
            {
                switch (strTypeTo)
                {
                    case "System.Boolean": return CastNumToBool((int)oAny);
                    case "System.Char": return CastNumToChar((int)oAny);
                    case "System.Byte": return (byte)(int)oAny;
                    case "System.SByte": return (sbyte)(int)oAny;
                    case "System.Int16": return (short)(int)oAny;
                    case "System.UInt16": return (ushort)(int)oAny;
                    // Unlike the int branch, this case unboxes the enum, so the caller gets a
                    // plain int rather than the enum value itself.
                    case "System.Int32": return (int)oAny;
                    case "System.UInt32": return (uint)(int)oAny;
                    case "System.Int64": return (long)(int)oAny;
                    case "System.UInt64": return (ulong)(int)oAny;
                    case "System.Single": return (float)(int)oAny;
                    case "System.Double": return (double)(int)oAny;
                    case "System.Decimal": return (decimal)(int)oAny;
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, (int)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, (int)oAny, ClaDecimal.EDecimalKind.Packed);
                    // The text is the numeric value, not the enum member name, because the enum is
                    // unboxed to int before ToString.
                    case "System.String": return ((int)oAny).ToString(ClaCulture);
                    case "Clarion.ClaString": return new ClaString(((int)oAny).ToString(ClaCulture), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((int)oAny).ToString(ClaCulture), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((int)oAny).ToString(ClaCulture), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((int)oAny).ToString(ClaCulture), ClaString.EStringKind.Pascal);
                    case "Clarion.ClaDate": return new ClaDate((int)oAny);
                    case "Clarion.ClaTime": return new ClaTime((int)oAny);
                }

                throw new InvalidCastException();
            }

            // Uint branch: when narrowed, values above int.MaxValue turn negative, both for
            // System.Int32 and for the date and time constructors. In an unchecked context,
            // 3000000000 becomes -1294967296.
            if (oAny is uint)
            {
                switch (strTypeTo)
                {
                    case "System.Boolean": return CastNumToBool((uint)oAny);
                    case "System.Char": return CastNumToChar((uint)oAny);
                    case "System.Byte": return (byte)(uint)oAny;
                    case "System.SByte": return (sbyte)(uint)oAny;
                    case "System.Int16": return (short)(uint)oAny;
                    case "System.UInt16": return (ushort)(uint)oAny;
                    case "System.Int32": return (int)(uint)oAny;
                    case "System.UInt32": return oAny;
                    case "System.Int64": return (long)(uint)oAny;
                    case "System.UInt64": return (ulong)(uint)oAny;
                    case "System.Single": return (float)(uint)oAny;
                    case "System.Double": return (double)(uint)oAny;
                    case "System.Decimal": return (decimal)(uint)oAny;
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, (uint)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, (uint)oAny, ClaDecimal.EDecimalKind.Packed);
                    case "System.String": return ((uint)oAny).ToString(ClaCulture);
                    case "Clarion.ClaString": return new ClaString(((uint)oAny).ToString(ClaCulture), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((uint)oAny).ToString(ClaCulture), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((uint)oAny).ToString(ClaCulture), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((uint)oAny).ToString(ClaCulture), ClaString.EStringKind.Pascal);
                    // The uint is narrowed to int before the constructor, so 4294967295 reaches
                    // ClaDate as -1 when unchecked.
                    case "Clarion.ClaDate": return new ClaDate((int)(uint)oAny);
                    case "Clarion.ClaTime": return new ClaTime((int)(uint)oAny);
                }

                throw new InvalidCastException();
            }

            // Long branch: ClaDate and ClaTime need an explicit narrowing to int, so only the low
            // 32 bits of a large value reach the constructor when unchecked. For example,
            // 4294967297 becomes 1.
            if (oAny is long)
            {
                switch (strTypeTo)
                {
                    case "System.Boolean": return CastNumToBool((long)oAny);
                    case "System.Char": return CastNumToChar((long)oAny);
                    case "System.Byte": return (byte)(long)oAny;
                    case "System.SByte": return (sbyte)(long)oAny;
                    case "System.Int16": return (short)(long)oAny;
                    case "System.UInt16": return (ushort)(long)oAny;
                    case "System.Int32": return (int)(long)oAny;
                    case "System.UInt32": return (uint)(long)oAny;
                    case "System.Int64": return oAny;
                    case "System.UInt64": return (ulong)(long)oAny;
                    // Single and Double can lose precision beyond their significand. As a double,
                    // 9007199254740993 rounds to 9007199254740992.
                    case "System.Single": return (float)(long)oAny;
                    case "System.Double": return (double)(long)oAny;
                    case "System.Decimal": return (decimal)(long)oAny;
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, (long)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, (long)oAny, ClaDecimal.EDecimalKind.Packed);
                    case "System.String": return ((long)oAny).ToString(ClaCulture);
                    case "Clarion.ClaString": return new ClaString(((long)oAny).ToString(ClaCulture), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((long)oAny).ToString(ClaCulture), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((long)oAny).ToString(ClaCulture), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((long)oAny).ToString(ClaCulture), ClaString.EStringKind.Pascal);
                    case "Clarion.ClaDate": return new ClaDate((int)(long)oAny);
                    case "Clarion.ClaTime": return new ClaTime((int)(long)oAny);
                }

                throw new InvalidCastException();
            }

            // Ulong branch: when unchecked, values above long.MaxValue become negative as
            // System.Int64, so 18446744073709551615 gives -1.
            if (oAny is ulong)
            {
                switch (strTypeTo)
                {
                    case "System.Boolean": return CastNumToBool((ulong)oAny);
                    case "System.Char": return CastNumToChar((ulong)oAny);
                    case "System.Byte": return (byte)(ulong)oAny;
                    case "System.SByte": return (sbyte)(ulong)oAny;
                    case "System.Int16": return (short)(ulong)oAny;
                    case "System.UInt16": return (ushort)(ulong)oAny;
                    case "System.Int32": return (int)(ulong)oAny;
                    case "System.UInt32": return (uint)(ulong)oAny;
                    case "System.Int64": return (long)(ulong)oAny;
                    case "System.UInt64": return oAny;
                    case "System.Single": return (float)(ulong)oAny;
                    case "System.Double": return (double)(ulong)oAny;
                    case "System.Decimal": return (decimal)(ulong)oAny;
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, (ulong)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, (ulong)oAny, ClaDecimal.EDecimalKind.Packed);
                    case "System.String": return ((ulong)oAny).ToString(ClaCulture);
                    case "Clarion.ClaString": return new ClaString(((ulong)oAny).ToString(ClaCulture), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((ulong)oAny).ToString(ClaCulture), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((ulong)oAny).ToString(ClaCulture), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((ulong)oAny).ToString(ClaCulture), ClaString.EStringKind.Pascal);
                    case "Clarion.ClaDate": return new ClaDate((int)(ulong)oAny);
                    case "Clarion.ClaTime": return new ClaTime((int)(ulong)oAny);
                }

                throw new InvalidCastException();
            }

            // Float branch: integral targets truncate toward zero, so 2.9f gives 2 and -2.9f gives
            // -2.
            if (oAny is float)
            {
                switch (strTypeTo)
                {
                    case "System.Boolean": return CastNumToBool((float)oAny);
                    case "System.Char": return CastNumToChar((float)oAny);
                    case "System.Byte": return (byte)(float)oAny;
                    case "System.SByte": return (sbyte)(float)oAny;
                    case "System.Int16": return (short)(float)oAny;
                    case "System.UInt16": return (ushort)(float)oAny;
                    case "System.Int32": return (int)(float)oAny;
                    case "System.UInt32": return (uint)(float)oAny;
                    case "System.Int64": return (long)(float)oAny;
                    case "System.UInt64": return (ulong)(float)oAny;
                    case "System.Single": return oAny;
                    case "System.Double": return (double)(float)oAny;
                    // An explicit float-to-decimal cast throws OverflowException for NaN,
                    // infinities and magnitudes beyond decimal's range.
                    case "System.Decimal": return (decimal)(float)oAny;
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, (float)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, (float)oAny, ClaDecimal.EDecimalKind.Packed);
                    case "System.String": return ((float)oAny).ToString(ClaCulture);
                    case "Clarion.ClaString": return new ClaString(((float)oAny).ToString(ClaCulture), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((float)oAny).ToString(ClaCulture), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((float)oAny).ToString(ClaCulture), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((float)oAny).ToString(ClaCulture), ClaString.EStringKind.Pascal);
                    // The float is truncated to int first, so 45000.9f builds ClaDate(45000).
                    case "Clarion.ClaDate": return new ClaDate((int)(float)oAny);
                    case "Clarion.ClaTime": return new ClaTime((int)(float)oAny);
                }

                throw new InvalidCastException();
            }

            // Double branch: the same truncating casts as the float branch. Narrowing to
            // System.Single rounds to the nearest float.
            if (oAny is double)
            {
                switch (strTypeTo)
                {
                    case "System.Boolean": return CastNumToBool((double)oAny);
                    case "System.Char": return CastNumToChar((double)oAny);
                    case "System.Byte": return (byte)(double)oAny;
                    case "System.SByte": return (sbyte)(double)oAny;
                    case "System.Int16": return (short)(double)oAny;
                    case "System.UInt16": return (ushort)(double)oAny;
                    case "System.Int32": return (int)(double)oAny;
                    case "System.UInt32": return (uint)(double)oAny;
                    case "System.Int64": return (long)(double)oAny;
                    case "System.UInt64": return (ulong)(double)oAny;
                    case "System.Single": return (float)(double)oAny;
                    case "System.Double": return oAny;
                    // As with float, the explicit double-to-decimal cast throws OverflowException
                    // for NaN, infinities and magnitudes beyond decimal's range.
                    case "System.Decimal": return (decimal)(double)oAny;
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, (double)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, (double)oAny, ClaDecimal.EDecimalKind.Packed);
                    case "System.String": return ((double)oAny).ToString(ClaCulture);
                    case "Clarion.ClaString": return new ClaString(((double)oAny).ToString(ClaCulture), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((double)oAny).ToString(ClaCulture), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((double)oAny).ToString(ClaCulture), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((double)oAny).ToString(ClaCulture), ClaString.EStringKind.Pascal);
                    case "Clarion.ClaDate": return new ClaDate((int)(double)oAny);
                    case "Clarion.ClaTime": return new ClaTime((int)(double)oAny);
                }

                throw new InvalidCastException();
            }

            // Decimal branch: integral targets go through double first, so the final cast follows
            // double-to-integer rules and truncates. For example, -2.7m becomes -2.7 and then -2.
            if (oAny is decimal)
            {
                switch (strTypeTo)
                {
                    // Boolean and Char use the decimal-specific helpers CastDecimalToBool and
                    // CastDecimalToChar instead of the CastNumTo pair used by the other numeric
                    // branches.
                    case "System.Boolean": return CastDecimalToBool((decimal)oAny);
                    case "System.Char": return CastDecimalToChar((decimal)oAny);
                    // Because of the double step, large values may be rounded before the integral
                    // cast. For example, 9007199254740993m becomes 9007199254740992 as
                    // System.Int64.
                    case "System.Byte": return (byte)(double)(decimal)oAny;
                    case "System.SByte": return (sbyte)(double)(decimal)oAny;
                    case "System.Int16": return (short)(double)(decimal)oAny;
                    case "System.UInt16": return (ushort)(double)(decimal)oAny;
                    case "System.Int32": return (int)(double)(decimal)oAny;
                    case "System.UInt32": return (uint)(double)(decimal)oAny;
                    case "System.Int64": return (long)(double)(decimal)oAny;
                    case "System.UInt64": return (ulong)(double)(decimal)oAny;
                    // Single and Double convert the decimal directly, with no intermediate step.
                    case "System.Single": return (float)(decimal)oAny;
                    case "System.Double": return (double)(decimal)oAny;
                    case "System.Decimal": return oAny;
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, (decimal)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, (decimal)oAny, ClaDecimal.EDecimalKind.Packed);
                    case "System.String": return ((decimal)oAny).ToString(ClaCulture);
                    case "Clarion.ClaString": return new ClaString(((decimal)oAny).ToString(ClaCulture), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((decimal)oAny).ToString(ClaCulture), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((decimal)oAny).ToString(ClaCulture), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((decimal)oAny).ToString(ClaCulture), ClaString.EStringKind.Pascal);
                    // Date and time also pass through double before narrowing to int, so a
                    // fractional decimal is truncated toward zero.
                    case "Clarion.ClaDate": return new ClaDate((int)(double)(decimal)oAny);
                    case "Clarion.ClaTime": return new ClaTime((int)(double)(decimal)oAny);
                }

                throw new InvalidCastException();
            }

            // Normal ClaDecimal branch: the Kind test picks this branch, and the Packed test below
            // picks the other. Boolean and Char use CastClaDecimalToBool and CastClaDecimalToChar.
            if (oAny is ClaDecimal && ((ClaDecimal)oAny).Kind == ClaDecimal.EDecimalKind.Normal)
            {
                switch (strTypeTo)
                {
                    case "System.Boolean": return CastClaDecimalToBool((ClaDecimal)oAny);
                    case "System.Char": return CastClaDecimalToChar((ClaDecimal)oAny);
                    // These casts call ClaDecimal's explicit conversion operators, so range and
                    // rounding behaviour is decided inside ClaDecimal rather than by C# numeric
                    // rules.
                    case "System.Byte": return (byte)(ClaDecimal)oAny;
                    case "System.SByte": return (sbyte)(ClaDecimal)oAny;
                    case "System.Int16": return (short)(ClaDecimal)oAny;
                    case "System.UInt16": return (ushort)(ClaDecimal)oAny;
                    case "System.Int32": return (int)(ClaDecimal)oAny;
                    case "System.UInt32": return (uint)(ClaDecimal)oAny;
                    case "System.Int64": return (long)(ClaDecimal)oAny;
                    case "System.UInt64": return (ulong)(ClaDecimal)oAny;
                    case "System.Single": return (float)(ClaDecimal)oAny;
                    case "System.Double": return (double)(ClaDecimal)oAny;
                    case "System.Decimal": return (decimal)(ClaDecimal)oAny;
                    // The same-kind target returns the input, while the Packed target builds a new
                    // ClaDecimal from it with the usual -1, -1 arguments.
                    case "Clarion.ClaDecimal": return (ClaDecimal)oAny;
                    case "PDECIMAL": return (new ClaDecimal(-1, -1, (ClaDecimal)oAny, ClaDecimal.EDecimalKind.Packed));
                    // The text comes from ClaDecimal.ToString() with no culture argument, unlike
                    // the plain numeric branches, which pass ClaCulture.
                    case "System.String": return ((ClaDecimal)oAny).ToString();
                    case "Clarion.ClaString": return new ClaString(((ClaDecimal)oAny).ToString(), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((ClaDecimal)oAny).ToString(), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((ClaDecimal)oAny).ToString(), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((ClaDecimal)oAny).ToString(), ClaString.EStringKind.Pascal);
                    // Both date and time go through ClaDecimal's explicit int conversion before
                    // construction.
                    case "Clarion.ClaDate": return new ClaDate((int)(ClaDecimal)oAny);
                    case "Clarion.ClaTime": return new ClaTime((int)(ClaDecimal)oAny);
                }

                throw new InvalidCastException();
            }

            // Packed ClaDecimal branch: mirrors the Normal branch with the two ClaDecimal targets
            // swapped. PDECIMAL returns the input, and Clarion.ClaDecimal builds a Normal copy.
            if (oAny is ClaDecimal && ((ClaDecimal)oAny).Kind == ClaDecimal.EDecimalKind.Packed)
            {
                switch (strTypeTo)
                {
                    case "System.Boolean": return CastClaDecimalToBool((ClaDecimal)oAny);
                    case "System.Char": return CastClaDecimalToChar((ClaDecimal)oAny);
                    case "System.Byte": return (byte)(ClaDecimal)oAny;
                    case "System.SByte": return (sbyte)(ClaDecimal)oAny;
                    case "System.Int16": return (short)(ClaDecimal)oAny;
                    case "System.UInt16": return (ushort)(ClaDecimal)oAny;
                    case "System.Int32": return (int)(ClaDecimal)oAny;
                    case "System.UInt32": return (uint)(ClaDecimal)oAny;
                    case "System.Int64": return (long)(ClaDecimal)oAny;
                    case "System.UInt64": return (ulong)(ClaDecimal)oAny;
                    case "System.Single": return (float)(ClaDecimal)oAny;
                    case "System.Double": return (double)(ClaDecimal)oAny;
                    case "System.Decimal": return (decimal)(ClaDecimal)oAny;
                    case "Clarion.ClaDecimal": return (new ClaDecimal(-1, -1, (ClaDecimal)oAny, ClaDecimal.EDecimalKind.Normal));
                    case "PDECIMAL": return (ClaDecimal)oAny;
                    case "System.String": return ((ClaDecimal)oAny).ToString();
                    case "Clarion.ClaString": return new ClaString(((ClaDecimal)oAny).ToString(), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((ClaDecimal)oAny).ToString(), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((ClaDecimal)oAny).ToString(), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((ClaDecimal)oAny).ToString(), ClaString.EStringKind.Pascal);
                    case "Clarion.ClaDate": return new ClaDate((int)(ClaDecimal)oAny);
                    case "Clarion.ClaTime": return new ClaTime((int)(ClaDecimal)oAny);
                }

                throw new InvalidCastException();
            }

            // String branch: CastStringToLong parses the text for all integral targets, and
            // CastStringToReal for Single and Double. Plain casts then narrow the result, so a
            // parsed value outside the target's range is narrowed like any long.
            if (oAny is string)
            {
                var targetType = strTypeTo;
                switch (targetType)
                {
                    case "System.Boolean": return CastStringToBool((string)oAny);
                    case "System.Char": return CastStringToChar((string)oAny);
                    case "System.Byte": return (byte)CastStringToLong((string)oAny);
                    case "System.SByte": return (sbyte)CastStringToLong((string)oAny);
                    case "System.Int16": return (short)CastStringToLong((string)oAny);
                    case "System.UInt16": return (ushort)CastStringToLong((string)oAny);
                    case "System.Int32": return (int)CastStringToLong((string)oAny);
                    case "System.UInt32": return (uint)CastStringToLong((string)oAny);
                    case "System.Int64": return CastStringToLong((string)oAny);
                    case "System.UInt64": return (ulong)CastStringToLong((string)oAny);
                    // Single narrows the double returned by CastStringToReal, so digits beyond
                    // float precision are rounded away.
                    case "System.Single": return (float)CastStringToReal((string)oAny);
                    case "System.Double": return CastStringToReal((string)oAny);
                    case "System.Decimal": return CastStringToDecimal((string)oAny);
                    case "Clarion.ClaDecimal": return CastStringToClaDecimal((string)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return CastStringToClaDecimal((string)oAny, ClaDecimal.EDecimalKind.Packed);
                    case "System.String": return oAny;
                    case "Clarion.ClaString": return new ClaString((string)oAny, ClaString.EStringKind.Normal);
                    // Clarion.ClaString.Buffer is handled only in this branch. It uses the
                    // ClaString constructor that takes a length and passes the string's own
                    // length, so "abc" gives a ClaString built with length 3. Every other source
                    // type, and null, throws for this target name.
                    case "Clarion.ClaString.Buffer": return new ClaString((string)oAny, ((string)oAny).Length);
                    case "ASTRING": return new ClaString((string)oAny, ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString((string)oAny, ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString((string)oAny, ClaString.EStringKind.Pascal);
                    // Date and time parse the text with CastStringToLong, the same parser used for
                    // integers, and then narrow the result to int.
                    case "Clarion.ClaDate": return new ClaDate((int)CastStringToLong((string)oAny));
                    case "Clarion.ClaTime": return new ClaTime((int)CastStringToLong((string)oAny));
                }

                throw new InvalidCastException();
            }

            // ClaString and CGroup share one branch. RTLGroupSupport first turns a CGroup into a
            // ClaString, and the reassigned oAny is then handled exactly like a ClaString.
            if (oAny is ClaString || oAny is CGroup)
            {
                if (oAny is CGroup)
                {
                    // This conversion must come before the switch, because every case below casts
                    // oAny to ClaString, and a cast from object applies no user-defined
                    // conversion.
                    oAny = RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((Clarion.CGroup)oAny);
                }

                switch (strTypeTo)
                {
                    case "System.Boolean": return CastStringToBool((ClaString)oAny);
                    case "System.Char": return CastStringToChar((ClaString)oAny);
                    case "System.Byte": return (byte)CastStringToLong((ClaString)oAny);
                    case "System.SByte": return (sbyte)CastStringToLong((ClaString)oAny);
                    case "System.Int16": return (short)CastStringToLong((ClaString)oAny);
                    case "System.UInt16": return (ushort)CastStringToLong((ClaString)oAny);
                    case "System.Int32": return (int)CastStringToLong((ClaString)oAny);
                    case "System.UInt32": return (uint)CastStringToLong((ClaString)oAny);
                    case "System.Int64": return CastStringToLong((ClaString)oAny);
                    case "System.UInt64": return (ulong)CastStringToLong((ClaString)oAny);
                    case "System.Single": return (float)CastStringToReal((ClaString)oAny);
                    case "System.Double": return CastStringToReal((ClaString)oAny);
                    case "System.Decimal": return CastStringToDecimal((ClaString)oAny);
                    case "Clarion.ClaDecimal": return CastStringToClaDecimal((ClaString)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return CastStringToClaDecimal((ClaString)oAny, ClaDecimal.EDecimalKind.Packed);
                    // System.String uses ClaString's explicit string conversion. The ClaString
                    // kinds below are rebuilt from that text, so even a Clarion.ClaString target
                    // returns a new Normal instance rather than the input.
                    case "System.String": return (string)(ClaString)oAny;
                    case "Clarion.ClaString": return new ClaString((string)(ClaString)oAny, ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString((string)(ClaString)oAny, ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString((string)(ClaString)oAny, ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString((string)(ClaString)oAny, ClaString.EStringKind.Pascal);
                    // Date and time parse the ClaString through CastStringToLong and narrow the
                    // result to int, as in the plain string branch.
                    case "Clarion.ClaDate": return new ClaDate((int)CastStringToLong((ClaString)oAny));
                    case "Clarion.ClaTime": return new ClaTime((int)CastStringToLong((ClaString)oAny));
                }

                throw new InvalidCastException();
            }

            // ClaDate branch: every target except System.DateTime works from the date's int value.
            // Numeric and string results therefore carry that number, and Clarion.ClaTime is built
            // from the same number.
            if (oAny is ClaDate)
            {
                switch (strTypeTo)
                {
                    // CastNumToBool and CastNumToChar receive the date's int value, so a ClaDate
                    // follows the same bool and char rules as an int.
                    case "System.Boolean": return CastNumToBool((int)(ClaDate)oAny);
                    case "System.Char": return CastNumToChar((int)(ClaDate)oAny);
                    case "System.Byte": return (byte)(int)(ClaDate)oAny;
                    case "System.SByte": return (sbyte)(int)(ClaDate)oAny;
                    case "System.Int16": return (short)(int)(ClaDate)oAny;
                    case "System.UInt16": return (ushort)(int)(ClaDate)oAny;
                    case "System.Int32": return (int)(ClaDate)oAny;
                    case "System.UInt32": return (uint)(int)(ClaDate)oAny;
                    case "System.Int64": return (long)(int)(ClaDate)oAny;
                    case "System.UInt64": return (ulong)(int)(ClaDate)oAny;
                    case "System.Single": return (float)(int)(ClaDate)oAny;
                    case "System.Double": return (double)(int)(ClaDate)oAny;
                    case "System.Decimal": return (decimal)(int)(ClaDate)oAny;
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, (int)(ClaDate)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, (int)(ClaDate)oAny, ClaDecimal.EDecimalKind.Packed);
                    // The text is the int value formatted by ToString() with no ClaCulture
                    // argument.
                    case "System.String": return ((int)(ClaDate)oAny).ToString();
                    case "Clarion.ClaString": return new ClaString(((int)(ClaDate)oAny).ToString(), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((int)(ClaDate)oAny).ToString(), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((int)(ClaDate)oAny).ToString(), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((int)(ClaDate)oAny).ToString(), ClaString.EStringKind.Pascal);
                    case "Clarion.ClaDate": return new ClaDate((int)(ClaDate)oAny);
                    case "Clarion.ClaTime": return new ClaTime((int)(ClaDate)oAny);
                    // System.DateTime relies on ClaDate's explicit DateTime conversion. Apart from
                    // the ClaAny branch, this case and its ClaTime twin are the only routes from a
                    // Clarion date or time to DateTime.
                    case "System.DateTime": return (DateTime)(ClaDate)oAny;
                }

                throw new InvalidCastException();
            }

            // ClaTime branch: mirrors the ClaDate branch. It uses ClaTime's int conversion for
            // numbers, text and Clarion.ClaDate, and its own DateTime conversion.
            if (oAny is ClaTime)
            {
                switch (strTypeTo)
                {
                    case "System.Boolean": return CastNumToBool((int)(ClaTime)oAny);
                    case "System.Char": return CastNumToChar((int)(ClaTime)oAny);
                    case "System.Byte": return (byte)(int)(ClaTime)oAny;
                    case "System.SByte": return (sbyte)(int)(ClaTime)oAny;
                    case "System.Int16": return (short)(int)(ClaTime)oAny;
                    case "System.UInt16": return (ushort)(int)(ClaTime)oAny;
                    case "System.Int32": return (int)(ClaTime)oAny;
                    case "System.UInt32": return (uint)(int)(ClaTime)oAny;
                    case "System.Int64": return (long)(int)(ClaTime)oAny;
                    case "System.UInt64": return (ulong)(int)(ClaTime)oAny;
                    case "System.Single": return (float)(int)(ClaTime)oAny;
                    case "System.Double": return (double)(int)(ClaTime)oAny;
                    case "System.Decimal": return (decimal)(int)(ClaTime)oAny;
                    case "Clarion.ClaDecimal": return new ClaDecimal(-1, -1, (int)(ClaTime)oAny, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return new ClaDecimal(-1, -1, (int)(ClaTime)oAny, ClaDecimal.EDecimalKind.Packed);
                    case "System.String": return ((int)(ClaTime)oAny).ToString();
                    case "Clarion.ClaString": return new ClaString(((int)(ClaTime)oAny).ToString(), ClaString.EStringKind.Normal);
                    case "ASTRING": return new ClaString(((int)(ClaTime)oAny).ToString(), ClaString.EStringKind.Any);
                    case "CSTRING": return new ClaString(((int)(ClaTime)oAny).ToString(), ClaString.EStringKind.C);
                    case "PSTRING": return new ClaString(((int)(ClaTime)oAny).ToString(), ClaString.EStringKind.Pascal);
                    case "Clarion.ClaDate": return new ClaDate((int)(ClaTime)oAny);
                    case "Clarion.ClaTime": return new ClaTime((int)(ClaTime)oAny);
                    // This case relies on ClaTime's explicit conversion to DateTime, just as the
                    // ClaDate branch relies on ClaDate's.
                    case "System.DateTime": return (DateTime)(ClaTime)oAny;
                }

                throw new InvalidCastException();
            }

            // DateTime branch: only three targets are accepted, so a DateTime requested as a
            // number or string throws InvalidCastException. Converting it to ClaDate or ClaTime
            // first and passing that back in reaches the fuller set of targets.
            if (oAny is DateTime)
            {
                switch (strTypeTo)
                {
                    // These two cases use the explicit conversions from DateTime defined on
                    // ClaDate and ClaTime.
                    case "Clarion.ClaDate": return (ClaDate)(DateTime)oAny;
                    case "Clarion.ClaTime": return (ClaTime)(DateTime)oAny;
                    case "System.DateTime": return oAny;
                }

                throw new InvalidCastException();
            }

            // ClaAny branch: each target is handed to a CastObjectTo helper applied to the wrapped
            // Value, not to the ClaAny itself.
            if (oAny is ClaAny)
            {
                switch (strTypeTo)
                {
                    // Each call receives the unwrapped Value, so a ClaAny holding a string is
                    // parsed by the object-level helpers rather than by the string branch above.
                    case "System.Boolean": return CastObjectToBool(((ClaAny)oAny).Value);
                    case "System.Char": return CastObjectToChar(((ClaAny)oAny).Value);
                    case "System.Byte": return CastObjectToByte(((ClaAny)oAny).Value);
                    case "System.SByte": return CastObjectToSByte(((ClaAny)oAny).Value);
                    case "System.Int16": return CastObjectToShort(((ClaAny)oAny).Value);
                    case "System.UInt16": return CastObjectToUShort(((ClaAny)oAny).Value);
                    case "System.Int32": return CastObjectToInt(((ClaAny)oAny).Value);
                    case "System.UInt32": return CastObjectToUInt(((ClaAny)oAny).Value);
                    case "System.Int64": return CastObjectToLong(((ClaAny)oAny).Value);
                    case "System.UInt64": return CastObjectToULong(((ClaAny)oAny).Value);
                    case "System.Single": return CastObjectToSReal(((ClaAny)oAny).Value);
                    case "System.Double": return CastObjectToReal(((ClaAny)oAny).Value);
                    case "System.Decimal": return CastObjectToDecimal(((ClaAny)oAny).Value);
                    // The decimal and string variants choose their kind by argument: Normal or
                    // Packed for ClaDecimal, and Normal, Any, C or Pascal for ClaString.
                    case "Clarion.ClaDecimal": return CastObjectToClaDecimal(((ClaAny)oAny).Value, ClaDecimal.EDecimalKind.Normal);
                    case "PDECIMAL": return CastObjectToClaDecimal(((ClaAny)oAny).Value, ClaDecimal.EDecimalKind.Packed);
                    case "System.String": return CastObjectToString(((ClaAny)oAny).Value);
                    case "Clarion.ClaString": return CastObjectToClaString(((ClaAny)oAny).Value, ClaString.EStringKind.Normal);
                    case "ASTRING": return CastObjectToClaString(((ClaAny)oAny).Value, ClaString.EStringKind.Any);
                    case "CSTRING": return CastObjectToClaString(((ClaAny)oAny).Value, ClaString.EStringKind.C);
                    case "PSTRING": return CastObjectToClaString(((ClaAny)oAny).Value, ClaString.EStringKind.Pascal);
                    case "Clarion.ClaDate": return CastObjectToClaDate(((ClaAny)oAny).Value);
                    case "Clarion.ClaTime": return CastObjectToClaTime(((ClaAny)oAny).Value);
                    // System.DateTime is accepted here for any wrapped value, and
                    // CastObjectToDateTime decides whether that value can be converted.
                    case "System.DateTime": return CastObjectToDateTime(((ClaAny)oAny).Value);
                }

                throw new InvalidCastException();
            }

            // Reached when the normalized value matches none of the source tests above. The target
            // name is never examined on this path.
            throw new InvalidCastException();
        }
    }
}
