using System.Windows.Forms;

namespace Cylerio.NETXP.Utility
{
	/// <summary>
	/// Messages shown to the user, and the window messages the designers look for.
	/// </summary>
	public sealed class Msg
	{
		public enum WindowMessages
		{
			WM_LBUTTONDOWN = 0x0201,
			WM_LBUTTONDBLCLK = 0x0203,
			WM_RBUTTONDOWN = 0x0204
		}

		private Msg()
		{
		}

		/// <summary>
		/// Shows the text under the title in a balloon tooltip over the control.
		/// </summary>
		public static void Balloon(Control control, string title, string text)
		{
			ToolTip tip = new ToolTip();
			tip.IsBalloon = true;
			tip.ToolTipTitle = title;
			tip.Show(text, control);
		}
	}
}
