/*
 * Calls exported functions and reads exported data in native DLLs by name, returning the results
 * as strings. A caller gives a DLL path and an export name. The path is resolved to a module
 * handle through a static cache that loads each full path once, and then the export's address is
 * looked up by name. String calls go through a helper native library whose CallP0 to CallP19 entry
 * points take that address, up to nineteen BSTR arguments and a BSTR result slot. The params
 * overload wraps its arity switch in a delegate and hands it to the delegate overload, which runs
 * it and absorbs any exception. Cached handles stay loaded across calls until FreeLibraries
 * releases them and empties the cache; after that, the next call for a path loads the module
 * again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace DevExpress.XtraReports
{
    /// <summary>
    /// The class is static, so the handle cache below is shared by every caller in the process, and
    /// a module loaded by one call stays available to all later calls.
    /// </summary>
    public static class ExternalClaLibsCaller
    {
        #region ExternalCalls
        /// <summary>
        /// The helper library is found by the normal DLL search the first time any CallP method
        /// runs. If it cannot be loaded, that call throws DllNotFoundException, which
        /// CallExternalFunction catches and turns into an empty result.
        /// </summary>
        private const string Path = "StringFunctionsCaller.dll";

        /// <summary>
        /// The helper receives the target procedure's address and fills in a BSTR result. The
        /// marshaler converts that BSTR to a managed string and frees the native copy. StdCall must
        /// match the helper's exports, or the stack is left unbalanced after the call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP0(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal);

        /// <summary>
        /// Each pN is marshalled as a BSTR for the length of the call and passed in order after the
        /// result slot. CallP2 through CallP19 repeat this pattern with one more argument each, and
        /// each one matches exactly one case of the switch in the params overload.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP1(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1);

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP2(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
                                                                     [MarshalAs(UnmanagedType.BStr)] string p2 );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP3(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP4(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP5(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        , [MarshalAs(UnmanagedType.BStr)] string p5
        );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP6(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        , [MarshalAs(UnmanagedType.BStr)] string p5
        , [MarshalAs(UnmanagedType.BStr)] string p6
        );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP7(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        , [MarshalAs(UnmanagedType.BStr)] string p5
        , [MarshalAs(UnmanagedType.BStr)] string p6
        , [MarshalAs(UnmanagedType.BStr)] string p7
        );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP8(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        , [MarshalAs(UnmanagedType.BStr)] string p5
        , [MarshalAs(UnmanagedType.BStr)] string p6
        , [MarshalAs(UnmanagedType.BStr)] string p7
        , [MarshalAs(UnmanagedType.BStr)] string p8
        );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP9(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        , [MarshalAs(UnmanagedType.BStr)] string p5
        , [MarshalAs(UnmanagedType.BStr)] string p6
        , [MarshalAs(UnmanagedType.BStr)] string p7
        , [MarshalAs(UnmanagedType.BStr)] string p8
        , [MarshalAs(UnmanagedType.BStr)] string p9
        );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP10(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        , [MarshalAs(UnmanagedType.BStr)] string p5
        , [MarshalAs(UnmanagedType.BStr)] string p6
        , [MarshalAs(UnmanagedType.BStr)] string p7
        , [MarshalAs(UnmanagedType.BStr)] string p8
        , [MarshalAs(UnmanagedType.BStr)] string p9
        , [MarshalAs(UnmanagedType.BStr)] string p10
        );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP11(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        , [MarshalAs(UnmanagedType.BStr)] string p5
        , [MarshalAs(UnmanagedType.BStr)] string p6
        , [MarshalAs(UnmanagedType.BStr)] string p7
        , [MarshalAs(UnmanagedType.BStr)] string p8
        , [MarshalAs(UnmanagedType.BStr)] string p9
        , [MarshalAs(UnmanagedType.BStr)] string p10
        , [MarshalAs(UnmanagedType.BStr)] string p11
        );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP12(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        , [MarshalAs(UnmanagedType.BStr)] string p5
        , [MarshalAs(UnmanagedType.BStr)] string p6
        , [MarshalAs(UnmanagedType.BStr)] string p7
        , [MarshalAs(UnmanagedType.BStr)] string p8
        , [MarshalAs(UnmanagedType.BStr)] string p9
        , [MarshalAs(UnmanagedType.BStr)] string p10
        , [MarshalAs(UnmanagedType.BStr)] string p11
        , [MarshalAs(UnmanagedType.BStr)] string p12
        );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP13(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        , [MarshalAs(UnmanagedType.BStr)] string p5
        , [MarshalAs(UnmanagedType.BStr)] string p6
        , [MarshalAs(UnmanagedType.BStr)] string p7
        , [MarshalAs(UnmanagedType.BStr)] string p8
        , [MarshalAs(UnmanagedType.BStr)] string p9
        , [MarshalAs(UnmanagedType.BStr)] string p10
        , [MarshalAs(UnmanagedType.BStr)] string p11
        , [MarshalAs(UnmanagedType.BStr)] string p12
        , [MarshalAs(UnmanagedType.BStr)] string p13
        );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP14(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        , [MarshalAs(UnmanagedType.BStr)] string p5
        , [MarshalAs(UnmanagedType.BStr)] string p6
        , [MarshalAs(UnmanagedType.BStr)] string p7
        , [MarshalAs(UnmanagedType.BStr)] string p8
        , [MarshalAs(UnmanagedType.BStr)] string p9
        , [MarshalAs(UnmanagedType.BStr)] string p10
        , [MarshalAs(UnmanagedType.BStr)] string p11
        , [MarshalAs(UnmanagedType.BStr)] string p12
        , [MarshalAs(UnmanagedType.BStr)] string p13
        , [MarshalAs(UnmanagedType.BStr)] string p14
        );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP15(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        , [MarshalAs(UnmanagedType.BStr)] string p5
        , [MarshalAs(UnmanagedType.BStr)] string p6
        , [MarshalAs(UnmanagedType.BStr)] string p7
        , [MarshalAs(UnmanagedType.BStr)] string p8
        , [MarshalAs(UnmanagedType.BStr)] string p9
        , [MarshalAs(UnmanagedType.BStr)] string p10
        , [MarshalAs(UnmanagedType.BStr)] string p11
        , [MarshalAs(UnmanagedType.BStr)] string p12
        , [MarshalAs(UnmanagedType.BStr)] string p13
        , [MarshalAs(UnmanagedType.BStr)] string p14
        , [MarshalAs(UnmanagedType.BStr)] string p15
        );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP16(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        , [MarshalAs(UnmanagedType.BStr)] string p5
        , [MarshalAs(UnmanagedType.BStr)] string p6
        , [MarshalAs(UnmanagedType.BStr)] string p7
        , [MarshalAs(UnmanagedType.BStr)] string p8
        , [MarshalAs(UnmanagedType.BStr)] string p9
        , [MarshalAs(UnmanagedType.BStr)] string p10
        , [MarshalAs(UnmanagedType.BStr)] string p11
        , [MarshalAs(UnmanagedType.BStr)] string p12
        , [MarshalAs(UnmanagedType.BStr)] string p13
        , [MarshalAs(UnmanagedType.BStr)] string p14
        , [MarshalAs(UnmanagedType.BStr)] string p15
        , [MarshalAs(UnmanagedType.BStr)] string p16
        );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP17(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        , [MarshalAs(UnmanagedType.BStr)] string p5
        , [MarshalAs(UnmanagedType.BStr)] string p6
        , [MarshalAs(UnmanagedType.BStr)] string p7
        , [MarshalAs(UnmanagedType.BStr)] string p8
        , [MarshalAs(UnmanagedType.BStr)] string p9
        , [MarshalAs(UnmanagedType.BStr)] string p10
        , [MarshalAs(UnmanagedType.BStr)] string p11
        , [MarshalAs(UnmanagedType.BStr)] string p12
        , [MarshalAs(UnmanagedType.BStr)] string p13
        , [MarshalAs(UnmanagedType.BStr)] string p14
        , [MarshalAs(UnmanagedType.BStr)] string p15
        , [MarshalAs(UnmanagedType.BStr)] string p16
        , [MarshalAs(UnmanagedType.BStr)] string p17
        );

        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP18(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        , [MarshalAs(UnmanagedType.BStr)] string p5
        , [MarshalAs(UnmanagedType.BStr)] string p6
        , [MarshalAs(UnmanagedType.BStr)] string p7
        , [MarshalAs(UnmanagedType.BStr)] string p8
        , [MarshalAs(UnmanagedType.BStr)] string p9
        , [MarshalAs(UnmanagedType.BStr)] string p10
        , [MarshalAs(UnmanagedType.BStr)] string p11
        , [MarshalAs(UnmanagedType.BStr)] string p12
        , [MarshalAs(UnmanagedType.BStr)] string p13
        , [MarshalAs(UnmanagedType.BStr)] string p14
        , [MarshalAs(UnmanagedType.BStr)] string p15
        , [MarshalAs(UnmanagedType.BStr)] string p16
        , [MarshalAs(UnmanagedType.BStr)] string p17
        , [MarshalAs(UnmanagedType.BStr)] string p18
        );

        /// <summary>
        /// Nineteen string arguments is the widest shape the helper exposes here, so it is also the
        /// largest argument count the switch below accepts.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(Path, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void CallP19(IntPtr procAddress, [MarshalAs(UnmanagedType.BStr)] out string pRetVal, [MarshalAs(UnmanagedType.BStr)] string p1,
        [MarshalAs(UnmanagedType.BStr)] string p2
        , [MarshalAs(UnmanagedType.BStr)] string p3
        , [MarshalAs(UnmanagedType.BStr)] string p4
        , [MarshalAs(UnmanagedType.BStr)] string p5
        , [MarshalAs(UnmanagedType.BStr)] string p6
        , [MarshalAs(UnmanagedType.BStr)] string p7
        , [MarshalAs(UnmanagedType.BStr)] string p8
        , [MarshalAs(UnmanagedType.BStr)] string p9
        , [MarshalAs(UnmanagedType.BStr)] string p10
        , [MarshalAs(UnmanagedType.BStr)] string p11
        , [MarshalAs(UnmanagedType.BStr)] string p12
        , [MarshalAs(UnmanagedType.BStr)] string p13
        , [MarshalAs(UnmanagedType.BStr)] string p14
        , [MarshalAs(UnmanagedType.BStr)] string p15
        , [MarshalAs(UnmanagedType.BStr)] string p16
        , [MarshalAs(UnmanagedType.BStr)] string p17
        , [MarshalAs(UnmanagedType.BStr)] string p18
        , [MarshalAs(UnmanagedType.BStr)] string p19
        );

        /// <summary>
        /// No CharSet is given, so the default ANSI marshalling applies and the path is passed as
        /// an ANSI string. A failed load returns IntPtr.Zero. SetLastError is not enabled, so
        /// Marshal.GetLastWin32Error does not report why the load failed.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern IntPtr LoadLibrary(string dllname);

        /// <summary>
        /// This lowers the module's load count. Within this class it is called only from
        /// FreeLibraries, and its bool result is not examined there.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool FreeLibrary([In] IntPtr hModule);

        /// <summary>
        /// This looks up an exported function or data symbol by its ANSI name and yields
        /// IntPtr.Zero when no such export exists. The same lookup serves CallExternalFunction and
        /// CallExternalVariable.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, string procname);

        /// <summary>
        /// This loads the library directly rather than through pointerByPath, so the handle is not
        /// cached. As a result, FreeLibraries never releases a module that was loaded only here.
        /// </summary>
        private static IntPtr GetMethodPointer(string pathToDll, string entryPoint)
        {
            IntPtr ptr = IntPtr.Zero;
            IntPtr libPointer = LoadLibrary(pathToDll);
            // When the load fails, the lookup is skipped and the method returns IntPtr.Zero.
            if (libPointer != IntPtr.Zero)
            {
                ptr = GetProcAddress(libPointer, entryPoint);
            }
            return ptr;
        }

        /// <summary>
        /// The handle comes from the cache, and the export is looked up again by name on every
        /// call; only module handles are cached, not export addresses. The delegate decides which
        /// native shape to call. Resolving the path happens before the try block, so an invalid
        /// path reaches the caller as an exception. Anything thrown inside the delegate instead
        /// yields string.Empty, which a caller cannot tell apart from a genuinely empty result.
        /// </summary>
        public static string CallExternalFunction(string pathToDll, string entryPoint, CallStringFunction function)
        {
            string retVal = string.Empty;
            IntPtr ptrLib = GetPointerByPath(pathToDll);
            IntPtr clarionMethod = GetProcAddress(ptrLib, entryPoint);
            try
            {
                // The delegate receives the raw export address, and its returned string becomes
                // this method's result.
                retVal = function.Invoke(clarionMethod);
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// The number of strings passed chooses which CallPn shape is used. For example, three
        /// arguments ("a", "b", "c") lead to CallP3(method, out returnValue, "a", "b", "c").
        /// </summary>
        public static string CallExternalFunction(string pathToDll, string entryPoint, params string[] args)
        {
            string retVal = string.Empty;

            // The lambda captures args and runs only inside the try block of the delegate
            // overload. Any exception it raises, including the out-of-range case below, is
            // therefore absorbed there.
            CallStringFunction function = (method) =>
            {
                string returnValue = string.Empty;
                switch (args.Length)
                {
                    // With no arguments, the procedure is called with just the result slot.
                    case 0:
                        {
                            ExternalClaLibsCaller.CallP0(method, out returnValue);
                        } break;
                    case 1:
                        {
                            ExternalClaLibsCaller.CallP1(method, out returnValue, args[0]);
                        } break;
                    case 2:
                        {
                            ExternalClaLibsCaller.CallP2(method, out returnValue, args[0], args[1]);
                        } break;
                    case 3:
                        {
                            ExternalClaLibsCaller.CallP3(method, out returnValue, args[0], args[1], args[2]);
                        } break;
                    case 4:
                        {
                            ExternalClaLibsCaller.CallP4(method, out returnValue, args[0], args[1], args[2], args[3]);
                        } break;
                    case 5:
                        {
                            ExternalClaLibsCaller.CallP5(method, out returnValue, args[0], args[1], args[2], args[3], args[4]);
                        } break;
                    case 6:
                        {
                            ExternalClaLibsCaller.CallP6(method, out returnValue, args[0], args[1], args[2], args[3], args[4], args[5]);
                        } break;
                    case 7:
                        {
                            ExternalClaLibsCaller.CallP7(method, out returnValue, args[0], args[1], args[2], args[3], args[4], args[5], args[6]);
                        } break;
                    case 8:
                        {
                            ExternalClaLibsCaller.CallP8(method, out returnValue, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7]);
                        } break;
                    case 9:
                        {
                            ExternalClaLibsCaller.CallP9(method, out returnValue, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8]);
                        } break;
                    case 10:
                        {
                            ExternalClaLibsCaller.CallP10(method, out returnValue, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8], args[9]);
                        } break;
                    case 11:
                        {
                            ExternalClaLibsCaller.CallP11(method, out returnValue, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8], args[9], args[10]);
                        } break;
                    case 12:
                        {
                            ExternalClaLibsCaller.CallP12(method, out returnValue, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8], args[9], args[10], args[11]);
                        } break;
                    case 13:
                        {
                            ExternalClaLibsCaller.CallP13(method, out returnValue, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8], args[9], args[10], args[11], args[12]);
                        } break;
                    case 14:
                        {
                            ExternalClaLibsCaller.CallP14(method, out returnValue, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8], args[9], args[10], args[11], args[12], args[13]);
                        } break;
                    case 15:
                        {
                            ExternalClaLibsCaller.CallP15(method, out returnValue, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8], args[9], args[10], args[11], args[12], args[13], args[14]);
                        } break;
                    case 16:
                        {
                            ExternalClaLibsCaller.CallP16(method, out returnValue, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8], args[9], args[10], args[11], args[12], args[13], args[14], args[15]);
                        } break;
                    case 17:
                        {
                            ExternalClaLibsCaller.CallP17(method, out returnValue, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8], args[9], args[10], args[11], args[12], args[13], args[14], args[15], args[16]);
                        } break;
                    case 18:
                        {
                            ExternalClaLibsCaller.CallP18(method, out returnValue, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8], args[9], args[10], args[11], args[12], args[13], args[14], args[15], args[16], args[17]);
                        } break;
                    case 19:
                        {
                            ExternalClaLibsCaller.CallP19(method, out returnValue, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8], args[9], args[10], args[11], args[12], args[13], args[14], args[15], args[16], args[17], args[18]);
                        } break;
                    // Passing twenty or more strings lands here. The exception is caught by the
                    // delegate overload, so the caller receives an empty string rather than an
                    // error.
                    default:
                        {
                            throw new ArgumentOutOfRangeException("args");
                        }
                }
                // This holds whatever string the helper wrote into the result slot.
                return returnValue;
            };
            retVal = ExternalClaLibsCaller.CallExternalFunction(pathToDll, entryPoint, function);

            return retVal;
        }

        /// <summary>
        /// Returns a string of a fixed length, taken from one of two sources. An empty or null path
        /// routes the name to Clarion.RTLProcs.EVALUATE and pads or truncates its result. Any other
        /// path reads raw ANSI bytes from an exported data symbol in that DLL.
        /// </summary>
        public static string CallExternalVariable(string pathToDll, string entryPoint, int length)
        {
            string retVal = string.Empty;
            if (pathToDll == null || pathToDll.Length == 0)
            {
                // Here entryPoint is passed to EVALUATE as is, and the path plays no further part
                // in this branch.
                retVal = Clarion.RTLProcs.EVALUATE(entryPoint);
                // This forces the result to exactly length characters. For example, "ABCDEFG" with
                // a length of 3 becomes "ABC", and "AB" with a length of 5 becomes "AB" followed
                // by three spaces. A result already of that length gets zero spaces appended.
                if (retVal.Length > length)
                {
                    retVal = retVal.Substring(0, length);
                }
                else
                {
                    retVal = retVal + new string(' ', (length - retVal.Length));
                }
            }
            else
            {
                // This uses the same cached handle as the function calls, and like them it sits
                // outside the try block, so errors resolving the path propagate to the caller.
                IntPtr ptrLib = GetPointerByPath(pathToDll);
                // Here the export is a data symbol, so the address points at the variable's
                // storage rather than at code.
                IntPtr variable = GetProcAddress(ptrLib, entryPoint);
                try
                {
                    // This copies exactly length bytes from the symbol's address and converts them
                    // from ANSI. Unlike the EVALUATE branch, no trimming or padding is applied.
                    retVal = Marshal.PtrToStringAnsi(variable, length);
                }
                catch (Exception)
                {
                }
            }
            
            return retVal;
        }

        /// <summary>
        /// The dictionary is keyed by the upper-cased full path and maps it to the handle
        /// LoadLibrary returned for that path. A failed load is stored as IntPtr.Zero.
        /// </summary>
        private static Dictionary<string, IntPtr> pointerByPath = new Dictionary<string, IntPtr>();
        /// <summary>
        /// Returns the module handle for a path, loading the module the first time a given full
        /// path is seen. For example, "lib\a.dll" with a current directory of C:\App resolves to
        /// "C:\App\lib\a.dll" and is cached under "C:\APP\LIB\A.DLL". FileInfo throws for a null,
        /// empty or malformed path, and that exception reaches the caller.
        /// </summary>
        private static IntPtr GetPointerByPath(string path)
        {
            IntPtr ptr = IntPtr.Zero;
            FileInfo fileInfo = new FileInfo(path);
            string fullPath = fileInfo.FullName;
               if (fullPath != null) {
                    // Upper-casing makes paths that differ only in letter case share one cache
                    // entry and one load.
                    fullPath = fullPath.ToUpper();
            }
            if (pointerByPath.ContainsKey(fullPath))
            {
                ptr = pointerByPath[fullPath];
            }
            else
            {
                // The upper-cased full path is what gets loaded. The result is stored even when it
                // is zero, so later calls for the same path return zero without retrying
                // LoadLibrary until FreeLibraries clears the cache.
                ptr = LoadLibrary(fullPath);
                pointerByPath.Add(fullPath, ptr);
            }
            return ptr;
        }

        /// <summary>
        /// Releases every cached module handle and then forgets them all. Any later call for the
        /// same paths loads the modules afresh and caches the new handles.
        /// </summary>
        public static void FreeLibraries()
        {
            foreach (string fullPath in pointerByPath.Keys)
            {
                try
                {
                    // Every stored handle is passed to FreeLibrary, including IntPtr.Zero entries
                    // left by failed loads. One handle failing does not stop the loop from
                    // releasing the others.
                    FreeLibrary(pointerByPath[fullPath]);
                }
                catch (Exception)
                {
                }
            }
            // Clearing happens after the loop, because changing the dictionary while enumerating
            // its Keys would throw InvalidOperationException.
            pointerByPath.Clear();
        }
        #endregion ExternalCalls       
    }
}
