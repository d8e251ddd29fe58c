namespace Cylerio.NETXP.Controls
{
	/// <summary>
	/// What a CommandBarItem does when clicked.
	/// </summary>
	public enum CommandBarItemStyle
	{
		Command,
		CheckBox
	}
}
