/*
 * A control that paints a Bitmap itself, either stretched to the client area or drawn at its own
 * size from the top-left corner. The image can be set directly or picked from an ImageList by
 * index, and setting Image or AutoStretch repaints at once. OnPaint redraws only the clip
 * rectangle and maps it to the matching region of the source bitmap, so a partial repaint reads
 * just the pixels it needs.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Cylerio.NETXP.Controls
{
	[ToolboxBitmap(typeof(XPictureBox), "XPictureBox.bmp")]
	public sealed class XPictureBox : Control
	{
		/// <summary>
		/// Defaults to true. Stretching applies only when the image size differs from the client
		/// size.
		/// </summary>
		private bool autoStretch = true;
		
		[Category("Behavior")]
		[Description("Stretch image.")]
		public bool AutoStretch
		{
			get
			{
				return autoStretch;
			}
			set
			{
				autoStretch = value;
				Refresh();
			}
		}
				
		private System.Drawing.Bitmap image;
		[Category("Appearance")]
		[Description("Change the image.")]
		public System.Drawing.Bitmap Image
		{
			get
			{
				return image;
			}
			set
			{
				image = value;
				Refresh();
			}
		}


		private ImageList il;
		[Category("Appearance")]
		[Description("Image list for the image.")]
		public ImageList ImageList 
		{ 
			get { return il; }
			// Setting the list alone changes nothing on screen; an image is loaded from it only
			// when ImageIndex is set afterwards.
			set { il = value; }
		}

		private int index;
		[Category("Appearance")]
		[Description("Image index of the image.")]
		[DefaultValue(-1)]
		[Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter("System.Windows.Forms.ImageIndexConverter")]
		public int ImageIndex
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
				// The index is stored whatever its value. The image is swapped only for a value
				// above -1 with a list present, so -1 leaves the current image in place, and the
				// list entry is cast to Bitmap.
				if(value > -1 && il != null) 
				{
					this.Image = (System.Drawing.Bitmap) il.Images[value];
				}
			}
		}

		public XPictureBox()
		{
			// allow for double buffering and transparent background capability
			SetStyle(ControlStyles.DoubleBuffer, true);
			// ResizeRedraw repaints the whole control on resize, which the stretched drawing needs
			// because its scale depends on the client size.
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			if(image!=null) 
			{
				if(autoStretch) 
				{
					if(image.Width != ClientRectangle.Width || image.Height != ClientRectangle.Height) 
					{
						pe.Graphics.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.None;
						pe.Graphics.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.Low;
						pe.Graphics.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
						pe.Graphics.CompositingMode=System.Drawing.Drawing2D.CompositingMode.SourceOver;
						Rectangle r = new Rectangle(0,0,image.Width, image.Height);
						// A 200x100 image in a 100x50 client gives scales of 2.0, so clip rectangle
						// (10,10,20,20) reads source (20,20,40,40). A zero client width or height
						// makes these infinite.
						double scaleX = (double) image.Width / ClientRectangle.Width;
						double scaleY = (double) image.Height / ClientRectangle.Height;
						r.X = (int) ( pe.ClipRectangle.X * scaleX );
						r.Y = (int)( pe.ClipRectangle.Y * scaleY );
						r.Width = (int) ( pe.ClipRectangle.Width * scaleX );
						r.Height = (int) ( pe.ClipRectangle.Height * scaleY );
						pe.Graphics.DrawImage(image, pe.ClipRectangle, r, GraphicsUnit.Pixel);
						return;
					}
				}
				// This unscaled path is also taken when the image already matches the client size.
				// The clip rectangle is copied 1:1 from the same coordinates in the bitmap, so a
				// larger image is cropped at the right and bottom, and a smaller one covers only
				// its own area.
				pe.Graphics.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.None;
				pe.Graphics.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
				pe.Graphics.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
				pe.Graphics.CompositingMode=System.Drawing.Drawing2D.CompositingMode.SourceOver;
				pe.Graphics.DrawImage( image, pe.ClipRectangle, pe.ClipRectangle.X, pe.ClipRectangle.Y, pe.ClipRectangle.Width, pe.ClipRectangle.Height, GraphicsUnit.Pixel, null, null, IntPtr.Zero );
			}
		}
	}
}
