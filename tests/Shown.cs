using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Cylerio.NETXP.Controls.Tests
{
	/// <summary>
	/// A shown form that holds the controls under test, closed after each test.
	/// </summary>
	public class Shown : IDisposable
	{
		protected Form form = new Form();

		protected T Put<T>(T control) where T : Control
		{
			form.Controls.Add(control);
			if(!form.Visible) form.Show();
			Application.DoEvents();
			return control;
		}

		/// <summary>Calls a protected method of a control, as the framework does.</summary>
		protected static object Call(object target, string name, params object[] args)
		{
			Type[] types = Array.ConvertAll(args, a => a.GetType());
			Type t = target.GetType();
			MethodInfo m = null;
			for(; m==null && t!=null; t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
			return m.Invoke(target, args);
		}

		protected static Bitmap Red()
		{
			Bitmap red = new Bitmap(16, 16);
			using(Graphics g = Graphics.FromImage(red)) g.Clear(Color.Red);
			return red;
		}

		protected static Bitmap Draw(Control control)
		{
			Bitmap bmp = new Bitmap(control.Width, control.Height);
			control.DrawToBitmap(bmp, new Rectangle(Point.Empty, control.Size));
			return bmp;
		}

		public virtual void Dispose()
		{
			form.Dispose();
		}
	}
}
