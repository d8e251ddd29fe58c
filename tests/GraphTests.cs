/*
 * Tests for Graph in bar, line and pie modes. Save renders each graph to a temporary file with
 * SaveBitmap, reloads it, checks its format and its 320x240 size, and deletes the file. Has then
 * looks for a colour that only one element of the graph is given.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace Cylerio.NETXP.Controls.Tests
{
	public class GraphTests : Shown
	{
		static Bitmap Save(Graph graph, string extension, ImageFormat format)
		{
			// A new Guid in the name keeps temporary files from colliding.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
			graph.SaveBitmap(file, 320, 240);
			// Loading from a memory copy keeps the bitmap from holding the file, so File.Delete
			// can run.
			Bitmap bmp = new Bitmap(new MemoryStream(File.ReadAllBytes(file)));
			File.Delete(file);
			// The extension picks the format, which is checked through the RawFormat Guid.
			Assert.Equal(format.Guid, bmp.RawFormat.Guid);
			Assert.Equal(new Size(320, 240), bmp.Size);
			return bmp;
		}

		/// <summary>
		/// Has compares ARGB values and stops at the first match, scanning up to 76800 pixels on a
		/// 320x240 image.
		/// </summary>
		static bool Has(Bitmap bmp, Color color)
		{
			for(int x = 0; x < bmp.Width; x++)
				for(int y = 0; y < bmp.Height; y++)
					if(bmp.GetPixel(x, y).ToArgb()==color.ToArgb()) return true;
			return false;
		}

		Graph NewGraph()
		{
			Graph graph = Put(new Graph());
			graph.Size = new Size(320, 240);
			return graph;
		}

		static GraphItem Item(double value, Color color)
		{
			GraphItem item = new GraphItem();
			item.Value = value;
			item.AxisLabel = "item";
			item.ShowValueOnTop = true;
			// All three fills get the same colour, so a bar shows it whichever fill is drawn.
			item.BarColor = item.GradientTop = item.GradientBottom = color;
			return item;
		}

		[Fact]
		public void BarsDrawFlatAnd3DAndClearEmpties()
		{
			Graph graph = NewGraph();
			graph.GraphItems.Add(Item(50, Color.Red));
			graph.GraphItems.Add(Item(20, Color.Lime));
			Assert.True(Has(Save(graph, ".png", ImageFormat.Png), Color.Red));
			graph.Is3D = true;
			Assert.True(Has(Save(graph, ".bmp", ImageFormat.Bmp), Color.Lime));

			// After Clear, no items remain and no red may be drawn.
			graph.Clear();
			Assert.Empty(graph.GraphItems);
			Assert.False(Has(Save(graph, ".png", ImageFormat.Png), Color.Red));
		}

		[Fact]
		public void LinePlotsPointsAndLineOfBestFit()
		{
			Graph graph = NewGraph();
			graph.Type = GraphType.Line;
			// Both axes are capped at 10, so the points (1,5), (5,8) and (9,5) lie in range.
			graph.fMaxX = graph.fMaxY = 10;
			graph.LineColor = Color.Blue;
			graph.LOBFColor = Color.Red;
			graph.PlotPoint(1, 5);
			graph.PlotPoint(5, 8);
			Bitmap bmp = Save(graph, ".png", ImageFormat.Png);
			Assert.True(Has(bmp, Color.Blue));
			// No red may appear before LOBF is enabled.
			Assert.False(Has(bmp, Color.Red));

			graph.PlotPoint(9, 5);
			graph.LOBF = true;
			Assert.True(Has(Save(graph, ".png", ImageFormat.Png), Color.Red));
		}

		[Fact]
		public void PieDrawsSlices()
		{
			Graph graph = NewGraph();
			graph.Type = GraphType.Pie;
			// Values of 270 and 90 give two slices, and both must show pixels.
			graph.GraphItems.Add(Item(270, Color.Red));
			graph.GraphItems.Add(Item(90, Color.Blue));
			Bitmap bmp = Save(graph, ".png", ImageFormat.Png);
			Assert.True(Has(bmp, Color.Red));
			Assert.True(Has(bmp, Color.Blue));
		}
	}
}
