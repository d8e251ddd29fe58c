/*
 * Hosts a CommandBar and one item on a DesignSurface whose event binding service is EventBindings,
 * with the surface view on a shown form. The tests drive the bar's designer. Its first verb
 * switches between live and static mode, and Escape, right-click and double-click end live mode. A
 * click selects the item in the host. A double-click binds and shows a Click handler. The Items
 * property edits in a modal collection editor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using Cylerio.NETXP.Stubs;
using Cylerio.NETXP.Utility;
using Xunit;

namespace Cylerio.NETXP.Controls.Tests
{
	/// <summary>
	/// The CommandBar on a design surface, its view on a shown form, as in a forms designer.
	/// </summary>
	public class CommandBarDesignerTests : Shown
	{
		EventBindings events = new EventBindings();
		DesignSurface surface;
		IDesignerHost host;
		CommandBar bar;
		CommandBarItem item;
		ComponentDesigner designer;

		public CommandBarDesignerTests()
		{
			ServiceContainer services = new ServiceContainer();
			// The service is registered before the surface is built, so the designers can find it
			// through GetService.
			services.AddService(typeof(IEventBindingService), events);
			surface = new DesignSurface(services);
			surface.BeginLoad(typeof(Form));
			host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
			// Handler names come from site names, so the item named "openItem" gets
			// "openItem_Click".
			host.RootComponent.Site.Name = "Form1";
			bar = (CommandBar)host.CreateComponent(typeof(CommandBar), "commandBar1");
			item = (CommandBarItem)host.CreateComponent(typeof(CommandBarItem), "openItem");
			item.Text = "Open";
			bar.Items.Add(item);
			((Form)host.RootComponent).Controls.Add(bar);
			Control view = (Control)surface.View;
			view.Dock = DockStyle.Fill;
			// Showing the view gives the bar a window handle, which Send needs.
			Put(view);
			designer = (ComponentDesigner)host.GetDesigner(bar);
		}

		string Verb
		{
			get { return designer.Verbs[0].Text; }
		}

		void Send(Msg.WindowMessages message)
		{
			// The lParam packs x = 5 in the low word and y = 5 in the high word, a point inside
			// the first item. The message goes through WindowTarget, where the designer sees a
			// control's messages.
			Message m = Message.Create(bar.Handle, (int)message, IntPtr.Zero, (IntPtr)0x00050005);
			bar.WindowTarget.OnMessage(ref m);
		}

		[Fact]
		public void VerbTogglesLiveModeAndBalloonShowsOnce()
		{
			Assert.Equal("CommandBarDesigner", designer.GetType().Name);
			// The private flag is read by reflection. It turns false after the first switch to
			// live mode, so the balloon is not shown again.
			FieldInfo firstTime = designer.GetType().GetField("firstTime", BindingFlags.Instance | BindingFlags.NonPublic);
			Assert.Equal("Live Mode", Verb);
			designer.Verbs[0].Invoke();
			Assert.Equal("Static Mode", Verb);
			Assert.False((bool)firstTime.GetValue(designer));
			designer.Verbs[0].Invoke();
			Assert.Equal("Live Mode", Verb);
			// Switching back leaves the bar itself as the primary selection.
			Assert.Same(bar, ((ISelectionService)surface.GetService(typeof(ISelectionService))).PrimarySelection);
		}

		[Fact]
		public void LiveModeEndsOnEscapeRightClickAndDoubleClick()
		{
			designer.Verbs[0].Invoke();
			Call(bar, "OnKeyDown", new KeyEventArgs(Keys.Escape));
			Assert.Equal("Live Mode", Verb);
			// A second Escape while already in static mode must not switch live mode back on.
			Call(bar, "OnKeyDown", new KeyEventArgs(Keys.Escape));
			Assert.Equal("Live Mode", Verb);

			designer.Verbs[0].Invoke();
			Send(Msg.WindowMessages.WM_RBUTTONDOWN);
			Assert.Equal("Live Mode", Verb);
			designer.Verbs[0].Invoke();
			Send(Msg.WindowMessages.WM_LBUTTONDBLCLK);
			Assert.Equal("Live Mode", Verb);
		}

		[Fact]
		public void ClickedItemIsSelectedInTheHost()
		{
			Call(bar, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			// Mono's design surface draws selection frames for controls only, and throws on a
			// component once it has selected it.
			Exception e = Record.Exception(() => Call(bar, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)));
			// Either no exception or one whose inner exception is an InvalidCastException is
			// accepted.
			Assert.True(e==null || e.InnerException is InvalidCastException);
			Assert.Same(item, ((ISelectionService)surface.GetService(typeof(ISelectionService))).PrimarySelection);
		}

		[Fact]
		public void DoubleClickedItemGetsAClickHandlerShown()
		{
			// CreateUniqueMethodName joins the site name "openItem", "_" and the event name.
			string name = "openItem_Click";
			Call(bar, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0));
			Assert.Equal(name, events.Shown);
			EventDescriptor click = TypeDescriptor.GetEvents(item)["Click"];
			Assert.Equal(name, events.GetEventProperty(click).GetValue(item));

			// Once a name is bound, a double-click shows it instead of making a new one.
			events.GetEventProperty(click).SetValue(item, "OpenFile");
			Call(bar, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0));
			Assert.Equal("OpenFile", events.Shown);
		}

		[Fact]
		public void ItemsAreEditedInAModalCollectionEditor()
		{
			UITypeEditor editor = (UITypeEditor)TypeDescriptor.GetProperties(bar)["Items"].GetEditor(typeof(UITypeEditor));
			Assert.Equal("CommandBarItemCollectionEditor", editor.GetType().Name);
			Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle());
		}

		public override void Dispose()
		{
			// The surface is disposed before the base cleanup runs.
			surface.Dispose();
			base.Dispose();
		}
	}
}
