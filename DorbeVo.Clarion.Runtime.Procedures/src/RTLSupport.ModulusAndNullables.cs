/*
 * Holds runtime helpers for the partial RTLSupport class. The Modulus overloads for int, long,
 * float, double, decimal and ClaDecimal return a nonzero result with the sign of the divisor.
 * Their nullable counterparts return null when either operand is null and otherwise call the
 * matching non-nullable overload. Three helpers test, unwrap and wrap boxed values against the
 * same fixed list of primitive and Cla types, and one converts an object to a nullable ClaDecimal.
 * A generic enumerator casts each item of a wrapped non-generic enumerator to a record type.
 */
namespace Clarion
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Web;

    public partial class RTLSupport
    {
        /// <summary>
        /// Shared by every caller and not readonly, so assigning a new culture here changes it for
        /// every later reader.
        /// </summary>
        public static System.Globalization.CultureInfo ClaCulture = new System.Globalization.CultureInfo("en-US");


        /// <summary>
        /// Holds one value in a public field rather than a property, because a field can be passed
        /// with ref. The constructor seeds it with the supplied default.
        /// </summary>
        public class ClaOmittedParamByRef<T>
        {
            public T Param;

            public ClaOmittedParamByRef( T defaultValue )
            {
                Param = defaultValue;
            }
        }

         /// <summary>
         /// When both operands share a sign, or either is zero, the plain C# remainder is returned.
         /// Example: Modulus(-7, -3) is -7 % -3 = -1. A zero divisor always takes this branch, so
         /// it throws DivideByZeroException as % does.
         /// </summary>
         public static int Modulus( int iLeft, int iRight )
         {
            if ((iLeft >= 0 && iRight >= 0 ) || (iLeft <= 0 && iRight <= 0))
            {
                return (iLeft % iRight);
            } 
            
            // With opposite signs, % keeps the sign of the dividend, so a nonzero remainder is
            // shifted by the divisor. Example: Modulus(-7, 3) gives -1 + 3 = 2, and Modulus(7, -3)
            // gives 1 + -3 = -2. The sum cannot overflow because mod and iRight have opposite
            // signs and |mod| < |iRight|.
            int mod = (iLeft % iRight);
            // An exact multiple leaves 0, which must stay 0. Example: Modulus(-6, 3) is 0, not 3.
            if (mod != 0)
            {
                mod += iRight;
            }
            return mod;
         }

         /// <summary>
         /// Same rule as the int overload, computed in 64 bits.
         /// </summary>
         public static long Modulus( long iLeft, long iRight )
         {
            if ((iLeft >= 0 && iRight >= 0 ) || (iLeft <= 0 && iRight <= 0))
            {
                return (iLeft % iRight);
            } 
            
            long mod = (iLeft % iRight);
            if (mod != 0)
            {
                mod += iRight;
            }
            return mod;
         }

         /// <summary>
         /// Same rule in floating point, but a zero divisor gives NaN instead of throwing. A NaN
         /// operand fails both sign tests and reaches the adjusting branch, where the result stays
         /// NaN.
         /// </summary>
         public static float Modulus( float dLeft, float dRight )
         {
            if ((dLeft >= 0 && dRight >= 0) || (dLeft <= 0 && dRight <= 0))
            {
                return (dLeft % dRight);
            } 
            
            float mod = (dLeft % dRight);
            if (mod != 0)
            {
                mod += dRight;
            }
            return mod;
         }

         /// <summary>
         /// Same rule as the float overload, in double precision.
         /// </summary>
         public static double Modulus( double dLeft, double dRight )
         {
            if ((dLeft >= 0 && dRight >= 0) || (dLeft <= 0 && dRight <= 0))
            {
                return (dLeft % dRight);
            } 
            
            double mod = (dLeft % dRight);
            if (mod != 0)
            {
                mod += dRight;
            }
            return mod;
         }

         /// <summary>
         /// Same rule as the int overload. A zero divisor throws DivideByZeroException.
         /// </summary>
         public static decimal Modulus( decimal decLeft, decimal decRight )
         {
            if ((decLeft >= 0 && decRight >= 0) || (decLeft <= 0 && decRight <= 0))
            {
                return (decLeft % decRight);
            } 
            
            decimal mod = (decLeft % decRight);
            if (mod != 0)
            {
                mod += decRight;
            }
            return mod;
         }

         /// <summary>
         /// Same sign rule, built only from ClaDecimal's comparison with 0 and its % and +
         /// operators.
         /// </summary>
         public static ClaDecimal Modulus( ClaDecimal cdecLeft, ClaDecimal cdecRight )
         {
            if ((cdecLeft >= 0 && cdecRight >= 0) || (cdecLeft <= 0 && cdecRight <= 0))
            {
                return (cdecLeft % cdecRight);
            } 
            
            ClaDecimal mod  = (cdecLeft % cdecRight);
            if (mod != 0)
            {
                mod += cdecRight;
            }
            return mod;
         }

        /// <summary>
        /// A null on either side gives null, matching nullable arithmetic. Otherwise the
        /// non-nullable overload decides the result, e.g. Modulus((int?)-7, 3) is 2.
        /// </summary>
        public static int? Modulus(int? iLeft, int? iRight)
        {
            if(!(iLeft.HasValue && iRight.HasValue))
            {
                return null;
            }

            return Modulus(iLeft.Value, iRight.Value);
        }

        public static long? Modulus(long? iLeft, long? iRight)
        {
            if(!(iLeft.HasValue && iRight.HasValue))
            {
                return null;
            }

            return Modulus(iLeft.Value, iRight.Value);
        }

        /// <summary>
        /// The explicit casts unwrap the values here, which is safe because both HasValue checks
        /// passed.
        /// </summary>
        public static float? Modulus(float? dLeft, float? dRight)
        {
            if(!(dLeft.HasValue && dRight.HasValue))
            {
                return null;
            }

            return Modulus((float)dLeft, (float)dRight);
        }

        public static double? Modulus(double? dLeft, double? dRight)
        {
            if(!(dLeft.HasValue && dRight.HasValue))
            {
                return null;
            }

            return Modulus((double)dLeft, (double)dRight);
        }

        public static decimal? Modulus(decimal? decLeft, decimal? decRight)
        {
            if(!(decLeft.HasValue && decRight.HasValue))
            {
                return null;
            }

            return Modulus(decLeft.Value, decRight.Value);
        }

        /// <summary>
        /// Delegates to the ClaDecimal overload once both operands are present.
        /// </summary>
        public static ClaDecimal? Modulus(ClaDecimal? cdecLeft, ClaDecimal? cdecRight)
        {
            if(!(cdecLeft.HasValue && cdecRight.HasValue))
            {
                return null;
            }

            return Modulus(cdecLeft.Value, cdecRight.Value);
        }

        /// <summary>
        /// Determines if a convertable variable is nullable
        /// </summary>
        internal static bool IsConvertableNullableInteranalClarionTypeOfExpr(object oExpr)
        {
            // A null reference counts as nullable, so a null result from elsewhere is accepted.
            if (oExpr == null)  
                return true;

            // Boxing a Nullable<T> that holds a value yields a boxed T. So each test also matches
            // an ordinary boxed value of the listed type, e.g. a boxed int returns true. Types
            // outside the list, such as string, return false.
            if (oExpr is System.Nullable<bool> || 
                oExpr is System.Nullable<char> || oExpr is System.Nullable<byte> || 
                oExpr is System.Nullable<sbyte> || oExpr is System.Nullable<ushort> || 
                oExpr is System.Nullable<short> || oExpr is System.Nullable<uint> || 
                oExpr is System.Nullable<int> || oExpr is System.Nullable<ulong> || 
                oExpr is System.Nullable<long> ||  oExpr is System.Nullable<float> || 
                oExpr is System.Nullable<double> || oExpr is System.Nullable<ClaDate> || 
                oExpr is System.Nullable<ClaTime> || oExpr is System.Nullable<decimal> || 
                oExpr is System.Nullable<ClaDecimal> 
               )
                return true;

            return false;
        }

        /// <summary>
        /// Unboxes a Nullable-typed object to it's underlying known type
        /// </summary>
        internal static object GetNullableValue(object oExpr)
        {
            // A null input and an unlisted type both return null, so a null result does not tell
            // the two cases apart.
            if (oExpr == null)
                return null;

            else if (oExpr is System.Nullable<bool>)
                return ((System.Nullable<bool>) oExpr).Value;

            else if (oExpr is System.Nullable<char>)
                return ((System.Nullable<char>) oExpr).Value;
            else if (oExpr is System.Nullable<byte>)
                return ((System.Nullable<byte>) oExpr).Value;
            else if (oExpr is System.Nullable<sbyte>)
                return ((System.Nullable<sbyte>) oExpr).Value;
            else if (oExpr is System.Nullable<ushort>)
                return ((System.Nullable<ushort>) oExpr).Value;
            else if (oExpr is System.Nullable<short>)
                return ((System.Nullable<short>) oExpr).Value;
            else if (oExpr is System.Nullable<uint>)
                return ((System.Nullable<uint>) oExpr).Value;
            else if (oExpr is System.Nullable<int>)
                return ((System.Nullable<int>) oExpr).Value;
            else if (oExpr is System.Nullable<ulong>)
                return ((System.Nullable<ulong>) oExpr).Value;
            else if (oExpr is System.Nullable<long>)
                return ((System.Nullable<long>) oExpr).Value;
            else if (oExpr is System.Nullable<float>)
                return ((System.Nullable<float>) oExpr).Value;
            else if (oExpr is System.Nullable<double>)
                return ((System.Nullable<double>) oExpr).Value;
            else if (oExpr is System.Nullable<ClaDate>)
                return ((System.Nullable<ClaDate>) oExpr).Value;
            else if (oExpr is System.Nullable<ClaTime>)
                return ((System.Nullable<ClaTime>) oExpr).Value;
            else if (oExpr is System.Nullable<decimal>)
                return ((System.Nullable<decimal>) oExpr).Value;
            else if (oExpr is System.Nullable<ClaDecimal>)
                return ((System.Nullable<ClaDecimal>) oExpr).Value;
            else
                return null;
        }

        /// <summary>
        /// Boxes a value into its nullable type
        /// </summary>
        internal static object CreateNullable(object oExpr)
        {
            // Covers the same type list as the two helpers above, and again returns null for null
            // or any unlisted type.
            if (oExpr == null)
                return null;

            else if (oExpr is bool)
                return new System.Nullable<bool>((bool)oExpr);
            else if (oExpr is char)
                return new System.Nullable<char>((char)oExpr);
            else if (oExpr is byte)
                return new System.Nullable<byte>((byte)oExpr);
            else if (oExpr is sbyte)
                return new System.Nullable<sbyte>((sbyte)oExpr);
            else if (oExpr is ushort)
                return new System.Nullable<ushort>((ushort)oExpr);
            else if (oExpr is short)
                return new System.Nullable<short>((short)oExpr);
            else if (oExpr is uint)
                return new System.Nullable<uint>((uint)oExpr);
            else if (oExpr is int)
                return new System.Nullable<int>((int)oExpr);
            else if (oExpr is ulong)
                return new System.Nullable<ulong>((ulong)oExpr);
            else if (oExpr is long)
                return new System.Nullable<long>((long)oExpr);
            else if (oExpr is float)
                return new System.Nullable<float>((float)oExpr);
            else if (oExpr is double)
                return new System.Nullable<double>((double)oExpr);
            else if (oExpr is ClaDate)
                return new System.Nullable<ClaDate>((ClaDate)oExpr);
            else if (oExpr is ClaTime)
                return new System.Nullable<ClaTime>((ClaTime)oExpr);
            else if (oExpr is decimal)
                return new System.Nullable<decimal>((decimal)oExpr);
            else if (oExpr is ClaDecimal)
                return new System.Nullable<ClaDecimal>((ClaDecimal)oExpr);
            else
                return null;
        }

        /// <summary>
        /// Null short-circuits to null. Any other object goes through CastObjectToClaDecimal with
        /// the Decimal kind, and its result is cast to a nullable ClaDecimal.
        /// </summary>
        public static ClaDecimal? ConvertNullableToNullableClaDecimal(object oExpr) 
        {
            if (oExpr == null)
                return null;
            else
                return (ClaDecimal?) CastObjectToClaDecimal(oExpr, ClaDecimal.EDecimalKind.Decimal);
        }

        /// <summary>
        /// Adapts a non-generic enumerator to IEnumerator&lt;RecT&gt; so typed foreach loops can
        /// use it. Iteration state lives entirely in the wrapped enumerator.
        /// </summary>
        public class ClaFileEnumerator<RecT> : IEnumerator<RecT>
        {
            /// <summary>
            /// The wrapped enumerator is stored by reference, so MoveNext and Reset here advance or
            /// rewind it for any other holder too.
            /// </summary>
            private IEnumerator m_FileEnum;

            public ClaFileEnumerator(IEnumerator fileenum)
            {
                m_FileEnum = fileenum;
            }

            public RecT Current
            {
                get 
                {
                    // Casts the wrapped item on every read. It throws if the item is not a RecT,
                    // or is null when RecT is a value type.
                    return (RecT)m_FileEnum.Current;
                }                
            }

            /// <summary>
            /// The non-generic view returns the item uncast, so it cannot fail on type.
            /// </summary>
            object System.Collections.IEnumerator.Current 
            {
                get 
                { 
                    return m_FileEnum.Current;
                }
            }

            public bool MoveNext()
            {
                // Pure delegation, so the position and end of the sequence are whatever the
                // wrapped enumerator reports.
                return m_FileEnum.MoveNext();
            }

            public void Reset()
            {
                // Forwards Reset as is, so an enumerator that does not support Reset throws here
                // as well.
                m_FileEnum.Reset();
            }

            public void Dispose()
            {
                // This wraps a different Enumerator, which probably will not want to be disposed prematurely.
            }
        }
    }
}
