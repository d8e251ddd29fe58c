/*
 * A TabControl whose tabs can be reordered by dragging. A mouse press records the tab under the
 * pointer and starts a 300 ms timer. If the button is still down when the timer ticks, a drag
 * starts carrying that TabPage; a release before then cancels it. As the drag passes over another
 * tab, OnDragOver rebuilds the tab list with the dragged page moved there and selects it.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace Cylerio.NETXP.Controls
{
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(XTabControl), "XTabControl.bmp")]
	public class XTabControl : TabControl
	{
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;

		public XTabControl()
		{
			InitializeComponent();
			AllowDrop = true;
		}

		#region Overriden methods
		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver (e);
			Point p = new Point( e.X, e.Y );
			// Drag coordinates arrive in screen space, so they are converted to client space
			// before the tabs are hit-tested.
			p = PointToClient( p );
			TabPage HoverTab = GetTabPageByTab( p );
			if( HoverTab != null ) 
			{
				if( e.Data.GetDataPresent( typeof( System.Windows.Forms.TabPage ) ) ) 
				{
					e.Effect = DragDropEffects.Move;
					TabPage DraggedTab = (TabPage)e.Data.GetData( typeof( System.Windows.Forms.TabPage ) );
					int indexDrag = FindIndex( DraggedTab );
					int indexHover = FindIndex( HoverTab );
					if( indexDrag != indexHover ) 
					{
						ArrayList Tabs = new ArrayList();
						for( int i = 0; i < TabPages.Count; i++ ) 
						{
							if( i != indexDrag ) 
							{
								Tabs.Add( TabPages[i] );
							}
						}
						// With the dragged page removed, inserting it at the hovered index moves
						// it there. For tabs A, B, C, D with A dragged over C, the list B, C, D
						// becomes B, C, A, D.
						Tabs.Insert( indexHover, DraggedTab );
						TabPages.Clear();
						TabPages.AddRange( (TabPage[])Tabs.ToArray( typeof( TabPage ) ) );
						SelectedTab = DraggedTab;
					}
				}
			} 
			else 
			{
				e.Effect = DragDropEffects.None;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			timer1.Start();
			Point p = new Point( e.X, e.Y );
			ClickedTab = GetTabPageByTab( p );
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			timer1.Stop();
			ClickedTab = null;
		}
		#endregion

		/// <summary>
		/// Returns the first page whose tab rectangle contains the client point, or null when the
		/// point is off every tab.
		/// </summary>
		public TabPage GetTabPageByTab(Point pt)
		{
			TabPage item = null;
			for (int i = 0; i < TabPages.Count; i++) 
			{
				if (GetTabRect(i).Contains(pt))
				{
					item = TabPages[i];
					break;
				}
			}
			return item;
		}

		#region Designer stuff
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			// 
			// timer1
			// 
			this.timer1.Interval = 300;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);

		}

		public int FindIndex(TabPage page)
		{
			for (int i = 0; i < TabPages.Count; i++) 
			{
				if (TabPages[i] == page) {
					return i;
				}
			}
			return -1;
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			timer1.Stop();
			if (ClickedTab != null) {
				DoDragDrop (ClickedTab, DragDropEffects.Move);
			}
		}
		#endregion

		/// <summary>
		/// Set on mouse down and cleared on mouse up. A null value means the press was off the
		/// tabs, so the timer tick starts no drag.
		/// </summary>
		private System.Windows.Forms.TabPage ClickedTab;
	}
}
