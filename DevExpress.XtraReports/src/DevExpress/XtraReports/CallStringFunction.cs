using System;

namespace DevExpress.XtraReports
{
    /// <summary>
    /// Calls the native function at the given address and returns its text result.
    /// </summary>
    public delegate string CallStringFunction(IntPtr method);
}
