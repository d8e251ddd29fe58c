/*
 * An owner-drawn ComboBox whose entries are ComboBoxExItem objects, each carrying an image index,
 * text and indent level. ComboBoxExItemCollection fronts the base combo's own Items list. Add,
 * Insert and the indexer stamp the shared ImageList onto each item before handing it to
 * owner.Items, then raise Changed. ComboBoxEx answers Changed with Invalidate. OnDrawItem reads
 * each item back by index and draws its image, indented by level times image width, followed by
 * its text. The type converter lets the designer write items out as constructor calls.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Cylerio.NETXP.Controls
{
	class ComboBoxExItemConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context,
			Type destinationType)
		{
			if(destinationType==typeof(InstanceDescriptor)) return true;
			return base.CanConvertTo (context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context,
			System.Globalization.CultureInfo culture,
			object value, Type destinationType)
		{
			// Only a ComboBoxExItem bound for InstanceDescriptor uses the (int, string, int)
			// constructor with ImageIndex, Text and Level. ImageList is left out, since the
			// collection restamps it on add. Every other case goes to the base converter.
			if(destinationType==typeof(InstanceDescriptor)
				&& value is ComboBoxExItem)
			{
				ComboBoxExItem item = (ComboBoxExItem)value;
				ConstructorInfo c = typeof(ComboBoxExItem).GetConstructor(
					new Type[] { typeof(int), typeof(string), typeof(int) });
				if(c!=null) return new InstanceDescriptor(c,
					new object[] { item.ImageIndex, item.Text, item.Level });
			}			
			return base.ConvertTo (context, culture, value, destinationType);
		}
	} // End of ComboBoxExItemConverter

	[Serializable, TypeConverter(typeof(ComboBoxExItemConverter))]
	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
	public sealed class ComboBoxExItem
	{
		public event EventHandler Changed;

		private ImageList imgList;
		private int imageIndex;
		private string text;
		private int level;

		/// <summary>
		/// Empty sets -1 (no image), "" and level 0, matching the DefaultValue attributes below.
		/// </summary>
		public ComboBoxExItem()
		{
			Empty();
		}

		/// <summary>
		/// Raises no Changed and leaves ImageList null until the item is added to a collection.
		/// </summary>
		public ComboBoxExItem(int imageIndex, string text, int level)
		{
			this.imageIndex = imageIndex;
			this.text = text;
			this.level = level;
		}

		public void Empty()
		{
			this.imageIndex = -1;
			this.text = "";
			this.level = 0;
		}
		
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ImageList ImageList
		{
			get { return imgList; }
			set { imgList = value; }
		}

		[Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter("System.Windows.Forms.ImageIndexConverter")]
		[DefaultValue(-1)]
		public int ImageIndex
		{
			get { return imageIndex; }
			// Unlike Text and Level, ImageIndex raises Changed on every set, even when the value
			// is unchanged.
			set { imageIndex = value; RaiseChanged(); }
		}

		[DefaultValue("")]
		public string Text
		{
			get { return text; }
			set { if(text!=value) { text = value; RaiseChanged(); } }
		}

		[DefaultValue(0)]
		public int Level
		{
			get { return level; }
			set { if(level!=value) { level = value; RaiseChanged(); } }
		}

		private void RaiseChanged()
		{
			if(Changed!= null)
				Changed(this, EventArgs.Empty);
		}

		private void items_Changed(object sender, EventArgs e)
		{
			RaiseChanged();
		}

		/// <summary>
		/// The base ComboBox shows an item's ToString when no DisplayMember is set, so this makes
		/// Text the displayed string.
		/// </summary>
		public override string ToString()
		{
			return text;
		}
	} // End of ComboBoxExItem

	[Serializable]
	public sealed class ComboBoxExItemCollection : CollectionBase
	{
		public event EventHandler Changed;
		
		private ImageList imgList;
		/// <summary>
		/// Changing the list pushes it to every item held in the owner's Items.
		/// </summary>
		public ImageList ImageList
		{
			get { return imgList; }
			set
			{
				if(imgList!=value)
				{
					imgList = value;
					foreach(ComboBoxExItem item in owner.Items)
						item.ImageList = imgList;
				}
			}
		}
		
		private ComboBox owner;
		/// <summary>
		/// owner must be assigned first because the ImageList setter walks owner.Items. With a null
		/// imgList nothing happens, since the field already holds null.
		/// </summary>
		public ComboBoxExItemCollection(ImageList imgList, ComboBox owner)
		{
			this.owner = owner;
			ImageList = imgList;
		}

		/// <summary>
		/// The array is cast to object[], so a differently typed array throws InvalidCastException.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			owner.Items.CopyTo((object[])array, index);
		}

		#region Custom Collection
		protected override void OnClear()
		{
			base.OnClear();
		}

		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			RaiseChanged();
		}

		/// <summary>
		/// These hooks fire for changes to CollectionBase's own inner list. Add, Insert, RemoveAt,
		/// Remove and the indexer below work on owner.Items and raise Changed themselves.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			((ComboBoxExItem)value).ImageList = imgList;
			base.OnInsertComplete(index, value);

			RaiseChanged();
		}
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			RaiseChanged();
		}
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			((ComboBoxExItem)newValue).ImageList = imgList;
			base.OnSetComplete(index, oldValue, newValue);
			RaiseChanged();
		}

		/// <summary>
		/// Add a new item to the collection
		/// </summary>
		/// <param name="item">Item to add</param>
		/// <returns>Index number of the new item into the collection</returns>
		public int Add(ComboBoxExItem item)
		{
			// Returns the index owner.Items assigned to the item.
			item.ImageList = imgList;
			int r = owner.Items.Add(item);
			RaiseChanged();
			return r;
		}
		
		/// <summary>
		/// Raises Changed once, after all items are added, rather than per item.
		/// </summary>
		public void AddRange(ComboBoxExItem[] items)
		{
			foreach(ComboBoxExItem item in items)
			{
				item.ImageList = imgList;
				owner.Items.Add(item);
			}
			RaiseChanged();
		}
		
		public void Insert(int index, ComboBoxExItem item)
		{
			item.ImageList = imgList;
			owner.Items.Insert(index, item);
			RaiseChanged();
		}

		/// <summary>
		/// new hides CollectionBase.RemoveAt, so removal through this type goes to owner.Items.
		/// </summary>
		public new void RemoveAt(int index)
		{
			owner.Items.RemoveAt(index);
			RaiseChanged();
		}

		public void Remove(ComboBoxExItem item)
		{
			// Removing an item that is not present is a no-op and raises no Changed.
			if(!owner.Items.Contains(item)) return;
			owner.Items.Remove(item);
			RaiseChanged();
		}

		public bool Contains(ComboBoxExItem item)
		{
			return owner.Items.Contains(item);
		}

		public int IndexOf(ComboBoxExItem item)
		{
			return owner.Items.IndexOf(item);
		}

		/// <summary>
		/// Gets or sets the ComboBoxExItem object at the specified index.
		/// </summary>
		public ComboBoxExItem this[int index]
		{
			// Anything in owner.Items that is not a ComboBoxExItem makes this cast throw
			// InvalidCastException.
			get { return (ComboBoxExItem)owner.Items[index]; }
			set
			{
				value.ImageList = imgList;
				owner.Items[index] = value;
				RaiseChanged();
			}
		}
		
		public void RaiseChanged()
		{
			// Changed is sent with null EventArgs, unlike the items' own Changed event.
			if(Changed!=null) Changed(this, null);
		}
		#endregion
	} // End of ComboBoxExItemCollection

	/// <summary>
	/// Combo box whose items show an image from the ImageList, indented by their level.
	/// </summary>
	public class ComboBoxEx : ComboBox
	{
		private ComboBoxExItemCollection items;

		public ComboBoxEx()
		{
			// OwnerDrawFixed routes every item through OnDrawItem at the fixed ItemHeight.
			DrawMode = DrawMode.OwnerDrawFixed;
			items = new ComboBoxExItemCollection(null, this);
			items.Changed += new EventHandler(items_Changed);
		}

		public ImageList ImageList
		{
			get { return items.ImageList; }
			set
			{
				items.ImageList = value;
				// For example, 16-pixel images with a 13-pixel font give ItemHeight 16. Setting
				// null leaves ItemHeight as it was.
				if(value!=null) ItemHeight = Math.Max(value.ImageSize.Height, Font.Height);
				Invalidate();
			}
		}

		/// <summary>
		/// Hides base.Items. Content serialization makes the designer write each item through
		/// ComboBoxExItemConverter.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public new ComboBoxExItemCollection Items
		{
			get { return items; }
		}

		/// <summary>
		/// Each level indents the item by the width of one image.
		/// </summary>
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// Background and focus are drawn before the index check, so an index of -1 gets only
			// those.
			e.DrawBackground();
			e.DrawFocusRectangle();
			if(e.Index<0) return;

			ComboBoxExItem item = items[e.Index];
			ImageList imgList = items.ImageList;
			int imageWidth = imgList!=null ? imgList.ImageSize.Width : 0;
			// For example, level 2 with 16-pixel images and Bounds.Left 0 puts the image at x=32
			// and the text at x=48. With no image list the width is 0, so nothing is indented.
			int x = e.Bounds.Left + item.Level*imageWidth;
			// An out-of-range ImageIndex skips the image but still reserves its width, so text in
			// sibling rows stays aligned.
			if(imgList!=null && item.ImageIndex>=0 && item.ImageIndex<imgList.Images.Count)
				imgList.Draw(e.Graphics, x, e.Bounds.Top, item.ImageIndex);
			x += imageWidth;

			SolidBrush brush = new SolidBrush(e.ForeColor);
			e.Graphics.DrawString(item.Text, e.Font, brush, x, e.Bounds.Top);
			brush.Dispose();
		}

		private void items_Changed(object sender, EventArgs e)
		{
			Invalidate();
		}
	} // End of ComboBoxEx
}
