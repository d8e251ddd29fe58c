/*
 * A CheckBox that, while XPTaskPane reports theming, paints itself instead of using the base
 * painting. The mouse handlers keep is_hot and is_pressed current and invalidate. Mode combines
 * those flags with Enabled and CheckState into one state number. That number picks both the glyph
 * drawn by XPanel.DrawBackground and the theme text colour. OnPaint repaints the whole control, or
 * only a child's rectangle when a partial clip lies wholly inside one child. The caption width is
 * cached in string_width and reset when the text or font changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cylerio.NETXP.Wrappers;

namespace Cylerio.NETXP.Controls
{
	/// <summary>
	/// Toolbar-button-style check button
	/// </summary>
	[ToolboxBitmap(typeof(CheckBoxEx), "CheckBoxEx.bmp")]
	public class CheckBoxEx : CheckBox
	{
		/// <summary>
		/// Part number passed with the "BUTTON" class name to the theme colour and background
		/// calls.
		/// </summary>
		const int CHECKBOX = 3;
		
		/// <summary>
		/// State numbers come in groups of four per check state (normal, hot, pressed, disabled),
		/// so the three switches in Mode only pick the group offset.
		/// </summary>
		const int UNCHECKEDNORMAL=1;
		const int UNCHECKEDHOT=2;
		const int UNCHECKEDPRESSED=3;
		const int UNCHECKEDDISABLED=4;

		const int CHECKEDNORMAL=5;
		const int CHECKEDHOT=6;
		const int CHECKEDPRESSED=7;
		const int CHECKEDDISABLED=8;

		const int MIXEDNORMAL=9;
		const int MIXEDHOT=10;
		const int MIXEDPRESSED=11;
		const int MIXEDDISABLED=12;
		
		/// <summary>
		/// Pressed counts only while the pointer is also hot. For example, enabled, is_pressed
		/// true, is_hot false and Checked falls into the second branch and returns CHECKEDHOT (6).
		/// A disabled control ignores both mouse flags.
		/// </summary>
		public int Mode
		{
			get
			{
				if(Enabled)
				{
					if(is_pressed && is_hot) switch(CheckState)
					{
					case CheckState.Checked:	return CHECKEDPRESSED;
					case CheckState.Unchecked:	return UNCHECKEDPRESSED;
					default:					return MIXEDPRESSED;
					}
					else if(is_hot || is_pressed) switch(CheckState)
					{
					case CheckState.Checked:	return CHECKEDHOT;
					case CheckState.Unchecked:	return UNCHECKEDHOT;
					default:					return MIXEDHOT;
					} else switch(CheckState)
					{
					case CheckState.Checked:	return CHECKEDNORMAL;
					case CheckState.Unchecked:	return UNCHECKEDNORMAL;
					default:					return MIXEDNORMAL;
					}
				} else switch(CheckState)
				{
				case CheckState.Checked:	return CHECKEDDISABLED;
				case CheckState.Unchecked:	return UNCHECKEDDISABLED;
				default:					return MIXEDDISABLED;
				}
			}
		}
		
		/// <summary>
		/// Starts the control with Standard flat style and a transparent back colour, the same as
		/// after a theme or back-colour change.
		/// </summary>
		public CheckBoxEx()
		{
			UpdateThemeMode();
		}

		/// <summary>
		/// Hidden from the property grid and not serialized, because UpdateThemeMode overwrites
		/// base.FlatStyle anyway.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new FlatStyle FlatStyle
		{
			get { return base.FlatStyle; }
			set { base.FlatStyle = value; }
		}

		public bool UseTheme
		{
			get { return XPTaskPane.IsThemed; }
		}
		
		public Color TextColor
		{
			get
			{
				int r, g, b;
				// Falls back to black when theming is off or the theme data cannot be opened.
				if(GetTextColor("BUTTON", CHECKBOX, Mode,
					out r, out g, out b))
					return Color.FromArgb(r, g, b);
				return Color.Black;
			}
		}
		
		private bool GetTextColor(string name, int part, int state, out int r, out int g, out int b)
		{
			if(UseTheme)
			{
				// Theme data is opened without a window handle and closed again after the single
				// colour read.
				IntPtr hTheme = Win32.OpenThemeData(IntPtr.Zero, name);
				if(hTheme!=IntPtr.Zero)
				{
					// c is seeded with black and GetThemeColor's result is not checked, so true is
					// returned whenever the theme data opened.
					Win32.COLORREF c = new Win32.COLORREF(Color.Black);
					Win32.GetThemeColor(hTheme, part, state, 3803, ref c);
					r = c.GetColor().R; g = c.GetColor().G; b = c.GetColor().B;
					Win32.CloseThemeData(hTheme);
					return true;
				}
			}

			r = g = b = 0;
			return false;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if(UseTheme)
			{
				int ox = (int)e.Graphics.VisibleClipBounds.Left,
					oy = (int)e.Graphics.VisibleClipBounds.Top,
					dx = (int)e.Graphics.VisibleClipBounds.Width,
					dy = (int)e.Graphics.VisibleClipBounds.Height;
				// A clip covering the whole control skips the child search. For example, a clip of
				// (20,5,10,10) on a 100x20 control with no children makes PaintChildrenBackground
				// return false, so the whole control is repainted.
				if(ox!=0 || oy!=0 || dx!=Width || dy!=Height)
				{
					if(PaintChildrenBackground(e.Graphics, this,
						new Rectangle(ox, oy, dx, dy)))
						return;
				}
				ThemedPaintBackground(e.Graphics, 0, 0, Width, Height);
			}
			else base.OnPaint(e);
		}

		private int string_width=-1;
		
		/// <summary>
		/// Recurses into the first child whose bounds fully contain rect, shifting rect into that
		/// child's coordinates each level. Only the deepest containing descendant is painted.
		/// Returns false when no child contains rect.
		/// </summary>
		bool PaintChildrenBackground(Graphics graphics,
			Control control, Rectangle rect)
		{
			foreach(Control child in control.Controls)
			{
				Rectangle r = new Rectangle(child.Location, child.Size);
				if(r.Contains(rect))
				{
					Rectangle r2 = rect;
					r2.Offset(-child.Left, -child.Top);
					if(PaintChildrenBackground(graphics, child, r2))
						return true;
					ThemedPaintBackground(graphics,
						child.Left, child.Top, child.Width, child.Height);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The caption is measured before GetHdc because a Graphics cannot be drawn on while its
		/// HDC is held. The HDC is released before the GDI+ text drawing for the same reason. The
		/// glyph strip is 14 pixels wide and the text starts at x=14, vertically centred.
		/// </summary>
		void ThemedPaintBackground(Graphics graphics, int ox,int oy, int dx, int dy)
		{
			int textheight = Font.Height;
			int captionwidth = GetCaptionWidth(graphics)+2;
			IntPtr hdc = graphics.GetHdc();
			try
			{
				Win32.RECT area = new Win32.RECT();
				area.Set(ox, oy, ox+dx, oy+dy);
				Win32.DrawThemeParentBackground(Handle, hdc, ref area);
				XPanel.DrawBackground("BUTTON", CHECKBOX, Mode, hdc, 0, 0, 14, Height, ox, oy, dx, dy);
			}
			catch { } // the above may fail in designer context
			finally { graphics.ReleaseHdc(hdc); }
			
			// draw text:
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Near;
			format.FormatFlags = 0;
			// Bit 2 of the WM_QUERYUISTATE result hides keyboard accelerator underlines; bit 1,
			// tested below, hides focus cues.
			if((Win32.SendMessage(Handle, Win32.WM_QUERYUISTATE, 0, 0)&2)==0)
				format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
			else
				format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
			format.LineAlignment = StringAlignment.Center;
			format.Trimming = StringTrimming.None;
			SolidBrush brush = new SolidBrush(TextColor);
			graphics.DrawString(Text, Font, brush, 14.0f, Height/2, format);
			brush.Dispose();
			format.Dispose();
			if(Focused && (Win32.SendMessage(Handle, Win32.WM_QUERYUISTATE, 0, 0)&1)==0)
			{
				// Centres a box two pixels taller than the font. For example, Height 20 and
				// textheight 13 give a top of 10-7=3, a height of 15, and a width of caption width
				// plus 9.
				Rectangle rect = new Rectangle(15, Height/2 - (textheight+2)/2,
					captionwidth+7, textheight+2);
				ControlPaint.DrawFocusRectangle(graphics, rect);
			}
		}

		/// <summary>
		/// -1 means not yet measured; the value is then reused until OnTextChanged or OnFontChanged
		/// resets it.
		/// </summary>
		int GetCaptionWidth(Graphics graphics)
		{
			if(this.string_width==-1)
				string_width = (int)Win32.TextHelper.GetTextSize(graphics,
					Text, Font).Width;
			return string_width;
		}

		// ==========================================================================
		// ============================== Event Handlers ============================
		// ==========================================================================
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);

			string_width = -1;
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);

			string_width = -1;
		}


		// ==========================================================================
		// ============================== Field Variables ===========================
		// ==========================================================================
		private bool is_hot=false, is_pressed=false;

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			is_pressed = true;
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			is_pressed = false;
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			int x=e.X, y=e.Y;
			// Hot only while the pointer lies inside the client area, which matters while the
			// mouse is captured after a press. Invalidate only when the flag actually flips.
			bool hot = x>=0 && x<Width && y>=0 && y<Height;
			if(is_hot!=hot)
			{
				is_hot=hot;
				Invalidate();
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter (e);
			is_hot = true;
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			is_hot = false;
			Invalidate();
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged (e);
			UpdateThemeMode();
		}

		protected override void WndProc(ref Message message)
		{
			switch(message.Msg)
			{
			// A system theme change reapplies the forced flat style and transparent back colour
			// before normal processing.
			case Win32.WM_THEMECHANGED:
				UpdateThemeMode();
				break;
			}
			base.WndProc (ref message);
		}

		private void UpdateThemeMode()
		{
			base.FlatStyle = FlatStyle.Standard;
			this.BackColor = Color.Transparent;
		}

	} // End of CheckBoxEx
}
