#if WINFORMS
using System.Windows.Forms;
#endif
using System;

using Clarion;
using Clarion.RefWraps;

namespace Clarion
{
    /// <summary>
    /// This provides static support methods for the runtime library, which would
    /// be inconvenient to put directly into the RTL class itself.
    /// </summary>
    public partial class RTLSupport
    {

        //-------------------------------------------------------
        // Cast Functions, used for some type checking, etc
        //-------------------------------------------------------
        public static bool CastObjectToBool(Object oAny) {
            if (oAny is RefWraps.IClaReference) {
                oAny = ((RefWraps.IClaReference)oAny).Value;
            }

            if (RTLSupport.IsConvertableNullableInteranalClarionTypeOfExpr(oAny)) 
            {
                oAny = RTLSupport.GetNullableValue(oAny);
            }

            if( oAny == null ) {
                throw new SystemException( "Cannot convert null to BOOL" );
            } else if( oAny is CGroup ) {
                return RTLSupport.CastStringToBool( RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny) );
            } else if( oAny is ClaString ) {
                return RTLSupport.CastStringToBool( (ClaString)oAny );
            } else if( oAny is string ) {
                return RTLSupport.CastStringToBool( (string)oAny );
            } else if( oAny is bool ) {
                return (bool)oAny;
            } else if( oAny is char ) {
                return RTLSupport.CastCharToBool( (char)oAny );
            } else if( oAny is byte ) {
                return RTLSupport.CastNumToBool( (byte)oAny );
            } else if( oAny is SByte ) {
                return RTLSupport.CastNumToBool( (sbyte)oAny );
            } else if( oAny is Int16 ) {
                return RTLSupport.CastNumToBool( (short)oAny );
            } else if( oAny is UInt16 ) {
                return RTLSupport.CastNumToBool( (ushort)oAny );
            } else if( oAny is Int32 ) {
                return RTLSupport.CastNumToBool( (int)oAny );
            } else if( oAny is UInt32 ) {
                return RTLSupport.CastNumToBool( (uint)oAny );
            } else if( oAny is Int64 ) {
                return RTLSupport.CastNumToBool( (long)oAny );
            } else if( oAny is UInt64 ) {
                return RTLSupport.CastNumToBool( (ulong)oAny );
            } else if( oAny is Enum ) {
                return RTLSupport.CastNumToBool( (int)oAny );
            } else if( oAny is Single ) {
                return RTLSupport.CastNumToBool( (float)oAny );
            } else if( oAny is Double ) {
                return RTLSupport.CastNumToBool( (double)oAny );
            } else if( oAny is ClaDate ) {
                return RTLSupport.CastNumToBool( (int)((ClaDate)oAny) );
            } else if( oAny is ClaTime ) {
                return RTLSupport.CastNumToBool( (int)((Clarion.ClaTime)oAny) );
            } else if( oAny is Decimal ) {
                return RTLSupport.CastDecimalToBool( (decimal)oAny );
            } else if( oAny is ClaDecimal ) {
                return RTLSupport.CastClaDecimalToBool( (ClaDecimal)oAny );
            } else if( oAny is ClaAny ) {
                return RTLSupport.CastObjectToBool( ((ClaAny)oAny).Value );
            }

            throw new InvalidCastException();
        }

