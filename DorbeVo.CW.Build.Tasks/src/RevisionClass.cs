static class RevisionClass
{
	public const string Version = "10.0";
	public const string FilePostFix = "100";
	public const string FileVersion = "10.0";
	public const string NetVersion = "4.0";
	public const string Ver = "la";
	public const string NetVer = "40";
	public const string Revision = "12799";

	//general version info
	internal const int CurYear = 2016;
	public const string SVCopyright = "(c) 2001-2016 DorbeVo";
	/// <summary>
	/// Combines Version and Revision, so keep them in step when either changes.
	/// </summary>
	public const string SVRevision = "10.0.0.12799";
}
