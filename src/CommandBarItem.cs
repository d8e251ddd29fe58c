using System;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms.Design;
using System.CodeDom;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cylerio.NETXP.Controls
{
	/// <summary>
	/// A CommandBarItem is an item which can go into a CommandBar, so it can
	/// be displayed by it. It allows you to specify <see name="Text" />,
	/// <see name="ImageIndex"/>, and a <c>Click</c> event.
	/// </summary>
	[ToolboxBitmap(typeof(CommandBarItem), "CmdBar.bmp")]
	[DesignTimeVisible(true)]
	[ToolboxItem(false)]
	[Serializable]
	public sealed class CommandBarItem : Component
	{
		#region Fields
		#region Events
		/// <summary>The Changed/Click/DropDown/Hover events </summary>
		private EventHandler _onChanged, _onClick, _onDropDown, _onHover;
		/// <summary>The event raised when this item is changed.</summary>
/// <remarks>
/// This event provides one possibility for updating the contents of child items
/// dynamically. 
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
		/// <summary>The event raised when this item is clicked.</summary>
		public event EventHandler Click
		{
			add
			{
				_onClick += value;
			}
			remove
			{
				_onClick -= value;
			}
		}
		/// <summary>The event raised when this item is about to be dropped down, to populate it with items.</summary>
		public event EventHandler DropDown
		{
			add
			{
				_onDropDown += value;
			}
			remove
			{
				_onDropDown -= value;
			}
		}

		/// <summary>The event raised when this item is hovered above for a specific period of time.</summary>
		public event EventHandler Hover
		{
			add
			{
				_onHover += value;
			}
			remove
			{
				_onHover -= value;
			}
		}
		#endregion Events
		/// <summary>Required by VS, ignored here.</summary>
		private System.ComponentModel.Container components = null;
		/// <summary>The backing ImageList</summary>
		private ImageList imgList;		
		/// <summary>Hold our index into the ImageList</summary>
		private int imageIndex;
		/// <summary>Holds our text</summary>
		private string text;
		/// <summary>Holds our enabled status</summary>
		private bool enabled,
        /// <summary>Holds our state of check, if Type Style is a 
		/// check box</summary>
			check,
		/// <summary>Shows if we are visible or not.</summary>
			visible,
		/// <summary>If we are displaying text, or just an image</summary>
			showText,
		/// <summary>If we can be inserted by a user</summary>
			allowUserInsert,
		/// <summary>If we can be deleted by a user</summary>
			allowUserDelete;
		/// <summary>If we are a command, a check box, etc.</summary>
		private CommandBarItemStyle style;
		/// <summary>The shortcut</summary>
		private Shortcut shortcut;
		/// <summary>The collection of children of this item</summary>
		private CommandBarItemCollection items;
		#endregion Fields
		/// <summary>
		/// Inializes a new instance of this class with a specific container 
		/// to provide it with a site.
		/// </summary>
		/// <param name="container">The container</param>
		public CommandBarItem(System.ComponentModel.IContainer container) 
		{
			style = CommandBarItemStyle.Command;
			imageIndex = -1;
			visible = true;
			enabled = true;
			allowUserDelete = true; allowUserInsert = true;
			text = "";
			// Children begin with no ImageList; setting ImageList on this item later pushes its
			// list down to them.
			items = new CommandBarItemCollection(null);
			items.Changed += new EventHandler(items_Changed);
			
			// The item adds itself to the given container, so the container must not be null.
			container.Add(this);
			
			InitializeComponent();
		}

		/// <summary>
		/// Inializes a new instance of this class.
		/// </summary>
		public CommandBarItem()
		{
			style = CommandBarItemStyle.Command;
			imageIndex = -1;
			visible = true;
			enabled = true;
			allowUserDelete = true; allowUserInsert = true;
			text = "";
			items = new CommandBarItemCollection(null);
			items.Changed += new EventHandler(items_Changed);

			InitializeComponent();
		}

		/// <summary>
		/// Constructs a new CommandBarItem with a given ImageList to take shared 
		/// images from, whether they be resources or plain files.
		/// </summary>
		/// <param name="imgList">The image list</param>
		public CommandBarItem(ImageList imgList)
			: this()
		{
			InitializeComponent();
			this.ImageList = imgList;
		}


		/// <summary>
		/// Constructs a new CommandBarItem with given properties on startup.
		/// </summary> 
		internal CommandBarItem(int imageIndex, string text, Shortcut shortcut, 
						ImageList imgList, bool enabled, bool visible, bool check, 
						CommandBarItemStyle style, 
						CommandBarItemCollection items,
						bool showText, bool allowUserInsert, bool allowUserDelete, 
						 EventHandler onClick, EventHandler onDropDown)
		{
			// Unlike the public constructors, this one keeps the passed collection as is and does
			// not subscribe to its Changed event, so child changes do not bubble up through this
			// item.
			InitializeComponent();
			this.ImageList = imgList;
			this.imageIndex = imageIndex;
			this.text = text;
			this.shortcut = shortcut;
			this.enabled = enabled;
			this.visible = visible;
			this.check = check;
			this.style = style;
			this.showText = showText;
			this.allowUserDelete = allowUserDelete; this.allowUserInsert = allowUserInsert;
			
			// The collection is shared, not copied: a clone made by the copy constructor has the
			// same child collection as its source.
			this.items = items;
			
			if (onClick != null)
				_onClick += onClick;
			
			if (onDropDown != null)
				_onDropDown += onDropDown;
		}

		/// <summary>
		/// Clones an item to the same properties, including events in the delegate lists.
		/// </summary>
		/// <param name="item">The item to clone</param>
		internal CommandBarItem(CommandBarItem item)
			: this (item.imageIndex, item.text, item.Shortcut, item.ImageList,
			item.enabled, item.Visible, item.check, item.style, item.Items,
			item.showText, item.allowUserInsert, item.allowUserDelete, 
			item._onClick, item._onDropDown)
		{}


		/// <summary>
		/// Resets this item to default properties.
		/// </summary>
		public void Empty()
		{
			// Does not touch Shortcut, ImageList, children or event handlers, and raises no
			// Changed event.
			imageIndex = -1;	style = CommandBarItemStyle.Command;		enabled = visible = true;
			check = false;		text = "";		showText = false;
			allowUserDelete = true;	allowUserInsert = true;	
		}

		/// <summary>
		/// Represents the ImageList we use with this item and its descendants.
		/// </summary>
		[Browsable(true),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ImageList ImageList
		{
			get
			{
				return imgList;
			}
			set
			{
				// Setting the list also sets it on every child and so, recursively, on the whole
				// subtree, raising Changed at each level.
				imgList = value;
				Items.ImageList = value;
				RaiseChanged();
			}
		}

		/// <summary>
		/// Marks if the item is visible or not.
		/// </summary>
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				// Visible and ImageIndex raise Changed on every set, even if the value is the
				// same; the other setters raise it only on a real change.
				visible = value;
				RaiseChanged();
			}
		}

		/// <summary>
		/// Represents the image used to depict this item by index into the ImageList.
		/// </summary>
		[Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design",
			 typeof(UITypeEditor)),
			 TypeConverter("System.Windows.Forms.ImageIndexConverter")]
		[DefaultValue(-1)]
		public int ImageIndex
		{
			get
			{
				return imageIndex;
			}
			set
			{
				imageIndex = value;
				this.RaiseChanged();
			}
		}
		
		/// <summary>
		/// Represents the text used to depict this item.
		/// </summary>
		[DefaultValue("")]
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				if (text != value)
				{
					text = value;
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Represents the shortcut associated with us, filled in by the CommandBar.
		/// </summary>
		[DefaultValue(Shortcut.None)]
		public Shortcut Shortcut
		{
			get
			{
				return shortcut;
			}
			set
			{
				if (shortcut != value)
				{
					shortcut = value;
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Marks if this item is enabled or not.
		/// </summary>
		[DefaultValue(true)]
		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				if (enabled != value)
				{
					enabled = value;
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Marks if this item is checked or not when it is in the Style <c>CheckBox</c>
		/// </summary>
		[DefaultValue(false)]
		public bool Checked
		{
			get
			{
				return check;
			}
			set
			{
				if (check != value)
				{
					check = value;
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Represents if a user is allowed to insert other items before and
		/// after this one in the user toolbars dialog. Initialized to true.
		/// </summary>
		[DefaultValue(true)]
		public bool AllowUserInsert
		{
			get
			{
				return allowUserInsert;
			}
			set
			{
				if (allowUserInsert != value)
				{
					allowUserInsert = value;
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Represents if a user is allowed to take away this item and place it elsewhere. Intialized
		/// to true.
		/// </summary>
		[DefaultValue(true)]
		public bool AllowUserDelete
		{
			get
			{
				return allowUserDelete;
			}
			set
			{
				if (allowUserDelete != value)
				{
					allowUserDelete = value;
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Marks if we show a text alongside the image in UI.
		/// </summary>
		[DefaultValue(false)]
		public bool ShowText
		{
			get
			{
				return showText;
			}
			set
			{
				if (showText != value)
				{
					showText = value;
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Determines the style created for this item; <c>Command</c> by default.
		/// </summary>
		[DefaultValue(CommandBarItemStyle.Command)]
		public CommandBarItemStyle Style
		{
			get
			{
				return style;
			}
			set
			{
				if (style != value)
				{
					style = value;
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Represents this item's collection of children items
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CommandBarItemCollection Items		
		{
			get
			{
				// Rebuilt lazily only if items became null, for example when the internal
				// constructor was given a null collection.
				if (items == null)
				{
					items = new CommandBarItemCollection(imgList);
					items.Changed += new EventHandler(items_Changed);
				}
				return items;
			}
		}

		#region Methods

		/// <summary>
		/// Raises the Changed event if added to.
		/// </summary>
		private void RaiseChanged()
		{
			if (_onChanged != null)
				_onChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the Hover event if hooked up to. 
		/// </summary>
		internal void RaiseHover()
		{
			if (_onHover != null) 
				_onHover(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the Click event if hooked up to. 
		/// </summary>
		internal void RaiseClick()
		{
			if (_onClick != null) 
				_onClick(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the DropDown event if hooked up to, so the event can fill in children to be shown.
		/// </summary>
		internal void RaiseDropDown()
		{
			if (_onDropDown != null) 
				_onDropDown(this, EventArgs.Empty);
		}
		#endregion Methods
		
		/// <summary>
		/// Required by VS: Cleans up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		void items_Changed(object sender, EventArgs e)
		{
			// Relays child collection changes, so a change deep in the tree surfaces as Changed on
			// each ancestor that subscribed.
			this.RaiseChanged();
		}

		
		/// <summary>
		/// Returns the text of this item as a component ToString().
		/// </summary>
		/// <returns>The text</returns>
		public override string ToString()
		{
			// Example: an item sited as "item1" with text "Open" gives "item1: {Open}".
			if (Site != null)
				return Site.Name + ": {" + text + "}";
			else
				return "unnamed: {" + text + "}";
		}
	}
}