        public static char CastObjectToChar( Object oAny ) {
            if (oAny is Clarion.RefWraps.IClaReference) {
                oAny = ((Clarion.RefWraps.IClaReference)oAny).Value;
            }
            if (RTLSupport.IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
            {
                oAny = RTLSupport.GetNullableValue(oAny);
            }

            if( oAny == null ) {
                throw new SystemException( "Cannot convert null to CHAR" );
            } else if( oAny is CGroup ) {
                return RTLSupport.CastStringToChar( RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny) );
            } else if( oAny is ClaString ) {
                return RTLSupport.CastStringToChar( (ClaString)oAny );
            } else if( oAny is string ) {
                return RTLSupport.CastStringToChar( (string)oAny );
            } else if( oAny is bool ) {
                return RTLSupport.CastBoolToChar( (bool)oAny );
            } else if( oAny is char ) {
                return (char)oAny;
            } else if( oAny is byte ) {
                return RTLSupport.CastNumToChar( (byte)oAny );
            } else if( oAny is SByte ) {
                return RTLSupport.CastNumToChar( (sbyte)oAny );
            } else if( oAny is Int16 ) {
                return RTLSupport.CastNumToChar( (short)oAny );
            } else if( oAny is UInt16 ) {
                return RTLSupport.CastNumToChar( (ushort)oAny );
            } else if( oAny is Int32 ) {
                return RTLSupport.CastNumToChar( (int)oAny );
            } else if( oAny is UInt32 ) {
                return RTLSupport.CastNumToChar( (uint)oAny );
            } else if( oAny is Int64 ) {
                return RTLSupport.CastNumToChar( (long)oAny );
            } else if( oAny is UInt64 ) {
                return RTLSupport.CastNumToChar( (ulong)oAny );
            } else if( oAny is Enum ) {
                return RTLSupport.CastNumToChar( (int)oAny );
            } else if( oAny is Single ) {
                return RTLSupport.CastNumToChar( (float)oAny );
            } else if( oAny is Double ) {
                return RTLSupport.CastNumToChar( (double)oAny );
            } else if (oAny is ClaDate) {
                return RTLSupport.CastNumToChar((int)((ClaDate)oAny));
            } else if (oAny is ClaTime) {
                return RTLSupport.CastNumToChar((int)((Clarion.ClaTime)oAny));
            } else if( oAny is Decimal ) {
                return RTLSupport.CastDecimalToChar( (decimal)oAny );
            } else if( oAny is ClaDecimal ) {
                return RTLSupport.CastClaDecimalToChar( (ClaDecimal)oAny );
            } else if( oAny is ClaAny ) {
                return RTLSupport.CastObjectToChar( ((ClaAny)oAny).Value );
            }

            throw new InvalidCastException();
        }

        public static byte CastObjectToByte( Object oAny ) {
            if (oAny is Clarion.RefWraps.IClaReference) {
                oAny = ((Clarion.RefWraps.IClaReference)oAny).Value;
            }
            if (RTLSupport.IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
            {
                oAny = RTLSupport.GetNullableValue(oAny);
            }

            if( oAny == null ) {
                throw new SystemException( "Cannot convert null to BYTE" );
            } else if( oAny is CGroup ) {
                return (byte)RTLSupport.CastStringToLong( RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny) );
            } else if( oAny is ClaString ) {
                return (byte)RTLSupport.CastStringToLong( (ClaString)oAny );
            } else if( oAny is string ) {
                return (byte)RTLSupport.CastStringToLong( (string)oAny );
            } else if( oAny is bool ) {
                return (byte)RTLSupport.CastBoolToLong( (bool)oAny );
            } else if( oAny is char ) {
                return (byte)RTLSupport.CastStringToLong(((char)oAny).ToString());
            } else if( oAny is byte ) {
                return (byte)oAny;
            } else if( oAny is SByte ) {
                return (byte)(sbyte)oAny;
            } else if( oAny is Int16 ) {
                return (byte)(short)oAny;
            } else if( oAny is UInt16 ) {
                return (byte)(ushort)oAny;
            } else if( oAny is Int32 ) {
                return (byte)(int)oAny;
            } else if( oAny is UInt32 ) {
                return (byte)(uint)oAny;
            } else if( oAny is Int64 ) {
                return (byte)(long)oAny;
            } else if( oAny is UInt64 ) {
                return (byte)(ulong)oAny;
            } else if( oAny is Enum ) {
                return (byte)(int)oAny;
            } else if( oAny is Single ) {
                return (byte)(float)oAny;
            } else if( oAny is Double ) {
                return (byte)(double)oAny;
            } else if (oAny is ClaDate) {
                return (byte)(int)((ClaDate)oAny);
            } else if (oAny is ClaTime) {
                return (byte)(int)((Clarion.ClaTime)oAny);
            } else if( oAny is Decimal ) {
                return (byte)(double)((decimal)oAny);
            } else if( oAny is ClaDecimal ) {
                return (byte)((ClaDecimal)oAny);
            } else if( oAny is ClaAny ) {
                return RTLSupport.CastObjectToByte( ((ClaAny)oAny).Value );
            }

            throw new InvalidCastException();
        }

