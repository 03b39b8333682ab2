namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Represents the type of changed that occurred within a <see cref="BindingListView"/>'s stroes.
	/// </summary>
	public enum StyleChangedType
	{
		/// <summary>
		/// The style was changed.
		/// </summary>
		Changed = 0,

		/// <summary>
		/// A new style was added.
		/// </summary>
		Added = 1,

		/// <summary>
		/// A style was removed.
		/// </summary>
		Removed = 2,

		/// <summary>
		/// One style item was changed in place (the same as Changed).
		/// </summary>
		Item = Changed
	}

}
