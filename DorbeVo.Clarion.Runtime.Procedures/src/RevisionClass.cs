/// <summary>
/// The build revision number shared by all the product versions
/// </summary>
internal static class RevisionClass 
{
	/// <summary>
	/// The major release version
	/// </summary>
	public const string Version = @"10.0";
	/// <summary>
  /// The tailing parts of product version, like Build or EV numbers
	/// </summary>
	public const string FilePostFix = @"100";
	/// <summary>
	/// The major file version
	/// </summary>
	public const string FileVersion = @"10.0";
	/// <summary>
	/// Target .Net Framework version
	/// </summary>
	public const string NetVersion = @"4.0";
	/// <summary>
	/// Native Version
	/// </summary>
	public const string Ver = @"la";
	/// <summary>
	/// net2.0 or net4.0 etc
	/// </summary>
	public const string NetVer = @"40";
	/// <summary>
	/// .net Build
	/// </summary>
	public const string NetBuild = @"0";
	/// <summary>
	/// Revision
	/// </summary>
    public const string Revision = @"12799";
    /// <summary>
    /// Numeric year kept beside the string constants for code that needs it as a number.
    /// </summary>
    internal const int CurYear=2016;
  


  /// <summary>
	/// Copyright
	/// </summary>
	public const string SVCopyright = @"(c) 2001-2016 DorbeVo";
	/// <summary>
	/// The full revision number
	/// </summary>
  public const string SVRevision = @"10.0.0.12799";
}