        public static SByte CastObjectToSByte( Object oAny ) {
            if (oAny is Clarion.RefWraps.IClaReference) {
                oAny = ((Clarion.RefWraps.IClaReference)oAny).Value;
            }
            if (RTLSupport.IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
            {
                oAny = RTLSupport.GetNullableValue(oAny);
            }

            if( oAny == null ) {
                throw new SystemException( "Cannot convert null to SBYTE" );
            } else if( oAny is CGroup ) {
                return (sbyte)RTLSupport.CastStringToLong( RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny) );
            } else if( oAny is ClaString ) {
                return (sbyte)RTLSupport.CastStringToLong( (ClaString)oAny );
            } else if( oAny is string ) {
                return (sbyte)RTLSupport.CastStringToLong( (string)oAny );
            } else if( oAny is bool ) {
                return (sbyte)RTLSupport.CastBoolToLong( (bool)oAny );
            } else if( oAny is char ) {
                return (sbyte)RTLSupport.CastStringToLong(((char)oAny).ToString());
            } else if( oAny is byte ) {
                return (sbyte)(byte)oAny;
            } else if( oAny is SByte ) {
                return (sbyte)oAny;
            } else if( oAny is Int16 ) {
                return (sbyte)(short)oAny;
            } else if( oAny is UInt16 ) {
                return (sbyte)(ushort)oAny;
            } else if( oAny is Int32 ) {
                return (sbyte)(int)oAny;
            } else if( oAny is UInt32 ) {
                return (sbyte)(uint)oAny;
            } else if( oAny is Int64 ) {
                return (sbyte)(long)oAny;
            } else if( oAny is UInt64 ) {
                return (sbyte)(ulong)oAny;
            } else if( oAny is Enum ) {
                return (sbyte)(int)oAny;
            } else if( oAny is Single ) {
                return (sbyte)(float)oAny;
            } else if( oAny is Double ) {
                return (sbyte)(double)oAny;
            } else if (oAny is ClaDate) {
                return (sbyte)(int)((ClaDate)oAny);
            } else if (oAny is ClaTime) {
                return (sbyte)(int)((Clarion.ClaTime)oAny);
            } else if( oAny is Decimal ) {
                return (sbyte)(double)((decimal)oAny);
            } else if( oAny is ClaDecimal ) {
                return (sbyte)((ClaDecimal)oAny);
            } else if( oAny is ClaAny ) {
                return RTLSupport.CastObjectToSByte( ((ClaAny)oAny).Value );
            }

            throw new InvalidCastException();
        }

        public static short CastObjectToShort( Object oAny ) {
            if (oAny is Clarion.RefWraps.IClaReference) {
                oAny = ((Clarion.RefWraps.IClaReference)oAny).Value;
            }
            if (RTLSupport.IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
            {
                oAny = RTLSupport.GetNullableValue(oAny);
            }

            if( oAny == null ) {
                throw new SystemException( "Cannot convert null to SHORT" );
            } else if( oAny is CGroup ) {
                return (short)RTLSupport.CastStringToLong( RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny) );
            } else if( oAny is ClaString ) {
                return (short)RTLSupport.CastStringToLong( (ClaString)oAny );
            } else if( oAny is string ) {
                return (short)RTLSupport.CastStringToLong( (string)oAny );
            } else if( oAny is bool ) {
                return (short)RTLSupport.CastBoolToLong( (bool)oAny );
            } else if( oAny is char ) {
                return (short)RTLSupport.CastStringToLong(((char)oAny).ToString());
            } else if( oAny is byte ) {
                return (byte)oAny;
            } else if( oAny is SByte ) {
                return (sbyte)oAny;
            } else if( oAny is Int16 ) {
                return (short)oAny;
            } else if( oAny is UInt16 ) {
                return (short)(ushort)oAny;
            } else if( oAny is Int32 ) {
                return (short)(int)oAny;
            } else if( oAny is UInt32 ) {
                return (short)(uint)oAny;
            } else if( oAny is Int64 ) {
                return (short)(long)oAny;
            } else if( oAny is UInt64 ) {
                return (short)(ulong)oAny;
            } else if( oAny is Enum ) {
                return (short)(int)oAny;
            } else if( oAny is Single ) {
                return (short)(float)oAny;
            } else if( oAny is Double ) {
                return (short)(double)oAny;
            } else if (oAny is ClaDate) {
                return (short)(int)((ClaDate)oAny);
            } else if (oAny is ClaTime) {
                return (short)(int)((Clarion.ClaTime)oAny);
            } else if( oAny is Decimal ) {
                return (short)(double)((decimal)oAny);
            } else if( oAny is ClaDecimal ) {
                return (short)((ClaDecimal)oAny);
            } else if( oAny is ClaAny ) {
                return RTLSupport.CastObjectToShort( ((ClaAny)oAny).Value );
            }

            throw new InvalidCastException();
        }

