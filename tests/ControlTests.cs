/*
 * Tests for the XP-style controls, each placing its control on the base class's shown form with
 * Put, driving protected handlers through Call by reflection and sampling pixels rendered by Draw.
 * The form is the only shared state, and it is disposed after each test. Put must come before any
 * drawing or tab geometry, because it shows the form and pumps messages.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Cylerio.NETXP.Controls.Tests
{
	public class ControlTests : Shown
	{
		[Fact]
		public void XPButtonPaintsEachLookAndClicks()
		{
			XPButton button = Put(new XPButton());
			button.Text = "&Save";
			button.Size = new Size(80, 30);
			button.Image = new Bitmap(16, 16);
			int clicks = 0;
			button.Click += delegate { clicks++; };

			// Pixel (40,3) is near the top-centre of the 80x30 button, and the same point is
			// compared in every state.
			Color normal = Draw(button).GetPixel(40, 3);
			Call(button, "OnMouseEnter", EventArgs.Empty);
			Color hover = Draw(button).GetPixel(40, 3);
			// The press follows the hover, so the pressed look must differ from the hover look.
			Call(button, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			Color pressed = Draw(button).GetPixel(40, 3);
			Assert.NotEqual(normal, hover);
			Assert.NotEqual(hover, pressed);

			button.Enabled = false;
			// A disabled button must paint that pixel as it did in the normal state.
			Assert.Equal(normal, Draw(button).GetPixel(40, 3));
			button.IsToolbarBtn = true;
			// A disabled toolbar button must show plain BackColor at that point.
			Assert.Equal(button.BackColor.ToArgb(), Draw(button).GetPixel(40, 3).ToArgb());
			button.Enabled = true;
			// The button is re-enabled before PerformClick, which must raise Click exactly once.
			button.PerformClick();
			Assert.Equal(1, clicks);
		}

		[Fact]
		public void CheckBoxExModeFollowsStateAndBackStaysTransparent()
		{
			CheckBoxEx box = Put(new CheckBoxEx());
			box.BackColor = Color.Red;
			// Setting Red must be overridden, so BackColor reads Transparent.
			Assert.Equal(Color.Transparent, box.BackColor);
			Assert.Equal(Color.Black, box.TextColor);

			box.CheckState = CheckState.Checked;
			// Each assertion fixes the Mode reported after one change, and the hover and press
			// from earlier steps carry into later CheckState changes, so the order of steps
			// matters.
			Assert.Equal(5, box.Mode);
			Call(box, "OnMouseEnter", EventArgs.Empty);
			Assert.Equal(6, box.Mode);
			Call(box, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
			Assert.Equal(7, box.Mode);
			box.CheckState = CheckState.Indeterminate;
			Assert.Equal(11, box.Mode);
			Call(box, "OnMouseLeave", EventArgs.Empty);
			Assert.Equal(10, box.Mode);
			box.CheckState = CheckState.Unchecked;
			Assert.Equal(2, box.Mode);
			Call(box, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
			Assert.Equal(1, box.Mode);
			box.Enabled = false;
			Assert.Equal(4, box.Mode);
		}

		[Fact]
		public void XPictureBoxTakesImageFromList()
		{
			XPictureBox picture = Put(new XPictureBox());
			ImageList list = new ImageList();
			list.Images.Add(new Bitmap(16, 16));
			list.Images.Add(Red());
			picture.ImageList = list;
			picture.Size = new Size(32, 32);

			picture.ImageIndex = 1;
			// Index 1 is the all-red bitmap from Red.
			Assert.Equal(Color.Red.ToArgb(), picture.Image.GetPixel(8, 8).ToArgb());
			Bitmap image = picture.Image;
			// An index of -1 must keep the current Image object.
			picture.ImageIndex = -1;
			Assert.Same(image, picture.Image);
			// The 16x16 image sits in a 32x32 box, so (30,30) is red only while the image is
			// stretched.
			Assert.Equal(Color.Red.ToArgb(), Draw(picture).GetPixel(30, 30).ToArgb());
			picture.AutoStretch = false;
			Assert.NotEqual(Color.Red.ToArgb(), Draw(picture).GetPixel(30, 30).ToArgb());
		}

		[Fact]
		public void XTabControlMovesDraggedTabToHoveredOne()
		{
			XTabControl tabs = Put(new XTabControl());
			TabPage a = new TabPage("A"), b = new TabPage("B"), c = new TabPage("C");
			tabs.TabPages.AddRange(new TabPage[] { a, b, c });
			// Pumping messages lets the tabs lay out before GetTabRect is called.
			Application.DoEvents();

			// DragEventArgs carries screen coordinates, so the third tab's centre is converted to
			// screen coordinates.
			Point over = tabs.PointToScreen(Center(tabs.GetTabRect(2)));
			DragEventArgs e = new DragEventArgs(new DataObject(a), 0, over.X, over.Y, DragDropEffects.Move, DragDropEffects.None);
			Call(tabs, "OnDragOver", e);
			// Dragging page a over the third tab must move it to the end and select it.
			Assert.Equal(new TabPage[] { b, c, a }, new TabPage[] { tabs.TabPages[0], tabs.TabPages[1], tabs.TabPages[2] });
			Assert.Same(a, tabs.SelectedTab);
			Assert.Equal(DragDropEffects.Move, e.Effect);
		}

		/// <summary>
		/// Integer division, e.g. (10,0,40,20) gives (30,10).
		/// </summary>
		static Point Center(Rectangle r)
		{
			return new Point(r.Left + r.Width/2, r.Top + r.Height/2);
		}

		[Fact]
		public void MultiPageSwitchesFromCodeAndSwallowsKeys()
		{
			MultiPage pages = Put(new MultiPage());
			TabPage one = new TabPage("one"), two = new TabPage("two");
			pages.TabPages.AddRange(new TabPage[] { one, two });
			pages.SelectedIndex = 1;
			Assert.Same(two, pages.SelectedTab);
			Assert.Equal(new Size(1, 1), pages.ItemSize);

			bool seen = false;
			pages.KeyDown += delegate { seen = true; };
			// Ctrl+Delete must be marked handled and never reach KeyDown subscribers.
			KeyEventArgs e = new KeyEventArgs(Keys.Control | Keys.Delete);
			Call(pages, "OnKeyDown", e);
			Assert.True(e.Handled);
			Assert.False(seen);
		}

		[Fact]
		public void TaskPaneIsClassicAndGroupsBelowFollowAGrowingGroup()
		{
			XPTaskPane pane = Put(new XPTaskPane());
			XPTaskPaneGroup[] groups = new XPTaskPaneGroup[3];
			for(int i = 0; i < 3; i++)
			{
				groups[i] = new XPTaskPaneGroup();
				pane.Controls.Add(groups[i]);
				groups[i].Name = "group" + i;
				// Groups are stacked 60 apart, with tops at 8, 68 and 128.
				groups[i].Location = new Point(8, 8 + 60*i);
				groups[i].Size = new Size(150, 50);
			}
			Assert.Equal(new int[] { 8, 68, 128 }, new int[] { groups[0].Top, groups[1].Top, groups[2].Top });

			// Growing the middle group by 30 pushes the third group from 128 to 158.
			groups[1].Height += 30;
			Assert.Equal(new int[] { 8, 68, 158 }, new int[] { groups[0].Top, groups[1].Top, groups[2].Top });
			// Moving a group, rather than resizing it, must leave the third group at 158.
			groups[1].Location = new Point(8, 70);
			Assert.Equal(158, groups[2].Top);

			// At (2,2), left of the groups at x=8, the pane must show the Window colour.
			Assert.Equal(SystemColors.Window.ToArgb(), Draw(pane).GetPixel(2, 2).ToArgb());
		}
	}
}
