/*
 * Static bridge between the managed IDE and the native runtime and support libraries. It turns
 * .NET strings into native string values, attaches the calling thread to the runtime and forwards
 * dialog requests. All of these calls go through the Win32RTL and Win32ASL singletons, so those
 * must be initialised first; AttachToClarion does this for the runtime side.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Gui;
using ICSharpCode.SharpDevelop.Project;
using DorbeVo.Ide.Core;
using System.Runtime.InteropServices;
using __Clarion;
using ICSharpCode.SharpDevelop.Services;

namespace Clarion.ASL
{
    public class Commands
    {
        private static bool initialized = false;
        private static bool canStart = false;
        private static int initCalls = 0;
        private static int initErr;
        private static unsafe IStringVal* initErrs;
        public static string DefaultClarionVersion = "(default)";

        public static bool CanStart
        {
            [param: MarshalAs(UnmanagedType.U1)] set { canStart = value; }
            [return: MarshalAs(UnmanagedType.U1)] get { return canStart; }
        }

        /// <summary>
        /// Returns null for null input without touching the native runtime; otherwise the text goes
        /// into a temporary ANSI buffer that is freed as soon as MakeStringVal returns.
        /// </summary>
        public unsafe static IStringValEx* MakeIStringVal(string @in)
        {
            if (@in == null) return null;

            IntPtr src = Marshal.StringToHGlobalAnsi(@in);
            sbyte* stringPtr = (sbyte*)src.ToPointer();

            IStringValEx* stringVal = Win32RTL.RTL().MakeStringVal(stringPtr);
            Marshal.FreeHGlobal(src);

            return stringVal;
        }

        /// <summary>
        /// Permits access to the CW Dialog Service from Clarion.
        /// </summary>     
        public static ValueType GetCWDialogService()
        {
            return Win32ASL.ASL().GetCWDialogService();
        }

        public static void AttachToClarion()
        {
            Win32RTL.Init();
            Win32RTL.RTL().AttachThreadToClarion(1);
        }

        public unsafe static int FileDialog(sbyte* title, IStringVal* name, sbyte* filter, uint flags, int* index)
        {
            return global::Module1.fileDialog(title, name, filter, flags, index);
        }
    }

    internal class InverseStringComparer : IComparer<string>
    {
        /// <summary>
        /// Swaps the operands so sorting runs in descending order, e.g. Compare("a", "b") is
        /// positive and "b" sorts first; a null y throws.
        /// </summary>
        public virtual int Compare(string x, string y)
        {
            return y.CompareTo(x);
        }
    }
}
