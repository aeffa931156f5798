using System;
using System.Drawing;
using System.Windows.Forms;
using Pelvira.Controls;
using Renlelia.GUI.Controls;
using Xunit;

namespace Tests
{
	public class ControlTests
	{
		private static HorizontalCordLine Columns(out Column[] columns)
		{
			HorizontalCordLine line = new HorizontalCordLine();
			columns = new Column[3];
			for (int i = 0; i < columns.Length; i++)
				columns[i] = new Column(line, 50, Pelvira.Util.ConvertIndex(i));
			line.Columns = new TypesTests.ArrayOf<Column>(columns);
			return line;
		}

		[Fact]
		public void ColumnBorderDragResizesAndHides()
		{
			Column[] columns;
			HorizontalCordLine line = Columns(out columns);
			using (UI.Show(line))
			{
				UI.Mouse(line, "OnMouseDown", 48, 5);
				UI.Mouse(line, "OnMouseMove", 68, 5);
				UI.Mouse(line, "OnMouseUp", 68, 5);
				Assert.Equal(70, columns[0].Size);

				// Column 1 now spans 70..120: dragging its right border to its left edge hides it.
				UI.Mouse(line, "OnMouseDown", 118, 5);
				UI.Mouse(line, "OnMouseMove", 68, 5);
				Assert.False(columns[1].Visible);
				UI.Mouse(line, "OnMouseUp", 68, 5);
				Assert.Equal(50, columns[1].Size);
				line.ShowAll();
				Assert.True(columns[1].Visible);

				// Escape puts back the width from before the drag.
				UI.Mouse(line, "OnMouseDown", 118, 5);
				UI.Mouse(line, "OnMouseMove", 140, 5);
				Assert.Equal(72, columns[1].Size);
				UI.Raise(line, "OnKeyDown", new KeyEventArgs(Keys.Escape));
				Assert.Equal(50, columns[1].Size);
				UI.Mouse(line, "OnMouseUp", 140, 5);

				// Escape before any move keeps the width.
				UI.Mouse(line, "OnMouseDown", 118, 5);
				UI.Raise(line, "OnKeyDown", new KeyEventArgs(Keys.Escape));
				Assert.Equal(50, columns[1].Size);
				UI.Mouse(line, "OnMouseUp", 118, 5);

				// With every column to its left hidden, a press at a column's left edge is a click.
				columns[0].Visible = false;
				UI.Mouse(line, "OnMouseDown", 2, 5);
				UI.Mouse(line, "OnMouseUp", 2, 5);
				Assert.True(columns[1].Selected);
			}

			// No list: every column is a default one, and none is hidden.
			new HorizontalCordLine().ShowAll();
		}

		[Fact]
		public void ColumnDragSelectsTheRange()
		{
			Column[] columns;
			HorizontalCordLine line = Columns(out columns);
			using (UI.Show(line))
			{
				UI.Mouse(line, "OnMouseDown", 20, 5);
				Assert.True(columns[0].Selected);
				UI.Mouse(line, "OnMouseMove", 120, 5);
				UI.Mouse(line, "OnMouseUp", 120, 5);
				Assert.True(columns[0].Selected && columns[1].Selected && columns[2].Selected);
				UI.Mouse(line, "OnMouseDown", 70, 5);
				Assert.False(columns[0].Selected || columns[2].Selected);

				// Past the last column the drag takes the columns up to the last.
				UI.Mouse(line, "OnMouseMove", 400, 5);
				UI.Mouse(line, "OnMouseUp", 400, 5);
				Assert.True(columns[1].Selected && columns[2].Selected);
				Assert.False(columns[0].Selected);

				// A null entry is a default column that no press takes.
				line.Columns = new TypesTests.ArrayOf<Column>(columns[0], null, columns[2]);
				UI.Mouse(line, "OnMouseDown", 120, 5);
				UI.Mouse(line, "OnMouseMove", 140, 5);
				UI.Mouse(line, "OnMouseUp", 140, 5);
				Assert.True(columns[2].Selected);
				Assert.False(columns[0].Selected);
				line.ShowAll();
			}
		}