        public static ushort CastObjectToUShort( Object oAny ) {
            if (oAny is Clarion.RefWraps.IClaReference) {
                oAny = ((Clarion.RefWraps.IClaReference)oAny).Value;
            }
            if (RTLSupport.IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
            {
                oAny = RTLSupport.GetNullableValue(oAny);
            }

            if( oAny == null ) {
                throw new SystemException( "Cannot convert null to USHORT" );
            } else if( oAny is CGroup ) {
                return (ushort)RTLSupport.CastStringToLong( RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny) );
            } else if( oAny is ClaString ) {
                return (ushort)RTLSupport.CastStringToLong( (ClaString)oAny );
            } else if( oAny is string ) {
                return (ushort)RTLSupport.CastStringToLong( (string)oAny );
            } else if( oAny is bool ) {
                return (ushort)RTLSupport.CastBoolToLong( (bool)oAny );
            } else if( oAny is char ) {
                return (ushort)RTLSupport.CastStringToLong(((char)oAny).ToString());
            } else if( oAny is byte ) {
                return (byte)oAny;
            } else if( oAny is SByte ) {
                return (ushort)(sbyte)oAny;
            } else if( oAny is Int16 ) {
                return (ushort)(short)oAny;
            } else if( oAny is UInt16 ) {
                return (ushort)oAny;
            } else if( oAny is Int32 ) {
                return (ushort)(int)oAny;
            } else if( oAny is UInt32 ) {
                return (ushort)(uint)oAny;
            } else if( oAny is Int64 ) {
                return (ushort)(long)oAny;
            } else if( oAny is UInt64 ) {
                return (ushort)(ulong)oAny;
            } else if( oAny is Enum ) {
                return (ushort)(int)oAny;
            } else if( oAny is Single ) {
                return (ushort)(float)oAny;
            } else if( oAny is Double ) {
                return (ushort)(double)oAny;
            } else if (oAny is ClaDate) {
                return (ushort)(int)((ClaDate)oAny);
            } else if (oAny is ClaTime) {
                return (ushort)(int)((Clarion.ClaTime)oAny);
            } else if( oAny is Decimal ) {
                return (ushort)(double)((decimal)oAny);
            } else if( oAny is ClaDecimal ) {
                return (ushort)((ClaDecimal)oAny);
            } else if( oAny is ClaAny ) {
                return RTLSupport.CastObjectToUShort( ((ClaAny)oAny).Value );
            }

            throw new InvalidCastException();
        }

