using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Text;

namespace Cylerio.NETXP.Controls
{
	/// <summary>
	/// Provides a Graph control
	/// </summary>
	[ToolboxBitmap(typeof(Graph),"Graph.bmp")]
	public class Graph : System.Windows.Forms.Control
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The color of the header text
		/// </summary>
		private System.Drawing.Color headerColor = SystemColors.ActiveCaption;

		[Category("Appearance")]
		/// <summary>
		/// The color of the header text
		/// </summary>
		public System.Drawing.Color HeaderColor
		{
			get
			{
				return headerColor;
			}
			set
			{
				headerColor = value;
				Refresh();
			}
		}

		/// <summary>
		/// The font for the header
		/// </summary>
		private Font headerFont = new Font("Arial",16,GraphicsUnit.Pixel);

		[Category("Appearance")]
		/// <summary>
		/// The font for the header
		/// </summary>
		public System.Drawing.Font HeaderFont
		{
			get
			{
				return headerFont;
			}
			set
			{
				// Setting null puts back the default 16-pixel Arial instead of storing null, so
				// painting always has a font to use.
				if(value==null)
				{
					headerFont = new Font("Arial",16,GraphicsUnit.Pixel);
				}
				else
				{
					headerFont = value;
				}
				Refresh();
			}
		}

		/// <summary>
		/// The font for the axis labels
		/// </summary>
		private Font axisLabelFont = new Font(DefaultFont, FontStyle.Bold);

		private Color xAxisColor;

		[Category("Appearance")]
		/// <summary>
		/// The color of the X axis
		/// </summary>
		public System.Drawing.Color XAxisColor
		{
			get
			{
				return xAxisColor;
			}
			set
			{
				xAxisColor = value;
				Refresh();
			}
		}

		private Color yAxisColor;

		[Category("Appearance")]
		/// <summary>
		/// The Y axis color
		/// </summary>
		public System.Drawing.Color YAxisColor
		{
			get
			{
				return yAxisColor;
			}
			set
			{
				yAxisColor = value;
				Refresh();
			}
		}

		private string xAxisLabel;

		[Category("Appearance")]
		/// <summary>
		/// The X axis title
		/// </summary>
		public string XAxisLabel
		{
			get
			{
				return xAxisLabel;
			}
			set
			{
				xAxisLabel = value;
				Refresh();
			}
		}

		private string yAxisLabel;

		[Category("Appearance")]
		/// <summary>
		/// The Y axis title
		/// </summary>
		public string YAxisLabel
		{
			get
			{
				return yAxisLabel;
			}
			set
			{
				yAxisLabel = value;
				Refresh();
			}
		}

		[Category("Appearance")]
		/// <summary>
		/// The font for both axis' labels
		/// </summary>
		public System.Drawing.Font AxisLabelFont
		{
			get
			{
				return axisLabelFont;
			}
			set
			{
				// A null value is replaced with a bold copy of the control's current Font.
				if(value == null)
				{
					axisLabelFont = new Font(this.Font, FontStyle.Bold);
				}
				else
				{
					axisLabelFont = value;
				}
				Refresh();
			}
		}

		/// <summary>
		/// The item collection, for bar, line and pie graphs alike
		/// </summary>
		private GraphItemCollection graphItems = new GraphItemCollection();

		/// <summary>
		/// Is the graph's outline 3d?
		/// </summary>
		private bool is3d = false;

		[Category("Appearance")]
		/// <summary>
		/// Is the graph's outline 3d?
		/// </summary>
		public bool Is3D
		{
			get
			{
				return is3d;
			}
			set
			{
				is3d = value;
				Refresh();
			}
		}

		/// <summary>
		/// Should we render a line of best fit?
		/// </summary>
		private bool lobf = false;

		[Category("Appearance")]
		/// <summary>
		/// Should we render a line of best fit?
		/// </summary>
		public bool LOBF
		{
			get
			{
				return lobf;
			}
			set
			{
				lobf = value;
				Refresh();
			}
		}

		/// <summary>
		/// The maximum x value
		/// </summary>
		private double maxX = 1;

		[Category("Appearance")]
		/// <summary>
		/// The maximum x value
		/// </summary>
		public double fMaxX
		{
			get
			{
				return maxX;
			}
			set
			{
				maxX = value;
				Refresh();
			}
		}

		/// <summary>
		/// The maximum y value
		/// </summary>
		private double maxY = 1;

		[Category("Appearance")]
		/// <summary>
		/// The maximum y value
		/// </summary>
		public double fMaxY
		{
			get
			{
				return maxY;
			}
			set
			{
				maxY = value;
				Refresh();
			}
		}
		
		/// <summary>
		/// The minimum x value
		/// </summary>
		private double minX = 0;
		
		[Category("Appearance")]
		/// <summary>
		/// The mininum x value
		/// </summary>
		public double fMinX
		{
			get
			{
				return minX;
			}
			set
			{
				minX = value;
				Refresh();
			}
		}
		
		/// <summary>
		/// The minimum y value
		/// </summary>
		private double minY = 0;
		
		[Category("Appearance")]
		/// <summary>
		/// The minimum y value
		/// </summary>
		public double fMinY
		{
			get
			{
				return minY;
			}
			set
			{
				minY = value;
				Refresh();
			}
		}

		private Color lineColor;

		[Category("Appearance")]
		/// <summary>
		/// The plot line color
		/// </summary>
		public System.Drawing.Color LineColor
		{
			get
			{
				return lineColor;
			}
			set
			{
				lineColor = value;
				Refresh();
			}
		}

		private Color lobfColor;

