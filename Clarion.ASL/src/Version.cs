/*
 * Exposes three fixed strings through read-only static properties: a prefix, a dotted number and
 * that number without its dot.
 */
using System;

namespace Clarion.ASL
{
    public class Version
    {
        static String p = "Cla";
        static String vDot = "10.0";
        static String v = "100";

        public static String Prefix
        {
            get { return p; }
        }

        public static String Number
        {
            get { return vDot; }
        }

        public static String V
        {
            get { return v; }
        }
    }
}
