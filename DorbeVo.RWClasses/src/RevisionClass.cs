/// <summary>
/// Holds version constants. LanroFen joins Version, ".0." and Revision, giving "10.0.0.12799".
/// Because the values are const, each one is copied into any code that uses it when that code is
/// compiled.
/// </summary>
internal static class RevisionClass {
    public const string Version = "10.0";
    public const string FilePostFix = "100";
    public const string FileVersion = "10.0";
    public const string NetVersion = "4.0";
    public const string Ver = "la";
    public const string NetVer = "40";
    public const string Revision = "12799";
    internal const int CurYear = 2016;
    public const string SVCopyright = "(c) 2001-2016 DorbeVo";
    public const string LanroFen = Version + ".0." + Revision;
}