		[Category("Appearance")]
		/// <summary>
		/// The Line of Best Fit color
		/// </summary>
		public System.Drawing.Color LOBFColor
		{
			get
			{
				return lobfColor;
			}
			set
			{
				lobfColor = value;
				Refresh();
			}
		}

		/// <summary>
		/// The graph's type
		/// </summary>
		private GraphType type = GraphType.Bar;

		[Category("Behavior")]
		/// <summary>
		/// The graph's type
		/// </summary>
		public Cylerio.NETXP.Controls.GraphType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
				Refresh();
			}
		}

		/// <summary>
		/// The title of the graph, rendered in the header
		/// </summary>
		public override string Text{get{return base.Text;}set{
																 base.Text =value;
																 Refresh();
															 }}

		[Category("Data"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		/// <summary>
		/// The graph's item collection
		/// </summary>
		public Cylerio.NETXP.Controls.GraphItemCollection GraphItems
		{
			get
			{
				return graphItems;
			}
		}

		/// <summary>
		/// Constructs a Graph
		/// </summary>
		public Graph()
		{
			// Any change to the item collection triggers a repaint through graphItems_Changed.
			graphItems.Changed += new EventHandler(graphItems_Changed);

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Double buffering together with painting everything in WM_PAINT avoids flicker when
			// the chart is redrawn, and ResizeRedraw repaints the whole control when its size
			// changes because the layout depends on it.
			SetStyle(ControlStyles.DoubleBuffer,true);
			SetStyle(ControlStyles.ResizeRedraw,true);
			SetStyle(ControlStyles.UserPaint,true);
			SetStyle(ControlStyles.AllPaintingInWmPaint,true);

			xAxisColor = this.ForeColor;
			yAxisColor = this.ForeColor;
			xAxisLabel = "X axis";
			yAxisLabel = "Y axis";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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

		protected override void OnPaintBackground(PaintEventArgs pe)
		{
			base.OnPaintBackground(pe);
		}

		/// <summary>
		/// Add a point to be rendered.
		/// </summary>
		/// <param name="x">The x value of the point</param>
		/// <param name="y">The yvalue of the point</param>
		public void PlotPoint(double x, double y)
		{
			GraphItem item = new GraphItem();
			item.X = x;
			item.Y = y;
			graphItems.Add(item);
			Refresh();
		}

		/// <summary>
		/// Clears the GraphItem Collection
		/// </summary>
		public void Clear()
		{
			graphItems.Clear();
			Refresh();
		}

		/// <summary>
		/// Saves the Graph as a BitMap to a file
		/// </summary>
		/// <param name="filename">The file to save to</param>
		/// <param name="width">The width of the image</param>
		/// <param name="height">The height of the image</param>
		public void SaveBitmap(string filename, int width, int height)
		{
			// The control is given the image size for the duration of the render because Redraw
			// lays everything out from Width, Height and ClientRectangle. Dock is cleared first so
			// the resize takes effect, and the old size and Dock are put back afterwards.
			Image img = new System.Drawing.Bitmap(width,height);

			int ow = this.Width;
			int oh = this.Height;

			DockStyle ods = this.Dock;

			Dock = DockStyle.None;
			this.Width = width;
			this.Height = height;

			Graphics g = System.Drawing.Graphics.FromImage(img);
			try
			{
				Redraw(g,this.ClientRectangle,true);
			}
			finally
			{
				g.Dispose();

				this.Width = ow;
				this.Height = oh;

				Dock = ods;
			}

			// The format comes from a case-sensitive check of the extension only, so ".PNG" or any
			// other name falls through to BMP.
			try
			{
				if(filename.EndsWith(".gif")){
					img.Save(filename,System.Drawing.Imaging.ImageFormat.Gif);
				}else
					if(filename.EndsWith(".jpg")){
					img.Save(filename,System.Drawing.Imaging.ImageFormat.Jpeg);
				}else
					if(filename.EndsWith(".png")){
					img.Save(filename,System.Drawing.Imaging.ImageFormat.Png);
				}else
					if(filename.EndsWith(".bmp")){
					img.Save(filename,System.Drawing.Imaging.ImageFormat.Bmp);
				}else
					if(filename.EndsWith(".emf")){
					img.Save(filename,System.Drawing.Imaging.ImageFormat.Emf);
				}else
					if(filename.EndsWith(".ico")){
					img.Save(filename,System.Drawing.Imaging.ImageFormat.Icon);
				}else
					if(filename.EndsWith(".tif")){
					img.Save(filename,System.Drawing.Imaging.ImageFormat.Tiff);
				}else
					if(filename.EndsWith(".wmf")){
					img.Save(filename,System.Drawing.Imaging.ImageFormat.Wmf);
				}else{
					 img.Save(filename,System.Drawing.Imaging.ImageFormat.Bmp);
				}
			}
			finally
			{
				img.Dispose();
			}
		}

		/// <summary>
		/// Automatically rounds a number
		/// </summary>
		/// <param name="input">The number to be rounded</param>
		/// <returns>A Round()ed number</returns>
		private decimal AutoRound(decimal input)
		{
			// Fewer decimals are kept as the value grows, and from 1000 up it is rounded to tens,
			// hundreds or thousands: 1234 becomes 1230 and 123456 becomes 123000. Negative values
			// always land in the first branch.
			if(input < 10)
			{
				return Math.Round(input,2);
			}
			else
				if(input < 100)
			{
				return Math.Round(input,1);
			}
			else
				if(input < 1000)
			{
				return Math.Round(input,0);
			}
			else
				if(input < 10000)
			{
				return Math.Round(input/10,0)*10;
			}
			else
				if(input < 100000)
			{
				return Math.Round(input/100,0)*100;
			}
			else
			{
				return Math.Round(input/1000,0)*1000;
			}
		}

		/// <summary>
		/// Automatically rounds a number
		/// </summary>
		/// <param name="input">The number to be rounded</param>
		/// <returns>A Round()ed number</returns>
		private double AutoRound(double input)
		{
			if(input < 10)
			{
				return Math.Round(input,2);
			}
			else
				if(input < 100)
			{
				return Math.Round(input,1);
			}
			else
				if(input < 1000)
			{
				return Math.Round(input,0);
			}
			else
				if(input < 10000)
			{
				return Math.Round(input/10,0)*10;
			}
			else
				if(input < 100000)
			{
				return Math.Round(input/100,0)*100;
			}
			else
			{
				return Math.Round(input/1000,0)*1000;
			}
		}

		/// <summary>
		/// Renders the graphics
		/// </summary>
		/// <param name="g">The destination</param>
		/// <param name="rect">The rectangle to be rendered</param>
		/// <param name="realAccurate">Are we doing a save etc?</param>
		private void Redraw(Graphics g, Rectangle rect, bool realAccurate)
		{
			if(realAccurate)
			{
				g.CompositingMode = CompositingMode.SourceOver;//We only want the alpha version of SourceCopy.
                g.CompositingQuality = CompositingQuality.HighQuality;//High quality, please
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;//Use the best quality algorithm
				g.SmoothingMode = SmoothingMode.HighQuality;//We want antialiasing
				g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
			}
			else
			{
				g.CompositingMode = CompositingMode.SourceOver;//We only want the alpha version of SourceCopy.
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;//No antialiasing
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;//Use the fastest algorithm designed for throughput
				g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;//focus on throughput, please
			}
			SolidBrush sb = new SolidBrush(this.BackColor);
			g.FillRectangle(sb,rect);
			sb.Dispose();

			g.DrawRectangle(SystemPens.ControlDark,base.ClientRectangle.X,base.ClientRectangle.Y,base.ClientRectangle.Width-1,base.ClientRectangle.Height-1);//Work out our border

			if(this.type == GraphType.Bar)
			{ 
				SizeF sf = g.MeasureString(this.Text,this.HeaderFont,base.ClientRectangle.Width-2);
				float x = base.Width/2 - sf.Width/2;//work out our header
				float y = 16;
				sb = new SolidBrush(this.HeaderColor);
				g.DrawString(this.Text,this.HeaderFont,sb,new RectangleF(x,y,sf.Width,sf.Height));//Draw the header
				sb.Dispose();

				int yAxisTop = (int)y+(int)sf.Height+8;//Work out the max height of the axes

				Pen p = new Pen(this.ForeColor,1);
				g.DrawLine(p,50,yAxisTop,50,base.Height-70);//Draw the Y axis
				g.DrawLine(p,50,base.Height-70,base.Width-30,base.Height-70);//Draw the X axis
				p.Dispose();

				sf = g.MeasureString(this.YAxisLabel,this.AxisLabelFont,(int)x-8);//Work out the Y axis label
				sb = new SolidBrush(this.YAxisColor);
				g.DrawString(this.YAxisLabel, this.AxisLabelFont,sb,new RectangleF(4,yAxisTop-sf.Height,sf.Width,sf.Height));//Draw the Y axis label
				sb.Dispose();
				
				double yMax = 0;

				int i;

				// The outer loop reruns the full maximum search once for each item; only the last
				// run matters, and an empty collection leaves yMax at 0.
				for(i=0;i < GraphItems.Count;i++)
				{
					yMax = GraphItems[i].Value;
					int k;

					for(k=0;k < GraphItems.Count;k++)//Work out our vertical axis by finding the largest bar
					{
						if(GraphItems[k].Value > yMax)
						{
							yMax = GraphItems[k].Value;
						}
					}
				}

				// With no items, or no value above zero, the chart stops after drawing the header,
				// axes and Y label, which also avoids dividing by yMax when the bar heights are
				// worked out.
				if(yMax == 0)
				{
					return;//We don't want to render an empty graph
				}

				decimal autoMax;

				autoMax = AutoRound(new decimal(yMax));

				string autoMaxStr = autoMax.ToString();

				sf = g.MeasureString(autoMaxStr,Font,42);

				sb = new SolidBrush(ForeColor);

				g.DrawString("0",Font,sb,new RectangleF(26,base.ClientRectangle.Height-72-sf.Height/2,sf.Width,sf.Height));//Draw our zero

				p = new Pen(ForeColor,1);
				g.DrawLine(p,50,base.ClientRectangle.Height-70,46,base.ClientRectangle.Height-70);//Draw the tick on the Y axis

				sf = g.MeasureString(autoMaxStr,Font,42);

				g.DrawString(autoMaxStr,Font,sb,new RectangleF(42-sf.Width,yAxisTop+4,sf.Width,sf.Height));//Draw the top of the vertical axis

				sb.Dispose();

				g.DrawLine(p,50,yAxisTop+4+sf.Height/2,46,yAxisTop+4+sf.Height/2);//Draw the tick on the Y axis

				HatchBrush hb = new HatchBrush(HatchStyle.DashedVertical,this.ForeColor,this.BackColor);

				p.Dispose();

				p = new Pen(hb,1);

				g.DrawLine(p,52,yAxisTop+4+sf.Height/2,base.Width-30,yAxisTop+4+sf.Height/2);//Draw the top grid line

				hb.Dispose();
				p.Dispose();

				float yTop = yAxisTop+4+sf.Height/2;
				float yBottom = base.ClientRectangle.Height-70;

				for(i=9;i>0;i--)//Draw the other grid lines
				{
					// Grid lines run from i = 9 at the bottom to i = 1 at the top; the label for
					// row i is yMax * (10 - i) / 10, so with yMax 50, i = 9 gives 5.
					autoMax = AutoRound(new decimal((yMax/10 * (10-i))));

					autoMaxStr = autoMax.ToString();

					sf = g.MeasureString(autoMaxStr,Font,42);
								
					sb = new SolidBrush(ForeColor);

					// Row spacing uses an integer division by 10 of the axis height before it is
					// multiplied by i, so the rows can drift slightly from the bars' own scale.
					g.DrawString(autoMaxStr,Font,sb,new RectangleF(42-sf.Width,yAxisTop+4+(base.ClientRectangle.Height-76-yAxisTop)/10*i,sf.Width,sf.Height));//Draw the top of the vertical axis

					p = new Pen(ForeColor,1);

					g.DrawLine(p,50,yAxisTop+4+(base.ClientRectangle.Height-76-yAxisTop)/10*i+(sf.Height/2),46,yAxisTop+4+(base.ClientRectangle.Height-76-yAxisTop)/10*i+(sf.Height/2));//Draw the tick on the Y axis

					p.Dispose();
						
					hb = new HatchBrush(HatchStyle.DashedVertical,this.ForeColor,this.BackColor);

					p = new Pen(hb,1);

					g.DrawLine(p,52,yAxisTop+4+(base.ClientRectangle.Height-76-yAxisTop)/10*i+(sf.Height/2),base.Width-30,yAxisTop+4+(base.ClientRectangle.Height-76-yAxisTop)/10*i+(sf.Height/2));//Draw the top grid line

					p.Dispose();

					hb.Dispose();
				}

				float barmax = base.Width-80;

				// Bar gaps shrink as items are added and grow with control width: 4 items at width
				// 320 give 40 / 2 = 20, and the gap never goes below 4. A single item gives 80.
				float barWidth = 40/(GraphItems.Count/ 2f);

				barWidth *= (base.Width/320f);

				if(barWidth < 4){barWidth = 4;}

				// Whatever width is left after the gaps is split evenly across the bars; Width 400
				// with 4 items of gap 25 leaves 320 - 125 = 195, so each bar is 48.75 wide.
				barmax -= (GraphItems.Count+1) * barWidth;

				float barDistance = barmax/GraphItems.Count;

				int itemc = 0;
				
				foreach(GraphItem gi in GraphItems)//We are building bars
				{
					// Height is negative and measured upward from the X axis, because yTop is
					// smaller than yBottom; the tallest bar reaches the top grid line.
					double height = gi.Value/yMax;

					height *= yTop - yBottom;

					bool transform = is3d;
					
					p = new Pen(gi.BarColor);

					g.DrawLine(p,((int)(50+barWidth+(barDistance+barWidth)*itemc)),base.Height-66,((int)(50+barWidth+(barDistance+barWidth)*itemc)),base.Height-70);
					g.DrawLine(p,((int)(50+barWidth+(barDistance+barWidth)*itemc))+((int)barDistance),base.Height-66,((int)(50+barWidth+(barDistance+barWidth)*itemc))+((int)barDistance),base.Height-70);

					// Bars less than one pixel tall are not filled or outlined, which also keeps
					// the Rectangle heights here from being zero.
					if(Math.Abs((decimal)height)>1)
					{
						// In 3D mode the face is 12 pixels narrower so the side panel drawn below
						// fits inside the bar's slot.
						Rectangle r = new Rectangle(((int)(50+barWidth+(barDistance+barWidth)*itemc)),(base.Height-70)+(int)height,(int)barDistance-(transform?12:0),(int)(-height));
						LinearGradientBrush lgb = new LinearGradientBrush(r,gi.GradientTop,gi.GradientBottom,90f,false);
						r.Intersect(rect);
						g.FillRectangle(lgb,r);
						lgb.Dispose();

						r = new Rectangle(((int)(50+barWidth+(barDistance+barWidth)*itemc)),(base.Height-70)+(int)height + (transform?1:0),(int)barDistance-(transform?12:0),(int)(-height+(transform?-1:0)));

						g.DrawRectangle(p,r);
					}
					if(transform)		
					{
						Rectangle rect3D = new Rectangle(((int)(50+barWidth+(barDistance+barWidth)*itemc)),(base.Height-70)+(int)height,(int)barDistance-12,(int)(-height));
						Rectangle rect3D2 = new Rectangle(((int)(50+barWidth+(barDistance+barWidth)*itemc)),(base.Height-70)+(int)height-8,(int)barDistance,(int)(-height+8));

						Rectangle rectTop = new Rectangle(((int)(50+barWidth+(barDistance+barWidth)*itemc)),rect3D.Y-8,(int)barDistance,8);
						Point p1 = new Point(rect3D.X,rect3D.Y);
						Point p2 = new Point(rect3D.X+12,rect3D.Y-8);
						Point p3 = new Point(rect3D.X+rect3D.Width+12,rect3D.Y-8);
						Point p4 = new Point(rect3D.X+rect3D.Width,rect3D.Y);
						LinearGradientBrush lgb = new LinearGradientBrush(rectTop,Color.FromArgb(100,gi.GradientTop),Color.FromArgb(100,gi.GradientBottom),90f,false);
						// The translucent gradient is laid over opaque white for the top face and
						// over black for the side face, so the top comes out lighter and the side
						// darker than the bar front.
						g.FillPolygon(System.Drawing.Brushes.White,new Point[]{p1,p2,p3,p4});
						g.FillPolygon(lgb,new Point[]{p1,p2,p3,p4});
						p1 = new Point(rect3D.X+rect3D.Width,rect3D.Y+rect3D.Height);
						p2 = new Point(rect3D.X+rect3D.Width,rect3D.Y);
						p3 = new Point(rect3D.X+rect3D.Width+12,rect3D.Y-8);
						p4 = new Point(rect3D.X+rect3D.Width+12,rect3D.Y+rect3D.Height);

						lgb.Dispose();

						lgb = new LinearGradientBrush(rect3D2,Color.FromArgb(150,gi.GradientTop),Color.FromArgb(150,gi.GradientBottom),90f,false);
						g.FillPolygon(System.Drawing.Brushes.Black,new Point[]{p1,p2,p3,p4});
						g.FillPolygon(lgb,new Point[]{p1,p2,p3,p4});
						g.DrawLine(p,rect3D.X,rect3D.Y,rect3D.X+12,rect3D.Y-8);
						g.DrawLine(p,rect3D.X+rect3D.Width,rect3D.Y,rect3D.X+rect3D.Width+12,rect3D.Y-8);
						g.DrawLine(p,rect3D.X+12,rect3D.Y-8,rect3D.X+rect3D.Width+12,rect3D.Y-8);
						g.DrawLine(p,rect3D.X+rect3D.Width+12,rect3D.Y-8,rect3D.X+rect3D.Width+12,rect3D.Y+rect3D.Height);

						lgb.Dispose();
					}
					p.Dispose();

					// Raising the value label by 8 in 3D mode clears the top face, which stands 8
					// pixels above the bar.
					height -= (transform?8:0);

					float w = barDistance+barWidth;

					SizeF szsf = g.MeasureString(gi.AxisLabel,this.Font,(int)w);//Work out the X axis label

					sb = new SolidBrush(gi.BarColor);

					g.DrawString(gi.AxisLabel,this.Font,sb,new RectangleF(50+((barWidth)/2)+((barDistance+barWidth)*itemc)+w/2-szsf.Width/2,base.Height-64,szsf.Width,szsf.Height));

					sb.Dispose();

					int labelCenter = base.Height-64+(int)szsf.Height/2;

					int labelw = base.Height-labelCenter;

					if(gi.ShowValueOnTop)
					{
						autoMax = AutoRound(new decimal(gi.Value));

						autoMaxStr = autoMax.ToString();

						szsf = g.MeasureString(autoMaxStr,Font,(int)w);
								
						sb = new SolidBrush(gi.BarColor);

						g.DrawString(autoMaxStr,Font,sb,new RectangleF(50+((barWidth)/2)+((barDistance+barWidth)*itemc)+w/2-szsf.Width/2,base.Height-64-28+(float)height,szsf.Width,szsf.Height));//Draw the label
					
						sb.Dispose();
					}

					// The X axis title is drawn once, during the middle item, so it is not drawn
					// when there are no bars.
					if(itemc == GraphItems.Count/2)
					{
						szsf = g.MeasureString(this.XAxisLabel,this.AxisLabelFont,base.ClientRectangle.Width-2);//Work out the X axis label

						float sw = base.Width/2 - szsf.Width/2;

						sb = new SolidBrush(this.XAxisColor);

						g.DrawString(this.XAxisLabel,this.AxisLabelFont,sb,new RectangleF(sw,labelCenter+labelw/2-szsf.Height/2,szsf.Width,szsf.Height));//Draw the X axis title

						sb.Dispose();
					}
					itemc++;
				}
			}else
			if(type == GraphType.Line)
			{
				sb = new SolidBrush(this.HeaderColor);
				SizeF sf = g.MeasureString(this.Text,this.HeaderFont,base.ClientRectangle.Width-2);

				float x = base.Width/2 - sf.Width/2;//work out our header
				float y = 16;

				g.DrawString(this.Text,this.HeaderFont,sb,new RectangleF(x,y,sf.Width,sf.Height));//Draw the header

				sb.Dispose();

				int yAxisTop = (int)y+(int)sf.Height+8;//Work out the max height of the axes

				sf=g.MeasureString(this.XAxisLabel,this.AxisLabelFont,base.Width-28,new StringFormat(StringFormatFlags.NoWrap));//Calculate the x axis label

				sb = new SolidBrush(this.XAxisColor);

				g.DrawString(this.XAxisLabel,this.AxisLabelFont,sb,new RectangleF(base.Width/2 - sf.Width/2,base.Height-15,sf.Width,sf.Height),new StringFormat(StringFormatFlags.NoWrap));//Draw the label

				sb.Dispose();

				sf=g.MeasureString(this.YAxisLabel,this.AxisLabelFont,16,new StringFormat(StringFormatFlags.DirectionVertical));

				sb = new SolidBrush(this.YAxisColor);

				g.DrawString(this.YAxisLabel,this.AxisLabelFont,sb,new RectangleF(0,(base.Height+yAxisTop)/2 - sf.Height/2,sf.Width,sf.Height),new StringFormat(StringFormatFlags.DirectionVertical));

				sb.Dispose();

				HatchBrush hb= new HatchBrush(HatchStyle.DashedVertical,Color.FromArgb(255,this.YAxisColor.R,this.YAxisColor.G,this.YAxisColor.B),this.BackColor);
				HatchBrush hb2= new HatchBrush(HatchStyle.DashedHorizontal,Color.FromArgb(255,this.XAxisColor.R,this.XAxisColor.G,this.XAxisColor.B),this.BackColor);

				Pen p = new Pen(hb,1);

				Pen p2 = new Pen(hb2,1);

				hb.Dispose();

				hb2.Dispose();

				g.DrawLine(p,45,(int)(base.Height - 40-0.1 * (base.Height - 46-yAxisTop)),base.Width - 8,(int)(base.Height - 40-0.1 * (base.Height - 46-yAxisTop)));
				g.DrawLine(p,45,(int)(base.Height - 40-0.2 * (base.Height - 46-yAxisTop)),base.Width - 8,(int)(base.Height - 40-0.2 * (base.Height - 46-yAxisTop)));
				g.DrawLine(p,45,(int)(base.Height - 40-0.3 * (base.Height - 46-yAxisTop)),base.Width - 8,(int)(base.Height - 40-0.3 * (base.Height - 46-yAxisTop)));
				g.DrawLine(p,45,(int)(base.Height - 40-0.4 * (base.Height - 46-yAxisTop)),base.Width - 8,(int)(base.Height - 40-0.4 * (base.Height - 46-yAxisTop)));
				g.DrawLine(p,45,(int)(base.Height - 40-0.5 * (base.Height - 46-yAxisTop)),base.Width - 8,(int)(base.Height - 40-0.5 * (base.Height - 46-yAxisTop)));
				g.DrawLine(p,45,(int)(base.Height - 40-0.6 * (base.Height - 46-yAxisTop)),base.Width - 8,(int)(base.Height - 40-0.6 * (base.Height - 46-yAxisTop)));
				g.DrawLine(p,45,(int)(base.Height - 40-0.7 * (base.Height - 46-yAxisTop)),base.Width - 8,(int)(base.Height - 40-0.7 * (base.Height - 46-yAxisTop)));
				g.DrawLine(p,45,(int)(base.Height - 40-0.8 * (base.Height - 46-yAxisTop)),base.Width - 8,(int)(base.Height - 40-0.8 * (base.Height - 46-yAxisTop)));
				g.DrawLine(p,45,(int)(base.Height - 40-0.9 * (base.Height - 46-yAxisTop)),base.Width - 8,(int)(base.Height - 40-0.9 * (base.Height - 46-yAxisTop)));
				g.DrawLine(p,45,(int)(base.Height - 40-1.0 * (base.Height - 46-yAxisTop)),base.Width - 8,(int)(base.Height - 40-1.0 * (base.Height - 46-yAxisTop)));

				g.DrawLine(p2,(int)(0.1 * (base.Width - 68) + 50),5+yAxisTop,(int)(0.1 * (base.Width - 68) + 50),base.Height - 35);
				g.DrawLine(p2,(int)(0.2 * (base.Width - 68) + 50),5+yAxisTop,(int)(0.2 * (base.Width - 68) + 50),base.Height - 35);
				g.DrawLine(p2,(int)(0.3 * (base.Width - 68) + 50),5+yAxisTop,(int)(0.3 * (base.Width - 68) + 50),base.Height - 35);
				g.DrawLine(p2,(int)(0.4 * (base.Width - 68) + 50),5+yAxisTop,(int)(0.4 * (base.Width - 68) + 50),base.Height - 35);
				g.DrawLine(p2,(int)(0.5 * (base.Width - 68) + 50),5+yAxisTop,(int)(0.5 * (base.Width - 68) + 50),base.Height - 35);
				g.DrawLine(p2,(int)(0.6 * (base.Width - 68) + 50),5+yAxisTop,(int)(0.6 * (base.Width - 68) + 50),base.Height - 35);
				g.DrawLine(p2,(int)(0.7 * (base.Width - 68) + 50),5+yAxisTop,(int)(0.7 * (base.Width - 68) + 50),base.Height - 35);
				g.DrawLine(p2,(int)(0.8 * (base.Width - 68) + 50),5+yAxisTop,(int)(0.8 * (base.Width - 68) + 50),base.Height - 35);
				g.DrawLine(p2,(int)(0.9 * (base.Width - 68) + 50),5+yAxisTop,(int)(0.9 * (base.Width - 68) + 50),base.Height - 35);
				g.DrawLine(p2,(int)(1 * (base.Width - 68) + 50),5+yAxisTop,(int)(1 * (base.Width - 68) + 50),base.Height - 35);

				p2.Dispose();

				p.Dispose();

				p = new Pen(this.ForeColor,1);

				g.DrawLine(p,46,base.Height - 40,base.Width - 8,base.Height - 40);//Draw our horizontal axis
				g.DrawLine(p,50,base.Height - 36,50,yAxisTop+5);//Draw our vertical axis

				p.Dispose();

				double fautoMax;

				fautoMax = AutoRound(0 * (maxX - minX) + minX);

				sb = new SolidBrush(this.ForeColor);

				g.DrawString(fautoMax.ToString(),Font,sb,(float)(0 * (base.Width - 68) + 50)-7,base.Height - 35);

				fautoMax = AutoRound(0.1 * (maxX - minX) + minX);

				g.DrawString(fautoMax.ToString(),Font,sb,(float)(0.1 * (base.Width - 68) + 50)-7,base.Height - 35);
				fautoMax = AutoRound(0.2 * (maxX - minX) + minX);

				g.DrawString(fautoMax.ToString(),Font,sb,(float)(0.2 * (base.Width - 68) + 50)-7,base.Height - 35);
				fautoMax = AutoRound(0.3 * (maxX - minX) + minX);

				g.DrawString(fautoMax.ToString(),Font,sb,(float)(0.3 * (base.Width - 68) + 50)-7,base.Height - 35);
				fautoMax = AutoRound(0.4 * (maxX - minX) + minX);

				g.DrawString(fautoMax.ToString(),Font,sb,(float)(0.4 * (base.Width - 68) + 50)-7,base.Height - 35);
				fautoMax = AutoRound(0.5 * (maxX - minX) + minX);

				g.DrawString(fautoMax.ToString(),Font,sb,(float)(0.5 * (base.Width - 68) + 50)-7,base.Height - 35);
				fautoMax = AutoRound(0.6 * (maxX - minX) + minX);

				g.DrawString(fautoMax.ToString(),Font,sb,(float)(0.6 * (base.Width - 68) + 50)-7,base.Height - 35);
				fautoMax = AutoRound(0.7 * (maxX - minX) + minX);

				g.DrawString(fautoMax.ToString(),Font,sb,(float)(0.7 * (base.Width - 68) + 50)-7,base.Height - 35);
				fautoMax = AutoRound(0.8 * (maxX - minX) + minX);

				g.DrawString(fautoMax.ToString(),Font,sb,(float)(0.8 * (base.Width - 68) + 50)-7,base.Height - 35);
				fautoMax = AutoRound(0.9 * (maxX - minX) + minX);

				g.DrawString(fautoMax.ToString(),Font,sb,(float)(0.9 * (base.Width - 68) + 50)-7,base.Height - 35);
				fautoMax = AutoRound(1 * (maxX - minX) + minX);

				g.DrawString(fautoMax.ToString(),Font,sb,(float)(1 * (base.Width - 68) + 50)-7,base.Height - 35);

				fautoMax = AutoRound(0 * (maxY - minY) + minY);

				g.DrawString(fautoMax.ToString(),Font,sb,14,(float)(base.Height - 46 - 0 * (base.Height - 46-yAxisTop)));
				fautoMax = AutoRound(0.1 * (maxY - minY) + minY);

				g.DrawString(fautoMax.ToString(),Font,sb,14,(float)(base.Height - 46 - 0.1 * (base.Height - 46-yAxisTop)));
				fautoMax = AutoRound(0.2 * (maxY - minY) + minY);

				g.DrawString(fautoMax.ToString(),Font,sb,14,(float)(base.Height - 46 - 0.2 * (base.Height - 46-yAxisTop)));
				fautoMax = AutoRound(0.3 * (maxY - minY) + minY);

				g.DrawString(fautoMax.ToString(),Font,sb,14,(float)(base.Height - 46 - 0.3 * (base.Height - 46-yAxisTop)));
				fautoMax = AutoRound(0.4 * (maxY - minY) + minY);

				g.DrawString(fautoMax.ToString(),Font,sb,14,(float)(base.Height - 46 - 0.4 * (base.Height - 46-yAxisTop)));
				fautoMax = AutoRound(0.5 * (maxY - minY) + minY);

				g.DrawString(fautoMax.ToString(),Font,sb,14,(float)(base.Height - 46 - 0.5 * (base.Height - 46-yAxisTop)));
				fautoMax = AutoRound(0.6 * (maxY - minY) + minY);

				g.DrawString(fautoMax.ToString(),Font,sb,14,(float)(base.Height - 46 - 0.6 * (base.Height - 46-yAxisTop)));
				fautoMax = AutoRound(0.7 * (maxY - minY) + minY);

				g.DrawString(fautoMax.ToString(),Font,sb,14,(float)(base.Height - 46 - 0.7 * (base.Height - 46-yAxisTop)));
				fautoMax = AutoRound(0.8 * (maxY - minY) + minY);

				g.DrawString(fautoMax.ToString(),Font,sb,14,(float)(base.Height - 46 - 0.8 * (base.Height - 46-yAxisTop)));
				fautoMax = AutoRound(0.9 * (maxY - minY) + minY);

				g.DrawString(fautoMax.ToString(),Font,sb,14,(float)(base.Height - 46 - 0.9 * (base.Height - 46-yAxisTop)));
				fautoMax = AutoRound(1 * (maxY - minY) + minY);

				g.DrawString(fautoMax.ToString(),Font,sb,14,(float)(base.Height - 46 - 1 * (base.Height - 46-yAxisTop)));

				sb.Dispose();

				Point previous = new Point();
				Point newPoint = new Point();

				foreach(GraphItem point in GraphItems)
				{
					// Maps a data X into the plot width (Width - 68, starting 50 pixels from the
					// left); for example minX 0, maxX 10, Width 368 puts X = 5 at 50 + 150 = 200.
					// Each term is truncated to int on its own, so a result can be one pixel off,
					// and maxX equal to minX divides by zero.
					newPoint.X = (int)((point.X / (maxX - minX)) * (base.Width - 68));
					newPoint.X -= (int)((minX / (maxX - minX)) * (base.Width - 68));
					newPoint.X += 50;

					// Data Y is mapped the same way into the height between the axis top and
					// Height - 46, then flipped because screen Y grows downwards, with the X axis
					// drawn at Height - 40.
					newPoint.Y = (int)((point.Y / (maxY - minY)) * (base.Height - 46-yAxisTop));
					newPoint.Y -= (int)((minY / (maxY - minY)) * (base.Height - 46-yAxisTop));
					newPoint.Y = base.Height - 40 - newPoint.Y;

					// Points that fall left of the axis or below the X axis are not drawn, but
					// previous is still updated, so the next visible point still joins to the
					// hidden one.
					if(newPoint.X >= 40 && newPoint.Y <= base.Height-40)
					{
						p = new Pen(this.LineColor);

						// The first point has no earlier one to join to, so a one-pixel stub marks
						// it. previous starts empty; a point that maps exactly onto (0,0) also
						// counts as empty.
						if(!previous.IsEmpty)
						{
							g.DrawLine(p,newPoint.X,newPoint.Y,previous.X,previous.Y);
						}
						else
						{
							g.DrawLine(p,newPoint.X,newPoint.Y,newPoint.X+1,newPoint.Y);
						}
						p.Dispose();
					}

					previous = newPoint;
				}

				// This joins only the first and last points in the collection rather than fitting
				// all of them, and it needs at least three points. Only the start point is checked
				// against the plot bounds.
				if(lobf && graphItems.Count > 2)
				{
					GraphItem lb = graphItems[0];
					GraphItem le = graphItems[graphItems.Count-1];

					newPoint.X = (int)((le.X / (maxX - minX)) * (base.Width - 68));
					newPoint.X -= (int)((minX / (maxX - minX)) * (base.Width - 68));
					newPoint.X += 50;

					newPoint.Y = (int)((le.Y / (maxY - minY)) * (base.Height - 46-yAxisTop));
					newPoint.Y -= (int)((minY / (maxY - minY)) * (base.Height - 46-yAxisTop));
					newPoint.Y = base.Height - 40 - newPoint.Y;

					Point startPt = new Point();

					startPt.X = (int)((lb.X / (maxX - minX)) * (base.Width - 68));
					startPt.X -= (int)((minX / (maxX - minX)) * (base.Width - 68));
					startPt.X += 50;

					startPt.Y = (int)((lb.Y / (maxY - minY)) * (base.Height - 46-yAxisTop));
					startPt.Y -= (int)((minY / (maxY - minY)) * (base.Height - 46-yAxisTop));
					startPt.Y = base.Height - 40 - startPt.Y;

					if(startPt.X >= 40 && startPt.Y <= base.Height-40)
					{
						p = new Pen(this.LOBFColor);

						g.DrawLine(p,startPt.X,startPt.Y,newPoint.X,newPoint.Y);
						p.Dispose();
					}
				}
			}else
			{
				// Drawing is clipped to the requested rectangle here so the pie passes do not
				// paint outside it.
				g.SetClip(rect,CombineMode.Replace);
				SizeF sf = g.MeasureString(this.Text,this.HeaderFont,base.ClientRectangle.Width-2);
				float x = base.Width/2 - sf.Width/2;//work out our header
				float y = 16;
				sb = new SolidBrush(this.HeaderColor);
				g.DrawString(this.Text,this.HeaderFont,sb,new RectangleF(x,y,sf.Width,sf.Height));//Draw the header
				sb.Dispose();

				int yStart = (int)y+(int)sf.Height+8;

				sb = new SolidBrush(Color.FromArgb(70,0,0,0));
				
				// A translucent black ellipse a few pixels larger than the pie is filled first so
				// it shows around the edges as a shadow.
				g.FillEllipse(sb,8,yStart,base.ClientRectangle.Width-15,base.ClientRectangle.Height-7-yStart);
				sb.Dispose();

				int curPos = 0;

				Pen p = new Pen(Color.FromArgb(127,0,0,0));

				foreach(GraphItem gi in graphItems)
				{
					sb = new SolidBrush(gi.BarColor);

					// Slice angles are the item Values cast to int, so fractional degrees are
					// dropped and the start of each slice is the running total of those truncated
					// values; a set of Values that add up to more or less than 360 overlaps or
					// leaves a gap.
					g.FillPie(sb,8,yStart,base.ClientRectangle.Width-17,base.ClientRectangle.Height-9-yStart,curPos,(int)gi.Value);
					sb.Dispose();

					g.DrawPie(p,8,yStart,base.ClientRectangle.Width-17,base.ClientRectangle.Height-9-yStart,curPos,(int)gi.Value);

					curPos += (int)gi.Value;
				}

				curPos = 0;

				foreach(GraphItem gi in graphItems)
				{
					LinearGradientBrush lgb = new LinearGradientBrush(new PointF(8,yStart),new PointF(base.ClientRectangle.Width-16,base.ClientRectangle.Height-yStart-8),gi.GradientTop,gi.GradientBottom);

					// The second pass draws the same slices over the first with a gradient in a
					// slightly shorter ellipse (16 instead of 9 pixels off the height), so the
					// solid BarColor from the first pass is left visible as a rim along the
					// bottom.
					g.FillPie(lgb,8,yStart,base.ClientRectangle.Width-17,base.ClientRectangle.Height-16-yStart,curPos,(int)gi.Value);
					lgb.Dispose();

					g.DrawPie(p,8,yStart,base.ClientRectangle.Width-17,base.ClientRectangle.Height-16-yStart,curPos,(int)gi.Value);

					curPos += (int)gi.Value;
				}

				p.Dispose();

				curPos = 0;

				foreach(GraphItem gi in graphItems)
				{
					double rY = ((base.Height-16-yStart)/2d);
					double rX = ((base.Width-17)/2d);

					double rY2 = rY + yStart;
					double rX2 = rX + 8;

					// The label anchor is placed halfway between the ellipse centre and a point
					// beyond the rim along the slice's mid-angle.
					double y4 = rY2 + ((rY/rX+1)/2) * rY * Math.Sin((curPos+gi.Value/2)*Math.PI/180)*rX/rY;
					double x4 = rX2 + ((rY/rX+1)/2) * rY * Math.Cos((curPos+gi.Value/2)*Math.PI/180)*rX/rY;

					sb = new SolidBrush(this.ForeColor);
					// Each slice's Value is read as degrees, so Value/3.6 turns it into a
					// percentage of a full circle; 90 degrees shows as 25%, whatever the other
					// items add up to.
					g.DrawString(gi.AxisLabel+": "+AutoRound(gi.Value/3.6)+"%",this.Font,sb,new RectangleF((float)((x4+rX2)/2),(float)((y4+rY2)/2),base.Width/2,base.Height/2));

					sb.Dispose();

					curPos += (int)gi.Value;
				}
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint (pe);

			// Redraw is given the clip rectangle, but the layout still uses the whole control
			// size, so the clip only limits the background fill and, for pies, the drawing.
			Redraw(pe.Graphics,pe.ClipRectangle,false);
		}

		/// <summary>
		/// Something's changed, so we should refresh the graph
		/// </summary>
		/// <param name="sender">Who fired the event?</param>
		/// <param name="e">Some general arguments</param>
		private void graphItems_Changed(object sender, EventArgs e)
		{
			Refresh();
		}
	}
}
