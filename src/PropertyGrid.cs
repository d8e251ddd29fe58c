/*
 * Wraps the WinForms PropertyGrid in this namespace, reusing its toolbox bitmap.
 */
using System.Drawing;

namespace Cylerio.NETXP.Controls
{
	[ToolboxBitmap(typeof(System.Windows.Forms.PropertyGrid))]
	public class PropertyGrid : System.Windows.Forms.PropertyGrid
	{
		public PropertyGrid()
		{
		}
	}
}