        public static int CastObjectToInt( Object oAny ) {
            if (oAny is Clarion.RefWraps.IClaReference) {
                oAny = ((Clarion.RefWraps.IClaReference)oAny).Value;
            }
            if (RTLSupport.IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
            {
                oAny = RTLSupport.GetNullableValue(oAny);
            }

            if( oAny == null ) {
                throw new SystemException( "Cannot convert null to SIGNED" );
            } else if( oAny is CGroup ) {
                return (int)RTLSupport.CastStringToLong( RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny) );
            } else if( oAny is ClaString ) {
                return (int)RTLSupport.CastStringToLong( (ClaString)oAny );
            } else if( oAny is string ) {
                return (int)RTLSupport.CastStringToLong( (string)oAny );
            } else if( oAny is bool ) {
                return (int)RTLSupport.CastBoolToLong( (bool)oAny );
            } else if( oAny is char ) {
                return (int)RTLSupport.CastStringToLong(((char)oAny).ToString());
            } else if( oAny is byte ) {
                return (byte)oAny;
            } else if( oAny is SByte ) {
                return (sbyte)oAny;
            } else if( oAny is Int16 ) {
                return (short)oAny;
            } else if( oAny is UInt16 ) {
                return (ushort)oAny;
            } else if( oAny is Int32 ) {
                return (int)oAny;
            } else if( oAny is UInt32 ) {
                return (int)(uint)oAny;
            } else if( oAny is Int64 ) {
                return (int)(long)oAny;
            } else if( oAny is UInt64 ) {
                return (int)(ulong)oAny;
            } else if( oAny is Enum ) {
                return (int)oAny;
            } else if( oAny is Single ) {
                return (int)(float)oAny;
            } else if( oAny is Double ) {
                return (int)(double)oAny;
            } else if (oAny is ClaDate) {
                return (int)((ClaDate)oAny);
            } else if (oAny is ClaTime) {
                return (int)((Clarion.ClaTime)oAny);
            } else if( oAny is Decimal ) {
                return (int)(double)((decimal)oAny);
            } else if( oAny is ClaDecimal ) {
                return (int)((ClaDecimal)oAny);
            } else if( oAny is ClaAny ) {
                return RTLSupport.CastObjectToInt( ((ClaAny)oAny).Value );
            }

            throw new InvalidCastException();
        }

        public static uint CastObjectToUInt( Object oAny ) {
            if (oAny is Clarion.RefWraps.IClaReference) {
                oAny = ((Clarion.RefWraps.IClaReference)oAny).Value;
            }
            if (RTLSupport.IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
            {
                oAny = RTLSupport.GetNullableValue(oAny);
            }

            if( oAny == null ) {
                throw new SystemException( "Cannot convert null to UNSIGNED" );
            } else if( oAny is CGroup ) {
                return (uint)RTLSupport.CastStringToLong( RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny) );
            } else if( oAny is ClaString ) {
                return (uint)RTLSupport.CastStringToLong( (ClaString)oAny );
            } else if( oAny is string ) {
                return (uint)RTLSupport.CastStringToLong( (string)oAny );
            } else if( oAny is bool ) {
                return (uint)RTLSupport.CastBoolToLong( (bool)oAny );
            } else if( oAny is char ) {
                return (uint)RTLSupport.CastStringToLong(((char)oAny).ToString());
            } else if( oAny is byte ) {
                return (byte)oAny;
            } else if( oAny is SByte ) {
                return (uint)(sbyte)oAny;
            } else if( oAny is Int16 ) {
                return (uint)(short)oAny;
            } else if( oAny is UInt16 ) {
                return (ushort)oAny;
            } else if( oAny is Int32 ) {
                return (uint)(int)oAny;
            } else if( oAny is UInt32 ) {
                return (uint)oAny;
            } else if( oAny is Int64 ) {
                return (uint)(long)oAny;
            } else if( oAny is UInt64 ) {
                return (uint)(ulong)oAny;
            } else if( oAny is Enum ) {
                return (uint)(int)oAny;
            } else if( oAny is Single ) {
                return (uint)(float)oAny;
            } else if( oAny is Double ) {
                return (uint)(double)oAny;
            } else if (oAny is ClaDate) {
                return (uint)(int)((ClaDate)oAny);
            } else if (oAny is ClaTime) {
                return (uint)(int)((Clarion.ClaTime)oAny);
            } else if( oAny is Decimal ) {
                return (uint)(double)((decimal)oAny);
            } else if( oAny is ClaDecimal ) {
                return (uint)((ClaDecimal)oAny);
            } else if( oAny is ClaAny ) {
                return RTLSupport.CastObjectToUInt( ((ClaAny)oAny).Value );
            }

            throw new InvalidCastException();
        }

