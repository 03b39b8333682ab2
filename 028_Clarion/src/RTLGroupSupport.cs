using Clarion;
using Clarion.Builtin;

namespace Clarion
{
    public class RTLGroupSupport
    {
        /// <summary>
        /// Encodes the string with the ANSI code page and loads the bytes into the group; an empty
        /// string leaves the group unchanged.
        /// </summary>
        public static unsafe CGroup CastClarion_ClaStringToClarion_CGroup(CGroup pGroup, ClaString pClaString)
        {
            byte[] __tempBuffer = pClaString.GetBytes(oEncoding);
            sbyte[] __tempSbyteArray = new sbyte[__tempBuffer.Length];
            if (__tempSbyteArray.Length > 0)
            {
                fixed (sbyte* __tempSbytePointer = &__tempSbyteArray[0])
                {
                    for (int __tempIndex = 0; __tempIndex < __tempBuffer.Length; __tempIndex++)
                    {
                        __tempSbytePointer[__tempIndex] = (sbyte)__tempBuffer[__tempIndex];
                    }

                    CGroupBuffer __tempBuff = new CGroupBuffer(__tempSbytePointer, __tempSbyteArray.Length);

                    pGroup.__CLA___Retrieve(__tempBuff);
                }
            }
            return pGroup;
        }

        /// <summary>
        /// Uses the invariant culture's ANSI code page, so the result does not depend on the
        /// current user's locale.
        /// </summary>
        public static System.Text.Encoding oEncoding = System.Text.Encoding.GetEncoding(System.Globalization.CultureInfo.InvariantCulture.TextInfo.ANSICodePage);
    }
}
