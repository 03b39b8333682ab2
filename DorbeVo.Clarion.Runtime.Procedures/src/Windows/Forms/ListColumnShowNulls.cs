namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Specifies how null values are displayed by a <see cref="ListColumn"/>.
	/// </summary>
	public enum ListColumnShowNulls
	{
		/// <summary>
		/// Display null values with a special string.
		/// </summary>
		NullValueText = 0,

		/// <summary>
		/// Display null values with their default value.
		/// </summary>
		DefaultValue = 1
	}

}
