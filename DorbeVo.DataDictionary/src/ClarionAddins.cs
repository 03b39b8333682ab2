namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// What the installed environment offers to the dictionary.
	/// </summary>
	internal static class ClarionAddins
	{
		/// <summary>
		/// .NET program support: this library runs on .NET, so it is there.
		/// </summary>
		internal static bool DotNetPresent
		{
			get { return true; }
		}
	}
}
