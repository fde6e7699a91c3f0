/*
 * Builds cases through the tree's context menus and dialogs, runs components on the sample layer,
 * and checks the result fields by reading the layer's CSV file back. AttributeCase is the shared
 * setup. It adds Soil and Slope under Susceptibility and fills every classification table through
 * Table, so that each node copies a chosen parent and the expected states are easy to trace. Run
 * answers the completion message and clicks a run item, and Values reads one run field feature by
 * feature. Some tests add schemes and fields straight onto the case and layer objects.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using Xunit;

namespace MELVAVAN.Tests
{
	/// <summary>
	/// Jobs 19 to 21 and 6: runs of the networks on the layer, their removal and maps, and the
	/// networks saved with the case.
	/// </summary>
	public class RunTests
	{
		/// <summary>
		/// Opens a node's table, shows it in full and sets each row's outcome from its parent
		/// states, then Accept.
		/// </summary>
		private static void Table(Session s, string node, Func<DataRow, string> outcome)
		{
			Ui.Answer(form =>
			{
				// The last column is the node's outcome. It is made writable so each row can be
				// set, and the delegate gets the whole row so it can read parent states by column
				// name or index.
				DataGrid grid = Ui.Find<DataGrid>(form, "grid_tc");
				if (Ui.Find<RadioButton>(form, "rdbReduced").Checked) Ui.Press(form, "rdbReduced");
				DataTable table = (DataTable)grid.DataSource;
				int last = table.Columns.Count - 1;
				table.Columns[last].ReadOnly = false;
				foreach (DataRow row in table.Rows) row[last] = outcome(row);
				Ui.Press(form, "Accept");
			});
			// The answer is queued before the menu click that opens the table dialog.
			s.TreeMenu(node, "Table...");
		}

		/// <summary>
		/// A case on Forest and Urban whose Susceptibility has Soil from its field and Slope, a
		/// constant 25/25/50 over Low/Moderate/High. With Soil High, Susceptibility is Moderate for
		/// a Low slope and High otherwise; else it follows Soil. Likelihood and Risk follow their
		/// first parent, Consequence its second.
		/// </summary>
		private static void AttributeCase(Session s, bool network = false)
		{
			s.NewCase("Forest", "Urban");
			if (network)
			{
				s.NetworkAssets();
				// Forest: economic categories High, the others Low; Urban all Low.
				string[] high = { "High", "Low" }, low = { "Low", "Low" };
				Ui.Answer(TableTests.Assets(new string[][] { high, low, low }, "Strong", "Medium", "Medium", "None"));
				s.TreeMenu("Asset_Value", "Table...");
			}
			// The two answers are used in order. The Attribute Value dialog ties Soil to the
			// layer's Soil field with Default-Ascii, and the Constant Probability dialog names the
			// variable Slope and gives its three rows 25, 25 and 50.
			Ui.Answer(VariableTests.Variable("Soil", "Soil", "Default-Ascii"), form =>
			{
				Ui.Find<TextBox>(form, "tboxName").Text = "Slope";
				DataTable rows = (DataTable)Ui.Find<DataGrid>(form, "grid_mixed").DataSource;
				rows.Rows[0]["Percentage"] = 25;
				rows.Rows[1]["Percentage"] = 25;
				rows.Rows[2]["Percentage"] = 50;
				Ui.Press(form, "Apply");
			});
			s.TreeMenu("Susceptibility", "Add", "Attribute Value...");
			s.TreeMenu("Susceptibility", "Add", "Constant Probability...");
			// For example, Soil High with Slope Low gives Moderate, Soil High with Slope Moderate
			// gives High, and Soil Low gives Low whatever the slope.
			Table(s, "Susceptibility", row => (string)row["Soil"] != "High" ? (string)row["Soil"] : (string)row["Slope"] == "Low" ? "Moderate" : "High");
			foreach (string node in s.TableNodes())
			{
				// Because && binds tighter than ||, Asset_Value is skipped only when its value
				// comes from the network, while Susceptibility is always skipped because its table
				// is already set.
				if (node == "Susceptibility" || node == "Asset_Value" && s.Case.assetsUseNetwork) continue;
				// Consequence copies column 1, its second parent; any other table with a parent
				// column copies column 0; a table with only its outcome column gets Good under
				// Management and Low elsewhere.
				Table(s, node, row => node == "Consequence" ? (string)row[1] : row.Table.Columns.Count > 1 ? (string)row[0] : node.StartsWith("Management") ? "Good" : "Low");
			}
		}

		private static void Run(Session s, string node, string item, int run)
		{
			// The message names the run number and the field it wrote, which is the node, an
			// underscore and the number; item is Run... for a new run or Run N to repeat one.
			Ui.Answer(Ui.Message("Run " + run + " completed, " + node + "_" + run + " field updated"));
			s.TreeMenu(node, item);
		}

		/// <summary>
		/// The values of a field, read back from the layer's file, one per feature.
		/// </summary>
		private static string[] Values(Session s, string field)
		{
			// Reading the file rather than the open layer checks what was written to disk;
			// Convert.ToString turns null and DBNull into empty strings, which is how features
			// outside the case's land uses show.
			CsvFeatureClass file = new CsvFeatureClass(s.LayerFile);
			int index = file.FindField(field);
			Assert.True(index != -1, "No field " + field);
			ICursor cursor = file.Search(null, false);
			System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
			for (IRow row = cursor.NextRow(); row != null; row = cursor.NextRow()) values.Add(Convert.ToString(row.get_Value(index)));
			return values.ToArray();
		}

		[Fact]
		public void RunWritesTheMostLikelyStateAndItsUncertainty()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					AttributeCase(s);
					Run(s, "Susceptibility", "Run...", 1);
					// Features: Forest (Soil High, Low), Pasture x2, Urban (Low, Moderate), Cropland x2.
					Assert.Equal(new string[] { "High", "Low", "", "", "Low", "Moderate", "", "" }, Values(s, "Susceptibility_1"));
					// Uncertainty is the share not on the chosen state: a High soil gives High at
					// 75%, so 25; a Low soil is certain, so 0.
					Assert.Equal(new string[] { "25", "0", "", "", "0", "0", "", "" }, Values(s, "SusceptibilityUncertainty_1"));
					// Risk and Likelihood copy their first parent, so run 2 gives the same states
					// as Susceptibility.
					Run(s, "Risk", "Run...", 2);
					Assert.Equal(new string[] { "High", "Low", "", "", "Low", "Moderate", "", "" }, Values(s, "Risk_2"));
					// Run numbers belong to the case, so Susceptibility's menu lists Run 2 even
					// though only Risk ran it.
					Assert.Contains("Run 2", s.TreeMenu("Susceptibility"));

					// The four answers go in order: save the case, the case file, save the
					// networks, and the network file name.
					Ui.Answer(Ui.Message("Do you want to save current case", "Yes"), Ui.File(Path.Combine(s.Dir, "run.xlu")), Ui.Message("save network file", "Yes"), Ui.File(Path.Combine(s.Dir, "nets.dne")));
					s.Click("MELVAVAN Case", "Close");
					// Networks are saved one per land use, with the land use added to the chosen
					// name after a space.
					Netica.BNet forest = new Netica.ApplicationClass().NewStream(Path.Combine(s.Dir, "nets Forest.dne"), "").ReadBNet(0);
					Assert.Equal("Forest", forest.Title);
					Assert.Equal(new string[] { "Soil", "Slope" }, new string[] { forest.Nodes["Susceptibility"].Parents[0].Name, forest.Nodes["Susceptibility"].Parents[1].Name });
					// With Soil High, Slope puts 25% on Moderate and 75% on High, the state at
					// index 2; Risk's belief matches because it copies along first parents.
					forest.Nodes["Soil"].EnterFinding("High");
					Assert.Equal(0.75, forest.Nodes["Susceptibility"].GetBelief(2), 6);
					Assert.Equal(0.75, forest.Nodes["Risk"].GetBelief(2), 6);
					Assert.True(File.Exists(Path.Combine(s.Dir, "nets Urban.dne")));
				});
			}
		}

		[Fact]
		public void RunNeedsEveryTableAndRerunsIntoItsOwnFields()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest");
					Ui.Answer(Ui.Message("Classification table for 'Management' land useForest component needs to be created"));
					// Running before every classification table exists names the missing table and
					// adds no field.
					s.TreeMenu("Risk", "Run...");
					Assert.Equal(-1, s.Layer.FeatureClass.FindField("Risk_1"));
					s.Close();
					AttributeCase(s);
					Run(s, "Risk", "Run...", 1);
					// After Risk's table changes, choosing Run 1 writes over Risk_1 instead of
					// starting run 2, so the count stays at 1.
					Table(s, "Risk", row => "Moderate");
					Run(s, "Risk", "Run 1", 1);
					Assert.Equal(new string[] { "Moderate", "Moderate", "", "", "Moderate", "Moderate", "", "" }, Values(s, "Risk_1"));
					Assert.Equal(1, s.Case.RunCount());
				});
			}
		}

		[Fact]
		public void RunEntersPercentagesFromFieldsAndToolResults()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					AttributeCase(s);
					// Breaks are inclusive upper bounds: up to 1000 is Low, above that up to 2000
					// is Moderate, and above that up to 3000 is High.
					MELVAVANSchemeRange area = new MELVAVANSchemeRange();
					area.name = "Area";
					foreach (string state in new string[] { "Low", "Moderate", "High" }) area.addState(state, 0);
					area.addEntry(1000.0, "Low");
					area.addEntry(2000.0, "Moderate");
					area.addEntry(3000.0, "High");
					s.Case.schemes.Add(area);
					Ui.Answer(form =>
					{
						// The toolbox dialog takes the tool name, then the shared Variable helper
						// names the variable Area, gives it no field and sets the Area scheme.
						Ui.Find<TextBox>(form, "tboxTool").Text = "ShapeArea";
						VariableTests.Variable("Area", null, "Area")(form);
					});
					s.TreeMenu("Sensitivity", "Add", "ArcToolbox Function...");
					Table(s, "Sensitivity", row => (string)row[0]);
					Ui.Answer(form =>
					{
						Ui.Find<TextBox>(form, "tboxName").Text = "Hazard";
						// Each percentage names a layer field instead of holding a number, so each
						// feature supplies its own distribution.
						DataTable rows = (DataTable)Ui.Find<DataGrid>(form, "datagrid").DataSource;
						rows.Rows[0]["Percentage"] = "PctLow";
						rows.Rows[1]["Percentage"] = "PctModerate";
						rows.Rows[2]["Percentage"] = "PctHigh";
						Ui.Press(form, "Apply");
					});
					s.TreeMenu("Management/Forest", "Add", "Attribute Probability...");
					// Where a Hazard column exists, Low, Moderate and High map to Good, Fair and
					// Poor; a table without it gives Good.
					Table(s, "Management/Forest", row => new string[] { "Good", "Fair", "Poor" }[row.Table.Columns[0].ColumnName == "Hazard" ? Array.IndexOf(new string[] { "Low", "Moderate", "High" }, row[0]) : 0]);

					Run(s, "Sensitivity", "Run...", 1);
					// Shape_Area 1520.5, 830.25 (Forest); 315.5, 1105 (Urban).
					Assert.Equal(new string[] { "Moderate", "Low", "", "", "Low", "Moderate", "", "" }, Values(s, "Sensitivity_1"));
					// Management gets run number 2 because Sensitivity already took 1.
					Run(s, "Management", "Run...", 2);
					// Forest's percentages 20/30/50 and 60/30/10, normalised to float probabilities:
					// (int)(100*(1-0.6f)) is 39. Urban has no management variable.
					Assert.Equal(new string[] { "Poor", "Good", "", "", "Good", "Good", "", "" }, Values(s, "Management_2"));
					// The 20/30/50 feature picks High, so it maps to Poor with an uncertainty of
					// 100*(1-0.5), which is 50.
					Assert.Equal(new string[] { "50", "39", "", "", "0", "0", "", "" }, Values(s, "ManagementUncertainty_2"));
				});
			}
		}

		[Fact]
		public void RunTakesTheAssetValueFromTheNetworkFile()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					AttributeCase(s, true);
					// Consequence copies its second parent, whose value here comes from the
					// network's asset table.
					Run(s, "Consequence", "Run...", 1);
					// Forest's asset value: (High*0.5)+(Low*0.5)+(Low*0) = Moderate.
					Assert.Equal(new string[] { "Moderate", "Moderate", "", "", "Low", "Low", "", "" }, Values(s, "Consequence_1"));
					Assert.Equal(new string[] { "0", "0", "", "", "0", "0", "", "" }, Values(s, "ConsequenceUncertainty_1"));
				});
			}
		}

		[Fact]
		public void MapRunDrawsTheSchemeAndRemoveRunDropsLayerAndFields()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					AttributeCase(s);
					Run(s, "Susceptibility", "Run...", 1);
					// Mapping a run the component has not made shows a message naming the missing
					// field.
					Ui.Answer(Ui.Message("Field not found, run Risk_1 first"));
					s.TreeMenu("Risk", "Map Run 1");
					s.TreeMenu("Susceptibility", "Map Run 1");
					IGeoFeatureLayer mapped = (IGeoFeatureLayer)s.Host.Map.get_Layer(0);
					Assert.Equal("Susceptibility_1", mapped.Name);
					IUniqueValueRenderer renderer = (IUniqueValueRenderer)mapped.Renderer;
					Assert.Equal("Susceptibility_1", renderer.get_Field(0));
					// The renderer keeps the scheme's state order, and each value serves as its
					// own label.
					Assert.Equal(new string[] { "Low", "Moderate", "High" }, Enumerable.Range(0, renderer.ValueCount).Select(renderer.get_Value).ToArray());
					Assert.Equal("Moderate", renderer.get_Label("Moderate"));
					// RGB packs red in the low byte, then green, then blue, so Low is red 155,
					// green 255 and blue 155.
					Assert.Equal(155 + 256 * 255 + 65536 * 155, ((ISimpleFillSymbol)renderer.get_Symbol("Low")).Color.RGB);
					Assert.Equal("High: High", s.Host.Contents.Nodes[0].Nodes[2].Text);
					// A second map of the same run is refused while its layer is in the map.
					Ui.Answer(Ui.Message("Map layer Susceptibility_1 already exists"));
					s.TreeMenu("Susceptibility", "Map Run 1");

					// Removing the run drops its map layer and leaves the source layer. It also
					// deletes both fields from the layer and from the CSV header, and takes the
					// run's items off the menu.
					s.TreeMenu("Susceptibility", "Remove Run 1");
					Assert.Equal(1, s.Host.Map.LayerCount);
					Assert.Equal(-1, s.Layer.FeatureClass.FindField("Susceptibility_1"));
					Assert.DoesNotContain("SusceptibilityUncertainty_1", File.ReadAllLines(s.LayerFile)[0]);
					Assert.DoesNotContain("Map Run 1", s.TreeMenu("Susceptibility"));

					// Runs numbered 10 and up are read whole.
					IFieldEdit field = new FieldClass();
					// With a Risk_11 field on the layer the count is 11, so the next run is
					// numbered 12, and once that run is removed the count falls back to 11.
					field.Name = "Risk_11";
					field.Type = esriFieldType.esriFieldTypeString;
					s.Layer.FeatureClass.AddField(field);
					Run(s, "Susceptibility", "Run...", 12);
					Run(s, "Susceptibility", "Run 12", 12);
					s.TreeMenu("Susceptibility", "Map Run 12");
					Assert.Equal("Susceptibility_12", s.Host.Map.get_Layer(0).Name);
					s.TreeMenu("Susceptibility", "Remove Run 12");
					Assert.Equal(-1, s.Layer.FeatureClass.FindField("Susceptibility_12"));
					Assert.Equal(11, s.Case.RunCount());
				});
			}
		}

		[Fact]
		public void RunCountReadsTheHighestRunDigitOfTheComponentFields()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest");
					Assert.Equal(0, s.Case.RunCount());
					// Likely_9 is ignored because it is not a component's field, so the highest
					// run counted is Management_4.
					foreach (string name in new string[] { "Risk_2", "Management_4", "Likely_9", "Consequence_3" })
					{
						IFieldEdit field = new FieldClass();
						field.Name = name;
						field.Type = esriFieldType.esriFieldTypeString;
						s.Layer.FeatureClass.AddField(field);
					}
					Assert.Equal(4, s.Case.RunCount());
					// Field names come from the selected tree node, with Uncertainty added for the
					// second field, followed by the run number.
					s.Tree.SelectedNode = s.Node("Likelihood");
					Assert.Equal("Likelihood_7", s.Case.RunFieldName(7));
					Assert.Equal("LikelihoodUncertainty_7", s.Case.RunFieldUncertainty(7));
				});
			}
		}
	}
}
