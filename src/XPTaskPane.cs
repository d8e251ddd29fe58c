/*
 * A container control that fills its background with a flat color picked from the current Windows
 * visual style, and shifts its child groups when one of them changes height. The color comes from
 * the registry color-scheme name, checked for Metallic and HomeStead before falling back to the
 * themed or classic palette through IsThemed. GroupMoved is given a group's name, a height change
 * and a top edge, and moves every other group lying below that edge by the change. A theme-change
 * message forces a full repaint so the new colors are picked up.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Cylerio.NETXP.Wrappers;
using Microsoft.Win32;

namespace Cylerio.NETXP.Controls
{
	[ToolboxBitmapAttribute(typeof(XPTaskPane), "XPTaskPane.bmp")]
	public sealed class XPTaskPane:ContainerControl
	{
		
		[DllImport("uxtheme.dll")] private static extern uint IsThemeActive();
		[DllImport("uxtheme.dll")] private static extern uint IsAppThemed();

		[DllImport("uxtheme.dll")] private static extern uint GetThemeAppProperties();
		[DllImport("uxtheme.dll")] private static extern IntPtr OpenThemeData(IntPtr hWnd, [MarshalAs(UnmanagedType.LPTStr)] string classList);
		[DllImport("uxtheme.dll")] private static extern void CloseThemeData(IntPtr hTheme);

		public static bool IsThemed
		{
			get
			{
				PlatformID os=System.Environment.OSVersion.Platform;
				Version ver=System.Environment.OSVersion.Version;
				Version compare=new Version("5.1.2462.0");
				// Any platform other than Win32NT, or a version below 5.1.2462.0, reports unthemed
				// before any uxtheme call is made.
				if((ver>=compare) && (os==PlatformID.Win32NT))
				{
					// All three checks must pass, including bit 0x2 of the app properties; even
					// then the result also needs ImageHelper.Version.Major of at least 6.
					if(IsThemeActive()==1 && IsAppThemed()==1 && (GetThemeAppProperties() & 0x00000002)!=0)
					{
						// we might
						if(ImageHelper.Version.Major>=6)
						{
							// another way would be to test if the style CCS_VERT was applied to a common control
							// but if themed ... there wouldn't be one.  so this way we know a-priori that 
							// this is an XP capable box with themeing active
							return true;
						}
						return false;
					}
					return false;
				}
				return false;
			}
		}

		/// <summary>
		/// Matches the ThemeManager subkey and the ColorName value case-insensitively by scanning
		/// their names. A missing key, a missing value or any exception, including a null key, all
		/// give "NormalColor".
		/// </summary>
		private static string GetUXColor()
		{
			try
			{
				RegistryKey MyReg;
				RegistryKey subKey;

				MyReg=Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion");
				foreach(string subkeyName in MyReg.GetSubKeyNames())
				{
					if (subkeyName.ToLower().Equals("thememanager"))
					{
						subKey = MyReg.OpenSubKey("ThemeManager");
						foreach (string thmVal in subKey.GetValueNames())
						{
							if(thmVal.ToLower().Equals("colorname"))
							{
								string thmName;
								thmName=subKey.GetValue("ColorName").ToString();
								subKey.Close();
								MyReg.Close();

								return(thmName);
							}
						}
						subKey.Close();
						MyReg.Close();
						return "NormalColor";
					}
				}
				MyReg.Close();
				return "NormalColor";
			}
			catch (Exception)
			{
				return "NormalColor";
			}
		}

		/// <summary>
		/// Reads the registry again on every access, so one background paint can read it twice.
		/// </summary>
		public static string UXThemeColor
		{
			get
			{
				return GetUXColor();
			}
		}

		public void GroupMoved(string name,int delta,int top)
		{
			foreach(Control item in this.Controls)
			{
				try
				{
					// Only controls whose exact type is XPTaskPaneGroup are moved; the named group
					// and any group at or above top stay put. For example, with delta -40 and top
					// 100, a group at Top 150 moves to 110.
					if(item.GetType().Equals(typeof(XPTaskPaneGroup)) && !((XPTaskPaneGroup)item).Name.Equals(name) && (((XPTaskPaneGroup)item).Top>top))
					{
						((XPTaskPaneGroup)item).moving=true;
						((XPTaskPaneGroup)item).Top+=delta;
						((XPTaskPaneGroup)item).moving=false;
					}
				}
				catch(System.Exception)
				{
					//interested in nothing - should *never* hit this
				}
			}
		}
		#region Constructor
		public XPTaskPane()
		{
			SetStyle(ControlStyles.ContainerControl, true);
			// Double buffering together with painting everything in WM_PAINT keeps the background
			// fill and child drawing from flickering.
			SetStyle(ControlStyles.DoubleBuffer,true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.ResizeRedraw,true);
			InitializeComponent();
		}
		#endregion
		#region Events
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// XPTaskPane
			// 
			this.AutoScroll = true;
			this.Name = "XPTaskPane";
			this.Size = new System.Drawing.Size(168, 408);
			this.DockPadding.All=0;
			this.DockPadding.Top=0;
			this.ResizeRedraw=true;
			this.ResumeLayout(false);

		}
		#endregion
		#region Methods

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			try
			{
				Graphics g = e.Graphics;
				g.CompositingMode=CompositingMode.SourceCopy;
				g.CompositingQuality=CompositingQuality.HighSpeed;
				g.InterpolationMode=InterpolationMode.NearestNeighbor;
				g.SmoothingMode=SmoothingMode.None;
				// These comparisons are case-sensitive, so a registry name in other casing falls
				// through to the IsThemed test.
				if(UXThemeColor.Equals("Metallic"))
				{
					SolidBrush sbrush = new SolidBrush(XPColors.Metallic.TkPane1);
					g.FillRectangle(sbrush,e.ClipRectangle);
					sbrush.Dispose();
				}
				else if (UXThemeColor.Equals("HomeStead"))
				{
					SolidBrush sbrush = new SolidBrush(XPColors.Homestead.TkPane1);
					g.FillRectangle(sbrush,e.ClipRectangle);
					sbrush.Dispose();
				}
				else if (IsThemed)
				{
					SolidBrush sbrush = new SolidBrush(XPColors.NormalColor.TkPane1);
					g.FillRectangle(sbrush,e.ClipRectangle);
					sbrush.Dispose();
				}
				else
				{
					SolidBrush sbrush = new SolidBrush(XPColors.Classic.TkPane1);
					g.FillRectangle(sbrush,e.ClipRectangle);
					sbrush.Dispose();
				}
				
			}
			catch(Exception ex)
			{
				// Paint errors are only written to debug output, which leaves the clip area
				// unfilled.
				Debug.WriteLine(ex.Message);
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
		}

		protected override void WndProc(ref Message m)
		{
			// The base handles the message first; a theme change then triggers a synchronous
			// repaint that reads the new color.
			base.WndProc(ref m);
			switch (m.Msg)
			{
				case Win32.WM_THEMECHANGED:
					this.Refresh();
					break;
			}
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}


		#endregion
	}
}
