/*
 * Checks CommandBar at run time. Bar builds a fresh bar per test and keeps it in a field for
 * ClickFirst. Private handlers are reached through Call, and the Shown helpers place and draw the
 * bar. The tests cover clicks, check items, drop-down menus rebuilt after DropDown, form-wide
 * shortcuts, mnemonics, repaint on deep changes, inherited images, hover, double-click, Escape,
 * and moving items.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Cylerio.NETXP.Controls.Tests
{
	public class CommandBarTests : Shown
	{
		CommandBar bar;

		CommandBar Bar(params CommandBarItem[] items)
		{
			bar = new CommandBar();
			bar.Items.AddRange(items);
			return Put(bar);
		}

		static CommandBarItem Item(string text, params CommandBarItem[] children)
		{
			CommandBarItem item = new CommandBarItem();
			item.Text = text;
			item.Items.AddRange(children);
			return item;
		}

		/// <summary>Presses and releases the left button over the first item.</summary>
		void ClickFirst()
		{
			// The first item's rectangle starts at x = 2, y = 1 and is at least 6 pixels wide, so
			// (5, 5) falls inside it.
			Call(bar, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			Call(bar, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
		}

		[Fact]
		public void ClickRaisesClickAndSelectsItemButNotWhenDisabled()
		{
			CommandBarItem open = Item("Open");
			Bar(open, Item("Save"));
			int clicks = 0, selections = 0;
			open.Click += delegate { clicks++; };
			bar.SelectedItemChanged += delegate { selections++; };

			ClickFirst();
			Assert.Equal(1, clicks);
			Assert.Equal(1, selections);
			Assert.Same(open, bar.SelItem);

			open.Enabled = false;
			// ClickItem returns before selecting a disabled item, so both counts stay at 1.
			ClickFirst();
			Assert.Equal(1, clicks);
			Assert.Equal(1, selections);
		}

		[Fact]
		public void CheckBoxItemToggles()
		{
			CommandBarItem bold = Item("Bold");
			bold.Style = CommandBarItemStyle.CheckBox;
			Bar(bold);
			bool checkedAtClick = false;
			bold.Click += delegate { checkedAtClick = bold.Checked; };

			ClickFirst();
			Assert.True(bold.Checked);
			// Checked is already flipped when Click runs, because RunItem toggles first.
			Assert.True(checkedAtClick);
			// Painting while checked goes through the sunken-border branch.
			Draw(bar);
			ClickFirst();
			Assert.False(bold.Checked);
		}

		[Fact]
		public void ItemWithChildrenDropsThemDownAfterDropDown()
		{
			CommandBarItem recent = Item("Recent", Item("a.txt"));
			CommandBarItem file = Item("File", Item("New"), recent);
			Bar(file);
			CommandBarItem late = Item("Late");
			int lateClicks = 0, recentDrops = 0;
			late.Click += delegate { lateClicks++; };
			// The Contains guard stops the item from being added again on later drops.
			file.DropDown += delegate { if(!file.Items.Contains(late)) file.Items.Add(late); };
			recent.DropDown += delegate { recentDrops++; };

			ClickFirst();
			// The private menu field is read by reflection.
			ContextMenuStrip menu = (ContextMenuStrip)typeof(CommandBar).GetField("menu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bar);
			Assert.True(menu.Visible);
			// "Late" is listed because ClickItem raises DropDown before it builds the menu.
			Assert.Equal(new string[] { "New", "Recent", "Late" }, new string[] { menu.Items[0].Text, menu.Items[1].Text, menu.Items[2].Text });

			ToolStripMenuItem sub = (ToolStripMenuItem)menu.Items[1];
			// Opening the submenu runs DropDownOpening, which raises Recent's DropDown and
			// rebuilds its children.
			sub.ShowDropDown();
			Assert.Equal(1, recentDrops);
			Assert.Equal("a.txt", sub.DropDownItems[0].Text);

			// A childless entry is wired to RunItem, so PerformClick raises the item's Click.
			menu.Items[2].PerformClick();
			Assert.Equal(1, lateClicks);
		}

		[Fact]
		public void ShortcutOnTheFormClicksNestedItem()
		{
			CommandBarItem refresh = Item("Refresh");
			refresh.Shortcut = Shortcut.F5;
			Bar(Item("View", Item("Panes", refresh)));
			TextBox text = Put(new TextBox());
			int clicks = 0;
			refresh.Click += delegate { clicks++; };

			// 0x0100 is WM_KEYDOWN, sent to the text box rather than the bar. The filter still
			// finds refresh two levels down.
			Message m = Message.Create(text.Handle, 0x0100, (IntPtr)(int)Keys.F5, IntPtr.Zero);
			Assert.True(Application.FilterMessage(ref m));
			Assert.Equal(1, clicks);
			m = Message.Create(text.Handle, 0x0100, (IntPtr)(int)Keys.F6, IntPtr.Zero);
			// No item has F6, so the filter does not consume the key.
			Assert.False(Application.FilterMessage(ref m));
			Form other = new Form();
			other.Show();
			m = Message.Create(other.Handle, 0x0100, (IntPtr)(int)Keys.F5, IntPtr.Zero);
			// The key comes from another form, so the filter ignores it and the count stays at 1.
			Assert.False(Application.FilterMessage(ref m));
			other.Dispose();
			Assert.Equal(1, clicks);
		}

		[Fact]
		public void MnemonicClicksItsItem()
		{
			CommandBarItem edit = Item("&Edit");
			Bar(Item("&File"), edit);
			int clicks = 0;
			edit.Click += delegate { clicks++; };

			// 'e' is upper-cased to 'E' and matches the marked letter of "&Edit". 'x' matches no
			// item, so the base result false comes back.
			Assert.True((bool)Call(form, "ProcessMnemonic", 'e'));
			Assert.Equal(1, clicks);
			Assert.Same(edit, bar.SelItem);
			Assert.False((bool)Call(form, "ProcessMnemonic", 'x'));
		}

		[Fact]
		public void ChangeDeepInTheTreeRepaintsTheBar()
		{
			CommandBarItem leaf = Item("leaf");
			Bar(Item("top", Item("middle", leaf)));
			int paints = 0;
			bar.Invalidated += delegate { paints++; };
			// The change is relayed up through each collection to the bar's Invalidate.
			leaf.Text = "changed";
			Assert.True(paints > 0);
		}

		[Fact]
		public void ImageListReachesGrandchildAndIsDrawn()
		{
			CommandBarItem leaf = Item("leaf");
			CommandBarItem top = Item("top", Item("middle", leaf));
			Bar(top);
			ImageList images = new ImageList();
			images.Images.Add(Red());
			bar.ImageList = images;
			Assert.Same(images, leaf.ImageList);

			top.ImageIndex = 0;
			// The image is drawn from x = r.Left + 3 = 5 and is 16 pixels wide by default, so x =
			// 10 lands on it. A disabled item is drawn with DrawImageDisabled instead of pure red.
			Assert.Equal(Color.Red.ToArgb(), Draw(bar).GetPixel(10, bar.Height/2).ToArgb());
			top.Enabled = false;
			Assert.NotEqual(Color.Red.ToArgb(), Draw(bar).GetPixel(10, bar.Height/2).ToArgb());
		}

		[Fact]
		public void HoverDoubleClickAndEscapeRaiseTheirEvents()
		{
			CommandBarItem open = Item("Open");
			Bar(open);
			int hovers = 0, doubles = 0, exits = 0;
			open.Hover += delegate { hovers++; };
			bar.ItemDblClk += delegate { doubles++; };
			bar.ExitLiveMode += delegate { exits++; };

			Call(bar, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 5, 5, 0));
			Call(bar, "OnMouseHover", EventArgs.Empty);
			// Near the right edge lies past the one short item, so hotItem becomes null. The
			// second hover raises nothing, leaving the count at 1.
			Call(bar, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, bar.Width-2, 5, 0));
			Call(bar, "OnMouseHover", EventArgs.Empty);
			Assert.Equal(1, hovers);

			Call(bar, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0));
			Assert.Equal(1, doubles);
			// A double-click sets SelItem without any prior click.
			Assert.Same(open, bar.SelItem);
			Call(bar, "OnKeyDown", new KeyEventArgs(Keys.Escape));
			Assert.Equal(1, exits);
		}

		[Fact]
		public void MoveUpAndDownStopAtTheEnds()
		{
			CommandBarItem a = Item("a"), b = Item("b"), c = Item("c");
			CommandBarItemCollection items = Bar(a, b, c).Items;
			// Moving the first item up, the last item down, or an item not in the list leaves the
			// order unchanged.
			items.MoveUp(a);
			items.MoveDown(c);
			items.MoveUp(Item("stranger"));
			items.MoveDown(Item("stranger"));
			Assert.Equal(new CommandBarItem[] { a, b, c }, new CommandBarItem[] { items[0], items[1], items[2] });
			items.MoveUp(c);
			Assert.Equal(new CommandBarItem[] { a, c, b }, new CommandBarItem[] { items[0], items[1], items[2] });
			// From a, c, b, moving a down swaps it with c, giving c, a, b.
			items.MoveDown(a);
			Assert.Equal(new CommandBarItem[] { c, a, b }, new CommandBarItem[] { items[0], items[1], items[2] });
		}
	}
}