        public static long CastObjectToLong( Object oAny ) {
            if (oAny is Clarion.RefWraps.IClaReference) {
                oAny = ((Clarion.RefWraps.IClaReference)oAny).Value;
            }
            if (RTLSupport.IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
            {
                oAny = RTLSupport.GetNullableValue(oAny);
            }

            if( oAny == null ) {
                throw new SystemException( "Cannot convert null to LONG" );
            } else if( oAny is CGroup ) {
                return RTLSupport.CastStringToLong( RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny) );
            } else if( oAny is ClaString ) {
                return RTLSupport.CastStringToLong( (ClaString)oAny );
            } else if( oAny is string ) {
                return RTLSupport.CastStringToLong( (string)oAny );
            } else if( oAny is bool ) {
                return RTLSupport.CastBoolToLong( (bool)oAny );
            } else if( oAny is char ) {
                return RTLSupport.CastStringToLong(((char)oAny).ToString());
            } else if( oAny is byte ) {
                return (byte)oAny;
            } else if( oAny is SByte ) {
                return (sbyte)oAny;
            } else if( oAny is Int16 ) {
                return (short)oAny;
            } else if( oAny is UInt16 ) {
                return (ushort)oAny;
            } else if( oAny is Int32 ) {
                return (int)oAny;
            } else if( oAny is UInt32 ) {
                return (uint)oAny;
            } else if( oAny is Int64 ) {
                return (long)oAny;
            } else if( oAny is UInt64 ) {
                return (long)(ulong)oAny;
            } else if( oAny is Enum ) {
                return (int)oAny;
            } else if( oAny is Single ) {
                return (long)(float)oAny;
            } else if( oAny is Double ) {
                return (long)(double)oAny;
            } else if (oAny is ClaDate) {
                return (int)((ClaDate)oAny);
            } else if (oAny is ClaTime) {
                return (int)((Clarion.ClaTime)oAny);
            } else if( oAny is Decimal ) {
                return (long)(double)((decimal)oAny);
            } else if( oAny is ClaDecimal ) {
                return (long)((ClaDecimal)oAny);
            } else if( oAny is ClaAny ) {
                return RTLSupport.CastObjectToLong( ((ClaAny)oAny).Value );
            }

            throw new InvalidCastException();
        }

        public static ulong CastObjectToULong( Object oAny ) {
            if (oAny is Clarion.RefWraps.IClaReference) {
                oAny = ((Clarion.RefWraps.IClaReference)oAny).Value;
            }
            if (RTLSupport.IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
            {
                oAny = RTLSupport.GetNullableValue(oAny);
            }

            if( oAny == null ) {
                throw new SystemException( "Cannot convert null to ULONG" );
            } else if( oAny is CGroup ) {
                return (ulong)RTLSupport.CastStringToLong( RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny) );
            } else if( oAny is ClaString ) {
                return (ulong)RTLSupport.CastStringToLong( (ClaString)oAny );
            } else if( oAny is string ) {
                return (ulong)RTLSupport.CastStringToLong( (string)oAny );
            } else if( oAny is bool ) {
                return (ulong)RTLSupport.CastBoolToLong( (bool)oAny );
            } else if( oAny is char ) {
                return (ulong)RTLSupport.CastStringToLong(((char)oAny).ToString());
            } else if( oAny is byte ) {
                return (byte)oAny;
            } else if( oAny is SByte ) {
                return (ulong)(sbyte)oAny;
            } else if( oAny is Int16 ) {
                return (ulong)(short)oAny;
            } else if( oAny is UInt16 ) {
                return (ushort)oAny;
            } else if( oAny is Int32 ) {
                return (ulong)(int)oAny;
            } else if( oAny is UInt32 ) {
                return (uint)oAny;
            } else if( oAny is Int64 ) {
                return (ulong)(long)oAny;
            } else if( oAny is UInt64 ) {
                return (ulong)oAny;
            } else if( oAny is Enum ) {
                return (ulong)(int)oAny;
            } else if( oAny is Single ) {
                return (ulong)(float)oAny;
            } else if( oAny is Double ) {
                return (ulong)(double)oAny;
            } else if (oAny is ClaDate) {
                return (ulong)(int)((ClaDate)oAny);
            } else if (oAny is ClaTime) {
                return (ulong)(int)((Clarion.ClaTime)oAny);
            } else if( oAny is Decimal ) {
                return (ulong)(double)((decimal)oAny);
            } else if( oAny is ClaDecimal ) {
                return (ulong)((ClaDecimal)oAny);
            } else if( oAny is ClaAny ) {
                return RTLSupport.CastObjectToULong( ((ClaAny)oAny).Value );
            }

            throw new InvalidCastException();
        }

