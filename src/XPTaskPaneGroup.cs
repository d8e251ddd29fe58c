using System;
using System.Windows.Forms;

namespace Cylerio.NETXP.Controls
{
	/// <summary>
	/// A group of controls placed on an XPTaskPane. When its height changes, the groups below it
	/// follow.
	/// </summary>
	public class XPTaskPaneGroup : ContainerControl
	{
		/// <summary>
		/// Set by XPTaskPane.GroupMoved while it shifts this group.
		/// </summary>
		internal bool moving = false;

		private int lastHeight;

		public XPTaskPaneGroup()
		{
			lastHeight = Height;
		}

		protected override System.Drawing.Size DefaultSize
		{
			get { return new System.Drawing.Size(150, 100); }
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			XPTaskPane pane = Parent as XPTaskPane;
			if(pane!=null && !moving && Height!=lastHeight)
				pane.GroupMoved(Name, Height-lastHeight, Top);
			lastHeight = Height;
		}
	}
}
