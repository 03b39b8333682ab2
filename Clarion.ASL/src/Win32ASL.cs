/*
 * Holds one process-wide instance of the support library; ASL() returns null before Init or after
 * Cleanup, and each Init call constructs a new instance.
 */
using DorbeVo.Clarion.FileIO;
using __Clarion;

namespace Clarion.ASL
{
    public partial class Win32ASL : Win32DLL
    {
        private static Win32ASL core;

        public static void Init()
        {
            core = new Win32ASL();
        }

        public static void Cleanup()
        {
            core.DoCleanup();
            core = null;
        }

        public unsafe static Win32ASL ASL()
        {
            return core;
        }
    }
}