        public static float CastObjectToSReal( Object oAny ) {
            if (oAny is Clarion.RefWraps.IClaReference) {
                oAny = ((Clarion.RefWraps.IClaReference)oAny).Value;
            }
            if (RTLSupport.IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
            {
                oAny = RTLSupport.GetNullableValue(oAny);
            }

            if( oAny == null ) {
                throw new SystemException( "Cannot convert null to SREAL" );
            } else if( oAny is CGroup ) {
                return (float)RTLSupport.CastStringToReal( RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny) );
            } else if( oAny is ClaString ) {
                return (float)RTLSupport.CastStringToReal( (ClaString)oAny );
            } else if( oAny is string ) {
                return (float)RTLSupport.CastStringToReal( (string)oAny );
            } else if( oAny is bool ) {
                return RTLSupport.CastBoolToLong( (bool)oAny );
            } else if( oAny is char ) {
                return RTLSupport.CastStringToLong(((char)oAny).ToString());
            } else if( oAny is byte ) {
                return (byte)oAny;
            } else if( oAny is SByte ) {
                return (sbyte)oAny;
            } else if( oAny is Int16 ) {
                return (short)oAny;
            } else if( oAny is UInt16 ) {
                return (ushort)oAny;
            } else if( oAny is Int32 ) {
                return (int)oAny;
            } else if( oAny is UInt32 ) {
                return (uint)oAny;
            } else if( oAny is Int64 ) {
                return (long)oAny;
            } else if( oAny is UInt64 ) {
                return (ulong)oAny;
            } else if( oAny is Enum ) {
                return (int)oAny;
            } else if( oAny is Single ) {
                return (float)oAny;
            } else if( oAny is Double ) {
                return (float)(double)oAny;
            } else if (oAny is ClaDate) {
                return (int)((ClaDate)oAny);
            } else if (oAny is ClaTime) {
                return (int)((Clarion.ClaTime)oAny);
            } else if( oAny is Decimal ) {
                return (float)(float)((decimal)oAny);
            } else if( oAny is ClaDecimal ) {
                return (float)(float)((ClaDecimal)oAny);
            } else if( oAny is ClaAny ) {
                return (float)RTLSupport.CastObjectToSReal( ((ClaAny)oAny).Value );
            }

            throw new InvalidCastException();
        }

