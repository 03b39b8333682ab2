namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Specifies the portion of the control that was hit by the HitTest.
	/// </summary>
	public enum ListHitTestType
	{
		/// <summary>
		/// Not on an item.
		/// </summary>
		None,

		/// <summary>
		/// On column header.
		/// </summary>
		Header,
		
		/// <summary>
		/// Between two column headers.
		/// </summary>
		Resize,
		
		/// <summary>
		/// On a data cell.
		/// </summary>
		Data,

		/// <summary>
		/// on the totals area.
		/// </summary>
		Total,

		/// <summary>
		/// on a tree node.
		/// </summary>
		TreeNode
	}

}
