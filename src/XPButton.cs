/*
 * A Button that paints itself through the visual-styles theme API when it can, and otherwise draws
 * its own flat look. The mouse and focus overrides record a drawing mode and a focus flag, then
 * invalidate, and OnPaint reads those two fields to choose what to draw. On a compatible system
 * with theming active, OnPaint opens a theme handle lazily and draws background and text through a
 * device context. WndProc closes that handle on a theme change so the next paint reopens it.
 * Without a handle, the Flat and Popup styles get custom GDI+ drawing and other styles fall back
 * to the base painter. Any image is drawn last, in a square at the left.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using Cylerio.NETXP.Wrappers;

namespace Cylerio.NETXP.Controls
{
	[ToolboxBitmap(typeof(XPButton), "XPButton.bmp")]
	public class XPButton : Button, IDisposable
	{
		/// <summary>
		/// To tell whether the OS is compatible with XP button themes.
		/// </summary>
		private bool IsCompatibleOS;

		/// <summary>
		/// To tell whether or not the button can be mistaken for a toolbar button
		/// </summary>
		public bool IsToolbarBtn
		{
			// Only the non-themed flat painting reads this. When true, the normal state gets a
			// plain BackColor fill with no border, and hover and pressed fill the whole client
			// area with BackColor instead of drawing a Highlight outline.
			get
			{
				return toolbarBtn;
			}
			set
			{
				toolbarBtn = value;
			}
		}

		/// <summary>
		/// Despite its name, this tracks keyboard focus: OnGotFocus sets it and OnLostFocus clears
		/// it, both only while Enabled. Painting uses it for the extra theme state, the Highlight
		/// border and the thicker hover and pressed outline.
		/// </summary>
		private bool isDefault = false;
		private bool toolbarBtn = false;

		/// <summary>
		/// Pointer state the painter draws. The mouse overrides set it, and OnEnabledChanged resets
		/// it to Normal.
		/// </summary>
		private enum DrawingModes : int
		{
			Normal = 0,
			Hover,
			Pressed
		}
		private DrawingModes drawingMode = DrawingModes.Normal;
		/// <summary>
		/// Theme handle opened lazily in OnPaint. While it is zero, painting takes the GDI+ path;
		/// WndProc and Dispose close it.
		/// </summary>
		private IntPtr hTheme = IntPtr.Zero;

		#region Windows Form Designer Generated Code
		private System.ComponentModel.Container components = null;

		public XPButton()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// allow for double buffering and opaque painting
			SetStyle(ControlStyles.DoubleBuffer, true);
			// Opaque stops WinForms from erasing the background before painting, so OnPaint is
			// responsible for the whole face of the button.
			SetStyle(ControlStyles.Opaque, true);

			// check to see if we are running the XP OS
			System.PlatformID oid = Environment.OSVersion.Platform;
			Version version = Environment.OSVersion.Version;
			Version targetVersion = new Version("5.1.2600.0");
			// Themed drawing is tried only on the NT platform at version 5.1.2600.0 or later.
			// Version compares major, minor, build and revision in that order, so 6.0 passes and
			// 5.1.2599 fails.
			IsCompatibleOS = (version >= targetVersion) && (oid == System.PlatformID.Win32NT);
		}

		/// <summary>
		/// Converts a ContentAlignment member to a StringFormat object.
		/// </summary>
		/// <param name="alignment">A ContentAlignment member.</param>
		/// <returns>A StringFormat object.</returns>
		internal static StringFormat StringFormatAlignment(ContentAlignment alignment)
		{
			// Builds a new StringFormat that the caller owns. Each named ContentAlignment value
			// maps its horizontal part to Alignment and its vertical part to LineAlignment, with
			// Near meaning left or top and Far meaning right or bottom.
			StringFormat stringFormat = new StringFormat();

			switch (alignment)
			{
				case ContentAlignment.BottomCenter:
					stringFormat.Alignment = StringAlignment.Center;
					stringFormat.LineAlignment = StringAlignment.Far;
					break;
				case ContentAlignment.BottomLeft:
					stringFormat.Alignment = StringAlignment.Near;
					stringFormat.LineAlignment = StringAlignment.Far;
					break;
				case ContentAlignment.BottomRight:
					stringFormat.Alignment = StringAlignment.Far;
					stringFormat.LineAlignment = StringAlignment.Far;
					break;
				case ContentAlignment.MiddleCenter:
					stringFormat.Alignment = StringAlignment.Center;
					stringFormat.LineAlignment = StringAlignment.Center;
					break;
				case ContentAlignment.MiddleLeft:
					stringFormat.Alignment = StringAlignment.Near;
					stringFormat.LineAlignment = StringAlignment.Center;
					break;
				case ContentAlignment.MiddleRight:
					stringFormat.Alignment = StringAlignment.Far;
					stringFormat.LineAlignment = StringAlignment.Center;
					break;
				case ContentAlignment.TopCenter:
					stringFormat.Alignment = StringAlignment.Center;
					stringFormat.LineAlignment = StringAlignment.Near;
					break;
				case ContentAlignment.TopLeft:
					stringFormat.Alignment = StringAlignment.Near;
					stringFormat.LineAlignment = StringAlignment.Near;
					break;
				case ContentAlignment.TopRight:
					stringFormat.Alignment = StringAlignment.Far;
					stringFormat.LineAlignment = StringAlignment.Near;
					break;
				// Any value outside the nine named members is centered both ways.
				default:
					stringFormat.Alignment = StringAlignment.Center;
					stringFormat.LineAlignment = StringAlignment.Center;
					break;
			}

			return stringFormat;
		}

		protected override void OnChangeUICues(UICuesEventArgs e)
		{
			base.OnChangeUICues (e);
			// Refresh repaints at once, so the hotkey underline follows the new keyboard-cue
			// state, which ShowCues reads on each paint.
			Refresh ();
		}

		/// <summary>
		/// Converts a ContentAlignment member to a FormatValues value.
		/// </summary>
		/// <param name="alignment">A ContentAlignment member.</param>
		/// <returns>A FormatValues value.</returns>
		internal static FormatValues FormatValueAlignment(ContentAlignment alignment)
		{
			// Returns draw-text flags for DrawXpButtonText. SingleLine is always present, and
			// TopLeft adds no placement flag beyond it.
			switch (alignment)
			{
				case ContentAlignment.BottomCenter:
					return (FormatValues.SingleLine | FormatValues.Bottom | FormatValues.Center);
				case ContentAlignment.BottomLeft:
					return (FormatValues.SingleLine | FormatValues.Bottom);
				case ContentAlignment.BottomRight:
					return (FormatValues.SingleLine | FormatValues.Bottom | FormatValues.Right);
				case ContentAlignment.MiddleLeft:
					return (FormatValues.SingleLine | FormatValues.VerticalCenter);
				case ContentAlignment.MiddleRight:
					return (FormatValues.SingleLine | FormatValues.Right | FormatValues.VerticalCenter);
				case ContentAlignment.TopCenter:
					return (FormatValues.SingleLine | FormatValues.Center);
				case ContentAlignment.TopLeft:
					return FormatValues.SingleLine;
				case ContentAlignment.TopRight:
					return (FormatValues.SingleLine | FormatValues.Right);
				// MiddleCenter is not listed, so it lands here and gets centering on both axes.
				default:
					return (FormatValues.SingleLine | FormatValues.VerticalCenter | FormatValues.Center);
			}
		}

		/// <summary>
		/// This and the inherited Dispose both end in the Dispose(bool) override below, which
		/// releases the theme handle.
		/// </summary>
		public new void Dispose()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Releases the handle that OnPaint opened. A zero handle means none was opened, or
				// WndProc has already closed it.
				if (hTheme!=IntPtr.Zero) Win32.CloseThemeData (hTheme);
				if (components != null)	components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// ImageAlign MiddleLeft and FlatStyle Flat are the starting values, so a new button takes
		/// the custom flat painting whenever no theme handle is open.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		}
		#endregion

		protected override void OnMouseEnter(EventArgs e)
		{
			// Indicates that the mouse is in the window
			base.OnMouseEnter(e);
			// The mode changes only while Enabled, so a disabled button keeps the Normal mode that
			// OnEnabledChanged set. Invalidate runs either way.
			if (Enabled) drawingMode = DrawingModes.Hover;
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			// Indicates that the mouse is outside the window
			base.OnMouseLeave(e); 
			if (Enabled) drawingMode = DrawingModes.Normal;
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Indicates that a mouse button is pressed in the window
			base.OnMouseDown (e);
			if (Enabled) drawingMode = DrawingModes.Pressed;
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Indicates that a mouse button is released in the window
			base.OnMouseUp (e);
			// A release goes back to Hover rather than Normal; OnMouseLeave is what later moves it
			// to Normal.
			if (Enabled) drawingMode = DrawingModes.Hover;
			Invalidate();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			// Indicates that the button gets focus
			base.OnGotFocus (e);
			if (Enabled) isDefault=true;
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			// Indicates that the button loses focus
			base.OnLostFocus (e);
			if (Enabled) isDefault=false;
			Invalidate();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged (e);
			// Resetting here clears any Hover or Pressed mode left from before the change, because
			// the mouse overrides stop updating the mode while the button is disabled.
			drawingMode=DrawingModes.Normal;
			Refresh();
		}

		internal bool ShowCues
		{
			get
			{
				// Queries the window's UI state on each read, so it relies on Handle, which
				// creates the window if it does not exist yet.
				int uiState = Win32.SendMessage(this.Handle, Win32.WM_QUERYUISTATE, 0, 0);
				// UISF_HIDEACCEL
				if ( (uiState & 0x2) != 0)
					return false;
				return true;
			}
		}
		/// <summary>
		/// Draws a XP themed button using the Themes API.
		/// </summary>
		/// <param name="hDC">Device context Handle</param>
		/// <param name="bounds">Rectangle that defines the bounds of the button</param>
		protected virtual void DrawXpButton(IntPtr hDC, Rectangle bounds) 
		{
			// Draw Parent's Background
			Win32.RECT _bounds = new Win32.RECT();
			// The theme calls take a Win32 RECT, so the managed Rectangle is copied into one.
			_bounds.Set(bounds);

			// Drawing the parent's background first lets the parent show through any transparent
			// edges of the themed image, since Opaque suppresses the usual erase.
			Win32.DrawThemeParentBackground(Handle, hDC, ref _bounds);

			// Get what drawing mode we are meant to draw, since it uses a state based interface.
			if(!Enabled)
			{
				// A disabled button draws only its state-4 image and returns, so the focus flag
				// and mouse mode are ignored.
				Win32.DrawThemeBackground(hTheme, hDC, 1, 4, ref _bounds, ref _bounds);
				return;
			}
			if(isDefault)
			{
				// While focused, state 5 is drawn first. Hover and pressed draw over it, and the
				// default case skips state 1 so the state-5 image remains.
				Win32.DrawThemeBackground(hTheme, hDC, 1, 5, ref _bounds, ref _bounds);
			}

			switch(drawingMode)
			{
				case DrawingModes.Hover:
					Win32.DrawThemeBackground(hTheme, hDC, 1, 2, ref _bounds, ref _bounds);
					break;
				case DrawingModes.Pressed:
					Win32.DrawThemeBackground(hTheme, hDC, 1, 3, ref _bounds, ref _bounds);
					break;
				default:
					if(!isDefault) Win32.DrawThemeBackground(hTheme, hDC, 1, 1, ref _bounds, ref _bounds);
					break;
			}
		}

		protected virtual void DrawXpButtonText(IntPtr hDC, Rectangle bounds) 
		{
			// Drawing the text is a with in-place selection object, thus does not use the theme API!
			IntPtr hFont = Font.ToHfont();
			// ToHfont creates a GDI font that this method owns. It is selected into the device
			// context here, and at the end the previous font is selected back before DeleteObject,
			// because a font should not be deleted while it is still selected.
			IntPtr hOld = Win32.SelectObject(hDC, hFont);

			// add 5 extra pixel padding
			bounds.Inflate(-5, -5);

			// if image exists, shift the text over so it doesn't overlap
			if(Image != null) 
			{
				// Inflate(-5, -5) above trimmed 5 pixels from each side, so 100x30 becomes 90x20
				// at (5, 5). An image's width is then taken from the left: a 16-pixel image leaves
				// 74 pixels starting at x 21.
				bounds.X += Image.Width;
				bounds.Width -= Image.Width;
			}

			// fill text
			Win32.RECT textrect = new Win32.RECT();
			textrect.Set(bounds);

			FormatValues textflags = FormatValueAlignment(this.TextAlign);
			// WordEllipses is added to the alignment flags, so text that overflows is shortened
			// with an ellipsis.
			textflags |= FormatValues.WordEllipses;

			string text=Text;
			if (!ShowCues)
			{
				// When cues are hidden, prefix processing is turned off and every ampersand is
				// stripped, so "&Save" draws as "Save".
				textflags |= FormatValues.NoPrefix;
				text=Text.Replace("&", "");
			}

			if(Enabled) 
			{
				// Enabled text uses theme state 1 and disabled text uses state 4, matching the
				// background states that DrawXpButton picks.
				Win32.DrawThemeText(
					hTheme, 
					hDC, 
					1, 
					1, 
					text, 
					-1, 
					(uint) textflags, 
					0, 
					ref textrect);
			}
			else 
			{
				Win32.DrawThemeText(
					hTheme, 
					hDC, 
					1, 
					4, 
					text, 
					-1, 
					(uint) textflags, 
					0, 
					ref textrect);
			}

			// set old font
			Win32.SelectObject(hDC, hOld);
			Win32.DeleteObject(hFont);
		}

		/// <summary>
		/// Default window procedure for theme button, the protected virtual default procedure for all other windows in .NET
		/// </summary>	
		protected override void WndProc(ref Message m)
		{
			// base procedure call
			base.WndProc(ref m);

			// code based on XPTheme.net
			if(m.Msg==Win32.WM_THEMECHANGED) 
			{
				// Closing and zeroing the handle on a theme change makes the next OnPaint open a
				// handle for the new theme, or fall back to GDI+ drawing if theming is now off.
				if(hTheme!=IntPtr.Zero)
				{
					Win32.CloseThemeData (hTheme);
					hTheme = IntPtr.Zero;
				}
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			// Speed-oriented settings for the GDI+ drawing and the image scaling below.
			pe.Graphics.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
			pe.Graphics.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			pe.Graphics.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
			pe.Graphics.CompositingMode=System.Drawing.Drawing2D.CompositingMode.SourceOver;

			// The handle is opened once and then reused across paints. IsThemeActive must report
			// 1, so with theming off hTheme stays zero and the GDI+ path runs.
			if(IsCompatibleOS)
				// check for OS Theme implementation
				if(Win32.IsThemeActive() == 1 && hTheme == IntPtr.Zero) 
					// load a new theme if not already loaded
					hTheme = Win32.OpenThemeData (Handle, "Button");

			if(hTheme != IntPtr.Zero) 
			{
				// get a hDC to draw with
				Graphics g = pe.Graphics;
				Rectangle rec = this.ClientRectangle;
				// GetHdc locks the Graphics for raw GDI calls. ReleaseHdc must come before the
				// image is drawn through pe.Graphics at the end of this method.
				IntPtr hDC = g.GetHdc();

				// draw theme
				DrawXpButton(hDC, rec);
				DrawXpButtonText(hDC, rec);

				// clean up
				g.ReleaseHdc (hDC);
			}
			else 
			{
				// Only Flat and Popup get custom drawing. Other styles return right after the base
				// painter and so skip the image block at the end.
				if( this.FlatStyle == FlatStyle.Flat || this.FlatStyle==FlatStyle.Popup ) 
				{
					Rectangle bounds;
					bounds = new Rectangle( 6, this.Height/2-(this.Height-7)/2+1, this.Height-7, this.Height-7 );

					switch(drawingMode) 
					{
						case DrawingModes.Normal:
							if( !this.toolbarBtn ) 
							{
								Color back = this.BackColor;
								// The blend is 70% BackColor and 30% ControlLightLight per
								// channel, truncated. A red of 200 with 255 gives 140 + 76.5 =
								// 216.5, which is stored as 216.
								Color light = System.Drawing.SystemColors.ControlLightLight;

								// Blend colors
								Color blend = Color.FromArgb((int)(back.R*0.7+light.R*0.3), (int)(back.G*0.7+light.G*0.3), (int)(back.B*0.7+light.B*0.3));

								SolidBrush _sb = new SolidBrush(blend);
								pe.Graphics.FillRectangle(_sb, pe.ClipRectangle);
								_sb.Dispose();

								// A focused button gets a Highlight border and others get a
								// ControlDark one. Both are one pixel short on the right and
								// bottom, so the whole line lies inside the client area.
								if (this.isDefault) 
								{
									pe.Graphics.DrawRectangle(System.Drawing.SystemPens.Highlight, this.ClientRectangle.X, this.ClientRectangle.Y, this.ClientRectangle.Width-1, this.ClientRectangle.Height-1);
								} 
								else 
								{
									pe.Graphics.DrawRectangle(System.Drawing.SystemPens.ControlDark, this.ClientRectangle.X, this.ClientRectangle.Y, this.ClientRectangle.Width-1, this.ClientRectangle.Height-1);
								}
							} 
							else 
							{
								SolidBrush _sb = new SolidBrush(this.BackColor);
								pe.Graphics.FillRectangle(_sb, pe.ClipRectangle);
								_sb.Dispose();
							}
							// Text is measured within the client width less 10, then centered,
							// with 8 added to X when an image is set. A 100-pixel-wide button with
							// 40-pixel text and an image gives X = 50 - 20 + 8 = 38.
							SizeF Sw = pe.Graphics.MeasureString(this.Text, this.Font, this.ClientRectangle.Width - 10, StringFormat.GenericDefault);
							float X = this.Width/2f-Sw.Width/2f + ((this.Image != null) ? 8 : 0);
							float Y = this.Height/2f-Sw.Height/2f;
							if(this.Enabled) 
							{
								System.Drawing.StringFormat Sf = new System.Drawing.StringFormat(System.Drawing.StringFormat.GenericDefault);
								Sf.Trimming=System.Drawing.StringTrimming.EllipsisCharacter;
								if(ShowCues) 
								{
									Sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
								} 
								else 
								{
									Sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
								}
								if(this.isDefault) 
								{
									SolidBrush sb = new SolidBrush(this.BackColor);
									pe.Graphics.DrawString(Text, this.Font, sb, new System.Drawing.RectangleF(X, Y, Sw.Width, Sw.Height), Sf);
									sb.Dispose();
								}
								SolidBrush _sb = new SolidBrush(this.ForeColor);
								pe.Graphics.DrawString(Text, this.Font, _sb, new System.Drawing.RectangleF(X, Y, Sw.Width, Sw.Height), Sf);
								_sb.Dispose();
							} 
							else
							{
								// Disabled text uses GrayText, with the same measuring, trimming
								// and hotkey rules as the enabled branch.
								StringFormat sf = new StringFormat(StringFormat.GenericDefault);
								sf.Trimming = StringTrimming.EllipsisCharacter;
								if( this.ShowCues ) 
								{
									sf.HotkeyPrefix=System.Drawing.Text.HotkeyPrefix.Show;
								} 
								else 
								{
									sf.HotkeyPrefix=System.Drawing.Text.HotkeyPrefix.Hide;
								}
								SolidBrush _sb = new SolidBrush(SystemColors.GrayText);
								pe.Graphics.DrawString(Text, this.Font, _sb, new System.Drawing.RectangleF(X, Y, Sw.Width, Sw.Height), sf);
								_sb.Dispose();
							}
							break;
						case DrawingModes.Hover: 
							Color hoverBack = this.BackColor;
							Color hoverLight = System.Drawing.SystemColors.ControlLightLight;

							// Blend colors
							Color hoverBlend = Color.FromArgb((int)(hoverBack.R*0.7+hoverLight.R*0.3), (int)(hoverBack.G*0.7+hoverLight.G*0.3), (int)(hoverBack.B*0.7+hoverLight.B*0.3));

							if( !this.toolbarBtn ) 
							{
								// A focused button gets a 2-pixel Highlight outline; others get a
								// 1-pixel one.
								Pen p = new Pen( System.Drawing.SystemColors.Highlight, (this.isDefault ? 2 : 1) );
								pe.Graphics.DrawRectangle( p, this.ClientRectangle.X, this.ClientRectangle.Y, this.ClientRectangle.Width-1, this.ClientRectangle.Height-1 );
								p.Dispose();
							}
							else
							{
								// The fill below leaves a one pixel ring, which gets BackColor.
								SolidBrush _sbBack = new SolidBrush(this.BackColor);
								pe.Graphics.FillRectangle(_sbBack, this.ClientRectangle);
								_sbBack.Dispose();
							}
							SolidBrush _sbHover = new SolidBrush(hoverBlend);
							// This first fill is covered at once by the second fill below over
							// the same rectangle, so only the Highlight/Window blend shows.
							pe.Graphics.FillRectangle(_sbHover, this.ClientRectangle.X+1, this.ClientRectangle.Y+1, this.ClientRectangle.Width-2,this.ClientRectangle.Height-2);
							_sbHover.Dispose();

							Color hoverHighlight = System.Drawing.SystemColors.Highlight;
							Color hoverWindow = System.Drawing.SystemColors.Window;

							// Blend colors
							double hoverFactor = 0.3;
							// Mixes 30% Highlight with 70% Window per channel, fully opaque. A
							// Highlight red of 0 with a Window red of 255 gives 178.5, which is
							// stored as 178.
							hoverBlend = Color.FromArgb(255, (int)(hoverHighlight.R*hoverFactor+hoverWindow.R*(1-hoverFactor)), (int)(hoverHighlight.G*hoverFactor+hoverWindow.G*(1-hoverFactor)), (int)(hoverHighlight.B*hoverFactor+hoverWindow.B*(1-hoverFactor)));

							_sbHover = new SolidBrush(hoverBlend);
							// The fill is inset one pixel on every side, so the outline or
							// BackColor ring drawn above stays visible.
							pe.Graphics.FillRectangle(_sbHover, this.ClientRectangle.X+1, this.ClientRectangle.Y+1, this.ClientRectangle.Width-2,this.ClientRectangle.Height-2);
							_sbHover.Dispose();

							SizeF S = pe.Graphics.MeasureString(this.Text, this.Font, this.ClientRectangle.Width - 10, StringFormat.GenericDefault);
							float x = this.Width/2f-S.Width/2f + ((this.Image != null) ? 8 : 0);
							float y = this.Height/2f-S.Height/2f;
							System.Drawing.StringFormat sfHover = new System.Drawing.StringFormat(System.Drawing.StringFormat.GenericDefault);
							sfHover.Trimming=System.Drawing.StringTrimming.EllipsisCharacter;
							if(this.ShowCues) 
							{
								sfHover.HotkeyPrefix=System.Drawing.Text.HotkeyPrefix.Show;
							} 
							else 
							{
								sfHover.HotkeyPrefix=System.Drawing.Text.HotkeyPrefix.Hide;
							}
							SolidBrush _sbHoverText = new SolidBrush(this.ForeColor);
							pe.Graphics.DrawString(Text, this.Font, _sbHoverText, new System.Drawing.RectangleF(x, y, S.Width, S.Height), sfHover);
							_sbHoverText.Dispose();
							break;
						case DrawingModes.Pressed: 
							Color highlight = System.Drawing.SystemColors.Highlight;
							Color window = System.Drawing.SystemColors.Window;

							SolidBrush _sbPressed;

							if( !this.toolbarBtn ) 
							{
								Pen p = new Pen( System.Drawing.SystemColors.Highlight, (this.isDefault ? 2 : 1) );
								pe.Graphics.DrawRectangle( p, this.ClientRectangle.X, this.ClientRectangle.Y, this.ClientRectangle.Width-1, this.ClientRectangle.Height-1 );
								p.Dispose();
							}
							else
							{
								// The fill below leaves a one pixel ring, which gets BackColor.
								SolidBrush _sbBack = new SolidBrush(this.BackColor);
								pe.Graphics.FillRectangle(_sbBack, this.ClientRectangle);
								_sbBack.Dispose();
							}
							// Modify factor
							// 208 is the only value that I could see
							// the default because the lightest gray system color
							double factor = 0.3;
							// factor becomes 0.7 only when every channel of SystemColors.Control
							// is above 208. A Control of (212, 208, 200) keeps 0.3, because 208 is
							// not above 208.
							if(System.Drawing.SystemColors.Control.R > 208 && System.Drawing.SystemColors.Control.G > 208 && System.Drawing.SystemColors.Control.B > 208) 
							{
								factor = 0.7;
							}

							// Blend colors
							Color pressedBlend = Color.FromArgb(255, (int)(highlight.R*factor+window.R*(1-factor)), (int)(highlight.G*factor+window.G*(1-factor)), (int)(highlight.B*factor+window.B*(1-factor)));

							_sbPressed = new SolidBrush(pressedBlend);
							pe.Graphics.FillRectangle(_sbPressed, this.ClientRectangle.X+1, this.ClientRectangle.Y+1, this.ClientRectangle.Width-2,this.ClientRectangle.Height-2);
							_sbPressed.Dispose();

							// Blend colors
							pressedBlend = Color.FromArgb(255, (int)(highlight.R*0.5+window.R*0.5), (int)(highlight.G*0.5+window.G*0.5), (int)(highlight.B*0.5+window.B*0.5));

							// This fill mixes Highlight and Window half and half over the same
							// inset rectangle. Reds of 0 and 255 give 127.5, which is stored as
							// 127.
							_sbPressed = new SolidBrush(pressedBlend);
							pe.Graphics.FillRectangle(_sbPressed, this.ClientRectangle.X+1, this.ClientRectangle.Y+1, this.ClientRectangle.Width-2,this.ClientRectangle.Height-2);
							_sbPressed.Dispose();

							SizeF SPressed = pe.Graphics.MeasureString(this.Text, this.Font, this.ClientRectangle.Width - 10, StringFormat.GenericDefault);
							float xPressed = this.Width/2f-SPressed.Width/2f + ((this.Image != null) ? 8 : 0);
							float yPressed = this.Height/2f-SPressed.Height/2f;
							System.Drawing.StringFormat sfPressed = new System.Drawing.StringFormat(System.Drawing.StringFormat.GenericDefault);
							sfPressed.Trimming=System.Drawing.StringTrimming.EllipsisCharacter;
							if(this.ShowCues) 
							{
								sfPressed.HotkeyPrefix=System.Drawing.Text.HotkeyPrefix.Show;
							} 
							else 
							{
								sfPressed.HotkeyPrefix=System.Drawing.Text.HotkeyPrefix.Hide;
							}
							SolidBrush _sbPressedText = new SolidBrush(this.ForeColor);
							pe.Graphics.DrawString(Text, this.Font, _sbPressedText, new System.Drawing.RectangleF(xPressed, yPressed, SPressed.Width, SPressed.Height), sfPressed);
							_sbPressedText.Dispose();
							break;
						default:
							break;
					} 
				} 
				else 
				{
					// The base painter covers the other styles, including their text and image, so
					// the method returns before its own image drawing.
					base.OnPaint(pe);
					return;
				}
			}

			// paint image
			try 
			{
				// prepare rectangles for display
				Rectangle bounds;
				// The image goes in a square of side Height - 7 at x 6, centered vertically plus
				// one pixel using integer division. For Height 23 that is 16x16 at (6, 4). Any
				// exception while drawing the image is caught and ignored.
				bounds = new Rectangle( 6, this.Height/2-(this.Height-7)/2+1, this.Height-7, this.Height-7 );

				// draw image
				if(this.Image!=null)
					pe.Graphics.DrawImage(Image, bounds, 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, null, null, IntPtr.Zero );
			}
			catch( Exception ) 
			{
			}
		}
	}
}
