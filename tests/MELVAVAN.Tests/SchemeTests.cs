/*
 * Tests the scheme manager dialog, and tests the discrete and range scheme classes directly.
 * Dialog tests queue answers with Ui.Answer before pressing the button that opens each dialog,
 * including nested ones such as Enter's value prompt and NewScheme's choice form. ClickCell and
 * Invoke reach protected Control methods through reflection, so grid clicks, focus loss and cell
 * editors act as they would under a real mouse. The unit tests pin down how entries match values
 * of mixed types and blanks, and how range breaks bound their states.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using Xunit;

namespace MELVAVAN.Tests
{
	/// <summary>
	/// Job 9, the scheme manager, and the discrete and range schemes it edits.
	/// </summary>
	public class SchemeTests
	{
		/// <summary>
		/// Answers the string dialog of the ArcObjects stand-in with a value.
		/// </summary>
		private static Action<Form> Enter(string value)
		{
			// Used as a queued answer to each value prompt the manager raises on Add State or Add
			// Entry.
			return form =>
			{
				Ui.Find<TextBox>(form, "tboxValue").Text = value;
				Ui.Press(form, "OK");
			};
		}

		private static void NewScheme(Form manager, string name, string kind)
		{
			// The answer fills the new-scheme form with the name, picks the kind by its radio
			// button (Ranges or Discrete) and applies; the button press that follows opens the
			// form.
			Ui.Answer(choice =>
			{
				Ui.Find<TextBox>(choice, "tboxName").Text = name;
				Ui.Press(choice, kind);
				Ui.Press(choice, "Apply");
			});
			Ui.Press(manager, "btnNewScheme");
		}

		private static void Invoke(Control control, string method, EventArgs e)
		{
			// OnMouseDown, OnMouseUp and OnLeave are protected, so they are called through
			// reflection to raise them from outside the control.
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
		}

		/// <summary>
		/// Clicks a grid cell in its middle as the mouse does: the button goes down and up on the
		/// topmost control there, such as the edit box that covers the cell being edited.
		/// </summary>
		public static void ClickCell(DataGrid grid, int row, int column)
		{
			Rectangle cell = grid.GetCellBounds(row, column);
			Point at = new Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2);
			DataGrid.HitTestInfo hit = grid.HitTest(at);
			// The hit test at the cell's centre must report that same cell, which asserts that the
			// cell is on the grid at that point.
			Assert.True(hit.Type == DataGrid.HitTestType.Cell && hit.Row == row && hit.Column == column, "No cell " + row + ", " + column + " on the grid");
			Control target = grid;
			// Each step moves the point into the child's own coordinates, so a centre at (150, 40)
			// over an edit box at (100, 30) becomes (50, 10); a hidden child ends the walk.
			for (Control child = grid.GetChildAtPoint(at); child != null && child.Visible; child = target.GetChildAtPoint(at))
			{
				at.Offset(-child.Left, -child.Top);
				target = child;
			}
			Invoke(target, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0));
			Invoke(target, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0));
		}

		[Fact]
		public void RangeSchemeTakesOrderedBreaksAndAMinimumBelowThemWhileBuiltInsAreReadOnly()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest");
					Ui.Answer(form =>
					{
						ComboBox schemes = Ui.Find<ComboBox>(form, "cboxSchemes");
						// Every built-in scheme blocks both adding entries and deleting the
						// scheme.
						foreach (string builtIn in new string[] { "Default-Ascii", "Default-Type", "Default-Management", "DefaultYesNo", "Default-Ascii-5pt", "Default-Management-5pt" })
						{
							schemes.SelectedItem = builtIn;
							Assert.False(Ui.Find<Button>(form, "btnAddEntry").Enabled, builtIn);
							Assert.False(Ui.Find<Button>(form, "btnDelScheme").Enabled, builtIn);
						}
						NewScheme(form, "Slope", "Ranges");
						Assert.True(Ui.Find<Button>(form, "btnAddEntry").Enabled);
						// The two presses of Add State take Flat, then Steep.
						Ui.Answer(Enter("Flat"), Enter("Steep"));
						Ui.Press(form, "btnAddState");
						Ui.Press(form, "btnAddState");
						// Three presses take four answers: the first enters 10, the second enters
						// 5, which is below 10 and refused with a message, and the third enters
						// 20.
						Ui.Answer(Enter("10"), Enter("5"), Ui.Message("Attempt to add improper entry"), Enter("20"));
						Ui.Press(form, "btnAddEntry");
						Ui.Press(form, "btnAddEntry");
						Ui.Press(form, "btnAddEntry");
						TextBox min = Ui.Find<TextBox>(form, "tboxMinValue");
						// A minimum of 10 equals the first break and is refused; 9.5 is accepted,
						// and the minimum itself takes the first state, Flat.
						Ui.Answer(Ui.Message("Attempt to set minimum greater than first range value"));
						min.Text = "10";
						min.Text = "9.5";
						Ui.Press(form, "OK");
					});
					s.Click("Tools", "Scheme Manager");
					MELVAVANSchemeRange slope = (MELVAVANSchemeRange)s.Case.GetScheme("Slope");
					Assert.Equal(new object[] { 10.0, 20.0 }, slope.Vals.ToArray());
					Assert.Equal(9.5, slope.MinVal);
					Assert.Equal("Flat", slope.LabelOf(9.5));
				});
			}
		}

		[Fact]
		public void SchemeManagerEditsStatesEntriesColoursAndDescriptions()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest");
					s.Close();
					Ui.Answer(Ui.Message("MELVAVAN case must be opened first"));
					s.Click("Tools", "Scheme Manager");
					s.NewCase("Forest");
					Ui.Answer(form =>
					{
						NewScheme(form, "Kind", "Discrete");
						// Four presses take six answers: A and B are added, 2C is refused for not
						// starting with a letter, and a second A is refused as a duplicate.
						Ui.Answer(Enter("A"), Enter("B"), Enter("2C"), Ui.Message("States must start with character"), Enter("A"), Ui.Message("States already contains A"));
						for (int i = 0; i < 4; i++) Ui.Press(form, "btnAddState");
						// Three presses add x and y and refuse a second x.
						Ui.Answer(Enter("x"), Enter("y"), Enter("x"), Ui.Message("Entries already contains x"));
						for (int i = 0; i < 3; i++) Ui.Press(form, "btnAddEntry");

						DataGrid entries = Ui.Find<DataGrid>(form, "gridEntries");
						// Clicking row 1, column 1 puts the editor on y's label. The column's text
						// box hosts a combo box of states, and choosing B changes the case's
						// scheme at once, before OK, while x keeps A.
						ClickCell(entries, 1, 1);
						ComboBox label = (ComboBox)((DataGridTextBoxColumn)entries.TableStyles[0].GridColumnStyles[1]).TextBox.Controls[0];
						label.SelectedItem = "B";
						Assert.Equal("B", s.Case.GetScheme("Kind").LabelOf("y"));
						Assert.Equal("A", s.Case.GetScheme("Kind").LabelOf("x"));

						DataGrid states = Ui.Find<DataGrid>(form, "gridStates");
						((ColorDialog)form.GetType().GetField("cdlgStates", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Color = Color.Red;
						Ui.Answer(dialog => Ui.Press(dialog, "OK"));
						ClickCell(states, 1, 0);
						// B cannot be deleted while y uses it. Up then moves the selected state B
						// above A, and Delete Entry removes the selected entry, y.
						Ui.Answer(Ui.Message("State 'B' must be deleted from entries first"));
						Ui.Press(form, "btnDelState");
						Ui.Press(form, "btnUp");
						Ui.Press(form, "btnDelEntry");

						TextBox description = Ui.Find<TextBox>(form, "tboxDesc");
						description.Text = "Two kinds";
						// The description is taken when the box loses focus, which is raised here
						// through OnLeave.
						Invoke(description, "OnLeave", EventArgs.Empty);

						NewScheme(form, "Spare", "Discrete");
						Ui.Press(form, "btnDelScheme");
						Ui.Press(form, "OK");
					});
					s.Click("Tools", "Scheme Manager");
					MELVAVANScheme kind = s.Case.GetScheme("Kind");
					// Red is stored as 0xFF, with red in the low byte, and A keeps the colour 0.
					Assert.Equal(new object[] { "B", "A" }, kind.States.ToArray());
					Assert.Equal(new object[] { 0xFF, 0 }, kind.Colors.ToArray());
					Assert.Equal(new object[] { "x" }, kind.Vals.ToArray());
					Assert.Equal("A", kind.LabelOf("x"));
					Assert.Equal("Two kinds", kind.description);
					Assert.Null(s.Case.GetScheme("Spare"));
				});
			}
		}

		[Fact]
		public void SchemeInUseUnderManagementIsKeptAndAVariableWhoseSchemeIsGoneAsksForOne()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest");
					// The scheme is added straight to the case's list, with each state also an
					// entry for its own name.
					MELVAVANScheme care = new MELVAVANSchemeDiscrete();
					care.name = "Care";
					foreach (string state in new string[] { "Good", "Fair", "Poor" })
					{
						care.addState(state, 0);
						care.addEntry(state, state);
					}
					s.Case.schemes.Add(care);
					// Practice reads the Practice field and Share has no field; both use Care.
					Ui.Answer(VariableTests.Variable("Practice", "Practice", "Care"), VariableTests.Variable("Share", null, "Care"));
					s.TreeMenu("Management/Forest", "Add", "Attribute Value...");
					s.TreeMenu("Management/Forest", "Add", "Constant Probability...");
					Ui.Answer(form =>
					{
						Ui.Find<ComboBox>(form, "cboxSchemes").SelectedItem = "Care";
						// Deleting Care is refused with a message naming the variable and land use
						// that use it, and the case keeps the same object.
						Ui.Answer(Ui.Message("Scheme in use by Practice for Forest component"));
						Ui.Press(form, "btnDelScheme");
						Ui.Press(form, "OK");
					});
					s.Click("Tools", "Scheme Manager");
					Assert.Same(care, s.Case.GetScheme("Care"));

					// Removing Care from the list directly leaves both variables naming a scheme
					// that is no longer there.
					s.Case.schemes.Remove(care);
					foreach (string variable in new string[] { "Practice", "Share" })
					{
						Ui.Answer(form =>
						{
							// Apply with no scheme chosen asks for one; Cancel then leaves the
							// variable's scheme name as Care.
							Ui.Answer(Ui.Message("Please select a scheme"));
							Ui.Press(form, "Apply");
							Ui.Press(form, "Cancel");
						});
						s.TreeMenu("Management/Forest/" + variable, "Properties...");
						Assert.Equal("Care", ((MELVAVANAttr)s.Node("Management/Forest/" + variable).Tag).scheme);
					}
				});
			}
		}

		[Fact]
		public void DiscreteSchemeMatchesIntegersAcrossTypesAndTreatsBlanksAsPresent()
		{
			MELVAVANSchemeDiscrete type = new MELVAVANSchemeDiscrete();
			// Keys compare as integers: 3, "3" and 3.0 all match, a second entry for 3 is refused,
			// and 2 and non-numbers do not match.
			Assert.True(type.addEntry(1, "Low"));
			Assert.True(type.addEntry(3, "High"));
			Assert.False(type.addEntry(3, "Low"));
			Assert.True(type.hasEntry("3"));
			Assert.True(type.hasEntry(3.0));
			Assert.False(type.hasEntry(2));
			Assert.False(type.hasEntry("many"));
			// A DBNull or empty value counts as present, yet its label is empty.
			Assert.True(type.hasEntry(DBNull.Value));
			Assert.True(type.hasEntry(""));
			Assert.Equal("High", type.LabelOf(3.0));
			Assert.Equal("", type.LabelOf("many"));
			Assert.Equal("", type.LabelOf(DBNull.Value));

			MELVAVANSchemeDiscrete words = new MELVAVANSchemeDiscrete();
			words.addEntry("Good", "Good");
			Assert.Equal("Good", words.LabelOf("Good"));
			// String keys are case-sensitive, so "good" finds no label.
			Assert.Equal("", words.LabelOf("good"));
			// Adding a state twice keeps one copy.
			words.addState("Good", 1);
			words.addState("Good", 2);
			Assert.Equal(1, words.countStates);
			Assert.True(words.usesState("Good"));
		}

		[Fact]
		public void RangeSchemeBreaksAreInclusiveUpperBoundsAboveTheMinimum()
		{
			MELVAVANSchemeRange range = new MELVAVANSchemeRange();
			// Breaks must be numbers above the minimum: 0.0 is refused, the string "10" is refused
			// even though LabelOf parses "20", and a repeated 10 is refused.
			Assert.False(range.addEntry(0.0, "Low"));
			Assert.False(range.addEntry("10", "Low"));
			Assert.True(range.addEntry(10, "Low"));
			Assert.False(range.addEntry(10.0, "High"));
			Assert.True(range.addEntry(20.0, "High"));
			// Each break is an inclusive upper bound. The minimum, 0, gets the first state, and
			// values below it or above the last break get an empty label.
			Assert.Equal("Low", range.LabelOf(0));
			Assert.Equal("Low", range.LabelOf(10));
			Assert.Equal("High", range.LabelOf(10.5));
			Assert.Equal("High", range.LabelOf("20"));
			Assert.Equal("", range.LabelOf(20.5));
			Assert.Equal("", range.LabelOf(-1));
			// hasEntry matches only the minimum or a break exactly, so 15, though inside a range,
			// is not an entry.
			Assert.True(range.hasEntry(0));
			Assert.True(range.hasEntry(20));
			Assert.False(range.hasEntry(15));
			// A value above the last break is out of range, and so is any value on an empty
			// scheme.
			Assert.False(range.inRange(20.5));
			Assert.False(new MELVAVANSchemeRange().inRange(0));
		}

		[Fact]
		public void ValidationReadsTheLayerValues()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest");
					ITable table = s.Layer.FeatureClass;
					MELVAVANScheme type = s.Case.GetScheme("Default-Type");
					// Default-Type accepts the Erosion field's values but not Wetland's, which
					// DefaultYesNo accepts.
					Assert.True(type.validateShallow(table, table.FindField("Erosion")));
					Assert.False(type.validateShallow(table, table.FindField("Wetland")));
					Assert.True(s.Case.GetScheme("DefaultYesNo").validateShallow(table, table.FindField("Wetland")));
					MELVAVANSchemeRange slope = new MELVAVANSchemeRange();
					slope.addEntry(10.0, "Low");
					// With a break at 10 alone Slope fails, and adding 20 lets it pass, so its
					// values fall between the minimum and 20.
					Assert.False(slope.validateShallow(table, table.FindField("Slope")));
					slope.addEntry(20.0, "High");
					Assert.True(slope.validateShallow(table, table.FindField("Slope")));
					Assert.True(slope.validateShallow(table, table.FindField("Erosion")));
					Assert.False(slope.validateShallow(table, table.FindField("Soil")));
					// Blanking the first row's Slope through an update cursor still passes,
					// because blank values count as present.
					ICursor rows = table.Update(null, false);
					IRow row = rows.NextRow();
					row.set_Value(table.FindField("Slope"), DBNull.Value);
					rows.UpdateRow(row);
					Assert.True(slope.validateShallow(table, table.FindField("Slope")));
				});
			}
		}
	}
}
