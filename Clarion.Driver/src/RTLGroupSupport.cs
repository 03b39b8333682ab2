/*
 * Converts between Clarion strings and groups through a flat byte buffer sized to the group. Text
 * is encoded with the ANSI code page, padded with spaces and loaded into the group. A group is
 * stored into such a buffer and wrapped as a string.
 */
using Clarion;

namespace Clarion
{
    public class RTLGroupSupport
    {
        public static unsafe CGroup CastClarion_ClaStringToClarion_CGroup(CGroup pGroup, ClaString pClaString)
        {
            byte[] __tempBuffer = pClaString.GetBytes(oEncoding);
            // A text shorter than the group fills a buffer of the group's size, its rest spaces.
            int __groupSize = pGroup.__CLA___GetSize();
            // Example: a 5-byte group and text "ab" give "ab   ". Text longer than the group keeps
            // its full length, and empty text gives a zero-length buffer, leaving the group
            // untouched.
            sbyte[] __tempSbyteArray = new sbyte[__tempBuffer.Length > 0 && __tempBuffer.Length < __groupSize ? __groupSize : __tempBuffer.Length];
            if (__tempSbyteArray.Length > 0)
            {
                fixed (sbyte* __tempSbytePointer = &__tempSbyteArray[0])
                {
                    for (int __tempIndex = 0; __tempIndex < __tempSbyteArray.Length; __tempIndex++)
                    {
                        __tempSbytePointer[__tempIndex] = __tempIndex < __tempBuffer.Length ? (sbyte)__tempBuffer[__tempIndex] : (sbyte)' ';
                    }

                    CGroupBuffer __tempBuff = new CGroupBuffer(__tempSbytePointer, __tempSbyteArray.Length);

                    pGroup.__CLA___Retrieve(__tempBuff);
                }
            }
            return pGroup;
        }

        /// <summary>
        /// Stores the group into a buffer of its own size and returns those bytes as a string.
        /// </summary>
        public static unsafe ClaString CastClarion_CGroupToClarion_ClaString(CGroup pGroup)
        {
            sbyte[] __tempSbyteArray = new sbyte[pGroup.__CLA___GetSize()];
            byte[] __tempBuffer = new byte[__tempSbyteArray.Length];
            // A zero-size group skips the store and yields a string built from an empty byte
            // array.
            if (__tempSbyteArray.Length > 0)
            {
                fixed (sbyte* __tempSbytePointer = &__tempSbyteArray[0])
                {
                    CGroupBuffer __tempBuff = new CGroupBuffer(__tempSbytePointer, __tempSbyteArray.Length);

                    pGroup.__CLA___Store(__tempBuff);
                }
                System.Buffer.BlockCopy(__tempSbyteArray, 0, __tempBuffer, 0, __tempBuffer.Length);
            }
            return new ClaString(__tempBuffer);
        }

        /// <summary>
        /// ANSI code page of the invariant culture, used to turn string text into bytes before
        /// loading a group.
        /// </summary>
        public static System.Text.Encoding oEncoding = System.Text.Encoding.GetEncoding(System.Globalization.CultureInfo.InvariantCulture.TextInfo.ANSICodePage);
    }
}
