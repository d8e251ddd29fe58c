using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms.Design;
using System.CodeDom;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Cylerio.NETXP.Controls
{
	/// <summary>
	/// A collection of CommandBarItems as children to another CommandBarItem,
	/// as part of a CommandBar's root collection.
	/// </summary>
	[Serializable]
	[Editor(typeof(CommandBarItemCollectionEditor),typeof(System.Drawing.Design.UITypeEditor))]
	public sealed class CommandBarItemCollection : CollectionBase
	{
		/// <summary>The backing changed event</summary>
		private event EventHandler _onChanged;
		/// <summary>The ImageList the items use</summary>
		private ImageList imgList;

		/// <summary>
		/// The event raised when the collection or any of its items change.  Use this to
		/// implement dynamically changing collections!
		/// </summary>
		/// <remarks>
		/// This collection raises this event, but the items notify
		/// the parent items that they changed,
		/// which makes them raise the changed event
		/// again because their children changed.
		/// It goes on until the Command Bar Item that is under the root one (top level child)
		/// raises the changed event. Thus, all you gotta do is handle the <see cref="Changed" />
		/// event on a top level item from the Command Bar (a member of its <c>Items</c>)
		/// </remarks>
		public event EventHandler Changed
		{
			add
			{
				_onChanged += value;
			}
			remove
			{
				_onChanged -= value;
			}
		}

		/// <summary>
		/// Gets and sets the image list used for all items. Sets are
		/// propagated to any grand-children as well.
		/// </summary>
		public ImageList ImageList
		{
			get
			{
				return imgList;
			}
			set
			{
				// Only a different list triggers the walk over children, which also stops endless
				// re-propagation.
				if (imgList != value)
				{
					imgList = value;
					
					foreach (CommandBarItem i in this)
					{
						i.ImageList = imgList;
					}
				}
			}
		}

		/// <summary>
		/// Creates a new CommandBarItem collection with a given source for images.
		/// </summary>
		/// <param name="imgList">The image list to use</param>
		public CommandBarItemCollection(ImageList imgList)
		{
			this.ImageList = imgList;
		}

		/// <summary>
		/// Creates a new CommandBarItem collection by copying the contents of an old
		/// one.
		/// </summary>
		/// <param name="existing">The old collection</param>
		private CommandBarItemCollection(CommandBarItemCollection existing) 
			: this (existing.imgList)
		{
			foreach (CommandBarItem i in existing)
			{
				// Each child is cloned via the copy constructor, so the clones still share their
				// own child collections with the originals.
				Add(new CommandBarItem(i));
			}

			if (existing._onChanged != null)
				_onChanged += existing._onChanged;
		}

		/// <summary>
		/// Copies the contents of this collection to a given array, at a specified starting
		/// index.
		/// </summary>
		/// <param name="array">The array to copy to</param>
		/// <param name="index">The start index</param>
		public void CopyTo(Array array, int index)
		{
			List.CopyTo(array,index);
		}

		/// <summary>
		/// Called before the collection is cleared.
		/// </summary>
		protected override void OnClear()
		{
			foreach (CommandBarItem i in this)
				i.Changed -= new EventHandler(item_Changed);
			base.OnClear ();
		}

		/// <summary>
		/// Overridable to cause the Changed event to be raised when necessary.
		/// </summary>
		protected override void OnClearComplete()
		{
			base.OnClearComplete ();
			RaiseChanged();
		}

		/// <summary>
		/// Overridable to cause the Changed event to be raised when necessary.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			((CommandBarItem)value).ImageList = imgList;
			((CommandBarItem)value).Changed += new EventHandler(item_Changed);
			base.OnInsertComplete (index, value);
			RaiseChanged();
		}

		/// <summary>
		/// Overridable to cause the Changed event to be raised when necessary.
		/// </summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			((CommandBarItem)value).Changed -= new EventHandler(item_Changed);
			base.OnRemoveComplete (index, value);
			RaiseChanged();
		}

		/// <summary>
		/// Overridable to cause the Changed event to be raised when necessary.
		/// </summary>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			((CommandBarItem)newValue).ImageList = imgList;
			((CommandBarItem)oldValue).Changed -= new EventHandler(item_Changed);
			((CommandBarItem)newValue).Changed += new EventHandler(item_Changed);
			base.OnSetComplete (index, oldValue, newValue);
			RaiseChanged();
		}

		protected override void OnInsert(int index, object value)
		{
			(value as CommandBarItem).ImageList = imgList;
			base.OnInsert (index, value);
		}

		/// <summary>
		/// Adds an item and causes the Changed event to be raised.
		/// </summary>
		public int Add(CommandBarItem item)
		{
			// Add raises Changed itself, and OnInsertComplete raises it again, so one Add fires
			// Changed twice.
			item.ImageList = imgList;
			int index = List.Add(item);
			RaiseChanged();
			return index;
		}
	
		/// <summary>
		/// Adds several items and causes the Changed event to be raised.
		/// </summary>
		public void AddRange(CommandBarItem[] items)
		{
			foreach (CommandBarItem i in items)
			{
				i.ImageList = imgList;
				List.Add(i);
			}
			RaiseChanged();
		}

		/// <summary>
		/// Moves an item up one place and causes the Changed event to be raised.
		/// </summary>
		public void MoveUp(CommandBarItem item)
		{
			int index = IndexOf(item);

			// Index 0 is already first and -1 means not found; either way nothing moves.
			if (index < 1)
				return; 

			// The two indexer sets each raise Changed, and so does the final call: one move fires
			// it at least three times.
			CommandBarItem t = this[index - 1];
			this[index - 1] = item;
			this[index] = t;
			RaiseChanged();
		}


		/// <summary>
		/// Moves an item down one place and causes the Changed event to be raised.
		/// </summary>
		public void MoveDown(CommandBarItem item)
		{
			int index = IndexOf(item);
			// The last item cannot move down, and -1 means not found.
			if (index < 0 || index >= Count - 1)
				return;


			CommandBarItem t = this[index + 1];
			this[index + 1] = item;
			this[index] = t;
			RaiseChanged();
		}


		/// <summary>
		/// Inserts an item and causes the Changed event to be raised.
		/// </summary>
		public void Insert(int index, CommandBarItem item)
		{
			List.Insert(index, item);
			RaiseChanged();
		}

		/// <summary>
		/// Removes the item at an index and causes the Changed event to be raised.
		/// </summary>
		public void RemoveAt(int index)
		{
			List.RemoveAt(index);
			RaiseChanged();
		}

		/// <summary>
		/// Removes an item and causes the Changed event to be raised.
		/// </summary>
		public void Remove(CommandBarItem item)
		{
			if (!List.Contains(item))
				return;
			List.Remove(item);
			RaiseChanged();
		}

		public bool Contains(CommandBarItem item)
		{
			return List.Contains(item);
		}

		public int IndexOf(CommandBarItem item)
		{
			return List.IndexOf(item);
		}

		public CommandBarItem this[int index]
		{
			get
			{
				// Only the getter checks the range; the setter relies on the underlying list to
				// throw.
				if (index < 0 || index >= Count)
					throw new ArgumentOutOfRangeException(
						"index", index.ToString(), "Index out of range.");

				return (CommandBarItem)List[index];
			}
			set
			{
				List[index] = value;
				RaiseChanged();
			}
		}

		/// <summary>
		/// Gets the items in this collection whose shortcut is the given: this is used
		/// to look for matching items when a user hits a shortcut. Severe recursion
		/// occurs, so it is possible to traverse a tree looking for a shortcut and return
		/// a shortcut.
		/// </summary>
		/// <param name="shortcut">The shortcut to look for</param>
		/// <returns>A non-null but possibly empty array of results</returns>
		[Browsable(false)]
		internal CommandBarItem[] this[Keys shortcut]
		{
			get
			{
				ArrayList children = new ArrayList();

				foreach (CommandBarItem item in List)
				{
					try
					{
						// Direct matches at this level come first in the result, followed by
						// matches from each child subtree in order.
						if (((Shortcut)shortcut).Equals(item.Shortcut)
							&& item.Enabled && item.Visible)
						{
							children.Add(item);
						}
					}
					catch (Exception) {}
				}
				
				// Recurses into every child regardless of whether the parent is enabled or
				// visible, so hidden menus can still yield matches.
				foreach (CommandBarItem item in List)
				{
					children.AddRange(item.Items[shortcut]);
				}

				return (CommandBarItem[])children.ToArray(typeof(CommandBarItem));
			}
		}

		/// <summary>
		/// Gets the items under this collection that have the specified
		/// char known as a mnemonic (with a &amp; in front of it). 
		/// This is used to find a match when the mnemonic is populated.
		/// </summary>
		[Browsable(false)]
		internal CommandBarItem[] this[char mnemonic]
		{
			get
			{
				ArrayList children = new ArrayList();

				foreach (CommandBarItem item in List)
				{
					string text = item.Text;
					// Check for mnemonics... 
					for (int i = 0; i < text.Length; i++)
					{
						// A doubled "&&" stands for a literal ampersand and is skipped, so "A&&B"
						// has no mnemonic.
						if (text[i] == '&' && i+1 < text.Length && text[i+1] == '&')
						{
							i++;
							continue;
						}

						// The following char is upper-cased, so the caller must pass the mnemonic
						// in upper case; "&open" matches 'O'. Only this level is searched, and an
						// item with several matching markers is added more than once.
						if (text[i] == '&' && i+1 < text.Length && text[i+1] != '&' &&
							mnemonic == Char.ToUpper(text[i+1]))
						{
							children.Add(item);
						}
					}
				}

				return (CommandBarItem[])children.ToArray(typeof(CommandBarItem));
			}
		}

		/// <summary>
		/// Relays a change of an item, so that it climbs the tree to the top-level items.
		/// </summary>
		private void item_Changed(object sender, EventArgs e)
		{
			RaiseChanged();
		}

		/// <summary>
		/// Raises the Changed event if it has been hooked up. Part of the collection's
		/// operation.
		/// </summary>
		public void RaiseChanged()
		{
			if (_onChanged != null)
				_onChanged(this, null);
		}
	}

	/// <summary>
	/// Implements the mojo icon to let users open up a collection editor window.
	/// </summary>
	internal class CommandBarItemCollectionEditor : UITypeEditor
	{
		/// <summary>
		/// Opens up the .Net-supplied collection editor window to configure the collection.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// A new generic CollectionEditor is built on each edit; it is not cached.
			UITypeEditor edit = new CollectionEditor
				(typeof(CommandBarItemCollection));

			return edit.EditValue(context, provider, value);
		}

		/// <summary>
		/// Get the specified edit style: Modal: pop up another window.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

	}
}
