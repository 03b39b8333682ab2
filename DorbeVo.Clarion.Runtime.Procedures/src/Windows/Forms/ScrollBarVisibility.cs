namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Specifies the visibility of ScrollBars in BindingListView controls
	/// </summary>
	public enum ScrollBarVisibility
	{
		/// <summary>
		/// Never show the ScrollBar.
		/// </summary>
		Never = 0,
		/// <summary>
		/// Show ScrollBars only when there to scroll is possible in that direction.
		/// </summary>
		IfNeeded = 1,
		/// <summary>
		/// Always show the ScrollBar
		/// </summary>
		Always = 2
	}

}
