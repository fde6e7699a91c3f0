/*
 * Drives the classification-table and assets-table dialogs through the tree's context menu and
 * checks what the node's Tag holds afterwards. It also tests MELVAVANTableClassify directly: which
 * keys a reduced table shows and how the full table is filled from them. Pick, Assets and Outcomes
 * build Action<Form> answers, queued with Ui.Answer before the menu call that opens the dialog.
 * Each row of a table's data lists the parents' states, with the last parent changing fastest, and
 * has the outcome in its last column.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MELVAVAN.Tests
{
	/// <summary>
	/// Jobs 17 and 18: classification tables and the assets table, and the table rules.
	/// </summary>
	public class TableTests
	{
		/// <summary>
		/// Clicks a grid cell and picks a value in the combo box the add-in puts there.
		/// </summary>
		private static void Pick(DataGrid grid, int row, int column, string value)
		{
			SchemeTests.ClickCell(grid, row, column);
			// The last child of the column's edit box is taken as the combo for this click.
			Control.ControlCollection combos = ((DataGridTextBoxColumn)grid.TableStyles[0].GridColumnStyles[column]).TextBox.Controls;
			((ComboBox)combos[combos.Count - 1]).SelectedItem = value;
		}

		/// <summary>
		/// Answers the assets table: the categories of each table (economic, environmental, social)
		/// rated per land use as given, each influence set, and the three weights, then Accept.
		/// </summary>
		public static Action<Form> Assets(string[][] ratings, string influence, string econ, string enviro, string social)
		{
			return form =>
			{
				string[] grids = { "gridEcon", "gridEnviro", "gridSocial" };
				for (int g = 0; g < grids.Length; g++)
				{
					DataGrid grid = Ui.Find<DataGrid>(form, grids[g]);
					Ui.Find<TabControl>(form, "tabsAssets").SelectedTab = (TabPage)grid.Parent;
					DataTable table = (DataTable)grid.DataSource;
					// Column 0 is the land use key, so categories start at 1. Row 0 of each column
					// is its influence, and rows 1 on are the land uses, rated from ratings[g][row
					// - 1]. Each ratings array therefore needs one entry per land use.
					for (int column = 1; column < table.Columns.Count; column++)
					{
						Pick(grid, 0, column, influence);
						for (int row = 1; row < table.Rows.Count; row++) Pick(grid, row, column, ratings[g][row - 1]);
					}
				}
				Ui.Find<ComboBox>(form, "cboxWghtEcon").SelectedItem = econ;
				Ui.Find<ComboBox>(form, "cboxWghtEnviron").SelectedItem = enviro;
				Ui.Find<ComboBox>(form, "cboxWghtSocial").SelectedItem = social;
				Ui.Press(form, "Accept");
			};
		}

		[Fact]
		public void AssetsTableShowsTheNetworkCategoriesAndStoresRatingsAndWeights()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest", "Urban");
					s.NetworkAssets();
					Ui.Answer(form =>
					{
						DataGrid econ = Ui.Find<DataGrid>(form, "gridEcon");
						// Economic has two categories after the key column; social has three,
						// giving four columns.
						Assert.Equal(new string[] { "Land use", "Land_Value", "Production" }, ((DataTable)econ.DataSource).Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
						Assert.Equal(4, ((DataTable)Ui.Find<DataGrid>(form, "gridSocial").DataSource).Columns.Count);
						string[] ratings = { "High", "Low" };
						Assets(new string[][] { ratings, ratings, ratings }, "Strong", "Very strong", "Medium", "None")(form);
						PercentChart chart = Ui.Find<PercentChart>(form, "weightChart");
						// Very strong, Medium and None come out in the ratio 4:2:0, and the chart
						// holds each as a share of their sum, 6.
						Assert.Equal(new float[] { 4 / 6f, 2 / 6f, 0 }, chart.ChartData);
					});
					s.TreeMenu("Asset_Value", "Table...");
					MELVAVANAssets assets = (MELVAVANAssets)s.Node("Asset_Value").Tag;
					// Stored data leaves out the influence row: dataEcon[0] is Forest, rated High,
					// and dataEcon[1] is Urban, rated Low. The influences go to their own array,
					// led by an Influence label.
					Assert.Equal(new string[] { "Urban", "Low", "Low" }, assets.dataEcon[1]);
					Assert.Equal(new string[] { "Forest", "High", "High", "High" }, assets.dataSocial[0]);
					Assert.Equal(new string[] { "Influence", "Strong", "Strong" }, assets.inflEnviro);
					Assert.Equal("Very strong", assets.wghtEcon);
					Assert.Equal("None", assets.wghtSocial);
					Assert.True(assets.ValidEconValues());

					// Cancel keeps the stored object. Clear Table removes it, and accepting an
					// untouched new table stores one whose economic values are not valid.
					Ui.Answer(form => Ui.Press(form, "Cancel"));
					s.TreeMenu("Asset_Value", "Table...");
					Assert.Same(assets, s.Node("Asset_Value").Tag);
					s.TreeMenu("Asset_Value", "Clear Table...");
					Assert.Null(s.Node("Asset_Value").Tag);
					Ui.Answer(form => Ui.Press(form, "Accept"));
					s.TreeMenu("Asset_Value", "Table...");
					Assert.False(((MELVAVANAssets)s.Node("Asset_Value").Tag).ValidEconValues());
				});
			}
		}

		/// <summary>
		/// Answers a classification table: picks the outcome of each shown row, then Accept.
		/// </summary>
		public static Action<Form> Outcomes(params string[] outcomes)
		{
			// The number of answers must match the shown rows, and each is picked in the last,
			// outcome column.
			return form =>
			{
				DataGrid grid = Ui.Find<DataGrid>(form, "grid_tc");
				DataTable table = (DataTable)grid.DataSource;
				Assert.Equal(outcomes.Length, table.Rows.Count);
				for (int row = 0; row < outcomes.Length; row++) Pick(grid, row, table.Columns.Count - 1, outcomes[row]);
				Ui.Press(form, "Accept");
			};
		}

		private static string[] Column(string[][] data, int column)
		{
			return data.Select(row => row[column]).ToArray();
		}

		[Fact]
		public void MinimisedTableIsInterpolatedIntoTheFullTable()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest");
					// Two attribute variables with three states each give 3 x 3 = 9 keys.
					Ui.Answer(VariableTests.Variable("Soil", "Soil", "Default-Ascii"), VariableTests.Variable("Erosion", "Erosion", "Default-Type"));
					s.TreeMenu("Susceptibility", "Add", "Attribute Value...");
					s.TreeMenu("Susceptibility", "Add", "Attribute Value...");
					// Shown: both parents at their first state, or one of them above it, and the last row.
					Ui.Answer(Outcomes("Low", "Moderate", "High", "Moderate", "High", "High"));
					s.TreeMenu("Susceptibility", "Table...");
					MELVAVANTableClassify table = (MELVAVANTableClassify)s.Node("Susceptibility").Tag;
					// The shown keys are (0,0), (0,1), (0,2), (1,0), (2,0) and (2,2). The other
					// three, (1,1), (1,2) and (2,1), were filled with Moderate, High and High.
					Assert.Equal(new string[] { "Low", "Low", "Low", "Moderate", "Moderate", "Moderate", "High", "High", "High" }, Column(table.data, 0));
					Assert.Equal(new string[] { "Low", "Moderate", "High", "Moderate", "Moderate", "High", "High", "High", "High" }, Column(table.data, 2));

					Ui.Answer(form =>
					{
						Assert.Equal(6, ((DataTable)Ui.Find<DataGrid>(form, "grid_tc").DataSource).Rows.Count);
						// The button shows all nine rows. After Accept the table is stored
						// unreduced, with the picked value at row 4, key (1,1).
						Ui.Press(form, "Minimise Table");
						DataGrid grid = Ui.Find<DataGrid>(form, "grid_tc");
						Assert.Equal(9, ((DataTable)grid.DataSource).Rows.Count);
						Pick(grid, 4, 2, "Low");
						Ui.Press(form, "Accept");
					});
					s.TreeMenu("Susceptibility", "Table...");
					Assert.False(table.isReduced);
					Assert.Equal("Low", table.data[4][2]);
					Assert.True(table.ValidValues());

					s.TreeMenu("Susceptibility", "Clear Table...");
					Assert.Null(s.Node("Susceptibility").Tag);
				});
			}
		}

		[Fact]
		public void TableOfANodeWithoutVariablesTakesItsOneOutcome()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest");
					// With no variables the table has one row holding just the outcome.
					Ui.Answer(Outcomes("Fair"));
					s.TreeMenu("Management/Forest", "Table...");
					MELVAVANTableClassify table = (MELVAVANTableClassify)s.Node("Management/Forest").Tag;
					Assert.Equal(new string[] { "Fair" }, table.data[0]);
					Assert.True(table.ValidValues());
				});
			}
		}

		private static MELVAVANScheme Scheme(int states)
		{
			// A discrete scheme with states named S0, S1 and so on.
			MELVAVANScheme scheme = new MELVAVANSchemeDiscrete();
			for (int i = 0; i < states; i++) scheme.addState("S" + i, 0);
			return scheme;
		}

		[Fact]
		public void ReducedKeysKeepRowsWithAtMostOneParentRaisedAndTheLastRow()
		{
			// 2 x 3 x 2 = 12 keys with the last parent changing fastest, and the outcome column
			// starts null. dataReduced marks rows 0, 1, 2, 4 and 6, where at most one parent is
			// above S0, and row 11, the last key, so six rows are shown.
			MELVAVANTableClassify table = new MELVAVANTableClassify(new string[] { "A", "B", "C", "Out" }, new MELVAVANScheme[] { Scheme(2), Scheme(3), Scheme(2) }, new object[] { "Low", "High" }, true);
			Assert.Equal(12, table.data.Length);
			Assert.Equal(new string[] { "S0", "S0", "S1", null }, table.data[1]);
			Assert.Equal(new string[] { "S0", "S1", "S0", null }, table.data[2]);
			Assert.Equal(new bool[] { true, true, true, false, true, false, true, false, false, false, false, true }, table.dataReduced);
			Assert.Equal(6, table.PopulateDataTable().Rows.Count);
			// Turning isReduced off and recomputing clears dataReduced, and all 12 rows are shown.
			table.isReduced = false;
			table.ReducedKeyIndices();
			Assert.Null(table.dataReduced);
			Assert.Equal(12, table.PopulateDataTable().Rows.Count);
		}

		[Fact]
		public void InterpolationNeedsEveryShownOutcome()
		{
			// Keys are (0,0), (0,1), (1,0), (1,1), (2,0) and (2,1). All but (1,1), row 3, are
			// shown, and the outcome column of the shown table is read-only until it is unlocked
			// here.
			MELVAVANTableClassify table = new MELVAVANTableClassify(new string[] { "A", "B", "Out" }, new MELVAVANScheme[] { Scheme(3), Scheme(2) }, new object[] { "Low", "Moderate", "High" }, true);
			DataTable shown = table.PopulateDataTable();
			Assert.Equal(5, shown.Rows.Count);
			shown.Columns[2].ReadOnly = false;
			shown.Rows[0][2] = "Low";
			shown.Rows[1][2] = "Moderate";
			shown.Rows[2][2] = "Moderate";
			shown.Rows[3][2] = "High";
			// With the last shown outcome still missing, row 3 is left null and the table is not
			// valid.
			table.UpdateFromDataTable(shown);
			Assert.Null(table.data[3][2]);
			Assert.False(table.ValidValues());
			shown.Rows[4][2] = "High";
			table.UpdateFromDataTable(shown);
			// Once all five are set, row 3 is filled with Moderate.
			Assert.Equal(new string[] { "Low", "Moderate", "Moderate", "Moderate", "High", "High" }, Column(table.data, 2));
			Assert.True(table.ValidValues());
			// The first and last rows alike leave no range: the row between takes the last outcome.
			shown.Rows[0][2] = "High";
			table.UpdateFromDataTable(shown);
			Assert.Equal("High", table.data[3][2]);
		}
	}
}
