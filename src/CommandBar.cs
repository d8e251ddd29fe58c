using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cylerio.NETXP.Controls
{
	/// <summary>
	/// A toolbar that shows its CommandBarItems left to right. An item with children drops them
	/// down as a menu; shortcuts and mnemonics of the items work from anywhere on the form.
	/// </summary>
	[ToolboxBitmap(typeof(CommandBar), "CmdBar.bmp")]
	[Designer(typeof(CommandBarDesigner))]
	public class CommandBar : Control, IMessageFilter
	{
		const int WM_KEYDOWN = 0x0100;
		const int WM_SYSKEYDOWN = 0x0104;

		/// <summary>Raised when an item is double-clicked; SelItem is that item.</summary>
		public event EventHandler ItemDblClk;
		/// <summary>Raised when a click makes an item the selected one.</summary>
		public event EventHandler SelectedItemChanged;
		/// <summary>Raised when Escape is pressed on the bar.</summary>
		public event EventHandler ExitLiveMode;

		private CommandBarItemCollection items;
		private ImageList imgList;
		private CommandBarItem selItem, hotItem, pressedItem;
		/// <summary>The drop-down menu of the last item that was opened.</summary>
		private ContextMenuStrip menu;

		public CommandBar()
		{
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.UserPaint
				| ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
			items = new CommandBarItemCollection(null);
			items.Changed += new EventHandler(items_Changed);
		}

		protected override Size DefaultSize
		{
			get { return new Size(200, 26); }
		}

		/// <summary>
		/// The top-level items of the bar.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CommandBarItemCollection Items
		{
			get { return items; }
		}

		/// <summary>
		/// The images of the items; handed down to the whole tree of items.
		/// </summary>
		public ImageList ImageList
		{
			get { return imgList; }
			set
			{
				imgList = value;
				items.ImageList = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The item that was clicked last.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CommandBarItem SelItem
		{
			get { return selItem; }
		}

		#region Layout
		private bool HasImage(CommandBarItem item)
		{
			return imgList!=null && item.ImageIndex>=0 && item.ImageIndex<imgList.Images.Count;
		}

		private bool HasText(CommandBarItem item)
		{
			return item.ShowText || !HasImage(item);
		}

		/// <summary>
		/// The rectangles of the top-level items, by index; a hidden item gets an empty one.
		/// </summary>
		private Rectangle[] ItemRects()
		{
			Rectangle[] rects = new Rectangle[items.Count];
			int x = 2;
			for(int i=0; i<items.Count; i++)
			{
				CommandBarItem item = items[i];
				if(!item.Visible) continue;
				int width = 6;
				if(HasImage(item)) width += imgList.ImageSize.Width + 2;
				if(HasText(item)) width += TextRenderer.MeasureText(item.Text, Font).Width;
				rects[i] = new Rectangle(x, 1, width, ClientSize.Height-2);
				x += width + 1;
			}
			return rects;
		}

		/// <summary>
		/// The rectangle of a visible top-level item, or an empty one.
		/// </summary>
		private Rectangle ItemRect(CommandBarItem target)
		{
			int index = items.IndexOf(target);
			return index<0 ? Rectangle.Empty : ItemRects()[index];
		}

		private CommandBarItem ItemAt(Point point)
		{
			Rectangle[] rects = ItemRects();
			for(int i=0; i<rects.Length; i++)
				if(rects[i].Contains(point))
					return items[i];
			return null;
		}
		#endregion

		#region Painting
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle[] rects = ItemRects();
			for(int i=0; i<rects.Length; i++)
			{
				CommandBarItem item = items[i];
				if(!item.Visible) continue;
				Rectangle r = rects[i];
				bool down = item.Enabled && (item==pressedItem
					|| (item.Style==CommandBarItemStyle.CheckBox && item.Checked));
				if(down)
				{
					e.Graphics.FillRectangle(SystemBrushes.ControlLightLight, r);
					ControlPaint.DrawBorder3D(e.Graphics, r, Border3DStyle.SunkenOuter);
				}
				else if(item==hotItem && item.Enabled)
					ControlPaint.DrawBorder3D(e.Graphics, r, Border3DStyle.RaisedInner);

				int x = r.Left + 3;
				if(HasImage(item))
				{
					int y = r.Top + (r.Height-imgList.ImageSize.Height)/2;
					if(item.Enabled)
						imgList.Draw(e.Graphics, x, y, item.ImageIndex);
					else
						ControlPaint.DrawImageDisabled(e.Graphics, imgList.Images[item.ImageIndex], x, y, BackColor);
					x += imgList.ImageSize.Width + 2;
				}
				if(HasText(item))
				{
					Rectangle textRect = new Rectangle(x, r.Top, r.Right-x, r.Height);
					TextRenderer.DrawText(e.Graphics, item.Text, Font, textRect,
						item.Enabled ? ForeColor : SystemColors.GrayText,
						TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
				}
			}
		}

		/// <summary>
		/// Every change in the tree of items reaches here: the collection relays its items' changes.
		/// </summary>
		private void items_Changed(object sender, EventArgs e)
		{
			Invalidate();
		}
		#endregion

		#region Clicks
		/// <summary>
		/// Makes an enabled item the selected one, then drops its children down, or runs it.
		/// </summary>
		private void ClickItem(CommandBarItem item)
		{
			if(!item.Enabled) return;
			selItem = item;
			if(SelectedItemChanged!=null)
				SelectedItemChanged(this, EventArgs.Empty);

			if(item.Items.Count>0)
			{
				item.RaiseDropDown();
				if(menu!=null) menu.Dispose();
				menu = new ContextMenuStrip();
				menu.Items.AddRange(BuildMenu(item.Items));
				Rectangle r = ItemRect(item);
				menu.Show(this, new Point(r.Left, r.Bottom));
			}
			else
				RunItem(item);
		}

		/// <summary>
		/// Toggles a CheckBox item, then raises its Click.
		/// </summary>
		private void RunItem(CommandBarItem item)
		{
			if(item.Style==CommandBarItemStyle.CheckBox)
				item.Checked = !item.Checked;
			item.RaiseClick();
		}

		private ToolStripItem[] BuildMenu(CommandBarItemCollection children)
		{
			ArrayList list = new ArrayList();
			foreach(CommandBarItem child in children)
			{
				ToolStripMenuItem mi = new ToolStripMenuItem(child.Text);
				mi.Tag = child;
				mi.ShortcutKeys = (Keys)child.Shortcut;
				mi.Checked = child.Checked;
				mi.Enabled = child.Enabled;
				mi.Visible = child.Visible;
				if(HasImage(child))
					mi.Image = imgList.Images[child.ImageIndex];
				if(child.Items.Count>0)
				{
					mi.DropDownItems.AddRange(BuildMenu(child.Items));
					mi.DropDownOpening += new EventHandler(menuItem_DropDownOpening);
				}
				else
					mi.Click += new EventHandler(menuItem_Click);
				list.Add(mi);
			}
			return (ToolStripItem[])list.ToArray(typeof(ToolStripItem));
		}

		/// <summary>
		/// A submenu raises its item's DropDown as it opens, and shows the children as they are
		/// then.
		/// </summary>
		private void menuItem_DropDownOpening(object sender, EventArgs e)
		{
			ToolStripMenuItem mi = (ToolStripMenuItem)sender;
			CommandBarItem item = (CommandBarItem)mi.Tag;
			item.RaiseDropDown();
			mi.DropDownItems.Clear();
			mi.DropDownItems.AddRange(BuildMenu(item.Items));
		}

		private void menuItem_Click(object sender, EventArgs e)
		{
			RunItem((CommandBarItem)((ToolStripMenuItem)sender).Tag);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if(e.Button!=MouseButtons.Left) return;
			pressedItem = ItemAt(new Point(e.X, e.Y));
			Invalidate();
		}

		/// <summary>
		/// A click is a press and a release on the same item.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			CommandBarItem item = pressedItem;
			pressedItem = null;
			Invalidate();
			if(item!=null && item==ItemAt(new Point(e.X, e.Y)))
				ClickItem(item);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			CommandBarItem item = ItemAt(new Point(e.X, e.Y));
			if(item==null) return;
			selItem = item;
			if(ItemDblClk!=null)
				ItemDblClk(this, EventArgs.Empty);
		}

		/// <summary>
		/// Hover is raised again for each item the mouse comes to rest on.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			CommandBarItem item = ItemAt(new Point(e.X, e.Y));
			if(item!=hotItem)
			{
				hotItem = item;
				ResetMouseEventArgs();
				Invalidate();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			hotItem = null;
			Invalidate();
		}

		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover(e);
			if(hotItem!=null)
				hotItem.RaiseHover();
		}
		#endregion

		#region Keys
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if(e.KeyCode==Keys.Escape && ExitLiveMode!=null)
				ExitLiveMode(this, EventArgs.Empty);
		}

		/// <summary>
		/// Clicks the first top-level item whose text marks the letter with an ampersand.
		/// </summary>
		protected override bool ProcessMnemonic(char charCode)
		{
			CommandBarItem[] found = items[Char.ToUpper(charCode)];
			if(found.Length==0) return base.ProcessMnemonic(charCode);
			ClickItem(found[0]);
			return true;
		}

		/// <summary>
		/// A key pressed in any control of the bar's form raises Click on every item in the tree
		/// whose shortcut it is.
		/// </summary>
		public bool PreFilterMessage(ref Message m)
		{
			if(m.Msg!=WM_KEYDOWN && m.Msg!=WM_SYSKEYDOWN) return false;
			Control target = Control.FromChildHandle(m.HWnd);
			Form form = FindForm();
			if(target==null || form==null || target.FindForm()!=form) return false;

			Keys key = (Keys)(int)m.WParam | Control.ModifierKeys;
			CommandBarItem[] found = items[key];
			foreach(CommandBarItem item in found)
				item.RaiseClick();
			return found.Length>0;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			Application.AddMessageFilter(this);
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			Application.RemoveMessageFilter(this);
			base.OnHandleDestroyed(e);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if(disposing && menu!=null)
				menu.Dispose();
			base.Dispose(disposing);
		}
	} // End of CommandBar
}
