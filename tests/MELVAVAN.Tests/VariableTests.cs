/*
 * Drives the dialogs that add and edit variables under a component from the tree's context menu,
 * for attribute values, constant probabilities, attribute probabilities and ArcToolbox functions.
 * It checks the message boxes that refuse bad input and the object stored in the new node's Tag.
 * Answers are queued with Ui.Answer before the menu call that opens a dialog, and message boxes
 * that a dialog opens take the answers queued next. Editing through Properties keeps the same
 * object and moves it to the node's new name. The last two tests call ValidName and
 * StartProbabilities directly.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.GeoprocessingUI;
using Xunit;

namespace MELVAVAN.Tests
{
	/// <summary>
	/// Jobs 12 to 15: the variables added under a component from the tree's context menu.
	/// </summary>
	public class VariableTests
	{
		/// <summary>
		/// Fills the name, the field when one is given, and the scheme, then presses Apply. The
		/// refusals are queued inside the answer, so they go to the message boxes Apply opens. When
		/// there are any, Cancel is pressed to close the dialog afterwards.
		/// </summary>
		public static Action<Form> Variable(string name, string field, string scheme, params Action<Form>[] refusals)
		{
			return form =>
			{
				Ui.Find<TextBox>(form, "tboxName").Text = name;
				if (field != null) Ui.Find<ComboBox>(form, "cboxField").SelectedItem = field;
				Ui.Find<ComboBox>(form, "cboxScheme").SelectedItem = scheme;
				Ui.Answer(refusals);
				Ui.Press(form, "Apply");
				if (refusals.Length > 0) Ui.Press(form, "Cancel");
			};
		}

		[Fact]
		public void AttributeValueIsAddedEditedCheckedAndDeleted()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest");
					Ui.Answer(Variable("Soil", "Soil", "Default-Ascii"));
					s.TreeMenu("Susceptibility", "Add", "Attribute Value...");
					MELVAVANAttr soil = (MELVAVANAttr)s.Node("Susceptibility/Soil").Tag;
					Assert.Equal("Default-Ascii", soil.scheme);
					Assert.Equal("Soil", soil.field);

					// A blank name, a name with a space, and a field whose entries are not states
					// of the scheme are each refused, so no node is added.
					Ui.Answer(Variable("", "Soil", "Default-Ascii", Ui.Message("Names cannot be blank")));
					s.TreeMenu("Susceptibility", "Add", "Attribute Value...");
					Ui.Answer(Variable("Soil type", "Soil", "Default-Ascii", Ui.Message("Names cannot have spaces")));
					s.TreeMenu("Susceptibility", "Add", "Attribute Value...");
					Ui.Answer(Variable("Care", "Practice", "Default-Ascii", Ui.Message("Attributes entries do not belong to selected scheme")));
					s.TreeMenu("Management/Forest", "Add", "Attribute Value...");
					Assert.Equal(1, s.Node("Susceptibility").Nodes.Count);
					Assert.Empty(s.Node("Management/Forest").Nodes);

					Ui.Answer(form => Ui.Press(form, "Cancel"));
					s.TreeMenu("Susceptibility", "Table...");
					Ui.Answer(form =>
					{
						Assert.Equal("Soil", Ui.Find<TextBox>(form, "tboxName").Text);
						Variable("Erosion", "Erosion", "Default-Type")(form);
					});
					// Properties opens the same dialog filled from the variable. Renaming it to
					// Erosion moves the same object to the new path and updates its field.
					s.TreeMenu("Susceptibility/Soil", "Properties...");
					Assert.Same(soil, s.Node("Susceptibility/Erosion").Tag);
					Assert.Equal("Erosion", soil.field);
					Assert.Null(s.Node("Susceptibility").Tag);

					// Delete asks for confirmation, and Yes removes the node.
					Ui.Answer(Ui.Message("delete Erosion", "Yes"));
					s.TreeMenu("Susceptibility/Erosion", "Delete...");
					Assert.Empty(s.Node("Susceptibility").Nodes);
				});
			}
		}

		[Fact]
		public void ConstantProbabilityKeepsPercentagesPerState()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest");
					Ui.Answer(form =>
					{
						Ui.Find<ComboBox>(form, "cboxScheme").SelectedItem = "Default-Ascii";
						DataTable rows = (DataTable)Ui.Find<DataGrid>(form, "grid_mixed").DataSource;
						// The first state starts at 33; the three new percentages sum to 100.
						Assert.Equal(33, rows.Rows[0]["Percentage"]);
						rows.Rows[0]["Percentage"] = 25;
						rows.Rows[1]["Percentage"] = 25;
						rows.Rows[2]["Percentage"] = 50;
						// Each answer goes to the next message box, so they are queued in the
						// order the edits and Apply presses below raise them. Only the last Apply
						// is accepted.
						Ui.Answer(Ui.Message("States cannot contain '.'"), Ui.Message("Please enter a name for variable"), Ui.Message("States cannot contain '-'"), Ui.Message("States cannot contain '-'"), Ui.Message("Please enter a percentage for each state"));
						TextBox name = Ui.Find<TextBox>(form, "tboxName");
						name.Text = "a.b";
						name.Text = "";
						Ui.Press(form, "Apply");
						name.Text = "Slope-2";
						Ui.Press(form, "Apply");
						name.Text = "Slope";
						rows.Rows[2]["Percentage"] = DBNull.Value;
						Ui.Press(form, "Apply");
						rows.Rows[2]["Percentage"] = 50;
						Ui.Press(form, "Apply");
					});
					s.TreeMenu("Sensitivity", "Add", "Constant Probability...");
					MELVAVANConstPercent slope = (MELVAVANConstPercent)s.Node("Sensitivity/Slope").Tag;
					Assert.Equal(new int[] { 25, 25, 50 }, slope.percent);
					// 25, 25 and 50 percent become probabilities 0.25, 0.25 and 0.5.
					Assert.Equal(new float[] { 0.25f, 0.25f, 0.5f }, slope.StartProbabilities(s.Case.GetScheme("Default-Ascii")));

					Ui.Answer(form =>
					{
						DataTable rows = (DataTable)Ui.Find<DataGrid>(form, "grid_mixed").DataSource;
						// The dialog reopens with the stored percentages, and the edit changes the
						// same object's array.
						Assert.Equal(50, rows.Rows[2]["Percentage"]);
						rows.Rows[2]["Percentage"] = 70;
						Ui.Press(form, "Apply");
					});
					s.TreeMenu("Sensitivity/Slope", "Properties...");
					Assert.Equal(70, slope.percent[2]);
				});
			}
		}

		[Fact]
		public void AttributeProbabilityTakesOneFieldPerState()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest");
					Ui.Answer(form =>
					{
						Ui.Find<TextBox>(form, "tboxName").Text = "Hazard";
						ComboBox schemes = Ui.Find<ComboBox>(form, "cboxScheme");
						// The scheme list starts on Default-Ascii. Apply with the per-state fields
						// still empty is refused.
						Assert.Equal("Default-Ascii", schemes.SelectedItem);
						schemes.SelectedItem = "Default-Management";
						Ui.Answer(Ui.Message("Please select a field for each state"));
						Ui.Press(form, "Apply");
						DataGrid grid = Ui.Find<DataGrid>(form, "datagrid");
						string[] fields = { "PctLow", "PctModerate", "PctHigh" };
						// Each state row picks its field in column 1 from a combo that does not
						// offer Soil.
						for (int row = 0; row < fields.Length; row++)
						{
							SchemeTests.ClickCell(grid, row, 1);
							ComboBox combo = (ComboBox)((DataGridTextBoxColumn)grid.TableStyles[0].GridColumnStyles[1]).TextBox.Controls[0];
							Assert.DoesNotContain("Soil", combo.Items.Cast<object>());
							combo.SelectedItem = fields[row];
						}
						Ui.Press(form, "Apply");
					});
					s.TreeMenu("Management/Forest", "Add", "Attribute Probability...");
					// Hazard is stored with one field name per state and the chosen scheme.
					MELVAVANAttrPercent hazard = (MELVAVANAttrPercent)s.Node("Management/Forest/Hazard").Tag;
					Assert.Equal(new string[] { "PctLow", "PctModerate", "PctHigh" }, hazard.percentfield);
					Assert.Equal("Default-Management", hazard.scheme);

					Ui.Answer(form =>
					{
						Assert.Equal("PctHigh", ((DataTable)Ui.Find<DataGrid>(form, "datagrid").DataSource).Rows[2]["Percentage"]);
						Ui.Find<TextBox>(form, "tboxName").Text = "Danger";
						Ui.Press(form, "Apply");
					});
					s.TreeMenu("Management/Forest/Hazard", "Properties...");
					Assert.Same(hazard, s.Node("Management/Forest/Danger").Tag);
					hazard.Initialise(null, s.Layer.FeatureClass);
					// Initialise leaves in cl_pctfld[2] the index that FindField gives for
					// PctHigh.
					Assert.Equal(s.Layer.FeatureClass.FindField("PctHigh"), hazard.cl_pctfld[2]);
				});
			}
		}

		[Fact]
		public void ToolboxFunctionNeedsAToolWithTheThreeParameters()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest");
					// Sets the tool name, then fills the rest through Variable with no field, so
					// the field combo is not touched.
					Action<Form> tool(string name, params Action<Form>[] refusals)
					{
						return form =>
						{
							Ui.Find<TextBox>(form, "tboxTool").Text = name;
							Variable("Area", null, "Default-Ascii", refusals)(form);
						};
					}
					Ui.Answer(tool("", Ui.Message("Tool name cannot be blank")));
					s.TreeMenu("Susceptibility", "Add", "ArcToolbox Function...");
					// With the host's own toolbox, Buffer is not found.
					Ui.Answer(tool("Buffer", Ui.Message("Tool not found in ArcToolbox")));
					s.TreeMenu("Susceptibility", "Add", "ArcToolbox Function...");
					// Swapping appArcGIS for a fake whose ShapeArea tool has two parameters gets
					// the tool refused. Restoring the host lets ShapeArea through.
					s.Case.appArcGIS = new TwoParameterToolbox(s.Host);
					Ui.Answer(tool("ShapeArea", Ui.Message("Tool does not have required input/output parameters")));
					s.TreeMenu("Susceptibility", "Add", "ArcToolbox Function...");
					s.Case.appArcGIS = s.Host;
					Ui.Answer(tool("ShapeArea"));
					s.TreeMenu("Susceptibility", "Add", "ArcToolbox Function...");
					MELVAVANDerivedAttr area = (MELVAVANDerivedAttr)s.Node("Susceptibility/Area").Tag;
					Assert.Equal("ShapeArea", area.toolname);

					Ui.Answer(form =>
					{
						Assert.Equal("ShapeArea", Ui.Find<TextBox>(form, "tboxTool").Text);
						Ui.Find<TextBox>(form, "tboxName").Text = "Size";
						Ui.Press(form, "Apply");
					});
					s.TreeMenu("Susceptibility/Area", "Properties...");
					Assert.Same(area, s.Node("Susceptibility/Size").Tag);
				});
			}
		}

		/// <summary>
		/// The host's application with a toolbox whose ShapeArea tool has only two parameters.
		/// </summary>
		private class TwoParameterToolbox : IApplication, IExtension, IArcToolboxExtension, IArcToolbox, IGPTool
		{
			/// <summary>
			/// Document and hWnd are read from this host.
			/// </summary>
			private IApplication m_host;

			public TwoParameterToolbox(IApplication host) { m_host = host; }
			public IDocument Document { get { return m_host.Document; } }
			public int hWnd { get { return m_host.hWnd; } }
			/// <summary>
			/// Every lookup returns this object, whatever CLSID or tool name is asked for, so the
			/// add-in reaches ParameterInfo below.
			/// </summary>
			public IExtension FindExtensionByCLSID(UID id) { return this; }
			public void Startup(ref object data) { }
			public void Shutdown() { }
			public IArcToolbox ArcToolbox { get { return this; } }
			public IGPTool GetToolbyNameString(string name) { return this; }
			public void Execute(IArray values, ITrackCancel cancel, IGPEnvironmentManager env, IGPMessages messages) { }

			/// <summary>
			/// Each read builds a new array of two default parameters.
			/// </summary>
			public IArray ParameterInfo
			{
				get
				{
					IArray parameters = new ArrayClass();
					parameters.Add(new GPParameterClass());
					parameters.Add(new GPParameterClass());
					return parameters;
				}
			}
		}

		[Fact]
		public void NamesAreCheckedForBlanksSpacesDotsAndDashesInThatOrder()
		{
			// Each bad name also holds every later fault, so the message shows which check runs
			// first. A good name sets the message to empty, replacing the old text.
			MELVAVANAttr attr = new MELVAVANAttr();
			string message = "left over";
			Assert.True(attr.ValidName("Soil_1", ref message));
			Assert.Equal("", message);
			Assert.False(attr.ValidName("", ref message));
			Assert.Equal("Names cannot be blank...", message);
			Assert.False(attr.ValidName("a b.c-d", ref message));
			Assert.Equal("Names cannot have spaces...", message);
			Assert.False(attr.ValidName("b.c-d", ref message));
			Assert.Equal("Names cannot contain '.'...", message);
			Assert.False(attr.ValidName("c-d", ref message));
			Assert.Equal("Names cannot contain '-'...", message);
		}

		[Fact]
		public void StartProbabilitiesAreUniformOrTheNormalisedPercentages()
		{
			MELVAVANScheme three = new MELVAVANSchemeDiscrete();
			three.addState("Low", 0);
			three.addState("Moderate", 0);
			three.addState("High", 0);
			// A plain attribute gives each of the three states 1/3.
			float third = 1f / 3;
			Assert.Equal(new float[] { third, third, third }, new MELVAVANAttr().StartProbabilities(three));
			MELVAVANConstPercent constant = new MELVAVANConstPercent();
			// Only the first three percentages, one per state, are used. 20, 20 and 60 divided by
			// 100, which is also their sum, give 0.2, 0.2 and 0.6.
			constant.percent = new int[] { 20, 20, 60, 99 };
			Assert.Equal(new float[] { 0.2f, 0.2f, 0.6f }, constant.StartProbabilities(three));
		}
	}
}
