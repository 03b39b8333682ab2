/*
 * Adds a two-argument Deformat that calls the four-argument overload with false as its last
 * argument.
 */
using System;

using Clarion.RefWraps;

namespace Clarion
{
    public partial class ClaString : IClaReference, IDisposable, ICloneable, IConvertible, IComparable
    {

        public static string Deformat(string strValue, string strPicture)
        {
            // The overload fills e through its out parameter, but this method ignores it.
            bool e;
            return Deformat(strValue, strPicture, out e, false);
        }
    }
}
