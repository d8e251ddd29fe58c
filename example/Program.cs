/*
 * Builds one form that shows each library control: a CommandBar, XPButton, CheckBoxEx, ComboBoxEx,
 * Graph, XPictureBox, XTabControl, a MultiPage with a page switch button, an XPTaskPane with two
 * groups, and the library's property grid. One ImageList of three coloured circles is shared by
 * the bar, the combo and the picture box. Bar item clicks print their text to the console, and the
 * File menu is rebuilt by FillFile each time it drops down. After all controls are on the form,
 * Watch hooks every control but the grid, with its children, so a click shows that control in the
 * grid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Cylerio.NETXP.Controls;

namespace Example
{
	/// <summary>
	/// One form with each control of the library; the property grid shows the control clicked last.
	/// </summary>
	class Program
	{
		/// <summary>
		/// Static so the click delegates made in Watch can reach it. The name is written in full
		/// because both imported namespaces declare a PropertyGrid, so the short name would be
		/// ambiguous.
		/// </summary>
		static Cylerio.NETXP.Controls.PropertyGrid grid = new Cylerio.NETXP.Controls.PropertyGrid();

		[STAThread]
		static void Main()
		{
			Form form = new Form();
			form.Text = "Cylerio.NETXP.Controls";
			form.ClientSize = new Size(800, 560);

			// Swatches sit at indexes 0, 1 and 2 (blue, red, green). An image index of -1 passed
			// to Item fails the bar's HasImage test, so that item shows text only.
			ImageList images = new ImageList();
			images.Images.Add(Swatch(Color.SteelBlue));
			images.Images.Add(Swatch(Color.IndianRed));
			images.Images.Add(Swatch(Color.SeaGreen));

			CommandBar bar = new CommandBar();
			bar.Dock = DockStyle.Top;
			bar.ImageList = images;
			// The placeholder child matters: ClickItem drops an item down only when it has
			// children. Without one, File would be run as a command and FillFile would never be
			// called.
			CommandBarItem file = Item("&File", -1);
			file.Items.Add(Item("Empty", -1));
			file.DropDown += new EventHandler(FillFile);
			CommandBarItem bold = Item("&Bold", 1);
			// RunItem flips Checked before raising Click, and the bar paints a checked item
			// sunken.
			bold.Style = CommandBarItemStyle.CheckBox;
			CommandBarItem refresh = Item("Refresh (F5)", 2);
			// With ShowText set, the item's width counts both the image and the text.
			refresh.ShowText = true;
			// The bar's message filter clicks this item when F5 is pressed in any control of the
			// form.
			refresh.Shortcut = Shortcut.F5;
			bar.Items.AddRange(new CommandBarItem[] { file, bold, refresh });

			XPButton button = new XPButton();
			button.Text = "&XP Button";
			button.Bounds = new Rectangle(10, 40, 110, 28);
			CheckBoxEx check = new CheckBoxEx();
			check.Text = "&CheckBoxEx";
			check.Bounds = new Rectangle(130, 44, 110, 22);

			ComboBoxEx combo = new ComboBoxEx();
			combo.Bounds = new Rectangle(10, 80, 230, 24);
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			combo.ImageList = images;
			// The arguments are image index, text and level, so the two drives at level 1 sit
			// indented under the level-0 headings.
			combo.Items.AddRange(new ComboBoxExItem[] {
				new ComboBoxExItem(0, "Drives", 0), new ComboBoxExItem(1, "C:", 1),
				new ComboBoxExItem(2, "D:", 1), new ComboBoxExItem(0, "Network", 0) });
			combo.SelectedIndex = 0;

			Graph graph = new Graph();
			graph.Text = "Sales";
			graph.Bounds = new Rectangle(250, 40, 320, 240);
			graph.Is3D = true;
			double[] values = { 30, 55, 42 };
			for(int i = 0; i < values.Length; i++)
			{
				GraphItem item = new GraphItem();
				item.Value = values[i];
				item.AxisLabel = "Q" + (i+1);
				item.ShowValueOnTop = true;
				item.GradientTop = Color.LightSkyBlue;
				// The chained assignment gives BarColor and GradientBottom the same colour.
				item.GradientBottom = item.BarColor = Color.SteelBlue;
				graph.GraphItems.Add(item);
			}

			XPictureBox picture = new XPictureBox();
			picture.Bounds = new Rectangle(10, 115, 64, 64);
			picture.ImageList = images;
			picture.ImageIndex = 2;

			XTabControl tabs = new XTabControl();
			tabs.Bounds = new Rectangle(10, 290, 280, 120);
			tabs.TabPages.AddRange(new TabPage[] { new TabPage("One"), new TabPage("Two"), new TabPage("Three") });

			MultiPage pages = new MultiPage();
			pages.Bounds = new Rectangle(300, 290, 270, 90);
			pages.TabPages.AddRange(new TabPage[] { new TabPage("First"), new TabPage("Second") });
			pages.TabPages[0].Controls.Add(Label("This is the first page."));
			pages.TabPages[1].Controls.Add(Label("This is the second page."));
			Button next = new Button();
			next.Text = "Switch page";
			next.Bounds = new Rectangle(300, 385, 110, 25);
			// With exactly two pages, 1 - index toggles between them: 1 - 0 = 1 and 1 - 1 = 0.
			next.Click += delegate { pages.SelectedIndex = 1 - pages.SelectedIndex; };

			XPTaskPane pane = new XPTaskPane();
			pane.Bounds = new Rectangle(580, 40, 200, 370);
			for(int i = 0; i < 2; i++)
			{
				XPTaskPaneGroup group = new XPTaskPaneGroup();
				// The group joins the pane before Name and Bounds are set. Any GroupMoved call
				// from a resize therefore carries its name. Here the height of 100 equals the
				// default, so none is expected.
				pane.Controls.Add(group);
				group.Name = "group" + i;
				// Groups stack at y = 10 and y = 120, leaving a 10-pixel gap.
				group.Bounds = new Rectangle(10, 10 + 110*i, 180, 100);
				group.Controls.Add(Label("Group " + (i+1)));
			}

			grid.Bounds = new Rectangle(10, 420, 780, 130);
			form.Controls.AddRange(new Control[] { grid, pane, next, pages, tabs, picture, graph, combo, check, button, bar });
			// Only top-level controls are listed here; Watch recurses into their children.
			foreach(Control control in form.Controls)
				if(control != grid)
					Watch(control);
			Application.Run(form);
		}

		static CommandBarItem Item(string text, int image)
		{
			CommandBarItem item = new CommandBarItem();
			item.Text = text;
			item.ImageIndex = image;
			// The delegate captures this item, so each click prints its own text, ampersand
			// included (for example "&New").
			item.Click += delegate { Console.WriteLine(item.Text); };
			return item;
		}

		/// <summary>
		/// The File menu is filled each time it drops down.
		/// </summary>
		static void FillFile(object sender, EventArgs e)
		{
			CommandBarItem file = (CommandBarItem)sender;
			// Clearing first drops the "Empty" placeholder and the previous list. ClickItem raises
			// DropDown before it builds the menu, so the fresh time appears.
			file.Items.Clear();
			file.Items.AddRange(new CommandBarItem[] { Item("&New", 0), Item("&Open", 1), Item("Opened at " + DateTime.Now.ToLongTimeString(), -1) });
		}

		static Bitmap Swatch(Color color)
		{
			Bitmap bmp = new Bitmap(16, 16);
			using(Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.Transparent);
				// A 14-pixel circle at offset 1 leaves a one-pixel transparent margin inside the
				// 16-pixel swatch.
				g.FillEllipse(new SolidBrush(color), 1, 1, 14, 14);
			}
			return bmp;
		}

		static Label Label(string text)
		{
			Label label = new Label();
			label.Text = text;
			label.AutoSize = true;
			// Each label sits at (8, 8) inside its own parent.
			label.Location = new Point(8, 8);
			return label;
		}

		/// <summary>
		/// A click on the control or on any control in it shows that control in the grid.
		/// </summary>
		static void Watch(Control control)
		{
			// Each call captures its own control, so the grid shows the exact control clicked.
			// Children added after Watch runs get no handler.
			control.Click += delegate { grid.SelectedObject = control; };
			foreach(Control child in control.Controls)
				Watch(child);
		}
	}
}
