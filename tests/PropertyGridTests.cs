/*
 * Drives a BranelorPropertyGrid as a user would. Grid sets the grid's size and SelectedObjects,
 * UI.Show places it on a shown form, and the tests find rows by the Label whose text is a property
 * or category name. A row's editor is the non-label control at the label's Top and to its right,
 * and an edit is committed by setting Text and raising OnLeave. Settings holds text, number,
 * boolean, read-only, enum, color, point and custom drop-down properties; Other shares only some
 * of them; Box inside Outer gives an expandable object two levels deep. The tests check layout,
 * write-back, sorting, several selected objects, folding categories and opening rows into their
 * parts.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Pelvira.Controls.BranelorPropertyGrid.Base;
using Xunit;

namespace Tests
{
	public class PropertyGridTests
	{
		/// <summary>
		/// Having exactly two names lets the test check that the Kind combo box lists One and Two
		/// and nothing else.
		/// </summary>
		public enum Kind { One, Two }

		// Drops a list down and picks its second item.
		public class PickEditor : UITypeEditor
		{
			/// <summary>
			/// A drop-down edit style is requested. The test finds a button in the Pick row and
			/// clicks it to reach EditValue.
			/// </summary>
			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
			{
				return UITypeEditorEditStyle.DropDown;
			}

			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
			{
				// The grid must supply IWindowsFormsEditorService through the provider.
				// DropDownControl shows the list, and as soon as the list becomes visible the
				// handler selects "b" and closes it, so the call returns without user input and
				// SelectedItem is "b".
				IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				ListBox list = new ListBox();
				list.Items.AddRange(new object[] { "a", "b" });
				list.VisibleChanged += (sender, e) =>
				{
					if (list.Visible)
					{
						list.SelectedIndex = 1;
						service.CloseDropDown();
					}
				};
				// Only the editor service is given.
				Assert.Null(provider.GetService(typeof(Form)));
				service.DropDownControl(list);
				return list.SelectedItem;
			}
		}

		/// <summary>
		/// The defaults let the tests check what each editor shows before any edit. Fixed has only
		/// a getter, and its row is expected to be disabled.
		/// </summary>
		public class Settings
		{
			[Category("Text"), Description("Name of it")] public string Name { get; set; } = "n";
			[Category("Text")] public int Count { get; set; } = 5;
			[Category("Text")] public bool On { get; set; }
			[Category("Text")] public string Fixed { get { return "f"; } }
			[Category("Numbers")] public double Ratio { get; set; } = 1.5;
			[Category("Numbers")] public Kind Kind { get; set; }
			[Category("Numbers")] public Color Color { get; set; } = Color.Red;
			[Category("Numbers")] public Point Point { get; set; } = new Point(1, 2);
			[Category("Numbers"), Editor(typeof(PickEditor), typeof(UITypeEditor))] public string Pick { get; set; } = "a";
		}

		/// <summary>
		/// Other shares Name and Count with Settings. Note and the rest of Settings are not common
		/// to both, so they are expected to be absent when both objects are selected.
		/// </summary>
		public class Other
		{
			[Category("Text")] public string Name { get; set; } = "o";
			[Category("Text")] public int Count { get; set; } = 5;
			public string Note { get; set; }
		}

		/// <summary>
		/// ExpandableObjectConverter lets Box open into its own rows, and its Corner, a Point,
		/// opens again, giving the two levels the nested test needs.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class Box
		{
			public Point Corner { get; set; } = new Point(3, 4);
		}

		public class Outer
		{
			public Box Box { get; set; } = new Box();
		}

		/// <summary>
		/// Returns the label with exactly this text, or null; the tests use null to show that a row
		/// or description is absent.
		/// </summary>
		private static Label Title(BranelorPropertyGrid grid, string text)
		{
			return grid.Controls.OfType<Label>().FirstOrDefault(x => x.Text == text);
		}

		// The editor control of a row sits beside the label with the property's name.
		private static Control Editor(BranelorPropertyGrid grid, string name)
		{
			// The row is matched by equal Top, so this relies on the editor being laid out level
			// with its label. First throws if no such control exists.
			Label label = Title(grid, name);
			return grid.Controls.Cast<Control>().First(x => !(x is Label) && x.Top == label.Top && x.Left > label.Left);
		}

		/// <summary>
		/// The grid is made to commit the text by raising the protected OnLeave, as leaving the box
		/// would.
		/// </summary>
		private static void Type(Control box, string text)
		{
			box.Text = text;
			UI.Raise(box, "OnLeave", EventArgs.Empty);
		}

		private static BranelorPropertyGrid Grid(params object[] objects)
		{
			BranelorPropertyGrid grid = new BranelorPropertyGrid();
			grid.Size = new Size(300, 400);
			grid.SelectedObjects = objects;
			return grid;
		}

		[Fact]
		public void ShowsEveryPropertyByCategory()
		{
			BranelorPropertyGrid grid = Grid(new Settings());
			using (UI.Show(grid))
			{
				Assert.NotNull(Title(grid, "Text"));
				// The Numbers title lies below Fixed, the last Text row, so each category keeps
				// its rows together.
				Assert.True(Title(grid, "Numbers").Top > Title(grid, "Fixed").Top);
				Assert.Equal("n", Editor(grid, "Name").Text);
				Assert.Equal("5", Editor(grid, "Count").Text);
				Assert.False(((CheckBox)Editor(grid, "On")).Checked);
				Assert.Equal(1.5, double.Parse(Editor(grid, "Ratio").Text));
				Assert.Equal("One", Editor(grid, "Kind").Text);
				Assert.Equal(new[] { "One", "Two" }, ((ComboBox)Editor(grid, "Kind")).Items.Cast<string>());
				Assert.Equal(Color.Red, Editor(grid, "Color").BackColor);
				// The Point row shows the standard converter's text, which depends on the
				// culture's list separator, so the expected value is built the same way.
				Assert.Equal(TypeDescriptor.GetConverter(typeof(Point)).ConvertToString(new Point(1, 2)), Editor(grid, "Point").Text);
				// The Pick editor is a container, and one of its children shows the value's text.
				Assert.Contains(Editor(grid, "Pick").Controls.Cast<Control>(), x => x.Text == "a");
				Assert.Equal("f", Editor(grid, "Fixed").Text);
				Assert.False(Editor(grid, "Fixed").Enabled);

				// A click on a row shows its description; one on a category title finds no row.
				UI.Mouse(Title(grid, "Name"), "OnMouseDown", 5, 5);
				Assert.NotNull(Title(grid, "Name of it"));
				UI.Mouse(grid, "OnMouseDown", 30, Title(grid, "Text").Top - 1);
				Assert.Null(Title(grid, "Name of it"));
			}
		}

		[Fact]
		public void SortingSignsOrderTheRows()
		{
			BranelorPropertyGrid grid = Grid(new Settings());
			// The test expects the signs to filter rows and to order them by the signs' order.
			// Pick, matched by "pi", comes above Point, matched by "po", which pulls Numbers above
			// Text. Name, matched by "n", stays, and Ratio, which matches none, is dropped.
			grid.SortingSigns = new[] { "pi", "po", "n" };
			using (UI.Show(grid))
			{
				Assert.True(Title(grid, "Pick").Top < Title(grid, "Point").Top);
				Assert.True(Title(grid, "Numbers").Top < Title(grid, "Text").Top);
				Assert.NotNull(Title(grid, "Name"));
				Assert.Null(Title(grid, "Ratio"));
			}
		}

		[Fact]
		public void EditsAreWrittenToTheObject()
		{
			Settings settings = new Settings();
			BranelorPropertyGrid grid = Grid(settings);
			using (UI.Show(grid))
			{
				Type(Editor(grid, "Name"), "m");
				Assert.Equal("m", settings.Name);
				Type(Editor(grid, "Count"), "7");
				Assert.Equal(7, settings.Count);
				// Text that does not convert leaves the property at 7 and puts the last good value
				// back in the box.
				Type(Editor(grid, "Count"), "x");
				Assert.Equal(7, settings.Count);
				Assert.Equal("7", Editor(grid, "Count").Text);

				// (2.5).ToString() uses the current culture's decimal separator, so the typed text
				// parses wherever the tests run.
				Type(Editor(grid, "Ratio"), (2.5).ToString());
				Assert.Equal(2.5, settings.Ratio);
				// For a double, a bad entry is marked with red text instead, and the property
				// keeps 2.5.
				Type(Editor(grid, "Ratio"), "bad");
				Assert.Equal(2.5, settings.Ratio);
				Assert.Equal(Color.Red, Editor(grid, "Ratio").ForeColor);

				((ComboBox)Editor(grid, "Kind")).SelectedItem = "Two";
				Assert.Equal(Kind.Two, settings.Kind);
				((CheckBox)Editor(grid, "On")).Checked = true;
				Assert.True(settings.On);

				// Clicking the row's only button runs PickEditor.EditValue, which picks "b"; the
				// row then shows the new value.
				Button button = Editor(grid, "Pick").Controls.OfType<Button>().Single();
				button.PerformClick();
				Assert.Equal("b", settings.Pick);
				Assert.Contains(Editor(grid, "Pick").Controls.Cast<Control>(), x => x.Text == "b");
			}
		}

		[Fact]
		public void SeveralObjectsShowWhatTheyShare()
		{
			Settings settings = new Settings();
			Other other = new Other();
			BranelorPropertyGrid grid = Grid(settings, other);
			using (UI.Show(grid))
			{
				Assert.NotNull(Title(grid, "Count"));
				Assert.Null(Title(grid, "Ratio"));
				Assert.Null(Title(grid, "Note"));
				Assert.Equal("n", Editor(grid, "Name").Text);
				Type(Editor(grid, "Name"), "both");
				Assert.Equal("both", settings.Name);
				Assert.Equal("both", other.Name);
			}
		}

		[Fact]
		public void CategoryTitleFoldsItsRows()
		{
			BranelorPropertyGrid grid = Grid(new Settings());
			grid.ShowCategoryCheckBoxes = true;
			using (UI.Show(grid))
			{
				CategoryEventArgs clicked = null;
				grid.CategoryClick += (sender, e) => clicked = e;
				int numbersTop = Title(grid, "Numbers").Top;
				// A category's check box sits at its title's Top, just as an editor sits level
				// with its label. Clearing the Text box is expected to reach CategoryClick with
				// _isEnabled false.
				grid.Controls.OfType<CheckBox>().First(x => x.Top == Title(grid, "Text").Top).Checked = false;

				// A mouse-down on the Text title folds its rows, hiding Name and moving Numbers
				// up. A second mouse-down unfolds them, and Numbers returns to its first place.
				UI.Mouse(Title(grid, "Text"), "OnMouseDown", 5, 5);
				Assert.False(Editor(grid, "Name").Visible);
				Assert.True(Title(grid, "Numbers").Top < numbersTop);
				Assert.Equal("Text", clicked._categoryIndex._categoryName);
				Assert.False(clicked._categoryIndex._isEnabled);

				UI.Mouse(Title(grid, "Text"), "OnMouseDown", 5, 5);
				Assert.True(Editor(grid, "Name").Visible);
				Assert.Equal(numbersTop, Title(grid, "Numbers").Top);
			}
		}

		[Fact]
		public void PointOpensIntoItsParts()
		{
			Settings settings = new Settings();
			BranelorPropertyGrid grid = Grid(settings);
			using (UI.Show(grid))
			{
				// Point starts closed, with its X and Y rows present but hidden. A mouse-down near
				// the left edge of the Point row opens it: X shows the point's X, and the rows
				// below move down past Y.
				Assert.False(Title(grid, "X").Visible);
				UI.Mouse(grid, "OnMouseDown", 3, Title(grid, "Point").Top + 5);
				Assert.True(Title(grid, "X").Visible);
				Assert.Equal("1", Editor(grid, "X").Text);
				Assert.True(Title(grid, "Pick").Top > Title(grid, "Y").Top);

				// Typing 9 into X writes a new Point(9, 2) back to the object and refreshes the
				// Point row's text.
				Type(Editor(grid, "X"), "9");
				Assert.Equal(new Point(9, 2), settings.Point);
				Assert.Equal(TypeDescriptor.GetConverter(typeof(Point)).ConvertToString(new Point(9, 2)), Editor(grid, "Point").Text);

				UI.Mouse(grid, "OnMouseDown", 3, Title(grid, "Point").Top + 5);
				Assert.False(Title(grid, "X").Visible);
			}

			// Closing a row closes the rows opened under it too.
			BranelorPropertyGrid nested = Grid(new Outer());
			using (UI.Show(nested))
			{
				UI.Mouse(nested, "OnMouseDown", 3, Title(nested, "Box").Top + 5);
				// Corner lies one level under Box and is toggled at x 15 instead of 3.
				UI.Mouse(nested, "OnMouseDown", 15, Title(nested, "Corner").Top + 5);
				Assert.True(Title(nested, "X").Visible);
				UI.Mouse(nested, "OnMouseDown", 3, Title(nested, "Box").Top + 5);
				Assert.False(Title(nested, "X").Visible);
				// Reopening Box shows Corner again, but Corner stays closed, so X remains hidden.
				UI.Mouse(nested, "OnMouseDown", 3, Title(nested, "Box").Top + 5);
				Assert.True(Title(nested, "Corner").Visible);
				Assert.False(Title(nested, "X").Visible);
			}
		}
	}
}
