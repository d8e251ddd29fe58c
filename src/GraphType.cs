namespace Cylerio.NETXP.Controls
{
	/// <summary>
	/// The kind of chart a Graph draws.
	/// </summary>
	public enum GraphType
	{
		Bar,
		Line,
		Pie
	}
}
