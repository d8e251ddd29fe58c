/*
 * Design-time support for a CommandBar with two modes: a static mode, where clicks select the bar
 * like any control, and a Live Mode, where the bar receives mouse input itself so items can be
 * clicked. OnVerb switches between the modes, and it is reached from the verb, from mouse messages
 * in WndProc and from the bar's ExitLiveMode event. Events from the bar for double-clicking and
 * selecting an item lead to CreateEvent, which creates a Click handler, and to ItemSelected, which
 * hands the chosen item to the selection service. The liveMode and mouseOver fields control how
 * OnPaintAdornments draws the bar.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;
using Cylerio.NETXP.Utility;

namespace Cylerio.NETXP.Controls
{
	internal class CommandBarDesigner : ControlDesigner
	{
		/// <summary>
		/// firstTime keeps the Live Mode balloon to the first entry for each designer instance;
		/// mouseOver is set only by the mouse enter and leave overrides.
		/// </summary>
		bool mouseOver = false, liveMode = false, firstTime=true;

		public CommandBarDesigner()
		{
			// OnVerb swaps the text by replacing Verbs[0], so this verb must stay first in the
			// collection.
			Verbs.Add(new DesignerVerb("Live Mode" , new EventHandler(OnVerb)));
		}

		/// <summary>
		/// Binds the selected item's Click event to a new, uniquely named method and opens the code
		/// view there; it returns silently if the service, the Click descriptor or its event
		/// property is missing.
		/// </summary>
		private void CreateEvent()
		{
			IEventBindingService evBind = 
				(System.ComponentModel.Design.IEventBindingService)Component.Site
				.GetService(typeof(IEventBindingService));

			if (evBind != null)
			{
				System.ComponentModel.EventDescriptor dClkDesc = null;

				EventDescriptorCollection eds = TypeDescriptor.GetEvents(((CommandBar)Control).SelItem);
				if (eds == null || eds.Count == 0)
					return;

				foreach(EventDescriptor d in eds)
					if (d.Name == "Click")
					{
						dClkDesc = d;
						break;
					}

				if (dClkDesc == null)
					return;

				// Generates the actual name 
				string eventName = evBind.CreateUniqueMethodName(
					((CommandBar)Control).SelItem, dClkDesc);

				PropertyDescriptor p = evBind.GetEventProperty(dClkDesc);

				if (p == null)
					return;

				// A handler that is already bound keeps its method name; ShowCode then jumps to
				// that existing method instead.
				if (p.GetValue(((CommandBar)Control).SelItem) == null)
					p.SetValue(((CommandBar)Control).SelItem, eventName);

				// Show code with desired event
				evBind.ShowCode(((CommandBar)Control).SelItem, dClkDesc);
			}
		}

		void OnDblClk(object sender, EventArgs e)
		{
			this.CreateEvent();
		}

		protected override void OnCreateHandle()
		{
			base.OnCreateHandle ();
			// A recreated handle comes here again, so the old subscriptions go first.
			((CommandBar)Control).ItemDblClk -= new EventHandler(OnDblClk);
			((CommandBar)Control).SelectedItemChanged -= 
				new EventHandler(CommandBarDesigner_SelectedItemChanged);
			((CommandBar)Control).ExitLiveMode -= 
				new EventHandler(CommandBarDesigner_ExitLiveMode);
			((CommandBar)Control).ItemDblClk += new EventHandler(OnDblClk);
			((CommandBar)Control).SelectedItemChanged += 
				new EventHandler(CommandBarDesigner_SelectedItemChanged);

			((CommandBar)Control).ExitLiveMode += 
				new EventHandler(CommandBarDesigner_ExitLiveMode);
		}

		protected void OnVerb(object sender, EventArgs e)
		{
			if (!liveMode && firstTime) 
			{
				Msg.Balloon(Control, "CommandBar Designer", 
					"You entered Live Mode, allowing you to preview your command " + 
					"bar and add events to items by clicking them. To quit, click " + 
					"Static Mode from the properties or double-click the bar.");
				firstTime = false;
			}

			// Each call flips the mode, so the mouse paths and ExitLiveMode call this only while
			// liveMode is true, which makes every such call an exit.
			liveMode =! liveMode;
			
			if (liveMode)
				Verbs[0] = new DesignerVerb("Static Mode", new EventHandler(OnVerb));
			else
				Verbs[0] = new DesignerVerb("Live Mode", new EventHandler(OnVerb));

			// Selection moves to the parent and then back to the bar, so it changes twice instead
			// of staying the same.
			DeSelectThis();
			SelectThis();
			RefreshThis();
		}

		/// <summary>
		/// Invalidates each ancestor up to the top-level control, including its children, so the
		/// adornments for the new mode are redrawn everywhere.
		/// </summary>
		protected void RefreshThis()
		{
			Control p = this.Control.Parent;
			while (p != null)
			{
				p.Invalidate(true);
				p = p.Parent;
			}
		}

		/// <summary>
		/// Left empty, so double-clicking the bar doesn't run the base default action.
		/// </summary>
		public override void DoDefaultAction()
		{}

		/// <summary>
		/// Reports the bar's items as its associated components, so the designer treats them as
		/// belonging to the bar.
		/// </summary>
		public override System.Collections.ICollection AssociatedComponents
		{
			get
			{
				return ((CommandBar)Control).Items;
			}
		}

		protected bool IsSelected()
		{
			ISelectionService iSel = 
				(ISelectionService)Component.Site.GetService(typeof(ISelectionService));

			if (iSel != null && iSel.GetComponentSelected(Control))
				return true;

			return false;
		}

		protected override void OnMouseEnter()
		{
			mouseOver = true;
			Control.Refresh();
		}
	
		protected override void OnMouseLeave()
		{
			mouseOver = false;
			this.Control.Refresh();
		}

		protected void DeSelectThis()
		{
			ISelectionService iSel = 
				(ISelectionService)Component.Site.GetService(typeof(ISelectionService));

			if (iSel != null && Control.Parent != null)
				iSel.SetSelectedComponents(
					new ComponentCollection(new Component[]{Control.Parent}), 
					SelectionTypes.Replace);
		}

		protected void SelectThis()
		{
			ISelectionService iSel = 
				(ISelectionService)Component.Site.GetService(typeof(ISelectionService));

			if (iSel != null)
				iSel.SetSelectedComponents(
					new ComponentCollection(new Component[]{this.Control}), 
					SelectionTypes.Replace);
		}

		// We must enable this to use autosizing feature.
		// Also, this insures that a click on the bar in Live Mode stays within
		// our WndProc, where it is processed.
		protected override  bool GetHitTest(Point point)
		{
			if (liveMode) return true;
			return base.GetHitTest (point);
		}

		protected override void WndProc(ref Message m)
		{
			// In static mode, a left click selects the bar if it isn't already selected. In Live
			// Mode, a right click or a left double-click leaves the mode. Every message still
			// reaches base.WndProc.
			if ((m.Msg == (int)Msg.WindowMessages.WM_LBUTTONDOWN && !liveMode)
				|| (m.Msg == (int)Msg.WindowMessages.WM_RBUTTONDOWN && liveMode))
			{
				if (!this.IsSelected()  || liveMode)
				{
					SelectThis();
					RefreshThis();
				}
				if (liveMode)
				{
					OnVerb(this, EventArgs.Empty);
					SelectThis();
					RefreshThis();
				}	
			}

			if (m.Msg == (int)Msg.WindowMessages.WM_LBUTTONDBLCLK && liveMode)
			{
				OnVerb(this, EventArgs.Empty);
				SelectThis();
				RefreshThis();
			}

			base.WndProc (ref m);
		}

		/// <summary>
		/// The designer container is searched for a component whose site name equals the item's,
		/// and that component becomes the only selection.
		/// </summary>
		protected void ItemSelected(CommandBarItem item)
		{
			if (item != null)
				foreach(System.ComponentModel.IComponent c in Component.Site.Container.Components)
					if (c.Site.Name.Equals(item.Site.Name)) 
					{
						ISelectionService iSel = 
							(ISelectionService)Component.Site.GetService(typeof(ISelectionService));

						if (iSel != null)
							iSel.SetSelectedComponents(
								new System.ComponentModel.ComponentCollection(new System.ComponentModel.IComponent[]{c}), 
								SelectionTypes.Replace);
					}
		}

		/// <summary>
		/// Static mode draws a blue fill and a wide orange border under the mouse, and a faint
		/// white border otherwise, plus an orange border when selected. Live Mode always draws a
		/// green fill and border.
		/// </summary>
		protected override void OnPaintAdornments(PaintEventArgs pe)
		{
			if (!liveMode)
			{
				if (mouseOver)
				{
					pe.Graphics.FillRectangle(
						new SolidBrush( Color.FromArgb(16, 0, 0, 255)), 
						Control.ClientRectangle);

					pe.Graphics.DrawRectangle(
						new Pen(Color.FromArgb(64, 255, 64, 0), 5), 
						Control.ClientRectangle);
				}
				else
				{
					pe.Graphics.DrawRectangle(
						new Pen(Color.FromArgb(64, 255, 255, 255), 3), 
						Control.ClientRectangle);
				}
				
				if (IsSelected())
					pe.Graphics.DrawRectangle(
						new Pen(Color.FromArgb(64, 255, 64, 0), 4), 
						Control.ClientRectangle);
			}
			else
			{
				pe.Graphics.FillRectangle(
					new SolidBrush(Color.FromArgb(16, 64, 255, 0)), 
					Control.ClientRectangle);
				pe.Graphics.DrawRectangle(
					new Pen(Color.FromArgb(64, 192, 255, 0), 5), 
					Control.ClientRectangle);
			}
		}

		private void CommandBarDesigner_SelectedItemChanged(object sender, EventArgs e)
		{
			ItemSelected(((CommandBar)Control).SelItem);
		}

		private void CommandBarDesigner_ExitLiveMode(object sender, EventArgs e)
		{
			if (liveMode) // Just in case we're still in live mode.
			{
				OnVerb(this, EventArgs.Empty);
				SelectThis();
				RefreshThis();
			}
		}
	}
}