        public static double CastObjectToReal( Object oAny ) {
            if (oAny is Clarion.RefWraps.IClaReference) {
                oAny = ((Clarion.RefWraps.IClaReference)oAny).Value;
            }
            if (RTLSupport.IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
            {
                oAny = RTLSupport.GetNullableValue(oAny);
            }

            if( oAny == null ) {
                throw new SystemException( "Cannot convert null to REAL" );
            } else if( oAny is CGroup ) {
                return (double)RTLSupport.CastStringToReal( RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny) );
            } else if( oAny is ClaString ) {
                return (double)RTLSupport.CastStringToReal( (ClaString)oAny );
            } else if( oAny is string ) {
                return (double)RTLSupport.CastStringToReal( (string)oAny );
            } else if( oAny is bool ) {
                return RTLSupport.CastBoolToLong( (bool)oAny );
            } else if( oAny is char ) {
                return RTLSupport.CastStringToLong(((char)oAny).ToString());
            } else if( oAny is byte ) {
                return (byte)oAny;
            } else if( oAny is SByte ) {
                return (sbyte)oAny;
            } else if( oAny is Int16 ) {
                return (short)oAny;
            } else if( oAny is UInt16 ) {
                return (ushort)oAny;
            } else if( oAny is Int32 ) {
                return (int)oAny;
            } else if( oAny is UInt32 ) {
                return (uint)oAny;
            } else if( oAny is Int64 ) {
                return (long)oAny;
            } else if( oAny is UInt64 ) {
                return (ulong)oAny;
            } else if( oAny is Enum ) {
                return (int)oAny;
            } else if( oAny is Single ) {
                return (float)oAny;
            } else if( oAny is Double ) {
                return (double)(double)oAny;
            } else if (oAny is ClaDate) {
                return (int)((ClaDate)oAny);
            } else if (oAny is ClaTime) {
                return (int)((Clarion.ClaTime)oAny);
            } else if( oAny is Decimal ) {
                return (double)(double)((decimal)oAny);
            } else if( oAny is ClaDecimal ) {
                return (double)(double)((ClaDecimal)oAny);
            } else if( oAny is ClaAny ) {
                return (double)RTLSupport.CastObjectToReal( ((ClaAny)oAny).Value );
            }

            throw new InvalidCastException();
        }

        public static ClaDate CastObjectToClaDate( Object oAny ) {
            if (oAny is Clarion.RefWraps.IClaReference) {
                oAny = ((Clarion.RefWraps.IClaReference)oAny).Value;
            }
            if (RTLSupport.IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
            {
                oAny = RTLSupport.GetNullableValue(oAny);
            }

            if( oAny == null ) {
                throw new SystemException( "Cannot convert null to DATE" );
            } else if( oAny is CGroup ) {
                return new ClaDate( (int)RTLSupport.CastStringToLong( RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny) ) );
            } else if( oAny is ClaString ) {
                return new ClaDate( (int)RTLSupport.CastStringToLong( (ClaString)oAny ) );
            } else if( oAny is string ) {
                return new ClaDate( (int)RTLSupport.CastStringToLong( (string)oAny ) );
            } else if( oAny is bool ) {
                return new ClaDate( (int)RTLSupport.CastBoolToLong( (bool)oAny ) );
            } else if( oAny is char ) {
                return new ClaDate( (int)RTLSupport.CastStringToLong(((char)oAny).ToString()) );
            } else if( oAny is byte ) {
                return new ClaDate( (byte)oAny );
            } else if( oAny is SByte ) {
                return new ClaDate( (sbyte)oAny );
            } else if( oAny is Int16 ) {
                return new ClaDate( (short)oAny );
            } else if( oAny is UInt16 ) {
                return new ClaDate( (ushort)oAny );
            } else if( oAny is Int32 ) {
                return new ClaDate( (int)oAny );
            } else if( oAny is UInt32 ) {
                return new ClaDate( (int)(uint)oAny );
            } else if( oAny is Int64 ) {
                return new ClaDate( (int)(long)oAny );
            } else if( oAny is UInt64 ) {
                return new ClaDate( (int)(ulong)oAny );
            } else if( oAny is Enum ) {
                return new ClaDate( (int)oAny );
            } else if( oAny is Single ) {
                return new ClaDate( (int)(float)oAny );
            } else if( oAny is Double ) {
                return new ClaDate( (int)(double)oAny );
            } else if (oAny is ClaDate) {
                return new ClaDate( (int)((ClaDate)oAny) );
            } else if (oAny is ClaTime) {
                return new ClaDate( (int)((Clarion.ClaTime)oAny) );
            } else if( oAny is Decimal ) {
                return new ClaDate( (int)(double)((decimal)oAny) );
            } else if( oAny is ClaDecimal ) {
                return new ClaDate( (int)((ClaDecimal)oAny) );
            } else if (oAny is DateTime) {
                return (ClaDate)((DateTime)oAny);
            } else if( oAny is ClaAny ) {
                return RTLSupport.CastObjectToClaDate( ((ClaAny)oAny).Value );
            }

            throw new InvalidCastException();
        }
    }
}
