using System;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// This contains the current IDE version data.
/// This file is managed by the build process!
/// </summary>
internal static class RevisionClass
{
    /// <summary>
    /// Version string for the C70 app
    /// </summary>
    public const string Version = "10.0";
    /// <summary>
    /// FilePostFix for Application Database 
    /// </summary>
    public const string FilePostFix = "100";
    /// <summary>
    /// Version string for the build (from NAnt)
    /// NB: NOT formated string like "0.0"
    /// </summary>
    public const string FileVersion = "10.0";
    /// <summary>
    /// Version string for .net Common Library, NUnit test library and .net Media Center application
    /// </summary>
    public const string NetVersion = "4.0";
    /// <summary>
    /// Full Version description for .net Common Library, NUnit test library and .net Media Center application
    /// </summary>
    public const string Ver = "la";
    /// <summary>
    /// Full Version number for .net Common Library, NUnit test library and .net Media Center application
    /// </summary>
    public const string NetVer = "40";
    /// <summary>
    /// Version string for .net Common Library, NUnit test library and .net Media Center application
    /// </summary>
    public const string Revision = "12799"; //*** NO TRAILING zero while 10.x

    /// <summary>
    /// Copyright string for *all* applications co-copyrighted by DorbeVo
    /// </summary>
    public const string SVCopyright = "(c) 2001-2016 DorbeVo";
    /// <summary>
    /// Four element version for DorbeVo IDE applications
    /// </summary>
    public const string SVRevision = Version + ".0." + Revision; //0 since AssemblyInfoTask

    /// <summary>
    /// Kept alongside SVCopyright; both need updating together.
    /// </summary>
    internal const int CurYear = 2016;
}
