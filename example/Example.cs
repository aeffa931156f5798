using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Pelvira.Controls.BranelorPropertyGrid.Base;
using Renlelia.DataSources;
using Renlelia.GUI.Controls;
using Renlelia.Types.Generics;

namespace Example
{
	/// <summary>
	/// Shows the property grid, the header strips, a check button and a border preview in one form,
	/// and prints the value of a formula cell.
	/// </summary>
	public static class Program
	{
		public class Settings
		{
			[Category("Page"), Description("Title of the page")] public string Title { get; set; } = "Report";
			[Category("Page")] public int Copies { get; set; } = 1;
			[Category("Page")] public bool Landscape { get; set; }
			[Category("Look")] public double Zoom { get; set; } = 1.5;
			[Category("Look")] public Color Ink { get; set; } = Color.Navy;
			[Category("Look")] public ContentAlignment Align { get; set; } = ContentAlignment.MiddleCenter;
			[Category("Look")] public Point Origin { get; set; } = new Point(10, 20);
		}

		private class Owner : IDataSourceOwner { }

		// The header strips take their items in a settable array.
		private class Items<T> : CustomArrayWithSeter<T>
		{
			private List<T> items = new List<T>();
			public Items<T> Add(T item) { items.Add(item); return this; }
			public override int Count { get { return items.Count; } }
			protected override T getValue(int index) { return items[index]; }
			protected override void setValue(int index, T value) { base.setValue(index, value); items[index] = value; }
		}

		[STAThread]
		public static void Main()
		{
			SimpleDataSource cells = new SimpleDataSource(new Owner(), 1, 1);
			cells.Records[0].Items[0].BackValue = "=ROUND(PI*2;2)";
			Console.WriteLine("=ROUND(PI*2;2) is " + cells.Records[0].Items[0].FrontValue);

			Form form = new Form { Text = "Example", ClientSize = new Size(560, 420) };
			BranelorPropertyGrid grid = new BranelorPropertyGrid { Bounds = new Rectangle(250, 40, 300, 370) };
			grid.SelectedObject = new Settings();

			HorizontalCordLine columns = new HorizontalCordLine { Bounds = new Rectangle(40, 10, 500, 24) };
			columns.Columns = new Items<Column>().Add(new Column(columns, 60, "A")).Add(new Column(columns, 60, "B")).Add(new Column(columns, 60, "C"));
			VerticalCordLine rows = new VerticalCordLine { Bounds = new Rectangle(10, 40, 30, 150) };
			rows.Rows = new Items<Row>().Add(new Row(rows, 20, "1")).Add(new Row(rows, 20, "2")).Add(new Row(rows, 20, "3"));

			CheckButton button = new CheckButton { Text = "Bold", Bounds = new Rectangle(60, 60, 120, 40) };
			BorderPreview borders = new BorderPreview { Bounds = new Rectangle(60, 120, 160, 100) };

			form.Controls.AddRange(new Control[] { grid, columns, rows, button, borders });
			Application.Run(form);
		}
	}
}
