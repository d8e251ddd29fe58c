using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Cylerio.NETXP.Wrappers
{
	/// <summary>
	/// Declarations of the uxtheme, user32 and gdi32 calls the controls make.
	/// </summary>
	public sealed class Win32
	{
		public const int WM_THEMECHANGED = 0x031A;
		public const int WM_QUERYUISTATE = 0x0129;

		private Win32()
		{
		}

		[DllImport("uxtheme.dll", CharSet=CharSet.Unicode)]
		public static extern IntPtr OpenThemeData(IntPtr hWnd, string classList);
		[DllImport("uxtheme.dll")]
		public static extern int CloseThemeData(IntPtr hTheme);
		[DllImport("uxtheme.dll")]
		public static extern int IsThemeActive();
		[DllImport("uxtheme.dll")]
		public static extern int DrawThemeBackground(IntPtr hTheme, IntPtr hdc, int partId, int stateId, ref RECT rect, ref RECT clipRect);
		[DllImport("uxtheme.dll")]
		public static extern int DrawThemeParentBackground(IntPtr hWnd, IntPtr hdc, ref RECT rect);
		[DllImport("uxtheme.dll", CharSet=CharSet.Unicode)]
		public static extern int DrawThemeText(IntPtr hTheme, IntPtr hdc, int partId, int stateId, string text, int charCount, uint textFlags, uint textFlags2, ref RECT rect);
		[DllImport("uxtheme.dll")]
		public static extern int GetThemeColor(IntPtr hTheme, int partId, int stateId, int propId, ref COLORREF color);

		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hObject);
		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left, Top, Right, Bottom;

			public void Set(int left, int top, int right, int bottom)
			{
				Left = left; Top = top; Right = right; Bottom = bottom;
			}

			public void Set(Rectangle rect)
			{
				Set(rect.Left, rect.Top, rect.Right, rect.Bottom);
			}
		}

		/// <summary>
		/// A Windows colour: red in the low byte, then green, then blue.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct COLORREF
		{
			public uint Value;

			public COLORREF(Color color)
			{
				Value = (uint)(color.R | (color.G << 8) | (color.B << 16));
			}

			public Color GetColor()
			{
				return Color.FromArgb((int)(Value & 0xFF), (int)((Value >> 8) & 0xFF), (int)((Value >> 16) & 0xFF));
			}
		}

		public sealed class TextHelper
		{
			private TextHelper()
			{
			}

			public static SizeF GetTextSize(Graphics graphics, string text, Font font)
			{
				return graphics.MeasureString(text, font);
			}
		}
	} // End of Win32

	/// <summary>
	/// DrawText flags, at their DT_ values.
	/// </summary>
	[Flags]
	public enum FormatValues : uint
	{
		Center = 0x1,
		Right = 0x2,
		VerticalCenter = 0x4,
		Bottom = 0x8,
		SingleLine = 0x20,
		NoPrefix = 0x800,
		WordEllipses = 0x40000
	}

	public sealed class XPanel
	{
		private XPanel()
		{
		}

		/// <summary>
		/// Draws a part of a theme class in the given state into the rectangle, clipped to the clip
		/// rectangle. The theme is opened and closed around the call.
		/// </summary>
		public static void DrawBackground(string themeClass, int part, int state, IntPtr hdc,
			int x, int y, int width, int height, int clipX, int clipY, int clipWidth, int clipHeight)
		{
			IntPtr hTheme = Win32.OpenThemeData(IntPtr.Zero, themeClass);
			if(hTheme==IntPtr.Zero) return;
			Win32.RECT rect = new Win32.RECT();
			rect.Set(x, y, x+width, y+height);
			Win32.RECT clip = new Win32.RECT();
			clip.Set(clipX, clipY, clipX+clipWidth, clipY+clipHeight);
			Win32.DrawThemeBackground(hTheme, hdc, part, state, ref rect, ref clip);
			Win32.CloseThemeData(hTheme);
		}
	}

	public sealed class ImageHelper
	{
		[StructLayout(LayoutKind.Sequential)]
		private struct DLLVERSIONINFO
		{
			public int cbSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformID;
		}

		[DllImport("comctl32.dll")]
		private static extern int DllGetVersion(ref DLLVERSIONINFO info);

		private ImageHelper()
		{
		}

		/// <summary>
		/// The version of comctl32.dll; 6 and up draws themed controls.
		/// </summary>
		public static Version Version
		{
			get
			{
				DLLVERSIONINFO info = new DLLVERSIONINFO();
				info.cbSize = Marshal.SizeOf(typeof(DLLVERSIONINFO));
				DllGetVersion(ref info);
				return new Version(info.dwMajorVersion, info.dwMinorVersion, info.dwBuildNumber, 0);
			}
		}
	}

	/// <summary>
	/// Colours of the Windows XP colour schemes; TkPane1 is the task pane background.
	/// </summary>
	public sealed class XPColors
	{
		private XPColors()
		{
		}

		public sealed class NormalColor
		{
			public static readonly Color TkPane1 = Color.FromArgb(123, 162, 231);
		}

		public sealed class Homestead
		{
			public static readonly Color TkPane1 = Color.FromArgb(204, 217, 173);
		}

		public sealed class Metallic
		{
			public static readonly Color TkPane1 = Color.FromArgb(196, 200, 212);
		}

		public sealed class Classic
		{
			public static Color TkPane1
			{
				get { return SystemColors.Window; }
			}
		}
	}
}
