using System;
using System.Windows.Forms;

/// <summary>
/// Version strings used for the build; FilePostFix must stay in step with Version, e.g. "10.0"
/// gives "100". SVRevision joins Version with a zero minor pair and Revision, giving
/// "10.0.0.0.12799".
/// </summary>
internal static class RevisionClass
{
    public const string Version   = "10.0";
    public const string FilePostFix = "100";   // FilePostFix must be Version without '.'
    public const string FileVersion = "10.0";
    public const string NetVersion = "4.0";
    public const string Ver = "la";
    public const string NetVer = "40";
    public const string Revision = "12799";
    internal const int  CurYear = 2016;

    public const string SVCopyright = "(c) 2001-" + "2016" + " DorbeVo";
    public const string SVRevision = Version + "." + "0" + "." + "0" + "." + Revision;
}
