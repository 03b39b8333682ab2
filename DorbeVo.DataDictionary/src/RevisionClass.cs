using System;

internal static class RevisionClass
{
    /// <summary>
    /// Version, FileVersion, NetVersion and SVRevision are dotted forms of the compact FilePostFix,
    /// NetVer and Revision values, so they are changed together.
    /// </summary>
    public const string Version = "10.0";
    public const string FilePostFix = "100";
    public const string FileVersion = "10.0";
    public const string NetVersion = "4.0";
    public const string Ver = "la";
    public const string NetVer = "40";
    public const string Revision = "12799";

    internal const int CurYear = 2016;
    public const string SVCopyright = "(c) 2001-2016 DorbeVo";
    public const string SVRevision = "10.0.0.12799";
}