		[Fact]
		public void RowsResizeSelectAndHide()
		{
			VerticalCordLine line = new VerticalCordLine();
			Row[] rows = new Row[3];
			for (int i = 0; i < rows.Length; i++)
			{
				rows[i] = new Row(line, 20, (i + 1).ToString());
				rows[i].Sizable = true;
			}
			line.Rows = new TypesTests.ArrayOf<Row>(rows);
			line.Size = new Size(40, 200);
			using (UI.Show(line))
			{
				UI.Mouse(line, "OnMouseDown", 10, 18);
				UI.Mouse(line, "OnMouseMove", 10, 28);
				UI.Mouse(line, "OnMouseUp", 10, 28);
				Assert.Equal(30, rows[0].Size);

				UI.Mouse(line, "OnMouseDown", 10, 35);
				UI.Mouse(line, "OnMouseMove", 10, 55);
				UI.Mouse(line, "OnMouseUp", 10, 55);
				Assert.True(rows[1].Selected && rows[2].Selected);
				Assert.False(rows[0].Selected);

				UI.Mouse(line, "OnMouseDown", 10, 48);
				UI.Mouse(line, "OnMouseMove", 10, 28);
				Assert.False(rows[1].Visible);
				UI.Mouse(line, "OnMouseUp", 10, 28);
				line.ShowAll();
				Assert.True(rows[1].Visible);

				// Escape before any move keeps the height.
				UI.Mouse(line, "OnMouseDown", 10, 48);
				UI.Raise(line, "OnKeyDown", new KeyEventArgs(Keys.Escape));
				Assert.Equal(20, rows[1].Size);
				UI.Mouse(line, "OnMouseUp", 10, 48);

				// Past the last row the drag takes the rows up to the last.
				UI.Mouse(line, "OnMouseDown", 10, 35);
				UI.Mouse(line, "OnMouseMove", 10, 190);
				UI.Mouse(line, "OnMouseUp", 10, 190);
				Assert.True(rows[1].Selected && rows[2].Selected);
				Assert.False(rows[0].Selected);

				// With every row above hidden, a press at a row's top edge is a click.
				rows[0].Visible = false;
				UI.Mouse(line, "OnMouseDown", 10, 2);
				UI.Mouse(line, "OnMouseUp", 10, 2);
				Assert.True(rows[1].Selected);

				// A null entry is a default row that no press takes.
				line.Rows = new TypesTests.ArrayOf<Row>(null, rows[1], rows[2]);
				UI.Mouse(line, "OnMouseDown", 10, 25);
				UI.Mouse(line, "OnMouseMove", 10, 45);
				UI.Mouse(line, "OnMouseUp", 10, 45);
				Assert.True(rows[1].Selected && rows[2].Selected);
				line.ShowAll();
			}

			new VerticalCordLine().ShowAll();
		}

		[Fact]
		public void CheckButtonClickToggles()
		{
			CheckButton button = new CheckButton();
			button.Text = "B";
			using (UI.Show(button))
			{
				int changes = 0;
				button.CheckStateChanged += (sender, e) => changes++;
				UI.Raise(button, "OnClick", EventArgs.Empty);
				Assert.Equal(CheckState.Checked, button.CheckState);
				UI.Raise(button, "OnClick", EventArgs.Empty);
				Assert.Equal(CheckState.Unchecked, button.CheckState);
				button.CheckStateAutochange = false;
				UI.Raise(button, "OnClick", EventArgs.Empty);
				Assert.Equal(CheckState.Unchecked, button.CheckState);
				Assert.Equal(2, changes);

				// Docking or layout may squeeze the button to nothing and back.
				button.Size = new Size(0, 20);
				button.Size = new Size(60, 20);
				button.Refresh();
			}
		}

		[Fact]
		public void BorderPreviewPaintsTheDiagonals()
		{
			BorderPreview preview = new BorderPreview();
			preview.Size = new Size(100, 60);
			preview.ShowInternalBorders = false;
			using (UI.Show(preview))
			using (Bitmap bitmap = new Bitmap(100, 60))
			{
				// A click in the top-left quadrant toggles the top-left to bottom-right diagonal.
				UI.Raise(preview, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 40, 25, 0));
				Assert.Equal(Borders.NWSEDiagonal, preview.Borders);
				preview.DrawToBitmap(bitmap, new Rectangle(0, 0, 100, 60));
				Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(50, 30).ToArgb());
				Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(30, 20).ToArgb());

				preview.Borders = Borders.None;
				preview.DrawToBitmap(bitmap, new Rectangle(0, 0, 100, 60));
				Assert.NotEqual(Color.Black.ToArgb(), bitmap.GetPixel(30, 20).ToArgb());
			}
		}

		[Fact]
		public void ToolStripHasNoBorderLine()
		{
			McToolStrip strip = new McToolStrip();
			Assert.IsType<ToolStripSystemRendererWithoutLine>(strip.Renderer);
			strip.Location = new Point(3, 4);
			Assert.Equal(new Point(3, 4), strip.Location);
		}

		// A control that fills itself with one colour.
		private class Filled : McControlBase
		{
			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);
				e.Graphics.Clear(Color.Red);
			}
		}

		[Fact]
		public void ControlBasePaintsThroughItsBuffer()
		{
			Filled control = new Filled();
			using (Form form = UI.Show(control))
			{
				control.Size = new Size(40, 30);
				control.Refresh();
				Application.DoEvents();
				using (Bitmap screen = new Bitmap(40, 30))
				using (Graphics g = Graphics.FromImage(screen))
				{
					g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, screen.Size);
					Assert.Equal(Color.Red.ToArgb(), screen.GetPixel(20, 15).ToArgb());
				}
			}
		}
	}
}
