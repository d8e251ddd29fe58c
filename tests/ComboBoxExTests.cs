/*
 * Checks ComboBoxEx: its item collection keeps order and raises Changed once per operation, an
 * item draws its image shifted right by its level, and the type converter rebuilds an item from
 * its constructor arguments.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Cylerio.NETXP.Controls.Tests
{
	public class ComboBoxExTests : Shown
	{
		static string[] Texts(ComboBox combo)
		{
			// Reads each item's display text through GetItemText, in list order.
			string[] texts = new string[((ComboBox)combo).Items.Count];
			for(int i = 0; i < texts.Length; i++) texts[i] = combo.GetItemText(((ComboBox)combo).Items[i]);
			return texts;
		}

		[Fact]
		public void ItemsGoInAndOutOfTheComboInOrder()
		{
			ComboBoxEx combo = Put(new ComboBoxEx());
			int changes = 0;
			combo.Items.Changed += delegate { changes++; };
			ComboBoxExItem b = new ComboBoxExItem(0, "b", 1);
			combo.Items.Add(new ComboBoxExItem(0, "a", 0));
			combo.Items.AddRange(new ComboBoxExItem[] { b, new ComboBoxExItem(-1, "d", 0) });
			combo.Items.Insert(2, new ComboBoxExItem(1, "c", 2));
			Assert.Equal(new string[] { "a", "b", "c", "d" }, Texts(combo));
			Assert.Same(b, combo.Items[1]);

			combo.Items.RemoveAt(0);
			combo.Items.Remove(b);
			Assert.Equal(new string[] { "c", "d" }, Texts(combo));
			// Add, AddRange, Insert, RemoveAt and Remove give 5, so AddRange raises Changed once
			// for its two items.
			Assert.Equal(5, changes);
			// Only two items remain, so index 2 is out of range.
			Assert.Throws<ArgumentOutOfRangeException>(() => combo.Items.RemoveAt(2));
		}

		[Fact]
		public void ItemDrawsItsImageIndentedByLevel()
		{
			ComboBoxEx combo = Put(new ComboBoxEx());
			ImageList images = new ImageList();
			images.Images.Add(Red());
			combo.ImageList = images;
			combo.Items.Add(new ComboBoxExItem(0, "two", 2));

			Bitmap bmp = new Bitmap(120, 16);
			using(Graphics g = Graphics.FromImage(bmp))
				Call(combo, "OnDrawItem", new DrawItemEventArgs(g, combo.Font, new Rectangle(0, 0, 120, 16), 0, DrawItemState.None, Color.Black, Color.White));
			Assert.NotEqual(Color.Red.ToArgb(), bmp.GetPixel(8, 8).ToArgb());
			// The level-2 item's red image is absent at x = 8 and present at x = 40, which shows
			// the indent.
			Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(40, 8).ToArgb());
			ComboBoxExItem inserted = new ComboBoxExItem(0, "one", 0);
			combo.Items.Insert(0, inserted);
			// An inserted item receives the combo's ImageList.
			Assert.Same(images, inserted.ImageList);
			// Opening the list and pumping messages draws the real items; the test fails if that
			// throws.
			combo.DroppedDown = true;
			Application.DoEvents();
		}

		[Fact]
		public void ConverterRebuildsTheItem()
		{
			ComboBoxExItem item = new ComboBoxExItem(3, "text", 2);
			TypeConverter converter = TypeDescriptor.GetConverter(item);
			InstanceDescriptor d = (InstanceDescriptor)converter.ConvertTo(item, typeof(InstanceDescriptor));
			ComboBoxExItem copy = (ComboBoxExItem)d.Invoke();
			// The rebuilt item keeps the constructor order: image index, text, level.
			Assert.Equal(new object[] { 3, "text", 2 }, new object[] { copy.ImageIndex, copy.Text, copy.Level });
		}
	}
}
