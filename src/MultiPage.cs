using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Cylerio.NETXP.Controls
{
	/// <summary>
	/// Tab control whose tab strip is hidden at run time, so pages are switched only from code.
	/// </summary>
	[ToolboxItem(true), Designer("System.Windows.Forms.Design.TabControlDesigner, System.Design")]
	[ToolboxBitmap(typeof(MultiPage), "MultiPage.bmp")]
	public sealed class MultiPage : TabControl
	{
		public MultiPage()
		{
			// Initialize as per standards.
			DrawMode = TabDrawMode.Normal;
			Appearance = TabAppearance.Normal;
			Alignment = TabAlignment.Top;
			Multiline = false;

			// The strip is hidden only when not in design mode and Application.AllowQuit is true.
			// Otherwise the normal tabs stay visible so pages can still be picked.
			if(!DesignMode && Application.AllowQuit)
			{
				// custom paint the tab control.
				SetStyle(ControlStyles.UserMouse | ControlStyles.UserPaint
					| ControlStyles.DoubleBuffer
					| ControlStyles.AllPaintingInWmPaint, true);
				Appearance = TabAppearance.Buttons;
				DrawMode = TabDrawMode.OwnerDrawFixed;
				Alignment = TabAlignment.Top;
				Multiline = false;
				SizeMode = TabSizeMode.Fixed;
				// Fixed 1x1 tabs with zero padding shrink the strip to almost nothing.
				ItemSize = new Size(1,1);
				Padding = new Point(0,0);
			}
			
			InitializeComponent();
		}

		/// <summary>
		/// Swallows every key without calling the base, so keyboard shortcuts cannot change or
		/// remove pages and KeyDown handlers never run.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			e.Handled = true;	// prevent movements in tabpages delete page by ctrl+delete etc.
		}
		
		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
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
		#endregion
		
		/// <summary>
		/// Forces the tab size back to 1x1 if anything enlarged it. The base is not called, so
		/// nothing is drawn.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			if(!DesignMode && Application.AllowQuit
				&& ItemSize!=new Size(1,1)) ItemSize = new Size(1,1);
			// *** all-in-one code ;) draws nothing!
		}
		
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

		// ==========================================================================
		// ============================== Field Variables ===========================
		// ==========================================================================
		private System.ComponentModel.Container components = null;
	}
}
