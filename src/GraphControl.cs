/*
 * GraphItem is a component holding one data point: a label, value and colours for bar or pie
 * graphs, and X/Y for line graphs. Every property setter raises its Changed event.
 * GraphItemCollection subscribes to each item's Changed and forwards it as its own Changed. It
 * also raises Changed after its list operations. Subscriptions are added in Add and on indexer
 * set, and removed on remove, set and clear.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Cylerio.NETXP.Controls
{
	/// <summary>
	/// Raises Changed after every clear, insert, remove and set, and also when any item it holds
	/// changes one of its own properties.
	/// </summary>
	[Serializable]
	public class GraphItemCollection : System.Collections.CollectionBase
	{
		public event EventHandler Changed;

		protected override void OnClear()
		{
			// Unsubscribes while the items are still listed, so cleared items stop forwarding
			// their changes here.
			foreach(GraphItem item in this)
				item.Changed -= new EventHandler(this.item_Changed);
			base.OnClear();
		}
		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			RaiseChanged();
		}
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);

			RaiseChanged();
		}
		protected override void OnRemoveComplete(int index, object value)
		{
			((GraphItem)value).Changed -= new EventHandler(this.item_Changed);
			base.OnRemoveComplete(index, value);
			RaiseChanged();
		}
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			((GraphItem)oldValue).Changed -= new EventHandler(this.item_Changed);
			((GraphItem)newValue).Changed += new EventHandler(this.item_Changed);
			base.OnSetComplete(index, oldValue, newValue);
			RaiseChanged();
		}

		public int Add(GraphItem item)
		{
			// Subscribes before List.Add, which then runs OnInsertComplete and raises Changed.
			// Adding the same item twice subscribes twice, so each of its changes is forwarded
			// twice.
			item.Changed += new EventHandler(this.item_Changed);
			int r = List.Add(item);
			return r;
		}

		/// <summary>
		/// Setting through the indexer moves the subscription from the old item to the new one.
		/// </summary>
		public GraphItem this[int index]
		{
			get { return (GraphItem)List[index]; }
			set { List[index] = value; }
		}

		private void RaiseChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		private void item_Changed(object sender, EventArgs e)
		{
			RaiseChanged();
		}
	} // End of GraphItemCollection

	[Serializable]
	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
	public class GraphItem : System.ComponentModel.Component
	{
		public event EventHandler Changed;
		
		[Description("Label under the bar, or on the pie slice")]
		public string AxisLabel
		{
			get { return axisLabel; }
			set { axisLabel = value; RaiseChanged(); }
		}

		[Description("Value (Bar) or degree (Pie)")]
		public double Value
		{
			get { return val; }
			set { val = value; RaiseChanged(); }
		}

		[Description("For Bar & Pie charts, show actual value on the bar or pie.")]
		public bool ShowValueOnTop
		{
			get { return showValueOnTop; }
			set { showValueOnTop = value; RaiseChanged(); }
		}
		
		[Description("Bar and pie graph only")]
		public Color GradientTop
		{
			get { return gradientTop; }
			set { gradientTop = value; RaiseChanged(); }
		}

		[Description("Bar and pie graph only")]
		public Color GradientBottom
		{
			get { return gradientBottom; }
			set { gradientBottom = value; RaiseChanged(); }
		}

		[Description("Bar and pie graph only")]
		public Color BarColor
		{
			get { return barColor; }
			set { barColor = value; RaiseChanged(); }
		}

		[Description("Line graph only")]
		public double X
		{
			get { return x; }
			set { x = value; RaiseChanged(); }
		}

		[Description("Line graph only")]
		public double Y
		{
			get { return y; }
			set { y = value; RaiseChanged(); }
		}
		
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Registering with the container ties this item's disposal to the container's.
		/// </summary>
		public GraphItem(System.ComponentModel.IContainer container)
		{
			axisLabel = "";
			// Both constructors set the same defaults: empty label, zero values, no value label,
			// and one grey for all three colours.
			x = y = val = 0;
			showValueOnTop = false;
			gradientBottom = gradientTop = barColor = Color.FromArgb(192,192,192);
			container.Add(this);
			InitializeComponent();
		}

		public GraphItem()
		{
			axisLabel = "";
			x = y = val = 0;
			showValueOnTop = false;
			gradientBottom = gradientTop = barColor = Color.FromArgb(192,192,192);
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only a managed dispose releases the designer container; the base dispose always
			// runs.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		
		// ==========================================================================
		// ============================== Field Variables ===========================
		// ==========================================================================
		private string axisLabel;
		private double val;
		private double x,y;
		private bool showValueOnTop;
		private Color gradientTop;
		private Color gradientBottom;
		private Color barColor;

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Each GraphItem setter calls this even when the value is unchanged.
		/// </summary>
		private void RaiseChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	} // End of GraphItem

}
