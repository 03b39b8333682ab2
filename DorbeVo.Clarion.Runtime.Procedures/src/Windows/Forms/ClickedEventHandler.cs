namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Represents the event handler that receives notifications when a button has been clicked.
	/// </summary>
	public delegate void ClickedEventHandler(object sender, VcrButtons.VcrButtonType button);

}
