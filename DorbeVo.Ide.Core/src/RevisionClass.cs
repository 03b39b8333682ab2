using System;
using System.Runtime.CompilerServices;

static class RevisionClass
{
    public const string Version = "10.0";

    // additional name for some components and files.
    public const string FilePostFix = "100";
    public const string FileVersion = Version;

    // target .NET version Major.Minor
    public const string NetVersion = "4.0";
    
    public const string Ver = "la";
    /// <summary>
    /// NetVersion without the dot, used in distribution names.
    /// </summary>
    public const string NetVer = "40"; // NET version for IDE distribution
       
    public const string Revision = "12799";
    
    internal const int CurYear = 2016; 

    public const string SVCopyright = "(c) 2001-2016 DorbeVo";
    // for compabitility only:
    public const string SVRevision = Version + ".0.0." + Revision;
}
